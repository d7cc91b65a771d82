namespace SylaRa
{
    /// <summary>
    /// Состояние связи с панелью: флаги отмены и подключения, текущие координатор и извещатель,
    /// команда для цикла RiSend.Findx (связывание, удаление, назначение, обновление ПО) и ее итог.
    /// </summary>
    static class Conn
    {
        static bool cancel;
        static bool cancelBoot;
        static bool rfConnect;
        static bool rfRegCancel;
        static CmdRi rfCmd = CmdRi.NONE;
        static int rfBoot;

        public static bool Dummy;           // ответ 0x61 только проверка, координатор не добавлять
        public static bool CloseAfterProg;  // порт открыт подключением, закрыть после него
        public static bool BootFromKeyP;    // окно обновления открыто по Ctrl+P
        public static bool FlagRfBoot;      // идет обновление ПО, ответы начинаются с 0xFA
        public static int ResultConnect;
        public static int CurrentKoord;
        public static int CurrentKoordAddr;
        public static int CurrentDevice;

        // параметры команды
        public static int RfCmdAddr;
        public static int RfCmdCla;
        public static int RfCmdChan;
        public static int RfCmdNvCla;
        public static int RfCmdResult;
        public static int CntTry;
        public static MesNvDest mesNvDest = new MesNvDest();

        // итог связывания
        public static bool RfRegOk;
        public static bool RfRegErr;
        public static bool RfRegAfterOk;
        public static bool RfRegAfterCancel;
        public static bool RfRegAfterError;

        public static void Conn_Init()
        {
            cancel = false;
            cancelBoot = false;
            rfConnect = false;
            Dummy = false;
            FlagRfBoot = false;
            ResultConnect = 0;
            CurrentKoord = 0;
            rfBoot = 0;
            SetRfCmd(CmdRi.NONE);
        }

        public static void SetCancel(bool c) { cancel = c; }
        public static bool IsCancel() { return cancel; }
        public static void SetCancelBoot(bool c) { cancelBoot = c; }
        public static bool IsCancelBoot() { return cancelBoot; }

        public static void SetRfConnect() { rfConnect = true; }
        public static void ClrRfConnect() { rfConnect = false; }
        public static bool IsRfConnect() { return rfConnect; }

        public static void SetRfCurrentDevice(int ind) { CurrentDevice = ind; }

        // новая команда сбрасывает итог предыдущей
        public static void SetRfCmd(CmdRi cmd)
        {
            rfCmd = cmd;
            rfRegCancel = false;
            RfRegOk = false;
            RfRegErr = false;
            RfRegAfterOk = false;
            RfRegAfterCancel = false;
            RfRegAfterError = false;
            CntTry = 0;
        }

        public static void SetRfCmd(CmdRi cmd, int addr)
        {
            SetRfCmd(cmd);
            RfCmdAddr = addr;
        }

        public static void SetRfCmd(CmdRi cmd, int ri, int cla, int chan, int nvcla)
        {
            SetRfCmd(cmd, ri);
            RfCmdCla = cla;
            RfCmdChan = chan;
            RfCmdNvCla = nvcla;
        }

        public static void SetRfCmd(CmdRi cmd, int destZone, RfDevice r)
        {
            MesNvDest m = new MesNvDest();
            m.zone = destZone;
            m.ri_addr = r.Ri;
            m.cla = r.Cla;
            m.chan = r.Chan;
            m.ncla = r.NvCla;
            m.type = r.Type;
            m.chan_in_ou = r.ChanInOu;
            m.oug = r.Oug;
            mesNvDest = m;
            SetRfCmd(cmd, r.Ri);
        }

        public static bool IsRfCmdReg() { return rfCmd == CmdRi.REG; }
        public static bool IsRfCmdDel() { return rfCmd == CmdRi.DELETE; }
        public static bool IsRfCmdNvDest() { return rfCmd == CmdRi.NVDEST; }
        public static bool IsRfCmdBoot() { return rfCmd == CmdRi.BOOT; }

        public static void SetRfRegCancel() { rfRegCancel = true; }
        public static bool IsRfRegCancel() { return rfRegCancel; }
        public static bool IsRfRegAfterOk() { return RfRegAfterOk; }
        public static bool IsRfRegAfterCancel() { return RfRegAfterCancel; }
        public static bool IsRfRegAfterError() { return RfRegAfterError; }

        // обновление ПО координатора через цикл связи
        public static void SetKoordBoot(int addr)
        {
            cancelBoot = false;
            FlagRfBoot = true;
            SetRfCmd(CmdRi.BOOT, addr);
        }

        // 0 - идет, иначе итог обновления + 1
        public static void SetRfBoot(int r)
        {
            rfBoot = r;
            if (r != 0)
                FlagRfBoot = false;
        }
        public static int GetRfBoot() { return rfBoot; }
    }
}
