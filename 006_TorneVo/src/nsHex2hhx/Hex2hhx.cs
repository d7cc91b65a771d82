/*
 * Converts an Intel HEX firmware image into a flat binary, then packs that binary into an encoded
 * record file for download. hex2bin parses the HEX records into an image whose gaps are filled
 * with 0xFF and which is padded to a multiple of 512 bytes. Along the way it builds a 14-byte
 * device tag in buf_device from the input file name. bin2hhx or bin2hhx_1114 then reads the binary
 * back in fixed blocks, XOR-encodes each block with conv, and appends addresses, command words and
 * checksums before writing trailer records. bin2hhx copies buf_device into its last record for any
 * dev other than 1-4, so hex2bin must run first on the same instance.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace nsHex2hhx
{
	public class Hex2hhx
	{
		/// <summary>
		/// Pairs of 32-bit command words: a start word is stamped on each data record and an end
		/// word on the final record, low byte first.
		/// </summary>
		enum Cmd: int
		{
			WF_1114 = 0x11141212,
			END_1114= 0x11141223,
			WF_2150 = 0x17681212,
			END_2150= 0x17681223,
			WF_8704 = 0x17681870,
			END_8704= 0x17681804,
			WF_2010 = 0x17681901,
			END_2010= 0x17681902,
			WF_0203 = 0x17681203,
			END_0203= 0x17681235,
			WF_1237 = 0x10081237,
			END_1237= 0x10081238,
			WF_F103 = 0x10311220,
			END_F103= 0x10311221,
			WF_F207 = 0x20711220,
			WF_F207I= 0x20711222,
			END_F207 = 0x20711221,
            WF_2023 = 0x17880100,
            END_2023 = 0x17880200
		};

		/// <summary>
		/// 1024 bytes fits a 512-byte block and the longest HEX record, whose 255 data bytes take
		/// 521 characters.
		/// </summary>
		public byte[] buf_in = new byte[1024];
		public byte[] buf_out = new byte[1024];
		/// <summary>
		/// Slots 0-11 get the file-name characters before 'v', padded with spaces, and slots 12-13
		/// get two voltage characters.
		/// </summary>
		public byte[] buf_device = new byte[32];

		public char[] ch_device = new char[512];
		/// <summary>
		/// Count of leading bytes of the binary that are skipped when dev is 4.
		/// </summary>
		public int OFFSET_2023 = 0x8000;
		/// <summary>
		/// 1 means a character outside 0-9/A-F, 3 means a line without ':', and 0x10 is added when
		/// the bad digit was in data. These methods set err but never reset it.
		/// </summary>
		public int err;
		public FileStream fs_src;

		public Hex2hhx()
		{
		}

		/// <summary>
		/// Parses two uppercase hex digits; for example '1','A' gives 0x1A = 26. Lowercase or other
		/// characters set err, and because err stays set, this call and every later one return 0.
		/// </summary>
		private int str2hex(byte b1, byte b2)
		{
			int hex = 0;
			int hex1 = 0;

			byte b;

			b = (byte)b1;

			if (b >= '0' && b <= '9')
				hex1 = b - 48;
			else if (b >= 'A' && b <= 'F')
				hex1 = b - 65 + 10;
			else
				err = 1;

			hex = hex1;
			hex = hex << 4;

			b = (byte)b2;

			if (b >= '0' && b <= '9')
				hex1 = b - 48;
			else if (b >= 'A' && b <= 'F')
				hex1 = b - 65 + 10;
			else
				err = 1;

			hex = hex + hex1;

			if (err == 1)
				hex = 0;

			return hex;
		}

		/// <summary>
		/// Uses the same digit rules for four digits, shifting in 4 bits per digit; "0100" gives
		/// 256.
		/// </summary>
		private int get_addr(byte b1, byte b2, byte b3, byte b4)
		{
			int hex = 0;
			int hex1 = 0;

			byte b;

			b = (byte)b1;
			if (b >= '0' && b <= '9')
				hex1 = b - 48;
			else if (b >= 'A' && b <= 'F')
				hex1 = b - 65 + 10;
			else
				err = 1;

			hex = hex1;
			hex = hex << 4;

			b = (byte)b2;
			if (b >= '0' && b <= '9')
				hex1 = b - 48;
			else if (b >= 'A' && b <= 'F')
				hex1 = b - 65 + 10;
			else
				err = 1;

			hex = hex + hex1;
			hex = hex << 4;

			b = (byte)b3;
			if (b >= '0' && b <= '9')
				hex1 = b - 48;
			else if (b >= 'A' && b <= 'F')
				hex1 = b - 65 + 10;
			else
				err = 1;

			hex = hex + hex1;
			hex = hex << 4;

			b = (byte)b4;
			if (b >= '0' && b <= '9')
				hex1 = b - 48;
			else if (b >= 'A' && b <= 'F')
				hex1 = b - 65 + 10;
			else
				err = 1;

			hex = hex + hex1;

			if (err == 1)
				hex = 0;

			return hex;
		}

		/// <summary>
		/// XORs a byte with a key chosen by its position 0-15 in a 16-byte group. Applying it again
		/// at the same position restores the byte.
		/// </summary>
		private byte conv(byte src, int i)
		{
			byte des;

			if (i == 0)
				des = (byte)(src ^ 0x0B);
			else if (i == 1)
				des = (byte)(src ^ 0x22);
			else if (i == 2)
				des = (byte)(src ^ 0x05);
			else if (i == 3)
				des = (byte)(src ^ 0xe8);
			else if (i == 4)
				des = (byte)(src ^ 0x73);
			else if (i == 5)
				des = (byte)(src ^ 0x55);
			else if (i == 6)
				des = (byte)(src ^ 0x4c);
			else if (i == 7)
				des = (byte)(src ^ 0x2a);
			else if (i == 8)
				des = (byte)(src ^ 0x15);
			else if (i == 9)
				des = (byte)(src ^ 0x5a);
			else if (i == 10)
				des = (byte)(src ^ 0x92);
			else if (i == 11)
				des = (byte)(src ^ 0x4C);
			else if (i == 12)
				des = (byte)(src ^ 0x86);
			else if (i == 13)
				des = (byte)(src ^ 0x47);
			else if (i == 14)
				des = (byte)(src ^ 0x53);
			else
				des = (byte)(src ^ 0x2d);

			return des;
		}

		/// <summary>
		/// Sums quarter n of buf_out (n = 3 covers bytes 384-511), wrapping mod 256.
		/// </summary>
		public byte get_sum(int n)
		{
			int i;
			byte sum = 0;

			for (i = 0; i < 128; i++)
			{
				sum += buf_out[n * 128 + i];
			}

			return sum;
		}

		public byte get_sum(byte[] b, int ind_start, int len)
		{
			int i;
			byte sum = 0;

			for (i = ind_start; i < ind_start + len; i++)
			{
				sum += b[i];
			}

			return sum;
		}

		/// <summary>
		/// Returns the padded image length, or 0 when the source won't open, is empty or fails to
		/// parse. The output file is created before the source is opened.
		/// </summary>
		public int hex2bin(String nfile, String nbin)
		{

			FileStream fs = new FileStream(nbin, FileMode.Create, FileAccess.Write);

			long file_size = 0;
			int offset = 0;
			int s;
			int j;

			int l = 0;

			int ind_end = 0;

			int data_start = 0;

			try
			{
				fs_src = new FileStream(nfile, FileMode.Open, FileAccess.Read);
			}
			catch (Exception e1)
			{
				MessageBox.Show(e1.Message);
				fs.Close();
				return 0;
			}
			try
			{

			String fname;
			int idx = nfile.LastIndexOf('\\') + 1;
			fname = nfile.Substring(idx);
			ch_device = fname.ToCharArray();

			int tt = ch_device.Length;

			int vin = 0, vout = 0;

			// For "ABC_v3.hex", 'A','B','C' fill slots 0-2 and the underscore advances vout
			// without writing, so slot 3 keeps its old value. The loop stops at 'v' with j = vout
			// = 4.
			for (j = 0; j < tt; j++)
				if (ch_device[j] == '_')
				{
					vout++;
				}
				else if (ch_device[j] == 'v')
				{
					vin = 1;
					break;
				}
				else
				{
					vout++;
					if (j < buf_device.Length)
						buf_device[(int)j] = (byte)ch_device[j];
				}

			// Fills the slots from the stop position through 11 with spaces; nothing is padded if
			// the stop is at 12 or later.
			for (; j < 12; j++)
				buf_device[j] = 0x20;

			if (vin != 0)
			{

				// For "ABC_v3.hex" the character after '3' is '.', so slots 12-13 become "03". For
				// "ABC_v18.hex" they are copied as "18".
				switch (ch_device[vout + 2])
				{
					case '.': /* 1v */
					case '_':

						buf_device[12] = 0x30;
						buf_device[13] = (byte)ch_device[vout + 1];
						break;
					default:  /* 1.8v */
						for (j = 0; j < 2; j++)
							buf_device[j + 12] = (byte)ch_device[vout + 1 + j];
						break;

				}
			}


			file_size = fs_src.Length;
			if (file_size == 0)
			{
				// The finally block still closes both streams on this return.
				return 0;
			}
			while (data_start < file_size)
			{
				fs_src.Position = data_start;
				for (j = 0; j < 3; j++)
					buf_in[j] = (byte)fs_src.ReadByte();

				if (buf_in[0] != ':')
				{
					err = 3;
					break;
				}
				// A zero data count stops parsing before the record type is even checked.
				s = str2hex(buf_in[1], buf_in[2]);
				if (s == 0)
					break;

				// After ':' a record holds 2 count + 4 address + 2 type + 2s data + 2 checksum
				// characters, so its last index is 2s + 10.
				for (j = 3; j < s * 2 + 11; j++)
					buf_in[j] = (byte)fs_src.ReadByte();
				if (fs_src.ReadByte() == '\n') data_start--; // строка кончается одним LF, а не CR LF

				bool ck=false;
				// Only the second type digit is checked. Type 1 ends the loop, 4 sets address bits
				// 16-31, 2 sets a segment base shifted left by 4, 0 marks data, and any other type
				// is skipped.
				if (buf_in[8]=='1')
						break;
				else if (buf_in[8] == '4')
				{
					offset = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 16;
				}
				else if (buf_in[8] == '2')
				{
					offset = get_addr(buf_in[9], buf_in[10], buf_in[11], buf_in[12]) << 4;
				}
				else if (buf_in[8] == '0')
					ck = true;


				if (!ck)
				{
					// 13 = the 11 fixed characters plus a two-byte CR LF.
					data_start = data_start + s * 2 + 13;
					continue;
				}

				l = offset + get_addr(buf_in[3], buf_in[4], buf_in[5], buf_in[6]);

				// Addresses at or above 0x8000000 are rebased, so base 0x0800 with address 0x0100
				// lands at offset 0x100.
				if (l >= (8 * 1024 * 1024 * 16))
					l = l - (8 * 1024 * 1024 * 16);

				// Record checksum digits are read but never verified.
				for (j = 0; j < s; j++)
					buf_out[j] = (byte)str2hex(buf_in[j * 2 + 9], buf_in[j * 2 + 10]);

				if (err != 0)
				{
					err += 0x10;   // conversion error
					break;
				}

				// ind_end is one past the highest byte written. A forward jump fills the gap with
				// 0xFF, while a lower address overwrites in place.
				fs.Position = ind_end;
				while (ind_end < l)			// hex address 间隔处理
				{
					fs.WriteByte(0xff);
					ind_end++;
				}
				fs.Position = l;
				for (j = 0; j < s; j++)
					fs.WriteByte(buf_out[j]);

				ind_end = Math.Max(ind_end, l + s);
				data_start = data_start + s * 2 + 13;
			}

			if (err != 0)
			{
				// The file keeps the bytes already written, but the returned length is 0.
				ind_end = 0;
			}
			else
			{
				fs.Position = ind_end;
				// For example, 1000 bytes are padded to 1024.
				while (ind_end % 512 != 0)
				{
					fs.WriteByte(0xff);
					ind_end++;
				}
			}
			}
			finally
			{
				fs_src.Close();
				fs.Close();
			}

			return ind_end;
		}

		/// <summary>
		/// Writes one 524-byte record (512 encoded bytes plus a 12-byte trailer) per block that
		/// isn't all 0xFF, then a final record. Only whole 512-byte blocks are read.
		/// </summary>
		public int bin2hhx(String nfile, String fbin, int dev)
		{
			FileStream fs = new FileStream(fbin, FileMode.Open, FileAccess.Read);
			FileStream fdst = null;
			try
			{
			fdst = new FileStream(nfile, FileMode.Create, FileAccess.Write);
			long fsize;
			int ff, i, j;
			int s_idx = 0;
			int data_idx = 0;
			int pnum;

			int size;

			int count = 512;

			int bNull;
		

				int hex;
				int hex_full = 0;
				int bin_off = 0;

			// Any dev outside 0-4 uses the F207 words and numbers record addresses from 0x8000000.
			switch (dev)
			{
				case 0 :
				hex = (int)Cmd.WF_8704;
				break;
				case 3 :
				hex = (int)Cmd.WF_2010;
				break;
                case 4:
                hex = (int)Cmd.WF_2023;
				break;
				case 2 :
				hex = (int)Cmd.WF_0203;
				break;
				case 1 :
				hex = (int)Cmd.WF_0203;
				break;
				default :
				hex = (int)Cmd.WF_F207;
				hex_full = (int)Cmd.WF_F207I;
				data_idx=0x8000000;		// BIN 나누기 시작 번지
				break ;
			}

			fsize = fs.Length;
			if (dev == 4)
				fsize -= OFFSET_2023;

			// Only pnum is capped below, so for dev 6 size keeps the full block count for the
			// extra loop.
			pnum = (int)(fsize / 512);
			size = (int)(fsize / count);

			if (dev == 0 && pnum > 768)
				pnum = 768;
			if (dev == 6 && pnum > 1024)
				pnum = 1024;


			for (ff = 0; ff < pnum; ff++)
			{
                if (dev == 4)
                    fs.Position = ff * 512 + OFFSET_2023;
                else
				fs.Position = ff * 512;

				for (i = 0; i < count; i++)
					buf_in[i] = (byte)fs.ReadByte();

				// Only a block that is all 0xFF gets no record. Records stay contiguous because
				// bin_off advances only on writes.
				bNull = 1;
				for (i = 0; i < count; i++)
					if (buf_in[i] != 0xff)
					{
						bNull = 0;
						break;
					}
				if (bNull == 0)
					for (i = 0; i < count; i++)
						if (buf_in[i] != 0x00)
						{
							bNull = 0;
							break;
						}

				if (bNull != 1)
				{
					for (i = 0; i < count / 16; i++)
					{
						for (j = 0; j < 16; j++)
							buf_out[i * 16 + j] = conv(buf_in[i * 16 + j], j);
					}
					// For example, ff = 3 with base 0x8000000 gives 0x8000600, written as 00 06 00
					// 08.
					s_idx = ff * count + data_idx;
					buf_out[count] = (byte)(s_idx & 0x000000ff);
					buf_out[count + 1] = (byte)((s_idx >> 8) & 0x000000ff);
					buf_out[count + 2] = (byte)((s_idx >> 16) & 0x000000ff);
					buf_out[count + 3] = (byte)((s_idx >> 24) & 0x000000ff);
					buf_out[count + 4] = (byte)(hex & 0x000000ff);
					buf_out[count + 5] = (byte)((hex >> 8) & 0x000000ff);
					buf_out[count + 6] = (byte)((hex >> 16) & 0x000000ff);
					buf_out[count + 7] = (byte)((hex >> 24) & 0x000000ff);
					// One checksum per 128-byte quarter of the encoded block.
					buf_out[count + 8] = get_sum(0);
					buf_out[count + 9] = get_sum(1);
					buf_out[count + 10] = get_sum(2);
					buf_out[count + 11] = get_sum(3);

					fdst.Position = bin_off;
					for (i = 0; i < count + 12; i++)
						fdst.WriteByte(buf_out[i]);

					bin_off = bin_off + count + 12;

				}
			}


			// Blocks past the 1024 cap are written unencoded, including ones that are all 0xFF,
			// under the WF_F207I word.
			if (dev == 6 && conn.f8500full != 0) // F8500 full download
			{
				for (ff = pnum; ff < size; ff++)
				{
					fs.Position = ff * 512;

					for (i = 0; i < count; i++)
					{
						buf_in[i] = (byte)fs.ReadByte();
						buf_out[i] = buf_in[i];
					}

					s_idx = ff * count + data_idx;
					buf_out[count] = (byte)(s_idx & 0x000000ff);
					buf_out[count + 1] = (byte)((s_idx >> 8) & 0x000000ff);
					buf_out[count + 2] = (byte)((s_idx >> 16) & 0x000000ff);
					buf_out[count + 3] = (byte)((s_idx >> 24) & 0x000000ff);
					buf_out[count + 4] = (byte)(hex_full & 0x000000ff);
					buf_out[count + 5] = (byte)((hex_full >> 8) & 0x000000ff);
					buf_out[count + 6] = (byte)((hex_full >> 16) & 0x000000ff);
					buf_out[count + 7] = (byte)((hex_full >> 24) & 0x000000ff);
					buf_out[count + 8] = get_sum(0);
					buf_out[count + 9] = get_sum(1);
					buf_out[count + 10] = get_sum(2);
					buf_out[count + 11] = get_sum(3);

					fdst.Position = bin_off;
					for (i = 0; i < count + 12; i++)
						fdst.WriteByte(buf_out[i]);

					bin_off = bin_off + count + 12;
				}
			}


			switch (dev)
			{
				case 0 :
				hex = (int)Cmd.END_8704;
				break;
				case 3 :
				hex = (int)Cmd.END_2010;
				break;
                case 4:
                hex = (int)Cmd.END_2023;
				break;
				case 2 :
				hex = (int)Cmd.END_0203;
				break;
				case 1 :
				hex = (int)Cmd.END_0203;
				break;
				default :
				hex = (int)Cmd.END_F207;
				break ;
			}

			// ff now holds the number of blocks scanned rather than an address. The checksums
			// cover whatever the last record left in buf_out.
			buf_out[count] = (byte)(ff & 0x000000ff);
			buf_out[count + 1] = (byte)((ff >> 8) & 0x000000ff);
			buf_out[count + 2] = (byte)((ff >> 16) & 0x000000ff);
			buf_out[count + 3] = (byte)((ff >> 24) & 0x000000ff);
			buf_out[count + 4] = (byte)(hex & 0x000000ff);
			buf_out[count + 5] = (byte)((hex >> 8) & 0x000000ff);
			buf_out[count + 6] = (byte)((hex >> 16) & 0x000000ff);
			buf_out[count + 7] = (byte)((hex >> 24) & 0x000000ff);
			buf_out[count + 8] = get_sum(0);
			buf_out[count + 9] = get_sum(1);
			buf_out[count + 10] = get_sum(2);
			buf_out[count + 11] = get_sum(3);

			buf_out[count + 12] = 0x00;
			// The final record is 526 bytes for dev 1-4 and 540 otherwise.
			int last = count + 14;

			switch (dev)
			{
				case 3 :
				buf_out[count + 13] = 0xa7;
				break;
                case 4:
                buf_out[count + 13] = 0xa8;
				break;
				case 2 :
				buf_out[count + 13] = 0x91;
				break;
				case 1 :
				buf_out[count + 13] = 0x93;
				break;
				default :
				// The 14 tag bytes overwrite the zero just stored at count + 12.
				for (ff = 0; ff < 14; ff++)
					buf_out[count + 12 + ff] = buf_device[ff];

				buf_out[count + 26] = 0x00;
				buf_out[count + 27] = 0x96;
				last = count + 28;
				break ;
			}

			fdst.Position = bin_off;
			for (i = 0; i < last; i++)
				fdst.WriteByte(buf_out[i]);


			// Returns the start of the final record, not the file length; with no data records
			// this is 0.
			return bin_off;
			}
			finally
			{
				fs.Close();
				if (fdst != null) fdst.Close();
			}

		}

		/// <summary>
		/// Each block of 128 bytes that isn't all 0xFF becomes a 131-byte record: 0x02, the block
		/// number, 128 encoded bytes and their sum. Three trailer records follow, and the method
		/// returns the offset of the last one.
		/// </summary>
		public int bin2hhx_1114(String nfile, String fbin, int dev)
		{
			FileStream fs = new FileStream(fbin, FileMode.Open, FileAccess.Read);
			FileStream fdst = null;
			try
			{
			fdst = new FileStream(nfile, FileMode.Create, FileAccess.Write);
			long fsize;
			int pnum;
			int bin_off = 0;
			int ff, i, j;
			int data_idx = 0;

			int count = 128;
			int lenn = 131;

			fsize = fs.Length;
			if (dev == 4)
				fsize -= OFFSET_2023;
			
			pnum = (int)(fsize / count);

			// dev 5 always scans 224 blocks. Blocks past the end of the file read as 0xFF, since
			// ReadByte returns -1, so they are skipped.
			if (dev == 0)
			{  if(pnum>768)
					pnum=768;
				
        	}
			else if (dev == 6)
			{	
				if(pnum>1024)
					pnum=1024;
			}
			else if (dev== 5)	// 1237
				pnum=224;  
						
			for (ff = 0; ff < pnum; ff++)
			{
				fs.Position = ff * count + (dev == 4 ? OFFSET_2023 : 0);

				for (i = 0; i < count; i++)
					buf_in[i] = (byte)fs.ReadByte();

				int bNull = 1;
				for (i = 0; i < count; i++)
					if (buf_in[i] != 0xff)
					{
						bNull = 0;
						break;
					}
				if (bNull == 0)
					for (i = 0; i < count; i++)
						if (buf_in[i] != 0x00)
						{
							bNull = 0;
							break;
						}

				if (bNull != 1)
				{
					buf_out[0] = 0x02;
					// Only the low 8 bits are kept, so block 300 is written as 44.
					buf_out[1] = (byte)ff;

					for (i = 0; i < (count / 16); i++)
						for (j = 0; j < 16; j++)
							buf_out[i * 16 + j + 2] = conv(buf_in[i * 16 + j], j);

					buf_out[lenn - 1] = get_sum(buf_out, 2, 128);

					// bin_off counts the records written, so skipped blocks leave no holes.
					data_idx = bin_off++ * lenn;
					fdst.Position = data_idx;
					for (i = 0; i < lenn; i++)
						fdst.WriteByte(buf_out[i]);

				}
			}

			// The block-count byte also wraps at 256.
			buf_out[0] = 0x35;
			buf_out[1] = (byte)ff;
			for (i = 0; i < count; i++)
				buf_out[i + 2] = 0x00;

			buf_out[lenn - 1] = get_sum(buf_out, 2, 128);

			data_idx = bin_off++ * lenn;
			fdst.Position = data_idx;
			for (i = 0; i < lenn; i++)
				fdst.WriteByte(buf_out[i]);


			buf_out[0] = 0xf0;
			buf_out[1] = 0x00;
			for (i = 0; i < count; i++)
				buf_out[i + 2] = 0x00;

			buf_out[lenn - 1] = get_sum(buf_out, 2, 128);

			data_idx = bin_off++ * lenn;
			fdst.Position = data_idx;
			for (i = 0; i < lenn; i++)
				fdst.WriteByte(buf_out[i]);

			// With 224 data records, the trailers start at 29344 and 29475 and this one at 29606,
			// which is the returned value.
			buf_out[0] = 0x00;
			buf_out[1] = 0x21;

			data_idx = bin_off++ * lenn;
			fdst.Position = data_idx;
			for (i = 0; i < 2; i++)
				fdst.WriteByte(buf_out[i]);


			return data_idx;
			}
			finally
			{
				fs.Close();
				if (fdst != null) fdst.Close();
			}

		}

	}
}
