/*
 * Shows and edits one output's settings: a function list, a checkbox and a description text. Each
 * user change is written to Nvset, and then the whole page is filled again, because what is
 * enabled and shown comes back from Nvset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SylaRa.Forms
{
    // Настройки панели: выход Nvset.CurrentOut.
    internal class OutPanelForm : UserControl
    {
        private bool fillDisable;
        private ComboBox cboxFout;
        private CheckBox cbRf;
        private Label labelDescr;

        public OutPanelForm()
        {
            cboxFout = PanelCtl.AddCombo(this, "Функция выхода", 10);
            cbRf = PanelCtl.AddCheck(this, "На Риэлте", 10, 40);
            labelDescr = PanelCtl.AddLabel(this, "", 70);
            labelDescr.Size = new Size(450, 40);
            cboxFout.SelectedIndexChanged += (s, e) => Set(() => Nvset.SetFout(cboxFout.SelectedIndex));
            cbRf.CheckedChanged += (s, e) => Set(() => Nvset.SetOutBelong(cbRf.Checked));
        }

        /// <summary>
        /// Applies a user change, then refreshes the page. Fill raises selection and check events
        /// itself, but they come back here with the flag set and stop, so the refill does not loop.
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
            // Called before any of the Out values below are read; keep it first.
            Nvset.GetOutInfo();
            PanelCtl.FillCombo(cboxFout, Nvset.GetStrFout(), Nvset.OutFunctInd);
            cboxFout.Enabled = Nvset.OutSetFoutEnable;
            cbRf.Checked = Nvset.OutRf;
            cbRf.Enabled = Nvset.OutRfEnable;
            labelDescr.Text = Nvset.OutDescr;
            fillDisable = false;
        }
    }
}
