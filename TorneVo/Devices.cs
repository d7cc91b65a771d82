/* NV DEVICE unit
 */

namespace TorneVo
{
    /// <summary>
    /// Has an empty body, so calling it leaves the form unchanged.
    /// </summary>
    static class Devices
    {
        public enum Dev { P_21XX, P_8804, P_0203, P_2010, P_2023, P_1114, P_F207, P_STM, P_SWIM };

        public static void cboxDeviceInit(Form1 f1)
        {
        }
    }
}
