/*
 * Holds application-wide constant strings and a helper that turns the assembly version's build and
 * revision numbers into a readable build timestamp.
 */
using System;
using System.Reflection;

namespace SylaRa
{
    class ConstApp
    {
        public static String StrVersion = "3.01.34";
        public static String StrName = "NV Prog RF";

        public static String strRegKey = @"Software\Zenvofen\SolveRia";

        public static string strFileFilter = "hhx files (*.hhx)|*.hhx|All files (*.*)|*.*";

        public static String PathLog = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public static string getAppVersion()
        {
            Version verInfo = Assembly.GetExecutingAssembly().GetName().Version;
            DateTime BuildTime = new DateTime(2000, 1, 1);
            // Build counts days from 1 Jan 2000 and Revision counts two-second steps from
            // midnight, so version 1.0.100.1800 returns "1.0.100.1800 000410.010000".
            BuildTime = BuildTime.AddDays(verInfo.Build);
            //Revision*2 number of seconds since midnight of actual build date
            BuildTime = BuildTime.AddSeconds(verInfo.Revision * 2);
            string ret = BuildTime.ToString("yyMMdd.HHmmss");
            return verInfo + " " + ret;
        }
    }
}
