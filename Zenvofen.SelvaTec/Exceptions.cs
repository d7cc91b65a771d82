/*
 * Exception types for link binding, link sharing and template parsing. The two parse exceptions
 * that take an XML node write their error to the log in the constructor, so the entry is made when
 * the object is created, whether or not it is thrown.
 */
using System;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    internal class LinkBindException : Exception
    {
        public LinkBindException() { }
    }

    internal class LinkShareException : Exception
    {
        public LinkShareException() { }
    }

    internal class LinkShareDublicateNameException : LinkShareException
    {
        public LinkShareDublicateNameException() { }
    }

    internal class LinkShareOutOfRangeException : LinkShareException
    {
        public LinkShareOutOfRangeException() { }
    }

    internal class TemplateParseException : Exception
    {
        public TemplateParseException() { }
    }

    internal class XmlMandatoryObjectException : TemplateParseException
    {
        public XmlMandatoryObjectException() { }
    }

    internal class InvalidAttributeValueException : TemplateParseException
    {
        public InvalidAttributeValueException(XmlNode n, string attr, string value, string mess)
        {
            // Without a node, the message leaves out the element name and the quoted XML. A null
            // mess becomes empty text in both branches.
            if (n != null)
                LogManager.LogError("Недопустимое значение '{0}' атрибута '{1}' в элементе {2} {3} {4}",  value, attr, n.Name, mess==null ? "": mess,XmlUtil.QuoteXml(n));
            else
                LogManager.LogError("Недопустимое значение '{0}' {1}", value,  mess == null ? "" : mess );
        }
    }

    internal class DublicateNameException : TemplateParseException
    {
        public DublicateNameException(XmlNode n, BaseField current, BaseField dbl) 
        { 
            // n, current and dbl must all be non-null here. The message pairs the new field's name
            // with the existing field's full label path.
            LogManager.LogError("Дублиакат имени '{0}' поля '{1}' в элементе {2} {3}", current.Name, dbl.GetFullLabelPath(), n.Name, XmlUtil.QuoteXml(n));
        }
    }
}
