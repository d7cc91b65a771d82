// Stand-in (not the real server) for the GPRS server of Zenvofen.SelvaTec and the remote devices
// it relays to. The real server, its relay to the devices and its sign-in are not rebuilt: this
// plain TCP listener on 127.0.0.1 answers the requests as the program's own code sends and reads
// them (GprsManager, DevManager, DevCmd, FormStringCommands, Pa3, G2_*):
//   mono stubs/ZenGprs/bin/Debug/net48/ZenGprs.exe 5021,5022 --pass abcd1234 --obj 1234 --size 256
// (one or more ports: the program's G1 and G2 settings point at 5021 and 5022 of this machine).
// It holds, per object number, a settings dump (256-byte blocks, device type at byte 45, object
// number at 22), event records (16 bytes), a status (version, parts, outputs), an installer code
// and a TM key; every answer is computed from them and from what is sent (password hash, CRC16,
// block and event counts, installer code). A request for a device it does not hold answers
// "error" (device not on line).
//
// G1: "getobj"; "procmd,<time><sha1(pass+time)>,<obj>,<len>,<len bytes for the device>".
// G2: "prosend,getobj,<login>,<hash>"; "prosend,c,<login>,<hash>,<obj>,<len>,<bytes>";
//     "proasend,reqs|reg|chgpass|rstpass,..." (sign-up, password change and reset).
// The server answers "ok" (or "error", "err1", "prorec,passerr"), then the device's answer
// "ans<obj>:..." follows in its own segment.
//
// Options: --pass P (G1 server password), --user LOGIN,EMAIL,PASS (G2 account; repeatable),
//   --obj N (a device on line; the options below apply to the last --obj):
//   --dump FILE (dump kept in FILE: read at start, written after each write),
//   --size BYTES and --type T (dump made when FILE is absent), --code CODE (installer code),
//   --version TEXT (first status line), --events N (records made at start), --tm KEY (16 chars),
//   --armed PART (part armed at start), --slave (an expander is on line: answers "slave").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ZenGprs
{
    class Device
    {
        public string Number;
        public byte[] Dump;
        public string DumpFile;
        public List<byte[]> Events = new List<byte[]>();
        public string Version = "8704v05.01.23";
        public string Code = "";
        public string TmKey = "";
        public bool Slave;
        public string Server = "";
        public SortedDictionary<int, bool> Parts = new SortedDictionary<int, bool>();
        public Dictionary<int, DateTime> Outs = new Dictionary<int, DateTime>();
        public int Debt;
        public string SmsPhone = "";
        public string Boot = "";
    }

    class User
    {
        public string Login, Email, Pass, Key = "";
    }

    static class Program
    {
        const int BlockSize = 256;
        const int EventSize = 16;

        static string pass = "";
        static Dictionary<string, Device> devices = new Dictionary<string, Device>();
        static Dictionary<string, User> users = new Dictionary<string, User>();
        static object sync = new object();
        static Random rnd = new Random();

        static int Main(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine("usage: ZenGprs PORT[,PORT...] [options]"); return 2; }
            Device d = null;
            int size = 4096, type = 1, events = 3;
            for (int i = 1; i < args.Length; i++)
            {
                string a = args[i];
                string v = i + 1 < args.Length ? args[i + 1] : "";
                switch (a)
                {
                    case "--pass": pass = v; i++; break;
                    case "--user":
                        string[] u = v.Split(',');
                        users[u[0]] = new User { Login = u[0], Email = u[1], Pass = u[2] };
                        i++; break;
                    case "--obj":
                        if (d != null) Finish(d, size, type, events);
                        d = new Device { Number = v };
                        size = 4096; type = 1; events = 3;
                        i++; break;
                    case "--dump": d.DumpFile = v; i++; break;
                    case "--size": size = int.Parse(v); i++; break;
                    case "--type": type = int.Parse(v); i++; break;
                    case "--code": d.Code = v; i++; break;
                    case "--version": d.Version = v; i++; break;
                    case "--events": events = int.Parse(v); i++; break;
                    case "--tm": d.TmKey = v; i++; break;
                    case "--armed": d.Parts[int.Parse(v)] = true; i++; break;
                    case "--slave": d.Slave = true; break;
                    default: Console.Error.WriteLine("unknown option " + a); return 2;
                }
            }
            if (d != null) Finish(d, size, type, events);

            List<TcpListener> listeners = new List<TcpListener>();
            foreach (string p in args[0].Split(','))
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, int.Parse(p));
                l.Start();
                listeners.Add(l);
            }
            Console.WriteLine("ZenGprs stand-in on 127.0.0.1:{0}, {1} device(s), {2} user(s)", args[0], devices.Count, users.Count);
            for (int i = 1; i < listeners.Count; i++)
            {
                TcpListener l = listeners[i];
                Thread t = new Thread(() => Accept(l));
                t.IsBackground = true;
                t.Start();
            }
            Accept(listeners[0]);
            return 0;
        }

        static void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient c = listener.AcceptTcpClient();
                Thread t = new Thread(() => Serve(c));
                t.IsBackground = true;
                t.Start();
            }
        }

        static void Finish(Device d, int size, int type, int events)
        {
            if (d.DumpFile != null && File.Exists(d.DumpFile))
            {
                d.Dump = File.ReadAllBytes(d.DumpFile);
            }
            else
            {
                d.Dump = new byte[(size + BlockSize - 1) / BlockSize * BlockSize];
                d.Dump[45] = (byte)type;
                // номер объекта в дампе: 4 шестнадцатеричные цифры с адреса 22
                string n = (d.Number + "0000").Substring(0, 4);
                d.Dump[22] = (byte)(Hex(n[0]) << 4 | Hex(n[1]));
                d.Dump[23] = (byte)(Hex(n[2]) << 4 | Hex(n[3]));
            }
            DateTime t = DateTime.Now;
            for (int i = 0; i < events; i++)
                d.Events.Add(MakeEvent(t.AddMinutes(i), i + 1, i % 7 + 1, i % 2));
            devices[d.Number] = d;
        }

        // Одно соединение программы: запросы идут по одному, каждый ждёт ответа
        class Session
        {
            public NetworkStream Stream;
            public List<byte> Buf = new List<byte>();
            public HashSet<string> Unlocked = new HashSet<string>();     // объекты с принятым кодом установщика
            public HashSet<int> Written = new HashSet<int>();            // блоки u2x до команды u1x
        }

        static void Serve(TcpClient c)
        {
            c.NoDelay = true;
            Session s = new Session { Stream = c.GetStream() };
            byte[] b = new byte[65536];
            try
            {
                while (true)
                {
                    int n = s.Stream.Read(b, 0, b.Length);
                    if (n <= 0) break;
                    for (int i = 0; i < n; i++) s.Buf.Add(b[i]);
                    while (Take(s, c)) { }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            c.Close();
            Console.WriteLine("connection closed");
        }

        // Выделяет из принятого один запрос и отвечает; false - запрос ещё не весь
        static bool Take(Session s, TcpClient c)
        {
            if (s.Buf.Count == 0) return false;
            string text = Encoding.ASCII.GetString(s.Buf.ToArray());
            int fields = 0;
            if (text.StartsWith("procmd,")) fields = 4;
            else if (text.StartsWith("prosend,c,")) fields = 6;
            else if ("procmd,".StartsWith(text) || "prosend,c,".StartsWith(text)) return false;

            if (fields > 0)
            {
                // заголовок: поля через запятую, последнее - длина данных для устройства
                int pos = 0;
                for (int k = 0; k < fields; k++)
                {
                    pos = text.IndexOf(',', pos) + 1;
                    if (pos == 0) return false;
                }
                string[] h = text.Substring(0, pos - 1).Split(',');
                int len;
                if (!int.TryParse(h[fields - 1], out len)) { s.Buf.Clear(); return false; }
                if (s.Buf.Count < pos + len) return false;
                byte[] body = s.Buf.GetRange(pos, len).ToArray();
                s.Buf.RemoveRange(0, pos + len);
                if (fields == 4) Relay(s, h[1], PassOk(h[1]) ? null : "err1", h[2], body);
                else Relay(s, h[3], UserOk(h[2], h[3]) ? null : "prorec,passerr", h[4], body);
                return true;
            }

            // остальные запросы приходят одним куском без разделителя
            Thread.Sleep(50);
            if (c.Available > 0) return false;
            s.Buf.Clear();
            Console.WriteLine("<- {0}", text);
            string[] f = text.Split(',');
            if (text == "getobj") Write(s, "obj," + ObjList());
            else if (f[0] == "prosend" && f[1] == "getobj" && f.Length >= 4)
                Write(s, UserOk(f[2], f[3]) ? "prorec,obj," + ObjList() : "prorec,passerr");
            else if (f[0] == "proasend") Write(s, "proarec," + Account(f));
            return true;
        }

        static string ObjList()
        {
            lock (sync)
            {
                List<string> l = new List<string>(devices.Keys);
                return l.Count + (l.Count > 0 ? "," + string.Join(",", l.ToArray()) : "");
            }
        }

        // Хеш пароля: 8 знаков времени и sha1(пароль + время)
        static bool HashOk(string h, string p)
        {
            return p != null && h.Length == 48 && h.Substring(8) == Sha1(p + h.Substring(0, 8));
        }

        static bool PassOk(string h)
        {
            lock (sync)
            {
                return pass != "" && HashOk(h, pass);
            }
        }

        static bool UserOk(string login, string h)
        {
            lock (sync)
            {
                User u;
                return users.TryGetValue(login, out u) && HashOk(h, u.Pass);
            }
        }

        // Учётные записи G2: ключ шифрования пароля, регистрация, смена и сброс пароля
        static string Account(string[] f)
        {
            lock (sync)
            {
                User u;
                users.TryGetValue(f.Length > 2 ? f[2] : "", out u);
                if (f[1] == "reqs" && f.Length == 3)
                {
                    string key = RandomText(34);
                    if (u == null) { u = new User { Login = f[2], Email = "", Pass = null }; users[f[2]] = u; }
                    u.Key = key;
                    return "s," + key;
                }
                if (f[1] == "reg" && f.Length == 5)
                {
                    string p = u == null ? null : Decrypt(f[4], u.Key);
                    if (u == null || u.Pass != null || p == null || f[2].Length < 2 || f[3] == "") return "loginerr";
                    u.Email = f[3]; u.Pass = p;
                    Console.WriteLine("signed up: {0} <{1}>", u.Login, u.Email);
                    return "loginok";
                }
                if (f[1] == "chgpass" && f.Length == 5)
                {
                    string o = u == null ? null : Decrypt(f[3], u.Key);
                    string p = u == null ? null : Decrypt(f[4], u.Key);
                    if (u == null || u.Pass == null || o != u.Pass || p == null || p.Length < 8) return "chgperr";
                    u.Pass = p;
                    return "chgpok";
                }
                if (f[1] == "rstpass" && f.Length == 4)
                {
                    if (u == null || u.Pass == null || (f[3] != "" && f[3] != u.Email)) return "rstpasserr";
                    // письма нет: новый пароль выводится здесь
                    u.Pass = RandomText(8);
                    Console.WriteLine("mail to {0} <{1}>: new password {2}", u.Login, u.Email, u.Pass);
                    return "rstpassok";
                }
                return "err";
            }
        }

        // Передача команды устройству: ответ сервера, затем ответ устройства отдельно
        static void Relay(Session s, string hash, string refuse, string nobj, byte[] body)
        {
            string cmd = Encoding.ASCII.GetString(body);
            int shown = cmd.IndexOf(',', cmd.IndexOf('=') + 1) + 1;
            Console.WriteLine("<- {0}: {1}", nobj, shown > 0 ? cmd.Substring(0, shown) : cmd);
            if (refuse != null) { Write(s, refuse); return; }
            Device d;
            lock (sync) devices.TryGetValue(nobj, out d);
            if (d == null) { Write(s, "error"); return; }
            Write(s, "ok");
            Thread.Sleep(100);
            lock (sync) Answer(s, d, body);
        }

        static void Answer(Session s, Device d, byte[] body)
        {
            string a = "ans" + d.Number + ":";
            string text = Encoding.ASCII.GetString(body);
            // "26NV<объект>:<длина>,<команда>=<аргумент>,<данные>" или "25NV<объект>:<команда>=<аргумент>"
            int p = text.IndexOf(':') + 1;
            if (text.StartsWith("26NV")) p = text.IndexOf(',', p) + 1;
            int e = text.IndexOf('=', p);
            string cmd = e < 0 ? text.Substring(p) : text.Substring(p, e - p);
            string arg = e < 0 ? "" : text.Substring(e + 1);
            int argEnd = arg.IndexOf(',');
            int dataAt = argEnd < 0 ? -1 : e + 1 + argEnd + 1;
            if (argEnd >= 0) arg = arg.Substring(0, argEnd);
            int num;
            int.TryParse(arg, out num);

            if (d.Slave && cmd != "online") { Write(s, a + "slave"); return; }
            bool settings = cmd == "u1r" || cmd == "u2r" || cmd == "u3r" || cmd == "u4r" || cmd == "u2x" || cmd == "u1x";
            if (settings && d.Parts.ContainsValue(true)) { Write(s, a + "armed"); return; }
            bool locked = d.Code != "" && !s.Unlocked.Contains(d.Number);
            if (locked && (cmd == "u2r" || cmd == "u3r" || cmd == "u2x" || cmd == "u1x")) { Write(s, a + "service"); return; }
            int blocks = d.Dump.Length / BlockSize;

            if (cmd == "u1r")
            {
                if (d.Code == "") { WriteBlock(s, a, d.Dump, num); return; }
                // с кодом установщика: заголовок - число занятых блоков, тип 0
                int used = blocks;
                while (used > 1 && IsZero(d.Dump, (used - 1) * BlockSize, BlockSize)) used--;
                byte[] head = new byte[BlockSize];
                head[0] = (byte)(used >> 8); head[1] = (byte)used;
                WriteBlock(s, a, head, 0);
            }
            else if (cmd == "u4r")
            {
                if (d.Code != "" && arg != Sha1(d.Code).Substring(1, 8)) { Write(s, a + "service"); return; }
                s.Unlocked.Add(d.Number);
                WriteBlock(s, a, d.Dump, 0);
            }
            else if (cmd == "u2r")
            {
                if (num < 0 || num >= blocks) { Write(s, a + "ermis"); return; }
                WriteBlock(s, a, d.Dump, num);
            }
            else if (cmd == "u3r")
            {
                for (int i = 0; i < blocks; i++) { WriteBlock(s, a, d.Dump, i); Thread.Sleep(20); }
            }
            else if (cmd == "u2x")
            {
                if (dataAt < 0 || body.Length < dataAt + BlockSize + 2) { Write(s, a + "ersum"); return; }
                if (Crc16(body, dataAt, BlockSize) != (body[dataAt + BlockSize] << 8 | body[dataAt + BlockSize + 1])) { Write(s, a + "ersum"); return; }
                if (num < 0 || num >= blocks) { Write(s, a + "ermis"); return; }
                Array.Copy(body, dataAt, d.Dump, num * BlockSize, BlockSize);
                s.Written.Add(num);
                if (d.DumpFile != null) File.WriteAllBytes(d.DumpFile, d.Dump);
                Write(s, a + "OK");
            }
            else if (cmd == "u1x")
            {
                int count = s.Written.Count;
                s.Written.Clear();
                if (dataAt < 0 || body.Length < dataAt + 2) { Write(s, a + "ersum"); return; }
                if (num != count) { Write(s, a + "ermis"); return; }
                if (Crc16(d.Dump, 0, d.Dump.Length) != (body[dataAt] << 8 | body[dataAt + 1])) { Write(s, a + "ersum"); return; }
                Write(s, a + "OK");
            }
            else if (cmd == "u1e")
            {
                Write(s, a + "eventstart," + d.Events.Count);
            }
            else if (cmd == "u2e")
            {
                WriteEvents(s, a, d, num);
            }
            else if (cmd == "u3e")
            {
                int n = (d.Events.Count + 15) / 16;
                for (int i = 0; i < n; i++) { WriteEvents(s, a, d, i); Thread.Sleep(20); }
            }
            else if (cmd == "u6x")
            {
                Write(s, a + "OK");
                // ключ прикладывают не сразу; без ключа устройство сообщает о конце ожидания
                Thread.Sleep(1000);
                string t = d.TmKey != "" ? "tm=" + d.TmKey : "tmend";
                Write(s, a + t.Length + "," + t);
            }
            else if (cmd == "reqstatus")
            {
                string t = Status(d);
                Write(s, a + t.Length + "," + t);
            }
            else if (cmd.StartsWith("part") && int.TryParse(cmd.Substring(4), out num))
            {
                // 1 - взять, 6 - взять принудительно, 3 - снять
                if (arg == "1" || arg == "6") d.Parts[num] = true;
                else if (arg == "3") d.Parts[num] = false;
                else { Write(s, a + "err"); return; }
                Write(s, a + "OK");
            }
            else if (cmd.StartsWith("out") && int.TryParse(cmd.Substring(3), out num) && arg.Length == 5)
            {
                // <вкл><мм><сс>
                int sec = int.Parse(arg.Substring(1, 2)) * 60 + int.Parse(arg.Substring(3, 2));
                if (arg[0] == '1') d.Outs[num] = DateTime.Now.AddSeconds(sec); else d.Outs.Remove(num);
                Write(s, a + "OK");
            }
            else if (cmd == "debt")
            {
                d.Debt = arg == "1" ? 1 : 0;
                Write(s, a + "OK");
            }
            else if (cmd == "sendsms")
            {
                // sendsms=<телефон>[&boot=<файл>]
                int amp = arg.IndexOf('&');
                d.SmsPhone = amp < 0 ? arg : arg.Substring(0, amp);
                int bt = text.IndexOf("&boot=");
                if (bt >= 0) d.Boot = text.Substring(bt + 6);
                Write(s, a + "OK");
            }
            else if (cmd == "boot")
            {
                d.Boot = arg;
                Write(s, a + "OK");
            }
            else if (cmd == "online")
            {
                // адрес сервера: расширитель выходит на связь ведущим
                d.Server = arg;
                d.Slave = false;
                Write(s, a + "OK");
            }
            else if (cmd == "rst5454")
            {
                Write(s, a + "OK");
                s.Unlocked.Remove(d.Number);
                d.Outs.Clear();
            }
            else if (cmd == "ev2025clear")
            {
                d.Events.Clear();
                Write(s, a + "OK");
            }
            else
            {
                Write(s, a + "err");
            }
        }

        // Состояние: первая строка - версия устройства, затем разделы, выходы, долг, события
        static string Status(Device d)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(d.Version).Append("\r\n");
            sb.Append("armed:");
            foreach (KeyValuePair<int, bool> p in d.Parts) if (p.Value) sb.Append(' ').Append(p.Key);
            sb.Append("\r\nout:");
            foreach (KeyValuePair<int, DateTime> o in d.Outs) if (o.Value > DateTime.Now) sb.Append(' ').Append(o.Key);
            sb.Append("\r\ndebt: ").Append(d.Debt);
            sb.Append("\r\nevents: ").Append(d.Events.Count);
            if (d.SmsPhone != "") sb.Append("\r\nsms: ").Append(d.SmsPhone);
            if (d.Server != "") sb.Append("\r\nserver: ").Append(d.Server);
            sb.Append("\r\n");
            return sb.ToString();
        }

        // Блок дампа: "OK", номер блока, 256 байт, CRC16
        static void WriteBlock(Session s, string a, byte[] src, int block)
        {
            byte[] h = Encoding.ASCII.GetBytes(a + "OK");
            byte[] m = new byte[h.Length + 2 + BlockSize + 2];
            h.CopyTo(m, 0);
            m[h.Length] = (byte)(block >> 8); m[h.Length + 1] = (byte)block;
            if ((block + 1) * BlockSize <= src.Length) Array.Copy(src, block * BlockSize, m, h.Length + 2, BlockSize);
            ushort crc = Crc16(m, h.Length + 2, BlockSize);
            m[m.Length - 2] = (byte)(crc >> 8); m[m.Length - 1] = (byte)crc;
            Write(s, m);
        }

        // Блок событий: "ev", номер блока, 16 записей по 16 байт
        static void WriteEvents(Session s, string a, Device d, int block)
        {
            byte[] h = Encoding.ASCII.GetBytes(a + "ev");
            byte[] m = new byte[h.Length + 2 + BlockSize];
            h.CopyTo(m, 0);
            m[h.Length] = (byte)(block >> 8); m[h.Length + 1] = (byte)block;
            for (int i = 0; i < 16 && block * 16 + i < d.Events.Count; i++)
                Array.Copy(d.Events[block * 16 + i], 0, m, h.Length + 2 + i * EventSize, EventSize);
            Write(s, m);
        }

        static byte[] MakeEvent(DateTime t, int user, int method, int outNo)
        {
            byte[] e = new byte[EventSize];
            e[0] = (byte)t.Hour; e[1] = (byte)t.Minute; e[2] = (byte)t.Second;
            e[3] = (byte)t.Day; e[4] = (byte)t.Month; e[5] = (byte)(t.Year % 100);
            e[6] = 15;                  // событие пользователя
            e[7] = (byte)(user >> 8); e[8] = (byte)user;
            e[9] = (byte)method;
            e[14] = (byte)outNo;
            return e;
        }

        // Пароль, зашифрованный XTEA (2 цикла) ключом из 16 первых байт строки key, в шестнадцатеричном виде
        static string Decrypt(string hex, string key)
        {
            byte[] kb = Encoding.UTF8.GetBytes(key);
            if (kb.Length < 16 || hex.Length == 0 || hex.Length % 16 != 0) return null;
            uint[] k = new uint[4];
            for (int i = 0; i < 4; i++) k[i] = (uint)(kb[i * 4] << 24 | kb[i * 4 + 1] << 16 | kb[i * 4 + 2] << 8 | kb[i * 4 + 3]);
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                int hi = Hex(hex[i * 2]), lo = Hex(hex[i * 2 + 1]);
                if (hi < 0 || lo < 0) return null;
                b[i] = (byte)(hi << 4 | lo);
            }
            const uint delta = 0x9E3779B9;
            for (int o = 0; o < b.Length; o += 8)
            {
                uint v0 = (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);
                uint v1 = (uint)(b[o + 4] << 24 | b[o + 5] << 16 | b[o + 6] << 8 | b[o + 7]);
                uint sum = unchecked(delta * 2);
                for (int r = 0; r < 2; r++)
                {
                    unchecked
                    {
                        v1 -= (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + k[(sum >> 11) & 3]);
                        sum -= delta;
                        v0 -= (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + k[sum & 3]);
                    }
                }
                for (int j = 0; j < 4; j++) { b[o + j] = (byte)(v0 >> (24 - 8 * j)); b[o + 4 + j] = (byte)(v1 >> (24 - 8 * j)); }
            }
            int n = b.Length;
            while (n > 0 && b[n - 1] == 0) n--;
            return Encoding.UTF8.GetString(b, 0, n);
        }

        static string Sha1(string s)
        {
            using (SHA1 sha = SHA1.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte x in sha.ComputeHash(Encoding.UTF8.GetBytes(s))) sb.AppendFormat("{0:x2}", x);
                return sb.ToString();
            }
        }

        // CRC16: полином 0x8408 (отражённый), начальное 0xFFFF, без финального XOR
        static ushort Crc16(byte[] b, int offset, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= b[offset + i];
                for (int k = 0; k < 8; k++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1);
            }
            return crc;
        }

        static bool IsZero(byte[] b, int offset, int len)
        {
            for (int i = 0; i < len; i++) if (b[offset + i] != 0) return false;
            return true;
        }

        static string RandomText(int n)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < n; i++) sb.Append(chars[rnd.Next(chars.Length)]);
            return sb.ToString();
        }

        static int Hex(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            return -1;
        }

        static void Write(Session s, string t)
        {
            Console.WriteLine("-> {0}", t.Length > 60 ? t.Substring(0, 60) : t.Replace("\r\n", "|"));
            Write(s, Encoding.ASCII.GetBytes(t));
        }

        static void Write(Session s, byte[] b)
        {
            s.Stream.Write(b, 0, b.Length);
            s.Stream.Flush();
        }
    }
}
