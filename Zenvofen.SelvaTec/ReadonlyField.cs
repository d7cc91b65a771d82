/*
 * Base for display-only fields. Every value check passes, text parses to itself, XML yields no
 * value, and dump, undump and control reads do nothing. BitCount is 0, which keeps InDump false
 * unless a subclass overrides it.
 */
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    abstract class ReadonlyField: DumpField
    {
		protected override bool CheckValue(object v)
		{
			return true;
		}

		protected override object ParseValue(XmlNode n)
		{
			return null;
		}

		internal override object ParseValue(string s)
		{
			return s;
		}

		protected override void Dump(byte[] dump)
		{
		}

		protected override void Undump(byte[] dump)
		{
		}
        public override int BitCount
        {
            get
            {
                return 0;
            }
        }

		protected override void ControlToValue(Control c)
		{
		}

		protected override object ControlValue(Control c)
		{
            return null;
        }
    }
}
