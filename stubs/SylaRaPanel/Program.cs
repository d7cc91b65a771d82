/*
 * STAND-IN (заглушка), not the real device. It stands for the GSM panel that SylaRa talks to over
 * USB-CDC, with its radio coordinators (БРШС) and their wireless detectors, so that SylaRa's own code
 * can run here. It reads what SylaRa writes from stdin and writes its answers to stdout; socat joins
 * it to a pseudo-terminal (README, "Stand-ins"):
 *   socat pty,raw,echo=0,link=/dev/ttyUSB8 EXEC:"mono stubs/SylaRaPanel/bin/Debug/net48/SylaRaPanel.exe"
 * It keeps its own state (coordinators, detectors, the panel's NV tables, the settings dump, the
 * firmware image a coordinator receives) and computes every answer from that state and what it is sent.
 * Options: --code XXXXXXXX  installer code (default 12345678);
 *          --boot-image FILE  where the image of a finished coordinator update is written.
 * A short line per request goes to stderr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SylaRaPanel
{
    // извещатель в памяти координатора
    class Det
    {
        public int Cla, Chan, Type, Oug, Ser;
        public int B1, B2, B3;              // байты состояния (0x01, 0x69)
        public int PeriodByte = 0x13;       // индекс периода << 4 | код периода (0x0c)
        public int Recog = 1;               // обнаружение (0x12)
        public int Sens;                    // температура, С, или показание счетчика (0x0a)
        public int Level = 2, Db = 110;     // уровень связи (0x0f)
        public bool Dirty;                  // состояние изменилось, сообщить в 0x69
        public DateTime OutUntil = DateTime.MaxValue;
        public HashSet<string> Pending = new HashSet<string>(); // команды ждут сеанса связи спящего извещателя

        public Det(int cla, int chan, int type, int oug, int ser)
        {
            Cla = cla; Chan = chan; Type = type; Oug = oug; Ser = ser;
        }

        // питание от батареи: команду получит только в следующем сеансе связи
        public bool Sleeps { get { return Cla == 1 || Cla == 3 || Cla == 4; } }
    }

    class Koord
    {
        public int Addr, Ser, VersHi, VersLo;
        public int NumNet, Litera, Period, IndexPeriod;
        public bool Pairing, DelArmed;
        public int PairPolls, NextOug = 1;
        public DateTime LoaderUntil = DateTime.MinValue;
        public List<Det> Dets = new List<Det>();

        public Det Find(int cla, int chan)
        {
            foreach (Det d in Dets)
                if (d.Cla == cla && d.Chan == chan) return d;
            return null;
        }

        public Det Add(int type, int chan, int ser)
        {
            Det d = new Det((type >> 12) & 7, chan, type, NextOug++, ser);
            Dets.Add(d);
            return d;
        }
    }

    // таблица панели: зоны (1), выходы (2), пользователи (3), сенсоры (4)
    class NvTable
    {
        public bool[] Use;
        public byte[] Type;
        public List<int[]> Dest = new List<int[]>(); // номер, БРШС+1, класс, канал+1, канал в ОУ

        public NvTable(int n) { Use = new bool[n]; Type = new byte[n]; }
    }

    static class Program
    {
        const int SIZE_BLOCK = 512;
        const int TYPE_PANEL = 154;        // NV8321: 64 зоны, 8 выходов, 64 пользователя, 32 сенсора
        const int SIZE_DUMP = 24576;

        static Stream inp, outp;
        static int back = -1;

        static Koord[] koords = new Koord[4];
        static List<int> pairPool = new List<int>();   // типы извещателей, ждущих связывания
        static NvTable[] nv = new NvTable[5];
        static byte[] dump = new byte[SIZE_DUMP];
        static byte[] dumpNew = new byte[SIZE_DUMP];
        static string code = "12345678";
        static bool codeOk;

        // загрузчик координатора
        static Koord bootKoord;
        static int bootStep, bootBlocks, bootNext;
        static MemoryStream bootImage;
        static string bootFile;

        // коды установок извещателя и бит в третьем байте состояния
        static Dictionary<int, int> setBits = new Dictionary<int, int>
        {
            { 2, 0x01 },   // на охране
            { 6, 0x20 },   // звуковая индикация
            { 7, 0x80 },   // световая индикация
            { 8, 0x40 },   // опознавание
            { 25, 0x08 },  // кодирование
        };

        static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--code") code = args[i + 1];
                else if (args[i] == "--boot-image") bootFile = args[i + 1];
            }
            Init();
            inp = Console.OpenStandardInput();
            outp = Console.OpenStandardOutput();
            Log("stand-in of the panel started, installer code {0}", code);
            for (; ; )
            {
                int b = Next();
                if (b < 0) return 0;
                if (b == 0xC1) ReadRi();
                else if (b == 0xFA) ReadBoot();
                else if (b == 'M') ReadText();
                else if (b == 'b') ReadB();
            }
        }

        static void Init()
        {
            Koord k = new Koord { Addr = 0, Ser = 1201, VersHi = 2, VersLo = 5, NumNet = 12, Litera = 18, Period = 4, IndexPeriod = 2 };
            k.Add(5904, 0, 31001);                       // Пирон-4
            Det d = k.Add(4625, 1, 31002); d.Sens = 23;  // Пирон-8 (ИК и температура)
            d = k.Add(9242, 0, 31003); d.Level = 3; d.Db = 125; // Розетка
            k.Add(12592, 0, 31004);                      // КТС
            d = k.Add(16661, 0, 31005); d.Sens = -5;     // Цельсий
            d = k.Add(16672, 1, 31006); d.Sens = 1234;   // Счетчик
            koords[0] = k;
            k = new Koord { Addr = 1, Ser = 1202, VersHi = 2, VersLo = 3, NumNet = 13, Litera = 2, Period = 3, IndexPeriod = 1 };
            d = k.Add(5409, 0, 32001); d.Level = 1; d.Db = 100; // МК-РК
            koords[1] = k;
            pairPool.Add(5137);  // Фотон-12
            pairPool.Add(8513);  // Трубач

            int[] sizes = { 0, 64, 8, 64, 32 };
            for (int i = 1; i < 5; i++) nv[i] = new NvTable(sizes[i]);
            byte[] tz = { 1, 2, 4, 6, 8, 16, 2, 2 };
            for (int i = 0; i < 8; i++) { nv[1].Use[i] = true; nv[1].Type[i] = tz[i]; }
            byte[] tout = { 3, 4, 1, 2 };
            for (int i = 0; i < 4; i++) { nv[2].Use[i] = true; nv[2].Type[i] = tout[i]; }
            for (int i = 0; i < 4; i++) nv[3].Use[i] = true;
            byte[] ts = { 1, 2, 3 };
            for (int i = 0; i < 3; i++) { nv[4].Use[i] = true; nv[4].Type[i] = ts[i]; }
            nv[1].Dest.Add(new[] { 1, 1, 1, 1, 0 });   // зона 1 - Пирон-4
            nv[2].Dest.Add(new[] { 2, 1, 2, 1, 0 });   // выход 2 - Розетка
            nv[3].Dest.Add(new[] { 1, 1, 3, 1, 0 });   // пользователь 1 - КТС
            nv[4].Dest.Add(new[] { 1, 1, 4, 1, 0 });   // сенсор 1 - Цельсий
            nv[4].Dest.Add(new[] { 3, 1, 4, 2, 0 });   // сенсор 3 - Счетчик

            dump[45] = TYPE_PANEL;
            dump[0x16] = 0x12; dump[0x17] = 0x34;      // номер объекта
        }

        // ------------------------------------------------------------ ввод-вывод
        static int Next()
        {
            if (back >= 0) { int b = back; back = -1; return b; }
            return inp.ReadByte();
        }

        static void Write(byte[] b, int len)
        {
            outp.Write(b, 0, len);
            outp.Flush();
        }

        static void Write(string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            Write(b, b.Length);
        }

        static void Log(string f, params object[] a)
        {
            Console.Error.WriteLine("[panel] " + string.Format(f, a));
        }

        // CRC-16: полином 0x8408 (отраженный), начальное 0xFFFF
        static ushort Crc(byte[] b, int off, int len)
        {
            ushort crc = 0xffff;
            for (int i = 0; i < len; i++)
            {
                crc ^= b[off + i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1);
            }
            return crc;
        }

        // ------------------------------------------------------------ кадры C1 / C2
        static void ReadRi()
        {
            List<byte> f = new List<byte> { 0xC1 };
            int need = 5;
            while (f.Count < need)
            {
                int b = Next();
                if (b < 0) return;
                if (b == 0xC1 || b == 0xC2)
                {   // начало другого кадра: этот оборван
                    back = b;
                    Log("broken frame dropped");
                    return;
                }
                if (b == 0xC0)
                {
                    b = Next();
                    if (b < 0) return;
                    b ^= 0xC0;
                }
                f.Add((byte)b);
                if (f.Count == 5) need = 5 + f[4] + 2;
            }
            byte[] buf = f.ToArray();
            int n = buf.Length;
            ushort crc = Crc(buf, 0, n - 2);
            if (buf[n - 2] != (crc & 0xff) || buf[n - 1] != (crc >> 8))
            {
                Log("bad CRC, frame dropped");
                return;
            }
            int dest = buf[1], addr = buf[2];
            int p = 5;
            int cmd = buf[p++];
            if (dest == 6 && cmd == 0x7f && buf[4] >= 2) cmd = (cmd << 8) + buf[p++];
            byte[] data = new byte[n - 2 - p];
            Array.Copy(buf, p, data, 0, data.Length);
            byte[] ans = null;
            if (dest == 6)
                ans = Koord(addr, cmd, data);
            else if (dest == 57)
                ans = Nv(cmd, data);
            Log("dest={0} addr={1} cmd={2:X2} data={3} -> {4}", dest, addr, cmd, Hex(data, data.Length),
                ans == null ? "no answer" : Hex(ans, ans.Length));
            if (ans != null) SendRi(dest, addr, ans, dest == 57);
        }

        static void SendRi(int dest, int addr, byte[] ans, bool nv)
        {
            byte[] f = new byte[ans.Length + 7];
            int k = 0;
            f[k++] = 0xC2;
            f[k++] = (byte)dest;
            f[k++] = (byte)addr;
            f[k++] = (byte)(nv ? ans.Length >> 8 : 0);
            f[k++] = (byte)(ans.Length & 0xff);
            Array.Copy(ans, 0, f, k, ans.Length);
            k += ans.Length;
            ushort crc = Crc(f, 0, k);
            f[k++] = (byte)(crc & 0xff);
            f[k++] = (byte)(crc >> 8);
            byte[] o = new byte[k * 2];
            int j = 0;
            o[j++] = f[0];
            for (int i = 1; i < k; i++)
            {
                if (f[i] == 0xC0 || f[i] == 0xC1 || f[i] == 0xC2)
                {
                    o[j++] = 0xC0;
                    o[j++] = (byte)(f[i] ^ 0xC0);
                }
                else o[j++] = f[i];
            }
            Write(o, j);
        }

        static string Hex(byte[] b, int len)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len && i < 40; i++) sb.AppendFormat("{0:X2} ", b[i]);
            if (len > 40) sb.Append("...");
            return sb.ToString().Trim();
        }

        // ------------------------------------------------------------ координатор (DEST 6)
        static void Tick(Koord k)
        {
            foreach (Det d in k.Dets)
            {
                if (d.OutUntil <= DateTime.Now)
                {   // время включения выхода истекло
                    d.B1 &= 0x0f;
                    d.OutUntil = DateTime.MaxValue;
                    d.Dirty = true;
                }
            }
        }

        static byte[] Koord(int addr, int cmd, byte[] data)
        {
            if (addr < 1 || addr > 4) return null;
            Koord k = koords[addr - 1];
            if (k == null) return null;     // нет такого БРШС - нет ответа
            Tick(k);
            if (cmd >= 0x60 && cmd <= 0x7f)
                return KoordCmd(k, cmd, data);

            int cla;
            if ((cmd & 0xff00) == 0x7f00) cla = 0;
            else
            {
                int i = (cmd >> 5) & 7;
                if (i == 0) cla = 1;
                else if (i == 1) cla = 2;
                else if (i == 2) cla = 3;
                else if (i == 4) cla = 4;
                else return null;
            }
            int mes = cmd & 0x1f;
            if (mes == 0x15)
            {   // какие каналы класса заняты
                byte[] r = new byte[33];
                foreach (Det d in k.Dets)
                    if (d.Cla == cla) r[1 + d.Chan / 8] |= (byte)(1 << (d.Chan % 8));
                return r;
            }
            if (data.Length < 1) return new byte[] { 1 };
            Det x = k.Find(cla, data[0] - 1);
            if (x == null) return new byte[] { 1 };
            switch (mes)
            {
                case 0x14:
                    return new byte[] { 0, (byte)x.Oug, (byte)(x.Ser & 0xff), (byte)(x.Ser >> 8),
                        (byte)(x.Chan + 1), (byte)(x.Type >> 8), (byte)(x.Type & 0xff), 0 };
                case 0x01:
                    x.Dirty = false;
                    return new byte[] { 0, (byte)x.B1, (byte)x.B2, (byte)x.B3 };
                case 0x0c:
                    return new byte[] { 0, (byte)x.PeriodByte, 0 };
                case 0x1e:
                    return new byte[] { 0, 1, 7 };
                case 0x0f:
                    return new byte[] { 0, (byte)x.Level, (byte)x.Db };
                case 0x12:
                    return new byte[] { 0, (byte)x.Recog };
                case 0x0a:
                    return Sensor(x);
                case 0x0e:
                    if (!k.DelArmed) return new byte[] { 1 };
                    k.DelArmed = false;
                    k.Dets.Remove(x);
                    return new byte[] { 0 };
            }
            return Setter(x, mes, data);
        }

        static byte[] Sensor(Det x)
        {
            int t = x.Sens;
            if (x.Type == 16672)
                return new byte[] { 0, (byte)t, (byte)(t >> 8), (byte)(t >> 16), (byte)(t >> 24) };
            int a = t & 0xff;   // температура - дополнительным кодом, знак в старшем бите
            if (x.Type == 16661)    // Цельсий: сотни в младшей тетраде, десятки и единицы в BCD
                return new byte[] { 0, (byte)((a & 0x80) | ((a & 0x7f) / 100)), (byte)((((a & 0x7f) / 10 % 10) << 4) | (a & 0x7f) % 10) };
            if (x.Type == 4625 || x.Type == 5393 || x.Type == 16688)
                return new byte[] { 0, (byte)a, 0 };
            return new byte[] { 0 };
        }

        // установки извещателя: 0 - выполнено, 7 - занят (команда ждет сеанса связи)
        static byte[] Setter(Det x, int mes, byte[] data)
        {
            if (!(mes == 2 || mes == 6 || mes == 7 || mes == 8 || mes == 13 || mes == 25
                || mes == 9 || mes == 19 || mes == 11))
                return null;
            string key = mes + ":" + Hex(data, data.Length);
            if (x.Sleeps && !x.Pending.Remove(key))
            {
                x.Pending.Add(key);
                return new byte[] { 7 };
            }
            int v = data.Length > 1 ? data[1] : 0;
            if (setBits.ContainsKey(mes))
                x.B3 = v != 0 ? (x.B3 | setBits[mes]) : (x.B3 & ~setBits[mes]);
            else if (mes == 13)
                x.PeriodByte = v;
            else if (mes == 19)
                x.Recog = v;
            else if (mes == 11 && data.Length >= 5)
                x.Sens = data[1] + (data[2] << 8) + (data[3] << 16) + (data[4] << 24);
            else if (mes == 9)
            {   // выход: старшая тетрада - включение, второй байт - время, с
                x.B1 = (x.B1 & 0x0f) | (v & 0xf0);
                int sec = data.Length > 2 ? data[2] : 0;
                x.OutUntil = ((v & 0xf0) != 0 && sec > 0) ? DateTime.Now.AddSeconds(sec) : DateTime.MaxValue;
            }
            x.Dirty = true;
            return new byte[] { 0 };
        }

        static byte[] KoordCmd(Koord k, int cmd, byte[] data)
        {
            switch (cmd)
            {
                case 0x61:
                    return new byte[] { 0, (byte)(k.Ser & 0xff), (byte)(k.Ser >> 8), (byte)k.VersLo, (byte)k.VersHi };
                case 0x60:
                    return new byte[] { 0 };
                case 0x6c:
                    return new byte[] { 0, (byte)k.NumNet, (byte)k.Litera, (byte)((k.IndexPeriod << 4) + k.Period) };
                case 0x6d:
                    if (data.Length < 3) return new byte[] { 1 };
                    k.NumNet = data[0];
                    k.Litera = data[1] & 0x1f;
                    k.Period = data[2] & 0xf;
                    k.IndexPeriod = data[2] >> 4;
                    return new byte[] { 0 };
                case 0x69:
                    {
                        List<byte> r = new List<byte> { 0, (byte)(k.Pairing ? 0x08 : 0) };
                        foreach (Det d in k.Dets)
                        {
                            if (!d.Dirty || r.Count > 245) continue;
                            d.Dirty = false;
                            r.AddRange(new byte[] { (byte)d.Cla, (byte)(d.Chan + 1), (byte)d.B1, (byte)d.B2, (byte)d.B3 });
                        }
                        return r.ToArray();
                    }
                case 0x63:
                    return Pair(k);
                case 0x64:
                    k.Pairing = false;
                    return new byte[] { 0 };
                case 0x62:
                    k.DelArmed = true;
                    return new byte[] { 0 };
                case 0x6e:
                    k.Dets.Clear();
                    k.Pairing = false;
                    return new byte[] { 0 };
                case 0x6f:
                    k.Pairing = false;
                    k.DelArmed = false;
                    k.LoaderUntil = DateTime.Now.AddSeconds(5);  // после перезапуска ждет загрузку
                    return new byte[] { 0 };
            }
            return null;
        }

        // связывание: пока никого нет - 7; извещатель из очереди появляется на третьем запросе
        static byte[] Pair(Koord k)
        {
            if (!k.Pairing)
            {
                k.Pairing = true;
                k.PairPolls = 0;
            }
            k.PairPolls++;
            if (k.PairPolls < 3 || pairPool.Count == 0)
                return new byte[] { 7 };
            int type = pairPool[0];
            int cla = (type >> 12) & 7;
            int chan = 0;
            while (chan < 256 && k.Find(cla, chan) != null) chan++;
            k.Pairing = false;
            if (chan >= 256) return new byte[] { 2 };   // класс заполнен
            pairPool.RemoveAt(0);
            Det d = k.Add(type, chan, 33000 + k.NextOug);
            return new byte[] { 0, (byte)d.Oug, (byte)(d.Ser & 0xff), (byte)(d.Ser >> 8),
                (byte)(d.Chan + 1), (byte)(d.Type >> 8), (byte)(d.Type & 0xff), 0 };
        }

        // ------------------------------------------------------------ таблицы панели (DEST 57)
        static byte[] Nv(int cmd, byte[] data)
        {
            if (cmd == 0x21)    // версия: NV8321 v02.10.05, тип панели
                return new byte[] { 0x83, 0x21, 0, 0, 0x02, 0x10, 0x05, TYPE_PANEL };
            if (cmd == 0x14)
                return NvDest(data);
            if (data.Length < 1 || data[0] < 1 || data[0] > 4) return null;
            NvTable t = nv[data[0]];
            if (cmd == 0x12)
            {
                byte[] r = new byte[(t.Use.Length + 7) / 8];
                for (int i = 0; i < t.Use.Length; i++)
                    if (t.Use[i]) r[i / 8] |= (byte)(1 << (i % 8));
                return r;
            }
            if (cmd == 0x15)
                return (byte[])t.Type.Clone();
            if (cmd == 0x11)
            {
                List<byte> r = new List<byte>();
                foreach (int[] e in t.Dest)
                    r.AddRange(new byte[] { (byte)e[0], (byte)e[1], (byte)e[2], (byte)e[3] });
                return r.ToArray();
            }
            return null;
        }

        // назначение: номер, БРШС+1, класс, канал+1, таблица, тип(2), канал в ОУ, ОУ
        static byte[] NvDest(byte[] d)
        {
            if (d.Length < 9 || d[4] < 1 || d[4] > 4) return new byte[] { 1 };
            NvTable t = nv[d[4]];
            int num = d[0];
            if (num > t.Use.Length) return new byte[] { 1 };
            t.Dest.RemoveAll(e => (e[1] == d[1] && e[2] == d[2] && e[3] == d[3] && e[4] == d[7]) || e[0] == num);
            if (num != 0)
                t.Dest.Add(new[] { num, (int)d[1], (int)d[2], (int)d[3], (int)d[7] });
            return new byte[] { 0 };
        }

        // ------------------------------------------------------------ текстовый обмен (настройки панели)
        static string ReadTo(char end, int max)
        {
            StringBuilder sb = new StringBuilder();
            while (sb.Length < max)
            {
                int b = Next();
                if (b < 0 || b == end) break;
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        static void ReadText()
        {
            ReadTo('\r', 16);
            Log("M -> OK");
            Write("\r\nOK\r\n");
        }

        static string Sha8(string s)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(s));
                StringBuilder sb = new StringBuilder();
                foreach (byte x in h) sb.AppendFormat("{0:x2}", x);
                return sb.ToString().Substring(1, 8);
            }
        }

        static void ReadB()
        {
            string s = "";
            for (int i = 0; i < 3; i++)
            {
                int b = Next();
                if (b < 0) return;
                s += (char)b;
            }
            if (s == "rre")
            {   // brred + sha8(код) + \r: чтение настроек
                string h = ReadTo('\r', 32);
                codeOk = h == "d" + Sha8(code);
                Log("read dump, code {0}", codeOk ? "ok" : "wrong");
                if (!codeOk)
                {
                    Write("ee22o");
                    return;
                }
                byte[] o = new byte[SIZE_DUMP + 2];
                Array.Copy(dump, o, SIZE_DUMP);
                ushort crc = Crc(dump, 0, SIZE_DUMP);
                o[SIZE_DUMP] = (byte)(crc >> 8);
                o[SIZE_DUMP + 1] = (byte)(crc & 0xff);
                Write(o, o.Length);
            }
            else if (s == "ppg")
            {   // bppg + 8 знаков + 0, номер блока, CRC всего дампа (старший первым) + 512 байт
                byte[] blk = new byte[8 + 4 + SIZE_BLOCK];
                for (int i = 0; i < blk.Length; i++)
                {
                    int b = Next();
                    if (b < 0) return;
                    blk[i] = (byte)b;
                }
                int n = (blk[8] << 8) + blk[9];
                int crcDump = (blk[10] << 8) + blk[11];
                if (!codeOk)
                {
                    Log("write block {0}: no installer code given", n);
                    Write("e22o");
                    return;
                }
                if ((n + 1) * SIZE_BLOCK > SIZE_DUMP)
                {
                    Log("write block {0}: beyond the dump", n);
                    Write("ERR\r\n");
                    return;
                }
                Array.Copy(blk, 12, dumpNew, n * SIZE_BLOCK, SIZE_BLOCK);
                if ((n + 1) * SIZE_BLOCK == SIZE_DUMP)
                {   // последний блок: проверить CRC и сохранить
                    if (Crc(dumpNew, 0, SIZE_DUMP) != crcDump)
                    {
                        Log("write: dump CRC mismatch, not kept");
                        Write("ERR\r\n");
                        return;
                    }
                    Array.Copy(dumpNew, dump, SIZE_DUMP);
                    Log("write: dump kept");
                }
                Write("OK\r\n");
            }
        }

        // ------------------------------------------------------------ загрузчик координатора (FA)
        static void ReadBoot()
        {
            int len = Next();
            if (len < 3) return;
            byte[] f = new byte[len + 2];
            f[0] = 0xFA;
            f[1] = (byte)len;
            for (int i = 2; i < len + 2; i++)
            {
                int b = Next();
                if (b < 0) return;
                f[i] = (byte)b;
            }
            ushort crc = Crc(f, 1, len - 1);
            if (f[len] != (crc & 0xff) || f[len + 1] != (crc >> 8))
            {
                Log("boot: bad CRC, frame dropped");
                return;
            }
            int cmd = f[2];
            byte[] data = new byte[len - 3];
            Array.Copy(f, 3, data, 0, data.Length);
            int ans = Boot(cmd, data);
            Log("boot cmd={0} len={1} -> {2}", cmd, data.Length, ans < 0 ? "no answer" : ans.ToString());
            if (ans < 0) return;
            byte[] o = { 0xFA, 5, (byte)ans, 0, 0 };
            crc = Crc(o, 1, 2);
            o[3] = (byte)(crc & 0xff);
            o[4] = (byte)(crc >> 8);
            Write(o, o.Length);
        }

        // шаги: 2 старт, 3 стирание, 4 первые байты образа, 5 блоки по порядку, 1 конец.
        // Ответ 0 - принято, 2 - образ получен целиком (выход из загрузчика); вне порядка - молчит.
        static int Boot(int cmd, byte[] data)
        {
            if (cmd == 2)
            {
                if (bootKoord == null)
                {
                    foreach (Koord k in koords)
                        if (k != null && k.LoaderUntil > DateTime.Now) bootKoord = k;
                    if (bootKoord == null) return -1;   // никто не в загрузчике
                }
                bootStep = 2;
                return 0;
            }
            if (bootKoord == null) return -1;
            if (cmd == 3 && (bootStep == 2 || bootStep == 3))
            {
                bootStep = 3;
                bootImage = new MemoryStream();
                return 0;
            }
            if (cmd == 4 && (bootStep == 3 || bootStep == 4) && data.Length == 2)
            {
                bootStep = 4;
                bootImage.SetLength(0);
                bootImage.Write(data, 0, 2);
                bootBlocks = (data[0] << 8) + data[1];   // первые два байта образа - число блоков
                bootNext = 0;
                return 0;
            }
            if (cmd == 5 && (bootStep == 4 || bootStep == 5) && data.Length >= 2)
            {
                if (data[0] == ((bootNext - 1) & 0xff) && bootNext > 0)
                    return bootNext == bootBlocks ? 2 : 0;      // повтор последнего блока
                if (data[0] != (bootNext & 0xff)) return -1;
                bootStep = 5;
                bootImage.Write(data, 1, data.Length - 1);
                bootNext++;
                return bootNext == bootBlocks ? 2 : 0;
            }
            if (cmd == 1 && bootStep == 5 && bootNext == bootBlocks)
            {
                Log("boot: image of {0} bytes kept by coordinator {1}", bootImage.Length, bootKoord.Addr + 1);
                if (bootFile != null) File.WriteAllBytes(bootFile, bootImage.ToArray());
                bootKoord.LoaderUntil = DateTime.MinValue;
                bootKoord = null;
                bootStep = 0;
                return 0;
            }
            return -1;
        }
    }
}
