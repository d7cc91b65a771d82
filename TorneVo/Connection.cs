/*
 * Holds, in static fields, the whole state of one exchange with a slave device: the receive
 * buffers, the current protocol stage and the identity and version strings parsed from replies.
 * WaitAns must be called before a reply arrives, because it clears AnswerCnt and AnswerCode and
 * sets stage_connect. Incoming chunks go through RecAnswerProg into AnswerBuf, then RecAnswer
 * reads the whole buffer according to the stage. RecAnswer sets AnswerCode to 1 on success, or to
 * 2 when an STM-stage reply contains 0x1f.
 */
using System.Text;
using System.IO;

// connection with a slave device

static class Connection
{
    public static FileStream programFile;

    public static int AnswerCnt { get; set; }
    public static int WaitAnswer { get; set; }
    /// <summary>
    /// Sized 4096, but RecAnswerProg stops appending at 1000 bytes.
    /// </summary>
    public static byte[] AnswerBuf = new byte[4096];
    /// <summary>
    /// Scratch window that RecAnswer and RecAnswer1 copy the last 4 or 5 bytes into before testing
    /// for "OK\r\n".
    /// </summary>
    public static byte[] rbuf = new byte[1024];

    public static int AnswerCode { get; set;}
    public static int result { get; set;}
    public static int logger_on { get; set; }
    public static int programming_on { get; set; }
    public static int Device2010Flag { get; set; }
    public static int typeDev { get; set; }
    public static int baud_before_2010 { get; set; }
    public static int TryCountConnect { get; set; }
    public static int stage_connect { get; set; }
    public static int port_usb { get; set; }
    public static int UsbPortOpened { get; set; }
    public static int UsbSilicon { get; set; }
    public static int debfile { get; set; }
    public static int portusb_closed { get; set; }
    public static int waitcnt { get; set; }
    public static int stage_vers { get; set; }
    public static int MessageCode { get; set; }
    public static int num_block;
    public static int numbyte_in_packet;
    public static int SetFlag { get; set; }
    public static int Device8500Full { get; set; }
    public static bool send_ack { get; set; }

    

    /// <summary>
    /// Filled at stage 2 from bytes 4–23 of a 36-byte reply, and compared by
    /// CheckDevice.CheckDevAndFile.
    /// </summary>
    public static string strDeviceFact;
    public static string strNameDevice;
    public static string strVers;
    public static string str_id;

    public static string str_prog;
    public static string str_prog_r;
    public static int number_step;


    // stm
    public static string str_stm;
    public static int stm_len;
    /// <summary>
    /// Copy of the reply for stages 21–23. stm_len holds the reply length even when the copy stops
    /// early at stage 21.
    /// </summary>
    public static byte[] stm_buf = new byte[4096];
    public static byte stm_erase;
    public static int stm_rec;
    public static int ok_cnt;
    public static bool isHex8;
    
    /// <summary>
    /// Resets wait, stage, mode and hex flags. It leaves the device and version strings, the
    /// buffers and the counters not named here as they were.
    /// </summary>
    public static void Init()
    {
        WaitAnswer = 0;
        stage_connect = 0;
        programming_on = 0;
        logger_on = 0;
        UsbPortOpened = 0;
        SetFlag = 0;
        Device8500Full = 0;
        send_ack = false;
        UsbSilicon = 0;

        str_prog_r = "RFA:1";
        ok_cnt = 0;
        isHex8 = false;
        isFormStatus = false;
    }
    private static bool isFormStatus = false;

    public static void toggleHex8()
    {
        if (isHex8) isHex8 = false;
        else isHex8 = true;
    }
    public static void clrHex8()
    {
        isHex8 = false;
    }

    /// <summary>
    /// Returns 1 when the window ends in "OK\r\n". With n = 5 the first byte is read but does not
    /// affect the result. For any n other than 4 or 5 nothing is compared and 1 is returned.
    /// </summary>
    public static int checkAns(byte[] rbuf, int n)
    {
        int res = 1;
        int ind = 0;

        if (n == 5)
        {
            if (rbuf[ind++] != '\r') ;
            if (rbuf[ind++] != 'O') res = 0;
            if (rbuf[ind++] != 'K') res = 0;
            if (rbuf[ind++] != '\r') res = 0;
            if (rbuf[ind++] != '\n') res = 0;
        }
        else if (n == 4)
        {
            if (rbuf[ind++] != 'O') res = 0;
            if (rbuf[ind++] != 'K') res = 0;
            if (rbuf[ind++] != '\r') res = 0;
            if (rbuf[ind++] != '\n') res = 0;
        }
        return res;
    }

    /// <summary>
    /// Performs the same comparison as checkAns.
    /// </summary>
    public static int checkAnsStm(byte[] rbuf, int n)
    {
        int res = 1;
        int ind = 0;

        if (n == 5)
        {
            if (rbuf[ind++] != '\r') ;
            if (rbuf[ind++] != 'O') res = 0;
            if (rbuf[ind++] != 'K') res = 0;
            if (rbuf[ind++] != '\r') res = 0;
            if (rbuf[ind++] != '\n') res = 0;
        }
        else if (n == 4)
        {
            if (rbuf[ind++] != 'O') res = 0;
            if (rbuf[ind++] != 'K') res = 0;
            if (rbuf[ind++] != '\r') res = 0;
            if (rbuf[ind++] != '\n') res = 0;
        }
        return res;
    }


    /// <summary>
    /// Tests every 4-byte window ending at one of the cnt newest bytes. For AnswerCnt = 10 and cnt
    /// = 3, cur_ind runs 8..10, covering windows ending at indexes 7, 8 and 9. It only ever sets
    /// AnswerCode to 1 and never clears it.
    /// </summary>
    public static void RecAnswer1(byte[] bb, int AnswerCnt, int cnt)
    {
        int i;
        int j = 1;
        for (; j <= cnt; j++)
        {
            int cur_ind = AnswerCnt - cnt + j;
            if (cur_ind >= 4)
            {
                for (i = 0; i < 4; i++)
                {
                    rbuf[i] = bb[cur_ind + i - 4];
                }
                if (checkAns(rbuf, 4) != 0)
                {
                    Connection.AnswerCode = 1;
                }
            }
        }
    }

    public static void RecAnswer(byte[] bb, int AnswerCnt, int cnt)
    {
        int i, j, cur_ind, m;

        // The window size is 5 for stages 1 and 11 (a leading byte before "OK\r\n") and 4 for
        // every other stage.
        if (Connection.stage_connect == 1) m = 5;
        else if (Connection.stage_connect == 2) m = 4;
        else if (Connection.stage_connect == 11) m = 5;
        else if (Connection.stage_connect == 12) m = 4;
        else m = 4;

        if (Connection.stage_connect == 4) // узнаем версию встренного ПО
        {
            if (AnswerCnt >= 21)
            {
                // The version is taken only once at least 21 bytes have arrived and the first byte
                // is 'd'. The OK scan below is skipped for stage 4.
                if (bb[0] == 'd')
                {
                    Connection.strVers = TextConverter.ByteToStr(bb, 21);
                }
            }
        }
        else if ((Connection.stage_connect == 5)) // ждем ответ ОК
        {
            Connection.AnswerCode = 1;
        }
        else if (Connection.stage_connect == 2) // узнаем тип встраиваемого ПО
        {
            if (AnswerCnt == 36) 
            {
                // Reads the 20 bytes after a 4-byte header, giving exactly the length that
                // CheckDevice needs (more than 18).
                string buf_str = System.Text.Encoding.UTF8.GetString(bb, 4, 20);
                Connection.strDeviceFact = buf_str;
            }
        }
        else if (Connection.stage_connect == 21)
        {
            // Copies bytes up to and including the first 0x79 (AnswerCode 1) or 0x1f (AnswerCode
            // 2). Because AnswerBuf accumulates, each call rescans from the start.
            for (i = 0; i < AnswerCnt; i++)
            {
                stm_buf[i] = bb[i];
                if (bb[i] == 0x79)
                {
                    Connection.AnswerCode = 1;
                    break;
                }
                else if (bb[i] == 0x1f)
                {

                    Connection.AnswerCode = 2;
                    break;
                }
            }
            stm_len = AnswerCnt;
        }
        else if (Connection.stage_connect == 22)
        {
            int c79 = 0;
            for (i = 0; i < AnswerCnt; i++)
            {
                stm_buf[i] = bb[i];
                if (bb[i] == 0x79)
                {
                    // Success needs a second 0x79. A later 0x1f switches the code to 2, and a
                    // further 0x79 switches it back to 1, so the last of these bytes decides.
                    if(++c79 > 1)
                        Connection.AnswerCode = 1;
                }
                else if (bb[i] == 0x1f)
                {
                    Connection.AnswerCode = 2;
                }
            }
            stm_len = AnswerCnt;
        }
        else if (Connection.stage_connect == 23)
        {
            Connection.AnswerCode = 1;
            for (i = 0; i < AnswerCnt; i++)
            {
                stm_buf[i] = bb[i];
            }
            stm_len = AnswerCnt;
        }


        // Runs after the stage-specific step, so a trailing "OK\r\n" overrides a code of 2 with 1.
        if (Connection.stage_connect != 4)
        {
            j = 1;
            for (; j <= cnt; j++)
            {
                cur_ind = AnswerCnt - cnt + j;
                if (cur_ind >= m)
                {
                    for (i = 0; i < m; i++)
                    {
                        rbuf[i] = bb[cur_ind + i - m];
                    }
                    if (checkAns(rbuf, m) != 0)
                    {
                        Connection.AnswerCode = 1;
                    }
                }
            }
        }
    }

    public static void RecAnswerProg(byte[] bb, int cnt)
    {
        int i;

        for (i = 0; i < cnt; i++)
        {
            // Bytes beyond 1000 are dropped, but cnt is still passed on unchanged.
            if (Connection.AnswerCnt < 1000)
            {
                Connection.AnswerBuf[Connection.AnswerCnt++] = bb[i];
            }
        }
        RecAnswer(Connection.AnswerBuf, Connection.AnswerCnt, cnt);
    }

    public static void WaitAns(byte stage)
    {
        Connection.AnswerCode = 0;
        Connection.AnswerCnt = 0;
        Connection.WaitAnswer = 1;
        Connection.stm_rec = 0;
        Connection.stage_connect = stage;
        // Stages above 20 are the STM stages: they mark STM reception and empty stm_len before any
        // reply is read.
        if (stage > 20)
        {
            Connection.stm_rec = 1;
            Connection.stm_len = 0;
        }
    }
}
