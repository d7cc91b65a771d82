/*
 * Holds one partition of a device template: it parses the partition's XML into a tree of fields,
 * checks the bit layout, builds the form controls, and moves values between the fields, a byte
 * dump and an extra name/value dictionary. Load runs ParseXml, which flattens the tree into
 * FieldList sorted by StartBit, then AnalizeFields, which marks the state Error on overlapping
 * fields or fields past DumpSize. After that CreateControls builds the controls and sets
 * TemplateLoaded. BuildFieldsFromDump and buildDumpFromFields walk FieldList in order, with
 * Loading raised around bulk updates. Roles gathers fields under role names for lookups such as
 * the object number and report phone numbers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Xml.XPath;

namespace Zenvofen.SelvaTec
{
    internal class TemplateController
    {
        private string partition;                                                       // string обозначающий раздел
        /// <summary>
        /// Chosen at construction: true makes the root a plain GroupField, false a RootGroup.
        /// </summary>
        private bool Auxiliary;
        private bool changed = false;                                                   // были ли изменения с момента последней записи в регистратор
        private bool changed_bak = false;                                               // были ли изменения с момента последнего бекапа
        /// <summary>
        /// Set to XmlLoaded by a successful ParseXml, to Error by a failed parse or by
        /// AnalizeFields, and to TemplateLoaded by CreateControls.
        /// </summary>
        private TemplateState state = TemplateState.New;                                // состояние 
        
        internal string Partition { get {return partition;}}
        public TemplateState State { get {return state;}}

        internal const string ROLE_DEVICE_VERSION   = "DEVICE_VERSION";
        internal const string ROLE_DEVICE_PHONE_NUMBER = "DEVICE_PHONE_NUMBER";
        internal const string ROLE_REPORT_PHONE_NUMBER = "REPORT_PHONE_NUMBER";         // номера телефонов для отчетов
        internal const string ROLE_NUMBER_OBJECT        = "NUMBER_OBJECT";              // номер объекта

        public  bool Loading = false;                                                   // компоненты в форме загружются, не обрабатывать события изменения в компонентах
                                                                                        // не сохранять ссылки компонентов в поля
        private bool loadingUndump = false;                                             // компоненты в форме загружаются для отображения загруженного из регистратора, не юзера
        internal Dictionary<String, BaseField> Names { get { return names; } }
        public Dictionary<String, List<BaseField>> Roles { get { return roles; } }
        private Dictionary<String, BaseField> names = new Dictionary<String, BaseField>();
        /// <summary>
        /// The two mandatory roles are seeded with empty lists because RegisterInRoles only ever
        /// creates lists holding a field; the mandatory check in ParseXml looks for empty lists, so
        /// without these entries a missing role would go unnoticed.
        /// </summary>
        private Dictionary<String, List<BaseField>> roles = new Dictionary<string, List<BaseField>> {              // роли для полей, хранится список полей для каждой роли в шаблоне templateId 
            { ROLE_DEVICE_VERSION, new List<BaseField>() },                                 
            { ROLE_NUMBER_OBJECT,  new List<BaseField>() },  
        };
        List<String> rolesMandatory = new List<string> {                                // роли в шаблоне обязательны, иначе предупреждение об ошибке
            ROLE_DEVICE_VERSION,
            ROLE_NUMBER_OBJECT
        };

        public TemplateInfo Info;                                                       // информация о шаблоне
        
        public int DumpSize = 0;                                                        // выбранный размер дампа    
        /// <summary>
        /// Stays 2 when the partition element has no head-block-count attribute.
        /// </summary>
        private int headBlockCount = 2;                                                 // длина блока головного устройства/проводного модуля, указанный в шаблоне как атрибут   
        public int HeadBlockCount { get { return headBlockCount; } }

        /// <summary>
        /// Both flags are reset at the start of each dump build or undump.
        /// </summary>
        internal bool DumpErrorState { get; set; }                                      // true, если при формировании поля дампа возникла ошибка 
        internal bool UnDumpHasErorrs { get; set; }                                     // true, если при отображении загруженного на регистратор дампа возникла ошибка
        public bool LoadingUndump { get { return loadingUndump; } }

        internal GroupField RootField { get; private set; }                             // корневое поле шаблона 
        internal List<BaseField> FieldList { get { return fieldList; } }
        private List<BaseField> fieldList = new List<BaseField>();                      // список всех полей шаблона
        /// <summary>
        /// Holds the SegmentExcludeField entries of FieldList, sorted by descending StartBit, which
        /// GetDumpUpperSegmentBorder and AnalizeFields rely on.
        /// </summary>
        List<SegmentExcludeField> segmentList = new List<SegmentExcludeField>();        // список всех сегментов в шаблоне
        private string templateId = "";
        private string numObject = "";
        public string TemplateId { get { return templateId; } }                         // идентификатор шаблона а файле 
        public string NumObject { get { return numObject; } }                           // код объекта в дампе 
        /// <summary>
        /// Static, so they are built once from the font-size settings when the type is first used
        /// and shared by every controller; later setting changes do not reach them.
        /// </summary>
        private static Font fontText   = new Font("Microsoft Sans Serif", Properties.Settings.Default.FontSizeText);    // общий для всех шрифт объекта    
        private static Font fontHeader = new Font("Microsoft Sans Serif", Properties.Settings.Default.FontSizeHeader);  // общий для заголовков шриф     
        public static Font FontText { get { return fontText; } }
        public static Font FontHeader { get { return fontHeader; } }

        private static Padding paddingLeft = new Padding(4,0,0,0);                      // отступ 4 пикселя слева внутри объекта
        private static Padding paddingAll  = new Padding(4);                            // отступ 4 пикселя слева внутри объекта, 4 сверху, 4 справа, 4 снизу
        private static Padding paddingAllUp= new Padding(4, 2, 4, 6);                   // отступ 4 пикселя слева внутри объекта, 2 сверху, 4 справа, 6 снизу
        public static Padding PaddingLeft { get { return paddingLeft; } }
        public static Padding PaddingAll { get { return paddingAll; } }
        public static Padding PaddingAllUp { get { return paddingAllUp; } }

        /// <summary>
        /// Reserved keys written by FillExtra, skipped by FetchExtra and compared by the
        /// CheckExtraParams methods; no field Name should equal them.
        /// </summary>
        const string partitionKey = "_partition_";                                      // атрибут, имя раздела
        const string idKey = "_template_id_";                                           // атрибут, id шаблона
 

        /// <summary>
        /// The conflict checker is told about this template's device before any dump is handled,
        /// and the root's code and key text boxes start out cleared.
        /// </summary>
        internal TemplateController(TemplateInfo info, string partition, bool aux)
        {
            Info = info;
            this.partition = partition;
            this.Auxiliary = aux;
            RootField = aux ? new GroupField() : (GroupField)new RootGroup();
            CheckDumpConflict.InitDevice(Info);
            RootField.ClearTextBoxCodes();
            RootField.ClearTextBoxTm();
        }

        /// <summary>
        /// Clears only the unsaved flag; the backup flag stays set until ClrChangedBak.
        /// </summary>
        public void ClrChanged() { changed = false; TemplatesStr.UpdateMainFormTitle(); }  // сбросить флаг изменений  
        public void SetChanged()                                                            // установить флаг изменений
        {
            changed = true;
            changed_bak = true;
            // An edit makes the backup stale too, so both flags are set and DataManager.ClrTimeBak
            // is called.
            DataManager.ClrTimeBak();
            TemplatesStr.UpdateMainFormTitle();
        }

        public bool IsChanged() { return changed; }                                         // есть несохранные изменения
        public bool IsChangedBak() { return changed_bak; }                                  // есть изменения для которых не сделан бекап
        public void ClrChangedBak() { changed_bak = false; }                                // сбросить флаг бекапа

        /// <summary>
        /// Loading is raised so that the bulk update of code and key boxes is not taken for user
        /// edits.
        /// </summary>
        public void CorrectTextBoxCodes(bool en)
        {
            Loading = true;
            RootField.UpdTextBoxCodes(en);
            RootField.UpdTextBoxTm();
            Loading = false;
        }

        public bool CheckEqualCodes()                                                       // проверить одинаковые коды пользователей, установка/снятие
        {
            // A nonzero result packs two numbers, the high part and the low byte, so 0x0305 is
            // reported as 3 and 5.
            int dubl = RootField.CheckEqualsCodes();
            if (dubl != 0)
            { 
                int n1 = dubl >> 8;
                int n2 = (dubl & 0xFF);
                MessageBox.Show(String.Format("Есть одинаковые коды пользователей ({0},{1}). Измените или удалите один из них.", n1,n2), Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }
            return false;
        }

        public bool CheckEqualCodesТм()                                                      // проверить одинаковые тм пользователей, установка/снятие
        {
            // Same packing as CheckEqualCodes, but both numbers are cut to 8 bits.
            int dubl = RootField.CheckEqualsCodesТм();
            if (dubl != 0)
            {
                int n1 = (dubl >> 8) & 0xFF;
                int n2 = (dubl & 0xFF);
                MessageBox.Show(String.Format("Есть одинаковые ключи ({0},{1}). Измените или удалите один из них.", n1, n2), Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }
            return false;
        }

        public bool CheckValidTm()                                                          // проверить правильность кодов ТМ
        {
            // A nonzero result is shown as the number of the user whose key is invalid.
            int b = RootField.CheckValidTm();
            if (b != 0)
            {
                int user = b;
                MessageBox.Show(String.Format("Ошибка, ключ ТМ,WG (Пользователь {0}). Ключ ТМ должен содержать 16 цифр или букв A-F, ключ WG - 10 цифр", user), Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the byte where the dump data ends, lowering DumpSize while excluded segments
        /// cover its tail. With DumpSize 256 (2048 bits), an excluded segment at bits 1600-2048
        /// gives 200. A following one at 1200-1600 then reaches the new border, giving 150. This
        /// chaining works because segmentList is sorted by descending StartBit.
        /// </summary>
        public int GetDumpUpperSegmentBorder()
	    {
            int r = DumpSize;
            foreach (var p in segmentList)
            {
                if (p.Exclude)
                {
                    Tracex.x("upper");
                    if (p.StartBit >= 0 && p.StartBit < r * 8 && p.EndBit >= r * 8)
                        r = p.StartBit / 8;
                }
            }
            return r;
        }

        /// <summary>
        /// ParseXml can succeed while AnalizeFields still finds overlaps, so the result is read
        /// from state after both have run; Loading is lowered on every path.
        /// </summary>
        public bool Load(XmlDocument doc)                                              //  загрузить шаблон из файла
        {
            Loading = true;
            if (ParseXml(doc, partition))
            {
                AnalizeFields(true);
                Loading = false;
                return state != TemplateState.Error;
            }
            else
            {
                state = TemplateState.Error;
                Loading = false;
                return false;
            }
        }

        /// <summary>
        /// Only the Info element whose id equals this template's Info.Id is parsed, and the
        /// BlockField object is dropped; only the variables it leaves in XmlUtil.Context are kept.
        /// </summary>
        private void ParseInfoVars(XmlNode root)
        {
            foreach (XmlNode n in root)
            {
                if (n.Name == "Info" && XmlUtil.GetMandatoryAttributeValue(n, "id") == Info.Id)
                {
                    BlockField v = new BlockField();
                    v.TryParseXml(n);                                         // заполнит в XmlUtil.Context информацию о переменных из блока Info
                }
            }
        }

        private bool ParseXml(XmlNode doc, string rootElement)              // Шаблон из файла(типы и путь), аналитика шаблона
        {
            try
            {
                XmlNode nd = doc;
                nd = XmlUtil.GetMandatoryElement(nd, "SelvaTec");                      // проверка на наличие корневого блока <SelvaTec>
                // Cleared before the Info variables are read, so variables from a previously
                // parsed template do not carry over.
                XmlUtil.Context.Clear();
                ParseInfoVars(nd);                                                  // заполняет XmlUtil.Context переменными из блока Info
                nd = XmlUtil.GetMandatoryElement(nd, rootElement);                  // проверка на наличие <Partition id = "rootElement">

                // Mandatory: a missing or out-of-range value fails the parse, while
                // head-block-count below keeps its default when absent.
                DumpSize = XmlUtil.GetMandatoryAttributeValueInt(nd, "dump-size", 0, int.MaxValue);	// читает атрибут dump-size, проверка валидности 
                headBlockCount = XmlUtil.GetOptionalAttributeValueInt(nd, "head-block-count", headBlockCount, 0, int.MaxValue); // атрибут в шаблоне указывает длину блока головного устройства/проводного модуля  

                // Set before parsing so the field tree can reach this controller during
                // TryParseXml.
                RootField.TemplateController = this;                                // в RootField сохраняется ссылка на нашего контроллера
                RootField.TryParseXml(nd);                                          // анализ содержимого шаблона
                
                // Проверка на обязательные роли в разделе DEVICE_VERSION, NUMBER_OBJECT     
                foreach (var kv in Roles)
                {
                    if (kv.Value.Count == 0 && rolesMandatory.Contains(kv.Key))             // role not in templateId, but also are mandatory
                    {
                        LogManager.LogError("Не определено поле на роль {0} в разделе {1}", kv.Key, partition);
                        state = TemplateState.Error;
                    }
                }
                if (RootField.XmlErrors)
                {
                    state = TemplateState.Error;
                }

                // Stops before FieldList is built, so an erroneous template leaves the list as it
                // was.
                if (state == TemplateState.Error) return false;

                // The passes run in this order, each over all fields before the next starts:
                // shares are linked, defaults set, bindings linked, then conditions applied, so
                // every field a pass refers to has finished the earlier passes.
                buildFieldList(RootField);                     								// fill fieldList with fields in right order

                foreach (var f in FieldList)                                                // Обработка связей
                {
                    f.TryLinkShares();
                }

                foreach (var f in FieldList)                                                // Установить значения по умолчанию
                {
                    f.SetDefaultValue();
                }

                foreach (var f in FieldList)                                                // Привязать элементы
                {
                    f.TryLinkBindings();
                }

                foreach (var f in FieldList)                                                // Применить начальные условия
                {
                    f.UpdateBinds();
                }
                     
                state = TemplateState.XmlLoaded;
                return true;
            }
            catch (TemplateParseException pe)
            {
                // Returns false without logging here, unlike other exceptions, which are logged
                // below.
                return false;
            }
            catch (Exception e)
            {
                LogManager.LogError(Lang.Warn6002[Lang.lang] + e.Message);
                return false;
            }

        }

        /// <summary>
        /// Collects every descendant depth-first, then sorts by StartBit; List.Sort is not stable,
        /// so fields with equal StartBit may come out in any order.
        /// </summary>
        private void buildFieldList(BaseField root)                                             // список полей со смещениями в fieldList
        {
            FieldList.Clear();
            buildSubFieldList(root);                                                            // Заполнить FieldList полями в неправильном порядке
            FieldList.Sort((x,y) => x.StartBit - y.StartBit);                                   // сортировать FieldList по смещению в битах в порядке возрастания

            foreach (var p in FieldList)                                                        // строит segmentList
            {
                if (p is SegmentExcludeField) segmentList.Add((SegmentExcludeField)p);
            }

            // Descending order lets the segment checks walk from the end of the dump towards its
            // start.
            segmentList.Sort((x,y) => y.StartBit - x.StartBit);
        }

        /// <summary>
        /// Logs each in-dump field with its bit range, label path and short type name, plus the
        /// shared field name for shared ones, then the segments.
        /// </summary>
        public void ReportFields() 
        {
            foreach (var p in FieldList)
            {
                string[] s = p.GetType().ToString().Split('.');
                string t = s[s.Length-1];
                if (p.InDump)
                {
                    // EndBit is exclusive, so one is taken off to show the last bit in use.
                    int b1 = p.EndBit - 1;
                    if (p.Shared)
                        LogManager.LogInfo("{0}-{1} Поле {2}: {3} общее с {4} ({5})", Util.bitStr(p.StartBit), Util.bitStr(b1), p.GetFullLabelPath(), t, p.ShareName, p.Value);
                    else
                        LogManager.LogInfo("{0}-{1} Поле {2}: {3} ({4})", Util.bitStr(p.StartBit), Util.bitStr(b1), p.GetFullLabelPath(), t, p.Value);
                }
            }
            ReportSegments();
        }

        public void ReportSegments()
        {
            foreach (var p in segmentList)
            {
                string[] s = p.GetType().ToString().Split('.');
                string t = s[s.Length-1];
                {
                    // Segments with a negative StartBit have no place in the dump and are not
                    // reported.
                    if (p.StartBit >= 0)
                    {
                        int b1 = p.EndBit - 1;
                        LogManager.LogInfo("{0}-{1} Сегмент {2}: {3} ({4})", Util.bitStr(p.StartBit), Util.bitStr(b1), p.GetFullLabelPath(), t, p.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the fields in StartBit order, keeping b0 at the furthest end seen; each gap before
        /// the next field's start is reported, and so is any space between the last field and the
        /// dump end.
        /// </summary>
        public void ReportFreeBits()
        {
            int b0 = 0;
            int freeBytes = 0;
            int freeBits = 0;
            foreach (var p in FieldList)
            {
                if (p.InDump)
                {
                    if (p.StartBit > b0)
                    {
                        reportFreeBits(b0, p.StartBit, ref freeBytes, ref freeBits);
                    }
                    // Max keeps a long field from being undercut by a shorter one inside it: after
                    // fields at 0-64 and 8-16, b0 stays 64 and no false gap is reported.
                    b0 = Math.Max(b0, p.EndBit);
                    if (p.EndBit >= DumpSize * 8) break;
                }
            }
            if (b0 < DumpSize * 8)
            {
                reportFreeBits(b0, DumpSize * 8, ref freeBytes, ref freeBits);
            }
            LogManager.LogInfo("Свободно {0} байт(а) и {1} бит(а)", freeBytes, freeBits);
        }

        /// <summary>
        /// Counts the bits of the range b0 up to b1, end excluded, as whole bytes plus loose bits.
        /// For b0 10 and b1 30 the byte difference is 3-1=2; the partial first byte takes one away
        /// and adds 6 bits, and the partial last byte adds 6 more, giving 1 byte and 12 bits, or 20
        /// bits. Loose bits are never folded into bytes.
        /// </summary>
        private void reportFreeBits(int b0, int b1, ref int freeBytes, ref int freeBits)        // отчет сколько свободных бит в дампе
        {
            if (b0 / 8 == b1 / 8)
            {
                freeBits += b1 - b0;
            }
            else
            {
                freeBytes += b1 / 8 - b0 / 8;
                if (b0 % 8 != 0)
                {
                    freeBytes--;
                    freeBits += 8 - b0 % 8;
                }
                if (b1 % 8 != 0)
                {
                    freeBits += b1 % 8;
                }
            }
            // The logged end is clamped to the dump and made inclusive.
            b1 = Math.Min(b1,DumpSize * 8)-1;
            LogManager.LogInfo("Свободные биты с 0x{0:X}:{1} по 0x{2:X}:{3}", b0 / 8, b0 % 8, b1 / 8, b1 % 8);
        }

        /// <summary>
        /// Only sets Error, never clears it. Overlap is checked among in-dump, non-shared fields
        /// against lastField, the field reaching furthest so far. Next every in-dump field is
        /// checked against the dump end, then segments with a place in the dump are checked in
        /// descending order against the lowest segment start seen so far.
        /// </summary>
        public void AnalizeFields(bool report)
        {
            BaseField lastField = null;
            foreach (var p in FieldList)
            {
                if (p.InDump && !p.Shared)                                                  // not mess with shared fields
                {
                    if (lastField != null)
                    {
                        if (lastField.EndBit > p.StartBit)
                        {
                            state = TemplateState.Error;
                            // The shared bits run from p.StartBit to the smaller end; fields at
                            // 0-16 and 8-24 overlap on bits 8 to 15.
                            int b = Math.Min(lastField.EndBit, p.EndBit) - 1;
                            if (report) LogManager.LogError("Поля {0} ({1}-{2}) и {3} ({4}-{5}) имеют общие биты с {6} по {7}",
                                p.GetXmlPath(), Util.bitStr(p.StartBit), Util.bitStr(p.EndBit - 1),
                                lastField.GetXmlPath(), Util.bitStr(lastField.StartBit), Util.bitStr(lastField.EndBit - 1),
                                Util.bitStr(p.StartBit), Util.bitStr(b));
                        }
                        // lastField moves only when p reaches further, so a field contained in an
                        // earlier one cannot hide a later overlap with the earlier one.
                        if (lastField.EndBit < p.EndBit)
                        {
                            lastField = p;
                        }
                    }
                    else
                    {
                        lastField = p;
                    }
                }
            }

            foreach (var p in FieldList)
            {
                if (p.InDump && p.EndBit > DumpSize * 8)
                {
                    state = TemplateState.Error;
                    int b = p.EndBit - 1;
                    if (report) LogManager.LogError("Поле {0} за пределами дампа: {1} > {2}",
                        p.GetFullLabelPath(), Util.bitStr(b), DumpSize);
                }
            }
            SegmentExcludeField lastSegment = null;
            foreach (var p in segmentList)
            {
                if (p.StartBit >= 0)
                {
                    if (lastSegment != null)
                    {
                        // Segments are in descending StartBit order, so an overlap shows as p
                        // ending above the lowest start seen.
                        if (p.EndBit > lastSegment.StartBit)
                        {
                            state = TemplateState.Error;
                            int b = Math.Min(lastSegment.EndBit, p.EndBit) - 1;
                            if (report) LogManager.LogError("Сегменты {0} ({1}-{2}) и {3} ({4}-{5}) имеют общие биты с {6} по {7}",
                                lastSegment.GetFullLabelPath(), Util.bitStr(lastSegment.StartBit), Util.bitStr(lastSegment.EndBit - 1),
                                p.GetFullLabelPath(), Util.bitStr(p.StartBit), Util.bitStr(p.EndBit - 1),
                                Util.bitStr(lastSegment.StartBit), Util.bitStr(b));
                        }
                        if (lastSegment.StartBit > p.StartBit )
                        {
                            lastSegment = p;
                        }
                    }
                    else
                    {
                        lastSegment = p;
                    }
                }
            }
        }

        /// <summary>
        /// Adds each child before its own children, recursing through the whole tree.
        /// </summary>
        private void buildSubFieldList(BaseField parent)
        {
            foreach (var f in parent.Children)
            {
                FieldList.Add(f);
                buildSubFieldList(f);
            }
        }

        /// <summary>
        /// Removes old controls and builds new ones from the root with the containers suspended;
        /// the state becomes TemplateLoaded whether or not control creation reported an error.
        /// </summary>
        public void CreateControls(Control parent)
        {
            Loading = true;
            ControlManager.Clear(parent);
            ControlManager.ClearContainers(this);

            ControlManager.SetCurrentRegisterTemplateController(this);
            RootField.TryCreateControls(parent);
            ControlManager.ResumeContainers(this);

            bool creationError = RootField.ChildrenControlCreationError;
            Loading = false;
            state = TemplateState.TemplateLoaded;
        }

        private void ClearMarkUiUndumpError()
        {
            ControlManager.ClearControlMarks(this);
        }

        internal bool BuildFieldsFromDump(byte[] dump, System.Collections.Generic.Dictionary<string, string> extra)      // формирует на основе дампа(dump,extra) состояние полей шаблона 
        {
            // dump[22] is read before the try, so a dump shorter than 23 bytes throws out of this
            // method.
            Tracex.x("BuildsFieldsFromDump, o={0} ", dump[22]);
            Loading = true;
            loadingUndump = true;
            DumpErrorState = false;         // true, если при формировании поля дампа возникла ошибка
            UnDumpHasErorrs = false;        // true, если при отображении загруженного на регистратор дампа возникла ошибка
            try
            {
                ControlManager.SuspendContainers(this);

                ClearMarkUiUndumpError();

                // All field values are read from the dump before extra values overwrite them and
                // conditions run. Controls are updated last, so they show the final values.
                foreach (BaseField bf in FieldList)
                {
                    bf.TryUndump(dump);                             // установить состояние полей шаблона на основе дампа 
                }

                if (extra != null) FetchExtra(extra);               // записать в поля значения из extra

                foreach (var bf in FieldList)                       // применить условия к полям
                {
                    bf.UpdateBinds();
                }
                foreach (var bf in FieldList)
                {
                    bf.ValueToCotrol();                             // отраразить состояние полей в состоянии формы
                }
                
            }
            catch (FieldOutOfDumpException fode)
            {
                // A field beyond the dump stops the build without logging; the UnDumpHasErorrs
                // warning is then skipped, since DumpErrorState is set.
                DumpErrorState = true;
            }
            catch (Exception e)
            {
                DumpErrorState = true;
                LogManager.LogException(e);
            }
            finally
            {
                // Containers are resumed even when a field throws; the exceptions are caught
                // above, so the Loading flags below are always lowered.
                ControlManager.ResumeContainers(this);
            }
            Loading = false;    
            loadingUndump = false; 
            // The warning appears only when the build finished but UnDumpHasErorrs was set during
            // it, and only if the UndumpErrorWarn setting is on.
            if (!DumpErrorState && UnDumpHasErorrs && Properties.Settings.Default.UndumpErrorWarn)
                MessageBox.Show(Lang.Warn6003[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);        

            return !DumpErrorState;
		}

        internal bool buildDumpFromFields(byte[] dump)                                      // формирует dump на основе состояния формы 
        {
            DumpErrorState = false;
            try
            {
                // The whole dump is zeroed first, so bits that no field writes go out as zero.
                Array.Clear(dump, 0, dump.Length);
                foreach (var f in FieldList)
                {
                    f.TryDump(dump);
                }
                // Error marks are cleared only when every field dumped without an exception.
                ClearMarkUiUndumpError();
            }
            catch (FieldOutOfDumpException e)
            {
                DumpErrorState = true;
            }
            catch (Exception e)
            {
                DumpErrorState = true;
                LogManager.LogException(e);
            }
            return !DumpErrorState;
		}

        internal bool CheckConflictInDump(byte[] dump)
        {
            // Each check runs only when its Info flag is set, and the first failing check returns
            // false; with MustCheckDump off, every dump passes.
            if (!Info.MustCheckDump) return true;
            CheckDumpConflict.Init(dump , Info); 
            if (Info.CheckOut  && !CheckDumpConflict.InOut()) return false;
            if (Info.CheckTemp && !CheckDumpConflict.InOutTemp()) return false;
            if (Info.CheckPb46 && !CheckDumpConflict.InPB46()) return false;
            if (Info.CheckPartNumObject && !CheckDumpConflict.PartObjEqGlobalObj()) return false;
            if (Info.CheckTypeZone && !CheckDumpConflict.ZoneType()) return false;
            if (Info.CheckUnion && !CheckDumpConflict.ZoneUnion()) return false;
            if (Info.CheckOutOsdp && !CheckDumpConflict.InOutOsdp()) return false;
            if (Info.CheckTempOsdp && !CheckDumpConflict.InOutTempOsdp()) return false;
            if (Info.CheckWpro && !CheckDumpConflict.CheckWpro()) return false;

			return true;
        }

        internal bool CheckVersion(byte[] buffer, int offset, int size ) 
        {
            // A TypeDev of 0 turns the check off; otherwise byte 45 of buffer must equal it.
            if (Info.TypeDev != 0 )
            {
                int type = buffer[45];
                LogManager.LogInfo("type: {0} {1}", type, Info.TypeDev);
                if (type != Info.TypeDev)
                {
                    LogManager.LogError(Lang.Warn6005[Lang.lang]);
                    return false;

                }   
            }
            return true;
        }

        /// <summary>
        /// Joins the text of each NUMBER_OBJECT field's value in role-list order. If any field
        /// cannot be read, it returns false and numObject stays "".
        /// </summary>
        public bool GetNumberObject(byte[] buffer)
        {
            var o = new StringBuilder();
            numObject = "";
            List<BaseField> l;
            if (Roles.TryGetValue(ROLE_NUMBER_OBJECT, out l))
            {
                for (int i = 0; i < l.Count; i++)            // for field on role "NUMBER_OBJECT"
                {
                    object v;
                    if (! l[i].TryGetDumpValue(buffer, 0, 128, out v)) 
                        return false;
                    o.Append(v.ToString());
                }
                numObject = o.ToString();
            }
            return true;
        }

        internal void SetFieldsToDefault(bool defaultExtra)
        {
            ClearMarkUiUndumpError();
            foreach (BaseField bf in FieldList)
            {
                // The non-short-circuit | still gives the usual result: Extra fields get their
                // defaults only when defaultExtra is true, all others always.
                if (!bf.Extra | defaultExtra)   bf.SetDefaultValue(); 
            }
            foreach (var bf in FieldList)           // применить условия к полям
            {
                bf.UpdateBinds();
            }
            foreach (var bf in FieldList)           
            {
                bf.ValueToCotrol();                 // отраразить состояние полей в состоянии формы
            }
        }

        /// <summary>
        /// The stored template id is compared only when Info.TypeDev is 0, while the partition name
        /// is always compared; a missing key or a null value passes.
        /// </summary>
        internal bool CheckExtraParams(Dictionary<string, string> extra) 
        {
            if (Info.TypeDev == 0) 
                if (extra.ContainsKey(idKey))       // dump-id
                {
                    string templateId = extra[idKey];
                    if (templateId != null && templateId != Info.Id) 
                    {
                        LogManager.LogError(Lang.Warn6006[Lang.lang], templateId , Info.Id);
                        return false;
                    }
                }
            if (extra.ContainsKey(partitionKey))  
            {
                string p = extra[partitionKey];
                if (p != null && p != partition)      
                {
                    LogManager.LogError("Попытка загрузить файл дампа для раздела '{0}' в раздел '{1}' шаблона ", p, partition, Info.Id);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares the template id only, under the same TypeDev rule as CheckExtraParams, and
        /// skips the partition check.
        /// </summary>
        internal bool CheckExtraParamsSilent(Dictionary<string, string> extra) 
        {
            if (Info.TypeDev == 0) 
                if (extra.ContainsKey(idKey)) 
                {
                    string templateId = extra[idKey];
                    if (templateId != null && templateId != Info.Id) 
                    {
                        LogManager.LogError(Lang.Warn6007[Lang.lang],templateId , Info.Id);
                        return false;
                    }
                }
            return true;
        }

        /// <summary>
        /// Passes when both Info.TypeDev and td are 0, or when Info.TypeDev is 1, which matches any
        /// td. TypeDev 3 with td 5 fails after a message box and log entry. Either way the
        /// templateId field is reset and then set from extra when the id key is present.
        /// </summary>
        internal bool CheckTypeDevice(Dictionary<string, string> extra, int td) 
        {
            bool ret = true;
            templateId = "";
            if (Info.TypeDev != 0 || td != 0)
            {
                if (Info.TypeDev != 1 && Info.TypeDev  != td)
                {
                    MessageBox.Show(Lang.Warn6008[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    LogManager.LogError(Lang.Warn6008[Lang.lang]);
                    ret = false;
                }
            }
            if (extra.ContainsKey(idKey)) templateId = extra[idKey];              // dump-id 
            return ret;
        }

        /// <summary>
        /// Same rule and templateId update as CheckTypeDevice, without the message box or log
        /// entry.
        /// </summary>
        internal bool CheckTypeDeviceSilent(Dictionary<string, string> extra, int td) 
        {
            bool ret = true;
            templateId = "";
            if (Info.TypeDev != 0 || td != 0)
            {
                if (Info.TypeDev != 1 && Info.TypeDev  != td)
                {
                    ret = false;
                }
            }
            if (extra.ContainsKey(idKey)) 
                templateId = extra[idKey];              // dump-id 
            return ret;
        }

        /// <summary>
        /// Overwrites the reserved keys and each Extra field's entry keyed by its Name; other keys
        /// already in extra are kept.
        /// </summary>
        internal void FillExtra(Dictionary<string, string> extra)                   // запись для каждого поля содержимое поля в extra
        {
            extra[partitionKey] = partition;             
            extra[idKey] = Info.Id;
            foreach (BaseField f in fieldList)
            {
                if (f.Extra)
                {
                    extra[f.Name] = f.WriteValue();
                }
            }
        }

        /// <summary>
        /// Reserved keys are skipped. A known field gets both value and control updated, and an
        /// unknown name is logged as a warning and ignored.
        /// </summary>
        internal void FetchExtra(Dictionary<string, string> extra)                      // для каждого поля идентифицированного в extra запись в него
        {
            foreach (var kv in extra )
            {
                if (kv.Key == idKey || kv.Key == partitionKey) continue;
                if (Names.ContainsKey(kv.Key))
                {
                    Names[kv.Key].ValueAndControl = kv.Value;
                }
                else
                {
                    LogManager.LogWarning("Не найдено поле '{0}', указанное в дополнительных данных дампа", kv.Key);
                }
            }
        }
        
        /// <summary>
        /// Always returns true; adding the same field twice lists it twice.
        /// </summary>
        internal bool RegisterInRoles(string role, BaseField f)                     // заполнить коллекцию Roles полями помеченными определенной ролью      
        {
            if (Roles.ContainsKey(role)) { 
                Roles[role].Add(f);
                return true;
            }
            else
            {
                Roles.Add(role, new List<BaseField> {f});
                return true;
            }
        }

        /// <summary>
        /// Returns null for a role that was never registered, and an empty list for a seeded role
        /// with no fields.
        /// </summary>
        internal List<object> GetRoleValues(string s)                               // вернуть список с значениями полей из коллекции Roles
        {
            if (Roles.ContainsKey(s))
            {
                var c = new List<object>();
                foreach (BaseField f in Roles[s])
                {
                    c.Add(f.Value);
                }
                return c;
            }
            return null; 
        }

        /// <summary>
        /// Picks the p-th report phone number, zero-based. Given values "", "111" and "222", p 1
        /// gives "222" when only non-empty values are counted, and "111" when counting by position.
        /// An empty pick, a p past the end or a missing role gives "#" followed by p.
        /// </summary>
        internal string GetPhoneFromDump(int p, bool nonEmptyOnlyNumeration)
        {
            List<BaseField> l;
            if (Roles.TryGetValue(ROLE_REPORT_PHONE_NUMBER, out l))
            {
                if (nonEmptyOnlyNumeration)
                {
                    int n = 0;
                    foreach (BaseField f in l)
                    {
                        var s = f.ValueToString();
                        if (s != null && s != "")
                        {
                            if (n == p) return s;
                            else n++;
                        }
                    }  
                }
                else
                {
                    if (p < l.Count) 
                    { 
                        var s = l[p].ValueToString();
                        if (s != null && s != "") return s;
                    }
                }
            }
            return "#" + p;
        }
    }

}
