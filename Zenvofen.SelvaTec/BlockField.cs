/*
 * Lays out a block's child fields side by side in a single auto-sized table panel without margins
 * or padding.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
namespace Zenvofen.SelvaTec {
    abstract class BaseBlock : BaseGroup { }
    class BlockField : BaseBlock {
        protected override void ParseXml(XmlNode node) {
            base.ParseXml(node);
            parseChildNodes(node, false);
        }

        protected override Control CreateControls(Control parent) {
            TableLayoutPanel panel = new MyTableLayoutPanel();
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Margin = Padding.Empty;
            panel.Padding = Padding.Empty;
            foreach (BaseField child in children) {
                Control control = child.TryCreateControls(panel);
                if (child.ControlCreationError || control == null) {
                    childrenControlCreationError = true;
                }
            }
            // подогнать количество столбцов
            if (children.Count > 0) {
                // Once the children are added, the column count equals the number of children, so
                // each child takes its own column in one row. With no children the default count
                // stays.
                panel.ColumnCount = children.Count;
            }

            // The panel is stored as this field's control list.
            valueControls.Add(new List<Control> { panel });
            return panel;
        }
    }
}
