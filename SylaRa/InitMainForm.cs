using System.Windows.Forms;


namespace SylaRa
{
    class InitMainForm
    {   //initial 2 n.
        static int a1;
    }   // class
}   // namespace
