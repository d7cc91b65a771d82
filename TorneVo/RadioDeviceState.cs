/*
 * Keeps the shared, all-static state of the radio device and turns the device's text answer into
 * grids. RfRec copies an answer into bufcopy. UpdateGrid then parses fixed offsets of it into bit
 * masks, per-slot type codes and signal values, and the FillTable methods build one DataTable each
 * for zones, outputs and Brelok entries while recording which slot each visible row stands for.
 * SetCurrentZone and SetNewProt turn the user's selection into czone, indexTable, RtrIndex and the
 * *_copy fields, which RadioProgramWorker reads to build its commands. Init must run first, and
 * EvHRfStart, OnComboRefresh and OnAnswer are called without null checks.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;


namespace TorneVo
{
	static class RadioDeviceState
	{
		/// <summary>
		/// Character positions in bufcopy where each answer field starts. The mask fields sit 24
		/// apart, one more than the length of 23 that UpdateGrid passes. The 64-entry zone fields
		/// sit 192 apart and are read with length 191. The output type and signal fields sit 96
		/// apart and are read with length 95.
		/// </summary>
		private enum BufferOffset
		{
			zoneEn = 10,
			zonePresent = 34,
            BrelokEnabledOffset = 58,
            brPresent = 82,
            zoneRssi = 106,
            zoneType = 298,
            RtrOffset = 490,
            prot = 502,
            time = 505,
            netCreated = 508,
            litera = 511,
            outEn = 514,
            outPresent = 538,
            outType = 562,
            outRssi = 658,
            brelokType = 754

        }

        /// <summary>
        /// Raw copy of the last answer, written by RfRec.ReceiveBytes and parsed by UpdateGrid at
        /// the BufferOffset positions.
        /// </summary>
        public static byte[] bufcopy = new byte[2048];
		/// <summary>
		/// Bit masks with one bit per slot: bit j of byte i stands for slot i*8+j, so 8 bytes cover
		/// 64 slots. The FillTable and check methods read only those first 8 bytes.
		/// </summary>
		static byte[] ZoneEnabled = new byte[16];
		static byte[] ZonePresent = new byte[16];
		static byte[] BrelokEnabled = new byte[16];
		static byte[] BrelokPresent = new byte[16];
        static byte[] OutEnabled = new byte[16];
        static byte[] OutPresent = new byte[16];
        /// <summary>
        /// Row-to-slot maps filled by the FillTable methods, where entry n holds the zero-based
        /// slot shown in visible row n. Each fill rewrites only as many entries as there are rows,
        /// and later entries keep older values.
        /// </summary>
        static byte[] Zone2Row = new byte[256];
        static byte[] Brelok2Row = new byte[256];
        static byte[] Out2Row = new byte[256];

        /// <summary>
        /// Per-slot values with 64 entries, indexed by the same zero-based slot number as the
        /// masks.
        /// </summary>
        static byte[] ZoneRssi = new byte[64];
		static byte[] ZoneType = new byte[64];
        static byte[] OutType = new byte[64];
        static byte[] OutRssi = new byte[64];
        static byte[] BrelokType = new byte[64];

        /// <summary>
        /// Four bytes parsed from the RtrOffset field. Any non-zero byte makes rtrPresent true and
        /// emptyList false.
        /// </summary>
        public static byte[] RtrStates = new byte[4];




        /// <summary>
        /// Values as last read from the device by UpdateGrid. The *_copy fields below hold the
        /// user's choices, which the network command sends instead.
        /// </summary>
        static public int Protocol { get; set; }
        static public int ProgTime { get; set; }
        static public int litera { get; set; }
        static public int RtrCount { get; set; }
        static public int RtrIndex { get; set; }

        /// <summary>
        /// Operation code that RadioProgramWorker.ProgBkgWorker1 reads to choose a step. In
        /// ProgAdd, the value 10 also makes the command carry RtrIndex instead of 0.
        /// </summary>
        static public int cmd;
		/// <summary>
		/// Zero-based slot of the selected row, taken from a row map by SetCurrentZone and sent in
		/// add and delete commands.
		/// </summary>
		static public int czone;
        static public int enable;
        static public int table_brelok;
        /// <summary>
        /// Table in use: 0 zones, 1 outputs, 2 Brelok. ProgAdd and ProgDel pick their command code
        /// from it and treat any value other than 0 and 1 like 2.
        /// </summary>
        static public int indexTable;
        static public DataRow CurrentRow { get; set; }
        static public int prot_copy { get; set; }
        static public int time_copy { get; set; }
        static public int litera_copy { get; set; }
        /// <summary>
        /// UpdateGrid sets this true only when no present bit is set for zones, Brelok or outputs
        /// and all four RtrStates bytes are zero.
        /// </summary>
        static public bool emptyList { get; set; }
        static public bool rtrPresent { get; set; }

        /// <summary>
        /// Offset that SetNewProt adds to the time picker index. Init sets it to 5, which makes
        /// time_min_prot1 equal to 10 − 5 = 5.
        /// </summary>
        static public int time_min;
        static public int time_min_prot1;
        static public int netCreated = 0;

        /// <summary>
        /// Maps a type code from the type fields to the name shown in a table's second column.
        /// Codes not listed here show as +++.
        /// </summary>
        public static Dictionary<int, string> rTypes = new Dictionary<int, string>()
        {
	        {0,      "---"}, 
	        {9,      "РИМ ДРС"}, 
	        {10,     "РИМ АК"}, 
	        {11,     "РИМ СМК"},
	        {12,     "РИМ ИК"},
	        {13,     "РИМ ИКМ"},
	        {14,     "РИМ РПДУ"},
	        {15,     "РИМ РПДО"},
	        {16,     "РИМ ИКА"},
	        {19,     "РИМ КТС"}, 
	        {20,     "РИМ КТСУ"}, 
            {40,     "РИМ ИП"},
            {41,     "РИМ ИП РК2"},
            {42,     "РИМ ИПР"},
            {43,     "РИМ ИПР РК2"},
            {44,     "РИМ ИПТ"},
            {47,     "РИМ РПДП"},
            {68,     "РИМ СЗО"},
            {79,     "РИМ МРО"},
            {89,     "РИМ ДУВ"},
            {235,    "РИМ РТР"}
        };

        /// <summary>
        /// UpdateGrid replaces these with new objects after clearing the old ones, so a reference
        /// kept elsewhere points at an emptied table.
        /// </summary>
        static public DataTable dtZones;
        static public DataTable dtOut;
        static public DataTable dtBrelok;
        /// <summary>
        /// RfRec sets this to 2 when the answer header carries a length of 510 or more. Only then
        /// does UpdateGrid read litera and the output and Brelok type fields, and only Init resets
        /// it.
        /// </summary>
        public static int asVers = 0;

        /// <summary>
        /// The handlers are invoked directly, so they must be assigned before Init or UpdateGrid
        /// runs.
        /// </summary>
        public delegate void EvRfStart(DataTable dt);
        public static EvRfStart EvHRfStart;
        public delegate void AnswerHandler(DataTable dt);
        public static AnswerHandler OnAnswer;
        public delegate void ComboRefreshHandler();
        public static ComboRefreshHandler OnComboRefresh;



        /// <summary>
        /// Resets all state to defaults and rebuilds empty tables, then notifies the form through
        /// EvHRfStart and OnComboRefresh.
        /// </summary>
        static public void Init()
		{
			// Also rebuilds the receiver's match patterns and clears its counters.
			RfRec.Init();
			// 64>>3 is 8, so only the first 8 bytes of each 16-byte mask are cleared, which are
			// the bytes the rest of the code reads.
			for (int i = 0; i < (64>>3); i++)
			{
				ZoneEnabled[i] = 0;
				ZonePresent[i] = 0;
                BrelokEnabled[i] = 0;
                BrelokPresent[i] = 0;
                OutEnabled[i] = 0;
                OutPresent[i]= 0;
            }

			for (int i = 0; i < 64; i++)
			{
				// Every zone signal value starts at 4, while the other per-slot values start at 0.
				ZoneRssi[i] = 4;
				ZoneType[i] = 0;
                OutType[i] = 0;
                OutRssi[i] = 0;
                BrelokType[i] = 0;
            }

            for (int i = 0; i < 4; i++)
            {
                RtrStates[i] = 0;
            }
            // Leaves bit 0 set, so after Init the Brelok mask marks slot 0, shown as 1, as
            // assigned until UpdateGrid replaces it.
            BrelokEnabled[0] = 1;

            // Headers must be set before the EmptyTable calls below, which use them as column
            // names.
            head2 = "Тип";
            head3 = "Сигнал";
            head4 = " ";

            enable = 0;
            table_brelok = 0;
            indexTable = 0;
            Protocol = 1;
            prot_copy = 1;
            ProgTime = 10;
            time_copy = 10;
            time_min = 5;
            // Computed once here from time_min: 10 − 5 = 5.
            time_min_prot1 = 10 - time_min;

            litera = 1;
            litera_copy = 1;

            RtrCount = 0;
            RtrIndex=0;

            emptyList = true;
            rtrPresent = false;

            netCreated = 0;
            asVers = 0;

            MainTable = new DataTable();

            dtZones = new DataTable();
            dtOut = new DataTable();
            dtBrelok = new DataTable();
          

            // Each placeholder table has 32 numbered rows with - in the second column.
            dtZones = EmptyTable("Зона");
            dtOut = EmptyTable("Выход");
            dtBrelok = EmptyTable("Брелок");


            // Both calls throw if no handler has been assigned.
            EvHRfStart(MainTable);
            OnComboRefresh();
        }

        /// <summary>
        /// Builds a 64-row placeholder with four columns, numbering rows 1 to 64 and putting - in
        /// the second column. The other cells stay empty.
        /// </summary>
        static public DataTable EmptyTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("1");
            dt.Columns.Add(head2);
            dt.Columns.Add(head3);
            dt.Columns.Add(head4);

            for (int i = 0; i < 64; i++)
            {
                DataRow row = dt.NewRow();
                row[0] = (i + 1).ToString();
                row[1] = "-";
                dt.Rows.Add(row);
            }

            return dt;
        }

        /// <summary>
        /// Works like the other EmptyTable but uses the given first header and builds three columns
        /// and 32 rows.
        /// </summary>
        static public DataTable EmptyTable(string strHead1)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(strHead1);
            dt.Columns.Add(head2);
            dt.Columns.Add(head3);

            for (int i = 0; i < 32; i++)
            {
                DataRow row = dt.NewRow();
                row[0] = (i + 1).ToString();
                row[1] = "-";
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Returns true only when the first 8 bytes of a, b and d and the first 4 bytes of c are
        /// all zero. A non-zero byte ends that loop early.
        /// </summary>
        static private bool CheckEmptyRf(byte[] a, byte[] b, byte[] c, byte[] d)
        {
            bool result = true;
            for (int i = 0; i < 8; i++)
            {
                if (a[i] != 0)
                {
                   result = false;
                   break;
                }
                if (b[i] != 0)
                {
                    result = false;
                    break;
                }
                if (d[i] != 0)
                {
                    result = false;
                    break;
                }
            }

            // c is checked in its own loop because it has only 4 bytes, as RtrStates does.
            for (int i = 0; i < 4; i++)
            {
                if (c[i] != 0)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true as soon as any of the first 4 bytes is non-zero.
        /// </summary>
        static private bool CheckRtrPresent(byte[] c)
        {
            bool result = false;
            for (int i = 0; i < 4; i++)
            {
                if (c[i] != 0)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses bufcopy into the state arrays, rebuilds the three tables, and then calls OnAnswer
        /// and OnComboRefresh. It returns 1 in every case and relies on RfRec having copied a
        /// complete answer first.
        /// </summary>
        static public int UpdateGrid()
		{
            TextConverter.Str2HexSp(ref ZoneEnabled, bufcopy, (int)BufferOffset.zoneEn, 23);
            TextConverter.Str2HexSp(ref ZonePresent, bufcopy, (int)BufferOffset.zonePresent, 23);
            TextConverter.Str2HexSp(ref BrelokEnabled, bufcopy, (int)BufferOffset.BrelokEnabledOffset, 23);
            TextConverter.Str2HexSp(ref BrelokPresent, bufcopy, (int)BufferOffset.brPresent, 23);
            TextConverter.Str2HexSp(ref ZoneRssi, bufcopy, (int)BufferOffset.zoneRssi, 191);
            TextConverter.Str2HexSp(ref ZoneType, bufcopy, (int)BufferOffset.zoneType, 191);
            TextConverter.Str2HexSp(ref RtrStates, bufcopy, (int)BufferOffset.RtrOffset, 11);
            Protocol = TextConverter.Char2Hex(bufcopy, (int)BufferOffset.prot);
            ProgTime = TextConverter.Char2Hex(bufcopy, (int)BufferOffset.time);
            netCreated = TextConverter.Char2Hex(bufcopy, (int)BufferOffset.netCreated);
            // Without asVers 2, the output arrays and litera keep their previous values. After
            // Init that means a zero output mask and an empty output table.
            if (asVers == 2)
            {
                litera = TextConverter.Char2Hex(bufcopy, (int)BufferOffset.litera);
                TextConverter.Str2HexSp(ref OutEnabled, bufcopy, (int)BufferOffset.outEn, 23);
                TextConverter.Str2HexSp(ref OutPresent, bufcopy, (int)BufferOffset.outPresent, 23);
                TextConverter.Str2HexSp(ref OutType, bufcopy, (int)BufferOffset.outType, 95);
                TextConverter.Str2HexSp(ref OutRssi, bufcopy, (int)BufferOffset.outRssi, 95);
                TextConverter.Str2HexSp(ref BrelokType, bufcopy, (int)BufferOffset.brelokType, 191);
            }

            // The arguments map to a, b, c and d in CheckEmptyRf, so RtrStates is the 4-byte
            // argument.
            emptyList = CheckEmptyRf(ZonePresent, BrelokPresent, RtrStates, OutPresent);
            rtrPresent = CheckRtrPresent(RtrStates);

            // The old tables are cleared and then replaced by new objects from the FillTable
            // methods.
            dtZones.Clear();
            dtOut.Clear();
            dtBrelok.Clear();

            dtZones = FillTableZones(ZoneEnabled, ZonePresent);
            dtBrelok = FillTableBrelok(BrelokEnabled, BrelokPresent);
            dtOut = FillTableOut(OutEnabled, OutPresent);
           

            // Handlers receive MainTable, so they have to read the new tables from dtZones, dtOut
            // and dtBrelok.
            OnAnswer(MainTable);
            OnComboRefresh();
            return 1;
		}

        /// <summary>
        /// Column headers shared by all tables, set in Init.
        /// </summary>
        static public string head2; 
        static public string head3;
        static public string head4;

        /// <summary>
        /// Table passed to EvHRfStart and OnAnswer. Init replaces it with a new empty table.
        /// </summary>
        static public DataTable MainTable;

        /// <summary>
        /// Copies the first 8 bytes of r into the zone mask, so r must hold at least 8 bytes.
        /// </summary>
        static public void setZoneEnable(byte[] r)
		{
			for (int i = 0; i < 8; i++)
			{
				ZoneEnabled[i] = r[i];
			}
		}

		static public void setZonePresent(byte[] r)
		{
			for (int i = 0; i < 8; i++)
			{
				ZonePresent[i] = r[i];
			}
		}

        /// <summary>
        /// Turns a visible row index into a slot using Zone2Row for table 0, Out2Row for 1 and
        /// Brelok2Row for 2. For example, with zone mask byte 0 equal to 0x05, rows 0 and 1 show
        /// slots 0 and 2, so index 1 gives czone 2. Any other table value leaves indexTable and
        /// czone unchanged.
        /// </summary>
        static public void SetCurrentZone(int table, int index)
		{
			if (table == 0)
			{
				indexTable = 0;
				czone = Zone2Row[index];
			}
			else if(table == 1)
			{
				indexTable = 1;
				czone = Out2Row[index];
			}
            else if (table == 2)
            {
                indexTable = 2;
                czone = Brelok2Row[index];
            }
        }


        /// <summary>
        /// Turns zero-based picker indexes into the values ProgProt sends. With p=0, t=5, lit=2 and
        /// time_min 5, it stores prot_copy 1, time_copy 10 and litera_copy 3, and RtrIndex becomes
        /// rtrInd1 + 1. It always returns 1.
        /// </summary>
        static public int SetNewProt(int p, int t, int rtrInd1, int lit)
		{
            prot_copy = p + 1;
            time_copy = t + time_min;
            RtrIndex = rtrInd1 + 1;
            litera_copy = lit + 1;

            return 1;
		}








        /// <summary>
        /// Returns kn unchanged.
        /// </summary>
        static public int GetRfCmd(int kn)
		{
			int cmd_temp=kn;

			return (cmd_temp);
		}



        /// <summary>
        /// Builds one row per set bit of the 8 mask bytes, in slot order. Slot i*8+j is shown as
        /// number slot+1, with the type name when its present bit is set and --- otherwise, and the
        /// slot for each row is recorded in Brelok2Row. The third column is never filled.
        /// </summary>
        static public DataTable FillTableBrelok(byte[] brelok_mask, byte[] brelok_present)
        {
            DataTable dt = new DataTable();
            string str = "+++";
            dt.Columns.Add("Брелок");
            dt.Columns.Add(head2);
            dt.Columns.Add("  ");
            int tmp;

            int ii = 0;
            for (int i = 0; i < 8; i++)
            {

                int m = brelok_mask[i];

                int p = brelok_present[i];

                for (int j = 0; j < 8; j++)
                {

                    // Bits that are clear in the mask produce no row, so row indexes and slot
                    // numbers differ, and the row map bridges them.
                    if ((m & (1 << j)) > 0)
                    {
                        tmp = (i * 8 + j);
                        DataRow r = dt.NewRow();
                        r[0] = (tmp+1).ToString();

                        if ((p & (1 << j)) > 0)
                        {
                            // TryGetValue overwrites str, so its starting value is never shown,
                            // and unknown type codes fall through to +++.
                            if (rTypes.TryGetValue(BrelokType[tmp], out str))
                                r[1] = str;
                            else
                                r[1] = "+++";
                        }
                        else
                            r[1] = "---";

                        dt.Rows.Add(r);
                        // ii counts rows, at most 64, which stays inside the 256-entry map.
                        Brelok2Row[ii++] = (byte)tmp;
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Uses the same scheme as FillTableBrelok with OutType and Out2Row, and also fills the
        /// signal column from OutRssi for present slots.
        /// </summary>
        static public DataTable FillTableOut(byte[] out_mask, byte[] out_present)
        {
            DataTable dt = new DataTable();
            string str = "+++";
            dt.Columns.Add("Выход");
            dt.Columns.Add(head2);
            dt.Columns.Add(head3);
            int tmp;

            int ii = 0;
            for (int i = 0; i < 8; i++)
            {

                int m = out_mask[i];

                int p = out_present[i];

                for (int j = 0; j < 8; j++)
                {

                    if ((m & (1 << j)) > 0)
                    {
                        tmp = (i * 8 + j);
                        DataRow r = dt.NewRow();
                        r[0] = (tmp+1).ToString();

                        if ((p & (1 << j)) > 0)
                        {
                            if (rTypes.TryGetValue(OutType[tmp], out str))
                                r[1] = str;
                            else
                                r[1] = "+++";
                            // Absent slots leave the signal cell empty.
                            r[2] = OutRssi[tmp].ToString();
                        }
                        else
                            r[1] = "---";

                        dt.Rows.Add(r);
                        Out2Row[ii++] = (byte)tmp;
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Uses the same scheme for zones, with ZoneType, ZoneRssi and Zone2Row.
        /// </summary>
        static public DataTable FillTableZones(byte[] zone_mask, byte[] zone_present)
        {
            DataTable dt = new DataTable();
            string str = "+++";
            dt.Columns.Add("Зона");
            dt.Columns.Add(head2);
            dt.Columns.Add(head3);
            int tmp;

            int ii = 0;
            for (int i = 0; i < 8; i++)
            {

                int m = zone_mask[i];

                int p = zone_present[i];

                for (int j = 0; j < 8; j++)
                {

                    if ((m & (1 << j)) > 0)
                    {
                        // Example: i=1 and j=3 give slot 11, shown as 12.
                        tmp = (i * 8 + j);
                        DataRow r = dt.NewRow();
                        r[0] = (tmp+1).ToString();

                        if ((p & (1 << j)) > 0)
                        {
                            if (rTypes.TryGetValue(ZoneType[tmp], out str))
                                r[1] = str;
                            else
                                r[1] = "+++";
                            r[2] = ZoneRssi[tmp].ToString();
                        }
                        else
                            r[1] = "---";

                        dt.Rows.Add(r);
                        Zone2Row[ii++] = (byte)tmp;
                    }
                }
            }
            return dt;
        }

	



        /// <summary>
        /// Stores which table is shown and displays the matching hint through
        /// RadioProgramWorker.EvHUpdLabel, which must be assigned.
        /// </summary>
        static public void ToggleBrelok(int _indexTable)
        {
            // Values of 3 and above wrap to 0, so repeated increments cycle 0, 1, 2. Negative
            // values are stored as they are and show no hint.
            if (_indexTable >= 3) _indexTable = 0;
            indexTable = _indexTable;




            if (indexTable == 0)
            {
                RadioProgramWorker.EvHUpdLabel("В таблице отображаются только те зоны, которые назначены для Астра РИ-М РР");
            }
            else if (indexTable == 1)
            {
                RadioProgramWorker.EvHUpdLabel("В таблице отображаются только те выходы, которые назначены для Астра РИ-М РР");
            }
            else if (indexTable == 2)
            {
                RadioProgramWorker.EvHUpdLabel("Брелок может быть добавлен только для существующего пользователя (NV Pro, вкладка Коды)");
            }



        }
    }
}
