/*
 * Declares an internal class whose only member is a private static int, zero by default.
 */
using System.Windows.Forms;

namespace SylaRa
{
    class RfDeviceDgv
    {   //initial 6 n.
        static int a1;
    }
}
