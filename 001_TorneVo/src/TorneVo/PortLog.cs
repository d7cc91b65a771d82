/*
 * Writes exchange logs to files in the folder classSet.PathLog: text goes to port.log, and raw
 * bytes go to read.bin and dump.bin. The port.log and read.bin streams stay open between a start
 * call and an end call. Each of these two streams has an int flag (LogOpen, ReadOpen) that is 1
 * while its FileStream is open, and a call that finds it 0 reopens the file: start == 1 truncates
 * it, any other start appends. A failed open is swallowed, and the call returns without writing.
 */
using System;
using System.IO;

namespace TorneVo
{
    static class PortLog    // запись лога обмена
    {
        /// <summary>
        /// 1 while fs_log is open; PrgLog opens port.log again whenever this is 0.
        /// </summary>
        public static int LogOpen;
        public static int ReadOpen;

        public static FileStream fs_log;
        public static FileStream fs_dump;
        public static FileStream fs_read;

        /// <summary>
        /// Nonzero while PrgLog runs, so a nested call returns at once without writing; SetLogOpen
        /// also clears it.
        /// </summary>
        public static int busy;

        public static void SetReadOpen(int val) { ReadOpen = val; }
        public static void SetLogOpen(int val) { LogOpen = val; busy = 0; }

        public static void PrgLog(string s, int start, int end)
        {
            byte[] send_bytes = new byte[512];
           
            if (busy != 0) return;
            if (classSet.LogPorts == 0) return;

            busy = 1;
            if (LogOpen == 0)
            {
                try
                {
                    if (start == 1) fs_log = new FileStream(classSet.PathLog + "\\port.log", FileMode.Create, FileAccess.Write);
                    else fs_log = new FileStream(classSet.PathLog + "\\port.log", FileMode.Append, FileAccess.Write);
                    LogOpen = 1;
                }
                catch (Exception) { }
            }
            // LogOpen is still 0 here only when the open above threw, and busy has to be cleared
            // on this path or every later call would return early.
            if (LogOpen == 0) { busy = 0; return; }

            try
            {
            // The 512-byte buffer is resized to the UTF-8 byte count of s, so an empty string
            // writes nothing; the count returned by str.StrToByte bounds the write loop.
            Array.Resize(ref send_bytes, System.Text.Encoding.UTF8.GetByteCount(s));
            int j = str.StrToByte(ref send_bytes, s);
            for (int i = 0; i < j; i++)
            {
                fs_log.WriteByte(send_bytes[i]);
            }
            if (end != 0)
            {
                fs_log.Close();
                LogOpen = 0;
            }
            }
            finally
            {
                busy = 0;
            }
        }

        public static void SaveDump(byte[] b, int len, int ind)
        {
            int i;
            int flag_OK = 0;
            try
          {
                // dump.bin is opened and closed on every call; ind 0 truncates it, other values
                // keep the existing bytes.
                if (ind == 0)
                    fs_dump = new FileStream(classSet.PathLog + "\\dump.bin", FileMode.Create, FileAccess.Write);
                else fs_dump = new FileStream(classSet.PathLog + "\\dump.bin", FileMode.OpenOrCreate, FileAccess.Write);
                flag_OK = 1;
            }
            catch (Exception) { }
            if (flag_OK == 0) return;
            try
            {
                // Each dump slot is 128 bytes wide, so ind 3 writes from offset 384 and can
                // overwrite bytes already there.
                fs_dump.Position = ind * 128;
                for (i = 0; i < len; i++)
                    fs_dump.WriteByte(b[i]);
            }
            finally
            {
                fs_dump.Close();
            }

        }

        public static void SaveRead(byte[] b, int len, int start, int end)
        {
            int i;
            if (ReadOpen == 0)
            {
                try
                {
                    if (start == 1) fs_read = new FileStream(classSet.PathLog + "\\read.bin", FileMode.Create, FileAccess.Write);
                    else fs_read = new FileStream(classSet.PathLog + "\\read.bin", FileMode.Append, FileAccess.Write);
                    ReadOpen = 1;
                }
                catch(Exception) { }
            }
            // Same open-once pattern as PrgLog, but without the busy guard and without the
            // classSet.LogPorts check.
            if (ReadOpen == 0) return;

            for (i = 0; i < len; i++)
                fs_read.WriteByte(b[i]);
            if (end != 0)
            {
                fs_read.Close();
                ReadOpen = 0;
            }
        }

    }
}
