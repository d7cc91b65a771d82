/*
 * Runs one cellular session at a time with a panel. Each public entry point sets Busy, stores its
 * parameters in shared static fields, calls StartSession and then starts a worker thread that
 * calls GprsManager. Every worker except GprsKeyTm2 ends in EndSession, which writes the session
 * log, clears Busy and raises EndEvent. It then raises that operation's result event with
 * GprsManager's result string, where "OK" means success. These events fire on the worker thread,
 * so form handlers must marshal to the UI thread. The public methods return 1 once the worker
 * starts, not when it finishes.
 */
using System.Threading;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
	internal static class DevManager
	{

		/// <summary>
		/// Object number for the session; SetNobj keeps it between 4 and 8 characters.
		/// </summary>
		public static string numObj;

		private static byte[] b;

		/// <summary>
		/// Number of bytes of bufDump that belong to the current template. It bounds the copy in
		/// Write, the full write and the dump saves.
		/// </summary>
		public static int sizeDump;

		/// <summary>
		/// Expected device type from the template; 0 makes CheckDevice accept any type.
		/// </summary>
		public static int typeDev;

		public static int LogView;

		public static bool srvCode;

		public static bool dumpShort;

		/// <summary>
		/// Used length when dumpShort is set. It comes from Dumps.GetMaxDumpShort in Write, or from
		/// the header of a service-code read in ReadDump2.
		/// </summary>
		public static int SizeDumpShort;

		public static int MaxUser;

		public static int UserOffset;

		/// <summary>
		/// Shared 1 MiB memory image. Write copies the caller's buffer into it, and the write
		/// worker sends and saves it.
		/// </summary>
		public static byte[] bufDump;

		public static bool Busy;

		/// <summary>
		/// True when the write worker sends only the changed part through GprsManager.Write. It is
		/// set from Dumps.Compare and then adjusted by the user's choice in GwritePart.
		/// </summary>
		private static bool writeNotAll;

		/// <summary>
		/// Holds the most recent worker; every entry point replaces it with a new thread.
		/// </summary>
		private static Thread ThreadWrite;

		/// <summary>
		/// Command for the current control session. GprsControl sets it before its worker starts;
		/// ReqStatus and GprsKeyTm reset it to Null.
		/// </summary>
		public static DevManager.Gctrl CmdControl;

		public delegate void EndEventHandler(string s);

		public delegate void MainCtrlEventHandler(string s);

		public delegate void MainProgTmHandler(string s);

		public delegate void MainRead2025EventHandler(string s);

		public delegate void MainReadEventHandler(string s);

		public delegate void MainReqEventHandler(string s);

		public delegate void MainResetEventHandler(string s);

		public delegate void MainWriteEventHandler(string s);

		public enum Gctrl
		{
			Null,
			Arm,
			ArmForce,
			DebtOn,
			DebtOff,
			ReqStat,
			TurnOut,
			ReqSms,
			Boot,
			Slave,
			EventsClear,
			Reload,
			Disarm
		}

		public static event DevManager.EndEventHandler EndEvent;

		public static event DevManager.MainWriteEventHandler MainWriteEvent;

		public static event DevManager.MainReqEventHandler MainReqEvent;

		public static event DevManager.MainReadEventHandler MainReadEvent;

		public static event DevManager.MainCtrlEventHandler MainCtrlEvent;

		public static event DevManager.MainRead2025EventHandler MainRead2025Event;

		public static event DevManager.MainResetEventHandler MainResetEvent;

		public static event DevManager.MainProgTmHandler MainProgTmEvent;

		static DevManager()
		{
			DevManager.b = new byte[512];
			DevManager.bufDump = new byte[1048576];
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.WriteDump2));
		}

		private static void Reg2()
		{
			string str = GprsManager.G2_reg();
			DevManager.EndSession(str);
			if (DevManager.MainReqEvent != null)
			{
				DevManager.MainReqEvent(str);
			}
		}

		public static int Reg()
		{
			DevManager.Busy = true;
			DevManager.StartSession();
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.Reg2));
			DevManager.ThreadWrite.Start();
			return 1;
		}

		private static void ChgPas2()
		{
			string str = GprsManager.ChangePassword();
			DevManager.EndSession(str);
			if (DevManager.MainReqEvent != null)
			{
				DevManager.MainReqEvent(str);
			}
		}

		public static int ChgPas()
		{
			DevManager.Busy = true;
			DevManager.StartSession();
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.ChgPas2));
			DevManager.ThreadWrite.Start();
			return 1;
		}

		private static void RstPass2()
		{
			string str = GprsManager.ResetPassword();
			DevManager.EndSession(str);
			if (DevManager.MainReqEvent != null)
			{
				DevManager.MainReqEvent(str);
			}
		}

		public static int RstPass()
		{
			DevManager.Busy = true;
			DevManager.StartSession();
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.RstPass2));
			DevManager.ThreadWrite.Start();
			return 1;
		}

		public static void Init()
		{
			GprsManager.Init();
			DevManager.LogView = 0;
			DevManager.Busy = false;
		}

		public static void SetNobj(string nobj)
		{
			// Short numbers are padded with '1' to four characters and long ones are cut to eight,
			// so "12" becomes "1211" and "123456789" becomes "12345678". A null argument throws on
			// the Length check.
			if (nobj.Length < 4)
			{
				while (nobj.Length < 4)
				{
					nobj = string.Concat(nobj, "1");
				}
			}
			if (nobj.Length > 8)
			{
				nobj = nobj.Substring(0, 8);
			}
			DevManager.numObj = nobj;
		}

		public static bool CheckDevice(int type)
		{
			// A stored type of 0 accepts any device; otherwise the types must match. For example,
			// typeDev 5 with type 3 returns false.
			if (DevManager.typeDev != 0 && type != DevManager.typeDev)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs on the caller's thread, unlike the other entry points. It clears Busy itself
		/// because it never passes through EndSession.
		/// </summary>
		public static string Getobj()
		{
			DevManager.Busy = true;
			if (DevManager.LogView == 0)
			{
				LOGgprs lOGgprs = new LOGgprs();
				lOGgprs.Show();
			}
			string str = GprsManager.Getobj();
			DevManager.Busy = false;
			return str;
		}

		private static bool StartSession()
		{
			// A new LOGgprs window is shown only while LogView is 0, the value Init sets.
			if (DevManager.LogView == 0)
			{
				LOGgprs lOGgprs = new LOGgprs();
				lOGgprs.Show();
			}
			DevManager.Busy = true;
			// Clearing the cancel signal and the log first stops a cancel request or log lines
			// left from the previous session from affecting this one.
			GprsManager.SetCancelSignal(false);
			GprsManager.LogClear();
			return true;
		}

		private static void EndSession(string res)
		{
			// The log is written before Busy is cleared, so a caller waiting on Busy finds the log
			// complete.
			GprsManager.WriteSb();
			DevManager.Busy = false;
			if (DevManager.EndEvent != null)
			{
				DevManager.EndEvent("end");
			}
		}

		private static void ReqAndStatThread()
		{
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.ReqAndStat2));
			DevManager.ThreadWrite.Start();
		}

		private static void ReqAndStat2()
		{
			string str = GprsManager.ReqAndStatus();
			DevManager.EndSession(str);
			if (DevManager.MainReqEvent != null)
			{
				DevManager.MainReqEvent(str);
			}
		}

		public static int ReqAndStat(string nobj)
		{
			DevManager.Busy = true;
			DevManager.SetNobj(nobj);
			DevManager.StartSession();
			DevManager.ReqAndStatThread();
			return 1;
		}

		private static void WriteThread()
		{
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.WriteDump2));
			DevManager.ThreadWrite.Start();
		}

		private static void WriteDump2()
		{
			// With a service code, the header block is read first. A nonzero byte at offset 45
			// reports a device mismatch; otherwise ReadWithCode runs with the short-dump settings.
			string str2;
			if (DevManager.srvCode)
			{
				str2 = GprsManager.Read0();
				if (str2 == "OK")
				{
					if (GprsManager.bufgDump[45] != 0)
					{
						str2 = Lang.Warn7026[Lang.lang];
						DataManager.progResult = ProgResult.DeviceMismatch;
					}
					else
					{
						str2 = GprsManager.ReadWithCode(DevManager.dumpShort, DevManager.SizeDumpShort);
					}
				}
			}
			else
			{
				str2 = GprsManager.Read0();
			}
			if (str2 == "OK")
			{
				// Byte 45 of the last block read is checked against the template's type before
				// anything is written.
				if (DevManager.CheckDevice(GprsManager.bufgDump[45]))
				{
					// A partial write sends only the changes. A full write sends SizeDumpShort
					// bytes for short dumps and sizeDump bytes otherwise.
					str2 = (!DevManager.writeNotAll ? (!DevManager.dumpShort ? GprsManager.WriteAll(DevManager.bufDump, DevManager.sizeDump) : GprsManager.WriteAll(DevManager.bufDump, DevManager.SizeDumpShort)) : GprsManager.Write());
				}
				else
				{
					str2 = Lang.Warn7026[Lang.lang];
				}
			}
			if (str2 == "OK")
			{
				// Both saved copies, 0 and 1, take the written image only after a successful
				// write; on failure copy 0 keeps its previous content.
				Dumps.DumpSave(DevManager.bufDump, DevManager.sizeDump, 0);
				Dumps.DumpSave(DevManager.bufDump, DevManager.sizeDump, 1);
			}
			DevManager.EndSession(str2);
			if (DevManager.MainWriteEvent != null)
			{
				DevManager.MainWriteEvent(str2);
			}
		}

		public static int Write(byte[] buffer, TemplateController templateController)
		{
			DevManager.Busy = true;
			DevManager.sizeDump = templateController.DumpSize;
			DevManager.typeDev = templateController.Info.TypeDev;
			DevManager.srvCode = templateController.Info.ServiceCode;
			DevManager.dumpShort = templateController.Info.DumpFloat;
			DevManager.UserOffset = templateController.Info.UserOffset;
			DevManager.SizeDumpShort = 0;
			// The caller's buffer must hold at least sizeDump bytes, and sizeDump must not exceed
			// the 1 MiB bufDump, or this copy throws IndexOutOfRangeException.
			for (int i = 0; i < DevManager.sizeDump; i++)
			{
				DevManager.bufDump[i] = buffer[i];
			}
			if (DevManager.dumpShort)
			{
				DevManager.SizeDumpShort = Dumps.GetMaxDumpShort(DevManager.bufDump, templateController);
			}
			// The new image goes to saved copy 1 before Dumps.Compare runs. Compare's result
			// decides whether to offer a partial write.
			Dumps.DumpSave(DevManager.bufDump, DevManager.sizeDump, 1);
			DevManager.writeNotAll = Dumps.Compare();
			if (DevManager.writeNotAll)
			{
				// No switches to a full write. Cancel clears Busy and returns 0 before any session
				// starts. Any other result keeps the partial write.
				DialogResult dialogResult = (new GwritePart(Dumps.ResultCompare)).ShowDialog();
				if (dialogResult == DialogResult.No)
				{
					DevManager.writeNotAll = false;
				}
				else if (dialogResult == DialogResult.Cancel)
				{
					DevManager.Busy = false;
					return 0;
				}
			}
			DevManager.StartSession();
			DevManager.WriteThread();
			return 1;
		}

		private static void ReadTread()
		{
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.ReadDump2));
			DevManager.ThreadWrite.Start();
		}

		private static void ReadDump2()
		{
			var str = "";
			if (DevManager.srvCode)
			{
				str = GprsManager.Read0();
				if (str == "OK")
				{
					var type = (int)GprsManager.bufgDump[45];
					// Bytes 0 and 1 form a big-endian length, so 0x01 followed by 0x20 gives 256 +
					// 32 = 288.
					DevManager.SizeDumpShort = ((int)GprsManager.bufgDump[0] << 8) + (int)GprsManager.bufgDump[1];
					Tracex.x(" read dump, type ={0} size={1}", new object[] {type, DevManager.SizeDumpShort});
					if (type != 0)
					{
						str = Lang.Warn7026[Lang.lang];
						DataManager.progResult = ProgResult.DeviceMismatch;
					}
					else
					{
						// After a successful service-code exchange, str holds ReadWithCode's
						// result, so the device check and the dump read below run only if it is
						// OK.
						str = GprsManager.ReadWithCode(false,0);
					}
				}
			}
			else
			{
				str = GprsManager.Read0();
			}
			Tracex.x("read srv code ok", new object[0]);
			if (str == "OK")
			{
				var type = (int)GprsManager.bufgDump[45];
				Tracex.x(" read dump, type ={0} ", new object[] {type});
				if (DevManager.CheckDevice(type))
				{
					// Read3 takes SizeDumpShort as it stands, set either by the header read above
					// or by an earlier Write.
					if (DevManager.dumpShort)
					{
						str = GprsManager.Read3(DevManager.sizeDump, DevManager.SizeDumpShort);
					}
					else
					{
						str = GprsManager.Read2(DevManager.sizeDump);
					}
				}
				else
				{
					str = Lang.Warn7026[Lang.lang];
					DataManager.progResult = ProgResult.DeviceMismatch;
				}
			}
			// This runs before EndSession whatever the result was.
			DataManager.ClrTimeBak();
			DevManager.EndSession(str);
			if (DevManager.MainReadEvent != null)
			{
				DevManager.MainReadEvent(str);
			}
		}

		public static int Read(TemplateController templateController)
		{
			DevManager.Busy = true;
			DevManager.sizeDump = templateController.DumpSize;
			DevManager.typeDev = templateController.Info.TypeDev;
			DevManager.srvCode = templateController.Info.ServiceCode;
			DevManager.dumpShort = templateController.Info.DumpFloat;
			DevManager.UserOffset = templateController.Info.UserOffset;
			DevManager.MaxUser = templateController.Info.NumberUser;
			DevManager.StartSession();
			DevManager.ReadTread();
			return 1;
		}

		private static void ReqStatus2()
		{
			string str = GprsManager.ReqStatus();
			DevManager.EndSession(str);
			if (DevManager.MainCtrlEvent != null)
			{
				DevManager.MainCtrlEvent(str);
			}
		}

		public static int ReqStatus(string nobj)
		{
			DevManager.Busy = true;
			DevManager.SetNobj(nobj);
			DevManager.CmdControl = DevManager.Gctrl.Null;
			DevManager.StartSession();
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.ReqStatus2));
			DevManager.ThreadWrite.Start();
			return 1;
		}

		private static void SetCmdControl(DevManager.Gctrl cmd)
		{
			DevManager.CmdControl = cmd;
		}

		private static void GprsControl2()
		{
			string str = GprsManager.CmdControl();
			DevManager.EndSession(str);
			if (DevManager.MainCtrlEvent != null)
			{
				DevManager.MainCtrlEvent(str);
			}
		}

		public static int GprsControl(string nobj, DevManager.Gctrl cmd)
		{
			DevManager.Busy = true;
			DevManager.SetNobj(nobj);
			DevManager.SetCmdControl(cmd);
			DevManager.StartSession();
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.GprsControl2));
			DevManager.ThreadWrite.Start();
			return 1;
		}

		private static void ReadEventsTread()
		{
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.ReadEvents2));
			DevManager.ThreadWrite.Start();
		}

		private static void ReadEvents2()
		{
			// The full event log is read only if ReadEvent0 returns OK; otherwise its error string
			// is what gets reported.
			string str = GprsManager.ReadEvent0();
			if (str == "OK")
			{
				str = GprsManager.ReadEventsAll();
			}
			DevManager.EndSession(str);
			if (DevManager.MainRead2025Event != null)
			{
				DevManager.MainRead2025Event(str);
			}
		}

		public static int GprsReadEvents()
		{
			DevManager.Busy = true;
			DevManager.StartSession();
			DevManager.ReadEventsTread();
			return 1;
		}

		/// <summary>
		/// Unlike the other workers, this one raises no event and discards its result. Callers
		/// learn it has finished only when Busy goes false.
		/// </summary>
		private static void GprsKeyTm2()
		{
			GprsManager.CmdKeyTm();
			GprsManager.WriteSb();
            DevManager.Busy = false;
		}

		public static int GprsKeyTm(string nobj)
		{
			DevManager.Busy = true;
			DevManager.SetNobj(nobj);
			DevManager.CmdControl = DevManager.Gctrl.Null;
			DevManager.StartSession();
			DevManager.ThreadWrite = new Thread(new ThreadStart(DevManager.GprsKeyTm2));
			DevManager.ThreadWrite.Start();
			return 1;
		}
	}
}
