/*
 * Read-only view of a TimeSecField. A Label sized to the formatted date-time width shows the value
 * in DateTimeFormat, and nothing is copied back from the control to the value.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    class TimeSecLabelField: TimeSecField
    {
		protected override Control CreateControls(Control parent)
		{
			Label label = new Label();
			label.Font = TemplateController.FontText;
			label.Margin = TemplateController.PaddingAll;
			label.Dock = DockStyle.Fill;
			label.TextAlign = textAlign;
			label.Size = DateTimeSize;
			this.valueControls.Add(new List<Control> { (Control)label });
			return label;
		}

		protected override void ValueToCotrol(List<Control> cc)
		{
			if (cc.Count > 0 && (cc[0] is Label))
			{
				(cc[0] as Label).Text = value.ToString(DateTimeFormat);
			}
		}

		protected override void ControlToValue(Control c)
		{
		}

    }
}
