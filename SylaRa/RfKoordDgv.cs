/*
 * Declares an internal class with one private static int field, zero until assigned inside it.
 */
using System.Windows.Forms;

namespace SylaRa
{
    class RfKoordDgv
    {   //initial 3 n.
        static int a1;
    }
}
