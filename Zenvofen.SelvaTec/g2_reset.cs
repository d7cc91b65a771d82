/*
 * Dialog that collects the panel's current and new access passwords and passes both to
 * Pa3.FillChangePass, but only when each one is eight characters long. Each password box is masked
 * unless its own check box is ticked. On load the window opens at a saved screen position, which
 * is clamped into range first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
	/// <summary>
	/// None of the buttons sets a DialogResult, so a caller learns the outcome only through the Pa3
	/// call that a handler makes before Close.
	/// </summary>
	public class G2_reset : Form
	{

		/// <summary>
		/// True while the constructor sets the starting state, so the check-box handlers ignore
		/// those changes and the masking set there stays in place.
		/// </summary>
		private bool loading;

		private IContainer components;

		private ToolTip toolTip1;

		private Panel panel3;

		private Button btnCancel;

		private TextBox tbPassOld;

		private Label label8;

		private CheckBox checkBox1;

		private Button btnChangePass;

		private TextBox tbPassNew;

		private Label label1;

		private CheckBox checkBox2;

		private Button btnPassRes;

		public G2_reset()
		{
			this.InitializeComponent();
			this.loading = true;
			this.tbPassOld.PasswordChar = '*';
			this.tbPassNew.PasswordChar = '*';
			this.checkBox1.Checked = false;
			this.checkBox2.Checked = false;
			this.tbPassOld.Text = "";
			this.tbPassNew.Text = "";
			this.loading = false;
			// Focus starts on Cancel, which InitializeComponent also makes the AcceptButton, so
			// pressing Enter straight away closes the dialog without passing anything to Pa3.
			this.btnCancel.Select();
		}

		private void btnPassRes_Click(object sender, EventArgs e)
		{
			// A reset needs neither box, so whatever was typed is ignored, an empty string is
			// passed, and the dialog closes without any length check.
			Pa3.FillResetPass("");
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Cancel only closes; neither Pa3 method is called on this path.
			this.Close();
		}

		private void btnChangePass_Click(object sender, EventArgs e)
		{
			// MaxLength caps both boxes at eight characters, so passing both checks means each
			// holds exactly eight. A short entry in either box shows the same warning and keeps
			// the dialog open.
			if (this.tbPassOld.Text.Length < 8)
			{
				MessageBox.Show(Lang.Warn1001[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if (this.tbPassNew.Text.Length < 8)
			{
				MessageBox.Show(Lang.Warn1001[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				Pa3.FillChangePass(this.tbPassOld.Text, this.tbPassNew.Text);
				this.Close();
			}
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (this.loading)
			{
				return;
			}
			if (!this.checkBox1.Checked)
			{
				this.tbPassOld.PasswordChar = '*';
				return;
			}
			// A zero PasswordChar turns masking off, so the old password shows as it is typed.
			this.tbPassOld.PasswordChar = '\0';
		}

		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			if (this.loading)
			{
				return;
			}
			if (!this.checkBox2.Checked)
			{
				this.tbPassNew.PasswordChar = '*';
				return;
			}
			// This mirrors checkBox1 for the new-password box: ticking the box shows the text and
			// unticking it masks each character with '*'.
			this.tbPassNew.PasswordChar = '\0';
		}

		private void G2_reset_Load(object sender, EventArgs e)
		{
			// Point is a struct, so this is a copy, and the clamping below changes only where this
			// window opens, not the stored setting.
			Point g2setLocation = Properties.Settings.Default.G2setLocation;
			// Coordinates outside the accepted ranges fall back to 100 each. A saved point of
			// (-20, 700) opens at (100, 100), while (300, 200) is kept.
			if (g2setLocation.X <= 0 || g2setLocation.X > 1500)
			{
				g2setLocation.X = 100;
			}
			if (g2setLocation.Y <= 0 || g2setLocation.Y > 600)
			{
				g2setLocation.Y = 100;
			}
			this.Location = g2setLocation;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				// The container owns toolTip1, so disposing it here releases the tooltip together
				// with the form.
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both password boxes and their show check boxes sit inside panel3 with the change and
		/// cancel buttons, while the reset button sits below the panel, directly on the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.toolTip1 = new ToolTip(this.components);
			this.checkBox1 = new CheckBox();
			this.checkBox2 = new CheckBox();
			this.btnChangePass = new Button();
			this.panel3 = new Panel();
			this.tbPassNew = new TextBox();
			this.label1 = new Label();
			this.btnCancel = new Button();
			this.tbPassOld = new TextBox();
			this.label8 = new Label();
			this.btnPassRes = new Button();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 100;
			this.toolTip1.IsBalloon = true;
			this.toolTip1.ReshowDelay = 100;
			this.checkBox1.AutoSize = true;
			this.checkBox1.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.checkBox1.Location = new Point(178, 36);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new Size(15, 14);
			this.checkBox1.TabIndex = 16;
			this.toolTip1.SetToolTip(this.checkBox1, "Показать пароль");
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
			this.checkBox2.AutoSize = true;
			this.checkBox2.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.checkBox2.Location = new Point(178, 93);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new Size(15, 14);
			this.checkBox2.TabIndex = 19;
			this.toolTip1.SetToolTip(this.checkBox2, "Показать пароль");
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new EventHandler(this.checkBox2_CheckedChanged);
			this.btnChangePass.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.btnChangePass.Location = new Point(13, 124);
			this.btnChangePass.Name = "btnChangePass";
			this.btnChangePass.Size = new Size(136, 32);
			this.btnChangePass.TabIndex = 3;
			this.btnChangePass.Text = "Изменить пароль";
			this.toolTip1.SetToolTip(this.btnChangePass, "Изменить пароль");
			this.btnChangePass.UseVisualStyleBackColor = true;
			this.btnChangePass.Click += new EventHandler(this.btnChangePass_Click);
			this.panel3.BorderStyle = BorderStyle.FixedSingle;
			this.panel3.Controls.Add(this.btnChangePass);
			this.panel3.Controls.Add(this.tbPassNew);
			this.panel3.Controls.Add(this.label1);
			this.panel3.Controls.Add(this.btnCancel);
			this.panel3.Controls.Add(this.checkBox2);
			this.panel3.Controls.Add(this.tbPassOld);
			this.panel3.Controls.Add(this.label8);
			this.panel3.Controls.Add(this.checkBox1);
			this.panel3.Location = new Point(9, 10);
			this.panel3.Margin = new Padding(2);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(249, 168);
			this.panel3.TabIndex = 15;
			this.tbPassNew.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.tbPassNew.Location = new Point(13, 89);
			this.tbPassNew.MaxLength = 8;
			this.tbPassNew.Name = "tbPassNew";
			this.tbPassNew.Size = new Size(154, 23);
			this.tbPassNew.TabIndex = 2;
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.label1.Location = new Point(10, 69);
			this.label1.Name = "label1";
			this.label1.Size = new Size(106, 17);
			this.label1.TabIndex = 20;
			this.label1.Text = "Новый пароль:";
			this.btnCancel.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.btnCancel.Location = new Point(172, 124);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(68, 32);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Отмена";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.tbPassOld.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.tbPassOld.Location = new Point(13, 31);
			this.tbPassOld.MaxLength = 8;
			this.tbPassOld.Name = "tbPassOld";
			this.tbPassOld.Size = new Size(154, 23);
			this.tbPassOld.TabIndex = 1;
			this.label8.AutoSize = true;
			this.label8.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 204);
			this.label8.Location = new Point(10, 11);
			this.label8.Name = "label8";
			this.label8.Size = new Size(113, 17);
			this.label8.TabIndex = 17;
			this.label8.Text = "Старый пароль:";
			this.btnPassRes.Location = new Point(9, 184);
			this.btnPassRes.Name = "btnPassRes";
			this.btnPassRes.Size = new Size(249, 28);
			this.btnPassRes.TabIndex = 7;
			this.btnPassRes.Text = "Сбросить пароль";
			this.btnPassRes.UseVisualStyleBackColor = true;
			this.btnPassRes.Click += new EventHandler(this.btnPassRes_Click);
			this.AcceptButton = this.btnCancel;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(269, 222);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.btnPassRes);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "G2_reset";
			this.ShowIcon = false;
			this.Text = "Изменение пароля";
			this.Load += new EventHandler(this.G2_reset_Load);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
