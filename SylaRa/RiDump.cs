/*
 * Writes a debug snapshot to the log through RiLog.Info: first the NvVers value, then one line per
 * coordinator in RiKoords.listKoords and one line per device in RfDevices.listRfDevice.
 */
namespace SylaRa
{
    /// <summary>
    /// Отладка (кнопка Dump): координаторы и извещатели в журнал.
    /// </summary>
    static class RiDump
    {
        public static void RiDump_Debug()
        {
            RiLog.Info("Dump: {0}", RiKoords.NvVers);
            foreach (RiKoord k in RiKoords.listKoords)
            {
                // Addr is zero-based, so address 0 is logged as БРШС-1.
                RiLog.Info("БРШС-{0} версия {1} сер.{2} литера={3} сеть={4} период={5} индекс периода={6} {7}",
                    k.Addr + 1, k.Vers, k.SerNum, k.Litera, k.NumNet, k.Period, k.IndexPeriod, k.StatEx.Trim());
            }
            foreach (RfDevice d in RfDevices.listRfDevice)
            {
                RiLog.Info("{0}: {1} {2} {3}={4} уровень={5} {6}",
                    d.Ind, d.StrType, d.Descr, d.StrNvCla, d.NvZone, d.Rssi, d.Stat.Trim());
            }
        }
    }
}
