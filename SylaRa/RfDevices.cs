/*
 * Keeps a static table of field devices, each addressed by ri, cla and chan, and updates it from
 * incoming device reports: add, delete, signal level, status, version and sensor data. It also
 * sends commands for the device selected in the UI (Conn.CurrentDevice). Records live in lrf.
 * Deletion only disables a record; reformList later drops disabled records and renumbers the rest.
 * The enabled records are copied into listRfDevice for display. UpdStat rebuilds that list when
 * needed and raises EventUpdStat. To log zone changes, FillTempList must snapshot lrf into
 * lrf_temp before the change, and SetNvChanEnd then compares the two lists position by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace SylaRa
{
    class RfDevices
    {
        /// <summary>
        /// UpdStat raises this with 1 after it rebuilds the display list and with 0 for a
        /// status-only change.
        /// </summary>
        public static Events.IntHandler EventUpdStat;
        /// <summary>
        /// Master table. Records are never removed here directly: they are disabled and later
        /// dropped by reformList. Every lookup skips disabled records.
        /// </summary>
        static List<RfDevice> lrf = new List<RfDevice>();
        /// <summary>
        /// Snapshot built from lrf by FillTempList and paired with lrf by position. reformList
        /// keeps both lists the same length so SetNvChanEnd can compare entry i with entry i.
        /// </summary>
        static List<RfDevice> lrf_temp = new List<RfDevice>();

        /// <summary>
        /// Enabled records in table order, for the form to bind to; only UpdListRfDevice refills
        /// it.
        /// </summary>
        public static ObservableCollection<RfDevice> listRfDevice = new ObservableCollection<RfDevice>();
        /// <summary>
        /// Starts true, so the first UpdStat call always rebuilds listRfDevice; deletions set it
        /// again.
        /// </summary>
        public static bool update_list = true;

        /// <summary>
        /// Empties only lrf; lrf_temp and listRfDevice keep their contents until the next
        /// FillTempList or UpdStat(true).
        /// </summary>
        public static void RfDevices_Init()
        {
            lrf.Clear();
        }

        // добавление записи о ри
        public static void AddRfDevice(int ri, int cla, int chan, int oug, int type,
            int rssi, int num, int ser)
        {
            // ri and chan are stored zero-based but traced one-based, so ri=0, chan=2 shows as
            // ri=1 chan=3; the stored values are traced unshifted in the duplicate message.
            Tracex.x("AddRfDevice: ri={0} cla={1} chan={2} type={3:X4} num={4} oug={5} ",
                ri + 1, cla, chan + 1, type,
                num, oug);
            // Only the first enabled record at this address is checked. It is a duplicate only
            // when both oug and type match; if either differs, a further record is appended and
            // the old one stays.
            RfDevice rf = GetDeviceByChan(ri, cla, chan);
            if (rf != null)
            {
                if (rf.Oug == oug && rf.Type == type)
                {
                    Tracex.x("allready exist, ri={0} cla={1} chan={2} type={3:X4}", ri, cla, chan, type);
                    RiLog.Debug3("allready exist, ri={0} cla={1} chan={2} type={3:X4}",
                        ri, cla, chan, type);
                    return;
                }
            }
            // The new record's Ind is lrf.Count, i.e. its position in lrf, so Ind equals position
            // until a deletion runs reformList.
            RfDevice rf1 = new RfDevice(lrf.Count, ri, cla, chan, oug, type, rssi, num, ser);
            lrf.Add(rf1);
            RiLog.Debug3("[ri] Ri add device {0} {1:X4}", rf1.Ind, rf1.Type);
            RiLog.Info("Добавлен извещатель, БРШС={0} класс={1} канал={2} {3}",
                rf1.Ri + 1, rf1.Cla, rf1.Chan + 1, rf1.StrType);
            // Button-4 and sensor devices get a second record at the same address with num fixed
            // to 1. For an empty table with a button-4 device, rf1 gets Ind 0 and rf2 gets Ind 1.
            // UpdRssi, RiSetVers and RiUpdSensor reach the second record through nv class 4.
            if (rf1.Type == (int)RfDevice.DeviceType.BUTTON_4_TYPE)
            {
                RfDevice rf2 = new RfDevice(lrf.Count, ri, cla, chan, oug, type, rssi, 1, ser);
                lrf.Add(rf2);
            }
            if (rf1.Type == (int)RfDevice.DeviceType.SENSOR_TYPE)
            {
                RfDevice rf2 = new RfDevice(lrf.Count, ri, cla, chan, oug, type, rssi, 1, ser);
                lrf.Add(rf2);
            }
        }

        /// <summary>
        /// Same insertion as AddRfDevice without the trace line, followed by a DeviceUpd12 call on
        /// the first record. That call's result is ignored, so no UpdStat is raised here.
        /// </summary>
        public static void AddRfDeviceDebug(int ri, int cla, int chan, int oug, int type,
            int rssi, int num, int ser)
        {
            RfDevice rf = GetDeviceByChan(ri, cla, chan);
            if (rf != null)
            {
                if (rf.Oug == oug && rf.Type == type)
                {
                    RiLog.Debug3("allready exist, ri={0} cla={1} chan={2} type={3:X4}",
                        ri, cla, chan, type);
                    return;
                }
            }
            RfDevice rf1 = new RfDevice(lrf.Count, ri, cla, chan, oug, type, rssi, num, ser);
            lrf.Add(rf1);
            RiLog.Debug3("[ri] Ri add device {0} {1:X4}", rf1.Ind, rf1.Type);
            RiLog.Info("Добавлен извещатель, БРШС={0} класс={1} канал={2} {3}",
                rf1.Ri + 1, rf1.Cla, rf1.Chan + 1, rf1.StrType);
            if (rf1.Type == (int)RfDevice.DeviceType.BUTTON_4_TYPE)
            {
                RfDevice rf2 = new RfDevice(lrf.Count, ri, cla, chan, oug, type, rssi, 1, ser);
                lrf.Add(rf2);
            }
            else if (rf1.Type == (int)RfDevice.DeviceType.SENSOR_TYPE)
            {
                RfDevice rf2 = new RfDevice(lrf.Count, ri, cla, chan, oug, type, rssi, 1, ser);
                lrf.Add(rf2);
            }
            // Feeds the fixed value 17 through the same path RiUpd12 uses for reported data.
            rf1.DeviceUpd12(17);
        }

        /// <summary>
        /// Removes a whole device group: it finds the record at the address, then disables every
        /// enabled record on the same ri that shares its oug, which includes the second record of
        /// button-4 and sensor devices. Unknown addresses return silently.
        /// </summary>
        public static void DelRfDevice(int ri, int cla, int chan)
        {
            RfDevice rf = GetDeviceByChan(ri, cla, chan);
            if (rf == null) return;
            int oug = rf.Oug;
            List<RfDevice> l = GetListDevices(ri, oug);
            int cnt = l.Count();
            for (int i = 0; i < cnt; i++)
            {
                l[i].Disable();
                // Logs the looked-up record's Ind once per disabled record, not each record's own
                // Ind.
                RiLog.Debug0("[ri] Ri delete device {0}", rf.Ind);
            }
            // The order matters: update_list forces the rebuild, reformList compacts lrf and
            // lrf_temp, and UpdStat(true) then refills listRfDevice from the compacted table and
            // raises the event with 1.
            update_list = true;
            reformList();
            UpdStat(true);
        }

        // получение записи ри по индексу
        public static RfDevice GetDeviceByInd(int ind)
        {
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.Ind == ind) return rr;
            }
            return null;
        }

        // получение записи ри по адресу ри
        public static RfDevice GetDeviceByChan(int ri, int cla, int chan)
        {
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.Ri != ri) continue;
                if (rr.Cla != cla) continue;
                if (rr.Chan != chan) continue;
                return rr;
            }
            return null;
        }

        /// <summary>
        /// True when the classes are equal, and also when a record's class 0 is asked for as class
        /// 1. Callers pass the record's NvCla first, so IsClaMatch(0, 1) is true while
        /// IsClaMatch(1, 0) is false.
        /// </summary>
        public static bool IsClaMatch(int nvcla, int cla)
        {
            bool rv = false;
            if (nvcla == cla) rv = true;
            if (cla == 1)
            {
                if (nvcla == 0) rv = true;
            }
            return rv;
        }

        /// <summary>
        /// Same as GetDeviceByChan but also requires the record's NvCla to match nvcla through
        /// IsClaMatch, which lets callers pick the second record of a two-record device with nvcla
        /// 4.
        /// </summary>
        public static RfDevice GetDeviceByChanCla(int ri, int cla, int chan, int nvcla)
        {
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.Ri != ri) continue;
                if (rr.Cla != cla) continue;
                if (rr.Chan != chan) continue;
                if (IsClaMatch(rr.NvCla, nvcla) == false) continue;
                return rr;
            }
            return null;
        }

        /// <summary>
        /// For button-4 and sensor types, records whose ChanInOu is not 1 are skipped and the scan
        /// continues, so null comes back if neither record has ChanInOu 1. Any other type returns
        /// its first record at the address.
        /// </summary>
        public static RfDevice GetDeviceByChanForSens(int ri, int cla, int chan)
        {
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.Ri != ri) continue;
                if (rr.Cla != cla) continue;
                if (rr.Chan != chan) continue;
                if (rr.Type == (int)RfDevice.DeviceType.BUTTON_4_TYPE)
                {
                    if (rr.ChanInOu == 1) return rr;
                }
                else if (rr.Type == (int)RfDevice.DeviceType.SENSOR_TYPE)
                {
                    if (rr.ChanInOu == 1) return rr;
                }
                else
                {
                    return rr;
                }
            }
            return null;
        }


        /// <summary>
        /// Collects enabled records on one ri with the given oug; DelRfDevice uses this to find a
        /// device's whole group.
        /// </summary>
        public static List<RfDevice> GetListDevices(int addr, int oug)
        {
            List<RfDevice> l = new List<RfDevice>();
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.Ri != addr) continue;
                if (rr.Oug != oug) continue;
                l.Add(rr);
            }
            return l;
        }

        public static List<RfDevice> GetListDevicesCla(int addr, int cla)
        {
            List<RfDevice> l = new List<RfDevice>();
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.Ri != addr) continue;
                if (rr.Cla != cla) continue;
                l.Add(rr);
            }
            return l;
        }

        /// <summary>
        /// Records with NvZone 0 count as unassigned and are left out; class matching follows
        /// IsClaMatch.
        /// </summary>
        public static List<RfDevice> GetListDevicesNvCla(int nvcla)
        {
            List<RfDevice> l = new List<RfDevice>();
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.NvZone == 0) continue;
                if (IsClaMatch(rr.NvCla, nvcla) == false) continue;
                l.Add(rr);
            }
            return l;
        }

        /// <summary>
        /// Returns the zone numbers instead of the records, in table order; two records in the same
        /// zone give repeated values.
        /// </summary>
        public static List<int> GetListDevicesNvClaNum(int nvcla)
        {
            List<int> l = new List<int>();
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (rr.NvZone == 0) continue;
                if (IsClaMatch(rr.NvCla, nvcla) == false) continue;
                l.Add(rr.NvZone);
            }
            return l;
        }

        // обновление уровня сигнала
        public static void UpdRssi(int ri, int cla, int chan, int rssi)
        {
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null) return;

            // Only the first record's change decides whether UpdStat runs. The second record of a
            // two-record device is updated silently, and its result is ignored.
            bool u = d.SetRssi(rssi);
            if (u == true) UpdStat(false);

            if (d.Type == (int)RfDevice.DeviceType.BUTTON_4_TYPE)
            {
                d = GetDeviceByChanCla(ri, cla, chan, 4);
                if (d != null)
                {
                    d.SetRssi(rssi);
                }
            }
            else if (d.Type == (int)RfDevice.DeviceType.SENSOR_TYPE)
            {
                d = GetDeviceByChanCla(ri, cla, chan, 4);
                if (d != null)
                {
                    d.SetRssi(rssi);
                }
            }
        }

        // обновление статусной информации ри
        public static void RiUpdStat(int ri, int cla, int chan, int b1, int b2, int b3)
        {
            // Status reports must name a known address; unknown ones are logged one-based and
            // dropped without UpdStat.
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null)
            {
                RiLog.Error(" This ou don't find, ri={0} cla={1} ch={2}", ri + 1, cla, chan + 1);
                return;
            }
            bool u = d.DeviceUpdStat(b1, b2, b3);
            if (u == true) UpdStat(false);
        }

        // обновление информации ри cmd=0c
        public static void RiUpd0C(int ri, int cla, int chan, int b1, int b2)
        {
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null)
            {
                RiLog.Error(" [ri] This ou don't find, ri={0} cla={1} ch={2}", ri + 1, cla, chan + 1);
                return;
            }
            bool u = d.DeviceUpd0C(b1, b2);
            if (u == true) UpdStat(false);
        }

        // обновление информации ри cmd=12
        public static void RiUpd12(int ri, int cla, int chan, int b1)
        {
            // Same lookup and drop rule as RiUpdStat. The refresh happens only when DeviceUpd12
            // reports a change.
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null)
            {
                RiLog.Error(" [ri] This ou don't find, ri={0} cla={1} ch={2}", ri + 1, cla, chan + 1);
                return;
            }
            bool u = d.DeviceUpd12(b1);
            if (u == true) UpdStat(false);
        }

        /// <summary>
        /// Returns false when no enabled record exists at the address, so callers cannot tell a
        /// missing device from a false flag.
        /// </summary>
        public static bool Is_cmd12(int ri, int cla, int chan)
        {
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null) return false;
            return d.Is_cmd12();
        }

        public static bool Is_cmd_0a(int ri, int cla, int chan)
        {
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null) return false;
            return d.Is_cmd_0a();
        }

        // получение версии
        public static void RiSetVers(int ri, int cla, int chan, int b1, int b2)
        {
            RfDevice d = GetDeviceByChan(ri, cla, chan);
            if (d == null)
            {
                RiLog.Error(" [ri] This ou don't find, ri={0} cla={1} ch={2}", ri + 1, cla, chan + 1);
                return;
            }
            // Version data is copied to both records of a two-record device so that both show the
            // same version.
            d.SetVers(b1, b2);
            if (d.Type == (int)RfDevice.DeviceType.BUTTON_4_TYPE)
            {
                d = GetDeviceByChanCla(ri, cla, chan, 4);
                if (d != null)
                {
                    d.SetVers(b1, b2);
                }
            }
            else if (d.Type == (int)RfDevice.DeviceType.SENSOR_TYPE)
            {
                d = GetDeviceByChanCla(ri, cla, chan, 4);
                if (d != null)
                {
                    d.SetVers(b1, b2);
                }
            }
        }


        // обработка фиктивной записи сенсора
        public static void RiUpdSensor(int ri, int cla, int chan, byte[] src)
        {
            // Sensor payloads go to the nv class 4 record, not the main one, so this fails with an
            // error log if the device was added without its second record.
            RfDevice d = GetDeviceByChanCla(ri, cla, chan, 4);
            if (d == null)
            {
                RiLog.Error(" [ri] This ou don't find, ri={0} cla={1} ch={2}", ri + 1, cla, chan + 1);
                return;
            }
            bool u = d.DeviceUpdSensor(src);
            if (u == true) UpdStat(false);
        }

        // переиндексация после удаления записи
        static void reformList()
        {
            // Works from copies because lrf and lrf_temp are cleared and refilled in the same
            // pass.
            List<RfDevice> l = new List<RfDevice>(lrf);
            List<RfDevice> lt = new List<RfDevice>(lrf_temp);
            lrf.Clear();
            lrf_temp.Clear();
            for (int k = 0; k < l.Count; k++)
            {
                RfDevice rn = l[k];
                if (!rn.Enabled) continue;
                // k counts positions in the old list, disabled records included. So with records
                // at 0, 1 and 2 and record 1 disabled, the kept records get Ind 0 and Ind 2.
                // UpdListRfDevice later renumbers them by their new positions.
                rn.SetInd(k);
                lrf.Add(rn);
                // Keeps the snapshot entry from the same old position. When the snapshot is
                // shorter than the table, a new RfDevice is built from the record instead, so both
                // lists end with equal length.
                lrf_temp.Add(k < lt.Count ? lt[k] : new RfDevice(rn));
            }
        }

        // обновление списка для отслежки изменения
        public static void FillTempList()
        {
            lrf_temp.Clear();
            int cntn = lrf.Count;
            for (int i = 0; i < cntn; i++)
            {
                // Each snapshot entry is a new RfDevice object built from the live record, so
                // later changes to lrf can be compared against it in SetNvChanEnd.
                RfDevice rnew = new RfDevice(lrf[i]);
                lrf_temp.Add(rnew);
            }
        }

        // обновим список устройств для отображения на форме
        public static void UpdListRfDevice()
        {
            // Clearing and refilling the ObservableCollection raises collection-change
            // notifications, which the bound form uses to redraw.
            listRfDevice.Clear();
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                // Ind is set to the record's position in lrf, which makes Ind the key
                // GetDeviceByInd and Conn.CurrentDevice rely on.
                rr.SetInd(i);
                listRfDevice.Add(lrf[i]);
            }
        }

        // статус устройства изменился, основной форме необходимо обновить отображение
        public static void UpdStat(bool updlist)
        {
            // Either the pending flag or the caller can force a rebuild; the flag is cleared after
            // it so later status changes only raise the lighter event with 0.
            if (update_list || updlist)
            {
                UpdListRfDevice();
                update_list = false;
                if (EventUpdStat != null)
                    EventUpdStat(1);
            }
            else
            {
               if (EventUpdStat != null)
                    EventUpdStat(0);
            }
        }

        // удаление ри
        public static void RiDel()
        {
            // Only sends the delete command for the selected record; the table itself changes in
            // DelRfDevice.
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            RiLog.Info("Удаление извещателя {0} ", r.StrType);
            Conn.SetRfCmd(CmdRi.DELETE, r.Ri, r.Cla, r.Chan, r.NvCla);
        }

        public static void ClearKoord(int ri_addr)
        {
            // Disables every record on this ri without checking Enabled first, then compacts and
            // refreshes the same way DelRfDevice does.
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (rr.Ri != ri_addr) continue;
                rr.Disable();
            }
            update_list = true;
            reformList();
            UpdStat(true);
        }

        /// <summary>
        /// Sets the zone to 0 on every enabled record whose class matches, including class 0
        /// records when nvcla is 1.
        /// </summary>
        public static void ClrNvChan(int nvcla)
        {
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                RfDevice rr = lrf[i];
                if (!rr.Enabled) continue;
                if (IsClaMatch(rr.NvCla, nvcla) != true) continue;
                rr.SetNvNum(0);
            }
        }

        public static void SetNvChan(int ri, int cla, int chan, int nv, int nvcla)
        {
            RfDevice d = GetDeviceByChanCla(ri, cla, chan, nvcla);
            if (d == null)
            {
                RiLog.Error(" [ri] This ou don't find, ri={0} cla={1} ch={2}",  
                    ri + 1, cla, chan + 1);
                return;
            }
            d.SetNvNum(nv);
        }

        /// <summary>
        /// Returns 0 when nothing is selected, the same value as a class-0 record.
        /// </summary>
        public static int GetDestNvCla()
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return 0;
            return r.NvCla;
        }

        public static void RiNvDestZone(int destZone)
        {
            // The snapshot is taken before the command so SetNvChanEnd can report the old zones.
            // It is taken even if no device is selected.
            FillTempList();

            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            RiLog.Debug3("[ri] RiNvDestZone, ri={0} cla={1} chan={2} z={3}",
                r.Ri + 1, r.Cla, r.Chan + 1, destZone);
            Conn.SetRfCmd(CmdRi.NVDEST, destZone, r);
        }

        /// <summary>
        /// A zone of 0 gives the not-assigned message. Otherwise the text shows r.NvZone, and
        /// callers pass that same value as z. A nonzero z_old is appended, so z=0 with z_old=3
        /// reads as not assigned, previously 3.
        /// </summary>
        static string getStrNvDestCmp(RfDevice r, int z, int z_old)
        {
            string s = "";
            if (z == 0)
            {
                s = string.Format("Извещатель {0} (канал {1}) не назначен {2} ",
                    r.StrType, r.Chan + 1, r.StrNvClaR);
            }
            else
            {
                s = string.Format("Извещатель {0} (канал {1}) назначен {2} {3} ",
                    r.StrType, r.Chan + 1, r.StrNvClaR, r.NvZone);
            }
            if (z_old != 0)
            {
                s += string.Format("(ранее было {0})", z_old);
            }
            return s;
        }

        /// <summary>
        /// Compares each enabled, class-matching record with the snapshot entry at the same
        /// position and logs every changed zone. The loop stops where the snapshot ends.
        /// </summary>
        public static void SetNvChanEnd(int nvcla)
        {
            int cnt = lrf.Count;
            for (int i = 0; i < cnt; i++)
            {
                if (i >= lrf_temp.Count) break;
                RfDevice rr = lrf[i];
                RfDevice rr_old = lrf_temp[i];
                if (!rr.Enabled) continue;
                if (IsClaMatch(rr.NvCla, nvcla) != true) continue;
                if (rr.NvZone == rr_old.NvZone) continue;

                string str = getStrNvDestCmp(rr, rr.NvZone, rr_old.NvZone);
                string istr = RiNv.GetStrNvType(rr.NvCla, rr.NvZone);
                RiLog.Info("{0} ({1})", str, istr);
            }
            // Refreshing the snapshot afterwards means the next call reports only changes made
            // after this one.
            FillTempList();
        }

        public static void SetArm(bool val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            // The flag goes to the device as 0 or 1 for the selected record. SetBell, SetLed,
            // SetRecog and SetCoding follow the same pattern with their own command codes.
            int v = 0;
            if (val) v = 1;
            RiQueue.AddQueue((int)CmdRi.SET_ARM, r.Ri, r.Cla, r.Chan, v, true);
            RiLog.Info("Изменение параметра На охране, изв={0} val={1}",
                r.StrType, v);
        }

        public static void SetBell(bool val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            int v = 0;
            if (val) v = 1;
            RiQueue.AddQueue((int)CmdRi.SET_BELL, r.Ri, r.Cla, r.Chan, v, true);
            RiLog.Info("Изменение параметра Звуковая индикация, изв={0} val={1}",
                r.StrType, v);
        }

        public static void SetLed(bool val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            int v = 0;
            if (val) v = 1;
            RiQueue.AddQueue((int)CmdRi.SET_LED, r.Ri, r.Cla, r.Chan, v, true);
            RiLog.Info("Изменение параметра Световая индикация, изв={0} val={1}",
                r.StrType, v);
        }

        public static void SetRecog(bool val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            int v = 0;
            if (val) v = 1;
            RiQueue.AddQueue((int)CmdRi.SET_RECOG, r.Ri, r.Cla, r.Chan, v, true);
            RiLog.Info("Изменение параметра Опознавание, изв={0} val={1}",
                r.StrType, v);
        }

        public static void SetCoding(bool val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            int v = 0;
            if (val) v = 1;
            RiQueue.AddQueue((int)CmdRi.SET_CODING, r.Ri, r.Cla, r.Chan, v, true);
            RiLog.Info("Изменение параметра Кодирование, изв={0} val={1}",
                r.StrType, v);
        }

        public static void SetPeriod(int period)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            // Packs the stored index into the high nibble and the new period into the low one:
            // IndexPeriod 2 with period 5 gives 0x25. A period of 16 or more carries into the
            // index bits.
            int d = r.IndexPeriod << 4;
            d += period;
            RiQueue.AddQueue((int)CmdRi.SET_PERIOD, r.Ri, r.Cla, r.Chan, d, true);
            RiLog.Info("Изменение параметра Период связи, изв={0} val={1}",
                r.StrType, period);
        }

        public static void SetIndexPeriod(int indexPeriod)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            // Mirror of SetPeriod, keeping the stored Period in the low nibble: index 3 with
            // Period 5 gives 0x35.
            int d = indexPeriod << 4;
            d += r.Period;
            RiQueue.AddQueue((int)CmdRi.SET_PERIOD, r.Ri, r.Cla, r.Chan, d, true);
            RiLog.Info("Изменение параметра индекс периода, изв={0} val={1}",
                r.StrType, indexPeriod);
        }

        public static void SetRecogChan(int val, int val2)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            int v = val;
            // When the record supports a second channel, both values are packed with val2 in the
            // high nibble and val in the low one, so val=3, val2=5 gives 0x53. Otherwise val is
            // sent unmasked.
            if (r.IsRecogChan2En() == true)
            {
                v = ((val2 & 0xf) << 4) + ((val & 0x0f) << 0);
            }
            RiQueue.AddQueue((int)CmdRi.SET_RECOGC, r.Ri, r.Cla, r.Chan, v, true);
            RiLog.Info("Изменение параметра Обнаружение, изв={0} val={1:X2}",
                r.StrType, v);
        }

        public static void CmdOut(int val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            // A 16-byte buffer, of which only the first two bytes are queued. val 1 fills them as
            // shown; any other value sends two zero bytes.
            byte[] d = new byte[16];
            if (val == 1)
            {
                d[0] = 0x11;
                d[1] = 0x04;    // время на включение реле
            }
            else
            {
                d[0] = 0x00;
                d[1] = 0x00;
            }
            RiQueue.AddQueue((int)CmdRi.SET_OUT, r.Ri, r.Cla, r.Chan, d, 2, true);
            RiLog.Info("Команда на включение выхода, изв={0} val={1}",
                r.StrType, val);
        }

        public static void CmdSetCounter(int val)
        {
            RfDevice r = GetDeviceByInd(Conn.CurrentDevice);
            if (r == null) return;
            byte[] d = new byte[16];
            // Lowest byte first: 0x01020304 is sent as 04 03 02 01, and negative values go out as
            // their two's-complement bytes.
            d[0] = (byte)(val & 0xff);
            d[1] = (byte)((val >> 8) & 0xff);
            d[2] = (byte)((val >> 16) & 0xff);
            d[3] = (byte)((val >> 24) & 0xff);
            RiQueue.AddQueue((int)CmdRi.SET_COUNTER, r.Ri, r.Cla, r.Chan, d, 4, true);
            RiLog.Info("Команда на установку счетчика, изв={0} val={1}",
                r.StrType, val);
        }
    }
}
