/*
 * Drives serial-port firmware-programming sequences from inside a BackgroundWorker's DoWork
 * handler. ProgBkgWorker1 picks a chain of steps by Connection.typeDev and calls them in order,
 * stopping at the first step that returns 0 and leaving a status string in e.Result. Most steps
 * follow one pattern: set an answer mode with Connection.WaitAns, write a command or data frame
 * with SerPort.WrPort, then poll the shared Connection.Answer (and for USB also
 * Connection.Message) in sleep loops until it turns nonzero or the count runs out. Write steps
 * read Connection.ProgramStream in blocks of numbyte_in_packet bytes. Progress goes out through
 * ReportProgress, and text goes out through the three delegate fields, which must be assigned
 * before a run.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

namespace TorneVo
{
    /// <summary>
    /// Besides the three delegate fields, this class keeps no state. Everything the steps hand to
    /// each other lives in static Connection fields: answers, block counts, the erase byte and the
    /// port flags.
    /// </summary>
    static class ProgBkg1
    {
        public delegate void updInfo(String s);
        /// <summary>
        /// Most steps call UpdInfo.Invoke with no null check, so it must be set before
        /// ProgBkgWorker1 runs. Invoke runs the handler on the worker thread, so a handler that
        /// touches WinForms controls has to marshal to the UI thread itself.
        /// </summary>
        public static updInfo UpdInfo;

        public delegate void updLabel(String s);
        /// <summary>
        /// Only the last-block branches of ProgStep3 and ProgStep3_usb use this, to show a warning
        /// while the final block is being committed. The same thread rule as UpdInfo applies.
        /// </summary>
        public static updLabel UpdLabel;

        public delegate void updSBar(String s);    // update для статусного бара
        /// <summary>
        /// Receives phase names such as "Запись" and "Стирание" from the Stm and Swim steps and
        /// from ProgBkgWorker1, again on the worker thread.
        /// </summary>
        public static updSBar UpdSBar;

//---------------------------------------------------------
//  шаг 1
//---------------------------------------------------------
        public static int ProgStep1(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The sender must be the running BackgroundWorker. With any other sender the cast
            // gives null, and the first use of CancellationPending throws.
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];

            // Each try costs about 1 s of polling, so with TryCountConnect = 10 the step gives up
            // after roughly 10 s. Counting from 1 makes the progress values 10, 20, 30 and so on
            // for each failed try.
            for (i = 1; i <= Connection.TryCountConnect; i++)        // попытки связаться с загрузчиком
            {
                // A cancel only leaves the loop. The return value is then decided by
                // Connection.Answer below, so the step returns 1 only if an answer had already
                // arrived.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }

                // Mode 1 is set again before every send. This method never sets Connection.Answer
                // itself; it only waits for something else to make it nonzero.
                Connection.WaitAns(1);

                PortLog.PrgLog("U ", 0, 0);
                wrbuf[0] = (Byte)0x55;                              // код U для входа в загрузчик
                SerPort.WrPort(wrbuf, 1, 1, 0);

                // 100 passes of 10 ms make the 1 s window. The loop leaves early on the first
                // nonzero Answer.
                for (cnt = 0; cnt < 100; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    System.Threading.Thread.Sleep(10);
                    if (Connection.Answer != 0) break;
                }

                // A second test is needed because the inner break leaves only the polling loop,
                // not the retry loop.
                if (Connection.Answer != 0) break;

                worker.ReportProgress(i * 10);
            }


            if (Connection.Answer != 0)
            {
                return 1;
            }

            return 0;
        }

//---------------------------------------------------------
//  шаг 2
//  проверка P
//---------------------------------------------------------
        public static int ProgStep2(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i;
            Byte[] wrbuf = new Byte[10];

            // Mode 2 is set before the 2 s pause, so it is already in place when the P byte goes
            // out.
            Connection.WaitAns(2);

            // The pause comes before the cancel check, so a cancel takes effect up to 2 s late.
            System.Threading.Thread.Sleep(2000);       // wait 2 sec

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            // Cleared so that the log below shows only a device string that was filled in while
            // this P answer was handled.
            Connection.strDeviceFact = "";

            PortLog.PrgLog("\r\nOK, P ", 0, 0);

            wrbuf[0] = (Byte)0x50;                              // код для проверки загрузчика
            // Same one-byte write as step 1, with the same 1 s polling window below.
            SerPort.WrPort(wrbuf, 1, 1, 0);

            for (i = 0; i < 100; i++)                      // чтение data, выход по наличию ответа, таймаут-1с
            {
                System.Threading.Thread.Sleep(10);
                if (Connection.Answer != 0) break;
            }

            if (Connection.Answer != 0)
            {
                // This runs only after a successful answer and when Dg2010Flag is 1. The port is
                // reopened at 57600 and the step waits another 2 s before returning; step 3 then
                // sleeps a further 2 s of its own.
                if (Connection.Dg2010Flag == 1)   // информационное табло
                {
                    SerPort.CloseAndOpenPortWoInfo(57600);   // PC to DG2010 57600 , baudrate bootloader DG2010
                    System.Threading.Thread.Sleep(2000);
                }

                PortLog.PrgLog("\r\nOK ", 0, 0);
                // An empty strDeviceFact means nothing was filled in during the answer, so only
                // "OK" is logged.
                if (Connection.strDeviceFact != "")
                    PortLog.PrgLog(Connection.strDeviceFact, 0, 0);
                    
            }

            if (Connection.Answer != 0)
            {
                return 1;
            }

            return 0;
        }

//---------------------------------------------------------
//  шаг 3
//  Запись
//---------------------------------------------------------
        public static int ProgStep3(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            // 544 bytes is the ceiling for numbyte_in_packet in this step. A larger packet size
            // makes the fill loop throw IndexOutOfRangeException.
            Byte[] wrbuf = new Byte[544];
            int ret = 0;

            // The fixed 2 s pause runs before the first cancel check and before the first block.
            System.Threading.Thread.Sleep(2000);

            if (worker.CancellationPending == true)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return ret;
            }

            // Block i covers stream offsets from i*numbyte_in_packet, so num_block and
            // numbyte_in_packet must already be set. For example, with 256-byte packets block 3
            // starts at offset 768.
            for (i = 0; i < Connection.num_block; i++)                 // цикл по блокам для записи
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);

                // Cleared for each block so that an acknowledgement left over from the previous
                // block cannot count for this one.
                Connection.Answer = 0;

                if (worker.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                // Mode 3 is set before each block is sent.
                Connection.WaitAns(3);

                // The position is set from i every time instead of relying on where the last read
                // stopped. ReadByte returns -1 past the end of the stream, and the byte cast turns
                // that into 0xFF.
                Connection.ProgramStream.Position = i * Connection.numbyte_in_packet;
                for (cnt = 0; cnt < Connection.numbyte_in_packet; cnt++)
                {
                    wrbuf[cnt] = (byte)Connection.ProgramStream.ReadByte();
                }


                // The block index i goes along as the last argument of the write, as in every
                // block-write step here.
                SerPort.WrPort(wrbuf, Connection.numbyte_in_packet, 2, i);

                // Every block before the last gets up to 400 × 10 ms = 4 s for its
                // acknowledgement.
                if (i < Connection.num_block - 1)                   // не последний блок - идет запись
                {
                    for (cnt = 0; cnt < 400; cnt++)             // чтение data, выход по наличию ответа, таймаут-4с
                    {
                        System.Threading.Thread.Sleep(10);
                        if (Connection.Answer != 0) break;
                    }
                }
                else
                {
                    // On the last block, ret becomes 1 and Message is cleared before the 10 s
                    // wait. Because ret is already 1, a timeout on this block still logs "No
                    // answer" and the method returns 1.
                    UpdLabel.Invoke("Не выключайте устройство!");
                    ret = 1;                // finish
                    Connection.Message = 0;

                    for (cnt = 0; cnt < 1000; cnt++)             // чтение data, выход по наличию ответа, таймаут-10с
                    {
                        System.Threading.Thread.Sleep(10);
                        if (Connection.Answer != 0) break;
                    }
                }

                // A timeout ends the loop. On any block but the last, ret is still 0, so
                // ProgBkgWorker1 reports "Error".
                if (Connection.Answer == 0)          // таймаут без ответа
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }

                // Progress reports the 0-based block index, only after the block was acknowledged.
                PortLog.PrgLog(" OK", 0, 0);

                // progress bar
                worker.ReportProgress(i);
            }

            return ret;
        }


//---------------------------------------------------------
//  шаг 4
//  ожидание ответа от прибора после перезагрузки
//---------------------------------------------------------
        public static int ProgStep4(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int cnt;
            int ret = 0;

            // Mode 5 is set once; the loop below only watches Connection.Answer.
            Connection.WaitAns(5);

            // The counter runs from num_block to num_block + waitcnt, so progress numbers continue
            // after the last block index. The device gets waitcnt × 100 ms to answer; for example,
            // waitcnt 50 allows about 5 s.
            for (cnt = Connection.num_block; cnt < Connection.num_block + Connection.waitcnt; cnt++)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return 0;
                }

                // Answer is tested before the sleep, so an answer already present on entry ends
                // the step at once.
                if (Connection.Answer != 0)
                {
                    // The reset notice is shown only when LogViewProg is nonzero; ret is set
                    // either way.
                    if (classSet.LogViewProg != 0)
                        UpdInfo.Invoke("\r\nInfo:reset");

                    ret = 1;
                    break;
                }
                else System.Threading.Thread.Sleep(100);

                // progress bar
                worker.ReportProgress(cnt);
            }
            return ret;
        }


//---------------------------------------------------------
//  шаг 5
//  запрос на версию прибора
//---------------------------------------------------------
        public static int ProgStep5(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int cnt;
            Byte[] wrbuf = new Byte[544];
            int ret = 0;

            // Mode 5 again. Then up to 100 × 200 ms = 20 s is spent waiting for the device to
            // answer after its restart.
            Connection.WaitAns(5);

            for (cnt = 0; cnt < 100; cnt++)       // ждем когда ответит прибор после перезагрузки
            {
                System.Threading.Thread.Sleep(200);
                if (Connection.Answer != 0) break;
            }

            // One more 200 ms pause is taken whether the wait above got an answer or ran out.
            System.Threading.Thread.Sleep(200);

            // Mode 4 is set before the 0x76 request. strVers is logged after only a 200 ms pause,
            // with whatever it holds by then.
            Connection.WaitAns(4);

            wrbuf[0] = (Byte)0x76;                              // код ид. версии прибора
            SerPort.WrPort(wrbuf, 1, 0, 0);

            System.Threading.Thread.Sleep(200);

            PortLog.PrgLog("\r\nv: " + Connection.strVers, 0, 0);

            // Answer is forced to 1 and 1 is returned whether or not either wait got a reply.
            // ProgBkgWorker1 does not check this return.
            Connection.Answer = 1;
            ret = 1;

            return ret;
        }

//---------------------------------------------------------
//  шаг 3 USB
//---------------------------------------------------------
        public static int ProgStep3_usb(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[544];
            int ret = 0;


            // Both flags are cleared before the 2 s pause, so the last-block wait and the closing
            // check after the loop see only changes made during this step.
            Connection.Message = 0;
            Connection.portusb_closed = 0;

            System.Threading.Thread.Sleep(2000);

            if (worker.CancellationPending == true)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return ret;
            }


            // The block loop matches ProgStep3: the same offsets, buffer ceiling, per-block Answer
            // reset and 4 s window for blocks before the last.
            for (i = 0; i < Connection.num_block; i++)                 // цикл по блокам для записи
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);

                Connection.Answer = 0;

                if (worker.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                Connection.WaitAns(3);

                Connection.ProgramStream.Position = i * Connection.numbyte_in_packet;
                for (cnt = 0; cnt < Connection.numbyte_in_packet; cnt++)
                {
                    wrbuf[cnt] = (byte)Connection.ProgramStream.ReadByte();
                }

                SerPort.WrPort(wrbuf, Connection.numbyte_in_packet, 2, i);

                if (i < Connection.num_block - 1)                   // не последний блок - идет запись
                {
                    for (cnt = 0; cnt < 400; cnt++)             // чтение data, выход по наличию ответа, таймаут-4с
                    {
                        System.Threading.Thread.Sleep(10);
                        if (Connection.Answer != 0) break;
                    }
                }
                else    // под USB сразу закрывается COM
                {
                    // ret is set to 1 before the final wait, so every way out of the last block
                    // leads to a return of 1.
                    ret = 1;

                    UpdLabel.Invoke("Не выключайте устройство!");

                    // There are three ways out within 10 s: Answer turns nonzero, Message 1 (the
                    // port closed, recorded in portusb_closed), or Message 2 (the port is already
                    // open again). Leaving on Message with Answer still 0 logs "No answer" below
                    // and ends the loop.
                    for (cnt = 0; cnt < 1000; cnt++)             // чтение data, выход по наличию ответа, таймаут-10с
                    {
                        System.Threading.Thread.Sleep(10);

                        if (Connection.Answer != 0) break;           // нормальный ответ

                        if (Connection.Message == 1)                  // закрылся порт - успешно
                        {
                            UpdInfo.Invoke("\r\nInfo:port closed auto");
                            Connection.portusb_closed = 1; 
                            break;
                        }
                        else                                // порт не закрылся и уже снова открылся
                        {
                            if (Connection.Message == 2)
                            {
                                UpdInfo.Invoke("\r\nInfo:port reopen auto");
                                break;
                            }
                        }

                    }
                }


                if (Connection.Answer == 0)                          // таймаут без ответа
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
 
                PortLog.PrgLog(" OK", 0, 0);
                // progress bar
                worker.ReportProgress(i);
            }


            // If the port was not seen closing, it is closed here, except when typeDev is 6.
            // portusb_closed = 1 then records that the port is down until ProgStep4_usb sees it
            // reopen.
            if (Connection.portusb_closed == 0 && Connection.typeDev != 6 )           // порт открыт  -- при VIA не закрывается  USB COM
            {
                UpdInfo.Invoke("\r\nInfo:port closed");
                SerPort.CloseComPortOnly();
                Connection.portusb_closed = 1;
                PortLog.PrgLog("\r\nUSB-COM port closed", 0, 0);
            }

            return ret;
        }




//---------------------------------------------------------
//  шаг 4 USB
//  ожидание ответа от прибора после перезагрузки
//---------------------------------------------------------
        public static int ProgStep4_usb(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int cnt;
            int ret = 0;

            // Answer is cleared but not read again here. This step waits only for Message to
            // become 2.
            Connection.Answer = 0;

            // As in ProgStep4, the counter continues after num_block and gives waitcnt × 100 ms in
            // total.
            for (cnt = Connection.num_block; cnt < Connection.num_block + Connection.waitcnt; cnt++)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return 0;
                }

                // On Message 2, both Message and portusb_closed go back to 0, so the port counts
                // as open again for the steps that follow.
                if (Connection.Message == 2)                     // открылся порт - ok !!
                {
                    UpdInfo.Invoke("\r\nInfo:port opened");
                    Connection.Message = 0;
                    Connection.portusb_closed = 0;
                    ret = 1;
                    break;
                }

                // The wait is checked before the sleep, so a Message of 2 already set on entry
                // ends the step with no delay.
                System.Threading.Thread.Sleep(100);

                // progress bar
                worker.ReportProgress(cnt);
            }
            return ret;
        }



// 1114_1
//---------------------------------------------------------
//  шаг 1
//---------------------------------------------------------
        public static int ProgStep_1114_1(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            // The text is turned into bytes by ByteStringUtil.StrToByte, and its return value is
            // used as the send length.
            string strrd = "M\r";

            for (i = 1; i <= Connection.TryCountConnect; i++)        // попытки связаться с загрузчиком
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }

                // Mode 11 is set before each try; the retry count, the 1 s window and the progress
                // values match ProgStep1.
                Connection.WaitAns(11);

                PortLog.PrgLog("U ", 0, 0);
                int len = ByteStringUtil.StrToByte(ref wrbuf, strrd);   // M1114 id

                SerPort.WrPort(wrbuf, len, 1, 0);

                for (cnt = 0; cnt < 100; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    System.Threading.Thread.Sleep(10);
                    if (Connection.Answer != 0) break;
                }

                if (Connection.Answer != 0) break;

                worker.ReportProgress(i * 10);
            }


            if (Connection.Answer != 0)
            {
                return 1;
            }

            return 0;
        }

//---------------------------------------------------------
//  шаг 2
//  проверка bootloader
//---------------------------------------------------------
        public static int ProgStep_1114_2(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i;
            Byte[] wrbuf = new Byte[10];
           // Unlike ProgStep2, this step does no port reopen and no device-string logging. It
           // returns 1 as soon as any answer arrives within 1 s.
           string strrd = "bootl\r";


            // Mode 12 is set before the 2 s pause that precedes the cancel check.
            Connection.WaitAns(12);

            System.Threading.Thread.Sleep(2000);       // wait 2 sec

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            Connection.strDeviceFact = "";

            PortLog.PrgLog("\r\nOK, P ", 0, 0);

            int len = ByteStringUtil.StrToByte(ref wrbuf, strrd);  // "bootl\r"
            SerPort.WrPort(wrbuf, len, 1, 0);

            for (i = 0; i < 100; i++)                      // чтение data, выход по наличию ответа, таймаут-1с
            {
                System.Threading.Thread.Sleep(10);
                if (Connection.Answer != 0) break;
            }

            if (Connection.Answer != 0)
            {
                return 1;
            }

            return 0;
        }

//---------------------------------------------------------
//  шаг 3
//  Запись   1114_3
//---------------------------------------------------------
        public static int ProgStep_1114_3(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[544];
            int ret = 0;

            // This overwrites the shared packet size and block count. num_block uses integer
            // division, so a 1310-byte stream gives 10 blocks and a 1320-byte stream also gives
            // 10; only whole 131-byte blocks are sent.
            Connection.numbyte_in_packet = 131;
            Connection.num_block = (int)Connection.ProgramStream.Length / Connection.numbyte_in_packet;

            System.Threading.Thread.Sleep(2000);

            if (worker.CancellationPending == true)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return ret;
            }


            // The block loop matches ProgStep3, with the same 4 s and 10 s windows. The last block
            // has no label warning and does not clear Message.
            for (i = 0; i < Connection.num_block; i++)                 // цикл по блокам для записи
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);

                Connection.Answer = 0;

                if (worker.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                Connection.WaitAns(3);

                Connection.ProgramStream.Position = i * Connection.numbyte_in_packet;
                for (cnt = 0; cnt < Connection.numbyte_in_packet; cnt++)
                {
                    wrbuf[cnt] = (byte)Connection.ProgramStream.ReadByte();
                }

                SerPort.WrPort(wrbuf, Connection.numbyte_in_packet, 2, i);

                if (i < Connection.num_block - 1)                   // не последний блок - идет запись
                {
                    for (cnt = 0; cnt < 400; cnt++)             // чтение data, выход по наличию ответа, таймаут-4с
                    {
                        System.Threading.Thread.Sleep(10);
                        if (Connection.Answer != 0) break;
                    }
                }
                else
                {
                    // ret becomes 1 before the final wait, so the method returns 1 even if the
                    // last block times out.
                    ret = 1;                // finish

                    for (cnt = 0; cnt < 1000; cnt++)             // чтение data, выход по наличию ответа, таймаут-10с
                    {
                        System.Threading.Thread.Sleep(10);
                        if (Connection.Answer != 0) break;
                    }
                }

                if (Connection.Answer == 0)          // таймаут без ответа
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }

                PortLog.PrgLog(" OK", 0, 0);

                // progress bar
                worker.ReportProgress(i);
            }

            return ret;
        }



//---------------------------------------------------------
//  шаг 5 - 1114
//  запрос на версию прибора
//---------------------------------------------------------
        public static int ProgStep_1114_5(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int cnt;
            Byte[] wrbuf = new Byte[544];
            int ret = 0;

            // Mode 5, then up to 50 × 200 ms = 10 s of waiting for an answer, half of ProgStep5's
            // limit.
            Connection.WaitAns(5);

            for (cnt = 0; cnt < 50; cnt++)       // ждем когда ответит прибор после перезагрузки
            {
                System.Threading.Thread.Sleep(200);
                if (Connection.Answer != 0) break;
            }

            // Here mode 4 is set before the 200 ms pause, whereas ProgStep5 sets it after its
            // pause.
            Connection.WaitAns(4);
            System.Threading.Thread.Sleep(200);

            wrbuf[0] = (Byte)0x76;                              // код ид. версии прибора

            SerPort.WrPort(wrbuf, 1, 0, 0);

            System.Threading.Thread.Sleep(200);

            PortLog.PrgLog("\r\nv: " + Connection.strVers, 0, 0);

            // As in ProgStep5, the step reports success whatever came back. strVers is logged
            // after a 200 ms pause.
            Connection.Answer = 1;
            ret = 1;

            return ret;
        }

// Stm_1
//---------------------------------------------------------
//  шаг 1Stm
//  0x7F
//---------------------------------------------------------
        public static int ProgStep_Stm_1(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];

            // At most 5 tries of 20 × 50 ms = 1 s each. TryCountConnect is not used in this step.
            for (i = 1; i <= 5; i++)        // до 5 попыток
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }

                // Mode 21 is set before each try of the single 0x7F byte.
                Connection.WaitAns(21);

                PortLog.PrgLog("0x7F ", 0, 0);
                wrbuf[0] = (Byte)0x7F;                              // код
                int txlength = 1;
                // The third argument 3 is used by every single-command Stm step; the block write
                // in ProgStep_Stm_4 uses 0.
                SerPort.WrPort(wrbuf, txlength, 3, 0);

                for (cnt = 0; cnt < 20; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    System.Threading.Thread.Sleep(50);
                    if (Connection.Answer != 0) break;
                }

                if (Connection.Answer != 0) break;

                worker.ReportProgress(i * 10);
            }


            // Answer 1 is success. Answer 2 first dumps the stm_len received bytes as hex, so
            // bytes 1F 00 print as "1F 00 ", and then logs "Error". Any other value, including 0
            // after the last try, returns 0 with no message.
            if (Connection.Answer == 1)
            {
                UpdInfo.Invoke(" OK\r\n");                  // конечное значение
                return 1;
            }

            if (Connection.Answer == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string  str = "";
                    for (i = 0; i < Connection.stm_len; i++)
                        str += String.Format("{0:X2} ", Connection.stm_buf[i]);

                    str += "\r\n";
                    UpdInfo.Invoke(str);
                }

                UpdInfo.Invoke(" Error\r\n");                  // конечное значение
                return 0;
            }

            return 0;
        }

//---------------------------------------------------------
//  шаг 2Stm
//  0x0
//---------------------------------------------------------
        public static int ProgStep_Stm_2(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            int islength = 0;

            // The loop runs only once. It exists so that break can leave early on a cancel or an
            // answer.
            for (i = 0; i < 1; i++)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }

                Connection.WaitAns(22);

                PortLog.PrgLog("2 ", 0, 0);
                islength = 0;
                // The frame is command 0x00 followed by a checksum byte from
                // ByteStringUtil.XorChecksum called with count 1, so islength ends at 2.
                wrbuf[islength++] = (Byte)0x00;
                wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
                islength++;

                SerPort.WrPort(wrbuf, islength, 3, 0);

                for (cnt = 0; cnt < 20; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    System.Threading.Thread.Sleep(50);
                    if (Connection.Answer != 0) break;
                }

                if (Connection.Answer != 0) break;

                worker.ReportProgress(i * 10);
            }


            string str = "";

            // The dump is built before Answer is checked, and stm_buf[9] is saved as stm_erase
            // whenever stm_len is nonzero, even on success. ProgStep_Stm_31 sends that byte and
            // ProgStep_Stm_33 compares it with 0x44, so this step must run before them.
            if (Connection.stm_len != 0)
            {
                for (i = 0; i < Connection.stm_len; i++)
                    str += String.Format("{0:X2} ", Connection.stm_buf[i]);

                str += "\r\n";

                Connection.stm_erase = Connection.stm_buf[9];
                str += "Erase: " + String.Format("{0:X2} ", Connection.stm_erase);
                str += "\r\n";
            }

            if (Connection.Answer == 1)
            {
                UpdInfo.Invoke(" OK\r\n");                  // конечное значение
                return 1;
            }

            // The collected dump is shown only when Answer is 2; on success it is dropped.
            if (Connection.Answer == 2)
            {
                UpdInfo.Invoke(str);
                UpdInfo.Invoke(" Error\r\n");                  // конечное значение
                return 0;
            }

            return 0;
        }

        
        
//---------------------------------------------------------
//  шаг 3Stm
//  0x1 - read version
//---------------------------------------------------------
        public static int ProgStep_Stm_3(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            int islength = 0;

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            // Mode 22, as in step 2; the frame is command 0x1 plus a checksum, 2 bytes in all.
            Connection.WaitAns(22);

            PortLog.PrgLog("3 ", 0, 0);
            islength = 0;
            wrbuf[islength++] = (Byte)0x1;
            wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
            islength++;

            SerPort.WrPort(wrbuf, islength, 3, 0);

            for (cnt = 0; cnt < 20; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
            {
                System.Threading.Thread.Sleep(50);
                if (Connection.Answer != 0) break;
            }

            // Answer handling matches ProgStep_Stm_1: 1 is OK, 2 dumps the reply and logs "Error",
            // and anything else returns 0 with no message.
            if (Connection.Answer == 1)
            {
                UpdInfo.Invoke(" OK\r\n");                  // конечное значение
                return 1;
            }

            if (Connection.Answer == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string buf = "";
                    for (i = 0; i < Connection.stm_len; i++)
                        buf += String.Format("{0:X2} ", Connection.stm_buf[i]);

                    buf += "\r\n";

                    UpdInfo.Invoke(buf);
                }

                UpdInfo.Invoke(" Error\r\n");                  // конечное значение
                return 0;
            }

            return 0;
        }

        
        
        
//---------------------------------------------------------
//  шаг 31Stm
//  0x19 - Erase
//---------------------------------------------------------
        public static int ProgStep_Stm_31(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            int islength = 0;

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            // Mode 21 here, while steps 2, 3 and 32 use 22.
            Connection.WaitAns(21);

            PortLog.PrgLog("31 ", 0, 0);
            islength = 0;
            // The command byte is the stm_erase value saved by ProgStep_Stm_2, followed by its
            // checksum.
            wrbuf[islength++] = Connection.stm_erase;
            wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
            islength++;

            UpdInfo.Invoke("erase? \r\n");

            SerPort.WrPort(wrbuf, islength, 3, 0);

            for (cnt = 0; cnt < 20; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
            {
                System.Threading.Thread.Sleep(50);
                if (Connection.Answer != 0) break;
            }

            // Any reply bytes are shown here whatever the outcome. On Answer 2 they are shown a
            // second time below, and no "Error" line follows.
            if (Connection.stm_len != 0)
            {
                string buf = "";
                for (i = 0; i < Connection.stm_len; i++)
                    buf += String.Format("{0:X2} ", Connection.stm_buf[i]);

                buf += "\r\n";

                UpdInfo.Invoke(buf);
            }

            if (Connection.Answer == 1)
            {
                UpdInfo.Invoke(" OK\r\n");                  
                return 1;
            }

            // Returning 0 here does not end the run. ProgBkgWorker1 takes it as the signal to
            // switch to the full-erase path.
            if (Connection.Answer == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string buf = "";
                    for (i = 0; i < Connection.stm_len; i++)
                        buf += String.Format("{0:X2} ", Connection.stm_buf[i]);

                    buf += "\r\n";

                    UpdInfo.Invoke(buf);
                }
                return 0;
            }

            return 0;
        }

        
//---------------------------------------------------------
//  шаг 32Stm
//  0x92 - full Erase
//---------------------------------------------------------
        public static int ProgStep_Stm_32(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            int islength = 0;

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            // Mode 22, a 2-byte frame of 0x92 plus its checksum; the log label "3 " is shared with
            // step 3.
            Connection.WaitAns(22);

            PortLog.PrgLog("3 ", 0, 0);
            islength = 0;
            wrbuf[islength++] =0x92;

            wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
            islength++;

            UpdInfo.Invoke("full Erase \r\n");

            SerPort.WrPort(wrbuf, islength, 3, 0);

            // The loop waits up to 500 × 100 ms = 50 s and reports the loop counter, from 0 to
            // 499, as progress every 100 ms.
            for (cnt = 0; cnt < 500; cnt++)                     // чтение data, выход по наличию ответа, таймаут-50с
            {
                System.Threading.Thread.Sleep(100);
                if (Connection.Answer != 0) break;
                 // progress bar
                worker.ReportProgress(cnt);
            }

            if (Connection.Answer == 1)
            {
                UpdInfo.Invoke(" OK\r\n");                  // конечное значение
                return 1;
            }

            if (Connection.Answer == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string buf = "";
                    for (i = 0; i < Connection.stm_len; i++)
                        buf += String.Format("{0:X2} ", Connection.stm_buf[i]);

                    buf += "\r\n";

                    UpdInfo.Invoke(buf);

                }

                UpdInfo.Invoke(" Error\r\n");                  // конечное значение
                return 0;
            }

            return 0;
        }

      
//---------------------------------------------------------
//  шаг 33Stm
//  0xFF или 0xFF 0xFF - Erase
//---------------------------------------------------------
        public static int ProgStep_Stm_33(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            int islength = 0;

            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            // Mode 21, as in the other erase command of ProgStep_Stm_31.
            Connection.WaitAns(21);

            PortLog.PrgLog("3 ", 0, 0);

    

            islength = 0;
            // A second 0xFF is added only when stm_erase is 0x44. With the checksum, the frame is
            // 2 or 3 bytes.
            wrbuf[islength++] = 0xFF;
            if (Connection.stm_erase == 0x44)
                wrbuf[islength++] = 0xFF;


            wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
            islength++;

            UpdInfo.Invoke("Erase \r\n");

            SerPort.WrPort(wrbuf, islength, 3, 0);

            // Up to 500 × 200 ms = 100 s, with the loop counter sent as progress.
            for (cnt = 0; cnt < 500; cnt++)                     // чтение data, выход по наличию ответа, таймаут-100с
            {
                System.Threading.Thread.Sleep(200);
                if (Connection.Answer != 0) break;

                worker.ReportProgress(cnt);
        
            }

            if (Connection.Answer == 1)
            {
                UpdInfo.Invoke(" OK\r\n");                  // конечное значение
                return 1;
            }

            if (Connection.Answer == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string buf = "";
                    for (i = 0; i < Connection.stm_len; i++)
                        buf += String.Format("{0:X2} ", Connection.stm_buf[i]);

                    buf += "\r\n";

                    UpdInfo.Invoke(buf);

                }

                UpdInfo.Invoke(" Error\r\n");                  // конечное значение
                return 0;
            }

            return 0;
        }



//---------------------------------------------------------
//  шаг 4Stm
//  0x31  код запись
//---------------------------------------------------------
        public static int ProgStep_Stm_4(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[1024];
            int islength = 0;

            // The status bar is set once, before the first block.
            UpdSBar.Invoke("Запись");
            // sends block
            for (i = 0; i < Connection.num_block; i++)                 // цикл по блокам для записи
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);

                if (worker.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                // Each block is a three-stage exchange, and every stage must end with Answer 1.
                // First comes command 0x31 with its checksum (1 s), then a 4-byte address with
                // checksum (1 s), then the length byte, the data and a checksum (5 s).
                Connection.WaitAns(21);
                islength = 0;
                wrbuf[islength++] = 0x31;
                wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
                islength++;

                SerPort.WrPort(wrbuf, islength, 0, 0);

                // Answer is tested before the sleep, so a reply that is already present ends the
                // wait at once.
                for (cnt = 0; cnt < 100; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    if (Connection.Answer != 0) break;
                    System.Threading.Thread.Sleep(10);
                }
                // Any value other than 1, whether error answer 2 or a timeout, logs "Err1" and
                // stops the loop.
                if (Connection.Answer != 1)
                {
                    UpdInfo.Invoke("Err1");
                    break;
                }


                // With 256-byte packets, block 3 gives adr 768 and an address of 0x8000000 + 0x300
                // = 0x8000300. It is sent high byte first as 08 00 03 00.
                int adr = i * Connection.numbyte_in_packet;

                int adress = adr + 0x8000000;

                Connection.WaitAns(21);
                islength = 0;
                wrbuf[islength++] = (Byte)(adress >> 24);
                wrbuf[islength++] = (Byte)((adress >> 16) & 0xFF);
                wrbuf[islength++] = (Byte)((adress >> 8) & 0xFF);
                wrbuf[islength++] = (Byte)(adress & 0xFF);

                wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
                islength++;

                SerPort.WrPort(wrbuf, islength, 0, 0);

                for (cnt = 0; cnt < 100; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    if (Connection.Answer != 0) break;
                    System.Threading.Thread.Sleep(10);
                }
                // The address stage fails the same way as the command stage, logging "Err2".
                if (Connection.Answer != 1)
                {
                    UpdInfo.Invoke("Err2");
                    break;
                }

                islength = 0;
                // The count byte holds the packet size minus one, so 256 bytes are announced as
                // 255. numbyte_in_packet must stay between 1 and 256 for the cast to keep the
                // value; the 1024-byte buffer then holds 1 + 256 + 1 bytes with room to spare.
                wrbuf[islength++] = (Byte)(Connection.numbyte_in_packet - 1);
                Connection.ProgramStream.Position = i * Connection.numbyte_in_packet;
                for (cnt = 0; cnt < Connection.numbyte_in_packet; cnt++)
                {
                    wrbuf[islength++] = (byte)Connection.ProgramStream.ReadByte();
                }
                wrbuf[islength] = ByteStringUtil.XorChecksum(wrbuf, islength);
                islength++;


                Connection.WaitAns(21);


                SerPort.WrPort(wrbuf, islength, 0, i);
    


                for (cnt = 0; cnt < 500; cnt++)                     // чтение data, выход по наличию ответа, таймаут-5с
                {
                    if (Connection.Answer != 0) break;
                    System.Threading.Thread.Sleep(10);
                }
                    

                // Answer 2 logs the error line. Any other value except 1, including 0 after 5 s,
                // stops with no message.
                if (Connection.Answer != 1 && Connection.Answer == 2)
                {
                    UpdInfo.Invoke(" Rec: 0x1F, Error\r\n");
                    break;
                }

                if (Connection.Answer != 1 )
                {
                    break;
                }


                // progress bar
                worker.ReportProgress(i);
            }

            // The result depends only on the last Answer. After a cancel, the value left by the
            // previous block decides it.
            if (Connection.Answer == 1) return 1;

            return 0;
        }


// SWIM
//---------------------------------------------------------
//  шаг 1
//---------------------------------------------------------
        public static int ProgStep_Swim_1(object sender, System.ComponentModel.DoWorkEventArgs e, Byte b1)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[10];
            
            // This overwrites the shared TryCountConnect with 4, so any later reader of that field
            // also sees 4.
            Connection.TryCountConnect = 4;

            // Each try is 10 × 100 ms = 1 s. The command byte b1 comes from the caller:
            // ProgBkgWorker1 passes 0x4C first, then 0x50.
            for (i = 1; i <= Connection.TryCountConnect; i++)        // до 4 попыток связаться с загрузчиком
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }

                // Mode 21 is set before each try; the log label "L " is the same whatever b1 is.
                Connection.WaitAns(21);

                PortLog.PrgLog("L ", 0, 0);
                wrbuf[0] = b1;                             
                SerPort.WrPort(wrbuf, 1, 1, 0);

                for (cnt = 0; cnt < 10; cnt++)                     // чтение data, выход по наличию ответа, таймаут-1с
                {
                    System.Threading.Thread.Sleep(100);
                    if (Connection.Answer != 0) break;
                }

                if (Connection.Answer != 0) break;

                // Progress reports the attempt number 1 to 4, not attempt × 10 as in ProgStep1.
                worker.ReportProgress(i);
            }

            // Any nonzero Answer counts as success here, unlike the Stm steps, which require 1.
            if (Connection.Answer != 0)
            {
                return 1;
            }

            return 0;
        }

//---------------------------------------------------------
//  шаг 4
//---------------------------------------------------------
        public static int ProgStep_Swim_4(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[1024];
            int islength = 0;

            UpdSBar.Invoke("Запись");
            // sends block
            for (i = 0; i < Connection.num_block; i++)                 // цикл по блокам для записи
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);

                if (worker.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                // The frame is four header bytes 00 00 00 45, a 4-byte big-endian address, then
                // the block data, with no checksum. Header and address take 8 bytes, so packets of
                // up to 1016 bytes fit in wrbuf.
                islength = 0;
                wrbuf[islength++] = 0x00;
                wrbuf[islength++] = 0x00;
                wrbuf[islength++] = 0x00;
                wrbuf[islength++] = 0x45;

                // With 128-byte packets, block 2 gives adr 256 and an address of 0x8000 + 0x100 =
                // 0x8100, sent as 00 00 81 00.
                int adr = i * Connection.numbyte_in_packet;
                // stm8 adr
                int adress = adr + 0x8000;

                wrbuf[islength++] = (Byte)(adress >> 24);
                wrbuf[islength++] = (Byte)((adress>>16) & 0xFF);
                wrbuf[islength++] = (Byte)((adress >> 8) & 0xFF);
                wrbuf[islength++] = (Byte)(adress & 0xFF);

                Connection.ProgramStream.Position = i * Connection.numbyte_in_packet;
                for (cnt = 0; cnt < Connection.numbyte_in_packet; cnt++)
                {
                    wrbuf[islength++] = (byte)Connection.ProgramStream.ReadByte();
                }

                // Mode 21 is set right before the write, after the frame is built.
                Connection.WaitAns(21);
                SerPort.WrPort(wrbuf, islength, 0, i);

            
                // Each block gets up to 100 × 100 ms = 10 s, checked before each sleep.
                for (cnt = 0; cnt < 100; cnt++)
                {
                    if (Connection.Answer != 0) break;

                    System.Threading.Thread.Sleep(100);
             
                }
                    

                if (Connection.Answer != 1 && Connection.Answer == 2)
                {
                    UpdInfo.Invoke(" Rec: 0x1F, Error\r\n");
                    break;
                }

                // A timeout, or any Answer other than 1 and 2, logs "no ans" and stops the loop.
                if (Connection.Answer != 1)                          
                {
                    UpdInfo.Invoke("no ans\r\n");
                    break;
                }


                // progress bar
                worker.ReportProgress(i);
            }

            if (Connection.Answer == 1) return 1;

            return 0;
        }


//---------------------------------------------------------
//  шаг 5
//---------------------------------------------------------
        public static int ProgStep_Swim_5(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i, cnt;
            Byte[] wrbuf = new Byte[1024];
            int islength = 0;



            // Only one frame is sent: header 00 00 00 46, address 0x8000 (i is always 0), and
            // numbyte_in_packet bytes of 0xFF in place of file data.
            UpdSBar.Invoke("Запись");
            // sends block
            for (i = 0; i < 1; i++)                 // цикл по блокам для записи
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);

                if (worker.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                islength = 0;
                wrbuf[islength++] = 0x00;
                wrbuf[islength++] = 0x00;
                wrbuf[islength++] = 0x00;
                wrbuf[islength++] = 0x46;

                int adr = i * Connection.numbyte_in_packet;
                int adress = adr + 0x8000;

                wrbuf[islength++] = (Byte)(adress >> 24);
                wrbuf[islength++] = (Byte)((adress >> 16) & 0xFF);
                wrbuf[islength++] = (Byte)((adress >> 8) & 0xFF);
                wrbuf[islength++] = (Byte)(adress & 0xFF);


                for (cnt = 0; cnt < Connection.numbyte_in_packet; cnt++)
                {
                    wrbuf[islength++] = 0xff;
                }

                Connection.WaitAns(21);
                SerPort.WrPort(wrbuf, islength, 0, i);

           
                for (cnt = 0; cnt < 100; cnt++)
                {
                    if (Connection.Answer != 0) break;

                    System.Threading.Thread.Sleep(100);

                }


                // Answer 1 logs "OK" and lets the one-pass loop finish. Answer 2 logs the error
                // line and stops. Anything else, including a timeout after 10 s, logs "no ans".
                if (Connection.Answer == 1)
                {
                     UpdInfo.Invoke("OK\r\n");
                }
                else if (Connection.Answer == 2)
                {
                    UpdInfo.Invoke(" Rec: 0x1F, Error\r\n");
                    break;
                }



                if (Connection.Answer != 1)
                {
                    UpdInfo.Invoke("no ans\r\n");
                    break;
                }

            }


            if (Connection.Answer == 1) return 1;

            return 0;
        }





//---------------------------------------------------------
//---------------------------------------------------------
// примитивный автомат выполнения шагов
//---------------------------------------------------------
        public static void ProgBkgWorker1(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int ret;

            // When a step has set e.Cancel, the completion handler sees Cancelled and reading
            // Result there throws. The strings stored here therefore matter only for runs that
            // were not cancelled.
            PortLog.PrgLog("\r\nStart connecting...", 0, 0);
   
            // The device type picks the chain: 5, 7 and 8 each have their own, and every other
            // value, 6 included, runs the default chain.
            int type = Connection.typeDev;

            if (type == 5)
            {
                // The first step that returns 0 ends the run, and no later step runs. "Нет связи"
                // marks failures treated as lost contact; "Error" marks the rest.
                if (ProgBkg1.ProgStep_1114_1(sender, e) == 0) { e.Result = "Нет связи"; return; }
                if (ProgBkg1.ProgStep_1114_2(sender, e) == 0) { e.Result = "Error"; return; }
                if (ProgBkg1.ProgStep_1114_3(sender, e) == 0) { e.Result = "Error"; return; }
                if (ProgBkg1.ProgStep_1114_5(sender, e) == 0) { e.Result = "Error"; return; }
            }
            else
                if (type == 7)
                {
                    if (ProgBkg1.ProgStep_Stm_1(sender, e) == 0) { e.Result = "Нет связи"; return; }
                    if (ProgBkg1.ProgStep_Stm_2(sender, e) == 0) { e.Result = "Нет связи"; return; }

                    // Step 3 runs after steps 1 and 2, which have already stored stm_erase for the
                    // erase step that follows.
                    if (ProgBkg1.ProgStep_Stm_3(sender, e) == 0) { e.Result = "Нет связи"; return; }  // версия и erase type
                    UpdSBar.Invoke("Стирание");

                    // If the stm_erase command fails, the chain falls back to full erase 0x92 and
                    // then repeats steps 1, 2 and 3 before writing. If it succeeds,
                    // ProgStep_Stm_33 runs next.
                    if (ProgBkg1.ProgStep_Stm_31(sender, e) == 0)
                    {
                        if (ProgBkg1.ProgStep_Stm_32(sender, e) == 0) { e.Result = "Нет связи"; return; }       // full erase 0x92
                        if (ProgBkg1.ProgStep_Stm_1(sender, e) == 0) { e.Result = "Нет связи"; return; }
                        if (ProgBkg1.ProgStep_Stm_2(sender, e) == 0) { e.Result = "Нет связи"; return; }

                        if (ProgBkg1.ProgStep_Stm_3(sender, e) == 0) { e.Result = "Нет связи"; return; }
                    }
                    else
                         if (ProgBkg1.ProgStep_Stm_33(sender, e) == 0) { e.Result = "Нет связи"; return; }

                
                    // The block write runs on both paths, using the num_block and
                    // numbyte_in_packet already set in Connection.
                    if (ProgBkg1.ProgStep_Stm_4(sender, e) == 0) { e.Result = "Нет связи"; return; }
                }
                else

                if (type == 8)
                {
                    // The same connect step is called twice with different command bytes, 0x4C and
                    // then 0x50, before the block write and the final 0xFF frame.
                    if (ProgBkg1.ProgStep_Swim_1(sender, e, 0x4C) == 0) { e.Result = "Нет связи"; return; }
                    if (ProgBkg1.ProgStep_Swim_1(sender, e, 0x50) == 0) { e.Result = "Нет связи"; return; }      //erase
                    if (ProgBkg1.ProgStep_Swim_4(sender, e) == 0) { e.Result = "Нет связи"; return; }      // write
                    if (ProgBkg1.ProgStep_Swim_5(sender, e) == 0) { e.Result = "Нет связи"; return; }
                }
                else
                {
   
                    if (ProgBkg1.ProgStep1(sender, e) == 0) { e.Result = "Нет связи"; return; }
                    if (ProgBkg1.ProgStep2(sender, e) == 0) { e.Result = "Error"; return; }

                    // The device and file check runs only in PROG or DGTEST builds, between the
                    // loader check and the first block write.
                    if (const_app.typeSoft == const_app.Tsoft.PROG || const_app.typeSoft == const_app.Tsoft.DGTEST)
                    {
                        ret = CheckDevice.CheckDevAndFile();
                        if (ret == 0) { e.Result = "Error"; return; }
                    }

                    // port_usb picks the USB variants of steps 3 and 4. Those track the port
                    // closing and reopening through Connection.Message instead of waiting for an
                    // answer byte.
                    if (Connection.port_usb != 0)
                    {
                        if (ProgBkg1.ProgStep3_usb(sender, e) == 0) { e.Result = "Error"; return; }      // LCDG-WI код записи
                    }
                    else
                         if (ProgBkg1.ProgStep3(sender, e) == 0) { e.Result = "Error"; return; }   // LCD SCH, код записи bac



                    if (Connection.port_usb != 0)
                    {
                        ret = ProgBkg1.ProgStep4_usb(sender, e);
                        if (ret == 0) { e.Result = "Error"; return; }
                    }
                    else
                    {
                        ret = ProgBkg1.ProgStep4(sender, e); 
                        if (ret == 0) { e.Result = "Error"; return; }
                    }
                    

                    // The result of ProgStep5 is stored but never tested, so reaching this line
                    // always leads to "OK".
                    ret = ProgBkg1.ProgStep5(sender, e);

                }



            // -----

            e.Result = "OK";
        }

    }
}
