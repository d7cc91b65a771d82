/*
 * Static registry of the template files found on disk, the selected template and the controllers
 * built from it. At startup the templates folder is scanned: ParseTemplateInfo reads each file's
 * Info header into the full list, and into the available list when the application config allows
 * its Id. A template is then selected by the saved Id or, failing that, the first available one.
 * LoadTemplate parses the selected file into the main controller and, if enabled, an Events
 * controller. It caches the document in openXmls so that GetTemplateXmlNode can resolve includes
 * without reloading. A timer saves a backup file every third tick while the loaded template has
 * unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Resources;

namespace Zenvofen.SelvaTec
{
    //===============================================================
    // Синглетон для управлением шаблонами и данными
    //
    static class DataManager
    {

        /// <summary>
        /// Reset to None at the start of ReadDeviceEvents.
        /// </summary>
        public static ProgResult progResult = ProgResult.Error;
        public static DumpState dumpState = DumpState.None;
        /// <summary>
        /// Holds an entry for every Info header parsed. avTemplateList keeps only the entries that
        /// AppConfig allows. AvailableTemplatesList is a copy of avTemplateList sorted by display
        /// name.
        /// </summary>
        public static List<TemplateFileInfo> fullTemplatesList = new List<TemplateFileInfo>();
        public static List<TemplateFileInfo> FullTemplatesList { get { return fullTemplatesList; } }
        public static List<TemplateFileInfo> avTemplateList = new List<TemplateFileInfo>();
        public	static List<TemplateFileInfo> AvailableTemplatesList = new List<TemplateFileInfo>();
        /// <summary>
        /// The selected template. loadedTemplateInfo records which one is loaded, so
        /// LoadCurrentTemplate can skip loading the same template twice.
        /// </summary>
        public static TemplateFileInfo CurrentTemplateInfo = null;

        private static TemplateFileInfo loadedTemplateInfo = null;

        //===========================================================
        // Событие загрузки шаблона
        //
        internal delegate void TemplateLoadedEventHandler();
        internal static event TemplateLoadedEventHandler TemplateLoaded;

        internal class TemplatesListUpdatedEventArgs
        {
            public TemplatesListUpdatedEventArgs()
            {
            }
        }
        /// <summary>
        /// Set to null when LoadTemplate fails.
        /// </summary>
        public static TemplateController templateController; // Шаблон

        internal static TemplateController EventsTemplateController {
		    get { return eventsTemplateController; }
	    }
        public static DeviceDumpController eventsDeviceDumpController; // Дамп буфера для Events
        public static FileDumpController eventsFileDumpController;     // Дамп файла для Events

        /// <summary>
        /// Non-null only for a loaded template whose Info enables Events.
        /// </summary>
        public static TemplateController eventsTemplateController = null;               

        /// <summary>
        /// Maps a file path to its parsed document. It is filled during a load and cleared when
        /// LoadTemplate finishes.
        /// </summary>
        private static Dictionary<string, XmlDocument> openXmls = new Dictionary<string, XmlDocument>();
        public  static DumpState eventsDumpState = DumpState.None;
        
        public  static string curDumpFileName;
        public static string FileNameBak;
	    public static string NvpPath;

        /// <summary>
        /// Last write time that was handled, used to collapse repeated change events for one save.
        /// </summary>
        private static DateTime LastTemplDirWriteTime; // Время последней модификации файлов шаблонов
        
        public static string GetSrvCode()
        {
            return serviceCode;
        }

        public static bool IsServiceCodeEmpty()
        {
            // Null and empty both count as empty.
            if (serviceCode == null || serviceCode == "")
            {
                return true;
            }
            return false;
        }

        //===========================================================
        // Инициализация данных
        //
        internal static void DataManager_Init()
        {
           
            // Прочитаем доступные шаблоны
            UpdateTemplatesList(Program.TemplatesDir, true);

            // Если находимся в режиме ручной отладки шаблонов, 
            // то подключим монитор файлов шаблонова
            if (Program.DebugTemplateMode)
            {
                // Errors while starting the template file watcher are ignored; the watcher is only
                // started in template debug mode.
                try
                {
                    Program.MainForm.templateFileWatcher.Path = Program.TemplatesDir;
                    Program.MainForm.templateFileWatcher.EnableRaisingEvents = true;
                }
                catch (Exception)
                {
                }
            }

            NvpPath = Properties.Settings.Default.NvpPath;
            // An empty setting falls back to the user's Personal folder, which is saved back to
            // the settings.
            if( NvpPath == "")
            {
                NvpPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                Properties.Settings.Default.NvpPath = NvpPath;
                Properties.Settings.Default.Save();
            }

            // The counter is reset and the handler attached before the timer starts.
            tc1 = 0;
            TimerApp.TimerHandler += TimerHandler;
            TimerApp.Start();
        }

        private static void TimerHandler()
        {
            // Counts ticks. On every third tick the counter resets and a backup is saved if the
            // loaded template has backup changes. For example, ticks 1 and 2 do nothing and tick 3
            // checks.
            tc1++;
            if (tc1 >= 3)
            {
                tc1 = 0;
                if (templateController != null)
                {
                    if ( templateController.State == TemplateState.TemplateLoaded &&
                        templateController.IsChangedBak())
                    {
                        SaveFileBakD();
                    }
                }
            }
        }

        public static void ClrTimeBak()
        {
            // Restarts the tick count, which delays the next backup check by up to three ticks.
            tc1 = 0;
        }

        public static void SaveFileBak()
        {
            if (templateController != null)
            {
                // No backup is written while the dump state is Error.
                if ( templateController.State == TemplateState.TemplateLoaded &&
                    templateController.IsChangedBak() &&
                    dumpState != DumpState.Error)
                {
	                // Without a backup name, NewFile1.bak in NvpPath is used.
	                if (FileNameBak == null || FileNameBak == "")
                    {
                        SetFileBak("NewFile1.bak", true);
                    }

                    FileDumpController dc = new FileDumpController();
                    dc.SaveBak(templateController, FileNameBak);
                    // The backup-change flag is cleared only after the save, so the next timer
                    // check skips an unchanged template.
                    templateController.ClrChangedBak();
                }
            }
        }
        
        public static void SaveFileBakD()
        {
            // The timer handler may run off the UI thread. BeginInvoke queues the save on the
            // form's thread and returns before it runs.
            if (Program.MainForm.InvokeRequired == false)
            {
                SaveFileBak();
            }
            else Program.MainForm.BeginInvoke(new Action(SaveFileBakD));
        }

        /************************************/
        /*********  ДЛЯ КОДА СЕРВИСА  *******/
        public static void SaveSrvCode(string s)
        {
            serviceCode = s;
        }

        static string serviceCode = null;
        static int tc1 = 0;

        /*********  /ДЛЯ КОДА СЕРВИСА  *****/
        /************************************/


        //==================================================
        // Сортировка списка шаблонов по отображаемому имени
        //
        static List<TemplateFileInfo> Sort(List<TemplateFileInfo> avTemplateList)
        {
            // Sorts the display names in descending order, then takes, for each name, the first
            // unused entry with that name. For example, displays B, A, B become the entries at
            // indexes 0, 2, 1. The used flags keep duplicates from being picked twice.
            int size = avTemplateList.Count;
            string[] list1 = new string[size];
            string[] list2 = new string[size];
            for (int i = 0; i < size; i++)
            {
                list1[i] = avTemplateList[i].Display;
                list2[i] = avTemplateList[i].Display;
            }

            Array.Sort(list1);
            Array.Reverse(list1);

            List<TemplateFileInfo> lm = new List<TemplateFileInfo>();
            bool[] used = new bool[size];

            for (int i = 0; i < size; i++)
            {
                int j;
                for (j = 0; j < size; j++)
                {
                    if (!used[j] && list1[i] == list2[j]) { break; }
                }
                used[j] = true;
                lm.Add(avTemplateList[j]);
            }
            return lm;
        }

        public static event TemplatesListUpdatedEventHandler TemplatesListUpdated; 

        //==============================================================================
        // Проверить список файлов шаблонов и загрузить данные о шаблонах
        //
        internal static void UpdateTemplatesList(string path, bool genEvent)
        {
            // Both lists and the selection are cleared before the rescan.
            fullTemplatesList.Clear();
            avTemplateList.Clear();

            CurrentTemplateInfo = null;

            string pathEn = "";
            // When Program.Cultur is 0, files in the sibling folder with an "_en" suffix are read
            // first. They take precedence over files of the same name in the main folder.
            if( Program.Cultur == 0)
            {
                pathEn = path + "_en";
            }
            
            try
            {
                List<FileInfo> fl = new List<FileInfo>();
                string templIdStr;
                if( pathEn != "" && Directory.Exists(pathEn))
                {
                  DirectoryInfo ddd = new DirectoryInfo(pathEn);
                  foreach (FileInfo fi in ddd.GetFiles("*.xml"))
                  {
                      fl.Add(fi);
                  }
                }
                DirectoryInfo dir = new DirectoryInfo(path);
                foreach (FileInfo fi in dir.GetFiles("*.xml"))
                {
                    // Skips a main-folder file when a file with the same name is already in the
                    // list.
                    bool nf = false;
                    foreach(FileInfo fii in fl)
                    {
                        if( fii.Name == fi.Name)
                        {
                            nf = true;
                            break;
                        }
                    }
                    if( !nf)
                    {
                        fl.Add(fi);
                    }
                }

                FileInfo[] fif = fl.ToArray();
                // The saved template Id is read before the files are parsed and used below to
                // restore the selection.
                templIdStr = Properties.Settings.Default.TemplateId;

                // Перебираем все файлы шаблонов XML в заданном каталоге
                foreach (FileInfo fi in fif)
                {
                    // Пытаемся получить информацию из шапки Info, не декодируя весь шаблон
                    ParseTemplateInfo(fi.FullName);
                }
                // With no available template the selection stays null.
                if (avTemplateList.Count == 0)
                {
                    LogManager.LogError("Не найдено ни одного доступного шаблона в папке " + path);
                }
                else
                {
                    AvailableTemplatesList = Sort(avTemplateList);
                    bool nf = false;
                    foreach (TemplateFileInfo ti in avTemplateList)
                    {
                        if (templIdStr == ti.TemplateInfo.Id)
                        {
                            SetCurrentTemplate(ti);
                            nf = true;
                            break;
                        }
                    }
                    // When the saved Id is not among the available templates, the first entry of
                    // avTemplateList is selected.
                    if( !nf)
                    {
                        int ii = 0;
                        SetCurrentTemplate(avTemplateList[ii]);
                    }
                }

            }
            catch (DirectoryNotFoundException)
            {
                // Folder and other errors are logged, and the summary and event below still
                // follow.
                LogManager.LogError("Folder templates " + path + " don't exist");
            }
            catch (Exception e)
            {
                LogManager.LogException(e);
            }
            LogManager.LogInfo(TemplatesStr.GetTemplatesInfoString()+ Environment.NewLine);
            if (genEvent) TemplatesListUpdated(new TemplatesListUpdatedEventArgs());
        }

        public delegate void TemplatesListUpdatedEventHandler(TemplatesListUpdatedEventArgs e);

        public static bool ParseTemplateInfo(string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                try
                {
                    xmlDocument.Load(fileName);

                    // The root SelvaTec element and its file-version attribute are required;
                    // without them the file is logged and skipped. Each Info child adds one entry.
                    XmlNode config = XmlUtil.GetMandatoryElement(xmlDocument, "SelvaTec");
                    string fileVersionStr = XmlUtil.GetMandatoryAttributeValue(config, "file-version");

                    foreach (XmlNode node in config.ChildNodes)
                    {
                        if (node.Name == "Info")
                        {
                            TemplateFileInfo ti = new TemplateFileInfo();
                            ti.TemplateInfo.ParseXml(node);

                            bool bAvailable = false;
                            string display = null;
                            // Проверим - доступен ли этот шаблон, и установим его статус и каталог  
                            List<AppConfig.Template> templates = Program.AppConfig.AvailableTemplates;
                            // Without a template list in AppConfig, every template is available.
                            // Otherwise its Id must be listed, and a non-empty Display there
                            // replaces the template's own.
                            if (templates == null)
                            {
                                bAvailable = true;
                            }
                            else
                            {
                                AppConfig.Template t = templates.Find(x => x.Id == ti.TemplateInfo.Id);
                                if (t == null)
                                {
                                    bAvailable = false;
                                }
                                else
                                {
                                    bAvailable = true;
                                    string s = t.Display;
                                    if (s != null && s != string.Empty) display = s;
                                }
                            }

                            ti.FileName = fileName;
                            ti.FileVersion = fileVersionStr;

                            if (display != null)
                            {
                                ti.TemplateInfo.Display = display;
                            }

                            fullTemplatesList.Add(ti);
                            if (bAvailable)
                            {
                                avTemplateList.Add(ti);
                            }
                        }
                    }
                    try
                    {
                        // avTemplateList is re-sorted after each file, and an exception from Sort
                        // is swallowed.
                        avTemplateList.Sort();
                    }
                    catch { }

                    // Returns true even when the file had no Info element.
                    return true;
                }
                catch (XmlException e)
                {
                    LogManager.LogError(Lang.Warn2002[Lang.lang], fileName, e.Message);
                }
                catch (Exception e)
                {
                    LogManager.LogError(Lang.Warn2003[Lang.lang], fileName, e.Message);
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(Lang.Warn2004[Lang.lang], fileName, e.Message);
            }

            return false;
        }

        //==============================================================================
        // Обработка изменений в папке с шаблонами
        //
        internal static void OnTemplatesDirChanged(string changedFileName)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(changedFileName);
                // Change events whose file time is within 0.1 s of the last handled one are
                // ignored, because one save can raise several watcher events. The 100 ms pause
                // comes before the rescan.
                if (Math.Abs((fileInfo.LastWriteTime - LastTemplDirWriteTime).TotalSeconds) > 0.1)
                {
                    System.Threading.Thread.Sleep(100);
                    LastTemplDirWriteTime = fileInfo.LastWriteTime;
                    UpdateTemplatesList(Program.TemplatesDir, true);
                    if (CurrentTemplateInfo != null)
                    {
                        // Clearing loadedTemplateInfo in ReloadCurrentTemplate forces the selected
                        // template to load again.
                        ReloadCurrentTemplate();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //==============================================================================
        // Обработка изменений выбранного шаблона
        //
        internal static bool ChangeTemplate(object ti, bool fileNew)
        {
            // Proceeds only when DumpManager.CheckUnsaved returns true, and reports whether it
            // did. SetCurrentTemplate ignores objects that are not available templates.
            if (DumpManager.CheckUnsaved())
            {
                SetCurrentTemplate(ti);
                LoadCurrentTemplate(fileNew);
                return true;
            }
            return false;
        }

        // Перезагрузить текущий шаблон
        internal static void ReloadCurrentTemplate()
        {
            // Clearing loadedTemplateInfo makes LoadCurrentTemplate load the template even if it
            // is already loaded.
            loadedTemplateInfo = null;
            LoadCurrentTemplate(false);
        }

        // Загрузить текущий шаблон
        internal static void LoadCurrentTemplate(bool fileNew)
        {
            // Loads only when the selection differs from what is loaded. A failed load clears
            // loadedTemplateInfo so the next call tries again. The about text and Dumps are reset
            // in every case.
            if (CurrentTemplateInfo!=null && CurrentTemplateInfo != loadedTemplateInfo)
            {
                if (LoadTemplate(CurrentTemplateInfo, fileNew))
                    loadedTemplateInfo = CurrentTemplateInfo;
                else
                    loadedTemplateInfo = null;
            }
            Program.RenderAboutText();
            Dumps.Reset();

        }

        // Установить текущий шаблон
        internal static void SetCurrentTemplate(object ct)
        {
            // Only a TemplateFileInfo that is in avTemplateList is selected. Its Id is stored in
            // the settings so the next scan restores it.
            if (ct is TemplateFileInfo)
            {
                TemplateFileInfo ti = (TemplateFileInfo)ct;
                if(avTemplateList.Contains(ti))
                {
                    CurrentTemplateInfo = ti;
                    Properties.Settings.Default.TemplateId = CurrentTemplateInfo.TemplateInfo.Id;
                }
            }
        }

        internal static TemplateFileInfo GetCurrentTemplate()
        {
            return CurrentTemplateInfo;
        }

        // Загрузить шаблон
        static bool LoadTemplate(TemplateFileInfo templInfo, bool fileNew)
        {
            bool successLoad = false;

            // Создадим контроллер для разбора xml и построения контролов
            // К этому моменту, он должен наследовать все зависимости от TemplateInfo

            if (templateController != null)
            {
				// The shown page is saved before the old controller is replaced and restored after
				// the new controls are built.
				ControlManager.SaveCurrentPage();
            }

            // Both controllers read the same template info. The main one reads the "Settings"
            // part; the Events one reads "Events" and is created only when the Info enables it.
            templateController = new TemplateController(templInfo.TemplateInfo, "Settings", false);

			
            Pa3.SetG2Visible(templInfo.TemplateInfo.Gserv6);
			if(templInfo.TemplateInfo.Events)
			{
			    eventsTemplateController = new TemplateController(templInfo.TemplateInfo, "Events", true);
			}
			else
			{
			    eventsTemplateController = null;
			}

            LogManager.LogInfo("=====================\r\n");
            LogManager.LogInfo(Lang.Warn2005[Lang.lang], templInfo.Display, templInfo.FileName);
            try
            {
                try
                {
                    // Прочитаем в документ основной шаблон
                    XmlDocument document = new XmlDocument();
                    // One document serves both controllers. It stays in openXmls while they parse,
                    // so includes from this file reuse it.
                    document.Load(templInfo.FileName);
                    openXmls[templInfo.FileName] = document;

                    // Декодируем основной шаблон
                    if (templateController.Load(document))
                    {
                        // Декодируем events если они есть
                        if (eventsTemplateController == null || eventsTemplateController.Load(document))
                        {
                            // Создадим контролы по классам BaseField
                            templateController.CreateControls(Program.MainForm.DataLeftPanel);

                            // Создадим контролы по классам BaseField для Events
                            if (eventsTemplateController != null) eventsTemplateController.CreateControls(Program.MainForm.EventsPanel);
                            else ControlManager.Clear(Program.MainForm.EventsPanel);

                            // The page restore, code-box setup and cleared change flag run only
                            // after both controllers loaded and built their controls. So a freshly
                            // loaded template does not count as unsaved.
                            ControlManager.RestoreCurrentPage();

                            templateController.CorrectTextBoxCodes(false);

                            // Установим первоначальный статус
                            templateController.ClrChanged();

                            successLoad = true;
                        }
                    }
                }
                catch (XmlException e1)
                {
                    LogManager.LogError(Lang.Warn2002[Lang.lang], templInfo.FileName, e1.Message);
                }
                // The cache is cleared on both success and exceptions.
                openXmls.Clear();
            }
            catch (Exception e2)
            {
                openXmls.Clear();
                LogManager.LogError(Lang.Warn2004[Lang.lang], templInfo.FileName, e2.Message);
            }

            if (!successLoad)
            {
                // After any failure neither controller remains, so callers see that no template is
                // loaded.
                templateController = null;
                eventsTemplateController = null;
            }
            // A new file has no dump file name and gets the backup NewFile.bak in NvpPath.
            if(fileNew)
            {
                curDumpFileName = null;
	            SetFileBak("NewFile.bak",true);
            }
            TemplatesStr.UpdateMainFormTitle();

            // Subscribers are notified whether the load succeeded or not.
            TemplateLoaded();

            return successLoad;
        }

        public	static void SetFileBak(string file, bool path)
        {
	        string f = "";
	        // With path true, file is a bare name placed under NvpPath. For example, NvpPath
	        // "C:\Docs" and "NewFile.bak" give "C:\Docs\NewFile.bak".
	        if( path )
	        {
		        FileNameBak = NvpPath+string.Format( "\\{0}",file);
		        Tracex.x( "fileNameBak = {0} path(true)={1} ",FileNameBak,NvpPath);
		        Properties.Settings.Default.FileBak = FileNameBak;
		        Properties.Settings.Default.Save();
	        }else
	        {
	            // With path false, file is a full path and ".bak" is appended unless already
	            // present; the check is case-sensitive. For example, "D:\cfg\site.nvp" gives
	            // "D:\cfg\site.nvp.bak" and NvpPath becomes "D:\cfg".
	            if (Path.GetExtension(file) == ".bak")
                {
                    f = file;
                }
                else
                {
                    f = string.Format("{0}.bak", file);
                }
		        NvpPath = new DirectoryInfo(Path.GetDirectoryName(file)).FullName;
		        FileNameBak = f;
		        Properties.Settings.Default.NvpPath = NvpPath;
		        Properties.Settings.Default.FileBak = FileNameBak;
		        Properties.Settings.Default.Save();
		        Tracex.x( "folder: {0}",NvpPath);
		        Tracex.x( "FileNameBak: {0}",FileNameBak);

	        }
        }
        //------------------------------------------------
        internal static void LoadDumpSerial (DumpSource source)
        {
            Tracex.x( "LoadDumpSerial start ");
            int res = 0;
            // Reading runs only when DumpManager.CheckUnsaved returns true. The backup counter is
            // restarted first. Any result other than 2 starts a new dump file with backup
            // NewFile3.bak. The title is refreshed in every case.
            if (DumpManager.CheckUnsaved())
            {
                ClrTimeBak();
                res = DumpManager.LoadDumpSerialOnly();
                Tracex.x("LoadDumpSerial res={0} ",res);
                if( res != 2)
	            {
		            DumpManager.NewDumpFile();
	                SetFileBak("NewFile3.bak",true);
	            }
            }
            TemplatesStr.UpdateMainFormTitle();
        }

        internal static void LoadDumpGprs (DumpSource source)
        {
            Tracex.x( "LoadDumpSerial start ");
            int res = 0;
            if (DumpManager.CheckUnsaved())
            {
                ClrTimeBak();
                // Same flow as LoadDumpSerial, reading through LoadDumpGprs2.
                res = DumpManager.LoadDumpGprs2();
                Tracex.x("LoadDumpSerial res={0} ",res);
                if( res != 2)
	            {
		            DumpManager.NewDumpFile();
	                SetFileBak("NewFile3.bak",true);
	            }
            }
            TemplatesStr.UpdateMainFormTitle();
        }

        internal static void SaveDumpSerial (DumpSource source)
        {
            // The window title is refreshed after the save.
            DumpManager.SaveDump(source);
            TemplatesStr.UpdateMainFormTitle();
        }


        internal static void ReadDeviceEvents()
        {
            if (eventsTemplateController == null) return;

            progResult = ProgResult.None;
            // The events state stays Error unless the read and the field build below both succeed.
            eventsDumpState = DumpState.Error;

	        DeviceEventsDriver deviceEventsDriver = new DeviceEventsDriver();
	        DeviceDumpController deviceEventsDeviceDumpController = new DeviceDumpController();

	        // Начальная установка флагов и значений полей Events перед 
	        // заполнением массива данных - дампа
	        eventsTemplateController.SetFieldsToDefault(true);

	        // For the CSV and the text formats, Read2025 fills fileLoad and, on success, that file
	        // is saved through EventsSaveAs2025. Otherwise the events are loaded from the device
	        // and the fields are built from Dumps.BufferDump.
	        if( eventsTemplateController.Info.EvCsv)
	        {
		        string fileLoad = "";
		        if( deviceEventsDriver.Read2025(eventsTemplateController, ref fileLoad))
		        {
			        DumpManager.EventsSaveAs2025(fileLoad);
		        }
	        }
	        else
	        {
		        if( eventsTemplateController.Info.EvTxt)
		        {
			        string fileLoad = "";
			        if( deviceEventsDriver.Read2025(eventsTemplateController, ref fileLoad))
			        {
				        DumpManager.EventsSaveAs2025(fileLoad);
			        }
		        }
		        else
		        {
			        bool  res = deviceEventsDeviceDumpController.LoadEventsFromDevice(eventsTemplateController);
			        if( res )
			        {
				        // The controller is kept after a successful device read, even if building
				        // the fields fails afterwards.
				        eventsDeviceDumpController = deviceEventsDeviceDumpController;
				        if (eventsTemplateController.BuildFieldsFromDump( Dumps.BufferDump, null))
				        {
						    eventsDumpState = DumpState.Loaded;
					    }
			        }
		        }
	        }
        }



        internal static void PrintPreviewDump()
        {
            // Nothing is printed while no template is loaded.
            if (templateController != null)
            {
                PrintManager.PrintPreview(templateController);
            }
        }

        internal static void PrintDump()
        {
            if (templateController != null)
            {
                PrintManager.Print(templateController);
            }
        }

        internal static List<object> GetTemplateRoleValues(string s)
        {
            if (templateController != null)
            {
                return templateController.GetRoleValues(s);
            }
            // Null means no template is loaded.
            return null;
        }

        //=============================================================================
        // Возвращает node элемента из шаблона с идентификатором templateId и name=name
        // 
        // Бросает исключение IncludeTemplateNotFoundException() если не найден шаблон
        // для include с указанным идентификатором
        // 
        // Бросает исключение IncludeNameNotFoundException() если не найден name в шаблоне
        // полученном по include
        internal static XmlNode GetTemplateXmlNode(string templIdStr, string partition, string name)
        {
            // Searches the full list, not only available templates, so includes can come from
            // templates the config hides.
            int index = fullTemplatesList.FindIndex(((TemplateFileInfo ti) => { return ti.TemplateInfo.Id == templIdStr; }));
            if (index < 0) throw new IncludeTemplateNotFoundException();

            TemplateFileInfo templ = fullTemplatesList[index];
            XmlDocument document;
            // Documents loaded here are added to openXmls and stay there until LoadTemplate clears
            // it. A parse failure is logged and becomes a TemplateParseException.
            if (!openXmls.TryGetValue(templ.FileName, out document))
            {
                try
                {
                    document = new XmlDocument();
                    document.Load(templ.FileName);
                    openXmls[templ.FileName] = document;
                }
                catch (XmlException e1)
                {
                    LogManager.LogError(Lang.Warn2017[Lang.lang], templ.FileName, e1.Message);
                    throw new TemplateParseException();
                }
            }
            // Устанавливаем только пространство имен SelvaTec, этого достаточно для работы с стандартными шаблонами
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(document.NameTable);
            namespaceManager.AddNamespace("SelvaTec", "SelvaTec");
            // Finds the first element in document order, anywhere in the SelvaTec namespace, whose
            // name attribute equals name. The name is inserted literally into the XPath text.
            XmlNode incl = document.SelectSingleNode("//SelvaTec:*[@name='" + name + "']", namespaceManager);
            if (incl == null) throw new IncludeNameNotFoundException();

            return incl;
        }

        /// <summary>
        /// Возвращает найденный узел XmlNode, среди узлов list, 
        /// содержащих атрибут name со значением name
        /// </summary>
        /// <param name="list"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static XmlNode FindNodeByNameAttr(XmlNodeList list, string name)
        {
            // Returns the first node whose name attribute equals name exactly, or null when none
            // does.
            foreach (XmlNode n in list)
            {
                XmlAttribute a = n.Attributes["name"];
                if (a != null && name == (a.Value))
                {
                    return n;
                }
            }
            return null;
        }
	//===========
	}

    /// <summary>
    /// Derives from TemplateParseException, so BaseField.TryParseXml turns it into an XML error
    /// flag.
    /// </summary>
    internal class IncludeTemplateNotFoundException : TemplateParseException
    {
        public IncludeTemplateNotFoundException()
        {
        }
    }

    /// <summary>
    /// Also a TemplateParseException, handled by TryParseXml in the same way.
    /// </summary>
    internal class IncludeNameNotFoundException : TemplateParseException
    {
        public IncludeNameNotFoundException()
        {
        }
    }
}
