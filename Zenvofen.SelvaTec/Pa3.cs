/*
 * Holds connection settings and account-request state for two server setups, G1 and G2, in static
 * fields that the rest of the program reads and sets. Pa3_Init loads them from application
 * settings and takes the G2 server and port from settings only in debug UI mode. Stored passwords
 * go through Sha.GetP when loaded and Sha.WrP when saved. The Fill methods record input for
 * sign-up, password change or reset and raise the matching flag, and Clear_G2 lowers every form
 * and request flag. CopyRegLogin and CopyChagePass move the registered or new password into the G2
 * credentials. Hiding G2 always disables it.
 */
using Zenvofen.SelvaTec.Properties;
using System;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    static class Pa3
    {
        public static string passwd;
        public static string passwdNew1;
        public static string passwdNew2;

        public static int deb;
        public static int nPart;
        public static int nOut;
        public static string bootVers;

        public static string G2_server;
        public static string G2_port;
        public static string G2_login;
        public static string G2_pass;
        public static bool G2_savepass = false;
        public static bool G2_visible = false;
        public static bool G2_enabled = false;

        public static bool SignUpForm = false;
        public static bool ResetPassForm = false;

        public static bool SignUp = false;
        public static bool ResetPass = false;
        public static bool ChangePass = false;

        public static string PassOld;
        public static string PassNew;
        public static string EmailForReset;

        public static string EmailReg;
        public static string LoginReg;
        public static string PassReg;

        public static string G1_server;
        public static string G1_port;
        public static string G1_pass;

        public static void Pa3_Init()
        {
            if (Program.DebugUIMode)
            {
                G2_server = Settings.Default.G2_server;
                G2_port = Settings.Default.G2_port;
            }
            else
            {
                // Outside debug UI mode the G2 server and port are fixed here and the stored
                // settings are not used.
                G2_server = "online.service.example";
                G2_port = "5022";
            }

            G2_login = Settings.Default.G2_login;
            G2_savepass = Settings.Default.G2_savepass;

            G2_pass = "";
            G2_pass = Sha.GetP(Settings.Default.G2_pass);

            G1_server = Settings.Default.Gserv;
            G1_port = Settings.Default.Gport;
            G1_pass = Sha.GetP(Settings.Default.Gpass);
        }

        public static bool IsG2Visible()
        {
            return G2_visible;
        }
        /// <summary>
        /// G2 is visible when the argument or Program.Gserver_v2 is true; the trace logs the
        /// argument, not the result. A visible G2 takes its enabled state from the saved G2_en, a
        /// hidden one is disabled without saving.
        /// </summary>
        public static void SetG2Visible(bool enabled)
        {
            G2_visible = enabled || Program.Gserver_v2;
            Tracex.x("Set G2_visible= {0}", enabled);
            if (!G2_visible) {
                G2_enabled = false;
            } else {
                G2_enabled = Settings.Default.G2_en;
            }
        }

        public static bool IsG2Enabled()
        {
            return G2_enabled;
        }

        /// <summary>
        /// Saves at once and does not check visibility, so SetG2Visible(false) later still forces
        /// G2_enabled off while G2_en stays saved.
        /// </summary>
        public static void SetG2Enabled(bool enabled)
        {
            G2_enabled = enabled;
            Tracex.x("Set G2_enabled= {0}", enabled);
            Settings.Default.G2_en = enabled;
            Settings.Default.Save();
        }

        public static void Clear_G2()
        {
            SignUpForm = false;
            ResetPassForm = false;
            SignUp = false;
            ResetPass = false;
            ChangePass = false;
        }

        /// <summary>
        /// Server and port are replaced only when serv is longer than 5 characters and port longer
        /// than 3; port "80" keeps the old values, while "5022" is taken. The password is saved in
        /// every case.
        /// </summary>
        public static void G1_save(string pass, string serv, string port)
        {
            G1_pass = pass;

            if (serv.Length > 5 && port.Length > 3)
            {
                G1_server = serv;
                G1_port = port;
                Settings.Default.Gserv = G1_server;
                Settings.Default.Gport = G1_port;
                Tracex.x("G1_server={0}:{1}", G1_server, G1_port);
            }

            Settings.Default.Gpass = Sha.WrP(G1_pass);
            Settings.Default.Save();
        }

        /// <summary>
        /// Same length rule for server and port; the password is stored only when spass is set,
        /// otherwise the setting is emptied and the next Pa3_Init passes an empty string to
        /// Sha.GetP.
        /// </summary>
        public static void G2_save(string login, string pass, string serv, string port, bool spass)
        {
            G2_login = login;
            G2_pass = pass;
            G2_savepass = spass;
            
            if (serv.Length > 5 && port.Length > 3) {
                G2_server = serv;
                G2_port = port;
                Settings.Default.G2_server = G2_server;
                Settings.Default.G2_port = G2_port;
                Tracex.x("G2_server={0}:{1}", G2_server, G2_port);
            }

            Settings.Default.G2_login = G2_login;
            if (G2_savepass) {
                Settings.Default.G2_pass = Sha.WrP(G2_pass);
            } else {
                Settings.Default.G2_pass = "";
            }
            Settings.Default.G2_savepass = G2_savepass;
            Settings.Default.Save();
        }

        public static void FillReg(string loginReg, string emailReg, string passReg)
        {
            LoginReg = loginReg;
            EmailReg = emailReg;
            // Only the password is trimmed; login and email are kept exactly as given.
            PassReg = passReg.Trim();

            SignUp = true;
        }

        public static void FillChangePass(string passOld, string passNew)
        {
            PassOld = passOld.Trim();
            PassNew = passNew.Trim();

            ChangePass = true;
        }

        /// <summary>
        /// Changes settings without calling Save, so they persist only when a later Save runs; the
        /// password setting is updated only when G2_savepass is set.
        /// </summary>
        public static void CopyRegLogin()
        {
            G2_login = LoginReg;
            G2_pass = PassReg;

            Settings.Default.G2_login = G2_login;
            if (G2_savepass) {
                Settings.Default.G2_pass = Sha.WrP(G2_pass);
            }
        }

        public static void FillResetPass(string emailReg)
        {
            EmailForReset = emailReg;

            ResetPass = true;
        }

        /// <summary>
        /// Like CopyRegLogin, this changes the stored password only when G2_savepass is set and
        /// does not call Save.
        /// </summary>
        public static void CopyChagePass()
        {
            G2_pass = PassNew;

            if (G2_savepass) {
                Settings.Default.G2_pass = Sha.WrP(G2_pass);
            }
        }
    }
}
