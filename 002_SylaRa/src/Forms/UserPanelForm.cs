namespace SylaRa.Forms
{
    internal class UserPanelForm
    {
        public UserPanelForm()
        {
        }
    }
}
