namespace SylaRa.Forms
{
    internal class CommanPanelForm
    {
        public CommanPanelForm()
        {
        }
    }
}
