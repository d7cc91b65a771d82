/*
 * Base bind that ties a source field to a target field and applies the source value to the target
 * through a BindAction. ParseXml reads order, the event flags, out-param and the in/out names, and
 * an omitted side defaults to the creating field. LinkBindings resolves the names through
 * TemplateController.Names, picks the action from out-param and checks the source value.
 * LinkBindingsRegister then attaches the bind to its source. The valid flag gates each later step,
 * so a bind that failed parsing or linking is skipped.
 */
using System.Xml;


namespace Zenvofen.SelvaTec
{
    //===============================================================
    // Поля с автодетектом
    //
    internal class BindField : AuxField
    {

        /// <summary>
        /// Selects the BindAction at link time: value, ui-enabled or ui-visible; any other text
        /// fails linking.
        /// </summary>
        private string outParamStr = "value";

        internal int Order { get { return order; } }
        /// <summary>
        /// int.MinValue when no order attribute is given; read through Order.
        /// </summary>
        private int order = int.MinValue;
        protected string inName = null;
        protected string outName = null;
        protected BaseField inField = null;
        protected BaseField outField = null;
        /// <summary>
        /// Field that created this bind; it stands in for whichever of source or target has no
        /// name.
        /// </summary>
        private BaseField creator = null;
        protected bool valid = false;
        protected bool onUser = false;
        protected bool onUndump = false;
        protected BindAction bindAction = null;

        internal BindField( BaseField creator)
        {
            this.creator = creator;
        }


        protected override void ParseXml(XmlNode n)
        {
            base.ParseXml(n);

            order = XmlUtil.GetOptionalAttributeValueInt(n, "order", order, int.MinValue, int.MaxValue);
            onUser = XmlUtil.GetOptionalAttributeValueBool(n, "on-user", onUser);
            onUndump = XmlUtil.GetOptionalAttributeValueBool(n, "on-undump", onUndump);
            outParamStr = XmlUtil.GetOptionalAttributeValue(n, "out-param", outParamStr);

            outName = XmlUtil.GetOptionalAttributeValue(n, "out-name", null);
            inName = XmlUtil.GetOptionalAttributeValue(n, "in-name", null);

            // At least one name is required; with neither, the bind would link the creator to
            // itself.
            if (outName == null && inName == null)
            {
                LogManager.LogError("Необходимо указать как минимум один из атрибутов out-name и in-name в Bind {0} {1}", GetFullLabelPath(), XmlUtil.QuoteXml(n));
                throw new TemplateParseException();
            }

            if( inName == null)
            {
                inField = creator;
            }
            if( outName == null)
            {
                outField = creator;
            }

            valid = true;
        }

        // Связывание перазделяемых Bind
        internal virtual void LinkBindings(bool inherited)
        {
            if (!valid) return;

            // Reset before resolving, so any LinkBindException below leaves the bind invalid for
            // Act and registration.
            valid = false;

            if( inField == null)
            {
                // Найдем все поля указанные inName
                if( inName == null)
                {
                    LogManager.LogError("Не не указано имя источника Bind {0}", GetFullLabelPath());
                    throw new LinkBindException();
                }
                if (!TemplateController.Names.ContainsKey(inName))
                {
                    LogManager.LogError("Не найдено имя '{0}', на которое ссылается Bind {1}", inName, GetFullLabelPath());
                    throw new LinkBindException();
                }

                inField = TemplateController.Names[inName];
            }

            if( outField == null)
            {
                if( outName == null)
                {
                    LogManager.LogError("Не не указано имя цели Bind {0}", GetFullLabelPath());
                    throw new LinkBindException();
                }
                if( !TemplateController.Names.ContainsKey( outName))
                {
                    LogManager.LogError("Не найдено имя '{0}', на которое ссылается Bind {1}", outName, GetFullLabelPath());
                    throw new LinkBindException();
                }

                outField = TemplateController.Names[outName];
            }

            // Example: out-param="ui-visible" gives BindActionUiVisible, which later sets the
            // target's UiVisible from a bool source value.
            if( outParamStr == "ui-enabled")
            {
                bindAction = new BindActionUiEnabled();
            }
            else if( outParamStr == "ui-visible")
            {
                bindAction = new BindActionUiVisible();
            }
            else if( outParamStr == "value")
            {
                bindAction = new BindActionValue();
            }
            else
            {
                LogManager.LogError("Недопустимое значение out-param=\"{0}\" для Bind поля {1}", outParamStr, GetFullLabelPath());
                throw new LinkBindException();
            }

            // Проверим out-value

            if( !inherited)
			{
            // Skipped when a subclass passes inherited=true, because its target does not receive
            // inField.Value directly. Otherwise the source's current value must pass the action's
            // check, for example a bool for ui-enabled.
            if( !bindAction.CheckOutValue( outField, inField.Value))
            {
                LogManager.LogError("Значение {0} из поля {1} для Bind поля {2} не прошло проверку целевым полем {3} ({4})", inField.Value, inField.GetFullLabelPath(), GetFullLabelPath(), outField.GetFullLabelPath(), outParamStr);
                throw new LinkBindException();
            }
			}

            valid = true;
        }

        // Регистрация непосредственного биндинга
        internal virtual void LinkBindingsRegister()
        {
            if (valid)
            {
                inField.RegisterBind(this, onUser, onUndump);

                // inField.ValueToDefault is called only when the bind is tied to neither user nor
                // undump events.
                if (!onUser && !onUndump)
                {
                    inField.ValueToDefault();
                }
            }
        }

        internal virtual void Act()
        {
            if( valid)
            {
                // Forwards the source's current value unchanged; subclasses override this to
                // compute or choose the value.
                bindAction.Act(outField, inField.Value);
            }
        }
    }
}
