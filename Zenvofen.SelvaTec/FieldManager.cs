/*
 * Exception types for field parsing and for conversion between fields and the memory image. Most
 * of them write their message to the log in the constructor, so constructing one both reports the
 * error and lets the caller abort with a throw. The exceptions themselves carry no message text.
 */
using System;
using System.Xml;

namespace Zenvofen.SelvaTec {
    /// <summary>
    /// Поле за пределами дампа
    /// </summary>
    class FieldOutOfDumpException : Exception {
        public FieldOutOfDumpException(BaseField f, int dumpLen) {
            // Reports the field's first and last bit, with EndBit treated as exclusive, and the
            // image size in hexadecimal.
            LogManager.LogError("Обращение к полю {0} ({1}-{2}) за пределами дампа (0x{3:X} байт)", f.GetFullLabelPath(), Util.bitStr(f.StartBit), Util.bitStr(f.EndBit - 1), dumpLen);
        }
    }

    class FieldDumpCovertionException : Exception {
        public FieldDumpCovertionException(BaseField f, object value, string excMess) {
            // The value is logged through ToString, and a null message becomes empty.
            LogManager.LogError("Значение {0} поля {1} невозможно преобразовать в формат дампа ({2})", value.ToString(), f.GetFullLabelPath(), excMess == null ? "" : excMess);
        }
    }

    class FieldUndumpCovertionException : Exception {
        public FieldUndumpCovertionException(BaseField f, object value, string excMess) {
        }
    }

    /// <summary>
    /// Невозможно разобрать значение поля из XML шаблона
    /// </summary>
    class ParseFieldInvalidValueException : TemplateParseException {
        public ParseFieldInvalidValueException(BaseField f, XmlNode n, object value, string mess) {
            // A null node or message is logged as empty.
            LogManager.LogError("Неверное значение \"{0}\" поля {1} ({2})({3})", value, f.GetFullLabelPath(), n == null ? "" : XmlUtil.QuoteXml(n), mess == null ? "" : mess);
        }
    }
}
