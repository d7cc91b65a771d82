/*
 * Builds outgoing command frames for the device named by nobj, plus two plain-text GPRS strings.
 * Each frame method makes an inner envelope: "26NV", nobj, ":", a length figure res, a comma, then
 * a tagged field such as "u2r=" with its argument. It encodes the envelope with Encoding.Default
 * and writes an outer header before it: procmd, the value of Sha.GetH(), nobj and the envelope's
 * byte count, each followed by a comma. Write frames add a data slice cut from src, and WritePro
 * also adds a CRC from Crc16/crc1. Each frame is written from index 0 of the caller's dst, which
 * is never resized, and its total byte length is returned.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;





namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// Holds no instance state. procmd is a getter that is evaluated again on every call, so a
    /// change to Pa3's G2 setting between two calls changes the header of the next frame.
    /// </summary>
    internal static class DevCmd
    {
        // через сервер v2 заголовок тот же, что у FormStringCommands.G2_CmdHeader (логин и хеш пароля v2)
        static string procmd { get { return Pa3.IsG2Enabled() ? "prosend,c," + Pa3.G2_login + "," : "procmd,"; } }

        /// <summary>
        /// Frames block number block of src for writing. The body is the envelope, then the szBlock
        /// bytes of src starting at block*szBlock, then a 2-byte CRC of those bytes. src must hold
        /// at least (block+1)*szBlock bytes, and dst must fit the header and body together.
        /// </summary>
        public static int WritePro(string nobj, int block, int szBlock, byte[] src,  ref byte[] dst)
        {
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();


            Int32 pos = 0;
            Int32 res;
            Int32 i;

            string dblock = block.ToString();
            // res counts the envelope bytes after the comma that follows it: "u2x=" and a comma
            // (5), the block digits, szBlock data bytes and 2 CRC bytes. For example, block 3 with
            // szBlock 128 gives 5+1+128+2 = 136, so the envelope starts "26NV" nobj ":136,u2x=3,".
            res = szBlock + 2 + 5;
            // Decimal digits take one byte each in Encoding.Default, so for a non-negative block
            // this adds the digit count.
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u2x=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            // net is sized exactly for the envelope, the data slice and two CRC bytes. pos keeps
            // advancing through it, so after the CRC it equals net's full length.
            byte[] net = new byte[pos + szBlock + 2];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);

            for ( i = 0; i < pos; i++)
                net[i] = data_e[i];

            // Copy Data
            for ( i = 0; i < szBlock; i++)
                net[pos++] = src[i + block * szBlock];

            // Calc and bind Crc
            UInt16 ilavado = Crc16(src, block * szBlock, szBlock);
            // The CRC covers only the data slice just copied, not the envelope, and is stored high
            // byte first: 0x1A2B becomes 0x1A then 0x2B.
            net[pos++] = (byte)(ilavado >> 8);
            net[pos++] = (byte)(ilavado & 0xff);


            // H
            masso.Append(procmd);
            // The header text is procmd, then the Sha.GetH() value, then nobj, each followed by a
            // comma. With G2 off it reads "procmd," H "," nobj ",".
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            // pos is now the whole body length (envelope, data and CRC) in encoded bytes, not
            // characters. It is written into the header so the receiver can tell where the body
            // ends.
            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            // The header bytes are copied first from index 0 and the body follows directly. index
            // ends at the header length plus pos, which is the value returned as the frame length.
            Int32 index = 0;
            for ( i = 0; i < l_net_h; i++)
                dst[index++] = data_h[i];

            for ( i = 0; i < pos; i++)
                dst[index++] = net[i];

            return index;
        }

        /// <summary>
        /// Requests the pro.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReqPro(string nobj, ref byte[] dst)
        {
            // Builds a fixed query with the argument 1 that carries no data bytes. Its layout is
            // the same as the other builders.
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res;
            Int32 i;

            // Here res is a constant instead of being derived from the tag and argument.
            res = 5; // HEADER

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u2q=1");
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos + 512];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);

            for (i = 0; i < pos; i++)
                net[i] = data_e[i];


            // H
            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            // Only the first pos bytes of net are copied into dst. These are the envelope bytes,
            // so the frame is just the header and the envelope.
            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }


        /// <summary>
        /// Creates a GPRS Event.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="ev">The ev.</param>
        /// <returns></returns>
        public static string GprsEvent(string nobj, string id, string ev)
        {

            // Returns text, not bytes: id, two fixed literals, nobj, ev and a closing fixed
            // literal, with no separators between them. Where one field ends and the next begins
            // therefore depends on the lengths of id, nobj and ev.
            StringBuilder masso = new StringBuilder();
            masso.Append(id);
            masso.Append("21");
            masso.Append("3333");
            masso.Append(nobj);
            masso.Append(ev);
            masso.Append("55556666");

            return masso.ToString();
        }




        /// <summary>
        /// Gprses the answer.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="ans">The ans.</param>
        /// <returns></returns>
        public static string GprsAns(string nobj, string ans)
        {
            // Gives "ans" + nobj + ":" + ans. For example, nobj "12" and ans "OK" give "ans12:OK".
            StringBuilder masso = new StringBuilder();
            masso.Append("ans");
            masso.Append(nobj);
            masso.Append(":");
            masso.Append(ans);
            return masso.ToString();

        }



        /// <summary>
        /// Reads the pro.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReadPro0(string nobj, int block, ref byte[] dst)
        {
            // Request-only frame tagged "u1r=" with the block number. No data or CRC is added.
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res,i;

            string dblock = block.ToString();
            // 5 covers "u1r=" and the trailing comma. With block 42, res becomes 7 and the
            // envelope reads "26NV" nobj ":7,u1r=42,".
            res = 5;
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u1r=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);

            byte[] data_e = new byte[pos];

            // net holds only the envelope, because a read request carries no payload.
            byte[] net = new byte[pos]; 
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for ( i = 0; i < pos; i++)
                net[i] = data_e[i];


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }


        /// <summary>
        /// Read Code (For Serial Number)
        /// </summary>
        /// <param name="nobj"></param>
        /// <param name="block"></param>
        /// <param name="dst"></param>
        /// <returns></returns>
        public static int ReadProC(string nobj, int block, ref byte[] dst)
        {
            // Sends the server code from DataManager in its Sha.sha8 form as the u4r argument,
            // instead of the block number.
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res,i;

            // sha8 is called twice on this id, once to size res and once to write the field, so
            // both results are expected to match.
            String id = DataManager.GetSrvCode();

            res = 5;
            // 5 covers "u4r=" and the trailing comma. The rest of res is the byte length of the
            // hashed code.
            res += System.Text.Encoding.Default.GetByteCount(Sha.sha8(id));

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u4r=");
            envelope.Append(Sha.sha8(id));
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);

            byte[] data_e = new byte[pos];

            // As with the other read requests, the body is the envelope alone.
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];



            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index2 = 0;
            // The header carries pos, the envelope byte count, so its digits count the hashed code
            // and nobj as encoded bytes.
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }



        /// <summary>
        /// Read Code, short dump: as ReadProC, with the size of the short dump after the code
        /// </summary>
        public static int ReadProC1(string nobj, int block, int size, ref byte[] dst)
        {
            // Builds the same frame as ReadProC with size added after the code. It uses direct
            // concatenation and Array.Copy in place of StringBuilder and copy loops.
            string code = Sha.sha8(DataManager.GetSrvCode());
            // 6 covers "u4r=" and its two commas. If the code takes 10 bytes and size is 256, res
            // is 6 + 13 = 19.
            int res = 6 + System.Text.Encoding.Default.GetByteCount(code + size.ToString());
            byte[] net = System.Text.Encoding.Default.GetBytes("26NV" + nobj + ":" + res.ToString() + ",u4r=" + code + "," + size.ToString() + ",");
            // net.Length plays the part of pos in the other builders: it is the body byte count
            // that the header announces.
            byte[] head = System.Text.Encoding.Default.GetBytes(procmd + Sha.GetH() + "," + nobj + "," + net.Length.ToString() + ",");
            Array.Copy(head, 0, dst, 0, head.Length);
            Array.Copy(net, 0, dst, head.Length, net.Length);
            // The return value is the header length plus the body length, which matches the index
            // count returned by the loop-based builders.
            return head.Length + net.Length;
        }

        /// <summary>
        /// Reads the pro.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReadPro(string nobj, int block, ref byte[] dst)
        {
            // Same layout as ReadPro0, but the tag is "u2r=". ReadPro2 builds the same frame with
            // "u3r=".
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res, i;

            string dblock = block.ToString();
            res = 5;
            // res is 5 plus the block digits. Block 7 gives 6, and block 1000 gives 9.
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            // Only the tag differs from ReadPro0 and ReadPro2, so a change to the common layout
            // must be made in all three methods.
            envelope.Append("u2r=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            // dst is written from index 0, so any earlier contents of dst up to the returned
            // length are overwritten.
            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }


        /// <summary>
        /// Reads the pro2.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReadPro2(string nobj, int block, ref byte[] dst)
        {
            // Read request tagged "u3r=". Apart from the tag, it is built the same way as ReadPro.
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res, i;

            string dblock = block.ToString();
            res = 5;
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            // The tag picks this read variant. The block digits follow it, then a comma.
            envelope.Append("u3r=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }



        /// <summary>
        /// Writes the pro end.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="numberBlocks">The number blocks.</param>
        /// <param name="crc16">The crc16.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int WriteProEnd(string nobj, int numberBlocks, UInt16 crc16, ref byte[] dst)
        {

            // Sends the block count and a 16-bit CRC given by the caller, which this method does
            // not compute. It is tagged "u1x=", next to WritePro's "u2x=".
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res, i;


            string dblock = numberBlocks.ToString();
            // 7 covers "u1x=", the comma and two CRC bytes. numberBlocks 12 gives res 9.
            res = 7;
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u1x=");
            envelope.Append(numberBlocks.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            // Two extra bytes leave room for crc16 after the envelope.
            byte[] net = new byte[pos + 2];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];
            
            // input crc16
            net[pos++] = (byte)(crc16 >> 8);
            // The high byte goes first, in the same order as WritePro's CRC. After this step pos
            // includes the CRC, so the header length counts it.
            net[pos++] = (byte)(crc16 & 0xff);


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;

        }


        /// <summary>
        /// One byte step of a reflected CRC-16 with polynomial 0x8408, the bit-reversed form of
        /// 0x1021. The byte is XORed into the register's low byte, processed bit by bit eight
        /// times, then combined with the register's high byte.
        /// </summary>
        private static UInt16 crc1(byte d, UInt16 crc16)
        {
            // Only the low 8 bits take part in the bit loop. The old high byte is brought back in
            // after the loop.
            UInt16 z = (UInt16)((d ^ crc16) & 0xff);
            // _i_ counts down from 8, so the do-while runs exactly once per bit of d.
            byte _i_ = 8;
            do
            {
                if ((z & 0x01) != 0)
                {
                    z >>= 1;
                    // When the bit shifted out was 1, the polynomial is folded in after the shift,
                    // as in a right-shifting reflected CRC.
                    z ^= 0x8408;
                }
                else
                    z >>= 1;
            } while (--_i_ != 0);

            // Example: crc16 0xFFFF and d 0xFF make z 0, which stays 0 through the loop, so the
            // result is 0x00FF.
            crc16 = (UInt16)((z ^ (crc16 >> 8)));

            return crc16;
        }


        /// <summary>
        /// Crc16s the specified source.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="off_src">The off source.</param>
        /// <param name="len">The len.</param>
        /// <param name="dst">The DST.</param>
        /// <param name="off_dst">The off DST.</param>
        public static void Crc16(byte[] src, Int32 off_src, Int32 len, ref byte[] dst, Int32 off_dst)
        {
            // The register starts at 0xFFFF and no final XOR is applied, so a zero len gives
            // 0xFFFF.
            UInt16 d1 = 0xffff;

            for (Int32 i = 0; i < len; i++)
                d1 = crc1(src[i + off_src], d1);

            // Stores the result high byte first at off_dst and off_dst+1. dst must have room for
            // both bytes.
            dst[off_dst] = (byte)((d1 >> 8) & 0xff);
            dst[off_dst + 1] = (byte)((d1) & 0xff);
        }

        /// <summary>
        /// Same computation as the overload above, but the value is returned instead of stored.
        /// WritePro uses this overload.
        /// </summary>
        public static UInt16 Crc16(byte[] src, Int32 off_src, Int32 len)
        {
            UInt16 d1 = 0xffff;

            for (Int32 i = 0; i < len; i++)
                d1 = crc1(src[i + off_src], d1);

            return d1;
        }










        /// <summary>
        /// Like WritePro, but tagged "u5x=" and with no CRC. The body is the envelope followed by
        /// szBlock bytes of src taken from block*szBlock.
        /// </summary>
        public static int WriteBoot(string nobj, int block, int szBlock, byte[] src, ref byte[] dst)
        {
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();


            Int32 pos = 0;
            Int32 res;
            Int32 i;

            string dblock = block.ToString();
            // 5 covers "u5x=" and the comma, plus the data bytes and the block digits. Block 0
            // with szBlock 1024 gives 1030.
            res = szBlock + 5;
            res += System.Text.Encoding.Default.GetByteCount(dblock);


            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u5x=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();




            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            // net leaves room for 2048 data bytes after the envelope, so szBlock may be at most
            // 2048.
            byte[] net = new byte[pos + 2048];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);

            for (i = 0; i < pos; i++)
                net[i] = data_e[i];

            // Copy Data
            for (i = 0; i < szBlock; i++)
                net[pos++] = src[i + block * szBlock];




            // HEADER
            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            // pos now counts the envelope and the data, and it is written into the header as the
            // body length.
            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index++] = data_h[i];

            // BODY
            for (i = 0; i < pos; i++)
                dst[index++] = net[i];

            return index;
        }


        /// <summary>
        /// Reads the pro events.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReadProEvents0(string nobj, int block, ref byte[] dst)
        {
            // Request-only frame tagged "u1e=" with the block number. ReadProEventOne uses "u2e="
            // and ReadProEventsAll uses "u3e=".
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res, i;

            string dblock = block.ToString();
            // res is 6 plus the block digits. For block 5 it is 7.
            res = 6;
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            // The tag picks which of the three event reads this frame asks for.
            envelope.Append("u1e=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            // As in the other builders, the return value is the header byte count plus pos.
            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];
            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }
        /// <summary>
        /// Reads the pro events.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReadProEventOne(string nobj, int block, ref byte[] dst)
        {
            // Same frame as ReadProEvents0 except for the tag "u2e=".
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res, i;

            string dblock = block.ToString();
            // res again starts at 6 and adds the digits of block.
            res = 6;
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            envelope.Append("u2e=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];
            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }

        /// <summary>
        /// Reads the pro events all.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int ReadProEventsAll(string nobj, int block, ref byte[] dst)
        {
            // Same frame as ReadProEvents0 except for the tag "u3e=".
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res, i;

            string dblock = block.ToString();
            res = 6;
            res += System.Text.Encoding.Default.GetByteCount(dblock);

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            // The block number follows the tag in decimal, then a comma, as in the other two event
            // reads.
            envelope.Append("u3e=");
            envelope.Append(block.ToString());
            envelope.Append(",");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];


            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];
            // add to dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }



        /// <summary>
        /// TMs the prog1.
        /// </summary>
        /// <param name="nobj">The nobj.</param>
        /// <param name="dst">The DST.</param>
        /// <returns></returns>
        public static int TmProg1(string nobj, ref byte[] dst)
        {
            StringBuilder masso = new StringBuilder();
            StringBuilder envelope = new StringBuilder();
            Int32 pos = 0;
            Int32 res;
            Int32 i;
          
            // 5 matches the five bytes of the fixed field "u6x=1" that follows.
            res = 5; // HEADER

            envelope.Append("26NV");
            envelope.Append(nobj);
            envelope.Append(":");
            envelope.Append(res.ToString());

            envelope.Append(",");
            // Unlike the other envelopes, this field ends without a trailing comma, so the body
            // ends right after "1".
            envelope.Append("u6x=1");

            string net_e = envelope.ToString();

            // Convert bytes
            pos = System.Text.Encoding.Default.GetByteCount(net_e);
            byte[] data_e = new byte[pos];
            byte[] net = new byte[pos];
            data_e = System.Text.Encoding.Default.GetBytes(net_e);
            for (i = 0; i < pos; i++)
                net[i] = data_e[i];
            

           // add header in dst
            masso.Append(procmd);
            masso.Append(Sha.GetH());

            masso.Append(",");
            masso.Append(nobj);
            masso.Append(",");

            masso.Append(pos.ToString());
            masso.Append(",");

            string net_h = masso.ToString();
            Int32 l_net_h = System.Text.Encoding.Default.GetByteCount(net_h);
            byte[] data_h = new byte[l_net_h];
            data_h = System.Text.Encoding.Default.GetBytes(net_h);

            // dst receives the header and then the short envelope. The returned count is the full
            // frame length.
            Int32 index2 = 0;
            for (i = 0; i < l_net_h; i++)
                dst[index2++] = data_h[i];

            // add body in dst
            for (i = 0; i < pos; i++)
                dst[index2++] = net[i];

            return index2;
        }
    }
}
