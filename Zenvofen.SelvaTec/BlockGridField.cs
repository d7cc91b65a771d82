/*
 * Lays out child fields in a bordered grid panel whose column widths come from the template. The
 * widths are parsed from a comma-separated list of expressions. The optional columns-count
 * attribute trims or pads that list, and each child can span several columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec {
    class BlockGridField : BaseBlock {

        bool gridBorder = true;
        List<int> columnsWidth = new List<int>();

        internal bool GridBorder { get { return gridBorder; } }

        protected override void ParseXml(XmlNode node) {
            base.ParseXml(node);
            gridBorder = XmlUtil.GetOptionalAttributeValueBool(node, "border", gridBorder);
            // Each comma-separated entry is an integer expression evaluated in the current
            // template context.
            string columns = XmlUtil.GetOptionalAttributeValue(node, "columns", null);
            int colCount = XmlUtil.GetOptionalAttributeValueInt(node, "columns-count", 0, 0, int.MaxValue);
            if (columns != null && columns != "") {
                try {
                    int i = 0;
                    foreach (string s in columns.Split(',')) {
                        // columns-count caps how many widths are read; at 0 every entry is used.
                        if (colCount > 0 && i == colCount) break; //exit from foreach
                        columnsWidth.Add(XmlUtil.Context.EvalInt(s));
                        i++;
                    }
                } catch (Exception e) {
                    // Widths read before the bad entry are kept.
                    LogManager.LogError("Неверный формат атрибута columns=\"{0}\" поля {1} {2} ({3})", columns, GetFullLabelPath(), XmlUtil.QuoteXml(node), e.Message);
                }
            }
            if (columnsWidth.Count > 0) {
                // Pads with the last width: columns="100,50" with columns-count 4 gives
                // 100,50,50,50.
                while (columnsWidth.Count < colCount) {
                    columnsWidth.Add(columnsWidth[columnsWidth.Count - 1]);
                }
            } else if (colCount > 0) {
                LogManager.LogError("Необходимо указать хотя бы одну колонку в атрибуте columns поля {0} имеющего columns-count=\"{1}\" {2}", GetFullLabelPath(), colCount, XmlUtil.QuoteXml(node));
            }
            parseChildNodes(node, false);
        }


        protected override Control CreateControls(Control parent) {
            TableLayoutPanel tablePanel = new MyTableLayoutPanel();

            tablePanel.Font = TemplateController.FontText;
            if (!backColor.HasValue) {
                // A light blue background is used when the template gives no colour.
                tablePanel.BackColor = Color.FromArgb(224, 224, 255);
            } else {
                tablePanel.BackColor = backColor.Value;
            }

            if (parent is TabPage) {
                // A grid placed straight on a tab page gets an 8-pixel margin; nested grids get
                // none.
                tablePanel.Margin = new Padding(8);
            } else {
                tablePanel.Margin = Padding.Empty;
            }
            tablePanel.AutoSize = true;
            tablePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // At least one column, so a grid with no widths still stacks its children in one
            // column.
            tablePanel.ColumnCount = Math.Max(columnsWidth.Count, 1);
            for (int i = 0; i < columnsWidth.Count; i++) {
                tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, columnsWidth[i]));
            }
            if (gridBorder) {
                tablePanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            }

            foreach (BaseField child in children) {
                Control c = child.TryCreateControls(tablePanel);
                if (child.ControlCreationError || c == null) {
                    childrenControlCreationError = true;
                } else {
                    // A child whose controls failed gets no span, but its failure is recorded.
                    tablePanel.SetColumnSpan(c, child.SpanCells);
                }
            }

            valueControls.Add(new List<Control> { tablePanel });
            return tablePanel;
        }
    }
}
