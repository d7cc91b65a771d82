/*
 * Абстрактная база всех полей шаблона (и групп). Хранит общее: имя, заголовок, роль, дочерние поля,
 * контролы значения, привязки (Bind, BindEval, Trigger), видимость и доступность. Разбор XML,
 * создание контролов, упаковка в дамп и распаковка из него идут через Try*-методы, которые
 * ловят ошибки поля и отмечают их, а собственно работу делают переопределения подклассов.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// Base class for every template field and group. It reads the common settings of its XML
    /// element, keeps a tree of child fields, owns the WinForms controls that show its value, and
    /// runs bindings when the value changes. The internal Try* methods call the work methods that
    /// subclasses override. Listed exception types become error flags or marks on the controls
    /// instead of reaching the caller. Parsing must come first: it registers the field's name and
    /// role with the TemplateController inherited from the parent chain, and it collects Bind,
    /// BindEval and Trigger children. TryLinkBindings links those bindings later; bindings that use
    /// this field as a source are added through RegisterBind and run from ActBinds or UpdateBinds.
    /// The text-box lists for user codes and keys are static, so every field shares them.
    /// </summary>
    abstract class BaseField
    {
        /// <summary>
        /// Set by ProcessChildXml for child fields and by ParseXml for bindings. Used to inherit
        /// TemplateController, to build GetFullLabelPath and to look for hints further up the tree.
        /// </summary>
        protected BaseField parent;
        protected List<BaseField> children = new List<BaseField>();
        /// <summary>
        /// Each CreateControls call may append one or more lists of controls that show the value.
        /// TryCreateControls hooks and fills only the lists added during that call.
        /// </summary>
        protected List<List<Control>> valueControls = new List<List<Control>>();
        /// <summary>
        /// Holds every non-null control returned by CreateControls. UiEnabled and UiVisible apply
        /// to all of them, and RootControl returns the first.
        /// </summary>
        List<Control> rootControls = new List<Control>();

        string name;
        string title;
        string elementName;
        XmlNode xmlNode;
        /// <summary>
        /// Set from ParseValue(node) in TryParseXml. When it is null the field has no default, and
        /// SetDefaultValue and ValueToDefault do nothing.
        /// </summary>
        object defaultValue;
        int spanCells = 1;
        TemplateController templateController;

        protected bool extra = false;
        protected bool uiEnabled = true;
        protected bool uiVisible = true;
        protected ContentAlignment textAlign = ContentAlignment.MiddleLeft;
        protected Color? backColor;
        /// <summary>
        /// Set on a parse error, a bind that failed to parse or link, or a LinkShareException. The
        /// XmlErrors property also counts errors in any child.
        /// </summary>
        protected bool xmlErrors = false;
        protected bool controlCreationError = false;
        protected bool childrenControlCreationError = false;

        List<BindField> binds = new List<BindField>();                 // Bind, BindEval, Trigger этого поля
        List<KeyValuePair<BindField, int>> registeredBinds = new List<KeyValuePair<BindField, int>>(); // привязки, для которых поле - источник
        /// <summary>
        /// RegisterBind combines these flags. Flags of 0 mean the bind applies in every case (see
        /// BindApplies).
        /// </summary>
        const int BIND_ON_USER = 1, BIND_ON_UNDUMP = 2;
        /// <summary>
        /// Re-entry guard. If a bind action sets this field's value again, ActBinds returns at once
        /// instead of recursing.
        /// </summary>
        bool bindsActing = false;
        /// <summary>
        /// True only while TryGetDumpValue holds a buffer's value in the field, so no bind reacts
        /// to that value.
        /// </summary>
        bool noBinds = false;

        #region Значение

        internal abstract object Value { get; set; }

        public virtual string ValueToString()
        {
            object v = Value;
            // A null value gives an empty string.
            return v == null ? "" : v.ToString();
        }

        internal virtual string WriteValue()
        {
            // Uses ValueToString unless a subclass overrides it.
            return ValueToString();
        }

        protected abstract object ParseValue(XmlNode node);
        internal abstract object ParseValue(string s);
        protected abstract bool CheckValue(object v);

        internal bool CheckValueExt(object v)
        {
            // Lets code outside the subclass hierarchy reach the protected CheckValue.
            return CheckValue(v);
        }

        // значение от пользователя или из дампа: с применением привязок
        internal object ValueAndBinds
        {
            set
            {
                // The value is stored without CheckValue and without updating the controls. Only
                // the registered bindings react.
                Value = value;
                ActBinds();
            }
        }

        // значение от привязки или из дополнительных данных: с отображением в контролах
        internal object ValueAndControl
        {
            set
            {
                // Strings go through ParseValue(string); other objects are taken as they are. If
                // parsing gives null or CheckValue rejects the value, the field, its controls and
                // its bindings are left untouched. An accepted value reaches the controls before
                // the bindings act.
                object v = value is string ? ParseValue((string)value) : value;
                if (v == null || !CheckValue(v)) return;
                Value = v;
                ValueToCotrol();
                ActBinds();
            }
        }

        internal void SetDefaultValue()
        {
            // Sets the default without running bindings. ValueToDefault below sets it with
            // bindings.
            if (defaultValue != null) Value = defaultValue;
        }

        internal void ValueToDefault()
        {
            if (defaultValue != null) ValueAndBinds = defaultValue;
        }

        #endregion

        #region Размещение в дампе

        public abstract int StartBit { get; }
        public abstract int BitCount { get; }
        /// <summary>
        /// The end bit is exclusive. For example, StartBit 12 and BitCount 4 give EndBit 16, which
        /// fits a 2-byte dump (16 bits).
        /// </summary>
        public int EndBit { get { return StartBit + BitCount; } }
        public virtual bool InDump { get { return false; } }
        internal virtual bool Shared { get { return false; } }
        internal virtual string ShareName { get { return null; } }
        internal bool Extra { get { return extra; } }

        protected abstract void Dump(byte[] dump);
        protected abstract void Undump(byte[] dump);

        internal void TryDump(byte[] dump)
        {
            // Fields outside the dump and shared fields are skipped here.
            if (!InDump || Shared) return;
            // This exception is thrown before the try block, so it reaches the caller. Only
            // FieldDumpCovertionException is handled here: it is recorded on the controller and
            // the field's controls are marked.
            if (EndBit > dump.Length * 8) throw new FieldOutOfDumpException(this, dump.Length);
            try
            {
                Dump(dump);
            }
            catch (FieldDumpCovertionException)
            {
                TemplateController.DumpErrorState = true;
                MarkControls();
            }
        }

        internal void TryUndump(byte[] dump)
        {
            if (!InDump || Shared) return;
            // Same bounds rule as TryDump. Only FieldUndumpCovertionException is turned into the
            // controller's error flag and marked controls.
            if (EndBit > dump.Length * 8) throw new FieldOutOfDumpException(this, dump.Length);
            try
            {
                Undump(dump);
            }
            catch (FieldUndumpCovertionException)
            {
                TemplateController.UnDumpHasErorrs = true;
                MarkControls();
            }
        }

        // значение поля в чужом буфере (offset - смещение буфера в дампе), само поле не меняется
        internal bool TryGetDumpValue(byte[] buffer, int offset, int size, out object v)
        {
            v = null;
            // The field must lie entirely inside the buffer's window of bits. For example, offset
            // 4 and size 8 cover bits 32 to 96, so a field at StartBit 40 with BitCount 8
            // qualifies.
            if (!InDump || StartBit < offset * 8 || EndBit > (offset + size) * 8) return false;
            // The temporary array is offset+size long and the buffer is copied to position offset,
            // so Undump finds the field at its usual bit positions. If the buffer is shorter than
            // size, the remaining bytes stay zero.
            byte[] tmp = new byte[offset + size];
            Array.Copy(buffer, 0, tmp, offset, Math.Min(size, buffer.Length));
            // The current value is saved and put back in finally. noBinds keeps ActBinds and
            // UpdateBinds from reacting to the borrowed value.
            object old = Value;
            noBinds = true;
            try
            {
                Undump(tmp);
                v = Value;
            }
            catch (Exception)
            {
                // Any exception from Undump counts as no value, so the method returns false.
                v = null;
            }
            finally
            {
                Value = old;
                noBinds = false;
            }
            return v != null;
        }

        #endregion

        #region Разбор XML

        internal string Name { get { return name; } }
        internal string Title { get { return title; } }
        internal int SpanCells { get { return spanCells; } }
        internal List<BaseField> Children { get { return children; } }
        internal bool XmlErrors
        {
            get
            {
                // True if this field or any descendant has XML errors. The check recurses through
                // children.
                if (xmlErrors) return true;
                foreach (BaseField c in children)
                    if (c.XmlErrors) return true;
                return false;
            }
        }

        internal TemplateController TemplateController
        {
            get
            {
                // A field with no controller of its own uses its parent's, so only the root needs
                // one assigned.
                if (templateController == null && parent != null) return parent.TemplateController;
                return templateController;
            }
            set { templateController = value; }
        }

        protected virtual void ParseXml(XmlNode n)
        {
            xmlNode = n;
            elementName = n.Name;
            name = XmlUtil.GetOptionalAttributeValue(n, "name", null);
            title = XmlUtil.GetOptionalElementText(n, "title", null);
            extra = XmlUtil.GetOptionalAttributeValueBool(n, "extra", extra);
            uiEnabled = XmlUtil.GetOptionalAttributeValueBool(n, "ui-enabled", uiEnabled);
            uiVisible = XmlUtil.GetOptionalAttributeValueBool(n, "ui-visible", uiVisible);
            // The span must lie between 1 and int.MaxValue.
            spanCells = XmlUtil.GetOptionalAttributeValueInt(n, "span", spanCells, 1, int.MaxValue);
            string align = XmlUtil.GetOptionalAttributeValue(n, "align", null);
            // Any align value other than center or right keeps the current alignment, which is
            // MiddleLeft by default.
            if (align == "center") textAlign = ContentAlignment.MiddleCenter;
            else if (align == "right") textAlign = ContentAlignment.MiddleRight;
            string color = XmlUtil.GetOptionalAttributeValue(n, "color", null);
            if (color != null)
            {
                try
                {
                    // ColorTranslator.FromHtml accepts HTML color names and #RRGGBB. Any failure
                    // is reported as an invalid color attribute.
                    backColor = ColorTranslator.FromHtml(color);
                }
                catch (Exception)
                {
                    throw new InvalidAttributeValueException(n, "color", color, null);
                }
            }

            // Names must be unique within the whole controller; a second field with the same name
            // throws. Fields parsed without a controller are neither registered nor checked.
            TemplateController tc = TemplateController;
            if (name != null && tc != null)
            {
                if (tc.Names.ContainsKey(name)) throw new DublicateNameException(n, this, tc.Names[name]);
                tc.Names[name] = this;
            }
            string role = XmlUtil.GetOptionalAttributeValue(n, "role", null);
            if (role != null && tc != null) tc.RegisterInRoles(role, this);

            // Bind, BindEval and Trigger children become bindings of this field; other children
            // are left to subclasses. A binding with parse errors marks this field as having
            // errors and is not kept.
            foreach (XmlNode c in n)
            {
                BindField b = null;
                if (c.Name == "Bind") b = new BindField(this);
                else if (c.Name == "BindEval") b = new BindEvalField(this);
                else if (c.Name == "Trigger") b = new TriggerField(this);
                if (b != null)
                {
                    // The binding's parent is set before it parses, so it can reach the controller
                    // through this field.
                    b.parent = this;
                    b.TryParseXml(c);
                    if (b.xmlErrors) xmlErrors = true;
                    else binds.Add(b);
                }
            }
        }

        internal void TryParseXml(XmlNode n)
        {
            try
            {
                ParseXml(n);
                // Runs only when ParseXml succeeded. Only TemplateParseException is caught here;
                // other exceptions reach the caller.
                defaultValue = ParseValue(n);
            }
            catch (TemplateParseException)
            {
                xmlErrors = true;
            }
        }

        protected void ProcessChildXml(BaseField child, XmlNode n)
        {
            // The parent link and the list entry are made before the child parses. This lets the
            // child's name and role registration find the controller through this field.
            child.parent = this;
            children.Add(child);
            child.TryParseXml(n);
        }

        // поле для элемента, пришедшего через препроцессор; null - создать обычным порядком
        protected virtual BaseField CreateCommonSubfield(string elementName)
        {
            // Returning null means the element is created in the normal way.
            return null;
        }

        protected virtual string GetThisLabel()
        {
            return title;
        }

        internal string GetFullLabelPath()
        {
            string label = GetThisLabel();
            // The label falls back from title to name to the element name. For example, an
            // untitled element "port" inside a group titled "Main" gives "Main/port", and an
            // unnamed Group element gives "Main/<Group>".
            if (label == null) label = name != null ? name : "<" + elementName + ">";
            return (parent == null ? "" : parent.GetFullLabelPath() + "/") + label;
        }

        internal string GetXmlPath()
        {
            // Empty for a field that was never parsed.
            return xmlNode == null ? "" : XmlUtil.GetXPath(xmlNode, null);
        }

        #endregion

        #region Связи

        protected virtual void LinkShares() { }

        internal void TryLinkShares()
        {
            try
            {
                // A LinkShareException only sets the XML error flag.
                LinkShares();
            }
            catch (LinkShareException)
            {
                xmlErrors = true;
            }
        }

        internal void TryLinkBindings()
        {
            // Each binding is linked on its own, so one failure does not stop the others. A
            // binding that fails stays in the list but marks the field as having errors.
            foreach (BindField b in binds)
            {
                try
                {
                    b.LinkBindings(false);
                    b.LinkBindingsRegister();
                }
                catch (LinkBindException)
                {
                    xmlErrors = true;
                }
            }
        }

        internal void RegisterBind(BindField b, bool onUser, bool onUndump)
        {
            // For example, onUser true and onUndump true give flags 3.
            int flags = (onUser ? BIND_ON_USER : 0) | (onUndump ? BIND_ON_UNDUMP : 0);
            registeredBinds.Add(new KeyValuePair<BindField, int>(b, flags));
            // The list is sorted after every addition, so bindings run in ascending Order.
            // List.Sort is not stable, so bindings with equal Order keep no fixed relative order.
            registeredBinds.Sort((x, y) => x.Key.Order.CompareTo(y.Key.Order));
        }

        bool BindApplies(int flags, bool user)
        {
            TemplateController tc = TemplateController;
            // For example, flags 3 with user false and no undump in progress give false. Flags 0
            // always give true.
            if (flags == 0) return true;
            if ((flags & BIND_ON_USER) != 0 && user) return true;
            return (flags & BIND_ON_UNDUMP) != 0 && tc != null && tc.LoadingUndump;
        }

        void ActBinds()
        {
            TemplateController tc = TemplateController;
            if (noBinds || bindsActing) return;
            // A change counts as coming from the user only when a controller exists and is not
            // loading. During loading only bindings with flags 0 and, during an undump, on-undump
            // bindings run.
            bool user = tc != null && !tc.Loading;
            bindsActing = true;
            try
            {
                foreach (var kv in registeredBinds)
                    if (BindApplies(kv.Value, user)) kv.Key.Act();
            }
            finally
            {
                bindsActing = false;
            }
        }

        // применить привязки, которые действуют всегда (и при распаковке дампа - привязки on-undump)
        internal void UpdateBinds()
        {
            // Passes user as false, so on-user bindings never run from here. It shares the
            // re-entry guard with ActBinds.
            if (noBinds || bindsActing) return;
            bindsActing = true;
            try
            {
                foreach (var kv in registeredBinds)
                    if (BindApplies(kv.Value, false)) kv.Key.Act();
            }
            finally
            {
                bindsActing = false;
            }
        }

        #endregion

        #region Контролы

        internal Control RootControl { get { return rootControls.Count > 0 ? rootControls[0] : null; } }
        internal ContentAlignment TextAlign { get { return textAlign; } }
        internal bool ControlCreationError { get { return controlCreationError; } }
        internal bool ChildrenControlCreationError { get { return childrenControlCreationError; } }

        internal bool UiEnabled
        {
            get { return uiEnabled; }
            set
            {
                // Controls created later receive this state in TryCreateControls.
                uiEnabled = value;
                foreach (Control c in rootControls) c.Enabled = value;
            }
        }

        internal bool UiVisible
        {
            get { return uiVisible; }
            set
            {
                uiVisible = value;
                foreach (Control c in rootControls) c.Visible = value;
            }
        }

        protected virtual Control CreateControls(Control parent)
        {
            return null;
        }

        internal Control TryCreateControls(Control parent)
        {
            Control c = null;
            // Records how many value-control lists exist before the call, so only the lists added
            // by this call are initialized below.
            int first = valueControls.Count;
            try
            {
                c = CreateControls(parent);
            }
            catch (Exception e)
            {
                // On failure the error is logged and flagged, and null is returned. Events are not
                // registered and no new controls are filled.
                LogManager.LogError("Не удалось создать контролы поля {0} ({1})", GetFullLabelPath(), e.Message);
                controlCreationError = true;
                return null;
            }
            if (c != null)
            {
                // Stores the field on its root control.
                c.Tag = this;
                // Adds the control to the given parent only when CreateControls has not already
                // placed it.
                if (c.Parent == null && parent != null) parent.Controls.Add(c);
                if (!uiEnabled) c.Enabled = false;
                if (!uiVisible) c.Visible = false;
                rootControls.Add(c);
            }
            for (int i = first; i < valueControls.Count; i++)
            {
                foreach (Control vc in valueControls[i])
                    if (vc != null) vc.MouseEnter += HintMouseEnter;
                ValueToCotrol(valueControls[i]);
            }
            // The subscribed list means each control is hooked only once, even though
            // RegisterEvents walks every list on each call.
            RegisterEvents();
            return c;
        }

        // подписка на изменения контролов значения (только что созданных)
        List<Control> subscribed = new List<Control>();
        protected virtual void RegisterEvents()
        {
            foreach (List<Control> cc in valueControls)
                foreach (Control c in cc)
                {
                    // Text boxes use Validated, so their text is committed when the user leaves
                    // the box, not on every keystroke.
                    if (c == null || subscribed.Contains(c)) continue;
                    subscribed.Add(c);
                    if (c is CheckBox) (c as CheckBox).CheckedChanged += ControlChangedHandler;
                    else if (c is RadioButton) (c as RadioButton).CheckedChanged += ControlChangedHandler;
                    else if (c is NumericUpDown)
                    {
                        (c as NumericUpDown).ValueChanged += ControlChangedHandler;
                        (c as NumericUpDown).Validated += (s, e) => Util.TypedValue(s as NumericUpDown);  // набранное при уходе с поля
                    }
                    else if (c is ComboBox) (c as ComboBox).SelectedIndexChanged += ControlChangedHandler;
                    else if (c is DateTimePicker) (c as DateTimePicker).ValueChanged += ControlChangedHandler;
                    else if (c is TextBox) (c as TextBox).Validated += TextBoxValidated;
                }
        }

        // изменение в контроле: проверенное значение - в поле (CheckValue сам пишет, чем значение не годится)
        protected void ControlChangedHandler(object sender, EventArgs e)
        {
            // Passing false means a rejected value stays visible in the control; CheckValue
            // reports the problem.
            Commit(sender as Control, false);
        }

        // текст при уходе из поля ввода: негодный заменяется значением поля
        void TextBoxValidated(object sender, EventArgs e)
        {
            // Passing true means a rejected text is replaced by the field's current value.
            Commit(sender as Control, true);
        }

        void Commit(Control c, bool restore)
        {
            TemplateController tc = TemplateController;
            // Changes made while the controller is loading are ignored. This includes changes that
            // come from ValueToCotrol refreshing the controls.
            if (c == null || tc == null || tc.Loading) return;
            // Of a radio group, only the button that became checked commits its value.
            if (c is RadioButton && !(c as RadioButton).Checked) return;
            object v = ControlValue(c);
            if (v == null) return;
            bool ok = CheckValue(v);
            // An accepted value equal to the current one changes nothing.
            if (ok && v.Equals(Value)) return;
            if (ok) ControlToValue(c);
            if (!ok && !restore) return;
            // Loading stays true while the controls are refreshed, so the change events those
            // refreshes fire return early at the Loading check above.
            tc.Loading = true;
            try
            {
                // остальные контролы поля (Ref) и, если значение отвергнуто, этот
                foreach (List<Control> cc in valueControls)
                    if (!ok || !cc.Contains(c)) ValueToCotrol(cc);
            }
            finally
            {
                tc.Loading = false;
            }
            // Only an accepted value marks the template as changed. A restored text does not.
            if (ok) tc.SetChanged();
        }

        void HintMouseEnter(object sender, EventArgs e)
        {
            if (Program.MainForm == null) return;
            string hint = null;
            // Walks up the parents until one supplies a hint. Only this field is given the control
            // the mouse entered.
            for (BaseField f = this; f != null && hint == null; f = f.parent)
                hint = f.GetThisHint(f == this ? sender as Control : null);
            Program.HintPanel.Text = hint == null ? "" : hint;
        }

        // подсказка поля; по умолчанию - текст дочернего Hint
        protected virtual string GetThisHint(Control hintCtrl)
        {
            // Returns the hint of the first HintField child, or null when there is none.
            foreach (BaseField c in children)
                if (c is HintField) return c.GetThisHint(null);
            return null;
        }

        protected abstract void ValueToCotrol(List<Control> cc);
        protected abstract void ControlToValue(Control c);
        protected abstract object ControlValue(Control c);

        internal void ValueToCotrol()
        {
            // Refreshes every list of value controls from the current value.
            foreach (List<Control> cc in valueControls)
                ValueToCotrol(cc);
        }

        internal void MarkControls()
        {
            foreach (List<Control> cc in valueControls)
                foreach (Control c in cc)
                {
                    // Each non-null value control is marked in its table panel and through
                    // IMarkableControl where available, and the marking is passed up its parent
                    // hierarchy.
                    if (c == null) continue;
                    MyTableLayoutPanel p = c.Parent as MyTableLayoutPanel;
                    if (p != null) p.MarkControl(c);
                    IMarkableControl m = c as IMarkableControl;
                    if (m != null) m.Mark = true;
                    ControlManager.MarkHierarchy(c.Parent);
                }
        }

        #endregion

        #region Коды пользователей и ключи ТМ

        /// <summary>
        /// Static, so one list of code boxes and one list of key boxes is shared by all fields.
        /// Subclasses add the boxes, and the Clear methods empty the lists.
        /// </summary>
        static List<TextBox> textBoxCodes = new List<TextBox>();
        static List<TextBox> textBoxTm = new List<TextBox>();

        internal void ClearTextBoxCodes() { textBoxCodes.Clear(); }
        internal void ClearTextBoxTm() { textBoxTm.Clear(); }
        protected void AddTextBoxCodes(TextBox tb) { textBoxCodes.Add(tb); }
        protected void AddTextBoxTm(TextBox tb) { textBoxTm.Add(tb); }

        // показать (en) или скрыть коды пользователей
        internal void UpdTextBoxCodes(bool en)
        {
            // A PasswordChar of '\0' shows the text in plain form.
            foreach (TextBox tb in textBoxCodes)
                tb.PasswordChar = en ? '\0' : '*';
        }

        // ключи ТМ хранятся прописными
        internal void UpdTextBoxTm()
        {
            foreach (TextBox tb in textBoxTm)
                tb.Text = tb.Text.ToUpper();
        }

        // номера (с 1) двух пользователей с одинаковыми кодами: первый << 8 | второй; 0 - нет
        static int FindEquals(List<TextBox> list)
        {
            // Only the first box of a pair is checked for empty or all-zero text. The comparison
            // is exact and case-sensitive. For example, texts "123", "", "123" give (1 << 8) | 3 =
            // 259.
            for (int i = 0; i < list.Count; i++)
            {
                string a = list[i].Text;
                if (a == "" || a.Trim('0') == "") continue;
                for (int j = i + 1; j < list.Count; j++)
                    if (list[j].Text == a) return ((i + 1) << 8) | (j + 1);
            }
            return 0;
        }

        internal int CheckEqualsCodes() { return FindEquals(textBoxCodes); }
        internal int CheckEqualsCodesТм() { return FindEquals(textBoxTm); }

        // номер (с 1) первого пользователя с неверным ключом: ТМ - 16 знаков 0-9,A-F, WG - 10 цифр; 0 - нет
        internal int CheckValidTm()
        {
            // Text is upper-cased before the check, so lowercase hex letters pass. For example,
            // "12345678AB" has 10 characters but not only digits, so its 1-based index is
            // returned.
            for (int i = 0; i < textBoxTm.Count; i++)
            {
                string s = textBoxTm[i].Text.ToUpper();
                if (s == "") continue;
                bool tm = s.Length == 16 && System.Text.RegularExpressions.Regex.IsMatch(s, "^[0-9A-F]+$");
                bool wg = s.Length == 10 && System.Text.RegularExpressions.Regex.IsMatch(s, "^[0-9]+$");
                if (!tm && !wg) return i + 1;
            }
            return 0;
        }

        #endregion
    }
}
