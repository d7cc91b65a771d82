/*
 * Byte and text helpers for a serial protocol: string and buffer conversion, a read command with a
 * two-digit hex index, a time stamp, ASCII hex parsing, buffer compare and copy, and an XOR
 * checksum. StrToByte, Str2Hex and strncpy3 write into arrays the caller allocates and check no
 * bounds.
 */
using System;
using System.Text;

static class ByteStringUtil
{
    //---StrToByte-------------
    public static int StrToByte(ref byte[] b, string s)
    {
        int len = 0;
        
        len = Encoding.UTF8.GetByteCount(s);
        byte[] b2 = new byte[len];
        b2 = Encoding.UTF8.GetBytes(s);
        // b must already hold the full UTF-8 length; Cyrillic letters take two bytes each, so the
        // count can exceed s.Length.
        for (int i = 0; i < len; i++) b[i] = b2[i];
        return len;
    }
    //---byteTostr---------
    public static string ByteToStr(byte[] b, int len)
    {
        string s;
        s = System.Text.Encoding.Default.GetString(b, 0, len);
        return s;
    }
    //---string for make command---
    public static string strdump_read(int ind)
    {
        string s;
        byte b;
        byte[] bb = new byte[2];
        // Each nibble becomes an uppercase hex digit: 0-9 add 48 ('0') and 10-15 add 55 ('A' is
        // 65). Only the low byte of ind is used, so 0x1A3 gives "readA3" plus CR.
        b = (byte)((ind >> 4) & 15);
        if (b < 10)
            bb[0] = (byte)(b + 48);
        else
            bb[0] = (byte)(b + 55);

        b = (byte)(ind & 15);
        if (b < 10)
            bb[1] = (byte)(b + 48);
        else
            bb[1] = (byte)(b + 55);

        s = "read";
        s = s + ByteToStr(bb, 2);
        s = s + '\r';
        return s;
    }
    //---get time nms in byte buffer---
    public static int GetTime(ref byte[] dst)
    {
        string s;
        int n;

        s = DateTime.Now.ToString("HH:mm:ss.fff");
        // dst is replaced by a new array, which is why it is passed by ref.
        dst = Encoding.UTF8.GetBytes(s);
        n = Encoding.UTF8.GetByteCount(s);
        return n;
    }
    //---hhx file ascii to bin---
    public static byte char2bcd(byte bt)
    {
        int i = bt;
        byte bt1;
        // Only '0'-'9' and uppercase 'A'-'F' are accepted; lowercase letters and any other byte
        // return 0xFF as the invalid marker.
        if (i >= 48 & i <= 57)   bt1 = (byte)(i - 48);
        else
            if (i >= 65 & i <= 70) bt1 = (byte)(i - 55);
        else
            bt1 = 0xff;
        return bt1;
    }
    //-------------------------
    public static int Str2Hex(ref byte[] dst, byte[] src, int StartIndex, int len_src)
    {
        int bcd;
        int bcd2;
        int i, j;
        j = 0;
        // Steps by 3 for two hex digits plus one separator per byte, so "1A 2B" with len_src 5
        // yields 0x1A, 0x2B and returns 2. A bad digit returns 0 after earlier bytes were already
        // written.
        for (i = StartIndex; i < (StartIndex + len_src); i += 3)
        {
            bcd = ByteStringUtil.char2bcd(src[i]);
            if (bcd == 0xff) return 0;
            bcd <<= 4;
            bcd2 = ByteStringUtil.char2bcd(src[i + 1]);
            if (bcd2 == 0xff) return 0;
            dst[j++] = (byte)(bcd + bcd2);
        }
        return j;
    }
    //===========================
    public static int Char2Hex(byte[] src, int StartIndex)
    {
        int sumb;
        int bcd = ByteStringUtil.char2bcd(src[StartIndex]);
        // The text "00" also gives 0, so callers cannot tell it from an invalid digit.
        if (bcd == 0xff) return 0;
        bcd <<= 4;
        int bcd2 = ByteStringUtil.char2bcd(src[StartIndex+1]);
        if (bcd2 == 0xff) return 0;
        else sumb = bcd + bcd2;
        return sumb;
    }
    //---------------
    public static bool BytesEqual(byte[] s1, byte[] s2, int len)
    {
        for (int i = 0; i < len; i++)
        {
            if (s1[i] != s2[i]) return false;
        }
        return true;
    }
    //------------
    public static void strncpy3(ref byte[] dst, byte[] src, int len)
    {
        for (int i = 0; i < len; i++)
        {
            dst[i] = src[i];
        }
    }
    //-----------------
    public static byte XorChecksum(byte[] buf, int len)
    {
        byte bResult=0;

        // A single byte is XORed with 0xFF, so 0x12 gives 0xED. Longer input gives the plain XOR:
        // {0x12, 0x34} gives 0x26, and len 0 gives 0.
        if (len == 1) bResult = 0xff;
        for (int i = 0; i < len; i++)
        {
            bResult = (byte)(bResult ^ buf[i]);
        }
        return bResult;
    }
}
