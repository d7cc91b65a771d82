/*
 * Read-only display of a byte string field. It shows the value in a Label sized for maxLen wide
 * characters, while dumping and undumping work as in the base field.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvofen.SelvaTec
{
    //Умеет показывать лэйбл
    class ByteStringLabelField : ByteStringField
    {
        protected override Control CreateControls(Control parent)
        {
            Label lab = new Label();
            lab.Font = TemplateController.FontText;
            lab.Margin = TemplateController.PaddingAllUp;
            lab.Dock = DockStyle.Fill;
            lab.TextAlign = textAlign;
            // все фиксированной ширины
            Size sz = TextRenderer.MeasureText(new string('W', maxLen), lab.Font);
            lab.Width = sz.Width;

            valueControls.Add(new List<Control> { lab });

            return lab;
        }

        protected override void ValueToCotrol(List<Control> cc)
        {
            if (cc.Count > 0 && cc[0] is Label)
                (cc[0] as Label).Text = strValue;
        }

        /// <summary>
        /// Left empty so the label never writes back; the value changes only through the base
        /// field's paths such as Undump.
        /// </summary>
        protected override void ControlToValue(Control c)
        {
        }
    }
}
