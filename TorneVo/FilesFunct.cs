/* NV files unit
 */
using System;
using Microsoft.Win32;

namespace TorneVo
{
    static class FilesFunct
    {
        public static string strNameFile;
        public static string shortNameFile;
        public static string extendNameFile;
        public static string strDevHhx;
        public static string strDevBin;
        public static int FileChoised
        {
            get;
            set;
        }

        public static void FileOpen(System.Windows.Forms.OpenFileDialog openFileDialog1)
        {
            openFileDialog1.Filter = const_app.strFileFilter;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Full path of the picked file, kept so later code can open it.
                    strNameFile = openFileDialog1.FileName;
                    // Takes the text after the last backslash, so "C:\dir\fw.hex" gives "fw.hex";
                    // with no backslash LastIndexOf returns -1, +1 gives 0, and the whole path is
                    // kept.
                    shortNameFile = strNameFile.Substring(strNameFile.LastIndexOf('\\') + 1);
                    // Same scheme for the extension: "fw.hex" gives "hex", and a name without a
                    // dot yields the whole path.
                    extendNameFile = strNameFile.Substring(strNameFile.LastIndexOf('.') + 1);

                    // Set only after a confirmed pick; a cancelled dialog leaves every field as it
                    // was.
                    FileChoised = 1;
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);
                }
            }
        }
    }
}
