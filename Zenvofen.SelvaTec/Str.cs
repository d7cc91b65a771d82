/*
 * Static helpers that convert between text, byte buffers and uppercase hexadecimal or packed-digit
 * forms, plus clock-stamp strings, an XOR checksum and the XModem CRC-16. Most converters write
 * into an array the caller supplies, at a given offset, and return how many bytes they wrote.
 * Callers chain them by adding each returned length to a running index, as Hex2Str and hex2d do.
 * None checks bounds, so the caller must size every buffer. Hex parsing accepts only digits and
 * uppercase A-F, and the pair parsers report bad input by returning 0 or null.
 */
using System;
using System.Text;
using Zenvofen.SelvaTec;

static class Str {
    /// <summary>
    /// Copies the UTF-8 bytes of s into b from index 0 and returns their count; b must have room
    /// for at least that many bytes.
    /// </summary>
    public static int StrToByte(ref byte[] b, string s) {
        int cnt = 0;
        cnt = Encoding.UTF8.GetByteCount(s);
        byte[] t = new byte[cnt];
        t = Encoding.UTF8.GetBytes(s);
        for(int j = 0; j < cnt; j++) {
            b[j] = t[j];
        }
        return cnt;
    }
    /// <summary>
    /// As above, but writes from b[StartIndex], so b needs StartIndex plus the returned count.
    /// </summary>
    public static int StrToByte(ref byte[] b, int StartIndex, string s) {
        int cnt = 0;
        cnt = Encoding.UTF8.GetByteCount(s);
        byte[] t = new byte[cnt];
        t = Encoding.UTF8.GetBytes(s);
        for(int j = 0; j < cnt; j++) {
            b[j + StartIndex] = t[j];
        }
        return cnt;
    }
    /// <summary>
    /// Returns null for null or empty text instead of an empty array, so callers must test for null
    /// before reading Length.
    /// </summary>
    public static byte[] StrToByte(string s) {
        if(s == null || s.Length == 0) {
            Tracex.x("xxxxxx ???? ");
            return null;
        }
        return Encoding.UTF8.GetBytes(s);
    }
    /// <summary>
    /// Decodes with the platform default encoding, not UTF-8, so bytes above 0x7F depend on the
    /// system setting.
    /// </summary>
    public static string ByteToStr(byte[] b, int len) {
        return Encoding.Default.GetString(b, 0, len);
    }
    /// <summary>
    /// endInd is exclusive; a span over 4096 bytes returns "" rather than decoding.
    /// </summary>
    public static string ByteToStr(byte[] b, int startInd, int endInd) {
        int len = endInd - startInd;
        if(len > (4 * 1024))
            return "";
        return Encoding.Default.GetString(b, startInd, len);
    }

    /// <summary>
    /// byte2d writes at most 4 bytes per input byte, so len_src * 4 always holds the readable dump.
    /// </summary>
    public static string ByteToStrD(byte[] b, int len_src) {
        int len = 0;
        byte[] dst = new byte[len_src * 4];
        len += hex2d(ref dst, len, b, 0, len_src);
        return Encoding.Default.GetString(dst, 0, len);
    }

    /// <summary>
    /// Writes the low 8 bits of ind as two uppercase hex digits between "read" and a carriage
    /// return; 0x3A gives "read3A\r", and 300 (0x12C) gives "read2C\r".
    /// </summary>
    public static string strdump_read(int ind) {
        byte symbol;
        byte[] b = new byte[2];
        symbol = (byte)((ind >> 4) & (0xf));
        if(symbol < 10) {
            b[0] = (byte)(symbol + 0x30);
        } else {
            b[0] = (byte)(symbol + 0x37);
        }
        symbol = (byte)(ind & (0xf));
        if(symbol < 10) {
            b[1] = (byte)(symbol + 0x30);
        } else {
            b[1] = (byte)(symbol + 0x37);
        }
        return "read" + Str.ByteToStr(b, 2) + "\r";
    }

    /// <summary>
    /// The 12-digit clock string is packed two digits per byte, so 59 seconds becomes 0x59, giving
    /// 6 bytes in dst.
    /// </summary>
    public static int GetTimeDg(ref byte[] dst) {
        string s = DateTime.Now.ToString("ssmmHHddMMyy");
        return Str2Hex1(ref dst, s, 0, 12);
    }
    /// <summary>
    /// Same 6 packed bytes as GetTimeDg, but returned in a new array.
    /// </summary>
    public static byte[] GetTimeProg() {
        string s = DateTime.Now.ToString("ssmmHHddMMyy");
        return Str2Hex2(s, 0, 12);
    }
    public static int GetTime(ref byte[] dst) {
        string s = DateTime.Now.ToString("HH:mm:ss.fff");
        dst = Encoding.UTF8.GetBytes(s);
        return Encoding.UTF8.GetByteCount(s);
    }
    public static string GetTime(string src) {
        return DateTime.Now.ToString(src);
    }
    public static string GetTime() {
        return DateTime.Now.ToString("HH:mm:ss");
    }

    /// <summary>
    /// Maps '0'-'9' to 0-9 and 'A'-'F' to 10-15; lowercase letters and everything else give 0xFF,
    /// which callers test as the error mark.
    /// </summary>
    public static byte char2bcd(byte bt) {
        byte bt2;
        int bt1 = (int)bt;
        if((bt1 >= 0x30) && (bt1 <= 0x39)) {
            bt2 = (byte)(bt1 - 0x30);
        } else if((bt1 >= 0x41) && (bt1 <= 0x46)) {
            bt2 = (byte)(bt1 - 0x37);
        } else {
            bt2 = 0xff;
        }
        return bt2;
    }
    /// <summary>
    /// Only the low nibble counts, so 0x3C gives 'C'.
    /// </summary>
    public static int bcd2char(int bt) {
        int ret;
        bt &= (0x0f);
        if(bt < 10) { ret = (bt + 0x30); } else { ret = (bt + 0x37); }
        return (byte)ret;
    }
    /// <summary>
    /// Reads src as pairs of hex characters, high nibble first, so "1F" gives 0x1F, and returns the
    /// bytes written. Any invalid character returns 0, though bytes already written stay in dst; an
    /// odd len_src reads one byte past the range.
    /// </summary>
    public static int Str2Hex(ref byte[] dst, byte[] src, int StartIndex, int len_src) {
        int symbol, bt;
        int len = 0;
        for(int j = StartIndex; j < (StartIndex + len_src); j += 2) {
            symbol = char2bcd(src[j]);
            if(symbol == 0xff) {
                return 0;
            }
            symbol = symbol << 4;
            bt = char2bcd(src[j + 1]);
            if(bt == 0xff) {
                return 0;
            }
            dst[len++] = (byte)(symbol + bt);
        }
        return len;
    }


    /// <summary>
    /// Fills dst[0..max-1] with the bits of the hex text, least significant bit of each byte first;
    /// "01" with max 8 sets dst[0]=1 and dst[1..7]=0. The text is cut to max/8*2 characters, and on
    /// invalid hex dst is left untouched.
    /// </summary>
    public static void Str2Bits(ref int[] dst, string s, int max) {
        int i;
        // Sized for UTF-8 expansion of the text before hex parsing.
        byte[] bb = new byte[s.Length * 4];
        byte[] be = new byte[s.Length];
        int len;
        int len1;
        int b1;
        int max_byte = (max / 8 * 2);
        if(s.Length > max_byte) {
            s = s.Substring(0, max_byte);
        }
        len1 = StrToByte(ref bb, s);
        if((len = Str2Hex(ref be, bb, 0, len1)) > 0) {
            for(int j = 0; j < len; j++) {
                b1 = be[j];
                for(int l = 0; l < 8; l++) {
                    i = (j * 8 + l);
                    if(i >= max) { break; }
                    if((b1 & (1 << l)) != 0) {
                        dst[i] = 1;
                    } else {
                        dst[i] = 0;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Like Str2Hex but parses a string; b is sized by character count, so s must encode to one
    /// UTF-8 byte per character.
    /// </summary>
    public static int Str2Hex1(ref byte[] dst, string s, int StartIndex, int len_src) {
        int symbol, bt;
        int len = 0;

        byte[] b = new byte[s.Length];
        StrToByte(ref b, s);
        for(int j = StartIndex; j < (StartIndex + len_src); j += 2) {
            symbol = char2bcd(b[j]);
            if(symbol == 0xff) {
                return 0;
            }
            symbol = symbol << 4;
            bt = char2bcd(b[j + 1]);
            if(bt == 0xff) {
                return 0;
            }
            dst[len++] = (byte)(symbol + bt);
        }
        return len;
    }
    /// <summary>
    /// Allocates len_src / 2 bytes and fills them from hex pairs; "0A1B" with len_src 4 gives
    /// {0x0A, 0x1B}.
    /// </summary>
    public static byte[] Str2Hex2(string s, int StartIndex, int len_src) { //возвращает null при ошибке
        int symbol, bt;
        int len = 0;
        byte[] dst = new byte[len_src / 2];
        byte[] b = new byte[s.Length];
        StrToByte(ref b, s);
        for(int j = StartIndex; j < (StartIndex + len_src); j += 2) {
            symbol = char2bcd(b[j]);
            if(symbol == 0xff) {
                return null;
            }
            symbol = symbol << 4;
            bt = char2bcd(b[j + 1]);
            if(bt == 0xff) {
                return null;
            }
            dst[len++] = (byte)(symbol + bt);
        }
        return dst;
    }

    /// <summary>
    /// Two uppercase hex characters per byte with no separators, so {0x0A, 0xFF} gives "0AFF".
    /// </summary>
    public static string Hex2Str(byte[] src, int offset_src, int len_src) {
        int j;
        int len = 0;
        byte[] dst = new byte[len_src * 2];

        for(j = 0; j < len_src; j++) {
            len += byte2hex(ref dst, len, src[j + offset_src]);
        }

        return ByteToStr(dst, len);
    }

    public static int byte2hex(ref byte[] dst, int st, byte b) //переводит 1 байт в строку
    {
        int len = 0;
        int bt = (b >> 4) & 0xf;
        int t;
        if(bt < 10) {
            t = bt + 0x30;

        } else {
            t = bt + 0x37;
        }
        dst[st + len++] = (byte)t;
        bt = b & 0xf;
        if(bt < 10) {
            t = bt + 0x30;
        } else {
            t = bt + 0x37;
        }
        dst[st + len++] = (byte)t;
        return len;
    }

    public static bool strncmp3(byte[] s1, byte[] s2, int len) {
        for(int j = 0; j < len; j++) {
            if(s1[j] != s2[j]) {
                return false;
            }
        }
        return true;
    }
    public static bool Strncmp(byte[] s1, string str2, int len) {
        int j;
        byte[] s2 = StrToByte(str2);
        if(s2 == null || s2.Length < len) {
            return false;
        }
        for(j = 0; j < len; j++) {
            if(s1[j] != s2[j]) {
                return false;
            }
        }
        return true;
    }
    public static void strncpy3(ref byte[] dst, byte[] src, int len) {
        for(int j = 0; j < len; j++) dst[j] = src[j];
    }
    public static int strncpy3(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len) {
        for(int j = 0; j < len; j++) dst[j + dst_ind] = src[j + src_ind];
        return len;
    }

    /// <summary>
    /// Bytes from 0x20 to 0x7F are copied unchanged; any other byte becomes four bytes, space, two
    /// hex digits, space, so 0x0D gives " 0D ".
    /// </summary>
    public static int byte2d(ref byte[] dst, int st, byte b) //переводит 1 байт в строку
    {
        int len = 0;
        if((b < 0x20) || (b > 0x7F)) {
            dst[st + len++] = 0x20;

            int bt = (b >> 4) & 0xf;
            int t;
            if(bt < 10) {
                t = bt + 0x30;

            } else {
                t = bt + 0x37;
            }
            dst[st + len++] = (byte)t;
            bt = b & 0xf;
            if(bt < 10) {
                t = bt + 0x30;
            } else {
                t = bt + 0x37;
            }
            dst[st + len++] = (byte)t;
            dst[st + len++] = 0x20;
        } else {
            dst[st + len++] = b;
        }
        return len;
    }
    /// <summary>
    /// Always writes space and two hex digits, so 0x0D gives " 0D" and the return is 3.
    /// </summary>
    public static int byte2hexdd(ref byte[] dst, int st, byte b) //переводит 1 байт в строку
    {
        int len = 0;

        dst[st + len++] = 0x20;

        int bt = (b >> 4) & 0xf;
        int t;
        if(bt < 10) {
            t = bt + 0x30;

        } else {
            t = bt + 0x37;
        }
        dst[st + len++] = (byte)t;
        bt = b & 0xf;
        if(bt < 10) {
            t = bt + 0x30;
        } else {
            t = bt + 0x37;
        }
        dst[st + len++] = (byte)t;
        return len;
    }
    /// <summary>
    /// Renders through a temporary buffer 8 bytes per source byte, then copies the result to dst at
    /// dst_ind; dst needs up to 4 bytes per source byte.
    /// </summary>
    public static int hex2d(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src) {
        int j;
        int len = 0;
        byte[] b = new byte[len_src * 8];
        for(j = src_ind; j < (src_ind + len_src); j++) { len += byte2d(ref b, len, src[j]); }
        for(j = 0; j < len; j++) dst[j + dst_ind] = b[j];
        return len;
    }

    /// <summary>
    /// Returns the value of the two hex characters at StartIndex, or 0 on a bad character, so an
    /// input of "00" cannot be told apart from an error.
    /// </summary>
    public static int Char2Hex(byte[] src, int StartIndex) {
        int symbol, bt;
        symbol = char2bcd(src[StartIndex]);
        if(symbol == 0xff) {
            return 0;
        }
        symbol = symbol << 4;
        bt = char2bcd(src[StartIndex + 1]);
        if(bt == 0xff) {
            return 0;
        }
        return (symbol + bt);
    }


    /// <summary>
    /// Same output as byte2hexdd, built with bcd2char.
    /// </summary>
    public static int byte2HexStr(ref byte[] dst, int ind_dst, byte src) {
        dst[ind_dst++] = 0x20;
        int j = bcd2char(src >> 4);
        dst[ind_dst++] = (byte)j;
        j = bcd2char(src & 0xf);
        dst[ind_dst++] = (byte)j;

        return 3;
    }

    /// <summary>
    /// XOR of the first len bytes, starting from 0; with exactly one byte it starts from 0xFF, so
    /// {0x12} gives 0xED. len 0 gives 0.
    /// </summary>
    public static byte xor(byte[] buf, int len) {
        byte bb = 0;
        if(len == 1) bb = 0xff;
        for(int j = 0; j < len; j++) {
            bb ^= buf[j];
        }
        return bb;
    }

    static int Is_dec_symbol(int c) {
        if((c < 0x30) || (c > 0x39)) {
            return 0xff;
        }
        return (c - 0x30);
    }


    /// <summary>
    /// Skips up to two leading spaces, then reads decimal digits until the first other byte, so "
    /// 42x" gives 42; the skipped spaces reduce len.
    /// </summary>
    public static int Str2Int(byte[] buf, int offset, int len) {
        int ret = 0, n;

        if(buf[offset] == 0x20) {
            offset++;
            len--;
            if(buf[offset] == 0x20) {
                offset++;
                len--;
            }
        }
        for(int j = 0; j < len; j++) {
            n = Is_dec_symbol(buf[j + offset]);
            if(n == 0xff) {
                break;
            }
            ret = ret * 10 + n;

        }
        return ret;
    }

    /// <summary>
    /// Any text that Convert.ToInt32 rejects gives 0, as does null.
    /// </summary>
    public static int StrToInt(string s) {
        int ret = 0;
        try { ret = Convert.ToInt32(s); } catch { }
        return ret;
    }
    //-------
    public static ushort XModemByteCRC16(ushort crc, byte data) {
        ushort void_t;
        ushort bt = (ushort)(data << 8);
        crc ^= bt;
        for(int j = 0; j < 8; j++) {

            if((crc & 0x8000) != 0) void_t = 0xffff;
            else void_t = 0x0000;
            crc = (ushort)((crc << 1) ^ (0x1021 & void_t));
        }

        return crc;
    }

    /// <summary>
    /// Folds size bytes from buf[offset] into the running crc, so a buffer can be checked in pieces
    /// by passing each result back in; the caller supplies the initial value.
    /// </summary>
    public static ushort XModemCRC(ushort crc, byte[] buf, int offset, ushort size) {
        for(ushort j = 0; j < size; j++) {
            crc = XModemByteCRC16(crc, buf[j + offset]);
        }

        return crc;
    }
    public static string AddTime() {
        return (DateTime.Now.ToString("HH:mm:ss.fff"));
    }

    public static string GetDateTime() {
        return (DateTime.Now.ToString("yy/MM/dd-HH:mm:ss"));
    }
}
