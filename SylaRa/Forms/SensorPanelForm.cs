/*
 * Lets the user choose the type of the current sensor. Fill builds the list for that sensor, and
 * the selected index goes to Nvset unless Fill is running.
 */
using System;
using System.Windows.Forms;

namespace SylaRa.Forms
{
    // Настройки панели: сенсор Nvset.CurrentSensor.
    internal class SensorPanelForm : UserControl
    {
        private bool fillDisable;
        private ComboBox cboxType;

        public SensorPanelForm()
        {
            cboxType = PanelCtl.AddCombo(this, "Тип сенсора", 10);
            cboxType.SelectedIndexChanged += (s, e) => { if (!fillDisable) Nvset.SetSensorType(cboxType.SelectedIndex); };
        }

        public void Fill()
        {
            fillDisable = true;
            // у 8321 с 4-го сенсора без "выкл"
            string[] s = { "выкл", "температура", "влажность", "счетчик" };
            // On these devices the list has no "выкл" entry, so index 0 means "температура". The
            // index that is read and written is the position in the list shown here.
            if (Nvset.CurrentSensor >= 3 && (Nvset.IsDev8321() || Nvset.IsDev8321v3() || Nvset.IsDev8331v1()))
                s = new[] { "температура", "влажность", "счетчик" };
            PanelCtl.FillCombo(cboxType, s, Nvset.GetSensorType());
            fillDisable = false;
        }
    }
}
