/*
 * Converts Intel HEX firmware text into a flat binary and packs such binaries into XOR-encoded
 * package files. The hex2bin methods parse the text record by record, fill gaps with 0xFF and pad
 * to a multiple of 512 bytes. They also store a name and a two-digit version from the file name in
 * buf_device. bin2hhx then cuts the binary into 524-byte packages, and bin2hhx_1114 into 131-byte
 * packages; both end with closing records. When dev is not 1, 2 or 3, bin2hhx copies buf_device
 * into its closing package, so a hex2bin call must fill it first.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TorneVo
{
    /// <summary>
    /// All methods share buf_in, buf_out, buf_device, fs_src and err, so state left by one call,
    /// such as the name tag or a nonzero err, is seen by the next call on the same instance.
    /// </summary>
    public class Hex2hhx
    {
        /// <summary>
        /// err is 1 after a bad hex digit, 3 when a line does not start with ':', and 0x11 when a
        /// data record is reached with err already 1; the hex2bin methods return 0 whenever err is
        /// nonzero at the end.
        /// </summary>
        public int err;
        public FileStream fs_src;

        /// <summary>
        /// buf_in holds one hex line's characters or one binary block; buf_out holds one package,
        /// up to 540 bytes in bin2hhx.
        /// </summary>
        public byte[] buf_in = new byte[1024];
        public byte[] buf_out = new byte[1024];
        /// <summary>
        /// Bytes 0..11 hold the name characters and bytes 12..13 the two version digits; bin2hhx
        /// copies 14 of them.
        /// </summary>
        public byte[] buf_device = new byte[32];
        public Char[] ch_device = new Char[512];

        /// <summary>
        /// For dev 3 the first 32768 bytes of the binary are skipped, and package addresses and
        /// numbers count from that point.
        /// </summary>
        public int OFFSET_2023 = 32768;//0x8000

        public Hex2hhx()
        {
        }

        /// <summary>
        /// Start and end codes in pairs; the same numbers appear as literals in bin2hhx, for
        /// example WF_8704/END_8704 for dev 0 and WF_2023/END_2023 for dev 3.
        /// </summary>
        private enum Cmd
        {
            WF_1114 = 0x11141212, END_1114 = 0x11141223,
            WF_2150 = 0x17681212, END_2150 = 0x17681223,
            WF_8704 = 0x17681870, END_8704 = 0x17681804,
            WF_2010 = 0x17681901, END_2010 = 0x17681902,
            WF_0203 = 0x17681203, END_0203 = 0x17681235,
            WF_1237 = 0x10081237, END_1237 = 0x10081238,
            WF_F103 = 0x10311220, END_F103 = 0x10311221,
            WF_F207 = 0x20711220, WF_F207I = 0x20711222, END_F207 = 0x20711221,
            WF_2023 = 0x17880100, END_2023 = 0x17880200
        }

        /// <summary>
        /// Turns two uppercase hex characters into a value, so '1','F' gives 0x1F. A lowercase or
        /// non-hex character sets err to 1, and the result is 0 whenever err is nonzero, including
        /// when an earlier call set it.
        /// </summary>
        private int str2hex(byte b1, byte b2)
        {
            int j = 0;
            int i = 0;
            
            Char c = (Char)b1;
            //0 ... 9
            if ((c >= '0') && (c <= '9')) { i = c - '0'; }
            //A ... F
            else if ((c >= 'A') && (c <= 'F')) { i = c - 'A' + 10; }
            else { err = 1;}
            j += i;
            j = j << 4;

            c = (Char)b2;
            //0 ... 9
            if ((c >= '0') && (c <= '9')) { i = c - '0'; }
            //A ... F
            else if ((c >= 'A') && (c <= 'F')) { i = c - 'A' + 10; }
            else { err = 1; }
            j += i;

            if (err == 1) { j = 0; }
            return j;
        }

        /// <summary>
        /// Same digit rules as str2hex over four characters, giving a 16-bit value; "0100" gives
        /// 0x0100.
        /// </summary>
        private int get_addr(byte b1, byte b2, byte b3, byte b4)
        {
            int j = 0;
            int i = 0;
            
            Char c = (Char)b1;
            //0 ... 9
            if ((c >= '0') && (c <= '9')) { i = c - '0'; }
            //A ... F
            else if ((c >= 'A') && (c <= 'F')) { i = c - 'A' + 10; }
            else { err = 1; }
            j += i;
            j = j << 4;

            c = (Char)b2;
            //0 ... 9
            if ((c >= '0') && (c <= '9')) { i = c - '0'; }
            //A ... F
            else if ((c >= 'A') && (c <= 'F')) { i = c - 'A' + 10; }
            else { err = 1; }
            j += i;
            j = j << 4;

            c = (Char)b3;
            //0 ... 9
            if ((c >= '0') && (c <= '9')) { i = c - '0'; }
            //A ... F
            else if ((c >= 'A') && (c <= 'F')) { i = c - 'A' + 10; }
            else { err = 1; }
            j += i;
            j = j << 4;

            c = (Char)b4;
            //0 ... 9
            if ((c >= '0') && (c <= '9')) { i = c - '0'; }
            //A ... F
            else if ((c >= 'A') && (c <= 'F')) { i = c - 'A' + 10; }
            else { err = 1; }
            j += i;

            if (err == 1) { j = 0; }
            return j;
        }

        /// <summary>
        /// XORs src with one of sixteen fixed constants chosen by i, and every i of 15 or more uses
        /// the last one. Callers pass the byte's column 0..15 within a 16-byte row, so the key
        /// pattern repeats every 16 bytes, and applying the same key again restores the byte.
        /// </summary>
        private byte conv(byte src, int i)
        {
            byte a;
            if (i == 0) { a = (byte)(src ^ 0x0B); }
            else if (i == 1) { a = (byte)(src ^ 0x22); }
            else if (i == 2) { a = (byte)(src ^ 0x05); }
            else if (i == 3) { a = (byte)(src ^ 0xE8); }
            else if (i == 4) { a = (byte)(src ^ 0x73); }
            else if (i == 5) { a = (byte)(src ^ 0x55); }
            else if (i == 6) { a = (byte)(src ^ 0x4C); }
            else if (i == 7) { a = (byte)(src ^ 0x2A); }
            else if (i == 8) { a = (byte)(src ^ 0x15); }
            else if (i == 9) { a = (byte)(src ^ 0x5A); }
            else if (i == 10) { a = (byte)(src ^ 0x92); }
            else if (i == 11) { a = (byte)(src ^ 0x4C); }
            else if (i == 12) { a = (byte)(src ^ 0x86); }
            else if (i == 13) { a = (byte)(src ^ 0x47); }
            else if (i == 14) { a = (byte)(src ^ 0x53); }
            else { a = (byte)(src ^ 0x2D); }
            return a;

        }

        /// <summary>
        /// Adds buf_out[n*128] through buf_out[n*128+127] modulo 256, so bin2hhx's four calls give
        /// one sum per quarter of a 512-byte package.
        /// </summary>
        public byte get_sum(int n)
        {
            int i;
            byte Sum = 0;
            for (i = 0; i < 128; i++) Sum += buf_out[n * 128 + i];
            return Sum;
        }
        /// <summary>
        /// Byte addition wraps, so 0xF0 plus 0x20 gives 0x10.
        /// </summary>
        public byte get_sum(byte[] b, int ind_start, int len)
        {
            int i;
            byte Sum = 0;
            for (i = ind_start; i < ind_start+len; i++) Sum += b[i];
            return Sum;
        }
        
        /// <summary>
        /// Returns the binary length padded to a multiple of 512, or 0 when the source cannot be
        /// opened, is empty or left err nonzero. nbin is created before the source is opened, so a
        /// failed open still leaves an empty nbin.
        /// </summary>
        public int hex2bin(string nfile, string nbin)
        {
            FileStream fs_dst = new FileStream(nbin, FileMode.Create, FileAccess.Write);
            long len=0;
            int flag, len2;
            int ver = 0;

            uint i;

            int ext_addr = 0;

            int addr = 0;
            int i_in = 0;
            int ind_out = 0;

            int index = 0;
            try
            {
                fs_src = new FileStream(nfile, FileMode.Open, FileAccess.Read);
            }
            catch (Exception Ex)
            {
                fs_dst.Close();
                MessageBox.Show(Ex.Message);
                return 0;
            }
            try
            {
            // For "md_05v00.hex" the characters before 'v' go to buf_device at their own
            // positions: 0 'm', 1 'd', 3 '0', 4 '5'. Position 2, the underscore, keeps its
            // previous byte, index ends at 5, and positions 5..11 become spaces.
            string nfile2 = nfile.Substring(nfile.LastIndexOf('\\') + 1);
            ch_device = nfile2.ToCharArray();
            len2 = ch_device.Length;
            //в 2см md_05v00.hex v - знак версии
            for (i = 0; i < len2; i++)
            {
                if (ch_device[i] == '_') { index++; }
                else if (ch_device[i] == 'v') { ver = 1; break; }
                else { index++; if (i < buf_device.Length) buf_device[i] = (byte)ch_device[i]; }
            }
            for (; i < 12; i++) { buf_device[i] = (byte)' '; }

            // The two characters after 'v' become bytes 12..13. A single digit followed by '.' or
            // '_' gets a leading '0', so "md_05v7.hex" gives '0','7' and "md_05v00.hex" gives
            // '0','0'.
            if(ver != 0)
            {
                Char c = ch_device[index + 2];
                if ((c == '.') || (c == '_'))
                {
                    buf_device[12] = (byte)'0';
                    buf_device[13] = (byte)ch_device[index + 1];
                }
                else for (i = 0; i < 2; i++) { buf_device[i + 12] = (byte)ch_device[index + 1 + i]; }
            }
            

            len = fs_src.Length;
            // The finally block still closes both streams on this early return.
            if (len == 0) { return 0; }
            
            // Each pass reads one record starting at character offset i_in. A record is ':', two
            // count digits, four address digits, two type digits, 2*count data digits and two
            // checksum digits, which makes 11 + 2*count characters plus CR LF, hence the step of
            // 2*count + 13. A record with count 0x10 reads indices 3..42 and advances i_in by 45.
            do
            {
                fs_src.Position = i_in;
                for (i = 0; i < 3; i++) { buf_in[i] = (byte)(fs_src.ReadByte()); }
                if (buf_in[0] != ':') { err = 3; break; }
                flag = str2hex(buf_in[1], buf_in[2]);
                // A zero count ends parsing: the end-of-file record ":00000001FF" has count 00,
                // and a count with a bad digit also yields 0.
                if (flag == 0) { break; }
                
                for (i = 3; i < flag * 2 + 11; i++) { buf_in[i] = (byte)(fs_src.ReadByte()); }
                // Taking one off now offsets the +13 step below, so the next record is still found
                // at the right offset.
                if (fs_src.ReadByte() == '\n') i_in--; // строка кончается одним LF, а не CR LF
                // buf_in[8] is the second type digit. '1' ends the file, '4' sets the upper 16
                // address bits, '2' sets a segment base times 16, other types other than '0' are
                // stepped over, and '0' carries data.
                if (buf_in[8] == 0x31) { break; }
                else if (buf_in[8] == 0x34)
                {
                    // For ":020000040800F2" this gives ext_addr 0x0800 << 16 = 0x08000000.
                    ext_addr = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 16;
                    i_in += flag * 2 + 13;
                }
                else if (buf_in[8] == 0x32)
                {
                    ext_addr = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 4;
                    i_in += flag * 2 + 13;
                }
                else if (buf_in[8] != 0x30)
                {
                    i_in += flag * 2 + 13;                
                }
                else
                {
                    // With that ext_addr, a data record at 0x0100 becomes 0x08000100 and is
                    // rebased to file offset 0x100; addresses below 0x08000000 are kept as they
                    // are.
                    addr = ext_addr + get_addr(buf_in[3], buf_in[4], buf_in[5], buf_in[6]);
                    if (addr >= 0x08000000) { addr -= 0x08000000; }

                    for (i = 0; i < flag; i++)
                    {
                        buf_out[i] = (byte)str2hex(buf_in[i * 2 + 9], buf_in[i * 2 + 10]);
                    }

                    // err is checked only after the data bytes are converted. So a bad digit in
                    // this record, or one left from an earlier extended-address record, ends
                    // parsing here with 0x10 added.
                    if (err != 0)
                    {
                        err += 0x10;
                        break;
                    }
                    
                    // ind_out is the highest offset written so far, and the gap from it up to addr
                    // is filled with 0xFF. If the mark is 0x40 and a record starts at 0x80, 64
                    // bytes of 0xFF come first; a record below the mark is written in place with
                    // no fill.
                    fs_dst.Position = ind_out;
                    for (; ind_out < addr; ind_out++) fs_dst.WriteByte(0xFF);
                    fs_dst.Position = addr;

                    for (i = 0; i < flag; i++)
                    {
                        fs_dst.WriteByte(buf_out[i]);
                    }
                    // Math.Max keeps the mark when a lower address is rewritten.
                    ind_out = Math.Max(ind_out, addr + flag);
                    i_in += flag * 2 + 13;
                }
            } while (i_in < len);
            if (err != 0)
            {
                ind_out = 0;
            }
            else
            {
                fs_dst.Position = ind_out;
                // 0xFF padding up to the next 512-byte boundary, so 1000 becomes 1024; this
                // matches bin2hhx's block size, and a length already on a boundary stays as it is.
                for (; ((ind_out % 512) != 0); ind_out++) fs_dst.WriteByte(0xFF);
            }

            }
            finally
            {
                fs_src.Close();
                fs_dst.Close();
            }
            return ind_out;
        }

        /// <summary>
        /// Returns the file offset where the closing package starts, not the total length.
        /// </summary>
        public int bin2hhx(string nfile, string fbin, int dev)
        {
            long LenFile;
            int LenBuf = 512;
            int i, j;
            int flag;
            int cnt_package = 0;

            int loadaddr = 0;
            int ind_out = 0;
            int ExtAddr = 0;
            int FirmAddr, CmdAddr = 0;
            int i_out;
            int ii;
            int ExtLen;

            FileStream fsh = new FileStream(fbin, FileMode.Open, FileAccess.Read);
            FileStream fs_dst = null;
            try
            {
            fs_dst = new FileStream(nfile, FileMode.Create, FileAccess.Write);

            // dev 1 and 2 share their codes, and every dev value other than 0 to 3 takes the last
            // set, with load addresses offset by 0x08000000.
            if (dev == 0)//3xx
            {
                FirmAddr = 0x17681870;
            }
            else if (dev == 2)//2d
            {
                FirmAddr = 0x17681901;
            }
            else if (dev == 1)//2m
            {
                FirmAddr = 0x17681901;
            }
            else if (dev == 3)//2023flu
            {
                FirmAddr = 0x17880100;
            }
            else//2023
            {
                FirmAddr = 0x20711220;
                CmdAddr = 0x20711222;
                ExtAddr = 0x08000000;
            }
            LenFile = fsh.Length;
            if(dev==3) { LenFile -= OFFSET_2023; }
            // Integer division drops bytes after the last whole 512-byte block; ExtLen keeps the
            // full block count for the extra dev 5 pass below.
            ExtLen = (int)LenFile / LenBuf;
            ii = (int)LenFile / LenBuf;
            // The encoded pass stops at 768 blocks (393216 bytes) for dev 0 and at 1024 blocks
            // (524288 bytes) for dev 5.
            if (dev == 0)//hhx3x
            {
                if(ii> 768) { ii = 768; }
            }
            else if (dev == 5)//2023
            {
                if(ii > 1024) { ii = 1024; }
            }

            for (i = 0; i < ii; i++)
            {
                if (dev == 3)//2023flu
                {
                    fsh.Position = (i * LenBuf) + OFFSET_2023;
                }
                else fsh.Position = i * LenBuf;
                for (j = 0; j < LenBuf; j++)
                {
                    buf_in[j] = (byte)(fsh.ReadByte());
                }
                // Only blocks made entirely of 0xFF, the filler that hex2bin writes, are left out,
                // so their addresses do not appear in the output.
                flag = 1;
                for (j = 0; j < LenBuf; j++)
                {
                    if (buf_in[j] != 0xFF) { flag = 0; break; }
                }
                if (flag == 0)
                {
                    for (j = 0; j < LenBuf; j++)
                    {
                        if (buf_in[j] != 0x00) { flag = 0; break; }
                    }
                }
                if (flag != 1)
                {
                    // Byte k of the block is keyed by k % 16, because the 512 bytes are handled as
                    // 32 rows of 16.
                    for (i_out = 0; i_out < 32; i_out++)
                    {
                        for (j = 0; j < 16; j++)
                        {
                            buf_out[i_out * 16 + j] = conv(buf_in[i_out * 16 + j], j);
                        }
                    }
                    // After the 512 data bytes come the load address at 512..515 and FirmAddr at
                    // 516..519, both little-endian, then four quarter sums. For dev 5, block 3
                    // gives loadaddr 0x08000600, written as 00 06 00 08.
                    loadaddr = i * LenBuf + ExtAddr;
                    buf_out[512] = (byte)(loadaddr & 0xFF);
                    buf_out[513] = (byte)((loadaddr >> 8) & 0xFF);
                    buf_out[514] = (byte)((loadaddr >> 16) & 0xFF);
                    buf_out[515] = (byte)((loadaddr >> 24) & 0xFF);
                    buf_out[516] = (byte)(FirmAddr & 0xFF);
                    buf_out[517] = (byte)((FirmAddr >> 8) & 0xFF);
                    buf_out[518] = (byte)((FirmAddr >> 16) & 0xFF);
                    buf_out[519] = (byte)((FirmAddr >> 24) & 0xFF);
                    buf_out[520] = get_sum(0);
                    buf_out[521] = get_sum(1);
                    buf_out[522] = get_sum(2);
                    buf_out[523] = get_sum(3);

                    // Packages go back to back at 524-byte steps, counted only when written, so
                    // skipped blocks leave no holes in the file.
                    ind_out = cnt_package++ * (LenBuf + 12);//526 & 524
                    fs_dst.Position = ind_out;
                    for (j = 0; j < (LenBuf + 12); j++)
                    {
                        fs_dst.WriteByte(buf_out[j]);
                    }
                }
            }
            // Blocks beyond the cap are appended unencoded, with CmdAddr in place of FirmAddr;
            // when such blocks exist, i ends at ExtLen.
            if (dev == 5 && conn.f8500full!=0)//hhx5x-8500 if buff>1B => full
            {
                for (i = ii; i < ExtLen; i++)
                {
                    fsh.Position = i * LenBuf;
                    for (j = 0; j < LenBuf; j++)
                    {
                        buf_in[j] = (byte)fsh.ReadByte();
                        buf_out[j] = buf_in[j];
                    }
                    loadaddr = i * LenBuf + ExtAddr;
                    buf_out[512] = (byte)(loadaddr & 0xFF);
                    buf_out[513] = (byte)((loadaddr >> 8) & 0xFF);
                    buf_out[514] = (byte)((loadaddr >> 16) & 0xFF);
                    buf_out[515] = (byte)((loadaddr >> 24) & 0xFF);
                    buf_out[516] = (byte)(CmdAddr & 0xFF);
                    buf_out[517] = (byte)((CmdAddr >> 8) & 0xFF);
                    buf_out[518] = (byte)((CmdAddr >> 16) & 0xFF);
                    buf_out[519] = (byte)((CmdAddr >> 24) & 0xFF);
                    buf_out[520] = get_sum(0);
                    buf_out[521] = get_sum(1);
                    buf_out[522] = get_sum(2);
                    buf_out[523] = get_sum(3);

                    ind_out = cnt_package++ * (LenBuf + 12);//526 & 524
                    fs_dst.Position = ind_out;
                    for (j = 0; j < (LenBuf + 12); j++)
                    {
                        fs_dst.WriteByte(buf_out[j]);
                    }
                }
            }

            // Closing command code per dev, grouped as in the choice of FirmAddr above.
            if (dev == 0) { CmdAddr = 0x17681804; }
            else if (dev == 2) { CmdAddr = 0x17681902; }
            else if (dev == 1) { CmdAddr = 0x17681902; }
            else if (dev == 3) { CmdAddr = 0x17880200; }
            else CmdAddr = 0x20711221;

            // In the closing package, the block count reached by i takes the place of an address.
            buf_out[512] = (byte)(i & 0xFF);
            buf_out[513] = (byte)((i >> 8) & 0xFF);
            buf_out[514] = (byte)((i >> 16) & 0xFF);
            buf_out[515] = (byte)((i >> 24) & 0xFF);
            buf_out[516] = (byte)(CmdAddr & 0xFF);
            buf_out[517] = (byte)((CmdAddr >> 8) & 0xFF);
            buf_out[518] = (byte)((CmdAddr >> 16) & 0xFF);
            buf_out[519] = (byte)((CmdAddr >> 24) & 0xFF);
            // These sums cover whatever the last data package left in buf_out[0..511], or its
            // initial zeros if nothing was written.
            buf_out[520] = get_sum(0);
            buf_out[521] = get_sum(1);
            buf_out[522] = get_sum(2);
            buf_out[523] = get_sum(3);
            buf_out[524] = 0;
            i_out = 526;
            // dev 1 and 2 end with 0 and 0xA7, and dev 3 with 0 and 0xA8, giving 526 bytes. Other
            // values append the 14 buf_device bytes followed by 0 and 150, giving 540 bytes.
            if (dev == 2) { buf_out[525] = 0xA7; }//167
            else if (dev == 1) { buf_out[525] = 0xA7; }
            else if (dev == 3) { buf_out[525] = 0xA8; }
            else
            {
                for (i = 0; i < 14; i++)
                {
                    buf_out[524 + i] = buf_device[i];
                }

                buf_out[538] = 0;
                buf_out[539] = 150;
                i_out = 540;
            }
            ind_out = cnt_package++ * (LenBuf + 12);
            fs_dst.Position = ind_out;
            for (j = 0; j < i_out; j++)
            {
                fs_dst.WriteByte(buf_out[j]);
            }
            }
            finally
            {
                fsh.Close();
                if (fs_dst != null) fs_dst.Close();
            }
            return ind_out;
        }

        //1114
        public int bin2hhx_1114(string nfile, string fbin, int dev)
        {
            // Packs fbin in 128-byte blocks into 131-byte packages: 0x02, the block number, 128
            // encoded bytes and their sum. Returns the offset of the final two-byte record.
            long LenFile;
            int LenBuf = 128;
            int i, j;
            int ind_out = 0;
            int flag;
            int i_out;
            int len2;
            int cnt_package = 0;

            FileStream fsh = new FileStream(fbin, FileMode.Open, FileAccess.Read);
            FileStream fs_dst = null;
            try
            {
            fs_dst = new FileStream(nfile, FileMode.Create, FileAccess.Write);

            LenFile = fsh.Length;
            // dev 3 skips OFFSET_2023 bytes, as in bin2hhx.
            if (dev == 3) { LenFile -= OFFSET_2023; }
            int ii = (int)LenFile / LenBuf;
            if (dev == 0)//3xx
            {
                if(ii> 768) { ii = 768; }
            }
            else if (dev == 5)//2023
            {
                if (ii > 1024) { ii = 1024; }
            }
            else if (dev == 4)//hhx.bin for 8723bu
            {
                ii= 224;
            }
            for (i = 0; i < ii; i++)
            {
                fsh.Position = i * LenBuf + (dev == 3 ? OFFSET_2023 : 0);
                for (j = 0; j < LenBuf; j++)
                {
                    buf_in[j] = (byte)(fsh.ReadByte());
                }
                flag = 1;
                for (j = 0; j < LenBuf; j++)
                {
                    if (buf_in[j] != 0xFF) { flag = 0; break; }
                }
                if (flag == 0)
                {
                    for (j = 0; j < LenBuf; j++)
                    {
                        if (buf_in[j] != 0x00) { flag = 0; break; }
                    }
                }
                if (flag != 1)
                {
                    buf_out[0] = 0x02;
                    // Only the low 8 bits of the block number are stored, so block 256 is numbered
                    // 0 again.
                    buf_out[1] = (byte)i;

                    for (i_out = 0; i_out < LenBuf / 16; i_out++)
                    {
                        for (j = 0; j < 16; j++)
                        {
                            buf_out[i_out * 16 + j + 2] = conv(buf_in[i_out * 16 + j], j);
                        }
                    }
                    len2 = LenBuf + 3;
                    // The sum covers only the 128 encoded bytes, not the 0x02 and block-number
                    // bytes in front of them.
                    buf_out[len2 - 1] = get_sum(buf_out, 2, 128);

                    ind_out = cnt_package++ * len2;
                    fs_dst.Position = ind_out;
                    for (j = 0; j < len2; j++)
                    {
                        fs_dst.WriteByte(buf_out[j]);
                    }
                }
            }
            // Three closing records follow. The first is 0x35 with the block count, 128 zero bytes
            // and a zero sum; the second is 0xF0 with 0, zeros and a zero sum; the last is just
            // the two bytes 0x00 0x21.
            buf_out[0] = 0x35;
            buf_out[1] = (byte)i;
            for (i_out = 0; i_out < LenBuf; i_out++) { buf_out[i_out + 2] = 0; }
            buf_out[130] = get_sum(buf_out, 2, 128);
            ind_out = cnt_package++ * 131;
            fs_dst.Position = ind_out;
            for (j = 0; j < 131; j++)
            {
                fs_dst.WriteByte(buf_out[j]);
            }
            buf_out[0] = 0xF0;
            buf_out[1] = 0;
            for (i_out = 0; i_out < LenBuf; i_out++) { buf_out[i_out + 2] = 0; }
            buf_out[130] = get_sum(buf_out, 2, 128);
            ind_out = cnt_package++ * 131;
            fs_dst.Position = ind_out;
            for (j = 0; j < 131; j++)
            {
                fs_dst.WriteByte(buf_out[j]);
            }
            buf_out[0] = 0x00;
            buf_out[1] = 0x21;
            // The offset still steps by 131, so the two bytes directly follow the 0xF0 record.
            ind_out = cnt_package++ * 131;
            fs_dst.Position = ind_out;
            for (j = 0; j < 2; j++)
            {
                fs_dst.WriteByte(buf_out[j]);
            }
            }
            finally
            {
                fsh.Close();
                if (fs_dst != null) fs_dst.Close();
            }
            return ind_out;
        }

        /// <summary>
        /// Parses like hex2bin, except that addresses of 0x8000 or more, after adding ext_addr, are
        /// reduced by 0x8000, so data at 0x8000 lands at offset 0.
        /// </summary>
        public int hex2bin_stm8(string nfile, string nbin)
        {
            FileStream fs_dst = new FileStream(nbin, FileMode.Create, FileAccess.Write);
            long len = 0;
            int flag, len2;
            int ver = 0;

            uint i;

            int ext_addr = 0;

            int addr = 0;
            int i_in = 0;
            int ind_out = 0;

            int index = 0;
            try
            {
                fs_src = new FileStream(nfile, FileMode.Open, FileAccess.Read);
            }
            catch (Exception Ex)
            {
                fs_dst.Close();
                MessageBox.Show(Ex.Message);
                return 0;
            }
            try
            {
            string nfile2 = nfile.Substring(nfile.LastIndexOf('\\') + 1);
            ch_device = nfile2.ToCharArray();
            len2 = ch_device.Length;
            //в 2см md_05v00.hex v - знак версии
            for (i = 0; i < len2; i++)
            {
                if (ch_device[i] == '_') { index++; }
                else if (ch_device[i] == 'v') { ver = 1; break; }
                else { index++; if (i < buf_device.Length) buf_device[i] = (byte)ch_device[i]; }
            }
            // Same name and version capture as in hex2bin, so this method also prepares buf_device
            // for bin2hhx.
            for (; i < 12; i++) { buf_device[i] = (byte)' '; }

            if (ver != 0)
            {
                Char c = ch_device[index + 2];
                if ((c == '.') || (c == '_'))
                {
                    buf_device[12] = (byte)'0';
                    buf_device[13] = (byte)ch_device[index + 1];
                }
                else for (i = 0; i < 2; i++) { buf_device[i + 12] = (byte)ch_device[index + 1 + i]; }
            }


            len = fs_src.Length;
            if (len == 0) { return 0; }

            do
            {
                fs_src.Position = i_in;
                for (i = 0; i < 3; i++) { buf_in[i] = (byte)(fs_src.ReadByte()); }
                if (buf_in[0] != ':') { err = 3; break; }
                flag = str2hex(buf_in[1], buf_in[2]);
                if (flag == 0) { break; }

                for (i = 3; i < flag * 2 + 11; i++) { buf_in[i] = (byte)(fs_src.ReadByte()); }
                // As in hex2bin, a lone LF ending shortens the step by one.
                if (fs_src.ReadByte() == '\n') i_in--; // строка кончается одним LF, а не CR LF
                if (buf_in[8] == 0x31) { break; }
                else if (buf_in[8] == 0x34)
                {
                    ext_addr = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 16;
                    i_in += flag * 2 + 13;
                }
                else if (buf_in[8] == 0x32)
                {
                    ext_addr = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 4;
                    i_in += flag * 2 + 13;
                }
                else if (buf_in[8] != 0x30)
                {
                    i_in += flag * 2 + 13;
                }
                else
                {
                    addr = ext_addr + get_addr(buf_in[3], buf_in[4], buf_in[5], buf_in[6]);
                    // A record at 0x8100 is written at offset 0x100; lower addresses stay where
                    // they are.
                    if (addr >= 0x8000) { addr -= 0x8000; }

                    for (i = 0; i < flag; i++)
                    {
                        buf_out[i] = (byte)str2hex(buf_in[i * 2 + 9], buf_in[i * 2 + 10]);
                    }

                    if (err != 0)
                    {
                        err += 0x10;
                        break;
                    }

                    fs_dst.Position = ind_out;
                    for (; ind_out < addr; ind_out++) fs_dst.WriteByte(0xFF);
                    fs_dst.Position = addr;

                    for (i = 0; i < flag; i++)
                    {
                        fs_dst.WriteByte(buf_out[i]);
                        
                    }
                    ind_out = Math.Max(ind_out, addr + flag);
                    i_in += flag * 2 + 13;
                }
            } while (i_in < len);
            if (err != 0)
            {
                ind_out = 0;
            }
            else
            {
                fs_dst.Position = ind_out;
                // Same 512-byte 0xFF padding as hex2bin.
                for (; ((ind_out % 512) != 0); ind_out++) fs_dst.WriteByte(0xFF);
            }

            }
            finally
            {
                fs_src.Close();
                fs_dst.Close();
            }

            return ind_out;
        }
        
        /// <summary>
        /// Step for step the same as hex2bin, including the 0x08000000 rebase and the 512-byte
        /// padding.
        /// </summary>
        public int hex2bin_pic(string nfile, string nbin)
        {
            FileStream fs_dst = new FileStream(nbin, FileMode.Create, FileAccess.Write);
            long len = 0;
            int flag, len2;
            int ver = 0;

            uint i;

            int ext_addr = 0;

            int addr = 0;
            int i_in = 0;
            int ind_out = 0;

            int index = 0;
            try
            {
                fs_src = new FileStream(nfile, FileMode.Open, FileAccess.Read);
            }
            catch (Exception Ex)
            {
                fs_dst.Close();
                MessageBox.Show(Ex.Message);
                return 0;
            }
            try
            {
            string nfile2 = nfile.Substring(nfile.LastIndexOf('\\') + 1);
            ch_device = nfile2.ToCharArray();
            len2 = ch_device.Length;
            //в 2см md_05v00.hex v - знак версии
            for (i = 0; i < len2; i++)
            {
                if (ch_device[i] == '_') { index++; }
                else if (ch_device[i] == 'v') { ver = 1; break; }
                else { index++; if (i < buf_device.Length) buf_device[i] = (byte)ch_device[i]; }
            }
            for (; i < 12; i++) { buf_device[i] = (byte)' '; }

            if (ver != 0)
            {
                Char c = ch_device[index + 2];
                if ((c == '.') || (c == '_'))
                {
                    buf_device[12] = (byte)'0';
                    buf_device[13] = (byte)ch_device[index + 1];
                }
                else for (i = 0; i < 2; i++) { buf_device[i + 12] = (byte)ch_device[index + 1 + i]; }
            }


            len = fs_src.Length;
            if (len == 0) { return 0; }

            do
            {
                fs_src.Position = i_in;
                for (i = 0; i < 3; i++) { buf_in[i] = (byte)(fs_src.ReadByte()); }
                if (buf_in[0] != ':') { err = 3; break; }
                flag = str2hex(buf_in[1], buf_in[2]);
                if (flag == 0) { break; }

                for (i = 3; i < flag * 2 + 11; i++) { buf_in[i] = (byte)(fs_src.ReadByte()); }
                // A lone LF ending shortens the next step by one, as in the other parsers.
                if (fs_src.ReadByte() == '\n') i_in--; // строка кончается одним LF, а не CR LF
                if (buf_in[8] == 0x31) { break; }
                else if (buf_in[8] == 0x34)
                {
                    ext_addr = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 16;
                    i_in += flag * 2 + 13;
                }
                else if (buf_in[8] == 0x32)
                {
                    ext_addr = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 4;
                    i_in += flag * 2 + 13;
                }
                else if (buf_in[8] != 0x30)
                {
                    i_in += flag * 2 + 13;
                }
                else
                {
                    addr = ext_addr + get_addr(buf_in[3], buf_in[4], buf_in[5], buf_in[6]);
                    // A record with ext_addr 0x08000000 and address 0x0200 lands at offset 0x200.
                    if (addr >= 0x08000000) { addr -= 0x08000000; }

                    for (i = 0; i < flag; i++)
                    {
                        buf_out[i] = (byte)str2hex(buf_in[i * 2 + 9], buf_in[i * 2 + 10]);
                    }

                    if (err != 0)
                    {
                        err += 0x10;
                        break;
                    }

                    fs_dst.Position = ind_out;
                    for (; ind_out < addr; ind_out++) fs_dst.WriteByte(0xFF);
                    fs_dst.Position = addr;

                    for (i = 0; i < flag; i++)
                    {
                        fs_dst.WriteByte(buf_out[i]);
                    }
                    ind_out = Math.Max(ind_out, addr + flag);
                    i_in += flag * 2 + 13;
                }
            } while (i_in < len);
            if (err != 0)
            {
                ind_out = 0;
            }
            else
            {
                fs_dst.Position = ind_out;
                // The returned length is a multiple of 512, so bin2hhx can cut it into whole
                // blocks.
                for (; ((ind_out % 512) != 0); ind_out++) fs_dst.WriteByte(0xFF);
            }

            }
            finally
            {
                fs_src.Close();
                fs_dst.Close();
            }

            return ind_out;
        }
    }
}
