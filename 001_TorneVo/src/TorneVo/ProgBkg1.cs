/*
 * Runs a firmware-programming sequence over a serial port as the DoWork handler of a
 * BackgroundWorker. ProgBkgWorker1 picks a chain of step methods by conn.typeDev and stops at the
 * first one that returns 0, leaving a status string in e.Result. Each step writes a command
 * through SerPort, then sleeps in short slices while polling conn.ans, which nothing in these
 * loops sets, so another thread must change it while they wait. The steps share state held in
 * conn: the firmware stream fs_prg, num_block, numbyte_in_packet, ans, msg and portusb_closed.
 * Progress is reported through ReportProgress, and cancellation is honoured by setting e.Cancel
 * and returning or breaking.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace TorneVo
{
	static class ProgBkg1
	{
		/// <summary>
		/// Callbacks used to push text out of the steps. They run on the worker thread, and the
		/// steps call them with no null check, so each must be assigned before any step that uses
		/// it runs.
		/// </summary>
		public delegate void updInfo(string s);
		public static updInfo UpdInfo;
		public delegate void updLabel(string s);
		public static updLabel UpdLabel;
		public delegate void updSBar(string s);
		public static updSBar UpdSBar;

		// Процедура "Старт связи" для dg2011
		public static int ProgStep1(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;
			// Each attempt sends one start byte and waits about 1 s (100 × 10 ms) for an answer;
			// the loop ends on the first answer, on cancellation, or after conn.TryCountConnect
			// attempts.
			for (int n = 1; n <= conn.TryCountConnect; n++)
			// количество повторов "Старт связи"
			{
				if (bw.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				conn.WaitAns(1);
				PortLog.PrgLog("U ", 0, 0);
				mas[0] = 0x55; //55h
				SerPort.WrPort(mas, 1, 1);
				for (i = 0; i < 100; i++)
				{
					Thread.Sleep(10);
					if (conn.ans != 0) break;
				}
				if (conn.ans != 0) break;
				// Progress is the attempt number times ten, so the third failed attempt reports
				// 30.
				bw.ReportProgress(n*10);
			}
			// The result comes only from conn.ans, so a cancelled run also returns 0 unless an
			// answer had already arrived.
			if (conn.ans != 0) return 1;
			else return 0;
		}

		// Процедура "Переключение на загрузчик" для dg2011
		public static int ProgStep2(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;

			conn.WaitAns(2);
			// The 2 s pause comes before the cancellation check, so a cancel requested during it
			// is still honoured before the command is sent.
			Thread.Sleep(2000);
			if (bw.CancellationPending)
			{
				e.Cancel = true;
				return 0;
			}

			// Cleared before the command is sent, so only text filled in during this answer is
			// logged below.
			conn.strDeviceFact = "";
			// проверить результат "Старт связи"
			PortLog.PrgLog("\r\nOK, P ", 0, 0);
			mas[0] = 0x50; //"P"
			SerPort.WrPort(mas, 1, 1);
			for (i = 0; i < 100; i++)
			{
				Thread.Sleep(10);
				if (conn.ans != 0) break;
			}
			if (conn.ans != 0)
			{
				// With conn.dg2010 set to 1, the port is reopened at 57600 after the answer and
				// given 2 s before the flash pages are sent.
				if (conn.dg2010== 1)
				{
					SerPort.CloseAndOpenPortWoInfo(57600);
					Thread.Sleep(2000);
				}
			
				PortLog.PrgLog("\r\nOK ", 0, 0);
				if (conn.strDeviceFact != "")
				{
					PortLog.PrgLog(conn.strDeviceFact, 0, 0);
				}
			}
			if (conn.ans != 0) return 1;
			else return 0;
		}

		// Процедура "Запись flash страниц" для dg2011 (ver3.0)
		public static int ProgStep3(object sender, DoWorkEventArgs e)
		{
			int i, n;
			// The buffer holds one page, so conn.numbyte_in_packet must not exceed 544.
			byte[] mas = new byte[544];
			BackgroundWorker bw = sender as BackgroundWorker;
			int ret = 0; //OK

			Thread.Sleep(2000);			
			if (bw.CancellationPending)
		     {
				PortLog.PrgLog("\r\nCanceled ", 0, 0);
				e.Cancel = true;
				return ret;
			}

	    for (n = 0; n < conn.num_block; n++)
		   //передача блоков
			{
				PortLog.PrgLog("\r\n"+n.ToString(), 0, 0);
				// Cleared before each page so that the wait below sees only the answer to this
				// page.
				conn.ans = 0;
				if (bw.CancellationPending)
				{
					PortLog.PrgLog("\r\nCanceled ", 0, 0);
					e.Cancel = true;
					break;
				}
				conn.WaitAns(3);
				// Pages are read by absolute position: with 256-byte pages, page 2 starts at byte
				// 512.
				conn.fs_prg.Position = n * conn.numbyte_in_packet;
				for (i = 0; i < conn.numbyte_in_packet; i++)
				{
			                        // ReadByte returns -1 past the end of the stream, and the cast
			                        // turns that into 0xFF, so a short final page is padded with
			                        // 0xFF.
			                        mas[i] =(byte) conn.fs_prg.ReadByte();
				    }
				SerPort.WrPort(mas, conn.numbyte_in_packet, 2, n); // Номер страницы  2, 4 Номер страницы - относительно 2 для стр. 0
				// Every page but the last waits up to 4 s (400 × 10 ms) for its answer.
				if (n < conn.num_block - 1)
				{
					for (i = 0; i < 400; i++)
					{
						Thread.Sleep(10);
						if (conn.ans != 0) break;
					}
				}
				else
				{
					// ret becomes 1 as soon as the last page is sent, so a missing answer to that
					// page still returns 1, while a missing answer to any earlier page returns 0.
					ret = 1;
					UpdLabel("Не выключайте устройство!");
					conn.msg = 0;
					// The last page gets up to 10 s (1000 × 10 ms).
					for (i = 0; i < 1000; i++)
					{
						Thread.Sleep(10);
						if (conn.ans != 0) break;
					}
				}
				if (conn.ans == 0)
				{ // нет ответа
					PortLog.PrgLog(" No answer ", 0, 0);
					break;
				}
				PortLog.PrgLog(" OK", 0, 0);
				bw.ReportProgress(n);
			}
			return ret;
		}

		// Процедура "Выход из загрузчика" для dg2011
		public static int ProgStep4(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = sender as BackgroundWorker;
      // Ожидаем перезапуска устройства
			int ret = 0;

			conn.WaitAns(5);

			// The counter starts at conn.num_block so progress continues from where the page count
			// stopped: with 100 blocks and waitcnt 50 it reports 100 to 149 over about 5 s.
			for (int i = conn.num_block; i < conn.num_block + conn.waitcnt; i++)
			{
				if (bw.CancellationPending)
				{
					e.Cancel = true;
					return 0;
				}
				if (conn.ans != 0)
				{
					if (classSet.LogViewProg != 0)
					{
						UpdInfo("\r\nInfo:reset");
					}

					ret = 1;//OK
					break;
				}
				Thread.Sleep(100);
				bw.ReportProgress(i);
			}
			return ret;
		}
	// Процедура "Проверка версии" для dg2011
		public static int ProgStep5(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas = new byte[544];

			// Waits up to 20 s (100 × 200 ms) for the device to answer after restarting; the
			// outcome of this wait is not checked.
			SerPort.CheckOpenPort();
			conn.WaitAns(5);

			// проверить результат
			for (i = 0; i < 100; i++)
			{
				Thread.Sleep(200);
				if (conn.ans != 0) break;
			}
			Thread.Sleep(200);
			//request version
			conn.WaitAns(4);
			mas[0] = 0x76; //"v"
			SerPort.WrPort(mas, 1, 0, 0 );
			Thread.Sleep(200);
            
			// The version request is sent twice, 200 ms apart, and whatever conn.strVers holds
			// afterwards is logged.
			conn.WaitAns(4);
			SerPort.WrPort(mas, 1, 0, 0);
			Thread.Sleep(200);
			PortLog.PrgLog("\r\nv: " + conn.strVers, 0, 0);
			// conn.ans is forced to 1 and the method always returns 1, so a missing version answer
			// never fails the run.
			conn.ans = 1;
			return 1;
		}

		// dg2011usb
		// Процедура "Запись flash страниц" для dg2011usb (ver2.x)
		public static int ProgStep3_usb(object sender, DoWorkEventArgs e)
		{
			int i, n;
			byte[] mas = new byte[544];
			BackgroundWorker bw = sender as BackgroundWorker;
			int ret = 0; //OK

			// Both flags are reset so that the last-page wait reacts only to port events that
			// happen during this run.
			conn.msg = 0;
			conn.portusb_closed = 0;
			Thread.Sleep(2000);
			if (bw.CancellationPending)
			{
				PortLog.PrgLog("\r\nCanceled ", 0, 0);
				e.Cancel = true;
				return ret;
			}

			for (n = 0; n < conn.num_block; n++)
			//передача блоков

			{
				PortLog.PrgLog("\r\n"+n.ToString(), 0, 0);
				conn.ans = 0;
				if (bw.CancellationPending)
				{
				PortLog.PrgLog("\r\nCanceled ", 0, 0);
				e.Cancel = true;
				break;
				}
				conn.WaitAns(3);
				conn.fs_prg.Position = n * conn.numbyte_in_packet;
				for (i = 0; i < conn.numbyte_in_packet; i++)
				{
			           mas[i] =(byte) conn.fs_prg.ReadByte();
				    }

				SerPort.WrPort(mas, conn.numbyte_in_packet, 2, n); // Номер страницы 2 & 12,, Номер страницы - относительно 2 для стр. 0
				if (n < conn.num_block - 1)
				{
					for (i = 0; i < 400; i++)
					{
						Thread.Sleep(10);
						if (conn.ans != 0) break;
					}
				}
				else
				{
					ret = 1;
					UpdLabel("Не выключайте устройство!");
					// On the last page the wait runs up to 10 s (100 × 100 ms) and also stops when
					// conn.msg reports the port closing (1) or reopening (2), without an answer;
					// conn.ans then stays 0, the loop logs No answer and breaks, but ret is
					// already 1.
					for (i = 0; i < 100; i++)
					{
						Thread.Sleep(100);
						if (conn.ans != 0) break;
						if (conn.msg == 1)
						{
							UpdInfo("\r\nInfo:port closed auto");
							conn.portusb_closed = 1;
							break;
						}
						if (conn.msg == 2)
						{
							UpdInfo("\r\nInfo:port reopen auto");
							break;
						}
					}
				}
				if (conn.ans == 0)
				{ // нет ответа
					PortLog.PrgLog(" No answer ", 0, 0);
					break;
				}
				PortLog.PrgLog(" ..OK", 0, 0);
				bw.ReportProgress(n);
			}

			// When the port neither closed nor reopened by itself, it is closed here except for
			// typeDev 5, so ProgStep4_usb can wait for it to come back.
			if (conn.portusb_closed == 0 && conn.msg != 2 && conn.typeDev != 5)
			{
				UpdInfo("\r\nInfo:port closed");
				SerPort.CloseComPortOnly();
				conn.portusb_closed = 1;
			}
			return  ret;
		}

		// Процедура "Выход из загрузчика" для dg2011usb
		public static int ProgStep4_usb(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = sender as BackgroundWorker;
      // Ожидаем перезапуска устройства
			int ret = 0;

			conn.ans = 0;
			// Ends with success only when conn.msg becomes 2; it then clears msg and
			// portusb_closed so a later run starts from a closed-port-free state.
			for (int i = conn.num_block; i < conn.num_block + conn.waitcnt; i++)
			{
				if (bw.CancellationPending)
				{
					e.Cancel = true;
					return 0;
				}

				if (conn.msg == 2)
				{
					UpdInfo("\r\nInfo:port opened");
					conn.msg = 0;
					conn.portusb_closed = 0;
					ret = 1;//OK
					break;
				}
				Thread.Sleep(100);
				bw.ReportProgress(i);
			}
			return ret;
		}

		// Процедура "Старт связи" для dg2014
		public static int ProgStep_1114_1(object sender, DoWorkEventArgs e)
		{
			int i, n;
			byte[] mas = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;
			// The start and boot commands are sent as the text strings "M\r" and "bootl\r",
			// converted to bytes by str.StrToByte, which supplies the length to send.
			string strtest = "M\r";
			for (n = 1; n <= conn.TryCountConnect; n++)
			// количество повторов "Старт связи"
			{
				if (bw.CancellationPending)
				  {
			    	e.Cancel = true;
				    break;
			    	}
				    conn.WaitAns(11);
				    PortLog.PrgLog("U ", 0, 0);
				    int len = str.StrToByte(ref mas, strtest);
					SerPort.WrPort(mas, len, 1);

				for (i = 0; i < 100; i++)
				{
					Thread.Sleep(10);
					if (conn.ans != 0) break;
				}
				if (conn.ans != 0) break;
				bw.ReportProgress(n*10);
			}
			if (conn.ans != 0) return 1;
			else return 0;
		}

		// Процедура "Переключение на загрузчик" для dg2014
		public static int ProgStep_1114_2(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;
			string strtest = "bootl\r";

			conn.WaitAns(12);
			Thread.Sleep(2000);
			if (bw.CancellationPending)
			  {
			    e.Cancel = true;
			    return 0;
			    }

			conn.strDeviceFact = "";
			// проверить результат "Старт связи"
			PortLog.PrgLog("\r\nOK, P ", 0, 0);
			int len = str.StrToByte(ref mas, strtest);
			SerPort.WrPort(mas, len, 1);
			for (i = 0; i < 100; i++)
			{
				Thread.Sleep(10);
				if (conn.ans != 0) break;
			}
			if (conn.ans != 0) return 1;
			else return 0;
		}

		// Процедура "Запись flash страниц" для dg2014 (ver3.0)
		public static int ProgStep_1114_3(object sender, DoWorkEventArgs e)
		{
			int i, n;
			byte[] mas = new byte[544];
			BackgroundWorker bw = sender as BackgroundWorker;
			int ret = 0; //OK
			//dg2014 xyglass
			conn.numbyte_in_packet = 131;
			conn.num_block = (int)conn.fs_prg.Length / conn.numbyte_in_packet;

			Thread.Sleep(2000);			
			if (bw.CancellationPending)
		     {
				PortLog.PrgLog("\r\nCanceled ", 0, 0);
				e.Cancel = true;
				return ret;
			}

			for (n = 0; n < conn.num_block; n++)
			//передача блоков
			{
				PortLog.PrgLog("\r\n"+n.ToString(), 0, 0);
				conn.ans = 0;
				if (bw.CancellationPending)
				{
					PortLog.PrgLog("\r\nCanceled ", 0, 0);
					e.Cancel = true;
					break;
				}
				conn.WaitAns(3);
				conn.fs_prg.Position = n * conn.numbyte_in_packet;
				for (i = 0; i < conn.numbyte_in_packet; i++)
				{
			                        mas[i] =(byte) conn.fs_prg.ReadByte();
				    }
				SerPort.WrPort(mas, conn.numbyte_in_packet, 2, n); // Номер страницы  2, 4 Номер страницы - относительно 2 для стр. 0
				if (n < conn.num_block - 1)
				{
					for (i = 0; i < 400; i++)
					{
						Thread.Sleep(10);
						if (conn.ans != 0) break;
					}
				}
				else
				{
					ret = 1;
					// The last block gets up to 10 s; as in ProgStep3, ret is already 1 at this
					// point.
					for (i = 0; i < 1000; i++)
					{
						Thread.Sleep(10);
						if (conn.ans != 0) break;
					}
				}
				if (conn.ans == 0)
				{ // нет ответа
					PortLog.PrgLog(" No answer ", 0, 0);
					break;
				}
				PortLog.PrgLog(" OK", 0, 0);
				bw.ReportProgress(n);
			}
			return ret;
		}

		// Процедура "Проверка версии" для dg2014
		public static int ProgStep_1114_5(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas = new byte[544];

			// Waits up to 10 s (50 × 200 ms) for the restart answer, again without checking the
			// outcome, then asks for the version once and always returns 1.
			conn.WaitAns(5);

			// проверить результат
			for (i = 0; i < 50; i++)
			{
				Thread.Sleep(200);
				if (conn.ans != 0) break;
			}
			//request version
			conn.WaitAns(4);
			Thread.Sleep(200);
			mas[0] = 118;
			SerPort.WrPort(mas, 1, 0, 0 );
			Thread.Sleep(200);
			PortLog.PrgLog("\r\nv: " + conn.strVers, 0, 0);
			conn.ans = 1;	
			return 1;
		}
		// Процедура " Erase memory" для stm_32
		public static int ProgStep_Stm_32(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas1 = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;
			int len;

			if (bw.CancellationPending)
			  {
			    e.Cancel = true;
		   	    return 0;
			    }

	        //RDP Read Out Protection
			conn.WaitAns(22);
			PortLog.PrgLog("3 ", 0, 0);

			len = 0;
		    // The command is one byte followed by the value of str.xor over the bytes before it,
		    // so two bytes are sent.
		    mas1[len++] = 146; // 0x92
   			mas1[len] = str.xor(mas1, len);
   			len = len + 1;
			UpdInfo("Erase RDP \r\n"); 
		   	SerPort.WrPort(mas1, len, 3);

			// Waits up to 50 s (500 × 100 ms), reporting the loop counter as progress.
			for (i = 0; i < 500; i++)
			{
				Thread.Sleep(100);
				if (conn.ans != 0) break;
				bw.ReportProgress(i);
			}

			// Any reply bytes held in conn.stm_buf are shown in hex whether or not the step
			// succeeded.
			if (conn.stm_len != 0)
			{
				string strtemp = "\r\n <- " + str.ByteToStrHex1(conn.stm_buf, conn.stm_len) + "\r\n";
				UpdInfo(strtemp);
			}

			// conn.ans 1 means success and 2 an error reply; 0 after the full wait falls through
			// to the final return 0.
			if (conn.ans == 1)
			{
				UpdInfo(" step 3.2 OK" + "\r\n");
				return 1;
			}
            else if (conn.ans == 2)
			{
				UpdInfo(" Error" + "\r\n");
				return 0;
			}
			return 0;
		}
		// Процедура "Flash erase full memory" для stm_32 chip
		public static int ProgStep_Stm_33(object sender, DoWorkEventArgs e)
		{
			int i;
			byte[] mas1 = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;
			int len;

			if (bw.CancellationPending)
			{
				e.Cancel = true;
				return 0;
			}

		    //Erase full flash
			conn.WaitAns(21);
			PortLog.PrgLog("3 ", 0, 0);

			len = 0;
   			mas1[len++] = 255;
			// With conn.stm_erase equal to 'D' the command carries a second 255 byte, making three
			// bytes with the check byte instead of two.
			if(conn.stm_erase == 'D') mas1[len++] = 255;
    			mas1[len] = str.xor(mas1, len);
    		len = len + 1;
			UpdInfo("Erase full \r\n"); 
		    SerPort.WrPort(mas1, len, 3);

			// Full erase can be slow, so the wait is up to 100 s (500 × 200 ms).
			for (i = 0; i < 500; i++)
			{
				Thread.Sleep(200);
				if (conn.ans != 0) break;
				bw.ReportProgress(i);
			}

			if (conn.stm_len != 0)
			{
				string strtemp = "\r\n <- " + str.ByteToStrHex1(conn.stm_buf, conn.stm_len) + "\r\n";
				UpdInfo(strtemp);
			}
			if (conn.ans == 1)
			{
				UpdInfo(" step 3.3 OK" + "\r\n");
				return 1;
			}
			else if (conn.ans == 2)
			{
				UpdInfo("fail, try erase blocks..." + "\r\n");
				return 0;
			}
			return 0;
			
		}

		//############   SWIM ##############
		public static int ProgStep_Swim_1(object sender, DoWorkEventArgs e, byte but)
		{
			int i, n;
			byte[] mas = new byte[10];
			BackgroundWorker bw = sender as BackgroundWorker;


			//круг попыток повторных начал
			conn.TryCountConnect = 4;
			for (n = 1; n <= conn.TryCountConnect; n++)
			{
				if (bw.CancellationPending)
				  {
			    	e.Cancel = true;
				    break;
				}

			    conn.WaitAns(21);
				PortLog.PrgLog("L ", 0, 0);
				mas[0] = but;
				SerPort.WrPort(mas, 1, 1);
				// Each attempt sends the byte passed in as but and waits about 1 s (10 × 100 ms).
				for (i = 0; i < 10; i++)
				{
					Thread.Sleep(100);
					if (conn.ans != 0) break;
				}
				if (conn.ans != 0) break;
				bw.ReportProgress(n);
			}
			if (conn.ans != 0) return 1;//ok...
			return 0;//fail
		}

		public static int ProgStep_Swim_4(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = sender as BackgroundWorker;
			int i, n;
			byte[] mas = new byte[1024];
			int len = 0;
			UpdSBar("Запись");
			for (n = 0; n < conn.num_block; n++)
			//передача блоков 	128
			{
				PortLog.PrgLog("\r\n"+n.ToString(), 0, 0);
				if (bw.CancellationPending)
				{
					PortLog.PrgLog("\r\nCanceled ", 0, 0);
					e.Cancel = true;
					break;
				}
		     	len = 0;
				
	            // Each frame is a 4-byte command header, a 4-byte big-endian target address and
	            // then one block of file data, so numbyte_in_packet must be at most 1016 to fit
	            // the 1024-byte buffer.
	            mas[len++] = 0;
				mas[len++] = 0;
				mas[len++] = 0;
                mas[len++] = 69;//0x45
				// The address is the block offset plus 0x8000: with 128-byte blocks, block 2 gives
				// 33024 (0x8100), sent as 00 00 81 00.
				int off = n * conn.numbyte_in_packet + 32768;//0x8000
				mas[len++] = (byte)((off >> 24) & 0xFF);
				mas[len++] = (byte)((off >> 16) & 0xFF);
				mas[len++] = (byte)((off >> 8) & 0xFF);
				mas[len++] = (byte)((off & 0xFF));
				conn.fs_prg.Position = n * conn.numbyte_in_packet;
				for (i = 0; i < conn.numbyte_in_packet; i++)
				{
			                        mas[len++] =(byte) conn.fs_prg.ReadByte();
				    }
				conn.WaitAns(21);
				SerPort.WrPort(mas, len, 0, n);			
				for (i = 0; i < 100; i++)
				{
					if (conn.ans != 0) break;
					Thread.Sleep(100);
				}
				// Only conn.ans equal to 1 continues; 2 is reported as an error reply and 0 after
				// about 10 s as no answer, and either ends the loop with a return of 0.
				if (conn.ans != 1)
				{
					if (conn.ans == 2) UpdInfo(" Rec: 0x1F, Error" + "\r\n");//0x1F
		            else UpdInfo("no ans" + "\r\n");
						break;
				    }
			    bw.ReportProgress(n);
			}
	        if (conn.ans == 1)
						return 1;//OK
					else
						return 0;//fail
}

		public static int ProgStep_Swim_5(object sender, DoWorkEventArgs e)
		{
			int i, n;
			byte[] mas = new byte[1024];
			BackgroundWorker bw = sender as BackgroundWorker;
			int len = 0;
			UpdSBar("Запись");
			// Writes exactly one block, at address 0x8000, with every data byte set to 0xFF
			// instead of file data.
			for (n = 0; n <1; n++)
			//передача блоков 	128
			{
				PortLog.PrgLog("\r\n"+n.ToString(), 0, 0);
				if (bw.CancellationPending)
				{
					PortLog.PrgLog("\r\nCanceled ", 0, 0);
					e.Cancel = true;
					break;
				}
		     	len = 0;
				// zero page - not zero data....
	            mas[len++] = 0;
				mas[len++] = 0;
				mas[len++] = 0;
                mas[len++] = 70;//0x46
								int off = n * conn.numbyte_in_packet + 32768;//0x8000
				mas[len++] = (byte)((off >> 24) & 0xFF);
				mas[len++] = (byte)((off >> 16) & 0xFF);
				mas[len++] = (byte)((off >> 8) & 0xFF);
				mas[len++] = (byte)((off & 0xFF));
				for (i = 0; i < conn.numbyte_in_packet; i++)
				{
 				    mas[len++] =0xFF;
				}
				conn.WaitAns(21);
				SerPort.WrPort(mas, len, 0, n);			
				for (i = 0; i < 100; i++)
				{
					if (conn.ans != 0) break;
					Thread.Sleep(100);
				}
				// An answer of 1 logs OK; the second check then passes and the loop ends after its
				// single pass.
				if (conn.ans == 1) 
					UpdInfo("OK" + "\r\n");
				else if (conn.ans == 2)
				{
					UpdInfo(" Rec: 0x1F, Error" + "\r\n");//0x1F
					break;
				}
				if (conn.ans != 1)
				{
					UpdInfo("no ans" + "\r\n");
					break;
				}

			}
	        if (conn.ans == 1)
						return 1;//OK
					else
						return 0;//fail
}

        // Процедура " #### xgl_pic #### Запись" для xgl pic2
		public static int ProgStep_Pic_1(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bw = sender as BackgroundWorker;
			int i, n;
			byte[] mas = new byte[1280];
			int len = 0;
			UpdSBar("Запись");

			for (n = 0; n < conn.num_block; n++)
			{
				PortLog.PrgLog("\r\n"+n.ToString(), 0, 0);
				if (bw.CancellationPending)
				{
					PortLog.PrgLog("\r\nCanceled ", 0, 0);
					e.Cancel = true;
					break;
				}
		     	len = 0;
				
	            mas[len++] =  112;
				mas[len++] = 105;
				mas[len++] = 99;
                // The fourth header byte carries the block number offset by 49, so block 0 is sent
                // as 49 and block 1 as 50; the 1280-byte buffer allows blocks of up to 1276 bytes.
                mas[len++] = (byte)(n + 49);

				conn.fs_prg.Position = n * conn.numbyte_in_packet;
 		        for (i = 0; i < conn.numbyte_in_packet; i++)
				{
			      mas[len++] = (byte)conn.fs_prg.ReadByte();
			      }
				conn.WaitAns(3);
				SerPort.WrPort(mas, len, 0, n);			
				for (i = 0; i < 100; i++)
				{
					if (conn.ans != 0) break;
					Thread.Sleep(100);
				}
				if (conn.ans != 1)
				{
		            UpdInfo("no ans" + "\r\n");
						break;
				}
			    bw.ReportProgress(n);
			}
	        if (conn.ans == 1)
						return 1;//OK
					else
						return 0;//fail
}

public static void ProgBkgWorker1(object sender, DoWorkEventArgs e)
{
			PortLog.PrgLog("\r\nStart connecting...", 0, 0);
			// Step methods run strictly in order, because each later one assumes the device
			// already answered the earlier command; any 0 return leaves the failure text in
			// e.Result and skips the rest.
			switch (conn.typeDev)
			{
				case 4: // dg2014
					{
						if (ProgStep_1114_1(sender, e) == 0)
						{
							e.Result = (object)"Нет связи";
							return;
						}
						if (ProgStep_1114_2(sender, e) == 0)
						{
							e.Result = (object)"Error";
							return;
						}
						if (ProgStep_1114_3(sender, e) == 0)
						{
							e.Result = (object)"Error";
							return;
						}
						if (ProgStep_1114_5(sender, e) == 0)
						{
							e.Result = (object)"Error";
							return;
						}
					}
					break;
				// This case, and the default branch when conn.fileTsk is 1, run no step at all and
				// fall through to the final OK result.
				case 6: // stm32F0
					break;
				case 7: // swim
					{
						// The connect step is run twice with two different command bytes, and both
						// must be answered before any data is written.
						if (ProgStep_Swim_1(sender, e, 76) == 0) // "L"
						{
							e.Result = (object)"Нет связи";
							return;
						}

						if (ProgStep_Swim_1(sender, e, 80) == 0) // "P"
						{
							e.Result = (object)"Нет связи";
							return;
						}

						if (ProgStep_Swim_4(sender, e) == 0)
						{
							e.Result = (object)"Нет связи";
							return;
						}
						
						if (ProgStep_Swim_5(sender, e) == 0)
						{
							e.Result = (object)"Нет связи";
							return;
						}
	                }
					break;
				case 9: // xgl pic
					{
						if (ProgStep_Pic_1(sender, e) == 0)
						{
							e.Result = (object)"Нет связи";
							return;
						}
					}
					break;

				default:
		        if(conn.fileTsk == 1) break;
					if (ProgStep1(sender, e) == 0)
					{
						e.Result = (object)"Нет связи";
						return;
					}
					if (ProgStep2(sender, e) == 0)
					{
						e.Result = (object)"Error";
						return;
					}

// Only the PROG and DGTEST builds check the device against the file before pages are written.
if(const_app.typeSoft == const_app.Tsoft.PROG || const_app.typeSoft == const_app.Tsoft.DGTEST)
	{
if(CheckDevice.CheckDevAndFile() == 0)
{
      e.Result = (object)"Error";
      return;
}
}
					// conn.port_usb chooses between the USB and plain serial variants of the write
					// and restart steps, and the same choice must be made for both so the
					// port-closing handshake matches.
					if (conn.port_usb != 0)
					{
						if (ProgStep3_usb(sender, e) == 0)
						{
							e.Result = (object)"Error";
							return;
						}
					}
					else if (ProgStep3(sender, e) == 0)
					{
						e.Result = (object)"Error";
						return;
					}

					if (conn.port_usb != 0)
					{
						if (ProgStep4_usb(sender, e) == 0)
						{
							e.Result = (object)"Error";
							return;
						}
					}
					else if (ProgStep4(sender, e) == 0)
					{
						e.Result = (object)"Error";
						return;
					}
					// The version check's return value is ignored, which matches ProgStep5 always
					// returning 1.
					ProgStep5(sender, e);
					break;
			}

			// Reached after every branch that does not return early, including those that ran no
			// step.
			e.Result = (object)"OK";
		}
	}
}
