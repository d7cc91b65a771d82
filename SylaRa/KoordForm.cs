/*
 * Shows a text summary of the current coordinator from RiKoords. The summary is rebuilt whenever
 * EventUpdStatK fires, and that event can arrive on another thread. Window bounds are restored
 * from Settings at construction and saved on close, where the handler is also removed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SylaRa.Properties;

namespace SylaRa
{
    /// <summary>
    /// Координатор (меню координатора "Открыть"): данные RiKoord текущего координатора,
    /// состояние обновляется по RiKoords.EventUpdStatK.
    /// </summary>
    class KoordForm : Form
    {
        private Label labelInfo;
        private Button btnOk;

        public KoordForm()
        {
            InitializeComponent();
            LoadParams();
            FillKoord();
            // Subscribed after the first fill; KoordForm_FormClosed unsubscribes.
            RiKoords.EventUpdStatK += KoordUpd;
        }

        private void FillKoord()
        {
            RiKoord k = RiKoords.GetCurrentKoord();
            // With no current coordinator, only the text changes and the title stays
            // "Координатор".
            if (k == null)
            {
                labelInfo.Text = "Нет данных";
                return;
            }
            // Addr is 0-based and shown 1-based, so Addr 0 gives "БРШС-1".
            Text = string.Format("БРШС-{0}", k.Addr + 1);
            labelInfo.Text = string.Format(
                "Адрес: {0}\r\nВерсия: {1}\r\nСерийный номер: {2}\r\n\r\nЛитера: {3}\r\nНомер сети: {4}\r\nПериод связи: {5}\r\nИндекс периода: {6}\r\n\r\nСостояние:\r\n{7}",
                k.Addr + 1, k.Vers, k.SerNum, k.Litera, k.NumNet, k.Period, k.IndexPeriod, k.StatEx);
        }

        private void KoordUpd()
        {
            // An event can still arrive after the form is closed; the check avoids touching a
            // disposed form.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // Re-posts to the UI thread without waiting, then returns.
                BeginInvoke(new Action(KoordUpd));
                return;
            }
            FillKoord();
        }

        private void LoadParams()
        {
            // Manual placement makes the saved Top and Left take effect.
            StartPosition = FormStartPosition.Manual;
            Top = Settings.Default.KoordFormTop;
            Left = Settings.Default.KoordFormLeft;
            Height = Settings.Default.KoordFormHeight;
            Width = Settings.Default.KoordFormWidth;
            // The bounds are set first, so restoring from maximized returns to them.
            if (Settings.Default.KoordFormWinState == FormWindowState.Maximized)
                WindowState = FormWindowState.Maximized;
        }

        private void KoordForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            RiKoords.EventUpdStatK -= KoordUpd;
            // Bounds are saved only in Normal state, so a maximized close keeps the last normal
            // size.
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.KoordFormTop = Top;
                Settings.Default.KoordFormLeft = Left;
                Settings.Default.KoordFormHeight = Height;
                Settings.Default.KoordFormWidth = Width;
            }
            Settings.Default.KoordFormWinState = WindowState;
            Settings.Default.Save();
        }

        private void InitializeComponent()
        {
            labelInfo = new Label();
            btnOk = new Button();
            SuspendLayout();
            labelInfo.Location = new Point(10, 10);
            labelInfo.Size = new Size(300, 250);
            labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(230, 268);
            btnOk.Size = new Size(80, 26);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new Size(320, 304);
            Controls.Add(labelInfo);
            Controls.Add(btnOk);
            ShowInTaskbar = false;
            Text = "Координатор";
            FormClosed += KoordForm_FormClosed;
            ResumeLayout(false);
        }
    }
}
