/*
 * Static helpers for the converters: they turn strings into byte arrays and back in the platform
 * default encoding, and read zero-terminated text. They also copy byte ranges and format or parse
 * uppercase hexadecimal. strhex2byte is built from StrToByte plus hex2byte, and the hex writers
 * share the same nibble-to-character rule. Most helpers write into caller-supplied arrays at given
 * offsets, so those arrays must be large enough for the bytes written.
 */
using System;
using System.Text;

static class Str
{
    /// <summary>
    /// Copies the encoded bytes of s to the start of b and returns their count; b must hold at
    /// least that many.
    /// </summary>
    public static int StrToByte(ref byte[] b, string s)
    {
        int i = 0;
        i = Encoding.Default.GetByteCount(s);
        byte[] tmp = new byte[i];
        tmp = Encoding.Default.GetBytes(s);
        for (int k = 0; k < i; k++)
            b[k] = tmp[k];

        return i;
    }
    public static int StrToByte(ref byte[] b, int StartIndex, string s)
    {
        int i = 0;
        i = Encoding.Default.GetByteCount(s);
        byte[] tmp = new byte[i];
        tmp = Encoding.Default.GetBytes(s);
        for (int k = 0; k < i; k++)
            b[k + StartIndex] = tmp[k];

        return i;
    }
    /// <summary>
    /// Copies at most maxLen encoded bytes and stops at a zero byte. It returns the capped count
    /// even when a zero byte ended the copy earlier.
    /// </summary>
    public static int StrToByteB(ref byte[] b, int StartIndex, int maxLen, string s)
    {
        int i = 0;
        i = Encoding.Default.GetByteCount(s);
        byte[] tmp = new byte[i];
        tmp = Encoding.Default.GetBytes(s);
        if (i >= maxLen) i = maxLen;
        for (int k = 0; k < i; k++)
        {
            if (tmp[k] == '\0') break;
            b[k + StartIndex] = tmp[k];
        }
        return i;
    }

    public static string ByteToStr(byte[] b, int len)
    {
        string s = Encoding.Default.GetString(b, 0, len);
        return s;
    }

    /// <summary>
    /// Treats the range as a zero-terminated string: bytes up to the first zero, or up to len_src
    /// bytes, are decoded. So {0x41, 0x42, 0, 0x43} with len_src 4 gives "AB".
    /// </summary>
    public static string ByteToStrB(byte[] b, int offset, int len_src)
    {
        byte[] bb = new byte[len_src];
        int i;
        int iii = 0;
        int cc;
        string ss;
        for (i = 0; i < len_src; i++)
        {
            cc = b[i + offset];
            if (cc == 0)
            {
                break;
            }
            else
            {
                bb[iii++] = (byte)cc;
            }
        }
        ss = Encoding.Default.GetString(bb, 0, iii);
        return ss;
    }

    /// <summary>
    /// Formats only the low 8 bits of ind as two uppercase hex digits. Adding 0x37 maps 10..15 to
    /// 'A'..'F', so ind = 0x1A gives "read1A" followed by a carriage return.
    /// </summary>
    public static string strdump_read(int ind)
    {
        string s;
        byte hex;
        byte[] hexs = new byte[2];

        hex = (byte)(ind >> 4 & 0x0F);
        if (hex < 10)
            hexs[0] = (byte)(hex + 0x30);
        else
            hexs[0] = (byte)(hex + 0x37);

        hex = (byte)(ind & 0x000F);
        if (hex < 10)
            hexs[1] = (byte)(hex + 0x30);
        else
            hexs[1] = (byte)(hex + 0x37);

        s = "read" + ByteToStr(hexs, 2) + "\r"; // читать стату по адресу


        return s;
    }

    /// <summary>
    /// Replaces dst with a new array holding the current time as HH:mm:ss.fff, which is 12 bytes,
    /// and returns that count.
    /// </summary>
    public static int GetTime(ref byte[] dst)
    {
        string s = DateTime.Now.ToString("HH:mm:ss.fff");
        dst = Encoding.Default.GetBytes(s);
        int sz = Encoding.Default.GetByteCount(s);   // 12
        return sz;
    }

    /// <summary>
    /// Accepts only '0'-'9' and uppercase 'A'-'F'; lowercase letters and any other byte give 0xff,
    /// which Str2Hex treats as an error.
    /// </summary>
    public static byte char2bcd(byte bt)
    {
        int tempInt = bt;
        byte ret;
        if ((tempInt >= '0') && (tempInt <= '9'))
            ret = (byte)(tempInt - '0');
        else if ((tempInt >= 'A') && (tempInt <= 'F'))
            ret = (byte)(tempInt - 'A' + 10);
        else
            ret = 0xff;

        return ret;
    }
    /// <summary>
    /// Reads two-digit hex values spaced three characters apart, so "1A 2B" gives 0x1A, 0x2B, and
    /// returns the number written. Any invalid digit makes it return 0, although earlier bytes are
    /// already stored in dst.
    /// </summary>
    public static int Str2Hex(ref byte[] dst, byte[] src, int StartIndex, int len_src)
    {
        int v1, v2;
        int len_dst = 0;
        int i;
        for (i = StartIndex; i < StartIndex + len_src; i += 3)
        {
            v1 = char2bcd(src[i]);
            if (v1 == 0xff)
                return 0;

            v1 = (v1 << 4);
            v2 = char2bcd(src[i + 1]);

            if (v2 == 0xff)
                return 0;
            dst[len_dst++] = (byte)(v1 + v2);
        }
        return len_dst;
    }

    /// <summary>
    /// Compares only the first len bytes; both arrays must be at least that long.
    /// </summary>
    public static bool CompareBytes(byte[] s1, byte[] s2, int len)
    {
        for (int i = 0; i < len; ++i)
        {
            if (s1[i] != s2[i])
                return false;
        }
        return true;
    }

    public static void strncpy3(ref byte[] dst, byte[] src, int len)
    {
        for (int i = 0; i < len; ++i)
        {
            dst[i] = src[i];
        }
    }
    /// <summary>
    /// Copies len bytes from src at src_ind to dst at dst_ind and returns len; Dump6 uses it to
    /// move ranges between block buffers.
    /// </summary>
    public static int strncpy3(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len)
    {
        for (int i = 0; i < len; ++i)
        {
            dst[i + dst_ind] = src[i + src_ind];
        }
        return len;
    }


    /// <summary>
    /// Writes six bytes: a space, "0x", two uppercase digits and a space, so 0x3C becomes " 0x3C ".
    /// Adding '7' (0x37) maps 10..15 to 'A'..'F'.
    /// </summary>
    public static int byte2hexd(ref byte[] dst, int st, byte b)
    {
        int cc = 0;
        int i1;
        dst[st + cc++] = 0x20;
        dst[st + cc++] = (byte)'0';
        dst[st + cc++] = (byte)'x';
        i1 = (int)(b >> 4 & 0x0F);
        if (i1 < 10)
            dst[st + cc++] = (byte)(i1 + '0');
        else
            dst[st + cc++] = (byte)(i1 + '7');
        
        i1 = (int)(b & 0x0F);
        if (i1 < 10)
            dst[st + cc++] = (byte)(i1 + '0');
        else
            dst[st + cc++] = (byte)(i1 + '7');
        dst[st + cc++] = 0x20;
        return cc;
    }
    /// <summary>
    /// Writes six characters per source byte from the start of dst and returns 6 * len_src.
    /// </summary>
    public static int hex2hexd(ref byte[] dst, byte[] src, int len_src)
    {
        int i;
        int cc = 0;

        for (i = 0; i < len_src; i++)
        {
            cc += byte2hexd(ref dst, cc, src[i]);
        }
        return cc;
    }
    /// <summary>
    /// Builds the text in a scratch buffer, where the 6 bytes per input fit in the 8 allocated,
    /// then copies it to dst at dst_ind.
    /// </summary>
    public static int hex2hexd(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src)
    {
        int i;
        int cc = 0;
        byte[] tmp = new byte[len_src * 8];

        for (i = src_ind; i < src_ind + len_src; i++)
        {
            cc += byte2hexd(ref tmp, cc, src[i]);
        }
        for (i = 0; i < cc; i++)
            dst[i + dst_ind] = tmp[i];
        return cc;
    }

    public static int byte2hex(ref byte[] dst, int st, byte b)
    {
        int cc = 0;
        int i1;
        i1 = (int)(b >> 4 & 0x0F);
        if (i1 < 10)
            dst[st + cc++] = (byte)(i1 + '0');
        else
            dst[st + cc++] = (byte)(i1 + '7');

        i1 = (int)(b & 0x0F);
        if (i1 < 10)
            dst[st + cc++] = (byte)(i1 + '0');
        else
            dst[st + cc++] = (byte)(i1 + '7');
        return cc;
    }
    /// <summary>
    /// Parses the two characters at st as one byte. A non-hex character sets err to 1 and returns
    /// 0xFF, so callers must check err rather than the value.
    /// </summary>
    public static byte hex2byte(byte[] b1, int st, ref int err)
    {
        int i, k1;
        err = 0;
        byte b = b1[st];
        if ((b >= '0') && (b <= '9'))
            i = (byte)(b - (byte)'0');
        else if ((b >= 'A') && (b <= 'F'))
            i = (byte)(b - (byte)'A' + 10);
        else
        {
            i = 0xFF;
            err = 1;
            return (byte)i;
        }
        k1 = i << 4;
        b = b1[st + 1];
        if ((b >= '0') && (b <= '9'))
            i = (byte)(b - (byte)'0');
        else if ((b >= 'A') && (b <= 'F'))
            i = (byte)(b - (byte)'A' + 10);
        else
        {
            i = 0xFF;
            err = 1;
            return (byte)i;
        }
        k1 += i;

        b = (byte)k1;
        return b;
    }
    /// <summary>
    /// Produces two digits per byte without separators, so {0x0F, 0xA0} gives "0FA0".
    /// </summary>
    public static string byte2strhex(byte[] src, int len_src)
    {
        int i;
        int cc = 0;

        byte[] tmp = new byte[len_src * 2];
        for (i = 0; i < len_src; i++)
        {
            cc += byte2hex(ref tmp, cc, src[i]);
        }

        string s;
        s = ByteToStr(tmp, cc);
        return s;
    }
    /// <summary>
    /// Encodes s into a scratch buffer, then converts each pair of characters. An odd final
    /// character is ignored, so "ABC" gives {0xAB}, and any invalid pair makes it return null.
    /// </summary>
    public static byte[] strhex2byte(string s)
    {
        int len = s.Length;
        byte[] bb = new byte[len * 8];
        byte b;
        int err = 0;
        len = StrToByte(ref bb, s);
        byte[] outb = new byte[len / 2];
        for (int i = 0; i < (len / 2); i++)
        {
            b = hex2byte(bb, (i * 2), ref err);
            if (err > 0)
            {
                return null;
            }
            outb[i] = b;
        }
        return outb;
    }

    /// <summary>
    /// Keeps the leading run of uppercase hex characters, up to 8, and replaces input shorter than
    /// 4 bytes with "1111". So "12G4" gives "12", "0123456789" gives "01234567", and "abcd" gives
    /// an empty string.
    /// </summary>
    public static string CheckNobj(string src)
    {
        string ret_s;
        int len = Encoding.Default.GetByteCount(src);
        if (len < 4)
        {
            src = "1111";
            len = 4;
        }
        byte[] bbb = new byte[len];
        byte[] bout = new byte[8];
        byte b;
        int oi = 0;
        bbb = Encoding.Default.GetBytes(src);

        for (int j = 0; j < len; j++)
        {
            b = bbb[j];
            if ((b >= '0') && (b <= '9'))
            {
            }
            else if ((b >= 'A') && (b <= 'F'))
            {
            }
            else
                break;

            bout[oi++] = b;
            if (oi >= 8)
                break;
        }
        ret_s = Encoding.Default.GetString(bout, 0, oi);
        return ret_s;
    }
}
