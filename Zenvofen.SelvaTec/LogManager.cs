/*
 * Sends log messages to a status-bar label and a log window, adding a prefix for each message type
 * and showing a matching system icon. Text is formatted once when it arrives. It is then either
 * held in a buffer while buffer mode is on or shown at once. BufferEnd turns the mode off and
 * replays the held entries in the order they arrived. The Binds methods write field-binding traces
 * straight to the window, and skip them while the field's template controller is loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
  internal static class LogManager
  {
    /// <summary>
    /// Icons are indexed by the LogType value, so the order they are added in must follow the enum:
    /// INFO 0, WARNING 1, ERROR 2, EXCEPTION 3, REC 4, GPRS 5.
    /// </summary>
    private static ImageList imageList;
    private static StringBuilder log;
    /// <summary>
    /// Entries hold text that is already formatted. Replay passes no arguments, so braces in that
    /// text are not formatted a second time.
    /// </summary>
    private static List<KeyValuePair<LogType, string>> buffer;
    private static bool bufferMode;

    static LogManager()
    {
      imageList = new ImageList();
      log = new StringBuilder();
      buffer = new List<KeyValuePair<LogType, string>>();
      bufferMode = false;

      imageList.Images.Add(SystemIcons.Information);
      imageList.Images.Add(SystemIcons.Warning);
      imageList.Images.Add(SystemIcons.Error);
      imageList.Images.Add(SystemIcons.Error);
      imageList.Images.Add(SystemIcons.Information);
      imageList.Images.Add(SystemIcons.Information);
    }

    enum LogType { INFO, WARNING, ERROR, EXCEPTION, REC, GPRS }

    public static ToolStripStatusLabel StatusStripMessages { get; set; }
    public static LogWindow LogWindow { get; set; }

    private static void Log(LogType t, string s, params object[] args)
    {
      // Formatting happens only when arguments are given, so text with literal braces and no
      // arguments passes through unchanged. With arguments, a placeholder with no matching
      // argument throws a FormatException.
      if (args.Length > 0)
        s = String.Format(s, args);

      if (bufferMode)
      {
        buffer.Add(new KeyValuePair<LogType, string>(t, s));
        return;
      }

      StringBuilder sb = new StringBuilder();
      switch (t)
      {
        case LogType.INFO: 
          sb.Append("Info: "); 
          break;
        case LogType.REC:
          sb.Append("Rec: ");
          break;
        case LogType.WARNING: 
          sb.Append("Warning: "); 
          break;
        case LogType.ERROR: 
          sb.Append("Error: "); 
          break;
        case LogType.EXCEPTION: 
          sb.Append("Except: "); 
          break;
        case LogType.GPRS:
          sb.Append("Gprs: ");
          break;
      }
      sb.Append(s);

      if (StatusStripMessages != null)
      {
        StatusStripMessages.Image = imageList.Images[(int)t];
        StatusStripMessages.Text = "     " + sb.ToString();
      }

      // The line break is added after the status label is set, so the label shows a single line
      // while the window gets one line per entry.
      sb.Append("\r\n");
        if (LogWindow != null)
            Program.LogWindow.AppendText(sb.ToString());

    }

    public static void LogInfo(string s, params object[] args)
    {
      Log(LogType.INFO, s, args);
    }

    public static void LogRec(string s, params object[] args)
    {
      Log(LogType.REC, s, args);
    }

    public static void LogWarning(string s, params object[] args)
    {
      Log(LogType.WARNING, s, args);
    }

    public static void LogError(string s, params object[] args)
    {
      Log(LogType.ERROR, s, args);
    }

    public static void LogException(Exception e)
    {
      Log(LogType.EXCEPTION, e.Message);
    }

    public static void LogGprs(string s, params object[] args)
    {
      Log(LogType.GPRS, s, args);
    }

    private static void LogBindsBase(string s, params object[] args)
    {
      // The prefix is part of the format string, so it goes through String.Format along with the
      // message.
      s = @"[Binds] " + s;
      if (args.Length > 0)
        s = String.Format(s, args);
        if (LogWindow != null)
            LogWindow.AppendText(s);

    }

    internal static void LogBinds(BaseField f, string s)
    {
      if (!f.TemplateController.Loading)
        LogBindsBase(s + "\r\n");
    }

    public static void LogBindsText(BaseField f, string s)
    {
      if (!f.TemplateController.Loading)
        LogBindsBase(@"[{0}] {1}" + "\r\n", f.Name, s);
    }

    /// <summary>
    /// Ends with a space instead of a line break, so a LogBindsOut call that follows continues the
    /// same line, e.g. "[Binds] Speed : 5 [Binds] =&gt; Limit : 10".
    /// </summary>
    public static void LogBindsIn(BindAction action, BaseField fIn)
    {
      if (!fIn.TemplateController.Loading && action.Loggable)
        LogBindsBase(@"{0} : {1} ", fIn.Name, fIn.Value);
    }

    public static void LogBindsOut(BindAction action, BaseField fOut, object val)
    {
      if (!fOut.TemplateController.Loading && action.Loggable)
        LogBindsBase(@"=> {0} : {1}" + Environment.NewLine, fOut.Name, val);
    }

    internal static void BufferBegin()
    {
      bufferMode = true;
    }

    internal static void BufferEnd()
    {
      // The mode is switched off first. Otherwise Log would add each replayed entry back into the
      // list being enumerated, and the foreach would throw an InvalidOperationException.
      bufferMode = false;
      foreach (var keyValuePair in buffer)
      {
        Log(keyValuePair.Key, keyValuePair.Value);
      }
      buffer.Clear();
    }

    internal static void ClearStatus()
    {
      if (StatusStripMessages != null)
      {
          StatusStripMessages.Image = null;
          StatusStripMessages.Text = null;
      }
    }
  }
}
