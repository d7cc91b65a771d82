/*
 * Supplies shared behaviour for fields that hold child fields rather than a value of their own.
 * The value, control and dump hooks are stubs, and the start bit and bit count are zero. Its main
 * job is reading child XML. parseChildNode handles the preprocessor elements Include, Repeat, If,
 * IfDef and IfNotDef by recursion. It creates every other allowed element by reflection as a
 * "<Name>Field" class and passes it to ProcessChildXml. Repeat variables live in the shared
 * XmlUtil.Context.Vars, so nested templates see the current loop index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec {
    abstract class BaseGroup : BaseField {
        #region Process common data field

        /// <summary>
        /// These element names are skipped when met directly under the group's own node. They are
        /// accepted only when reached through a preprocessor element.
        /// </summary>
        List<string> parsedEarlier = new List<string> { "title", "Bind", "BindEval", "Trigger" };
        /// <summary>
        /// Element types that every kind of group accepts.
        /// </summary>
        List<string> commonDataFieldTypes = new List<string> { "Table", "SegmentExclude", "BlockGrid", "Block",
                                                            "Hint", "Def", "DefBool", "DefInt", "DefStr", "Expression" };
        List<string> baseGroupDataFieldTypes = new List<string> { "Share", "Ref", "Label", "Bit", "BitMenu", "BitsMenu",
            "Number", "TimeSec", "TimeSecLabel", "ByteString", "ByteStringLabel", "HalfByteString", "HalfByteStringTm",
            "PhoneString", "PhoneStringA", "Passcode", "ByteStringHint", "ByteStringCodes", "NV_EventReportsLabel",
            "NumberMinus", "OneHalfByteString", "ByteStringU16" };
        /// <summary>
        /// Subclasses narrow or widen the allowed element types; GroupField, for example, allows
        /// only "Group" besides the common list.
        /// </summary>
        protected virtual List<string> DataFieldTypes { get { return baseGroupDataFieldTypes; } }

        #endregion

        #region Base group

        protected override bool CheckValue(object v) {
            // Only null is accepted.
            return null == v; // группа не может принимать значения, только дочерние поля
        }

        /// <summary>
        /// Builds a slash-separated path of titles from the top: a root titled "Main" with a child
        /// "Zones" gives "Main/Zones/". If the parent is not a group, the path restarts at this
        /// title.
        /// </summary>
        protected string GetGroupPathText() {
            if (parent == null) {
                return Title + "/";
            } else {
                BaseGroup _parent = parent as BaseGroup;
                return (_parent == null ? "" : _parent.GetGroupPathText()) + Title + "/";
            }
        }

        // Базовый класс BaseGroup не умеет инициализировать контролы полей и парсить/распаковывать для них данные
        internal override object Value { get; set; }

        protected override void ValueToCotrol(List<Control> cc) { }
        protected override void ControlToValue(Control c) { }
        protected override object ControlValue(Control c) { return null; }

        protected override object ParseValue(XmlNode node) {
            return null;
        }
        internal override object ParseValue(string s) {
            return null;
        }

        protected override void Dump(byte[] dump) { }
        protected override void Undump(byte[] dump) { }

        // Не имеет смысла, у дочерних полей свои значения
        public override int StartBit { get { return 0; } }
        public override int BitCount { get { return 0; } }

        #endregion

        #region Subfields

        /// <summary>
        /// Resolves a field named by the "field-name" attribute in another template of the current
        /// partition and parses it as if it were written here. A missing template or field is only
        /// logged, and the Include then adds nothing.
        /// </summary>
        protected void parseFieldInclude(XmlNode node) {
            string templateName = XmlUtil.GetMandatoryAttributeValue(node, "template");
            string fieldName = XmlUtil.GetMandatoryAttributeValue(node, "field-name");
            XmlNode importNode = null;
            try {
                importNode = DataManager.GetTemplateXmlNode(templateName, TemplateController.Partition, fieldName);
            } catch (IncludeTemplateNotFoundException) {
                LogManager.LogError("Не найден шаблон '{0}', на который ссылается Include {1} {2}", templateName, GetFullLabelPath(), XmlUtil.QuoteXml(node));
            } catch (IncludeNameNotFoundException) {
                LogManager.LogError("Не найдено поле с именем '{0}' в шаблоне {1}, на которое ссылается Include {2} {3}", fieldName, templateName, GetFullLabelPath(), XmlUtil.QuoteXml(node));
            }
            if (importNode != null) {
                // The imported node counts as reached through the preprocessor, so
                // CreateCommonSubfield and the names in parsedEarlier apply to it.
                parseChildNode(importNode, true);
            }
        }

        /// <summary>
        /// Parses the body "times" times with the "var" variable set to 0 through times-1, so
        /// expressions in the body can use the index. With times 0 the body is never parsed.
        /// </summary>
        protected void parseFieldRepeat(XmlNode child) {
            int times = XmlUtil.GetMandatoryAttributeValueInt(child, "times", 0, int.MaxValue);
            string v = XmlUtil.GetMandatoryAttributeValue(child, "var");
            // Reusing a name would overwrite an enclosing loop's index, so this is a fatal parse
            // error.
            if (XmlUtil.Context.Vars.ContainsKey(v)) {
                LogManager.LogError("Repeat: Переменная цикла '{0}' уже определена", v);
                throw new TemplateParseException();
            }
            for (int i = 0; i < times; i++) {
                XmlUtil.Context.Vars[v] = i;
                parseChildNodes(child, true);
            }
            // Removing the variable ends its scope, so sibling elements can use the same name
            // again.
            XmlUtil.Context.Vars.Remove(v);
        }

        protected void parseChildNodes(XmlNode node, bool fromPreprocessor) {
            foreach (XmlNode child in node) {
                parseChildNode(child, fromPreprocessor);
            }
        }

        /// <summary>
        /// Returns the field created for an ordinary element. It returns null for comments,
        /// preprocessor elements, skipped or unknown names and failed creation.
        /// </summary>
        protected BaseField parseChildNode(XmlNode child, bool fromPreprocessor) {
            BaseField result = null;
            if (child.NodeType != XmlNodeType.Comment) {
                if (child.Name == "Include") {
                    parseFieldInclude(child);
                } else if (child.Name == "Repeat") {
                    parseFieldRepeat(child);
                } else if (child.Name == "If") {
                    if (XmlUtil.GetMandatoryAttributeValueBool(child, "cond")) {
                        parseChildNodes(child, true);
                    }
                } else if (child.Name == "IfDef") {
                    string v = XmlUtil.GetMandatoryAttributeValue(child, "var");
                    if (XmlUtil.Context.Vars.ContainsKey(v)) {
                        parseChildNodes(child, true);
                    }
                } else if (child.Name == "IfNotDef") {
                    string v = XmlUtil.GetMandatoryAttributeValue(child, "var");
                    if (!XmlUtil.Context.Vars.ContainsKey(v)) {
                        parseChildNodes(child, true);
                    }
                } else if (fromPreprocessor || !parsedEarlier.Contains(child.Name)) {
                    // CreateCommonSubfield gets the first chance only for elements reached through
                    // the preprocessor.
                    if (fromPreprocessor) result = CreateCommonSubfield(child.Name);
                    if (result == null) {
                        if (commonDataFieldTypes.Contains(child.Name) || DataFieldTypes.Contains(child.Name)) {
                            try {
                                // The element name maps to a class by suffix, for example "Number"
                                // to NumberField. An unknown class makes Type.GetType return null,
                                // and CreateInstance then throws into the catch below.
                                result = (BaseField)Activator.CreateInstance(Type.GetType("Zenvofen.SelvaTec." + child.Name + "Field"));
                            } catch (Exception e) {
                                LogManager.LogError("Невозможно создать экземпляр поля данных {0} ({1})", child.Name + "Field", e.Message);
                                xmlErrors = true;
                            }
                        } else {
                            // An unknown element is only a warning, and parsing of its siblings
                            // continues.
                            LogManager.LogWarning("Неизвестный элемент {0} в поле данных {1}", child.Name, GetFullLabelPath());
                        }
                    }
                    if (result != null) {
                        ProcessChildXml(result, child);
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
