/*
 * A bind that writes one of two fixed values to the target, depending on whether the source equals
 * a reference value. ParseXml reads if-value (default "true") and the then/else texts.
 * LinkBindings converts if-value with the source field's ParseValue and the then/else texts with
 * the bind action's EvalOutValue, so both conversions need the linked fields. Act then picks then
 * or else, and when only-cond-change is set it fires only when the match state flips.
 */
using System;
using System.Xml;


namespace Zenvofen.SelvaTec
{
    //===============================================================
    // Поля с автодетектом (тригеры)
    //
    internal class TriggerField : BindField
    {

        private string ifValueStr = "true";
        private string outValueThenStr;
        private string outValueElseStr;
        /// <summary>
        /// When true, Act runs only when the source moves into or out of equality with ifValue.
        /// </summary>
        private bool onlyCondChange;

        private object ifValue;
        /// <summary>
        /// Source value seen at the last firing, or at registration; read only when onlyCondChange
        /// is set.
        /// </summary>
        protected object prevInValue;
        private object outValueThen;
        private object outValueElse;
        

        internal TriggerField(BaseField creator) : base(creator) { }

        internal override void Act()
        {
            if (valid)
            {
                // Example with ifValue true: previous false and current true gives false != true,
                // so it fires; a second call with true gives true == true and is skipped.
                if (!onlyCondChange || ifValue.Equals(prevInValue) != ifValue.Equals(inField.Value))
                {
                    prevInValue = inField.Value;
                    object outValue = null;
                    if (ifValue.Equals(inField.Value))
                    {
                        outValue = outValueThen;
                    }
                    else
                    {
                        outValue = outValueElse;
                    }

                    // A missing then or else leaves its value null, so that branch does nothing.
                    if (outValue != null)
                    {
                        bindAction.Act(outField, outValue);
                    }

               }
            }
        }

        protected override void ParseXml(XmlNode n)
        {
            base.ParseXml(n);

            valid = false;

            onlyCondChange = XmlUtil.GetOptionalAttributeValueBool(n, "only-cond-change", onlyCondChange);
            ifValueStr = XmlUtil.GetOptionalAttributeValue(n, "if-value", ifValueStr);

            outValueThenStr = XmlUtil.GetOptionalAttributeValue(n, "then", null);
            outValueElseStr = XmlUtil.GetOptionalAttributeValue(n, "else", null);

            // The attribute takes precedence; the child element text is read only when the
            // attribute is absent.
            if( outValueThenStr == null)
            {
                outValueThenStr = XmlUtil.GetOptionalElementText(n, "then", null);
            }
            if( outValueElseStr == null)
            {
                outValueElseStr = XmlUtil.GetOptionalElementText(n, "else", null);
            }

            if (outValueThenStr == null && outValueElseStr == null)
            {
                LogManager.LogError("Необходимо указать как минимум один из атрибутов then и else в Trigger {0} {1}", GetFullLabelPath(), XmlUtil.QuoteXml(n));
                throw new TemplateParseException();
            }

            // The if and than attributes are only logged as errors; parsing continues and the
            // trigger stays valid.
            if (n.Attributes["if"] != null) LogManager.LogError("Неверный атрибут if в Trigger {0} {1}", GetFullLabelPath(), XmlUtil.QuoteXml(n));
            if( n.Attributes["than"] != null) LogManager.LogError("Неверный атрибут than в Trigger {0} {1}", GetFullLabelPath(), XmlUtil.QuoteXml(n));

            valid = true;
        }

        internal override void LinkBindings(bool inherited)
        {
            if (!valid) return;

            // inherited=true skips the base source-value check, because the target receives the
            // then/else values, not the source value.
            base.LinkBindings(true);

            valid = false;

            if (ifValueStr != null)
            {
                // Сгенерируем значения, с которыми будем сравнивать
                ifValue = inField.ParseValue(ifValueStr);
                if (ifValue == null)
                {
                    LogManager.LogError("Недопустимое значение if-value=\"{0}\" для Trigger поля {1}", ifValueStr, GetFullLabelPath());
                    throw new LinkBindException();
                }
            }

            EvalOutValue();

            valid = true;
        }

        internal override void LinkBindingsRegister()
        {
            if( valid)
            {
                base.LinkBindingsRegister();
                // Taken after base registration, which may reset the source to its default, so the
                // first Act compares against that value.
                prevInValue = inField.Value;
            }
        }

        private void EvalOutValue()
        {
            if (outValueThenStr != null)
            {
                if (!bindAction.EvalOutValue(outField, outValueThenStr, ref outValueThen))
                {
                    LogManager.LogError("Значение поля {0} then=\"{1}\" для Trigger поля {2} не прошло проверку целевым полем {3}", inField.GetFullLabelPath(), outValueThenStr, GetFullLabelPath(), outField.GetFullLabelPath());
                    throw new LinkBindException();
                }
            }
            if (outValueElseStr != null)
            {
                if (!bindAction.EvalOutValue(outField, outValueElseStr, ref outValueElse))
                {
                    LogManager.LogError("Значение поля {0} else=\"{1}\" для Trigger поля {2} не прошло проверку целевым полем {3}", inField.GetFullLabelPath(), outValueElseStr, GetFullLabelPath(), outField.GetFullLabelPath());
                    throw new LinkBindException();
                }
            }
        }

    }
}
