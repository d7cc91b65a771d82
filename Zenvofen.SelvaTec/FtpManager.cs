using System;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    static class FtpManager
    {
        static string serv;
        static string user;
        static string pass;
        static string path;

        static string fileSrc;
        static string fileRemote;
        static string numObj;

        public static void Init(String nobj)
        {
            serv = Properties.Settings.Default.FtpServ;
            user = Properties.Settings.Default.FtpUser;
            pass = Properties.Settings.Default.FtpPass;
            path = Properties.Settings.Default.FtpPath;
            // An empty nobj falls back to the object number stored in settings, while a null nobj
            // is kept as null.
            if (nobj != "")
            {
                numObj=nobj;
            }
            else
            {
                numObj = Properties.Settings.Default.FtpNobj;
            }
        }

        /// <summary>
        /// Path is not checked, so an empty path still passes.
        /// </summary>
        public static bool ServerOk()
        {
            bool rv=false;
            if (serv==null || serv == "") return rv;
            if ((user==null)||(user=="")) return rv;
            if (pass == null || pass == "") return rv;
            rv = true;
            return rv;
        }

        public static bool Upload(String nobj)
        {
            bool rv=false;
            Init(nobj);
            if (!ServerOk())
            {
                FtpServer f = new FtpServer();
                f.ShowDialog();
                // Init is called again so that values saved by the dialog are picked up.
                Init(nobj);
            }
            if (!ServerOk())
            {
                 MessageBox.Show("no server");
                 return false;
            }
            if (!DumpManager.CheckUnsaved())
            {
                 MessageBox.Show("canseled ");
                 return false;
            }

            String curDumpFile = DataManager.curDumpFileName;
            if (curDumpFile == null)
            {
                MessageBox.Show("no file");
                return false;
            }

            String remote="ftp://" + serv + "/" + path + "/" + numObj;

            MessageBox.Show(curDumpFile + " " + remote);

            return rv;
        }

    }
}
