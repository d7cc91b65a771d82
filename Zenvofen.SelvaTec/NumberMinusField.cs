/*
 * Signed counterpart of NumberField, with the same scaled NumericUpDown editing, min + k*inc
 * snapping and padded text. Dump masks each byte with 0xFF, and Undump sign-extends fields shorter
 * than four bytes, so negative values written in one to three bytes read back negative. CheckValue
 * also accepts sbyte values besides int.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec
{
    class NumberMinusField : DumpField
    {
		protected int value;
		int max = int.MaxValue;
		int min;
		int inc = 1;
		private bool zeros;
		private int valueFactor = 1;
		private int places = 10;
		private int decimalPlaces = 0;
		private int len = 1;
		private bool bigendian;

        internal override object Value { 
            get { 
                return value; 
            } 
            set { 
                if ((value is int)) {
					this.value = (int)value;
				} 
            } 
        }

        public override string ValueToString()
        {
			decimal dv = (decimal)value / (decimal)valueFactor;
			if (zeros)
			{
				int width = places + decimalPlaces + (decimalPlaces > 0 ? 1 : 0);
				// The minus sign goes in front of the padding: value -57, valueFactor 10,
				// decimalPlaces 1 and places 3 give width 5 and "-05.7".
				return dv < 0 ? "-" + (-dv).ToString().PadLeft(width - 1, '0') : dv.ToString().PadLeft(width, '0');
			}
			else
			{
				return dv.ToString();
			}
        }

		public override int BitCount
		{
            get
            {
                return  8 * len;
			}
        }

		protected override void ParseXml(XmlNode node)
		{
			base.ParseXml(node);
			min = XmlUtil.GetOptionalAttributeValueInt(node, "min", min, int.MinValue, int.MaxValue);
			max = XmlUtil.GetOptionalAttributeValueInt(node, "max", max, int.MinValue, int.MaxValue);
			inc = XmlUtil.GetOptionalAttributeValueInt(node, "inc", inc, 0, int.MaxValue);
			zeros = XmlUtil.GetOptionalAttributeValueBool(node, "zeros", zeros);
			valueFactor = XmlUtil.GetOptionalAttributeValueInt(node, "value-factor", valueFactor, 0, int.MaxValue);
			decimalPlaces = XmlUtil.GetOptionalAttributeValueInt(node, "decimal-places", decimalPlaces, 0, int.MaxValue);
			len = XmlUtil.GetOptionalAttributeValueInt(node, "len", len, 1, int.MaxValue);
			bigendian = XmlUtil.GetOptionalAttributeValueBool(node, "bigendian", bigendian);
			// The minus sign counts toward the width: min -128, max 127 and valueFactor 1 give
			// places = max(4, 3) = 4.
			places = Math.Max((min / valueFactor).ToString().Length, (max / valueFactor).ToString().Length);
		}

		protected override object ParseValue(XmlNode node)
		{
			// Reads the value element, with min as its default and min..max as its range.
			return XmlUtil.GetOptionalElementTextInt(node, "value", min, min, max);
		}

		internal override object ParseValue(string s)
		{
			try
			{
				// Text that fails the range check yields null instead of an exception.
				return XmlUtil.IntCheck(null, null, s, min, max);
			}
			catch (InvalidAttributeValueException e0)
			{
				return null;
			}
		}

		internal override string WriteValue()
		{
            // The raw stored integer is written, not the scaled display value.
            string r =  value.ToString();
			return r;
		}
		
		protected override Control CreateControls(Control parent)
		{
			NumericUpDown ctrl = null;
			if (zeros)
			{
				ctrl = new LeadZeroNumericUpDown(places, decimalPlaces);
			}
			else
			{
				ctrl = new NumericUpDown();
			}
			ctrl.Font = TemplateController.FontText;
			ctrl.Minimum = (decimal)min / (decimal)valueFactor;
			ctrl.Maximum = (decimal)max / (decimal)valueFactor;
			// Limits and step are in scaled units: min -100, max 100 and inc 5 with valueFactor 10
			// give -10 to 10 in steps of 0.5.
			ctrl.Increment = (decimal)inc / (decimal)valueFactor;
            ctrl.AutoSize = Type.GetType("Mono.Runtime") == null;   // Mono's NumericUpDown with AutoSize collapses to a few pixels
			ctrl.DecimalPlaces = decimalPlaces;
			ctrl.Padding = TemplateController.PaddingLeft;
			this.valueControls.Add(new List<Control> { (Control)ctrl });
			return ctrl;
		}

		protected override void ValueToCotrol(List<Control> cc)
		{
            if (cc.Count > 0 && (cc[0] is NumericUpDown))
            {
                decimal v = (decimal)value / (decimal)valueFactor;
                (cc[0] as NumericUpDown).Value = v;
            }
		}

		protected override void ControlToValue(Control c)
		{
			if (c is NumericUpDown)
			{
				try
				{
					// The displayed value is scaled back, truncated and snapped before it is
					// stored; an exception from the conversion is swallowed.
					ValueAndBinds = ValueToIncStep((int)((c as NumericUpDown).Value * valueFactor));
				}
				catch (Exception e0)
				{
				}
			}
		}

		protected override object ControlValue(Control c)
		{
			if (c is NumericUpDown)
			{
				try
				{
					// Writes the snapped value back into the control and returns it without
					// storing it; null means the control is not a NumericUpDown or the conversion
					// failed.
					int v = ValueToIncStep((int)((c as NumericUpDown).Value * valueFactor));
					(c as NumericUpDown).Value = (decimal)v / valueFactor;
					return v; 
				}
				catch (Exception e0)
				{
				}
			}
			return null;
		}

		protected int ValueToIncStep(int v)
		{
			if (inc <= 0)
			{
				return v;
			}
			// Snapping with negative numbers: min -10, inc 3 and v -5 give (5/3)*3-10 = -7, and v
			// -12 gives (-2/3)*3-10 = -10, because division truncates toward zero.
			return (v - min) / inc * inc + min;
		}

        protected override void Dump(byte[] dump)
        {
			for (int i = 0; i < len; i++)
			{
				int b = bigendian ? len - 1 - i : i;
				// The mask keeps the low eight bits of the shifted two's-complement value, so -2
				// with len 2 and bigendian off is written FE FF.
				dump[startByte + i] = (byte)((value >> (8 * b)) & 0xFF);
			}
		}

        protected override void Undump(byte[] dump)
        {
			int v = 0;
			for (int i = 0; i < len; i++)
			{
				int b = bigendian ? len - 1 - i : i;
				v += dump[startByte + i] << 8 * b;
			}
			// Sign extension for one to three bytes: with len 1, the byte FE reads as 254, bit 7
			// is set, and 256 is subtracted to give -2. Four bytes already fill the int, so its
			// top bit carries the sign by itself.
			if (len < 4 && (v & (1 << (8 * len - 1))) != 0)
			{
				v -= 1 << (8 * len);
			}

			if (CheckValue(v))
			{
				ValueAndBinds = v;
			}
			else
			{
				// An out-of-range value throws, and TryUndumpShared turns that into an error flag.
				throw new FieldUndumpCovertionException(this, v, "");
			}
		}


        protected override bool CheckValue(object v)
        {
            string vtype = v.GetType().ToString();
            if (v is int)
            {
                int r = (int)v;
                if (r < min)
                {
                    return false;
                }
                if (r > max)
                {
                    return false;
                }
                return true;
            }
            else if (v is sbyte)
            {
                // An sbyte is widened and compared against the same min and max as an int.
                sbyte r = (sbyte)v;
                if (r < min)
                {
                    return false;
                }
                if (r > max)
                {
                    return false;
                }
                return true;
            }
            // Any other type is logged and rejected.
            LogManager.LogError("Неверный тип значения");
            return false;
        }
    }
}
