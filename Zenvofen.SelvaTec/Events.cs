/*
 * Declares nested delegate types for callbacks taking an int, a string, an index and string,
 * nothing, or a byte buffer with length.
 */
#define Unicode


namespace Zenvofen.SelvaTec
{
    public class Events
    {
        #region EventHandlers
        public delegate void IntHandler(int c); public delegate void StrHandler(string s);
        public delegate void IntStrHandler(int ind, string s);
        public delegate void EmptyHandler(); public delegate void ByteHandler(byte[] buf, int len);
        #endregion
    }
}
