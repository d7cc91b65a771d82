using System;
using System.IO;
using System.Windows.Forms;

namespace NV_PRO_convertation
{
    // Главное окно: выбор исходного дампа и файла результата, запуск конвертации.
    public class Form1 : Form
    {
        public TextBox tbSrc;
        public TextBox tbDst;
        public Button btnSrc;
        public Button btnDst;
        public Button btnV8;
        public Button btnV9;
        public Label lblResult;

        public Form1()
        {
            InitializeComponent();
            FilePaths.fileSrc = "";
            FilePaths.fileDst = "";
            FilePaths.fileDstS = "";
        }

        private void InitializeComponent()
        {
            tbSrc = new TextBox { Left = 12, Top = 12, Width = 360 };
            tbDst = new TextBox { Left = 12, Top = 44, Width = 360 };
            btnSrc = new Button { Left = 380, Top = 10, Width = 100, Text = "Исходный..." };
            btnDst = new Button { Left = 380, Top = 42, Width = 100, Text = "Результат..." };
            btnV8 = new Button { Left = 12, Top = 80, Width = 230, Text = "8704 v5-7 -> v8" };
            btnV9 = new Button { Left = 250, Top = 80, Width = 230, Text = "8704 v5-8 -> v9" };
            lblResult = new Label { Left = 12, Top = 116, Width = 468 };
            btnSrc.Click += btnSrc_Click;
            btnDst.Click += btnDst_Click;
            btnV8.Click += btnV8_Click;
            btnV9.Click += btnV9_Click;
            Controls.AddRange(new Control[] { tbSrc, tbDst, btnSrc, btnDst, btnV8, btnV9, lblResult });
            ClientSize = new System.Drawing.Size(492, 144);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Text = "NV PRO convertation";
        }

        private void btnSrc_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
                tbSrc.Text = dlg.FileName;
        }

        private void btnDst_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
                tbDst.Text = dlg.FileName;
        }

        private void btnV8_Click(object sender, EventArgs e)
        {
            Convert(new Dump5().ConvTo_8704_v8);
        }

        private void btnV9_Click(object sender, EventArgs e)
        {
            Convert(new Dump6().ConvTo_8704_v9);
        }

        private void Convert(Action conv)
        {
            FilePaths.fileSrc = tbSrc.Text;
            FilePaths.fileDst = tbDst.Text;
            FilePaths.fileDstS = Path.GetFileName(tbDst.Text);
            lblResult.Text = "";
            DateTime start = DateTime.Now.AddSeconds(-1);
            conv();
            if (File.Exists(FilePaths.fileDst) && File.GetLastWriteTime(FilePaths.fileDst) >= start)
                lblResult.Text = "Записан " + FilePaths.fileDstS;
        }
    }
}
