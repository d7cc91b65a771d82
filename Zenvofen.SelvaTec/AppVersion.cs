/*
 * Returns the executing assembly's version followed by a timestamp computed from that version's
 * build and revision numbers.
 */
using System;
using System.Reflection;

class AppVersion {
    public static string getAppVersion() {
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        DateTime buildDate;
        string dataTimestr;

        DateTime baseDate = new DateTime(2000, 1, 1);
        // The build number is treated as days after 1 January 2000 and the revision as two-second
        // steps, so build 1 and revision 3 give "000102.000006".
        baseDate = baseDate.AddDays(version.Build);
        buildDate = baseDate.AddSeconds(version.Revision * 2);
        dataTimestr = buildDate.ToString("yyMMdd.HHmmss");

        return version?.ToString() + " " + dataTimestr;
    }

}
