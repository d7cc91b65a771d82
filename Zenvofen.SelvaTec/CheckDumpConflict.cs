/*
 * Loads a controller configuration dump, a byte array, into static per-input, per-output and
 * per-temperature tables, then offers checks that look for terminal clashes and bad settings among
 * them. Init must run first: it takes the sizes and record offsets from a TemplateInfo,
 * reallocates every table and fills it from fixed positions in the dump (64-byte input and output
 * records, one flag byte per temperature sensor, and two-byte object numbers). Each public check
 * then reads only those tables. When a check finds a clash it shows a message box, and it returns
 * false when the clash must block the caller. Because all state is static, each check sees
 * whatever the most recent Init loaded.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// Holds no instance state. Every field is static and is shared by every caller in the process
    /// until the next Init replaces it.
    /// </summary>
    public class CheckDumpConflict
    {
        /// <summary>
        /// Default input count. InitDevice overwrites it when the template gives a nonzero value,
        /// and Init sizes every per-input table from it.
        /// </summary>
        public static int NUMBER_INPUT = 64;
        /// <summary>
        /// Number of 8-bit words needed per row of inp_union. Init recomputes it as NUMBER_INPUT
        /// divided by 8, rounded up: 64 gives 8, and 60 gives 7 plus 1, which is 8.
        /// </summary>
        public static int N_INP8 = 8;
        public static int NUMBER_OUT = 32;
        public static int NUMBER_TEMPER = 32;
        /// <summary>
        /// Byte offset of input record 0 in the dump. Input i starts at INP_OFFSET + i*64, with the
        /// flag byte at +0, the zone type at +1, the partition at +2, the module code at +6 and the
        /// OSDP address at +8.
        /// </summary>
        public static int INP_OFFSET = 0x1000;
        /// <summary>
        /// Byte offset of output record 0. Output i starts at OUT_OFFSET + i*64. Byte +0 is both
        /// the nonzero "in use" flag and the function code, byte +2 is a temperature index for
        /// thermostat functions, and byte +7 is the module code.
        /// </summary>
        public static int OUT_OFFSET = 0x2800;
        /// <summary>
        /// Start of the temperature flag bytes: sensor i is present when the byte at TEMP_OFFSET +
        /// i is nonzero.
        /// </summary>
        public static int TEMP_OFFSET = 0xC50;
        /// <summary>
        /// Number of partitions whose object numbers fill_num_objects reads, two bytes each,
        /// starting at ADDRESS_DIAL.
        /// </summary>
        public static int PART_COUNT = 1;
        /// <summary>
        /// First input index that can belong to an expansion module. fill_inp leaves lower inputs
        /// at -1, and Is_inp_belong and find_No_zone_keypad ignore them.
        /// </summary>
        public static int INP_EXT_START = 4;
        public static int NUMBER_USER = 64;

        /// <summary>
        /// Per input, the module code from byte +6 of its record when bit 0 of the flag byte is
        /// set, otherwise -1.
        /// </summary>
        static int[] inp_belong_module;
        /// <summary>
        /// Per input, the OSDP binding packed as (type &lt;&lt; 8) + address, for example type 4
        /// with address 2 giving 0x0402, or -1 when the input has no OSDP module.
        /// </summary>
        static int[] inp_belong_module_osdp;

        /// <summary>
        /// Per output, the module code from byte +7 when the flag byte is nonzero, otherwise -1.
        /// Outputs 0 to 3 always stay -1.
        /// </summary>
        static int[] out_belong_module;
        /// <summary>
        /// Per output, the OSDP type and address packed the same way as for inputs, or -1.
        /// </summary>
        static int[] out_belong_module_osdp;

        /// <summary>
        /// Per temperature index from 8 upward, the bus address derived from the index when the
        /// dump marks the sensor present, otherwise -1. The _osdp twin holds the packed OSDP form.
        /// </summary>
        static int[] temper_addr_module;
        static int[] temper_addr_module_osdp;

        /// <summary>
        /// Per temperature index named by a thermostat output: its bus address, and in termo_out
        /// the output that named it. termo_out is meaningful only where termo_addr_module is not
        /// -1, and if two outputs name the same sensor, the later output is kept.
        /// </summary>
        static int[] termo_addr_module;
        static int[] termo_out;

        /// <summary>
        /// Per-partition object numbers, read as big-endian 16-bit values, with their hex text used
        /// in messages.
        /// </summary>
        static int[] partNumObj;
        static String[] strPartObj;

        /// <summary>
        /// Zone type byte (+1) of every input, including inputs below INP_EXT_START. The Is_tzone_*
        /// helpers test it.
        /// </summary>
        static int[] zonetype;
        /// <summary>
        /// For a control-zone main input, the 1-based number of a slave input that points to it, or
        /// 0. check_inp_union_conflict fills it, and a later slave overwrites an earlier one.
        /// </summary>
        static int[] inp_union_main;
        /// <summary>
        /// For an input whose zone type is TYPEZ_FIRE_RI_Z2, the raw slave byte from its record:
        /// the 1-based number of its main input, with 0 meaning none.
        /// </summary>
        static int[] inp_union_slave;
        static int[] part_of_inp;
        /// <summary>
        /// Bit matrix with one row per main input. Bit (j &amp; 7) of column j &gt;&gt; 3 is set
        /// when input j belongs to that main input's control zone.
        /// </summary>
        static int[,] inp_union;
        /// <summary>
        /// Signal bits of the flag byte, masked with BLG_64_ZONE_A3 (0x38). inpset keeps the
        /// remaining bits: bit 0 is enable and bit 2 is the radio flag.
        /// </summary>
        static int[] inpsignal;
        static int[] inpset;
        static bool ri_hw_input;
        static bool ri_hw_output;
        /// <summary>
        /// Starts at 0x1111 and stays so only until fill_num_objects reads the real value from the
        /// dump.
        /// </summary>
        static int globalNumObj = (0x11<<8)+0x11;
        static String strGlobalObj = "";
        /// <summary>
        /// Copied from TemplateInfo. When it is false, Init skips fill_union, so inp_union_main and
        /// inp_union_slave stay all zero.
        /// </summary>
        static bool check_union;
        /// <summary>
        /// Position of the byte whose bit 0 sets wpro_enable. A zero from the template is replaced
        /// by 0xa97 in Init.
        /// </summary>
        static int wpro_offset=0;
        static bool inp_filled = false;
        static bool wpro_enable;

        /// <summary>
        /// Bus addresses. Is_inp_belong, get_start_inp_module and the text builders compare an
        /// address against these values, and some ranges are bounded by BLG_ constants used as
        /// plain numbers.
        /// </summary>
        const int START_ADDRESS_KEYPAD = 0;
        const int START_ADDRESS_KEYPAD_RF = 16;
        const int START_ADDRESS_MODULE_4_ZONE = 33;
        const int ADDRESS_MODULE_12_ZONE = 50;
        const int START_ADDRESS_MODULE_20_ZONE = 51;
        const int ADDRESS_RF60 = 54;
        const int START_ADDRESS_MODULE_8118 = 55;
        const int ADDRESS_RF32 = 58;
        const int START_ADDRESS_MODULE_8120 = 59;
        const int ADDRESS_ASTRA = 63;
        const int START_ADDRESS_TM = 64;
        const int ADDRESS_RF21 = 81;
        const int ADDRESS_DIAL = 0x60;
        const int START_ADDRESS_MODULE_8108 = 97;
        const int START_ADDRESS_RESERVE = 128;

        /// <summary>
        /// Module codes stored in byte +6 of an input record. Is_inp_belong maps each bus address
        /// or range to one of them.
        /// </summary>
        const int BLG_4_ZONE = 32;
        const int BLG_12_ZONE = 33;
        const int BLG_20_ZONE = 34;
        const int BLG_64_ZONE = 35;
        const int BLG_DOUBLE_ZONE = 36;
        const int BLG_18_ZONE_A1 = 37;
        const int BLG_32_ZONE = 38;
        const int BLG_18_ZONE_A2 = 39;
        const int BLG_18_ZONE_A3 = 40;
        const int BLG_RF_ASTRA = 41;
        const int BLG_20_ZONE_A1 = 42;
        const int BLG_20_ZONE_A2 = 43;
        const int BLG_20_ZONE_A3 = 44;
        const int BLG_08_ZONE_A1 = 45;
        const int BLG_08_ZONE_A2 = 46;
        const int BLG_08_ZONE_A3 = 47;
        const int BLG_08_ZONE_A4 = 48;
        const int BLG_08_ZONE_A5 = 49;
        const int BLG_08_ZONE_A6 = 50;
        const int BLG_08_ZONE_A7 = 51;
        const int BLG_08_ZONE_A8 = 52;
        const int BLG_PB46_ZONE = 53;
        const int BLG_64_ZONE_A1 = 54;
        const int BLG_64_ZONE_A2 = 55;
        const int BLG_64_ZONE_A3 = 56;
        const int BLG_RF_RIELTA = 57;

        /// <summary>
        /// Output function codes that make get_termo_belong read byte +2 of the record as a
        /// temperature index.
        /// </summary>
        const int FOUT_TERMO_DOWN = 0x7;
        const int FOUT_TERMO_UP = 0x8;

        /// <summary>
        /// Zone type codes compared against byte +1 of an input record.
        /// </summary>
        const int TYPEZ_IN_OUT = 1;
        const int TYPEZ_HOUR24 = 2;
        const int TYPEZ_CHIME = 3;
        const int TYPEZ_PERIMETR = 4;
        const int TYPEZ_FIRE_4 = 5;
        const int TYPEZ_INSTANT = 6;
        const int TYPEZ_FIRE_LAUNCH = 7;
        const int TYPEZ_INTERIOR = 8;
        const int TYPEZ_FIRE_RELE = 9;
        const int TYPEZ_FIRE_TRBL = 10;
        const int TYPEZ_FIRE_RESTART = 11;
        const int TYPEZ_FIRE_Z2 = 12;
        const int TYPEZ_FIRE_RI_Z1 = 13;
        const int TYPEZ_FIRE_RI_RESTART = 14;
        const int TYPEZ_FIRE_RI_Z2 = 15;
        const int TYPEZ_ARM_DISARM = 16;
        const int TYPEZ_ARM_DISARM_IMP = 17;
        const int TYPEZ_ARM_DISARM_NO = 18;
        const int TYPEZ_FIRE = 32;

        /* для OSDP */
        //для выходов интеграционных
        const int BLG_O_95XX = 60;
        /// <summary>
        /// Codes 60 to 65 in byte +6 mark an input as bound to an OSDP device. get_inp_belong_type
        /// subtracts BLG_O_95XX, so each maps to the OFFSET_O_ value of the same name (0 to 5).
        /// </summary>
        const int BLG_O_95XX_RF = 61;
        const int BLG_O_9104 = 62;
        const int BLG_O_9120 = 63;
        const int BLG_O_9108 = 64;
        const int BLG_O_9124 = 65;

        const int ADDRESS_O_95XX = 106;
        const int ADDRESS_O_95XX_RF = 107;
        const int ADDRESS_O_9104 = 108;
        const int ADDRESS_O_9120 = 109;
        const int ADDRESS_O_9108 = 110;
        const int ADDRESS_O_9124 = 111;

        /// <summary>
        /// OSDP type numbers kept in bits 8 and up of every packed _osdp value.
        /// </summary>
        const int OFFSET_O_95XX = 0;
        const int OFFSET_O_95XX_RF = 1;
        const int OFFSET_O_9104 = 2;
        const int OFFSET_O_9120 = 3;
        const int OFFSET_O_9108 = 4;
        const int OFFSET_O_9124 = 5;

        /// <summary>
        /// Any packed type of MAX_O_TYPE or more is rejected by Is_inp_belong_o, find_No_zone_o and
        /// get_start_inp_module_o.
        /// </summary>
        const int OFFSET_O_MAX = 0x6;
        const int MAX_O_TYPE = 6;

        //для выходов на библиотеках
        const int BLG_OUT_85XX = 0;
        /// <summary>
        /// Module codes found in byte +7 of an output record. get_out_belong_osdp maps the 95XX,
        /// 9104 and 9108 codes to OSDP types.
        /// </summary>
        const int BLG_OUT_8108 = 0x1;
        const int BLG_OUT_2124 = 0x2;
        const int BLG_OUT_ASTRA = 0x3;
        const int BLG_OUT_RIELTA = 0x5;
        const int BLG_OUT_95XX = 6;
        const int BLG_OUT_9104 = 0x7;
        const int BLG_OUT_9108 = 0x8;

        /// <summary>
        /// Fixed address limit shared by 95xx and 95xx RF. The other limits below are derived from
        /// NUMBER_INPUT in InitDevice.
        /// </summary>
        const int MAX_O_ADDR_95XX = 34;
        static int MAX_O_ADDR_9104 = 0;
        static int MAX_O_ADDR_9120 = 0;
        static int MAX_O_ADDR_9108 = 0;
        static int MAX_O_ADDR_9124 = 0;

        /// <summary>
        /// Order matters. InitDevice must set sizes and offsets before the arrays are allocated,
        /// and fill_inp must run before fill_union, which reads zonetype. The dump must reach at
        /// least INP_OFFSET + NUMBER_INPUT*64, OUT_OFFSET + NUMBER_OUT*64 and wpro_offset, or
        /// indexing throws.
        /// </summary>
        public static void Init(Byte[] buf_dump,TemplateInfo info)
        {
            InitDevice(info);
            inp_belong_module = new int[NUMBER_INPUT];
            inp_belong_module_osdp = new int[NUMBER_INPUT];

            out_belong_module = new int[NUMBER_OUT];
            out_belong_module_osdp = new int[NUMBER_OUT];

            temper_addr_module = new int[NUMBER_TEMPER];
            temper_addr_module_osdp = new int[NUMBER_TEMPER];

            termo_addr_module = new int[NUMBER_TEMPER];
            termo_out = new int[NUMBER_TEMPER];

            partNumObj = new int[PART_COUNT];
            strPartObj = new String[PART_COUNT];

            zonetype = new int[NUMBER_INPUT];
            inpsignal = new int[NUMBER_INPUT];
            inpset = new int[NUMBER_INPUT];
            inp_union_main = new int[NUMBER_INPUT];
            inp_union_slave = new int[NUMBER_INPUT];
            // Rounds up so every input has a bit in inp_union: NUMBER_INPUT 20 gives 2 plus 1,
            // which is 3 words per row.
            N_INP8 = NUMBER_INPUT / 8;
            if ((NUMBER_INPUT % 8) != 0)
            {
                N_INP8++;
            }
            inp_union = new int[NUMBER_INPUT, N_INP8];
            part_of_inp = new int[NUMBER_INPUT];
            fill_inp(buf_dump);
            fill_out(buf_dump);
            fill_temper(buf_dump);
            fill_num_objects(buf_dump);
            // With check_union false the union tables stay zero. ZoneUnion then finds no member
            // for any TYPEZ_FIRE_RI_Z2 input and reports it.
            if(check_union)fill_union(buf_dump);
            if(wpro_offset==0) wpro_offset=0xa97;
            // Only bit 0 of that byte is tested. Any other bits are ignored.
            if((buf_dump[wpro_offset] & 0x1)!=0)
                wpro_enable=true;
            else wpro_enable=false;

                    }
        /// <summary>
        /// Each size and offset changes only when the template value is nonzero. Otherwise the
        /// previous value stays, which is either the default or whatever an earlier template set.
        /// The flags and wpro_offset are copied unconditionally, and the OSDP address limits are
        /// recomputed from the final NUMBER_INPUT.
        /// </summary>
        public static void InitDevice(TemplateInfo info)
        {
            if (info.NumberInp != 0)
            {
                NUMBER_INPUT = info.NumberInp;
            }
            if (info.NumberUser != 0)
            {
                NUMBER_USER = info.NumberUser;
            }
            if (info.NumberOut != 0)
            {
                NUMBER_OUT = info.NumberOut;
            }
            if (info.NumberTemp != 0)
            {
                NUMBER_TEMPER = info.NumberTemp;
            }

            if (info.InpOffset != 0)
            {
                INP_OFFSET = info.InpOffset;
            }
            if (info.OutOffset != 0)
            {
                OUT_OFFSET = info.OutOffset;
            }
            if (info.TempOffset != 0)
            {
                TEMP_OFFSET = info.TempOffset;
            }
            if (info.PartCount != 0)
            {
                PART_COUNT = info.PartCount;
            }
            if (info.InpExtStart != 0)
            {
                INP_EXT_START = info.InpExtStart;
            }
            ri_hw_input = info.RiHwInp;
            ri_hw_output = info.RiHwOut;
            check_union = info.CheckUnion;
            wpro_offset=info.WproOffset;

            // With 64 inputs: 9104 and 9108 get (64-8)/4 = 14, 9120 gets 56/20 = 2, and 9124 gets
            // 56/24 = 2. An address equal to or above the limit is rejected by
            // Is_valid_osdp_nv_addr.
            MAX_O_ADDR_9104 = (NUMBER_INPUT - 8) / 4;
            MAX_O_ADDR_9120 = (NUMBER_INPUT - 8) / 20;
            MAX_O_ADDR_9108 = (NUMBER_INPUT - 8) / 4;
            MAX_O_ADDR_9124 = (NUMBER_INPUT - 8) / 24;
        }

        /// <summary>
        /// Counts inputs from index 4 whose module code is BLG_PB46_ZONE. On the 17th it shows an
        /// error and returns false, without counting further.
        /// </summary>
        public static bool InPB46()
        {
            int max_zone_rf = 16;
            int cur_zone_rf = 0;
            for (int i=4;i<NUMBER_INPUT;i++)
            {
                if (inp_belong_module[i] == BLG_PB46_ZONE)
                {
                    cur_zone_rf++;
                    if (cur_zone_rf > max_zone_rf)
                    {
                        MessageBox.Show(
                String.Format("Для расширителя РВ 46 можно назначить не более 16 радиозон.", ""), Program.AppName,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
                return true;
        }

        /// <summary>
        /// Checks partitions in order and reacts only to the first whose object number differs from
        /// the global one. OK accepts it and returns true without looking at later partitions.
        /// Cancel returns false.
        /// </summary>
        public static bool PartObjEqGlobalObj()
        {
            bool ret = true;
            for (int i=0;i<PART_COUNT;i++)
            {
                if (partNumObj[i] != globalNumObj)
                {
                    if (MessageBox.Show(
                String.Format("Номер объекта {0} для раздела {1} и основной номер объекта {2} не совпадают. \r\nЕсли так и нужно, то нажмите ОК.", 
                strPartObj[i],i+1 , strGlobalObj), Program.AppName,
                MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        break;
                    }
                    else
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs two passes. The first fills the module tables, from INP_EXT_START upward only. The
        /// second copies the zone type, partition and flag bits of every input. The trace output is
        /// printed last.
        /// </summary>
        static void fill_inp(Byte[] buf_dump)
        {
            int cur_flag;
            int i;
            int mod;
            for (i = 0; i < NUMBER_INPUT; i++)
            {
                // Resets both tables so that inputs below INP_EXT_START, and inputs that are not
                // enabled, read as -1.
                inp_belong_module[i] = -1;
                inp_belong_module_osdp[i] = -1;
            }
            
            for (i = INP_EXT_START; i < NUMBER_INPUT; i++)
            {
                inp_belong_module[i] = get_inp_belong(i, buf_dump);
                if (inp_belong_module[i] != -1)
                {
                    // The OSDP type is looked up only for inputs that get_inp_belong reported as
                    // bound, so a disabled input never gets an OSDP entry.
                    mod = get_inp_belong_type(i, buf_dump);
                    if (mod != -1)
                    {
                        int addr = get_inp_belong_addr(i, buf_dump);
                        // Packs type and address into one int: type 4 with address byte 2 gives
                        // 0x402. Is_inp_belong_o and the print helpers unpack it with >> 8 and &
                        // 0xFF.
                        inp_belong_module_osdp[i] = ((mod << 8) + addr);
                    }
                }
            }
            inp_filled = true;
            for (i = 0; i < NUMBER_INPUT; i++)
            {
                zonetype[i] = buf_dump[INP_OFFSET + (i * 64) + 1];
                part_of_inp[i] = buf_dump[INP_OFFSET + (i * 64) + 2];

                cur_flag = buf_dump[INP_OFFSET + (i * 64)];
                // Example: flag byte 0x35 gives inpsignal 0x30, the double-zone value, and inpset
                // 0x05, which is enabled with the radio bit set.
                inpsignal[i] = cur_flag & BLG_64_ZONE_A3;
                inpset[i] = cur_flag & ~BLG_64_ZONE_A3;

            }
            print_inp_belong_o();
        }

        public static int Is_nvhome_present()
        {
            return 1;
        }

        /// <summary>
        /// Returns true at once when wpro_enable is off or the service code is set. Only when the
        /// flag is on and the service code is empty does it ask the user, and Cancel returns false.
        /// </summary>
        public static bool CheckWpro()
        { 
            bool ret = true;
            Tracex.x("check wpro ={0},  ", 1);
            if (!wpro_enable)
                return ret;
            if(!DataManager.IsServiceCodeEmpty())
                return ret;
            if(wpro_enable && DataManager.IsServiceCodeEmpty())
            {
                if (MessageBox.Show(Lang.WarnA009[Lang.lang], Program.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                {
                    ret = true;
                    Tracex.x("check wpro ={0},  ", "yes");
                }
                else
                    return false;
            }
            return ret;

        }
        /// <summary>
        /// True for the nine fire zone types, including the three RI fire types.
        /// </summary>
        static bool Is_tzone_fire(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_FIRE_4) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RELE) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RESTART) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_Z2) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_LAUNCH) ret = true;

            if (zonetype[inp] == TYPEZ_FIRE_RI_Z1) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_RESTART) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_Z2) ret = true;
            return ret;
        }
        /// <summary>
        /// The same fire types as Is_tzone_fire minus the three RI types. check_inp_zt_conflict
        /// requires the resistor signal for these.
        /// </summary>
        static bool Is_tzone_must_resistor(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_FIRE_4) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RELE) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RESTART) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_Z2) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_LAUNCH) ret = true;
            return ret;
        }
        /// <summary>
        /// Matches only TYPEZ_ARM_DISARM_IMP. check_inp_zt_conflict then expects signal 0x10.
        /// </summary>
        static bool Is_tzone_must_NO(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_ARM_DISARM_IMP) ret = true;
            return ret;
        }
        /// <summary>
        /// Matches only TYPEZ_ARM_DISARM_NO. check_inp_zt_conflict then expects signal 0x00.
        /// </summary>
        static bool Is_tzone_must_NC(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_ARM_DISARM_NO) ret = true;
            return ret;
        }
        /// <summary>
        /// True for the three RI fire types, whose inputs check_inp_zt_conflict expects to be bound
        /// to BLG_RF_RIELTA.
        /// </summary>
        static bool Is_tzone_must_ri(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_FIRE_RI_Z1) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_RESTART) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_Z2) ret = true;
            return ret;
        }
        /// <summary>
        /// Marks the zone type that takes part in control-zone unions. fill_union and
        /// check_inp_union_conflict use it.
        /// </summary>
        static bool Is_tzone_ri_z2(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_FIRE_RI_Z2) ret = true;
            return ret;
        }
        /// <summary>
        /// Zone types for which a double-zone signal (0x30) is an error: every fire type, the three
        /// arm/disarm types and TYPEZ_FIRE_TRBL.
        /// </summary>
        static bool Is_tzone_not_double(int inp)
        {
            bool ret = false;
            if (zonetype[inp] == TYPEZ_FIRE_4) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RELE) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RESTART) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_Z2) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_LAUNCH) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_Z1) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_RESTART) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_RI_Z2) ret = true;
            if (zonetype[inp] == TYPEZ_ARM_DISARM) ret = true;
            if (zonetype[inp] == TYPEZ_ARM_DISARM_IMP) ret = true;
            if (zonetype[inp] == TYPEZ_ARM_DISARM_NO) ret = true;
            if (zonetype[inp] == TYPEZ_FIRE_TRBL) ret = true;
            return ret;
        }

        /// <summary>
        /// This is the only place that clears inp_union and the main and slave tables. If
        /// check_inp_union_conflict runs twice on the same load, its OR-ed bits and main entries
        /// carry over. Slave bytes are read only for TYPEZ_FIRE_RI_Z2 inputs, so every other input
        /// keeps 0.
        /// </summary>
        static void fill_union(Byte[] buf_dump)
        {          
            for (int i = 0; i < NUMBER_INPUT; i++)
            {
                inp_union_main[i] = 0;
                inp_union_slave[i] = 0;
                for (int j = 0; j < N_INP8; j++)
                {
                    inp_union[i, j] = 0;
                }
                if (Is_tzone_ri_z2(i))
                {
                    inp_union_slave[i] = get_inp_slave(i, buf_dump);
                }
            }
        }
        /// <summary>
        /// A zero flag byte means the output is unused and gives -1. Otherwise the raw module code
        /// at +7 is returned unchanged.
        /// </summary>
        static int get_out_belong(int outp, Byte[] buf_dump)
        {
            int outp_offset = CheckDumpConflict.OUT_OFFSET + ((outp) * 64) + 0;

            Byte flag = buf_dump[outp_offset];
            Byte mod = buf_dump[outp_offset + 0x7];

            if (flag != 0)
                return mod;
            return -1;
        }

        /// <summary>
        /// Outputs 0 to 3 are never given a module, so every conflict check starts at output 4.
        /// </summary>
        static void fill_out(Byte[] buf_dump)
        {
            for (int i = 0; i < NUMBER_OUT; i++)
            {
                out_belong_module[i] = -1;
                out_belong_module_osdp[i] = -1;
            }

            for (int i = 4; i < NUMBER_OUT; i++)
            {
                out_belong_module[i] = get_out_belong(i, buf_dump);
                out_belong_module_osdp[i] = get_out_belong_osdp(i, buf_dump);
            }
            print_out_belong_o();
        }

        /// <summary>
        /// Runs three passes: reset, then sensors 8 and up that the dump marks present, then every
        /// output whose function is thermostat. The last pass uses byte +2 directly as a
        /// temperature index, so it must be below NUMBER_TEMPER.
        /// </summary>
        static void fill_temper(Byte[] buf_dump)
        {
            for (int i = 0; i < NUMBER_TEMPER; i++)
            {
                temper_addr_module[i] = -1;
                termo_addr_module[i] = -1;
                temper_addr_module_osdp[i] = -1;
            }

            // Starts at 8, so sensors 4 to 7 keep -1 even though get_addr_temper_ext gives them an
            // address.
            for (int i = 8; i < NUMBER_TEMPER; i++)
            {
                if (get_temper_belong(i, buf_dump))
                {
                    temper_addr_module[i] = get_addr_temper_ext(i);
                    temper_addr_module_osdp[i] = get_addr_temper_ext_o(i);
                }
            }

            for (int i = 0; i < NUMBER_OUT; i++)
            {
                int tmp = get_termo_belong(i, buf_dump);
                if (tmp != -1)
                {
                    termo_addr_module[tmp] = get_addr_temper_ext(tmp);
                    termo_out[tmp] = i;
                }
            }
            print_temper_belong_o();
        }

        /// <summary>
        /// Object numbers are big-endian: bytes 0x12 and 0x34 at 0x16 and 0x17 give 0x1234.
        /// Partition i is read at ADDRESS_DIAL + 2*i, so partition 1 is at 0x62 and 0x63.
        /// </summary>
        static void fill_num_objects(Byte[] buf_dump)
        {
            globalNumObj=(buf_dump[0x16] << 8) + buf_dump[0x17];
            strGlobalObj = str.byte2strhex(buf_dump, 0x16, 2);
            for (int i = 0; i < PART_COUNT; i++)
            {
                int shift = ADDRESS_DIAL + i * 2;
                partNumObj[i] = (buf_dump[shift] << 8) + buf_dump[shift + 1];
                strPartObj[i] = str.byte2strhex(buf_dump, shift, 2);
            }
        }

        /// <summary>
        /// Returns 1 when the input's stored module code is the one that corresponds to bus address
        /// addr, otherwise 0. Out-of-range or low inputs return 0 before any array access, so
        /// callers may pass computed indexes such as NUMBER_INPUT + 3. Addresses below 32 must
        /// equal the code itself. Ranges map to codes: 33 to 47 go to BLG_4_ZONE, 51 to 53 go to
        /// BLG_20_ZONE, 59 to 61 go to BLG_20_ZONE_A1 plus the offset, and 97 to 104 go to
        /// BLG_08_ZONE_A1 plus the offset.
        /// </summary>
        static int Is_inp_belong(int inp, int addr)
        {
            int ret = 0;
            int mod;
            if (inp >= NUMBER_INPUT) return 0;
            if (inp < INP_EXT_START) return 0;
            mod = inp_belong_module[inp];
            if (mod == -1) return 0;
            if (addr < 32)
            {
                if (mod == addr) ret = 1;
            }
            else if (addr >= START_ADDRESS_MODULE_4_ZONE && addr <= BLG_08_ZONE_A3)
            {
                if (mod == BLG_4_ZONE) ret = 1;
            }
            else if (addr==ADDRESS_MODULE_12_ZONE)
            {
                if (mod == BLG_12_ZONE) ret = 1;
            }
            else if (addr >= START_ADDRESS_MODULE_20_ZONE && addr <= BLG_PB46_ZONE)
            {
                if (mod == BLG_20_ZONE) ret = 1;
            }
            else if (addr == ADDRESS_RF60)
            {
                if (mod == BLG_64_ZONE) ret = 1;
            }
            else if (addr == ADDRESS_RF32)
            {
                if (mod == BLG_32_ZONE) ret = 1;
            }
            else if (addr == START_ADDRESS_MODULE_8118)
            {
                if (mod == BLG_18_ZONE_A1) ret = 1;
            }
            else if (addr == BLG_64_ZONE_A3)
            {
                if (mod == BLG_18_ZONE_A2) ret = 1;
            }
            else if (addr == BLG_RF_RIELTA)
            {
                if (mod == BLG_18_ZONE_A3) ret = 1;
            }
            else if (addr >= START_ADDRESS_MODULE_8120 && addr <= BLG_O_95XX_RF)
            {
                // Example: address 60 gives tmp 1, which matches code 43 (BLG_20_ZONE_A2).
                int tmp = addr - START_ADDRESS_MODULE_8120;
                if (mod == BLG_20_ZONE_A1 + tmp) ret = 1;
            }
            else if (addr >= START_ADDRESS_MODULE_8108 && addr <= 104)
            {
                // Example: address 98 gives tmp 1, which matches code 46 (BLG_08_ZONE_A2).
                int tmp = addr - START_ADDRESS_MODULE_8108;
                if (mod == BLG_08_ZONE_A1 + tmp) ret = 1;
            }
            else if (addr==ADDRESS_ASTRA)
            {
                if (mod == BLG_RF_ASTRA) ret=1;
            }

            return ret;
        }

        /// <summary>
        /// Returns the index of the n-th input (counting from 0, starting at INP_EXT_START) whose
        /// module code equals addr. When there are fewer matches the loop runs out and NUMBER_INPUT
        /// is returned, which Is_inp_belong later treats as not belonging.
        /// </summary>
        static int find_No_zone_keypad(int n, int addr)
        {
            int j = 0;
            int i;
            for (i = INP_EXT_START; i < NUMBER_INPUT; i++)
            {
                if ((inp_belong_module[i]) == addr)
                {
                    if (j == n)
                    {
                        break;
                    }
                    else
                    {
                        j++;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Computes the first input index of the zone block served by bus address addr.
        /// Fixed-layout modules use arithmetic. Keypads and the 8118, 8120 and 8108 families look
        /// up the first input bound to them and round it down to a multiple of 4 with &amp; -4.
        /// Unknown addresses fall back to INP_EXT_START.
        /// </summary>
        static int get_start_inp_module(int addr)
        {
            int zone = 0;

            if (addr >= START_ADDRESS_MODULE_4_ZONE && addr <= BLG_08_ZONE_A3)
            {
                // Four zones per module after the first four inputs: address 35 gives (35-33)*4+4
                // = 12.
                zone = (addr - START_ADDRESS_MODULE_4_ZONE) * 4 + 4;
            }
            else if (addr == ADDRESS_MODULE_12_ZONE)
            {
                zone = INP_EXT_START;
            }
            else if (addr >= START_ADDRESS_MODULE_20_ZONE && addr <= BLG_PB46_ZONE)
            {
                // Twenty zones per module: address 52 gives (52-51)*20+4 = 24.
                zone = (addr - START_ADDRESS_MODULE_20_ZONE) * 20 + 4;
            }
            else if (addr < START_ADDRESS_KEYPAD_RF)
            {
                // & -4 clears the low two bits: a first match at 13 gives 12. A NUMBER_INPUT of 64
                // from a failed search stays 64.
                zone = find_No_zone_keypad(0, addr) & -4;
            }
            else if (addr == START_ADDRESS_MODULE_8118)
            {
                zone = find_No_zone_keypad(0, BLG_18_ZONE_A1) & -4;
            }
            else if (addr == BLG_64_ZONE_A3)
            {
                zone = find_No_zone_keypad(0, BLG_18_ZONE_A2) & -4;
            }
            else if (addr == BLG_RF_RIELTA)
            {
                zone = find_No_zone_keypad(0, BLG_18_ZONE_A3) & -4;
            }
            else if (addr >= START_ADDRESS_MODULE_8120 && addr <= BLG_O_95XX_RF)
            {
                int tmp = addr - START_ADDRESS_MODULE_8120;
                zone = find_No_zone_keypad(0, BLG_20_ZONE_A1 + tmp) & -4;
            }
            else if (addr >= START_ADDRESS_MODULE_8108 && addr <= 104)
            {
                int tmp = addr - START_ADDRESS_MODULE_8108;
                zone = find_No_zone_keypad(0, BLG_08_ZONE_A1 + tmp) & -4;
            }
            else
            {
                zone = INP_EXT_START;
            }

            return zone;
        }

        /// <summary>
        /// Returns the module code at +6 when bit 0 of the flag byte is set, otherwise -1. Inputs
        /// from INP_EXT_START to 2*INP_EXT_START-1 first look at the flag byte of a record
        /// (INP_EXT_START/4)*256 bytes earlier, which is 4 records back when INP_EXT_START is 4. If
        /// that input has the double-zone signal 0x30, this input gets -1.
        /// </summary>
        static int get_inp_belong(int inp, Byte[] buf_dump)
        {
            int zone_offset = CheckDumpConflict.INP_OFFSET + ((inp) * 64);
            int flags = buf_dump[zone_offset + 0x0];
            Byte zone = buf_dump[zone_offset + 0x6];
            //можно запретить назначение на '8-02' 
            int z2=CheckDumpConflict.INP_EXT_START/4*0x100;
            if ((inp >=INP_EXT_START ) && (inp < INP_EXT_START*2))
                if ((buf_dump[zone_offset-z2] & BLG_64_ZONE_A3) == BLG_08_ZONE_A4)
                    return -1;

            if ((flags & 0x1) != 0)
                return zone;
            else
                return -1;
        }

        /// <summary>
        /// Builds the terminal text used in output-conflict messages, where inp is the output's
        /// position 0 to 3 within its module. 85xx terminals are numbered inp+1 and 8108 terminals
        /// inp+5, so position 2 on address 98 reads "8108 адрес 2 клемма I/O7". Other addresses
        /// give a single space.
        /// </summary>
        static String get_text_conflict_out(int addr, int inp)
        {
            StringBuilder sb = new StringBuilder();
            Tracex.x("get_text_conflict_out inp={0} addr={1}", inp+1, addr);
            int term;
            if (addr >= 0 && addr < 16)
            {
                term = addr;
                sb.Append("85xx адрес ");
                sb.Append(term + 1);
                inp = inp + 1;
                sb.Append(" клемма I/O");
                sb.Append(inp);
            }
            else if (addr >= START_ADDRESS_MODULE_8108 && addr <= 104)
            {
                term = addr - START_ADDRESS_MODULE_8108;
                sb.Append("8108 адрес ");
                sb.Append(term + 1);
                inp = inp + 5;
                sb.Append(" клемма I/O");
                sb.Append(inp);
            }
            else
            {
                sb.Append(" ");
            }

            return sb.ToString();
        }
        /// <summary>
        /// Outputs come four per module, and outp/4 - 1 selects the module: output 9 maps to 85xx
        /// address 1 or 8108 address 98, at position 1. 85xx clashes only inform the user and never
        /// fail. An 8108 clash with input start+position+4 is an error and returns false. Outputs
        /// of any other module are skipped.
        /// </summary>
        static bool check_out_and_inp_conflict(int outp)
        {
            bool ret = true;
            int addr = -1;
            if (outp < 4) return ret;
            if (outp >= NUMBER_OUT) return ret;
            int out_module=out_belong_module[outp];
            if (out_module == BLG_OUT_85XX) addr = (outp / 4) - 1;
            else if (out_module == BLG_OUT_8108) addr = START_ADDRESS_MODULE_8108 + (outp / 4) - 1;
            if (addr == -1) return ret;
            int outp_1 = outp % 4;
            if (out_module == BLG_OUT_85XX)
            {
                int zone = get_start_inp_module(addr);
                // An 85xx output may share a terminal with either of two inputs: position+4 past
                // the block start is checked here, and the position itself is checked below.
                int inp = zone + outp_1 + 4;
                if (Is_inp_belong(inp, addr) != 0)
                {
                    String str = get_text_conflict_out(addr, outp_1);
                    MessageBox.Show(
                        String.Format("Возможно, что вход {0} и выход {1} используют одну и ту же клемму ({2}). Проверьте и если это так, то отключите вход {0} или выход {1}.", inp + 1, outp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                inp = zone + outp_1;
                if (Is_inp_belong(inp, addr) != 0)
                {
                    String str = get_text_conflict_out(addr, outp_1);
                    MessageBox.Show(
                        String.Format("Возможно, что вход {0} и выход {1} используют одну и ту же клемму ({2}). Если это клемма на 8501, то отключите вход {0} или выход {1}.", inp + 1, outp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else if (out_module == BLG_OUT_8108)
            {
                int zone = get_start_inp_module(addr);
                int inp = zone + outp_1 + 4;
                if (Is_inp_belong(inp, addr) != 0)
                {
                    String str = get_text_conflict_out(addr, outp_1);
                    MessageBox.Show(
                        String.Format("Вход {0} и выход {1} используют одну и ту же клемму ({2}). Отключите вход {0} или выход {1}.", inp + 1, outp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            return ret;
        }
        /// <summary>
        /// Checks outputs from 4 upward and stops at the first one that returns false. Only 8108
        /// clashes can cause that.
        /// </summary>
        public static bool InOut()
        {
            bool ret = true;
            for (int i = 4; i < NUMBER_OUT; i++)
            {
                ret = check_out_and_inp_conflict(i);
                if (ret == false) return false;
            }
            return ret; 
        }
        #region OSDP

        /// <summary>
        /// Maps codes 60 to 65 in byte +6 to OSDP types 0 to 5. Any other code gives -1.
        /// </summary>
        static int get_inp_belong_type(int inp, Byte[] buf_dump)
        {
            int mod;
            int zone_offset = CheckDumpConflict.INP_OFFSET + ((inp) * 64);
            mod = buf_dump[zone_offset + 0x6];

            if ((mod < BLG_O_95XX) || (mod > BLG_O_9124))
                return -1;
            else
                return mod - BLG_O_95XX;
        }
        /// <summary>
        /// The raw address byte at +8, from 0 to 255. Limits are checked later in
        /// Is_valid_osdp_nv_addr.
        /// </summary>
        static int get_inp_belong_addr(int inp, Byte[] buf_dump)
        {
            int addr;
            int zone_offset = CheckDumpConflict.INP_OFFSET + ((inp) * 64);
            addr = buf_dump[zone_offset + 0x8];
            return addr;
        }

        /// <summary>
        /// Unpacks the stored input binding and returns 1 only when both type and address equal the
        /// given pair. Unknown or negative pairs and inputs at or past NUMBER_INPUT give 0.
        /// </summary>
        static int Is_inp_belong_o(int inp, int o_type, int o_addr)
        {
            int ret = 0;
            int addr;
            int mod;
            if (inp >= NUMBER_INPUT) return 0;
            if ((o_type == -1) || (o_addr == -1)) return 0;
            if (o_type >= MAX_O_TYPE) return 0;
            mod = inp_belong_module_osdp[inp] >> 8;
            addr = inp_belong_module_osdp[inp] & 0xFF;
            if (mod == o_type && addr == o_addr) ret = 1;
            return ret;
        }

        /// <summary>
        /// Writes every bound input to the trace as its 1-based number and the packed value in four
        /// hex digits, for example 0402.
        /// </summary>
        static void print_inp_belong_o()
        {
            for (int i = 0; i < NUMBER_INPUT; i++)
            {
                if (inp_belong_module_osdp[i] != -1) Tracex.x("inp_belong_module_osdp {0}, a={1:X4} ", i+1, inp_belong_module_osdp[i]);
            }            
        }
        static void print_out_belong_o()
        {
            for (int i = 0; i < NUMBER_OUT; i++)
            {
                if (out_belong_module_osdp[i] != -1) Tracex.x("out_belong_module_osdp {0}, a={1:X4} ", i+1, out_belong_module_osdp[i]);
            }
        }
        static void print_temper_belong_o()
        {
            for (int i = 0; i < NUMBER_TEMPER; i++)
            {
                if (temper_addr_module_osdp[i] != -1) Tracex.x("temper_belong_module_osdp {0}, a={1:X4} ", i+1, temper_addr_module_osdp[i]);
            }
        }


        /// <summary>
        /// Returns the index of the n-th input bound to the packed (type, address), scanning from
        /// input 0, or -1 when none is found. Callers must test for -1.
        /// </summary>
        static int find_No_zone_o(int n, int o_type, int o_addr)
        {
            int j = 0;
            int first_zone = -1;
            if (o_type >= MAX_O_TYPE) return first_zone;

            int addr = (o_type << 8) + o_addr;

            for (int i = 0; i < NUMBER_INPUT; i++)
            {
                if ((inp_belong_module_osdp[i]) == addr)
                {
                    if (j == n)
                    {
                        first_zone = i;
                        break;
                    }
                    else
                    {
                        j++;
                    }
                }
            }
            return first_zone;
        }

        /// <summary>
        /// Resolves the first input of a 95XX or 9108 device only, and any other type returns -1.
        /// For 9108 the first match is rounded down to a multiple of 4, so 22 becomes 20. For 95XX
        /// it is used as found.
        /// </summary>
        static int get_start_inp_module_o(int o_type, int o_addr)
        {
            int zone = -1;
            Tracex.x("get start inp o_type={0} o_addr={1} ", o_type,o_addr);
            if (o_type >= MAX_O_TYPE) return zone;

            if (o_type == OFFSET_O_95XX)
            {
                zone = find_No_zone_o(0, o_type, o_addr);
            }
            else if (o_type == OFFSET_O_9108)
            {
                zone = find_No_zone_o(0, o_type, o_addr);
                if (zone != -1) zone = zone & -4;
            }
            if (zone != -1)
            {
                Tracex.x("find start inp o_type={0} o_addr={1} inp={2} ", o_type, o_addr, zone+1);
                Tracex.x("find ", 1);
            }
            return zone;
        }

        static String get_text_conflict_out_o(int inp, int o_type, int o_addr)
        {
            StringBuilder sb = new StringBuilder();
            int term_addr;
            if (o_type == OFFSET_O_95XX)
            {
                term_addr = o_addr;
                sb.Append("95xx адрес ");
                sb.Append(term_addr + 1);
                inp = inp + 1;
                sb.Append(" клемма I/O");
                sb.Append(inp);
            }
            else if (o_type == OFFSET_O_9108)
            {
                term_addr = o_addr;
                sb.Append("9108 адрес ");
                sb.Append(term_addr + 1);
                inp = inp + 5;
                sb.Append(" клемма I/O");
                sb.Append(inp);
            }
            else
            {
                sb.Append(" ");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Chooses the branch from the library code in out_belong_module, while type and address
        /// come from the packed OSDP value. A device with no bound input (zone -1) ends the check
        /// with true. 95XX clashes only inform the user. A 9108 clash with input start+position+4
        /// returns false.
        /// </summary>
        static bool check_out_and_inp_conflict_o(int outp)
        {
            bool ret = true;
            int o_addr = -1;
            int o_type = -1;
            if (outp < 4) return ret;
            if (outp >= NUMBER_OUT) return ret;
            int out_module = out_belong_module[outp];
            if(out_belong_module_osdp[outp]==-1)return ret;
            // >> binds tighter than &, so this reads (value >> 8) & 0xFF.
            o_type = out_belong_module_osdp[outp] >> 8 & 0xFF;
            o_addr = out_belong_module_osdp[outp] & 0xFF;
            Tracex.x("check out {0}, o_type={1} o_addr={2}", outp+1, o_type, o_addr);


            int outp_1 = outp % 4;
            if (out_module == BLG_OUT_95XX)
            {
                int zone = get_start_inp_module_o(o_type, o_addr);
                if (zone == -1)
                    return ret;
                int inp = zone + outp_1;
                if (Is_inp_belong_o(inp, o_type, o_addr) != 0)
                {
                    String str = get_text_conflict_out_o(outp_1,o_type,o_addr);
                    MessageBox.Show(
                        String.Format("Возможно, что вход {0} и выход {1} используют одну и ту же клемму ({2}). Если это клемма на 9501, то отключите вход {0} или выход {1}.", inp + 1, outp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else if (out_module == BLG_OUT_9108)
            {
                int zone = get_start_inp_module_o(o_type, o_addr);
                if (zone == -1)
                    return ret;
                int inp = zone + outp_1 + 4;
                if (Is_inp_belong_o(inp, o_type, o_addr) != 0)
                {
                    String str = get_text_conflict_out_o(outp_1, o_type, o_addr);
                    MessageBox.Show(
                        String.Format("Вход {0} и выход {1} используют одну и ту же клемму ({2}). Отключите вход {0} или выход {1}.", inp + 1, outp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// 95xx and 95xx RF share the fixed limit of 34. 9104, 9120, 9108 and 9124 use the limits
        /// set in InitDevice. Any other type passes. The message shows the address 1-based next to
        /// the limit, so address 14 against a limit of 14 reads as 15.
        /// </summary>
        static bool Is_valid_osdp_nv_addr(int inp, int o_type, int o_addr)
        {
            bool ret = true;
            if (o_type == OFFSET_O_95XX || o_type == OFFSET_O_95XX_RF) // все адреса в один блочок МЦП
            {
                if (o_addr >= MAX_O_ADDR_95XX)
                {
                    MessageBox.Show(
                        String.Format("Вход {0} назначен 95xx с адресом {1}. Максимально возможный адрес 95xx - {2}.", inp+1, o_addr+1, MAX_O_ADDR_95XX), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            else if (o_type == OFFSET_O_9104)
            {
                if (o_addr >= MAX_O_ADDR_9104)
                {
                    MessageBox.Show(
                        String.Format("Вход {0} назначен 9104 с адресом {1}. Максимально возможный адрес 9104 - {2}.", inp+1, o_addr+1, MAX_O_ADDR_9104), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            else if (o_type == OFFSET_O_9120)
            {
                if (o_addr >= MAX_O_ADDR_9120)
                {
                    MessageBox.Show(
                        String.Format("Вход {0} назначен 9120 с адресом {1}. Максимально возможный адрес 9120 - {2}.", inp+1, o_addr+1, MAX_O_ADDR_9120), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            else if (o_type == OFFSET_O_9108)
            {
                if (o_addr >= MAX_O_ADDR_9108)
                {
                    MessageBox.Show(
                        String.Format("Вход {0} назначен 9108 с адресом {1}. Максимально возможный адрес 9108 - {2}.", inp + 1, o_addr + 1, MAX_O_ADDR_9108), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            else if (o_type == OFFSET_O_9124)
            {
                if (o_addr >= MAX_O_ADDR_9124)
                {
                    MessageBox.Show(
                        String.Format("Вход {0} назначен 9124 с адресом {1}. Максимально возможный адрес 9124 - {2}.", inp + 1, o_addr + 1, MAX_O_ADDR_9124), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Inputs with no OSDP binding pass. Otherwise the packed value is split and the address is
        /// checked against its type's limit.
        /// </summary>
        static bool check_inp_valid_addr_o(int inp)
        {
            bool ret = true;
            if (inp_belong_module_osdp[inp] != -1)
            {
                int tmp_type = inp_belong_module_osdp[inp] >> 8 & 0xFF;
                int tmp_addr = inp_belong_module_osdp[inp] & 0xFF;
                ret = Is_valid_osdp_nv_addr(inp, tmp_type, tmp_addr);
            }
            return ret;

        }


        static bool check_out_valid_addr_o(int inp)
        {
            bool ret = true;
            //оутпуты никак не занимают адреса
            return ret;

        }


        /// <summary>
        /// Derives an OSDP binding for an output from its module code at +7 alone, without the flag
        /// byte that get_out_belong tests. The address is outp/4 - 1: output 13 on a 9108 gives
        /// type 4 with address 2, which is 0x402. Other codes give -1.
        /// </summary>
        static int get_out_belong_osdp(int outp, Byte[] buf_dump)
        {
            int mod = 0;
            int addr = 0;
            int outp_offset = CheckDumpConflict.OUT_OFFSET + ((outp) * 64) + 0;
            int mddr = buf_dump[outp_offset + 0x7];
            switch (mddr)
            {
                case BLG_OUT_95XX:
                    mod = OFFSET_O_95XX;
                    addr = outp / 4 - 1;
                    break;
                case BLG_OUT_9108:
                    mod = OFFSET_O_9108;
                    addr = outp / 4 - 1;
                    break;
                case BLG_OUT_9104:
                    mod = OFFSET_O_9104;
                    addr = outp / 4 - 1;
                    break;
                default:
                    return -1;
            }

            return (mod << 8) + addr;

        }

        /// <summary>
        /// Checks every input's OSDP address limit first, then output clashes, returning false at
        /// the first failure. Both loops start at index 4.
        /// </summary>
        public static bool InOutOsdp()
        {
            bool ret = true;
            int i;
            for (i = 4; i < NUMBER_INPUT; i++)
            {
                ret = check_inp_valid_addr_o(i);
                if (ret == false) return false;
            }
            for (i = 4; i < NUMBER_OUT; i++)
            {
                ret = check_out_and_inp_conflict_o(i);
                if (ret == false) return false;
            }
            return ret;
        }

        #endregion

        #region OTEMP

        /// <summary>
        /// Sensors 4 to 7 get type 0 with address ind-4. From 8 upward, sensors come four per 9108
        /// module, with type 4 and address ind/4 - 2: sensor 13 gives 0x401.
        /// </summary>
        static int get_addr_temper_ext_o(int ind_temp)
        {
            int addr = -1;

            if (ind_temp < 4 || ind_temp >= NUMBER_TEMPER)
            {
                return -1;
            }

            if (ind_temp >= 4 && ind_temp < 8)   // программируемые термометры NV Temp на клавиатурной шине
            {
                int mod, addr_m;
                mod = 0;
                addr_m = ind_temp - 4;
                addr = (mod << 8)+addr_m;
            }
            else if (ind_temp < NUMBER_TEMPER)
            {
                int mod, addr_m;
                mod = 4;
                addr_m = ind_temp / 4 - 2;
                addr = (mod << 8)+addr_m;
            }

            return addr;
        }

        static bool get_temper_belong_o(int ind_temp, Byte[] buf_dump)
        {
            int temp_offset = CheckDumpConflict.TEMP_OFFSET + ind_temp;
            Byte flag = buf_dump[temp_offset];

            if (flag != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the terminal text for a sensor at position inp on a 9108, numbered inp+1 with an
        /// IN prefix. Other types give a single space.
        /// </summary>
        static String get_expand_temp_o(int o_type, int o_addr, int inp)
        {
            StringBuilder sb = new StringBuilder();
            if (o_type == OFFSET_O_9108)
            {
                int term_addr;
                term_addr = o_addr;
                sb.Append("9108 адрес ");
                sb.Append(term_addr + 1);
                inp = inp + 1;
                sb.Append(" клемма IN");
                sb.Append(inp);
            }
            else
            {
                sb.Append(" ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Skips sensors below 8 and sensors without an OSDP address. The sensor's position within
        /// its group of four (ind % 4) is added to the device's first input, and an input bound to
        /// the same device there is an error.
        /// </summary>
        static bool check_temper_and_inp_conflict_o(int ind_temp)
        {
            bool ret = true;
            int o_addr = -1;
            int o_type = -1;

            if (ind_temp < 8)
            {
                return ret;
            }

            if (ind_temp >= NUMBER_TEMPER)
            {
                return ret;
            }
            if (temper_addr_module_osdp[ind_temp] == -1)
            {
                return ret;
            }

            o_type = temper_addr_module_osdp[ind_temp] >> 8 & 0xFF;
            o_addr = temper_addr_module_osdp[ind_temp] & 0xFF;
            if (o_addr == -1)
            {
                return ret;
            }

            int zone;
            int z = ind_temp % 4;
            zone = get_start_inp_module_o(o_type, o_addr)+z;
            Tracex.x("check temper ={0}, o_type={1} o_addr={2} z={3} ", ind_temp, o_type, o_addr, zone);
            if (Is_inp_belong_o(zone, o_type, o_addr) != 0)
            {
                String str = get_expand_temp_o(o_type, o_addr, z);
                MessageBox.Show(
                        String.Format("Вход {0} и датчик температуры NV Temp {1} используют одну и ту же клемму ({2}). Отключите вход {0} или NV Temp {1}.", zone + 1, ind_temp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                ret = false;
            }
            return ret;
        }
        public static bool InOutTempOsdp()
        {
            bool ret = true;
            int i;

            for (i = 4; i < NUMBER_TEMPER; i++)
            {
                if (ret == false) return false;
            }

            for (i = 4; i < NUMBER_TEMPER; i++)
            {
                ret = true;
                if (ret == false) return false;
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Sensors 4 to 7 map to addresses 0 to 3. From 8 upward, four sensors share one 8108
        /// address, 97 + ind/4 - 2, so sensors 8 to 11 map to 97 and 12 to 15 map to 98. These are
        /// the addresses get_start_inp_module and Is_inp_belong understand.
        /// </summary>
        static int get_addr_temper_ext(int ind_temp)
        {
            int addr = -1;

            if (ind_temp < 4 || ind_temp >= NUMBER_TEMPER)
            {
                return -1;
            }

            
            if (ind_temp >= 4 && ind_temp < 8)   // программируемые термометры NV Temp на клавиатурной шине
            {
                addr = ind_temp - 4;
            }
            else if (ind_temp < NUMBER_TEMPER)
            {
                int mod = ind_temp / 4 - 2;
                addr = START_ADDRESS_MODULE_8108 + mod;
            }

            return addr;
        }


        /// <summary>
        /// A sensor counts as present when its flag byte is nonzero.
        /// </summary>
        static bool get_temper_belong(int ind_temp, Byte[] buf_dump)
        {
            int temp_offset = CheckDumpConflict.TEMP_OFFSET + ind_temp;
            Byte flag = buf_dump[temp_offset];

            if (flag != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns byte +2 as a temperature index only when byte +0 is one of the two thermostat
        /// functions, otherwise -1.
        /// </summary>
        static int get_termo_belong(int outp, Byte[] buf_dump)
        {
            int outp_offset = CheckDumpConflict.OUT_OFFSET + ((outp) * 64) + 0;

            int direct = buf_dump[outp_offset + 0];
            int term = buf_dump[outp_offset + 2];
            if (direct == FOUT_TERMO_DOWN || direct == FOUT_TERMO_UP)
            {
                return term;
            }

            return -1;
        }

        /// <summary>
        /// Same text as get_expand_temp_o but for an 8108 bus address from 97 to 104, where
        /// terminal IN is numbered inp+1. Other addresses give a single space.
        /// </summary>
        static String get_expand_temp(int addr, int inp)
        {
            StringBuilder sb = new StringBuilder();
            if (addr >= START_ADDRESS_MODULE_8108 && addr <= 104)
            {
                int term;
                term = addr - START_ADDRESS_MODULE_8108;
                sb.Append("8108 адрес ");
                sb.Append(term + 1);
                inp = inp + 1;
                sb.Append(" клемма IN");
                sb.Append(inp);
            }
            else
            {
                sb.Append(" ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Example: sensor 13 has address 98 and position 1. get_start_inp_module(98) rounds the
        /// first input bound to BLG_08_ZONE_A2 down to a multiple of 4, for instance 8, so input 9
        /// is tested. If no input is bound, the start is NUMBER_INPUT, and Is_inp_belong returns 0.
        /// </summary>
        static bool check_temper_and_inp_conflict(int ind_temp)
        {
            bool ret = true;
            int addr = -1;

            if (ind_temp < 8)
            {
                return ret;
            }

            if (ind_temp >= NUMBER_TEMPER)
            {
                return ret;
            }
            addr = temper_addr_module[ind_temp];
            if (addr == -1)
            {
                return ret;
            }

            int zone;
            int z = ind_temp % 4;
            zone = get_start_inp_module(addr)+z;
            Tracex.x("check temper, t={0} a={1} z={2} ", ind_temp, addr, zone);
            if (Is_inp_belong(zone, addr) != 0)
            {
                String str = get_expand_temp(addr, z);
                MessageBox.Show(
                        String.Format("Вход {0} и датчик температуры NV Temp {1} используют одну и ту же клемму ({2}). Отключите вход {0} или NV Temp {1}.", zone + 1, ind_temp + 1, str), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Same terminal test as check_temper_and_inp_conflict, for a sensor named by a thermostat
        /// output. The message points to that output's settings using termo_out.
        /// </summary>
        static bool check_termo_and_inp_conflict(int ind_temp)
        {
            bool ret = true;
            int addr = -1;

            if (ind_temp < 8)
            {
                return ret;
            }

            if (ind_temp >= NUMBER_TEMPER)
            {
                return ret;
            }
            addr = termo_addr_module[ind_temp];
            if (addr == -1)
            {
                return ret;
            }
            int outp = termo_out[ind_temp];

            int zone;
            int z = ind_temp % 4;
            zone = get_start_inp_module(addr) + z;
            if (Is_inp_belong(zone, addr) != 0)
            {
                String str = get_expand_temp(addr, z);
                MessageBox.Show(
                        String.Format("Вход {0} и датчик температуры {1} используют одну и ту же клемму ({2}). Отключите вход {0} или назначте другой датчик в настройках выхода {3}.", zone + 1, ind_temp + 1, str,outp+1), Program.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// Checks present sensors first, then thermostat references, stopping at the first false.
        /// Indexes 4 to 7 are passed in but return true at once.
        /// </summary>
        public static bool InOutTemp()
        {
            bool ret = true;
            int i;

            for (i = 4; i < NUMBER_TEMPER; i++)
            {
                ret = check_temper_and_inp_conflict(i);
                if (ret == false) return false;
            }

            for (i = 4; i < NUMBER_TEMPER; i++)
            {
                ret = check_termo_and_inp_conflict(i);
                if (ret == false) return false;
            }
            return ret;
        }

        /// <summary>
        /// Reads the slave byte at offset ADDRESS_RF32 (58) inside the input's 64-byte record.
        /// </summary>
        static int get_inp_slave(int inp, Byte[] buf_dump)
        {
            int addr = CheckDumpConflict.INP_OFFSET + ((inp) * 64) + ADDRESS_RF32;
            return buf_dump[addr];
        }

        /// <summary>
        /// Sets one bit: sub 11 goes to column 1 (11 &gt;&gt; 3) as bit 3 (0x08). Columns go up to
        /// N_INP8-1, which covers every index below NUMBER_INPUT.
        /// </summary>
        static void set_inp_union(int inp_main, int inp_sub)
        {
            inp_union[inp_main, inp_sub >> 3] |= (int)(1 << (int)(inp_sub & 0x7));
        }
        static bool Is_inp_union(int inp_main, int inp_sub)
        {
            if ((inp_union[inp_main, inp_sub >> 3] & (1 << (inp_sub & 0x7))) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first pass turns slave bytes into unions. Each slave's main input (byte - 1) must be
        /// TYPEZ_FIRE_RI_Z2 and must not itself point to a different main. The main's row then gets
        /// bits for both the main and the slave. The second pass requires every TYPEZ_FIRE_RI_Z2
        /// input to be a main or a slave. Each main must have at least two members, and every
        /// member must be in the main's partition.
        /// </summary>
        static bool check_inp_union_conflict()
        {
            bool ret = true;
            int mainz;

            for (int i = 0; i < NUMBER_INPUT; i++)
            {
                if (inp_union_slave[i] != 0)
                {
                    // Example: input 6 (index 5) with slave byte 3 gives main index 2. Row 2 gets
                    // bits 2 and 5, and inp_union_main[2] becomes 6.
                    mainz = inp_union_slave[i] - 1;
                    if (!Is_tzone_ri_z2(mainz))
                    {
                        MessageBox.Show(
                            String.Format("Вход {0} не может быть назначен в зону контроля входа {1}, так как вход {1} имеет другой тип зоны.", i + 1, mainz + 1), Program.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    if (inp_union_slave[mainz] != 0)
                    {
                        // A main may point to itself, with its byte equal to its own 1-based
                        // number. Any other nonzero value means it is already a slave elsewhere.
                        if (inp_union_slave[mainz] != mainz + 1)
                        {
                            MessageBox.Show(
                                String.Format("Вход {0} не может быть назначен в зону контроля входа {1}, так как вход {1} уже назначен в другую зону контроля.", i + 1, mainz + 1), Program.AppName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                    inp_union_main[mainz] = i+1;
                    set_inp_union(mainz, mainz);
                    set_inp_union(mainz, i);
                }
            }

            //Проверка конфигурации - что во всех зонах контроля достаточно датчиков
            for (int i = 0; i < NUMBER_INPUT; i++)
            {
                if (Is_tzone_ri_z2(i))                          //there zone control here
                {
                    if (inp_union_main[i] == 0&&inp_union_slave[i]==0)
                    {
                        MessageBox.Show(
                            String.Format("В зоне контроля входа {0} менее двух датчиков.", i + 1), Program.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                if (inp_union_main[i] != 0)
                {
                    // The count includes the main's own bit, so one slave plus the main gives 2
                    // and passes. A main that only points to itself counts 1 and fails.
                    int ct = 0; ;
                    for (int j = 0; j < NUMBER_INPUT; j++)
                    {
                        if (Is_inp_union(i, j))
                        {
                            ct++;
                            if (part_of_inp[i] != part_of_inp[j])
                            {
                                MessageBox.Show(
                            String.Format("Входы {0} и {1} должны быть в одном разделе.", i + 1, j + 1), Program.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                    }
                    if (ct < 2)
                    {
                        MessageBox.Show(
                            String.Format("В зоне контроля входа {0} менее двух датчиков.", i + 1), Program.AppName,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Signal value 0x30 marks a double zone, the same value get_inp_belong tests on the
        /// earlier record.
        /// </summary>
        static bool Is_inp_double(int inp)
        {
            bool ret = false;
            if ((inpsignal[inp] == BLG_08_ZONE_A4)) ret = true;
            return ret;
        }
        /// <summary>
        /// The resistor, NO and NC signals are the values 0x20, 0x10 and 0x00 of the masked bits.
        /// </summary>
        static bool Is_inp_resistor(int inp)
        {
            bool ret = false;
            if ((inpsignal[inp] == 0x20)) ret = true;
            return ret;
        }
        static bool Is_inp_NO(int inp)
        {
            bool ret = false;
            if ((inpsignal[inp] == 0x10)) ret = true;
            return ret;
        }
        static bool Is_inp_NC(int inp)
        {
            bool ret = false;
            if ((inpsignal[inp] == 0x00)) ret = true;
            return ret;
        }
        /// <summary>
        /// The radio flag and the enable flag are bits 2 and 0 of the bits outside the signal mask.
        /// </summary>
        static bool Is_inp_rf(int inp)
        {
            bool ret = false;
            if ((inpset[inp] & 0x4)!=0) ret = true;
            return ret;
        }
        static bool Is_inp_en(int inp)
        {
            bool ret = false;
            if ((inpset[inp] & 0x1) != 0) ret = true;
            return ret;
        }

        static bool Is_inp_belong_ri(int inp)
        {
            bool ret = false;
            if (inp_belong_module[inp] ==BLG_RF_RIELTA) ret = true;
            return ret;
        }

        /// <summary>
        /// Disabled inputs pass. A double-zone signal on a zone type that forbids it is the only
        /// error and returns false. Resistor, NO/NC and RI mismatches only inform the user and
        /// still return true.
        /// </summary>
        static bool check_inp_zt_conflict(int inp)
        {
            bool ret = true;
            
            if (!Is_inp_en(inp))
                return ret;
            // Writes into the shared module table: a radio-flagged input below INP_EXT_START is
            // recorded as BLG_RF_RIELTA. The RI test below then passes for it, and the value stays
            // until the next Init.
            if (inp < INP_EXT_START && Is_inp_rf(inp))
                inp_belong_module[inp] = BLG_RF_RIELTA;
                
            if (Is_tzone_not_double(inp) && Is_inp_double(inp))
            {
                MessageBox.Show(
                    String.Format("Вход {0} не может быть двойной зоной для этого типа зоны.", inp + 1), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (Is_tzone_must_resistor(inp) && !Is_inp_resistor(inp))
            {
                MessageBox.Show(
                    String.Format("Вход {0} должен иметь входной сигнал - шлейфовый резистор (будет исправлено автоматически при записи).", inp + 1), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (Is_tzone_must_NO(inp) && !Is_inp_NO(inp))
            {
                MessageBox.Show(
                    String.Format("Вход {0} должен иметь входной сигнал - Нормально разомкнуты (будет заменен автоматически)", inp + 1), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (Is_tzone_must_NC(inp) && !Is_inp_NC(inp))
            {
                MessageBox.Show(
                    String.Format("Вход {0} должен иметь входной сигнал - Нормально замкнуты (будет заменен автоматически)", inp + 1), Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            if (Is_tzone_must_ri(inp) && !Is_inp_belong_ri(inp))
            {
                string strAction="";
                if(inp<INP_EXT_START)
                {
                    strAction=String.Format("Вход {0} должен принадлежать Риэлта (будет исправлено автоматически при записи)", inp + 1);
                }
                else
                    strAction=String.Format("Вход {0} должен принадлежать Риэлта (будет исправлено автоматически при записи)", inp + 1);
                MessageBox.Show(strAction, Program.AppName,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return ret;
        }
        /// <summary>
        /// Checks every input, including those below INP_EXT_START, and stops at the first one that
        /// returns false.
        /// </summary>
        public static bool ZoneType()
        {
            for (int i = 0; i < NUMBER_INPUT; i++)
            {
                if (check_inp_zt_conflict(i) == false) return false;
            }
            return true;
        }
        /// <summary>
        /// Depends on Init having run fill_union. Running it again without a new Init keeps the
        /// unions built by the previous run.
        /// </summary>
        public static bool ZoneUnion()
        {
            if (check_inp_union_conflict() == false) return false;
            return true;
        }


    }
}
