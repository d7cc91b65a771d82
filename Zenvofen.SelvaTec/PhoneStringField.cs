/*
 * Phone number stored as packed nibbles. '+' and '*' are kept as hex digits A and C, and the digit
 * B marks the end when the number is shorter than maxLen.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    class PhoneStringField : HalfByteStringField
    {
        override protected Regex Regex {get { return regex; }}

        private Regex regex = new Regex("^\\+?[0-9*]*$");

        protected override string RegexMess { get { return "Допустимы только цифры,'*' и необязательный '+' в начале"; } }

        protected override bool CheckValue(object value)
        {
            String v = value as String;
            if (v == null)
            {
                LogManager.LogError("Неверный тип значения");
                return false;
            }
            if (!checkRegex(v))
                return false;
            return base.CheckValue(v);
        }

        protected override string PreDump(string v)
        {
            if (v.Length < maxLen)
                v += "B";
            // With maxLen 6, "+12" becomes "+12B" and then "A12B", stored as bytes 0xA1 0x2B.
            return v.Replace('+', 'A').Replace('*', 'C');
        }

        protected override string PostUndump(string v)
        {
            // Text after the first B is discarded; with no B and eol set, the value is rejected.
            int i = v.IndexOf('B');
            if (i >= 0)
            {
                v = v.Substring(0, i);
            }
            else
                if (eol)
                throw new FieldUndumpCovertionException(this, v, "Не найден символ конца строки");
            return v.Replace('A', '+').Replace('C', '*');
        }
    }
}
