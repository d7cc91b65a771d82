/*
 * Shows 28 editable text boxes in two columns. Each box has a send button whose click handler
 * passes the box's current text to SerPort; the bottom row of the right column calls WrPortWoR
 * instead of WrPort. On Load the boxes are filled from static StrForSendCmd members, and on
 * FormClosing their text is written back, so the commands outlive this form instance and reappear
 * in the next FormSend. InitializeComponent must run in the constructor before either event,
 * because every handler reads controls it creates.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace TorneVo
{
    /// <summary>
    /// FormSend keeps no command text of its own; all persisted text lives in the static
    /// StrForSendCmd members. If two FormSend windows are open at once, both load the same values,
    /// and the one that closes last overwrites what the other saved.
    /// </summary>
    public class FormSend : System.Windows.Forms.Form
    {
        /// <summary>
        /// InitializeComponent never assigns components, so it stays null and Dispose skips
        /// components.Dispose; the controls are released through base.Dispose instead.
        /// </summary>
        IContainer components = null;
        /// <summary>
        /// Left column: tbN and bnN for N from 1 to 14 share a row at x 12 and 285, with labelN
        /// between them showing the two characters backslash and r. Handler names follow button
        /// names except bn1, wired to bnSend_Click, and bn5, wired to button5_Click.
        /// </summary>
        private System.Windows.Forms.TextBox tb1;
        /// <summary>
        /// bn1 sits at y 23, the same as tb1. Every left row pairs a box and a button at equal y,
        /// with steps of 28 to 33 pixels from y 23 down to y 421. Rows 10 to 14 sit one pixel
        /// further left, at x 11 and 284.
        /// </summary>
        private System.Windows.Forms.Button bn1;
        /// <summary>
        /// button2 is the Close button at the bottom right, not a send button.
        /// </summary>
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// Because button2 holds TabIndex 2, rows 2 to 5 give the box 2N − 1 and the button 2N, so
        /// tb2 is 3 and bn5 is 10. Rows 6 to 9 shift to 2N + 4 and 2N + 5 after the labels take 11
        /// to 15.
        /// </summary>
        private System.Windows.Forms.Button bn2;
        private System.Windows.Forms.TextBox tb2;
        private System.Windows.Forms.Button bn3;
        private System.Windows.Forms.TextBox tb3;
        private System.Windows.Forms.Button bn4;
        private System.Windows.Forms.TextBox tb4;
        private System.Windows.Forms.Button bn5;
        private System.Windows.Forms.TextBox tb5;
        /// <summary>
        /// The labels hold TabIndex values 11 to 15, 24 to 27, 36 to 39, 42, 71 and 72. Labels are
        /// not tab stops, so Tab passes over those numbers.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// label6 to label9 are numbered bottom-up. label9 sits at y 185 beside row 6, and label6
        /// sits at y 275 beside row 9.
        /// </summary>
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button bn9;
        private System.Windows.Forms.TextBox tb9;
        private System.Windows.Forms.Button bn8;
        private System.Windows.Forms.TextBox tb8;
        private System.Windows.Forms.Button bn7;
        private System.Windows.Forms.TextBox tb7;
        private System.Windows.Forms.Button bn6;
        private System.Windows.Forms.TextBox tb6;
        /// <summary>
        /// label10 to label13 repeat the reversal for rows 13 up to 10: label13 is at y 308 beside
        /// tb10 and label10 is at y 398 beside tb13. label14 sits in order, beside row 14.
        /// </summary>
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button bn13;
        private System.Windows.Forms.TextBox tb13;
        private System.Windows.Forms.Button bn12;
        private System.Windows.Forms.TextBox tb12;
        private System.Windows.Forms.Button bn11;
        private System.Windows.Forms.TextBox tb11;
        private System.Windows.Forms.Button bn10;
        private System.Windows.Forms.TextBox tb10;
        private System.Windows.Forms.Label label14;
        /// <summary>
        /// bn14 is the last left row, at y 421, level with tb34 and button1 at y 422 in the right
        /// column.
        /// </summary>
        private System.Windows.Forms.Button bn14;
        private System.Windows.Forms.TextBox tb14;
        /// <summary>
        /// Right column: tb21 to tb34 run top to bottom, but their buttons are numbered the other
        /// way, from button15 beside tb21 down to button3 beside tb33. For N from 3 to 15, button N
        /// therefore sends tb(36 − N); for example, button4 sends tb32. button1 pairs with tb34.
        /// </summary>
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// The right-column boxes sit at x 383 or 384 and their buttons at 656 or 657; rows tb30 to
        /// tb34 are the ones one pixel further left.
        /// </summary>
        private System.Windows.Forms.TextBox tb34;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.TextBox tb33;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.TextBox tb32;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.TextBox tb31;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.TextBox tb30;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.TextBox tb29;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.TextBox tb28;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.TextBox tb27;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.TextBox tb26;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.TextBox tb25;
        private System.Windows.Forms.Button button12;
        private System.Windows.Forms.TextBox tb24;
        private System.Windows.Forms.Button button13;
        private System.Windows.Forms.TextBox tb23;
        private System.Windows.Forms.Button button14;
        private System.Windows.Forms.TextBox tb22;
        private System.Windows.Forms.Button button15;
        /// <summary>
        /// tb21 has TabIndex 43, the lowest in the right column. Indices rise down the column, box
        /// before button, up to 70 at button1.
        /// </summary>
        private System.Windows.Forms.TextBox tb21;
        /// <summary>
        /// label15 and label16 mark the bottom two right-column rows; label16 reads "wo \r", next
        /// to the only row whose handler calls WrPortWoR.
        /// </summary>
        private System.Windows.Forms.Label label15;
        /// <summary>
        /// label16 is given width 32 for its longer text, against 15 for every other label.
        /// </summary>
        private System.Windows.Forms.Label label16;

        /// <summary>
        /// Builds the controls and wires all event handlers; the saved text is not loaded here but
        /// waits for the Load event.
        /// </summary>
        public FormSend()
        {
            // This call also subscribes Load and FormClosing. Without it, the 28 boxes stay null
            // and neither the load nor the save ever runs.
            InitializeComponent();
        }
        /// <summary>
        /// Close raises FormClosing, so this button saves the boxes exactly as closing from the
        /// title bar does.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Sends tb1's text as it stands at click time, with no trimming or empty check, so an
        /// empty box is still handed to WrPort; every send in this form passes the constant 1 as
        /// the second argument.
        /// </summary>
        private void bnSend_Click(object sender, EventArgs e)
        {
            // The text is read at the moment of the click, so edits made since Load are sent at
            // once. They reach StrForSendCmd only when the form closes.
            SerPort.WrPort(tb1.Text, 1);
        }

        /// <summary>
        /// Despite its name, this is bn5's handler and sends tb5; the right-column button5 uses
        /// button5_Click_1.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            // bn5 is in row 5 of the left column, at y 148.
            SerPort.WrPort(tb5.Text, 1);
        }

        private void bn2_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb2.Text, 1);
        }

        private void bn3_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb3.Text, 1);
        }

        private void bn4_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb4.Text, 1);
        }

        /// <summary>
        /// bn6 to bn9 are declared and laid out in reverse order, but each handler still sends the
        /// box with its own row number.
        /// </summary>
        private void bn6_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb6.Text, 1);
        }

        private void bn7_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb7.Text, 1);
        }

        private void bn8_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb8.Text, 1);
        }

        private void bn9_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb9.Text, 1);
        }

        private void bn10_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb10.Text, 1);
        }

        private void bn11_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb11.Text, 1);
        }

        private void bn12_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb12.Text, 1);
        }

        private void bn13_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb13.Text, 1);
        }

        private void bn14_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb14.Text, 1);
        }

        /// <summary>
        /// Top of the right column: button15 sends tb21.
        /// </summary>
        private void button15_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb21.Text, 1);
        }

        /// <summary>
        /// Second right row, at y 57: button14 sends tb22, since 36 − 14 = 22.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb22.Text, 1);
        }

        private void button13_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb23.Text, 1);
        }

        private void button12_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb24.Text, 1);
        }

        private void button11_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb25.Text, 1);
        }

        private void button10_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb26.Text, 1);
        }

        private void button9_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb27.Text, 1);
        }

        private void button8_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb28.Text, 1);
        }

        private void button7_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb29.Text, 1);
        }

        private void button6_Click(object sender, EventArgs e)
        {
            // 36 − 6 = 30, so button6, at y 302, sends tb30.
            SerPort.WrPort(tb30.Text, 1);
        }

        /// <summary>
        /// Handler of the right-column button5, sending tb31.
        /// </summary>
        private void button5_Click_1(object sender, EventArgs e)
        {
            SerPort.WrPort(tb31.Text, 1);
        }

        private void button4_Click(object sender, EventArgs e)
        {
            SerPort.WrPort(tb32.Text, 1);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // button3 sends tb33 (36 − 3). It is the lowest right row that still uses WrPort, and
            // label15 at y 400 marks it.
            SerPort.WrPort(tb33.Text, 1);
        }

        /// <summary>
        /// The only handler that calls WrPortWoR rather than WrPort; it serves button1 and tb34 at
        /// the bottom of the right column, beside label16.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // The arguments match every other handler: the box text at click time and the constant
            // 1. Only the method called differs, so any difference in what is written comes from
            // inside SerPort.
            SerPort.WrPortWoR(tb34.Text, 1);
        }

        /// <summary>
        /// Runs once before the form is first shown, after the constructor has created the boxes;
        /// copies each StrForSendCmd member into the box with the same number, where tb01 to tb09
        /// match tb1 to tb9.
        /// </summary>
        private void FormSend_Load(object sender, EventArgs e)
        {
            // Setting Text replaces whatever the box holds. A null member shows as an empty box,
            // and the save then writes an empty string back, so after one open and close that
            // member is no longer null.
            tb1.Text = StrForSendCmd.tb01;
            tb2.Text = StrForSendCmd.tb02;
            tb3.Text = StrForSendCmd.tb03;
            tb4.Text = StrForSendCmd.tb04;
            tb5.Text = StrForSendCmd.tb05;
            tb6.Text = StrForSendCmd.tb06;
            tb7.Text = StrForSendCmd.tb07;
            tb8.Text = StrForSendCmd.tb08;
            tb9.Text = StrForSendCmd.tb09;
            tb10.Text = StrForSendCmd.tb10;
            tb11.Text = StrForSendCmd.tb11;
            tb12.Text = StrForSendCmd.tb12;
            tb13.Text = StrForSendCmd.tb13;
            tb14.Text = StrForSendCmd.tb14;

            // Numbers 15 to 20 are not used; the right column starts at 21, so both the load and
            // the save lists skip from 14 to 21.
            tb21.Text = StrForSendCmd.tb21;
            // The assignments are independent of each other, so their order does not matter. Each
            // line only has to pair the same number on both sides.
            tb22.Text = StrForSendCmd.tb22;
            tb23.Text = StrForSendCmd.tb23;
            tb24.Text = StrForSendCmd.tb24;
            tb25.Text = StrForSendCmd.tb25;
            tb26.Text = StrForSendCmd.tb26;
            tb27.Text = StrForSendCmd.tb27;
            tb28.Text = StrForSendCmd.tb28;
            tb29.Text = StrForSendCmd.tb29;
            tb30.Text = StrForSendCmd.tb30;
            tb31.Text = StrForSendCmd.tb31;
            tb32.Text = StrForSendCmd.tb32;
            tb33.Text = StrForSendCmd.tb33;
            // tb34 is loaded like every other box; nothing in the stored value marks it as the
            // WrPortWoR row.
            tb34.Text = StrForSendCmd.tb34;
        }

        /// <summary>
        /// Writes every box back into StrForSendCmd on any close path, including boxes edited but
        /// never sent; because the members are static, they keep the text after this form instance
        /// is disposed.
        /// </summary>
        private void FormSend_FormClosing(object sender, FormClosingEventArgs e)
        {
            // FormClosing runs while the controls still exist and hold the user's text. The
            // handler never sets e.Cancel, so the close always goes ahead after this save.
            StrForSendCmd.tb01 = tb1.Text;
            StrForSendCmd.tb02 = tb2.Text;
            StrForSendCmd.tb03 = tb3.Text;
            StrForSendCmd.tb04 = tb4.Text;
            StrForSendCmd.tb05 = tb5.Text;
            StrForSendCmd.tb06 = tb6.Text;
            StrForSendCmd.tb07 = tb7.Text;
            StrForSendCmd.tb08 = tb8.Text;
            StrForSendCmd.tb09 = tb9.Text;
            StrForSendCmd.tb10 = tb10.Text;
            StrForSendCmd.tb11 = tb11.Text;
            StrForSendCmd.tb12 = tb12.Text;
            StrForSendCmd.tb13 = tb13.Text;
            StrForSendCmd.tb14 = tb14.Text;

            // Right-column members are keyed by box number, not button number: the row button15
            // sends is saved to StrForSendCmd.tb21.
            StrForSendCmd.tb21 = tb21.Text;
            StrForSendCmd.tb22 = tb22.Text;
            StrForSendCmd.tb23 = tb23.Text;
            StrForSendCmd.tb24 = tb24.Text;
            StrForSendCmd.tb25 = tb25.Text;
            StrForSendCmd.tb26 = tb26.Text;
            StrForSendCmd.tb27 = tb27.Text;
            StrForSendCmd.tb28 = tb28.Text;
            StrForSendCmd.tb29 = tb29.Text;
            StrForSendCmd.tb30 = tb30.Text;
            StrForSendCmd.tb31 = tb31.Text;
            StrForSendCmd.tb32 = tb32.Text;
            StrForSendCmd.tb33 = tb33.Text;
            // If a member is added here, it needs a matching line in FormSend_Load. Otherwise it
            // is saved but never shown again.
            StrForSendCmd.tb34 = tb34.Text;
        }



        /// <summary>
        /// components is released only on an explicit Dispose (disposing true); base.Dispose then
        /// disposes the form and the controls in its Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, as on the finalizer path, managed objects such as
            // components are left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // base.Dispose runs whether disposing is true or false, so the form's own cleanup
            // happens on both paths.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls, places them at fixed pixel positions in a 764 by 516 client area,
        /// and wires each Click plus the form's Load and FormClosing events. It also loads the
        /// window icon from the form's resources. TabIndex makes Tab run down the left column and
        /// then down the right one, with the Close button at 2, right after the first row.
        /// SuspendLayout and ResumeLayout bracket the setup so layout is computed once, at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FormSend));
            this.tb1 = new System.Windows.Forms.TextBox();
            this.bn1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.bn2 = new System.Windows.Forms.Button();
            this.tb2 = new System.Windows.Forms.TextBox();
            this.bn3 = new System.Windows.Forms.Button();
            this.tb3 = new System.Windows.Forms.TextBox();
            this.bn4 = new System.Windows.Forms.Button();
            this.tb4 = new System.Windows.Forms.TextBox();
            this.bn5 = new System.Windows.Forms.Button();
            this.tb5 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.bn9 = new System.Windows.Forms.Button();
            this.tb9 = new System.Windows.Forms.TextBox();
            this.bn8 = new System.Windows.Forms.Button();
            this.tb8 = new System.Windows.Forms.TextBox();
            this.bn7 = new System.Windows.Forms.Button();
            this.tb7 = new System.Windows.Forms.TextBox();
            this.bn6 = new System.Windows.Forms.Button();
            this.tb6 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.bn13 = new System.Windows.Forms.Button();
            this.tb13 = new System.Windows.Forms.TextBox();
            this.bn12 = new System.Windows.Forms.Button();
            this.tb12 = new System.Windows.Forms.TextBox();
            this.bn11 = new System.Windows.Forms.Button();
            this.tb11 = new System.Windows.Forms.TextBox();
            this.bn10 = new System.Windows.Forms.Button();
            this.tb10 = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.bn14 = new System.Windows.Forms.Button();
            this.tb14 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.tb34 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.tb33 = new System.Windows.Forms.TextBox();
            this.button4 = new System.Windows.Forms.Button();
            this.tb32 = new System.Windows.Forms.TextBox();
            this.button5 = new System.Windows.Forms.Button();
            this.tb31 = new System.Windows.Forms.TextBox();
            this.button6 = new System.Windows.Forms.Button();
            this.tb30 = new System.Windows.Forms.TextBox();
            this.button7 = new System.Windows.Forms.Button();
            this.tb29 = new System.Windows.Forms.TextBox();
            this.button8 = new System.Windows.Forms.Button();
            this.tb28 = new System.Windows.Forms.TextBox();
            this.button9 = new System.Windows.Forms.Button();
            this.tb27 = new System.Windows.Forms.TextBox();
            this.button10 = new System.Windows.Forms.Button();
            this.tb26 = new System.Windows.Forms.TextBox();
            this.button11 = new System.Windows.Forms.Button();
            this.tb25 = new System.Windows.Forms.TextBox();
            this.button12 = new System.Windows.Forms.Button();
            this.tb24 = new System.Windows.Forms.TextBox();
            this.button13 = new System.Windows.Forms.Button();
            this.tb23 = new System.Windows.Forms.TextBox();
            this.button14 = new System.Windows.Forms.Button();
            this.tb22 = new System.Windows.Forms.TextBox();
            this.button15 = new System.Windows.Forms.Button();
            this.tb21 = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tb1
            // 
            this.tb1.Location = new System.Drawing.Point(12, 23);
            this.tb1.Name = "tb1";
            this.tb1.Size = new System.Drawing.Size(227, 20);
            this.tb1.TabIndex = 0;
            // 
            // bn1
            // 
            this.bn1.Location = new System.Drawing.Point(285, 23);
            this.bn1.Name = "bn1";
            this.bn1.Size = new System.Drawing.Size(75, 23);
            this.bn1.TabIndex = 1;
            this.bn1.Text = "send";
            this.bn1.UseVisualStyleBackColor = true;
            this.bn1.Click += new System.EventHandler(this.bnSend_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(657, 471);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Close";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // bn2
            // 
            this.bn2.Location = new System.Drawing.Point(285, 56);
            this.bn2.Name = "bn2";
            this.bn2.Size = new System.Drawing.Size(75, 23);
            this.bn2.TabIndex = 4;
            this.bn2.Text = "send";
            this.bn2.UseVisualStyleBackColor = true;
            this.bn2.Click += new System.EventHandler(this.bn2_Click);
            // 
            // tb2
            // 
            this.tb2.Location = new System.Drawing.Point(12, 56);
            this.tb2.Name = "tb2";
            this.tb2.Size = new System.Drawing.Size(227, 20);
            this.tb2.TabIndex = 3;
            // 
            // bn3
            // 
            this.bn3.Location = new System.Drawing.Point(285, 87);
            this.bn3.Name = "bn3";
            this.bn3.Size = new System.Drawing.Size(75, 23);
            this.bn3.TabIndex = 6;
            this.bn3.Text = "send";
            this.bn3.UseVisualStyleBackColor = true;
            this.bn3.Click += new System.EventHandler(this.bn3_Click);
            // 
            // tb3
            // 
            this.tb3.Location = new System.Drawing.Point(12, 87);
            this.tb3.Name = "tb3";
            this.tb3.Size = new System.Drawing.Size(227, 20);
            this.tb3.TabIndex = 5;
            // 
            // bn4
            // 
            this.bn4.Location = new System.Drawing.Point(285, 119);
            this.bn4.Name = "bn4";
            this.bn4.Size = new System.Drawing.Size(75, 23);
            this.bn4.TabIndex = 8;
            this.bn4.Text = "send";
            this.bn4.UseVisualStyleBackColor = true;
            this.bn4.Click += new System.EventHandler(this.bn4_Click);
            // 
            // tb4
            // 
            this.tb4.Location = new System.Drawing.Point(12, 119);
            this.tb4.Name = "tb4";
            this.tb4.Size = new System.Drawing.Size(227, 20);
            this.tb4.TabIndex = 7;
            // 
            // bn5
            // 
            this.bn5.Location = new System.Drawing.Point(285, 148);
            this.bn5.Name = "bn5";
            this.bn5.Size = new System.Drawing.Size(75, 23);
            this.bn5.TabIndex = 10;
            this.bn5.Text = "send";
            this.bn5.UseVisualStyleBackColor = true;
            this.bn5.Click += new System.EventHandler(this.button5_Click);
            // 
            // tb5
            // 
            this.tb5.Location = new System.Drawing.Point(12, 148);
            this.tb5.Name = "tb5";
            this.tb5.Size = new System.Drawing.Size(227, 20);
            this.tb5.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(244, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(15, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "\\r";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(244, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "\\r";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(244, 94);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(15, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "\\r";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(244, 126);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(15, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "\\r";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(244, 153);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(15, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "\\r";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(244, 275);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(15, 13);
            this.label6.TabIndex = 27;
            this.label6.Text = "\\r";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(244, 248);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(15, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "\\r";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(244, 216);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(15, 13);
            this.label8.TabIndex = 25;
            this.label8.Text = "\\r";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(244, 185);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(15, 13);
            this.label9.TabIndex = 24;
            this.label9.Text = "\\r";
            // 
            // bn9
            // 
            this.bn9.Location = new System.Drawing.Point(285, 270);
            this.bn9.Name = "bn9";
            this.bn9.Size = new System.Drawing.Size(75, 23);
            this.bn9.TabIndex = 23;
            this.bn9.Text = "send";
            this.bn9.UseVisualStyleBackColor = true;
            this.bn9.Click += new System.EventHandler(this.bn9_Click);
            // 
            // tb9
            // 
            this.tb9.Location = new System.Drawing.Point(12, 270);
            this.tb9.Name = "tb9";
            this.tb9.Size = new System.Drawing.Size(227, 20);
            this.tb9.TabIndex = 22;
            // 
            // bn8
            // 
            this.bn8.Location = new System.Drawing.Point(285, 241);
            this.bn8.Name = "bn8";
            this.bn8.Size = new System.Drawing.Size(75, 23);
            this.bn8.TabIndex = 21;
            this.bn8.Text = "send";
            this.bn8.UseVisualStyleBackColor = true;
            this.bn8.Click += new System.EventHandler(this.bn8_Click);
            // 
            // tb8
            // 
            this.tb8.Location = new System.Drawing.Point(12, 241);
            this.tb8.Name = "tb8";
            this.tb8.Size = new System.Drawing.Size(227, 20);
            this.tb8.TabIndex = 20;
            // 
            // bn7
            // 
            this.bn7.Location = new System.Drawing.Point(285, 209);
            this.bn7.Name = "bn7";
            this.bn7.Size = new System.Drawing.Size(75, 23);
            this.bn7.TabIndex = 19;
            this.bn7.Text = "send";
            this.bn7.UseVisualStyleBackColor = true;
            this.bn7.Click += new System.EventHandler(this.bn7_Click);
            // 
            // tb7
            // 
            this.tb7.Location = new System.Drawing.Point(12, 209);
            this.tb7.Name = "tb7";
            this.tb7.Size = new System.Drawing.Size(227, 20);
            this.tb7.TabIndex = 18;
            // 
            // bn6
            // 
            this.bn6.Location = new System.Drawing.Point(285, 178);
            this.bn6.Name = "bn6";
            this.bn6.Size = new System.Drawing.Size(75, 23);
            this.bn6.TabIndex = 17;
            this.bn6.Text = "send";
            this.bn6.UseVisualStyleBackColor = true;
            this.bn6.Click += new System.EventHandler(this.bn6_Click);
            // 
            // tb6
            // 
            this.tb6.Location = new System.Drawing.Point(12, 178);
            this.tb6.Name = "tb6";
            this.tb6.Size = new System.Drawing.Size(227, 20);
            this.tb6.TabIndex = 16;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(243, 398);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(15, 13);
            this.label10.TabIndex = 39;
            this.label10.Text = "\\r";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(243, 371);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(15, 13);
            this.label11.TabIndex = 38;
            this.label11.Text = "\\r";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(243, 339);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(15, 13);
            this.label12.TabIndex = 37;
            this.label12.Text = "\\r";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(243, 308);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(15, 13);
            this.label13.TabIndex = 36;
            this.label13.Text = "\\r";
            // 
            // bn13
            // 
            this.bn13.Location = new System.Drawing.Point(284, 393);
            this.bn13.Name = "bn13";
            this.bn13.Size = new System.Drawing.Size(75, 23);
            this.bn13.TabIndex = 35;
            this.bn13.Text = "send";
            this.bn13.UseVisualStyleBackColor = true;
            this.bn13.Click += new System.EventHandler(this.bn13_Click);
            // 
            // tb13
            // 
            this.tb13.Location = new System.Drawing.Point(11, 393);
            this.tb13.Name = "tb13";
            this.tb13.Size = new System.Drawing.Size(227, 20);
            this.tb13.TabIndex = 34;
            // 
            // bn12
            // 
            this.bn12.Location = new System.Drawing.Point(284, 364);
            this.bn12.Name = "bn12";
            this.bn12.Size = new System.Drawing.Size(75, 23);
            this.bn12.TabIndex = 33;
            this.bn12.Text = "send";
            this.bn12.UseVisualStyleBackColor = true;
            this.bn12.Click += new System.EventHandler(this.bn12_Click);
            // 
            // tb12
            // 
            this.tb12.Location = new System.Drawing.Point(11, 364);
            this.tb12.Name = "tb12";
            this.tb12.Size = new System.Drawing.Size(227, 20);
            this.tb12.TabIndex = 32;
            // 
            // bn11
            // 
            this.bn11.Location = new System.Drawing.Point(284, 332);
            this.bn11.Name = "bn11";
            this.bn11.Size = new System.Drawing.Size(75, 23);
            this.bn11.TabIndex = 31;
            this.bn11.Text = "send";
            this.bn11.UseVisualStyleBackColor = true;
            this.bn11.Click += new System.EventHandler(this.bn11_Click);
            // 
            // tb11
            // 
            this.tb11.Location = new System.Drawing.Point(11, 332);
            this.tb11.Name = "tb11";
            this.tb11.Size = new System.Drawing.Size(227, 20);
            this.tb11.TabIndex = 30;
            // 
            // bn10
            // 
            this.bn10.Location = new System.Drawing.Point(284, 301);
            this.bn10.Name = "bn10";
            this.bn10.Size = new System.Drawing.Size(75, 23);
            this.bn10.TabIndex = 29;
            this.bn10.Text = "send";
            this.bn10.UseVisualStyleBackColor = true;
            this.bn10.Click += new System.EventHandler(this.bn10_Click);
            // 
            // tb10
            // 
            this.tb10.Location = new System.Drawing.Point(11, 301);
            this.tb10.Name = "tb10";
            this.tb10.Size = new System.Drawing.Size(227, 20);
            this.tb10.TabIndex = 28;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(243, 426);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(15, 13);
            this.label14.TabIndex = 42;
            this.label14.Text = "\\r";
            // 
            // bn14
            // 
            this.bn14.Location = new System.Drawing.Point(284, 421);
            this.bn14.Name = "bn14";
            this.bn14.Size = new System.Drawing.Size(75, 23);
            this.bn14.TabIndex = 41;
            this.bn14.Text = "send";
            this.bn14.UseVisualStyleBackColor = true;
            this.bn14.Click += new System.EventHandler(this.bn14_Click);
            // 
            // tb14
            // 
            this.tb14.Location = new System.Drawing.Point(11, 421);
            this.tb14.Name = "tb14";
            this.tb14.Size = new System.Drawing.Size(227, 20);
            this.tb14.TabIndex = 40;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(656, 422);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 70;
            this.button1.Text = "send";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tb34
            // 
            this.tb34.Location = new System.Drawing.Point(383, 422);
            this.tb34.Name = "tb34";
            this.tb34.Size = new System.Drawing.Size(227, 20);
            this.tb34.TabIndex = 69;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(656, 394);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 68;
            this.button3.Text = "send";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // tb33
            // 
            this.tb33.Location = new System.Drawing.Point(383, 394);
            this.tb33.Name = "tb33";
            this.tb33.Size = new System.Drawing.Size(227, 20);
            this.tb33.TabIndex = 67;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(656, 365);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 66;
            this.button4.Text = "send";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // tb32
            // 
            this.tb32.Location = new System.Drawing.Point(383, 365);
            this.tb32.Name = "tb32";
            this.tb32.Size = new System.Drawing.Size(227, 20);
            this.tb32.TabIndex = 65;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(656, 333);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(75, 23);
            this.button5.TabIndex = 64;
            this.button5.Text = "send";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click_1);
            // 
            // tb31
            // 
            this.tb31.Location = new System.Drawing.Point(383, 333);
            this.tb31.Name = "tb31";
            this.tb31.Size = new System.Drawing.Size(227, 20);
            this.tb31.TabIndex = 63;
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(656, 302);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(75, 23);
            this.button6.TabIndex = 62;
            this.button6.Text = "send";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // tb30
            // 
            this.tb30.Location = new System.Drawing.Point(383, 302);
            this.tb30.Name = "tb30";
            this.tb30.Size = new System.Drawing.Size(227, 20);
            this.tb30.TabIndex = 61;
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(657, 271);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(75, 23);
            this.button7.TabIndex = 60;
            this.button7.Text = "send";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // tb29
            // 
            this.tb29.Location = new System.Drawing.Point(384, 271);
            this.tb29.Name = "tb29";
            this.tb29.Size = new System.Drawing.Size(227, 20);
            this.tb29.TabIndex = 59;
            // 
            // button8
            // 
            this.button8.Location = new System.Drawing.Point(657, 242);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(75, 23);
            this.button8.TabIndex = 58;
            this.button8.Text = "send";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // tb28
            // 
            this.tb28.Location = new System.Drawing.Point(384, 242);
            this.tb28.Name = "tb28";
            this.tb28.Size = new System.Drawing.Size(227, 20);
            this.tb28.TabIndex = 57;
            // 
            // button9
            // 
            this.button9.Location = new System.Drawing.Point(657, 210);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(75, 23);
            this.button9.TabIndex = 56;
            this.button9.Text = "send";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // tb27
            // 
            this.tb27.Location = new System.Drawing.Point(384, 210);
            this.tb27.Name = "tb27";
            this.tb27.Size = new System.Drawing.Size(227, 20);
            this.tb27.TabIndex = 55;
            // 
            // button10
            // 
            this.button10.Location = new System.Drawing.Point(657, 179);
            this.button10.Name = "button10";
            this.button10.Size = new System.Drawing.Size(75, 23);
            this.button10.TabIndex = 54;
            this.button10.Text = "send";
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            // 
            // tb26
            // 
            this.tb26.Location = new System.Drawing.Point(384, 179);
            this.tb26.Name = "tb26";
            this.tb26.Size = new System.Drawing.Size(227, 20);
            this.tb26.TabIndex = 53;
            // 
            // button11
            // 
            this.button11.Location = new System.Drawing.Point(657, 149);
            this.button11.Name = "button11";
            this.button11.Size = new System.Drawing.Size(75, 23);
            this.button11.TabIndex = 52;
            this.button11.Text = "send";
            this.button11.UseVisualStyleBackColor = true;
            this.button11.Click += new System.EventHandler(this.button11_Click);
            // 
            // tb25
            // 
            this.tb25.Location = new System.Drawing.Point(384, 149);
            this.tb25.Name = "tb25";
            this.tb25.Size = new System.Drawing.Size(227, 20);
            this.tb25.TabIndex = 51;
            // 
            // button12
            // 
            this.button12.Location = new System.Drawing.Point(657, 120);
            this.button12.Name = "button12";
            this.button12.Size = new System.Drawing.Size(75, 23);
            this.button12.TabIndex = 50;
            this.button12.Text = "send";
            this.button12.UseVisualStyleBackColor = true;
            this.button12.Click += new System.EventHandler(this.button12_Click);
            // 
            // tb24
            // 
            this.tb24.Location = new System.Drawing.Point(384, 120);
            this.tb24.Name = "tb24";
            this.tb24.Size = new System.Drawing.Size(227, 20);
            this.tb24.TabIndex = 49;
            // 
            // button13
            // 
            this.button13.Location = new System.Drawing.Point(657, 88);
            this.button13.Name = "button13";
            this.button13.Size = new System.Drawing.Size(75, 23);
            this.button13.TabIndex = 48;
            this.button13.Text = "send";
            this.button13.UseVisualStyleBackColor = true;
            this.button13.Click += new System.EventHandler(this.button13_Click);
            // 
            // tb23
            // 
            this.tb23.Location = new System.Drawing.Point(384, 88);
            this.tb23.Name = "tb23";
            this.tb23.Size = new System.Drawing.Size(227, 20);
            this.tb23.TabIndex = 47;
            // 
            // button14
            // 
            this.button14.Location = new System.Drawing.Point(657, 57);
            this.button14.Name = "button14";
            this.button14.Size = new System.Drawing.Size(75, 23);
            this.button14.TabIndex = 46;
            this.button14.Text = "send";
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new System.EventHandler(this.button14_Click);
            // 
            // tb22
            // 
            this.tb22.Location = new System.Drawing.Point(384, 57);
            this.tb22.Name = "tb22";
            this.tb22.Size = new System.Drawing.Size(227, 20);
            this.tb22.TabIndex = 45;
            // 
            // button15
            // 
            this.button15.Location = new System.Drawing.Point(657, 24);
            this.button15.Name = "button15";
            this.button15.Size = new System.Drawing.Size(75, 23);
            this.button15.TabIndex = 44;
            this.button15.Text = "send";
            this.button15.UseVisualStyleBackColor = true;
            this.button15.Click += new System.EventHandler(this.button15_Click);
            // 
            // tb21
            // 
            this.tb21.Location = new System.Drawing.Point(384, 24);
            this.tb21.Name = "tb21";
            this.tb21.Size = new System.Drawing.Size(227, 20);
            this.tb21.TabIndex = 43;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(616, 400);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(15, 13);
            this.label15.TabIndex = 71;
            this.label15.Text = "\\r";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(616, 426);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(32, 13);
            this.label16.TabIndex = 72;
            this.label16.Text = "wo \\r";
            // 
            // FormSend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(764, 516);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.tb34);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.tb33);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.tb32);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.tb31);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.tb30);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.tb29);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.tb28);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.tb27);
            this.Controls.Add(this.button10);
            this.Controls.Add(this.tb26);
            this.Controls.Add(this.button11);
            this.Controls.Add(this.tb25);
            this.Controls.Add(this.button12);
            this.Controls.Add(this.tb24);
            this.Controls.Add(this.button13);
            this.Controls.Add(this.tb23);
            this.Controls.Add(this.button14);
            this.Controls.Add(this.tb22);
            this.Controls.Add(this.button15);
            this.Controls.Add(this.tb21);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.bn14);
            this.Controls.Add(this.tb14);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.bn13);
            this.Controls.Add(this.tb13);
            this.Controls.Add(this.bn12);
            this.Controls.Add(this.tb12);
            this.Controls.Add(this.bn11);
            this.Controls.Add(this.tb11);
            this.Controls.Add(this.bn10);
            this.Controls.Add(this.tb10);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.bn9);
            this.Controls.Add(this.tb9);
            this.Controls.Add(this.bn8);
            this.Controls.Add(this.tb8);
            this.Controls.Add(this.bn7);
            this.Controls.Add(this.tb7);
            this.Controls.Add(this.bn6);
            this.Controls.Add(this.tb6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bn5);
            this.Controls.Add(this.tb5);
            this.Controls.Add(this.bn4);
            this.Controls.Add(this.tb4);
            this.Controls.Add(this.bn3);
            this.Controls.Add(this.tb3);
            this.Controls.Add(this.bn2);
            this.Controls.Add(this.tb2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.bn1);
            this.Controls.Add(this.tb1);
            // значка $this.Icon в ресурсах нет
            this.Name = "FormSend";
            this.Text = "FormSend";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSend_FormClosing);
            this.Load += new System.EventHandler(this.FormSend_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }



    }
}
