/*
 * Keeps an optional UDP link to a server and port taken from the application settings, active only
 * when the app type is PROG. Open creates the client, starts a receive thread and hooks
 * TimerHandler, which sends "pcping" on every 30th tick. The thread copies each datagram into
 * rbuf, writes it to the data log and raises ReadEvent. Close releases the client and sets udp to
 * null, which ends the receive thread. UpdServer saves changed settings and closes the link, so
 * the next Open uses them.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;
using System.Threading;


namespace TorneVo
{
    class Udp
    {
        public static int rcnt;
        public static string server;
        public static int port;
        public static UdpClient udp;
        public static Boolean listen;
        public static Boolean timer_en;
        private static int cnt_ping;
        /// <summary>
        /// Shared copy of the latest datagram, reused on every receive; rcnt holds its length.
        /// </summary>
        public static byte[] rbuf = new byte[4096];
        public static Events.StrHandler ReadEvent;
        public static Events.StrHandler ErrorEvent;
        public static Events.StrHandler PortEvent;

        public static void SendD(string cmd)
        {
            if (const_app.typeSoft != const_app.Tsoft.PROG) return;
            Send("Cmd_for_ulog " + cmd + "\r\n");
        }
        public static void Send(string cmd)
        {
            // Outgoing text is dropped unless the listen flag is set, so nothing goes out before
            // Open or after Close.
            if (!listen) return;
            byte[] buf = Str.StrToByte(cmd);
            try
            {
                udp.Send(buf, buf.Length);
            }
            catch (Exception err)
            {
                Tracex.x("err send udp {0}", err.ToString());
                if (Udp.ErrorEvent != null) Udp.ErrorEvent("write fail");
            }
        }
        public static void TimerHandler()
        {
            if (++cnt_ping > 29)
            {
                cnt_ping = 0;
                Tracex.x("pcping");
                if (listen) Send("pcping");
            }
        }
        public static void Close()
        {
            Tracex.x("close udp");
            if (udp != null)
            {
                try
                {
                    udp.Close();
                }
                catch
                {
                }
            }
            listen = false;
            Timer.TimerHandler -= new Events.EmptyHandler(Udp.TimerHandler);
            timer_en = false;
            udp = null;
            if (PortEvent != null) PortEvent("closed");
            classSet.UdpEn = 0;
        }
        public static void UpdServer(string strServer, string strPort)
        {
            if (const_app.typeSoft != const_app.Tsoft.PROG) return;
            if (Properties.Settings.Default.UdpServer != strServer ||
                Properties.Settings.Default.UdpPort != strPort)
            {
                Properties.Settings.Default.UdpServer = strServer;
                Properties.Settings.Default.UdpPort = strPort;
                Properties.Settings.Default.Save();
                Close();
            }
        }
        public static void Open()
        {
            if (const_app.typeSoft != const_app.Tsoft.PROG) return;
            server = Properties.Settings.Default.UdpServer;
            port = Str.StrToInt(Properties.Settings.Default.UdpPort);
            // An empty server or a port of 0 leaves the link closed and UdpEn unchanged.
            if (server == "" || port == 0) return;
            // The host-and-port constructor sets a default remote host, which the two-argument
            // UdpClient.Send used in Send needs.
            udp = new UdpClient(server, port);
            if (PortEvent != null) PortEvent("open");
            // The flags let the receive thread and the timer hook each be added only once, so a
            // second Open while listening starts no second thread.
            if (!listen)
            {
                listen = true;
                Thread thread = new Thread(new ThreadStart(ReceiveMessage));
                thread.Start();
            }
            if (!timer_en)
            {
                Timer.TimerHandler += new Events.EmptyHandler(Udp.TimerHandler);
                timer_en = true;
            }
            Tracex.x("start udp");
            classSet.UdpEn = 1;
        }
        public static void UdpLogClick()
        {
            if (const_app.typeSoft != const_app.Tsoft.PROG) return;
            if (listen)
            {
                Close();
                RecDataLog.CloseLogFile();
            }
            else
            {
                Open();
                RecDataLog.CheckOpenLogFile();
                Send("pcping");
            }
        }

        private static void ReceiveMessage()
        {
            // The thread keeps the client it started with and loops only while listen is set and
            // udp is still that client. Any exception ends it: either udp is still this client and
            // listen is cleared, or udp has already changed.
            IPEndPoint ep = null;
            UdpClient client = udp;
            do
            {
                try
                {
                    while (true)
                    {
                        byte[] buf = client.Receive(ref ep);
                        rcnt = buf.Length;
                        if (rcnt > 0)
                        {
                            for (int i = 0; i < rcnt; i++)
                            {
                                rbuf[i] = buf[i];
                            }
                            Rec(rbuf, rcnt);
                        }
                    }
                }
                catch (Exception)
                {
                    if (udp == client) listen = false;
                }
            }
            while (listen && udp == client);
            if (ErrorEvent != null) ErrorEvent("\r\nclosed2");
            if (client != null)
            {
                try
                {
                    client.Close();
                }
                catch (Exception) { }
            }


        }
        private static void Rec(byte[] buf, int len)
        {
            String str;
            str = Str.ByteToStr(buf, len);
            Tracex.x("rec udp: {0}",str);
            // Raw bytes go to the log file before the decoded text is passed to ReadEvent.
            RecDataLog.WriteLogToFile(buf, len);
            if (ReadEvent != null) ReadEvent(str);

        }


    }
}
