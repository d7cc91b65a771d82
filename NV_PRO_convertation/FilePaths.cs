/*
 * Holds the file paths shared by the converters, which read fileSrc and write fileDst.
 */
namespace NV_PRO_convertation
{
    static class FilePaths
    {
        public static string fileSrc;
        public static string fileDst;
        public static string fileDstS;
    }
}
