/*
 * Converts a dump file whose header declares a 20480-byte block into one that declares a
 * 24576-byte block. The whole source file is read into memory and checked for minimum length,
 * declared size and type letter. It is then rebuilt as the 16-byte header, the original block,
 * 4096 zero bytes and the unchanged trailing bytes. The header size field and type byte are
 * rewritten, and a version digit in the trailing text is patched, before the result is written to
 * FilePaths.fileDst. Validation failures show a message box and return before anything is written.
 */
using System;
using System.Windows.Forms;

namespace NV_PRO_convertation
{
    class Dump5
    {
        public void ConvTo_8704_v8()
        {
            System.IO.FileStream FF;

            int i;
            int size_mp_v5 = 512 * 40;  //20480  
            int size_mp_v7 = 512 * 48;  //24576
            #region           
            if ( FilePaths.fileSrc == "")
                return;
            try
            {
                FF = new System.IO.FileStream(FilePaths.fileSrc, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                int bufLen = ((int)FF.Length);
                // The minimum is the 20480-byte block plus 160 bytes, so at least 144 trailing
                // bytes follow the header and block.
                if (bufLen < (512 * 40 + 160))
                {
                    MessageBox.Show("Этот файл не для 8704v5-7 (len)");
                    FF.Close();
                    return;
                }
                byte[] buf = new byte[bufLen];
                for (i = 0; i < bufLen; i++)
                {
                    buf[i] = (byte)FF.ReadByte();
                }
                FF.Close();
                // Bytes 4 to 6 hold the block size as a 24-bit little-endian number; 20480 =
                // 0x005000 is stored as 0x00, 0x50, 0x00.
                int size = (buf[6] << 16) + (buf[5] << 8) + buf[4];
                if (size != size_mp_v5)
                {
                    MessageBox.Show("Этот файл не для 8704v5-7 (sz)");
                    return;
                }
                if ((buf[8] != 'g') && (buf[8] != 'a') && (buf[8] != 'p'))
                {

                    MessageBox.Show("Этот файл не для 8704v5-7 (type)");
                    return;


                }

                int srcLen = 16;
                // Everything after the header and the old block is carried over as the tail; at
                // the minimum length of 20640 this is 144 bytes.
                int maxLin = bufLen - size_mp_v5 - srcLen;
                int dstLen = size_mp_v7 + srcLen + maxLin;
                byte[] dst = new byte[dstLen];
                for (i = 0; i < srcLen; i++)
                {
                    dst[i] = buf[i];
                }
                for (i = 0; i < size_mp_v5; i++)
                {
                    dst[srcLen + i] = buf[srcLen + i];
                }
                // Padding grows the block from 20480 to 24576 bytes, so the tail starts 4096 bytes
                // later in dst than in buf.
                for (i = 0; i < size_mp_v7 - size_mp_v5; i++)
                {
                    dst[size_mp_v5 + srcLen + i] = 0;
                }
                for (i = 0; i < maxLin; i++)
                {
                    dst[size_mp_v7 + srcLen + i] = buf[size_mp_v5 + srcLen + i];
                }
                // Writes 24576 = 0x006000 back in the same little-endian order, giving 0x00, 0x60,
                // 0x00.
                dst[6] = (byte)(size_mp_v7 >> 16);
                dst[5] = (byte)(size_mp_v7 >> 8);
                dst[4] = (byte)(size_mp_v7 >> 0);
                dst[8] = (byte)'t';
                dst[62] = 8;
                // Reads the tail as a zero-terminated string of at most 128 bytes. The character
                // after "8704v" is replaced by '8' at the matching tail offset in dst, and nothing
                // is patched if the text is absent.
                string oblomS = Str.ByteToStrB(buf, size_mp_v5 + srcLen, 128);
                int bui = oblomS.IndexOf("8704v");
                if (bui >= 0)
                {
                    bui = bui + 5;

                    dst[size_mp_v7 + srcLen + bui] = (byte)'8';
                }

                #endregion
                try
                {

                    System.IO.FileStream F = new System.IO.FileStream(FilePaths.fileDst, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    for (i = 0; i < dstLen; i++)
                    {
                        F.WriteByte((byte)dst[i]);
                    }
                    F.Close();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
