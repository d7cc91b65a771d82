/*
 * Окно настроек FTP сервера, которое открывает FtpManager.Upload, когда сервер не задан.
 * Написано для этой сборки по его вызову: правит FtpServ, FtpUser, FtpPass, FtpPath настроек,
 * которые FtpManager.Init читает после закрытия окна.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenvofen.SelvaTec.Properties;

namespace Zenvofen.SelvaTec
{
    /// <summary>
    /// Dialog that edits the four FTP entries of Settings.Default. The boxes are filled from the
    /// settings only when the form is built, so a form created before the settings change shows the
    /// old values.
    /// </summary>
    public class FtpServer : Form
    {
        /// <summary>
        /// One box per setting. AddRow fills each box with its current Settings value, and
        /// btnSave_Click copies all four back.
        /// </summary>
        private TextBox tbServ = new TextBox();
        private TextBox tbUser = new TextBox();
        private TextBox tbPass = new TextBox();
        private TextBox tbPath = new TextBox();

        public FtpServer()
        {
            // Lang.lang indexes every two-item caption array below, with English at 0 and Russian
            // at 1, so it must be 0 or 1.
            int lang = Lang.lang;
            TableLayoutPanel grid = new TableLayoutPanel();
            grid.Dock = DockStyle.Fill;
            grid.ColumnCount = 2;
            grid.AutoSize = true;
            // With ColumnCount 2 and controls added in order, each AddRow call fills one row: the
            // caption goes in column 0 and the box in column 1. The two buttons then share the row
            // after the fourth setting.
            AddRow(grid, new string[] { "FTP server:", "FTP сервер:" }[lang], tbServ, Settings.Default.FtpServ);
            AddRow(grid, new string[] { "User:", "Пользователь:" }[lang], tbUser, Settings.Default.FtpUser);
            AddRow(grid, new string[] { "Password:", "Пароль:" }[lang], tbPass, Settings.Default.FtpPass);
            AddRow(grid, new string[] { "Folder:", "Папка:" }[lang], tbPath, Settings.Default.FtpPath);
            tbPass.PasswordChar = '*';

            Button btnSave = new Button();
            btnSave.Text = new string[] { "Save", "Сохранить" }[lang];
            btnSave.Click += new EventHandler(btnSave_Click);
            Button btnClose = new Button();
            btnClose.Text = new string[] { "Cancel", "Отмена" }[lang];
            btnClose.DialogResult = DialogResult.Cancel;
            grid.Controls.Add(btnSave);
            grid.Controls.Add(btnClose);

            this.Controls.Add(grid);
            // Enter presses btnSave. Escape presses btnClose, whose DialogResult.Cancel closes the
            // dialog without touching the settings.
            this.AcceptButton = btnSave;
            this.CancelButton = btnClose;
            this.ClientSize = new Size(300, 140);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = new string[] { "Settings FTP server", "Настройки FTP сервера" }[lang];
        }

        private static void AddRow(TableLayoutPanel grid, string caption, TextBox tb, string value)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            tb.Text = value;
            tb.Width = 180;
            grid.Controls.Add(label);
            grid.Controls.Add(tb);
        }

        void btnSave_Click(object sender, EventArgs e)
        {
            // All four values are written and then persisted by Save() before the form closes.
            // Blank boxes are stored as empty strings.
            Settings.Default.FtpServ = tbServ.Text;
            Settings.Default.FtpUser = tbUser.Text;
            Settings.Default.FtpPass = tbPass.Text;
            Settings.Default.FtpPath = tbPath.Text;
            Settings.Default.Save();
            // Close leaves DialogResult unset, so a caller using ShowDialog also gets Cancel here.
            // Only the saved settings, not the return value, show that Save was pressed.
            this.Close();
        }
    }
}
