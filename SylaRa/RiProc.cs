/*
 * Starts up the radio-interface modules and empties both command queues, and wraps the search and
 * boot routines, clearing RiRec0.WaitAns after each; the search result is also kept in
 * Conn.ResultConnect.
 */
namespace SylaRa
{
    class RiProc
    {
        public static void RiProc_Init()
        {
            Conn.Conn_Init();
            Ri.Ri_Init();
            RiStat.RiStat_Init();
            RiKoords.RiKoords_Init();
            RfDevices.RfDevices_Init();
            RiQueue.Clear();
            RiQueueKoord.Clear();
        }

        public static int Proc()
        {
            Tracex.d("RiProc.Proc");

            int r = RiSend.Findx();

            Conn.ResultConnect = r;
            RiRec0.WaitAns = 0;
            return r;
        }



        public static int Boot()
        {
            Tracex.d("RiProc.Boot");
            int r = RiSend2.KoordBoot();
            RiRec0.WaitAns = 0;
            return r;
        }

        /// <summary>
        /// Clears the boot flag, then spins without pausing until Conn.GetRfBoot becomes nonzero,
        /// and returns 1 only when that value was 2: 2 gives 1, while 1 or 3 give 0.
        /// </summary>
        public static int WhileBoot()
        {
            int r = 0;
            Tracex.x("---------------- while boot");
            Conn.SetRfBoot(0);

            for (; ; )
            {

                r = Conn.GetRfBoot();
                if (r != 0) break;
            }
            r--;
            Tracex.x("---------------- end while boot, res={0} ", r);
            if (r != 1) r = 0;

            return r;
        }
    }
}
