/*
 * Wraps an NCalc expression read from an XML element's text. ParseXml compiles it once through
 * XmlUtil.Context after XmlUtil.ReplaceHexs, and Eval runs it against a parameter dictionary
 * supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NCalc;

namespace Zenvofen.SelvaTec
{
    //============================================================================
    // Это вспомогательное выражение поля, не представленное в коллекции полей 
    // templateController, например операнд тригера
    internal class ExpressionField : AuxField
    {
        private string expressionStr;
        private Expression expr;


        internal object Eval(Dictionary<string, object> vars)
        {
            try
            {
                // The caller's dictionary becomes the parameter set, so names in the expression
                // must match its keys, such as in_0_value from BindEvalField.
                expr.Parameters = vars;
                return expr.Evaluate();
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);

            expressionStr = XmlUtil.GetText(node);

            try
            {
                expr = XmlUtil.Context.GetExpression(XmlUtil.ReplaceHexs(expressionStr));
            }
            catch (Exception e)
            {
                // A compile failure is logged with the text and node, then surfaces as
                // TemplateParseException.
                LogManager.LogError("Невозможно скомпилировать выражение '{0}' поля {1} ({2})", expressionStr, XmlUtil.QuoteXml(node), e.Message);
                throw new TemplateParseException();
            }

        }

    }
}
