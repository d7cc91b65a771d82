/*
 * Converts between strings, raw bytes and uppercase ASCII hex digits, and computes XOR and 16-bit
 * CRC checksums over byte buffers. Every text conversion except the single-argument StrToByte uses
 * Encoding.Default; that overload uses UTF-8. Most copy helpers write into a caller-supplied array
 * at an offset without growing it or checking bounds, so the caller must size it. Hex parsing
 * reports bad input in different ways: hex2byte sets an error flag, Char2Hex and Str2Hex return 0,
 * and strhex2byte either returns null or writes 0 for the bad pair.
 */
using System;
using System.Text;

static class str
{
    
    /// <summary>
    /// Copies the encoded bytes of s into the start of b and returns how many were written; b must
    /// already hold at least that many bytes.
    /// </summary>
    public static int StrToByte(ref byte[] b, String s)
    {
        int n_ret = 0;
        n_ret = Encoding.Default.GetByteCount(s);
        byte[] ub = new byte[n_ret];
        ub = Encoding.Default.GetBytes(s);
         for (int i = 0; i < n_ret; i++)
        {
            b[i] = ub[i];
        }
         return n_ret;
    }
     public static int StrToByte(ref byte[] b , int StartIndex , String s)
     {
        
        int n_ret = 0;
        n_ret = Encoding.Default.GetByteCount(s);
        byte[] ub = new byte[n_ret];
        ub = Encoding.Default.GetBytes(s);
        for (int i = 0; i < n_ret; i++)
            {
                b[i+StartIndex] = ub[i];
            }
        return n_ret;
     }
    
    public static byte[] StrToByte(String s)
    {
        return Encoding.UTF8.GetBytes(s);
    }

    /// <summary>
    /// Writes at most maxLen bytes and stops early at a zero byte. The return value is the clipped
    /// count even when the loop stops at a zero byte.
    /// </summary>
    public static int StrToByteB(ref byte[] b, int StartIndex , int maxLen, String s)
    {
        int n_ret = 0;
        n_ret = Encoding.Default.GetByteCount(s);
        byte[] ub = new byte[n_ret];
        ub = Encoding.Default.GetBytes(s);
        
        if(n_ret >= maxLen )
            n_ret = maxLen; 
        
        for (int i = 0; i < n_ret; i++)
        {
            if (ub[i] == 0)
                break;
            b[i + StartIndex] = ub[i];
        }
        return n_ret;
    }
    /// <summary>
    /// A len of 0 gives an empty string without decoding.
    /// </summary>
    public static String ByteToStr(byte[] b, int len)
    {
        if (len == 0)
           return "";
        
        String s = Encoding.Default.GetString(b, 0, len);
        return s;
    }
    /// <summary>
    /// Returns a new array holding len_src bytes starting at src[offset], or null when len_src is
    /// 0.
    /// </summary>
    public static byte[] ByteCpy(byte[] src, int offset, int len_src)
    {
        
        int i;
        int k = 0;
        if (len_src == 0)
            return null;
        byte[] dst = new byte[len_src];
        
        for (i = 0; i < len_src; i++)
        {
            int j= src[offset+ i];
            dst[k++] = (byte)j;
        }
        return dst;
    }
    /// <summary>
    /// Decodes up to len_src bytes from offset, stopping at the first zero byte. For example
    /// {0x41,0x42,0x00,0x43} with length 4 gives "AB".
    /// </summary>
    public static String ByteToStrB(byte[] b,int offset, int len_src)
    {
        int i;
        int j = 0 ;
        int k = 0;
        if (len_src == 0)
            return "";
        byte[] s = new byte[len_src];

        for(i=0;i<len_src;i++)
        {
            j = b[offset+i];
            if(j == 0)
                break;
            s[k++] = (byte)(j);
        }
        String s1 = Encoding.Default.GetString(s, 0, k);
        return s1;
    }
        /// <summary>
        /// Renders src[src_off] and src[src_off+1] as four uppercase hex digits, high nibble first;
        /// {0x1A,0x2B} gives "1A2B".
        /// </summary>
        public static String getNumObj(byte[] src, int src_off)
        {
            byte n;
            byte[] dst = new byte[4];
            n = (byte)(src[src_off] >> 4 & 0x0F);
            if (n < 10)
            {
                dst[0] = (byte)(n + '0');
            }
            else
            {
                dst[0] = (byte)(n + 'A' - 10);
            }
            n = (byte)(src[src_off] & 0x0F);
            if (n < 10)
            {
                dst[1] = (byte)(n + '0');
            }
            else
            {
                dst[1] = (byte)(n + 'A' - 10);
            }
            n = (byte)(src[src_off + 1] >> 4 & 0x0F);
            if (n < 10)
            {
                dst[2] = (byte)(n + '0');
            }
            else
            {
                dst[2] = (byte)(n + 'A' - 10);
            }
            n = (byte)(src[src_off + 1] & 0x0F);
            if (n < 10)
            {
                dst[3] = (byte)(n + '0');
            }
            else
            {
                dst[3] = (byte)(n + 'A' - 10);
            }
            return ByteToStr(dst, 4);
        }
    /// <summary>
    /// Only the low 8 bits of ind are used, so 0x3F and 0x13F both give "read3F" followed by a
    /// carriage return.
    /// </summary>
    public static String strdump_read(int ind)
        {
            byte n;
            byte[] dst = new byte[2];
            n = (byte)(ind >> 4 & 0x0F);
            if (n < 10)
            {
                dst[0] = (byte)(n + '0');
            }
            else
            {
                dst[0] = (byte)(n + 'A' - 10);
            }
            n = (byte)(ind & 0x0F);
            if (n < 10)
            {
                dst[1] = (byte)(n + '0');
            }
            else
            {
                dst[1] = (byte)(n + 'A' - 10);
            }
            return  "read" + ByteToStr(dst, 2) + '\r';
            
        }

    /// <summary>
    /// Replaces dst with a new array holding the current local time as HH:mm:ss.fff, which is 12
    /// bytes, and returns that count.
    /// </summary>
    public static int GetTime(ref byte[] dst)
    {
        string s = System.DateTime.Now.ToString("HH:mm:ss.fff");
        dst = Encoding.Default.GetBytes(s);
        int count = Encoding.Default.GetByteCount(s);
        return count;
    }

    /// <summary>
    /// Maps an ASCII '0'-'9' or uppercase 'A'-'F' to 0-15. Any other byte, including lowercase
    /// letters, gives 0xff, which callers treat as failure.
    /// </summary>
    public static byte char2bcd(byte bt)
    {
        byte c;
        int b = (int)bt;
        if (b >= '0' && b <= '9')
        {
            c = (byte)((byte)bt - '0');
        }
        else if (b >= 'A' && b <= 'F')
        {
            c = (byte)((byte)bt - 'A' + 10);
        }
        else
        {
            c = 0xff;
        }
        return c;
    }
    /// <summary>
    /// Returns the ASCII hex digit for the high nibble of i; bcd2char0 below does the same for the
    /// low nibble.
    /// </summary>
    public static byte bcd2char1(byte i)
    {
        byte c;
        i = (byte)(i >> 4);
        if (i > 9)
        {
            c = (byte)(i + 'A' - 10);
        }
        else
        {
            c = (byte)(i + '0');
        }
        return c;
    }

    public static byte bcd2char0(byte i)
    {
        byte c;
        i = (byte)(i & 0x0F);
        if (i > 9)
        {
            c = (byte)(i + 'A' - 10);
        }
        else
        {
            c = (byte)(i + '0');
        }
        return c;
    }
    /// <summary>
    /// Only the low 4 bits of bt are used, and the result is the ASCII code of that digit as an
    /// int.
    /// </summary>
    public static int bcd2char(int bt)
    {
        int c;
        bt = bt & 0x0F;
        if (bt < 10)
        {
            c = bt + '0';
        }
        else
        {
            c = bt + 'A' - 10;
        }
        return (byte)c;
    }

    /// <summary>
    /// Parses pairs of hex digits spaced three bytes apart, the layout byte2HexStr writes, so the
    /// third byte of each group is skipped. "1A 2B" with len_src 5 gives 0x1A, 0x2B and returns 2.
    /// Any bad digit returns 0, even after some bytes were already written to dst.
    /// </summary>
    public static int Str2Hex(ref byte[] dst, byte[] src, int StartIndex, int len_src)
    {
        int high, low;
        int idx=0;

        for (int i = StartIndex; i < StartIndex+ len_src; i += 3)
        {
            high = char2bcd(src[i]);
            if (high == 0xff)
                return 0;
            high <<= 4;

            low = char2bcd(src[i + 1]);
            if (low == 0xff)
                return 0;

            dst[idx++] = (byte)(high + low);
        }
         return idx;
    }
    /// <summary>
    /// Returns 0 on a non-hex digit, so a failure looks the same as a valid "00".
    /// </summary>
    public static int Char2Hex(byte[] src, int StartIndex)
    {
        int high = char2bcd(src[StartIndex]);
        if (high == 0xff)
            return 0;
        high <<= 4;
        int low = char2bcd(src[StartIndex+1]);
        if (low == 0xff)
            return 0;
        return  (high + low);

    }
    /// <summary>
    /// Writes a space and then two hex digits at ind_dst, and always returns 3, the number of bytes
    /// written.
    /// </summary>
    public static int byte2HexStr(ref byte[] dst, int ind_dst, byte src)
    {
        
        dst[ind_dst++] = (byte)' ';
        int pData = bcd2char(((int)src >> 4));
        dst[ind_dst++] = (byte)pData;
        pData = bcd2char((int)src & 0x0F);
        dst[ind_dst++] = (byte)pData;
        return 3;
    }

    /// <summary>
    /// Compares the first len bytes of both arrays; a len of 0 returns true.
    /// </summary>
    public static bool strncmp3(byte[] s1, byte[] s2, int len)
    {
        int i;
        for (i = 0; i < len; i++)
        {
            if (s1[i] != s2[i])

                return (false);
        }
        return (true);
    }

    public static void strncpy3(ref byte[] dst, byte[] src, int len)
    {
        int i;
        for (i = 0; i < len; i++)
        {
           
            dst[i] = src[i];
        }
    }
    /// <summary>
    /// Copies len bytes from src_ind into dst at dst_ind and returns len, so the caller can advance
    /// its write index.
    /// </summary>
    public static int strncpy3(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len)
    {
        int i;
        for (i = 0; i < len; i++)
        {

            dst[i+dst_ind] = src[i+src_ind];
        }
        return len;
    }  

    
    /// <summary>
    /// Writes two uppercase hex digits for b at dst[st] and dst[st+1] and returns 2.
    /// </summary>
    public static int byte2hex(ref byte[] dst,int st, byte b)
    {

        int ind = 0;
        int n = (b >> 4) & 0x0F;
        if (n < 10)
            dst[st+ind++] = (byte)(n + '0');

        else
            dst[st+ind++] = (byte)(n + 'A' - 10);


        n = b & 0x0F;
        if (n < 10)
            dst[st+ind++] = (byte)(n + '0');

        else
            dst[st+ind++] = (byte)(n + 'A' - 10);
        return ind;

    }

    /// <summary>
    /// Reads the two characters at st and st+1 as one hex byte. When a character is not '0'-'9' or
    /// 'A'-'F', err is set to 1 and 0xff is returned. A valid "FF" also returns 0xff, so callers
    /// must check err.
    /// </summary>
    public static byte hex2byte(byte[] b1,int st , ref int err)
    {
        int p;
        int r;
        byte d;
        err = 0;
        d = b1[st];
        if (d >= '0' && d <= '9')
        {
            p = d - '0';

        }
        else if (d >= 'A' && d <= 'F')
        {
            p = d - 'A' + 10;
        }
        else
        {
            p = 0xff;
            err = 1;
            return 0xff;
        }
        r = p << 4;

        d = b1[st+1];
        if (d >= '0' && d <= '9')
        {
            p = d - '0';

        }
        else if (d >= 'A' && d <= 'F')
        {
            p = d - 'A' + 10;
        }
        else
        {
            p = 0xff;
            err = 1;
            return 0xff;
        }
        r += p;
        d = (byte)r;
        return d;
    }

    /// <summary>
    /// The output array holds exactly two digits per input byte, so {0x0A,0xFF} gives "0AFF".
    /// </summary>
    public static String byte2strhex(byte[] src, int len_src)
    {
        int i;
        int ind = 0;
        byte[] dst = new byte[len_src * 2];
        for (i = 0; i < len_src; i++)
        {
            ind += byte2hex(ref dst, ind, src[i]);
        }
        String s = ByteToStr(dst, ind);
        return s;

    }
  public static String byte2strhex(byte[] src,int offset_src,  int len_src)
    {
        int i;
        int ind = 0;
        byte[] dst = new byte[len_src * 2];
        for (i = 0; i < len_src; i++)
        {
            ind += byte2hex(ref dst, ind, src[i+offset_src]);
        }
        String s = ByteToStr(dst, ind);
        return s;
    }
    /// <summary>
    /// Parses a whole hex string, where "0A1B" gives {0x0A,0x1B}. A trailing odd character is
    /// ignored, and any invalid pair makes the whole result null.
    /// </summary>
    public static byte[] strhex2byte(String  s)
    { 
        int len_src = s.Length;
        // Eight bytes per character is more than Encoding.Default needs for any char, so StrToByte
        // cannot overrun this buffer.
        byte[] bsrc = new byte[len_src * 8];
        byte be;
        int err = 0;
        len_src = StrToByte(ref bsrc,  s);
        byte[] dst = new byte[len_src/2];
        for (int i= 0; i < len_src /2; i++)
        {
            be = hex2byte(bsrc, i*2,  ref err);
            if (err != 0)
            {
                dst = null;
                return dst;
            }
            
            dst[i] = be;
        }
        return dst;
    }
    /// <summary>
    /// Unlike the overload above, an invalid pair becomes 0 instead of failing. Positions past the
    /// end of s are zero bytes, which also give 0. Returns len_src/2, the number of bytes written
    /// at offset_dst.
    /// </summary>
    public static int strhex2byte(ref byte[] dst,int offset_dst, String s, int len_src)
    {
        int k;
        
        k = s.Length;
        byte[] bsrc = new byte[Math.Max(len_src, Encoding.Default.GetByteCount(s))];
        byte be;
        int err = 0;
        StrToByte(ref bsrc, s);
        int out1 = (len_src / 2);
        byte[] tdst = new byte[out1];
        for (int i = 0; i < out1; i++)
        {
            be = hex2byte(bsrc, i*2,  ref err);
            tdst[i] = be;
            if (err != 0)
            {
                tdst[i] = 0;
            }
        }
        for (int j = 0; j < out1; j++)
        {
            dst[offset_dst+j] = tdst[j];
        }
        return out1;
        
    }
    /// <summary>
    /// Accumulates decimal digits from src[of] and stops at the first non-digit, so "12a" gives 12
    /// and a leading non-digit gives 0. No overflow check is made.
    /// </summary>
    public static int StrToInt(byte[] src,int of , int len )
    {
        int ret = 0;
        int a;
        int d;

        int i;
        for (i = 0; i < len; i++)
        {
            d = (int)src[i+of];
            if ((d < '0') || (d > '9'))
                break;
            a = d - '0';
            ret = ret * 10 + a;
        }
        return ret;
    }
    /// <summary>
    /// XORs each encoded byte with the code of 'U' (0x55); applying it twice returns the input for
    /// single-byte encodings.
    /// </summary>
    public static String GetPass(String s)
    {
        byte[] bsrc = new byte[Math.Max(32, Encoding.Default.GetByteCount(s))];
        int k;
        int i;

        k = StrToByte(ref bsrc, s);
        for (i = 0; i < k; i++)
        {
            bsrc[i] = (byte) (bsrc[i] ^ 'U');
        }
        String s1 = ByteToStr(bsrc, k);
        return s1;
    }
    /// <summary>
    /// Input shorter than 4 bytes is replaced by "1111". Otherwise the result keeps only the
    /// leading run of uppercase hex characters, at most 8. "12AB-9" gives "12AB", and "abcd" gives
    /// an empty string.
    /// </summary>
    public static String CheckNobj(String src)
    {
        byte c;
        byte[] s ;
        int k;
        int i;
        k = Encoding.Default.GetByteCount(src);

        if (k < 4)
        {
            src = "1111";
            k = 4;
        }
        s = new byte[k];
        byte[] s1 = new byte[8];
        int j = 0;

        s = Encoding.Default.GetBytes(src);
        for (i = 0; i < k; i++)
        {
            c = s[i];
            if (((c >= '0') && (c <= '9')) || ((c >= 'A') && (c <= 'F')))
            {
                s1[j++] = c;
                if (j >= 8)
                    break;
            }
            else
                break;

        }
        src = Encoding.Default.GetString(s1, 0, j);
        return src;
    }

    public static Boolean Is_digit(byte b)
    {
        Boolean r = false;
        if(b >= '0' && b <= '9')
            r = true;
        return r;
    }

    /// <summary>
    /// Lowercase 'a'-'f' are not accepted.
    /// </summary>
    public static Boolean Is_hex(byte b)
    {
        Boolean r = false;
        if(b >= '0' && b <= '9')
            r = true;
        else if( b >='A' && b <= 'F')
            r= true;
        return r;
    
    }

    /// <summary>
    /// XORs the first len bytes. A single byte starts from 0xff, so {0x12} gives 0xED; any other
    /// length starts from 0, and len 0 returns 0.
    /// </summary>
    public static byte xor(byte[] buf, int len)
    {
        byte crc = 0;
   

        if(len == 1)
            crc = 0xff;
        for (int i = 0; i < len; i++)
        {
            crc ^= buf[i];
        }
        return crc;
    }

    /// <summary>
    /// Feeds one byte into a reflected CRC. The low byte of the running value is XORed with d and
    /// shifted right 8 times, XORing 0x8408 whenever a 1 bit drops out. The result is then XORed
    /// with the old CRC shifted right 8 bits.
    /// </summary>
    private static ushort crc16_1( byte d, ushort crc16)
    {
        ushort ret;
        byte i; 

        ret = (ushort)((d ^ (byte)crc16) & 0xff);
        i = 8;
        do
        {
            if ((ret & 0x0001) != 0)
            {
                ret = (ushort)(ret >> 1);
                ret = (ushort)(ret ^ (ushort)0x8408);
            }
            else
                ret = (ushort)(ret >> 1);
        }
        while ((--i) != 0) ;

        crc16 = (ushort) ((ushort)ret ^ (crc16 >> 8)) ;
        return crc16;
    }
    /// <summary>
    /// Starts from 0xffff, applies no final XOR, and stores the result high byte first at
    /// dst[off_dst].
    /// </summary>
    public static void GetCrc16(byte[] src, int off_src , int len, ref byte[] dst,int off_dst)
        {
            ushort	crc = 0xffff;
            int i;	

            for (i = 0; i < len; i++)
            {
                crc = crc16_1( src[i+off_src], crc);
            }
            dst[off_dst] =(byte) ((byte)(crc >> 8)&0xff);
            dst[off_dst + 1] = (byte)(crc & 0xff);

        }

    /// <summary>
    /// Same calculation as the overload above, but it returns the CRC instead of storing it, so
    /// byte order is left to the caller.
    /// </summary>
    public static ushort GetCrc16(byte[] src , int off_src, int len)
    {
        ushort crc = 0xffff;
        int i;

        for (i = 0; i < len; i++)
        {
            crc = crc16_1(src[i+off_src], crc);
        }
        return crc;
    }
    
}
