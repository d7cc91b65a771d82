/*
 * Describes a byte range of the dump, from start for len bytes, together with a boolean exclude
 * flag read from the value element. It writes and reads no dump bytes and binds to no controls;
 * the flag is exposed read-only through Exclude.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class SegmentExcludeField: BaseField
    {
        private int startByte;
        private int bytesLen;
        private bool exclude;

        internal override object Value
        {
            get
            {
                return exclude;
            }
            set
            {
                if (value is bool)
                {
                    exclude = (bool)value;
                }
            }
        }

        public bool Exclude
        {
            get
            {
                return exclude;
            }
        }

        public override int StartBit
        {
            get
            {
                return startByte * 8;
            }
        }

        public override int BitCount
        {
            get
            {
                return bytesLen * 8;
            }
        }

        protected override bool CheckValue(Object v)
        {
            // Only booleans are valid values.
            return v is bool;
        }

        protected override object ParseValue(XmlNode node)
        {
            // A missing value element means false.
            return XmlUtil.GetOptionalElementTextBool(node, "value", false);
        }

        internal override object ParseValue(string s)
        {
            try
            {
                // Text that is not a boolean yields null instead of an exception.
                return XmlUtil.BoolCheck(null, null, s);
            }
            catch (InvalidAttributeValueException e0)
            {
                return null;
            }
        }

        protected override void Dump(byte[] dump)
        {
        }

        protected override void Undump(byte[] dump)
        {
        }
		protected override void ControlToValue(Control c)
		{
        }

		protected override object ControlValue(Control c)
		{
            return null;
        }

		protected override void ValueToCotrol(List<Control> cc)
        {

        }

		protected override void ParseXml(XmlNode node)
		{
			base.ParseXml(node);
			// start and len are mandatory; len may be -1, which means the range runs to the end of
			// the dump.
			startByte = XmlUtil.GetMandatoryAttributeValueInt(node, "start", -1, int.MaxValue);
			bytesLen = XmlUtil.GetMandatoryAttributeValueInt(node, "len", -1, int.MaxValue);
            if (bytesLen < 0)
            {
                // For example, DumpSize 256 with start 16 gives bytesLen 240.
                bytesLen = TemplateController.DumpSize - startByte;
            }
		}
	}
}
