using System;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    static class Util
    {
        public static string bitStr(int b)
        {
            return String.Format("0x{0:X}:{1}", b/8 , b%8);
        }

        // Число, набранное в поле, как его берет Value в .NET (Mono оставляет прежнее, пока набор не подтвержден Enter)
        public static decimal TypedValue(NumericUpDown n)
        {
            decimal v;
            if (decimal.TryParse(n.Text, out v))
                n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, v));
            return n.Value;
        }
    }
}
