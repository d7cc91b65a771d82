using System.Windows.Forms;

namespace SylaRa
{
    class RfCboxMainForm
    {   //Rf Cbox Main Form 5 n.
        static int a1;
    }
}
