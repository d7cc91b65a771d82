/*
 * Reads and clears a device's event memory over the serial link. ReadSettings sends "sobit" and
 * reads a two-byte event count. It then reads two 128-byte blocks per event into the space after
 * the head blocks, and fills the head from DeviceDriver.ReadSettingData. ClearEvents sends "srest"
 * after a Connect. Read2025 picks between two readers by the template's EvCsvLite flag. Both
 * readers send "z25a", parse a "xx=" or "no=" record count from the reply, and turn the bytes
 * after it into text. Clear2025 sends "z25b". The session methods call
 * SerialPortManager.EndSession after their work, including when an exception was caught.
 */
using System;
using System.Threading;

namespace Zenvofen.SelvaTec
{
    class DeviceEventsDriver
    {
        /// <summary>
        /// Number of 128-byte head blocks at the start of the buffer. It is replaced by the
        /// template's value on each ReadSettings call.
        /// </summary>
        private int HeadBlockCount = 2;
    	internal DeviceEventsDriver()
        {
        }


    	public byte[] ReadSettings(TemplateController templateController)
        {
            bool error = false;
            byte[] binBuffer = null;
            byte[] bcrc = new byte[16];

            int eventCount;
            int i;
    		int dumpSize = 0;
            HeadBlockCount = templateController.HeadBlockCount;

            SerialPortManager.SetDialogCaption(Lang.Warn4020[Lang.lang]);

            binBuffer = null;
    	    // Bytes kept free at the start for the head blocks, e.g. 2 blocks give 256.
    	    int h1 = HeadBlockCount * DeviceDriver.BlockSize;
            Thread.Sleep(100);
            // Passes no buffer and a zero length, so no payload is read with the command. The
            // count is read separately below.
            if (!SerialPortManager.QueryBuffer("sobit\r", binBuffer, 0, 0))
            {
                return null;
            }

            int eventsCount = 0;
            if (!SerialPortManager.ReadBuffer(bcrc, 0, 2))
            {
                return null;
            }


            // Count is sent high byte first, and each event takes two blocks, so eventCount counts
            // blocks, not events. For example, bytes 0x00, 0x05 mean 5 events, which gives 10
            // blocks and a dumpSize of 10 * 128 + 256 = 1536.
            eventsCount = bcrc[0] * 256 + bcrc[1];
            eventCount = (eventsCount) * 2;

            dumpSize = eventCount * DeviceDriver.BlockSize + h1;
            // Capped at the template's DumpSize: with 1024 and a 256-byte head, (1024 - 256) / 128
            // gives 6 blocks. Math.Max stops the count from going negative when DumpSize is
            // smaller than the head.
            if (dumpSize > templateController.DumpSize)
            {
                dumpSize = templateController.DumpSize;
                eventCount = Math.Max(0, (dumpSize - h1) / DeviceDriver.BlockSize);
            }

            Tracex.x(" EventsSize={0} ", dumpSize);
            binBuffer = new byte[dumpSize];
            for (i = 0; i < eventCount; i++)
            {
                int j = i * DeviceDriver.BlockSize + h1;
                if (SerialPortManager.CancelSignal)
                {
                    LogManager.LogInfo(Lang.Warn4021[Lang.lang]);
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.Cancel;
                    return null;
                }

                // Progress is measured against dumpSize, which includes the head, so it stays
                // below 100 even on the last block.
                SerialPortManager.SetProgress(100 * (j - h1) / dumpSize);

    			// Blocks are read one after another with no per-block command or checksum.
    			if (!SerialPortManager.ReadBuffer(binBuffer, j, DeviceDriver.BlockSize))
    			{
                    LogManager.LogError(Lang.Warn50021[Lang.lang], i, eventCount);
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.ReadError;
                    error = true;
    				break;
    			}

    		}

            // A failed read still saves the partly filled buffer through DumpSaveEv before
            // returning null.
            if (error)
            {
                //запись с ошибками
                Dumps.DumpSaveEv(binBuffer, dumpSize, 0);
                return null;
            }

            System.Threading.Thread.Sleep(1000);

    	    int dc;
            // A nonzero DumpInt makes the head-block read use three hex digits in the block
            // number; otherwise it uses two.
            if(templateController.Info.DumpInt!=0)
    	        dc = 3;
            else
    	        dc = 2;

    		// The head blocks are read with the normal settings path, which includes the version
    		// check and any service-code step. A failure there returns null after the events were
    		// already read.
    		byte[] sett = DeviceDriver.ReadSettingData(templateController, HeadBlockCount, dc);

            if (sett == null)
            {
                return null;
            }
            // Copies the head blocks into the space reserved at the start.
            for (int k = 0; k < HeadBlockCount * DeviceDriver.BlockSize; k++)
                binBuffer[k] = sett[k];

            LogManager.LogInfo(Lang.Warn4023[Lang.lang], dumpSize);
            return binBuffer;
    	}

        /// <summary>
        /// Resets progResult, opens a session, and runs Connect. Success requires the reply to
        /// Query("\r", "srest\r", 1000) to be exactly "OK". A failed Connect records ReadError only
        /// if no result was set. Exceptions are logged and the result stays false. EndSession
        /// always runs.
        /// </summary>
        internal bool ClearEvents(TemplateController templateController)
        {
            bool res = false;
            DataManager.progResult = ProgResult.None;

            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    if (DeviceDriver.Connect())
                    {
                        SerialPortManager.SetDialogCaption(Lang.Warn4024[Lang.lang]);
                        Thread.Sleep(100);
                        if (SerialPortManager.Query("\r", "srest\r", 1000) == "OK")
                        {
                            LogManager.LogInfo(Lang.Warn4025[Lang.lang]);
                            res = true;
                        }
                        else
                        {
                            LogManager.LogError(Lang.Warn4026[Lang.lang]);
                            if (DataManager.progResult == ProgResult.None)
                                DataManager.progResult = ProgResult.ReadError;
                            res = false;
                        }
                    }
                    else
                        if (DataManager.progResult == ProgResult.None)
                            DataManager.progResult = ProgResult.ReadError;
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e);
            }
            SerialPortManager.EndSession();
            return res;
        }

        /// <summary>
        /// Sends "z25a" and reads the reply into a 16 MiB buffer, with ae0 as the byte count. It
        /// returns true and the text in str_res only when the reply has a valid count header. err
        /// holds the failure code logged at the end.
        /// </summary>
        internal bool Read2025_2025(TemplateController templateController, ref string str_res)
        {
            bool res = false;
            string loc_cmd = "z25a";
            string str_n0 = "";
            str_res = "";
            byte[] buf = new byte[16 * 1024 * 1024]; //16Mb
            int ae0 = 0; //прочитано
            int ae1 = 0; //начало данных
            int al = 0; //длина данных
            int err = 0;
            string errs = "";
            DataManager.progResult = ProgResult.None;

            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    SerialPortManager.SetDialogCaption(Lang.Warn4027[Lang.lang]);

                    System.Threading.Thread.Sleep(100);
                    SerialPortManager.ClearBuf();
                    SerialPortManager.Write(loc_cmd);
                    System.Threading.Thread.Sleep(100);
                    ae0 = SerialPortManager.Read(ref buf);
                    if (ae0 < 5)
                    {
                        err = 1;
                        errs = "не прочитано";
                        goto A0_exit;
                    }
                    // The count header is looked for only in the first 250 bytes.
                    int nl = ae0; 
                    if (nl > 250)
                        nl = 250; //ищем только в первых 250 символах
                    str_n0 = str.ByteToStr(buf, nl);
                    if (str_n0 == null || str_n0.Length < 5)
                    {
                        err = 2;
                        errs = "не найдено";
                        goto A0_exit;
                    }
                    int i0 = -1, i1 = -1;
                    bool user_descr_dump = false; 
                    // "xx=" past index 1 marks a reply with decoded event records. Otherwise "no="
                    // must appear at index 2 or later, or err is 3.
                    i0 = str_n0.IndexOf("xx=");
                    if (i0 > 1)
                        user_descr_dump = true; //с расшифровкой
                    else 
                    {
                        i0 = str_n0.IndexOf("no=");
                        if (i0 < 2)
                        {
                            err = 3;
                            goto A0_exit;
                        }
                    }
                    // The carriage return after the marker must lie 4 to 8 characters past it, so
                    // the count has 1 to 5 characters. A missing carriage return gives -1 and
                    // fails as err 4. Example: "no=123" at index 10 with the carriage return at 16
                    // passes, since 16 - 10 = 6.
                    i1 = str_n0.IndexOf((char)13, i0);
                    if (i1 < i0 + 4)
                    {
                        err = 4;
                        errs = "не распознано";
                        goto A0_exit;
                    }
                    if (i1 > i0 + 8)
                    {
                        err = 5;
                        errs = "не распознано";
                        goto A0_exit;
                    }

                    // The whole reply is converted again; positions found in the 250-byte prefix
                    // are reused on it.
                    str_n0 = str.ByteToStr(buf, ae0);
                    // Data starts two bytes after the carriage return, skipping it and the byte
                    // that follows.
                    ae1 = i1 + 2; //начало данных для записи в файл
                    al = ae0 - ae1; //длина данных
                    i1 = i1 - i0;
                    str_n0 = str_n0.Substring(i0, i1);
                    string str_n = str_n0.Substring(3);
                    int n = 0;
                    // Text that is not a number throws. The outer catch logs it, err stays 0, and
                    // the method returns false after EndSession.
                    n = Convert.ToInt32(str_n);
                    if (n < 0 || n > 1999)
                    {
                        err = 6;
                        errs = "не прочитано";
                        goto A0_exit;
                    }

                    LogManager.LogInfo("Answer: {0}", str_n0); //полный ответ
                    LogManager.LogInfo("Количество записей: {0}", n);//допустимо до 1999

                    // An empty memory (n == 0) gives err 7, which is logged as plain information
                    // rather than as an error.
                    if (n == 0)
                    {
                        err = 7;
                        errs ="нет событий в памяти";
                        goto A0_exit;
                    }

                    Tracex.x("user_descr_from_dump={0}", user_descr_dump);
                    if (user_descr_dump)
                    { //с расшифровкой
                        // Decoded replies are turned into text by DumpEventParse from the al data
                        // bytes and the record count n.
                        DumpEventParse dep = new DumpEventParse();
                        byte[] buf1 = str.ByteCpy(buf, ae1, al);
                        str_res = dep.getTextEvent(buf1, n, false);
                        int x = str_res.Length;
                        // Trace preview: replies up to 300 characters are traced whole, and longer
                        // ones are cut to 200.
                        if (x > 300)
                            x = 200;
                        string ssss = str_res.Substring(0, x);
                        Tracex.x("str_res={0}", ssss);
                        res = true;
                    }
                    else
                    { //b2b
                        // Otherwise the raw data bytes are converted by ByteToStrB, and an empty
                        // result counts as err 8.
                        str_res = str.ByteToStrB(buf, ae1, al);
                        if (str_res == null || str_res == "")
                        {
                            err = 8;
                            errs = "ошибка";
                            goto A0_exit;
                        }
                        Tracex.x("str_res={0}", str_res);
                        res = true;
                    }

                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e);
                Tracex.x("except {0} ", e);
            }
        // Reached by every goto, by normal completion and after a caught exception, so the session
        // is always closed here.
        A0_exit:
            SerialPortManager.EndSession();
            if (err == 0)
            {
            }
            else if (err == 7)
            { //нет событий не ошибка
                LogManager.LogInfo("Answer: {0}", errs);
            }
            else
                LogManager.LogInfo("Answer error: {0}, {1}", err, errs);

            return res;
        }

        /// <summary>
        /// Runs the same steps with the same error codes as Read2025_2025; Read2025 calls it when
        /// the template's EvCsvLite is set.
        /// </summary>
        internal bool Read2025_1025(TemplateController templateController, ref string str_res)
        {
            bool res = false;
            string loc_cmd = "z25a";
            string str_n0 = "";
            str_res = "";
            byte[] buf = new byte[16 * 1024 * 1024]; //16Mb
            int ae0 = 0; //прочитано
            int ae1 = 0; //начало данных
            int al = 0; //длина данных
            int err =0;
            string errs = "";
            DataManager.progResult = ProgResult.None;

            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    SerialPortManager.SetDialogCaption(Lang.Warn4027[Lang.lang]);
                    System.Threading.Thread.Sleep(100);
                    SerialPortManager.ClearBuf();
                    SerialPortManager.Write(loc_cmd);

                    System.Threading.Thread.Sleep(100);
                    // ae0 is the number of bytes read; fewer than 5 fails as err 1.
                    ae0 = SerialPortManager.Read(ref buf);
                    if (ae0 < 5)
                    {
                        err = 1;
                        errs = "не прочитано";
                        goto A0_exit;
                    }
                    int nl = ae0; 
                    if (nl > 250)
                        nl = 250; //ищем только в первых 250 символах
                    str_n0 = str.ByteToStr(buf, nl);
                    if (str_n0 == null || str_n0.Length < 5)
                    {
                        err = 2;
                        errs = "не найдено";
                        goto A0_exit;
                    }
                    int i0 = -1, i1 = -1;
                    bool user_descr_dump = false;
                    // Same header rules as Read2025_2025: "xx=" past index 1 for decoded records,
                    // else "no=" at index 2 or later.
                    i0 = str_n0.IndexOf("xx=");
                    if (i0 > 1)
                        user_descr_dump = true; //с расшифровкой
                    else
                    {
                        i0 = str_n0.IndexOf("no=");
                        if (i0 < 2)
                        {
                            err = 3;
                            goto A0_exit;
                        }
                    }
                    // The count must be 1 to 5 characters long, between the marker and the next
                    // carriage return.
                    i1 = str_n0.IndexOf((char)13, i0);
                    if (i1 < i0 + 4)
                    {
                        err = 4;
                        errs = "не распознано";
                        goto A0_exit;
                    }
                    if (i1 > i0 + 8)
                    {
                        err = 5;
                        errs = "не распознано";
                        goto A0_exit;
                    }

                    str_n0 = str.ByteToStr(buf, ae0);
                    ae1 = i1 + 2; //начало данных для записи в файл
                    al = ae0 - ae1; //длина данных
                    i1 = i1 - i0;
                    str_n0 = str_n0.Substring(i0, i1);
                    string str_n = str_n0.Substring(3);
                    int n = 0;
                    // Text that is not a number throws and ends in the outer catch with err still
                    // 0, so only the exception is logged.
                    n = Convert.ToInt32(str_n);
                    if (n < 0 || n > 1999)
                    {
                        err = 6;
                        errs = "не прочитано";
                        goto A0_exit;
                    }
                    LogManager.LogInfo("Answer: {0}", str_n0); //полный ответ
                    LogManager.LogInfo("Количество записей: {0}", n);
                    //допустимо до 1999
                    if (n == 0)
                    {
                        err = 7;
                        errs = "нет событий в памяти";
                        goto A0_exit;
                    }

                    Tracex.x("user_descr_from_dump={0}", user_descr_dump);
                    // Decoded records are parsed by DumpEventParse; raw ones are converted by
                    // ByteToStrB, where an empty result gives err 8.
                    if (user_descr_dump)
                    { //с расшифровкой
                        DumpEventParse dep = new DumpEventParse();
                        byte[] buf1 = str.ByteCpy(buf, ae1, al);
                        str_res = dep.getTextEvent(buf1, n, false);
                        int x = str_res.Length;
                        if (x > 300)
                            x = 200;
                        string ssss = str_res.Substring(0, x);
                        Tracex.x("str_res={0}", ssss);
                        res = true;
                    }
                    else
                    { //b2b
                        str_res = str.ByteToStrB(buf, ae1, al);
                        if (str_res == null || str_res == "")
                        {
                            err = 8;
                            errs = "ошибка";
                            goto A0_exit;
                        }
                        Tracex.x("str_res={0}", str_res);
                        res = true;
                    }

                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e);
                Tracex.x("except {0} ", e);
            }
        // Common exit: closes the session and logs err; 7, meaning no events, is logged as
        // information.
        A0_exit:
            SerialPortManager.EndSession();
            if (err == 0)
            {
            }
            else if (err == 7)
            { //нет событий не ошибка
                LogManager.LogInfo("Answer: {0}", errs);
            }
            else
                LogManager.LogInfo("Answer error: {0}, {1}", err, errs);

            return res;
        }

        /// <summary>
        /// Variant that converts the whole reply rather than the first 250 bytes and accepts only a
        /// "no=" header. It returns the bytes after the header as ByteToStrB text. An empty memory
        /// returns false without an error code, and an empty conversion is err 7 here.
        /// </summary>
        internal bool Read2025_1025_1(TemplateController templateController, ref string str_res)
        {
            bool res = false;
            string loc_cmd = "z25a";
            string str_n0 = "";
            str_res = "";
            byte[] buf = new byte[16 * 1024 * 1024]; //16Mb
            int ae0 = 0; //прочитано
            int ae1 = 0; //начало данных
            int al = 0; //длина данных
            int err =0;
            DataManager.progResult = ProgResult.None;

            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    SerialPortManager.SetDialogCaption(Lang.Warn4027[Lang.lang]);
                    System.Threading.Thread.Sleep(100);
                    SerialPortManager.ClearBuf();
                    SerialPortManager.Write(loc_cmd);

                    System.Threading.Thread.Sleep(100);
                    ae0 = SerialPortManager.Read(ref buf);
                    if (ae0 < 5)
                    {
						err = 1;
                        goto A0_exit;
                    }
                    str_n0 = str.ByteToStr(buf, ae0);
                    if (str_n0 == null || str_n0.Length < 5)
                    {
                        err = 2;
                        goto A0_exit;
                    }
                    int i0 = -1, i1 = -1;
                    // Traces at most the first 15 characters of the reply.
                    string subs = str_n0.Substring(0, Math.Min(15, str_n0.Length));
                    Tracex.x("s0001={0} ", subs);

					// The goto statements leave this try block for the common exit. Its catch
					// ignores any exception from the index search.
					try
					{	
                    i0 = str_n0.IndexOf("no=");
                    if (i0 < 2)
                    {
                        err = 3;
                        goto A0_exit;
                    }
                    i1 = str_n0.IndexOf((char)13, i0);
                    Tracex.x("ind1={0} ind2={1}", i0, i1);
                    if (i1 < i0 + 4)
                    {
                        err = 4;
                        goto A0_exit;
                    }
                    if (i1 > i0 + 8)
                    {
                        err = 5;
                        goto A0_exit;
                    }
					}catch{}

                    ae1 = i1 + 2; //начало данных для записи в файл
                    al = ae0 - ae1; //длина данных
                    i1 = i1 - i0;
                    str_n0 = str_n0.Substring(i0, i1);
                    string str_n = str_n0.Substring(3);
                    int n = 0;
					try
						{
						// Text that is not a number becomes -1 and fails the range check as err 6,
						// instead of reaching the outer catch.
						n = Convert.ToInt32(str_n);
						}catch{ n = -1; }
                    if (n < 0 || n > 1999)
                    {
                        err = 6;
                        goto A0_exit;
                    }
                    LogManager.LogInfo("Answer: {0}", str_n0); //полный ответ
                    LogManager.LogInfo("Количество записей: {0}", n);
                    if (n > 0)
                    {
                        str_res = str.ByteToStrB(buf, ae1, al);
                        if (str_res == null || str_res == "")
                        {
                            err = 7;
                            goto A0_exit;
                        }
                        res = true;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e);
            }
        A0_exit:
            SerialPortManager.EndSession();
            // Only the numeric code is logged; this variant has no message text.
            if (err != 0)
            {
                LogManager.LogInfo("Answer error: {0}", err);
            }
            return res;
        }

        /// <summary>
        /// Chooses the reader by the template's EvCsvLite flag; both fill str_res and return
        /// whether a count and data were found.
        /// </summary>
        internal bool Read2025(TemplateController templateController, ref string str_res)
        {
            bool res = false;
            if (templateController.Info.EvCsvLite)
            {
				res = Read2025_1025(templateController, ref str_res);
            }
            else
            {
				res = Read2025_2025(templateController, ref str_res);
            }
            return res;
        }

        /// <summary>
        /// Sends "z25b" and reads what arrives, with 1000 passed to ReadExisting. Any non-empty
        /// reply counts as success; its content is only logged. EndSession runs even after an
        /// exception.
        /// </summary>
        internal bool Clear2025(TemplateController templateController)
        {
            bool res = false;
            string loc_cmd = "z25b";
            string str_n0 = "";
            DataManager.progResult = ProgResult.None;
            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    SerialPortManager.SetDialogCaption(Lang.Warn4025[Lang.lang]);
                    System.Threading.Thread.Sleep(100);
                    SerialPortManager.ClearBuf();
                    SerialPortManager.Write(loc_cmd);
                    System.Threading.Thread.Sleep(100);
                    str_n0 = SerialPortManager.ReadExisting(1000);
                    LogManager.LogInfo("Answer: {0}", str_n0); //полный ответ
                    res = !string.IsNullOrEmpty(str_n0);
                }

            }
            catch (Exception e)
            {
                LogManager.LogException(e);
            }
            SerialPortManager.EndSession();
            return res;
        }
    }
}
