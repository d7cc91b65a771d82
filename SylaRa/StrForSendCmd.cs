/*
 * Holds twenty-eight public static strings in two numbered runs, tb01 to tb14 and tb21 to tb34,
 * each set to an empty string; being static, each field exists once for the whole program, so any
 * code can read or overwrite it.
 */
using System;

namespace SylaRa 
{
    class StrForSendCmd
    {
        /// <summary>
        /// Starting as "" rather than null means a read before any assignment returns an empty
        /// string.
        /// </summary>
        public static String tb01 = "";
        public static String tb02 = "";
        public static String tb03 = "";
        public static String tb04 = "";
        public static String tb05 = "";
        public static String tb06 = "";
        public static String tb07 = "";
        public static String tb08 = "";
        public static String tb09 = "";
        public static String tb10 = "";
        public static String tb11 = "";
        public static String tb12 = "";
        public static String tb13 = "";
        public static String tb14 = "";
        /// <summary>
        /// Numbering jumps from 14 to 21: no fields tb15 to tb20 exist, so this second run also has
        /// fourteen.
        /// </summary>
        public static String tb21 = "";
        public static String tb22 = "";
        public static String tb23 = "";
        public static String tb24 = "";
        public static String tb25 = "";
        public static String tb26 = "";
        public static String tb27 = "";
        public static String tb28 = "";
        public static String tb29 = "";
        public static String tb30 = "";
        public static String tb31 = "";
        public static String tb32 = "";
        public static String tb33 = "";
        public static String tb34 = "";
    }
}
