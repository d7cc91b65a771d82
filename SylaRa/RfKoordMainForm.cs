/*
 * Declares an internal class holding just one private static int, which the runtime initialises to
 * zero.
 */
using System.Windows.Forms;

namespace SylaRa
{
    class RfKoordMainForm
    {   //initial 8 n.
        static int a1;
    }
}
