/*
 * Builds status text about the current template and the loaded template files from DataManager's
 * shared state, and sets the main window title. GetTemplateDisplayString is the shared piece: the
 * template's display text, marked with [!] when no controller exists or it is not in the loaded
 * state. The info-string methods and UpdateMainFormTitle embed it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Specialized;

namespace Zenvofen.SelvaTec
{
    static class TemplatesStr
    {
        public static string GetTemplateDisplayString()
        {
            if (DataManager.CurrentTemplateInfo != null)
            {
                string d = DataManager.CurrentTemplateInfo.Display;
                // If Display is null, the concatenation still yields "[!]", because C# treats a
                // null string as empty when concatenating.
                if (DataManager.templateController == null
                    || DataManager.templateController.State != TemplateState.TemplateLoaded) d += "[!]";
                return d;
            }
            return "";
        }

        internal static string GetCurrentTemplateInfoString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Lang.Warn2018[Lang.lang]);
            if (DataManager.CurrentTemplateInfo != null)
            {
                sb.Append(GetTemplateDisplayString());
            }
            else
            {
                sb.Append("[don't exist]");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lists each distinct file name once, without its extension and followed by its version,
        /// one per line after the heading. Entries with the same FileName keep only the first one's
        /// version. An empty list gives an empty string.
        /// </summary>
        internal static string GetTemplatesInfoString()
        {
            StringBuilder sb = new StringBuilder();
            StringCollection names = new StringCollection();
            if (DataManager.fullTemplatesList.Count > 0)
            {
                sb.Append(Lang.Warn2019[Lang.lang]);
                foreach (TemplateFileInfo fi in DataManager.fullTemplatesList)
                {
                    if (!names.Contains(fi.FileName))
                    {
                        sb.Append(Environment.NewLine);
                        sb.Append(Path.GetFileNameWithoutExtension(fi.FileName));
                        sb.Append(" v");
                        sb.Append(fi.FileVersion);
                        names.Add(fi.FileName);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The title is the app name, a space, the template display text, a space, then the dump
        /// file name or the no-file text, with [!] for a dump in error state and * when the
        /// controller reports changes. Program.MainForm must already exist.
        /// </summary>
        public static void UpdateMainFormTitle()
        {
            StringBuilder sb = new StringBuilder(Program.AppName);

            sb.Append(" ");
            sb.Append(GetTemplateDisplayString());
            sb.Append(" ");

            if (DataManager.curDumpFileName != null)
            {
                sb.Append(Path.GetFileName(DataManager.curDumpFileName));
            }
            else
            {
                sb.Append(Lang.Warn2006[Lang.lang]);
            }

            if (DataManager.dumpState == DumpState.Error)
            {
                sb.Append("[!]");
            }

            if (DataManager.templateController != null && DataManager.templateController.IsChanged())
            {
                sb.Append("*");
            }

            Program.MainForm.Text = sb.ToString();
        }
    }
}
