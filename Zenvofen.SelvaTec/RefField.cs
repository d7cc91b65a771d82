/*
 * Shows another named field in place of itself. CreateControls looks up ref-name in
 * TemplateController.Names, asks that field to build its controls under this parent, and disables
 * the result when this field's UI is off. ValueToString forwards to the target once it has been
 * resolved and returns an empty string before that.
 */
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class RefField : AuxField
    {
        private string refName;
        private BaseField refField;

        public override string ValueToString()
        {
            if (refField != null)
            {
                return refField.ValueToString();
            }
            return "";
        }

		protected override void ParseXml(XmlNode n)
		{
			base.ParseXml(n);
			refName = XmlUtil.GetMandatoryAttributeValue(n, "ref-name");
		}

		protected override Control CreateControls(Control parent)
		{
			if (TemplateController.Names.ContainsKey(refName))
			{
				refField = TemplateController.Names[refName];
                Control r = refField.TryCreateControls(parent);
                if (refField.ControlCreationError || r == null)
                {
                    return null;
                }
                if (!uiEnabled)
                {
                    r.Enabled = false; ;
                }
                return r;
			}
			// An unknown name is logged and gives no control instead of stopping the template.
			LogManager.LogError("Не найдено имя '{0}', на которое ссылается Ref {1}", refName, GetFullLabelPath());
			return null;
		}
	
    }
}
