/*
 * Turns a firmware file into a ready-to-send packet stream in AstraTsk.buf, which ProgStep_Tsk_3
 * later sends block by block. FormBuf checks a length field in the file, then writes a header
 * packet and the data packets, each laid out like an XMODEM-CRC block: byte 1, block number, its
 * complement, 128 data bytes and a CRC high byte first. number_pack and len_buf describe the
 * result. ProgTsk is empty, and StrForSendCmd only holds string fields that start empty.
 */
using System;
using System.IO;

namespace TorneVo
{
    class ProgTsk
    {
    }
    public static class AstraTsk
    {
        /// <summary>
        /// Returns false after a message box if the file cannot be opened or its length field does
        /// not match.
        /// </summary>
        public static bool FormBuf(String file)
        {
            int bufptr = 0;
            byte[] a = new byte[256];
            ushort crc;
            FileStream fs;
            try
            {
                fs = new FileStream(file, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
            int numbyte_in_packet = 128;
            // The payload is the file minus 13 bytes, read from offset 11. For a 1000-byte file,
            // length_s2 is 987, full_pack 7 and olen_s2 91, so number_pack is 7 + 1 + 1 = 9 and
            // len_buf is 9 × 133 = 1197.
            int length_s2 = (int)fs.Length - 13;
            int full_pack = length_s2 / numbyte_in_packet;
            int olen_s2 = length_s2 % numbyte_in_packet;
            int beginPtrData = 11;
                fs.Position = 7;
                for (int i = 0; i < 4; i++)
                {
                    a[i] = (byte)fs.ReadByte();
                }
                // Bytes 7 to 10 are read as a little-endian 32-bit value and must equal length_s2.
                if ((a[3] << 24) + (a[2] << 16) + (a[1] << 8) + a[0] != length_s2)
                {
                    System.Windows.Forms.MessageBox.Show("Это не файл прошивки Астра");
                    fs.Close();
                    return false;
                }
                number_pack = full_pack + 1;
                if (olen_s2 != 0) number_pack++;
                // The header packet has block number 1 with complement 0xFE and carries the file's
                // first 11 bytes, zero-padded to 128.
                a[0] = 1; a[1] = 1; a[2] = 0xfe;
                fs.Position = 0;

                for (int i = 0; i < 11; i++)
                {
                    a[i + 3] = (byte)fs.ReadByte();
                }

                for (int i = 11; i < 128; i++)
                {
                    a[i + 3] = 0;
                }
                // The CRC from TextConverter.XModemCRC is stored high byte first in bytes 131 and
                // 132.
                crc = TextConverter.XModemCRC(0, a, 3, 128);
                a[131] = (byte)((crc >> 8) & 0xFF);
                a[132] = (byte)(crc & 0xFF);
                for (int i = 0; i < 133; i++)
                {
                    buf[bufptr++] = a[i];
                }
                for (int i = 0; i < full_pack; i++)
                {
                    // Data blocks are numbered from 2 and wrap at 256 because of the & 0xFF; cnt1
                    // is the ones' complement.
                    byte cnt = (byte)(((i + 2) & 0xFF));
                    byte cnt1 = (byte)(cnt ^ 0xFF);
                    a[0] = 1;
                    a[1] = cnt;
                    a[2] = cnt1;
                    fs.Position = i * numbyte_in_packet + beginPtrData;
                    for (int j = 0; j < numbyte_in_packet; j++)
                    {
                        a[j + 3] = (byte)fs.ReadByte();
                    }
                    crc = TextConverter.XModemCRC(0, a, 3, numbyte_in_packet);
                    a[131] = (byte)((crc >> 8) & 0xFF);
                    a[132] = (byte)(crc & 0xFF);
                    for (int j = 0; j < 133; j++)
                    {
                        buf[bufptr++] = a[j];
                    }
                }
                // A short final part is zero-padded to a full 128-byte block, so every packet
                // stays 133 bytes.
                if (olen_s2 != 0)
                {
                    byte cnt = (byte)(((full_pack + 2) & 0xFF));
                    byte cnt1 = (byte)(cnt ^ 0xFF);
                    a[0] = 1;
                    a[1] = cnt;
                    a[2] = cnt1;
                    fs.Position = full_pack * numbyte_in_packet + beginPtrData;
                    for (int i = 0; i < olen_s2; i++)
                    {
                        a[i + 3] = (byte)fs.ReadByte();
                    }
                    for (int i = olen_s2; i < 128; i++)
                    {
                        a[i + 3] = 0;
                    }
                    crc = TextConverter.XModemCRC(0, a, 3, numbyte_in_packet);
                    a[131] = (byte)((crc >> 8) & 0xFF);
                    a[132] = (byte)(crc & 0xFF);
                    for (int i = 0; i < 133; i++)
                    {
                        buf[bufptr++] = a[i];
                    }
                }
                fs.Close();
            len_buf = bufptr;
            return true;
        }
        /// <summary>
        /// number_pack counts the header packet and the data packets; len_buf is the bytes written
        /// to buf, number_pack × 133.
        /// </summary>
        public static int number_pack=0;
        public static int len_buf=0;
        public static byte[] buf = new byte[524288];
    }
    public static class StrForSendCmd
    {
        public static String tb01 = "";
        public static String tb02 = "";
        public static String tb03 = "";
        public static String tb04 = "";
        public static String tb05 = "";
        public static String tb06 = "";
        public static String tb07 = "";
        public static String tb08 = "";
        public static String tb09 = "";
        public static String tb10 = "";
        public static String tb11 = "";
        public static String tb12 = "";
        public static String tb13 = "";
        public static String tb14 = "";
        public static String tb21 = "";
        public static String tb22 = "";
        public static String tb23 = "";
        public static String tb24 = "";
        public static String tb25 = "";
        public static String tb26 = "";
        public static String tb27 = "";
        public static String tb28 = "";
        public static String tb29 = "";
        public static String tb30 = "";
        public static String tb31 = "";
        public static String tb32 = "";
        public static String tb33 = "";
        public static String tb34 = "";
    }
}
