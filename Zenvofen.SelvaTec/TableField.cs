/*
 * Shows a repeated set of fields as a read-only grid. ParseXml runs the element's children "times"
 * times with a loop variable. It builds columns once and collects cell fields row by row, plus one
 * optional RowVisible bit field per row. CreateControls sizes the grid to "times" rows.
 * ValueToCotrol then fills the cells by walking cellFields in the same row-major order and hides
 * rows whose visibility bit is false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Zenvofen.SelvaTec {
    class TableField : BaseGroup {

        int height = 100;
        int times;
        /// <summary>
        /// Column headers and widths come only from the first iteration.
        /// </summary>
        List<DataGridViewTextBoxColumn> columns = new List<DataGridViewTextBoxColumn>();
        /// <summary>
        /// The cell fields run in row-major order. For example, 2 rows and 2 columns with one cell
        /// each give r0c0, r0c1, r1c0, r1c1.
        /// </summary>
        List<BaseField> cellFields = new List<BaseField>();
        /// <summary>
        /// One entry per row that has a RowVisible element, in row order.
        /// </summary>
        List<BitField> rowVisibilityFields = new List<BitField>();

        protected override void ParseXml(XmlNode node) {
            times = XmlUtil.GetMandatoryAttributeValueInt(node, "times", 0, int.MaxValue);
            height = XmlUtil.GetOptionalAttributeValueInt(node, "height", height, 0, int.MaxValue);
            string v = XmlUtil.GetMandatoryAttributeValue(node, "var");
            // The loop variable must not hide an enclosing Repeat or Table index.
            if (XmlUtil.Context.Vars.ContainsKey(v)) {
                LogManager.LogError("Repeat: Переменная цикла '{0}' уже определена", v);
                throw new TemplateParseException();
            }
            for (int i = 0; i < times; i++) {
                XmlUtil.Context.Vars[v] = i;
                foreach (XmlNode child in node) {
                    if (child.Name == "RowVisible") {
                        BitField ro = new BitField();
                        if (ro != null) {
                            ProcessChildXml(ro, child);
                        }
                        rowVisibilityFields.Add(ro);
                    } else if (child.Name == "Column") {
                        if (i == 0) { // при одной итерации задавать колонки заогранично
                            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                            column.Width = XmlUtil.GetMandatoryAttributeValueInt(child, "width", 0, int.MaxValue);
                            column.HeaderText = XmlUtil.GetOptionalElementText(child, "title", "");
                            columns.Add(column);
                        }
                        int cellCount = 0;
                        foreach (XmlNode cell in child) {
                            if (cell.Name == "title") {
                                // данный узел используется для определения заголовка таблицы в методе XmlUtil.GetMandatoryElementText
                                continue;
                            }
                            // Title elements inside a Column are skipped; every other element
                            // becomes the cell for this row and column.
                            cellFields.Add(parseChildNode(cell, true));
                            cellCount++;
                        }
                        if (cellCount != 1) {
                            LogManager.LogError("Table: Колонка должна содержать ровно один элемент значения");
                            throw new TemplateParseException();
                        }
                    } else {
                        // Other elements are parsed as ordinary child fields but do not appear in
                        // the grid.
                        parseChildNode(child, true);
                    }

                }
            }
            // Ends the loop variable's scope so sibling elements can use the name again.
            XmlUtil.Context.Vars.Remove(v);
        }

        protected override Control CreateControls(Control parent) {
            DataGridView grid = new DataGridView { // Create a datagridview control
                AllowUserToAddRows = false,
                ReadOnly = true,
            };
            foreach (DataGridViewTextBoxColumn col in columns) {
                grid.Columns.Add(col);
            }
            grid.Height = height; // note - needed
            grid.Dock = DockStyle.Fill;
            grid.AutoSize = true;
            // One grid row per iteration of the template loop; times 0 gives an empty grid.
            grid.RowCount = times;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

            valueControls.Add(new List<Control> { grid });
            return grid;
        }

        protected override void ValueToCotrol(List<Control> cc) {
            if (cc.Count > 0 && cc[0] is DataGridView) {
                DataGridView grid = cc[0] as DataGridView;
                int cols = grid.ColumnCount;
                // Both enumerators are advanced once so that Current points at the first element
                // before the loops start.
                var cellFieldsEnum = cellFields.GetEnumerator();
                cellFieldsEnum.MoveNext();
                var rowVisibilityFieldsEnum = rowVisibilityFields.GetEnumerator();
                rowVisibilityFieldsEnum.MoveNext();
                foreach (DataGridViewRow gridRow in grid.Rows) {
                    foreach (DataGridViewCell gridCell in gridRow.Cells) {
                        BaseField fold = cellFieldsEnum.Current;
                        // Each cell shows its field's value as text, or empty when the value is
                        // null.
                        gridCell.Value = fold.Value == null ? null : fold.Value.ToString();
                        cellFieldsEnum.MoveNext();
                    }
                    // A List enumerator's Current is null after its last element, so rows beyond
                    // the RowVisible count keep their visibility.
                    if (rowVisibilityFieldsEnum.Current != null) {
                        // A row is hidden only when its bit field holds a Boolean false; any other
                        // value leaves it visible.
                        gridRow.Visible = (!(rowVisibilityFieldsEnum.Current.Value is Boolean) || (Boolean)rowVisibilityFieldsEnum.Current.Value);
                    }
                    rowVisibilityFieldsEnum.MoveNext();
                }
                grid.Height = height; // note - needed
            }
        }
    }
}
