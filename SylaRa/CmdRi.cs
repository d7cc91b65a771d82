namespace SylaRa
{
    public enum CmdRi : int
    {
        BOOT = 4,
        DELETE = 2,
        NONE = 0,
        NVDEST = 3,
        REG = 1,

        // команды извещателю (коды RiSend2: после 2,6,7,8,25 читается 1, после 13 - 12,
        // после 19 - 18, после 11 - 10)
        SET_ARM = 2,
        SET_BELL = 6,
        SET_LED = 7,
        SET_RECOG = 8,
        SET_CODING = 25,
        SET_PERIOD = 13,
        SET_RECOGC = 19,
        SET_RECOGPRE = 27,
        SET_OUT = 9,
        SET_COUNTER = 11,

        // запросы после связывания
        C_1 = 1,
        C_12 = 12,
        C_15 = 15,
        C_18 = 18,
        C_30 = 30,
    }
}
