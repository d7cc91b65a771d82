/*
 * Holds the state of one radio device record and turns received status, sensor and configuration
 * bytes into flags, display strings and a row color. A record is identified by Ri, Cla and Chan,
 * plus ChanInOu, which picks one of several records that share a device type. The constructor
 * derives the type name, the setting class (NvCla) and the first status texts from these values.
 * The DeviceUpd* methods and SetRssi return true only when a stored value changed, and they
 * recompute Stat, StatEx and RColor as needed. SetNvNum binds the record to a configured number
 * and sets Mis through RiNv lookups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SylaRa
{
    class RfDevice
    {
        // типы с двумя записями на один канал: вторая (номер 1) - сенсор температуры (NvCla 4),
        // ее ищут UpdRssi, RiSetVers, RiUpdSensor и GetDeviceByChanForSens
        public enum DeviceType
        {
            BUTTON_4_TYPE = 5393,   // Фотон-19
            SENSOR_TYPE = 4625,     // Пирон-8
        }

        /// <summary>
        /// Last accepted raw status bytes. DeviceUpdStat compares them to detect a change, and
        /// LogStatus reads them as the previous state, so they are saved only after logging.
        /// </summary>
        private int stat_b1; // байт состояния1 устройства
        private int stat_b2;
        private int stat_b3;

        public int Ind; // Порядковый номер
        /// <summary>
        /// Stored zero-based; every text and log shows Ri + 1.
        /// </summary>
        public int Ri; // Индекс (нумерация упрв.устройств в сети)
        public int Cla; // Класс
        /// <summary>
        /// Stored zero-based like Ri; Descr and the logs show Chan + 1.
        /// </summary>
        public int Chan; // Схема адресации в классе
        public int Type; // Тип
        public int Rssi; // Уровень связи
        public string StrType;  // Строкове представление типа
        public string Descr; //   Текст описания элемента
        public bool Enabled; // True - работаем, иначе - устройство потеряно
        public int Oug;

        // Для ОУ
        public int ChanInOu;  // Номер выхода джля ОУ

        // Природа датчика для настройки
        public int NvCla;

        /// <summary>
        /// Configured number set by SetNvNum and passed to the RiNv type lookups in the checkMis*
        /// methods.
        /// </summary>
        public int NvZone;

        // Строковое представление природы датчика
        public string StrNvCla;

        // Строковое представление природы датчика в дательном падеже
        public string StrNvClaR;

        // статус
        public static int WRONG_VALUE = 0x00ffffff;
        public bool Absent; // Потеря связи
        public bool Alarm;
        public bool Tamp;
        public bool Bat; // Бат.РИ - отказ
        public bool Bat2; // РП - отказ
        public bool Bat3; // Дополнительное питание - отказ
        public bool FireTrbl; // Неиспр пож
        /// <summary>
        /// Set by either recognition-channel bit of b2, together with TrblRecogChan or
        /// ErrRecogChan, so IsOk and GetStat cover both through this one flag.
        /// </summary>
        public bool Trbl;
        public bool TrblRecogChan; // Неисправность обнаружительного канала
        public bool ErrRecogChan; // Отказ обнаружительного канала
        public bool Coding;
        public bool Armed;
        public bool Led;
        public bool Bell;
        public bool Recog;
        /// <summary>
        /// 255 means no value has been received yet; DeviceUpd12 replaces it with a 0..15 nibble,
        /// and GetStrRecogChan returns nothing while it is 255.
        /// </summary>
        public int RecogChan; // канал распознавания
        public bool TurnOn;

        /// <summary>
        /// Period and IndexPeriod are the low and high nibbles of the byte handled by DeviceUpd0C;
        /// the constructor starts them at 3 and 1.
        /// </summary>
        public int Period;
        public int IndexPeriod;
        public string Vers; // Версия (1.07 -> 1 07)
        public string SerNum; // Серийный номер (как инт в виде строки.)

        /// <summary>
        /// Second recognition value, filled only for type 4368 (Феникс) from the high nibble in
        /// DeviceUpd12; 255 until then.
        /// </summary>
        public int RecogChan_2;

        // Рассчётные данные
        public string Stat; // Строковое представление состояния
        /// <summary>
        /// Longer status text than Stat; it also carries the link level, so SetRssi refreshes it.
        /// </summary>
        public string StatEx;
        /// <summary>
        /// Assigned only in DeviceUpdStat, so it keeps the default Color value until the first
        /// status bytes that differ from the stored ones arrive.
        /// </summary>
        public Color RColor;

        /// <summary>
        /// WRONG_VALUE means no reading; DeviceUpdSensor replaces it, and GetStat/GetStatEx append
        /// StrSensValue only when it differs.
        /// </summary>
        public int SensValue;
        public string StrSensValue;
        /// <summary>
        /// Recomputed only by checkMismatch, which starts by clearing it.
        /// </summary>
        public bool Mis;   // несоответствие нпастроенному сенсору, ЗОне или выходу

        /// <summary>
        /// Leaves every field at its language default: null strings, false flags, zero numbers.
        /// </summary>
        public RfDevice()
        {

        }

        /// <summary>
        /// Copies only the eight identity and link fields; strings, status flags, NvCla, ChanInOu
        /// and the sensor value keep their defaults.
        /// </summary>
        public RfDevice(RfDevice r1)
        {
            this.Ind = r1.Ind;
            this.Ri = r1.Ri;
            this.Cla = r1.Cla;
            this.Chan = r1.Chan;
            this.Oug = r1.Oug;
            this.Type = r1.Type;
            this.Rssi = r1.Rssi;
            this.NvZone = r1.NvZone;

        }



        // Конструктор
        public RfDevice(int ind, int ri, int cla, int chan, int oug, int type, int rssi, int n, int ser)
        {
            // Builds a complete record. The setup order matters: Rssi is stored before GetStatEx
            // because that text embeds the level, and ClrStatus and SensValue run before GetStat
            // so the first text is built from cleared flags.
            this.Ind = ind;
            this.Ri = ri;
            Cla = cla;
            Chan = chan;
            this.Oug = oug;
            Type = type;
            this.Rssi = rssi;
            NvZone = 0;
            this.Mis = false;

            // Shows one-based numbers: ri = 0, cla = 1, chan = 4 gives "К.1 Класс:1 Адрес:5".
            Descr = String.Format("К.{0} Класс:{1} Адрес:{2}", this.Ri + 1, Cla, Chan + 1);
            Type = type;
            StrType = GetTypeRi(Type, n);

            SetStrNvCla(Cla, Type, n);


            this.ChanInOu = n;
            this.Enabled = true;
            // With all flags cleared, IsOk is true, so Stat starts as "Норма\r\n" and StatEx as
            // "Норма\r\nУровень=<rssi>%".
            this.ClrStatus();
            this.SensValue = RfDevice.WRONG_VALUE;
            this.Stat = GetStat();
            this.StatEx = GetStatEx();
            this.Period = 3;
            this.IndexPeriod = 1;
            this.Vers = "x";
            this.SerNum = ser.ToString();

            this.stat_b1 = 0;
            this.stat_b2 = 0;
            this.stat_b3 = 0;

            // 255 marks both recognition values as not yet received (see GetStrRecogChan and
            // GetStrRecogChan_2).
            this.RecogChan = 255;
            this.RecogChan_2 = 255;

        }

        /// <summary>
        /// Returns true only when the level differs from the stored one. Only StatEx is rebuilt,
        /// because Stat does not contain the level.
        /// </summary>
        public bool SetRssi(int rssi)
        {
            bool rv = false;
            if (this.Rssi != rssi)
            {
                this.Rssi = rssi;
                RiLog.Debug3("[ri] UpdRssi, ri={0} chan={1} rssi={2}", this.Ri + 1, this.Chan + 1, rssi);
                rv = true;
                StatEx = GetStatEx();
            }
            return rv;
        }


        /// <summary>
        /// Rederives the type name, NvCla and ChanInOu for a new type or channel. Mis is recomputed
        /// only by SetNvNum, so it is not refreshed here.
        /// </summary>
        public void SetType(int type, int n)
        {
            Type = type;
            StrType = GetTypeRi(Type, n);
            SetStrNvCla(Cla, Type, n);
            ChanInOu = n;

        }

        public void SetInd(int ind)
        {
            Ind = ind;
        }

        public void Disable()
        {
            Enabled = false;
        }

        // типы
        public string GetTypeRi(int t, int n)
        {
            // Maps a numeric type code to its display name; n is the channel within the device and
            // only adds a suffix. An unknown code returns an empty string.
            string rv = "";

            switch (t)
            {
                case 1058:
                    rv = "БРШС-РК-РТР";
                    break;
                case 1315:
                    rv = "БРШС-РТР";
                    break;
                case 1818:
                    rv = "БРШС-РК-485 исп.1";
                    break;
                case 2595:
                    rv = "БРШС-РТР исп.2";
                    break;
                case 2859:
                    rv = "Розетка-РТР";
                    break;
                case 4417:
                    rv = "ПД-РК";
                    break;
                case 4433:
                    rv = "ИПР-РК";
                    break;
                case 4485:
                    rv = "СТЗ-РК";
                    break;
                case 4737:
                    rv = "СТЗ исп.1";
                    break;
                case 5409:
                    rv = "МК-РК";
                    break;
                case 5669:
                    rv = "МК исп.1";
                    break;
                case 5921:
                    rv = "МК исп.2";
                    break;
                case 5665:
                    rv = "МК исп.3";
                    break;
                case 6176:
                    rv = "МК исп.4";
                    break;
                case 5137:
                    rv = "Фотон-12";
                    break;
                case 5393:
                    rv = "Фотон-19";
                    // Фотон-19 and Пирон-8 have two records: n = 0 is the IR part, and any other n
                    // is the temperature part, which SetStrNvCla turns into a sensor.
                    if (n == 0)
                        rv += " (ИК)";
                    else
                        rv += " (температура)";
                    break;
                case 5648:
                    rv = "Фотон-Ш2";
                    break;
                case 5905:
                    rv = "Фотон-12Б";
                    break;
                case 4625:
                    rv = "Пирон-8";
                    if (n == 0)
                        rv += " (ИК)";
                    else
                        rv += " (температура)";
                    break;
                case 4881:
                    rv = "Пирон-8Б";
                    break;
                case 6160:
                    rv = "Пирон-Ш2";
                    break;
                case 5904:
                    rv = "Пирон-4";
                    break;
                case 5392:
                    rv = "Пирон-5";
                    break;
                case 6416:
                    rv = "Пирон-6";
                    break;
                case 6432:
                    rv = "МВ3-РК";
                    // For n above 2 the name gets no suffix.
                    if (n == 0)
                        rv += " 1";
                    else if (n == 1)
                        rv += " 2";
                    else if (n == 2)
                        rv += " 3";
                    break;
                case 5472:
                    rv = "Пирон-7";
                    if (n == 0)
                        rv += " (Акуст)";
                    else
                        rv += " (ИК)";
                    break;
                case 5728:
                    rv = "Пирон-7Б";
                    break;
                case 4368:
                    rv = "Феникс";
                    break;
                case 4465:
                    rv = "ПТ-РК";
                    break;
                case 4913:
                    rv = "Стекло-3";
                    break;
                case 5680:
                    rv = "Звон";
                    if (n == 0)
                        rv += " (Акуст)";
                    else
                        rv += " (СМК)";
                    break;
                case 5169:
                    rv = "Грань";
                    break;
                case 6240:
                    rv = "Витрина";
                    break;
                case 5424:
                    rv = "Грань мини";
                    break;
                case 4448:
                    rv = "Стеклопакет";
                    break;
                case 8513:
                    rv = "Трубач";
                    if (n == 0)
                        rv += " (Звук)";
                    else
                        rv += " (Свет)";
                    break;
                case 8497:
                    // This type always gets the light suffix, whatever n is.
                    rv = "Трубач-Т";
                    rv += " (Свет)";
                    break;
                case 8528:
                    rv = "Трубач-К";
                    if (n == 0)
                        rv += " (Звук)";
                    else
                        rv += " (Свет)";
                    break;
                case 8786:
                    rv = "Трубач-У";
                    if (n == 0)
                        rv += " (Звук)";
                    else
                        rv += " (Свет)";
                    break;
                case 8474:
                    rv = "ИР-РК";
                    break;
                case 9498:
                    rv = "ИР исп.1";
                    break;
                case 8986:
                    rv = "ИР исп.2";
                    break;
                case 8559:
                    rv = "ИР Ридом";
                    break;
                case 8730:
                    rv = "ИР исп.3";
                    break;
                case 8769:
                    rv = "ПД-РК-А";
                    if (n == 0)
                        rv += " (Пожар)";
                    else
                        rv += " (Звук)";
                    break;
                case 9242:
                    rv = "Розетка";
                    break;
                case 9754:
                    rv = "Розетка исп.1";
                    break;
                case 8481:
                    rv = "БКВ-РК";
                    break;
                case 8467:
                    rv = "БРВ-РК";
                    break;
                case 8736:
                    rv = "АКВА";
                    break;
                case 12592:
                    rv = "КТС";
                    break;
                // Codes 12852 and 13108 give the same name.
                case 12852:
                    rv = "ПУВ";
                    break;
                case 13108:
                    rv = "ПУВ";
                    break;
                case 13364:
                    rv = "ПУВ исп.1";
                    break;
                case 13360:
                    rv = "КТС исп.1";
                    break;
                case 13616:
                    rv = "КТС исп.2";
                    break;
                case 12560:
                    rv = "МВ-3";
                    break;
                case 16661:
                    rv = "Цельсий";
                    break;
                case 16672:
                    rv = "Счетчик";
                    break;
                case 16688:
                    rv = "Комфорт";
                    if (n == 0)
                        rv += " (температура)";
                    else if (n == 1)
                        rv += " (влажность)";
                    break;
                default:
                    break;


            }

            return rv;
        }

        /// <summary>
        /// Picks the setting class and its nominative and dative labels from the device class, with
        /// type overrides. By default NvCla equals cla and the label is "Зона"; a class outside
        /// 1..4 keeps both. The resulting NvCla decides which checkMis* routine checkMismatch runs.
        /// </summary>
        public void SetStrNvCla(int cla, int type, int n)
        {
            StrNvCla = "Зона";
            StrNvClaR = "зоне";
            NvCla = cla;

            if (cla == 1)
            {

                // The temperature record (n == 1) of Пирон-8 or Фотон-19 is configured as a
                // sensor, so NvCla becomes 4 even though cla is 1.
                if (type == 4625 && n == 1)
                {
                    StrNvCla = "Сенсор";
                    StrNvClaR = "сенсору";
                    NvCla = 4;
                }
                else if (type == 5393 && n == 1)
                {
                    StrNvCla = "Сенсор";
                    StrNvClaR = "сенсору";
                    NvCla = 4;
                }
            }
            else if (cla == 2)
            {
                StrNvCla = "Выход";
                StrNvClaR = "выходу";
                // Channel 0 of ПД-РК-А, a class-2 device, is configured as a zone (NvCla 1), and
                // IsRiFire counts that record as a fire device.
                if (type == 8769 && n == 0)
                {
                    StrNvCla = "Зона";
                    StrNvClaR = "зоне";
                    NvCla = 1;
                }
            }
            else if (cla == 3)
            {
                StrNvCla = "Польз.";
                StrNvClaR = "пользователю";
            }
            else if (cla == 4)
            {
                StrNvCla = "Сенсор";
                StrNvClaR = "сенсору";
            }
        }

        /// <summary>
        /// Stores the configured number and rechecks at once whether its configured kind matches
        /// this device.
        /// </summary>
        public void SetNvNum(int num)
        {
            NvZone = num;
            checkMismatch();
        }


        /// <summary>
        /// Coding, Armed, Led, Bell and Recog are reset here too, so a status update can clear
        /// them. Rssi, SensValue and the recognition values are left alone.
        /// </summary>
        private void ClrStatus()
        {
            this.Absent = false;
            this.Alarm = false;
            this.Tamp = false;
            this.Bat = false;
            this.Bat2 = false;
            this.Bat3 = false;
            this.FireTrbl = false;
            this.Trbl = false;
            this.TrblRecogChan = false;
            this.ErrRecogChan = false;
            this.Coding = false;
            this.Armed = false;
            this.Led = false;
            this.Bell = false;
            this.Recog = false;
            this.TurnOn = false;

        }


        /// <summary>
        /// Absent, TurnOn, Coding, Armed and the indicator flags do not count; the two
        /// recognition-channel faults count through Trbl.
        /// </summary>
        private bool IsOk()
        {
            if (
                this.Alarm == false &&
                this.Tamp == false &&
                this.Bat == false &&
                this.Bat2 == false &&
                this.Bat3 == false &&
                this.Trbl == false &&
                this.FireTrbl == false
                ) return true; else return false;

        }

        /// <summary>
        /// Decodes three status bytes into flags. It returns false and changes nothing when all
        /// three equal the stored bytes. Since the stored bytes start at 0, an all-zero first
        /// status is treated as no change.
        /// </summary>
        public bool DeviceUpdStat(int b1, int b2, int b3)
        {
            int t;
            if (stat_b1 == b1 && stat_b2 == b2 && stat_b3 == b3) return false;


            // Clears the old flags first; otherwise a flag whose bit has dropped would stay set,
            // because the decoding below only sets flags.
            ClrStatus();

            // Low two bits of b1: 1 means Alarm, and 2 or 3 both mean FireTrbl. Example b1 = 0x03
            // gives FireTrbl without Alarm.
            t = b1 & (3);
            if (t == 1)
                Alarm = true;
            else if (t == 2)
                FireTrbl = true;
            else if (t == 3)
                FireTrbl = true;

            // Any bit in the high nibble of b1 means TurnOn; bits 0x0C of b1 are not read.
            if ((b1 & 0xf0) != 0)
                TurnOn = true;


            // b2 bits: 0x40 Tamp, 0x20 Bat, 0x10 Bat2, 0x08 Absent, 0x04 and 0x02 the
            // recognition-channel faults, 0x01 Bat3; bit 0x80 is not read.
            if ((b2 & (64)) != 0)
                Tamp = true;
            if ((b2 & (32)) != 0)
                Bat = true;
            if ((b2 & (16)) != 0)
                Bat2 = true;
            if ((b2 & (8)) != 0)
                Absent = true;
            if ((b2 & (4)) != 0)
            {
                Trbl = true;
                TrblRecogChan = true;
            }
            if ((b2 & (2)) != 0)
            {
                Trbl = true;
                ErrRecogChan = true;
            }
            if ((b2 & (1)) != 0)
                Bat3 = true;

            // b3 bits: 0x80 Led, 0x40 Recog, 0x20 Bell, 0x08 Coding, 0x01 Armed. Example b3 = 0x09
            // sets Coding and Armed.
            if ((b3 & (128)) != 0)
                Led = true;
            if ((b3 & (64)) != 0)
                Recog = true;
            if ((b3 & (32)) != 0)
                Bell = true;
            if ((b3 & (8)) != 0)
                Coding = true;
            if ((b3 & (1)) != 0)
                Armed = true;

            // The texts and color must be rebuilt after the flags are set, because they read only
            // the flags.
            Stat = GetStat();
            RColor = GetColor();
            StatEx = GetStatEx();

            RiLog.Debug3("[ri] upd stat: ri:{0} cla:{1} ch:{2} b1={3:X2} b2={4:X2} b3={5:X2}",
                Ri + 1, Cla, Chan + 1, b1, b2, b3);

            // Must run before the stored bytes are replaced, because LogStatus takes the previous
            // state from stat_b1 and stat_b2.
            LogStatus(b1, b2, b3);

            // Saving the bytes last makes the next call with the same bytes return false at the
            // top.
            stat_b1 = b1;
            stat_b2 = b2;
            stat_b3 = b3;

            return true;
        }


        /// <summary>
        /// Writes one info line only for changes in alarm, turn-on or tamper. The old state is
        /// decoded from the stored bytes with the same bit rules as DeviceUpdStat, and the new
        /// state comes from the current flags.
        /// </summary>
        private void LogStatus(int b1, int b2, int b3)
        {
            bool a1;
            bool bTamp;
            bool cTurnOn;
            int c;

            a1 = false;
            bTamp = false;
            cTurnOn = false;
            // Only the value 1 counts as the old alarm, matching how DeviceUpdStat sets Alarm.
            c = stat_b1 & (3);
            if (c == 1)
                a1 = true;
            if ((stat_b1 & 0xf0) != 0)
                cTurnOn = true;

            if ((stat_b2 & (64)) != 0)
                bTamp = true;

            StringBuilder sb = new StringBuilder();



            // Each changed item is joined with ", ". For example, a new alarm and a new tamper log
            // "<type name> Тревога, Тампер".
            if (a1 != Alarm)
            {
                if (sb.Length > 0) sb.Append(", ");

                if (Alarm)
                    sb.Append("Тревога");
                else
                    sb.Append("Восстановление");

            }
            if (cTurnOn != TurnOn)
            {
                if (sb.Length > 0) sb.Append(", ");

                if (TurnOn)
                    sb.Append("Включение");
                else
                    sb.Append("Выключение");

            }

            if (bTamp != Tamp)
            {
                if (sb.Length > 0) sb.Append(", ");

                if (Tamp)
                    sb.Append("Тампер");
                else
                    sb.Append("Восст.тампера");
            }

            // Nothing is logged when none of the three items changed, such as a change that
            // touches only battery bits.
            if (sb.Length < 1) return;

            RiLog.Info(StrType + " " + sb.ToString());

        }

        /// <summary>
        /// Builds the short multi-line status from the flags. Order matters: loss of link hides
        /// everything else, and a normal state replaces the fault lines, but turn-on and the sensor
        /// reading are still appended afterwards.
        /// </summary>
        private string GetStat()
        {
            string rv = "";

            rv = "";
            // Returns early, so a lost device shows neither its last reading nor its turn-on
            // state.
            if (Absent == true)
            {
                rv = "Потеря связи";
                return rv;
            }
            if (Alarm == true)
            {
                rv = "Тревога\r\n";
            }
            if (Tamp == true)
            {
                rv += "Тампер\r\n";
            }
            if (Bat == true)
            {
                rv += "батарея\r\n";
            }
            if (Bat2 == true)
            {
                rv += "рез.питание\r\n";
            }
            if (Bat3 == true)
            {
                rv += "доп.питание\r\n";
            }
            if (Trbl == true)
            {
                rv += "Неиспр.\r\n";
            }
            if (FireTrbl == true)
            {
                rv += "Пожар.неиср.\r\n";
            }
            // This assignment, not an append, discards what came before, which is empty whenever
            // IsOk is true.
            if (IsOk() == true)
            {
                rv = "Норма\r\n";
            }
            // Example: a normal device that is turned on shows "Норма\r\nВключен\r\n".
            if (TurnOn == true)
            {
                rv += "Включен\r\n";
            }
            // The reading is appended without a trailing line break, e.g. "Норма\r\nT=23°C".
            if (SensValue != WRONG_VALUE)
            {
                rv += StrSensValue;
            }

            return rv;
        }

        /// <summary>
        /// Chooses one row color by priority: lost link, then turned on, then alarm, then any
        /// tamper, power or fault flag in yellow. Otherwise it uses the window background. An
        /// alarmed device that is turned on is therefore shown green.
        /// </summary>
        Color GetColor()
        {

            Color c = System.Drawing.SystemColors.Window; ;
            if (Absent == true)
            {
                c = Color.Salmon;
            }
            else if (TurnOn == true)
            {
                c = Color.MediumSpringGreen;
            }
            else if (Alarm == true)
            {
                c = Color.OrangeRed;
            }
            else if (Tamp == true)
            {
                c = Color.Yellow;
            }
            else if (Bat == true || Bat2 == true || Bat3 == true)
            {
                c = Color.Yellow;
            }
            else if (Trbl == true)
            {
                c = Color.Yellow;
            }
            else if (FireTrbl == true)
            {
                c = Color.Yellow;
            }
            return c;
        }
        /// <summary>
        /// Same flag walk as GetStat, but with longer wording. It lists the two recognition-channel
        /// faults instead of the generic fault, adds a line break after the reading, always adds
        /// the link level, and puts turn-on last.
        /// </summary>
        string GetStatEx()
        {

            string rv = "";

            rv = "";
            if (Absent == true)
            {
                rv = "Потеря связи";
                return rv;
            }
            if (Alarm == true)
            {
                rv = "Тревога\r\n";
            }
            if (Tamp == true)
            {
                rv += "Тампер (вскрытие)\r\n";
            }
            if (Bat == true)
            {
                rv += "батарея\r\n";
            }
            if (Bat2 == true)
            {
                rv += "Неиспр.рез.питания\r\n";
            }
            if (Bat3 == true)
            {
                rv += "Неиспр.доп.питания\r\n";
            }
            // GetStat shows the generic Trbl line instead; here each bit that set Trbl gets its
            // own line.
            if (TrblRecogChan == true)
            {
                rv += "Неисправность обнаружительного канала\r\n";
            }
            if (ErrRecogChan == true)
            {
                rv += "Отказ обнаружительного канала\r\n";
            }
            if (FireTrbl == true)
            {
                rv += "Пожар.неиср.\r\n";
            }
            // As in GetStat, a normal state replaces the fault lines collected above.
            if (IsOk() == true)
            {
                rv = "Норма\r\n";
            }
            if (SensValue != WRONG_VALUE)
            {
                rv = rv + StrSensValue + "\r\n";
            }
            // Example: only Tamp set and Rssi = 80 gives "Тампер (вскрытие)\r\nУровень=80%". A
            // lost device never gets this line because of the early return.
            rv = rv + "Уровень=" + Rssi.ToString() + "%";
            if (TurnOn == true)
            {
                rv += "\r\nВключен";
            }

            return rv;
        }

        /// <summary>
        /// Formats SensValue by device kind and returns an empty string while there is no reading.
        /// </summary>
        string GetStrSens()
        {
            string rv = "";
            int t;

            t = SensValue;
            if (t == RfDevice.WRONG_VALUE)
                return rv;

            // Channel 1 of Комфорт is shown as a percentage ("H=45%"), and Счетчик as a bare count
            // ("K=10000"). Every other value is shown as degrees, e.g. "T=23°C".
            if (Type == 16688 && ChanInOu == 1)
            {
                rv = String.Format("H={0}%", t);
            }
            else if (Type == 16672)
            {
                rv = String.Format("K={0}", t);
            }
            else
            {
                rv = String.Format("T={0}{1}C", t, (char)0x00B0);
            }

            return rv;
        }

        /// <summary>
        /// Decodes a reading from src by type. src must hold at least 3 bytes, or 5 for the
        /// counter; index 0 is not read. For any other type t2 stays WRONG_VALUE. Texts are rebuilt
        /// and true is returned only when the value changed.
        /// </summary>
        public bool DeviceUpdSensor(byte[] src)
        {
            int t;
            bool rv = false;
            int t1;
            int t2 = WRONG_VALUE;
            // Цельсий sends three BCD digits: one in the low nibble of src[1] and two in src[2].
            // Bit 0x80 of src[1] is added back as 128 before the sbyte cast. Example: src[1] =
            // 0x00, src[2] = 0x25 gives 25.
            if (Type == 16661)
            {
                if ((src[1] & 0x80) != 0)
                    t1 = 128;
                else
                    t1 = 0;

                // Example with the sign bit: src[1] = 0x80, src[2] = 0x05 gives t = 5, then 128 +
                // 5 = 133, which the sbyte cast turns into -123.
                t = (src[1] & 0xf) * 100 + ((src[2] >> 4) & 0x0f) * 10 + (src[2] & 0xf);
                // The sbyte cast reinterprets the 0..255 sum as -128..127, so bit 0x80 acts as a
                // two's-complement sign.
                t2 = (sbyte)(t1 + (t & 127));
            }
            else if (Type == 16688)
            {
                if ((src[1] & 0x80) != 0)
                    t1 = 128;
                else
                    t1 = 0;

                // These types send src[1] as a signed whole number, and src[2] above 128
                // (129..255) adds one. Example: src[1] = 0x17, src[2] = 0x90 gives 24, and src[1]
                // = 0x97 gives -105.
                t = src[1] & 0x7f;
                // Exactly 128 does not add one; only 129..255 do.
                if ((src[2] & 0xff) > 128)
                    t = t + 1;

                t2 = (sbyte)(t1 + (t & 127));
            }
            else if (Type == 4625)
            {
                if ((src[1] & 0x80) != 0)
                    t1 = 128;
                else
                    t1 = 0;

                t = src[1] & 0x7f;
                if ((src[2] & 0xff) > 128)
                    t = t + 1;
                t2 = (sbyte)(t1 + (t & 127));
            }
            else if (Type == 5393)
            {
                if ((src[1] & 0x80) != 0)
                    t1 = 128;
                else
                    t1 = 0;

                t = src[1] & 0x7f;
                if ((src[2] & 0xff) > 128)
                    t = t + 1;
                t2 = (sbyte)(t1 + (t & 127));
            }
            else if (Type == 16672)
            {
                // Four bytes in little-endian order. Example: src[1] = 0x10, src[2] = 0x27 and
                // zeros after give 0x2710 = 10000.
                t2 = (src[4] << 24) + (src[3] << 16) + (src[2] << 8) + src[1];
            }
            // Any type not decoded above also lands here with WRONG_VALUE, which clears an
            // existing reading.
            if (this.SensValue != t2)
            {
                this.SensValue = t2;
                StrSensValue = GetStrSens();
                RiLog.Debug3("[ri] {0} SensValue={1} {2}", StrType, SensValue, StrSensValue);
                Stat = GetStat();
                StatEx = GetStatEx();
                rv = true;
            }
            return rv;
        }

        /// <summary>
        /// Splits b1 into IndexPeriod (high nibble) and Period (low nibble). b2 is only logged.
        /// Example: b1 = 0x23 gives IndexPeriod 2 and Period 3. A fresh record already holds 1 and
        /// 3, so b1 = 0x13 returns false.
        /// </summary>
        public bool DeviceUpd0C(int b1, int b2)
        {
            bool rv = false;
            int iPer;
            int val;


            iPer = (b1 >> 4) & 0x0f;
            val = b1 & 0x0f;
            if (IndexPeriod != iPer)
            {
                IndexPeriod = iPer;
                rv = true;
            }

            if (Period != val)
            {
                Period = val;
                rv = true;
            }

            if (rv == true)
            {
                RiLog.Debug3("[ri] upd 0c: ri:{0} cla:{1} ch:{2} b1={3:X2} b2={4:X2} ",
            Ri + 1, Cla, Chan + 1, b1, b2);
            }
            return rv;
        }



        /// <summary>
        /// Stores the recognition values from one byte, for class-1 records only; other classes
        /// return false without logging. The low nibble goes to RecogChan, and for Феникс the high
        /// nibble also goes to RecogChan_2. Example: val = 0x52 gives 2 and 5.
        /// </summary>
        public bool DeviceUpd12(int val)
        {
            bool rv = false;
            int val2;

            if (Cla != 1) return rv;

            // Once set from a byte, RecogChan is at most 15, so the 255 "not received" mark is
            // never restored here.
            val2 = val & 0x0f;

            if (RecogChan != val2)
            {
                RecogChan = val2;
                rv = true;
            }

            if (Type == 4368)
            {
                int val3 = (val >> 4) & 0x0f;
                if (RecogChan_2 != val3)
                {
                    RecogChan_2 = val3;
                    rv = true;
                }
            }

            if (rv == true)
            {
                RiLog.Debug3("[ri] upd 12: ri:{0} cla:{1} ch:{2} b1={3:X2} ",
            Ri + 1, Cla, Chan + 1, val2);
            }


            // This line logs every class-1 call, changed or not, with the raw byte.
            RiLog.Debug3("[ri] upd 12: ri:{0} cla:{1} ch:{2} b1={3:X2} src={4:X2}",
            Ri + 1, Cla, Chan + 1, val2, val);


            return rv;
        }

        /// <summary>
        /// Lists exactly the types that GetStrRecogChan has labels for: Пирон-7, Пирон-8, Пирон-4,
        /// Фотон-19, ПТ-РК and Феникс.
        /// </summary>
        public bool Is_cmd12()
        {
            bool b = false;

            if (Type == 5472 || Type == 4625 || Type == 5904 || Type == 5393)
                b = true;

            if (Type == 4465 || Type == 4368)
                b = true;

            return b;
        }

        /// <summary>
        /// Any class-4 record qualifies. Пирон-8 and Фотон-19 qualify by type alone, so both of
        /// their records (IR and temperature) return true.
        /// </summary>
        public bool Is_cmd_0a()
        {
            bool b = false;

            if (Cla == 0x04) //sensor
                b = true;
            else
            {
                if (Type == 4625)
                {
                    b = true;
                }
                else if (Type == 5393)
                {
                    b = true;
                }
            }

            return b;
        }

        /// <summary>
        /// Formats both bytes as hexadecimal, the second padded to two digits. Example: b1 = 1, b2
        /// = 0x07 gives "1.07", and b2 = 0x10 gives "1.10".
        /// </summary>
        public void SetVers(int b1, int b2)
        {
            Vers = string.Format("{0:X}.{1:X2}", b1, b2);
            RiLog.Debug3("[ri] upd 1e: ri:{0} cla:{1} ch:{2} vers={3}",
            Ri + 1, Cla, Chan + 1, Vers);


        }

        /// <summary>
        /// Only Феникс has the second recognition value, matching DeviceUpd12 and
        /// GetStrRecogChan_2.
        /// </summary>
        public bool IsRecogChan2En()
        {
            if (Type == 4368) return true; else return false;
        }

        /// <summary>
        /// Fire devices are ПД-РК, ИПР-РК and channel 0 of ПД-РК-А; checkMisZone uses this split.
        /// </summary>
        bool IsRiFire()
        {
            bool rv = false;

            if (Type == 8769 && ChanInOu == 0) rv = true;
            else if (Type == 4417) rv = true;
            else if (Type == 4433) rv = true;

            return rv;
        }


        /// <summary>
        /// Adds a mismatch when the configured zone type and the device disagree: a fire device
        /// needs zone type 32, and any other device must not have it. The function only sets Mis
        /// and never clears it.
        /// </summary>
        void checkMisZone()
        {
            int nvZoneType = RiNv.GetNvZoneType(NvZone);
            if (IsRiFire() == true)
            {
                if (nvZoneType != 32)
                {
                    Mis = true;
                }
            }
            else
            {
                if (nvZoneType == 32)
                {
                    Mis = true;
                }
            }
        }

        /// <summary>
        /// Siren outputs are channel 0 of Трубач, Трубач-К and Трубач-У, and channel 1 of ПД-РК-А.
        /// </summary>
        bool IsRiSiren()
        {
            bool rv = false;

            if (Type == 8513 && ChanInOu == 0) rv = true;
            else if (Type == 8528 && ChanInOu == 0) rv = true;
            else if (Type == 8786 && ChanInOu == 0) rv = true;
            else if (Type == 8769 && ChanInOu == 1) rv = true;

            return rv;
        }

        /// <summary>
        /// Light outputs are Трубач-Т on any channel and channel 1 of Трубач, Трубач-К and
        /// Трубач-У.
        /// </summary>
        bool IsRiLed()
        {
            bool rv = false;

            if (Type == 8497) rv = true;
            else if (Type == 8513 && ChanInOu == 1) rv = true;
            else if (Type == 8528 && ChanInOu == 1) rv = true;
            else if (Type == 8786 && ChanInOu == 1) rv = true;
            return rv;
        }


        public bool IsRiCounter()
        {
            if (Type == 16672) return true; else return false;
        }

        /// <summary>
        /// True for both records of Пирон-8 and Фотон-19, not only the temperature one.
        /// </summary>
        public bool IsRiTemper()
        {
            if (Type == 4625 || Type == 5393)
                return true; else return false;
        }

        /// <summary>
        /// The two checks are complementary, so Mis is set exactly when RiNv.IsOutSiren for the
        /// configured output type differs from IsRiSiren for this record.
        /// </summary>
        void checkMisOut()
        {
            int t = RiNv.GetNvOutType(NvZone);
            if (RiNv.IsOutSiren(t) == true)
            {
                if (IsRiSiren() == false)
                    Mis = true;
            }

            if (RiNv.IsOutSiren(t) == false)
            {
                if (IsRiSiren() == true)
                    Mis = true;
            }
        }

        /// <summary>
        /// Комфорт channel 0 needs sensor type 1, its other channels need 2, and Счетчик needs 3.
        /// Other types, such as the temperature records of Пирон-8 and Фотон-19, are never flagged
        /// here.
        /// </summary>
        void checkMisSensor()
        {
            int t = RiNv.GetNvSensorType(NvZone);
            if (Type == 16688 && ChanInOu == 0)
            {
                if (t != 1) Mis = true;
            }
            if (Type == 16688 && ChanInOu != 0)
            {
                if (t != 2) Mis = true;
            }

            if (Type == 16672)
            {
                if (t != 3) Mis = true;
            }
        }

        /// <summary>
        /// Clears Mis, then runs the one check chosen by NvCla. For NvCla 3, or any value outside
        /// 1, 2 and 4, Mis stays false.
        /// </summary>
        void checkMismatch()
        {
            Mis = false;

            if (NvCla == 1)
            {
                checkMisZone();
            }
            else if (NvCla == 2)
            {
                checkMisOut();
            }
            else if (NvCla == 4)
            {
                checkMisSensor();
            }
        }

        // Строковые значения каналов распознавания для отображения в грид
        public List<string> GetStrRecogChan()
        {
            List<string> rv = new List<string>();
            string[] s;

            // RecogChan only gates the list: 255 gives an empty list, and any received value gives
            // the full list chosen by Type and ChanInOu.
            if (RecogChan == 255)
            {
                return rv;
            }

            if (Type == 5472) // пирон-7
            {
                if (ChanInOu == 0)// акустика
                {
                    // The acoustic channel of Пирон-7 yields "3", "2", "1", "0". A ChanInOu other
                    // than 0 or 1 yields an empty list.
                    for (int i = 0; i < 4; i++) rv.Add((3 - i).ToString());
                }
                else if (ChanInOu == 1) /// ИК
                {
                    s = new string[3] { "40кг(7м)", "20кг(10м)", "12м" };
                    for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
                }

            }
            else if (Type == 5904) // Пирон-4
            {
                s = new string[4] { "нет", "10кг", "20кг", "40кг" };
                for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
            }

            else if (Type == 5393)  // Фотон-19
            {
                s = new string[2] { "10кг", "20кг" };
                for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
            }
            else if (Type == 4625) // Пирон-8
            {
                s = new string[3] { "8м", "10м", "12м" };
                for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
            }
            else if (Type == 4465) // ПТ-РК
            {
                s = new string[4] { "A1R", "A2R", "A3R", "BR" };
                for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
            }
            else if (Type == 4368) // Феникс
            {
                s = new string[9] { "1 сек", "5 сек", "15 сек", "30 сек", "1 мин", "2 мин", "5 мин", "10 мин", "15 мин" };
                for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
            }
            return rv;
        }

        /// <summary>
        /// Returns the four level labels only for Феникс after DeviceUpd12 has replaced the 255
        /// mark; otherwise the list is empty.
        /// </summary>
        public List<string> GetStrRecogChan_2()
        {
            List<string> rv = new List<string>();
            string[] s;

            if (RecogChan_2 == 255)
            {
                return rv;
            }

            if (Type == 4368)// Феникс
            {
                s = new string[4] { "0 (min)", "1", "2", "3 (max)" };
                for (int i = 0; i < s.Length; i++) rv.Add(s[i]);
            }

            return rv;
        }
    }
}
