/*
 * Base for date-time fields edited with a DateTimePicker in the dd.MM.yy HH:mm:ss format. The
 * template XML and WriteValue use fixed yyyyMMddHHmmss text, and an absent value element falls
 * back to MinDate, which subclasses can raise. The static sizes are measured once from the format
 * string and the shared text font.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
    abstract class TimeBase: DumpField
    {
        protected DateTime value;
		/// <summary>
		/// Static initializers run in textual order, so DateTimeWidth and DateTimeSize rely on
		/// DateTimeSize0 being set above them; DateTimeFormat is a const and is available here.
		/// </summary>
		protected static Size DateTimeSize0 = TextRenderer.MeasureText(DateTimeFormat, TemplateController.FontText);
		protected static int DateTimeWidth = DateTimeSize0.Width;
		protected static Size DateTimeSize = new Size(DateTimeWidth, DateTimeSize0.Height);
		/// <summary>
		/// Quoting the separators makes them literal, so the culture's time separator does not
		/// replace ':'.
		/// </summary>
		protected const string DateTimeFormat = "dd'.'MM'.'yy HH':'mm':'ss";

		internal override object Value
		{
			get
			{
				return value;
			}
			set
			{
				if ((value is DateTime))
				{
					this.value = (DateTime)value;
				}
			}
		}

		public override string ValueToString()
        {
            // Uses the current culture's default format, not DateTimeFormat.
            return value.ToString();
        }

		protected override void ParseXml(XmlNode node)
		{
			base.ParseXml(node);
		}

		protected virtual DateTime MinDate { 
            get
            {
                return DateTimePicker.MinimumDateTime;
            }
        }

		protected override object ParseValue(XmlNode node)
		{
            string  s = XmlUtil.GetOptionalElementText(node, "value", null);
            if (s == null)
            {
                return MinDate;
            }
            try
			{
				return ParseDate(s);
			}
            catch (Exception e1)
            {
                // Bad date text is reported together with the node and the parser's message.
                throw new ParseFieldInvalidValueException(this, node, s, e1.Message);
            }
        }

        private DateTime ParseDate(string s)
        {
			// Expects fixed positions in yyyyMMddHHmmss order: four digits of year, then two each
			// for month, day, hour, minute and second. Characters after the fourteenth are
			// ignored, and shorter text throws.
			int year = Convert.ToInt32(s.Substring(0, 4));
			int month = Convert.ToInt32(s.Substring(4, 2));
			int day = Convert.ToInt32(s.Substring(6, 2));

			int hour = Convert.ToInt32(s.Substring(8, 2));
			int min = Convert.ToInt32(s.Substring(10, 2));
			int sec = Convert.ToInt32(s.Substring(12, 2));

			return new DateTime(year, month, day, hour, min, sec);
        }

		internal override object ParseValue(string s)
		{
			try
			{
				return ParseDate(s);
			}
			catch (Exception e0)
			{
				// Text that cannot be parsed yields null instead of an exception.
				return null;
			}
		}

		internal override string WriteValue()
		{
			// D4 and D2 pad with zeros, so the output is always 14 digits and ParseDate can read
			// it back.
			return String.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", 
				value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
		}

		protected override Control CreateControls(Control parent)
		{
			DateTimePicker picker = new DateTimePicker();
			picker.Format = DateTimePickerFormat.Custom;
			picker.CustomFormat = DateTimeFormat;
			picker.Value = value;
			picker.Font = TemplateController.FontText;
			this.valueControls.Add(new List<Control> { (Control)picker });
			return picker;
		}

		protected override void ValueToCotrol(List<Control> cc)
		{
			if (cc.Count > 0 && (cc[0] is DateTimePicker))
			{
				(cc[0] as DateTimePicker).Value = value;
			}
		}

		protected override void ControlToValue(Control c)
		{
			if (c is DateTimePicker)
			{
				try
				{
					ValueAndBinds = (c as DateTimePicker).Value;
				}
				catch (Exception e0)
				{
				}
			}
		}

		protected override object ControlValue(Control c)
		{
			if (c is DateTimePicker)
			{
				try
				{
					return(c as DateTimePicker).Value;
				}
				catch (Exception e0)
				{
				}
			}
			return null;
		}
    }
}
