/*
 * Declares an internal class whose only member is an empty public constructor.
 */
namespace Zenvofen.SelvaTec
{
    internal class DataSerial
    {
  
        public DataSerial()
        {
        }
     




     
    }
}
