/*
 * Edits the connection and rotation settings held in Master and saves only the values the user
 * changed. The constructor copies the current Master values into the controls. OK checks the
 * rotation, then compares each field with Master to build the list of ini keys to rewrite. It then
 * assigns all six values to Master and passes the list to SaveIniFile. Cancel touches neither
 * Master nor the file.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace com.bratanix
{
	/// <summary>
	/// Preferences: the settings of the ini file. OK applies them and saves the changed ones,
	/// Cancel leaves everything as it was.
	/// </summary>
	public class FormSetup : Form
	{
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		public TextBox textBoxHost;
		public TextBox textBoxUsr;
		public TextBox textBoxPwd;
		public TextBox textBoxRot;
		public CheckBox checkBoxRecov;
		public CheckBox checkBoxLocal;
		private OpenNETCF.Windows.Forms.Button2 buttonOK;
		private OpenNETCF.Windows.Forms.Button2 buttonCancel;

		public FormSetup()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			textBoxHost.Text = Master.hostIP;
			textBoxUsr.Text = Master.syncUsr;
			textBoxPwd.Text = Master.syncPwd;
			textBoxRot.Text = Master.initialRotation.ToString();
			checkBoxRecov.Checked = Master.recoverRotation;
			checkBoxLocal.Checked = Master.localOrdersOnly;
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
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.textBoxHost = new TextBox();
			this.textBoxUsr = new TextBox();
			this.textBoxPwd = new TextBox();
			this.textBoxRot = new TextBox();
			this.checkBoxRecov = new CheckBox();
			this.checkBoxLocal = new CheckBox();
			this.buttonOK = new OpenNETCF.Windows.Forms.Button2();
			this.buttonCancel = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label1.Location = new Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new Size(120, 20);
			this.label1.Text = "Server (host IP)";
			// 
			// textBoxHost
			// 
			this.textBoxHost.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.textBoxHost.Location = new Point(136, 8);
			this.textBoxHost.Name = "textBoxHost";
			this.textBoxHost.Size = new Size(168, 23);
			this.textBoxHost.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label2.Location = new Point(8, 38);
			this.label2.Name = "label2";
			this.label2.Size = new Size(120, 20);
			this.label2.Text = "Sync user";
			// 
			// textBoxUsr
			// 
			this.textBoxUsr.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.textBoxUsr.Location = new Point(136, 36);
			this.textBoxUsr.Name = "textBoxUsr";
			this.textBoxUsr.Size = new Size(168, 23);
			this.textBoxUsr.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label3.Location = new Point(8, 66);
			this.label3.Name = "label3";
			this.label3.Size = new Size(120, 20);
			this.label3.Text = "Sync password";
			// 
			// textBoxPwd
			// 
			this.textBoxPwd.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.textBoxPwd.Location = new Point(136, 64);
			this.textBoxPwd.Name = "textBoxPwd";
			this.textBoxPwd.PasswordChar = '*';
			this.textBoxPwd.Size = new Size(168, 23);
			this.textBoxPwd.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label4.Location = new Point(8, 94);
			this.label4.Name = "label4";
			this.label4.Size = new Size(120, 20);
			this.label4.Text = "Initial rotation";
			// 
			// textBoxRot
			// 
			this.textBoxRot.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.textBoxRot.Location = new Point(136, 92);
			this.textBoxRot.Name = "textBoxRot";
			this.textBoxRot.Size = new Size(56, 23);
			this.textBoxRot.TabIndex = 3;
			// 
			// checkBoxRecov
			// 
			this.checkBoxRecov.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.checkBoxRecov.Location = new Point(8, 120);
			this.checkBoxRecov.Name = "checkBoxRecov";
			this.checkBoxRecov.Size = new Size(296, 22);
			this.checkBoxRecov.TabIndex = 4;
			this.checkBoxRecov.Text = "Restore rotation at exit";
			// 
			// checkBoxLocal
			// 
			this.checkBoxLocal.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.checkBoxLocal.Location = new Point(8, 144);
			this.checkBoxLocal.Name = "checkBoxLocal";
			this.checkBoxLocal.Size = new Size(296, 22);
			this.checkBoxLocal.TabIndex = 5;
			this.checkBoxLocal.Text = "Local orders only";
			// 
			// buttonOK
			// 
			this.buttonOK.BackColor = Color.WhiteSmoke;
			this.buttonOK.BorderStyle = BorderStyle.Fixed3D;
			this.buttonOK.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.buttonOK.ForeColor = SystemColors.ControlText;
			this.buttonOK.ImageIndex = -1;
			this.buttonOK.ImageList = null;
			this.buttonOK.Location = new Point(40, 172);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(112, 40);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = Color.WhiteSmoke;
			this.buttonCancel.BorderStyle = BorderStyle.Fixed3D;
			this.buttonCancel.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.buttonCancel.ForeColor = SystemColors.ControlText;
			this.buttonCancel.ImageIndex = -1;
			this.buttonCancel.ImageList = null;
			this.buttonCancel.Location = new Point(168, 172);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(112, 40);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// FormSetup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxHost);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxUsr);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxPwd);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxRot);
			this.Controls.Add(this.checkBoxRecov);
			this.Controls.Add(this.checkBoxLocal);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSetup";
			this.Text = "Preferences";
			this.Activated += new EventHandler(this.FormSetup_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Applies the settings to Master and writes the changed ones to the ini file, in the
		/// formats ReadIniFile reads: INITROT a number, RECOVROT and LOCALORDONLY 0 or 1.
		/// A rotation that is not a number keeps the form open.
		/// </summary>
		public void buttonOK_Click(object sender, EventArgs e)
		{
			int rot;
			try
			{
				// The text is trimmed first, so surrounding spaces are accepted; empty,
				// non-numeric or overflowing input all land in the catch, and nothing is applied.
				rot = int.Parse(textBoxRot.Text.Trim());
			}
			catch
			{
				Master.ShowMessage("Initial rotation must be a number!");
				return;
			}
			string host = textBoxHost.Text.Trim();
			string usr = textBoxUsr.Text.Trim();
			string pwd = textBoxPwd.Text.Trim();
			// Keyed by ini name; each key is added at most once here, so the SortedList never sees
			// a duplicate.
			SortedList sl = new SortedList();
			// These comparisons must run before Master is assigned below; in the other order every
			// field would look unchanged and nothing would be saved. For example, if only the
			// rotation changed from 0 to 90, the list holds one entry, INITROT=90.
			if (host != Master.hostIP) sl.Add("HOSTIP", host);
			if (usr != Master.syncUsr) sl.Add("SYNCUSR", usr);
			if (pwd != Master.syncPwd) sl.Add("SYNCPWD", pwd);
			if (rot != Master.initialRotation) sl.Add("INITROT", rot.ToString());
			if (checkBoxRecov.Checked != Master.recoverRotation)
				sl.Add("RECOVROT", checkBoxRecov.Checked ? "1" : "0");
			if (checkBoxLocal.Checked != Master.localOrdersOnly)
				sl.Add("LOCALORDONLY", checkBoxLocal.Checked ? "1" : "0");
			Master.hostIP = host;
			Master.syncUsr = usr;
			Master.syncPwd = pwd;
			Master.initialRotation = rot;
			Master.recoverRotation = checkBoxRecov.Checked;
			Master.localOrdersOnly = checkBoxLocal.Checked;
			// When nothing changed, the ini file is not written, although Master is still assigned
			// the same values.
			if (sl.Count > 0)
			{
				Master.SaveIniFile(sl);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		public void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void FormSetup_Activated(object sender, EventArgs e)
		{
			Master.currentForm = this;
		}
	}
}
