/*
 * Holds two memory dumps (slot 0 and slot 1) plus an events dump in shared static buffers, records
 * each dump's length and its str.GetCrc16 value, and, in debug template mode, also writes each one
 * to a file. Compare checks the two dumps in 256-byte blocks and builds a localized summary in
 * ResultCompare. The other methods read dump2 directly, so DumpSave with slot 1 has to come before
 * IsCmpObj, GetDescrUser2025 or a Compare that is meant to succeed. Reset clears only the two
 * sizes, which IsDumpPresent and Compare treat as "no dump".
 */
using System;
using System.IO;

namespace Zenvofen.SelvaTec
{
    static class Dumps
    {
        public static int size1;
        public static int size2;
        public static ushort crc1;
        public static ushort crc2;
        /// <summary>
        /// Each buffer is 16*32*1024 = 524288 bytes, so any len passed to the save methods must not
        /// exceed this or the copy loop overruns.
        /// </summary>
        public static byte[] dump1 = new byte[16*32*1024];
        public static byte[] dump2 = new byte[16 * 32 * 1024];
        public static byte[] dumpEvents = new byte[16 * 32 * 1024];

        /// <summary>
        /// Filled by Compare: the indexes of the blocks it reports, with LenMis giving how many
        /// entries are valid.
        /// </summary>
        public static int[] BlockMis;
        public static int LenMis;

        public static String ResultCompare;
        public static int sizeEvents;
        public static byte[] BufferDump;

        /// <summary>
        /// ndump 0 fills dump1, size1 and crc1; any other value fills dump2, size2 and crc2.
        /// </summary>
        public static void DumpSave(byte[] b, int len, int ndump)
        {
            for (int i = 0; i < len; i++)
            {
                if (ndump == 0) dump1[i] = b[i]; else dump2[i] = b[i];
            }
            if (ndump == 0)
            {
                size1 = len;
                crc1 = str.GetCrc16(dump1, 0, size1);
            } else
            {
                size2 = len;
                crc2 = str.GetCrc16(dump2, 0, size2);
            }

            // The file is written from the caller's array b, not from the copy, and file errors
            // are swallowed so that saving to memory still succeeds.
            if (Program.DebugTemplateMode)
            {
                string s;
                if (ndump == 0) s="dump1.bin"; else s="dump2.bin";

                try
                {
                    using (FileStream fs = new FileStream(s, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(b, 0, len);
                    }
                }
                catch { }
            }
            if (ndump == 0)  Tracex.X("dump saved 0");
            // Only values 0 and 1 are traced; other ndump values still store into dump2 silently.
            if (ndump == 1)  Tracex.X("dump saved 1");
        }

        public static bool Compare()
        {
            // Set before any early return, so a false result leaves this default warning text in
            // place.
            ResultCompare = Lang.Warn7024[Lang.lang];
            if (size1 == 0 || size2 == 0 || size1 != size2)
            {
                return false;
            }

            int blkSize = 256;

            // Integer division drops a partial tail: for size 1000, cnt_block is 3 and the last
            // 232 bytes are never compared.
            int cnt_block = size2 / blkSize;

            int[] mask = new int[cnt_block];
            int p = 0;

            for (int j = 0; j < cnt_block; j++)
            {
                // -1 marks a block as different; a block that fully matches gets its own index
                // instead.
                mask[j] = -1;
            }

            for (int i = 0; i < cnt_block; i++)
            {
                int flagMis = 0;
                for (int j = 0; j < blkSize; j++)
                {
                    int x = (i * blkSize) + j;
                    if (dump1[x] != dump2[x])
                    {
                        flagMis = 1;
                        p++;
                        break;
                    }
                }
                if (flagMis == 0) mask[i] = i;
            }
            // Identical dumps return false even though the sizes agree.
            if (p == 0) return false;

            BlockMis = null;
            BlockMis = new int[cnt_block];
            LenMis = 0;
            // Block 0 goes into the list first in every case; the loop then adds each later block
            // whose mask is not its own index.
            BlockMis[LenMis] = 0;
            LenMis++;
            for (int i = 1; i < cnt_block; i++)
            {
                if (mask[i] != i) { BlockMis[LenMis] = i; LenMis++;}
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Lang.Warn7025[Lang.lang]);
            // The count printed includes that leading block 0 entry.
            sb.Append(LenMis);
            sb.Append('.'); 
            if (Program.DebugTemplateMode)
            {
                sb.Append("\r\nBlocks: ");
                for(int i=0;i<LenMis;i++)
                {
                    if (i != 0) sb.Append(','); 
                    sb.Append(BlockMis[i]);
                }
            }
            ResultCompare = sb.ToString();
            return true;
        }

        public static void DumpSaveEv(byte[] b, int len, int n)
        {
            for (int i = 0; i < len; i++)
            {
                dumpEvents[i] = b[i];
            }
            sizeEvents = len;
            if (Program.DebugTemplateMode)
            {
                string s;
                s = "dumpEv.bin";

                try
                {
                    using (FileStream fs = new FileStream(s, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(b, 0, len);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// The buffers and CRCs are not cleared; zero sizes alone make the dumps count as absent.
        /// </summary>
        public static void Reset()
        {
            size1 = 0;
            size2 = 0;
            Tracex.X("dump reset");
        }
        public static bool IsDumpPresent(bool remote)
        {
            // Presence is judged only by slot 0; remote mode also requires dump2's object number
            // to match the device.
            if (size1 == 0)
            {
                Tracex.X("dump upsent");
                return false;
            }
            if (remote && !IsCmpObj())
            {
                return false;
            }
            Tracex.X("dump present");
            return true;
        }

        public static bool IsCmpObj()
        {
            // The object number is read from dump2 starting at byte offset 22.
            int addr_obj = 22;
            String sn = str.getNumObj(dump2, addr_obj);
            if (DevManager.numObj != sn)
            {
                Tracex.X(String.Format("missmatch, obj={0}, objDump={1}", DevManager.numObj, sn));
                return false;
            }
            return true;
        }

        /// <summary>
        /// User numbers are 1-based, but both 0 and 1 map to record 0. Records are 64 bytes long;
        /// for example, user 3 with UserOffset 5120 and UserDescr 16 gives offset 5120 + 2*64 + 16
        /// = 5264. Up to 32 bytes are copied, stopping at the first zero byte, and the number
        /// copied is returned, so dst needs 32 free bytes from dst_of.
        /// </summary>
        public static int GetDescrUser2025(ref byte[] dst, int dst_of, int user)
        {    
            int len = 0;
            int numUser = DataManager.templateController.Info.NumberUser;
            // A zero value in the template info falls back to 2000 users, and a zero offset falls
            // back to 5120.
            if (numUser == 0) numUser = 2000;
            if (user > numUser) return 0;
            if (user != 0) user--;
            int pUserInfo = DataManager.templateController.Info.UserOffset; 
            if (pUserInfo == 0) pUserInfo = 5120; 
            int of = pUserInfo + (user * 64);
            int descrOf = DataManager.templateController.Info.UserDescr;
            of += descrOf;
            for (int i = 0; i < 32; i++)
            {
                byte x = dump2[of + i];
                Tracex.X(String.Format("user={0} ind={1} c={2}", user, of, x));
                if (x == 0) break;
                dst[dst_of + len++] = x;
            }
            return len;
        }

        /// <summary>
        /// Trims all-zero 256-byte blocks from the end of the dump and returns the remaining
        /// length. With DumpSize 4096 there are 16 blocks; if blocks 13 to 15 are all zero and
        /// block 12 is not, the result is 13*256 = 3328.
        /// </summary>
        public static int GetMaxDumpShort(byte[] src, TemplateController templateController)
        {
            const int blk = 256;
            int maxDumpShort = 1 * blk;

            int dumpLen = templateController.DumpSize;
            int llen = templateController.Info.UserOffset;
            int maxBlock = templateController.DumpSize / blk;
            int cnt_blk = maxBlock;
            for (int i = 0; i < maxBlock; i++)
            {
                int iszero = 0;
                int ofi = (maxBlock - i - 1) * blk;
                // Blocks that start below UserOffset are never trimmed, so the scan stops there
                // even if they are zero.
                if (ofi < llen) break;
                for (int j = 0; j < blk; j++)
                {
                    if (src[j + ofi] != 0)
                    {
                        iszero = 1; 
                        break;
                    }
                }
                if (iszero == 1) break;
                cnt_blk--;
                if (cnt_blk <= 0) break;
            }
            maxDumpShort = cnt_blk * blk;
            Tracex.x(" cnt_page = {0} {1:X6}", cnt_blk, maxDumpShort);
            return maxDumpShort;
        }
    }
}
