/*
 * Заглушка (stand-in) радиомодуля Астра-РИ-М РР для TorneVo, не настоящий модуль и не его прошивка.
 * Читает команды RFA:n,... со stdin (socat соединяет его с псевдотерминалом /dev/ttyUSB7),
 * отвечает в stdout так, как их читают RfRec и RadioDeviceState программы:
 *   RFA:1                  - состояние "\rRF A0945" и 312 байт в hex ("XX " через пробел);
 *   RFA:2/11/6,n,ртр       - регистрация зоны / выхода / брелока n (с 0) через ретранслятор ртр (0 - напрямую);
 *   RFA:3/12/7,n           - удаление зоны / выхода / брелока n;  RFA:5 - удаление всех;
 *   RFA:4,режим,время,литера - создание радиосети (только без радиоустройств).
 * На команды 2..12 сразу "\rRF Astra wa", затем через 0,5 с "\rRF Astra ok" или "\rRF Astra er".
 * Команда кончается паузой в приёме (программа шлёт её без перевода строки).
 * Аргументы: типы устройств, которые ответят на следующие регистрации зон по порядку
 * (235 - ретранслятор РТР), дальше зона - 12 (ИК), выход - 68 (СЗО), брелок - 14 (РПДУ).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

class Program
{
    // Назначение зон, выходов и брелоков модулю в передатчике (NV PRO): зоны 1-16, выходы 1-4, брелоки 1-4
    static byte[] zoneEn = { 0xFF, 0xFF, 0, 0, 0, 0, 0, 0 };
    static byte[] outEn = { 0x0F, 0, 0, 0, 0, 0, 0, 0 };
    static byte[] brEn = { 0x0F, 0, 0, 0, 0, 0, 0, 0 };
    static byte[] zonePresent = new byte[8], outPresent = new byte[8], brPresent = new byte[8];
    static byte[] zoneRssi = new byte[64], zoneType = new byte[64];
    static byte[] outRssi = new byte[32], outType = new byte[32], brType = new byte[64];
    static byte[] rtr = new byte[4];
    static int prot = 1, time = 10, litera = 1, netCreated = 0;
    static Queue<int> types = new Queue<int>();

    static Stream output = Console.OpenStandardOutput();
    static StringBuilder input = new StringBuilder();
    static DateTime lastByte;

    static void Main(string[] args)
    {
        foreach (string a in args) types.Enqueue(int.Parse(a));
        Thread reader = new Thread(Read);
        reader.IsBackground = true;
        reader.Start();
        while (reader.IsAlive || input.Length > 0)
        {
            Thread.Sleep(10);
            string cmd = null;
            lock (input)
            {
                if (input.Length > 0 && (DateTime.Now - lastByte).TotalMilliseconds > 50)
                {
                    cmd = input.ToString();
                    input.Length = 0;
                }
            }
            if (cmd != null)
                foreach (string c in cmd.Split(new[] { "RFA:" }, StringSplitOptions.RemoveEmptyEntries))
                    Command(c.Trim());
        }
    }

    static void Read()
    {
        Stream s = Console.OpenStandardInput();
        byte[] b = new byte[256];
        int n;
        while ((n = s.Read(b, 0, b.Length)) > 0)
            lock (input)
            {
                input.Append(Encoding.ASCII.GetString(b, 0, n));
                lastByte = DateTime.Now;
            }
    }

    static void Write(string s)
    {
        byte[] b = Encoding.ASCII.GetBytes(s);
        output.Write(b, 0, b.Length);
        output.Flush();
    }

    static void Command(string c)
    {
        string[] p = c.Split(',');
        int[] v = new int[p.Length];
        for (int i = 0; i < p.Length; i++)
            if (!int.TryParse(p[i], out v[i])) v[i] = -1;
        if (v[0] == 1)
        {
            Write(Status());
            return;
        }
        Write("\rRF Astra wa");
        bool ok;
        switch (v[0])
        {
            case 2: ok = v.Length == 3 && Register(zoneEn, zonePresent, zoneType, zoneRssi, v[1], v[2], 12); break;
            case 11: ok = v.Length == 3 && Register(outEn, outPresent, outType, outRssi, v[1], v[2], 68); break;
            case 6: ok = v.Length == 3 && Register(brEn, brPresent, brType, null, v[1], v[2], 14); break;
            case 3: ok = v.Length == 2 && Delete(zonePresent, zoneType, zoneRssi, v[1], true); break;
            case 12: ok = v.Length == 2 && Delete(outPresent, outType, outRssi, v[1], false); break;
            case 7: ok = v.Length == 2 && Delete(brPresent, brType, null, v[1], false); break;
            case 5:
                foreach (byte[] a in new[] { zonePresent, outPresent, brPresent, zoneRssi, zoneType, outRssi, outType, brType, rtr })
                    Array.Clear(a, 0, a.Length);
                ok = true;
                break;
            case 4:
                ok = v.Length == 4 && v[1] > 0 && v[2] > 0 && v[3] > 0 && !AnyDevice();
                if (ok)
                {
                    prot = v[1]; time = v[2]; litera = v[3]; netCreated = 1;
                }
                break;
            default: ok = false; break;
        }
        Thread.Sleep(500);
        Write(ok ? "\rRF Astra ok" : "\rRF Astra er");
    }

    static bool Bit(byte[] mask, int n)
    {
        return n >= 0 && n < mask.Length * 8 && (mask[n >> 3] & (1 << (n & 7))) != 0;
    }

    static bool AnyDevice()
    {
        for (int i = 0; i < 8; i++)
            if (zonePresent[i] != 0 || outPresent[i] != 0 || brPresent[i] != 0) return true;
        return false;
    }

    // Регистрация: сеть создана, номер назначен модулю и свободен, ретранслятор (если указан) есть
    static bool Register(byte[] en, byte[] present, byte[] type, byte[] rssi, int n, int r, int defType)
    {
        if (netCreated == 0 || n >= type.Length || !Bit(en, n) || Bit(present, n) || r < 0 || r > 4 || (r > 0 && rtr[r - 1] == 0))
            return false;
        int t = type == zoneType && types.Count > 0 ? types.Dequeue() : defType;
        if (t == 235)
        {
            if (type != zoneType) return false;
            int slot = Array.IndexOf(rtr, (byte)0);
            if (slot < 0) return false;
            rtr[slot] = (byte)(n + 1);
        }
        present[n >> 3] |= (byte)(1 << (n & 7));
        type[n] = (byte)t;
        if (rssi != null) rssi[n] = (byte)(r > 0 ? 2 : 3);
        return true;
    }

    static bool Delete(byte[] present, byte[] type, byte[] rssi, int n, bool zone)
    {
        if (!Bit(present, n)) return false;
        present[n >> 3] &= (byte)~(1 << (n & 7));
        type[n] = 0;
        if (rssi != null) rssi[n] = 0;
        if (zone)
            for (int i = 0; i < 4; i++)
                if (rtr[i] == n + 1) rtr[i] = 0;
        return true;
    }

    // Ответ на RFA:1 в разметке RadioDeviceState (смещения от '\r': 10 - зоны, ..., 754 - типы брелоков)
    static string Status()
    {
        List<byte> b = new List<byte>();
        foreach (byte[] a in new[] { zoneEn, zonePresent, brEn, brPresent, zoneRssi, zoneType, rtr })
            b.AddRange(a);
        b.AddRange(new[] { (byte)prot, (byte)time, (byte)netCreated, (byte)litera });
        foreach (byte[] a in new[] { outEn, outPresent, outType, outRssi, brType })
            b.AddRange(a);
        StringBuilder s = new StringBuilder();
        foreach (byte x in b)
            s.Append(' ').Append(x.ToString("X2"));
        return "\rRF A" + (9 + s.Length).ToString("D4") + s;
    }
}
