using System.Timers;

namespace Zenvofen.SelvaTec
{
    //===============================================================
    // Класс обработки дампа по шаблону
    //
    internal class DumpController
    {
        public DumpController()
        {

        }
    }
}
