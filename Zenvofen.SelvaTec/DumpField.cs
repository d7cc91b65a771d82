/*
 * Base for fields that occupy a byte range in a binary dump and may belong to a ShareField.
 * ParseXml reads the start byte and an optional share name. LinkShares needs the named share to be
 * present in TemplateController.Names already; it resolves the share and registers this field with
 * it. The share then calls TryDumpShared and TryUndumpShared, and both act only when a share has
 * been linked.
 */
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    abstract class DumpField: BaseField
    {
        /// <summary>
        /// Byte offset of the field in the dump; -1 means the field has no place in the dump, which
        /// keeps InDump false.
        /// </summary>
        protected int startByte = -1;
        
        private string shareName;
        private ShareField share;

        internal override bool Shared
        {
            get
            {
                return share != null;
            }
        }

        internal override string ShareName
        {
            get
            {
                if (shareName != null)
                {
                    return shareName;
                }
                return base.ShareName;
            }
        }

        public override bool InDump
        {
            get
            {
                return startByte >= 0 && BitCount > 0;
            }
        }

        public override int StartBit
        {
            get
            {
                // Fields of this kind start on a byte boundary, so start byte 3 gives bit 24.
                return startByte * 8;
            }
        }

		protected override void ParseXml(XmlNode n)
		{
			base.ParseXml(n);
            // An extra field gets no dump position, whatever its start attribute says.
            if (extra)
            {
                startByte = -1;
            }
            else
            {
                // The accepted range is -1 to int.MaxValue, and an absent start keeps the current
                // value of -1.
                startByte = XmlUtil.GetOptionalAttributeValueInt(n, "start", startByte, -1, int.MaxValue);
            }
            shareName = XmlUtil.GetOptionalAttributeValue(n, "share", null);
		}

        protected override void LinkShares()
        {
            if (shareName != null)
            {
                if (!TemplateController.Names.ContainsKey(shareName))
                {
                    LogManager.LogError("Не найдено Share по имени '{0}' , на которое ссылается {1}", shareName, GetFullLabelPath());
                    throw new LinkShareException();
                }
                share = TemplateController.Names[shareName] as ShareField;
                if (share == null)
                {
                    LogManager.LogError("Поле {0} ссылается на поле '{1}', не являющееся Share", GetFullLabelPath(), shareName);
                    throw new LinkShareException();
                }
                // The share stores its members by Name, so an unnamed field cannot be registered.
                if (Name == null)
                {
                    LogManager.LogError("Не указано имя поля {0}, необходимое для регистрации в Share '{1}'", GetFullLabelPath(), shareName);
                    throw new LinkShareException();
                }
                share.RegisterField(this);
            }
        }
        public void TryDumpShared(byte[] dump)
        {
            if (share != null)
            {
                try
                {
                    // A conversion failure while writing this shared field is swallowed and not
                    // reported.
                    Dump(dump);
                }
                catch (FieldDumpCovertionException e0)
                {

                }
            }
        }

        public void TryUndumpShared(byte[] dump)
        {
            if (share != null)
            {
                try
                {
                    Undump(dump);
                    ValueToCotrol();
                }
                catch (FieldUndumpCovertionException e0)
                {
                    TemplateController.UnDumpHasErorrs = true;
                    MarkControls();
                }
            }
        }
    }
}
