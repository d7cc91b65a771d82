/*
 * Declares an internal class holding a single static integer field.
 */
using System.Windows.Forms;
using System.IO.Ports;

namespace SylaRa
{
    class RfMainForm
    {
        static int a1;
    }
}
