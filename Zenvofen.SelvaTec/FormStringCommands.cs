/*
 * Builds the text commands sent for a device object and picks apart parts of the replies. Each
 * command builder first stores the object number in the shared static numObject. It then forms the
 * body with CmdData, asks CmdHeader for a header that carries the body's byte length, copies
 * header then body into the caller's dst, and returns the byte count. CmdHeader chooses between
 * two header layouts by Pa3.IsG2Enabled(). StrCmdCommand picks a builder from
 * DevManager.CmdControl, while GetFullStat and GetNameDevice extract a length-prefixed body and a
 * version line from received strings.
 */
using System;
using System.Text;
using System.Net.Sockets;
namespace Zenvofen.SelvaTec
{
  class FormStringCommands
  {
      /// <summary>
      /// Object number read by CmdData and by both header builders. Each public builder assigns it
      /// first; a header or body built without that step carries the number left by the previous
      /// call.
      /// </summary>
      private static string numObject;

      /// <summary>
      /// When Pa3.IsG2Enabled() is not true, returns the bare word getobj. Otherwise returns a
      /// comma-separated line that also carries Pa3.G2_login and the value of Sha.G2_GetH().
      /// </summary>
      public static string FillStrGetObj()
      {
          string s = "";
          if (Pa3.IsG2Enabled()!=true)
             s = "getobj";
          else
          {
              String h_logon = Pa3.G2_login;
              string h_pass = Sha.G2_GetH();
              s = String.Format("prosend,getobj,{0},{1}", h_logon, h_pass);
          } 
          return s;
      }

      /// <summary>
      /// Header layout used when Pa3.IsG2Enabled() is true: login, the Sha.G2_GetH() value, object
      /// number and body length. Each field is followed by a comma, so the body bytes can be
      /// appended directly. numObject must already be set.
      /// </summary>
      public static byte[] G2_CmdHeader(int len_cmd)
      {
          String h_logon = Pa3.G2_login;
          String h_pass = Sha.G2_GetH();
          String header = String.Format("prosend,c,{0},{1},{2},{3},", h_logon, h_pass, numObject, len_cmd);
          return Str.StrToByte(header);
      }

      /// <summary>
      /// Header layout used otherwise. It has the same trailing comma but no login field, and it
      /// takes its value from Sha.GetH().
      /// </summary>
      public static byte[] G1_CmdHeader(int len_cmd)
      {
          String h_pass = Sha.GetH();
          String header = String.Format("procmd,{0},{1},{2},", h_pass,numObject, len_cmd);
          return Str.StrToByte(header);
      }

      /// <summary>
      /// len_cmd is the body length written into the header, so the body has to exist first. Every
      /// builder here passes bd.Length from CmdData.
      /// </summary>
      public static byte[] CmdHeader(int len_cmd)
      {
          byte[] h;
          if (Pa3.IsG2Enabled() != true)
          {
              h = G1_CmdHeader(len_cmd);
          }
          else
          {
              h = G2_CmdHeader(len_cmd);
          }
          return h;
      }
      /// <summary>
      /// Wraps a command as 25NV, the object number, a colon and the command. With numObject 1234
      /// and src debt=1, the body is 25NV1234:debt=1.
      /// </summary>
      public static byte[] CmdData(string src)
      {
          string h_data = String.Format("25NV{0}:{1}", numObject,src);
          byte[] bh = Str.StrToByte(h_data);
          return bh;
      }
      /// <summary>
      /// Assembles the status request in a temporary array, logs its text through Tracex, then
      /// copies it to dst. dst must hold at least header plus body bytes, or the copy throws
      /// IndexOutOfRangeException. Returns the number of bytes written.
      /// </summary>
      public static int FillStrReqStatus(string nobj, ref byte[] dst)
      {
          int i;
          int len = 0;
          // Must be set before CmdData and CmdHeader, which both read it.
          numObject = nobj;

          // The body is built before the header because the header embeds the body length.
          byte[] bd = CmdData("reqstatus=0");
          byte[] bcmd = CmdHeader(bd.Length);
          len = bcmd.Length + bd.Length;

          byte[] bpack = new byte[len];
          len = 0;
          for (i = 0; i < bcmd.Length; i++)
          {
              bpack[len++] = bcmd[i];
          }

          for (i = 0; i < bd.Length; i++)
          {
              bpack[len++] = bd[i];
          }
          string s = Str.ByteToStr(bpack, len);
          Tracex.x("\r\n strReqStatus: {0} ", s);
          for (i = 0; i < len; i++)
          {
              dst[i] = bpack[i];
          }

          return len;
      }

      /// <summary>
      /// Writes header then body straight into dst from index 0 and returns their total length. For
      /// example, part 3 and c 1 give the body part3=1. StrCmdCommand passes c as 1, 6 or 3 for
      /// Arm, ArmForce and Disarm.
      /// </summary>
      public static int Arm(string nobj, ref byte[] dst, int part, int c)
      {
          /*
          part3=1       
          */

          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("part");
          ssrc.Append(part);
          ssrc.Append('=');
          ssrc.Append(c);
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }

      /// <summary>
      /// Same layout as Arm with the body debt=c. StrCmdCommand uses 1 for DebtOn and 0 for
      /// DebtOff.
      /// </summary>
      public static int Debt(string nobj, ref byte[] dst, int c)
      {
          /*
          debt=1

          */
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("debt");
          ssrc.Append('=');
          ssrc.Append(c);
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }

      /// <summary>
      /// Body is out, the output number, =, c, then min and sec each padded to two digits by d2.
      /// For example, nOut 1, c 1, min 5 and sec 30 give out1=10530. Values of 100 or more are not
      /// cut, so the field simply grows wider.
      /// </summary>
      public static int TurnOnOut(string nobj, ref byte[] dst, int nOut, int c, int min, int sec)
      {
          /*
          OUT1=1012 
          */
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("out");
          ssrc.Append(nOut);
          ssrc.Append('=');
          ssrc.Append(c);
          ssrc.AppendFormat("{0:d2}", min);
          ssrc.AppendFormat("{0:d2}", sec);
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }

      /// <summary>
      /// Body is sendsms= followed by telephon as given, so an empty number still yields sendsms=.
      /// </summary>
      public static int ReqSms(string nobj, ref byte[] dst, string telephon)
      {
          /*
           sendsms=телефон
           */
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("sendsms");
          ssrc.Append('=');
          ssrc.Append(telephon);
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }
      /// <summary>
      /// sendsms=телефон&boot=файл обновления
      /// </summary>
      /// <param name="file">файл обновления</param>
      /// <param name="telephon">телефон для sendsms</param>
      public static int Boot(string nobj, ref byte[] dst, string file, string telephon)
      {
          /*
           sendsms=телефон&boot=файл обновления
           */
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          // An empty telephone drops the sendsms part and its & separator, leaving only boot= plus
          // the file name.
          if (telephon != "")
          {
              ssrc.Append("sendsms");
              ssrc.Append('=');
              ssrc.Append(telephon);
              ssrc.Append('&');
          }
          ssrc.Append("boot=");
          // An empty file name leaves the body ending at boot=.
          if (file != "")
          {
              ssrc.Append(file);
          }
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }
      /// <summary>
      /// Body is online= followed by ipAddr unchanged.
      /// </summary>
      public static int Slave(string nobj, ref byte[] dst, string ipAddr)
      {
          /*
           online=адрес    
          */
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("online");
          ssrc.Append('=');
          ssrc.Append(ipAddr);
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }
      /// <summary>
      /// Fixed body with no parameters, framed by the usual header.
      /// </summary>
      public static int Reload(string nobj, ref byte[] dst)
      {
          /*
            rst5454 
            */
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("rst5454");
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }

      /// <summary>
      /// Форматирование строки с командой по состоянию глобальных переменых из Devman, выбранному действию пользователя
      /// </summary>
      public static int StrCmdCommand(string nobj, ref byte[] dst)
      {
          int bufsize = 0;
          // Chooses a builder by DevManager.CmdControl. TurnOut passes Pa3.nOut + 1 with c 1, min
          // 0 and sec 2, so nOut 0 gives out1=10002. A value that matches no branch leaves bufsize
          // at 0, so the caller receives 0 and dst is not written.
          if (DevManager.CmdControl == DevManager.Gctrl.TurnOut)
              bufsize = TurnOnOut(nobj, ref dst, Pa3.nOut + 1, 1, 0, 2);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.Arm)
              bufsize = Arm(nobj, ref dst, Pa3.nPart, 1);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.ArmForce)
              bufsize = Arm(nobj, ref dst, Pa3.nPart, 6);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.Disarm)
              bufsize = Arm(nobj, ref dst, Pa3.nPart, 3);
          else          
          if (DevManager.CmdControl == DevManager.Gctrl.DebtOn)
              bufsize = Debt(nobj, ref dst,1);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.DebtOff)
              bufsize = Debt(nobj,ref dst, 0);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.ReqSms)
              bufsize = ReqSms(nobj, ref dst, Properties.Settings.Default.TelephonSms);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.Boot)
              bufsize = Boot(nobj, ref dst, Pa3.bootVers, Properties.Settings.Default.TelephonSms);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.Slave)
              bufsize = Slave(nobj, ref dst, Properties.Settings.Default.SlaveAddress);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.EventsClear)
              bufsize = EvClear(nobj, ref dst);
          else
          if (DevManager.CmdControl == DevManager.Gctrl.Reload)
              bufsize = Reload(nobj, ref dst);
          return bufsize;
      }

      /// <summary>
      /// xboot=
      /// </summary>
      public static int Xboot(string nobj, ref byte[] dst)
      {
          // Body is xboot= with an empty value, sent with the usual header.
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          byte[] bb = new byte[1024];
          for(i=0;i<400;i++)
          {
              bb[i] = (byte)'1';
          }
          ssrc.Append("xboot=");
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }


      /// <summary>
      /// Fixed-body command reached from StrCmdCommand for EventsClear.
      /// </summary>
      public static int EvClear(string nobj, ref byte[] dst)
      {
          int i;
          int len = 0;

          numObject = nobj;
          StringBuilder ssrc = new StringBuilder();
          ssrc.Append("ev2025clear");
          string strData = ssrc.ToString();
          int len_cmd = Encoding.Default.GetByteCount(strData);

          byte[] bd = CmdData(strData);
          byte[] bcmd = CmdHeader(bd.Length);
          for (i = 0; i < bcmd.Length; i++)
          {
              dst[len++] = bcmd[i];
          }
          for (i = 0; i < bd.Length; i++)
          {
              dst[len++] = bd[i];
          }
          return len;
      }

      /// <summary>
      /// выделение полной строки из ответа сервера
      /// формат ответа на GETOBJ-запросы:
      /// в самом начале строки до запятой - длина остатка строки
      /// и дальше сразу тело объекта
      /// </summary>
      public static string GetFullStat(string stat)
      {
          string fullStat = "";
          int len_cmd, len_real = 0;
          int k;
          // The reply starts with a decimal length, a comma, then the body. For
          // 12,ABCDEFGHIJKLrest the comma is at index 2, len_real is 12, and the result is
          // ABCDEFGHIJKL.
          k = stat.IndexOf(',');
          // No comma, or a comma past index 4 (a prefix longer than four characters), gives an
          // empty result.
          if ((k == -1) || (k > 4))
          {
              return fullStat;
          }
          string s1 = stat.Substring(0, k);
          // A prefix that does not parse leaves len_real at 0, which the next check rejects.
          try
          {
              len_real = Convert.ToInt32(s1);
          }
          catch (System.Exception e1)
          {
              e1.ToString();
          }
          // Lengths under 10, including negative and unparsed ones, give an empty result.
          if (len_real < 10)
          {
              return fullStat;
          }
          k++;
          // If fewer characters follow the comma than the prefix declares, an empty string is
          // returned rather than a partial body.
          if (stat.Length - k < len_real)
          {
              return fullStat;
          }
          fullStat = stat.Substring(k, len_real);

          return fullStat;
      }

      /// <summary>
      /// Проверяет - возможно, строка является версией устройства
      /// </summary>
      public static string checkDV(string s2)
      {
          string nd1 = "";
          // Accepts only strings of 13, 14 or 15 characters with v at index 4, 5 or 6 and dots 3
          // and 6 places after it. ABCDv01.02.03 passes unchanged; anything else yields an empty
          // string.
          if ((s2.Length == 13) && (s2[4] == 'v') && (s2[7] == '.') && (s2[10] == '.'))
          {
              nd1 = s2;
          }
          else
              if ((s2.Length == 14) && (s2[5] == 'v') && (s2[8] == '.') && (s2[11] == '.'))
              {
                  nd1 = s2;
              }
              else
                  if ((s2.Length == 15) && (s2[6] == 'v') && (s2[9] == '.') && (s2[12] == '.'))
                  {
                      nd1 = s2;
                  }
          return nd1;
      }
      public static string GetNameDevice(string s1)
      {
          string name_dv = "";
          string nd1 = "";
          // Needs at least 12 characters and a CRLF. The text before the first CRLF is checked
          // first.
          if (s1.Length < 12)
              return "";
          int k = s1.IndexOf("\r\n");
          if (k == -1)
              return "";
          nd1 = checkDV(s1.Substring(0, k));
          if (nd1 == "")
          {
              // If the first line fails, the second line is tried. When that line has no CRLF,
              // IndexOf returns -1, Substring throws ArgumentOutOfRangeException, and the method
              // returns an empty string.
              try
              {
                  //попытка прочитать второй str
                  s1 = s1.Substring(k + 2);
                  k = s1.IndexOf("\r\n");
                  nd1 = checkDV(s1.Substring(0, k));
              }
              catch (Exception)
              {
                  return "";
              }
          }
          // A failed check reaches here as an empty string and is rejected by this length test.
          if (nd1.Length < 12)
              return "";
          // Rebuilds the name as a space, the text before v, a space and the 8 characters after v.
          // ABCDv01.02.03 becomes a leading space followed by ABCD 01.02.03.
          if (nd1[4] == 'v')
          {
              name_dv = " "+ nd1.Substring(0, 4) + " " + nd1.Substring(5, 8);
          }
          else if (nd1[5] == 'v')
          {
              name_dv = " " + nd1.Substring(0, 5) + " " + nd1.Substring(6, 8);
          }
          else if (nd1[6] == 'v') {
                            name_dv = " " + nd1.Substring(0, 6) + " " + nd1.Substring(7, 8);
          }
          return name_dv;
      }

  }

    class PassControlLang
    {
    }
}
