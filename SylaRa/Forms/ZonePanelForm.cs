/*
 * Edits the current input (zone) through Nvset. Each user change runs its setter through Set, and
 * Set then calls Fill. Fill re-reads the zone with Nvset.GetZoneInfo and redraws every control, so
 * the checked, enabled and visible states and the description follow the new state. fillDisable
 * mutes the handlers while Fill assigns values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SylaRa.Forms
{
    // Настройки панели: вход (зона) Nvset.CurrentInp.
    internal class ZonePanelForm : UserControl
    {
        private bool fillDisable;
        private CheckBox cbAct;
        private CheckBox cbRf;
        private ComboBox cboxType;
        private Label labelDescr;

        public ZonePanelForm()
        {
            cbAct = PanelCtl.AddCheck(this, "Вход активирован", 10, 10);
            cbRf = PanelCtl.AddCheck(this, "На Риэлте", 200, 10);
            cboxType = PanelCtl.AddCombo(this, "Тип зоны", 40);
            labelDescr = PanelCtl.AddLabel(this, "", 75);
            labelDescr.Size = new Size(450, 80);
            cbAct.CheckedChanged += (s, e) => Set(() => Nvset.SetZoneEn(cbAct.Checked));
            cbRf.CheckedChanged += (s, e) => Set(() => Nvset.SetZoneBelong(cbRf.Checked));
            cboxType.SelectedIndexChanged += (s, e) => Set(() => Nvset.SetTypezone(cboxType.SelectedIndex));
        }

        /// <summary>
        /// Returning while fillDisable is set stops Fill's own assignments from calling setters and
        /// re-entering Fill.
        /// </summary>
        private void Set(Action a)
        {
            if (fillDisable) return;
            a();
            Fill();
        }

        public void Fill()
        {
            fillDisable = true;
            // Loads the Zone* properties that the lines below read.
            Nvset.GetZoneInfo();
            cbAct.Checked = Nvset.ZoneAct;
            cbAct.Enabled = Nvset.ZoneActEnable;
            cbAct.Visible = Nvset.ZoneActVisible;
            cbRf.Checked = Nvset.ZoneRf;
            cbRf.Enabled = Nvset.ZoneRfEnable;
            PanelCtl.FillCombo(cboxType, Nvset.GetStrTzone(), Nvset.ZonetypeInd);
            cboxType.Enabled = Nvset.ZoneSetTzEnable;
            labelDescr.Text = Nvset.ZoneDescr;
            fillDisable = false;
        }
    }
}
