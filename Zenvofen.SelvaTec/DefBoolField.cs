/*
 * Defines a boolean template variable during parsing: the node text is evaluated and stored in
 * XmlUtil.Context.Vars under the mandatory var attribute.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
	class DefBoolField: AuxField
    {
		protected override void ParseXml(XmlNode n)
		{
			base.ParseXml(n);
			string k = XmlUtil.GetMandatoryAttributeValue(n, "var");
			string v = XmlUtil.GetText(n);
			try
			{
				XmlUtil.Context.Vars[k] = XmlUtil.Context.EvalBool(v);
			}
			catch (Exception e1)
			{
				// Text that is not a boolean expression may still be an integer, where 0 means
				// false and 1 means true; any other integer rethrows the first error, and every
				// failure is logged and raised as TemplateParseException.
				try
				{
					int v1 = XmlUtil.Context.EvalInt(v);
					if (v1 == 0)
					{
						XmlUtil.Context.Vars[k] = false;
					}
					else if (v1 == 1)
					{
						XmlUtil.Context.Vars[k] = true;
					}
					else
					{
						throw e1;
					}
				}
				catch (Exception e2)
				{
					LogManager.LogError("Недопустимое варажение '{0}' для переменной DefBool '{1}' {2} ({3})", v, k, XmlUtil.QuoteXml(n), e2.Message);
					throw new TemplateParseException();
				}
			}
		}

	}
}
