/*
 * Reads values from XML elements and attributes with variable substitution and NCalc expression
 * evaluation. XmlUtil is the static entry point and holds one shared ContextClass. Its Vars
 * dictionary supplies brace replacements and expression parameters, and its cache keeps parsed
 * expressions by their text. Attribute and element text first passes through ReplaceVars. The int
 * and bool readers then evaluate it with EvalInt or EvalBool after ReplaceHexs turns 0x and 0b
 * literals into decimal, and IntCheck enforces min and max. Missing mandatory items are logged and
 * raise XmlMandatoryObjectException.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// Shared evaluation state: named variables and parsed expressions keyed by their source text;
    /// Clear empties both.
    /// </summary>
    internal class ContextClass
    {
        private Dictionary<string, object> vars = new Dictionary<string, object>();
        private Dictionary<string, NCalc.Expression> expressions = new Dictionary<string, NCalc.Expression>();

        public Dictionary<string, object> Vars
        {
            get { return this.vars; }
        }
        public Dictionary<string, NCalc.Expression> Expressions
        {
            get { return this.expressions; }
        }
        internal void Clear()
        {
            this.vars.Clear();
            this.expressions.Clear();
        }

        /// <summary>
        /// Caches one expression per exact text, so repeated evaluations reuse the same object; the
        /// cache only shrinks when Clear is called.
        /// </summary>
        internal NCalc.Expression GetExpression(string s)
        {
            NCalc.Expression exp;
            if (!expressions.TryGetValue(s, out exp))
            {
                exp = new NCalc.Expression(s);
                expressions.Add(s, exp);
            }

            return exp;
        }

        internal int EvalInt(string value)
        {
            try
            {
                value = XmlUtil.ReplaceHexs(value);
                // Takes the cached expression from the shared XmlUtil.Context but uses this
                // instance's Vars as its parameters. Convert.ToInt32 rounds a double result to
                // even, so 2.5 becomes 2.
                NCalc.Expression exp = XmlUtil.Context.GetExpression(value);
                exp.Parameters = this.Vars;
                return Convert.ToInt32(exp.Evaluate());
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        internal bool EvalBool(string value)
        {
            try
            {
                value = XmlUtil.ReplaceHexs(value);
                NCalc.Expression exp = XmlUtil.Context.GetExpression(value);
                exp.Parameters = this.Vars;
                // The cast needs a real boolean result; a numeric result throws
                // InvalidCastException, which BoolCheck catches before trying the integer path.
                return (bool)exp.Evaluate();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        internal object Eval(string value)
        {
            try
            {
                value = XmlUtil.ReplaceHexs(value);
                NCalc.Expression exp = XmlUtil.Context.GetExpression(value);
                exp.Parameters = this.Vars;
                return exp.Evaluate();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Repeatedly replaces the first brace span with the variable's value when the key is in
        /// Vars, or else with the key evaluated as an integer expression, until no opening brace
        /// remains. E.g., with n=4 in Vars, x{n}y{n*2} becomes x4y8.
        /// </summary>
        public string ReplaceVars(string value)
        {
            for (; ; )
            {
                try
                {
                    int s = value.IndexOf('{');
                    if (s < 0) break;

                    int e = value.IndexOf('}');
                    if (e < 0)
                    {
                        // The exception thrown here is caught by the handler below, so a missing
                        // brace logs both messages before the final TemplateParseException.
                        LogManager.LogError("Не хватает закрывающей фигурной скобки } в выражении '{0}' ", value);
                        throw new TemplateParseException();
                    }

                    string key = value.Substring(s + 1, e - s - 1);
                    if (vars.ContainsKey(key))
                    {
                        object val = vars[key];
                        value = value.Substring(0, s) + val.ToString() + value.Substring(e + 1);
                    }
                    else
                    {
                        int val = this.EvalInt(key);
                        value = value.Substring(0, s) + val.ToString() + value.Substring(e + 1);
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogError("Недопустимое выражение с фигурными скобками: \"{0}\" ({1})", value, e.Message);
                    throw new TemplateParseException();
                }
            }

            return value;
        }
    }



    static class XmlUtil
    {
        private static ContextClass context = new ContextClass();
        public static ContextClass Context
        {
            get { return context; }
        }

        /// <summary>
        /// Returns the first child element with that name. When there is none, it logs the name,
        /// the parent's name and up to 60 characters of its XML, then throws.
        /// </summary>
        internal static XmlNode GetMandatoryElement(XmlNode node, string name)
        {
            XmlNode element = node[name];
            if (element == null)
            {
                StringBuilder builder = new StringBuilder("Не найден обязательный элемент ");
                builder.Append(name).Append(" в элементе ").Append(node.Name).Append(" ").Append(XmlUtil.QuoteXml(node));
                LogManager.LogError(builder.ToString());
                throw new XmlMandatoryObjectException();
            }
            return element;
        }

        /// <summary>
        /// Returns only the first direct Text child, so CDATA and text inside child elements are
        /// ignored; an element with no text child gives an empty string.
        /// </summary>
        public static string GetRowText(XmlNode node)
        {
            foreach (XmlNode cn in node)
            {
                if (cn.NodeType == XmlNodeType.Text)
                {
                    return cn.Value;
                }
            }
            return "";
        }

        internal static string GetText(XmlNode node)
        {
            return XmlUtil.Context.ReplaceVars(XmlUtil.GetRowText(node));
        }

        internal static string GetMandatoryElementText(XmlNode node, string name)
        {
            return XmlUtil.GetText(XmlUtil.GetMandatoryElement(node, name));
        }

        internal static string GetOptionalElementText(XmlNode node, string name, string defaultValue)
        {
            XmlNode element = node[name];
            if (element == null)
            {
                return defaultValue;
            }
            return XmlUtil.GetText(element);
        }

        internal static string GetMandatoryAttributeValue(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
            {
                StringBuilder builder = new StringBuilder("Не найден обязательный атрибут ");
                builder.Append(name).Append(" в элементе ").Append(node.Name).Append(" ").Append(XmlUtil.QuoteXml(node));
                LogManager.LogError(builder.ToString());
                throw new XmlMandatoryObjectException();
            }
            return XmlUtil.Context.ReplaceVars(attribute.Value);
        }
        internal static string GetOptionalAttributeValue(XmlNode node, string name, string defaultValue)
        {
            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
            {
                return defaultValue;
            }
            return XmlUtil.Context.ReplaceVars(attribute.Value);
        }

        internal static int GetMandatoryAttributeValueInt(XmlNode node, string name, int min, int max)
        {
            string value = XmlUtil.GetMandatoryAttributeValue(node, name);
            return XmlUtil.IntCheck(node, name, value, min, max);
        }

        /// <summary>
        /// An absent attribute returns the default without a range check, so the caller's default
        /// must already be valid.
        /// </summary>
        internal static int GetOptionalAttributeValueInt(XmlNode node, string name, int defaultValue, int min, int max)
        {
            string value = XmlUtil.GetOptionalAttributeValue(node, name, null);
            if (value != null)
            {
                return XmlUtil.IntCheck(node, name, value, min, max);
            }
            return defaultValue;
        }
        /// <summary>
        /// Any evaluation failure is reported as not a number, and the range is inclusive. E.g.,
        /// value 5 with min 0 and max 1 throws the "&gt; 1" variant.
        /// </summary>
        internal static int IntCheck(XmlNode node, string name, string value, int min, int max)
        {
            int v = 0;
            try
            {
                v = XmlUtil.Context.EvalInt(value);
            }
            catch (Exception)
            {
                throw new InvalidAttributeValueException(node, name, value, " (не число)");
            }
            if (v < min)
            {
                throw new InvalidAttributeValueException(node, name, value, " (< " + min + ")");
            }
            if (v > max)
            {
                throw new InvalidAttributeValueException(node, name, value, " (> " + max + ")");
            }
            return v;
        }

        /// <summary>
        /// Cuts OuterXml to its first 60 characters for error messages and wraps it in parentheses.
        /// </summary>
        internal static string QuoteXml(XmlNode node)
        {
            return "(" + (node.OuterXml.Length > 60 ? node.OuterXml.Substring(0, 60) : node.OuterXml) + ")";
        }

        /// <summary>
        /// Tries the literals first, in any letter case: false or 0, true or 1. Otherwise it
        /// evaluates the text as a boolean expression, and if that fails, as an integer limited to
        /// 0..1. So 5&gt;3 gives true, 1-1 gives false through the integer path, and 2 is rejected
        /// as not boolean.
        /// </summary>
        internal static bool BoolCheck(XmlNode node, string name, string value)
        {
            string s = value.ToLower();
            if (s.CompareTo("false") == 0 || s.CompareTo("0") == 0)
            {
                return false;
            }
            else if (s.CompareTo("true") == 0 || s.CompareTo("1") == 0)
            {
                return true;
            }
            try
            {
                bool vv = XmlUtil.Context.EvalBool(value);
                return vv;
            }
            catch (Exception)
            {
            }
            // не получилось
            try
            {
                int v = XmlUtil.IntCheck(node, name, value, 0, 1);
                return (v > 0);
            }
            catch (InvalidAttributeValueException)
            {
                throw new InvalidAttributeValueException(node, name, value, " (не булеан)");
            }
        }

        internal static bool GetOptionalAttributeValueBool(XmlNode node, string name, bool defaultValue)
        {
            string value = XmlUtil.GetOptionalAttributeValue(node, name, null);
            return (value != null ? XmlUtil.BoolCheck(node, name, value) : defaultValue);
        }

        internal static int GetOptionalElementTextInt(XmlNode node, string name, int defaultValue, int min, int max)
        {
            string value = XmlUtil.GetOptionalElementText(node, name, null);
            return (value != null ? XmlUtil.IntCheck(node, name, value, min, max) : defaultValue);
        }

        internal static bool GetMandatoryAttributeValueBool(XmlNode node, string name)
        {
            string value = XmlUtil.GetMandatoryAttributeValue(node, name);
            return XmlUtil.BoolCheck(node, name, value);
        }


        internal static bool GetOptionalElementTextBool(XmlNode node, string name, bool defaultValue)
        {
            string value = XmlUtil.GetOptionalElementText(node, name, null);
            return (value != null ? XmlUtil.BoolCheck(node, name, value) : defaultValue);
        }

        internal static bool GetMandatoryElementTextBool(XmlNode node, string name)
        {
            string value = XmlUtil.GetMandatoryElementText(node, name);
            return XmlUtil.BoolCheck(node, name, value);
        }

        /// <summary>
        /// Replaces every 0x literal, then every 0b literal, with its decimal text, so 0x1F+0b101
        /// becomes 31+5. Base-16 conversion is two's complement, so 0xFFFFFFFF becomes -1, and a
        /// prefix with no digits makes the conversion throw.
        /// </summary>
        public static string ReplaceHexs(string s)
        {
            for (; ; )
            {
                int p = s.IndexOf("0x");
                if (p < 0) break;
                int e = p + 2;
                while (e < s.Length && ((s[e] >= '0' && s[e] <= '9') || (s[e] >= 'a' && s[e] <= 'f') || (s[e] >= 'A' && s[e] <= 'F'))) e++;
                s = s.Substring(0, p) + (Convert.ToInt32(s.Substring(p + 2, e - p - 2), 16)).ToString() + s.Substring(e);
            }

            for (; ; )
            {
                int p = s.IndexOf("0b");
                if (p < 0) break;
                int e = p + 2;
                while (e < s.Length && (s[e] == '0' || s[e] == '1')) e++;
                s = s.Substring(0, p) + (Convert.ToInt32(s.Substring(p + 2, e - p - 2), 2)).ToString() + s.Substring(e);
            }
            
            return s;
        }

        /// <summary>
        /// Builds an indexed path from child up to, but not including, root, using a 1-based index
        /// from counting same-name preceding siblings, e.g. /Tips[1]/Tip[3]. If root is not an
        /// ancestor, the walk stops below the node that has no parent.
        /// </summary>
        public static string GetXPath(XmlNode child, XmlNode root)
        {
            StringBuilder sb = new StringBuilder();
            for (XmlNode node = child; node != root && node.ParentNode != null; node = node.ParentNode)
            {
                int count = 1;
                for (XmlNode prev = node.PreviousSibling; prev != null; prev = prev.PreviousSibling)
                {
                    if (prev.Name == node.Name)
                    {
                        count++;
                    }
                }
                sb.Insert(0, "/" + node.Name + "[" + count + "]");
            }
            return sb.ToString();
        }
        
    }
}
