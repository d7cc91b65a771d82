using System;

namespace Zenvofen.SelvaTec
{
    static class Util
    {
        public static string bitStr(int b)
        {
            return String.Format("0x{0:X}:{1}", b/8 , b%8);
        }
    }
}
