/*
 * A log form that is created once and reached through Program.LogWindow. Its show, hide and append
 * methods act on that shared instance, so they assume this object is that instance. Closing the
 * form only hides it, which keeps the text for later. UserVisible records the user's last choice
 * to show or hide it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Zenvofen.SelvaTec
{
    public class LogWindow : Form
    {
        private IContainer components;
        private Panel panel1;
        private Button SaveLogFileButton;
        public TextBox textBox;
        private string pending = "";
        private Button ClearLogButton;

        #region Getters and Setters
        /// <summary>
        /// Only UserShow, UserHide and the closing handler set this, so it can differ from Visible
        /// when Show or Hide is called directly.
        /// </summary>
        public bool UserVisible { get; set; }
        #endregion

        #region Constructors
        public LogWindow(string appName)
        {
            InitializeComponent();
            LangInit();
            Text = appName + " log";
        }
        #endregion

        #region Functionality
        private void logWindowClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the form and its text alive. A close request becomes a
            // hide, except when Windows is shutting down or the application is exiting.
            if (e.CloseReason == CloseReason.WindowsShutDown || e.CloseReason == CloseReason.ApplicationExitCall)
                return;
            e.Cancel = true;
            Program.LogWindow.Hide();
            UserVisible = false;

        }
        internal void UserShow()
        {
            Program.LogWindow.Show();
            Program.LogWindow.BringToFront();
            UserVisible = true;
        }
        internal void UserHide()
        {
            Program.LogWindow.Hide();
            UserVisible = false;
        }
        /// <summary>
        /// The toggle checks the real Visible state, not UserVisible.
        /// </summary>
        internal void UserToggle()
        {
            if (Program.LogWindow.Visible)
                UserHide();
            else
                UserShow();
        }

        /// <summary>
        /// Suppose the text is 100 characters, the caret is at 40 and 5 characters are selected.
        /// After the append, the selection is set back to 40–45 and ScrollToCaret keeps it in view.
        /// If the caret had been at 100, the caret is left where AppendText put it, at the new end.
        /// </summary>
        internal void AppendText(string p)
        {
            // Под Mono прокрутка текста ждет событие X, которое может забрать поток окна обмена:
            // пока он идет, текст копится и добавляется после обмена (SerialPortManager.HideDialog)
            if (Forms.ConnectDialog.Open && Type.GetType("Mono.Runtime") != null)
            {
                pending += p;
                return;
            }
            p = pending + p;
            pending = "";
            int selectionLength = textBox.SelectionLength;
            int selectionStart = textBox.SelectionStart;
            bool userViewingEndOfText = (textBox.SelectionStart == textBox.Text.Length);
            
            Program.LogWindow.textBox.AppendText(p);
            
            // If the user is viewing the end of the text, then scroll with it.
            // otherwise, try to preserve what he is looking at.
            if (!userViewingEndOfText)
            {
                textBox.SelectionStart = selectionStart;
                textBox.SelectionLength = selectionLength;
            }

            // A caret at 0 skips scrolling, so a view at the top stays at the top.
            if (textBox.SelectionStart > 0)
                textBox.ScrollToCaret();
        }

        private void SaveLogFileButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = Lang.Warn1002[Lang.lang];
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The using block closes the file even when Write throws. A failure is
                        // reported through LogManager.LogError with the exception message.
                        using (TextWriter tw = new StreamWriter(dlg.FileName))
                        {
                            tw.Write(textBox.Text);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(Lang.Warn1003[Lang.lang], ex.Message);
                    }
                }
            }
        }

        private void ClearLogButton_Click(object sender, EventArgs e)
        {
            textBox.Text = "";
            // With the caret at 0 in empty text, the next AppendText treats the reader as being at
            // the end and follows new lines.
            textBox.SelectionStart = 0;
            textBox.SelectionLength = 0;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.ClearLogButton = new Button();
            this.SaveLogFileButton = new Button();
            this.textBox = new TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // panel1
            this.panel1.Controls.Add(this.ClearLogButton);
            this.panel1.Controls.Add(this.SaveLogFileButton);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 410);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(549, 31);
            this.panel1.TabIndex = 0;
            // ClearLogButton
            this.ClearLogButton.Location = new Point(8, 4);
            this.ClearLogButton.Name = "ClearLogButton";
            this.ClearLogButton.Size = new Size(78, 23);
            this.ClearLogButton.TabIndex = 0;
            this.ClearLogButton.Text = "Очистить";
            this.ClearLogButton.UseVisualStyleBackColor = true;
            this.ClearLogButton.Click += new EventHandler(this.ClearLogButton_Click);
            // SaveLogFileButton
            this.SaveLogFileButton.Location = new Point(92, 4);
            this.SaveLogFileButton.Name = "SaveLogFileButton";
            this.SaveLogFileButton.Size = new Size(116, 23);
            this.SaveLogFileButton.TabIndex = 1;
            this.SaveLogFileButton.Text = "Сохранить в файл";
            this.SaveLogFileButton.UseVisualStyleBackColor = true;
            this.SaveLogFileButton.Click += new EventHandler(this.SaveLogFileButton_Click);
            // textBox
            this.textBox.BorderStyle = BorderStyle.FixedSingle;
            this.textBox.Dock = DockStyle.Fill;
            this.textBox.Location = new Point(0, 0);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = ScrollBars.Vertical;
            this.textBox.Size = new Size(549, 410);
            this.textBox.TabIndex = 3;
            // LogWindow
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(549, 441);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "LogWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "AppConfig Error";
            this.FormClosing += new FormClosingEventHandler(this.logWindowClosing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void LangInit()
        {
            int lang = Lang.lang;
            this.ClearLogButton.Text = new string[] { "Clear", "Очистить" }[lang];
            this.SaveLogFileButton.Text = new string[] { "Save to file", "Сохранить в файл" }[lang];
        }
    }

    class LogWindowLang
    {
        public LogWindowLang()
        {
        }
    }
}
