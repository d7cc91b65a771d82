/*
 * A modal dialog that shows a caller-supplied message above two radio buttons and reports the
 * choice through DialogResult. The caller reads Yes for writing only changes, No for writing all
 * settings, and the Cancel result otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    public class GwritePart : Form
    {
        private IContainer components;
        private Button btnPart;
        private Button btnCancel;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private Panel panel1;
        private TextBox textBox1;

        /// <summary>
        /// This constructor leaves the message box empty and keeps the designer's default radio
        /// selection.
        /// </summary>
        public GwritePart()
        {
            InitializeComponent();
            LangInit();
        }
        public GwritePart(string s)
        {
            InitializeComponent();
            LangInit();
            this.textBox1.Text = s;
            // The dialog starts on "changes only", so pressing OK without touching anything
            // returns Yes.
            radioButton1.Checked = true;
            this.DialogResult = DialogResult.Cancel;
        }        
        
        /// <summary>
        /// Setting DialogResult on a dialog opened with ShowDialog already ends it. Close makes the
        /// same happen when the form was shown some other way.
        /// </summary>
        void btnPart_Click(object sender, EventArgs e)
        {
            if (this.radioButton1.Checked)
                this.DialogResult = DialogResult.Yes;
            else
                this.DialogResult = DialogResult.No;
            this.Close();


        }

        void btnCancel_Click(object sender, EventArgs e)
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
            this.btnPart = new Button();
            this.btnCancel = new Button();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.panel1 = new Panel();
            this.textBox1 = new TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // btnPart
            this.btnPart.Location = new Point(241, 62);
            this.btnPart.Name = "btnPart";
            this.btnPart.Size = new Size(81, 23);
            this.btnPart.TabIndex = 0;
            this.btnPart.Text = "ОК";
            this.btnPart.UseVisualStyleBackColor = true;
            this.btnPart.Click += new EventHandler(this.btnPart_Click);
            // btnCancel
            this.btnCancel.Location = new Point(241, 99);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(81, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // radioButton1
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new Point(25, 62);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(170, 17);
            this.radioButton1.TabIndex = 3;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Записать только изменения";
            this.radioButton1.UseVisualStyleBackColor = true;
            // radioButton2
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(25, 99);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(150, 17);
            this.radioButton2.TabIndex = 4;
            this.radioButton2.Text = "Записать все настройки";
            this.radioButton2.UseVisualStyleBackColor = true;
            // panel1
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Location = new Point(25, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(297, 35);
            this.panel1.TabIndex = 5;
            // textBox1
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.ForeColor = SystemColors.WindowText;
            this.textBox1.Location = new Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(297, 35);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextAlign = HorizontalAlignment.Center;
            // GwritePart
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(345, 147);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnPart);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "GwritePart";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Запись настроек";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void LangInit()
        {
            int lang = Lang.lang;
            // The OK button's caption is not set here, so it keeps the designer text.
            this.radioButton1.Text = new string[] { "Write change only", "Записать только изменения" }[lang];
            this.radioButton2.Text = new string[] { "Write all ", "Записать все настройки" }[lang];
            this.Text = new string[] { "Write settings", "Запись настроек" }[lang];
            this.btnCancel.Text = new string[] { "Cancel", "Отмена" }[lang];
        }
    }
    class GwritePartLang
    {
        public GwritePartLang()
        {
        }
    }
}
