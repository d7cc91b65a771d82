/*
 * Menu field whose choices each stand for a bit pattern, stored in a run of up to 30 bits that can
 * start at any bit of startByte. The value kept is the index of the selected choice, not the
 * pattern itself. ParseXml fills choiceBits and choices in parallel, and Dump and Undump convert
 * between index and pattern. The menu is shown either as radio buttons, one per choice in order,
 * or as a drop-down combo box. Both control paths translate a button position or a selected index
 * back to that same choice index.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
    class BitsMenuField : DumpField
    {
        /// <summary>
        /// Entry i is the bit pattern of choice i, with bit 0 of the pattern stored at StartBit; no
        /// pattern appears twice.
        /// </summary>
        private List<int> choiceBits = new List<int>();
        private List<String> choices = new List<String>();
        /// <summary>
        /// Keyed by the index of the choice that follows a Hint element, so a hint describes the
        /// next choice.
        /// </summary>
        private Dictionary<int, string> hints = new Dictionary<int, string>();

        private int bitsLen;

        /// <summary>
        /// Kept below 31 so that 1 &lt;&lt; bitsLen and every pattern fit in a positive int.
        /// </summary>
        private const int MaxBitsLen = 30;

        private int startBit;

        protected int value;
        internal override object Value { get => value; set { if (value is int) this.value = (int)value; } }

        private bool combo = false;
        private string sname;
        private bool sname_belong = false;

        public override string ValueToString()
        {
            if (value >= 0 && value < choices.Count)
                return choices[value];
            return "";
        }


        protected override string GetThisHint(Control hintCtrl)
        {
            // A radio button's position in its list equals its choice index. In combo mode the
            // single box sits at 0 and so gets the first choice's hint.
            if (hintCtrl != null) {
                foreach (List<Control> s in valueControls)
                {
                    int i = s.IndexOf(hintCtrl);
                    if (i != -1)
                    {
                        String res;
                        if (hints.TryGetValue(i, out res))
                            return res;
                        else
                            return null;
                    }
                }
            }
            return null;
        }

        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);
            // атрибуты
            this.startBit = XmlUtil.GetOptionalAttributeValueInt(node, "bit", 0, 0, 0x7);
            this.bitsLen = XmlUtil.GetMandatoryAttributeValueInt(node, "len", 0, MaxBitsLen);
            combo = XmlUtil.GetOptionalAttributeValueBool(node, "combo", combo);
            sname = XmlUtil.GetOptionalAttributeValue(node, "name", sname);
            // True only for names longer than 12 characters that start with inp-belong-a.
            if (sname != null && sname.Length > 12 && sname.Substring(0, 12) == "inp-belong-a")
                sname_belong = true;

            foreach (XmlNode n in node)
            {
                if (n.Name == "Hint")
                    hints[this.choices.Count] = XmlUtil.GetText(n);
                else if (n.Name == "choice")
                    parseChoice(n);
                else if (n.Name == "choice-repeat")
                {
                    // The same choice-repeat node is parsed times times, with the named variable
                    // set to 0, 1, and so on in the parse context. The variable is removed
                    // afterwards, and a name that is already in use is rejected.
                    int times = XmlUtil.GetMandatoryAttributeValueInt(n, "times", 0, Int32.MaxValue);
                    String var = XmlUtil.GetMandatoryAttributeValue(n, "var");

                    if (XmlUtil.Context.Vars.ContainsKey(var))
                    {
                        LogManager.LogError("choice-repeat: Переменная цикла '{0}' уже определена", var);
                        throw new TemplateParseException();
                    }
                    for (int i = 0; i < times; i++)
                    {
                        XmlUtil.Context.Vars[var] = i;
                        parseChoice(n);
                    }
                    XmlUtil.Context.Vars.Remove(var);
                }
            }
        }
        // когда мы обрабатываем ветку choice-repeat, в контексте задается значение переменной цикла
        private void parseChoice(XmlNode n)
        {
            // Choices marked ui-visible false are skipped entirely, so their pattern is not a
            // valid value and Undump rejects it.
            if (XmlUtil.GetOptionalAttributeValueBool(n, "ui-visible", true))
            {
                int b;
                if (n.Attributes["bit"] != null)
                {
                    // A single bit is turned into a one-bit pattern: bit 2 gives 0b100.
                    b = 1 << XmlUtil.GetMandatoryAttributeValueInt(n, "bit", 0, bitsLen - 1);
                    if (n.Attributes["bits"] != null)
                    {
                        LogManager.LogError("Нельзя одновременно указывать bit и bits в меню битов {0} {1}", GetFullLabelPath(), XmlUtil.QuoteXml(n));
                        throw new TemplateParseException();
                    }
                }
                else
                {
                    // A full pattern must fit in bitsLen bits; for len 3 the limit is 7.
                    b = XmlUtil.GetMandatoryAttributeValueInt(n, "bits", 0, (1 << bitsLen) - 1);
                }
                // Duplicates are rejected so that Undump's lookup maps each pattern to exactly one
                // choice.
                if (choiceBits.Contains(b))
                {
                    LogManager.LogError("Набор битов 0b{0} уже описан в меню битов {1} {2}", Convert.ToString(b, 2), GetFullLabelPath(), XmlUtil.QuoteXml(n));
                    throw new TemplateParseException();
                }
                choiceBits.Add(b);
                choices.Add(XmlUtil.GetText(n));

            }
        }

        protected override Object ParseValue(XmlNode node)
        {
            // Stored values are choice indices, limited to 0 through the number of choices minus
            // one.
            return XmlUtil.GetOptionalElementTextInt(node, "value", 0, 0, choiceBits.Count - 1);
        }

        internal override object ParseValue(string s)
        {
            try
            {
                return XmlUtil.IntCheck(null, null, s, 0, choiceBits.Count - 1);
            } catch (InvalidAttributeValueException)
            {
                return null;
            }
        }

        internal override string WriteValue()
        {
            return value.ToString();
        }

        protected override Control CreateControls(Control parent)
        {
            List<Control> hcall = new List<Control>();
            valueControls.Add(hcall);

            Control all;
            all = new MyTableLayoutPanel();
            all.Dock = DockStyle.Fill;
            all.AutoSize = true;
            all.Padding = Padding.Empty;
            all.Margin = Padding.Empty;

            if (combo)
            {
                ComboBox cb = new ComboBox();
                cb.Font = TemplateController.FontText;
                cb.Margin = TemplateController.PaddingAll;
                cb.Padding = Padding.Empty;
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
                int maxw = 0;
                foreach (String ch in choices)
                {
                    cb.Items.Add(ch);
                    Size sz = TextRenderer.MeasureText(ch, cb.Font);
                    if (sz.Width > maxw)
                        maxw = sz.Width;
                }
                Size s = cb.Size;
                // The box is as wide as its longest caption plus 20 pixels.
                s.Width = maxw + 20;
                cb.Size = s;
                all.Controls.Add(cb);
                hcall.Add(cb);
            }
            else
            {
                int i = 0;
                foreach (int b in choiceBits)
                {
                    RadioButton rb = new MyRadioButton();
                    rb.Font = TemplateController.FontText;
                    rb.Padding = TemplateController.PaddingLeft;
                    rb.Margin = Padding.Empty;
                    rb.Text = choices[i];
                    Size s = TextRenderer.MeasureText(rb.Text, rb.Font);
                    s.Height = rb.Height;
                    s.Width = s.Width + s.Height;
                    rb.Size = s;
                    all.Controls.Add(rb);
                    hcall.Add(rb);
                    i++;
                }
            }
            return all;
        }

        /// <summary>
        /// Counts from bit 0 of the dump: startByte 2 with bit 5 gives 21.
        /// </summary>
        public override int StartBit { get { return startByte * 8 + startBit; } }

        public override int BitCount { get { return bitsLen; } }

        protected override void ValueToCotrol(List<Control> cc)
        {
            if (combo)
            {
                // A value out of range leaves the combo box selection unchanged.
                if (cc[0] is ComboBox && value >= 0 && value < (cc[0] as ComboBox).Items.Count)
                    (cc[0] as ComboBox).SelectedIndex = value;
            }
            else
            {
                if (value >= 0 && value < cc.Count && cc[value] is RadioButton)
                    (cc[value] as RadioButton).Checked = true;
            }
        }

        protected override void ControlToValue(Control c)
        {
            foreach (List<Control> hcall in valueControls)
            {
                int i = -1;
                if (combo)
                {   
                    // In combo mode the box is the first control, and its selected index is the
                    // choice index; -1 when nothing is selected fails the range test.
                    if (hcall.IndexOf(c) == 0)
                        i = (c as ComboBox).SelectedIndex;
                } else
                {
                    i = hcall.IndexOf(c);
                }
                // The first list that holds the control at a valid index sets the value and ends
                // the search.
                if (i >= 0 && i < choiceBits.Count)
                {
                    ValueAndBinds = i;
                    return;
                }
            }
        }

        protected override object ControlValue(Control c)
        {
            foreach (List<Control> hcall in valueControls)
            {
                int i = -1;
                if (combo)
                {
                    if (hcall.IndexOf(c) == 0)
                        i = (c as ComboBox).SelectedIndex;
                }
                else
                {
                    i = hcall.IndexOf(c);
                }
                if (i >= 0 && i < choiceBits.Count)
                    return i;
            }
            return null;
        }

        /// <summary>
        /// Accepts only an int that indexes an existing choice.
        /// </summary>
        protected override bool CheckValue(object v)
        {
            if (v is int)
            {
                int iv = (int)v;
                return (iv >= 0 && iv < choiceBits.Count);
            }
            return false;
        }

        protected override void Dump(byte[] dump)
        {
            if (value >= 0 && value < choiceBits.Count)
            {
                int bits = choiceBits[value];
                // Pattern bit i goes to absolute bit StartBit + i, so a run can cross byte
                // boundaries. With startByte 1, bit 6, len 3 and pattern 0b101, bits 6 and 7 of
                // byte 1 become 1 and 0, and bit 0 of byte 2 becomes 1. Bits outside the run are
                // left as they were.
                for (int i = 0; i < bitsLen; i++)
                {
                    int byteNum = (StartBit + i) / 8;
                    int bitNum = (StartBit + i) % 8;
                    if ((bits & (1 << i)) != 0)
                        dump[byteNum] |= (byte)(1 << bitNum);
                    else
                        dump[byteNum] &= (byte)~(1 << bitNum);
                }
            }
            else
            {
                // A value that is not a choice index cannot be encoded and throws.
                throw new FieldDumpCovertionException(this, value, "значения нет в пунктах меню");
            }
        }

        protected override void Undump(byte[] dump)
        {
            int bitvalue = 0;
            // Reassembles the pattern with the same bit order that Dump uses.
            for (int i = 0; i < bitsLen; i++)
            {
                int byteNum = (StartBit + i) / 8;
                int bitNum = (StartBit + i) % 8;
                if ((dump[byteNum] & (1 << bitNum)) != 0)
                {
                    bitvalue |= (1 << i);
                }
            }
            // A pattern that matches no visible choice throws rather than leaving the old value in
            // place.
            if (choiceBits.Contains(bitvalue))
            {
                ValueAndBinds = choiceBits.IndexOf(bitvalue);
                return;
            }
            else
            {
                throw new FieldUndumpCovertionException(this, bitvalue, "значения нет в пунктах меню");
            }
        }
    }
}
