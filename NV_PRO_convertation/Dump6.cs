/*
 * Converts a dump file with a 20480- or 24576-byte block into the 24576-byte layout marked by type
 * byte 0x84. The source block is copied into a zero-filled 24576-byte buffer. cc then scatters
 * fixed ranges of it to new offsets in a second zero-filled buffer, so any target range that cc
 * does not write stays zero. The header and the trailing bytes after the block are carried over
 * unchanged. Then the header size and type bytes and a version digit in the tail are rewritten,
 * and the result is written to FilePaths.fileDst.
 */
using System;
using System.Windows.Forms;

namespace NV_PRO_convertation
{
    class Dump6
    {
        /// <summary>
        /// Moves fixed source ranges to fixed target offsets; the highest target byte written is
        /// 23615 and the highest source byte read is 21247, so both arrays must be at least that
        /// large.
        /// </summary>
        private int cc(ref byte[] dst, byte[] src)
        {
            int blkSize = 256;

            // Target 256..511 and 3152..4095 are not written by any copy here and keep their
            // zeros.
            Str.strncpy3(ref dst, 0, src, 0, blkSize);
            Str.strncpy3(ref dst, 512, src, 2816, blkSize);
            Str.strncpy3(ref dst, 768, src, 2560, blkSize);
            // 320 * 64 = 20480, so these 768 bytes lie past the end of a 20480-byte block; when
            // ConvTo_8704_v9 passes such a block, they come from the zero-filled end of somev7.
            Str.strncpy3(ref dst, 1024, src, 320 * 64, blkSize * 3);
            Str.strncpy3(ref dst, 1792, src, 3072, blkSize);
            Str.strncpy3(ref dst, 2048, src, 3840, blkSize);
            Str.strncpy3(ref dst, 2304, src, 4736, blkSize);
            Str.strncpy3(ref dst, 2560, src, 4864, blkSize);
            // 0x110 = 272 bytes fill target 2816..3087, so the next copy starts directly after
            // them at 3088.
            Str.strncpy3(ref dst, 2816, src, 2048 + 64, 0x110);
            Str.strncpy3(ref dst, 3088, src, 2368 + 64, 64);
            
            Str.strncpy3(ref dst, 4096, src, 256, blkSize);
            // Takes the first 256 bytes of each 512-byte record from 5120 on: i = 1 copies source
            // 5120 to target 4352, and i = 15 copies source 12288 to target 7936. Together with
            // the copy above, this fills target 4096..8191.
            for (int i = 1; i < 16; i++)
            {
                Str.strncpy3(ref dst, i * blkSize + 4096, src, (i - 1) * 512 + 5120, blkSize);
            }            
            Str.strncpy3(ref dst, 8192, src, 512, blkSize * 2);


            // Target 8704..8959 is filled from the eight 32-byte pieces of source 1024..1279, in a
            // reordered sequence.
            Str.strncpy3(ref dst, 8704, src, 1024, 32);
            Str.strncpy3(ref dst, 8736, src, 1088, 32);
            Str.strncpy3(ref dst, 8768, src, 1056, 32);
            Str.strncpy3(ref dst, 8800, src, 1152, 32);
            Str.strncpy3(ref dst, 8832, src, 1184, 32);
            Str.strncpy3(ref dst, 8864, src, 1120, 32);
            Str.strncpy3(ref dst, 8896, src, 1216, 32);
            Str.strncpy3(ref dst, 8928, src, 1248, 32);
            Str.strncpy3(ref dst, 8960, src, 1280, 160);
            // Three 32-byte pieces from source 1440..1535 are placed here in reverse order.
            Str.strncpy3(ref dst, 9120, src, 1504, 32);

            Str.strncpy3(ref dst, 9152, src, 1472, 32);
            Str.strncpy3(ref dst, 9184, src, 1440, 32);
            Str.strncpy3(ref dst, 9216, src, 1536, blkSize);
            Str.strncpy3(ref dst, 10240, src, 15360, blkSize*4);
            Str.strncpy3(ref dst, 11264, src, 19456, blkSize*4);
            Str.strncpy3(ref dst, 12288, src, 4104, blkSize*2);
            Str.strncpy3(ref dst, 16384, src, 1792, blkSize);

            // Takes the second half of each 512-byte record: i = 1 copies source 5376 to target
            // 16640, and i = 15 copies 12544 to 20224. Together with the copy at 16384, this fills
            // target 16384..20479.
            for (int i = 1; i < 16; i++)
            {
                Str.strncpy3(ref dst, i * blkSize + 16384, src, (i - 1)*512 + 5376, blkSize);
            }

            Str.strncpy3(ref dst, 20480, src, 3328, blkSize*2);
            Str.strncpy3(ref dst, 20992, src, 12800, blkSize*8);   
            Str.strncpy3(ref dst, 23040, src, 2528, 32);
            Str.strncpy3(ref dst, 23104, src, 18432, blkSize*2);

            return 1;
        }
        public void ConvTo_8704_v9()
        {
            System.IO.FileStream FF;

            int i;
            int size_mp_v5 = 512 * 40;  //20480            
            int size_mp_v7 = 512 * 48;  //24576
            int size_mp_v9 = 512 * 48;  //24576
            #region
            // Both buffers are 24576 bytes; after a 20480-byte block, somev7 keeps zeros at the
            // end, and cc reads these as filler.
            byte[] somev7 = new byte[size_mp_v9];
            byte[] somev9 = new byte[size_mp_v9];
            for (i = 0; i < size_mp_v9; i++) somev7[i] = 0;
            for (i = 0; i < size_mp_v9; i++) somev9[i] = 0;
            if (FilePaths.fileSrc == "")
                return;
            try
            {
                FF = new System.IO.FileStream(FilePaths.fileSrc, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                int bufLen = ((int)FF.Length);
                if (bufLen < (512 * 40 + 160))
                {
                    MessageBox.Show("Этот файл не для 8704v5-8 (len)");
                    FF.Close();
                    return;
                }
                byte[] buf = new byte[bufLen];
                for (i = 0; i < bufLen; i++)
                {
                    buf[i] = (byte)FF.ReadByte();
                }
                FF.Close();
                int size = (buf[6] << 16) + (buf[5] << 8) + buf[4];
                // The size field is read as in the v8 converter; 0x5000 (20480) and 0x6000 (24576)
                // are both accepted.
                if ((size != size_mp_v5) && (size != size_mp_v7))
                {
                    string s = string.Format("Этот файл не для 8704v5-8 (sz={0} src={1})", size, size_mp_v5);
                    MessageBox.Show(s);
                    return;
                }
                if ((buf[8] != 'g') && (buf[8] != 'a') && (buf[8] != 'p') && (buf[8] != 't'))
                {
                    MessageBox.Show("Этот файл не для 8704v5-8 (type)");
                    return;
                }

                int srcLen = 16;
                // The tail starts right after the declared block, so its length depends on which
                // of the two sizes the header gave.
                int maxLin = bufLen - size - srcLen;
                int dstLen = size_mp_v9 + srcLen + maxLin;
                byte[] dst = new byte[dstLen];
                for (i = 0; i < srcLen; i++)
                {
                    dst[i] = buf[i];
                }
                for (i = 0; i < size; i++)
                {
                    somev7[i] = buf[srcLen + i];
                }
                cc(ref somev9, somev7);//  =========    CONV    ==== 
                for (i = 0; i < size_mp_v9; i++)
                {
                    dst[srcLen + i] = somev9[i];
                }
                for (i = 0; i < maxLin; i++)
                {
                    dst[size_mp_v9 + srcLen + i] = buf[size + srcLen + i];
                }
                dst[6] = (byte)(size_mp_v9 >> 16);
                dst[5] = (byte)(size_mp_v9 >> 8);
                dst[4] = (byte)(size_mp_v9 >> 0);
                // With the size field set to 24576 and the type byte set to 0x84, the output
                // header declares the new layout.
                dst[8] = (byte)'\x84';
                dst[62] = 8;
                string oblomS = Str.ByteToStrB(buf, size + srcLen, 128);
                int bui = oblomS.IndexOf("8704v");
                // IndexOf gives -1 when "8704v" is absent, which becomes 4 after adding 5. The
                // test bui >= 5 therefore patches only when the text was found, writing '9' after
                // it.
                bui = bui + 5;

                if (bui >= 5) dst[size_mp_v9 + srcLen + bui] = (byte)'9';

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
