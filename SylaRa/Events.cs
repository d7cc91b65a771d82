/*
 * Groups the delegate signatures used to hand a string, an int, a byte buffer with its valid
 * length, or nothing to event subscribers.
 */
namespace SylaRa
{
    class Events
    {
        public Events()
            : base()
        {

        }

        public delegate void StrHandler(string s);
        public delegate void EmptyHandler();
        public delegate void IntHandler(int c);
        /// <summary>
        /// fire an event caller may treat only len bytes in buf.
        /// </summary>
        public delegate void ByteHandler(byte[] buf, int len);
    }
}
