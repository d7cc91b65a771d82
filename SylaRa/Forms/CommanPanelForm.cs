/*
 * Builds a settings page with labelled text fields for an object number and two pairs of access
 * point and password, plus PanelCtl, which lays out one row of controls at a given y. Each user
 * edit goes straight to Nvset through a TextChanged handler. Fill reloads every field from Nvset
 * and sets fillDisable for that time, so the handlers skip writing the loaded values back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SylaRa.Forms
{
    // Настройки панели: общие (номер объекта, точки доступа 1 и 2).
    internal class CommanPanelForm : UserControl
    {
        /// <summary>
        /// While true, the TextChanged handlers do nothing; only Fill sets it.
        /// </summary>
        private bool fillDisable;
        private TextBox tbNumObj;
        private TextBox[] tbApn = new TextBox[2];
        private TextBox[] tbPass = new TextBox[2];

        public CommanPanelForm()
        {
            tbNumObj = PanelCtl.AddText(this, "Номер объекта", 10, 4);
            tbNumObj.TextChanged += (s, e) => { if (!fillDisable) Nvset.SetNumObj(tbNumObj.Text); };
            for (int i = 0; i < 2; i++)
            {
                // Copies the loop variable so each handler keeps its own index; capturing i would
                // make both handlers see 2 after the loop ends.
                int ind = i;
                // Rows alternate 30 apart, so access point 1 sits at y 40, password 1 at 70,
                // access point 2 at 100 and password 2 at 130.
                tbApn[i] = PanelCtl.AddText(this, "Точка доступа " + (i + 1), 40 + i * 60, 32);
                tbPass[i] = PanelCtl.AddText(this, "Пароль " + (i + 1), 70 + i * 60, 32);
                tbApn[i].TextChanged += (s, e) => { if (!fillDisable) Nvset.SetWfApn(ind, tbApn[ind].Text); };
                tbPass[i].TextChanged += (s, e) => { if (!fillDisable) Nvset.SetWfPass(ind, tbPass[ind].Text); };
            }
        }

        public void Fill()
        {
            fillDisable = true;
            tbNumObj.Text = Nvset.GetNumObj();
            for (int i = 0; i < 2; i++)
            {
                // Removes trailing NUL characters from the stored values, so the boxes show only
                // the text.
                tbApn[i].Text = Nvset.GetWfApn(i).TrimEnd('\0');
                tbPass[i].Text = Nvset.GetWfPass(i).TrimEnd('\0');
            }
            fillDisable = false;
        }
    }

    // Надпись и поле, флажок или список в строке y окна категории.
    internal static class PanelCtl
    {
        /// <summary>
        /// Puts the label at x 10 and the box at x 160 on the same row; maxLen limits how many
        /// characters the user can type.
        /// </summary>
        public static TextBox AddText(Control p, string label, int y, int maxLen)
        {
            AddLabel(p, label, y);
            var t = new TextBox();
            t.Location = new Point(160, y);
            t.Size = new Size(200, 20);
            t.MaxLength = maxLen;
            p.Controls.Add(t);
            return t;
        }

        public static CheckBox AddCheck(Control p, string text, int x, int y)
        {
            var c = new CheckBox();
            c.Text = text;
            c.Location = new Point(x, y);
            c.AutoSize = true;
            p.Controls.Add(c);
            return c;
        }

        public static ComboBox AddCombo(Control p, string label, int y)
        {
            AddLabel(p, label, y);
            var c = new ComboBox();
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            c.Location = new Point(160, y);
            c.Size = new Size(300, 21);
            p.Controls.Add(c);
            return c;
        }

        /// <summary>
        /// Moved 3 pixels down from y so its text lines up with the field beside it.
        /// </summary>
        public static Label AddLabel(Control p, string text, int y)
        {
            var l = new Label();
            l.Text = text;
            l.Location = new Point(10, y + 3);
            l.Size = new Size(150, 20);
            p.Controls.Add(l);
            return l;
        }

        public static void FillCombo(ComboBox c, string[] items, int ind)
        {
            c.Items.Clear();
            c.Items.AddRange(items);
            // An index outside the list, such as -1, leaves the combo with nothing selected after
            // the clear.
            if (ind >= 0 && ind < c.Items.Count)
                c.SelectedIndex = ind;
        }
    }
}
