namespace SylaRa
{
    public enum CmdRi : int
    {
        BOOT = 4,
        DELETE = 2,
        NONE = 0,
        NVDEST = 3,
        REG = 1,
    }
}
