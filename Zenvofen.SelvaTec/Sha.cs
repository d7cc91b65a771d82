/*
 * Produces time-stamped SHA-1 strings from a password, stores that password with Windows data
 * protection for the current user, runs a 64-bit block cipher in XTEA round form over a static
 * key, and maps device identifiers to display names read from XML. GetH gets the password from
 * settings through GetP, or takes Pa3.G2_pass when Pa3.IsG2Enabled() is true. It appends a clock
 * stamp, hashes the text with sha1 and puts the same stamp in front, so anyone holding the
 * password and the stamp can recompute the hash. WrP and GetP are the write and read halves of the
 * stored password, built on Protect and Unprotect. The cipher key lives in static kk, which every
 * encrypt and decrypt call shares and SetKk replaces, and GetDevice keeps two static lists that
 * Init must fill before either lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;

using System.IO;

namespace Zenvofen.SelvaTec
{
    public class Sha
    {
        /// <summary>
        /// Passed as the optional entropy to both Protect and Unprotect; data protected with one
        /// entropy value unprotects only with the same value, so changing this array makes every
        /// stored password unreadable.
        /// </summary>
        static Byte[] s_aditionalEntropy = { 0, 0, 0, 0, 0, 0 };

        //Компонентами результирующего хеша являются пять 32-битных переменных A, B, C, D, E. Им присваиваются следующие значения([2], p. 11):
        //A = 67452301h;
        //B = EFCDAB89h;
        //C = 98BADCFEh;
        //D = 10325476h;
        //E = C3D2E1F0h.
        private UInt32 a = 0x67452301;
        private UInt32 b = 0xEFCDAB89;
        private UInt32 c = 0x98BADCFE;
        private UInt32 d = 0x10325476;
        private UInt32 e = 0xC3D2E1F0;

        /// <summary>
        /// Working copies of the five initial words; sha_init resets them from a through e.
        /// </summary>
        private UInt32 A;
        private UInt32 B;
        private UInt32 C;
        private UInt32 D;
        private UInt32 E;

        public static String GetH()
        {
            // In G2 mode the password is used as held by Pa3, skipping the protected setting and
            // GetP entirely.
            if (Pa3.IsG2Enabled()) return G2_GetH();
            StringBuilder sb = new StringBuilder();
            // Eight digits of hours, minutes, seconds and hundredths, so 13:45:07.12 gives
            // "13450712"; the result is these 8 digits followed by 40 lowercase hex digits, 48
            // characters in all.
            String t=DateTime.Now.ToString("HHmmssff");
            // An unset, malformed or unreadable setting makes GetP return "", and the hash is then
            // taken over the time digits alone.
            String p = GetP(Properties.Settings.Default.Gpass);
            String ss = p + t;
            String sh = sha1(ss);
            sb.Append(t);
            sb.Append(sh);
            return sb.ToString();
        }

        public static String G2_GetH()
        {
            StringBuilder sb = new StringBuilder();
            String t = DateTime.Now.ToString("HHmmssff");
            String ss = Pa3.G2_pass + t;
            String sh = sha1(ss);
            sb.Append(t);
            sb.Append(sh);
            return sb.ToString();
        }

        public static String GetH_test()
        {
            // Fixed password digits and a fixed stamp, so every call returns the same 48
            // characters in the GetH layout.
            StringBuilder sb = new StringBuilder();
            String t2;
            String t = "22223333";
            String p = sha1("11111111" + t);
            sb.Append(t);
            sb.Append(p);
            t2 = sb.ToString();
            Tracex.x("sha: {0}", p);
            return t2;

        }
        /// <summary>
        /// Encodes the text as UTF-8, hashes it and writes each of the 20 hash bytes as two
        /// lowercase hex digits, giving 40 characters.
        /// </summary>
        private static String sha1(String input)
        {
            using (var hash = new SHA1CryptoServiceProvider())
            {

                var hashed = hash.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder();


                foreach (byte x in hashed)
                {
                    sb.AppendFormat("{0:x2}", x);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Keeps the 8 characters starting at index 1, the second hex digit, so a hash beginning
        /// "a1b2c3d4e5" gives "1b2c3d4e".
        /// </summary>
        public static String sha8(String input)
        {
            String r;
            r = sha1(input);
            Tracex.x("sha1 s={0}", r);
            r=r.Substring(1, 8);
            Tracex.x("sha8 s={0}", r);
            return r;
        }
        /// <summary>
        /// Returns a new 20-byte copy of src, cut to the first 20 bytes when longer and padded with
        /// zeros when shorter; a 5-byte input gives those 5 bytes then 15 zeros.
        /// </summary>
        public byte[] Aa(Byte[] src)
        {
            byte[] dst = new byte[20];
            byte[] b  = new byte[20];
            int len;
            len = src.Length;
            if (len > 20) len = 20;
            for (int i = 0; i < len; i++) b[i] = src[i];
            if (len < 20) for (int i = len; i < 20; i++) b[i] = 0;
            for (int i = 0; i < 20; i++) dst[i] = b[i];
            return dst;
        }

        private void sha_init()
        {
            A = a;
            B = b;
            C = c;
            D = d;
            E = e;
        }
        
        public byte [] ComputeHash(byte[] src)
        {
            byte[] r = new byte[20];
            int len;
            Int64 bit_len;
            int cnt_complet_512;
            int last_len;
            len = src.Length;
            bit_len = len * 8;
            cnt_complet_512 = len / 64;
            last_len = 64 - len % 64;
            return r;
        }

        /// <summary>
        /// Reads a stored password: hex text is turned into bytes by str.strhex2byte, unprotected
        /// for the current user, then turned into text with str.ByteToStr. A null or empty input, a
        /// null conversion result or a failed unprotect each yield "".
        /// </summary>
        public static string GetP(String s)
        {
            String r = "";
            if (s == null)  return r;
            if (s == "")  return r;
            byte[] psr;
            psr = str.strhex2byte(s);
            if (psr == null) return r;
            byte[] pdst;
            pdst = Unprotect(psr);
            if (pdst != null)
            {
                r = str.ByteToStr(pdst, pdst.Length);
            }
        return r;
        }

        /// <summary>
        /// Write half of the stored password: UTF-8 bytes are protected for the current user and
        /// rendered as hex by str.byte2strhex; null, empty input or a failed Protect gives "".
        /// </summary>
        public static string WrP(String s)
        {
            String r = "";
            if (s == null) return r;
            if (s == "") return r;
            Int32 l = System.Text.Encoding.UTF8.GetByteCount(s);
            byte[] pdst;
            pdst = Protect(System.Text.Encoding.UTF8.GetBytes(s));
            if (pdst != null)
            {
                r = str.byte2strhex(pdst, pdst.Length);
            }
            return r;
        }

        /// <summary>
        /// Any exception is turned into null, so callers test for null rather than catch;
        /// CurrentUser scope means only the same Windows user account can unprotect the result.
        /// </summary>
        public static byte[] Protect(byte[] data)
        {
            try
            {
                return System.Security.Cryptography.ProtectedData.Protect(
                    data, s_aditionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only CryptographicException, raised for example when the data was protected by another
        /// user or with other entropy, becomes null; other exception types propagate to the caller.
        /// </summary>
        public static byte[] Unprotect(byte[] data)
        {
            if (data == null) return null;
            try
            {
                return ProtectedData.Unprotect(
                    data, s_aditionalEntropy, DataProtectionScope.CurrentUser);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                String s=e.ToString();
                return null;
            }
        }

        /// <summary>
        /// Four 32-bit key words shared by xtea_enc1 and xtea_dec1; SetKk overwrites them, and the
        /// change affects every later call in the process.
        /// </summary>
        static uint[] kk = { 0x00000000, 0x00000000, 0x00000000, 0x00000000 };
        /// <summary>
        /// Added to the running sum once per encryption round; decryption starts from delta times
        /// the round count and subtracts it again.
        /// </summary>
        static uint delta = 0x9e3779b9;
        /// <summary>
        /// Reads 8 bytes at src[off2] as two big-endian words v0 and v1, mixes them for n rounds
        /// and writes them back big-endian at dst[off1]; the caller must provide 8 bytes at each
        /// offset.
        /// </summary>
        public static void xtea_enc1(ref byte[] dst, int off1, byte[] src, int off2)
        { 
            uint  y = 0;
            UInt32 n;
            UInt32 v0, v1, sum = 0;
            n = 2;
            v0 = ((uint)src[0 + off2] << 24) + ((uint)src[1 + off2] << 16) + ((uint)src[2 + off2] << 8) + ((uint)src[3 + off2]);
            v1 = ((UInt32)src[4 + off2] << 24) + ((UInt32)src[5 + off2] << 16) + ((UInt32)src[6 + off2] << 8) + ((UInt32)src[7 + off2]);
            for (y = 0; y < n; y++)
            {
                // The v0 step picks its key word from the low two bits of sum before delta is
                // added, and the v1 step picks it from bits 11 and 12 after, so the two halves use
                // different key words.
                v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + kk[sum & 3]);
                sum += delta;
                v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + kk[(sum >> 11) & 3]);

            }
            dst[0 + off1]  = (byte)((v0 >> 24) & 0xFF);
            dst[1 + off1]  = (byte)((v0 >> 16) & 0xFF);
            dst[2 + off1]  = (byte)((v0 >> 8) & 0xFF);
            dst[3 + off1]  = (byte)(v0 & 0xFF);
            dst[4 + off1]  = (byte)((v1 >> 24) & 0xFF);
            dst[5 + off1]  = (byte)((v1 >> 16) & 0xFF);
            dst[6 + off1]  = (byte)((v1 >> 8) & 0xFF);
            dst[7 + off1]  = (byte)(v1 & 0xFF);
        }

        /// <summary>
        /// Copies src1 into a zero-filled buffer rounded up to whole 8-byte blocks and encrypts
        /// block by block; 10 input bytes give cnt 2 and a 16-byte result, and 0 bytes give an
        /// empty array.
        /// </summary>
        public static byte [] xtea_enc(byte [] src1, int len_src)
        {
            Int32 i;
            int ii;
            int cnt = len_src / 8;
            if ((len_src % 8) != 0) cnt++;
            int newLenSrc = cnt * 8;
            Byte[] src = new byte[newLenSrc];
            Byte[] dst = new byte[newLenSrc];
            for (i = 0; i < newLenSrc; i++) src[i] = 0;
            for (i = 0; i < len_src; i++) src[i] = src1[i];
            ii = 0;
            for (i = 0; i < cnt; i++)
            {
                xtea_enc1(ref dst, ii, src, ii);
                ii = ii + 8;
            }
            return dst;
        }

        /// <summary>
        /// Inverse of xtea_enc1 for the single block at offset 0 of src: it undoes the v1 step,
        /// then the v0 step, in reverse round order. n must equal the encryption round count, or
        /// the output will not match the plaintext.
        /// </summary>
        public static void xtea_dec1(ref byte[] dst, byte[] src)
        {
            uint i;
            UInt32 n;
            UInt32 v0, v1, sum;
            n = 2;
            v0 = ((uint)src[0] << 24) + ((uint)src[1] << 16) + ((uint)src[2] << 8) + ((uint)src[3]);
            v1 = ((UInt32)src[4] << 24) + ((UInt32)src[5] << 16) + ((UInt32)src[6] << 8) + ((UInt32)src[7]);
            // The value sum held after the last encryption round; uint wraparound is the same on
            // both sides, so the key-word indices match round for round.
            sum = delta * n;
            for (i = 0; i < n; i++)
            {
                v1 -= (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + kk[(sum >> 11) & 3]);
                sum -= delta;
                v0 -= (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + kk[sum & 3]);
            }
            dst[0] = (byte)((v0 >> 24) & 0xFF); dst[1] = (byte)((v0 >> 16) & 0xFF); dst[2] = (byte)((v0 >> 8) & 0xFF); dst[3] = (byte)(v0 & 0xFF);
            dst[4] = (byte)((v1 >> 24) & 0xFF); dst[5] = (byte)((v1 >> 16) & 0xFF); dst[6] = (byte)((v1 >> 8) & 0xFF); dst[7] = (byte)(v1 & 0xFF);
        }

        /// <summary>
        /// Rejects input shorter than 34 UTF-8 bytes and returns false, leaving kk unchanged;
        /// otherwise packs bytes 0-15 big-endian into the four key words, so "abcd..." puts 'a' in
        /// the top byte of kk[0].
        /// </summary>
        public static bool SetKk(String str_src)
        {
            byte[] src = Str.StrToByte(str_src);
            if (src.Length < (16*2+2)) return false;
            for(int i=0;i<4;i++)
            {
                UInt32 kkk1;
                kkk1 = ((uint)src[i * 4 + 0] << 24) + ((uint)src[1 + i * 4] << 16) + ((uint)src[2 + i * 4] << 8) + (src[3 + i * 4]);
                kk[i] = kkk1;
            }
            return true;
        }

        /// <summary>
        /// The string is UTF-8 encoded, zero-padded and encrypted, then written as uppercase hex
        /// with no separators; an 8-character ASCII string fills one block and gives 16 hex digits.
        /// </summary>
        public static String XEnc(String str_src)
        {
            Byte[] dst;
            byte[] src;
            String str_dst;
            src = Str.StrToByte(str_src);
            dst = xtea_enc(src, src.Length);
            str_dst = Str.Hex2Str(dst, 0, dst.Length);

            Tracex.x("src: {0}", str_src);
            Tracex.x("r: {0}", str_dst);
            return str_dst;
        }
        public static void Xtest()
        {
            // The 34-character key string passes the length check, and its first 16 characters
            // become the key.
            SetKk("abcdefgh12345678ijklmnop5555666688");

            XEnc("12345678");
            XEnc("aaaa2222");
            XEnc("11111111");
            XEnc("22223333");
        }

    }

    /// <summary>
    /// Both lists are static and are refilled in place by fillDevCom and fillDevFile, so each
    /// lookup sees the most recent load.
    /// </summary>
    public static class GetDevice
    {
        /// <summary>
        /// One name/value pair from a &lt;dev&gt; element: src holds the name attribute and dst
        /// holds the element text.
        /// </summary>
        public class DevCom
        {
            public string src;
            public string dst;
            public DevCom(string s, string d)
            {
                src = s; dst = d;
            }
        }

        public class DevFile
        {
            public string src;
            public string dst;
            public DevFile(string s, string d)
            {
                src = s; dst = d;
            }
        }

        private static List<DevCom> listDevCom;
        private static List<DevFile> listDevFile;
        /// <summary>
        /// Loads TemplatesDir/dev/devcom.xml, a &lt;devs&gt; root holding &lt;dev name="..."&gt;
        /// elements, and replaces the list contents. A missing file, bad XML or a &lt;dev&gt;
        /// without a name is swallowed by the catch, and entries added before the failure stay in
        /// the list.
        /// </summary>
        public static void fillDevCom()
        {
            if (listDevCom == null)
            {
                listDevCom = new List<DevCom>();
            }
            listDevCom.Clear();
            string fileConfig;


            fileConfig = Program.TemplatesDir + Path.DirectorySeparatorChar +
                "dev" + Path.DirectorySeparatorChar +
                "devcom.xml";
            try
            {
                System.Xml.Linq.XElement xElement = System.Xml.Linq.XDocument.Load(fileConfig).Element("devs");
                if (xElement != null)
                    foreach (System.Xml.Linq.XElement xSubTemplate in xElement.Elements("dev"))
                    {

                        String s = xSubTemplate.Attribute("name").Value;
                        String d = xSubTemplate.Value;
                        DevCom devCom = new DevCom(s, d);
                        listDevCom.Add(devCom);
                    }
            }
            catch
            {

            }



        }

        /// <summary>
        /// Same format and failure handling as fillDevCom, read from devfile.xml into the file
        /// list.
        /// </summary>
        public static void fillDevFile()
        {
            if (listDevFile == null)
            {
                listDevFile = new List<DevFile>();
            }
            listDevFile.Clear();
            string fileConfig;


            fileConfig = Program.TemplatesDir + Path.DirectorySeparatorChar +
                "dev" + Path.DirectorySeparatorChar +
                "devfile.xml";
            try
            {
                System.Xml.Linq.XElement xElement = System.Xml.Linq.XDocument.Load(fileConfig).Element("devs");
                if (xElement != null)
                    foreach (System.Xml.Linq.XElement xSubTemplate in xElement.Elements("dev"))
                    {

                        string s = xSubTemplate.Attribute("name").Value;
                        string d = xSubTemplate.Value;
                        DevFile devFile = new DevFile(s, d);
                        listDevFile.Add(devFile);
                    }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Must run before GetDeviceName or GetDeviceNameFile, since both iterate the lists without
        /// a null check.
        /// </summary>
        public static void Init()
        {
            fillDevCom();
            fillDevFile();
        }

        /// <summary>
        /// Takes the text between the first character and the first '.', so "X12.3" gives "12".
        /// Without a '.' the Substring length is negative, the exception is swallowed, and the key
        /// stays "". Scans every entry, so the last matching name wins, and returns "a" when
        /// nothing matches.
        /// </summary>
        public static String GetDeviceName(String dev)
        {
            String s = "";
            String r = "a";

            try
            {
                s = dev.Substring(1, dev.IndexOf('.') - 1);
            }
            catch
            {
            }

            foreach (DevCom devCom in listDevCom)
            {
                if (devCom.src == s)
                {
                    r = devCom.dst;
                }

            }

            return r;

        }

        /// <summary>
        /// Drops the first two characters and looks up the rest, so "ab07" looks up "07"; the last
        /// matching entry wins and "" is returned for null, empty or unmatched input. A
        /// one-character string makes Substring(2) throw.
        /// </summary>
        public static String GetDeviceNameFile(String dev)
        {
            String s;
            String r = "";
            if (dev == null) return r;
            if (dev == "") return r;
            s = dev.Substring(2);
            foreach (DevFile devFile in listDevFile)
            {
                if (devFile.src == s)
                {
                    r = devFile.dst;
                }

            }

            return r;

        }

    }
}
