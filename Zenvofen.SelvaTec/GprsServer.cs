/*
 * A modal dialog for the GPRS server settings. The constructor fills the three text boxes from the
 * Pa3 G1 values after LangInit sets the captions. Save writes the edited values back through
 * Pa3.G1_save and then closes, but only if the password check passes. Cancel closes without
 * writing anything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    public class GprsServer : Form
    {
        private IContainer components;
        private TextBox tbGport;
        private Label label7;
        private TextBox tbGserv;
        private Label label6;
        private Button btnClose;
        private Button btnSave;
        private TextBox tbGpass;
        private Label label1;
        private ToolTip toolTip1;

         public GprsServer()
        {
            InitializeComponent();
            LangInit();
            this.tbGserv.Text = Pa3.G1_server;
            this.tbGport.Text = Pa3.G1_port;
            this.tbGpass.Text = Pa3.G1_pass;

        }
        void btnSave_Click(object sender, EventArgs e)
        {
            // The designer caps the password at MaxLength 8, so only a password of exactly eight
            // characters gets past this check. For example, "abc12345" is saved, while "abc" shows
            // the warning and leaves the dialog open for editing.
            if (tbGpass.Text.Length < 8)
            {
                MessageBox.Show(
                    Lang.Warn1001[Lang.lang],                  
                    Program.AppName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }
            // The arguments go in the order password, server, port, which differs from the order
            // of the fields on the form.
            Pa3.G1_save(this.tbGpass.Text,this.tbGserv.Text,this.tbGport.Text);
            this.Close();
        }

        void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.tbGport = new TextBox();
            this.label7 = new Label();
            this.tbGserv = new TextBox();
            this.label6 = new Label();
            this.btnClose = new Button();
            this.btnSave = new Button();
            this.tbGpass = new TextBox();
            this.label1 = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            // tbGport
            this.tbGport.Location = new Point(15, 65);
            this.tbGport.Name = "tbGport";
            this.tbGport.Size = new Size(100, 20);
            this.tbGport.TabIndex = 21;
            // label7
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 49);
            this.label7.Name = "label7";
            this.label7.Size = new Size(35, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = "Порт:";
            // tbGserv
            this.tbGserv.Location = new Point(15, 25);
            this.tbGserv.Name = "tbGserv";
            this.tbGserv.Size = new Size(100, 20);
            this.tbGserv.TabIndex = 19;
            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 9);
            this.label6.Name = "label6";
            this.label6.Size = new Size(80, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "GPRS Сервер:";
            // btnClose
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.Location = new Point(195, 108);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 17;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // btnSave
            this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSave.Location = new Point(195, 63);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(75, 23);
            this.btnSave.TabIndex = 16;
            this.btnSave.Text = "Сохранить";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // tbGpass
            this.tbGpass.Location = new Point(15, 110);
            this.tbGpass.MaxLength = 8;
            this.tbGpass.Name = "tbGpass";
            this.tbGpass.PasswordChar = '*';
            this.tbGpass.Size = new Size(100, 20);
            this.tbGpass.TabIndex = 23;
            this.toolTip1.SetToolTip(this.tbGpass, "Пароль должен совпадать с паролем в GPRS сервере");
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 94);
            this.label1.Name = "label1";
            this.label1.Size = new Size(48, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Пароль:";
            // toolTip1
            this.toolTip1.IsBalloon = true;
            // GprsServer
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(297, 150);
            this.Controls.Add(this.tbGpass);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbGport);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.tbGserv);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GprsServer";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Настройки GPRS сервера";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void LangInit()
        {
            int lang = Lang.lang;
            // Lang.lang indexes each pair: 0 picks English and 1 picks Russian. Any other value
            // throws IndexOutOfRangeException.
            this.Text = new string[] { "Settings GPRS server", "Настройки GPRS сервера" }[lang];
            this.label7.Text = new string[] { "Port:", "Порт:" }[lang];
            this.label6.Text = new string[] { "GPRS Server:", "GPRS Сервер:" }[lang];
            this.btnClose.Text = new string[] { "Cancel", "Отмена" }[lang];
            this.btnSave.Text = new string[] { "Save", "Сохранить" }[lang];
            this.label1.Text = new string[] { "Password:", "Пароль:" }[lang];
        }
    }
    class GprsServerLang
    {
        public GprsServerLang()
        {
        }
    }
}
