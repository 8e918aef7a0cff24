/*
 * Shows one order line from rxo as a full-screen dialog and reports through ret what the caller
 * should do next. The caller sets rxo before showing the form. Load reads STATEX, ICODE, ISUBCODE,
 * QUANTITY, PRICE, DISC and COMMENTS from it, and OK reads LOCALID, ORDLINE and SUBID to find the
 * same row in order_line_ex. Only OK writes to the database; the price and cancel buttons just set
 * ret and close, and the caller acts on the value.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace com.bratanix
{
	/// <summary>
	/// One order line: item, quantity, price, discount, state and its kitchen note. ret tells the
	/// caller what was done: 0 nothing, 1 note saved, 2 open the price editor.
	/// </summary>
	public class FormInfo : System.Windows.Forms.Form
	{
		/// <summary>
		/// Must be set before the form loads; a row without any of the columns read here makes Load
		/// or OK throw.
		/// </summary>
		public DataRow rxo;
		public int ret;
		public Label labelName;
		public Label labelInfo;
		private Label label1;
		public TextBox textBoxComments;
		private OpenNETCF.Windows.Forms.Button2 buttonOK;
		private OpenNETCF.Windows.Forms.Button2 buttonPrice;
		private OpenNETCF.Windows.Forms.Button2 buttonCancel;

		public FormInfo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The form is sized to the whole screen rather than the 320 by 240 designer client
			// size, and with no border it covers the display.
			this.Width = Screen.PrimaryScreen.Bounds.Width;
			this.Height = Screen.PrimaryScreen.Bounds.Height;
			ret = 0;
			// The button stays disabled unless Master allows price changes, so ret 2 can only come
			// back when that flag is set.
			buttonPrice.Enabled = Master.canChangePrice;
			// In hotel mode the price editor edits the line discount.
			if (Master.isFiloxenia)
			{
				buttonPrice.Text = "Εκπτωση";
			}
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
			this.labelName = new System.Windows.Forms.Label();
			this.labelInfo = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxComments = new System.Windows.Forms.TextBox();
			this.buttonOK = new OpenNETCF.Windows.Forms.Button2();
			this.buttonPrice = new OpenNETCF.Windows.Forms.Button2();
			this.buttonCancel = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.labelName.ForeColor = System.Drawing.Color.DarkBlue;
			this.labelName.Location = new System.Drawing.Point(4, 2);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(312, 40);
			// 
			// labelInfo
			// 
			this.labelInfo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.labelInfo.Location = new System.Drawing.Point(4, 44);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(312, 70);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(4, 116);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 18);
			this.label1.Text = "Σχόλια κουζίνας";
			// 
			// textBoxComments
			// 
			this.textBoxComments.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.textBoxComments.Location = new System.Drawing.Point(4, 136);
			this.textBoxComments.MaxLength = 255;
			this.textBoxComments.Multiline = true;
			this.textBoxComments.Name = "textBoxComments";
			this.textBoxComments.Size = new System.Drawing.Size(312, 52);
			this.textBoxComments.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonOK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonOK.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.buttonOK.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonOK.ImageIndex = -1;
			this.buttonOK.ImageList = null;
			this.buttonOK.Location = new System.Drawing.Point(0, 192);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(104, 48);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonPrice
			// 
			this.buttonPrice.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonPrice.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonPrice.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.buttonPrice.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonPrice.ImageIndex = -1;
			this.buttonPrice.ImageList = null;
			this.buttonPrice.Location = new System.Drawing.Point(108, 192);
			this.buttonPrice.Name = "buttonPrice";
			this.buttonPrice.Size = new System.Drawing.Size(104, 48);
			this.buttonPrice.TabIndex = 2;
			this.buttonPrice.Text = "Τιμή";
			this.buttonPrice.Click += new System.EventHandler(this.buttonPrice_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonCancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonCancel.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.buttonCancel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonCancel.ImageIndex = -1;
			this.buttonCancel.ImageList = null;
			this.buttonCancel.Location = new System.Drawing.Point(216, 192);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(104, 48);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Ακυρο";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// FormInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxComments);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonPrice);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FormInfo";
			this.Text = "ORDER Plus CE2";
			this.Load += new System.EventHandler(this.FormInfo_Load);
			this.Activated += new System.EventHandler(this.FormInfo_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows rxo. Only a line not yet sent (STATEX 0) has a note that can be edited.
		/// </summary>
		public void FormInfo_Load(object sender, EventArgs e)
		{
			int statex = Convert.ToInt32(rxo["STATEX"]);
			string state;
			// STATEX 0 and 1 have their own labels; any other value, including negative ones, is
			// shown as receipt issued.
			switch (statex)
			{
				case 0: state = "Μη εκτελεσμένο"; break;
				case 1: state = "Εκτελέσθηκε"; break;
				default: state = "Εκδόθηκε απόδειξη"; break;
			}
			labelName.Text = Master.getItemName(rxo["ICODE"].ToString(), rxo["ISUBCODE"].ToString());
			labelInfo.Text = String.Format(
				"Ποσότητα: {0}\r\nΤιμή: {1:F2}\r\nΕκπτωση %: {2}\r\nΚατάσταση: {3}",
				Convert.ToDouble(rxo["QUANTITY"]), Convert.ToDouble(rxo["PRICE"]),
				Convert.ToDouble(rxo["DISC"]), state);
			textBoxComments.Text = rxo["COMMENTS"].ToString();
			// Every state other than 0 makes the note read-only, matching the check in
			// buttonOK_Click.
			textBoxComments.ReadOnly = (statex != 0);
		}

		/// <summary>
		/// Saves the note of an unsent line (ret 1); for a sent line it only closes.
		/// </summary>
		public void buttonOK_Click(object sender, EventArgs e)
		{
			// STATEX is checked again from the row rather than from ReadOnly, so a sent line never
			// reaches the UPDATE.
			if (Convert.ToInt32(rxo["STATEX"]) == 0)
			{
				Master.connect();
				SqlCeCommand cmd = Master.createCommand();
				if (cmd != null)
				{
					cmd.CommandText =
						"UPDATE order_line_ex SET COMMENTS=@p1 WHERE LOCALID=@p2 AND ORDLINE=@p3 AND SUBID=@p4";
					cmd.Parameters.Add(new SqlCeParameter("@p1", textBoxComments.Text));
					cmd.Parameters.Add(new SqlCeParameter("@p2", rxo["LOCALID"]));
					cmd.Parameters.Add(new SqlCeParameter("@p3", rxo["ORDLINE"]));
					cmd.Parameters.Add(new SqlCeParameter("@p4", rxo["SUBID"]));
					// A negative result, or a null command, leaves ret at 0 while the form still
					// closes, so the caller sees no change.
					if (Master.executeNonQuery(cmd) >= 0)
					{
						ret = 1;
					}
				}
			}
			this.Close();
		}

		public void buttonPrice_Click(object sender, EventArgs e)
		{
			ret = 2;
			this.Close();
		}

		public void buttonCancel_Click(object sender, EventArgs e)
		{
			ret = 0;
			this.Close();
		}

		private void FormInfo_Activated(object sender, EventArgs e)
		{
			// Records this form as Master's current form each time it gains focus.
			Master.currentForm = this;
		}
	}
}
