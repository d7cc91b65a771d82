namespace SylaRa
{
    /// <summary>
    /// Отладка (кнопка Demo): панель, координатор и по извещателю каждого класса без устройства.
    /// </summary>
    class RfDebug
    {
        public void FillDebug()
        {
            RiKoords.SetNvVers(new byte[] { 0x88, 0x04, 0, 0, 0x01, 0x02, 0x03 }, 0, 7);
            RiStat.set_ri_present(0);
            RiKoords.AddRiKoord(0, "01.05", "1234");
            RfDevices.AddRfDeviceDebug(0, 1, 0, 1, 4625, 80, 0, 101);   // Пирон-8
            RfDevices.AddRfDeviceDebug(0, 2, 1, 2, 8513, 70, 0, 102);   // Трубач
            RfDevices.AddRfDeviceDebug(0, 3, 2, 3, 12852, 60, 0, 103);  // ПУВ
            RfDevices.AddRfDeviceDebug(0, 4, 3, 4, 16688, 50, 0, 104);  // Комфорт
            RiKoords.UpdStat();
            RfDevices.UpdStat(true);
        }
    }
}
