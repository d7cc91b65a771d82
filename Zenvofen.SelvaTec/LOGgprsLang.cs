/*
 * Declares an empty class that has only a parameterless constructor.
 */
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    class LOGgprsLang
    {
        public LOGgprsLang()
    { 
    }
    }
}
