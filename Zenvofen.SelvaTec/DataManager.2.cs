/*
 * Template lifecycle and dump-processing status for the static DataManager. The template methods
 * close any existing controller, build a new one from a file and raise TemplateChangeEvent when it
 * loaded. The dump methods move dumpState between Processing, Ready, Idle and Error. They set
 * GarbageModules.GarbageCollector.IsEnabled to false when processing starts and back to true on
 * success, failure or the delayed simple finish. Status text goes to
 * Events.DumpProcessingMessageEvent under one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;



namespace Zenvofen.SelvaTec
{
    partial class DataManager
    {
        /// <summary>
        /// Serializes message events, so text sent from different threads, such as the delayed
        /// finish thread, is not interleaved.
        /// </summary>
        static readonly object dumpLock = new object();

        #region Template manager

        static public TemplateState TemplateState
        {
            get
            {
                // With no controller this reports NoTemplateLoaded instead of failing.
                if (templateController == null) return TemplateState.NoTemplateLoaded;
                return templateController.State;
            }
        }

        static public void TemplateLoad(string fileName)
        {
            LogManager.LogInfo("Загрузка конфигурации '{0}'", fileName);

            // The old controller is closed before the new one is built. If loading fails, the
            // failed controller stays assigned and only an error is logged.
            if (templateController != null)
            {
                templateController.Close();
                templateController = null;
            }
            templateController = new TemplateController(fileName);
            templateController.LoadTemplate();

            if (templateController.State == TemplateState.TemplateLoaded)
                TemplateChangeEvent(fileName);
            else
                LogManager.LogError(Lang.Warn2106[Lang.lang], fileName);
        }

        static public void CurrentTemplateReload()
        {
            if (templateController == null) return;
            LogManager.LogInfo(Lang.Warn2016[Lang.lang], templateController.Filename);
            // The file name is taken before the controller is closed and cleared.
            string fileName = templateController.Filename;

            if (templateController != null)
            {
                templateController.Close();
                templateController = null;
            }
            templateController = new TemplateController(fileName);
            templateController.LoadTemplate();

            if (templateController.State == TemplateState.TemplateLoaded)
                TemplateChangeEvent(templateController.Filename);
            else
            {
                LogManager.LogError(Lang.Warn2107[Lang.lang]);
            }
        }

        static public void TemplateUnload()
        {
            if (templateController == null)
            {
                return;
            }
            templateController.Close();
            templateController = null;

            // A null name tells subscribers that no template is loaded now.
            TemplateChangeEvent(null);
        }

        /// <summary>
        ///  select or add template fileInfo to full list templates
        ///  тоже самое выполняется OnFoundFile
        /// </summary>
        /// <param name="fileInfo">template file info</param>
        static public void SelectTemplateFile(TemplateFileInfo fileInfo)
        {
            //update full list templates
            fullTemplatesList.Remove(fileInfo);
            // Remove before Add keeps one entry for an equal TemplateFileInfo; the list is then
            // re-sorted.
            fullTemplatesList.Add(fileInfo);
            fullTemplatesList.Sort();
        }

        #endregion

        #region Dump manager

        static public void DumpProcessingStart()
        {
            // A second start while processing is refused with a logged error, and the state is not
            // changed.
            if (dumpState == DumpState.Processing)
            {
                LogManager.LogError(Lang.Warn2014[Lang.lang]);
                return;
            }

            dumpState = DumpState.Processing;
           


            GarbageModules.GarbageCollector.IsEnabled = false;

            DumpProcessingMessageHandler(Lang.Warn2015[Lang.lang]);
        }

        static public void DumpProcessingContinue(string lable)
        {
            DumpProcessingMessageHandler(lable);
        }

        static public void AddOkMessage(string str)
        {
            DataManager.DumpProcessingMessageHandler(str, false);
        }

        static public void AddErrorMessage(string str)
        {
            DataManager.DumpProcessingMessageHandler(str, true);
            DataManager.DumpState = DumpState.Error;
            // Any error message also puts the dump state into Error and sets gotoError.
            gotoError = true;
        }


        static public void DumpProcessingSuccess(string text)
        {
            // Empty text skips both the log and the hint label.
            if (text.Length > 0)
            {
                LogManager.LogInfo(text);
                Program.MainForm.HintLabel.Text = text;
            }
            dumpState = DumpState.Ready;
            
            GarbageModules.GarbageCollector.IsEnabled = true;
        }

        static public void DumpProcessingSimpleFinish()
        {
            // The state becomes Ready at once and Idle one second later on a background thread.
            DataManager.dumpState = DumpState.Ready;
            (new Thread(DumpProcessingSimpleFinish1)).Start();
        }

        static private void DumpProcessingSimpleFinish1()
        {
            Thread.Sleep(1000);
            // If another run started in that second, the state is no longer Ready and is left
            // alone.
            if (dumpState != DumpState.Ready) return;
            dumpState = DumpState.Idle;
            GarbageModules.GarbageCollector.IsEnabled = true;
        }

        /// <param name="text">
        /// Надо добавить newline в конец текста при необходимости
        /// </param>
        static public void DumpProcessingMessageHandler(string text)
        {
            lock (dumpLock)
            {
                Events.DumpProcessingMessageEvent(text);
            }
        }

        /// <param name="text">
        /// Надо добавить newline в конец текста при необходимости
        /// </param>
        static public void DumpProcessingMessageHandler(string text, bool error)
        {
            // The text is split at each "\n". For example, "a\nb\n" sends "a", "b" and "". The
            // inner calls take the same lock again, which the C# lock allows on the same thread.
            string prefix = "";

            lock (dumpLock)
            {
                for (;;)
                {
                    int idx = text.IndexOf("\n");
                    if (idx < 0) break;
                    DumpProcessingMessageHandler(prefix + text.Substring(0, idx));
                    text = text.Substring(idx + 1);
                }

                DumpProcessingMessageHandler(prefix + text);
            }
        }

        static public void DumpProcessingFailure(string text)
        {
            LogManager.LogError(text);
            // Failure logs the text, sets Error and gotoError, and sets the collector flag back to
            // true.
            DataManager.dumpState = DumpState.Error;
            gotoError = true;
            GarbageModules.GarbageCollector.IsEnabled = true;
        }

        static public void DumpProcessingErrormessage(Exception e)
        {
            LogManager.LogError(Lang.Warn2011[Lang.lang], e.Message);
            DataManager.dumpState = DumpState.Error;
            gotoError = true;
            GarbageModules.GarbageCollector.IsEnabled = true;
        }

        static public void DumpProcessingErrormessage(string message)
        {
            // Same as the Exception overload, but the message is passed in directly.
            LogManager.LogError(string.Format(Lang.Warn2011[Lang.lang], message));
            DataManager.dumpState = DumpState.Error;
            gotoError = true;
            GarbageModules.GarbageCollector.IsEnabled = true;
        }

        static public void CurrentDumpFilenameChanged()
        {
            Events.CurrentDumpFilenameChanged(null);
        }

        #endregion

    }
}
