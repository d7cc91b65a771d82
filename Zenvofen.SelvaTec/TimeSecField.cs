/*
 * Date-time stored in the dump as a 32-bit big-endian count of whole seconds after zeroDate, with
 * the accepted range limited to what that count can hold.
 */
using System;

namespace Zenvofen.SelvaTec
{
    class TimeSecField: TimeBase
    {
        private static DateTime zeroDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// 4294967294 is one below the largest uint, so every count except FF FF FF FF maps to a
        /// valid date.
        /// </summary>
        private static DateTime maxDate = zeroDate.AddSeconds(4294967294.0);
 
        public override int BitCount
        {
            get
            {
                return 32;
            }
        }

        protected override void Dump(byte[] dump)
        {
            // The cast drops fractions of a second, and the most significant byte goes to
            // startByte, so 0x01020304 is stored as 01 02 03 04.
            uint p=(uint)((value - zeroDate).TotalSeconds);

			dump[startByte + 3] = (byte)(p);
			dump[startByte + 2] = (byte)(p >> 8);
			dump[startByte + 1] = (byte)(p >> 16);
			dump[startByte    ] = (byte)(p >> 24);
        }

        protected override void Undump(byte[] dump)
        {
            // Reassembles the bytes in the same big-endian order as Dump; the only count that then
            // fails the range check is FF FF FF FF, which lies past maxDate.
            uint p = (uint)dump[startByte + 3];
            p += (uint)dump[startByte + 2] << 8 ;
            p += (uint)dump[startByte + 1] << 16;
            p += (uint)dump[startByte    ] << 24;

            DateTime time = zeroDate.AddSeconds(p);
            if (CheckValue(time))
            {
                ValueAndBinds = time;
            }
            else
            {
                throw new FieldUndumpCovertionException(this, time, "значения нет в пунктах меню");
            }
        }

        protected override DateTime MinDate
        {
            get
            {
                // A missing value element therefore defaults to zeroDate, whose count is 0.
                return zeroDate;
            }
        }

        protected override bool CheckValue(object v)
        {
            if (v is DateTime)
			{
				if ((DateTime)v < zeroDate)
				{
                    LogManager.LogError("Дата не может быть ранее {0}", zeroDate);
                    return false;
				}
				if ((DateTime)v > maxDate)
				{
                    LogManager.LogError("Дата не может быть позднее {0}", maxDate);
                    return false;
				}
				return true;
			}
			LogManager.LogError("Неверный тип значения");
            return false;
        }
    }

}
