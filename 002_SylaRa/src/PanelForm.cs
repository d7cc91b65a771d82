using System.Drawing;
using System.Windows.Forms;

namespace SylaRa
{
    /// <summary>
    /// Настройки панели (кнопка с названием панели).
    /// </summary>
    class PanelForm : Form
    {
        public PanelForm()
        {
            ClientSize = new Size(400, 300);
            ShowInTaskbar = false;
            Text = "Настройки панели";
        }
    }
}
