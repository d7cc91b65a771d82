/*
 * Send-and-wait loops over RiSend0 and RiRec0. Each attempt clears RecAns with ScWait, sends the
 * frame built from RiSend0's fields, and polls RecAns, which the receive path sets. A method
 * returns 1 on an answer, 2 on cancel, and 0 after all attempts fail. The methods differ in
 * attempt count, pause before sending, and poll count and interval.
 */
using System.Threading;

namespace SylaRa
{
    class Send1
    {
        public static int send_rec_ri()
        { //== слать и ждать ответ
            int cnt_try, j;
            int pausa = 10;
            for (cnt_try = 0; cnt_try < 2; cnt_try++)
            {
                Thread.Sleep(Ri.PAUSA);
                // The second attempt carries the repeat flag 128.
                RiSend0.SetRepeat(cnt_try);
                // ScWait must run before SendRfRi, so a fast reply is not wiped out and a stale
                // flag is not taken as this answer.
                RiRec0.ScWait();
                RiSend0.SendRfRi();
                // Ten polls 40 ms apart give each attempt about 400 ms, after a PAUSA of 10 ms.
                for (j = 0; j < pausa; j++)
                {
                    if (RiRec0.RecAns != 0)
                        return 1;
                    if (Conn.IsCancel())
                        return 2;
                    Thread.Sleep(40);
                }
            }
            Tracex.d("Send1.send_rec_ri, not ans {0:X4} {1}",
                RiSend0.TrCmd, RiSend0.TrAddress);
            return 0;
        }

        public static int send_rec_ri_nv()
        { //== слать и ждать ответ
            int cnt_try, j;
            for (cnt_try = 0; cnt_try < 2; cnt_try++)
            {
                Thread.Sleep(2);
                RiSend0.SetRepeat(cnt_try);
                RiRec0.ScWait();
                RiSend0.SendRfRi();
                // Two attempts, each after a 2 ms pause, then 60 polls of 5 ms: about 300 ms each.
                for (j = 0; j < 60; j++)
                {
                    if (RiRec0.RecAns != 0)
                        return 1;
                    if (Conn.IsCancel())
                        return 2;
                    Thread.Sleep(5);
                }
            }
            Tracex.d("Send1.send_rec_ri_nv, not ans {0:X4} {1}",
                RiSend0.TrCmd, RiSend0.TrAddress);
            return 0;
        }

        public static int send_rec_ri_repeat(int cnt_try)
        { //== слать и ждать ответ
            int j;
            // One attempt only: the caller's cnt_try decides the repeat flag, and the wait is 20
            // polls of 5 ms, about 100 ms.
            Thread.Sleep(Ri.PAUSA);
            {
                RiSend0.SetRepeat(cnt_try);
                RiRec0.ScWait();
                RiSend0.SendRfRi();
                for (j = 0; j < 20; j++)
                {
                    if (RiRec0.RecAns != 0)
                        return 1;
                    if (Conn.IsCancel())
                        return 2;
                    Thread.Sleep(5);
                }
            }
            Tracex.d("Send1.send_rec_ri_repeat, not ans {0:X4} {1}",
                RiSend0.TrCmd, RiSend0.TrAddress);
            return 0;
        }

        public static int send_rec_ri_slow()
        { //== слать и ждать ответ, медленно
            int cnt_try, j;
            for (cnt_try = 0; cnt_try < 2; cnt_try++)
            {
                Thread.Sleep(Ri.PAUSA);
                RiSend0.SetRepeat(cnt_try);
                RiRec0.ScWait();
                RiSend0.SendRfRi();
                // Same 100 ms window per attempt as send_rec_ri_repeat, over two attempts.
                for (j = 0; j < 20; j++)
                {
                    if (RiRec0.RecAns != 0)
                        return 1;
                    if (Conn.IsCancel())
                        return 2;
                    Thread.Sleep(5);
                }
            }
            Tracex.d("Send1.send_rec_ri_slow, not ans {0:X4} {1}",
                RiSend0.TrCmd, RiSend0.TrAddress);
            return 0;
        }
        //===
        public static int send_rec_ri_boot()
        { //== слать и ждать ответ
            int cnt_try, j;
            int repeatx = 4;
            int pausax = 20;
            // Command 2 gets 10 attempts instead of 4. Each attempt waits 20 polls of 10 ms, about
            // 200 ms, with no pause before sending; cancel is checked by IsCancelBoot.
            if (RiSend0.TrCmd == 0x02)
            {
                repeatx = 10;
            }
            for (cnt_try = 0; cnt_try < repeatx; cnt_try++)
            {
                RiRec0.ScWait();
                RiSend0.SendRfRiBoot();
                for (j = 0; j < pausax; j++)
                {
                    if (RiRec0.RecAns != 0)
                    {
                        return 1;
                    }
                    if (Conn.IsCancelBoot())
                        return 2;
                    Thread.Sleep(10);
                }
            }
            Tracex.x("Send1.send_rec_ri_boot, not ans {0:X4} {1}",
                RiSend0.TrCmd, RiSend0.TrAddress);
            return 0;
        }
    }
}
