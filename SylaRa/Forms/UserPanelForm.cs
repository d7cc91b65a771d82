/*
 * Edits the current user's settings held in Nvset: a four-digit code, the master and bypass flags,
 * up to 32 section checkboxes, and the cloud login and password. Fill copies Nvset values into the
 * controls while fillDisable is set, so the change handlers do not write those values back. After
 * that, each user edit goes straight to its Nvset setter. The code is the exception: it is written
 * only on Validating, once the format and uniqueness checks pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SylaRa.Forms
{
    // Настройки панели: пользователь Nvset.CurrentUser (код, права, разделы) и вход в облако.
    internal class UserPanelForm : UserControl
    {
        /// <summary>
        /// Set only while Fill runs; every change handler tests it before calling Nvset.
        /// </summary>
        private bool fillDisable;
        private TextBox tbCode;
        private CheckBox cbMaster;
        private CheckBox cbBypass;
        /// <summary>
        /// All 32 boxes are always created; Fill hides those whose index is Nvset.MaxPart or more.
        /// </summary>
        private CheckBox[] cbPart = new CheckBox[32];
        private TextBox tbHomeLogin;
        private TextBox tbHomePass;

        public UserPanelForm()
        {
            tbCode = PanelCtl.AddText(this, "Код", 10, 4);
            cbMaster = PanelCtl.AddCheck(this, "Мастер", 10, 40);
            cbBypass = PanelCtl.AddCheck(this, "Обход", 120, 40);
            PanelCtl.AddLabel(this, "Разделы", 65);
            for (int i = 0; i < cbPart.Length; i++)
            {
                // A for-loop variable is shared by all iterations, so each handler captures its
                // own copy; capturing i would make every handler see 32.
                int p = i;
                // Eight boxes per row: i = 10 lands in column 2, row 1, at x = 10 + 2*55 = 120 and
                // y = 90 + 1*24 = 114.
                cbPart[i] = PanelCtl.AddCheck(this, (i + 1).ToString(), 10 + (i % 8) * 55, 90 + (i / 8) * 24);
                cbPart[i].CheckedChanged += (s, e) => { if (!fillDisable) Nvset.SetUserPart(p, cbPart[p].Checked); };
            }
            tbHomeLogin = PanelCtl.AddText(this, "Логин облака", 200, 32);
            tbHomePass = PanelCtl.AddText(this, "Пароль облака", 230, 32);
            tbCode.Validating += tbCode_Validating;
            cbMaster.CheckedChanged += (s, e) => { if (!fillDisable) Nvset.SetUserMaster(cbMaster.Checked); };
            cbBypass.CheckedChanged += (s, e) => { if (!fillDisable) Nvset.SetUserBypass(cbBypass.Checked); };
            tbHomeLogin.TextChanged += (s, e) => { if (!fillDisable) Nvset.SetHomeLogin(tbHomeLogin.Text); };
            tbHomePass.TextChanged += (s, e) => { if (!fillDisable) Nvset.SetHomePass(tbHomePass.Text); };
        }

        // код: 4 цифры, не занятый другим пользователем; пустой - удалить
        private void tbCode_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string s = tbCode.Text;
            // An unchanged code skips the checks, so the user's own code is never reported as
            // taken.
            if (s == Nvset.GetUserCode())
                return;
            // Length must be 0 or 4, and the text must also pass Nvset.CheckCode.
            if ((s.Length != 0 && s.Length != 4) || !Nvset.CheckCode(s))
            {
                MessageBox.Show("Код - 4 цифры", "Пользователь");
                // Cancelling keeps focus in the box until a valid code is entered.
                e.Cancel = true;
                return;
            }
            int u = Nvset.CodeCompare(s);
            // u is compared with CurrentUser + 1, so a nonzero result is a 1-based user number.
            // With CurrentUser 2, u = 3 passes and u = 1 is rejected.
            if (u != 0 && u != Nvset.CurrentUser + 1)
            {
                MessageBox.Show(string.Format("Код уже назначен пользователю {0}", u), "Пользователь");
                e.Cancel = true;
                return;
            }
            Nvset.SetUserCode(s);
        }

        public void Fill()
        {
            fillDisable = true;
            tbCode.Text = Nvset.GetUserCode();
            cbMaster.Checked = Nvset.GetUserMaster();
            cbBypass.Checked = Nvset.GetUserBypass();
            for (int i = 0; i < cbPart.Length; i++)
            {
                cbPart[i].Visible = i < Nvset.MaxPart;
                cbPart[i].Checked = Nvset.GetUserPart(i);
            }
            // Trailing NUL characters are removed before display.
            tbHomeLogin.Text = Nvset.GetHomeLogin().TrimEnd('\0');
            tbHomePass.Text = Nvset.GetHomePass().TrimEnd('\0');
            fillDisable = false;
        }
    }
}
