/*
 * Holds the shared request target and the capacity limits of the main device. FillTypeDeviceMain
 * takes a device type code, either given directly or parsed from a version string, and sets the
 * zone, output, user and sensor limits from it. The GetNvMax methods read those limits back and
 * throw while a limit is still zero. So FillTypeDeviceMain, or Ri_Init, which calls it with type
 * 154, must run before them.
 */
using System;

namespace SylaRa
{
	class Ri
	{
		public static int RI_MAX_ADDR = 4;
		public static int RI_MAX_CLASS = 5;
		public static int RI_MAX_CHAN = 256;
		public static int PAUSA = 10;
		public static int PAUSA_BOOT = 2;
		/// <summary>
		/// These are the largest limits any type in FillTypeDeviceMain sets; the NV_MAX_* fields
		/// below start at 0, meaning no device chosen yet.
		/// </summary>
		public static int NV_MAX_ZONE_MAX = 192;
		public static int NV_MAX_OUT_MAX = 128;
		public static int NV_MAX_USER_MAX = 128;
		public static int NV_MAX_SENSOR_MAX = 32;
		public static int NV_MAX_ZONE = 0;
		public static int NV_MAX_OUT = 0;
		public static int NV_MAX_USER = 0;
		public static int NV_MAX_SENSOR = 0;
		/// <summary>
		/// The reply handlers read these as the RI address, class and channel that the current
		/// request concerns.
		/// </summary>
		public static int ou_class_for_req;
		public static int ou_chan_for_req;
		public static int ri_addr_for_req;
		public static int TypeDeviceMain;
		public static void Ri_Init()
		{
			FillTypeDeviceMain("NV8321", 154, false);
		}

		public static void FillTypeDeviceMain(string vers, int type, bool log)
		{
			Tracex.x(" [ri] TypeDevice, vers {0} {1} ", vers, type);
			if (type != 0)
			{
				TypeDeviceMain = type;
			}
			else
			{
				// Characters 2 to 5 pick the family and longer slices pick the variant. So vers
				// needs at least 6 characters, and 8 or 9 in the branches that read further; an
				// unmatched family falls back to type 154.
				string s = vers.Substring(2, 4);
				Tracex.x("type device main, s={0}", s);
				if (s == "8321")
				{
					if (vers.Substring(2, 7) == "8321Rv3") TypeDeviceMain = 6;
					else TypeDeviceMain = 154;
				}
				else if (s == "8331")
				{
					if (vers.Substring(2, 6) == "8331v1") TypeDeviceMain = 5;
					else TypeDeviceMain = 5;
				}
				else if (s == "8804")
				{
					if (vers.Substring(2, 6) == "8804v7") TypeDeviceMain = 175;
					else TypeDeviceMain = 148;
				}
				else if (s == "8904")
				{
					string ss = vers.Substring(2, 6);
					if (ss == "8904v2") TypeDeviceMain = 170;
					else if (ss == "8904v3") TypeDeviceMain = 171;
					else TypeDeviceMain = 166;
				}
				else
				{
					TypeDeviceMain = 154;
				}
			}
			Tracex.x("type device main, t={0}", TypeDeviceMain);
			// A type code missing from this chain, such as an unknown nonzero code passed in,
			// leaves the limits as they were, which may still be zero.
			if (TypeDeviceMain == 154)
			{
				NV_MAX_ZONE = 64;
				NV_MAX_OUT = 8;
				NV_MAX_USER = 64;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 6)
			{
				NV_MAX_ZONE = 128;
				NV_MAX_OUT = 32;
				NV_MAX_USER = 64;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 5)
			{
				NV_MAX_ZONE = 128;
				NV_MAX_OUT = 32;
				NV_MAX_USER = 64;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 148)
			{
				NV_MAX_ZONE = 64;
				NV_MAX_OUT = 32;
				NV_MAX_USER = 64;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 166)
			{
				NV_MAX_ZONE = 64;
				NV_MAX_OUT = 32;
				NV_MAX_USER = 64;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 170)
			{
				NV_MAX_ZONE = 128;
				NV_MAX_OUT = 128;
				NV_MAX_USER = 128;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 171)
			{
				NV_MAX_ZONE = 192;
				NV_MAX_OUT = 128;
				NV_MAX_USER = 128;
				NV_MAX_SENSOR = 32;
			}
			else if (TypeDeviceMain == 175)
			{
				NV_MAX_ZONE = 192;
				NV_MAX_OUT = 32;
				NV_MAX_USER = 64;
				NV_MAX_SENSOR = 32;
			}
		}
		//===
		public static int GetNvMaxZone()
		{
			if (NV_MAX_ZONE == 0)
			{
				Tracex.x("Не задано устройство");
				throw new Exception("Не задано устройство");
			}
			return NV_MAX_ZONE;
		}
		public static int GetNvMaxOut()
		{
			if (NV_MAX_OUT == 0)
			{
				Tracex.x("Не задано устройство");
				throw new Exception("Не задано устройство");
			}
			return NV_MAX_OUT;
		}
		public static int GetNvMaxUser()
		{
			if (NV_MAX_USER == 0)
			{
				Tracex.x("Не задано устройство");
				throw new Exception("Не задано устройство");
			}
			return NV_MAX_USER;
		}
		public static int GetNvMaxSensor()
		{
			if (NV_MAX_SENSOR == 0)
			{
				Tracex.x("Не задано устройство");
				throw new Exception("Не задано устройство");
			}
			return NV_MAX_SENSOR;
		}
	}
}
