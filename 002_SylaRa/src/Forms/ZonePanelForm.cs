namespace SylaRa.Forms
{
    internal class ZonePanelForm
    {
        public ZonePanelForm()
        {
        }
    }
}
