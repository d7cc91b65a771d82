/*
 * Saves received byte streams into files named by the current time under classSet.PathLog: raw
 * data goes to .log files and pictures to .jpg files. A bool flag records whether each FileStream
 * is open, and a write that finds it false opens a new file first. Both file kinds are created
 * with FileShare.Read, so they can be read while still being written. A failed open shows a
 * MessageBox.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TorneVo
{
    static class RecDataLog
    {
        public static FileStream fs_log;
        public static bool LogFileOpened = false;
        /// <summary>
        /// Set by the last OpenLogFile when it failed; LogToFile then stops trying to open until a
        /// later successful OpenLogFile, for example through CheckOpenLogFile, clears it.
        /// </summary>
        public static bool LogFileDenied = false;

        public static FileStream fs_img;
        public static bool ImageFileOpened = false;
        public static string ImageFileName;

        public static bool OpenLogFile()
        {
            bool RetVal = false;
            string sFileName;

            // The name has one-second resolution, and FileMode.Create replaces a file that already
            // has the same name.
            sFileName = classSet.PathLog + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
            try
            {
                fs_log = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                RetVal = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Запись лога невозможна, нет доступа к диску");
            }
            if (RetVal) LogFileDenied = false;
            else LogFileDenied = true;
            return RetVal;
        }
        public static void CheckOpenLogFile()
        {
            // Opens a log only when logging to file is enabled and no log is open yet.
            if (classSet.LogToFile == 0) return;
            if (LogFileOpened) return;
            LogFileOpened = OpenLogFile();
        }
        public static void CloseLogFile()
        {
            fs_log.Close();
            LogFileOpened = false;
        }
        public static void LogToFile(byte[] cc, int len)
        {
            int i;
            if (classSet.LogToFile == 0) return;
            if (LogFileDenied == true) return;
            if (!LogFileOpened) LogFileOpened = OpenLogFile();
            if (!LogFileOpened) return;
            for (i = 0; i < len; i++)
               fs_log.WriteByte(cc[i]);
           // The size check runs after the whole chunk is written, so a file can grow up to len -
           // 1 bytes past 200000. Closing it here makes the next call open a fresh file with a new
           // timestamp.
           if (fs_log.Position >= 0x30D40) //0x30D40 = 200000 байт
            {
                fs_log.Close();
                LogFileOpened = false;
            }
        }



        public static bool OpenImageFile()
        {
            bool RetVal = false;
            string sFileName;

            // The extra ff part adds hundredths of a second, so images started within the same
            // second get their own files.
            sFileName = classSet.PathLog + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmssff") + ".jpg";
            try
            {
                fs_img = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                RetVal = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("error: "+e.Message);
            }
            if (RetVal)
            {
                ImageFileName = sFileName;
                ImageFileOpened = true;
            }
            else ImageFileOpened = false;
            return RetVal;
        }
        public static void CheckOpenImageFile()
        {
            if (ImageFileOpened) return;
            ImageFileOpened = OpenImageFile();
        }
        public static void CloseImageFile()
        {
            if (fs_img != null) fs_img.Close();
            ImageFileOpened = false;
        }
        /// <summary>
        /// start 1 begins a new image file, start 2 closes it after this chunk is written, and any
        /// other value only appends. An image larger than 200000 bytes continues in a newly opened
        /// file with its own name.
        /// </summary>
        public static void ImageToFile(byte[] cc, int len, int start)
        {
            int i;
            if (start == 1) // открыть новую картинку
            {
                if (ImageFileOpened) fs_img.Close();
                ImageFileOpened = OpenImageFile();
            }
            if (ImageFileOpened)
            {
                for (i = 0; i < len; i++)
                    fs_img.WriteByte(cc[i]);
                if (fs_img.Position >= 0x30D40) //0x30D40 = 200000 байт
                {
                    fs_img.Close();
                    ImageFileOpened = OpenImageFile();
                }
            }
            if (start == 2) // закрыть последнюю удачную картинку
            {
                CloseImageFile();
            }
        }
    }
}
