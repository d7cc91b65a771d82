/*
 * Defines template fields that keep text values in a device memory image. Each field reads its
 * settings from template XML, checks input against length limits and a regular expression, and
 * builds a Windows Forms control. Dump converts the value to bytes and Undump converts it back.
 * The phone and hex variants reuse half-byte packing from their base classes and override only the
 * pattern and the PreDump/PostUndump text mapping. Passcode and access-code fields XOR their first
 * bytes with fixed per-position keys but leave '0' bytes unchanged, while the hint field XORs
 * every written byte with one key. Undump always ends by running CheckValue and throws
 * FieldUndumpCovertionException if the decoded text fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Xml;

using Zenvofen.SelvaTec.Forms;

namespace Zenvofen.SelvaTec {
  /// <summary>
  /// Phone-number field stored as half-byte digits: '+' and '*' are mapped to the hex digits A and
  /// C, and B marks the end of a number that is shorter than the field.
  /// </summary>
  class PhoneStringAField: HalfByteStringField {

    /// <summary>
    /// Allows an optional leading '+' followed by digits and '*', so "+7*12" passes but "7+1" does
    /// not; an empty string also matches.
    /// </summary>
    Regex regex = new Regex(@"^\+?[0-9*]*$");
    override protected Regex Regex { get { return regex; } }
    override protected string RegexMess { get { return "Допустимы только цифры,'*' и необязательный '+' в начале"; } }

    /// <summary>
    /// Rejects non-strings and pattern failures here, then passes the text on to the base
    /// CheckValue for the remaining checks.
    /// </summary>
    override protected bool CheckValue(Object value) {
      string s0 = value as string;
      // конвертировать в строку
      if(s0 == null) { LogManager.LogError("Неверный тип значения"); return false; }
      if (!checkRegex(s0))
        return false;
      return base.CheckValue(s0);
    }

    /// <summary>
    /// Maps the phone text to hex digits before packing: with bn = 6, "+12*" becomes "+12*B" and
    /// then "A12CB". The B terminator is added only when the text is non-empty and shorter than bn,
    /// so a full-length number carries none.
    /// </summary>
    override protected string PreDump(string v) {
      if (v.Length > 0 && v.Length < maxLen) v += "B";
      return v.Replace('+', 'A').Replace('*', 'C');
    }
    /// <summary>
    /// Reverses PreDump: the text is cut at the first B, then A and C turn back into '+' and '*'.
    /// With no B the field holds a full-length number, or the empty string when all its digits are 0.
    /// </summary>
    override protected string PostUndump(string v) {
      int ib = v.IndexOf('B');
      if (ib >= 0) v = v.Substring(0, ib);
      else if (v.Trim('0') == "") v = "";
      return v.Replace('A', '+').Replace('C', '*');
    }

  }

  // класс HalfByteStringTmField
  class HalfByteStringTmField: HalfByteStringField {

    /// <summary>
    /// Same shape as the phone pattern but admits the hex letters A-F, keeping the optional leading
    /// '+'.
    /// </summary>
    Regex regex = new Regex(@"^\+?[0-9A-F]*$");
    override protected Regex Regex { get { return regex; } }
    override protected string RegexMess { get { return "Допустимы только цифры и A-F"; } }

    /// <summary>
    /// Rejects non-strings and pattern failures, then applies the base CheckValue.
    /// </summary>
    override protected bool CheckValue(Object value) {
      string s0 = value as string;
      // конвертировать в строку
      if(s0 == null) { LogManager.LogError("Неверный тип значения"); return false; }
      if (!checkRegex(s0))
        return false;
      return base.CheckValue(s0);
    }

    /// <summary>
    /// Builds a single-line text box wide enough for bn 'W' characters and hands it to AddTextBoxTm
    /// after adding it to valueControls.
    /// </summary>
    protected override Control CreateControls(Control parent) {
      TextBox tb = new TextBox();
      tb.Font = TemplateController.FontText;
      tb.Margin = TemplateController.PaddingAll;
      // Tm: Null-terminated версии: входящее значение: 24 символа, байтов 23, нужно для hex24bi соотвествия.
      tb.MaxLength = eol ? maxLen-1 : maxLen;
      tb.Multiline = false;
      tb.Dock = DockStyle.Left;
      // измерить размер
      Size auf = TextRenderer.MeasureText( new string('W',maxLen), tb.Font);
      // и сделать
      tb.Width = auf.Width;
      valueControls.Add(new List<Control>() { tb });
      AddTextBoxTm(tb);
      return tb;
    }
  }

  // класс PasscodeField
  class PasscodeField: ByteStringField {

    /// <summary>
    /// Each field instance owns one button and one dialog; the button shows the current code and
    /// clicking it opens the dialog.
    /// </summary>
    Button button = new Button();

    PasscodeDialog dialog = new PasscodeDialog();

    protected override Control CreateControls(Control parent) {
      button.Click += new EventHandler(button_Click);
      valueControls.Add(new List<Control>() { button });
      return button;
    }
    /// <summary>
    /// Shows the dialog repeatedly until the user cancels or enters an acceptable code. An empty
    /// entry becomes "0000", and the text must then match the pattern and have between bnMin and bn
    /// characters. A failed check leaves an error message in the dialog and, because DialogResult
    /// is still OK, the dialog opens again; only a valid code is assigned to ValueAndControl before
    /// returning.
    /// </summary>
    private void button_Click(object sender, EventArgs e) {
      dialog.CodeTextBox0.Text = "";
      dialog.CodeTextBox0.MaxLength = maxLen;
      dialog.CodeTextBox0.TextChanged += new EventHandler(TextChanged);
      dialog.CodeTextBox0.PreviewKeyDown += new PreviewKeyDownEventHandler(PreviewKeyDown);
      dialog.CodeTextBox1.TextChanged += new EventHandler(TextChanged);
      dialog.CodeTextBox1.PreviewKeyDown += new PreviewKeyDownEventHandler(PreviewKeyDown);
      // выделить текст в первом поле
      dialog.CodeTextBox0.Select();
      // показать пользователю
      dialog.ErrorMessage.Text = "";
      // DialogResult is seeded with OK so that the loop body runs at least once.
      dialog.DialogResult = DialogResult.OK;
      while (dialog.DialogResult == DialogResult.OK) {
        dialog.CodeTextBox0.Focus();
        dialog.ShowDialog();
        // check result
        if (dialog.DialogResult == DialogResult.OK) {
          if (dialog.CodeTextBox0.Text.Length == 0) {
            // passcode is '0000'
            dialog.CodeTextBox0.Text = "0000";
          }
          if (checkRegex(dialog.CodeTextBox0.Text)) {
            // Length limits are checked only after the pattern passes; a pattern failure leaves
            // checkRegex's message in the dialog instead.
            if (dialog.CodeTextBox0.Text.Length < minLen) {
              dialog.ErrorMessage.Text = "Количество символов меньше чем " + minLen.ToString();
            }
            else if (dialog.CodeTextBox0.Text.Length > maxLen) {
              dialog.ErrorMessage.Text = "Количество символов больше чем " + maxLen.ToString();
            } else {
              ValueAndControl = dialog.CodeTextBox0.Text;
              return;
            }
          }
        }
      }
    }
    /// <summary>
    /// Shows bn spaces when the code is all '0' characters, the real code when SetUser.ShowCodes is
    /// set, and otherwise bn asterisks. With bn = 4, "0000" shows as four spaces and "1234" as
    /// "****".
    /// </summary>
    protected override void ValueToCotrol(List<Control> cc) {
      if (strValue == new string('0', maxLen)) {
        button.Text = new string(' ', maxLen);
      } else {
        if (SetUser.ShowCodes)
          button.Text = strValue;
        else
          button.Text = new string('*', maxLen);
      }
    }

    /// <summary>
    /// Reports a pattern failure in the dialog's error label, using RegexMess when it is set and a
    /// generic format message otherwise.
    /// </summary>
    protected override bool checkRegex(string v) {
      if (Regex != null && !Regex.IsMatch(v)) {
        if(RegexMess != null) dialog.ErrorMessage.Text = RegexMess;
        else dialog.ErrorMessage.Text = "Неверный формат строки";
        return false;
      }
      return true;
    }
    /// <summary>
    /// Clears the dialog's error label rather than any status line, since passcode input is
    /// reported through the dialog.
    /// </summary>
    protected override void ClearError() {
      dialog.ErrorMessage.Text = "";
    }
    /// <summary>
    /// The value is set from the dialog in button_Click, so there is nothing to read from the
    /// button here.
    /// </summary>
    protected override void ControlToValue(Control c) {
    }
    /// <summary>
    /// Returns the stored value, because the button text may be masked or blank and is not the code
    /// itself.
    /// </summary>
    protected override object ControlValue(Control c) {
      return strValue;
    }
    /// <summary>
    /// Encodes s with enc and writes at most bn bytes, also limited by the room left in dump after
    /// startByte. Only positions 0 to 3 are transformed: a zero byte becomes '0' (0x30), and any
    /// byte other than '0' is XORed with a key fixed for its position, so '0' digits are stored as
    /// plain 0x30. Bytes from index 4 onward are copied unchanged.
    /// </summary>
    protected override void Dump(byte[] dump) {
      // dump
      byte[] bytes;
      int j;
      
      try {
        bytes = encoding.GetBytes(strValue);
      } catch (Exception e) {
        throw new FieldDumpCovertionException(this, strValue, e.Message);
      }
      
      // Example: with bn = 4, s = "12" and ample room, j = 2, so only two bytes are written and
      // the rest of the field keeps its earlier contents.
      j = Math.Min(Math.Min(maxLen, bytes.Length), dump.Length - startByte);

      // проверяем, не является ли кодовое слово пустым - тогда начальные символы тоже пустые
      for (int i = 0; i < 4 && i < bytes.Length; i++)
        if (bytes[i] != 0 && bytes[i] != 48)
          break;	// где-то в кодовом слове обнаружен непустой символ

      for (int i = 0; i < j; i++) {
        // кодируем символ
        byte tmp = bytes[i];

        // A zero byte is first turned into '0' so that it is stored as 0x30 and not XORed.
        if (i == 0) {
          if (tmp == 0x00) tmp = 0x30;  // убираем NULLы
          if (tmp != 0x30) tmp ^= 0xCA;
        } else if (i == 1) {
          if (tmp == 0x00) tmp = 0x30;
          if (tmp != 0x30) tmp ^= 0xA5;
        } else if (i == 2) {
          if (tmp == 0x00) tmp = 0x30;
          if (tmp != 0x30) tmp ^= 0x53;
        } else if (i == 3) {
          if (tmp == 0x00) tmp = 0x30;
          if (tmp != 0x30) tmp ^= 0xDE;
        }

        dump[startByte + i] = tmp;
      }
    }
    /// <summary>
    /// Copies bn bytes from startByte, reverses the position keys on the first four, decodes with
    /// enc and cuts the text at the first NUL. Because XOR with the same key undoes itself,
    /// applying the keys Dump used restores each changed byte, and a stored 0x30 stays '0'. Zero
    /// bytes among the first four also become '0', so they never end the string.
    /// </summary>
    protected override void Undump(byte[] dump) {
      string str = "";
      // undump
      try {
        byte[] bytes = new byte[maxLen];
        Array.Copy(dump, startByte, bytes, 0, maxLen);
        
        // проверяем, не является ли кодовое слово пустым - тогда начальные символы тоже пустые
        for (int i = 0; i < 4; i++)
          if (bytes[i] != 0 && bytes[i] != 48)
            break;  // где-то в кодовом слове обнаружен непустой символ
       
        for (int i = 0; i < maxLen; i++) {
          if (i == 0) {
            if (bytes[i] == 0x00) bytes[i] = 0x30; // ставим символ '0' вместо нулевого
            if (bytes[i] != 0x30) bytes[i] ^= 0xCA;  // декодируем первый символ
          } else if (i == 1) {
            if (bytes[i] == 0x00) bytes[i] = 0x30;
            if (bytes[i] != 0x30) bytes[i] ^= 0xA5;
          } else if (i == 2) {
            if (bytes[i] == 0x00) bytes[i] = 0x30;
            if (bytes[i] != 0x30) bytes[i] ^= 0x53;
          } else if (i == 3) {
            if (bytes[i] == 0x00) bytes[i] = 0x30;
            if (bytes[i] != 0x30) bytes[i] ^= 0xDE;
          }
        }

        // Bytes past index 3 are decoded as stored, so a NUL there cuts the code short at the next
        // step.
        str = encoding.GetString(bytes, 0, maxLen);

        int j = str.IndexOf('\x0');
        if (j >= 0) str = str.Substring(0, j);
      } catch (Exception e) {
        throw new FieldUndumpCovertionException(this, str, e.Message);
      }

      // register
      if (CheckValue(str)) {
        ValueAndBinds = str;
      }
      else {
        throw new FieldUndumpCovertionException(this, str, "");
      }
    }
  }

  // класс ByteStringHintField
  class ByteStringHintField: ByteStringField {

    protected string value = "";

    protected int strLen;
    protected int strLenMin;
    int multiline;
    protected bool eol;
    /// <summary>
    /// windows-1251 is a single-byte code page, so strLen characters occupy strLen bytes.
    /// </summary>
    protected Encoding encoding = Encoding.GetEncoding("windows-1251");

    #region implemented abstract members of SelvaTec.Field
    internal override object Value { get { return value; } set { this.value = value as string; } }
    public override string ValueToString() { return value; }
    public override int BitCount { get { return this.strLen * 8; } }
    #endregion

    internal override object ParseValue(string s) { return s; }
    internal override string WriteValue() { return value; }

    /// <summary>
    /// len is mandatory; eol and len-min keep their current values when the attributes are absent.
    /// </summary>
    protected override void ParseXml(XmlNode node) {
      base.ParseXml(node);
      strLen    = XmlUtil.GetMandatoryAttributeValueInt(node, "len", 0, int.MaxValue);
      eol       = XmlUtil.GetOptionalAttributeValueBool(node, "eol", eol);
      strLenMin = XmlUtil.GetOptionalAttributeValueInt (node, "len-min", strLenMin, 0, int.MaxValue);
    }

    protected override Control CreateControls(Control parent) {
      TextBox tb = new TextBox();
      tb.Font = TemplateController.FontText;
      tb.Margin = TemplateController.PaddingAll;
      // With eol set, one byte is kept for the terminating NUL, so len = 8 allows 7 typed
      // characters.
      tb.MaxLength = eol ? strLen - 1 : strLen;
      tb.Multiline = false;
      tb.PasswordChar = '*';
      tb.Dock = DockStyle.Left;
      // измерить размер
      Size auf = TextRenderer.MeasureText( new string('W',strLen), tb.Font);
      // и сделать
      tb.Width = auf.Width;
      valueControls.Add(new List<Control>() { tb });
      return tb;
    }
    protected override void ValueToCotrol(List<Control> cc) {
      if (cc.Count > 0 && cc[0] is TextBox) (cc[0] as TextBox).Text = value;
    }
    protected override void ControlToValue(Control c) {
      // Stores the typed text through ValueAndBinds; the password character only masks the
      // display, so the box still holds the real text.
      if (c is TextBox) ValueAndBinds = (c as TextBox).Text;
    }
    protected override object ControlValue(Control c) {
      if (c is TextBox) return (c as TextBox).Text;
      return null;
    }

    /// <summary>
    /// Checks the type, then the length against strLen and strLenMin, then the pattern; each
    /// failure is logged and returns false. When strLen equals strLenMin, the message asks for that
    /// exact length.
    /// </summary>
    protected override bool CheckValue(object value) {
      string s0 = value as string;
      // конвертировать в строку
      if (s0 == null) {
        LogManager.LogError("Неверный тип значения");
        return false;
      }
      int limit = eol ? strLen - 1 : strLen;
      if (s0.Length > limit) {
        LogManager.LogError("Количество символов не должно превышать {0}", limit);
        return false;
      }
      if (s0.Length < strLenMin) {
        if (strLen == strLenMin) {
          LogManager.LogError("Количество символов должно быть {0}", strLen);
        }
        else {
          LogManager.LogError("Количество символов должно быть не меньше {0}", strLenMin);
        }
        return false;
      }
      return checkRegex(s0);
    }
    /// <summary>
    /// Writes min(strLen, encoded length, space left) bytes, each XORed with the same key; nothing
    /// past the encoded text is written.
    /// </summary>
    protected override void Dump(byte[] dump) {
      // dump
      byte[] bytes;
      int j;
      
      try {
        bytes = encoding.GetBytes(value);
      } catch (Exception e) {
        throw new FieldDumpCovertionException(this, value, e.Message);
      }

      j = Math.Min(Math.Min(strLen, bytes.Length), dump.Length - startByte);
      for (int i = 0; i < j; i++) {
        dump[startByte + i] = bytes[i];
        dump[startByte + i] ^= 0xA5;
      }
    }
    /// <summary>
    /// Reads strLen bytes and XORs only the non-zero ones, so zero bytes in the image stay NUL and
    /// still end the string. If no NUL is found and eol is set, the missing terminator is reported
    /// through FieldUndumpCovertionException; without eol, all strLen bytes form the text.
    /// </summary>
    protected override void Undump(byte[] dump) {
      string str = "";
      // undump
      try {
        byte[] bytes = new byte[strLen];
        Array.Copy(dump, startByte, bytes, 0, strLen);
        for (int i = 0; i < strLen; i++) {
          if (bytes[i] != 0x00) bytes[i] ^= 0xA5;
        }
        str = encoding.GetString(bytes, 0, strLen);

        int j = str.IndexOf('\x0');
        if (j >= 0) str = str.Substring(0, j);
        else if (eol) throw new Exception("Не найден символ конца строки");
      } catch (Exception e) {
        throw new FieldUndumpCovertionException(this, str, e.Message);
      }

      // register
      if (CheckValue(str)) {
        ValueAndBinds = str;
      }
      else {
        throw new FieldUndumpCovertionException(this, str, "");
      }
    }
  }

  // класс ByteStringCodesField
  class ByteStringCodesField: ByteStringField {

    protected string value = "";

    protected int strLen;
    protected int strLenMin;
    int multiline;
    protected bool eol;
    protected Encoding encoding = Encoding.GetEncoding("windows-1251");

    #region implemented abstract members of SelvaTec.Field
    internal override object Value { get { return value; } set { this.value = value as string; } }
    public override string ValueToString() { return value; }
    public override int BitCount { get { return this.strLen * 8; } }
    #endregion

    internal override object ParseValue(string s) { return s; }
    internal override string WriteValue() { return value; }

    protected override void ParseXml(XmlNode node) {
      base.ParseXml(node);
      strLen = XmlUtil.GetMandatoryAttributeValueInt(node, "len", 0, int.MaxValue);
      eol = XmlUtil.GetOptionalAttributeValueBool(node, "eol", eol);
      strLenMin = XmlUtil.GetOptionalAttributeValueInt(node, "len-min", strLenMin, 0, int.MaxValue);
    }

    protected override Control CreateControls(Control parent) {
      TextBox tb = new TextBox();
      tb.Font = TemplateController.FontText;
      tb.Margin = TemplateController.PaddingAll;
      tb.MaxLength = eol ? strLen - 1 : strLen;
      tb.Multiline = false;
      tb.PasswordChar = '*';
      tb.Dock = DockStyle.Left;
      // измерить размер
      Size auf = TextRenderer.MeasureText(new string('W', strLen), tb.Font);
      // и сделать
      tb.Width = auf.Width;
      valueControls.Add(new List<Control>() { tb });
      AddTextBoxCodes(tb);
      return tb;
    }
    protected override void ValueToCotrol(List<Control> cc) {
      if (cc.Count > 0 && cc[0] is TextBox) (cc[0] as TextBox).Text = value;
    }
    protected override void ControlToValue(Control c) {
      if (c is TextBox) ValueAndBinds = (c as TextBox).Text;
    }
    protected override object ControlValue(Control c) {
      if (c is TextBox) return (c as TextBox).Text;
      return null;
    }

    /// <summary>
    /// A null value is treated as "0000" rather than rejected, so it passes only if 4 lies between
    /// strLenMin and strLen and "0000" matches the pattern.
    /// </summary>
    protected override bool CheckValue(object value) {
      string s0 = value as string;
      if (s0 == null) {
        s0 = "0000";
      }
      int limit = eol ? strLen - 1 : strLen;
      if (s0.Length > limit) {
        LogManager.LogError("Количество символов не должно превышать {0}", limit);
        return false;
      }
      if (s0.Length < strLenMin) {
        if (strLen == strLenMin) {
          LogManager.LogError("Количество символов должно быть {0}", strLen);
        }
        else {
          LogManager.LogError("Количество символов должно быть не меньше {0}", strLenMin);
        }
        return false;
      }
      return checkRegex(s0);
    }

    /// <summary>
    /// Writes len transformed bytes into dst from startByte: zero becomes '0' (0x30), and every
    /// byte other than '0' is XORed with the key for its position, with index 3 onward sharing one
    /// key. Returns len; dst must have room for startByte + len bytes.
    /// </summary>
    protected int DumpPass(ref byte[] dst, int startByte, byte[] src, int len) {
      for (int i = 0; i < len; i++) {
        // кодируем символ
        byte tmp = src[i];

        // Zero is mapped before the position check, so a NUL in the text is stored as '0' rather
        // than as a terminator.
        if (tmp == 0x00) tmp = 0x30;

        if (i == 0) {
          if (tmp != 0x30) tmp ^= 0xCA;
        } else if (i == 1) {
          if (tmp != 0x30) tmp ^= 0xA5;
        } else if (i == 2) {
          if (tmp != 0x30) tmp ^= 0x53;
        } else {
          if (tmp != 0x30) tmp ^= 0xDE;
        }

        dst[startByte + i] = tmp;
      }
      return len;
    }
    protected override void Dump(byte[] dump) {
      // dump
      byte[] bytes;
      int j;

      try {
        bytes = encoding.GetBytes(value);
      } catch (Exception e) {
        throw new FieldDumpCovertionException(this, value, e.Message);
      }

      // Example: strLen = 6, value = "1234", a 100-byte image and startByte = 96 give j =
      // min(min(6, 4), 4) = 4.
      j = Math.Min(Math.Min(strLen, bytes.Length), dump.Length - startByte);

      DumpPass(ref dump, startByte,  bytes, j);
    }

    /// <summary>
    /// Reverses DumpPass on strLen bytes, reading src and writing dst from index 0. Every zero
    /// becomes '0' before the key is applied, so dst holds a NUL only where a stored byte equals
    /// its position key.
    /// </summary>
    protected int UndumpPass(ref byte[] dst, byte[] src, int strLen) {
      for (int i = 0; i < strLen; i++) {
        int tmp = src[i];

        if (tmp == 0x00) tmp = 0x30;  // убираем NULLы

        if (i == 0) {
          if (tmp != 0x30) tmp ^= 0xCA;
        } else if (i == 1) {
          if (tmp != 0x30) tmp ^= 0xA5;
        } else if (i == 2) {
          if (tmp != 0x30) tmp ^= 0x53;
        } else {
          if (tmp != 0x30) tmp ^= 0xDE;
        }

        dst[i] = (byte)tmp;
      } // for

      return strLen;
    }

    /// <summary>
    /// The NUL search runs on the restored bytes; with eol set and no NUL found, the undump fails,
    /// and without eol the text is all strLen characters.
    /// </summary>
    protected override void Undump(byte[] dump) {
      string str = "";
      // undump
      try {
        byte[] bytes = new byte[strLen];
        byte[] dest = new byte[strLen];
        Array.Copy(dump, startByte, bytes, 0, strLen);
        UndumpPass(ref dest, bytes, strLen);

        str = encoding.GetString(dest, 0, strLen);
        
        int j = str.IndexOf('\x0');
        if (j >= 0) str = str.Substring(0, j);
        else if (eol)   throw new Exception("Не найден символ конца строки");
      } catch (Exception e) {
        throw new FieldUndumpCovertionException(this, str, e.Message);
      }

      // register
      if (CheckValue(str)) {
        ValueAndBinds = str;
      }
      else {
        throw new FieldUndumpCovertionException(this, str, "");
      }
    }
    
  }

  // Класс OneHalfByteStringField
  class OneHalfByteStringField: ByteStringField {

    bool halfbytesAlignRight; 

    /// <summary>
    /// Rounds the digit count up to whole bytes: bn = 5 gives 2 * 8 + 1 * 8 = 24 bits.
    /// </summary>
    override public int BitCount {
      get {
        return (maxLen / 2) * 8 + (maxLen % 2) * 8;
      }
    }
    override protected string RegexMess { get { return "Допустимые символы: 0-9 и A-F"; } }

    override protected void ParseXml(XmlNode node) {
      base.ParseXml(node);
      // Pattern checking while typing is on unless the template turns it off.
      regexPreview = XmlUtil.GetOptionalAttributeValueBool(node, "regex-preview", true);
      halfbytesAlignRight = XmlUtil.GetOptionalAttributeValueBool(node, "halfbytes-align-right", halfbytesAlignRight);
    }

    /// <summary>
    /// Bytes needed for bn digits, rounded up: 5 digits need 3 bytes.
    /// </summary>
    protected int bytesLen { get { return maxLen / 2 + maxLen % 2; } }

    virtual protected string PreDump(string v) { return v; }
    virtual protected string PostUndump(string v) { return v; }

    /// <summary>
    /// Applies PreDump and, for right alignment with an odd bn, adds one leading '0' so the digits
    /// end on the last nibble. Each pair of hex digits then becomes one byte, and a single leftover
    /// digit is written as its own byte: in its high nibble, where Undump reads it, or with right
    /// alignment in its low nibble. For example, "ABC" without right
    /// alignment gives bytes AB C0. Only as many bytes as the text fills are written, capped by
    /// bytesLen and the end of the image.
    /// </summary>
    override protected void Dump(byte[] dump) {
      // dump
      string str = PreDump(strValue);

      // halfbytesAlignRight TRUE - if (bn > bi) && (bn % 2 == 1) (e.g., Name=9ab1, Halfbytes=3) then Unsigned:Odd?Half In: "4" => ["f0 04" OR "0f 40"] etc.
      // halfbytesAlignRight FALSE - if (bn > bi) && (bn % 2 == 1) (e.g., Name=9ab1, Halfbytes=5) then Odd?Half In: "4" => [XX 44 OR XX 40] etc.

      if (halfbytesAlignRight && maxLen % 2 == 1) str = "0" + str;

      // Example: bn = 6 and str = "12345" give j = min(min(3, 3), room) = 3, so the last byte
      // written is 0x50.
      int j = Math.Min(Math.Min(bytesLen, str.Length / 2 + str.Length % 2), dump.Length - startByte);
      for (int i = 0; i < j; i++) {
        string str0;
        if (str.Length % 2 == 1 && str.Length / 2 == i) {
          str0 = halfbytesAlignRight ? "0" + str.Substring(i * 2, 1) : str.Substring(i * 2, 1) + "0";
        }
        else {
          str0 = str.Substring(i * 2, 2);
        }
        
        try {
          // A pair that is not valid hex makes Convert.ToByte throw, which is reported as
          // FieldDumpCovertionException with the original value.
          dump[startByte + i] = Convert.ToByte(str0, 16);
        } catch (Exception e) {
          throw new FieldDumpCovertionException(this, strValue, e.Message);
        }
      }
    }

    /// <summary>
    /// Reads bytesLen bytes as two uppercase hex digits each. When right alignment is off and bn is
    /// odd, the last byte contributes only its high nibble, so bn = 3 with bytes AB C0 gives "ABC".
    /// With right alignment every byte gives two digits, including the padding zero. The text then
    /// goes through PostUndump and CheckValue.
    /// </summary>
    override protected void Undump(byte[] dump) {
      // undump
      StringBuilder str = new StringBuilder();

      for (int i = 0; i < bytesLen; i++) {
        int tmp = dump[startByte + i];

        try {
          if (!halfbytesAlignRight && maxLen % 2 == 1 && maxLen / 2 == i) {
            tmp = tmp >> 4;
            str.Append(String.Format("{0:X}", tmp));
          }
          else
            str.Append(String.Format("{0:X2}", tmp));
        } catch (Exception e) {
          throw new FieldUndumpCovertionException(this, str, e.Message);
        }
      }

      string retStr = str.ToString();

      retStr = PostUndump(retStr);
      // register
      if (CheckValue(retStr)) {
        ValueAndBinds = retStr;
      }
      else {
        throw new FieldUndumpCovertionException(this, retStr, "");
      }
    }

    Regex regex = new Regex(@"^[0-9A-F]*$");
    override protected Regex Regex { get { return regex; } }

    /// <summary>
    /// Rejects non-strings and non-hex text, then applies the base CheckValue.
    /// </summary>
    override protected bool CheckValue(Object value) {
      string s0 = value as string;
      // конвертировать в строку
      if(s0 == null) { LogManager.LogError("Неверный тип значения"); return false; }
      if (!checkRegex(s0))
        return false;
      return base.CheckValue(s0);
    }

  }

  // класс ByteStringU16Field
  class ByteStringU16Field: DumpField {

    protected string value = "";

    protected int strLen;
    protected int strLenMin;
    int multiline;
    protected bool eol;
    /// <summary>
    /// UTF-16 uses two bytes for each character of the basic plane, so a strLen-byte field holds at
    /// most strLen / 2 such characters.
    /// </summary>
    protected Encoding encoding = Encoding.GetEncoding("utf-16");
    Regex regex;
    string regexMess;
    protected bool regexPreview;

    #region implemented abstract members of SelvaTec.Field
    internal override object Value { get { return value; } set { this.value = value as string; } }
    public override string ValueToString() { return value; }
    public override int BitCount { get { return this.strLen * 8; } }
    #endregion

    virtual protected Regex Regex { get { return regex; } }
    virtual protected string RegexMess { get { return regexMess; } }

    /// <summary>
    /// len is mandatory and the other settings keep their current values when absent; regex is read
    /// from an attribute and regex-mess from a child element.
    /// </summary>
    protected override void ParseXml(XmlNode node) {
      base.ParseXml(node);
      strLen    = XmlUtil.GetMandatoryAttributeValueInt(node, "len", 0, int.MaxValue);
      eol       = XmlUtil.GetOptionalAttributeValueBool(node, "eol", eol);
      strLenMin = XmlUtil.GetOptionalAttributeValueInt (node, "len-min", strLenMin, 0, int.MaxValue);
      multiline = XmlUtil.GetOptionalAttributeValueInt (node, "multiline", multiline, 0, int.MaxValue);

      regex     = GetAndCompileRegex(node, "regex");
      regexMess = XmlUtil.GetOptionalElementText(node, "regex-mess", null);
      regexPreview = XmlUtil.GetOptionalAttributeValueBool(node, "regex-preview", regexPreview);
    }
    /// <summary>
    /// Returns null when the attribute is missing, so no pattern is applied. An invalid pattern is
    /// logged with the field path and node and stops template parsing with TemplateParseException.
    /// </summary>
    Regex GetAndCompileRegex(XmlNode node, string attrName) {
      XmlAttribute attr = node.Attributes[attrName];
      if(attr == null) return null;
      try {
        return new Regex(attr.Value);
      }catch(ArgumentException) {
        LogManager.LogError(@"Неверный паттерн регулярного выражения ""{0}"" поля {1} {2}", attr.Value, GetFullLabelPath(), XmlUtil.QuoteXml(node));
        throw new TemplateParseException();
      }
    }

    /// <summary>
    /// With regexPreview on, every text box of the field checks the pattern as the user types and
    /// clears errors on key presses; without it, the pattern is checked only in CheckValue.
    /// </summary>
    protected override void RegisterEvents() {
      base.RegisterEvents();
      if (regexPreview) {
        valueControls.ForEach(cl => cl.ForEach(c => {
          if (c != null && c is TextBox) {
            (c as TextBox).TextChanged += new EventHandler(TextChanged);
            (c as TextBox).PreviewKeyDown += new PreviewKeyDownEventHandler(PreviewKeyDown);
          }
        }));
      }
    }

    /// <summary>
    /// Применить регулярные выражения и вызвать ControlChangedHandler.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void TextChanged(object sender, EventArgs e) {
      TextBox tb = sender as TextBox;
      if (tb == null) return;
      // Text that breaks the pattern is rolled back with Undo and the change is not passed on.
      // Because PreviewKeyDown clears the undo buffer before each key, Undo restores the text from
      // just before that keystroke.
      if (!checkRegex(tb.Text)) { tb.Undo(); return; }

      ControlChangedHandler(sender, e);
    }

    /// <summary>
    /// Clears the undo buffer before each key so that a later Undo reverts only this keystroke, and
    /// removes any earlier error.
    /// </summary>
    protected void PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
      TextBox tb = sender as TextBox;
      if (tb == null) return;
      tb.ClearUndo();

      ClearError();
    }

    /// <summary>
    /// Clears the status line; PasscodeField overrides this to clear its dialog message instead.
    /// </summary>
    virtual protected void ClearError() {
      LogManager.ClearStatus();
    }

    /// <summary>
    /// The template value is the text of an optional value element, and is empty when that element
    /// is absent.
    /// </summary>
    protected override object ParseValue(XmlNode node) {
      return XmlUtil.GetOptionalElementText(node, "value", "");
    }
    internal override object ParseValue(string s) { return s; }
    internal override string WriteValue() { return value; }

    protected override Control CreateControls(Control parent) {
      TextBox tb = new TextBox();
      tb.Font = TemplateController.FontText;
      tb.Margin = TemplateController.PaddingAll;
      // Two bytes a character; eol keeps one place free for the terminator, as in the other text fields.
      tb.MaxLength = (eol ? strLen - 2 : strLen) / 2;
      tb.Multiline = multiline > 0;
      if (tb.Multiline) {
        tb.Dock = DockStyle.Fill;

        /** Adjust height of tb for multiline, see
         * https://stackoverflow.com/questions/7505950/how-to-make-a-multiline-textbox/14622498#14622498
         * https://msdn.microsoft.com/library/system.windows.forms.textboxbase.acceptstab (?)
         */

        // Measure a size
        Size m = TextRenderer.MeasureText("W", tb.Font);
        // Height is multiline times the box's current single-line height, so multiline = 3 gives a
        // box three lines tall.
        tb.Height = multiline * tb.Size.Height;

      } else {
        tb.Dock = DockStyle.Left;
        // measure a size
        Size auf = TextRenderer.MeasureText(new string('W', strLen), tb.Font);
        // and set it
        tb.Width = auf.Width;
      }
      valueControls.Add(new List<Control>() { tb });
      return tb;
    }
    protected override void ValueToCotrol(List<Control> cc) {
      if (cc.Count > 0 && cc[0] is TextBox) (cc[0] as TextBox).Text = value;
    }
    protected override void ControlToValue(Control c) {
      if (c is TextBox) ValueAndBinds = (c as TextBox).Text;
    }
    protected override object ControlValue(Control c) {
      if (c is TextBox) return (c as TextBox).Text;
      return null;
    }

    /// <summary>
    /// Runs the same type and length checks as the other text fields, then applies the template's
    /// pattern last.
    /// </summary>
    protected override bool CheckValue(object value) {
      string s0 = value as string;
      if(s0 == null) { LogManager.LogError("Неверный тип значения"); return false; }
      int limit = (eol ? strLen - 2 : strLen) / 2;
      if(s0.Length > limit) {
        LogManager.LogError("Количество символов не должно превышать {0}", limit);
        return false;
      }
      if(s0.Length < strLenMin) {
        if(strLen == strLenMin) {
          LogManager.LogError("Количество символов должно быть {0}", strLen);
        } else {
          LogManager.LogError("Количество символов должно быть не меньше {0}", strLenMin);
        }
        return false;
      }

      return checkRegex(s0);
    }
    virtual protected bool checkRegex(string v) {
      if(Regex != null && !Regex.IsMatch(v)) {
        if(RegexMess != null) LogManager.LogError(RegexMess);
        else LogManager.LogError("Неверный формат строки");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Encodes value as UTF-16 and copies at most strLen bytes. For example, "Hi" encodes to 4
    /// bytes, so with strLen = 10 only 4 bytes are written and the rest of the field keeps its
    /// contents.
    /// </summary>
    protected override void Dump(byte[] dump) {
      // dump
      byte[] bytes;
      int j;

      try {
        bytes = encoding.GetBytes(value);
        Tracex.h8(" enc: ", bytes, 0, bytes.Length);
      } catch(Exception e) {
        throw new FieldDumpCovertionException(this, value, e.Message);
      }

      j = Math.Min(Math.Min(strLen, bytes.Length), dump.Length - startByte);
      for(int i = 0; i < j; i++) {
        dump[startByte + i] = bytes[i];
      }
    }

    /// <summary>
    /// Decodes strLen bytes from startByte as UTF-16 and cuts the text at the first NUL character;
    /// with eol set and no NUL found, the undump fails. The result is assigned only if it passes
    /// CheckValue.
    /// </summary>
    protected override void Undump(byte[] dump) {
      string str = "";
      // undump
      try {
        Tracex.x(" dec: len={0}", strLen);
        Tracex.h8(" dec: ", dump, startByte, strLen);

        // For an even strLen, GetString yields strLen / 2 characters.
        str = encoding.GetString(dump, startByte, strLen);
        Tracex.x(" dec: {0}", str);

        int j = str.IndexOf('\x0');
        if(j >= 0) str = str.Substring(0, j);
        else if(eol) throw new Exception("Не найден символ конца строки");
      } catch(Exception e) {
        throw new FieldUndumpCovertionException(this, str, e.Message);
      }

      // register
      if(CheckValue(str)) {
        ValueAndBinds = str;
      } else {
        throw new FieldUndumpCovertionException(this, str, "");
      }
    }
  }

} // namespace
