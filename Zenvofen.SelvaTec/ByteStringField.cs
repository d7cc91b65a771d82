/*
 * Text field stored as a fixed byte area of maxLen bytes in the Windows-1251 code page and edited
 * through a TextBox. ParseXml reads the length limits, the optional terminating-zero rule and an
 * optional regular expression. CheckValue applies those limits in order, and Dump and Undump
 * convert between the string and the byte area. When regex preview is on, each edit is checked as
 * it is typed and a rejected edit is undone. Subclasses replace the pattern and its message
 * through the virtual Regex and RegexMess properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Zenvofen.SelvaTec
{
    class ByteStringField : DumpField
    {
        protected string strValue = "";
        internal override object Value { get => strValue; set { strValue = value as String; } }

        protected int maxLen;       // количество байт в поле
        protected int minLen = 0;       // минимальная длина строки, менее - ошибка

        /// <summary>
        /// This is a single-byte code page, so each character takes one byte and maxLen bytes hold
        /// maxLen characters.
        /// </summary>
        protected Encoding encoding = Encoding.GetEncoding("windows-1251");

        /// <summary>
        /// Number of text lines for the edit box; zero gives a single-line box.
        /// </summary>
        private int multiline = 0;
        /// <summary>
        /// When set, one byte is kept for a terminating zero, so at most maxLen - 1 characters are
        /// accepted and Undump requires a zero byte.
        /// </summary>
        protected bool eol = false; // end-on string

        public override string ValueToString()
        {
            return strValue;
        }

        public override int BitCount { get { return maxLen * 8; } }

        private Regex regex;
        private string regexMess;
        virtual protected Regex Regex { get { return regex; } }
        virtual protected string RegexMess { get { return regexMess; } }

        protected bool regexPreview = false;


        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);
            maxLen = XmlUtil.GetMandatoryAttributeValueInt(node, "len", 0, Int32.MaxValue);
            this.eol = XmlUtil.GetOptionalAttributeValueBool(node, "eol", eol);
            this.minLen = XmlUtil.GetOptionalAttributeValueInt(node, "len-min", minLen, 0, Int32.MaxValue);
            this.multiline = XmlUtil.GetOptionalAttributeValueInt(node, "multiline", multiline, 0, Int32.MaxValue);

            regex = GetAndCompileRegex(node, "regex");
            regexMess = XmlUtil.GetOptionalElementText(node, "regex-mess", null);
            regexPreview = XmlUtil.GetOptionalAttributeValueBool(node, "regex-preview", regexPreview);
        }

        private Regex GetAndCompileRegex(XmlNode node, string attrName)
        {
            Regex regex;
            XmlAttribute r = node.Attributes[attrName];
            if (r != null)
                try
                {
                    // A pattern that fails to compile is logged with the field's path and aborts
                    // template parsing.
                    regex = new Regex(r.Value);
                }
                catch (ArgumentException)
                {
                    LogManager.LogError("Неверный паттерн регулярного выражения \"{0}\" поля {1} {2}", r.Value, GetFullLabelPath(), XmlUtil.QuoteXml(node));
                    throw new TemplateParseException();
                }
            else
                return null;
            return regex;
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            // Live checking is attached only to TextBox controls, and only when regex-preview is
            // enabled.
            if (regexPreview)
                foreach (List<Control> s in valueControls)
                    foreach (Control c in s)
                        if (c != null && c is TextBox)
                        {
                            (c as TextBox).TextChanged += TextChanged;
                            (c as TextBox).PreviewKeyDown += PreviewKeyDown;
                        }
        }

        protected void TextChanged(object sender, EventArgs e)
        {
            TextBox t = sender as TextBox;
            if (t != null) {
                // An edit that breaks the pattern is reverted and is not passed to
                // ControlChangedHandler; valid edits continue as normal control changes.
                if (!checkRegex(t.Text))
                {
                    t.Undo();
                    return;
                }
                ControlChangedHandler(sender, e);
            }
        }

        protected void PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (t != null)
            {
                // Clearing the undo buffer before each key keeps Undo in TextChanged limited to
                // the latest edit. It also clears a status message logged by an earlier rejected
                // edit.
                t.ClearUndo();
                ClearError();
            }
        }

        virtual protected void ClearError()
        {
            LogManager.ClearStatus();
        }

        protected override Object ParseValue(XmlNode node)
        {
            return XmlUtil.GetOptionalElementText(node, "value", "");
        }

        /// <summary>
        /// Any string is accepted here; length and format are checked later by CheckValue.
        /// </summary>
        internal override object ParseValue(string s)
        {
            return s;
        }

        internal override string WriteValue()
        {
            return strValue;
        }

        protected override Control CreateControls(Control parent)
        {
            TextBox txt = new TextBox();
            txt.Font = TemplateController.FontText;
            txt.Margin = TemplateController.PaddingAll;
            // The box limit matches CheckValue's limit, which is one character less when a
            // terminator is required.
            txt.MaxLength = eol ? maxLen - 1 : maxLen;
            txt.Multiline = multiline > 0;
            if (txt.Multiline) {
                txt.Dock = DockStyle.Fill;
                Size sz0 = TextRenderer.MeasureText("W", txt.Font);
                // Height scales with the line count: multiline 3 gives three times the single-line
                // box height.
                txt.Height = multiline * txt.Size.Height;
            }
            else
            {
                txt.Dock = DockStyle.Left;
                // все фиксированной ширины
                Size sz = TextRenderer.MeasureText(new string('W', maxLen), txt.Font);
                txt.Width = sz.Width;
            }

            valueControls.Add(new List<Control> { txt });

            return txt;
        }

        protected override void ValueToCotrol(List<Control> cc)
        {
            if (cc.Count > 0 && cc[0] is TextBox)
                (cc[0] as TextBox).Text = strValue;
        }

        protected override void ControlToValue(Control c)
        {
            if (c is TextBox)
                ValueAndBinds = (c as TextBox).Text;
        }

        protected override object ControlValue(Control c)
        {
            if (c is TextBox)
                return (c as TextBox).Text;
            return null;
        }


        // проверяем строку по символам и размеру
        protected override bool CheckValue(object value)
        {
            // Checks run in the order type, maximum length, minimum length, pattern, and the first
            // failure logs its message and returns false. With len 8 and eol set, 8 characters
            // fail and 7 pass.
            String v = value as String;
            if (v == null)
            {
                LogManager.LogError("Неверный тип значения");
                return false;
            }
            int limit = eol ? maxLen - 1 : maxLen;
            if (v.Length > limit)
            {
                LogManager.LogError("Количество символов не должно превышать {0}", limit);
                return false;
            }
            if (v.Length < minLen)
            {
                // When the minimum and maximum match, the message states the exact length
                // required.
                if (maxLen == minLen)
                    LogManager.LogError("Количество символов должно быть {0}", maxLen);
                else
                    LogManager.LogError("Количество символов должно быть не меньше {0}", minLen);
                return false;
            }
            return checkRegex(v);
        }

        virtual protected bool checkRegex(String v)
        {
            // A null pattern accepts every string.
            if (Regex != null && !Regex.IsMatch(v))
            {
                if (RegexMess != null)
                    LogManager.LogError(RegexMess);
                else
                    LogManager.LogError("Неверный формат строки");
                return false;
            }
            return true;
        }

        protected override void Dump(byte[] dump)
        {
                byte[] utb;
                try
                {
                    utb = encoding.GetBytes(strValue);
                }
                catch (Exception e)
                {
                    throw new FieldDumpCovertionException(this, Value, e.Message);
                }
                // Copies at most maxLen bytes and never past the end of the dump; bytes after the
                // encoded text keep their old contents.
                int len = Math.Min(Math.Min(maxLen, utb.Length), dump.Length - startByte);
                for (int i = 0; i < len; i++)
                {
                    dump[startByte + i] = utb[i];
                }
        }

        protected override void Undump(byte[] dump)
        {
            string utv = "";
            try
            {
                    // Reads all maxLen bytes and keeps the text before the first zero, so bytes
                    // 'A', 'B', 0 give "AB". Without a zero the whole area is the value, unless
                    // eol is set.
                    utv = encoding.GetString(dump, startByte, maxLen);
                    int i = utv.IndexOf('\0');
                    if (i >= 0)
                    {
                        utv = utv.Substring(0, i);
                    }
                     else
                        if (eol)
                        throw new Exception("Не найден символ конца строки");
                
            }
            catch (Exception e)
            {
                throw new FieldUndumpCovertionException(this, utv, e.Message);
            }
            // A decoded string that fails CheckValue throws with an empty message, since
            // CheckValue has already logged the reason.
            if (CheckValue(utv))
            {
                ValueAndBinds = utv;
                return;
            }
            else
                throw new FieldUndumpCovertionException(this, utv, "");
        }
    }
}
