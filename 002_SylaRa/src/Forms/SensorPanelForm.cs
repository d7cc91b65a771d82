namespace SylaRa.Forms
{
    internal class SensorPanelForm
    {
        public SensorPanelForm()
        {
        }
    }
}
