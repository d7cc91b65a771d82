/*
 * Runs the radio operations as BackgroundWorker jobs over the serial link, with RfRec matching the
 * answers. ProgBkgWorker1 picks a step by RadioDeviceState.cmd. Each step fills
 * Connection.str_prog, arms RfRec with WaitAns, sends bytes through SerPort.WrPort and polls
 * RfRec.Answer every 100 ms. The add, delete, delete-all and network steps run three phases:
 * resend the command until the receiver acknowledges it, wait without sending for the final ok or
 * error answer, then send Connection.str_prog_r until a full state block arrives in
 * RadioDeviceState.bufcopy. A step returns 1 only when its last phase got an answer.
 */
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;


namespace TorneVo
{
	static class RadioProgramWorker
	{

		/// <summary>
		/// Reset to 0 at the start of each step. ProgAdd, ProgDel and ProgProt set it to 2 when
		/// their second phase ends with RfRec.Answer equal to 2.
		/// </summary>
		static public int RecError;

		/// <summary>
		/// Connects by sending Connection.str_prog_r up to 10 times with RfRec at stage 1, which
		/// waits for a full state block. It returns 1 once the block arrives and 0 otherwise.
		/// </summary>
		static public int ProgStep1(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker Helper = sender as BackgroundWorker;
			int i;
			byte[] tx_buf = new byte[64];
			int tlen;
			// Number of send tries. Progress advances by 100/10 = 10 for each try without an
			// answer.
			int wc_tr = 10;

			RecError = 0;
			Connection.str_prog = "RFA:1";
			Connection.TryCountConnect = 10;

			RadioProgramWorker.EvHUpdLabel("Установка связи");

			// Arms RfRec before the loop. Each try below arms it again, so a partial frame from an
			// earlier try is discarded.
			RfRec.WaitAns(1);
			for (int ii = 1; ii <= wc_tr; ii++)
			{
				// On cancel, e.Cancel is set and the loop ends. With no answer yet, the step then
				// returns 0.
				if (Helper.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				RfRec.WaitAns(1);
				PortLog.PrgLog("T ", 0, 0);
				tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog_r);
				SerPort.WrPort(tx_buf, tlen, 1, 0);
				// Polls up to 10 times at 100 ms, so each try waits about one second for an answer
				// before resending.
				for (i = 0; i < 10; i++)
				{
					System.Threading.Thread.Sleep(100);
					if (RfRec.Answer != 0)
					{
						break;
					}
				}
				if (RfRec.Answer != 0) break;
				Helper.ReportProgress(ii * (100 / wc_tr));

			}
			if (RfRec.Answer != 0) return (1); else return (0);

		}

		/// <summary>
		/// Registers the selected slot. The command code follows RadioDeviceState.indexTable, and
		/// the last field is RtrIndex for cmd 10 or 0 otherwise. For example, zones with czone 2,
		/// cmd 10 and RtrIndex 1 give RFA:2,2,1.
		/// </summary>
		static public int ProgAdd(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker Helper = sender as BackgroundWorker;
			int i;
			byte[] tx_buf = new byte[64];
			int tlen;
			int wc_tr = 10;

			RecError = 0;
            if (RadioDeviceState.indexTable == 0)
            {
                if(RadioDeviceState.cmd == 10)
                    Connection.str_prog = "RFA:2," + RadioDeviceState.czone.ToString() + "," + RadioDeviceState.RtrIndex.ToString();
                else
                    Connection.str_prog = "RFA:2," + RadioDeviceState.czone.ToString() + ",0";
            }
            else if(RadioDeviceState.indexTable == 1)
            {
                if (RadioDeviceState.cmd == 10)
                    Connection.str_prog = "RFA:11," + RadioDeviceState.czone.ToString() + "," + RadioDeviceState.RtrIndex.ToString(); 
                else
                    Connection.str_prog = "RFA:11," + RadioDeviceState.czone.ToString() + ",0";
            }
            else
            {
                if (RadioDeviceState.cmd == 10)
                    Connection.str_prog = "RFA:6," + RadioDeviceState.czone.ToString() + "," + RadioDeviceState.RtrIndex.ToString(); 
                else
                    Connection.str_prog = "RFA:6," + RadioDeviceState.czone.ToString() + ",0";
            }
			// Number of one-second waits the second phase allows, about 100 seconds here.
			Connection.TryCountConnect = 100;

			RadioProgramWorker.EvHUpdLabel("Регистрация, ожидание ответа");

			for (int ii = 1; ii <= wc_tr; ii++)
			{
				if (Helper.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				// Stage 2 waits for the 12-byte acknowledgement. Any other 12 bytes are dropped
				// and matching starts over.
				RfRec.WaitAns(2);
				PortLog.PrgLog("a ", 0, 0);
				tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog);
				SerPort.WrPort(tx_buf, tlen, 1, 0);
				for (i = 0; i < 10; i++)
				{
					System.Threading.Thread.Sleep(100);
					if (RfRec.Answer != 0)
					{
						break;
					}
				}
				if (RfRec.Answer != 0) break;
				Helper.ReportProgress(ii * (100 / wc_tr));

			}
			// No acknowledgement after 10 tries is reported as no link.
			if (RfRec.Answer == 0) return (0); else
			{
				// Stage 3 only listens: nothing is sent while waiting for the ok or error answer.
				RfRec.WaitAns(3);
				for (int ii = 1; ii <= Connection.TryCountConnect; ii++)
				{
					if (Helper.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
					for (i = 0; i < 10; i++)
					{
						System.Threading.Thread.Sleep(100);
						if (RfRec.Answer != 0)
						{
							break;
						}
					}

					if (RfRec.Answer != 0) break;
					// Progress here is the raw wait count, so it reaches 100 only at the last of
					// 100 waits.
					Helper.ReportProgress(ii);
				}

				// An error answer still counts as an answer, so the step goes on to read state and
				// can return 1 with RecError 2.
				if (RfRec.Answer == 2) RecError = 2;

				if (RfRec.Answer == 0) return (0); else
				{

					// The third phase rereads the device state so UpdateGrid can show the result.
					for (int ii = 1; ii <= wc_tr; ii++)
					{
						if (Helper.CancellationPending)
						{
							e.Cancel = true;
							break;
						}
						RfRec.WaitAns(1);
						PortLog.PrgLog("T ", 0, 0);
						tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog_r);
						SerPort.WrPort(tx_buf, tlen, 1, 0);
						for (i = 0; i < 10; i++)
						{
							System.Threading.Thread.Sleep(100);
							if (RfRec.Answer != 0)
							{
								break;
							}
						}
						if (RfRec.Answer != 0) break;
						Helper.ReportProgress(ii * (100 / wc_tr));

					}
					if (RfRec.Answer != 0) return (1); else return (0);

				}
			}

		}


		/// <summary>
		/// Deletes the selected slot with the same three phases as ProgAdd. The command code
		/// follows indexTable, so outputs with czone 5 give RFA:12,5.
		/// </summary>
		static public int ProgDel(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker Helper = sender as BackgroundWorker;
			int i;
			byte[] tx_buf = new byte[64];
			int tlen;
			int wc_tr = 10;

			RecError = 0;
            if (RadioDeviceState.indexTable == 0)
            {
                Connection.str_prog = "RFA:3," + RadioDeviceState.czone.ToString();
            }
            else if(RadioDeviceState.indexTable == 1)
            {
                Connection.str_prog = "RFA:12," + RadioDeviceState.czone.ToString();
            }
            else
            {
                Connection.str_prog = "RFA:7," + RadioDeviceState.czone.ToString();
            }

			Connection.TryCountConnect = 100;

			RadioProgramWorker.EvHUpdLabel("Удаление, ожидание ответа");


			for (int ii = 1; ii <= wc_tr; ii++)
			{
				if (Helper.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				RfRec.WaitAns(2);
				PortLog.PrgLog("a ", 0, 0);
				tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog);
				SerPort.WrPort(tx_buf, tlen, 1, 0);
				for (i = 0; i < 10; i++)
				{
					System.Threading.Thread.Sleep(100);
					if (RfRec.Answer != 0)
					{
						break;
					}
				}
				if (RfRec.Answer != 0) break;
				Helper.ReportProgress(ii * (100 / wc_tr));

			}
			if (RfRec.Answer == 0) return (0); else
			{
				RfRec.WaitAns(3);
				for (int ii = 1; ii <= Connection.TryCountConnect; ii++)
				{
					if (Helper.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
					for (i = 0; i < 10; i++)
					{
						System.Threading.Thread.Sleep(100);
						if (RfRec.Answer != 0)
						{
							break;
						}
					}

					if (RfRec.Answer != 0) break;
					Helper.ReportProgress(ii);
				}

				// ProgBkgWorker1 does not read RecError after a delete step.
				if (RfRec.Answer == 2) RecError = 2;

				if (RfRec.Answer == 0) return (0); else
				{

					for (int ii = 1; ii <= wc_tr; ii++)
					{
						if (Helper.CancellationPending)
						{
							e.Cancel = true;
							break;
						}
						RfRec.WaitAns(1);
						PortLog.PrgLog("T ", 0, 0);
						tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog_r);
						SerPort.WrPort(tx_buf, tlen, 1, 0);
						for (i = 0; i < 10; i++)
						{
							System.Threading.Thread.Sleep(100);
							if (RfRec.Answer != 0)
							{
								break;
							}
						}
						if (RfRec.Answer != 0) break;
						Helper.ReportProgress(ii * (100 / wc_tr));

					}

					if (RfRec.Answer != 0) return (1); else return (0);
				}
			}
		}

		/// <summary>
		/// Deletes everything with a fixed command and a second-phase limit of 60 waits. Unlike the
		/// other steps it never sets RecError, so it stays 0.
		/// </summary>
		static public int ProgDelAll(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker Helper = sender as BackgroundWorker;
			int i;
			byte[] tx_buf = new byte[64];
			int tlen;
			int wc_tr = 10;

			RecError = 0;
			Connection.str_prog = "RFA:5";
			Connection.TryCountConnect = 60;

			RadioProgramWorker.EvHUpdLabel("Удаление, ожидание ответа");


			for (int ii = 1; ii <= wc_tr; ii++)
			{
				if (Helper.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				RfRec.WaitAns(2);
				PortLog.PrgLog("a ", 0, 0);
				tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog);
				SerPort.WrPort(tx_buf, tlen, 1, 0);
				for (i = 0; i < 10; i++)
				{
					System.Threading.Thread.Sleep(100);
					if (RfRec.Answer != 0)
					{
						break;
					}
				}
				if (RfRec.Answer != 0) break;
				Helper.ReportProgress(ii * (100 / wc_tr));

			}
			if (RfRec.Answer == 0) return (0); else
			{
				RfRec.WaitAns(3);
				for (int ii = 1; ii <= Connection.TryCountConnect; ii++)
				{
					if (Helper.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
					for (i = 0; i < 10; i++)
					{
						System.Threading.Thread.Sleep(100);
						if (RfRec.Answer != 0)
						{
							break;
						}
					}

					if (RfRec.Answer != 0) break;
					// With 60 waits, progress here tops out at 60.
					Helper.ReportProgress(ii);
				}


				if (RfRec.Answer == 0) return (0); else
				{

					for (int ii = 1; ii <= wc_tr; ii++)
					{
						if (Helper.CancellationPending)
						{
							e.Cancel = true;
							break;
						}
						RfRec.WaitAns(1);
						PortLog.PrgLog("T ", 0, 0);
						tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog_r);
						SerPort.WrPort(tx_buf, tlen, 1, 0);
						for (i = 0; i < 10; i++)
						{
							System.Threading.Thread.Sleep(100);
							if (RfRec.Answer != 0)
							{
								break;
							}
						}
						if (RfRec.Answer != 0) break;
						Helper.ReportProgress(ii * (100 / wc_tr));

					}

					if (RfRec.Answer != 0) return (1); else return (0);
				}
			}
		}


		/// <summary>
		/// Creates the network from RadioDeviceState.prot_copy, time_copy and litera_copy. The Init
		/// defaults give RFA:4,1,10,1, and the phases and limits match ProgAdd.
		/// </summary>
		static public int ProgProt(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker Helper = sender as BackgroundWorker;
			int i;
			byte[] tx_buf = new byte[64];
			int tlen;
			int wc_tr = 10;

			RecError = 0;
            Connection.str_prog = "RFA:4," + RadioDeviceState.prot_copy.ToString() +
                                        "," + RadioDeviceState.time_copy.ToString() +
                                        "," + RadioDeviceState.litera_copy.ToString();
			Connection.TryCountConnect = 100;

			RadioProgramWorker.EvHUpdLabel("Создание радиосети...");

			for (int ii = 1; ii <= wc_tr; ii++)
			{
				if (Helper.CancellationPending)
				{
					e.Cancel = true;
					break;
				}
				RfRec.WaitAns(2);
				PortLog.PrgLog("a ", 0, 0);
				tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog);
				SerPort.WrPort(tx_buf, tlen, 1, 0);
				for (i = 0; i < 10; i++)
				{
					System.Threading.Thread.Sleep(100);
					if (RfRec.Answer != 0)
					{
						break;
					}
				}
				if (RfRec.Answer != 0) break;
				Helper.ReportProgress(ii * (100 / wc_tr));

			}

			// Debug traces mark how far the exchange got.
			Debug.WriteLine("0 {0}", RfRec.Answer);
			if (RfRec.Answer == 0) return (0); else
			{
				Debug.WriteLine("1");
				RfRec.WaitAns(3);
				for (int ii = 1; ii <= Connection.TryCountConnect; ii++)
				{
					if (Helper.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
					for (i = 0; i < 10; i++)
					{
						System.Threading.Thread.Sleep(100);
						if (RfRec.Answer != 0)
						{
							break;
						}
					}

					if (RfRec.Answer != 0) break;
					Helper.ReportProgress(ii);
				}
				if (RfRec.Answer == 2) RecError = 2;

				if (RfRec.Answer == 0) return (0); else
				{
					Debug.WriteLine("2");
					for (int ii = 1; ii <= wc_tr; ii++)
					{
						if (Helper.CancellationPending)
						{
							e.Cancel = true;
							break;
						}
						RfRec.WaitAns(1);
						PortLog.PrgLog("T ", 0, 0);
						tlen = TextConverter.StrToByte(ref tx_buf, Connection.str_prog_r);
						SerPort.WrPort(tx_buf, tlen, 1, 0);
						for (i = 0; i < 10; i++)
						{
							System.Threading.Thread.Sleep(100);
							if (RfRec.Answer != 0)
							{
								break;
							}
						}
						if (RfRec.Answer != 0) break;
						Helper.ReportProgress(ii * (100 / wc_tr));

					}
					if (RfRec.Answer != 0) return (1); else return (0);
				}
			}

		}

        /// <summary>
        /// Sets the status text. The assigned handler runs on whichever thread calls it, including
        /// the worker thread.
        /// </summary>
        public delegate void EvUpdLabel(string s);   
        public static EvUpdLabel EvHUpdLabel;

        /// <summary>
        /// DoWork entry that runs the step chosen by RadioDeviceState.cmd. It sets e.Result to the
        /// no-link text when the step returns 0, or to OK at the end. Codes 2, 6 and 10 register, 3
        /// and 7 delete, 4 creates the network, 5 deletes everything and 1 only connects. Any other
        /// code sends nothing and ends with OK.
        /// </summary>
        static public void ProgBkgWorker1(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker Helper = sender as BackgroundWorker;
			byte[] str = new byte[64];
			int stp;

            PortLog.PrgLog("\r\nStart connecting...", 0, 0);

            // On failure, cmd 1 sets only e.Result and shows no status text.
            if (RadioDeviceState.cmd == 1)
            {
			    stp = ProgStep1(sender, e);
			    if (stp == 0)
			    {
				    e.Result = "Нет связи";
				    return;
			    }
            }

            else if (RadioDeviceState.cmd == 2)
            {
                stp = ProgAdd(sender, e);
                if (stp == 0)
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                // A step can return 1 after an error answer, so RecError decides which message is
                // shown.
                if(RecError == 2)
                    RadioProgramWorker.EvHUpdLabel("Регистрация неудачна");
                else
                    RadioProgramWorker.EvHUpdLabel("Регистрация успешна");
            }

            else if (RadioDeviceState.cmd == 3)
            {
                stp = ProgDel(sender, e);
                if (stp == 0)
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                RadioProgramWorker.EvHUpdLabel("Удаление завершено успешно");
            }

            else if (RadioDeviceState.cmd == 4)
            {
                stp = ProgProt(sender, e);
                if (stp == 0)
               
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                if(RecError == 2)
                    RadioProgramWorker.EvHUpdLabel("Ошибка при создании сети");
                else
                    RadioProgramWorker.EvHUpdLabel("Радиосеть создана");
             }

             else if (RadioDeviceState.cmd == 5)
             {
                stp = ProgDelAll(sender, e);
                if (stp == 0)
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                RadioProgramWorker.EvHUpdLabel("Удаление завершено успешно");
             }

            else if (RadioDeviceState.cmd == 6)
            {
                stp = ProgAdd(sender, e);
                if (stp == 0)
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                if (RecError == 2)
                    RadioProgramWorker.EvHUpdLabel("Регистрация неудачна");
                else
                    RadioProgramWorker.EvHUpdLabel("Регистрация успешна");
            }

            else if (RadioDeviceState.cmd == 7)
            {
                stp = ProgDel(sender, e);
                if (stp == 0)
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                RadioProgramWorker.EvHUpdLabel("Удаление завершено успешно");
            }

            else if (RadioDeviceState.cmd == 10)
            {
                stp = ProgAdd(sender, e);
                if (stp == 0)
                {
                    e.Result = "Нет связи";
                    RadioProgramWorker.EvHUpdLabel("Нет связи");
                    return;
                }
                if (RecError == 2)
                    RadioProgramWorker.EvHUpdLabel("Регистрация неудачна");
                else
                    RadioProgramWorker.EvHUpdLabel("Регистрация успешна");
            }


			// Reached only when the chosen step returned 1 or cmd matched no branch.
			e.Result = "OK";

		}

		
	}
}
