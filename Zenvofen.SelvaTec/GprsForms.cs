/*
 * Простые окна обмена через сервер GPRS и программатор ключей ТМ: журнал сеанса GPRS (LOGgprs),
 * вход на сервер v2 (G2_set), команды управления объектом (FormGCtrl), код сервиса
 * (FormServiceCode), журнал программирования ключа ТМ (LogTm).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    // общее окно журнала: заголовок, строка хода, текст, кнопка отмены/закрытия
    public class LogSessionForm : Form
    {
        /// <summary>
        /// The constructor places caption, bar, log and cancel at fixed positions. Only log and
        /// cancel are anchored, so only they follow a resize.
        /// </summary>
        protected Label caption = new Label();
        protected ProgressBar bar = new ProgressBar();
        protected TextBox log = new TextBox();
        protected Button cancel = new Button();
        /// <summary>
        /// Set by OnEnd, or by a subclass, once the session is over. From then on the button closes
        /// the form instead of calling OnCancel.
        /// </summary>
        protected bool ended = false;

        public LogSessionForm()
        {
            Text = Program.AppName;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 300);
            caption.SetBounds(10, 8, 440, 20);
            bar.SetBounds(10, 30, 440, 18);
            log.SetBounds(10, 54, 440, 204);
            log.Multiline = true;
            log.ReadOnly = true;
            log.ScrollBars = ScrollBars.Vertical;
            log.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cancel.SetBounds(375, 266, 75, 25);
            cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancel.Text = "Cancel";
            // One button serves both roles. Before the session ends it asks the subclass to
            // cancel; after OnEnd has relabelled it OK, it just closes the form.
            cancel.Click += delegate { if (ended) Close(); else OnCancel(); };
            Controls.AddRange(new Control[] { caption, bar, log, cancel });
        }

        /// <summary>
        /// Subclasses override this to signal their worker. The base does nothing, so in a plain
        /// LogSessionForm the button has no effect until OnEnd.
        /// </summary>
        protected virtual void OnCancel() { }

        /// <summary>
        /// The On* handlers are called from the worker's thread. Ui drops an update once the form
        /// is disposed, queues it on the UI thread with BeginInvoke when called from another
        /// thread, and runs it at once when already on the UI thread.
        /// </summary>
        protected void Ui(MethodInvoker m)
        {
            if (IsDisposed) return;
            if (InvokeRequired) BeginInvoke(m);
            else m();
        }

        protected void OnCap(string s) { Ui(delegate { caption.Text = s; }); }
        /// <summary>
        /// The ProgressBar keeps its default range of 0 to 100, so values are clamped first: 130
        /// becomes 100 and -4 becomes 0, instead of the control rejecting them.
        /// </summary>
        protected void OnBar(int v) { Ui(delegate { bar.Value = Math.Max(0, Math.Min(100, v)); }); }
        protected void OnText(string s) { Ui(delegate { log.AppendText(s + Environment.NewLine); }); }
        /// <summary>
        /// The end message text is not shown. The call only sets ended and relabels the button OK.
        /// </summary>
        protected void OnEnd(string s) { Ui(delegate { ended = true; cancel.Text = "OK"; }); }
    }

    // журнал сеанса с сервером GPRS; пока окно открыто, DevManager.LogView = 1
    public class LOGgprs : LogSessionForm
    {
        public LOGgprs()
        {
            // LogView stays 1 while this window is open, and OnFormClosed resets it to 0. Sent and
            // received traffic both go to the same text box.
            DevManager.LogView = 1;
            GprsManager.CapEvent += OnCap;
            GprsManager.BarEvent += OnBar;
            GprsManager.ReadEvent += OnText;
            GprsManager.SendEvent += OnText;
            GprsManager.TmEvent += OnTm;
            DevManager.EndEvent += OnEnd;
        }

        /// <summary>
        /// The success flag is ignored, and the key message is logged like any other line.
        /// </summary>
        void OnTm(string s, bool ok) { OnText(s); }

        // "Список" (Getobj) и "Ключ ТМ" (GprsKeyTm2) не поднимают EndEvent: их сеанс кончен, когда DevManager не занят
        protected override void OnCancel()
        {
            // When DevManager is idle, the session counts as finished and the form closes.
            // Otherwise only the cancel signal is raised and the form stays open; a later press
            // closes it once DevManager is no longer busy.
            if (!DevManager.Busy) { ended = true; Close(); }
            else GprsManager.SetCancelSignal(true);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The GprsManager and DevManager events are static, so the handlers are removed first;
            // otherwise they would keep calling into the closed form.
            GprsManager.CapEvent -= OnCap;
            GprsManager.BarEvent -= OnBar;
            GprsManager.ReadEvent -= OnText;
            GprsManager.SendEvent -= OnText;
            GprsManager.TmEvent -= OnTm;
            DevManager.EndEvent -= OnEnd;
            // Closing before the session ended, for example with the title-bar button, still
            // cancels the running GPRS exchange.
            if (!ended) GprsManager.SetCancelSignal(true);
            DevManager.LogView = 0;
            base.OnFormClosed(e);
        }
    }

    // журнал программирования ключа ТМ; Cancel ставит TmProg.CancelSignal
    public class LogTm : LogSessionForm
    {
        public LogTm()
        {
            // Same pattern as LOGgprs but bound to TmProg. There is no busy check, so before
            // EndEvent every Cancel press only raises TmProg.CancelSignal and leaves the form
            // open.
            TmProg.LogView = 1;
            TmProg.CapEvent += OnCap;
            TmProg.BarEvent += OnBar;
            TmProg.ReadEvent += OnText;
            TmProg.EndEvent += OnEnd;
        }

        protected override void OnCancel()
        {
            TmProg.CancelSignal = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            TmProg.CapEvent -= OnCap;
            TmProg.BarEvent -= OnBar;
            TmProg.ReadEvent -= OnText;
            TmProg.EndEvent -= OnEnd;
            // CancelSignal is raised on every close, even after a normal end. The main window is
            // re-enabled whenever Program.MainForm exists.
            TmProg.CancelSignal = true;
            TmProg.LogView = 0;
            if (Program.MainForm != null) Program.MainForm.Enabled = true;
            base.OnFormClosed(e);
        }
    }

    // вход на сервер GPRS v2: логин, пароль, адрес; переход к регистрации или смене пароля
    public class G2_set : Form
    {
        /// <summary>
        /// All four boxes are filled from Pa3 and passed to Pa3.G2_save on OK. Server and port can
        /// be edited only in Program.DebugUIMode.
        /// </summary>
        TextBox login = new TextBox(), pass = new TextBox(), server = new TextBox(), port = new TextBox();
        CheckBox savePass = new CheckBox(), enabled = new CheckBox();

        public G2_set()
        {
            Text = Program.AppName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(330, 250);
            // Program.Cultur 0 selects the English captions; any other value selects Russian.
            bool en = Program.Cultur == 0;
            string[] names = en ? new[] { "Login", "Password", "Server", "Port" } : new[] { "Логин", "Пароль", "Сервер", "Порт" };
            TextBox[] boxes = { login, pass, server, port };
            // Each row is 28 pixels lower than the last. For row 2 (Server), the label sits at y
            // 68 and the box at y 66, two pixels higher so the texts line up.
            for (int i = 0; i < 4; i++)
            {
                Controls.Add(new Label { Text = names[i], Bounds = new Rectangle(10, 12 + i * 28, 80, 20) });
                boxes[i].SetBounds(95, 10 + i * 28, 225, 20);
                Controls.Add(boxes[i]);
            }
            pass.PasswordChar = '*';
            login.Text = Pa3.G2_login;
            pass.Text = Pa3.G2_pass;
            server.Text = Pa3.G2_server;
            port.Text = Pa3.G2_port;
            server.Enabled = port.Enabled = Program.DebugUIMode;
            savePass.Text = en ? "Save password" : "Сохранить пароль";
            savePass.SetBounds(95, 122, 225, 22);
            savePass.Checked = Pa3.G2_savepass;
            enabled.Text = en ? "Use server v2" : "Работать через сервер v2";
            enabled.SetBounds(95, 146, 225, 22);
            enabled.Checked = Pa3.IsG2Enabled();
            Button ok = new Button { Text = "OK", Bounds = new Rectangle(164, 214, 75, 25) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(245, 214, 75, 25) };
            Button reg = new Button { Text = en ? "Sign up" : "Регистрация", Bounds = new Rectangle(10, 180, 150, 25) };
            Button reset = new Button { Text = en ? "Password..." : "Пароль...", Bounds = new Rectangle(170, 180, 150, 25) };
            ok.Click += delegate
            {
                // OK is the only path that stores the fields. It saves the credentials and the v2
                // switch before closing.
                Pa3.G2_save(login.Text, pass.Text, server.Text, port.Text, savePass.Checked);
                Pa3.SetG2Enabled(enabled.Checked);
                Close();
            };
            // Sign up and Password... store none of the fields. They only raise a Pa3 flag and
            // close, and MainForm.buttonSetGprs_Click reads that flag after ShowDialog returns.
            reg.Click += delegate { Pa3.SignUpForm = true; Close(); };
            reset.Click += delegate { Pa3.ResetPassForm = true; Close(); };
            Controls.AddRange(new Control[] { savePass, enabled, reg, reset, ok, cancel });
            CancelButton = cancel;
        }
    }

    // команды управления объектом через сервер GPRS (номер объекта - из главного окна):
    // раздел (Pa3.nPart), выход (Pa3.nOut), телефон SMS и адрес сервера (настройки), версия обновления
    public class FormGCtrl : Form
    {
        ComboBox cmd = new ComboBox();
        NumericUpDown part = new NumericUpDown(), output = new NumericUpDown();
        TextBox phone = new TextBox(), address = new TextBox(), boot = new TextBox();
        Label result = new Label();

        public FormGCtrl()
        {
            Text = Program.AppName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(300, 320);
            cmd.DropDownStyle = ComboBoxStyle.DropDownList;
            cmd.SetBounds(10, 10, 280, 22);
            // Every Gctrl value except Null becomes a list entry. The items are the enum values
            // themselves, so Send casts SelectedItem straight back to Gctrl.
            foreach (DevManager.Gctrl g in Enum.GetValues(typeof(DevManager.Gctrl)))
                if (g != DevManager.Gctrl.Null) cmd.Items.Add(g);
            cmd.SelectedIndex = 0;
            bool en = Program.Cultur == 0;
            string[] names = en ? new[] { "Part", "Output", "SMS phone", "Server address", "Update" } : new[] { "Раздел", "Выход", "Телефон SMS", "Адрес сервера", "Обновление" };
            Control[] boxes = { part, output, phone, address, boot };
            // This loop only places the labels and boxes. The boxes are added to Controls later by
            // AddRange.
            for (int i = 0; i < 5; i++)
            {
                Controls.Add(new Label { Text = names[i], Bounds = new Rectangle(10, 42 + i * 26, 100, 20) });
                boxes[i].SetBounds(115, 40 + i * 26, 175, 20);
            }
            // Part and output both range from 1 to 64, and the stored values are clamped into that
            // range before display; for example, nPart 0 shows as 1.
            part.Minimum = output.Minimum = 1;
            part.Maximum = output.Maximum = 64;
            part.Value = Math.Max(1, Math.Min(64, Pa3.nPart));
            // Pa3.nOut is zero-based while the box is one-based. An nOut of 0 shows as 1, and Send
            // stores the box value minus 1, so a 1 goes back as 0.
            output.Value = Math.Max(1, Math.Min(64, Pa3.nOut + 1));
            phone.Text = Properties.Settings.Default.TelephonSms;
            address.Text = Properties.Settings.Default.SlaveAddress;
            boot.Text = Pa3.bootVers;
            result.SetBounds(10, 172, 280, 110);     // ответ на запрос статуса - семь строк
            Button send = new Button { Text = en ? "Send" : "Отправить", Bounds = new Rectangle(134, 288, 75, 25) };
            Button close = new Button { Text = "Close", Bounds = new Rectangle(215, 288, 75, 25) };
            send.Click += delegate
            {
                // A press while DevManager is busy is dropped without any message.
                if (DevManager.Busy) return;
                // The form's values are written to Pa3 and Settings.Default before the command is
                // issued, so they are already in place when DevManager is called.
                Pa3.nPart = (int)Util.TypedValue(part);
                Pa3.nOut = (int)Util.TypedValue(output) - 1;
                Pa3.bootVers = boot.Text;
                Properties.Settings.Default.TelephonSms = phone.Text;
                Properties.Settings.Default.SlaveAddress = address.Text;
                result.Text = "";
                // The object number comes from the main window's box when a main window exists,
                // otherwise from the saved FtpNobj. Either way it passes through str.CheckNobj.
                string nobj = str.CheckNobj(Program.MainForm != null ? Program.MainForm.tboxNumObj.Text : Properties.Settings.Default.FtpNobj);
                // A status request uses its own call, ReqStatus; every other command goes through
                // GprsControl with the selected Gctrl.
                if ((DevManager.Gctrl)cmd.SelectedItem == DevManager.Gctrl.ReqStat) DevManager.ReqStatus(nobj);
                else DevManager.GprsControl(nobj, (DevManager.Gctrl)cmd.SelectedItem);
            };
            close.Click += delegate { Close(); };
            // Subscribed for the life of the form. OnFormClosed removes the handler so the static
            // event stops calling a closed window.
            DevManager.MainCtrlEvent += OnResult;
            Controls.AddRange(new Control[] { cmd, part, output, phone, address, boot, result, send, close });
        }

        // ответ команды или состояние объекта (событие приходит из потока DevManager)
        void OnResult(string s)
        {
            // BeginInvoke is always used because the event arrives on DevManager's thread. A
            // disposed form is skipped because BeginInvoke on it throws.
            if (IsDisposed) return;
            BeginInvoke(new MethodInvoker(delegate { result.Text = s; }));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            DevManager.MainCtrlEvent -= OnResult;
            base.OnFormClosed(e);
        }
    }

    // ввод кода сервиса для чтения устройства
    public class FormServiceCode : Form
    {
        TextBox code = new TextBox();

        public FormServiceCode()
        {
            Text = Program.AppName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(260, 80);
            Controls.Add(new Label { Text = Program.Cultur == 0 ? "Service code" : "Код сервиса", Bounds = new Rectangle(10, 12, 90, 20) });
            code.SetBounds(105, 10, 145, 20);
            // The box starts with the stored service code, so pressing OK without changes saves
            // the same value again.
            code.Text = DataManager.GetSrvCode();
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(94, 46, 75, 25) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(175, 46, 75, 25) };
            // The code is saved in the click handler, and DialogResult.OK then closes the form.
            // Cancel closes it without saving.
            ok.Click += delegate { DataManager.SaveSrvCode(code.Text); };
            Controls.AddRange(new Control[] { code, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
