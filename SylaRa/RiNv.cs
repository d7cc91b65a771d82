/*
 * Keeps static tables of which panel zones, outputs, users and sensors are assigned and what type
 * code each has, and turns them into display text for the currently selected radio device.
 * set_nv_use and set_nv_type write these tables. They take a class code (0 or 1 zone, 2 output, 3
 * user, 4 sensor) and a zero-based index, while the getters and list builders take one-based
 * numbers. The list builders get the class from RfDevices.GetDestNvCla. They mark with "!" numbers
 * already held by other devices of the same class as the device at Conn.CurrentDevice. After
 * RiNv_Init every entry reads as unassigned with type 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;

namespace SylaRa
{
    class RiNv
    {
        // описание назначенной зоны и выхода в панели
        private static int[] zone_use = new int[Ri.NV_MAX_ZONE_MAX];// 1-назначенная, 0- не назначенная (зона не активна)
        /// <summary>
        /// Same 1/0 assigned flag per output, sized to the hard maximum; reads and writes are
        /// further limited by Ri.GetNvMaxOut().
        /// </summary>
        private static int[] out_use = new int[Ri.NV_MAX_OUT_MAX];
        /// <summary>
        /// Assigned flag per user; reads and writes stop at Ri.NV_MAX_USER rather than the array
        /// size.
        /// </summary>
        private static int[] user_use = new int[Ri.NV_MAX_USER_MAX];
        private static int[] sensor_use = new int[Ri.NV_MAX_SENSOR_MAX];// 1-назначенный, 0- не назначенный (зона не активна)
        // описание типа зоны или выхода в приборе

        private static int[] zone_type = new int[Ri.NV_MAX_ZONE_MAX];/* тип зоны */
        /// <summary>
        /// Output type code per zero-based index, used as an index into strFouts.
        /// </summary>
        private static int[] out_type = new int[Ri.NV_MAX_OUT_MAX]; /* тип выхода */
        private static int[] user_type = new int[Ri.NV_MAX_USER_MAX];/* тип пользователя */
        private static int[] sensor_type = new int[Ri.NV_MAX_SENSOR_MAX];/* тип сенсора */
        /// <summary>
        /// Resets all eight tables to zero across their full array size, not just the panel's
        /// current limit, so every entry reads as unassigned with type 0.
        /// </summary>
        public static void RiNv_Init()
        {
            int i;
            for (i = 0; i < Ri.NV_MAX_ZONE_MAX; i++)
            {
                zone_use[i] = 0;
            }
            for (i = 0; i < Ri.NV_MAX_OUT_MAX; i++)
            {
                out_use[i] = 0;
            }
            for (i = 0; i < Ri.NV_MAX_USER_MAX; i++)
            {
                user_use[i] = 0;
            }
            for (i = 0; i < Ri.NV_MAX_SENSOR_MAX; i++)
            {
                sensor_use[i] = 0;
            }

            for (i = 0; i < Ri.NV_MAX_ZONE_MAX; i++)
            {
                zone_type[i] = 0;
            }
            for (i = 0; i < Ri.NV_MAX_OUT_MAX; i++)
            {
                out_type[i] = 0;
            }
            for (i = 0; i < Ri.NV_MAX_USER_MAX; i++)
            {
                user_type[i] = 0;
            }
            for (i = 0; i < Ri.NV_MAX_SENSOR_MAX; i++)
            {
                sensor_type[i] = 0;
            }
        }

        //  установка назначенных бит
        //  cla-тип элемента: 0,1 - зона, 2 - выход, 3- пользователь, 4-сенсор
        public static void set_nv_use(int cla, int z)
        {
            // Classes 0 and 1 both address the zone table. z is zero-based, and values at or above
            // the current limit are dropped silently: for a limit of 8, z = 8 does nothing and z =
            // 7 marks the last zone. Any class outside 0 to 4 falls through every branch and
            // changes nothing.
            if ((cla == 0) || (cla == 1))
            { // зона
                if (z >= Ri.GetNvMaxZone()) return;
                zone_use[z] = 1;
                return;
            }
            if (cla == 2)
            {
                if (z >= Ri.GetNvMaxOut()) return;
                out_use[z] = 1;
                return;
            }
            //пользователь
            if (cla == 3)
            {
                // Users and sensors are bounded by the fixed constants NV_MAX_USER and
                // NV_MAX_SENSOR instead of a per-panel getter.
                if (z >= Ri.NV_MAX_USER) return;
                user_use[z] = 1;
                return;
            }
            //сенсор
            if (cla == 4)
            {
                if (z >= Ri.NV_MAX_SENSOR) return;
                sensor_use[z] = 1;
                return;
            }
        }
        /// <summary>
        /// Stores a type code with the same class dispatch and upper bounds as set_nv_use. It
        /// leaves the assigned flag alone, so a type can be recorded for an entry that is still
        /// unassigned.
        /// </summary>
        public static void set_nv_type(int cla, int z, int ztype)
        {
            if ((cla == 0) || (cla == 1))
            { // зона
                if (z >= Ri.GetNvMaxZone()) return;
                zone_type[z] = ztype;
                return;
            }
            if (cla == 2)
            { // выход
                if (z >= Ri.GetNvMaxOut()) return;
                out_type[z] = ztype;
                return;
            }
            //пользователь
            if (cla == 3)
            {
                if (z >= Ri.NV_MAX_USER) return;
                user_type[z] = ztype;
                return;
            }
            //сенсор
            if (cla == 4)
            {
                if (z >= Ri.NV_MAX_SENSOR) return;
                sensor_type[z] = ztype;
                return;
            }
        }

        public static int GetNvZoneType(int zone)
        {
            zone -= 1;// вход в 0 индексную систему
            // Number 1 reads index 0. Number 0, negatives and anything past the limit return 0,
            // the same value an unset entry holds.
            if (zone < 0 || zone >= Ri.GetNvMaxZone()) return 0;
            return zone_type[zone];
        }
        /// <summary>
        /// Same one-based lookup as GetNvZoneType, bounded by Ri.GetNvMaxOut().
        /// </summary>
        public static int GetNvOutType(int zone)
        {
            zone -= 1;// вход в 0 индексную систему
            if (zone < 0 || zone >= Ri.GetNvMaxOut()) return 0;
            return out_type[zone];
        }
        /// <summary>
        /// Same one-based lookup, bounded by Ri.NV_MAX_SENSOR.
        /// </summary>
        public static int GetNvSensorType(int zone) {
            zone -= 1;// вход в 0 индексную систему
            if (zone < 0 || zone >= Ri.NV_MAX_SENSOR) return 0;
            return sensor_type[zone];
        }
        /// <summary>
        /// Builds the prompt above the selection list. len is the number of offered entries. With
        /// 0, the text says nothing of this class is assigned and asks to program the panel;
        /// otherwise it asks to assign one to this detector. Both word arrays are indexed by the
        /// class from RfDevices.GetDestNvCla, so entries 0 and 1 repeat the zone wording.
        /// </summary>
        public static string GetLabelNvCla(int len)
        {
            int curcla;
            string[] strnac = new string[5] { "зон", "зон", "выходов", "пользователей", "сенсоров" };
            string[] strzon = new string[5] { "зону", "зону", "выход", "пользователя", "сенсор" };

            string s = "";
            curcla = RfDevices.GetDestNvCla();

            if (len == 0)
                s = String.Format("нет назначенных {0}, \r\nзапрограммируйте панель.", strnac[curcla]);
            else
            {
                s = String.Format("Назначьте {0} для этого извещателя", strzon[curcla]);
            }
            return s;
        }
        /// <summary>
        /// Lists every assigned zone as "number (type)" with one-based numbers. A zone already held
        /// by another device of the current device's class gets "!" before its type. The current
        /// device's own zone stays unmarked, so its present choice does not look taken. Example:
        /// zones 2 and 5 are assigned, another device holds 5 and the current one holds 2; the list
        /// is "2 (type)", "5 (! type)".
        /// </summary>
        public static List<string> get_str_nv_zone_use()
        {
            List<string> lststr = new List<string>();
            List<int> lstnr = GetListAllreadyDestNum();
            int curdest = GetNvCurrentDest();
            int max = Ri.GetNvMaxZone();
            Tracex.x("get_str_nv_zone_use, max= {0}", max);
            for (int i = 0; i < Ri.GetNvMaxZone(); i++)
            {
                if (zone_use[i] != 0)
                {
                    String s = "";
                    // The Count test only skips Contains on an empty list; the result matches the
                    // other builders.
                    if ((lstnr.Count > 0) && (lstnr.Contains(i + 1)) && (curdest != (i + 1)))
                    {
                        s = String.Format("{0} (! {1})", i + 1, RiNv.getStrZoneType(i + 1));
                    }
                    else
                    {
                        s = String.Format("{0} ({1})", i + 1, RiNv.getStrZoneType(i + 1));
                    }               
                    lststr.Add(s);
                }
            }
            return lststr;
        }
        /// <summary>
        /// Same marking rule as the zone list, over outputs up to Ri.GetNvMaxOut() with names from
        /// strFouts.
        /// </summary>
        public static List<string> get_str_nv_out_use()
        {
            List<string> lststr = new List<string>();
            List<int> lstnr = GetListAllreadyDestNum();
            int curdest = GetNvCurrentDest();
            int max = Ri.GetNvMaxOut();

            for (int i = 0; i < max; i++)
            {
                if (out_use[i] != 0)
                {
                    String s = "";
                    if ((lstnr.Contains(i + 1)) && (curdest != (i + 1)))
                    {
                        s = String.Format("{0} (! {1})", i + 1, RiNv.getStrOutType(i + 1));
                    }
                    else
                    {
                        s = String.Format("{0} ({1})", i + 1, RiNv.getStrOutType(i + 1));
                    }
                    lststr.Add(s);
                }
            }
            return lststr;
        }

        /// <summary>
        /// Same marking rule over users. getStrUserType always yields an empty string, so entries
        /// read as "3 ()" or "3 (! )".
        /// </summary>
        public static List<string> get_str_nv_user_use()
        {
            List<string> lststr = new List<string>();
            List<int> lstnr = GetListAllreadyDestNum();
            int curdest = GetNvCurrentDest();

            for (int i = 0; i < Ri.NV_MAX_USER; i++)
            {
                if (user_use[i] != 0)
                {
                    String s = "";
                    if ((lstnr.Contains(i + 1)) && (curdest != (i + 1)))
                    {
                        s = String.Format("{0} (! {1})", i + 1, RiNv.getStrUserType(i + 1));
                    }
                    else
                    {
                        s = String.Format("{0} ({1})", i + 1, RiNv.getStrUserType(i + 1));
                    }
                    lststr.Add(s);
                }
            }
            return lststr;
        }
        /// <summary>
        /// Same marking rule over sensors up to Ri.NV_MAX_SENSOR, with names from getStrSensorType.
        /// </summary>
        public static List<string> get_str_nv_sensor_use()
        {
            List<string> lststr = new List<string>();
            List<int> lstnr = GetListAllreadyDestNum();
            int curdest = GetNvCurrentDest();

            for (int i = 0; i < Ri.NV_MAX_SENSOR; i++)
            {
                if (sensor_use[i] != 0)
                {
                    String s = "";
                    if ((lstnr.Contains(i + 1)) && (curdest != (i + 1)))
                    {
                        s = String.Format("{0} (! {1})", i + 1, RiNv.getStrSensorType(i + 1));
                    }
                    else
                    {
                        s = String.Format("{0} ({1})", i + 1, RiNv.getStrSensorType(i + 1));
                    }
                    lststr.Add(s);
                }
            }
            return lststr;
        }

        /// <summary>
        /// Picks the list builder by destination class; a class outside 0 to 4 returns an empty
        /// list.
        /// </summary>
        public static List<string> GetStrNvUse()
        {
            List<string> lststr = new List<string>();
            int nvcla = RfDevices.GetDestNvCla();

            if ((nvcla == 0) || (nvcla == 1))
            {
                lststr = get_str_nv_zone_use();
            }
            else if (nvcla == 2)
            {
                lststr = get_str_nv_out_use();
            }
            else if (nvcla == 3)
            {
                lststr = get_str_nv_user_use();
            }
            else if (nvcla == 4)
            {
                lststr = get_str_nv_sensor_use();
            }
            return lststr;
        }
        /// <summary>
        /// "Already assigned" message per class code, indexed like the word arrays in
        /// GetLabelNvCla.
        /// </summary>
        static string[] nv_cla_text = new string[5]
        {
            "Зона уже назначена",
            "Зона уже назначена",
            "Выход уже назначен",
            "Пользователь уже назначен",
            "Сенсор уже назначен"
        };
        /// <summary>
        /// Joins the class message with strType, e.g. class 2 and strType "X" gives "Выход уже
        /// назначен для X".
        /// </summary>
        public static String GetLabelAllreadyDest(int n, String strType)
        {
            int nvcla = RfDevices.GetDestNvCla();
            String s = String.Format("{0} для {1}", nv_cla_text[nvcla], strType);
            return s;
        }
        /// <summary>
        /// Returns the NvZone of the device at Conn.CurrentDevice, or 0 when there is none. The
        /// list builders compare it with one-based numbers, so 0 matches no entry.
        /// </summary>
        public static int GetNvCurrentDest()
        {
            RfDevice dev = RfDevices.GetDeviceByInd(Conn.CurrentDevice);
            if (dev == null) return 0;
            return dev.NvZone;
        }
        /// <summary>
        /// Devices sharing the current device's NvCla, or an empty list when there is no current
        /// device.
        /// </summary>
        public static List<RfDevice> GetListAllreadyDest()
        {
            List<RfDevice> lst = new List<RfDevice>();
            RfDevice dev = RfDevices.GetDeviceByInd(Conn.CurrentDevice);
            if (dev == null) return lst;
            lst = RfDevices.GetListDevicesNvCla(dev.NvCla);
            return lst;
        }
        /// <summary>
        /// Same selection as numbers, which the list builders test against one-based entry numbers.
        /// </summary>
        public static List<int> GetListAllreadyDestNum()
        {
            List<int> lst = new List<int>();
            RfDevice dev = RfDevices.GetDeviceByInd(Conn.CurrentDevice);
            if (dev == null) return lst;
            lst = RfDevices.GetListDevicesNvClaNum(dev.NvCla);
            return lst;
        }
        /// <summary>
        /// Unlike GetNvZoneType, 0 is not shifted: it stays 0 and reads index 0, as number 1 does.
        /// An index past the limit, or a type code past strTzone, gives an empty string.
        /// </summary>
        public static String getStrZoneType(int zone)
        {
            String s = "";
            if (zone > 0) zone--;
            if (zone < 0 || zone >= Ri.GetNvMaxZone()) return s;
            int ntp = zone_type[zone];
            if (ntp >= strTzone.Length) return s;
            s = strTzone[ntp];
            return s;
        }
        /// <summary>
        /// Same lookup as getStrZoneType, against the output tables and strFouts.
        /// </summary>
        public static String getStrOutType(int zone)
        {
            String s = "";
            if (zone > 0) zone--;
            if (zone < 0 || zone >= Ri.GetNvMaxOut()) return s;
            int ntp = out_type[zone];
            if (ntp >= strFouts.Length) return s;
            s = strFouts[ntp];
            return s;
        }
        /// <summary>
        /// Treats output type codes 3, 19 and 20 as sirens; in strFouts these are "сирена",
        /// "пожарная сирена" and "бузер".
        /// </summary>
        public static bool IsOutSiren( int tz )
        {
            if (tz == 3) return true;
            if (tz == 19) return true;
            if (tz == 20) return true;

            return false;
        }
        /// <summary>
        /// Only codes 3 and 19; code 20 counts as a siren above but not here.
        /// </summary>
        public static bool IsOutLed( int tz )
        {
            if (tz == 3) return true;
            if (tz == 19) return true;
            return false;
        }
        /// <summary>
        /// Both entries of the local table are empty, so the result is an empty string for every
        /// input, in range or not.
        /// </summary>
        public static String getStrUserType(int zone)
        {
            String[] strTyp = new string[2] { "", "" };
            String s = "";
            if (zone > 0) zone--;
            if (zone < 0 || zone >= Ri.NV_MAX_USER) return s;
            int ntp = user_type[zone];
            if (ntp >= strTyp.Length) return s;
            s = strTyp[ntp];
            return s;
        }
        /// <summary>
        /// Codes 0 and 1 both give temperature, 2 humidity and 3 counter; 4 and above give an empty
        /// string.
        /// </summary>
        public static String getStrSensorType(int zone)
        {
            String[] strTyp = new string[4] { "температура", "температура", "влажность", "счетчик" };
            String s = "";
            if (zone > 0) zone--;
            if (zone < 0 || zone >= Ri.NV_MAX_SENSOR) return s;
            int ntp = sensor_type[zone];
            if (ntp >= strTyp.Length) return s;
            s = strTyp[ntp];
            return s;
        }
        
        /// <summary>
        /// Dispatches on class like set_nv_type, but nv_chan is one-based and the chosen getter
        /// shifts it down; an unknown class gives an empty string.
        /// </summary>
        public static String GetStrNvType(int cla, int nv_chan)
        {
            String s = "";
            if ((cla == 0) || (cla == 1))
            { // зона
                s = getStrZoneType(nv_chan);
                return s;
            }
            if (cla == 2)
            { 
                s = getStrOutType(nv_chan);
                return s;
            }
            if (cla == 3)
            { 
                s = getStrUserType(nv_chan);
                return s;
            }
            if (cla == 4)
            { 
                s = getStrSensorType(nv_chan);
                return s;
            }
            return s;
        }
        /// <summary>
        /// Zone type names indexed by the stored code, 22 entries for codes 0 to 21.
        /// </summary>
        public static String[] strTzone = new String[]
        {
    "не задействован",//0
    "Вход-Выход",
    "круглосуточная",
    "звонок",
    "периметр",
    "пожарная 4х",
    "мгновенная",//6
    "пуск",
    "проходная",
    "пожарное реле",//9
    "пожарная неисправность",//10
    "пожарная (тревога после переопроса)",
    "пожарная (тревога при сработке двух датчиков)",
    "пожарная,тревога при первой сработке"

    ,"пожарная,тревога после переопроса"
    ,"пожарная,тревога при сработке двух датчиков","постановка-снятие"
    ,"Постановка/Снятие (импульсом)"
    ,"Постановка/Снятие (замкнуто-снят)", "пожарная"
    ,"локальная пожарная"
    ,"не снимается"
        };
        /// <summary>
        /// Output type names for codes 0 to 25. Codes 1, 2 and 18 all read "статус", and several
        /// names end with a space that shows in the list text.
        /// </summary>
        public static String[] strFouts = new String[]
        {
   "не задействован",//0
    "статус",
    "статус",
    "сирена",
    "удаленно управляемый",
    "неиспр.GSM",
    "упр. по расписанию",//6
    "обогрев",
    "охлаждение",
    "вкл при постановке на охрану ",
    "вкл при снятии ",
    "сброс пожарных датчиков ",
    "вкл при нарушении зоны ",
    "вкл при тревоге раздела "
    ,"пожарная табличка"
    ,"пожар","неисправность"
    ,"статус по отчету","статус"
    ,"пожарная сирена"
    ,"бузер","пуск","авария связи"
    ,"вкл при тревоге зоны ", "вкл при нажатии кнопки сброса пожарного помощником ","помощник новый"
        };

    }
}
