/*
 * Loads named tip texts from an XML resource chosen by Program.Cultur and shows them in the main
 * form's hint label or in one shared modal TipDialog. LoadTpis must run before ShowHint or
 * ShowDialog can find anything; a load failure is logged and leaves whatever tips were read before
 * the error. ShowDialog records tips the user opts out of in the persisted TipDontShow setting.
 * ShowDialog2 shows a crash notice when the saved Fatal flag is still set, then sets and saves it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    static class TipManager
    {
        static Dictionary<string, string> tips = new Dictionary<string, string>();
        static Forms.TipDialog dialog = new Forms.TipDialog();

        public static void LoadTpis()
        {
            string fileName;
            if (Program.Cultur == 0)
            {
                fileName = Program.ResDir + @"/tips_en.xml";
            }
            else
            {
                fileName = Program.ResDir + @"/tips.xml";
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlNode root = XmlUtil.GetMandatoryElement(doc, "Tips");
                foreach (XmlNode node in root)
                {
                    if (node.Name == "Tip")
                    {
                        // A repeated name overwrites the earlier tip. The text goes through
                        // GetText, so brace expressions are substituted, and children not named
                        // Tip are skipped.
                        tips[XmlUtil.GetMandatoryAttributeValue(node, "name")] = XmlUtil.GetText(node);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogError(Lang.Warn8001[Lang.lang], fileName, e.Message);
            }
        }

        public static void ShowHint(string key)
        {
            string value;
            if (tips.TryGetValue(key, out value))
            {
                Program.MainForm.HintLabel.Text = value;
            }
            else
            {
                // An unknown key leaves the label unchanged, except in debug UI mode, where the
                // key is shown in brackets.
                if ( Program.DebugUIMode)
                {
                    Program.MainForm.HintLabel.Text = "[" + key + "]";
                }
            }
        }

        public static void ShowDialog(string key)
        {
            string value;
            if (tips.TryGetValue(key, out value))
            {
                
                if (Properties.Settings.Default.TipDontShow == null)
                {
                    Properties.Settings.Default.TipDontShow = new StringCollection();
                }

                if (Properties.Settings.Default.TipDontShow.Contains(key))
                {
                    return;
                }

                dialog.TipText.Text = value;
                dialog.TipNextTime.Visible = true;
                // The checkbox starts checked; unchecking it adds the key to TipDontShow, which
                // suppresses this tip on later calls. This method adds the key without calling
                // Save.
                dialog.TipNextTime.Checked = true;
                dialog.ShowDialog();

                if (!dialog.TipNextTime.Checked)
                {
                    Properties.Settings.Default.TipDontShow.Add(key);
                }
            }
        }

        public static void ShowDialog2()
        {
            if (Properties.Settings.Default.Fatal)
            {
                string fn = Properties.Settings.Default.FileBak;

                string time = string.Format("К сожалению, программа завершилась с ошибкой. Последние изменения посмотрите в файле {0}",fn);

                dialog.TipText.Text = time;
                dialog.TipNextTime.Visible = false;
                dialog.ShowDialog();
            }
            // Fatal is set and saved on every call, so the notice appears on the next call unless
            // the flag is reset before then.
            Properties.Settings.Default.Fatal = true;
            Properties.Settings.Default.Save();
        }
    }
}
