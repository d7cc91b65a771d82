/*
 * Keeps the shared state of a request/answer exchange with a device. WaitAns clears the counters
 * and sets stage_connect before an answer is expected. RecAnswerProg then appends each incoming
 * chunk to AnswerBuf and passes the whole buffer to RecAnswer. RecAnswer interprets it according
 * to stage_connect and sets ans to 1 for a good answer or 2 for a NACK. The caller must set the
 * stage first, because it decides how the same bytes are read.
 */
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;


static class conn
{


   /// <summary>
   /// Count of bytes collected in AnswerBuf since the last WaitAns.
   /// </summary>
   public static int AnswerCnt{get;set;}
   public static int WaitAnswer { get; set; }
   public static FileStream fs_prg;
   public static int num_block;
   public static int numbyte_in_packet;
   /// <summary>
   /// Stays 0 after WaitAns until RecAnswer sees an answer: 1 for an OK or ACK answer, 2 for a
   /// NACK.
   /// </summary>
   public static int ans{get;set;}
   public static int result{get;set;}
   public static int logger_on{get;set;}
   public static int programming_on{get;set;}
   public static int dg2010{get;set;}
   public static int typeDev{get;set;}
   public static string strDeviceFact;
   public static string strNameDevice;
   public static string strVers;
   public static string str_id;
   public static string str_prog;
   public static string str_prog_r;

   public static int baud_before_2010{get;set;}

   public static int TryCountConnect{get;set;}
   /// <summary>
   /// Selects how RecAnswer reads incoming bytes. Values above 20 also make WaitAns start capture
   /// into stm_buf.
   /// </summary>
   public static int stage_connect{get;set;}

   public static int port_usb{get;set;}
   public static int UsbPortOpened{get;set;}
   public static int UsbSilicon{get;set;}
   public static int debfile{get;set;}
   public static int portusb_closed{get;set;}
   public static int waitcnt{get;set;}
   public static int stage_vers{get;set;}
   public static int number_step;
   public static int msg { get; set; }
   public static int set { get; set; }
   public static int f8500full { get; set; }
   public static bool send_ack { get; set; }

   public static string str_stm;
   public static int stm_len;
   public static byte stm_erase;
   public static byte stm_pid;
   public static int stm_rec;
   public static int ok_cnt;
   /// <summary>
   /// AnswerBuf has room for 4096 bytes, but RecAnswerProg stops filling it at 1000. rbuf is
   /// scratch space for the OK test, and stm_buf holds a copy of stage 21 to 23 answers.
   /// </summary>
   public static byte[] AnswerBuf = new byte[4096];
   public static byte[] rbuf = new byte[1024];
   public static byte[] stm_buf = new byte[4096];
    // ***************  работа с форматом 8bit и 7bit  *************************

    public static bool isHex8;


    /// <summary>
    /// Resets the session fields to their idle values, including the private isFormStatus flag and
    /// the photo and task counters.
    /// </summary>
    public static void Init()
    {
       
        WaitAnswer = 0;
        stage_connect = 0;
        programming_on = 0;
        logger_on = 0;
        UsbPortOpened = 0;
        set = 0;
        f8500full = 0;
        send_ack = false;
        UsbSilicon = 0;
        str_prog_r = "RFA:1";
        ok_cnt = 0;
        isHex8 = false;
        isFormStatus = false;
        fileTsk = 0;
        kamOneFoto = 0;
        kamFoto = 0;
    }


    public static void toggleHex8()
    {
        if (isHex8)
            isHex8 = false;
        else
            isHex8 = true;
    }

    public static void clrHex8()
    {
        isHex8 = false;
    }

    /// <summary>
    /// Returns 1 unless a checked byte differs from "OK\r\n". With n = 5 the first byte is skipped,
    /// so {'&gt;', 'O', 'K', 0x0D, 0x0A} returns 1. Any n other than 4 or 5 returns 1 without
    /// checking anything.
    /// </summary>
    public static int checkAns(byte[] rbuf, int n)
    {
        int q = 1;
        int j= 0;

        if (n == 5)
        {
            j++;
            if (rbuf[j++] != 'O') q = 0;
            if (rbuf[j++] != 'K') q = 0;
            if (rbuf[j++] != 0x0d) q = 0;
            if (rbuf[j++] != 0x0a) q = 0;
        }
        else if (n == 4)
        {
            if (rbuf[j++] != 'O') q = 0;
            if (rbuf[j++] != 'K') q = 0;
            if (rbuf[j++] != 0x0d) q = 0;
            if (rbuf[j++] != 0x0a) q = 0;
        }
        
        return q;
    }
    /// <summary>
    /// Applies the same test as checkAns.
    /// </summary>
    public static int checkAnsStm(byte[] rbuf, int n)
    {
        int q = 1;
        int j = 0;

        if (n == 5)
        {
            j++;
            if (rbuf[j++] != 'O') q = 0;
            if (rbuf[j++] != 'K') q = 0;
            if (rbuf[j++] != 0x0d) q = 0;
            if (rbuf[j++] != 0x0a) q = 0;
        }
        else if (n == 4)
        {
            if (rbuf[j++] != 'O') q = 0;
            if (rbuf[j++] != 'K') q = 0;
            if (rbuf[j++] != 0x0d) q = 0;
            if (rbuf[j++] != 0x0a) q = 0;
        }

        return q;
    }


    /// <summary>
    /// For each of the cnt newest bytes, tests the 4 bytes that end just before it. For example,
    /// AnswerCnt 10 and cnt 3 give cc = 8, 9 and 10, which test bb[4..7], bb[5..8] and bb[6..9]. A
    /// match sets ans to 1.
    /// </summary>
    public static void RecAnswer1(byte[] bb, int AnswerCnt, int cnt)
    {
        int cc;

            for (int i = 1; i <= cnt; i++)
            {
                cc = AnswerCnt - cnt + i;
                if (cc >= 4)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        rbuf[j] = bb[cc + j - 4];
                    }

                    if (checkAns(rbuf, 4) != 0)
                    {
                        ans = 1;
                    }
                }
            }
    }

    public static void RecAnswer(byte[] bb, int AnswerCnt, int cnt)
    {
        int cc,n;
        int numcnt;
        // Stages 1 and 11 use a 5-byte window whose first byte checkAns ignores; every other stage
        // uses 4 bytes.
        if (stage_connect == 1)
        {
            numcnt = 5;
        }
        else if (stage_connect == 2)
        {
            numcnt = 4;
        }
        else if (stage_connect == 11)
        {
            numcnt = 5;
        }
        else if (stage_connect == 12)
        {
            numcnt = 4;
        }
        else
        {
            numcnt = 4;
        }

        if (stage_connect == 4)
        {
            // Stage 4 keeps a version string whose first byte is 0x64. The string is 21 bytes, or
            // 22 when byte 21 is an ASCII digit. This stage returns before the OK scan, so it
            // never sets ans.
            if ((AnswerCnt==21)&&(bb[0]==0x64))
            {
                strVers = TextConverter.ByteToStr(bb, 21);
            }
            if ((AnswerCnt>21)&&(bb[0]==0x64))
            {
                if ((bb[21]>0x2f)&&(bb[21]<0x3a))
                {
                    strVers = TextConverter.ByteToStr(bb, 22);
                }
                else
                {
                    strVers = TextConverter.ByteToStr(bb, 21);
                }
            }
            return;
        }
        else if (stage_connect == 5)
             {
                 ans = 1;
             }
        else if (stage_connect == 2)
        {
            // Only an answer of exactly 36 bytes is used here; its bytes 4 to 23 are taken as
            // UTF-8 text.
            if (AnswerCnt == 36)
            strDeviceFact = Encoding.UTF8.GetString(bb, 4 , 20);
        }
        else if (stage_connect == 21)
        {
            // Copies bytes until the first ACK or NACK. stm_len still gets the full count, even
            // when the copy stopped early.
            for (n = 0; n < AnswerCnt; n++)
            {
                stm_buf[n] = bb[n];
                if (bb[n] == 0x79)//ACK
                {
                    ans = 1;
                    break;
                }
                else if (bb[n] == 0x1f)//NACK
                {
                    ans = 2;
                    break;
                }
            }
            stm_len = AnswerCnt;
        }
        else if (stage_connect == 22)
        {
            // Here ans becomes 1 only from the second ACK on, while a NACK sets 2. Whichever of
            // these comes last in the buffer decides the value.
            int ack_cnt = 0;
            for (n = 0; n < AnswerCnt; n++)
            {
                stm_buf[n] = bb[n];
                if (bb[n] == 0x79)//ACK
                {
                    if (++ack_cnt > 1)
                    {
                        ans = 1;
                    }
                }
                else if (bb[n] == 0x1f)//NACK
                {
                    ans = 2;
                }
            }
            stm_len = AnswerCnt;
        }
        else if (stage_connect == 23)
        {
            ans = 1;
            for (n = 0; n < AnswerCnt; n++)
            {
                stm_buf[n] = bb[n];
            }
            stm_len = AnswerCnt;
        }
        
        // Runs for every stage except 4. It can set ans to 1 on an "OK\r\n" tail even after an
        // ACK/NACK branch above has set ans.
        for (int i = 1; i <= cnt; i++)
        {
            cc = AnswerCnt - cnt + i;
            if (cc >= numcnt)
            {
                for (int j = 0; j < numcnt; j++)
                {
                    rbuf[j] = bb[cc + j - numcnt];
                }

                if (checkAns(rbuf, numcnt) != 0)
                {
                    ans = 1;
                }
            }
        }
    }

    /// <summary>
    /// Appends incoming bytes until AnswerCnt reaches 1000, and drops the rest. It then rescans the
    /// whole buffer, with cnt marking the newest bytes.
    /// </summary>
    public static void RecAnswerProg(byte[] bb, int cnt)
    {
        for (int i = 0; i < cnt; i++)
        {
            if (AnswerCnt < 1000)
            {
                AnswerBuf[AnswerCnt++] = bb[i];

            }
        }
        conn.RecAnswer(conn.AnswerBuf, conn.AnswerCnt, cnt);
    }

   

   /// <summary>
   /// Must run before the answer arrives: it zeroes ans and AnswerCnt and sets the stage. Stages
   /// above 20 also set stm_rec and clear stm_len.
   /// </summary>
   public static void WaitAns(byte stage)
   {
       ans = 0;
       AnswerCnt = 0;
       WaitAnswer = 1;
       stm_rec = 0;
       stage_connect = stage;
       if (stage > 20)
       {
           stm_rec = 1;
           stm_len = 0;
       }
   }



   private static bool isFormStatus; // Если true - то запуск состоялся из окна настройки
   public static int fileTsk;
   public static int kamOneFoto;
   public static int kamFoto;
}
