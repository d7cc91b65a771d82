/*
 * Turns a block of event-report bytes in the memory image into a read-only text listing. The
 * template supplies a title, a line format, the byte count and labels for event codes. In each
 * non-zero byte the high nibble is an event code and the low nibble is a number. The byte's offset
 * picks the phone through TemplateController.GetPhoneFromDump, either directly or by way of a
 * bitmask field found by role. The raw bytes are kept so that Dump writes back exactly what Undump
 * read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec {
    class NV_EventReportsLabelField : LabelField {
        string title = "";
        string text;
        /// <summary>
        /// Event-code labels keyed by the high nibble of a report byte, so keys range from 0 to 15.
        /// </summary>
        Dictionary<int, string> choices = new Dictionary<int, string>();

        /// <summary>
        /// Role name of a single NumberField whose set bits list the phones in use; when null, each
        /// byte offset is used as the phone index itself.
        /// </summary>
        string selectedPhonesIndexRole;

        int len;
        /// <summary>
        /// Exact copy of the region read by the last Undump; it stays null until Undump has run.
        /// </summary>
        byte[] bytes;

        public override int BitCount {
            // The field spans len whole bytes of the image.
            get { return len * 8; }
        }

        protected override void ParseXml(XmlNode node) {
            base.ParseXml(node);
            title = XmlUtil.GetMandatoryElementText(node, "title");
            len = XmlUtil.GetMandatoryAttributeValueInt(node, "len", 0, int.MaxValue);
            text = XmlUtil.GetRowText(XmlUtil.GetMandatoryElement(node, "text"));
            selectedPhonesIndexRole = XmlUtil.GetOptionalAttributeValue(node, "selected-phones-index-role", selectedPhonesIndexRole);
            foreach (XmlNode n in node) {
                if (n.Name == "choice") {
                    int bits = XmlUtil.GetMandatoryAttributeValueInt(n, "bits", 0, 0xF);
                    // A later choice with the same bits replaces the earlier label.
                    choices[bits] = XmlUtil.GetRowText(n);
                }
            }
        }

        protected override void Dump(byte[] dump) {
            // Before any Undump there is nothing to restore, so the image is left untouched.
            if (bytes != null) {
                Array.Copy(bytes, 0, dump, startByte, len);
            }
        }
        protected override void Undump(byte[] dump) {
            // The text is rebuilt from scratch; if every byte is zero it stays empty and no title
            // is shown.
            value = "";
            bool needTitle = true;
            bytes = new byte[len];
            Array.Copy(dump, startByte, bytes, 0, len);
            try {
                for (int a = 0; a < len; a++) {
                    byte b = dump[startByte + a];
                    if (b != 0) {
                        // Example: byte 0x23 gives phone nibble 3 and event code 2; with no choice
                        // for 2 the label becomes "[0x20?]".
                        int phone = b & 0xF;
                        string eventCode = "?";
                        int rcd = b >> 4;
                        if (choices.ContainsKey(rcd)) {
                            eventCode = choices[rcd];
                        } else {
                            eventCode = "[0x" + (rcd << 4).ToString("X") + "?]";
                        }
                        // The title appears once, ahead of the first non-zero byte only.
                        if (needTitle) {
                            value = title;
                        }

                        value += Environment.NewLine;
                        try {
                            string _phone = null;
                            if (selectedPhonesIndexRole != null) {
                                Dictionary<int, int> selPhIdx = getSelPhonesIndex();
                                if (selPhIdx != null) {
                                    // The byte offset a is the rank of a set bit in the mask, so
                                    // offset 1 with mask 0b1010 reads phone 3.
                                    if (selPhIdx.ContainsKey(a)) {
                                        _phone = TemplateController.GetPhoneFromDump(selPhIdx[a], false);
                                    } else {
                                        _phone = "err: sel. ph. idx " + a + " not found";
                                    }
                                } else {
                                    _phone = "err: " + selectedPhonesIndexRole + " not def";
                                }
                            } else {
                                _phone = TemplateController.GetPhoneFromDump(a, false);
                            }
                            // In the format, {0} is the phone string, {1} the low-nibble number
                            // and {2} the event label.
                            value += String.Format(text, _phone, phone, eventCode);
                        } catch (Exception e) {
                            // A bad format or phone lookup spoils only this line, and the
                            // remaining bytes are still listed.
                            value += text + ": " + e.Message;
                        }
                        needTitle = false;
                    }
                }
            } catch (Exception e) {
                // Any other failure is rethrown with the text built so far.
                throw new FieldUndumpCovertionException(this, value, e.Message);
            }
        }

        /// <summary>
        /// Ranks the set bits of the role's NumberField: the n-th set bit, counted from bit 0, maps
        /// n to its bit position. For example, value 10 (0b1010) gives {0:1, 1:3}. The method
        /// returns null when the role is unset, unknown, bound to more than one field, or bound to
        /// something other than a NumberField.
        /// </summary>
        Dictionary<int, int> getSelPhonesIndex() {
            Dictionary<int, int> _selPhIdx = null;

            if (selectedPhonesIndexRole != null) {
                List<BaseField> _f;
                if (TemplateController.Roles.TryGetValue(selectedPhonesIndexRole, out _f)) {
                    if (_f.Count == 1 && _f[0] is NumberField) {
                        NumberField _ff = _f[0] as NumberField;
                        int v = (int)_ff.Value;
                        int idx = 0;
                        _selPhIdx = new Dictionary<int, int>();
                        for (int b = 0; b < _ff.BitCount; b++) {
                            if ((v & (1 << b)) != 0) {
                                _selPhIdx[idx] = b;
                                idx++;
                            }
                        }
                    }
                }
            }
            return _selPhIdx;
        }
    }
}
