using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.TabPage MenuTabDebugPage;
        internal System.Windows.Forms.TabControl MainMenuTabs;

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.rootGrid = new System.Windows.Forms.TableLayoutPanel();
            this.hintLabel = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.MainMenuTabs = new System.Windows.Forms.TabControl();
            this.filePage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonNewFile = new System.Windows.Forms.Button();
            this.buttonPrintPreview = new System.Windows.Forms.Button();
            this.buttonOpenFile = new System.Windows.Forms.Button();
            this.buttonSaveAsFile = new System.Windows.Forms.Button();
            this.buttonSaveFile = new System.Windows.Forms.Button();
            this.devicePage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonGetDevice = new System.Windows.Forms.Button();
            this.buttonRemoteWrite = new System.Windows.Forms.Button();
            this.buttonRemoteRead = new System.Windows.Forms.Button();
            this.buttonSerialConnect = new System.Windows.Forms.Button();
            this.buttonSerialWrite = new System.Windows.Forms.Button();
            this.buttonSerialRead = new System.Windows.Forms.Button();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.ComPortChoice = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            this.tbServCode1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.devRemPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonDevInfo = new System.Windows.Forms.Button();
            this.buttonRemRead = new System.Windows.Forms.Button();
            this.buttonRemWrite = new System.Windows.Forms.Button();
            this.buttonRemConnect = new System.Windows.Forms.Button();
            this.buttonSetGprs = new System.Windows.Forms.Button();
            this.buttonCmdControl = new System.Windows.Forms.Button();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.tboxNumObj = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.tbServCode2 = new System.Windows.Forms.TextBox();
            this.settingsPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.btnTmGprs = new System.Windows.Forms.Button();
            this.templateComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.eventsPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonEventsRemoteClear = new System.Windows.Forms.Button();
            this.buttonEventsRemoteRead = new System.Windows.Forms.Button();
            this.buttonEventsClear = new System.Windows.Forms.Button();
            this.buttonEventsOpen = new System.Windows.Forms.Button();
            this.buttonEventsSaveAs = new System.Windows.Forms.Button();
            this.buttonEventsSerialRead = new System.Windows.Forms.Button();
            this.helpPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.panelVersionText = new System.Windows.Forms.Panel();
            this.VersionText = new System.Windows.Forms.RichTextBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.panelAboutText = new System.Windows.Forms.Panel();
            this.AboutText = new System.Windows.Forms.RichTextBox();
            this.MenuTabDebugPage = new System.Windows.Forms.TabPage();
            this.buttonDumpSegmentsStats = new System.Windows.Forms.Button();
            this.buttonDumpFreeBits = new System.Windows.Forms.Button();
            this.buttonDumpStats = new System.Windows.Forms.Button();
            this.lowerPanel = new System.Windows.Forms.Panel();
            this.dataRootGrid = new System.Windows.Forms.TableLayoutPanel();
            this.dataLeftPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.LibLeftButton = new Zenvofen.SelvaTec.MyRadioButton();
            this.radioButton9 = new System.Windows.Forms.RadioButton();
            this.radioButton10 = new System.Windows.Forms.RadioButton();
            this.radioButton11 = new System.Windows.Forms.RadioButton();
            this.radioButton12 = new System.Windows.Forms.RadioButton();
            this.radioButton13 = new System.Windows.Forms.RadioButton();
            this.dataRightPanel = new System.Windows.Forms.Panel();
            this.LibRightHidingPanel = new System.Windows.Forms.Panel();
            this.LibRightTab = new System.Windows.Forms.TabControl();
            this.LibRightTabPage = new System.Windows.Forms.TabPage();
            this.LibRightGrid = new System.Windows.Forms.TableLayoutPanel();
            this.LibLabel = new System.Windows.Forms.Label();
            this.LibEditString = new System.Windows.Forms.TextBox();
            this.LibCheckBox = new System.Windows.Forms.CheckBox();
            this.LibNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.LibRadioButton = new System.Windows.Forms.RadioButton();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.tabPage10 = new System.Windows.Forms.TabPage();
            this.RemoteCheckBox = new System.Windows.Forms.CheckBox();
            this.tabPage15 = new System.Windows.Forms.TabPage();
            this.tabPage16 = new System.Windows.Forms.TabPage();
            this.tabPage17 = new System.Windows.Forms.TabPage();
            this.tabPage18 = new System.Windows.Forms.TabPage();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusStripMessages = new System.Windows.Forms.ToolStripStatusLabel();
            this.templateFileWatcher = new System.IO.FileSystemWatcher();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer22 = new System.Windows.Forms.Timer(this.components);
            this.rootGrid.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.MainMenuTabs.SuspendLayout();
            this.filePage.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.devicePage.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel9.SuspendLayout();
            this.devRemPage.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.tableLayoutPanel10.SuspendLayout();
            this.settingsPage.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.eventsPage.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.helpPage.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panelVersionText.SuspendLayout();
            this.panelAboutText.SuspendLayout();
            this.MenuTabDebugPage.SuspendLayout();
            this.lowerPanel.SuspendLayout();
            this.dataRootGrid.SuspendLayout();
            this.dataLeftPanel.SuspendLayout();
            this.dataRightPanel.SuspendLayout();
            this.LibRightHidingPanel.SuspendLayout();
            this.LibRightTab.SuspendLayout();
            this.LibRightTabPage.SuspendLayout();
            this.LibRightGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LibNumericUpDown)).BeginInit();
            this.statusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.templateFileWatcher)).BeginInit();
            this.SuspendLayout();
            // 
            // rootGrid
            // 
            this.rootGrid.ColumnCount = 1;
            this.rootGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootGrid.Controls.Add(this.hintLabel, 0, 2);
            this.rootGrid.Controls.Add(this.MainMenuTabs, 0, 0);
            this.rootGrid.Controls.Add(this.lowerPanel, 0, 1);
            this.rootGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rootGrid.Location = new System.Drawing.Point(0, 0);
            this.rootGrid.Name = "rootGrid";
            this.rootGrid.RowCount = 3;
            this.rootGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.rootGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.rootGrid.Size = new System.Drawing.Size(865, 554);
            this.rootGrid.TabIndex = 0;
            // 
            // hintLabel
            // 
            this.hintLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.hintLabel.ContextMenuStrip = this.contextMenuStrip1;
            this.hintLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.hintLabel.Location = new System.Drawing.Point(3, 474);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new System.Drawing.Size(859, 58);
            this.hintLabel.TabIndex = 19;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(156, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.CheckOnClick = true;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(155, 22);
            this.toolStripMenuItem1.Text = "Показать коды";
            this.toolStripMenuItem1.CheckedChanged += new System.EventHandler(this.toolStripMenuItem1_CheckedChanged);
            // 
            // MainMenuTabs
            // 
            this.MainMenuTabs.Controls.Add(this.filePage);
            this.MainMenuTabs.Controls.Add(this.devicePage);
            this.MainMenuTabs.Controls.Add(this.devRemPage);
            this.MainMenuTabs.Controls.Add(this.settingsPage);
            this.MainMenuTabs.Controls.Add(this.eventsPage);
            this.MainMenuTabs.Controls.Add(this.helpPage);
            this.MainMenuTabs.Controls.Add(this.MenuTabDebugPage);
            this.MainMenuTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainMenuTabs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.MainMenuTabs.ItemSize = new System.Drawing.Size(126, 22);
            this.MainMenuTabs.Location = new System.Drawing.Point(3, 3);
            this.MainMenuTabs.Name = "MainMenuTabs";
            this.MainMenuTabs.Padding = new System.Drawing.Point(16, 2);
            this.MainMenuTabs.SelectedIndex = 0;
            this.MainMenuTabs.Size = new System.Drawing.Size(859, 122);
            this.MainMenuTabs.TabIndex = 1;
            this.MainMenuTabs.SelectedIndexChanged += new System.EventHandler(this.MainMenuTabs_SelectedIndexChanged);
            // 
            // filePage
            // 
            this.filePage.Controls.Add(this.tableLayoutPanel1);
            this.filePage.Location = new System.Drawing.Point(4, 26);
            this.filePage.Margin = new System.Windows.Forms.Padding(0);
            this.filePage.Name = "filePage";
            this.filePage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.filePage.Size = new System.Drawing.Size(851, 92);
            this.filePage.TabIndex = 0;
            this.filePage.Text = "Файл";
            this.filePage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.CadetBlue;
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 235F));
            this.tableLayoutPanel1.Controls.Add(this.buttonPrint, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonNewFile, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonPrintPreview, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOpenFile, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonSaveAsFile, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonSaveFile, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(7, 7, 7, 7);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // buttonPrint
            // 
            this.buttonPrint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonPrint.Location = new System.Drawing.Point(414, 7);
            this.buttonPrint.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonPrint.Name = "buttonPrint";
            this.tableLayoutPanel1.SetRowSpan(this.buttonPrint, 2);
            this.buttonPrint.Size = new System.Drawing.Size(86, 72);
            this.buttonPrint.TabIndex = 10;
            this.buttonPrint.Text = "Печать";
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonNewFile
            // 
            this.buttonNewFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonNewFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonNewFile.Location = new System.Drawing.Point(14, 7);
            this.buttonNewFile.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonNewFile.Name = "buttonNewFile";
            this.tableLayoutPanel1.SetRowSpan(this.buttonNewFile, 2);
            this.buttonNewFile.Size = new System.Drawing.Size(86, 72);
            this.buttonNewFile.TabIndex = 6;
            this.buttonNewFile.Text = "Новый";
            this.buttonNewFile.UseVisualStyleBackColor = true;
            this.buttonNewFile.Click += new System.EventHandler(this.buttonNewFile_Click);
            // 
            // buttonPrintPreview
            // 
            this.buttonPrintPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPrintPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonPrintPreview.Location = new System.Drawing.Point(514, 7);
            this.buttonPrintPreview.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonPrintPreview.Name = "buttonPrintPreview";
            this.tableLayoutPanel1.SetRowSpan(this.buttonPrintPreview, 2);
            this.buttonPrintPreview.Size = new System.Drawing.Size(86, 72);
            this.buttonPrintPreview.TabIndex = 11;
            this.buttonPrintPreview.Text = "Просмотр";
            this.buttonPrintPreview.UseVisualStyleBackColor = true;
            this.buttonPrintPreview.Click += new System.EventHandler(this.buttonPrintPreview_Click);
            // 
            // buttonOpenFile
            // 
            this.buttonOpenFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOpenFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonOpenFile.Location = new System.Drawing.Point(114, 7);
            this.buttonOpenFile.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonOpenFile.Name = "buttonOpenFile";
            this.tableLayoutPanel1.SetRowSpan(this.buttonOpenFile, 2);
            this.buttonOpenFile.Size = new System.Drawing.Size(86, 72);
            this.buttonOpenFile.TabIndex = 7;
            this.buttonOpenFile.Text = "Открыть";
            this.buttonOpenFile.UseVisualStyleBackColor = true;
            this.buttonOpenFile.Click += new System.EventHandler(this.buttonOpenFile_Click);
            // 
            // buttonSaveAsFile
            // 
            this.buttonSaveAsFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSaveAsFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonSaveAsFile.Location = new System.Drawing.Point(314, 7);
            this.buttonSaveAsFile.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonSaveAsFile.Name = "buttonSaveAsFile";
            this.tableLayoutPanel1.SetRowSpan(this.buttonSaveAsFile, 2);
            this.buttonSaveAsFile.Size = new System.Drawing.Size(86, 72);
            this.buttonSaveAsFile.TabIndex = 9;
            this.buttonSaveAsFile.Text = "Сохр. как";
            this.buttonSaveAsFile.UseVisualStyleBackColor = true;
            this.buttonSaveAsFile.Click += new System.EventHandler(this.buttonSaveAsFile_Click);
            // 
            // buttonSaveFile
            // 
            this.buttonSaveFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSaveFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonSaveFile.Location = new System.Drawing.Point(214, 7);
            this.buttonSaveFile.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonSaveFile.Name = "buttonSaveFile";
            this.tableLayoutPanel1.SetRowSpan(this.buttonSaveFile, 2);
            this.buttonSaveFile.Size = new System.Drawing.Size(86, 72);
            this.buttonSaveFile.TabIndex = 8;
            this.buttonSaveFile.Text = "Сохранить";
            this.buttonSaveFile.UseVisualStyleBackColor = true;
            this.buttonSaveFile.Click += new System.EventHandler(this.buttonSaveFile_Click);
            // 
            // devicePage
            // 
            this.devicePage.BackColor = System.Drawing.Color.Transparent;
            this.devicePage.Controls.Add(this.tableLayoutPanel2);
            this.devicePage.Location = new System.Drawing.Point(4, 26);
            this.devicePage.Margin = new System.Windows.Forms.Padding(0);
            this.devicePage.Name = "devicePage";
            this.devicePage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.devicePage.Size = new System.Drawing.Size(851, 92);
            this.devicePage.TabIndex = 1;
            this.devicePage.Text = "Настройки USB";
            this.devicePage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.CadetBlue;

            this.tableLayoutPanel2.ColumnCount = 9;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this.tableLayoutPanel2.Controls.Add(this.buttonGetDevice, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonRemoteWrite, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonRemoteRead, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonSerialConnect, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonSerialWrite, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonSerialRead, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel6, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel9, 7, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.Padding = new System.Windows.Forms.Padding(7, 7, 7, 7);
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel2.TabIndex = 17;
            // 
            // buttonGetDevice
            // 
            this.buttonGetDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonGetDevice.Location = new System.Drawing.Point(324, 7);
            this.buttonGetDevice.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonGetDevice.Name = "buttonGetDevice";
            this.tableLayoutPanel2.SetRowSpan(this.buttonGetDevice, 2);
            this.buttonGetDevice.Size = new System.Drawing.Size(86, 72);
            this.buttonGetDevice.TabIndex = 27;
            this.buttonGetDevice.Text = "Тип устр.";
            this.toolTip1.SetToolTip(this.buttonGetDevice, "Нажмите, чтобы определить, какое устройство подключено");
            this.buttonGetDevice.UseVisualStyleBackColor = true;
            this.buttonGetDevice.Click += new System.EventHandler(this.buttonGetDevice_Click);
            // 
            // buttonRemoteWrite
            // 
            this.buttonRemoteWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemoteWrite.Location = new System.Drawing.Point(624, 7);
            this.buttonRemoteWrite.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonRemoteWrite.Name = "buttonRemoteWrite";
            this.tableLayoutPanel2.SetRowSpan(this.buttonRemoteWrite, 2);
            this.buttonRemoteWrite.Size = new System.Drawing.Size(86, 72);
            this.buttonRemoteWrite.TabIndex = 26;
            this.buttonRemoteWrite.Text = "---";
            this.buttonRemoteWrite.UseVisualStyleBackColor = true;
            this.buttonRemoteWrite.Click += new System.EventHandler(this.buttonRemoteWrite_Click);
            // 
            // buttonRemoteRead
            // 
            this.buttonRemoteRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemoteRead.Location = new System.Drawing.Point(524, 7);
            this.buttonRemoteRead.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonRemoteRead.Name = "buttonRemoteRead";
            this.tableLayoutPanel2.SetRowSpan(this.buttonRemoteRead, 2);
            this.buttonRemoteRead.Size = new System.Drawing.Size(86, 72);
            this.buttonRemoteRead.TabIndex = 25;
            this.buttonRemoteRead.Text = "Задать пароль";
            this.toolTip1.SetToolTip(this.buttonRemoteRead, "Задать пароль установщика в устройстве");
            this.buttonRemoteRead.UseVisualStyleBackColor = true;
            this.buttonRemoteRead.Click += new System.EventHandler(this.buttonRemoteRead_Click);
            // 
            // buttonSerialConnect
            // 
            this.buttonSerialConnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSerialConnect.Location = new System.Drawing.Point(424, 7);
            this.buttonSerialConnect.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonSerialConnect.Name = "buttonSerialConnect";
            this.tableLayoutPanel2.SetRowSpan(this.buttonSerialConnect, 2);
            this.buttonSerialConnect.Size = new System.Drawing.Size(86, 72);
            this.buttonSerialConnect.TabIndex = 18;
            this.buttonSerialConnect.Text = "Ключ ТМ";
            this.buttonSerialConnect.UseVisualStyleBackColor = true;
            this.buttonSerialConnect.Visible = false;
            this.buttonSerialConnect.Click += new System.EventHandler(this.buttonSerialConnect_Click);
            // 
            // buttonSerialWrite
            // 
            this.buttonSerialWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSerialWrite.Location = new System.Drawing.Point(224, 7);
            this.buttonSerialWrite.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonSerialWrite.Name = "buttonSerialWrite";
            this.tableLayoutPanel2.SetRowSpan(this.buttonSerialWrite, 2);
            this.buttonSerialWrite.Size = new System.Drawing.Size(86, 72);
            this.buttonSerialWrite.TabIndex = 20;
            this.buttonSerialWrite.Text = "Запись";
            this.toolTip1.SetToolTip(this.buttonSerialWrite, "Нажмите для записи настроек");
            this.buttonSerialWrite.UseVisualStyleBackColor = true;
            this.buttonSerialWrite.Click += new System.EventHandler(this.buttonSerialWrite_Click);
            // 
            // buttonSerialRead
            // 
            this.buttonSerialRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSerialRead.Location = new System.Drawing.Point(124, 7);
            this.buttonSerialRead.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonSerialRead.Name = "buttonSerialRead";
            this.tableLayoutPanel2.SetRowSpan(this.buttonSerialRead, 2);
            this.buttonSerialRead.Size = new System.Drawing.Size(86, 72);
            this.buttonSerialRead.TabIndex = 19;
            this.buttonSerialRead.Text = "Чтение";
            this.toolTip1.SetToolTip(this.buttonSerialRead, "Нажмите для чтения настроек");
            this.buttonSerialRead.UseVisualStyleBackColor = true;
            this.buttonSerialRead.Click += new System.EventHandler(this.buttonSerialRead_Click);
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 1;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel6.Controls.Add(this.ComPortChoice, 0, 1);
            this.tableLayoutPanel6.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel6.Location = new System.Drawing.Point(7, 7);
            this.tableLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 2;
            this.tableLayoutPanel2.SetRowSpan(this.tableLayoutPanel6, 2);
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel6.Size = new System.Drawing.Size(110, 72);
            this.tableLayoutPanel6.TabIndex = 24;
            // 
            // ComPortChoice
            // 
            this.ComPortChoice.Dock = System.Windows.Forms.DockStyle.Top;
            this.ComPortChoice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComPortChoice.FormattingEnabled = true;
            this.ComPortChoice.Location = new System.Drawing.Point(7, 36);
            this.ComPortChoice.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.ComPortChoice.Name = "ComPortChoice";
            this.ComPortChoice.Size = new System.Drawing.Size(96, 24);
            this.ComPortChoice.TabIndex = 22;
            this.ComPortChoice.SelectedIndexChanged += new System.EventHandler(this.ComPortChoice_SelectedIndexChanged);
            this.ComPortChoice.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ComPortChoice_MouseDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 36);
            this.label2.TabIndex = 26;
            this.label2.Text = "Выберите номер порта";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel9
            // 
            this.tableLayoutPanel9.ColumnCount = 1;
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this.tableLayoutPanel9.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel9.Controls.Add(this.tbServCode1, 0, 1);
            this.tableLayoutPanel9.Controls.Add(this.label4, 0, 0);
            this.tableLayoutPanel9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel9.Location = new System.Drawing.Point(720, 10);
            this.tableLayoutPanel9.Name = "tableLayoutPanel9";
            this.tableLayoutPanel9.RowCount = 2;
            this.tableLayoutPanel2.SetRowSpan(this.tableLayoutPanel9, 2);
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.tableLayoutPanel9.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tableLayoutPanel9.Size = new System.Drawing.Size(104, 66);
            this.tableLayoutPanel9.TabIndex = 28;
            // 
            // tbServCode1
            // 
            this.tbServCode1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbServCode1.Location = new System.Drawing.Point(15, 42);
            this.tbServCode1.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.tbServCode1.MaxLength = 8;
            this.tbServCode1.Name = "tbServCode1";
            this.tbServCode1.PasswordChar = '*';
            this.tbServCode1.Size = new System.Drawing.Size(74, 22);
            this.tbServCode1.TabIndex = 0;
            this.tbServCode1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.tbServCode1, "Введить пароль, если активирован в устройстве");
            this.tbServCode1.TextChanged += new System.EventHandler(this.tbServCode1_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(98, 39);
            this.label4.TabIndex = 1;
            this.label4.Text = "Пароль установщика";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // devRemPage
            // 
            this.devRemPage.BackColor = System.Drawing.Color.Transparent;
            this.devRemPage.Controls.Add(this.tableLayoutPanel7);
            this.devRemPage.Location = new System.Drawing.Point(4, 26);
            this.devRemPage.Margin = new System.Windows.Forms.Padding(0);
            this.devRemPage.Name = "devRemPage";
            this.devRemPage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.devRemPage.Size = new System.Drawing.Size(851, 92);
            this.devRemPage.TabIndex = 6;
            this.devRemPage.Text = "Online";
            this.devRemPage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel7
            // 
            this.tableLayoutPanel7.BackColor = System.Drawing.Color.CadetBlue;
            this.tableLayoutPanel7.ColumnCount = 9;
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutPanel7.Controls.Add(this.buttonDevInfo, 3, 0);
            this.tableLayoutPanel7.Controls.Add(this.buttonRemRead, 1, 0);
            this.tableLayoutPanel7.Controls.Add(this.buttonRemWrite, 2, 0);
            this.tableLayoutPanel7.Controls.Add(this.buttonRemConnect, 5, 0);
            this.tableLayoutPanel7.Controls.Add(this.buttonSetGprs, 4, 0);
            this.tableLayoutPanel7.Controls.Add(this.buttonCmdControl, 6, 0);
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel8, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel10, 7, 0);
            this.tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel7.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel7.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.Padding = new System.Windows.Forms.Padding(7, 7, 7, 7);
            this.tableLayoutPanel7.RowCount = 2;
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel7.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel7.TabIndex = 18;
            // 
            // buttonDevInfo
            // 
            this.buttonDevInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonDevInfo.Location = new System.Drawing.Point(324, 7);
            this.buttonDevInfo.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonDevInfo.Name = "buttonDevInfo";
            this.tableLayoutPanel7.SetRowSpan(this.buttonDevInfo, 2);
            this.buttonDevInfo.Size = new System.Drawing.Size(86, 72);
            this.buttonDevInfo.TabIndex = 27;
            this.buttonDevInfo.Text = "Тип устр.";
            this.toolTip1.SetToolTip(this.buttonDevInfo, "Проверить доступность устройства и получить информацию о нем.\r Устройство должно б" +
        "ыть подключено к GPRS серверу");
            this.buttonDevInfo.UseVisualStyleBackColor = true;
            this.buttonDevInfo.Click += new System.EventHandler(this.buttonDevInfo_Click);
            // 
            // buttonRemRead
            // 
            this.buttonRemRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemRead.Location = new System.Drawing.Point(124, 7);
            this.buttonRemRead.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonRemRead.Name = "buttonRemRead";
            this.tableLayoutPanel7.SetRowSpan(this.buttonRemRead, 2);
            this.buttonRemRead.Size = new System.Drawing.Size(86, 72);
            this.buttonRemRead.TabIndex = 25;
            this.buttonRemRead.Text = "Чтение";
            this.toolTip1.SetToolTip(this.buttonRemRead, "Удаленное чтение настроек. Устройство должно быть подключено к GPRS серверу");
            this.buttonRemRead.UseVisualStyleBackColor = true;
            this.buttonRemRead.Click += new System.EventHandler(this.buttonRemRead_Click);
            // 
            // buttonRemWrite
            // 
            this.buttonRemWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemWrite.Location = new System.Drawing.Point(224, 7);
            this.buttonRemWrite.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonRemWrite.Name = "buttonRemWrite";
            this.tableLayoutPanel7.SetRowSpan(this.buttonRemWrite, 2);
            this.buttonRemWrite.Size = new System.Drawing.Size(86, 72);
            this.buttonRemWrite.TabIndex = 26;
            this.buttonRemWrite.Text = "Запись";
            this.toolTip1.SetToolTip(this.buttonRemWrite, "Удаленная запись настроек. Устройство должно быть подключено к GPRS серверу");
            this.buttonRemWrite.UseVisualStyleBackColor = true;
            this.buttonRemWrite.Click += new System.EventHandler(this.buttonRemWrite_Click);
            // 
            // buttonRemConnect
            // 
            this.buttonRemConnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonRemConnect.Location = new System.Drawing.Point(524, 7);
            this.buttonRemConnect.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonRemConnect.Name = "buttonRemConnect";
            this.tableLayoutPanel7.SetRowSpan(this.buttonRemConnect, 2);
            this.buttonRemConnect.Size = new System.Drawing.Size(86, 72);
            this.buttonRemConnect.TabIndex = 18;
            this.buttonRemConnect.Text = "Список";
            this.toolTip1.SetToolTip(this.buttonRemConnect, "Получить список объектов, программирование которых возможно удаленно");
            this.buttonRemConnect.UseVisualStyleBackColor = true;
            this.buttonRemConnect.Click += new System.EventHandler(this.buttonRemConnect_Click);
            // 
            // buttonSetGprs
            // 
            this.buttonSetGprs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSetGprs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.buttonSetGprs.Location = new System.Drawing.Point(424, 7);
            this.buttonSetGprs.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonSetGprs.Name = "buttonSetGprs";
            this.tableLayoutPanel7.SetRowSpan(this.buttonSetGprs, 2);
            this.buttonSetGprs.Size = new System.Drawing.Size(86, 72);
            this.buttonSetGprs.TabIndex = 27;
            this.buttonSetGprs.Text = "GPRS сервер";
            this.toolTip1.SetToolTip(this.buttonSetGprs, "Настройки GPRS сервера");
            this.buttonSetGprs.UseVisualStyleBackColor = true;
            this.buttonSetGprs.Click += new System.EventHandler(this.buttonSetGprs_Click);
            // 
            // buttonCmdControl
            // 
            this.buttonCmdControl.BackColor = System.Drawing.Color.CadetBlue;
            this.buttonCmdControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCmdControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.buttonCmdControl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonCmdControl.Location = new System.Drawing.Point(624, 7);
            this.buttonCmdControl.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonCmdControl.Name = "buttonCmdControl";
            this.tableLayoutPanel7.SetRowSpan(this.buttonCmdControl, 2);
            this.buttonCmdControl.Size = new System.Drawing.Size(86, 72);
            this.buttonCmdControl.TabIndex = 27;
            this.buttonCmdControl.Text = "Удаленное Управление";
            this.toolTip1.SetToolTip(this.buttonCmdControl, "Управление устройством");
            this.buttonCmdControl.UseVisualStyleBackColor = true;
            this.buttonCmdControl.Click += new System.EventHandler(this.buttonCmdControl_Click);
            // 
            // tableLayoutPanel8
            // 
            this.tableLayoutPanel8.ColumnCount = 1;
            this.tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel8.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel8.Controls.Add(this.tboxNumObj, 0, 1);
            this.tableLayoutPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel8.Location = new System.Drawing.Point(7, 7);
            this.tableLayoutPanel8.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            this.tableLayoutPanel8.RowCount = 2;
            this.tableLayoutPanel7.SetRowSpan(this.tableLayoutPanel8, 2);
            this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel8.Size = new System.Drawing.Size(110, 72);
            this.tableLayoutPanel8.TabIndex = 24;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label3.Location = new System.Drawing.Point(0, 4);
            this.label3.Margin = new System.Windows.Forms.Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 32);
            this.label3.TabIndex = 0;
            this.label3.Text = "Введите номер объекта:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tboxNumObj
            // 
            this.tboxNumObj.Dock = System.Windows.Forms.DockStyle.Top;
            this.tboxNumObj.Location = new System.Drawing.Point(23, 36);
            this.tboxNumObj.Margin = new System.Windows.Forms.Padding(23, 0, 25, 0);
            this.tboxNumObj.MaxLength = 8;
            this.tboxNumObj.Name = "tboxNumObj";
            this.tboxNumObj.Size = new System.Drawing.Size(62, 22);
            this.tboxNumObj.TabIndex = 28;
            this.tboxNumObj.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tableLayoutPanel10
            // 
            this.tableLayoutPanel10.ColumnCount = 1;
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel10.Controls.Add(this.label5, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.tbServCode2, 0, 1);
            this.tableLayoutPanel10.Location = new System.Drawing.Point(720, 10);
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            this.tableLayoutPanel10.RowCount = 2;
            this.tableLayoutPanel7.SetRowSpan(this.tableLayoutPanel10, 2);
            this.tableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel10.Size = new System.Drawing.Size(104, 66);
            this.tableLayoutPanel10.TabIndex = 28;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(98, 33);
            this.label5.TabIndex = 0;
            this.label5.Text = "Пароль установщика";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tbServCode2
            // 
            this.tbServCode2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbServCode2.Location = new System.Drawing.Point(15, 36);
            this.tbServCode2.Margin = new System.Windows.Forms.Padding(15, 3, 15, 3);
            this.tbServCode2.MaxLength = 8;
            this.tbServCode2.Name = "tbServCode2";
            this.tbServCode2.PasswordChar = '*';
            this.tbServCode2.Size = new System.Drawing.Size(74, 22);
            this.tbServCode2.TabIndex = 1;
            this.tbServCode2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.toolTip1.SetToolTip(this.tbServCode2, "Введите пароль, если активирован в устройстве");
            this.tbServCode2.TextChanged += new System.EventHandler(this.tbServCode2_TextChanged);
            // 
            // settingsPage
            // 
            this.settingsPage.Controls.Add(this.tableLayoutPanel3);
            this.settingsPage.Location = new System.Drawing.Point(4, 26);
            this.settingsPage.Margin = new System.Windows.Forms.Padding(0);
            this.settingsPage.Name = "settingsPage";
            this.settingsPage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.settingsPage.Size = new System.Drawing.Size(851, 92);
            this.settingsPage.TabIndex = 2;
            this.settingsPage.Text = "Выбор устройства";
            this.settingsPage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.BackColor = System.Drawing.Color.CadetBlue;
            this.tableLayoutPanel3.ColumnCount = 9;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 274F));
            this.tableLayoutPanel3.Controls.Add(this.btnTmGprs, 3, 0);
            this.tableLayoutPanel3.Controls.Add(this.templateComboBox, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.Padding = new System.Windows.Forms.Padding(7, 7, 7, 7);
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel3.TabIndex = 18;
            // 
            // btnTmGprs
            // 
            this.btnTmGprs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnTmGprs.Location = new System.Drawing.Point(314, 7);
            this.btnTmGprs.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.btnTmGprs.Name = "btnTmGprs";
            this.tableLayoutPanel3.SetRowSpan(this.btnTmGprs, 2);
            this.btnTmGprs.Size = new System.Drawing.Size(86, 72);
            this.btnTmGprs.TabIndex = 19;
            this.btnTmGprs.Text = "Ключ ТМ";
            this.btnTmGprs.UseVisualStyleBackColor = true;
            this.btnTmGprs.Click += new System.EventHandler(this.btnTmGprs_Click);
            // 
            // templateComboBox
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.templateComboBox, 2);
            this.templateComboBox.DisplayMember = "FileName";
            this.templateComboBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.templateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.templateComboBox.FormattingEnabled = true;
            this.templateComboBox.Location = new System.Drawing.Point(14, 55);
            this.templateComboBox.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.templateComboBox.Name = "templateComboBox";
            this.templateComboBox.Size = new System.Drawing.Size(186, 24);
            this.templateComboBox.TabIndex = 1;
            this.templateComboBox.ValueMember = "FileName";
            this.templateComboBox.SelectionChangeCommitted += new System.EventHandler(this.templateComboBox_SelectionChangeCommitted);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.tableLayoutPanel3.SetColumnSpan(this.label1, 2);
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(10, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(194, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Выберите устройство";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // eventsPage
            // 
            this.eventsPage.Controls.Add(this.tableLayoutPanel5);
            this.eventsPage.Location = new System.Drawing.Point(4, 26);
            this.eventsPage.Margin = new System.Windows.Forms.Padding(0);
            this.eventsPage.Name = "eventsPage";
            this.eventsPage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.eventsPage.Size = new System.Drawing.Size(851, 92);
            this.eventsPage.TabIndex = 3;
            this.eventsPage.Text = "События";
            this.eventsPage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.BackColor = System.Drawing.Color.CadetBlue;
            this.tableLayoutPanel5.ColumnCount = 9;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 246F));
            this.tableLayoutPanel5.Controls.Add(this.buttonEventsRemoteClear, 5, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonEventsRemoteRead, 4, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonEventsClear, 3, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonEventsOpen, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonEventsSaveAs, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.buttonEventsSerialRead, 2, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.Padding = new System.Windows.Forms.Padding(7, 7, 7, 7);
            this.tableLayoutPanel5.RowCount = 2;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel5.TabIndex = 20;
            // 
            // buttonEventsRemoteClear
            // 
            this.buttonEventsRemoteClear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEventsRemoteClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonEventsRemoteClear.Location = new System.Drawing.Point(514, 7);
            this.buttonEventsRemoteClear.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonEventsRemoteClear.Name = "buttonEventsRemoteClear";
            this.tableLayoutPanel5.SetRowSpan(this.buttonEventsRemoteClear, 2);
            this.buttonEventsRemoteClear.Size = new System.Drawing.Size(86, 72);
            this.buttonEventsRemoteClear.TabIndex = 29;
            this.buttonEventsRemoteClear.Text = "Удаленная очистка";
            this.toolTip1.SetToolTip(this.buttonEventsRemoteClear, "Удаленное стирание журнала событий");
            this.buttonEventsRemoteClear.UseVisualStyleBackColor = true;
            this.buttonEventsRemoteClear.Click += new System.EventHandler(this.buttonEventsRemoteClear_Click);
            // 
            // buttonEventsRemoteRead
            // 
            this.buttonEventsRemoteRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEventsRemoteRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonEventsRemoteRead.Location = new System.Drawing.Point(414, 7);
            this.buttonEventsRemoteRead.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonEventsRemoteRead.Name = "buttonEventsRemoteRead";
            this.tableLayoutPanel5.SetRowSpan(this.buttonEventsRemoteRead, 2);
            this.buttonEventsRemoteRead.Size = new System.Drawing.Size(86, 72);
            this.buttonEventsRemoteRead.TabIndex = 28;
            this.buttonEventsRemoteRead.Text = "Удаленное чтение";
            this.toolTip1.SetToolTip(this.buttonEventsRemoteRead, "Удаленное чтение журнала событий");
            this.buttonEventsRemoteRead.UseVisualStyleBackColor = true;
            this.buttonEventsRemoteRead.Click += new System.EventHandler(this.buttonEventsRemoteRead_Click);
            // 
            // buttonEventsClear
            // 
            this.buttonEventsClear.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEventsClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonEventsClear.Location = new System.Drawing.Point(314, 7);
            this.buttonEventsClear.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonEventsClear.Name = "buttonEventsClear";
            this.tableLayoutPanel5.SetRowSpan(this.buttonEventsClear, 2);
            this.buttonEventsClear.Size = new System.Drawing.Size(86, 72);
            this.buttonEventsClear.TabIndex = 27;
            this.buttonEventsClear.Text = "Очистить";
            this.toolTip1.SetToolTip(this.buttonEventsClear, "Стирание журнала событий");
            this.buttonEventsClear.UseVisualStyleBackColor = true;
            this.buttonEventsClear.Click += new System.EventHandler(this.buttonEventsClear_Click);
            // 
            // buttonEventsOpen
            // 
            this.buttonEventsOpen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEventsOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonEventsOpen.Location = new System.Drawing.Point(114, 7);
            this.buttonEventsOpen.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonEventsOpen.Name = "buttonEventsOpen";
            this.tableLayoutPanel5.SetRowSpan(this.buttonEventsOpen, 2);
            this.buttonEventsOpen.Size = new System.Drawing.Size(86, 72);
            this.buttonEventsOpen.TabIndex = 26;
            this.buttonEventsOpen.Text = "Открыть";
            this.buttonEventsOpen.UseVisualStyleBackColor = true;
            this.buttonEventsOpen.Click += new System.EventHandler(this.buttonEventsOpen_Click);
            // 
            // buttonEventsSaveAs
            // 
            this.buttonEventsSaveAs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEventsSaveAs.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonEventsSaveAs.Location = new System.Drawing.Point(14, 7);
            this.buttonEventsSaveAs.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonEventsSaveAs.Name = "buttonEventsSaveAs";
            this.tableLayoutPanel5.SetRowSpan(this.buttonEventsSaveAs, 2);
            this.buttonEventsSaveAs.Size = new System.Drawing.Size(86, 72);
            this.buttonEventsSaveAs.TabIndex = 25;
            this.buttonEventsSaveAs.Text = "Сохр. как";
            this.buttonEventsSaveAs.UseVisualStyleBackColor = true;
            this.buttonEventsSaveAs.Click += new System.EventHandler(this.buttonEventsSaveAs_Click);
            // 
            // buttonEventsSerialRead
            // 
            this.buttonEventsSerialRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonEventsSerialRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.buttonEventsSerialRead.Location = new System.Drawing.Point(214, 7);
            this.buttonEventsSerialRead.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonEventsSerialRead.Name = "buttonEventsSerialRead";
            this.tableLayoutPanel5.SetRowSpan(this.buttonEventsSerialRead, 2);
            this.buttonEventsSerialRead.Size = new System.Drawing.Size(86, 72);
            this.buttonEventsSerialRead.TabIndex = 24;
            this.buttonEventsSerialRead.Text = "Чтение";
            this.toolTip1.SetToolTip(this.buttonEventsSerialRead, "Чтение журнала событий");
            this.buttonEventsSerialRead.UseVisualStyleBackColor = true;
            this.buttonEventsSerialRead.Click += new System.EventHandler(this.buttonEventsSerialRead_Click);
            // 
            // helpPage
            // 
            this.helpPage.Controls.Add(this.tableLayoutPanel4);
            this.helpPage.Location = new System.Drawing.Point(4, 26);
            this.helpPage.Margin = new System.Windows.Forms.Padding(0);
            this.helpPage.Name = "helpPage";
            this.helpPage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.helpPage.Size = new System.Drawing.Size(851, 92);
            this.helpPage.TabIndex = 4;
            this.helpPage.Text = "Помощь";
            this.helpPage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.BackColor = System.Drawing.Color.CadetBlue;
            this.tableLayoutPanel4.ColumnCount = 9;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 184F));
            this.tableLayoutPanel4.Controls.Add(this.panelVersionText, 6, 0);
            this.tableLayoutPanel4.Controls.Add(this.buttonHelp, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.panelAboutText, 1, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.Padding = new System.Windows.Forms.Padding(7, 7, 7, 7);
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(845, 86);
            this.tableLayoutPanel4.TabIndex = 19;
            // 
            // panelVersionText
            // 
            this.panelVersionText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.panelVersionText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel4.SetColumnSpan(this.panelVersionText, 2);
            this.panelVersionText.Controls.Add(this.VersionText);
            this.panelVersionText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelVersionText.Location = new System.Drawing.Point(610, 8);
            this.panelVersionText.Margin = new System.Windows.Forms.Padding(3, 1, 7, 1);
            this.panelVersionText.Name = "panelVersionText";
            this.panelVersionText.Padding = new System.Windows.Forms.Padding(1);
            this.tableLayoutPanel4.SetRowSpan(this.panelVersionText, 2);
            this.panelVersionText.Size = new System.Drawing.Size(190, 70);
            this.panelVersionText.TabIndex = 29;
            // 
            // VersionText
            // 
            this.VersionText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.VersionText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.VersionText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.VersionText.Location = new System.Drawing.Point(1, 1);
            this.VersionText.Margin = new System.Windows.Forms.Padding(0);
            this.VersionText.Name = "VersionText";
            this.VersionText.ReadOnly = true;
            this.VersionText.Size = new System.Drawing.Size(186, 66);
            this.VersionText.TabIndex = 29;
            this.VersionText.Text = "version text";
            // 
            // buttonHelp
            // 
            this.buttonHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.buttonHelp.Location = new System.Drawing.Point(14, 7);
            this.buttonHelp.Margin = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.buttonHelp.Name = "buttonHelp";
            this.tableLayoutPanel4.SetRowSpan(this.buttonHelp, 2);
            this.buttonHelp.Size = new System.Drawing.Size(86, 72);
            this.buttonHelp.TabIndex = 27;
            this.buttonHelp.Text = "Справка";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // panelAboutText
            // 
            this.panelAboutText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.panelAboutText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel4.SetColumnSpan(this.panelAboutText, 5);
            this.panelAboutText.Controls.Add(this.AboutText);
            this.panelAboutText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAboutText.Location = new System.Drawing.Point(114, 8);
            this.panelAboutText.Margin = new System.Windows.Forms.Padding(7, 1, 3, 1);
            this.panelAboutText.Name = "panelAboutText";
            this.panelAboutText.Padding = new System.Windows.Forms.Padding(1);
            this.tableLayoutPanel4.SetRowSpan(this.panelAboutText, 2);
            this.panelAboutText.Size = new System.Drawing.Size(490, 70);
            this.panelAboutText.TabIndex = 28;
            // 
            // AboutText
            // 
            this.AboutText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.AboutText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.AboutText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AboutText.Location = new System.Drawing.Point(1, 1);
            this.AboutText.Margin = new System.Windows.Forms.Padding(0);
            this.AboutText.Name = "AboutText";
            this.AboutText.ReadOnly = true;
            this.AboutText.Size = new System.Drawing.Size(486, 66);
            this.AboutText.TabIndex = 29;
            this.AboutText.Text = "about text";
            this.AboutText.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.AboutText_LinkClicked);
            // 
            // MenuTabDebugPage
            // 
            this.MenuTabDebugPage.Controls.Add(this.buttonDumpSegmentsStats);
            this.MenuTabDebugPage.Controls.Add(this.buttonDumpFreeBits);
            this.MenuTabDebugPage.Controls.Add(this.buttonDumpStats);
            this.MenuTabDebugPage.Location = new System.Drawing.Point(4, 26);
            this.MenuTabDebugPage.Margin = new System.Windows.Forms.Padding(0);
            this.MenuTabDebugPage.Name = "MenuTabDebugPage";
            this.MenuTabDebugPage.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.MenuTabDebugPage.Size = new System.Drawing.Size(851, 92);
            this.MenuTabDebugPage.TabIndex = 5;
            this.MenuTabDebugPage.Text = "Отладка";
            this.MenuTabDebugPage.UseVisualStyleBackColor = true;
            // 
            // buttonDumpSegmentsStats
            // 
            this.buttonDumpSegmentsStats.AutoSize = true;
            this.buttonDumpSegmentsStats.Location = new System.Drawing.Point(137, 17);
            this.buttonDumpSegmentsStats.Name = "buttonDumpSegmentsStats";
            this.buttonDumpSegmentsStats.Size = new System.Drawing.Size(103, 30);
            this.buttonDumpSegmentsStats.TabIndex = 2;
            this.buttonDumpSegmentsStats.Text = "Сегменты";
            this.buttonDumpSegmentsStats.UseVisualStyleBackColor = true;
            this.buttonDumpSegmentsStats.Click += new System.EventHandler(this.buttonDumpSegmentsStats_Click);
            // 
            // buttonDumpFreeBits
            // 
            this.buttonDumpFreeBits.AutoSize = true;
            this.buttonDumpFreeBits.Location = new System.Drawing.Point(247, 17);
            this.buttonDumpFreeBits.Name = "buttonDumpFreeBits";
            this.buttonDumpFreeBits.Size = new System.Drawing.Size(162, 30);
            this.buttonDumpFreeBits.TabIndex = 1;
            this.buttonDumpFreeBits.Text = "Свободные биты";
            this.buttonDumpFreeBits.UseVisualStyleBackColor = true;
            this.buttonDumpFreeBits.Click += new System.EventHandler(this.buttonDumpFreeBits_Click);
            // 
            // buttonDumpStats
            // 
            this.buttonDumpStats.AutoSize = true;
            this.buttonDumpStats.Location = new System.Drawing.Point(25, 17);
            this.buttonDumpStats.Name = "buttonDumpStats";
            this.buttonDumpStats.Size = new System.Drawing.Size(119, 30);
            this.buttonDumpStats.TabIndex = 0;
            this.buttonDumpStats.Text = "Статистика";
            this.buttonDumpStats.UseVisualStyleBackColor = true;
            this.buttonDumpStats.Click += new System.EventHandler(this.buttonDumpStats_Click);
            // 
            // lowerPanel
            // 
            this.lowerPanel.Controls.Add(this.dataRootGrid);
            this.lowerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lowerPanel.Location = new System.Drawing.Point(3, 131);
            this.lowerPanel.Name = "lowerPanel";
            this.lowerPanel.Size = new System.Drawing.Size(859, 340);
            this.lowerPanel.TabIndex = 18;
            // 
            // dataRootGrid
            // 
            this.dataRootGrid.ColumnCount = 2;
            this.dataRootGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.dataRootGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.dataRootGrid.Controls.Add(this.dataLeftPanel, 0, 0);
            this.dataRootGrid.Controls.Add(this.dataRightPanel, 1, 0);
            this.dataRootGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataRootGrid.Location = new System.Drawing.Point(0, 0);
            this.dataRootGrid.Name = "dataRootGrid";
            this.dataRootGrid.RowCount = 2;
            this.dataRootGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.dataRootGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
            this.dataRootGrid.Size = new System.Drawing.Size(859, 340);
            this.dataRootGrid.TabIndex = 2;
            // 
            // dataLeftPanel
            // 
            this.dataLeftPanel.AutoScroll = true;
            this.dataLeftPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.dataLeftPanel.Controls.Add(this.LibLeftButton);
            this.dataLeftPanel.Controls.Add(this.radioButton9);
            this.dataLeftPanel.Controls.Add(this.radioButton10);
            this.dataLeftPanel.Controls.Add(this.radioButton11);
            this.dataLeftPanel.Controls.Add(this.radioButton12);
            this.dataLeftPanel.Controls.Add(this.radioButton13);
            this.dataLeftPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataLeftPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.dataLeftPanel.Location = new System.Drawing.Point(3, 3);
            this.dataLeftPanel.Name = "dataLeftPanel";
            this.dataLeftPanel.Padding = new System.Windows.Forms.Padding(12, 12, 12, 12);
            this.dataRootGrid.SetRowSpan(this.dataLeftPanel, 2);
            this.dataLeftPanel.Size = new System.Drawing.Size(208, 334);
            this.dataLeftPanel.TabIndex = 1;
            this.dataLeftPanel.WrapContents = false;
            // 
            // LibLeftButton
            // 
            this.LibLeftButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.LibLeftButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.LibLeftButton.Location = new System.Drawing.Point(14, 14);
            this.LibLeftButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 6);
            this.LibLeftButton.Mark = false;
            this.LibLeftButton.Name = "LibLeftButton";
            this.LibLeftButton.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.LibLeftButton.Size = new System.Drawing.Size(170, 34);
            this.LibLeftButton.TabIndex = 11;
            this.LibLeftButton.TabStop = true;
            this.LibLeftButton.Text = "Шаблон";
            this.LibLeftButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LibLeftButton.UseVisualStyleBackColor = true;
            // 
            // radioButton9
            // 
            this.radioButton9.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton9.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.radioButton9.Location = new System.Drawing.Point(14, 56);
            this.radioButton9.Margin = new System.Windows.Forms.Padding(2, 2, 2, 6);
            this.radioButton9.Name = "radioButton9";
            this.radioButton9.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.radioButton9.Size = new System.Drawing.Size(170, 34);
            this.radioButton9.TabIndex = 12;
            this.radioButton9.TabStop = true;
            this.radioButton9.Text = "Системные события";
            this.radioButton9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton9.UseVisualStyleBackColor = true;
            // 
            // radioButton10
            // 
            this.radioButton10.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton10.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.radioButton10.Location = new System.Drawing.Point(14, 98);
            this.radioButton10.Margin = new System.Windows.Forms.Padding(2, 2, 2, 6);
            this.radioButton10.Name = "radioButton10";
            this.radioButton10.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.radioButton10.Size = new System.Drawing.Size(170, 34);
            this.radioButton10.TabIndex = 13;
            this.radioButton10.TabStop = true;
            this.radioButton10.Text = "Внешняя панель";
            this.radioButton10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton10.UseVisualStyleBackColor = true;
            // 
            // radioButton11
            // 
            this.radioButton11.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton11.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.radioButton11.Location = new System.Drawing.Point(14, 140);
            this.radioButton11.Margin = new System.Windows.Forms.Padding(2, 2, 2, 6);
            this.radioButton11.Name = "radioButton11";
            this.radioButton11.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.radioButton11.Size = new System.Drawing.Size(170, 34);
            this.radioButton11.TabIndex = 14;
            this.radioButton11.TabStop = true;
            this.radioButton11.Text = "Внешняя панель";
            this.radioButton11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton11.UseVisualStyleBackColor = true;
            // 
            // radioButton12
            // 
            this.radioButton12.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton12.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.radioButton12.Location = new System.Drawing.Point(14, 182);
            this.radioButton12.Margin = new System.Windows.Forms.Padding(2, 2, 2, 6);
            this.radioButton12.Name = "radioButton12";
            this.radioButton12.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.radioButton12.Size = new System.Drawing.Size(170, 34);
            this.radioButton12.TabIndex = 15;
            this.radioButton12.TabStop = true;
            this.radioButton12.Text = "Внешняя панель";
            this.radioButton12.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton12.UseVisualStyleBackColor = true;
            // 
            // radioButton13
            // 
            this.radioButton13.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButton13.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.radioButton13.Location = new System.Drawing.Point(14, 224);
            this.radioButton13.Margin = new System.Windows.Forms.Padding(2, 2, 2, 6);
            this.radioButton13.Name = "radioButton13";
            this.radioButton13.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.radioButton13.Size = new System.Drawing.Size(170, 34);
            this.radioButton13.TabIndex = 16;
            this.radioButton13.TabStop = true;
            this.radioButton13.Text = "Внешняя панель";
            this.radioButton13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButton13.UseVisualStyleBackColor = true;
            // 
            // dataRightPanel
            // 
            this.dataRightPanel.Controls.Add(this.LibRightHidingPanel);
            this.dataRightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataRightPanel.Location = new System.Drawing.Point(217, 3);
            this.dataRightPanel.Name = "dataRightPanel";
            this.dataRightPanel.Size = new System.Drawing.Size(639, 334);
            this.dataRightPanel.TabIndex = 2;
            // 
            // LibRightHidingPanel
            // 
            this.LibRightHidingPanel.Controls.Add(this.LibRightTab);
            this.LibRightHidingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LibRightHidingPanel.Location = new System.Drawing.Point(0, 0);
            this.LibRightHidingPanel.Margin = new System.Windows.Forms.Padding(0);
            this.LibRightHidingPanel.Name = "LibRightHidingPanel";
            this.LibRightHidingPanel.Size = new System.Drawing.Size(639, 334);
            this.LibRightHidingPanel.TabIndex = 0;
            // 
            // LibRightTab
            // 
            this.LibRightTab.Controls.Add(this.LibRightTabPage);
            this.LibRightTab.Controls.Add(this.tabPage8);
            this.LibRightTab.Controls.Add(this.tabPage9);
            this.LibRightTab.Controls.Add(this.tabPage10);
            this.LibRightTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LibRightTab.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.LibRightTab.Location = new System.Drawing.Point(0, 0);
            this.LibRightTab.Margin = new System.Windows.Forms.Padding(0);
            this.LibRightTab.Name = "LibRightTab";
            this.LibRightTab.Padding = new System.Drawing.Point(16, 4);
            this.LibRightTab.SelectedIndex = 0;
            this.LibRightTab.Size = new System.Drawing.Size(639, 334);
            this.LibRightTab.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.LibRightTab.TabIndex = 4;
            // 
            // LibRightTabPage
            // 
            this.LibRightTabPage.BackColor = System.Drawing.Color.White;
            this.LibRightTabPage.Controls.Add(this.LibRightGrid);
            this.LibRightTabPage.Location = new System.Drawing.Point(4, 27);
            this.LibRightTabPage.Margin = new System.Windows.Forms.Padding(0);
            this.LibRightTabPage.Name = "LibRightTabPage";
            this.LibRightTabPage.Padding = new System.Windows.Forms.Padding(12, 12, 12, 12);
            this.LibRightTabPage.Size = new System.Drawing.Size(631, 303);
            this.LibRightTabPage.TabIndex = 0;
            this.LibRightTabPage.Text = "Постановка/Снятие";
            // 
            // LibRightGrid
            // 
            this.LibRightGrid.AutoScroll = true;
            this.LibRightGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.LibRightGrid.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.LibRightGrid.ColumnCount = 2;
            this.LibRightGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.LibRightGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.LibRightGrid.Controls.Add(this.LibLabel, 0, 0);
            this.LibRightGrid.Controls.Add(this.LibEditString, 1, 3);
            this.LibRightGrid.Controls.Add(this.LibCheckBox, 0, 3);
            this.LibRightGrid.Controls.Add(this.LibNumericUpDown, 0, 2);
            this.LibRightGrid.Controls.Add(this.LibRadioButton, 1, 1);
            this.LibRightGrid.Controls.Add(this.comboBox1, 0, 1);
            this.LibRightGrid.Controls.Add(this.dateTimePicker1, 0, 4);
            this.LibRightGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LibRightGrid.Location = new System.Drawing.Point(12, 12);
            this.LibRightGrid.Margin = new System.Windows.Forms.Padding(0);
            this.LibRightGrid.Name = "LibRightGrid";
            this.LibRightGrid.RowCount = 5;
            this.LibRightGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LibRightGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LibRightGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LibRightGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LibRightGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.LibRightGrid.Size = new System.Drawing.Size(607, 279);
            this.LibRightGrid.TabIndex = 1;
            this.LibRightGrid.Visible = false;
            // 
            // LibLabel
            // 
            this.LibLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LibLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F);
            this.LibLabel.Location = new System.Drawing.Point(4, 1);
            this.LibLabel.Name = "LibLabel";
            this.LibLabel.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.LibLabel.Size = new System.Drawing.Size(296, 116);
            this.LibLabel.TabIndex = 0;
            this.LibLabel.Text = "LibLabelText";
            // 
            // LibEditString
            // 
            this.LibEditString.Dock = System.Windows.Forms.DockStyle.Left;
            this.LibEditString.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F);
            this.LibEditString.Location = new System.Drawing.Point(307, 179);
            this.LibEditString.Name = "LibEditString";
            this.LibEditString.ReadOnly = true;
            this.LibEditString.Size = new System.Drawing.Size(100, 20);
            this.LibEditString.TabIndex = 1;
            this.LibEditString.Text = "LibEditString";
            // 
            // LibCheckBox
            // 
            this.LibCheckBox.AutoSize = true;
            this.LibCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LibCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LibCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.LibCheckBox.Location = new System.Drawing.Point(1, 176);
            this.LibCheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.LibCheckBox.Name = "LibCheckBox";
            this.LibCheckBox.Size = new System.Drawing.Size(302, 26);
            this.LibCheckBox.TabIndex = 2;
            this.LibCheckBox.UseVisualStyleBackColor = true;
            // 
            // LibNumericUpDown
            // 
            this.LibNumericUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F);
            this.LibNumericUpDown.Location = new System.Drawing.Point(4, 152);
            this.LibNumericUpDown.Name = "LibNumericUpDown";
            this.LibNumericUpDown.Size = new System.Drawing.Size(120, 20);
            this.LibNumericUpDown.TabIndex = 3;
            // 
            // LibRadioButton
            // 
            this.LibRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F);
            this.LibRadioButton.Location = new System.Drawing.Point(307, 121);
            this.LibRadioButton.Name = "LibRadioButton";
            this.LibRadioButton.Size = new System.Drawing.Size(110, 19);
            this.LibRadioButton.TabIndex = 5;
            this.LibRadioButton.TabStop = true;
            this.LibRadioButton.Text = "LibRadioButton";
            this.LibRadioButton.UseVisualStyleBackColor = true;
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(4, 121);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(121, 24);
            this.comboBox1.TabIndex = 6;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Location = new System.Drawing.Point(4, 206);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(200, 23);
            this.dateTimePicker1.TabIndex = 7;
            // 
            // tabPage8
            // 
            this.tabPage8.Location = new System.Drawing.Point(4, 27);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.tabPage8.Size = new System.Drawing.Size(631, 302);
            this.tabPage8.TabIndex = 1;
            this.tabPage8.Text = "GPRS";
            this.tabPage8.UseVisualStyleBackColor = true;
            // 
            // tabPage9
            // 
            this.tabPage9.Location = new System.Drawing.Point(4, 27);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Size = new System.Drawing.Size(631, 302);
            this.tabPage9.TabIndex = 2;
            this.tabPage9.Text = "Тексты SMS";
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // tabPage10
            // 
            this.tabPage10.Location = new System.Drawing.Point(4, 27);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Size = new System.Drawing.Size(631, 302);
            this.tabPage10.TabIndex = 3;
            this.tabPage10.Text = "Разное";
            this.tabPage10.UseVisualStyleBackColor = true;
            // 
            // RemoteCheckBox
            // 
            this.RemoteCheckBox.AutoSize = true;
            this.RemoteCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RemoteCheckBox.Location = new System.Drawing.Point(7, 0);
            this.RemoteCheckBox.Margin = new System.Windows.Forms.Padding(7, 0, 0, 0);
            this.RemoteCheckBox.Name = "RemoteCheckBox";
            this.RemoteCheckBox.Size = new System.Drawing.Size(93, 23);
            this.RemoteCheckBox.TabIndex = 25;
            this.RemoteCheckBox.Text = "Удаленно";
            this.RemoteCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.RemoteCheckBox.UseVisualStyleBackColor = true;
            this.RemoteCheckBox.Visible = false;
            // 
            // tabPage15
            // 
            this.tabPage15.Location = new System.Drawing.Point(4, 29);
            this.tabPage15.Name = "tabPage15";
            this.tabPage15.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage15.Size = new System.Drawing.Size(522, 327);
            this.tabPage15.TabIndex = 0;
            this.tabPage15.Text = "Постановка/Снятие";
            this.tabPage15.UseVisualStyleBackColor = true;
            // 
            // tabPage16
            // 
            this.tabPage16.Location = new System.Drawing.Point(4, 24);
            this.tabPage16.Name = "tabPage16";
            this.tabPage16.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage16.Size = new System.Drawing.Size(522, 332);
            this.tabPage16.TabIndex = 1;
            this.tabPage16.Text = "GPRS";
            this.tabPage16.UseVisualStyleBackColor = true;
            // 
            // tabPage17
            // 
            this.tabPage17.Location = new System.Drawing.Point(4, 24);
            this.tabPage17.Name = "tabPage17";
            this.tabPage17.Size = new System.Drawing.Size(522, 332);
            this.tabPage17.TabIndex = 2;
            this.tabPage17.Text = "Тексты SMS";
            this.tabPage17.UseVisualStyleBackColor = true;
            // 
            // tabPage18
            // 
            this.tabPage18.Location = new System.Drawing.Point(4, 24);
            this.tabPage18.Name = "tabPage18";
            this.tabPage18.Size = new System.Drawing.Size(522, 332);
            this.tabPage18.TabIndex = 3;
            this.tabPage18.Text = "Разное";
            this.tabPage18.UseVisualStyleBackColor = true;
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusStripMessages});
            this.statusStrip.Location = new System.Drawing.Point(0, 532);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(865, 22);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip";
            this.statusStrip.DoubleClick += new System.EventHandler(this.statusStripClick);
            // 
            // statusStripMessages
            // 
            this.statusStripMessages.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.statusStripMessages.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusStripMessages.Name = "statusStripMessages";
            this.statusStripMessages.Size = new System.Drawing.Size(850, 17);
            this.statusStripMessages.Spring = true;
            this.statusStripMessages.Text = "Статус";
            this.statusStripMessages.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.statusStripMessages.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            // 
            // templateFileWatcher
            // 
            this.templateFileWatcher.EnableRaisingEvents = true;
            this.templateFileWatcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
            this.templateFileWatcher.SynchronizingObject = this;
            this.templateFileWatcher.Changed += new System.IO.FileSystemEventHandler(this.templatesDirChanged);
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            // 
            // timer22
            // 
            this.timer22.Enabled = true;
            this.timer22.Interval = 5;
            this.timer22.Tick += new System.EventHandler(this.timer22_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(865, 554);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.rootGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "AppConfig Error";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnMainFormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.rootGrid.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.MainMenuTabs.ResumeLayout(false);
            this.filePage.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.devicePage.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.tableLayoutPanel9.ResumeLayout(false);
            this.tableLayoutPanel9.PerformLayout();
            this.devRemPage.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel8.ResumeLayout(false);
            this.tableLayoutPanel8.PerformLayout();
            this.tableLayoutPanel10.ResumeLayout(false);
            this.tableLayoutPanel10.PerformLayout();
            this.settingsPage.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.eventsPage.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.helpPage.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.panelVersionText.ResumeLayout(false);
            this.panelAboutText.ResumeLayout(false);
            this.MenuTabDebugPage.ResumeLayout(false);
            this.MenuTabDebugPage.PerformLayout();
            this.lowerPanel.ResumeLayout(false);
            this.dataRootGrid.ResumeLayout(false);
            this.dataLeftPanel.ResumeLayout(false);
            this.dataRightPanel.ResumeLayout(false);
            this.LibRightHidingPanel.ResumeLayout(false);
            this.LibRightTab.ResumeLayout(false);
            this.LibRightTabPage.ResumeLayout(false);
            this.LibRightGrid.ResumeLayout(false);
            this.LibRightGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LibNumericUpDown)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.templateFileWatcher)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel rootGrid;

        private System.Windows.Forms.TabPage filePage;
        private System.Windows.Forms.TabPage settingsPage;
        private System.Windows.Forms.TabPage eventsPage;
        private System.Windows.Forms.TabPage helpPage;

        private System.Windows.Forms.TabPage tabPage15;
        private System.Windows.Forms.TabPage tabPage16;
        private System.Windows.Forms.TabPage tabPage17;
        private System.Windows.Forms.TabPage tabPage18;

        public System.Windows.Forms.StatusStrip statusStrip;

        public System.IO.FileSystemWatcher templateFileWatcher;
        private System.Windows.Forms.Button buttonDumpFreeBits;
        private System.Windows.Forms.Button buttonDumpStats;
        private System.Windows.Forms.Button buttonDumpSegmentsStats;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonPrint;
        private System.Windows.Forms.Button buttonNewFile;
        private System.Windows.Forms.Button buttonPrintPreview;
        private System.Windows.Forms.Button buttonOpenFile;
        private System.Windows.Forms.Button buttonSaveAsFile;
        private System.Windows.Forms.Button buttonSaveFile;
        private System.Windows.Forms.TabPage devicePage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonSerialConnect;
        private System.Windows.Forms.Button buttonSerialWrite;
        private System.Windows.Forms.Button buttonSerialRead;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.Button buttonEventsSerialRead;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        internal System.Windows.Forms.CheckBox RemoteCheckBox;
        internal System.Windows.Forms.ComboBox ComPortChoice;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonEventsOpen;
        private System.Windows.Forms.Button buttonEventsSaveAs;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Panel lowerPanel;
        private System.Windows.Forms.TableLayoutPanel dataRootGrid;
        private System.Windows.Forms.FlowLayoutPanel dataLeftPanel;
        private MyRadioButton LibLeftButton;
        private System.Windows.Forms.RadioButton radioButton9;
        private System.Windows.Forms.RadioButton radioButton10;
        private System.Windows.Forms.RadioButton radioButton11;
        private System.Windows.Forms.RadioButton radioButton12;
        private System.Windows.Forms.RadioButton radioButton13;
        private System.Windows.Forms.Panel dataRightPanel;
        private System.Windows.Forms.Panel LibRightHidingPanel;
        private System.Windows.Forms.TabControl LibRightTab;
        private System.Windows.Forms.TabPage LibRightTabPage;
        private System.Windows.Forms.TableLayoutPanel LibRightGrid;
        private System.Windows.Forms.Label LibLabel;
        private System.Windows.Forms.TextBox LibEditString;
        private System.Windows.Forms.CheckBox LibCheckBox;
        private System.Windows.Forms.NumericUpDown LibNumericUpDown;
        private System.Windows.Forms.RadioButton LibRadioButton;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.TabPage tabPage8;
        private System.Windows.Forms.TabPage tabPage9;
        private System.Windows.Forms.TabPage tabPage10;
        public System.Windows.Forms.ToolStripStatusLabel statusStripMessages;
        private System.Windows.Forms.Button buttonRemoteWrite;
        private System.Windows.Forms.Button buttonRemoteRead;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Panel panelAboutText;
        internal System.Windows.Forms.RichTextBox AboutText;
        private System.Windows.Forms.Panel panelVersionText;
        internal System.Windows.Forms.RichTextBox VersionText;
        private System.Windows.Forms.Button buttonEventsClear;
        private System.Windows.Forms.Button buttonEventsRemoteRead;
        private System.Windows.Forms.Button buttonEventsRemoteClear;
        public System.Windows.Forms.ComboBox templateComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonGetDevice;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TabPage devRemPage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private System.Windows.Forms.Button buttonRemWrite;
        private System.Windows.Forms.Button buttonRemRead;
        private System.Windows.Forms.Button buttonRemConnect;
        private System.Windows.Forms.Button buttonSetGprs;
        private System.Windows.Forms.Button buttonCmdControl;
        private System.Windows.Forms.Button buttonDevInfo;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.TextBox tboxNumObj;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private Timer timer22;
        private TableLayoutPanel tableLayoutPanel9;
        private TextBox tbServCode1;
        private TableLayoutPanel tableLayoutPanel10;
        private Label label5;
        private TextBox tbServCode2;
        private Label label4;
        private Button btnTmGprs;
    }
}
