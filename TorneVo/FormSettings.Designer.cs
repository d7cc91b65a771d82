namespace TorneVo
{
    partial class FormSettings
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSettings));
            this.cboxTime = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cboxTimeToFile = new System.Windows.Forms.CheckBox();
            this.cboxLogToFile = new System.Windows.Forms.CheckBox();
            this.cboxLog = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cboxLogPorts = new System.Windows.Forms.CheckBox();
            this.cboxBin = new System.Windows.Forms.CheckBox();
            this.cboxLF = new System.Windows.Forms.CheckBox();
            this.cboxLogView = new System.Windows.Forms.CheckBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_im = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.btnFolder = new System.Windows.Forms.Button();
            this.tb1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.bnSend = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cboxTime
            // 
            this.cboxTime.AutoSize = true;
            this.cboxTime.Location = new System.Drawing.Point(37, 95);
            this.cboxTime.Name = "cboxTime";
            this.cboxTime.Size = new System.Drawing.Size(156, 17);
            this.cboxTime.TabIndex = 0;
            this.cboxTime.Text = "Добавить метку времени";
            this.toolTip1.SetToolTip(this.cboxTime, "Добавить время в лог (добавляется при переводе строки)");
            this.cboxTime.UseVisualStyleBackColor = true;
            this.cboxTime.CheckedChanged += new System.EventHandler(this.cboxTime_CheckedChanged);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(309, 243);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Сохранить";
            this.toolTip1.SetToolTip(this.btnSave, "Сохранить настройки");
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(433, 243);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отмена";
            this.toolTip1.SetToolTip(this.btnCancel, "Отмена");
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cboxTimeToFile
            // 
            this.cboxTimeToFile.AutoSize = true;
            this.cboxTimeToFile.Location = new System.Drawing.Point(37, 118);
            this.cboxTimeToFile.Name = "cboxTimeToFile";
            this.cboxTimeToFile.Size = new System.Drawing.Size(194, 17);
            this.cboxTimeToFile.TabIndex = 3;
            this.cboxTimeToFile.Text = "Добавить метку времени в файл";
            this.toolTip1.SetToolTip(this.cboxTimeToFile, "Добавить время в файл (добавляется при переводе строки)");
            this.cboxTimeToFile.UseVisualStyleBackColor = true;
            this.cboxTimeToFile.CheckedChanged += new System.EventHandler(this.cboxTimeToFile_CheckedChanged);
            // 
            // cboxLogToFile
            // 
            this.cboxLogToFile.AutoSize = true;
            this.cboxLogToFile.Location = new System.Drawing.Point(37, 72);
            this.cboxLogToFile.Name = "cboxLogToFile";
            this.cboxLogToFile.Size = new System.Drawing.Size(137, 17);
            this.cboxLogToFile.TabIndex = 4;
            this.cboxLogToFile.Text = "Сохранить лог в файл";
            this.toolTip1.SetToolTip(this.cboxLogToFile, "Сохранять лог в файл");
            this.cboxLogToFile.UseVisualStyleBackColor = true;
            this.cboxLogToFile.CheckedChanged += new System.EventHandler(this.cboxLogToFile_CheckedChanged);
            // 
            // cboxLog
            // 
            this.cboxLog.AutoSize = true;
            this.cboxLog.Location = new System.Drawing.Point(37, 141);
            this.cboxLog.Name = "cboxLog";
            this.cboxLog.Size = new System.Drawing.Size(158, 17);
            this.cboxLog.TabIndex = 5;
            this.cboxLog.Text = "Отображать все символы";
            this.toolTip1.SetToolTip(this.cboxLog, "Отображение непечатных символов");
            this.cboxLog.UseVisualStyleBackColor = true;
            this.cboxLog.CheckedChanged += new System.EventHandler(this.cboxLog_CheckedChanged);
            // 
            // cboxLogPorts
            // 
            this.cboxLogPorts.AutoSize = true;
            this.cboxLogPorts.Location = new System.Drawing.Point(286, 141);
            this.cboxLogPorts.Name = "cboxLogPorts";
            this.cboxLogPorts.Size = new System.Drawing.Size(109, 17);
            this.cboxLogPorts.TabIndex = 12;
            this.cboxLogPorts.Text = "Запись о портах";
            this.toolTip1.SetToolTip(this.cboxLogPorts, "Сохранять лог в файл");
            this.cboxLogPorts.UseVisualStyleBackColor = true;
            this.cboxLogPorts.Visible = false;
            this.cboxLogPorts.CheckedChanged += new System.EventHandler(this.cboxLogPorts_CheckedChanged);
            // 
            // cboxBin
            // 
            this.cboxBin.AutoSize = true;
            this.cboxBin.Location = new System.Drawing.Point(286, 95);
            this.cboxBin.Name = "cboxBin";
            this.cboxBin.Size = new System.Drawing.Size(57, 17);
            this.cboxBin.TabIndex = 13;
            this.cboxBin.Text = "Bin file";
            this.toolTip1.SetToolTip(this.cboxBin, "Сохранять лог в файл");
            this.cboxBin.UseVisualStyleBackColor = true;
            this.cboxBin.Visible = false;
            this.cboxBin.CheckedChanged += new System.EventHandler(this.cboxBin_CheckedChanged);
            // 
            // cboxLF
            // 
            this.cboxLF.AutoSize = true;
            this.cboxLF.Location = new System.Drawing.Point(286, 118);
            this.cboxLF.Name = "cboxLF";
            this.cboxLF.Size = new System.Drawing.Size(59, 17);
            this.cboxLF.TabIndex = 15;
            this.cboxLF.Text = "CR+LF";
            this.toolTip1.SetToolTip(this.cboxLF, "Сохранять лог в файл");
            this.cboxLF.UseVisualStyleBackColor = true;
            this.cboxLF.Visible = false;
            this.cboxLF.CheckedChanged += new System.EventHandler(this.cbLf_CheckedChanged);
            // 
            // cboxLogView
            // 
            this.cboxLogView.AutoSize = true;
            this.cboxLogView.Location = new System.Drawing.Point(286, 72);
            this.cboxLogView.Name = "cboxLogView";
            this.cboxLogView.Size = new System.Drawing.Size(123, 17);
            this.cboxLogView.TabIndex = 16;
            this.cboxLogView.Text = "Отображать обмен";
            this.toolTip1.SetToolTip(this.cboxLogView, "Отображать ход программирования");
            this.cboxLogView.UseVisualStyleBackColor = true;
            this.cboxLogView.CheckedChanged += new System.EventHandler(this.cboxRecView_CheckedChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "1200",
            "9600",
            "57600",
            "115200",
            "230400",
            "921600"});
            this.comboBox1.Location = new System.Drawing.Point(37, 36);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(95, 21);
            this.comboBox1.TabIndex = 6;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(38, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Скорость порта:";
            // 
            // cb_im
            // 
            this.cb_im.AutoSize = true;
            this.cb_im.Location = new System.Drawing.Point(470, 141);
            this.cb_im.Name = "cb_im";
            this.cb_im.Size = new System.Drawing.Size(77, 17);
            this.cb_im.TabIndex = 8;
            this.cb_im.Text = "image_hhx";
            this.cb_im.UseVisualStyleBackColor = true;
            this.cb_im.Visible = false;
            // 
            // btnFolder
            // 
            this.btnFolder.Location = new System.Drawing.Point(457, 195);
            this.btnFolder.Name = "btnFolder";
            this.btnFolder.Size = new System.Drawing.Size(51, 23);
            this.btnFolder.TabIndex = 9;
            this.btnFolder.Text = "Папки";
            this.btnFolder.UseVisualStyleBackColor = true;
            this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
            // 
            // tb1
            // 
            this.tb1.Location = new System.Drawing.Point(37, 195);
            this.tb1.Name = "tb1";
            this.tb1.Size = new System.Drawing.Size(397, 20);
            this.tb1.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(38, 179);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(92, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Папка для логов";
            // 
            // bnSend
            // 
            this.bnSend.Location = new System.Drawing.Point(457, 68);
            this.bnSend.Name = "bnSend";
            this.bnSend.Size = new System.Drawing.Size(51, 23);
            this.bnSend.TabIndex = 14;
            this.bnSend.Text = "команды";
            this.bnSend.UseVisualStyleBackColor = true;
            this.bnSend.Visible = false;
            this.bnSend.Click += new System.EventHandler(this.bnSend_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(457, 95);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(51, 23);
            this.btnTest.TabIndex = 17;
            this.btnTest.Text = "Тест";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Visible = false;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // FormSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(559, 282);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.cboxLogView);
            this.Controls.Add(this.cboxLF);
            this.Controls.Add(this.bnSend);
            this.Controls.Add(this.cboxBin);
            this.Controls.Add(this.cboxLogPorts);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb1);
            this.Controls.Add(this.btnFolder);
            this.Controls.Add(this.cb_im);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.cboxLog);
            this.Controls.Add(this.cboxLogToFile);
            this.Controls.Add(this.cboxTimeToFile);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.cboxTime);
            // значка $this.Icon в ресурсах нет (окно без значка: ShowIcon = false)
            this.MaximizeBox = false;
            this.Name = "FormSettings";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройки";
            this.Load += new System.EventHandler(this.FormSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox cboxTime;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox cboxTimeToFile;
        private System.Windows.Forms.CheckBox cboxLogToFile;
        private System.Windows.Forms.CheckBox cboxLog;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cb_im;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Button btnFolder;
        private System.Windows.Forms.TextBox tb1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cboxLogPorts;
        private System.Windows.Forms.CheckBox cboxBin;
        private System.Windows.Forms.Button bnSend;
        private System.Windows.Forms.CheckBox cboxLF;
        private System.Windows.Forms.CheckBox cboxLogView;
        private System.Windows.Forms.Button btnTest;
    }
}
