/*
 * Shared low-level helpers. Str converts between strings, byte buffers, hex text and BCD, compares
 * and copies byte ranges, and computes checksums, including the CRC that Nvrec checks on the
 * settings dump. Tracex writes diagnostic lines through System.Diagnostics.Trace once TraceInit
 * enables it. PortLog, RecDataLog and RfLog write log files under Setts.PathLog; they open files
 * on demand and keep the streams open across calls in static fields. Events, SettsCopy and LogCopy
 * only declare delegate types and static fields.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Delegate shapes for callbacks taking an int, a byte buffer with its length, a string, or
/// nothing.
/// </summary>
class Events
{
    public delegate void IntHandler( int c );
    public delegate void ByteHandler(byte[] buf,int len);
    public delegate void StrHandler( string s );
    public delegate void EmptyHandler();
}

/// <summary>
/// Static settings fields with no behavior; nothing here loads or saves them.
/// </summary>
class SettsCopy
{
    public static int BaudRate;
    public static bool LogViewProg;
    public static bool CrLf;
    public static bool Parity;
    public static int Dark;
    public static bool TimeView;
    public static bool TimeToFile;
    public static bool UnPrint;
    public static bool LogToFile;
    public static string PathLog;
    public static bool LogPorts;
    public static bool ConnectAfterStart;
    public static bool DontUpd;
}

class LogCopy
{
    public static bool LogEn0;
    public static bool LogEn1;
    public static bool LogEn2;
    public static bool LogEn3;
}

static class Str
{
    public static byte[] StrToByte(String s)
    {
        return Encoding.UTF8.GetBytes(s);
    }
    
    /// <summary>
    /// Copies the UTF-8 bytes of s into b from index 0 and returns their count. b must already hold
    /// that many bytes; "OK\r\n" needs four.
    /// </summary>
    public static int StrToByte(ref Byte[] b, String s)
    {
        int i = 0;

        i = Encoding.UTF8.GetByteCount(s);
        byte[] b1 = new byte[i];
        b1 = Encoding.UTF8.GetBytes(s);
        for (int j = 0; j < i; j++)
        {
            b[j] = b1[j];
        }
        return i;
    }
    /// <summary>
    /// Like the previous overload but writes from StartIndex, so b needs StartIndex plus the byte
    /// count.
    /// </summary>
    public static int StrToByte(ref Byte[] b, int StartIndex, String s)
    {
        int i = 0;
        i = Encoding.UTF8.GetByteCount(s);
        byte[] b1 = new byte[i];
        b1 = Encoding.UTF8.GetBytes(s);
        for (int j = 0; j < i; j++)
        {
            b[j + StartIndex] = b1[j];
        }
        return i;
    }
    /// <summary>
    /// Decodes with Encoding.Default rather than the UTF-8 used by StrToByte, so only ASCII text is
    /// certain to come back unchanged.
    /// </summary>
    public static String ByteToStr(byte[] b, int len)
    {
        return Encoding.Default.GetString(b, 0, len);
    }

    public static String ByteToStr(byte[] b, int src_off, int len)
    {
        return Encoding.Default.GetString(b, src_off, len);
    }

    /// <summary>
    /// Stops at the first zero byte within len: 41 42 00 43 with len 4 gives "AB". With no zero
    /// byte, all len bytes are used.
    /// </summary>
    public static String ByteToStr0(byte[] b, int src_off, int len)
    {
        int ind = len;
        for (int i = 0;i < len;i++)
        {
            if (b[i+src_off] == 0)
            {
                ind = i;
                break;
            }
        }
        byte[] b1 = new byte[ind];
        for (int i = 0; i < ind; i++)
        {
            b1[i] = b[i+src_off];
        }
        return Encoding.Default.GetString(b1, 0, ind);
    }
    
    /// <summary>
    /// Returns a len-byte field with the UTF-8 text at the start and zeros after it. Longer text is
    /// cut at len bytes; "abc" with len 5 gives 61 62 63 00 00.
    /// </summary>
    public static Byte[] StrToByte0(string src,int len)
    {
        byte[] res = new byte[len];
        int n = Encoding.UTF8.GetByteCount(src);
        if (n > len)
        {
            n = len;
        }
        Byte[] buf = Str.StrToByte(src);
        for(int i=0;i<len;i++)
        {
            res[i] = 0;
        }
        for (int i = 0; i < n;i++)
        {
            res[i] = buf[i];
        }
        return res;
    }

    public static String ByteToStrD(byte[] b, int len_src )
    {
        int ind = 0;
        // byte2d writes at most four characters per byte, hence len_src * 4.
        byte[] b1 = new byte[len_src * 4];

        ind += hex2d(ref b1, ind, b, 0, len_src);

        return Encoding.Default.GetString(b1, 0, ind);
    }

	public static String ByteToStrHex(byte[] b, int len_src )
	{
		int ind = 0;
		// Each byte becomes six characters, such as " 0x1F ", hence len_src * 6.
		byte[] b1 =  new byte[len_src * 6];
		
        ind += Str.hex2hexd(ref b1,ind,b,0,len_src);
		
        return Str.ByteToStr(b1,ind);
	}

    /// <summary>
    /// Builds a read command from two uppercase hex digits of the low byte of ind: 0x2A gives
    /// "read2A\r". Adding 0x37 to 10..15 gives 'A'..'F'.
    /// </summary>
    public static string strdump_read(int ind)
    {
        byte b;
        Byte[] str = new byte[2];
        
        b = (byte)( ((ind>>4) & 0x0f));
        if (b < 0x0a) str[0] = (byte)(b + (byte)0x30);
        else str[0] = (byte)(b + (byte)0x37);
        
        b = (byte)((ind & 0x0f));
        if (b < 0x0a) str[1] = (byte)(b + (byte)0x30);
        else str[1] = (byte)(b + (byte)0x37);
        
        return ("read" + ByteToStr(str, 2) + "\r");
    }

    
    // Current time
    public static int GetTimeDg(ref byte[] dst)
    {
        // Twelve digits, seconds first, are packed two per byte into six BCD bytes in dst, and 6
        // is returned. Seconds 56 and minutes 34 give 0x56 then 0x34.
        string s = DateTime.Now.ToString("ssmmHHddMMyy");
        return Str2Hex1(ref dst, s, 0, 12);
    }
    public static Byte[] GetTimeProg()
    {
        string s = DateTime.Now.ToString("ssmmHHddMMyy");
        // Same packing as GetTimeDg, but into a new six-byte array (len_src / 2).
        return Str2Hex2(s, 0, 12);
    }

    // Time
    public static int GetTime(ref byte[] dst)
    {
        string s = DateTime.Now.ToString("HH:mm:ss.fff");
        // dst is replaced by a new array, and the return value equals its length.
        dst = Encoding.UTF8.GetBytes(s);
        return Encoding.UTF8.GetByteCount(s);
    }
    public static string GetTime(string src)
    {
        return DateTime.Now.ToString(src);
    }
    public static string GetTime()
    {
        return DateTime.Now.ToString("HH:mm:ss");
    }

    // char to bcd
    public static byte char2bcd( byte bt )
    {
        // Accepts only '0'-'9' and uppercase 'A'-'F'. Lowercase and anything else give 0xFF, which
        // callers treat as an error.
        int a; byte c; 
        a = bt;
        if (a >= 0x30 && a <= 0x39)
        {
            c = (byte)(a - 0x30);
        }
        else if (a >= 'A' && a <= 'F')
        {
            c = (byte)(a - 'A' + 0x0a);
        }
        else
        {
            c = 0xff;
        }
        return c;
    }

    // bcd to char
    public static int bcd2char(int bt )
    {
        int c;
        // Uses only the low nibble: 11 gives 'B', and 0x3C gives 'C'.
        bt = (byte)(bt & 0x0f);
        if (bt < 0x0a)
        {
            c = bt + 0x30;
        }
        else
        {
            c = bt + 'A' - 0x0a;
        }
        return c;

    }

    // src buff converts to dest hex. return: dest bytes count
    public static int Str2Hex( ref byte[] dst, byte[] src, int StartIndex, int len_src )
    {
        int a, b;
        int ind, i;
        ind = 0;
        // Each pair of characters becomes one byte: "1A2B" gives 0x1A 0x2B and returns 2. On a bad
        // character the result is 0, and bytes already written stay in dst.
        for (i = StartIndex; i < StartIndex + len_src; i += 2)
        {
            a = char2bcd( src[i] );
            if (a == 0xff) return 0;
            a <<= 4;
            b = char2bcd( src[i + 1]);
            if (b == 0xff) return 0;
            dst[ind++] = (byte)(a + b);
        }
        return ind;
    }
    public static int Str2Hex1(ref byte[] dst, string s, int StartIndex, int len_src)
    {
        int a, b;
        int ind, i;

        // src is sized by character count, which equals the UTF-8 byte count only for ASCII text
        // such as digits.
        byte[] src = new byte[s.Length];
        Str.StrToByte(ref src, s);

        ind = 0;
        for (i = StartIndex; i < StartIndex + len_src; i += 2)
        {
            a = char2bcd(src[i]);
            if (a == 0xff) return 0;
            a <<= 4;
            b = char2bcd(src[i + 1]);
            if (b == 0xff) return 0;
            dst[ind++] = (byte)(a + b);
        }
        return ind;
    }
    public static Byte[] Str2Hex2(string s, int StartIndex, int len_src)
    {
        int a, b;
        int ind, i;
        // Returns null instead of 0 on a bad character.
        Byte[] dst = new byte[len_src / 2];

        byte[] src = new byte[s.Length];
        Str.StrToByte(ref src, s);

        ind = 0;
        for (i = StartIndex; i < StartIndex + len_src; i += 2)
        {
            a = char2bcd(src[i]);
            if (a == 0xff) return null;
            a <<= 4;
            b = char2bcd(src[i + 1]);
            if (b == 0xff) return null;
            dst[ind++] = (byte)(a + b);
        }
        return dst;
    }
    // src buff converts to dest hex with space. return: dest bytes count
    public static int Str2HexSp( ref byte[] dst, byte[] src, int StartIndex, int len_src )
    {
        int a, b;
        int ind, i;
        ind = 0;
        // Steps three characters to skip one separator after each pair: "1A 2B" with len_src 5
        // reads pairs at 0 and 3.
        for (i = StartIndex; i < StartIndex + len_src; i += 3)
        {
            a = char2bcd( src[i] );
            if (a == 0xff) return 0;
            a <<= 4;
            b = char2bcd( src[i + 1]);
            if (b == 0xff) return 0;
            dst[ind++] = (byte)(a + b);
        }
        return ind;
    }

    // strncmp for 3 byte
    public static bool strncmp3(byte[] s1, byte[] s2, int len)
    {
        // True when the first len bytes match; len 0 gives true.
        for (int i = 0; i < len; i++)
        {
            if (s1[i] != s2[i]) return false;
        }
        return true;
    }
    // strcmp for buff and string
    public static bool strcmp(byte[] b1, int off1, string s1)
    {
        // Compares only as many bytes as s1 has in UTF-8, starting at off1, so it is a prefix
        // match. b1 needs at least off1 plus that many bytes.
        byte[] b2 = Str.StrToByte(s1);
        int len2 = b2.Length;
        for (int i = 0; i < len2; i++)
        {
            if (b1[i+off1] != b2[i]) return false;
        }
        return true;
    }

    // strncpy for 3 byte
    public static void strncpy3( ref byte[] dst, byte[] src, int len )
    {
        for (int i = 0; i < len; i++)
        {
            dst[i] = src[i];
        }
    }

    public static int strncpy3( ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len)
    {
        for (int i = 0; i < len; i++)
        {
            dst[i + dst_ind] = src[i + src_ind];
        }
        // Copies len bytes from src_ind to dst_ind and returns len. Both arrays must cover their
        // ranges.
        return len;
    }

    public static int strncpy4(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len)
    {
        for (int i = 0; i < len; i++)
        {
            dst[(i + dst_ind)] = src[(i + src_ind)];
        }
        return len;
    }

    // byte 2 symbol (if not printed, are converts to hex)
    public static int byte2d( ref byte[] dst, int st, byte b )
    {
        int ind,a;
        ind = 0;
        // Printable bytes 0x20 to 0x7F are copied as one character. Other bytes become four: a
        // space, two hex digits and a space, so 0x0D gives " 0D ". Returns the number of
        // characters written.
        if (b < ' ' || b > 127)
        {
            dst[st+ind++] = (byte)' ';
            a = (byte)( b>>4 & 0x0f );
            if (a < 0x0a)
                dst[st+ind++] = (byte)(a + '0');
            else
                dst[st+ind++] = (byte)(a - 0x0a + 'A');
            a = (byte)( b & 0x0f );
            if (a < 0x0a)
                dst[st+ind++] = (byte)(a + '0');
            else
                dst[st+ind++] = (byte)(a - 0x0a + 'A');
            dst[st+ind++] = (byte)' ';
        }
        else
            dst[st+ind++] = (byte)(b);
        return (ind);
    }
    public static int byte2hexd(ref byte[] dst, int st, byte b)
    {
        int ind, a;
        ind = 0;

        // Always six characters: " 0x", two hex digits, then a space.
        dst[st + ind++] = (byte)' ';
        dst[st + ind++] = (byte)'0';
        dst[st + ind++] = (byte)'x';

        a = (byte)(b >> 4 & 0x0f);
        if (a < 0x0a)
            dst[st + ind++] = (byte)(a + '0');
        else
            dst[st + ind++] = (byte)(a - 0x0a + 'A');
        a = (byte)(b & 0x0f);
        if (a < 0x0a)
            dst[st + ind++] = (byte)(a + '0');
        else
            dst[st + ind++] = (byte)(a - 0x0a + 'A');
        dst[st + ind++] = (byte)' ';
        return (ind);
    }
    public static int byte2hexdd(ref byte[] dst, int st, byte b)
    {
        int ind, a;
        ind = 0;

        // Three characters: a space, then two hex digits.
        dst[st + ind++] = (byte)' ';

        a = (byte)(b >> 4 & 0x0f);
        if (a < 0x0a)
            dst[st + ind++] = (byte)(a + '0');
        else
            dst[st + ind++] = (byte)(a - 0x0a + 'A');
        a = (byte)(b & 0x0f);
        if (a < 0x0a)
            dst[st + ind++] = (byte)(a + '0');
        else
            dst[st + ind++] = (byte)(a - 0x0a + 'A');
        return (ind);
    }
    // buff converts to printed buff
    public static int hex2hexd(ref byte[] dst, byte[] src, int len_src )
    {
        int i;
        int ind = 0;
        // Writes into dst from index 0, six characters per byte, and returns the total; three
        // bytes give 18.
        for (i = 0; i < len_src; i++ )
        {
            ind += byte2hexd( ref dst, ind, src[i] );
        }
        return (ind);
    }
    public static int hex2hexd(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src)
    {
        int i;
        int ind = 0;
        // Builds in a scratch buffer of eight bytes per input byte, more than the six byte2hexd
        // needs, then copies ind bytes into dst from dst_ind. dst must have room for them.
        byte[] b1 = new byte[len_src*8];

        for (i = src_ind; i < src_ind+len_src; i++)
        {
            ind += byte2hexd(ref b1, ind, src[i]);
        }

        for(i=0; i<ind; i++)
        {
            dst[i + dst_ind] = b1[i];
        }
        return ind;
    }
    public static int hex2hexdd(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src)
    {
        int i;
        int ind = 0;
        byte[] b1 = new byte[len_src * 8];

        for (i = src_ind; i < src_ind + len_src; i++)
        {
            ind += byte2hexdd(ref b1, ind, src[i]);
        }

        for (i = 0; i < ind; i++)
        {
            dst[i + dst_ind] = b1[i];
        }
        return ind;
    }

    public static String ByteToStrHex1(byte[] b, int len_src)
    {
        int ind = 0;
        // Three characters per byte: 01 FF gives " 01 FF".
        byte[] b1 = new byte[len_src * 3];

        ind += hex2hexdd(ref b1, ind, b, 0, len_src);

        return Str.ByteToStr(b1, ind);
    }

    public static int hex2d(ref byte[] dst, int dst_ind, byte[] src, int src_ind, int len_src)
    {
        int i;
        int ind = 0;
        // Same scratch-and-copy scheme as hex2hexd, using byte2d output of one or four characters
        // per byte.
        byte[] b1 = new byte[len_src*8];

        for (i = src_ind; i < src_ind+len_src; i++)
        {
            ind += byte2d(ref b1, ind, src[i]);
        }

        for(i=0; i<ind; i++)
        {
            dst[i + dst_ind] = b1[i];
        }
        return ind;
    }

    // 2 chars from idnd converts to one hex
    // in case of error, return 0
    public static int Char2Hex(byte[] src, int StartIndex)
    {
        int a, b;
        a = char2bcd(src[StartIndex]);
        // A bad character returns 0, the same value as the valid pair "00".
        if (a == 0xff) return 0;
        a <<= 4;
        b = char2bcd(src[StartIndex + 1]);
        if (b == 0xff) return 0;
        a = a + b;
        return a;
    }
    public static int byte2HexStr(ref byte[] dst, int ind_dst, byte src )
    {
        int bt;
        dst[ind_dst++] = (byte)0x20;
        bt = bcd2char((int)(src>>4));
        dst[ind_dst++] = (byte)bt;
        bt = bcd2char((int)(src&0x0f));
        dst[ind_dst++] = (byte)bt;
        // Always three: a space and two hex digits.
        return (3);
    }

    // calculate xor
    public static byte xor( byte[] buf, int len )
    {
        int i;
        byte xor = 0x00;

		// A single byte is XORed with 0xFF; any other length starts from 0. {0x12} gives 0xED, and
		// {0x12,0x34} gives 0x26.
		if (len == 1)
			xor = 0xff;
        for (i = 0; i < len; i++)
        {
            xor ^= buf[i];
        }
        return xor;
    }

    private static int Is_dec_symbol(int c )
    {
        if (c >= '0' && c <= '9')
        {
            return (c - '0');
        }
        else
        {
            return 0xff;
        }
    }

    public static int Str2Int(byte[] buf, int offset, int len)
    {
        int res = 0;
        int a;

        // Up to two leading spaces are skipped, and len shrinks with them. Digits are then read
        // until the first non-digit, so "  42x" with len 5 gives 42. No sign is handled.
        if (buf[offset] == (byte)' ')
        {
            offset++;
            len--;
            if (buf[offset] == (byte)' ')
            {
                offset++;
                len--;
            }
        }
        for (int i = 0; i < len; i++)
        {
            a = Is_dec_symbol(buf[i + offset]);
            if (a == 0xff) break;
            res = res * 10 + a;
        }
        return res;
    }
    
    public static int StrToInt(String s)
    {
        int res = 0;
        try
        {
            // Any conversion failure, such as "12a" or a value beyond int range, gives 0.
            res = Convert.ToInt32(s);
        }
        catch
        {
        }
        return res;
    }


    // byte 2 sym (hex)
    public static int byte2hex(ref byte[] dst, int st, byte b)
    {
        int ind, bt;

        ind = 0;
        // Writes two uppercase hex digits and returns 2; 0xAB gives "AB".
        bt = b >> 4 & 0x0f;
        if (bt < 0x0a)
            dst[st + ind++] = (byte)(bt + '0');
        else
            dst[st + ind++] = (byte)(bt - 0x0a + 'A');
        bt = b & 0x0f;
        if (bt < 0x0a)
            dst[st + ind++] = (byte)(bt + '0');
        else
            dst[st + ind++] = (byte)(bt - 0x0a + 'A');

        return (ind);
    }

    // 2 sym to byte. err = 0 - ok, err=1 - error
    public static byte hex2byte(byte[] b1, int st, ref int err)
    {
        byte b, bt;
        int bt2;

        // err is 0 on success. On a character outside '0'-'9' and uppercase 'A'-'F', err becomes 1
        // and 0xFF is returned.
        err = 0;

        bt = b1[st];
        if (bt >= '0' && bt <= '9') bt2 = bt - '0';
        else if (bt >= 'A' && bt <= 'F') bt2 = bt - 'A' + 0x0a;
        else
        {
            bt2 = 0xff;
            err = 1;
            return 0xff;
        }
        bt2 <<= 4;

        bt = b1[st + 1];
        if (bt >= '0' && bt <= '9') bt2 += bt - '0';
        else if (bt >= 'A' && bt <= 'F') bt2 += bt - 'A' + 0x0a;
        else
        {
            bt2 = 0xff;
            err = 1;
            return 0xff;
        }
        b = (byte)(bt2);

        return b;
    }

    // byte[] 2 string hex
    public static string byte2strhex( byte[] src, int len_src )
    {
        int i;
        int ind = 0;
        byte[] buf = new byte[len_src*2];
        
        for( i = 0; i < len_src; i++ )
        {
            ind += Str.byte2hex(ref buf, ind, src[i]);
        }
        return ByteToStr(buf, ind);
    }
    public static string byte2strhex(byte[] src, int offset_src, int len_src)
    {
        int i;
        int ind = 0;
        byte[] buf = new byte[len_src*2];
        
        for( i = 0; i < len_src; i++ )
        {
            // Reads len_src bytes starting at offset_src: offset 1 and length 2 over 00 AB 01 give
            // "AB01".
            ind += Str.byte2hex(ref buf, ind, src[i+offset_src]);
        }
        return ByteToStr(buf, ind);
    }

    // string 2 hex
    public static Byte[] strhex2byte( string s )
    {
        int len = s.Length;
        byte b;
        int err = 0;
        Byte[] src = Str.StrToByte(s);
        // Produces len / 2 bytes, so an odd trailing character is ignored. Any bad pair makes the
        // whole result null.
        Byte[] dst = new byte[len / 2];
        
        for (int i = 0; i < (len/2); i++)
        {
            b = hex2byte(src, i*2, ref err);
            if (err != 0) {
                return null;
            }
            dst[i]= b;
        }
        return dst;
    }

    public static int strhex2byte(ref byte[] dst,int offset_dst, string s, int len_src)
    {
        int len = s.Length;
        // src is at least len_src bytes and zero past the text, so pairs beyond the text fail to
        // parse and become 0. Bad pairs do not stop parsing: "1G" with len_src 4 gives 00 00 and
        // returns 2.
        byte[] src= new byte[Math.Max(len_src, Encoding.Default.GetByteCount(s))];
        byte b;
        
        int err = 0;
        Str.StrToByte(ref src,s);
        int len_dst = (len_src) / 2;
        byte[] dst1 = new byte[len_dst];
        for (int i = 0; i < len_dst; i++)
        {
            b = hex2byte(src, i * 2, ref err);
            dst1[i]= b;
            if (err != 0) {
                dst1[i] = 0;
            }
        }
        for (int i = 0; i < len_dst; i++)
        {
            dst[i+offset_dst] = dst1[i];
        }
        return (len_dst);
    }

    // проверка строки на NOBJ формат - 4 байта 0-9,A-F
    public static bool CheckNobj( string src )
    {
        byte b;
        byte[] str = Str.StrToByte(src);
        // Only the first four bytes are checked, each by code as '0'-'9' or 'A'-'F'. "1A2F9"
        // passes and "1a2F" fails.
        if (str.Length < 4) return false;
        for (int i = 0; i < 4; i++)
        {
            b = str[i];
            if (b < 48 || b > 57)
            {
                if (b < 65 || b > 70)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public static UInt16 XModemByteCRC16(
        UInt16 crc,  /* рассчитанное ранее значение СКС */
        byte data)  /* полученное только что значение */
    {
        UInt16 x;
        //въодной поток 8бит
        x = (UInt16)(data << 8);
        crc ^= x;
        for (int i = 0; i < 8; i++)
        {
            if ((crc & 0x8000) != 0)
            {
                crc = (UInt16)((crc << 1) ^ 0x1021);
            }
            else
            {
                crc = (UInt16)(crc << 1);
            }
        }
        return crc;
    }

    public static UInt16 XModemCRC(
        UInt16 crc,  /* рассчитанное ранее значение СКС */
        byte[] buf,
        int offset,
        UInt16 size)  /* размер потока данных в байта */
    {
        UInt16 index;
        // Folds size bytes starting at offset into crc; the start value comes from the caller.
        for (index = 0; index < size; index++)
        {
            crc = XModemByteCRC16(crc, buf[index+offset]);
        }
        return crc;
    }
    private static UInt16 crc16_1(byte d, UInt16 crc16)
    {
        // Reflected form of the same polynomial (0x8408), least significant bit first. Only the
        // low byte mixed with d is shifted eight times, then it is XORed with the remaining high
        // byte moved down.
        UInt16 data = (UInt16)((d ^ crc16) & 0xff);
        byte i = 8;
        do
        {
            if ((data & 1) != 0)
            {
                data >>= 1;
                data ^= 0x8408;
            }
            else
            {
                data >>= 1;
            }
        }
        while (--i != 0);
        crc16 = (UInt16)(data ^ (crc16 >> 8));
        return crc16;
    }
    public static UInt16 GetCrc16(Byte[] src, int off_src,int len)
    {
        // Starts from 0xFFFF with no final XOR. Nvrec compares this value with the two bytes sent
        // big-endian after the dump.
        UInt16 res = 0xffff;

        for (int i = 0; i < len; i++)
        {
            res = crc16_1(src[i + off_src], res);
        }

        return res;
    }

    public static char[] ToChar(byte[] src,int len)
    {
        char[] dst = new char[len];
        for (int i = 0; i < len; i++)
        {
            // Each byte becomes the char with the same code; no decoding is done.
            dst[i] = (char)src[i];
        }
        return dst;
    }

    public static UInt16 calc_crc_ccitt(byte[] src, int len )
    {
        // Bit-by-bit version of the same reflected CRC starting from 0xFFFF, so it gives the same
        // value as GetCrc16(src, 0, len).
        UInt16 crc = 0xffff;
        for (int i = 0; i < len; i++)
        {
            crc = (UInt16)(crc ^ src[i]);
            for (int j = 0; j < 8; j++ )
            {
                if ((crc & 1) != 0)
                {
                    crc = (UInt16)((crc >> 1) ^ 0x8408);
                }
                else
                {
                    crc >>= 1;
                }
            }
        }
        return crc;
    }

    public static string AddTime(string s)
    {
        string res;
        if (s.Length == 0) return s;
        // Only text starting with '\r' gets a timestamp. A leading "\r\n" or single '\r' is
        // replaced by "\r\n", the time and a space, so "\rOK" becomes "\r\n12:00:00.000 OK". Other
        // text and the empty string come back unchanged.
        if (s[0] == '\r')
        {
            string s1 = DateTime.Now.ToString("HH:mm:ss.fff");
            res = "\r\n" + s1 + " " + s.Substring(s.StartsWith("\r\n") ? 2 : 1);
        }
        else res = s;
        return res;
    }
    public static string AddTime()
    {
        return DateTime.Now.ToString("HH:mm:ss.fff");
    }

    // convert BCD to num
    public static int Bcd2Hex(byte c)
    {
        int res;
        // Each nibble is taken as a decimal digit, so 0x45 gives 45. Nibbles above 9 are not
        // rejected: 0x1A gives 20.
        res = c & 0x0f;
        byte b = (byte)(c >> 4 & 0x0f);
        res = res + b * 10;
        return res;
    }

    public static int GetFirstNum( string s )
    {
        int res = 0;
        // Parses the text before the first space: "12 abc" gives 12. No space, or non-numeric
        // text, gives 0.
        int ind = s.IndexOf(" ");
        if (ind < 0) return res;
        string s1 = s.Substring(0, ind);
        try
        {
            res = System.Convert.ToInt32(s1);
        }
        catch
        {
        }
        return res;
    }

}

public static class Tracex
{
    // Начальная проверка на использование Trace в приложении
    private static bool trace_enable;
    private static bool debug_enable;
    public static void TraceInit(bool en)
    {
        // Both switches are cleared first. With en true only trace_enable is set, and every writer
        // below checks these switches before doing any work.
        trace_enable = false;
        debug_enable = false;

        bool bl1 = false;

        if (en)
        {
            bl1 = false;
            if (bl1)
            {
                debug_enable = true;
                return;
            }
            else
            {
                trace_enable = true;
            }
        }
    }
    /// <summary>
    /// Because of the Conditional attribute, calls are removed unless DEBUG is defined, so in other
    /// builds the caller's flag keeps its value.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void IsDebugCheck(ref bool isDebug)
    {
        isDebug = true;
    }
    
    public static void Rec(string s)
    {
        if (!debug_enable && !trace_enable) return;

        if (trace_enable)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("rec len={0}: {1}",s.Length, s));
        }
    }
    public static void Rec(byte[] b, int len)
    {
        if (!debug_enable && !trace_enable) return;

        if (trace_enable)
        {
            // Decodes with Encoding.Default before writing.
            string s = System.Text.Encoding.Default.GetString(b, 0, len);
            System.Diagnostics.Trace.WriteLine(string.Format("rec len={0}: {1}", len, s));
        }
    }

    public static void Flow(string s)
    {
        if (!debug_enable && !trace_enable) return;

        if (trace_enable)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("flow: {0}", s));
        }
    }

    public static void Send(string s)
    {
        if (!debug_enable && !trace_enable) return;

        if (trace_enable)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("send: {0}", s));
        }
    }

    public static void d(string s, params object[] args)
    {
        if (!debug_enable && !trace_enable) return;

        // Formatting happens only when args are given, so braces in a message without args reach
        // the trace unchanged.
        if (args.Length > 0)
        {
            s = string.Format(s, args);
        }
        if (trace_enable)
        {
            System.Diagnostics.Trace.WriteLine(s);
        }
    }

    public static void x(string s, params object[] args)
    {
        if (!debug_enable && !trace_enable) return;

        if (args.Length > 0)
        {
            s = string.Format(s, args);
        }

        // Each line is prefixed with the time and a dash, as in "12:00:00.000-rec dump".
        StringBuilder str = new StringBuilder();
        str.Append(Str.AddTime());
        str.Append('-');
        str.Append(s);
        string s1 = str.ToString();

        if (trace_enable)
        {
            System.Diagnostics.Trace.WriteLine( s1 );
        }
    }

    public static void h8(string s, byte[] b, int off, int len)
    {
        if (!debug_enable && !trace_enable) return;

        if (trace_enable)
        {
            // The label starts a new line and each byte follows as " XX": label "tx:" with 01 AB
            // writes "tx: 01 AB".
            System.Diagnostics.Trace.Write("\r\n" + s);
            for (int i = 0; i < len; i++)
            {
                System.Diagnostics.Trace.Write(string.Format(" {0:X2}", b[off + i]));
            }
            System.Diagnostics.Trace.Write("\r\n");
        }
    }
}


namespace SylaRa
{
    class PortLog
    {
        private static bool filePortLogOpen;
        private static FileStream fs_log;
        /// <summary>
        /// While busy is set, a call that arrives during another write returns without logging.
        /// </summary>
        private static bool busy;

        public static void PortLogInit()
        {
            filePortLogOpen = false;
            busy = false;
        }
        public static void PrgLog(string src, int create_file,int close_file)
        {
            byte[] bytes = new byte[512];
            if (busy) return;
            if (!Setts.LogPorts) return;
            busy = true;
            // create_file 1 truncates port.log only when no stream is open; otherwise the open
            // stream is reused. A failure to open is ignored, and the call returns without
            // logging.
            if (!filePortLogOpen)
            {
                try
                {
                    if (create_file == 1)
                    {
                        fs_log = new FileStream(Setts.PathLog + "\\port.log", FileMode.Create, FileAccess.Write);
                    }
                    else
                    {
                        fs_log = new FileStream(Setts.PathLog + "\\port.log", FileMode.Append, FileAccess.Write);
                    }
                    filePortLogOpen = true;
                }
                catch (Exception)
                {
                }
            }
            if (!filePortLogOpen){
                busy = false;
                return;
            }
            string s = DateTime.Now.ToString("HH:mm:ss.fff");
            string s1 = "\r\n" + s + " " + src;
            try
            {
            // bytes is resized to the exact UTF-8 length so that StrToByte's copy fits.
            Array.Resize(ref bytes, Encoding.UTF8.GetByteCount(s1));
            int n = Str.StrToByte(ref bytes, s1);
            for (int ii = 0; ii < n; ii++)
            {
                fs_log.WriteByte(bytes[ii]);
            }
            // With close_file 0 the stream stays open for the next call; a nonzero value closes it
            // after this line.
            if (close_file!=0)
            {
                fs_log.Close();
                filePortLogOpen = false;
            }
            }
            finally
            {
                // busy is cleared even if writing throws.
                busy = false;
            }
        }
    }
}

namespace SylaRa
{
    class RecDataLog
    {
        static private FileStream fs_log;
        static bool LogFileOpened;
        static public bool LogFileDenied;

        public static bool OpenLogFile()
        {
            bool bRes = false;
            // Each file is named by the local time to the second. FileShare.Read lets other
            // processes read it while it is being written.
            string s = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string f = Setts.PathLog + "\\" + s + ".log";
            try
            {
                fs_log = new FileStream(f, FileMode.Create, FileAccess.Write,FileShare.Read);
                bRes = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Запись лога невозможна, нет доступа к диску");
            }
            // LogFileDenied stops WriteLogToFile from retrying after a failed open.
            // CheckOpenLogFile does not check it and can try again.
            if (bRes)
            {
                LogFileDenied = false;
            }
            else
            {
                LogFileDenied = true;
            }
            return bRes;
        }
        public static void CheckOpenLogFile()
        {
            // Opens a file only when logging is on and none is open; LogFileOpened keeps the
            // result.
            if (Setts.LogToFile && !LogFileOpened)
            {
                LogFileOpened = OpenLogFile();
            }
        }
        public static void CloseLogFile()
        {
            if (LogFileOpened)
            {
                fs_log.Close();
                LogFileOpened = false;
            }
        }

        public static void WriteLogToFile(byte[] cc, int len)
        {
            if (Setts.LogToFile && !LogFileDenied)
            {
                if (!LogFileOpened)
                {
                    LogFileOpened = OpenLogFile();
                }
                if (LogFileOpened)
                {
                    for (int i = 0; i < len; i++)
                    {
                        fs_log.WriteByte(cc[i]);
                    }
                    // Once the stream reaches 200000 bytes it is closed, and the next write opens
                    // a new file with a fresh timestamp.
                    if (fs_log.Position >= 200000)
                    {
                        fs_log.Close();
                        LogFileOpened = false;
                    }

                }
            }
        }
    }
}

namespace SylaRa
{
    /// <summary>
    /// Same scheme as RecDataLog, switched by Setts.LogRfToFile, with "_ri" added to the file name.
    /// </summary>
    class RfLog
    {
        static private FileStream fs_log;
        static bool LogFileOpened;
        static public bool LogFileDenied;

        public static bool OpenLogFile()
        {
            bool bRes = false;
            string s = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_ri";
            string f = Setts.PathLog + "\\" + s + ".log";
            try
            {
                fs_log = new FileStream(f, FileMode.Create, FileAccess.Write, FileShare.Read);
                bRes = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Запись лога rf невозможна, нет доступа к диску");
            }
            if (bRes)
            {
                LogFileDenied = false;
            }
            else
            {
                LogFileDenied = true;
            }
            return bRes;
        }
        public static void CheckOpenLogFile()
        {
            if (Setts.LogRfToFile && !LogFileOpened)
            {
                LogFileOpened = OpenLogFile();
            }
        }
        public static void CloseLogFile()
        {
            if (LogFileOpened)
            {
                fs_log.Close();
                LogFileOpened = false;
            }
        }

        public static void WriteLogToFile(byte[] buf, int len)
        {
            if (Setts.LogRfToFile && !LogFileDenied)
            {
                if (!LogFileOpened)
                {
                    LogFileOpened = OpenLogFile();
                }
                if (LogFileOpened)
                {
                    for (int i = 0; i < len; i++)
                    {
                        fs_log.WriteByte(buf[i]);
                    }
                    if (fs_log.Position >= 200000)
                    {
                        fs_log.Close();
                        LogFileOpened = false;
                    }

                }
            }
        }
        public static void WriteLogToFile( string s )
        {
            // The string is written as UTF-8 bytes.
            Byte[] buf = Str.StrToByte(s);
            WriteLogToFile(buf, (int)buf.Length);
        }

    }
}
