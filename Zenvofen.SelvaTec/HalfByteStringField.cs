/*
 * Stores a string of hexadecimal digits as packed nibbles, two digits per byte with the first
 * digit in the high nibble, so maxLen counts digits rather than bytes. Dump and Undump pack and
 * unpack the digits. They route them through PreDump and PostUndump, which let a subclass map
 * other characters onto digits.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Zenvofen.SelvaTec
{
    // Hex поле записывается "самый старший байт вперди"
    // для двоичного кодированного десятичного числа работает правильно
    class HalfByteStringField : ByteStringField
    {
        // может автовыравниваться по правому краю (при нечетном количестве байт)
        private bool halfbytesAlignRight = false;

        // байт под строку может потребоваться полтора
        public override int BitCount { get { return maxLen / 2 * 8 + (maxLen % 2) * 8; } }

        /// <summary>
        /// Only uppercase hex digits are allowed, so lowercase input fails the check.
        /// </summary>
        private Regex regex = new Regex("^[0-9A-F]*$");
        override protected Regex Regex {get { return regex; }}

        protected override string RegexMess { get { return "Допустимые символы: 0-9 и A-F"; } }

        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);
            this.halfbytesAlignRight = XmlUtil.GetOptionalAttributeValueBool(node, "halfbytes-align-right", halfbytesAlignRight);

            // Unlike the base field, live checking while typing is on unless regex-preview is set
            // to false.
            regexPreview = XmlUtil.GetOptionalAttributeValueBool(node, "regex-preview", true);
        }





        // обертки для PhoneStringField
        protected int bytesLen { get { return maxLen / 2 + maxLen % 2; } }
        virtual protected string PreDump(String v) { return v; }
        virtual protected string PostUndump(String v) { return v; }

        protected override void Dump(byte[] dump)
        {
            String s = PreDump(strValue);
            // Right alignment with an odd digit count prepends a zero: with maxLen 3, "ABC" is
            // stored as bytes 0x0A 0xBC instead of 0xAB 0xC0.
            if (halfbytesAlignRight && maxLen % 2 == 1)
                s = "0" + s;
            // Writes whole bytes for the digits present, capped by bytesLen and by the end of the
            // dump; a shorter string leaves the remaining bytes untouched.
            int c = Math.Min(Math.Min(bytesLen, s.Length / 2 + s.Length % 2), dump.Length - startByte);
            for (int i = 0; i < c; i++)
            {
                string ss;
                // A lone final digit becomes the high nibble, with a zero low nibble.
                if (s.Length % 2 == 1 && s.Length / 2 == i)
                    ss = (s.Substring(i * 2, 1) + "0");
                else
                    ss = s.Substring(i * 2, 2);
                try {
                    dump[startByte + i] = Convert.ToByte(ss, 16);
                }
                catch (Exception e)
                {
                    throw new FieldDumpCovertionException(this, strValue, e.Message);
                }
            }
        }

        protected override void Undump(byte[] dump)
        {
            StringBuilder so = new StringBuilder();
            for (int i = 0; i < bytesLen; i++)
            {
                int d = dump[startByte + i];
                try
                {
                    // For an odd, left-aligned length the last byte contributes only its high
                    // nibble.
                    if (!halfbytesAlignRight && maxLen % 2 == 1 && maxLen / 2 == i)
                    {
                        d >>= 4;
                        so.Append(String.Format("{0:X}", d));
                    }
                    else
                        so.Append(String.Format("{0:X2}", d));
                }
                catch (Exception e)
                {
                    throw new FieldUndumpCovertionException(this, so, e.Message);
                }
            }
            String s = so.ToString();
            // Right-aligned odd lengths drop the leading pad digit, so 0x0A 0xBC reads back as
            // "ABC".
            if (halfbytesAlignRight && maxLen % 2 == 1 && s.Length > 0)
                s = s.Substring(1);
            s = PostUndump(s);

            if (CheckValue(s))
            {
                ValueAndBinds = s;
                return;
            }
            else
                throw new FieldUndumpCovertionException(this, s, "");
        }

        protected override bool CheckValue(object value)
        {
            String v = value as String;
            if (v == null)
            {
                LogManager.LogError("Неверный тип значения");
                return false;
            }
            // The subclass's pattern is checked first, then the base length and pattern checks
            // run.
            if (!checkRegex(v))
                return false;
            return base.CheckValue(v);
        }
    }
}
