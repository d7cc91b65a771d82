namespace SylaRa.Forms
{
    internal class OutPanelForm
    {
        public OutPanelForm()
        {
        }
    }
}
