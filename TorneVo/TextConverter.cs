/*
 * Offers byte and text conversions for the device protocol: copying UTF-8 strings into byte
 * buffers and back, and parsing and formatting two-digit uppercase hex. It also builds readable
 * dumps where bytes become " HH " or " 0xHH " groups, plus an XOR checksum, CRC-16 and decimal
 * parsing. Writers take a destination array and start index and return the number of bytes
 * written, so calls can be chained by adding the result to the running index.
 */
using System;
using System.Text;
using System.Windows.Forms;

// functions for string into
static class TextConverter
{
    /// <summary>
    /// The caller's buffer must hold all UTF-8 bytes. A non-ASCII character takes more than one
    /// byte, so the returned count can exceed s.Length.
    /// </summary>
    public static int StrToByte(ref byte[] b, string s)
    {
        int len = 0;
        len = System.Text.Encoding.UTF8.GetByteCount(s);
        byte[] mybuff = new byte[len];

        mybuff = System.Text.Encoding.UTF8.GetBytes(s);
        for (int i = 0; i < len; i++)
            b[i] = mybuff[i];
        return len;
    }

    public static int StrToByte(ref byte[] b, int StartIndex, string s)
    {
        int len = 0;
        len = System.Text.Encoding.UTF8.GetByteCount(s);
        byte[] mybuff = new byte[len];

        mybuff = System.Text.Encoding.UTF8.GetBytes(s);
        for (int i = 0; i < len; i++)
            b[i+StartIndex] = mybuff[i];
        return len;
    }

    /// <summary>
    /// Decodes with Encoding.Default rather than the UTF-8 that StrToByte uses, so non-ASCII text
    /// round-trips only where the default encoding is UTF-8.
    /// </summary>
    public static string ByteToStr(byte[] b, int len)
    {
        string str = System.Text.Encoding.Default.GetString(b, 0, len);
        return str;
    }

    public static string ByteToStrD(byte[] b, int len_src)
    {
        // len_src * 4 suffices because byte2d emits at most 4 bytes per input byte.
        byte[] buf = new byte[len_src * 4];
        int len = 0;
        len += hex2d(ref buf, len, b, 0, len_src);
        string str = System.Text.Encoding.Default.GetString(buf, 0, len);
        return str;
    }

    public static string ByteToStrHex(byte[] b, int len_src)
    {
        // byte2hexd emits exactly 6 bytes per input byte, so len_src * 6 is exact.
        byte[] buf = new byte[len_src * 6];
        int len = 0;

        len += TextConverter.hex2hexd(ref buf, len, b, 0, len_src);
        string str = TextConverter.ByteToStr(buf, len);
        return str;
    }

    public static string strdump_read(int ind)
    {
        string str;
        byte b;
        byte[] tmp = new byte[2];
        // Only the low 8 bits of ind are used: 26 gives "read1A\r", and 0x1A1 gives "readA1\r".
        b = (byte)((ind >> 4) & 0x0F);
        if (b < 10)
            tmp[0] = (byte)(b + '0');
        else
            tmp[0] = (byte)(b + 'A' - 10);
        b = (byte)((ind >> 0) & 0x0F);
        if (b < 10)
            tmp[1] = (byte)(b + '0');
        else
            tmp[1] = (byte)(b + 'A' - 10);

        str = "read" + ByteToStr(tmp, 2) + "\r";
        return str;
    }

    public static int GetTime(ref byte[] dst)
    {
        string fulldata = System.DateTime.Now.ToString("HH:mm:ss.fff");
        // Replaces the caller's array with a new one, so the returned length equals dst.Length.
        dst = System.Text.Encoding.UTF8.GetBytes(fulldata);
        int len = System.Text.Encoding.UTF8.GetByteCount(fulldata);
        return len;
    }

    public static string GetTime(string src)
    {
        string res = System.DateTime.Now.ToString(src);
        return res;
    }

    public static string GetTime()
    {
        string res = System.DateTime.Now.ToString("HH:mm:ss");
        return res;
    }


    // p - string
    public static byte char2bcd(byte bt)
    {
        byte ch_res;
        int bt1 = (int)bt;
        // Only uppercase A–F count. A lowercase hex digit yields 0xff like any other invalid
        // character.
        if (bt1 >= '0' && bt1 <= '9')
            ch_res = (byte)(bt1 - '0');
        else if (bt1 >= 'A' && bt1 <= 'F')
            ch_res = (byte)(bt1 - 'A' + 10);
        else
            ch_res = 0xff;
        return ch_res;
    }

    public static int bcd2char(int bt)
    {
        int bcd;
        int ch_st;
        byte ch_res;
        // Only the low nibble is used: 0x3B gives 'B'.
        bcd = bt & 0x0F;
        if (bcd < 10)
            ch_st = bcd + '0';
        else
            ch_st = bcd + 'A' - 10;
        ch_res = (byte)ch_st;
        return ch_res;
    }

    public static int Str2Hex(ref byte[] dst, byte[] src, int StartIndex, int len_src)
    {
        int ch1, ch2;
        int ind_src;
        int ind_dst = 0;
        // Each pair of characters forms one byte, e.g. "1F" gives 0x1F. An invalid character
        // returns 0 even when earlier bytes were already written to dst.
        for (ind_src = StartIndex; ind_src < StartIndex + len_src; ind_src += 2)
        {
            ch1 = char2bcd(src[ind_src]);
            if (ch1 == 0xff) return 0;
            ch1 <<= 4;

            ch2 = char2bcd(src[ind_src + 1]);
            if (ch2 == 0xff) return 0;
            dst[ind_dst++] = (byte)(ch1 + ch2);
        }
        return ind_dst;
    }

    public static int Str2HexSp(ref byte[] dst, byte[] src, int StartIndex, int len_src)
    {
        int ch1, ch2;
        int ind_src;
        int ind_dst = 0;
        // Stride 3 skips one separator after each pair: "1F 2A" with len_src 5 reads indexes 0 and
        // 3 and returns 2.
        for (ind_src = StartIndex; ind_src < StartIndex + len_src; ind_src += 3)
        {
            ch1 = char2bcd(src[ind_src]);
            if (ch1 == 0xff) return 0;
            ch1 <<= 4;

            ch2 = char2bcd(src[ind_src + 1]);
            if (ch2 == 0xff) return 0;
            dst[ind_dst++] = (byte)(ch1 + ch2);
        }
        return ind_dst;
    }

    public static bool BytesEqual(byte[] s1, byte[] s2, int len)
    {
        for (int i = 0; i < len; i++)
        {
            if (s1[i] != s2[i]) return false;
        }
        return true;
    }

    public static void strncpy3(ref byte[] dst, byte[] src, int len)
    {
        for (int i = 0; i < len; i++)
        {
            dst[i] = src[i];
        }
    }

    public static int strncpy3(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len)
    {
        for (int i = 0; i < len; i++)
        {
            dst[i + dst_ind] = src[i + src_ind];
        }
        return len;
    }

    // декодирование одного байта src[] в dst[] по адресу st
    // в строку ' hex ' с обрамляющими неалфавитно
    // цифровыми символами. 
    public static int byte2d(ref byte[] dst, int st, byte b)
    {
        int ind_dst = 0;
        // 0x20–0x7F are copied as one byte. Any other byte becomes 4 bytes, e.g. 0x0D gives " 0D
        // ".
        if(b < 0x20 || b > 127)
        // if byte is special character place byte into []
        {        
            dst[st + ind_dst++] = (byte)' ';
            int tmp = (b >> 4) & 0x0F;
            int tmp1;
            if (tmp < 10)
                tmp1 = tmp + '0';
            else
                tmp1 = tmp + 'A' - 10;
            dst[st + ind_dst++] = (byte)(tmp1);

            tmp = (b >> 0) & 0x0F;
            if (tmp < 10)
                tmp1 = tmp + '0';
            else
                tmp1 = tmp + 'A' - 10;
            dst[st + ind_dst++] = (byte)(tmp1);

            dst[st + ind_dst++] = (byte)' ';
        }
        else // if byte is alphabet or digit
            dst[st + ind_dst++] = b;
        return ind_dst; // next free position
    }

    public static int byte2hexd(ref byte[] dst, int st, byte b)
    {
        int ind_dst = 0;

        // Always writes 6 bytes, e.g. 0x0A gives " 0x0A ".
        dst[st + ind_dst++] = (byte)' ';
        dst[st + ind_dst++] = (byte)'0';
        dst[st + ind_dst++] = (byte)'x';
            int tmp = (b >> 4) & 0x0F;
            if (tmp < 10)
                tmp += '0';
            else
                tmp += 'A' - 10;
            dst[st + ind_dst++] = (byte)(tmp);

            tmp = (b >> 0) & 0x0F;
            if (tmp < 10)
                tmp += '0';
            else
                tmp += 'A' - 10;
            dst[st + ind_dst++] = (byte)(tmp);

            dst[st + ind_dst++] = (byte)' ';
        return ind_dst; // next free position
    }

    public static int hex2hexd(ref byte[] dst, byte[] src, int len_src)
    {
        int i;
        int ind_dst = 0;
        for (i = 0; i < len_src; i++)
        {
            ind_dst += byte2hexd(ref dst, ind_dst, src[i]);
        }
        return ind_dst;
    }

    public static int hex2hexd(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src)
    {
        int i;
        int ind_dst = 0;
        // Builds into a temporary buffer first, then copies the result to dst at dst_ind.
        byte[] buf = new byte[len_src * 8];
        for (i = src_ind; i < src_ind + len_src; i++)
        {
            ind_dst += byte2hexd(ref buf, ind_dst, src[i]);
        }
        for (i = 0; i < ind_dst; i++)
        {
            dst[i + dst_ind] = buf[i];
        }
        return ind_dst;
    }


    public static int hex2d(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src)
    {
        int i;
        int ind_dst = 0;
        byte[] buf = new byte[len_src*8];
        for (i = src_ind; i < src_ind + len_src; i++)
        {
            ind_dst += byte2d(ref buf, ind_dst, src[i]);
        }
        for (i = 0; i < ind_dst; i++)
        {
            dst[i + dst_ind] = buf[i];
        }
        return ind_dst;
    }

    public static int Char2Hex(byte[] src, int StartIndex)
    {
        int ch1, ch2;
        ch1 = char2bcd(src[StartIndex]);
        // An invalid digit and the text "00" both return 0, so the result alone cannot tell them
        // apart.
        if (ch1 == 0xff) return 0;
        ch1 <<= 4;

        ch2 = char2bcd(src[StartIndex + 1]);
        if (ch2 == 0xff) return 0;
        int res = ch1 + ch2;
        return res;
    }



    public static int byte2HexStr(ref byte[] dst, int ind_dst, byte src)
    {
        // Always writes 3 bytes, a space followed by two uppercase hex digits.
        dst[ind_dst++] = (byte)' ';
        int data = TextConverter.bcd2char(src >> 4);
        dst[ind_dst++] = (byte)(data);
        data = TextConverter.bcd2char(src & 0x0F);
        dst[ind_dst++] = (byte)(data); 
        return 3;
    }

    public static byte Checksum(byte[] buf, int len)
    {
        byte res = 0x00;
        // The XOR starts from 0xFF only for a single byte: 0x12 gives 0xED, while two or more
        // bytes start from 0, and len 0 returns 0.
        if (len == 1)
            res = 0xff;
        for (int i = 0; i < len; i++)
            res ^= buf[i];
        return res;
    }

    private static int Is_dec_symbol(int c)
    {
        if (c < 0x30 || c > 0x39) return 255;
        return c - 0x30;
    }

    public static int Str2Int(byte[] buf, int offset, int len)
    {
        int res = 0;

        // Skips at most two leading spaces, shortening len by one for each.
        if (buf[offset] == ' ')
        {
            offset++;
            len--;
            if (buf[offset] == ' ')
            {
                offset++;
                len--;
            }
        }
        int offset_end = 0;
        int tmp;
        // Stops at the first non-digit, so " 42x" with len 4 yields 42. A sign is not recognised.
        for (; offset_end < len; offset_end++)
        {
            tmp = Is_dec_symbol(buf[(int)offset_end + offset]);
            if (tmp == 255)
                break;

            res = res * 10 + tmp;
        }
        return res;
    }

    // CRC-16 XMODEM (полином 0x1021) по size байтам buf с offset
    public static ushort XModemCRC(ushort crc, byte[] buf, int offset, int size)
    {
        // Passing the previous result as crc lets a CRC be continued over several chunks.
        for (int i = offset; i < offset + size; i++)
        {
            crc ^= (ushort)(buf[i] << 8);
            for (int j = 0; j < 8; j++)
            {
                if ((crc & 0x8000) != 0) crc = (ushort)((crc << 1) ^ 0x1021);
                else crc <<= 1;
            }
        }
        return crc;
    }

    public static int StrToInt(string s)
    {
        int i = 0;
        try
        {
            // Any conversion failure leaves 0, so the input "0" and unparsable text give the same
            // result.
            i = Convert.ToInt32(s);
        }
        catch { }
        return i;
    }
}
