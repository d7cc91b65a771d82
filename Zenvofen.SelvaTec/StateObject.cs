using System.Text;
using System.Net.Sockets;

namespace Zenvofen.SelvaTec
{
    public class StateObject
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 1048576;

        // Receive buffer.
        // размер принимаемых данных
        public byte[] buffer = new byte[1048576];
        // Received data string.
        public StringBuilder sb = new StringBuilder();
    }
}
