/*
 * Named integer command codes, mostly written in hexadecimal.
 */
namespace SylaRa
{
    public enum CmdNv : int
    {
        REQ_DEST = 0x11,
        REQ_USED = 0x12,
        /// <summary>
        /// Decimal 20, which equals 0x14.
        /// </summary>
        SET_DEST = 20,
        REQ_TYPES = 0x15,
        REQ_VERS = 0x21,
    }
}
