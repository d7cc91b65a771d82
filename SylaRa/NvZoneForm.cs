/*
 * Dialog that picks which panel number the current device is assigned to. The constructor fills
 * the list from RiNv, puts a "0" entry first and preselects the current assignment. OK or a
 * double-click reads the leading number of the chosen entry, warns if another device already holds
 * it, and passes it to RfDevices.RiNvDestZone. The window position is kept in Settings between
 * openings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SylaRa.Properties;

namespace SylaRa
{
    /// <summary>
    /// Назначение извещателя зоне, выходу, пользователю или сенсору панели (двойной щелчок в
    /// столбцах 0 и 1): список назначенных в панели номеров из RiNv, выбор идет в
    /// RfDevices.RiNvDestZone. Номер 0 снимает назначение.
    /// </summary>
    class NvZoneForm : Form
    {
        private Label labelDest;
        private ListBox lbZones;
        private Button btnOk;
        private Button btnCancel;

        public NvZoneForm()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.Manual;
            Top = Settings.Default.NvZoneFormTop;
            Left = Settings.Default.NvZoneFormLeft;
            RfDevice dev = RfDevices.GetDeviceByInd(Conn.CurrentDevice);
            if (dev != null)
                Text = dev.StrType;
            List<string> l = RiNv.GetStrNvUse();
            labelDest.Text = RiNv.GetLabelNvCla(l.Count);
            // Str.GetFirstNum reads this entry as 0, the number that removes the assignment. It is
            // also the fallback selection when no entry matches the current one.
            lbZones.Items.Add("0 (не назначен)");
            int cur = RiNv.GetNvCurrentDest();
            foreach (string s in l)
            {
                lbZones.Items.Add(s);
                // Matching uses the number before the first space, so entries from GetStrNvUse
                // need that form. An entry without a space reads as 0.
                if (Str.GetFirstNum(s) == cur)
                    lbZones.SelectedIndex = lbZones.Items.Count - 1;
            }
            if (lbZones.SelectedIndex < 0)
                lbZones.SelectedIndex = 0;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (lbZones.SelectedIndex < 0)
                return;
            int z = Str.GetFirstNum(lbZones.SelectedItem.ToString());
            // If the chosen number is already assigned, the dialog closes with OK and RiNvDestZone
            // is not called.
            if (z != RiNv.GetNvCurrentDest())
            {
                foreach (RfDevice d in RiNv.GetListAllreadyDest())
                {
                    // Only the first other device holding z is reported. Any answer but Yes leaves
                    // the dialog open and nothing changed.
                    if (d.NvZone != z || d.Ind == Conn.CurrentDevice)
                        continue;
                    var r = MessageBox.Show(RiNv.GetLabelAllreadyDest(z, d.StrType) + "\r\nПродолжить?",
                        @"Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (r != DialogResult.Yes)
                        return;
                    break;
                }
                RfDevices.RiNvDestZone(z);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void NvZoneForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Settings.Default.NvZoneFormTop = Top;
            Settings.Default.NvZoneFormLeft = Left;
            Settings.Default.Save();
        }

        private void InitializeComponent()
        {
            labelDest = new Label();
            lbZones = new ListBox();
            btnOk = new Button();
            btnCancel = new Button();
            SuspendLayout();
            labelDest.Location = new Point(10, 10);
            labelDest.Size = new Size(280, 32);
            lbZones.Location = new Point(10, 45);
            lbZones.Size = new Size(280, 200);
            lbZones.DoubleClick += btnOk_Click;
            btnOk.Text = "OK";
            btnOk.Location = new Point(120, 255);
            btnOk.Size = new Size(80, 26);
            btnOk.Click += btnOk_Click;
            btnCancel.Text = "Отмена";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(210, 255);
            btnCancel.Size = new Size(80, 26);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(300, 290);
            Controls.Add(labelDest);
            Controls.Add(lbZones);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Text = "Назначение";
            FormClosed += NvZoneForm_FormClosed;
            ResumeLayout(false);
        }
    }
}
