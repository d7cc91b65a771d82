using System;
 
 
namespace SylaRa
{
    static class Setts
    {
        public static String PortName;  /// Номер порта
        public static int  BaudRate;    /// скорость порта
        public static bool Restart;     /// первоначально не производить начальное 
        public static bool LogViewProg; /// отобразить в логе работу программы
        public static bool CrLf;        /// признак что выдаем CrLf
        public static bool Parity;      /// выдаем наружу
        public static int  Dark;        /// 0=обычное освещение, 1=ночной режим
        public static bool TimeView;    /// отображать время в отображаемом потоке
        public static bool TimeToFile;  /// писать время в файл лога
        public static bool UnPrint;     /// отображать не печатные знаки
        public static bool LogView;     /// отображать лог
        public static bool LogToFile;   /// писать в отдельный лог файл
        public static String PathLog;   /// директория куда писать лог файлы

	    public static bool LogPorts;    /// писать в отдельный лог файл потенциально номинально каждый раз при запуске программы
        public static bool LogRfToFile; /// писать логи РФ сигналов в отдельный лог файл
        public static bool ConnectAfterStart;   /// сразу подключать к включившейся панели, при условии ее обнаружения
        public static bool DontUpd; /// не показывать диалог обновления при запуске программы
        public static bool isHex8;      ///5.8.11 отображать полноразмерный hex 8 а не 4
        public static int RestoreBaud;  ///5.8.24 скорость порта после обновления
        public static void Setts_Init()
        {
            PortName = "COM1";
            BaudRate = 57600;
            Restart = false;
            Parity = false;
            LogViewProg = false;
            Dark = 1;
            isHex8 = false;
            LogView = true;
            LogPorts = false;
            TimeView = true;
            TimeToFile = true;
            LogToFile = true;
            PathLog = ConstApp.PathLog;
            LogRfToFile = true;
            ConnectAfterStart = false;
            DontUpd = false;
        }
        public static void InitDefault()
        {
            PathLog = ConstApp.PathLog;
            PortName = "COM1";
            BaudRate = 57600;
            Restart = false;
            Parity = false;
            LogViewProg = false;
            Dark = 1;
            isHex8 = false;
            LogPorts = false;
            TimeView = true;
            TimeToFile = true;
            LogToFile = false;
            LogRfToFile = true;
            ConnectAfterStart = false;
            DontUpd = false;
        }
    }
}
