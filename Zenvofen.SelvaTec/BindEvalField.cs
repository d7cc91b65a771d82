/*
 * A bind whose target value is computed by an NCalc expression from several source fields, not
 * copied from one. The expression comes either inline from an <out> child or, through
 * expression-name, from a named ExpressionField resolved at link time. Extra source names come
 * from <in> children. Linking puts the inherited source first, then the extra sources, each with a
 * positional parameter name, and registration attaches the bind to every source. On Act, current
 * source values fill the parameter dictionary, the expression is evaluated and the result goes to
 * the bind action.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NCalc;

namespace Zenvofen.SelvaTec
{
    //=======================================================================
    // Это bind, который значение поля назначения получает вычислением
    //
    internal class BindEvalField : BindField
    {
        
        /// <summary>
        /// Null means the expression is inline in the &lt;out&gt; element; otherwise it names an
        /// ExpressionField looked up in TemplateController.Names during LinkBindings.
        /// </summary>
        protected string expressionName;

        /// <summary>
        /// Parameter dictionary reused across Act calls; its keys are the inputValueNames entries
        /// and its values the latest source values.
        /// </summary>
        Dictionary<string, object> vars = new Dictionary<string, object>();
        /// <summary>
        /// Список имен полей - источников
        /// </summary>
        List<string> inputNames = new List<string>();
        /// <summary>
        /// Список полей - источников
        /// </summary>
        List<BaseField> inputs = new List<BaseField>();

        /// <summary>
        /// Вспомогательное выражение NCalc
        /// </summary>
        private ExpressionField expression;

        /// <summary>
        /// Имена, под которыми значения inputs будут использоваться в экспешне. Добавляются после успещного linkBindings
        /// </summary>
        private string[] inputValueNames;
            
        internal BindEvalField(BaseField creator) : base(creator) { }
        
        internal override void Act()
        {
            if (valid)
            {
                try
                {
                    // inputs and inputValueNames line up by index, with the inherited inField at
                    // index 0, so position i fills parameter in_i_value.
                    int i = 0;
                    foreach (BaseField f in inputs)
                    {
                        vars[inputValueNames[i]] = f.Value;
                        i++;
                    }
                    object val = expression.Eval(vars);
                    bindAction.Act(outField, val);
                }
                catch (Exception e)
                {
                    // Any failure from reading values, evaluating or applying the action is logged
                    // with the target path and not rethrown.
                    LogManager.LogError("Неудачное динамическое вычисление поля {0} ({1})", outField.GetFullLabelPath(), e.Message);
                }
            }
        }

        protected override void ParseXml(XmlNode node)
        {
            base.ParseXml(node);
            
            expressionName = XmlUtil.GetOptionalAttributeValue(node, "expression-name", null);

            // valid stays false if parsing throws before the end, such as when neither
            // expression-name nor an <out> element is given.
            valid = false;

            if (expressionName == null)
            {
                // Нет имени, значит выражение должно быть задано тегом out
                XmlNode n = node["out"];
                if (n != null)
                {
                    expression = new ExpressionField();
                    expression.TryParseXml(n);
                }
                else
                {
                    LogManager.LogError("Не указан элемент out в BindEval {0} {1}", GetFullLabelPath(), XmlUtil.QuoteXml(node));
                    throw new TemplateParseException();
                }
            }


            // Each <in> child adds one extra source name, in document order, and that order later
            // fixes its parameter index.
            foreach (XmlNode n in node)
            {
                if (n.Name == "in")
                {
                    inputNames.Add(XmlUtil.GetMandatoryAttributeValue(n, "in-name"));
                }
            }

            valid = true;
        }

        /// <summary>
        /// Вторая и последующие версии базового метода 
        /// </summary>
        /// <param name="inherited"></param>
        internal override void LinkBindings(bool inherited)
        {
            // Passing true skips the base check that the source value fits the target, because the
            // target receives the computed result, not inField's value.
            base.LinkBindings(true);

            if (expressionName != null)
            {
                if (TemplateController.Names.ContainsKey(expressionName))
                {
                    BaseField f = TemplateController.Names[expressionName];
                    if (f is ExpressionField)
                    {
                        expression = f as ExpressionField;
                    }
                    else
                    {
                        LogManager.LogError("Поле {0} на которое ссылается Bind {1} не является выражением", f.GetFullLabelPath(), GetFullLabelPath());
                        throw new LinkBindException();
                    }
                }
                else
                {
                    LogManager.LogError("Не найдено выражение '{0}', на которое ссылается Bind {1}", expressionName, GetFullLabelPath());
                    throw new LinkBindException();
                }
            }

            valid = false;
            // One slot more than the <in> count, for the inherited source; for example, two <in>
            // elements give in_0_value (inField), in_1_value and in_2_value.
            inputValueNames = new string[inputNames.Count + 1];

            // Добавим поле-источник базового класса
            inputs.Add(inField);
            inputValueNames[0] = "in_0_value";

            // Добавим поля-источники - пользовательские входы bindEval
            int i = 1;
            foreach (string s in inputNames)
            {
                if (!TemplateController.Names.ContainsKey(s))
                {
                    // i is the 1-based position of the <in> entry, the same as its parameter
                    // index.
                    LogManager.LogError("Не найдено имя '{0}', на которое ссылается Bind {1} входом {2}", s, GetFullLabelPath(), i);
                    throw new LinkBindException();
                }

                inputs.Add(TemplateController.Names[s]);
                inputValueNames[i] = "in_" + i + "_value";
                i++;
            }

            valid = true;
        }

        internal override void LinkBindingsRegister()
        {
            if (valid)
            {
                // The bind is registered with every source field, not only with inField.
                foreach (BaseField f in inputs)
                {
                    f.RegisterBind(this, onUser, onUndump);
                }
                if (!onUser && !onUndump)
                {
                    foreach (BaseField f in inputs) f.ValueToDefault();
                }
            }
        }
        
    }
}
