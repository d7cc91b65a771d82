/*
 * Defines an integer template variable during parsing by evaluating the node text and storing the
 * result under the var attribute. An expression that fails to evaluate is logged and raised as
 * TemplateParseException.
 */
using System;

namespace Zenvofen.SelvaTec
{
    class DefIntField: AuxField
    {
		protected override void ParseXml(System.Xml.XmlNode n)
		{
			base.ParseXml(n);
			string k = XmlUtil.GetMandatoryAttributeValue(n, "var");
			string v = XmlUtil.GetText(n);
			try
			{
				XmlUtil.Context.Vars[k] = XmlUtil.Context.EvalInt(v);
			}
			catch (Exception e0)
			{
				LogManager.LogError("Недопустимое варажение '{0}' для переменной DefInt '{1}' {2} ({3})", v, k, XmlUtil.QuoteXml(n), e0.Message);
				throw new TemplateParseException();
			}
		}

	}
}
