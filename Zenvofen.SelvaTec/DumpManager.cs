/*
 * Moves device dump and event data between the template held in DataManager and a file, a device
 * port or a GPRS server. User-facing entry points first call CheckUnsaved, then pick a path
 * through two shared static dialogs, and hand the I/O to FileDumpController, DeviceDumpController
 * or GprsDumpController. Loaded bytes land in the shared Dumps.BufferDump and are turned into
 * template fields by BuildFieldsFromDump. The outcome is recorded in DataManager.dumpState and in
 * the template's changed flag. LoadDump and its variants return 1 on failure and 2 on success, and
 * LoadDump also returns 0 when the file dialog is cancelled.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    public class DumpManager
    {
        #region Формы

        /// <summary>
        /// The dialogs are shared by every method here, so each caller assigns Filter right before
        /// ShowDialog instead of relying on what a previous call left in it.
        /// </summary>
        static SaveFileDialog saveFileDialog = new SaveFileDialog();
        static OpenFileDialog openFileDialog = new OpenFileDialog();

		/// <summary>
		/// Static initializers read Lang once, with the language index current when the class is
		/// first used, so a later change of Lang.lang does not change these filters.
		/// </summary>
		static string DialogFilterShort = Lang.Warn2010[Lang.lang];
        /// <summary>
        /// Filter for NVP and BAK dumps, also used for event files in EventsSaveAs and EventsOpen.
        /// </summary>
        static string DialogFilter = Lang.Warn2010[Lang.lang];  // условие для диалога выбора файлов для сохранения файла
        /// <summary>
        /// Chosen by LoadDump and SaveDump instead of DialogFilter when Is_csv_file reports the
        /// current template as CSV-based.
        /// </summary>
        static string DialogFilterCsv = Lang.Warn2011[Lang.lang];  // условие для диалога выбора файлов для сохранения файла
        /// <summary>
        /// The "Only" filters are used by EventsSaveAs2025 so that an export stays in the events
        /// template's own text format.
        /// </summary>
        static string DialogFilterCsvOnly = Lang.Warn2021[Lang.lang];  // условие для диалога выбора файлов для сохранения файла

        static string DialogFilterTxt = Lang.Warn2011txt[Lang.lang];  // условие для диалога выбора файлов для сохранения файла
        static string DialogFilterTxtOnly = Lang.Warn2021txt[Lang.lang];  // условие для диалога выбора файлов для сохранения файла

        #endregion

        /* Сохранить события в файл */
        internal static bool EventsSaveAs()
        {
            // Saving needs a template, an events dump not marked Error and a device dump
            // controller. EventsOpen sets that controller only after a successful build, so saving
            // is blocked until events have been loaded.
            if (DataManager.eventsTemplateController == null) return false;
            if (DataManager.eventsDumpState == DumpState.Error) return false;
            if (DataManager.eventsDeviceDumpController == null) return false;

            saveFileDialog.Filter = DialogFilter;  // условие для диалога выбора файлов для сохранения файла
            if (DialogResult.OK == saveFileDialog.ShowDialog())
            {
                // SaveToFileXx writes whatever Dumps.BufferDump currently holds, plus the
                // template's Extra values. For a CSV or TXT name it also writes the binary data to
                // a companion NVP path.
                FileDumpController eventsDumpController = new FileDumpController(saveFileDialog.FileName);  // сохранить только данные в файл
                return eventsDumpController.SaveToFileXx(DataManager.eventsTemplateController);
            }
            return false;
        }

        /* Сохранить события в файл */
        internal static bool EventsSaveAs2025(string s)
        {
            // если txt то и остаемся в txt
            if (DataManager.eventsTemplateController.Info.EvTxt || DataManager.eventsTemplateController.Info.EvTxt2)
            {
                // The events template's EvTxt or EvTxt2 flag keeps the export in TXT; any other
                // events template gets the CSV filter.
                saveFileDialog.Filter = DialogFilterTxtOnly;  // условие для диалога выбора файлов для сохранения файла
                if (DialogResult.OK == saveFileDialog.ShowDialog())
                {
                    FileDumpController eventsDumpController = new FileDumpController(saveFileDialog.FileName);  // сохранить только данные в файл
                    // Save2025 passes s and the chosen name to Csv.WriteToFile and always reports
                    // true, so this branch returns true whenever the dialog is confirmed.
                    eventsDumpController.Save2025(s);
                    return true;
                }                
            }
            else
            {
                saveFileDialog.Filter = DialogFilterCsvOnly;  // условие для диалога выбора файлов для сохранения файла
                if (DialogResult.OK == saveFileDialog.ShowDialog())
                {
                    FileDumpController eventsDumpController = new FileDumpController(saveFileDialog.FileName);  // сохранить только данные в файл
                    eventsDumpController.Save2025(s);
                    return true;
                }
            }
            // Reached only when the dialog is cancelled, in either branch.
            return false;
        }


        /* Загрузить события из файла */
        internal static bool EventsOpen()
        {
            if (DataManager.eventsTemplateController == null) return false;
            if (DataManager.eventsTemplateController == null) return false;
            // Events can only be read into a template that has finished loading.
            if (DataManager.eventsTemplateController.State != TemplateState.TemplateLoaded) return false;

            openFileDialog.Filter = DialogFilter;  // условие для диалога выбора файлов для сохранения файла
            if (DialogResult.OK == openFileDialog.ShowDialog())
            {
                // The state is set to Error before loading, so every failing path below leaves the
                // events marked Error, which makes EventsSaveAs refuse to save.
                DataManager.eventsDumpState = DumpState.Error;
                FileDumpController dumpController = new FileDumpController(openFileDialog.FileName);
                if (dumpController.LoadFromFileXx(DataManager.eventsTemplateController))
                {
                    // The file controller is kept as soon as the raw load succeeds, even if
                    // BuildFieldsFromDump fails afterwards.
                    DataManager.eventsFileDumpController = dumpController;
                    // An oversized buffer is only logged. Field building still goes ahead with the
                    // whole buffer.
                    if (Dumps.BufferDump.Length > DataManager.eventsTemplateController.DumpSize)
                    {
                        LogManager.LogError(Lang.Warn2012[Lang.lang], Dumps.BufferDump.Length, DataManager.curDumpFileName, DataManager.eventsTemplateController.DumpSize, DataManager.CurrentTemplateInfo == null ? "" : DataManager.CurrentTemplateInfo.FileName);
                    }
                    // Extra holds the name/value pairs read from the XML tail of a signed file,
                    // which the template receives with the bytes.
                    if (DataManager.eventsTemplateController.BuildFieldsFromDump(Dumps.BufferDump, dumpController.Extra))
                    {
                        // Creating the device controller here is what later lets EventsSaveAs pass
                        // its third check.
                        DataManager.eventsDeviceDumpController = new DeviceDumpController();
                        DataManager.eventsDumpState = DumpState.Loaded;  // положительный
                        return true;
                    }
                }
            }            
            return false;
        }

        /* Очистить события */
        internal static void EventsClear()
        {
            // Nothing is cleared unless the user confirms with OK.
            if (DialogResult.OK == MessageBox.Show(Lang.Warn2016[Lang.lang], Program.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
            {
                // CSV and TXT events templates are cleared with Clear2025, all others with
                // ClearEvents. Both receive the main templateController, not the events one. A
                // template with only EvTxt2 set takes the ClearEvents branch.
                DeviceEventsDriver eventsDriver = new DeviceEventsDriver();
                if (DataManager.eventsTemplateController.Info.EvCsv) {
                    eventsDriver.Clear2025(DataManager.templateController);
                }
                else if (DataManager.eventsTemplateController.Info.EvTxt)
                {
                    eventsDriver.Clear2025(DataManager.templateController);
                }
                else
                {
                    eventsDriver.ClearEvents(DataManager.templateController);                
                }
            }
        }


        /* Новый файл дампа */
        internal static void NewDumpFile()
        {
            // Without a loaded template, only the window title is refreshed.
            if (DataManager.templateController != null && DataManager.templateController.State == TemplateState.TemplateLoaded)
            {
                // CheckUnsaved returns false when the user cancels or a requested save fails, and
                // the current data then stays untouched.
                if (CheckUnsaved())
                {
                    // A null name makes the next SaveDump open a Save dialog instead of
                    // overwriting the previous file.
                    DataManager.curDumpFileName = null;
                    DataManager.SetFileBak("NewFile2.bak", true);
                    DataManager.templateController.SetFieldsToDefault(true);
                    DataManager.templateController.CorrectTextBoxCodes(false);
                    DataManager.templateController.ClrChanged();
                    // The state becomes None, not Loaded, so the fresh default fields count as an
                    // empty document, and Dumps.Reset clears the shared buffers.
                    DataManager.dumpState = DumpState.None;                    
                    Dumps.Reset();
                }
            }
            TemplatesStr.UpdateMainFormTitle();
        }

        /* Открыть файл дампа */
        internal static int OpenDumpFile()
        {
            // ret stays 0 when CheckUnsaved declines, which looks the same to the caller as a
            // cancelled file dialog.
            int ret = 0;
            if (CheckUnsaved()) 
                ret = DumpManager.LoadDump(DumpSource.File);
            // The title is refreshed only on a successful load (2). On 0 or 1 the title and the
            // previous name shown stay as they were.
            if (ret == 2) TemplatesStr.UpdateMainFormTitle();
            return ret;
        }

        /* Открыть файл дампа */
        internal static bool OpenDumpFileAfterChoise()
        {
            // This variant loads DataManager.curDumpFileName, which the caller must already have
            // set, without showing a dialog. Because ret starts true, a declined CheckUnsaved also
            // returns true.
            bool ret = true;
            if (CheckUnsaved())
            {
                ret = DumpManager.LoadDump1(DumpSource.File);
                if (ret) TemplatesStr.UpdateMainFormTitle();
            }
            return ret;
        }

        internal static bool SaveDumpFile()
        {
            // SaveDump prompts for a name only when curDumpFileName is null, so for an already
            // named dump this overwrites the file in place.
            bool rez = DumpManager.SaveDump(DumpSource.File);
            // The changed flag is cleared only after a successful write, so CheckUnsaved keeps
            // warning after a failed or cancelled save.
            if (rez) DataManager.templateController.ClrChanged();
            TemplatesStr.UpdateMainFormTitle();
            return rez;
        }
        internal static void SaveAsDumpFile()
        {
            // Nulling the name forces SaveDump to show the Save dialog. If the save fails or is
            // cancelled, the old name is put back, so the window keeps pointing at the previous
            // file.
            string fileName = DataManager.curDumpFileName;
            DataManager.curDumpFileName = null;
            if (!DumpManager.SaveDump(DumpSource.File))
            {
                DataManager.curDumpFileName = fileName;                
            }
            else DataManager.templateController.ClrChanged();
            TemplatesStr.UpdateMainFormTitle();
        }
        
        /* текущий файл - он же имеет суффикс CSV */
        private static bool Is_csv_file()
        {
            // The CSV decision comes from the template's Id, not from the extension of any file.
            return Csv.CheckCsv(DataManager.templateController.Info.Id);
        }


        internal static bool LoadDumpXX(byte[] dump)
        {
            // Exactly DumpSize bytes are copied, so dump must be at least that long or the loop
            // throws IndexOutOfRangeException. Extra bytes are ignored. BuildFieldsFromDump below
            // receives the original array, not this copy.
            Dumps.BufferDump = new byte[DataManager.templateController.DumpSize];
            for (int i = 0; i < DataManager.templateController.DumpSize; i++)
            {
                Dumps.BufferDump[i] = dump[i];
            }
            if (DataManager.templateController.BuildFieldsFromDump(dump, null))
            {
                Tracex.x("LoadDumpXX");
                ControlManager.Rr();
                // Data that did not come from a file is marked Loaded and changed, so CheckUnsaved
                // will offer to save it.
                DataManager.SetFileBak("Read_2.bak", true);
                DataManager.templateController.CorrectTextBoxCodes(false);
                DataManager.dumpState = DumpState.Loaded;  // положительный
                DataManager.templateController.SetChanged();
                return true;
            }
            else
            {
                DataManager.dumpState = DumpState.Error;
                return false;
            }
        }
		
        /* Загрузить данные из источника */
        public static int LoadDump(DumpSource source)
        {
            // progResult is reset on every call, including the early returns below.
            DataManager.progResult = ProgResult.None;
            if (DataManager.templateController == null) return 1;
            if (DataManager.templateController.State != TemplateState.TemplateLoaded) return 1;

            if (source == DumpSource.File) // источник - файл
            {
                // The filter follows the template type, so a CSV template offers CSV files and any
                // other template offers NVP and BAK.
                if (Is_csv_file()) // если файл csv, то фильтр must csv
                    openFileDialog.Filter = DialogFilterCsv;
                else // иначе nvp & bak
                    openFileDialog.Filter = DialogFilter;  // условие для диалога выбора файлов для сохранения файла

                if (DialogResult.OK == openFileDialog.ShowDialog())   // диалог выбора файлов для сохранения файла
                {
                    // The file name and backup name are set here, before loading, and stay set if
                    // the load below fails.
                    DataManager.curDumpFileName = openFileDialog.FileName;
                    DataManager.SetFileBak(DataManager.curDumpFileName, false);
                }
                else return 0;

                // The file source passes true here, while the Device and GPRS branches pass false.
                DataManager.templateController.SetFieldsToDefault(true);  // результат не важен, так как ниже в коде что-либо не получилось
                FileDumpController fileDumpController = new FileDumpController(DataManager.curDumpFileName);
                if (fileDumpController.LoadFromFileXx(DataManager.templateController))
                {
                    // As in EventsOpen, a buffer longer than DumpSize is logged but not rejected.
                    if (Dumps.BufferDump.Length > DataManager.templateController.DumpSize)
                    {
                        LogManager.LogError(Lang.Warn2012[Lang.lang], Dumps.BufferDump.Length, DataManager.curDumpFileName, DataManager.templateController.DumpSize, DataManager.CurrentTemplateInfo == null ? "" : DataManager.CurrentTemplateInfo.FileName);
                    }
                    if (DataManager.templateController.BuildFieldsFromDump(Dumps.BufferDump, fileDumpController.Extra))
                    {
                        ControlManager.Rr();
                        DataManager.templateController.CorrectTextBoxCodes(false);  // мы же форматируем в файл
                        DataManager.dumpState = DumpState.Loaded;  // положительный

                        if (source == DumpSource.File)
                        {
                            // A dump read from a file matches what is on disk, so the changed flag
                            // is cleared and CheckUnsaved will not prompt for it.
                            DataManager.templateController.ClrChanged();
                        }
                        else
                        {
                            Tracex.x("LoadDump");
                            DataManager.SetFileBak("Read_1.bak", true);
                            DataManager.templateController.SetChanged();
                        }
                        return 2;
                    }
                    else DataManager.dumpState = DumpState.Error;
                }
                else DataManager.dumpState = DumpState.Error;
            }
            else if (source == DumpSource.Device) // источник - COM порт
            {
                // Device data exists only in memory, so a successful read uses a fixed backup name
                // and sets the changed flag, making CheckUnsaved offer a save.
                DataManager.templateController.SetFieldsToDefault(false);
                DeviceDumpController deviceDumpController = new DeviceDumpController();
                if (deviceDumpController.LoadFromDevice(DataManager.templateController))
                {
                    if (Dumps.BufferDump.Length > DataManager.templateController.DumpSize)
                    {
                        LogManager.LogError(Lang.Warn2012[Lang.lang], Dumps.BufferDump.Length, DataManager.curDumpFileName, DataManager.templateController.DumpSize, DataManager.CurrentTemplateInfo == null ? "" : DataManager.CurrentTemplateInfo.FileName);
                    }
                    if (DataManager.templateController.BuildFieldsFromDump(Dumps.BufferDump, deviceDumpController.Extra))
                    {
                        ControlManager.Rr();
                        DataManager.templateController.CorrectTextBoxCodes(false);
                        DataManager.dumpState = DumpState.Loaded;  // положительный

                        Tracex.x("LoadDump");
                        DataManager.SetFileBak("Read_1.bak", true);
                        DataManager.templateController.SetChanged();
                        return 2;
                    }
                    else DataManager.dumpState = DumpState.Error;
                }
                else DataManager.dumpState = DumpState.Error;
            }

            else if (source == DumpSource.GprsServer) // источник - GPRS сервер
            {
                DataManager.templateController.SetFieldsToDefault(false);
                GprsDumpController gprsDumpController = new GprsDumpController();

                // Only LoadFromGprs's result decides the return value. This branch neither builds
                // fields nor touches dumpState itself.
                if (gprsDumpController.LoadFromGprs(DataManager.templateController))
                    return 2;
                else return 1;
            }
            // Also reached when a File or Device load fails, after dumpState has been set to
            // Error.
            return 1;
        }

        /// <summary>
        /// Same steps as the GPRS branch of LoadDump, with ClrTimeBak called before and after the
        /// controller is created.
        /// </summary>
        public static int LoadDumpGprs2()
        {
            DataManager.progResult = ProgResult.None;
            if (DataManager.templateController == null) return 1;
            if (DataManager.templateController.State != TemplateState.TemplateLoaded) return 1;


            DataManager.ClrTimeBak();

            DataManager.templateController.SetFieldsToDefault(false);
            GprsDumpController gprsDumpController = new GprsDumpController();

            DataManager.ClrTimeBak();

            if (gprsDumpController.LoadFromGprs(DataManager.templateController))
                return 2;
            else return 1;
        }
        /// <summary>
        /// Same steps as the Device branch of LoadDump, with ClrTimeBak called twice once the read
        /// has succeeded.
        /// </summary>
        public static int LoadDumpSerialOnly()
        {
            DataManager.progResult = ProgResult.None;
            if (DataManager.templateController == null) return 1;
            if (DataManager.templateController.State != TemplateState.TemplateLoaded) return 1;

            DataManager.templateController.SetFieldsToDefault(false);
            DeviceDumpController deviceDumpController = new DeviceDumpController();
            if (deviceDumpController.LoadFromDevice(DataManager.templateController))
            {
                DataManager.ClrTimeBak();

                if (Dumps.BufferDump.Length > DataManager.templateController.DumpSize)
                {
                    LogManager.LogError(Lang.Warn2012[Lang.lang], Dumps.BufferDump.Length, DataManager.curDumpFileName, DataManager.templateController.DumpSize, DataManager.CurrentTemplateInfo == null ? "" : DataManager.CurrentTemplateInfo.FileName);
                }
                DataManager.ClrTimeBak();

                if (DataManager.templateController.BuildFieldsFromDump(Dumps.BufferDump, deviceDumpController.Extra))
                {
                    ControlManager.Rr();
                    DataManager.templateController.CorrectTextBoxCodes(false);
                    DataManager.dumpState = DumpState.Loaded;  // положительный

                    Tracex.x("LoadDump");
                    DataManager.SetFileBak("Read_1.bak", true);
                    DataManager.templateController.SetChanged();
                    return 2;
                }
                else DataManager.dumpState = DumpState.Error;
            }
            else DataManager.dumpState = DumpState.Error;

            return 1;
        }

        /* Загрузить данные из источника */
        internal static bool LoadDump1(DumpSource source)
        {
            // No dialog is shown: the file at curDumpFileName is read whatever the source is. The
            // source only decides the SetFieldsToDefault argument and whether the changed flag is
            // cleared (File) or set (any other source).
            if (DataManager.templateController != null && DataManager.templateController.State == TemplateState.TemplateLoaded)
            {
                DataManager.templateController.SetFieldsToDefault(source == DumpSource.File);
                FileDumpController fileDumpController = new FileDumpController(DataManager.curDumpFileName);
                if (fileDumpController.LoadFromFileXx(DataManager.templateController))
                {
                    if (Dumps.BufferDump.Length > DataManager.templateController.DumpSize)
                    {
                        LogManager.LogError(Lang.Warn2012[Lang.lang], Dumps.BufferDump.Length, DataManager.curDumpFileName, DataManager.templateController.DumpSize, DataManager.CurrentTemplateInfo == null ? "" : DataManager.CurrentTemplateInfo.FileName);
                    }
                    if (DataManager.templateController.BuildFieldsFromDump(Dumps.BufferDump, fileDumpController.Extra))
                    {
                        ControlManager.Rr();
                        DataManager.templateController.CorrectTextBoxCodes(false);
                        DataManager.dumpState = DumpState.Loaded;  // положительный
                        if (source == DumpSource.File)
                        {
                            DataManager.templateController.ClrChanged();
                        }
                        else
                        {
                            Tracex.x("LoadDump1");
                            DataManager.templateController.SetChanged();
                        }

                        return true;
                    }
                    else 
                        DataManager.dumpState = DumpState.Error;
                }
                else
                    DataManager.dumpState = DumpState.Error;
                fileDumpController = null;

            }
            return false;
        }


        /* Сохранить данные на источник */
        internal static bool SaveDump(DumpSource source)
        {
            // Each precondition returns false without any message, like a cancelled dialog.
            DataManager.progResult = ProgResult.None;
            if (DataManager.templateController == null) return false;
            if (DataManager.templateController.State != TemplateState.TemplateLoaded) return false;
            if (DataManager.dumpState == DumpState.Error) return false;

            // A true result from any of these three template checks stops the save before any
            // file, port or server is touched.
            if (DataManager.templateController.CheckEqualCodes()) return false;
            if (DataManager.templateController.CheckEqualCodesТм()) return false;            
            if (DataManager.templateController.CheckValidTm()) return false;



 
            if (source == DumpSource.File) // источник - файл
            {
                // A dialog appears only for an unnamed dump. A confirmed name becomes the current
                // name at once, even if the write later fails.
                if (DataManager.curDumpFileName == null) // новый файл
                {
                    if (Is_csv_file()) // если файл csv, то фильтр must csv
                        saveFileDialog.Filter = DialogFilterCsv;
                    else // иначе nvp & bak
                        saveFileDialog.Filter = DialogFilter;  // условие для диалога выбора файлов для сохранения файла

                    if (DialogResult.OK == saveFileDialog.ShowDialog())
                    {
                        DataManager.curDumpFileName = saveFileDialog.FileName;
                        DataManager.SetFileBak(DataManager.curDumpFileName, false);
                    }
                    else return false;
                }

                FileDumpController fileDumpController = new FileDumpController(DataManager.curDumpFileName);
                // SaveFromTemplateToFile rebuilds Dumps.BufferDump from the current fields rather
                // than writing what was last loaded.
                return fileDumpController.SaveFromTemplateToFile(DataManager.templateController);  // сохранить селективно
            }
            else if (source == DumpSource.Device) // источник - COM порт
            {
                DeviceDumpController deviceDumpController = new DeviceDumpController();
                return deviceDumpController.SaveFromTemplateToDevice(DataManager.templateController);  // сохранить только данные
            }
            else if (source == DumpSource.GprsServer) // источник - GPRS сервер
            {
                GprsDumpController gprsDumpController = new GprsDumpController();
                return gprsDumpController.SaveFromTemplateToGprs(DataManager.templateController);
            }
            // Reached only for a DumpSource value other than the three handled above.
            MessageBox.Show(Lang.Warn2013[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }


        public static bool SaveFileBak()
        {
            // The result only reports whether the preconditions held. SaveBak returns nothing and
            // only traces its own errors, so a failed backup write still returns true.
            if (DataManager.templateController != null  &&  DataManager.templateController.State == TemplateState.TemplateLoaded  &&  DataManager.dumpState != DumpState.Error)
            {
                FileDumpController fileDumpController = new FileDumpController();
                fileDumpController.SaveBak(DataManager.templateController, DataManager.FileNameBak);
                return true;
            }
            return false;
        }


        /* Предложить сохранить дамп, если необходимо */
        internal static bool CheckUnsaved()
        {
            // true means the caller may go on. That is the case with no loaded template, no
            // changes, an Error dump or a "No" answer. "Yes" returns the result of the save, and
            // Cancel or closing the box returns false.
            if (DataManager.templateController != null && DataManager.templateController.State == TemplateState.TemplateLoaded)
                if (DataManager.templateController.IsChanged() && DataManager.dumpState != DumpState.Error)
                {
                    // An unnamed dump gets the generic prompt; a named one gets Warn2015 filled
                    // with just the file name, without its folder.
                    switch (MessageBox.Show(DataManager.curDumpFileName == null ? Lang.Warn2014[Lang.lang] : String.Format(Lang.Warn2015[Lang.lang], Path.GetFileName(DataManager.curDumpFileName)), Program.AppName, MessageBoxButtons.YesNoCancel))  // Эти данные не были сохранены.\nСохранить их перед тем как продолжить?
                    {
                        case DialogResult.Yes: return DumpManager.SaveDumpFile();
                        case DialogResult.No: return true;
                        default: return false;
                    }
                }
            return true;
        }
    }
}
