/*
 * Read-only field that carries hint text only. It creates no control, its value is the node's
 * text, and GetThisHint returns that text for whichever control asks.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class HintField: ReadonlyField
    {
        private string value;

        internal override object Value
        {
            get
            {
                return value;
            }
            set
            {
                // Values that are not strings are stored as null.
                this.value = (value as string);
            }
        }

		protected override Control CreateControls(Control parent)
		{
			return null;
		}

        protected override void ValueToCotrol(List<Control> cc)
        {
        }

        protected override string GetThisHint(Control hintCtrl)
        {
			return value;
        }

		protected override object ParseValue(XmlNode n)
		{
			return XmlUtil.GetText(n);
		}
    }
}
