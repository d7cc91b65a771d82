/*
 * Drives the session with the panel and its coordinators. Findx probes the panel version, runs
 * Find to discover coordinators and read their units, then loops, serving one job per pass until
 * cancel or failure. Each step returns 1 on success, and any other value stops the sequence and is
 * passed back. RiConnectEvent reports 1 while Find_1 rereads a coordinator and 2 when Find or
 * Find_1 completes.
 */
namespace SylaRa
{
    internal class RiSend
    {
        public static Events.IntHandler RiConnectEvent;

        public static void StatusRiConnect(int s)
        {
            if (RiConnectEvent != null)
                RiConnectEvent(s);
        }

        /// <summary>
        /// While Conn.Dummy is set, mes_61 drops version replies, so these three probes register no
        /// coordinator. Only the last probe's result is returned, and the nv version request runs
        /// after the flag is cleared.
        /// </summary>
        public static int GetVersPanel()
        {
            Tracex.d("RiSend.WaitReady");
            Conn.Dummy = true;
            RiSend2.ri_cmd_wo_present(0x61, 0);
            RiSend2.ri_cmd_wo_present(0x61, 1);
            int r = RiSend2.ri_cmd_wo_present(0x61, 2);
            Conn.Dummy = false;
            RiSend2.ri_cmd_nv_vers();
            return r;
        }


        /// <summary>
        /// Clears the coordinator's devices in RfDevices, then repeats Find's request order
        /// addressed to ri_addr alone. The result of ri_cmd_12_k1 is not checked.
        /// </summary>
        public static int Find_1(int ri_addr)
        {
            Tracex.d("RiSend.Find_1");
            int r = 0;
            RfDevices.ClearKoord(ri_addr);
            StatusRiConnect(1);
            RiSend2.pausa_with_cancel(50);
            r = RiSend2.ri_cmd_1(0x60, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_1(0x6c, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_1(0x7f15, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_1(0x15, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_1(0x35, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_1(0x55, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_1(0x95, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_k1(0x14, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_k1(0x0c, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_k1(0x01, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_k1(0x1e, ri_addr);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_k1(0x0f, ri_addr);
            if (r != 1) return r;
            RiSend2.ri_cmd_12_k1(ri_addr);
            r = RiSend2.ri_cmd_nv();
            if (r != 1) return r;

            RfDevices.UpdStat(true);
            StatusRiConnect(2);
            return r;
        }

        public static int Find()
        {
            Tracex.d("RiSend.Find");
            Ri.PAUSA = 20;
            int r = 0;
            // Discovery must return 1 before anything else. Its result goes to Conn.ResultConnect,
            // and listKoords is rebuilt so the coordinators appear before the longer reads.
            r = RiSend2.cmd_find_4();

            if (r != 1)
                return r;

            Conn.ResultConnect = r;

            RiKoords.UpdStat();

            r = RiSend2.ri_cmd_4(0x60);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_4(0x6c);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_4(0x7f15);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_4(0x15);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_4(0x35);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_4(0x55);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_4(0x95);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_32(0x14);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_32(0x0c);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_32(0x01);
            if (r != 1) return r;
            r = RiSend2.ri_cmd_32(0x1e);
            if (r != 1) return r;
            // The result of ri_cmd_12 is not checked, and FillTempList runs only after the 0x0f
            // step succeeds.
            RiSend2.ri_cmd_12();
            r = RiSend2.ri_cmd_32(0x0f);
            if (r != 1) return r;
            RfDevices.FillTempList();

            r = RiSend2.ri_cmd_nv();
            if (r != 1) return r;

            RfDevices.UpdStat(true);
            StatusRiConnect(2);
            return r;
        }


        public static int Findx()
        {
            Tracex.d("RiSend.Findx");
            int r = 0;

            Ri.PAUSA = 40;
            r = GetVersPanel();

            // The version probe's result is overwritten, so only Find decides whether the loop
            // starts. PAUSA is 40 for the probe, 20 inside Find and 10 for the loop.
            r = Find();
            if (r != 1) return r;

            Ri.PAUSA = 10;

            // i cycles from 0 to 19 and selects the extra request made on idle passes.
            int i = 0;
            while (true)
            {
                if (Conn.IsCancel())
                    break;

                // Branches are tried in priority order with one job per pass: registration,
                // deletion, nv destination, the unit queue, the coordinator queue, and then idle
                // polling.
                if (Conn.IsRfCmdReg())
                {
                    r = RiSend2.ri_cmd_stat();
                    if (r != 1) return r;

                    r = RiSend2.ri_cmd_add();
                    if (r == 1)
                        RfDevices.UpdStat(true);

                    // After a cancel, RfRegAfterCancel is set and the cancel's result is not
                    // checked.
                    if (Conn.IsRfRegCancel())
                    {
                        r = RiSend2.ri_cmd_cancel();
                        Conn.RfRegAfterCancel = true;
                    }
                }
                else if (Conn.IsRfCmdDel())
                {
                    r = RiSend2.ri_cmd_del();
                    if (r != 1) return r;
                }
                else if (Conn.IsRfCmdNvDest())
                {
                    r = RiSend2.ri_cmd_nv_dest();
                    if (r != 1) return r;
                    r = RiSend2.ri_cmd_nv_req();
                    if (r != 1) return r;
                    Conn.SetRfCmd(CmdRi.NONE);

                    RfDevices.UpdStat(false);
                }
                else if (RiQueue.IsQueue())
                {
                    r = RiSend2.ri_from_queue_one();
                    if (r != 1)
                        return r;
                }
                else if (RiQueueKoord.IsQueue())
                {
                    r = RiSend2.ri_from_queue_koord();
                    // Result 5 from the coordinator queue triggers a full reread of the current
                    // coordinator through Find_1, and Find_1's result then decides whether the
                    // loop continues.
                    if (r == 5)
                        r = Find_1(Conn.CurrentKoordAddr);
                    if (r != 1)
                        return r;
                }
                else
                {
                    // A boot request ends Findx: the command is cleared and the boot result plus
                    // one is passed to Conn.SetRfBoot.
                    if (Conn.IsRfCmdBoot())
                    {
                        r = RiSend2.KoordBoot();
                        Conn.SetRfCmd(CmdRi.NONE);
                        Conn.SetRfBoot(r + 1);
                        return r;
                    }

                    r = RiSend2.ri_cmd_stat();
                    if (r != 1) return r;

                    // On idle passes, i=0 and 10 send 0x0f, i=1 sends 0x0a, and i=2, 6, 14 and 18
                    // serve one queued command. Because i=10 matches the first test, it never
                    // reaches the third. The results of these extras are not checked.
                    if ((i % 10) == 0)
                    {
                        r = RiSend2.ri_cmd_32(0x0f);
                    }
                    else if (i == 1)
                    {
                        r = RiSend2.ri_cmd_0a();
                    }
                    else if ((i % 4) == 2)
                    {
                        if (RiQueueCmd.IsQueue())
                            r = RiSend2.ri_from_queue_cmd();
                    }
                }

                i++;
                if (i >= 20) i = 0;

                RiSend2.pausa_with_cancel(10);
            }

            return r;
        }
    }
}
