/*
 * Modal read-only window that shows the StrHelp text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SylaRa
{
    /// <summary>
    /// Помощь (кнопка "Помощь" и F1): текст StrHelp.GetStrHelp().
    /// </summary>
    class HelpForm : Form
    {
        private TextBox tbHelp;
        private Button btnOk;

        public HelpForm()
        {
            InitializeComponent();
            // Turns both \r\n and bare \n into \r\n for the multiline box.
            tbHelp.Text = StrHelp.GetStrHelp().Replace("\r\n", "\n").Replace("\n", "\r\n");
            tbHelp.Select(0, 0);
        }

        private void InitializeComponent()
        {
            tbHelp = new TextBox();
            btnOk = new Button();
            SuspendLayout();
            tbHelp.Multiline = true;
            tbHelp.ReadOnly = true;
            tbHelp.WordWrap = true;
            tbHelp.ScrollBars = ScrollBars.Vertical;
            tbHelp.Location = new Point(10, 10);
            tbHelp.Size = new Size(560, 300);
            tbHelp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(490, 320);
            btnOk.Size = new Size(80, 26);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new Size(580, 356);
            Controls.Add(tbHelp);
            Controls.Add(btnOk);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = "Помощь";
            ResumeLayout(false);
        }
    }
}
