/*
 * Maps one boolean onto a single bit of a dump byte, or onto a whole byte holding a configured
 * value, and shows it as a check box that can be drawn as a toggle button. ParseXml reads the bit
 * position and byte mode. Dump and Undump move the value between the byte array and the field. The
 * control methods keep the check box and the value in step.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
    class BitField : DumpField
    {
        private int bit = 0;
        /// <summary>
        /// Zero means bit mode; the as-byte attribute only accepts 1 to 255, so any value read from
        /// XML switches the field to whole-byte mode.
        /// </summary>
        private byte asByte = 0;
        private bool asButton = false;

        protected bool value;
        /// <summary>
        /// Assigning anything other than a bool is silently ignored, and the previous value is
        /// kept.
        /// </summary>
        internal override object Value { get => value; set { if (value is bool) this.value = (bool)value; } }

        public override string ValueToString()
        {
            if (!value)
                return "[ ]" + Title;
            else
                return "[X]" + Title;
        }


        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);
            this.bit = XmlUtil.GetOptionalAttributeValueInt(node, "bit", this.bit, 0, 0x7);
            asByte = (byte)XmlUtil.GetOptionalAttributeValueInt(node, "as-byte", 0, 1, 0xFF);
            asButton = XmlUtil.GetOptionalAttributeValueBool(node, "as-button", asButton);
        }

        protected override object ParseValue(XmlNode node)
        {
            return XmlUtil.GetOptionalElementTextBool(node, "value", false);
        }

        internal override object ParseValue(string s)
        {
            try
            {
                // A string the bool check rejects yields null, which callers such as
                // BindActionValue treat as a parse failure.
                return XmlUtil.BoolCheck(null, null, s);
            }
            catch (InvalidAttributeValueException)
            {
                return null;
            }
        }

        internal override string WriteValue()
        {
            if (!value)
                return "false";
            else
                return "true";
        }


        protected override Control CreateControls(Control parent)
        {
            List<Control> hcall = new List<Control>();
            valueControls.Add(hcall);

            CheckBox box = new CheckBox();
            box.Font = TemplateController.FontText;
            box.Margin = Padding.Empty;
            box.Padding = TemplateController.PaddingLeft;
            box.Dock = DockStyle.Fill;
            box.CheckAlign = textAlign;
            // When the check mark is moved off the left, the caption still stays left-aligned.
            if (box.CheckAlign != ContentAlignment.MiddleLeft)
                box.TextAlign = ContentAlignment.MiddleLeft;
            if (Title != null)
                box.Text = Title;
            if (asButton)
            {
                box.Appearance = Appearance.Button;
                box.Dock = DockStyle.None;
                box.BackColor = Color.Transparent;
                box.TextAlign = ContentAlignment.MiddleCenter;
                // Button mode drops docking and sizes the box to its text plus 8 pixels each way,
                // then restores the configured alignment.
                Size sz = TextRenderer.MeasureText(box.Text, box.Font);
                sz.Width += 8;
                sz.Height += 8;
                box.Size = sz;
                box.TextAlign = textAlign;
            }
            hcall.Add(box);
            return box;
        }

        public override int StartBit
        {
            get
            {
                // In byte mode the field starts at bit 0 of its byte, since the whole byte is
                // written.
                if (asByte == 0)
                    return startByte * 8 + bit;
                else
                    return startByte * 8;
            }
        }

        public override int BitCount { get { return 1; } }

        protected override void ValueToCotrol(List<Control> cc)
        {
            if (cc.Count > 0 && cc[0] is CheckBox)
                (cc[0] as CheckBox).Checked = value;
        }

        protected override void ControlToValue(Control c)
        {
            if (c is CheckBox)
                ValueAndBinds = (c as CheckBox).Checked;
        }

        protected override object ControlValue(Control c)
        {
            if (c is CheckBox)
                return (c as CheckBox).Checked;
            return null;
        }

        protected override bool CheckValue(object v)
        {
            return v is Boolean;
        }

        protected override void Dump(byte[] dump)
        {
            if (asByte == 0)
            {
                // Bit mode changes only the chosen bit. With bit 3, true ORs in 0x08 and false
                // ANDs with 0xF7, leaving the other seven bits as they were.
                if (value)
                    dump[startByte] |= (byte)(1<<bit);
                else
                    dump[startByte] &= (byte)~(1<<bit);
            } else
            {
                // Byte mode overwrites the whole byte with asByte or zero.
                dump[startByte] = (value ? asByte : (byte)0);
            }
        }

        protected override void Undump(byte[] dump)
        {
            // In byte mode only an exact match with asByte reads as true; any other byte,
            // including other nonzero values, reads as false.
            if (asByte == 0)
                ValueAndBinds = (dump[startByte] & (1<<bit)) != 0;
            else
                ValueAndBinds = (dump[startByte] == asByte);
        }

    }
}
