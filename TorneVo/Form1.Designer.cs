namespace TorneVo
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.miSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.cboxPort1 = new System.Windows.Forms.ComboBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.btnConnect = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cboxProt = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboxTime = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cboxLitera = new System.Windows.Forms.ComboBox();
            this.btnNet = new System.Windows.Forms.Button();
            this.btnToggle = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.cboxRtr = new System.Windows.Forms.ComboBox();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.cmsGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miReg = new System.Windows.Forms.ToolStripMenuItem();
            this.miRegRtr = new System.Windows.Forms.ToolStripMenuItem();
            this.miDel = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tbLog = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.bgw = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.miSettings, this.miHelp, this.miAbout });
            this.miSettings.Text = "Настройки";
            this.miSettings.Click += new System.EventHandler(this.miSettings_Click);
            this.miHelp.Text = "Помощь";
            this.miHelp.Click += new System.EventHandler(this.miHelp_Click);
            this.miAbout.Text = "О программе";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            //
            // порт
            //
            this.label1.Location = new System.Drawing.Point(12, 33);
            this.label1.Size = new System.Drawing.Size(40, 20);
            this.label1.Text = "Порт";
            this.cboxPort1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxPort1.Location = new System.Drawing.Point(55, 30);
            this.cboxPort1.Size = new System.Drawing.Size(130, 21);
            this.cboxPort1.SelectedIndexChanged += new System.EventHandler(this.cboxPort1_SelectedIndexChanged);
            this.lblPort.Location = new System.Drawing.Point(195, 33);
            this.lblPort.Size = new System.Drawing.Size(120, 20);
            this.lblPort.Text = "Порт закрыт";
            //
            // связь и радиосеть
            //
            this.btnConnect.Location = new System.Drawing.Point(12, 60);
            this.btnConnect.Size = new System.Drawing.Size(90, 25);
            this.btnConnect.Text = "Связь";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            this.label2.Location = new System.Drawing.Point(115, 65);
            this.label2.Size = new System.Drawing.Size(60, 20);
            this.label2.Text = "Режим РК";
            this.cboxProt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxProt.Items.AddRange(new object[] { "1", "2" });
            this.cboxProt.Location = new System.Drawing.Point(178, 62);
            this.cboxProt.Size = new System.Drawing.Size(45, 21);
            this.label3.Location = new System.Drawing.Point(235, 65);
            this.label3.Size = new System.Drawing.Size(95, 20);
            this.label3.Text = "Время контроля";
            this.cboxTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            for (int i = 5; i <= 60; i++) this.cboxTime.Items.Add(i.ToString());
            this.cboxTime.Location = new System.Drawing.Point(333, 62);
            this.cboxTime.Size = new System.Drawing.Size(50, 21);
            this.label4.Location = new System.Drawing.Point(395, 65);
            this.label4.Size = new System.Drawing.Size(50, 20);
            this.label4.Text = "Литера";
            this.cboxLitera.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxLitera.Items.AddRange(new object[] { "1", "2", "3", "4" });
            this.cboxLitera.Location = new System.Drawing.Point(448, 62);
            this.cboxLitera.Size = new System.Drawing.Size(45, 21);
            this.btnNet.Location = new System.Drawing.Point(505, 60);
            this.btnNet.Size = new System.Drawing.Size(90, 25);
            this.btnNet.Text = "Радиосеть";
            this.btnNet.Click += new System.EventHandler(this.btnNet_Click);
            //
            // таблица
            //
            this.btnToggle.Location = new System.Drawing.Point(12, 92);
            this.btnToggle.Size = new System.Drawing.Size(110, 25);
            this.btnToggle.Text = "Зоны/брелоки";
            this.btnToggle.Click += new System.EventHandler(this.btnToggle_Click);
            this.label5.Location = new System.Drawing.Point(135, 97);
            this.label5.Size = new System.Drawing.Size(35, 20);
            this.label5.Text = "РТР";
            this.cboxRtr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxRtr.Location = new System.Drawing.Point(172, 94);
            this.cboxRtr.Size = new System.Drawing.Size(110, 21);
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.ReadOnly = true;
            this.dgv.RowHeadersVisible = false;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.MultiSelect = false;
            this.dgv.ContextMenuStrip = this.cmsGrid;
            this.dgv.Location = new System.Drawing.Point(12, 124);
            this.dgv.Size = new System.Drawing.Size(300, 400);
            this.dgv.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_CellMouseDown);
            this.cmsGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.miReg, this.miRegRtr, this.miDel, this.miDelAll });
            this.miReg.Text = "Регистрировать";
            this.miReg.Click += new System.EventHandler(this.miReg_Click);
            this.miRegRtr.Text = "Регистрировать через РТР";
            this.miRegRtr.Click += new System.EventHandler(this.miRegRtr_Click);
            this.miDel.Text = "Удалить";
            this.miDel.Click += new System.EventHandler(this.miDel_Click);
            this.miDelAll.Text = "Удалить все";
            this.miDelAll.Click += new System.EventHandler(this.miDelAll_Click);
            //
            // лог, прогресс и состояние
            //
            this.tbLog.Multiline = true;
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLog.Location = new System.Drawing.Point(322, 92);
            this.tbLog.Size = new System.Drawing.Size(450, 432);
            this.progressBar1.Location = new System.Drawing.Point(12, 532);
            this.progressBar1.Size = new System.Drawing.Size(300, 20);
            this.lblStatus.Location = new System.Drawing.Point(12, 558);
            this.lblStatus.Size = new System.Drawing.Size(760, 20);
            this.bgw.WorkerReportsProgress = true;
            this.bgw.WorkerSupportsCancellation = true;
            this.bgw.DoWork += new System.ComponentModel.DoWorkEventHandler(RadioProgramWorker.ProgBkgWorker1);
            this.bgw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgw_ProgressChanged);
            this.bgw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgw_RunWorkerCompleted);
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(784, 586);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.cboxPort1, this.lblPort, this.btnConnect,
                this.label2, this.cboxProt, this.label3, this.cboxTime, this.label4, this.cboxLitera, this.btnNet, this.btnToggle,
                this.label5, this.cboxRtr, this.dgv, this.tbLog, this.progressBar1, this.lblStatus, this.menuStrip1 });
            this.MainMenuStrip = this.menuStrip1;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem miSettings;
        private System.Windows.Forms.ToolStripMenuItem miHelp;
        private System.Windows.Forms.ToolStripMenuItem miAbout;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.ComboBox cboxPort1;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cboxProt;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cboxTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cboxLitera;
        private System.Windows.Forms.Button btnNet;
        private System.Windows.Forms.Button btnToggle;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboxRtr;
        private System.Windows.Forms.DataGridView dgv;
        private System.Windows.Forms.ContextMenuStrip cmsGrid;
        private System.Windows.Forms.ToolStripMenuItem miReg;
        private System.Windows.Forms.ToolStripMenuItem miRegRtr;
        private System.Windows.Forms.ToolStripMenuItem miDel;
        private System.Windows.Forms.ToolStripMenuItem miDelAll;
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lblStatus;
        private System.ComponentModel.BackgroundWorker bgw;
    }
}
