/*
 * Declares a template variable named by the var attribute, storing null for it in the shared parse
 * context.
 */
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class DefField: AuxField
    {
		protected override void ParseXml(XmlNode n)
		{
			base.ParseXml(n);
			string k = XmlUtil.GetMandatoryAttributeValue(n, "var");
			string v = XmlUtil.GetText(n);
			XmlUtil.Context.Vars[k] = null;
		}

	}
}
