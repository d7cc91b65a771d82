/*
 * Defines a string template variable from the node's raw text, stored in the shared parse context
 * under the var attribute.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class DefStrField: AuxField
    {
		protected override void ParseXml(XmlNode n)
		{
			base.ParseXml(n);
			string k = XmlUtil.GetMandatoryAttributeValue(n, "var");
			string v = XmlUtil.GetRowText(n);
			// With eval at its default of true, variable references in the text are substituted
			// first; a failed substitution is logged and stops parsing with
			// TemplateParseException.
			bool eval = XmlUtil.GetOptionalAttributeValueBool(n, "eval", true);
			
			if (eval)
			{
				try
				{
					v = XmlUtil.Context.ReplaceVars(v);
				}
				catch (Exception e0)
				{
					LogManager.LogError("Недопустимое варажение '{0}' для переменной DefStr '{1}' {2} ({3})", v, k, XmlUtil.QuoteXml(n), e0.Message);
					throw new TemplateParseException();
				}
			}
			XmlUtil.Context.Vars[k] = v;
		}
	}
}
