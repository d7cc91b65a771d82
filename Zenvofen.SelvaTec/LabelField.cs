/*
 * Read-only field shown as a filling, auto-sized Label whose text is the node's text, with runs of
 * spaces collapsed to one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace Zenvofen.SelvaTec
{
    class LabelField: ReadonlyField
    {
        protected string value = "";
        internal override object Value { 
            get 
            {
                return value;
            }
            set
            {
                this.value = (value as string);
            }
        }
		
        public override string ValueToString()
        {
            return value;
        }

		protected override Control CreateControls(Control parent)
		{
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.Font = TemplateController.FontText;
			label.Padding = TemplateController.PaddingAllUp;
			label.TextAlign = textAlign;
            label.AutoSize = true;
            string s = value;
			label.Text = s;
			// The label goes into valueControls as a one-element list, the shape that
			// ValueToCotrol reads through cc[0].
			valueControls.Add(new List<Control> { (Control)label });
			return label;
		}

        protected override string GetThisLabel()
        {
            return value;
        }

		protected override void ValueToCotrol(List<Control> cc)
		{
			// Only a Label in the first slot is updated; anything else is left as it is.
			if (cc.Count > 0 && (cc[0] is Label))
			{
				(cc[0] as Label).Text = value;
			}
		}

		protected override object ParseValue(XmlNode n)
		{
            string s = XmlUtil.GetText(n);
            // Only spaces are collapsed, so "a   b" becomes "a b", while tabs and line breaks
            // stay.
            s = Regex.Replace(s, "[ ]+" , " ");
			return s;
		}
    }
}
