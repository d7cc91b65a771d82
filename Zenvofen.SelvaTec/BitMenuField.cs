/*
 * Shows a BitField's boolean as a pair of radio buttons whose captions come from choice0 and
 * choice1 elements. ParseXml records the captions in document order, together with the boolean
 * each one stands for. The display, control and read-back methods all translate through that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
    class BitMenuField : BitField
    {
        private String[] choice = new String[2];
        /// <summary>
        /// Parallel to choice: entry i is true when caption i came from a choice1 element and false
        /// when it came from choice0.
        /// </summary>
        private List<bool> choiceToValue = new List<bool>();
        private bool noHolder = false;

        public override string ValueToString()
        {
            int i = choiceToValue.IndexOf(value);
            if (i >= 0 && i < choice.Length)
                return choice[i];
            return "";
        }

        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);
            noHolder = XmlUtil.GetOptionalAttributeValueBool(node, "no-holder", noHolder);
            int nc = 0;
            foreach (XmlNode n in node)
            {
                // At most two choice elements are taken; if choice1 is listed first, index 0 maps
                // to true.
                if (n.Name == "choice0" || n.Name == "choice1")
                {
                    choiceToValue.Add(n.Name == "choice1");
                    choice[nc] = XmlUtil.GetText(n);
                    nc++;
                    if (nc == 2)
                        break;
                }
            }
        }

        protected override Control CreateControls(Control parent)
        {
            List<Control> hcall = new List<Control>();
            valueControls.Add(hcall);

            Control all = null;
            // Unless no-holder is set, the radio buttons go into their own layout panel, which is
            // returned as the field's control.
            if (!noHolder)
            {
                all = new MyTableLayoutPanel();
                all.Dock = DockStyle.Fill;
                all.AutoSize = true;
                all.Padding = Padding.Empty;
                all.Margin = Padding.Empty;
            }
            for (int i = 0; i < 2; i++)
            {
                if (choice[i] != null)
                {
                    RadioButton rb = new MyRadioButton();
                    rb.Font = TemplateController.FontText;
                    rb.Padding = TemplateController.PaddingLeft;
                    rb.Margin = Padding.Empty;
                    rb.Text = choice[i];
                    Size s = TextRenderer.MeasureText(rb.Text, rb.Font);
                    s.Height = rb.Height;
                    // Width is the text width plus the control height, which leaves room for the
                    // round radio mark.
                    s.Width = s.Width + s.Height;
                    rb.Size = s;
                    hcall.Add(rb);
                    // With no-holder the buttons are placed straight into the parent, and null is
                    // returned instead of a container.
                    if (noHolder && parent != null)
                        parent.Controls.Add(rb);
                    else
                        all.Controls.Add(rb);
                }
            }
            if (noHolder)
                return null;
            return all;
        }

        protected override void ValueToCotrol(List<Control> cc)
        {
            // A button's position in the list equals its choice index because buttons are added in
            // choice order; a value that matches no choice leaves every button unchecked.
            int nindex = choiceToValue.IndexOf(value);
            int i = 0;
            foreach (Control c in cc)
            {
                if (c is RadioButton)
                {
                    if (i == nindex)
                        (c as RadioButton).Checked = true;
                    else
                        (c as RadioButton).Checked = false;
                }
                i++;
            }
        }

        protected override void ControlToValue(Control c)
        {
            foreach (List<Control> hcall in valueControls)
            {
                int i = hcall.IndexOf(c);
                if (i >= 0 && i < choiceToValue.Count && hcall[i] is RadioButton)
                    ValueAndBinds = (choiceToValue[i] == (hcall[i] as RadioButton).Checked);
            }
        }

        protected override object ControlValue(Control c)
        {
            if (c is RadioButton)
            {
                bool chk = (c as RadioButton).Checked;
                foreach (List<Control> hcall in valueControls)
                {
                    int i = hcall.IndexOf(c);
                    // Returns the value the button's current state implies, without assigning it.
                    if (i >= 0 && i < choiceToValue.Count)
                        return chk == choiceToValue[i];
                }
            }
            return null;
        }
    }
}
