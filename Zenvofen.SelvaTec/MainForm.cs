/*
 * Main window that ties together template selection, dump files, programming a device over the
 * serial port, and remote operations through the GPRS server. Init wires DataManager, DevManager
 * and TmProg events to this form once the designer controls exist, and OnMainFormClosing removes
 * the DevManager and TmProg handlers again. DevManager handlers can be raised on another thread,
 * so each one re-posts itself to the UI thread with BeginInvoke before touching controls. Every
 * loaded template decides which tabs and buttons are shown. Device identification, whether by
 * serial query, GPRS status reply or an opened dump file, ends in ForceChoiceDev or
 * ForceChoiceDevFile, which offer to switch the template combo box. Serial buttons return at once
 * while Prog.Busy is set, and most GPRS buttons return at once while DevManager.Busy is set.
 */
using Zenvofen.SelvaTec.Properties;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Used by CheckUsbPort to re-post itself onto the UI thread.
        /// </summary>
        public delegate void dlgCheckUsbPort();

        // событие считывания данных с объекта
        public delegate void delegatDevManager_MainReadEvent(string s);

        /// <summary>
        /// The delegat* types match the handlers below with the same suffix. The DevManager ones
        /// exist so each handler can BeginInvoke itself with its string argument.
        /// </summary>
        public delegate void delegatDevManager_MainRead2025Event(string s);

        // событие записи данных в объект
        public delegate void delegatDevManager_MainWriteEvent(string s);

        // событие выполнения системных команд
        public delegate void delegatDevManager_MainReqEvent(string s);

        // событие выполнения сeрвисных команд
        public delegate void delegatDevManager_MainCtrlEvent(string s);

        //событие окончания записи ключа ТМ
        public delegate void delegatTmProg_EndEvent(string s);

        // Владелец элемента управления вкладки Журнал событий
        private int eventsPageIndex = -1;

        // Владелец элемента управления вкладки Online
        private int devRemPageIndex = -1;

        /// <summary>
        /// Created in Init inside lowerPanel. It sits in front of the other lower content only
        /// while the events tab is selected.
        /// </summary>
        private Panel eventsPanel;

        /// <summary>
        /// Mirrors the loaded template's DumpFtpServer flag and decides whether the NV Online PRO
        /// tab (devRemPage) is present.
        /// </summary>
        private bool dumpFtp;

        /// <summary>
        /// Takes a device text and offers to switch the combo box to the matching template. For "
        /// R2 v1.5", the leading spaces are dropped, rev becomes "R2" and version " v1.5" (version
        /// keeps its leading space). If that template is already selected, only an information box
        /// is shown. If it is not in the list, a box names rev and version.
        /// </summary>
        public bool ForceChoiceDev(string dev, string template)
        {
            bool result = false;
            // The two identical checks strip at most two leading spaces. A third leading space
            // leaves the separator at index 0 and ends the method.
            if (dev[0] == ' ') dev = dev.Substring(1);
            if (dev[0] == ' ') dev = dev.Substring(1);
            int posSep = dev.IndexOf(' ');
            // With no space (IndexOf gives -1) or a space at position 0, the text cannot be split
            // into revision and version.
            if (posSep <= 0) return false;
            string rev = dev.Substring(0, posSep);
            string version = dev.Substring(posSep);
            // FindString returns the index of the first item whose text starts with template,
            // ignoring case, or -1 if there is none.
            int deviceIndex = // find device in rt menu
            this.templateComboBox.FindString(template);
            if (deviceIndex != -1)
            {
                if (templateComboBox.SelectedIndex != deviceIndex)
                { // вывод запросов на попытки открыть файлы
                    // Only Yes switches the template. The format receives rev, version and
                    // template as {0}, {1} and {2}.
                    if (MessageBox.Show(String.Format(Lang.Warn0001[Lang.lang], rev, version, template),
                            Program.AppName,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        // OK button
                        templateComboBox.SelectedIndex = deviceIndex;
                        // true asks DataManager to keep the current data across the template
                        // change.
                        DataManager.ChangeTemplate(templateComboBox.SelectedItem, true /*restore data*/);
                        // The box is reselected from DataManager after the change, so it shows the
                        // template DataManager actually holds even when that differs from the
                        // index just chosen.
                        templateComboBox.SelectedItem = DataManager.CurrentTemplateInfo; // abnormal select error
                    }
                    // else Cancel button
                }
                else
                {
                    MessageBox.Show(String.Format(Lang.Warn0002[Lang.lang], rev, version), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                MessageBox.Show(String.Format(Lang.Warn0003[Lang.lang], rev, version), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return result;
        }

        /// <summary>
        /// Variant used for a GPRS status reply. stat, the reply text, heads every message and is
        /// itself used as the format string, so rev and version fill any {0} and {1} inside it. The
        /// remaining steps follow the two-argument overload.
        /// </summary>
        public bool ForceChoiceDev(string dev, string template, string stat)
        {
            if (dev[0] == ' ') dev = dev.Substring(1);
            if (dev[0] == ' ') dev = dev.Substring(1);
            int posSep = dev.IndexOf(' ');
            if (posSep <= 0) return false;
            string rev = dev.Substring(0, posSep);
            string version = dev.Substring(posSep);
            bool result = false;
            int deviceIndex = // find device in rt menu

                this.templateComboBox.FindString(template);
            if (deviceIndex != -1)
            {
                if (templateComboBox.SelectedIndex != deviceIndex)
                { // вывод запросов на попытки открыть файлы
                    string wStr = Lang.Warn0001[Lang.lang];
                    // Yes/No/Cancel is offered, but No and Cancel both leave the template
                    // unchanged.
                    if (MessageBox.Show(String.Format(stat + "\r\n" + wStr, rev, version, template), Program.AppName,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        // OK button
                        templateComboBox.SelectedIndex = deviceIndex;
                        DataManager.ChangeTemplate(templateComboBox.SelectedItem, true /*restore data*/);
                        templateComboBox.SelectedItem = DataManager.CurrentTemplateInfo; // abnormal select error
                    }
                    // else Cancel button
                }
                else
                {
                    // With the matching template already selected, only the status text is shown.
                    MessageBox.Show(String.Format(stat, rev, version), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
            {
                string wStr = Lang.Warn0003[Lang.lang];
                MessageBox.Show(String.Format(stat + "\r\n" + wStr, rev, version),
                    Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return result;
        }

        /// <summary>
        /// Used after a dump file fails to open under the current template. It returns true only
        /// when the user accepts and the template is switched. It returns false when the template
        /// is already selected (with no message) or is not in the list (with Warn0005).
        /// </summary>
        public bool ForceChoiceDevFile(string dev, string template)
        {
            bool result = false;
            int deviceIndex = // find device in rt menu
                this.templateComboBox.FindString(template);
            // если шаблон устройства обнаружен
            if (deviceIndex != -1)
            {
                if (templateComboBox.SelectedIndex != deviceIndex)
                {
                    // вывод запросов на попытки открыть устройство
                    if (MessageBox.Show(String.Format
                                        (
                                        Lang.Warn0004[Lang.lang], dev, template),
                            Program.AppName,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.Yes)
                    {
                        // нажата Yes
                        templateComboBox.SelectedIndex = deviceIndex;
                        // false means the old data is not restored; the caller reads the file
                        // again with DumpManager.OpenDumpFileAfterChoise.
                        DataManager.ChangeTemplate(templateComboBox.SelectedItem, false /*не восстанавливать данные*/);
                        templateComboBox.SelectedItem = DataManager.CurrentTemplateInfo;
                        // анормальная select ошибка
                        result = true;
                        //! выбор сделан
                    }
                    //else Cancel button
                }
            }
            else // файл не открывается
            {
                MessageBox.Show(String.Format(Lang.Warn0005[Lang.lang], dev), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return result;
        }

        /// <summary>
        /// cmd false means serial identification did not succeed, so only an error box appears.
        /// Otherwise GetDevice.GetDeviceName maps the device text to a template name, which is
        /// handed to ForceChoiceDev.
        /// </summary>
        public bool ChoiceDeviceAvto(bool cmd, string dev)
        {
            if (cmd == false)
            {
                MessageBox.Show(Lang.Warn0006[Lang.lang], Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                string deviceTemplatePath = "";
                deviceTemplatePath = GetDevice.GetDeviceName(dev);
                ForceChoiceDev(dev, deviceTemplatePath);
            }
            return true;
        }

        /// <summary>
        /// Same mapping for a GPRS status reply, keeping the reply text stat for the messages.
        /// </summary>
        public void ChoiceDeviceAvto(string dev, string stat)
        {
            string deviceTemplatePath = "";
            deviceTemplatePath = GetDevice.GetDeviceName(dev);
            ForceChoiceDev(dev, deviceTemplatePath, stat);
        }

        /// <summary>
        /// Each caption pair holds English at index 0 and Russian at index 1, chosen by Lang.lang,
        /// which therefore must be 0 or 1. The constructor calls this after Lang.Init so the
        /// designer texts are replaced in the chosen language.
        /// </summary>
        public void LangInit()
        {
            int ilg = Lang.lang;

            string[] strlg1 = { "File", "Файл" };
            filePage.Text = strlg1[ilg];
            string[] strlg2 = { "Print", "Печать" };
            buttonPrint.Text = strlg2[ilg];
            string[] strlg3 = { "New", "Новый" };
            buttonNewFile.Text = strlg3[ilg];
            string[] strlg4 = { "Preview", "Просмотр" };
            buttonPrintPreview.Text = strlg4[ilg];
            string[] strlg5 = { "Open", "Открыть" };
            buttonOpenFile.Text = strlg5[ilg];
            string[] strlg6 = { "Save As", "Сохр. как" };
            buttonSaveAsFile.Text = strlg6[ilg];
            string[] strlg7 = { "Save", "Сохранить" };
            buttonSaveFile.Text = strlg7[ilg];

            string[] strlg17 = { "USB Settings", "Настройки USB" };
            devicePage.Text = strlg17[ilg];
            string[] strlg19 = { "Dev. name", "Тип устр." };
            buttonGetDevice.Text = strlg19[ilg];
            string[] strlg21 = { "Set code", "..." };
            buttonRemoteWrite.Text = strlg21[ilg];
            string[] strlg22 = { "Set code", "Задать пароль" };
            buttonRemoteRead.Text = strlg22[ilg];
            string[] strlg24 = { "TM key", "TM ключ" };
            buttonSerialConnect.Text = strlg24[ilg];
            string[] strlg25 = { "Download", "Запись" };
            buttonSerialWrite.Text = strlg25[ilg];
            string[] strlg26 = { "Upload", "Чтение" };
            buttonSerialRead.Text = strlg26[ilg];
            string[] strlg27 = { "Choose port number", "Выберите номер порта" };
            label2.Text = strlg27[ilg];

            string[] strlg28 = { "NV Online PRO Settings", "Настройки NV Online PRO" };
            devRemPage.Text = strlg28[ilg];
            string[] strlg30 = { "Dev. name", "Тип устр." };
            buttonDevInfo.Text = strlg30[ilg];
            string[] strlg33 = { "Upload", "Чтение" };
            buttonRemRead.Text = strlg33[ilg];
            string[] strlg34 = { "Download", "Запись" };
            buttonRemWrite.Text = strlg34[ilg];
            string[] strlg35 = { "Sessions", "Список" };
            buttonRemConnect.Text = strlg35[ilg];
            string[] strlg36 = { "Enter account number", "Введите номер объекта:" };
            label3.Text = strlg36[ilg];
            string[] strlg37 = { "GPRS Server", "GPRS сервер" };
            buttonSetGprs.Text = strlg37[ilg];
            string[] strlg38 = { "Remote Control", "Удаленное Управление" };
            buttonCmdControl.Text = strlg38[ilg];

            string[] strlgx1 = { "Devices", "Выбор устройства" };
            settingsPage.Text = strlgx1[ilg];
            string[] strlgx2 = { "Choose device", "Выберите устройство" };
            label1.Text = strlgx2[ilg];

            string[] strlg9 = { "Events", "События" };
            eventsPage.Text = strlg9[ilg];
            string[] strlg10 = { "Rem clear", "Удаленная очистка" };
            buttonEventsRemoteClear.Text = strlg10[ilg];
            string[] strlg11 = { "Rem. upload", "Удаленное чтение" };
            buttonEventsRemoteRead.Text = strlg11[ilg];
            string[] strlg12 = { "Clear", "Очистить" };
            buttonEventsClear.Text = strlg12[ilg];
            string[] strlg13 = { "Open", "Открыть" };
            buttonEventsOpen.Text = strlg13[ilg];
            string[] strlg14 = { "Save As", "Сохр. как" };
            buttonEventsSaveAs.Text = strlg14[ilg];
            string[] strlg15 = { "Upload", "Чтение" };
            buttonEventsSerialRead.Text = strlg15[ilg];

            string[] strlg16 = { "Help", "Помощь" };
            helpPage.Text = strlg16[ilg];
            string[] strlg23 = { "Manual", "Справка" };
            buttonHelp.Text = strlg23[ilg];

            string[] strlg29 = { "Template", "Шаблон" };
            LibLeftButton.Text = strlg29[ilg];
            string[] strlg31 = { "System events", "Системные события" };
            radioButton9.Text = strlg31[ilg];

            string[] strlg32 = { "Show codes", "Показать коды" };
            toolStripMenuItem1.Text = strlg32[ilg];

            string[] strlg40 = { "Push to detect device name", "Нажмите, чтобы определить, какое устройство подключено" };
            toolTip1.SetToolTip(buttonGetDevice, strlg40[ilg]);
            string[] strlg41 = { "Push to download setting", "Нажмите для записи настроек" };
            toolTip1.SetToolTip(buttonSerialWrite, strlg41[ilg]);
            string[] strlg42 = { "Push to upload settings", "Нажмите для чтения настроек" };
            toolTip1.SetToolTip(buttonSerialRead, strlg42[ilg]);
            string[] strlg43 = { "Push to detect key TM", "Нажмите и приложите ключ ТМ к контактору." };
            toolTip1.SetToolTip(buttonSerialConnect, strlg43[ilg]);
            string[] strlg44 = { "Check the availability of the device and get information about it.\r The device must be connected to the GPRS server", "Проверить доступность устройства и получить информацию о нем.\r Устройство должно быть подключено к GPRS серверу" };
            toolTip1.SetToolTip(buttonDevInfo, strlg44[ilg]);
            string[] strlg45 = { "Remote uploading of settings. The device must be connected to the GPRS server", "Удаленное чтение настроек. Устройство должно быть подключено к GPRS серверу" };
            toolTip1.SetToolTip(buttonRemRead, strlg45[ilg]);
            string[] strlg46 = { "Remote downloading of settings. The device must be connected to the GPRS server", "Удаленная запись настроек. Устройство должно быть подключено к GPRS серверу" };
            toolTip1.SetToolTip(buttonRemWrite, strlg46[ilg]);
            string[] strlg47 = { "Get a accounts list which could be remotely controlled", "Получить список объектов, программирование которых возможно удаленно" };
            string[] strlg48 = { "Push to detect key TM. The device must be connected to the GPRS server", "Нажмите и приложите ключ ТМ к контактору. Устройство должно быть подключено к GPRS серверу" };
            toolTip1.SetToolTip(btnTmGprs, strlg48[ilg]);
            toolTip1.SetToolTip(buttonRemConnect, strlg47[ilg]);
            string[] strlg49 = { "Settings of GPRS Server", "Настройки GPRS сервера" };
            toolTip1.SetToolTip(buttonSetGprs, strlg49[ilg]);
            string[] strlg50 = { "Device control", "Управление устройством" };
            toolTip1.SetToolTip(buttonCmdControl, strlg50[ilg]);
        }

        /// <summary>
        /// Only builds the window and its texts. Init has to be called afterwards before any
        /// device, template or GPRS work.
        /// </summary>
        public MainForm(string appName, Icon appIcon)
        {
            this.InitializeComponent();
            // timer22 stays stopped until WndProc sees a device-change message, so the timer does
            // not trigger a USB check at start-up.
            timer22.Stop();
            this.Text = appName;
            if (appIcon != null)
                this.Icon = appIcon;
            // Starts false and is set again for each loaded template.
            dumpFtp = false;
            Lang.Init();
            LangInit();  // восстановить надписи, если на другом языке
        }

        /// <summary>
        /// Returns the panel created in Init; it is null until Init has run.
        /// </summary>
        internal Control EventsPanel { get { return this.eventsPanel; } }

        /// <summary>
        /// The order of steps matters. Templates are loaded only after the control prototypes and
        /// the data panel are ready. DevManager handlers are attached only after DevManager.Init.
        /// </summary>
        public void Init()
        {
            Tracex.x("main form init");
            LogManager.LogInfo(Lang.Warn0023[Lang.lang]);
            // Проинициализировать основные компоненты SelvaTec2
            ControlLib.FindControlPrototypes(this.DataLeftPanel, this.DataRightPanel);
            // Subscribed before DataManager_Init, so any list-updated or template-loaded event
            // raised during initialization already reaches the combo box and the tab logic.
            DataManager.TemplateLoaded += DataManager_TemplateLoaded;
            DataManager.TemplatesListUpdated += DataManager_TemplatesListUpdated;
            DataManager.DataManager_Init();
            Pa3.Pa3_Init();

            TipManager.LoadTpis();

            SerialPortManager.Init();

            // The events panel fills lowerPanel but starts at the back. OnMainMenuTabChanged
            // brings it forward only for the events tab.
            eventsPanel = new Panel();
            eventsPanel.Dock = DockStyle.Fill;
            eventsPanel.AutoScroll = true;
            this.lowerPanel.Controls.Add(eventsPanel);
            eventsPanel.SendToBack();

            Program.InitMainMenu(MainMenuTabs);
            // The left data panel is cleared before LoadCurrentTemplate(false) fills it again.
            ControlManager.Clear(dataLeftPanel);
            DataManager.LoadCurrentTemplate(false);
            DevManager.Init();
            // These handlers are removed again in OnMainFormClosing.
            DevManager.MainWriteEvent += DevManager_MainWriteEvent;
            DevManager.MainReqEvent += DevManager_MainReqEvent;
            DevManager.MainReadEvent += DevManager_MainReadEvent;
            DevManager.MainRead2025Event += DevManager_MainRead2025Event;
            DevManager.MainCtrlEvent += DevManager_MainCtrlEvent;

            TmProg.EndEvent += TmProg_EndEvent;
            // The object number stored at the last close is put back into the box;
            // OnMainFormClosing writes it to the setting again.
            tboxNumObj.Text = Settings.Default.FtpNobj;
            Csv.Init(Settings.Default.FileNameCsv, Settings.Default.CsvSeparator);
            GetDevice.Init();
            Dumps.Reset();
        }

        #region EventHandlers

        /// <summary>
        /// Rebuilds the list from DataManager.AvailableTemplatesList, reselects the current
        /// template, and shows each item by its Display property.
        /// </summary>
        void DataManager_TemplatesListUpdated(DataManager.TemplatesListUpdatedEventArgs e)
        {
            templateComboBox.Items.Clear();
            foreach (TemplateFileInfo item in DataManager.AvailableTemplatesList)
            {
                templateComboBox.Items.Add(item);
            }

            templateComboBox.SelectedItem = DataManager.CurrentTemplateInfo;
            templateComboBox.DisplayMember = "Display";
        }

        /// <summary>
        /// Runs after each template load and does nothing while no template controller exists.
        /// Every tab and button state below is recomputed from the template's Info flags, so
        /// nothing carries over from the previous template except what a flag leaves untouched.
        /// </summary>
        void DataManager_TemplateLoaded()
        {
            if (DataManager.templateController == null) return;

            // A template without an events controller loses the events tab. Its index is saved
            // first so the tab can return at the same place.
            if (DataManager.EventsTemplateController == null)
            {
                if (this.MainMenuTabs.TabPages.Contains(this.eventsPage))
                    eventsPageIndex = this.MainMenuTabs.TabPages.IndexOf(eventsPage);
                MainMenuTabs.TabPages.Remove(this.eventsPage);
            }
            else
            {
                if (!this.MainMenuTabs.TabPages.Contains(this.eventsPage))
                    try
                    {
                        // The saved index is reused only while it is below the current tab count.
                        // For example, with index 3 saved and 3 tabs left, 3 is not below 3, so
                        // the tab is appended at the end, which is the same place.
                        if (0 <= eventsPageIndex && eventsPageIndex < this.MainMenuTabs.TabPages.Count)
                        {
                            this.MainMenuTabs.TabPages.Insert(eventsPageIndex, this.eventsPage);
                        }
                        else
                        {
                            this.MainMenuTabs.Controls.Add(this.eventsPage);

                        }
                    }
                    catch (Exception)
                    {

                    }
            }

            // Both remote-code buttons and both remote-events buttons are hidden first. The flags
            // below turn back on only those the template supports.
            buttonRemoteRead.Visible = buttonRemoteWrite.Visible = false;
            buttonEventsRemoteRead.Visible = buttonEventsRemoteClear.Visible = false;
            if (DataManager.templateController.Info.RemoteEvents)
            {
                buttonEventsRemoteRead.Visible = buttonEventsRemoteClear.Visible = true;
            }

            if (DataManager.templateController.Info.NotClearEvents)
            {
                buttonEventsClear.Visible = false;
            }

            if (DataManager.templateController.Info.DumpFtpServer)
            {
                dumpFtp = true;
            }
            else
            {
                dumpFtp = false;
            }

            if (!dumpFtp)
            {
                if (this.MainMenuTabs.TabPages.Contains(this.devRemPage))
                    devRemPageIndex = this.MainMenuTabs.TabPages.IndexOf(devRemPage);
                MainMenuTabs.TabPages.Remove(this.devRemPage);
            }
            else
            {
                if (!this.MainMenuTabs.TabPages.Contains(this.devRemPage))
                    try
                    {
                        // Same rule as for the events tab, using devRemPageIndex.
                        if (0 <= devRemPageIndex && devRemPageIndex < this.MainMenuTabs.TabPages.Count)
                        {
                            this.MainMenuTabs.TabPages.Insert(devRemPageIndex, this.devRemPage);
                        }
                        else
                        {
                            this.MainMenuTabs.Controls.Add(devRemPage);

                        }
                    }
                    catch (Exception)
                    {

                    }
            }
            // Save As and Open for events are offered only when the template sets neither EvCsv
            // nor EvTxt.
            if (!DataManager.templateController.Info.EvCsv && !DataManager.templateController.Info.EvTxt)
            {
                buttonEventsSaveAs.Visible = true;
                buttonEventsOpen.Visible = true;
            }
            else
            {
                buttonEventsSaveAs.Visible = false;
                buttonEventsOpen.Visible = false;
            }

            // The service-code entry needs ServiceCode without Remote. enServiceCode then allows
            // buttonRemoteRead_Click to open FormServiceCode.
            if (DataManager.templateController.Info.ServiceCode && !DataManager.templateController.Info.Remote)
            {
                enServiceCode = true;
                tableLayoutPanel9.Visible = true;
                tableLayoutPanel10.Visible = true;
                buttonRemoteRead.Visible = true;
            }
            else
            {
                enServiceCode = false;
                tableLayoutPanel9.Visible = false;
                tableLayoutPanel10.Visible = false;
                buttonRemoteRead.Visible = false;
            }

            // ProgTmKey controls the serial TM-key button, and RemoteProgTm controls its GPRS
            // counterpart btnTmGprs.
            if (DataManager.templateController.Info.ProgTmKey)
            {
                buttonSerialConnect.Visible = true;

            }
            else
            {
                buttonSerialConnect.Visible = false;

            }
            if (DataManager.templateController.Info.RemoteProgTm)
            {
                btnTmGprs.Visible = true;
            }
            else
            {
                btnTmGprs.Visible = false;

            }
        }

        /// <summary>
        /// A user choice changes the template while keeping the current data (true). The box is
        /// then synced to what DataManager loaded.
        /// </summary>
        private void templateComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            DataManager.ChangeTemplate(this.templateComboBox.SelectedItem, true);
            templateComboBox.SelectedItem = DataManager.CurrentTemplateInfo;
        }

        /// <summary>
        /// Returns the combo index of the first template whose text starts with dev, or -1.
        /// </summary>
        public int FindDevice(string dev)
        {
            return templateComboBox.FindString(dev);
        }

        private void statusStripClick(object sender, EventArgs e)
        {
            Program.LogWindow.UserToggle();
        }

        /// <summary>
        /// Goes through Program.MainForm rather than this, so it acts on the window instance that
        /// Program holds.
        /// </summary>
        private void templatesDirChanged(object sender, FileSystemEventArgs e)
        {
            Program.MainForm.OnTemplatesDirChanged(e.FullPath);
        }

        #endregion EventHandlers

        #region Properties

        /// <summary>
        /// The change notification can come from another thread. Invoke re-runs this method on the
        /// UI thread and waits for it, so DataManager always handles the path on the UI thread.
        /// </summary>
        private void OnTemplatesDirChanged(string changedFileName)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler((a, b) => { OnTemplatesDirChanged(changedFileName); }));
                return;
            }

            DataManager.OnTemplatesDirChanged(changedFileName);
        }

        public Control LowerPanel { get { return this.lowerPanel; } }
        public Control DataLeftPanel { get { return this.dataLeftPanel; } }
        public Control DataRightPanel { get { return this.dataRightPanel; } }
        public Control HintLabel { get { return this.hintLabel; } }

        #endregion Properties

        #region Form event handlers

        /// <summary>
        /// If DumpManager.CheckUnsaved returns false, closing is cancelled and nothing else
        /// happens. Otherwise the current page is saved, the object number stored, a running GPRS
        /// exchange cancelled, the DevManager and TmProg handlers removed, and the GPRS connection
        /// closed.
        /// </summary>
        private void OnMainFormClosing(object sender, FormClosingEventArgs e)
        {
            // Уточнить у пользователя отменить или нет закрытие при несохраненном файле
            if (!DumpManager.CheckUnsaved())
            {
                e.Cancel = true;
                return;
            }
            else
            {
                ControlManager.SaveCurrentPage();
            }
            // Init reads this value back into tboxNumObj on the next start.
            Settings.Default.FtpNobj = tboxNumObj.Text;

            GprsManager.SetCancelSignal(true);

            DevManager.MainWriteEvent -= DevManager_MainWriteEvent;
            DevManager.MainReqEvent -= DevManager_MainReqEvent;
            DevManager.MainReadEvent -= DevManager_MainReadEvent;
            DevManager.MainRead2025Event -= DevManager_MainRead2025Event;
            DevManager.MainCtrlEvent -= DevManager_MainCtrlEvent;

            TmProg.EndEvent -= TmProg_EndEvent;

            GprsManager.Disconnect();
        }

        /// <summary>
        /// Each report button first shows the log window and then reports only when a template
        /// controller exists.
        /// </summary>
        private void buttonDumpStats_Click(object sender, EventArgs e)
        {
            Program.LogWindow.UserShow();
            if (DataManager.templateController != null)
                DataManager.templateController.ReportFields();
        }

        private void buttonDumpSegmentsStats_Click(object sender, EventArgs e)
        {
            Program.LogWindow.UserShow();
            if (DataManager.templateController != null)
                DataManager.templateController.ReportSegments();
        }

        /// <summary>
        /// The window is shown by UserShow, and by Show as well if it is still not visible, before
        /// the free-bits report is written.
        /// </summary>
        private void buttonDumpFreeBits_Click(object sender, EventArgs e)
        {
            Program.LogWindow.UserShow();
            if (!Program.LogWindow.Visible) Program.LogWindow.Show();

            if (DataManager.templateController != null)
                DataManager.templateController.ReportFreeBits();
        }

        /// <summary>
        /// The port list is refreshed on mouse down, before the list opens, so it reflects the
        /// ports present at that moment.
        /// </summary>
        private void ComPortChoice_MouseDown(object sender, MouseEventArgs e) // #8
        {
            ChkUsbPort.RefreshPorts();
        }

        private void ComPortChoice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selection is stored as a string; an item that is not a string would store null.
            Settings.Default.ComPort = (sender as ComboBox).SelectedItem as string;
        }

        /// <summary>
        /// Starts TM-key programming over the serial link. Like the other serial buttons, it
        /// returns at once while Prog.Busy is set.
        /// </summary>
        private void buttonSerialConnect_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            TmProg.StartTmProg();
        }

        private void buttonSerialRead_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            // The service code typed in tbServCode1 is stored before every serial read and write,
            // so the stored code matches the box when the exchange starts.
            DataManager.SaveSrvCode(tbServCode1.Text);
            DataManager.LoadDumpSerial(DumpSource.Device);
        }

        private void buttonSerialWrite_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            DataManager.SaveSrvCode(tbServCode1.Text);
            DataManager.SaveDumpSerial(DumpSource.Device);
        }

        /// <summary>
        /// SerialGetDevice fills dev. A return of 2 shows Warn0008 and stops. A return of 1 sets
        /// cmd true. Any other value passes cmd false to ChoiceDeviceAvto, which shows Warn0006.
        /// </summary>
        private void buttonGetDevice_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            string dev = "";
            bool cmd = false;
            int err = 0;
            string strErr = Lang.Warn0008[Lang.lang];

            err = GetTypeDevice.SerialGetDevice(ref dev);

            if (err == 2)
            {
                MessageBox.Show(strErr, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (err == 1) cmd = true;
            ChoiceDeviceAvto(cmd, dev);
        }

        private void buttonNewFile_Click(object sender, EventArgs e)
        {
            DumpManager.NewDumpFile();
        }

        private void buttonSaveFile_Click(object sender, EventArgs e)
        {
            DumpManager.SaveDumpFile();
        }

        private void buttonSaveAsFile_Click(object sender, EventArgs e)
        {
            DumpManager.SaveAsDumpFile();
        }

        /// <summary>
        /// ret 0 ends here. ret 1 takes the template-choice path with res false. Any other value
        /// counts as opened, so res is true.
        /// </summary>
        private void buttonOpenFile_Click(object sender, EventArgs e)
        {
            int ret = DumpManager.OpenDumpFile();
            if (ret == 0)
            {
                return;
            }
            bool res;
            if (ret == 1)
            {
                res = false;
            }
            else
            {
                res = true;
            }

            if (res == false)
            {
                // The file's template id is read from the current template controller. Without a
                // controller, or with an empty id, nothing more happens.
                if (DataManager.templateController == null) return;
                string templateFilename = DataManager.templateController.TemplateId;
                if (templateFilename == null || templateFilename == "")
                {
                    return;
                }
                string deviceTemplatePath = GetDevice.GetDeviceNameFile(templateFilename);
                // The file is read again only when the user switches the template. If that read is
                // skipped or fails, Warn0007 names the template that was looked for.
                if (templateFilename != "" && ForceChoiceDevFile(templateFilename, deviceTemplatePath))
                    res = DumpManager.OpenDumpFileAfterChoise();
                if (res == false)
                    MessageBox.Show(String.Format(Lang.Warn0007[Lang.lang], deviceTemplatePath), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // After a successful open, a non-empty object number from the file replaces the one in
            // tboxNumObj.
            if (res == true && DataManager.templateController.NumObject != "")
            {
                tboxNumObj.Text = DataManager.templateController.NumObject;
            }
        }

        /// <summary>
        /// Reads the device's events over the serial link, again storing the code from tbServCode1
        /// first.
        /// </summary>
        private void buttonEventsSerialRead_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            DataManager.SaveSrvCode(tbServCode1.Text);
            DataManager.ReadDeviceEvents();
        }

        private void buttonEventsRemoteRead_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            // Remote event reading needs both Prog and DevManager to be idle.
            if (DevManager.Busy) return;

            // str.CheckNobj returns the normalized number. The box is rewritten only when that
            // differs, and DevManager receives the number through SetNobj before the request.
            string rs485 = str.CheckNobj(tboxNumObj.Text);
            if (rs485 != tboxNumObj.Text)
            {
                tboxNumObj.Text = rs485;
            }
            DevManager.SetNobj(rs485);
            DevManager.GprsReadEvents();
        }

        private void buttonEventsSaveAs_Click(object sender, EventArgs e)
        {
            DumpManager.EventsSaveAs();
        }


        private void buttonEventsOpen_Click(object sender, EventArgs e)
        {
            DumpManager.EventsOpen();
        }

        #endregion


        #region Main menu tabs handlers

        private void MainMenuTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnMainMenuTabChanged();
        }
        /// <summary>
        /// Internal so the events panel can be put in front or behind from outside the tab event as
        /// well.
        /// </summary>
        internal void OnMainMenuTabChanged()
        {
            // панель Журнал событий

            if (this.MainMenuTabs.SelectedTab == this.eventsPage)
            {
                this.eventsPanel.BringToFront();
            }
            else
            {
                this.eventsPanel.SendToBack();
            }
        }

        private void buttonPrint_Click(object sender, EventArgs e)
        {
            DataManager.PrintDump();
        }

        private void buttonPrintPreview_Click(object sender, EventArgs e)
        {
            DataManager.PrintPreviewDump();
        }

        /// <summary>
        /// Opens the service-code dialog only when the loaded template enabled service codes, and
        /// disposes it as soon as ShowDialog returns.
        /// </summary>
        private void buttonRemoteRead_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            if (enServiceCode)
            {
                FormServiceCode f = new FormServiceCode();
                f.ShowDialog();
                f.Dispose();
            }
        }

        private void buttonRemoteWrite_Click(object sender, EventArgs e)
        {
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            Program.LaunchHelp();
        }

        /// <summary>
        /// The link text itself goes to Process.Start, so the shell opens it with its default
        /// handler.
        /// </summary>
        private void AboutText_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(e.LinkText);
        }

        #endregion
        /// <summary>
        /// Start-up tips appear once the window is first shown, not during Init.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            TipManager.ShowDialog("app-start");
            TipManager.ShowDialog2();
        }

        private void buttonEventsClear_Click(object sender, EventArgs e)
        {
            DumpManager.EventsClear();
        }

        /// <summary>
        /// Asks OK/Cancel before sending EventsClear. The reply is handled by
        /// DevManager_MainCtrlEvent, which reacts only to this command.
        /// </summary>
        private void buttonEventsRemoteClear_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            if (DevManager.Busy) return;
            string rs485 = str.CheckNobj(tboxNumObj.Text);
            if (rs485 != tboxNumObj.Text)
            {
                tboxNumObj.Text = rs485;
            }

            if (DialogResult.OK == MessageBox.Show(Lang.Warn2016[Lang.lang], Program.AppName,
                                              MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
            { DevManager.GprsControl(rs485, DevManager.Gctrl.EventsClear); }
        }

        /// <summary>
        /// base.WndProc always runs first. The device-change message only starts timer22, and the
        /// USB check itself happens on the tick.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x219)   // WM_DEVICECHANGE
            {
                timer22.Start();
            }
        }

        /// <summary>
        /// The timer is stopped before checking, so messages that arrive while it is already
        /// running still lead to a single check per tick.
        /// </summary>
        private void timer22_Tick(object sender, EventArgs e)
        {
            timer22.Stop();
            CheckUsbPort();
        }

        /// <summary>
        /// Safe to call from any thread. From another thread it re-posts itself with BeginInvoke
        /// and returns at once.
        /// </summary>
        public void CheckUsbPort()
        {
            if (InvokeRequired == false)
            {
                ChkUsbPort.check_usb_port();
            }
            else
            {
                this.BeginInvoke(new dlgCheckUsbPort(this.CheckUsbPort));
            }
        }

        /// <summary>
        /// Handles the result of a settings read over GPRS. "OK" loads GprsManager.bufgDump into
        /// the dump, and a failed load starts an empty one. "a0" is logged as information. "a9" and
        /// any other text are logged as errors and shown in a box.
        /// </summary>
        private void DevManager_MainReadEvent(string s)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new delegatDevManager_MainReadEvent(this.DevManager_MainReadEvent), new object[] { s });
                return;
            }
            else
            {
                // The session text collected in GprsManager.sb2 is logged before the result code
                // itself.
                LogManager.LogGprs(GprsManager.sb2.ToString());
                LogManager.LogRec(s);
                // The serial port manager's dialog is hidden before any message box can appear.
                SerialPortManager.HideDialog();
                if (s == "OK")
                {
                    if (DumpManager.LoadDumpXX(GprsManager.bufgDump))
                    {
                        LogManager.LogInfo(Lang.Warn0010[Lang.lang]);
                    }
                    else
                    {
                        LogManager.LogError(Lang.Warn0011[Lang.lang]);
                        DumpManager.NewDumpFile();

                    }

                    return;
                }
                else
                {
                    if (s == "a0")
                    {
                        LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                    }
                    else if (s == "a9")
                    {
                        LogManager.LogError(Lang.Warn0013[Lang.lang]);
                        MessageBox.Show(Lang.Warn0014[Lang.lang], Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        LogManager.LogError(s);
                        MessageBox.Show(s, Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // Reached by every reply except "OK", including "a0", so any unsuccessful read leaves
            // a new empty dump.
            DumpManager.NewDumpFile();
        }

        /// <summary>
        /// Remote read of settings: the number is normalized and set, the code from tbServCode2 is
        /// stored, and the dump is loaded from the GPRS server. The result arrives in
        /// DevManager_MainReadEvent.
        /// </summary>
        private void buttonRemRead_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            if (DevManager.Busy) return;
            string rs485 = str.CheckNobj(tboxNumObj.Text);
            if (rs485 != tboxNumObj.Text)
            {
                tboxNumObj.Text = rs485;
            }
            DevManager.SetNobj(rs485);

            // Remote actions use tbServCode2. The two code boxes are kept equal by their
            // TextChanged handlers.
            DataManager.SaveSrvCode(tbServCode2.Text);
            DataManager.LoadDumpGprs(DumpSource.GprsServer);
        }

        /// <summary>
        /// Replies to a settings write over GPRS. "OK", "a9" and "a0" each end after their own log
        /// entry. Any other text falls through to the error log and box at the end. No write reply
        /// changes the dump.
        /// </summary>
        private void DevManager_MainWriteEvent(string s)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new delegatDevManager_MainWriteEvent(this.DevManager_MainWriteEvent), new object[] { s });
            }
            else
            {
                LogManager.LogGprs(GprsManager.sb2.ToString());
                LogManager.LogRec(s);
                if (s == "OK")
                {
                    LogManager.LogInfo(Lang.Warn0015[Lang.lang]);
                    return;
                }
                else
                {
                    if (s == "a9")
                    {
                        LogManager.LogError(Lang.Warn0016[Lang.lang]);
                        MessageBox.Show(Lang.Warn0017[Lang.lang], Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else
                     if (s == "a0")
                    {
                        LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                        return;
                    }

                }
                LogManager.LogError(s);
                MessageBox.Show(s, Program.AppName,
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonRemWrite_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            if (DevManager.Busy) return;
            string rs485 = str.CheckNobj(tboxNumObj.Text);
            if (rs485 != tboxNumObj.Text)
            {
                tboxNumObj.Text = rs485;
            }
            DevManager.SetNobj(rs485);

            DataManager.SaveSrvCode(tbServCode2.Text);

            // Remote write uses SaveDumpSerial with the GprsServer source: the same call as the
            // serial write, with a different DumpSource.
            DataManager.SaveDumpSerial(DumpSource.GprsServer);
        }

        private void buttonRemConnect_Click(object sender, EventArgs e)
        {
            // The sessions list checks only DevManager.Busy, not Prog.Busy.
            if (DevManager.Busy) return;

            DevManager.Getobj();
        }

        /// <summary>
        /// Without v2 visible, the older GprsServer dialog is used. Otherwise G2_set runs after
        /// Pa3.Clear_G2. Its Sign up and Password... buttons leave Pa3.SignUpForm or
        /// Pa3.ResetPassForm set, which open G2_reg or G2_reset here. The flags those dialogs set
        /// decide between DevManager.Reg, RstPass and ChgPas.
        /// </summary>
        private void buttonSetGprs_Click(object sender, EventArgs e)
        {
            if (!Pa3.IsG2Visible())
            {
                GprsServer f = new GprsServer();
                f.ShowDialog();
                f.Dispose();
                return;
            }
            Pa3.Clear_G2();
            G2_set f2 = new G2_set();
            f2.ShowDialog();
            f2.Dispose();
            if (Pa3.SignUpForm)
            {
                Zenvofen.SelvaTec.Forms.G2_reg f3 = new Zenvofen.SelvaTec.Forms.G2_reg();
                f3.ShowDialog();
                f3.Dispose();
                if (Pa3.SignUp)
                {
                    Tracex.x("gs2 reg");
                    // Each request flag is cleared before its DevManager call, so the same dialog
                    // result is not sent twice.
                    Pa3.SignUp = false;
                    DevManager.Reg();
                }
            }
            if (Pa3.ResetPassForm)
            {
                G2_reset f4 = new G2_reset();
                f4.ShowDialog();
                f4.Dispose();
                // ResetPass is checked first. When both ResetPass and ChangePass are set, only
                // RstPass runs.
                if (Pa3.ResetPass)
                {
                    Tracex.x("gs2 reset");
                    Pa3.ResetPass = false;
                    DevManager.RstPass();
                    return;
                }
                if (Pa3.ChangePass)
                {
                    Tracex.x("gs2 reset");
                    Pa3.ChangePass = false;
                    DevManager.ChgPas();
                    return;
                }
            }
        }

        private void btnTmGprs_Click(object sender, EventArgs e)
        {
            if (DevManager.Busy) return;

            string rs485 = str.CheckNobj(tboxNumObj.Text);
            if (rs485 != tboxNumObj.Text)
            {
                tboxNumObj.Text = rs485;
            }

            // Sends the text of tboxNumObj, which the previous step has already replaced with the
            // normalized number.
            DevManager.GprsKeyTm(tboxNumObj.Text);
        }


        /// <summary>
        /// Maps reply codes from system requests to a log entry and, for most codes, a message box.
        /// "OK" is a status reply: the device name goes through ChoiceDeviceAvto with
        /// GprsManager.ReplyReqStatus as the message text. Unknown text is only logged as
        /// information.
        /// </summary>
        private void DevManager_MainReqEvent(string s)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new delegatDevManager_MainReqEvent(this.DevManager_MainReqEvent), new object[] { s });
                return;
            }
            if (s == "a0")
            {
                LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                return;
            }
            if (s == "a2")
            {
                LogManager.LogError(Lang.Warn0009[Lang.lang]);
                MessageBox.Show(Lang.Warn0009[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "a3")
            {
                LogManager.LogError(Lang.Warn7023[Lang.lang]);
                MessageBox.Show(Lang.Warn7023[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "a4")
            {
                LogManager.LogError(Lang.Warn7027[Lang.lang]);
                MessageBox.Show(Lang.Warn7027[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // "a9" logs Warn0019 but shows Warn0020 in the box.
            if (s == "a9")
            {
                LogManager.LogError(Lang.Warn0019[Lang.lang]);
                MessageBox.Show(Lang.Warn0020[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "a8")
            {
                LogManager.LogError(Lang.Warn0021[Lang.lang]);
                MessageBox.Show(Lang.Warn0021[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "au")
            {
                LogManager.LogError(Lang.Warn00191[Lang.lang]);
                MessageBox.Show(Lang.Warn00191[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "loginok")
            {
                LogManager.LogInfo(Lang.Warn7105[Lang.lang]);
                MessageBox.Show(Lang.Warn7105[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (s == "loginerr")
            {
                LogManager.LogError(Lang.Warn7102[Lang.lang]);
                MessageBox.Show(Lang.Warn7102[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "chgpok")
            {
                LogManager.LogInfo(Lang.Warn7109[Lang.lang]);
                MessageBox.Show(Lang.Warn7109[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (s == "chgperr")
            {
                LogManager.LogError(Lang.Warn7110[Lang.lang]);
                MessageBox.Show(Lang.Warn7110[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "rstpassok")
            {
                LogManager.LogInfo(Lang.Warn7111[Lang.lang]);
                MessageBox.Show(Lang.Warn7111[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (s == "rstpasserr")
            {
                LogManager.LogError(Lang.Warn7112[Lang.lang]);
                MessageBox.Show(Lang.Warn7112[Lang.lang], Program.AppName,
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (s == "OK")
            {
                LogManager.LogInfo(GprsManager.NameDevice);
                ChoiceDeviceAvto(GprsManager.NameDevice, GprsManager.ReplyReqStatus);
                return;
            }
            LogManager.LogInfo(s);
        }

        /// <summary>
        /// Same reply handling as DevManager_MainReadEvent, except that "OK" saves
        /// GprsManager.strEvents through DumpManager.EventsSaveAs2025. Failed replies leave the
        /// dump as it is; only a failed save starts a new one.
        /// </summary>
        private void DevManager_MainRead2025Event(string s)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new delegatDevManager_MainRead2025Event(this.DevManager_MainRead2025Event), new object[] { s });
            }
            else
            {
                LogManager.LogGprs(GprsManager.sb2.ToString());
                LogManager.LogRec(s);
                SerialPortManager.HideDialog();
                if (s == "OK")
                {
                    if (DumpManager.EventsSaveAs2025(GprsManager.strEvents))
                    {
                        LogManager.LogInfo(Lang.Warn0010[Lang.lang]);
                    }
                    else
                    {
                        LogManager.LogError(Lang.Warn0011[Lang.lang]);
                        DumpManager.NewDumpFile();
                    }

                    return;
                }
                else
                {
                    if (s == "a0")
                    {
                        LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                    }
                    else if (s == "a9")
                    {
                        LogManager.LogError(Lang.Warn0013[Lang.lang]);
                        MessageBox.Show(Lang.Warn0014[Lang.lang], Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        LogManager.LogError(s);
                        MessageBox.Show(s, Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void DevManager_MainCtrlEvent(string s)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new delegatDevManager_MainCtrlEvent(this.DevManager_MainCtrlEvent), new object[] { s });
            }
            else
            {
                // Other control commands are ignored here. FormGCtrl shows their replies through
                // its own handler on the same event.
                if (DevManager.CmdControl != DevManager.Gctrl.EventsClear)
                {
                    return;
                }
                SerialPortManager.HideDialog();
                // Success is recognised by comparing s with the Warn7022 text in the current
                // language.
                if (s == Lang.Warn7022[Lang.lang])
                {
                    LogManager.LogInfo(Lang.Warn7022[Lang.lang]);
                }
                else
                {
                    if (s == "a0")
                    {
                        LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                    }
                    else if (s == "a9")
                    {
                        LogManager.LogError(Lang.Warn0013[Lang.lang]);
                        MessageBox.Show(Lang.Warn0014[Lang.lang], Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        LogManager.LogError(s);
                        MessageBox.Show(s, Program.AppName,
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void TmProg_EndEvent(string s)
        {
        }

        /// <summary>
        /// Requests device information for the normalized object number; only DevManager.Busy is
        /// checked.
        /// </summary>
        private void buttonDevInfo_Click(object sender, EventArgs e)
        {
            if (DevManager.Busy) return;

            string rs485 = str.CheckNobj(tboxNumObj.Text);
            if (rs485 != tboxNumObj.Text)
            {
                tboxNumObj.Text = rs485;
            }
            DevManager.ReqAndStat(tboxNumObj.Text);
        }

        private void buttonCmdControl_Click(object sender, EventArgs e)
        {
            if (Prog.Busy)
            {
                return;
            }

            // Opened modeless with Show and not disposed here. The form removes its own DevManager
            // handler when it closes.
            FormGCtrl fc = new FormGCtrl();
            fc.Show();
        }

        /// <summary>
        /// The checked state is stored through SetUser.SetShowCodes and applied to the loaded
        /// template's text boxes.
        /// </summary>
        private void toolStripMenuItem1_CheckedChanged(object sender, EventArgs e)
        {
            bool unhide = false;
            if (toolStripMenuItem1.Checked)
            {
                unhide = true;
            }
            SetUser.SetShowCodes(unhide);
            if (DataManager.templateController != null)
                DataManager.templateController.CorrectTextBoxCodes(unhide);
        }

        /// <summary>
        /// Set in DataManager_TemplateLoaded and checked in buttonRemoteRead_Click.
        /// </summary>
        bool enServiceCode;

        bool enKeyProgTm;

        /// <summary>
        /// Re-entry guards. Typing in tbServCode1 sets editCode1 and copies the text to
        /// tbServCode2, whose TextChanged handler sees editCode1 and returns, so the copy does not
        /// bounce back. The reverse direction uses editCode2 in the same way.
        /// </summary>
        bool editCode1, editCode2;

        private void tbServCode1_TextChanged(object sender, EventArgs e)
        {
            if (editCode2) return;
            editCode1 = true;
            tbServCode2.Text = tbServCode1.Text;
            editCode1 = false;
        }

        private void tbServCode2_TextChanged(object sender, EventArgs e)
        {
            if (editCode1) return;
            editCode2 = true;
            tbServCode1.Text = tbServCode2.Text;
            editCode2 = false;
        }
    }
}
