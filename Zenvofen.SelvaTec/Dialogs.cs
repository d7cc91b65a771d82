/*
 * Простые окна, которые открывает код программы: ввод кода (PasscodeDialog), ход обмена с
 * устройством (ConnectDialog), совет (TipDialog), регистрация на сервере GPRS v2 (G2_reg).
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec.Forms
{
    // ввод кода дважды; OK проверяет вызывающий (PasscodeField)
    public class PasscodeDialog : Form
    {
        public TextBox CodeTextBox0 = new TextBox();
        public TextBox CodeTextBox1 = new TextBox();
        public Label ErrorMessage = new Label();

        public PasscodeDialog()
        {
            Text = Program.Cultur == 0 ? "Code" : "Код";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(260, 130);
            CodeTextBox0.SetBounds(10, 10, 240, 20);
            CodeTextBox1.SetBounds(10, 36, 240, 20);
            CodeTextBox0.PasswordChar = CodeTextBox1.PasswordChar = '*';
            ErrorMessage.SetBounds(10, 62, 240, 20);
            ErrorMessage.ForeColor = Color.Red;
            // The OK button carries DialogResult.OK, so a click closes the dialog unless ok_Click
            // resets the result.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(94, 94, 75, 25) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(175, 94, 75, 25) };
            ok.Click += ok_Click;
            Controls.AddRange(new Control[] { CodeTextBox0, CodeTextBox1, ErrorMessage, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        // коды в двух полях должны совпасть
        void ok_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to None cancels the close that the OK button started. For
            // example, "1234" and "1243" leave the dialog open with the error shown, while two
            // equal codes, even two empty ones, let it close with OK.
            if (CodeTextBox0.Text != CodeTextBox1.Text)
            {
                ErrorMessage.Text = Program.Cultur == 0 ? "Codes differ" : "Коды не совпадают";
                DialogResult = DialogResult.None;
            }
        }
    }

    // ход обмена с устройством: окно в своем потоке на время обмена (ShowInThread..HideInThread), Cancel ставит
    // SerialPortManager.CancelSignal; после обмена поток кончается (под Mono живой второй поток окон забирает
    // события X-сервера, которых ждет главный поток)
    public class ConnectDialog
    {
        Form window;
        Label caption;
        ProgressBar progress;
        /// <summary>
        /// text and value hold the latest caption and progress, so Create can apply them when the
        /// window is built after SetCaption or SetProgress was called.
        /// </summary>
        string text = "";
        int value;
        Thread thread;
        /// <summary>
        /// Set by ShowInThread and cleared by HideInThread. The window's Shown and FormClosing
        /// handlers read it on the window thread, which is why it is volatile.
        /// </summary>
        volatile bool wanted;
        internal static volatile bool Open;     // поток окна обмена идет
        public Point Location = Properties.Settings.Default.ConnectDialogLocation;

        public void SetProgress(int v)
        {
            // Clamped to the progress bar's 0..100 range: 150 becomes 100 and -5 becomes 0.
            value = Math.Max(0, Math.Min(100, v));
            Run(delegate { progress.Value = value; });
        }

        public void SetCaption(string s)
        {
            text = s;
            Run(delegate { caption.Text = text; });
        }

        void Run(MethodInvoker m)
        {
            // Read once into a local because the window thread sets window to null when its
            // message loop ends.
            Form w = window;
            // Before the handle exists, BeginInvoke cannot be used, so the call is skipped and
            // Create later applies the stored field value.
            if (w != null && w.IsHandleCreated)
                try { w.BeginInvoke(m); } catch (InvalidOperationException) { }     // окно уже закрыто
        }

        // поток занятого окна программы окно обмена не держит
        public void ShowInThread()
        {
            // A second call while the window is wanted and its thread is alive does nothing, so
            // only one window shows per exchange.
            if (wanted && thread != null && thread.IsAlive) return;
            wanted = true;
            if (thread != null) thread.Join();     // окно прошлого обмена закрывается
            value = 0;
            // Set before the thread starts, so Open is already true when this method returns. The
            // thread clears it after Application.Run returns.
            Open = true;
            thread = new Thread(delegate () { Application.Run(Create()); window = null; Open = false; });
            thread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment. IsBackground keeps this thread from
            // holding the process open.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public void HideInThread()
        {
            // Cleared before the close request so that FormClosing lets the window close instead
            // of turning the close into a cancel.
            wanted = false;
            // If the window is not built yet, nothing is sent here, and the Shown handler closes
            // it once it appears.
            Run(delegate { window.Close(); });
            if (thread != null) thread.Join(2000);     // окна других потоков после обмена не остается
        }

        Form Create()
        {
            Form w = new Form { Text = Program.AppName, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.Manual, Location = Location };
            w.MinimizeBox = w.MaximizeBox = w.ShowInTaskbar = false;
            w.TopMost = true;
            w.ClientSize = new Size(320, 100);
            caption = new Label { Text = text, Bounds = new Rectangle(10, 10, 300, 20) };
            progress = new ProgressBar { Value = value, Bounds = new Rectangle(10, 36, 300, 20) };
            Button cancel = new Button { Text = "Cancel", Bounds = new Rectangle(235, 66, 75, 25) };
            cancel.Click += delegate { SerialPortManager.CancelSignal = true; };
            w.Controls.AddRange(new Control[] { caption, progress, cancel });
            w.Shown += delegate { if (!wanted) w.Close(); };     // обмен кончился раньше, чем окно открылось
            // Keeps Location current, so the next window of this object opens where the user left
            // the last one.
            w.LocationChanged += delegate { Location = w.Location; };
            // закрыть окно во время обмена - отменить обмен
            w.FormClosing += (s, e) => { if (wanted) { SerialPortManager.CancelSignal = true; e.Cancel = true; } };
            window = w;
            return w;
        }
    }

    // совет с флажком "показывать в следующий раз"
    public class TipDialog : Form
    {
        public Label TipText = new Label();
        public CheckBox TipNextTime = new CheckBox();

        public TipDialog()
        {
            Text = Program.Cultur == 0 ? "Tip" : "Совет";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(400, 180);
            TipText.SetBounds(10, 10, 380, 110);
            TipNextTime.SetBounds(10, 130, 280, 24);
            TipNextTime.Text = Program.Cultur == 0 ? "Show next time" : "Показывать в следующий раз";
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(315, 146, 75, 25) };
            Controls.AddRange(new Control[] { TipText, TipNextTime, ok });
            // OK is both the accept and the cancel button, so Enter and Esc both close the tip
            // with OK.
            AcceptButton = CancelButton = ok;
        }
    }

    // регистрация на сервере GPRS v2: логин, почта, пароль -> Pa3.FillReg
    public class G2_reg : Form
    {
        TextBox login = new TextBox(), email = new TextBox(), pass = new TextBox();

        public G2_reg()
        {
            Text = Program.AppName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(300, 130);
            string[] names = Program.Cultur == 0 ? new[] { "Login", "E-mail", "Password" } : new[] { "Логин", "E-mail", "Пароль" };
            TextBox[] boxes = { login, email, pass };
            // Lays out one label and one box per row, 28 pixels apart. The third row, i = 2, puts
            // the label at y 68 and the box at y 66.
            for (int i = 0; i < 3; i++)
            {
                Controls.Add(new Label { Text = names[i], Bounds = new Rectangle(10, 12 + i * 28, 80, 20) });
                boxes[i].SetBounds(95, 10 + i * 28, 195, 20);
                Controls.Add(boxes[i]);
            }
            pass.PasswordChar = '*';
            pass.MaxLength = 8;     // как в окнах смены и сброса пароля (G2_reset)
            // OK has no DialogResult, so the form stays open until the handler below calls Close.
            Button ok = new Button { Text = "OK", Bounds = new Rectangle(134, 98, 75, 25) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 98, 75, 25) };
            ok.Click += delegate
            {
                // Together with MaxLength 8, this accepts only eight characters with no leading or
                // trailing blanks. " abcdefg" trims to 7 and is refused, while "abcd efg" passes.
                // The untrimmed text is what goes to Pa3.FillReg.
                if (pass.Text.Trim().Length < 8)
                {
                    MessageBox.Show(Lang.Warn1001[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                Pa3.FillReg(login.Text, email.Text, pass.Text);
                Close();
            };
            Controls.AddRange(new Control[] { ok, cancel });
            CancelButton = cancel;
        }
    }
}
