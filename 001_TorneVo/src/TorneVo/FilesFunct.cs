/*
 * Shows a file-open dialog with the application's filter and, when the user confirms, stores the
 * full path, the name after the last backslash and the extension after the last dot in static
 * fields for other code to read; it also sets conn.fileTsk from the extension and sets FileChoised
 * to 1.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace TorneVo
{
    static class FilesFunct				/*  в главном окне нажата фукция  Обзор*/     /* 03.03.09  */
    {
        public static int FileChoised
        {
            get;
            set;
        }

        public static string strNameFile;
        public static string shortNameFile;
        public static string extendNameFile;
        public static string strDevHhx;
        public static string strDevBin;
        public static void FileOpen(OpenFileDialog openFileDialog1)
        {

            openFileDialog1.Filter = const_app.strFileFilter;
            openFileDialog1.FilterIndex = 1;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {

                try
                {

                    strNameFile = openFileDialog1.FileName;
                    shortNameFile = strNameFile.Substring(strNameFile.LastIndexOf('\\') + 1);
                    // Without a dot, LastIndexOf gives -1 and the whole path becomes the
                    // extension, so fileTsk stays 0; the test is case-sensitive, so "TSK" also
                    // gives 0.
                    extendNameFile = strNameFile.Substring(strNameFile.LastIndexOf('.') + 1);
                    if (extendNameFile == "tsk") conn.fileTsk = 1;
                    else conn.fileTsk = 0;
                    FileChoised = 1;
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error: Could not read file from disk. Original error: " + e.Message);
                }
            }
        }


    }
}
