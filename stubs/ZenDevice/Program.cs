// Stand-in (not the real device) for the serial device of Zenvofen.SelvaTec.
// It answers the protocol as the program's own code sends and reads it (SerialPortManager,
// DeviceDriver, DeviceSettingsDriver, DeviceEventsDriver, GetTypeDevice, TmProg): commands come
// on stdin, answers go to stdout; socat joins it to a pseudo-terminal, e.g.
//   socat pty,raw,echo=0,link=/dev/ttyUSB9 EXEC:"mono stubs/ZenDevice/bin/Debug/net48/ZenDevice.exe --dump /tmp/zen.dump"
// It holds a settings dump (128-byte blocks, device type at byte 45), a list of 16-byte event
// records, a device name, a service code and a TM key; every answer is computed from them and
// from what is sent (block sums, CRC16, service-code check).
//
// Options: --dump FILE (dump kept in FILE: read at start, written after a complete write),
//          --blocks N and --type T (dump made when FILE is absent: N zero blocks, byte 45 = T),
//          --name TEXT (answer to "v"), --code CODE (service code; empty: not protected),
//          --events FILE (event records kept in FILE; when absent: --events-count N records made now),
//          --tm KEY (16 characters), --digits N (digits of the block count answered to "rdump").
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ZenDevice
{
    static class Program
    {
        const int BlockSize = 128;
        const int EventSize = 16;

        static Stream input;
        static Stream output;

        static byte[] dump;
        static string dumpFile;
        static List<byte[]> events = new List<byte[]>();
        static string eventsFile;
        static string name = "1025.05 v1.2";
        static string code = "";
        static string tmKey = "0100000A1B2C3D4E";
        static int digits = 0;

        static bool unlocked = false;   // service code accepted in this session ("M\r" starts a session)
        static int pdumCount = -1;      // blocks announced by "pdumXX\r"

        static int Main(string[] args)
        {
            int blocks = 2, type = 0, eventsCount = 3;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--dump": dumpFile = v; break;
                    case "--blocks": blocks = int.Parse(v); break;
                    case "--type": type = int.Parse(v); break;
                    case "--name": name = v; break;
                    case "--code": code = v; break;
                    case "--events": eventsFile = v; break;
                    case "--events-count": eventsCount = int.Parse(v); break;
                    case "--tm": tmKey = v; break;
                    case "--digits": digits = int.Parse(v); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            if (dumpFile != null && File.Exists(dumpFile))
            {
                dump = File.ReadAllBytes(dumpFile);
            }
            else
            {
                dump = new byte[blocks * BlockSize];
                dump[45] = (byte)type;
            }
            if (digits == 0) digits = (dump.Length / BlockSize > 0xFF) ? 3 : 2;

            if (eventsFile != null && File.Exists(eventsFile))
            {
                byte[] b = File.ReadAllBytes(eventsFile);
                for (int i = 0; i + EventSize <= b.Length; i += EventSize)
                    events.Add(Sub(b, i, EventSize));
            }
            else
            {
                DateTime t = DateTime.Now;
                for (int i = 0; i < eventsCount; i++)
                    events.Add(MakeEvent(t.AddMinutes(i), i + 1, i % 7 + 1, i % 2));
            }

            input = Console.OpenStandardInput();
            output = Console.OpenStandardOutput();
            Console.Error.WriteLine("ZenDevice stand-in: {0} blocks, type {1}, name '{2}', {3} events, code {4}",
                dump.Length / BlockSize, dump[45], name, events.Count, code == "" ? "none" : "set");

            List<byte> acc = new List<byte>();
            int c;
            while ((c = input.ReadByte()) >= 0)
            {
                acc.Add((byte)c);
                string s = Encoding.ASCII.GetString(acc.ToArray());
                if (c == '\r')
                {
                    Line(s.Substring(0, s.Length - 1));
                    acc.Clear();
                }
                else if (s == "v" || s == "z25a" || s == "z25b" || s == "test tm_start" || s == "test tm_end")
                {
                    Word(s);
                    acc.Clear();
                }
                else if (acc.Count > 64)
                {
                    acc.Clear();
                }
            }
            return 0;
        }

        // Commands that end with "\r"
        static void Line(string s)
        {
            Console.Error.WriteLine("<- {0}", s);
            if (s == "M")
            {
                unlocked = false;
                pdumCount = -1;
                Send("MOK\r");
            }
            else if (s == "rdump")
            {
                Send((dump.Length / BlockSize).ToString("X" + digits));
            }
            else if (s.StartsWith("read"))
            {
                int i = Hex(s.Substring(4));
                if (i < 0 || i >= dump.Length / BlockSize) { Send("Error\r\n"); return; }
                // без сервисного кода защищённое устройство отдаёт блоки нулями
                byte[] block = Locked() ? new byte[BlockSize] : Sub(dump, i * BlockSize, BlockSize);
                SendBlock(block);
            }
            else if (s.StartsWith("rrred"))
            {
                if (!CodeMatches(s.Substring(5))) { Send("ee22o"); return; }
                unlocked = true;
                Send("oo22o");
                SendBlock(Sub(dump, 0, BlockSize));
            }
            else if (s.StartsWith("brred"))
            {
                if (!CodeMatches(s.Substring(5))) { Send("ee22o"); return; }
                unlocked = true;
                ushort crc = Crc16(dump, 0, dump.Length);
                Send(dump);
                Send(new byte[] { (byte)(crc >> 8), (byte)crc });
            }
            else if (s.StartsWith("pdum"))
            {
                int n = Hex(s.Substring(4));
                if (Locked()) { Send("Service code\r\n"); return; }
                if (n <= 0 || n > dump.Length / BlockSize) { Send("Error\r\n"); return; }
                pdumCount = n;
                Send("OK\r\n");
            }
            else if (s.StartsWith("prog"))
            {
                int i = Hex(s.Substring(4));
                byte[] data = ReadExact(BlockSize + 2);
                if (data == null) return;
                if (Locked()) { Send("Service code\r\n"); return; }
                if (pdumCount < 0 || i < 0 || i >= pdumCount) { Send("Error\r\n"); return; }
                if (Sum(data, 0, BlockSize) != data[BlockSize] * 256 + data[BlockSize + 1]) { Send("Error\r\n"); return; }
                Array.Copy(data, 0, dump, i * BlockSize, BlockSize);
                if (i == pdumCount - 1)
                {
                    pdumCount = -1;
                    if (dumpFile != null) File.WriteAllBytes(dumpFile, dump);
                }
                Send("OK\r\n");
            }
            else if (s == "sobit")
            {
                // число 256-байтных страниц событий, затем сами страницы (хвост заполнен 0xFF)
                int pages = (events.Count * EventSize + 255) / 256;
                byte[] mem = new byte[pages * 256];
                for (int i = 0; i < mem.Length; i++) mem[i] = 0xFF;
                for (int i = 0; i < events.Count; i++) Array.Copy(events[i], 0, mem, i * EventSize, EventSize);
                Send(new byte[] { (byte)(pages >> 8), (byte)pages });
                Send(mem);
            }
            else if (s == "srest")
            {
                ClearEvents();
                Send("OK\r");
            }
        }

        // Commands sent without "\r"
        static void Word(string s)
        {
            Console.Error.WriteLine("<- {0}", s);
            if (s == "v")
            {
                Send("device: " + name + "\r\n");
            }
            else if (s == "z25a")
            {
                Send(s + "\r\nxx=" + events.Count + "\r\n");
                foreach (byte[] e in events) Send(e);
            }
            else if (s == "z25b")
            {
                ClearEvents();
                Send(s + "\r\nOK\r\n");
            }
            else if (s == "test tm_start")
            {
                Thread.Sleep(1000);     // ключ прикладывают не сразу
                Send("[tmkey]: " + tmKey);
            }
        }

        static bool Locked()
        {
            return code != "" && !unlocked;
        }

        static bool CodeMatches(string h)
        {
            return code == "" || h == Sha8(code);
        }

        static string Sha8(string s)
        {
            using (SHA1 sha = SHA1.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(s))) sb.AppendFormat("{0:x2}", b);
                return sb.ToString().Substring(1, 8);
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

        static int Sum(byte[] b, int offset, int len)
        {
            int sum = 0;
            for (int i = 0; i < len; i++) sum += b[offset + i];
            return sum & 0xFFFF;
        }

        static void SendBlock(byte[] block)
        {
            int sum = Sum(block, 0, BlockSize);
            Send(block);
            Send(new byte[] { (byte)(sum >> 8), (byte)sum });
            Send("OK\r\n");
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

        static void ClearEvents()
        {
            events.Clear();
            if (eventsFile != null) File.WriteAllBytes(eventsFile, new byte[0]);
        }

        static int Hex(string s)
        {
            try { return Convert.ToInt32(s, 16); }
            catch (Exception) { return -1; }
        }

        static byte[] Sub(byte[] b, int offset, int len)
        {
            byte[] r = new byte[len];
            Array.Copy(b, offset, r, 0, len);
            return r;
        }

        static byte[] ReadExact(int count)
        {
            byte[] b = new byte[count];
            int total = 0;
            while (total < count)
            {
                int n = input.Read(b, total, count - total);
                if (n <= 0) return null;
                total += n;
            }
            return b;
        }

        static void Send(string s)
        {
            Send(Encoding.ASCII.GetBytes(s));
        }

        static void Send(byte[] b)
        {
            output.Write(b, 0, b.Length);
            output.Flush();
        }
    }
}
