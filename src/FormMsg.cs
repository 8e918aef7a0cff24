/*
 * A small message box that works in three modes, chosen by func before it loads. Mode 0 is a
 * notice with only OK. Mode 1 is a yes/no question. Any other value shows no buttons, so it acts
 * as a wait notice that its caller must close. Callers set msgLabel text, then read ret after the
 * form closes; ret is true only when Yes was pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace com.bratanix
{
	public class FormMsg : Form
	{
		private Label label1;
		public Label msgLabel;
		private OpenNETCF.Windows.Forms.GroupBox groupBox1;
		private OpenNETCF.Windows.Forms.Button2 Button21;
		private OpenNETCF.Windows.Forms.Button2 Button22;
		private OpenNETCF.Windows.Forms.Button2 Button20;
		/// <summary>
		/// Read only in Load, so it must be set before the form is shown.
		/// </summary>
		public int func;
		public bool ret;

		public FormMsg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Width = Screen.PrimaryScreen.Bounds.Width;
			this.Height = Screen.PrimaryScreen.Bounds.Height;
			this.label1.BackColor = Color.Blue;
			this.msgLabel.BackColor = Color.White;

			Button21.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			Button22.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMsg));
			this.Button20 = new OpenNETCF.Windows.Forms.Button2();
			this.label1 = new Label();
			this.msgLabel = new Label();
			this.groupBox1 = new OpenNETCF.Windows.Forms.GroupBox();
			this.Button21 = new OpenNETCF.Windows.Forms.Button2();
			this.Button22 = new OpenNETCF.Windows.Forms.Button2();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Button20
			// 
			this.Button20.BackColor = Color.WhiteSmoke;
			this.Button20.BorderStyle = BorderStyle.Fixed3D;
			this.Button20.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.Button20.ForeColor = SystemColors.ControlText;
			this.Button20.ImageIndex = -1;
			this.Button20.ImageList = null;
			this.Button20.Location = new Point(96, 152);
			this.Button20.Name = "Button20";
			this.Button20.Size = new Size(128, 48);
			this.Button20.TabIndex = 3;
			this.Button20.Text = "OK";
			this.Button20.Click += new EventHandler(this.Button20_Click);
			// 
			// label1
			// 
			this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
			this.label1.ForeColor = Color.White;
			this.label1.Location = new Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new Size(256, 20);
			this.label1.Text = "Order PLUS CE";
			// 
			// msgLabel
			// 
			this.msgLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);
			this.msgLabel.Location = new Point(8, 40);
			this.msgLabel.Name = "msgLabel";
			this.msgLabel.Size = new Size(256, 80);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.msgLabel);
			this.groupBox1.Location = new Point(24, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(272, 128);
			// 
			// Button21
			// 
			this.Button21.BackColor = Color.WhiteSmoke;
			this.Button21.BorderStyle = BorderStyle.Fixed3D;
			this.Button21.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.Button21.ForeColor = SystemColors.ControlText;
			this.Button21.Image = (System.Drawing.Image)resources.GetObject("Button21.Image");
			this.Button21.ImageIndex = -1;
			this.Button21.ImageList = null;
			this.Button21.Location = new Point(48, 208);
			this.Button21.Name = "Button21";
			this.Button21.Size = new Size(104, 48);
			this.Button21.TabIndex = 1;
			this.Button21.Text = "Ναι";
			this.Button21.Click += new EventHandler(this.Button21_Click);
			// 
			// Button22
			// 
			this.Button22.BackColor = Color.WhiteSmoke;
			this.Button22.BorderStyle = BorderStyle.Fixed3D;
			this.Button22.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.Button22.ForeColor = SystemColors.ControlText;
			this.Button22.Image = (System.Drawing.Image)resources.GetObject("Button22.Image");
			this.Button22.ImageIndex = -1;
			this.Button22.ImageList = null;
			this.Button22.Location = new Point(168, 208);
			this.Button22.Name = "Button22";
			this.Button22.Size = new Size(104, 48);
			this.Button22.TabIndex = 0;
			this.Button22.Text = "Οχι";
			this.Button22.Click += new EventHandler(this.Button22_Click);
			// 
			// FormMsg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new Size(314, 303);
			this.ControlBox = false;
			this.Controls.Add(this.Button22);
			this.Controls.Add(this.Button21);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.Button20);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormMsg";
			this.Text = "ORDER Plus CE2";
			this.Load += new EventHandler(this.FormMsg_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		private void Button20_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Load clears ret each time, so reopening the form does not keep an earlier Yes.
		/// </summary>
		private void FormMsg_Load(object sender, EventArgs e)
		{
			this.ret = false;
			if (this.func == 0)
			{
				this.Button21.Visible = false;
				this.Button22.Visible = false;
			}
			else
				if (this.func == 1)
			{
				// The yes/no buttons move up to the row of the hidden OK button.
				this.Button20.Visible = false;
				this.Button21.Top = this.Button20.Top;
				this.Button22.Top = this.Button20.Top;
			}
			else
			{
				// No button is left, so only code can close the form.
				this.Button20.Visible = false;
				this.Button21.Visible = false;
				this.Button22.Visible = false;
			}
		}

		/// <summary>
		/// Yes is the only path that sets ret to true; OK and No close the form with ret still
		/// false.
		/// </summary>
		private void Button21_Click(object sender, EventArgs e)
		{
			this.ret = true;
			this.Close();
		}

		private void Button22_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
