/*
 * Holds the program-wide ShowCodes flag, set directly or through SetShowCodes.
 */
using System.Windows.Forms;

namespace Zenvofen.SelvaTec {
    static class SetUser {

        public static bool ShowCodes = false;
        
        public static void SetShowCodes(bool en)
        {
            ShowCodes = en;
        }
    }
}
