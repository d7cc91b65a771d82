/*
 * Wraps one TCP client socket in the Begin/End asynchronous pattern and reports results through
 * four events instead of return values. Connect resolves the host, replaces any earlier socket and
 * starts connecting, and ConnectCallback later raises ConnectEvent or ErrorEvent. Once connected,
 * the caller starts Receive. It begins a read loop in which ReceiveCallback passes each chunk to
 * ReadEvent and starts the next read, until the peer closes. Both Send overloads check the shared
 * client field and store a text form of the payload in sendMes, which SendCallback reports through
 * SendEvent. Callbacks run on thread-pool threads, so handlers are not called on the caller's
 * thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    // delegates
    public partial class AsyncSocket
    {
        public delegate void ConnectEventHandler(string s);
        public delegate void SendEventHandler(string s);
        /// <summary>
        /// len is the number of valid bytes in b. The same buffer is reused by the next read, so a
        /// handler must copy any data it keeps before returning.
        /// </summary>
        public delegate void ReadEventHandler(byte[] b, int len);
        public delegate void ErrorEventHandler(string s);
    }
   // AsyncSocket class

    public partial class AsyncSocket
    {
        /// <summary>
        /// The one current socket, shared by Connect, Disconnect, Receive and Send. Connect
        /// replaces it and Disconnect sets it to null.
        /// </summary>
        private Socket client;
        private IPEndPoint remoteEP;
        System.Net.IPAddress ipAddress;
        int port;
        /// <summary>
        /// Overwritten by every Send and read by SendCallback, so with overlapping sends the event
        /// can report a later message.
        /// </summary>
        string sendMes;
        // event
        public event ConnectEventHandler ConnectEvent;
        public event SendEventHandler SendEvent;
        public event ReadEventHandler ReadEvent;
        public event ErrorEventHandler ErrorEvent;

        public IPAddress getIpFromHost(string host)
        {
            IPHostEntry hostinfo = System.Net.Dns.GetHostEntry(host);
            // The socket created in Connect is InterNetwork, so the first IPv4 address is
            // preferred. If there is none, the first address of any family is used.
            return hostinfo.AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? hostinfo.AddressList[0];
        }

         /// <summary>
        ///  установка соедения
        ///  newconn=false - не выполнять отключение,
        ///  если соединение уже установлено
        /// </summary>
        public bool Connect(string serv, int port1,bool newconn)
        {
            // With newconn true the old socket is torn down, so the check below fails and a fresh
            // socket is built. With false, a live connection is kept and true is returned at once.
            if (newconn)
            {
                Tracex.x("disconnect from connect");
                Disconnect();
            }
            if ((client != null)&&(client.Connected))
                return true;
            port = port1;
            if (!IPAddress.TryParse(serv,out ipAddress))
            {
                ipAddress= getIpFromHost(serv);
            }
            remoteEP = new IPEndPoint(ipAddress,port);
            if (client != null)
                client.Close();
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);
            // false here means the connection was only started. The outcome arrives later through
            // ConnectEvent or ErrorEvent.
            return false;
        }
        void ConnectCallback(IAsyncResult ar)
        {
            int ok = 0;
            string s = ""; ;
            try
            {
                // Reads the socket passed as state rather than the field, so a late callback
                // completes on the socket it was started on.
                Socket client = (Socket)ar.AsyncState;
                // Завершаем соединение
                client.EndConnect(ar);
                ok = 1;
                s = "server connect";
            }
            catch (Exception ex)
            {
                s = ex.ToString();
            }
            if (ok!=0)
            {
                if (ConnectEvent != null)
                    ConnectEvent(s);
            }
            else
            {
                if (ErrorEvent != null)
                    ErrorEvent("\r\nError connect ");
            }

        }
        public void Disconnect()
        {
            Tracex.x("socket disconnect");
            if (client != null)
            {
                try
                {
                    // Disconnect(false) forbids reuse of the socket. If it throws, ErrorEvent is
                    // raised but Close below still runs.
                    client.Disconnect(false);
                }
                catch (System.Exception err)
                {
                    err.ToString();
                    if (ErrorEvent != null)
                        ErrorEvent("\r\nError disconnect ");
                }
                // под Mono прием, начатый на отключенном сокете, иначе завершается позже и отключает следующее соединение
                client.Close();
                client = null;

            }
        }
        string response = String.Empty;
        /// <summary>
        /// The client must be connected. If client is null, the call throws inside the try and is
        /// reported as an ErrorEvent.
        /// </summary>
        public void Receive()
        {
            try
            {
                // у каждого соединения свое состояние: поздний прием закрытого сокета завершается на нем самом
                StateObject state = new StateObject();
                state.workSocket = client;
                // Начинаем получать данные
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (System.Exception)
            {
                if (ErrorEvent != null)
                    ErrorEvent("\r\nError receive ");
            }
        }
        void ReceiveCallback(IAsyncResult ar)
        {
            // получаем буфер  и количество полученных байт..
            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state1 = (StateObject)ar.AsyncState;
                Socket client1 = state1.workSocket;
                SocketError ser;
                // Read data from the remote device.
                int bytesRead = client1.EndReceive(ar, out ser);
                // A read of zero bytes means the peer closed the connection gracefully.
                if (bytesRead > 0)
                {
                    if (ReadEvent != null)
                        ReadEvent(state1.buffer, bytesRead);

                    // Get the rest of the data.
                    client1.BeginReceive(state1.buffer, 0, StateObject.BufferSize, SocketFlags.None,
                        new AsyncCallback(ReceiveCallback), state1);
                }
                else
                {
                    // The remote side closed the connection.
                    Tracex.x("\r\n disconnect from rec");
                    Disconnect();
                    if (ErrorEvent != null)
                        ErrorEvent("RecEnd");
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // A receive that was pending when Disconnect closed the socket ends with
                // ObjectDisposedException. That case is expected and is not reported.
                if (!(ex is ObjectDisposedException) && ErrorEvent != null)
                    ErrorEvent("\r\nError receive ");
            }
        }
        public bool Send(string data)
        {
            // Connected reflects the socket's state as of its last operation, so a dropped peer
            // may still pass this check.
            if ((client == null) || (!client.Connected))
            {
                if (ErrorEvent != null)
                    ErrorEvent("\r\n not connect");
                return false;
            }
            sendMes = data;
            // ASCII encoding turns characters above 127 into '?'.
            byte[] byteData = System.Text.Encoding.ASCII.GetBytes(data);

            // Begin sending the data to the remote device.
            client.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), client);
            return true;
        }

        public bool Send(byte[] b,int len)
        {
            if ((client == null) || (!client.Connected))
            {
                if (ErrorEvent != null)
                    ErrorEvent("\r\n not connect");
                return false;
            }
            // Only up to 40 bytes are kept for the event text. For example, len 100 gives 40 and
            // len 12 gives 12, while the full len bytes are sent.
            int lmes = len < 40 ? len : 40;
            sendMes = str.ByteToStr(b, lmes);
            // Begin sending the data to the remote device.

            client.BeginSend(b, 0, len, 0, new AsyncCallback(SendCallback), client);
            return true;
        }
        
        /// <summary>
        /// Raises SendEvent with whatever sendMes holds when the callback runs.
        /// </summary>
        void SendCallback(IAsyncResult ar)
        {
            int ok = 0;
            string s = "";
            try
            {
                ok = 1;
            }
            catch (Exception ex)
            {
                s = ex.ToString();
            }
            if (ok!=0)
            {
                if (SendEvent != null)
                    SendEvent(sendMes);
            }
            else
            if (ErrorEvent != null)
                ErrorEvent("\r\nError: " + s);

        }
    }
}
