/*
 * Collects numbered data blocks out of a received byte buffer and renders stored 16-byte event
 * records as semicolon-separated text lines. The constructor copies sizes from GprsManager. Dp1
 * realigns on GprsManager.CmpObj matches, reads a big-endian block index after a fixed preamble,
 * copies each block once into its slot of the caller's buffer and lists the indices it never saw.
 * The four getTextEvent* methods walk records 16 bytes apart and write ASCII into a scratch byte
 * array through the shared private decoders. Each then converts that array once with str.ByteToStr
 * and appends it after a header line. Every record's first six bytes go through
 * get_time_char_DDMMYYhhmmss, and later fields are read at fixed offsets within the record.
 */
using System;

using System.Text;

namespace Zenvofen.SelvaTec
{
    class DumpEventParse
    {
        int blockCnt;
        /// <summary>
        /// Bytes of payload per block; Dp1 copies exactly this many into dst at index times
        /// sizeblock.
        /// </summary>
        int sizeblock;
        /// <summary>
        /// Spacing in src between one record start and the next; Dp1 looks for a CmpObj match this
        /// far ahead to confirm it is aligned on a record.
        /// </summary>
        int sizeReadOne;
        /// <summary>
        /// Number of block slots: bounds the accepted block index, the presence array and the outer
        /// loop of Dp1.
        /// </summary>
        int maxblock;
        int sizeStream;
        /// <summary>
        /// Bytes skipped from a record start to reach its two-byte block index: six fixed bytes
        /// plus GprsManager.lenNobj.
        /// </summary>
        int preamb;
        public DumpEventParse()
        {
            sizeblock = GprsManager.sizeblock;
            maxblock = GprsManager.number_of_block_events;
            sizeReadOne = GprsManager.sizeReadEventOne;
            // Total bytes if every block arrives as one record; here it is only written to the
            // trace.
            sizeStream = sizeReadOne * maxblock;
            preamb = 6 + GprsManager.lenNobj;
            Tracex.x("init DumpEventsParse {0} {1} ", maxblock, sizeStream);
        }

        /// <summary>
        /// Builds dst from the records in src up to len_src and reports missing blocks. Each outer
        /// pass takes at most one record, so no more than maxblock records are read even when some
        /// repeat. A pass first aligns l on a record start and skips preamb bytes. It then reads
        /// the block index and, if that block is new and fits, copies sizeblock bytes to dst at
        /// index*sizeblock. Afterwards blockAbs receives, in ascending order, every index never
        /// copied, and len_absent their count, so blockAbs must have room for maxblock entries.
        /// </summary>
        public bool Dp1(byte[] src, int len_src, ref byte[] dst, ref int[] blockAbs, ref int len_absent)
        {
            bool ret = true;
            // ii[k] becomes k once block k is copied, and -1 marks a slot still empty, so a
            // repeated index is detected and ignored.
            int[] ii = new int[maxblock];
            int i, sbi;
            int l = 0;
            for (i = 0; i < maxblock; i++)
                ii[i] = -1;
            for (i = 0; i < maxblock; i++)
            {
                // Fewer bytes left than one record: stop, leaving the remaining slots absent.
                if (len_src - l < sizeReadOne)
                    break;
                // Stays 1 when exactly sizeReadOne bytes remain, because the alignment loop below
                // is then skipped and the last record is taken without any CmpObj check.
                int pos = 1;
                while (len_src - l > sizeReadOne)
                {
                    pos = -1;
                    // A CmpObj match one record ahead means l sits at a record start. Without it,
                    // offsets 1 to sizeReadOne-1 from l are searched for a match, l moves there
                    // and the check repeats. Example with sizeReadOne 100: no match at l+100 but
                    // one at l+37, so l grows by 37.
                    if (!GprsManager.CmpObj(src, l + sizeReadOne, 8))
                    {
                        for (int o = 1; o < sizeReadOne; o++)
                            if (GprsManager.CmpObj(src, l + o, 8))
                            {
                                pos = o;
                                break;
                            }
                        // No match within one record span: pos stays -1 and the outer loop ends
                        // the whole parse.
                        if (pos == -1)
                            break;
                        l += pos;
                    }
                    else
                    {
                        // The record ahead matches but l itself does not; pos is still -1 from
                        // above, so the outer loop stops as well.
                        if (!GprsManager.CmpObj(src, l, 8))
                            break;
                        pos = 1;
                        break;
                    }
                }
                if (pos == -1)
                    break;
                //пропустим название события
                l += preamb;
                // Both the caller's length and the array length must cover the two index bytes.
                if (l + 2 > len_src || l + 2 > src.Length)
                    break;
                // Big-endian index: bytes 0x00, 0x05 give block 5.
                sbi = (src[l] << 8) + src[l + 1];
                // An out-of-range index leaves l on the index bytes; the next pass realigns
                // through the CmpObj search.
                if (sbi < maxblock)
                {
                    l += 2;
                    // A repeated block only moves l past the index; its data is passed over by the
                    // next pass's realignment.
                    if (ii[sbi] != sbi)
                    {
                        // The copy needs sizeblock source bytes and a whole slot in dst; otherwise
                        // parsing ends and this block stays absent.
                        if (l + sizeblock > len_src || l + sizeblock > src.Length || (sbi + 1) * sizeblock > dst.Length)
                            break;
                        ii[sbi] = sbi;
                        // Slot offset, e.g. block 3 with sizeblock 64 starts at byte 192.
                        sbi *= sizeblock;
                        for (int j = 0; j < sizeblock; j++)
                            dst[sbi + j] = src[l + j];
                        l += sizeblock;
                        // All input consumed.
                        if (l >= len_src)
                            break;
                    }
                }
            }
            len_absent = 0;
            for (i = 0; i < maxblock; i++)
            {
                if (ii[i] != i)
                    blockAbs[len_absent++] = i;
            }
            // ret is never set false, so the result is always true; gaps are reported only through
            // blockAbs and len_absent.
            return ret;
        }

        /// <summary>
        /// Writes the six bytes at src_of as "DD-MM-YY hh:mm:ss" (17 characters) and returns 17.
        /// The 0 placed after them is not counted, so the caller's next write overwrites it, and
        /// dst needs 18 bytes from dst_of. The bytes are read in the order hour, minute, second,
        /// day, month, year as plain binary values. A field that is too large is replaced by 1: day
        /// above 31, month above 12, year above 99, hour above 23, minute or second above 59. Zero
        /// passes through as "00".
        /// </summary>
        private int get_time_char_DDMMYYhhmmss(ref byte[] dst, int dst_of, byte[] src, int src_of)
        {
            int offset = 0;
            byte dig = src[3 + src_of];          //day
            byte dig1 = 0;
            if (dig > 31)
                dig = 1;
            // Splits the value into tens and units by repeated subtraction: 27 gives dig1 2 and
            // dig 7, written as "27".
            while (dig > 9)
            {
                dig1++;
                dig -= 10;
            }
            dst[dst_of + offset++] = (byte)(dig1 + (byte)'0');
            dst[dst_of + offset++] = (byte)(dig + (byte)'0');
            dst[dst_of + offset++] = (byte)'-';
            dig = src[4 + src_of];          //mon
            dig1 = 0;
            if (dig > 12)
                dig = 1;
            while (dig > 9)
            {
                dig1++;
                dig -= 10;
            }
            dst[dst_of + offset++] = (byte)(dig1 + (byte)'0');
            dst[dst_of + offset++] = (byte)(dig + (byte)'0');
            dst[dst_of + offset++] = (byte)'-';
            dig = src[5 + src_of];          // year
            dig1 = 0;
            if (dig > 99)
                dig = 1;
            while (dig > 9)
            {
                dig1++;
                dig -= 10;
            }
            dst[dst_of + offset++] = (byte)(dig1 + (byte)'0');
            dst[dst_of + offset++] = (byte)(dig + (byte)'0');
            dst[dst_of + offset++] = (byte)' ';
            dig = src[src_of];             // hh
            dig1 = 0;
            if (dig > 23)
                dig = 1;
            while (dig > 9)
            {
                dig1++;
                dig -= 10;
            }
            dst[dst_of + offset++] = (byte)(dig1 + (byte)'0');
            dst[dst_of + offset++] = (byte)(dig + (byte)'0');
            dst[dst_of + offset++] = (byte)':';
            dig = src[1 + src_of];          // mm
            dig1 = 0;
            if (dig > 59)
                dig = 1;
            while (dig > 9)
            {
                dig1++;
                dig -= 10;
            }
            dst[dst_of + offset++] = (byte)(dig1 + (byte)'0');
            dst[dst_of + offset++] = (byte)(dig + (byte)'0');
            dst[dst_of + offset++] = (byte)':';
            dig = src[2 + src_of];          // ss
            dig1 = 0;
            if (dig > 59)
                dig = 1;
            while (dig > 9)
            {
                dig1++;
                dig -= 10;
            }
            dst[dst_of + offset++] = (byte)(dig1 + (byte)'0');
            dst[dst_of + offset++] = (byte)(dig + (byte)'0');
            dst[dst_of + offset] = 0;
            return offset;
        }
        /// <summary>
        /// Maps the method codes 1 to 7 to a short tag and any other value to "-"; callers add the
        /// result of str.StrToByte to their position as the number of bytes written.
        /// </summary>
        private int decode_method_2025(ref byte[] dst, int dst_of, int m)
        {
            string s = "";
            if (m == 1)
                s = "TEL";          // телефонный провод 
            else if (m == 2)
                s = "SMS";          // СМС
            else if (m == 3)
                s = "RF";           // радио радиобрелок
            else if (m == 4)
                s = "TM";           // приложение TM
            else if (m == 5)
                s = "PRO";          // приложение PRO
            else if (m == 6)
                s = "INP";          // програм. 
            else if (m == 7)
                s = "AC";           // кабелем
            else
                s = "-";
            return str.StrToByte(ref dst, dst_of, s);
        }
        /// <summary>
        /// Decodes the eight-byte field at src_of after zeroing 16 bytes of dst, and returns the
        /// characters written. A leading 15 marks a user record: a big-endian user number from the
        /// next two bytes, then ';', then the method tag from the fourth byte. A leading 0x0b or
        /// 0xb0 yields an empty field. Anything else is read as packed nibbles, high first: 0-9 are
        /// digits, 10 is '+', 12 is ';' and 11 ends the text. Nibbles 13 to 15 leave the zeroed
        /// byte but still count. Example: 0xA3 0x80 0x1B give "+3801" and 5.
        /// </summary>
        private int decode_descr_or_telephon(ref byte[] dst, int dst_of, byte[] src, int src_of, bool isDumpPresent)
        {
            int i;
            int la;
            int ret = 0;
            byte b;
            for (i = 0; i < 16; i++)
                dst[i + dst_of] = 0;
            // отработаем пользовательский метод
            if (src[src_of] == 15)
            {
                // данные о пользователе
                la = (src[src_of + 1] << 8) + src[src_of + 2];
                // With a dump present, Dumps.GetDescrUser2025 may supply text for the user number
                // (e.g. 0x01 0x2C is user 300); a zero result falls back to the decimal number, as
                // without a dump.
                if (isDumpPresent)
                {
                    ret = Dumps.GetDescrUser2025(ref dst, dst_of, la);
                    if (ret == 0)
                        ret = str.StrToByte(ref dst, dst_of, la.ToString());
                }
                else
                    ret = str.StrToByte(ref dst, dst_of, la.ToString());
                // ret is relative to dst_of, so it both counts the written bytes and indexes the
                // next one.
                dst[ret + dst_of] = (byte)';';
                ret++;
                ret += decode_method_2025(ref dst, ret + dst_of, src[src_of + 3]);
            }
            else if ((src[src_of] != 0x0b) && (src[src_of] != 0xb0))
            {
                for (i = 0; i < 8; i++)
                {
                    b = (byte)(src[i + src_of] >> 4);
                    if (b == 11)
                        return ret;
                    if (b < 10)
                        dst[ret + dst_of] = (byte)(b + '0');
                    else if (b == 10)
                        dst[ret + dst_of] = (byte)'+';
                    else if (b == 12)
                        dst[ret + dst_of] = (byte)';';
                    ret++;
                    b = (byte)(src[i + src_of] & 0x0f);
                    if (b == 11) return ret;
                    if (b < 10)
                        dst[ret + dst_of] = (byte)(b + '0');
                    else if (b == 10)
                        dst[ret + dst_of] = (byte)'+';
                    else if (b == 12)
                        dst[ret + dst_of] = (byte)';';
                    ret++;
                }
                // No 11 nibble among all 16: the partial text is wiped and 0 returned, so an
                // unterminated field prints as empty.
                for (i = 0; i < 16; i++)
                    dst[i + dst_of] = 0;
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Декодирует поле события
        /// </summary>

        // ДЛЯ ТЕЛЕФОН ЦЕНТРАЛЫ (УМЕЕТ ТОЛЬКО ПРОЧИТАТЬ ТЕЛЕФОН ПОЛЬЗОВАТЕЛЯ)
        private int decode_telephon_1025(ref byte[] dst, int dst_of, byte[] src, int src_of)
        {
            int i;
            int ret = 0;
            byte b;
            for (i = 0; i < 16; i++)
                dst[i + dst_of] = 0;
            // Same nibble decoding as the telephone branch of decode_descr_or_telephon, without
            // the user-record case, so a leading 15 is read as nibbles 0 and 15 like any other
            // byte.
            if ((src[src_of] != 0x0b) && (src[src_of] != 0xb0))
            {
                for (i = 0; i < 8; i++)
                {
                    b = (byte)(src[i + src_of] >> 4);
                    if (b == 11)
                        return ret;
                    if (b < 10)
                        dst[ret + dst_of] = (byte)(b + '0');
                    else if (b == 10)
                        dst[ret + dst_of] = (byte)'+';
                    else if (b == 12)
                        dst[ret + dst_of] = (byte)';';
                    ret++;
                    b = (byte)(src[i + src_of] & 0x0f);
                    if (b == 11) return ret;
                    if (b < 10)
                        dst[ret + dst_of] = (byte)(b + '0');
                    else if (b == 10)
                        dst[ret + dst_of] = (byte)'+';
                    else if (b == 12)
                        dst[ret + dst_of] = (byte)';';
                    ret++;
                }
                for (i = 0; i < 16; i++)
                    dst[i + dst_of] = 0;
                ret = 0;
            }
            return ret;
        }


        /// <summary>
        /// Renders records as "time;user;method;out" lines. Record i spans bytes i*16 to i*16+15,
        /// with time in 0-5, the user or telephone field in 6-13 and the output in 14.
        /// </summary>
        public string getTextEvent(byte[] src, int number_of_events, bool remote)
        {
            string ret = "";
            string headStr = "time;user;method;out\r\n";

            // Fixed 2 MiB scratch buffer; all lines are written here before a single conversion to
            // a string.
            byte[] ba = new byte[1024 * 1024 * 2];
            int bap = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Queried once per call and passed to every field decode, so user text comes from the
            // same source for the whole output.
            bool isDumpPresent = Dumps.IsDumpPresent(remote);
            int len = src.Length;
            Tracex.x("getTextEvent, len={0} n={1}", len, number_of_events);
            sb.Append("\r\n");
            sb.Append(headStr);
            for (int i = 0; i < number_of_events; i++)
            {
                // A partial last record ends the output and is traced; number_of_events can exceed
                // what src holds.
                if (i * 16 + 16 > len)
                {
                    Tracex.x(" err, end dump, i={0} {1} len={2}", i, i * 16, len);
                    break;
                }
                bap += get_time_char_DDMMYYhhmmss(ref ba, bap, src, i * 16);
                ba[bap++] = (byte)';';
                bap += decode_descr_or_telephon(ref ba, bap, src, (i * 16 + 6), isDumpPresent);
                ba[bap++] = (byte)';';
                // The output byte is written as a single character: 3 gives '3', and values above
                // 9 give the characters after '9'.
                ba[bap++] = (byte)(src[i * 16 + 14] + '0');
                ba[bap++] = 0x0d;
                ba[bap++] = 0x0a;
            }
            string s = str.ByteToStr(ba, bap);
            sb.Append(s);
            ret = sb.ToString();
            Tracex.x("getTextEvent end");
            return ret;
        }

        /// <summary>
        ///  ВЫДАЧА СОБЫТИЙ ДЛЯ ТЕЛЕФОН ЦЕНТРАЛЫ
        /// </summary>
        // Декодируем события для телефон      
        public string getTextEventLite(byte[] src, int number_of_events)
        {
            // Only the first record is checked. A field starting with the user-record code 15
            // cannot be shown by this variant, so the string "-1" is returned instead of text.
            if (src.Length > 6 && src[6] == 15)
                return "-1";
            string headStr = "time;telephon;out\r\n";

            // Each line takes at most 38 bytes (17 time, ';', 16 telephone, ';', output, CR LF),
            // so 128 KiB fits about 3449 lines.
            byte[] ba = new byte[1024 * 128];
            int bap = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("\r\nno=");
            sb.Append(number_of_events);
            sb.Append("\r\n");
            sb.Append(headStr);

            for (int i = 0; i < number_of_events; i++)
            {
                // Stops without tracing at the first record that does not fit in src.
                if (i * 16 + 16 > src.Length)
                    break;
                bap += get_time_char_DDMMYYhhmmss(ref ba, bap, src, i * 16);
                ba[bap++] = (byte)';';
                bap += decode_telephon_1025(ref ba, bap, src, (i * 16 + 6));
                ba[bap++] = (byte)';';
                ba[bap++] = (byte)(src[i * 16 + 14] + '0');
                ba[bap++] = 0x0d;
                ba[bap++] = 0x0a;
            }
            string s = str.ByteToStr(ba, bap);
            sb.Append(s);
            return sb.ToString();
        }
        /// <summary>
        /// Декодируем полный event
        /// </summary>
        private int decode_event_short(ref byte[] dst, int dst_of, byte[] src, int src_of)
        {
            // Writes 13 characters from record bytes 6 to 12, two per byte via str.bcd2char1 and
            // str.bcd2char0. The exceptions are byte 8, which gives 'E' or 'R' by its 0x10 bit
            // plus one character, and byte 11, which gives one character. getCid, getPart and
            // getZone split the same bytes into CID, section and zone.
            int ret = 0;
            dst[dst_of + ret++] = str.bcd2char1(src[src_of]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 1]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 1]);
            if ((src[src_of + 2] & 0x10) != 0)
                dst[dst_of + ret++] = (byte)'E';
            else
                dst[dst_of + ret++] = (byte)'R';
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 2]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 3]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 3]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 4]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 4]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 5]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 6]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 6]);
            return ret;
        }
        /// <summary>
        /// Выдаёт события для программы Zenvofen SelvaTec
        /// </summary>
        public string getTextEventShort(byte[] src, int number_of_events)
        {
            // преобразуем событие в строку
            // time, event + descr(проверка)
            string headStr = "time;event\r\n";

            // Each line is 34 bytes (17 time, ';', space, 13 event characters, CR LF), so 128 KiB
            // fits about 3855 lines.
            byte[] ba = new byte[1024 * 128];
            int bap = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("\r\nno=");
            sb.Append(number_of_events);
            sb.Append("\r\n");
            sb.Append(headStr);

            for (int i = 0; i < number_of_events; i++)
            {
                if (i * 16 + 16 > src.Length)
                    break;
                bap += get_time_char_DDMMYYhhmmss(ref ba, bap, src, i * 16);
                ba[bap++] = (byte)';';
                ba[bap++] = (byte)' ';
                bap += decode_event_short(ref ba, bap, src, (i * 16 + 6));
                ba[bap++] = 0x0d;
                ba[bap++] = 0x0a;
            }
            string s = str.ByteToStr(ba, bap);
            sb.Append(s);
            return sb.ToString();
        }

        // декодируем черновик
        private int decode_event_short2(ref byte[] dst, int dst_of, byte[] src, int src_of)
        {
            // Layout of decode_event_short with spaces between groups, 16 characters in total:
            // four from bytes 6-7, the E/R code from bytes 8-9, two from byte 10 and three from
            // bytes 11-12.
            int ret = 0;
            dst[dst_of + ret++] = str.bcd2char1(src[src_of]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 1]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 1]);
            dst[dst_of + ret++] = (byte)' ';
            if ((src[src_of + 2] & 0x10) != 0)
                dst[dst_of + ret++] = (byte)'E';
            else
                dst[dst_of + ret++] = (byte)'R';
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 2]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 3]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 3]);
            dst[dst_of + ret++] = (byte)' ';
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 4]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 4]);
            dst[dst_of + ret++] = (byte)' ';
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 5]);
            dst[dst_of + ret++] = str.bcd2char1(src[src_of + 6]);
            dst[dst_of + ret++] = str.bcd2char0(src[src_of + 6]);
            return ret;
        }
        /// <summary>
        /// список кодов событий
        /// </summary>
        string getCid(byte[] b, int offset)
        {
            // CID text: 'E' if bit 0x10 of the first byte is set, else 'R', then the low nibble of
            // the first byte and both nibbles of the next, each as a decimal number. Bytes 0x11
            // 0x30 give "E130" and 0x04 0x01 give "R401"; a nibble above 9 prints two digits.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if ((b[offset] & 0x10) != 0)
                sb.Append("E");
            else
                sb.Append("R");
            sb.Append(b[offset] & 0x0f);
            sb.Append((b[offset + 1] >> 4) & 0x0f);
            sb.Append((b[offset + 1]) & 0x0f);
            return sb.ToString();
        }
        /// <summary>
        /// Zone from three nibbles read as decimal digits: 0x01 0x23 give 123.
        /// </summary>
        int getZone(byte[] b, int offset)
        {
            return (b[offset] & 0x0f) * 100 + ((b[offset + 1] >> 4) & 0x0f) * 10 + (b[offset + 1] & 0x0f);
        }
        /// <summary>
        /// Section from the two nibbles of one byte: 0x12 gives 12.
        /// </summary>
        int getPart(byte[] b, int offset)
        {
            return ((b[offset] >> 4) & 0x0f) * 10 + (b[offset] & 0x0f);
        }

        int text_from_cid(ref byte[] dst, int dst_of, string cid, int zone, int part)
        {
            // Looks up the CID in a fixed list and formats its Russian text with section and zone.
            // For some codes the zone value is shown as a user, address, sensor, output, SIM or
            // camera number. An unknown CID writes a single space, so the column is never empty.
            string s = "";
            if (cid == "E100") s = String.Format("Медицинская тревога");
            else if (cid == "E110") s = String.Format("Пожарная тревога раздел={0} зона={1} ", part, zone);
            else if (cid == "R110") s = String.Format("Восстановление пожарной тревоги раздел={0} зона={1} ", part, zone);
            else if (cid == "E115") s = String.Format("Пожарная тревога от клавиатуры ");
            else if (cid == "E120") s = String.Format("Полиция");
            else if (cid == "E121") s = String.Format("Снятие под принуждением");
            else if (cid == "E122") s = String.Format("Тревожная кнопка пользователь={0} ", zone);
            else if (cid == "E130") s = String.Format("Тревога раздел={0} зона={1} ", part, zone);
            else if (cid == "R130") s = String.Format("Восстановление раздел={0} зона={1} ", part, zone);
            else if (cid == "E137")
            {
                // Section 0 drops the section and zone from the tamper text.
                if (part == 0)
                    s = String.Format("Нарушение тампера ");
                else
                    s = String.Format("Нарушение тампера раздел={0} зона={1} ", part, zone);
            }
            else if (cid == "R137")
            {
                if (part == 0)
                    s = String.Format("Восстановление тампера");
                else
                    s = String.Format("Восстановление тампера раздел={0} зона={1} ", part, zone);
            }
            else if (cid == "E138") s = String.Format("Внимание пожарного датчика раздел={0} зона={1} ", part, zone);
            else if (cid == "R138") s = String.Format("Восст. внимания пожарного датчика раздел={0} зона={1} ", part, zone);
            else if (cid == "E145") s = String.Format("Нарушение тампера расширителя адрес={0} ", zone);
            else if (cid == "R145") s = String.Format("Восст. тампера расширителя адрес={0} ", zone);
            else if (cid == "E150") s = String.Format("Тревога раздел={0} зона={1} ", part, zone);
            else if (cid == "R150") s = String.Format("Восстановление раздел={0} зона={1} ", part, zone);
            else if (cid == "E158") s = String.Format("Высокая температура датчик={0} ", zone);
            else if (cid == "R158") s = String.Format("Восстановление температуры датчик={0} ", zone);
            else if (cid == "E159") s = String.Format("Низкая температура датчик={0} ", zone);
            else if (cid == "R159") s = String.Format("Восстановление температуры датчик={0} ", zone);
            else if (cid == "E301") s = String.Format("Неисправность 220VAC");
            else if (cid == "R301") s = String.Format("Восстановление 220VAC");
            else if (cid == "E302") s = String.Format("Неисправность батареи");
            else if (cid == "R302") s = String.Format("Восстановление батареи");
            else if (cid == "E308") s = String.Format("Прекращение работы");
            else if (cid == "R308") s = String.Format("Восстановление работы");
            else if (cid == "E312") s = String.Format("Неисправность 12VOUT");
            else if (cid == "R312") s = String.Format("Восстановление 12VOUT");
            else if (cid == "E321") s = String.Format("Неисправность сирены");
            else if (cid == "R321") s = String.Format("Восстановление сирены");
            else if (cid == "E333") s = String.Format("Потеря расширителя адрес={0} ", zone);
            else if (cid == "R333") s = String.Format("Восстановление расширителя адрес={0} ", zone);
            else if (cid == "E373") s = String.Format("Неиспр. пожарного шлейфа раздел={0} зона={1} ", part, zone);
            else if (cid == "R373") s = String.Format("Восст. пожарного шлейфа раздел={0} зона={1} ", part, zone);
            else if (cid == "E380") s = String.Format("Неисправность датчика температуры {0} ", zone);
            else if (cid == "E381") s = String.Format("Потеря связи раздел={0} зона={1} ", part, zone);
            else if (cid == "R381") s = String.Format("Восстановление связи раздел={0} зона={1} ", part, zone);
            else if (cid == "E383") s = String.Format("Тампер радиодатчика раздел={0} зона={1} ", part, zone);
            else if (cid == "R383") s = String.Format("Восстановление тампера раздел={0} зона={1} ", part, zone);
            else if (cid == "E384") s = String.Format("Разряд батареи раздел={0} зона={1} ", part, zone);
            else if (cid == "R384") s = String.Format("Восстановление батареи раздел={0} зона={1} ", part, zone);
            else if (cid == "E344") s = String.Format("Радиопомеха");
            else if (cid == "E355") s = String.Format("Потеря связи с панелью");
            else if (cid == "E370") s = String.Format("Нарушение раздел={0} зона={1} ", part, zone);
            else if (cid == "E401") s = String.Format("Снятие раздел={0} пользователь={1} ", part, zone);
            else if (cid == "R401") s = String.Format("Постановка раздел={0} пользователь={1} ", part, zone);
            else if (cid == "R402") s = String.Format("Частичная постановка раздел={0} ", part);
            else if (cid == "R403") s = String.Format("Автопостановка раздел={0} ", part);
            else if (cid == "R404") s = String.Format("Принудительная постановка раздел={0} пользователь={1} ", part, zone);
            else if (cid == "E407") s = String.Format("Снятие удаленно раздел={0} пользователь={1} ", part, zone);
            else if (cid == "R407") s = String.Format("Постановка удаленно раздел={0} пользователь={1} ", part, zone);
            else if (cid == "R408") s = String.Format("Быстрая постановка раздел={0} ", part);
            else if (cid == "E409") s = String.Format("Снятие переключателем раздел={0} ", part);
            else if (cid == "R409") s = String.Format("Постановка переключателем раздел={0} ", part);
            else if (cid == "E450") s = String.Format("Запрет постановки");
            else if (cid == "R450") s = String.Format("Отмена запрета постановки");
            else if (cid == "E458") s = String.Format("Неудача постановки раздел={0} ", part);
            else if (cid == "E570") s = String.Format("Обход раздел={0} зона={1} ", part, zone);
            else if (cid == "E575") s = String.Format("Обход по свингеру раздел={0} зона={1} ", part, zone);
            else if (cid == "E602") s = String.Format("Периодический тест");
            else if (cid == "E603") s = String.Format("Периодический тест");
            else if (cid == "E608") s = String.Format("Периодический тест");
            else if (cid == "E627") s = String.Format("Вход в программирование объекта");
            else if (cid == "E628") s = String.Format("Программирование объекта");
            else if (cid == "E702") s = String.Format("Включение питания");
            else if (cid == "E703") s = String.Format("тест");
            else if (cid == "E704") s = String.Format("Синхронизация времени");
            else if (cid == "E708") s = String.Format("Неисправность СИМ{0} ", zone);
            else if (cid == "E712") s = String.Format("Уведомление о задолженности");
            else if (cid == "E714") s = String.Format("Ключ ГБР пользователь={0} ", zone);
            else if (cid == "E715") s = String.Format("Включение выхода {0} ", zone);
            else if (cid == "R715") s = String.Format("Выключение выхода {0} ", zone);
            else if (cid == "E716") s = String.Format("Неисправность датчика, выкл выхода {0} ", zone);
            else if (cid == "E718") s = String.Format("Задержка на вход раздел={0} ", part);
            else if (cid == "E719") s = String.Format("Звонок");
            else if (cid == "E720") s = String.Format("Звонок во время охраны");
            else if (cid == "E721") s = String.Format("Открытие ворот");
            else if (cid == "E723") s = String.Format("Неисправность выхода {0} ", zone);
            else if (cid == "E728") s = String.Format("Обновление версии");
            else if (cid == "E780") s = String.Format("Фото тревога камера={0} ", zone);
            else if (cid == "E784") s = String.Format("Фото периодический тест");
            else if (cid == "E785") s = String.Format("Фото задержка на вход камера={0} ", zone);
            else if (cid == "E792") s = String.Format("Запрос фото камера={0} ", zone);
            else if (cid == "E060") s = String.Format("Потеря GSM СИМ1");
            else if (cid == "R060") s = String.Format("Регистрация GSM СИМ1");
            else if (cid == "E061") s = String.Format("Потеря GSM СИМ2");
            else if (cid == "R061") s = String.Format("Регистрация GSM СИМ2");
            else if (cid == "E062") s = String.Format("Неисправность ENET");
            else if (cid == "R062") s = String.Format("Восстановление ENET");
            else if (cid == "E063") s = String.Format("Потеря ENET канала");
            else if (cid == "R063") s = String.Format("восстановление ENET канала");
            else s = " ";
            // The result is the byte count that callers add to their write position.
            return (str.StrToByte(ref dst, dst_of, s));
        }
        /// <summary>
        /// выдача черновика
        /// </summary>
        public string getTextEventShort2(byte[] src, int number_of_events)
        {
            // преобразуем событие в строку
            // time, event + descr(проверка)
            string headStr = "time;event;descr\r\n";

            // 1 MiB scratch buffer, since each line also carries a description of varying length.
            byte[] ba = new byte[1024 * 1024];
            int bap = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("\r\nno=");
            sb.Append(number_of_events);
            sb.Append("\r\n");
            sb.Append(headStr);

            // Walks the records from the last index to the first, so lines appear in reverse
            // storage order.
            for (int i = number_of_events - 1; i >= 0; i--)
            {
                // A record beyond src is skipped rather than ending the loop: with a count larger
                // than src holds, the output starts at the last complete record.
                if (i * 16 + 16 > src.Length)
                    continue;
                bap += get_time_char_DDMMYYhhmmss(ref ba, bap, src, i * 16);
                ba[bap++] = (byte)';';
                ba[bap++] = (byte)' ';
                bap += decode_event_short2(ref ba, bap, src, (i * 16 + 6));
                ba[bap++] = (byte)';';
                ba[bap++] = (byte)' ';
                // Fields by record offset: CID from bytes 8-9, section from byte 10, zone from
                // bytes 11-12.
                string cid = getCid(src, i * 16 + 8);
                int zone = getZone(src, i * 16 + 11);
                int part = getPart(src, i * 16 + 10);
                bap += text_from_cid(ref ba, bap, cid, zone, part);
                ba[bap++] = 0x0d;
                ba[bap++] = 0x0a;
            }
            string s = str.ByteToStr(ba, bap);
            sb.Append(s);
            return sb.ToString();
        }
    }
}
