/*
 * Describes one device template: flags, counts, offsets and speeds read from the attributes of a
 * template XML element. ParseXml reads every attribute through XmlUtil, so the text goes through
 * brace substitution and expression evaluation, and numeric values are range-checked; an
 * out-of-range value throws InvalidAttributeValueException. After reading, it derives
 * MustCheckDump from the check flags. Only id is required; a missing id makes
 * GetMandatoryAttributeValue log the problem and throw.
 */
using System;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    public class TemplateInfo
    {
        public string Id;
        public string Display;
        public bool Events = false;
        public bool Remote = false;
        public bool DumpFtpServer = false;
        public bool RemoteEvents = false;

        /// <summary>
        /// 57600 is the value kept when the baud attribute is absent on a fresh object.
        /// </summary>
        public int Baud = 57600;
        public int remoteBaud = 9600;

        public int SerialDelay = 0;
        public int TypeDev = 0;
        public int DumpInt = 0;
        public int DumpFast = 0;

        public bool EvCsv = false;
        public bool EvCsvLite = false;
        public bool EvTxt = false;
        public bool EvTxt2 = false;

        public bool CheckOut = false;
        public bool CheckTemp = false;
        public bool CheckPb46 = false;
        public bool ProgTmKey = false;
        public bool RemoteProgTm = false;
        public bool Gserv6 = false;

        public bool CheckOutOsdp = false;
        public bool CheckTempOsdp = false;
        public bool CheckWpro = false;

        /// <summary>
        /// Not read from XML; ParseXml sets it from the six check flags at the end of every parse.
        /// </summary>
        public bool MustCheckDump = false;
        public bool CheckPartNumObject = false;
        public bool CheckTypeZone = false;

        public bool CheckUnion = false;
        public bool Exp204 = false;
        public bool NotClearEvents = false;
        public bool DumpFloat = false;

        public int NumberInp = 0;
        public int NumberUser = 0;
        public int NumberOut = 0;
        public int NumberTemp = 0;


        public int InpOffset = 0;
        public int OutOffset = 0;
        public int TempOffset = 0;

        /// <summary>
        /// ParseXml rejects inp-ext-start values below 4, the same as this default; PartCount
        /// likewise defaults to 1 and must be at least 1.
        /// </summary>
        public int InpExtStart = 4;
        public int PartCount = 1;

        public bool ServiceCode = false;

        public bool RiHwInp = false;
        public bool RiHwOut = false;
        

        public int UserOffset = 0;
        public int WproOffset = 0;
        public int UserDescr = 0;




        /// <summary>
        /// Each optional read passes the field's current value as its default. On a fresh object an
        /// absent attribute therefore leaves the initializer, and on a reused object it keeps the
        /// value from the previous parse. Display becomes null, not empty, when its attribute is
        /// missing.
        /// </summary>
        internal void ParseXml(XmlNode node)
        {
            this.Id = XmlUtil.GetMandatoryAttributeValue(node, "id");
            this.Display = XmlUtil.GetOptionalAttributeValue(node, "display", null);
            this.Events = XmlUtil.GetOptionalAttributeValueBool(node, "events", Events);
            this.Remote = XmlUtil.GetOptionalAttributeValueBool(node, "remote", Remote);   // это признак присутствия удаленки по zone app
            this.DumpFtpServer = XmlUtil.GetOptionalAttributeValueBool(node, "dumpftp", DumpFtpServer);   // это признак присутствия ftp сервера для выгрузки дампа по zone app
            this.Exp204 = XmlUtil.GetOptionalAttributeValueBool(node, "exp204", Exp204);
            this.RemoteEvents = XmlUtil.GetOptionalAttributeValueBool(node, "remote-events", RemoteEvents);  // это признак присутствия удаленки журнала событий по zone app
            this.RemoteProgTm = XmlUtil.GetOptionalAttributeValueBool(node, "remote-tm", RemoteProgTm);  // это признак первичной конфигурации Tm (prog-tm)
            // Integer attributes accept NCalc expressions after hex and binary literals are
            // expanded, so baud="0x2580" evaluates to 9600; a negative result throws because the
            // minimum is 0.
            this.Baud = XmlUtil.GetOptionalAttributeValueInt(node, "baud", Baud, 0, int.MaxValue);       // это скорость OSDP протокола RS-485
            this.SerialDelay = XmlUtil.GetOptionalAttributeValueInt(node, "serial-delay", SerialDelay, 0, int.MaxValue);
            this.TypeDev = XmlUtil.GetOptionalAttributeValueInt(node, "type-dev", TypeDev, 0, int.MaxValue);
            this.DumpInt = XmlUtil.GetOptionalAttributeValueInt(node, "dump-int", DumpInt, 0, int.MaxValue);
            this.DumpFast = XmlUtil.GetOptionalAttributeValueInt(node, "dump-fast", DumpFast, 0, int.MaxValue);
            // Boolean attributes accept false/true or 0/1 in any letter case, or an expression
            // that evaluates to a boolean or to 0 or 1.
            this.EvCsv = XmlUtil.GetOptionalAttributeValueBool(node, "ev-csv", EvCsv);
            this.EvCsvLite = XmlUtil.GetOptionalAttributeValueBool(node, "ev-csv-lite", EvCsvLite);
            this.EvTxt = XmlUtil.GetOptionalAttributeValueBool(node, "ev-txt", EvTxt);   // журнал событий как TXT-файл по zone app
            this.EvTxt2 = XmlUtil.GetOptionalAttributeValueBool(node, "ev-txt2", EvTxt2);
            this.CheckOut = XmlUtil.GetOptionalAttributeValueBool(node, "check-out", CheckOut);
            this.CheckOutOsdp = XmlUtil.GetOptionalAttributeValueBool(node, "check-out-o", CheckOutOsdp);
            this.CheckTemp = XmlUtil.GetOptionalAttributeValueBool(node, "check-temp", CheckTemp);
            this.CheckTempOsdp = XmlUtil.GetOptionalAttributeValueBool(node, "check-temp-o", CheckTempOsdp);
            this.CheckWpro = XmlUtil.GetOptionalAttributeValueBool(node, "check-wpro", CheckWpro);
            this.CheckPb46 = XmlUtil.GetOptionalAttributeValueBool(node, "check-pb46", CheckPb46);
            this.CheckPartNumObject = XmlUtil.GetOptionalAttributeValueBool(node, "check-part-num-object", CheckPartNumObject);
            this.CheckTypeZone = XmlUtil.GetOptionalAttributeValueBool(node, "check-typezone", CheckTypeZone);
            this.RiHwInp = XmlUtil.GetOptionalAttributeValueBool(node, "ri-hw-inp", RiHwInp);
            this.RiHwOut = XmlUtil.GetOptionalAttributeValueBool(node, "ri-hw-out", RiHwOut);
            this.CheckUnion = XmlUtil.GetOptionalAttributeValueBool(node, "check-union", CheckUnion);
            this.NotClearEvents = XmlUtil.GetOptionalAttributeValueBool(node, "not-clr-ev", NotClearEvents);
            this.DumpFloat = XmlUtil.GetOptionalAttributeValueBool(node, "dump-float", DumpFloat);
            this.NumberInp = XmlUtil.GetOptionalAttributeValueInt(node, "number-inp", NumberInp, 0, int.MaxValue);
            this.NumberUser = XmlUtil.GetOptionalAttributeValueInt(node, "number-user", NumberUser, 0, int.MaxValue);
            this.NumberOut = XmlUtil.GetOptionalAttributeValueInt(node, "number-out", NumberOut, 0, int.MaxValue);
            this.NumberTemp = XmlUtil.GetOptionalAttributeValueInt(node, "number-temp", NumberTemp, 0, int.MaxValue);
            this.InpOffset = XmlUtil.GetOptionalAttributeValueInt(node, "inp-off", InpOffset, 0, int.MaxValue);
            this.UserOffset = XmlUtil.GetOptionalAttributeValueInt(node, "user-off", UserOffset, 0, int.MaxValue);
            this.UserDescr = XmlUtil.GetOptionalAttributeValueInt(node, "user-descr", UserDescr, 0, int.MaxValue); // смещение в память аппаратуры начала описателя Users
            this.WproOffset = XmlUtil.GetOptionalAttributeValueInt(node, "wpro-off", WproOffset, 0, int.MaxValue);
            this.InpExtStart = XmlUtil.GetOptionalAttributeValueInt(node, "inp-ext-start", InpExtStart, 4, int.MaxValue);
            this.OutOffset = XmlUtil.GetOptionalAttributeValueInt(node, "out-off", OutOffset, 0, int.MaxValue);
            this.TempOffset = XmlUtil.GetOptionalAttributeValueInt(node, "tmp-off", TempOffset, 0, int.MaxValue);
            this.PartCount = XmlUtil.GetOptionalAttributeValueInt(node, "part-count", PartCount, 1, int.MaxValue);
            this.ServiceCode = XmlUtil.GetOptionalAttributeValueBool(node, "service-code", this.ServiceCode);
            this.ProgTmKey = XmlUtil.GetOptionalAttributeValueBool(node, "prog-tm", this.ProgTmKey);
            this.Gserv6 = XmlUtil.GetOptionalAttributeValueBool(node, "gserv6", this.Gserv6);

            // Is true when any of CheckOut, CheckTemp, CheckPb46, CheckOutOsdp, CheckTempOsdp or
            // CheckWpro is set, and is recomputed on every parse, so clearing all of them clears
            // it.
            if (
                this.CheckOut
                 || this.CheckTemp
                 || this.CheckPb46
                 || this.CheckOutOsdp
                 || this.CheckTempOsdp
                 || this.CheckWpro
                 )
            {
                this.MustCheckDump = true;
            }
            else
            {
                this.MustCheckDump = false;
            }
        }

        /// <summary>
        /// Returns null when the attribute is absent. Text that Version cannot parse, such as "1"
        /// (at least major.minor is needed, so "1.2" works), is logged with the attribute name and
        /// value, then surfaces as TemplateParseException without the original exception.
        /// </summary>
        private Version ParseVersion(XmlNode node, string name)
        {
            string text = XmlUtil.GetOptionalAttributeValue(node, name, null);
            if (text == null) return null;
            try
            {
                return new Version(text);
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn6001[Lang.lang], name, text, ex.Message);
                throw new TemplateParseException();
            }
        }
    }
}
