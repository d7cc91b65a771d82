/*
 * A bit range of the dump that several named DumpFields can overlay, where the value names the
 * member that is currently active. During linking each member calls RegisterField, which checks
 * that it is not itself a Share, that its name is new, and that its bits lie inside this range.
 * Dump and Undump act only through the selected member. Setting Value to a member name selects
 * that member and, when auto-visible is on, passes each member to actionVisible with true only for
 * the selected one.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class ShareField: DumpField
    {
        private int bitsLen;
        private int bit;
        private DumpField value;

        internal override object Value { 
            get { 
                return value; 
            } 
            set 
            {
                // A null or empty name clears the selection; an unknown name keeps the previous
                // selection, and the visibility pass runs either way.
                string s = value as string;
                if (s == null || s== "")
                {
                    this.value = null;
                }
                else if (fields.ContainsKey(s))
                {
                    this.value = fields[s];
                }
                if (autoVisible)
                {
                    foreach (KeyValuePair<string,DumpField> p in fields)
                    {
                        actionVisible.Act(p.Value, this.value == p.Value);
                    }
                }
            } 
        }

        protected override bool CheckValue(object v)
        {
            // Having no selection is valid; a non-empty string has to be a registered member name.
            if (v == null)
            {
                return true;
            }
            if (!(v is string))
            {
                LogManager.LogError("Неверный тип значения");
                return false;
            }

            string s = v as string;
            if (s == "")
            {
                return true;
            }
            if (fields.ContainsKey(s))
            {
                return true;
            }
            LogManager.LogError("Share {0} не содержит указанное имя '{1}'", Name, s);
            return false;
        }

        public override int StartBit
        {
            get
            {
                // Unlike plain DumpFields, a share may start partway into a byte: start 2 with bit
                // 5 gives StartBit 21.
                return startByte * 8 + bit;
            }
        }

        public override int BitCount
        {
            get
            {
                return bitsLen;
            }
        }

		protected override void ParseXml(XmlNode n)
		{
			base.ParseXml(n);
            // bit is limited to 0..7 within the start byte, and len counts bits, not bytes.
            bit = XmlUtil.GetOptionalAttributeValueInt(n, "bit", bit, 0, 7);
            bitsLen = XmlUtil.GetMandatoryAttributeValueInt(n, "len", 0, int.MaxValue);
            autoVisible = XmlUtil.GetOptionalAttributeValueBool(n, "auto-visible", autoVisible);
        }

        internal void RegisterField(DumpField f)
        {
            if (f is ShareField)
            {
                LogManager.LogError("Регистрация поля {0} {1} типа Share в Share '{2}' недопустима", f.Name, f.GetFullLabelPath(), Name);
                throw new LinkShareException();
            }
            if (fields.ContainsKey(f.Name))
            {
                LogManager.LogError("Имя '{0}' поля {1} уже зарегистрировано в Share '{2}'", f.Name, f.GetFullLabelPath(), Name);
                throw new LinkShareDublicateNameException();
            }
            // EndBit is one past the last bit, as the EndBit - 1 in the message shows, so a member
            // may end exactly where the share ends.
            if (f.StartBit < StartBit || f.EndBit > EndBit)
            {
                LogManager.LogError("Поле {0} ({1}-{2}) за пределами Share '{3}' ({4}-{5})", f.GetFullLabelPath(), Util.bitStr(f.StartBit), Util.bitStr(f.EndBit - 1),
                    Name, Util.bitStr(StartBit), Util.bitStr(EndBit - 1));
                throw new LinkShareOutOfRangeException();
            }
            // Keyed by Name, which DumpField.LinkShares has already checked is not null.
            fields[f.Name] = f;
        }

        /// <summary>
        /// Defaults to true and can be overridden by the auto-visible attribute.
        /// </summary>
        private bool autoVisible = true;
        private BindActionUiVisible actionVisible = new BindActionUiVisible();
		/// <summary>
		/// Members by name, filled only through RegisterField.
		/// </summary>
		private Dictionary<string, DumpField> fields = new Dictionary<string, DumpField>();

		protected override object ParseValue(XmlNode node)
		{
			// A missing value element gives null, which CheckValue accepts as no selection.
			return XmlUtil.GetOptionalElementText(node, "value", null);
		}

		internal override object ParseValue(string s)
		{
			return s;
		}

        protected override void Dump(byte[] dump)
        {
            if (value != null)
            {
                // Only the selected member writes; the bits of the other members are not touched
                // by this share.
                value.TryDumpShared(dump);
            }
        }

        protected override void Undump(byte[] dump)
        {
            if (value != null)
            {
                value.TryUndumpShared(dump);
            }
        }
		
		protected override void ValueToCotrol(List<Control> cc)
		{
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
