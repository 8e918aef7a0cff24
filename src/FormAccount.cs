/*
 * Lets the user pick one entry from a list: an open account for a room, a price list, or a payment
 * method. The caller sets level to choose the mode before the form loads. Load then fills or
 * preselects the list for that mode. OK writes the chosen value into Master and sets ok to true;
 * Cancel closes the form without changing anything. Account rows come from a remote HTTP query and
 * stay in ds1. Price lists and payment methods are read from the local SQL CE menurep table.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace com.bratanix
{
	public class FormAccount : Form
	{
		private OpenNETCF.Windows.Forms.Button2 Button20;
		private OpenNETCF.Windows.Forms.Button2 Button2Dn;
		private OpenNETCF.Windows.Forms.Button2 Button2Up;
		private OpenNETCF.Windows.Forms.Button2 Button2Can;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ImageList imageList1;
		public ListView listView1;
		private Label label1;
		private DataSet ds1;
		/// <summary>
		/// Mode: 0 is account, 1 is price list, 2 is payment method. It is set only through the
		/// level property, which also relabels the header and columns.
		/// </summary>
		int _level;
		/// <summary>
		/// Stays false unless OK is pressed with a row selected, so the caller can tell a pick from
		/// a cancel after the form closes.
		/// </summary>
		public bool ok;


		public FormAccount()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Sizes the form to the whole screen, not the designer's 320x240.
			Width = Screen.PrimaryScreen.Bounds.Width;
			Height = Screen.PrimaryScreen.Bounds.Height;
			ds1 = null;
			_level = 0;
			this.ok = false;
			Font F_TAHOMA12 = null;
			// Tries Tahoma 12 and then a generic sans-serif 12 for the list. If both throw, the
			// list keeps the font set by InitializeComponent.
			try
			{
				F_TAHOMA12 = new Font("Tahoma", 12F, FontStyle.Regular);
			}
			catch
			{
				try
				{
					F_TAHOMA12 = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Regular);
				}
				catch
				{
				}
			}
			if (F_TAHOMA12 != null)
			{
				this.listView1.Font = F_TAHOMA12;
			}

			// In training mode the cancel button is shown in yellow.
			if (Master.training)
				this.Button2Can.BackColor = Color.Yellow;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAccount));
			this.Button20 = new OpenNETCF.Windows.Forms.Button2();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.Button2Dn = new OpenNETCF.Windows.Forms.Button2();
			this.Button2Up = new OpenNETCF.Windows.Forms.Button2();
			this.Button2Can = new OpenNETCF.Windows.Forms.Button2();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.label1 = new Label();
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
			this.Button20.Location = new Point(0, 192);
			this.Button20.Name = "Button20";
			this.Button20.Size = new Size(256, 48);
			this.Button20.TabIndex = 5;
			this.Button20.Text = "OK";
			this.Button20.Click += new EventHandler(this.Button20_Click);
			// 
			// listView1
			// 
			this.listView1.Columns.Add(columnHeader1);
			this.listView1.Columns.Add(columnHeader2);
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new Point(0, 32);
			this.listView1.Name = "listView1";
			this.listView1.Size = new Size(256, 160);
			this.listView1.TabIndex = 4;
			this.listView1.View = View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Ονοματεπώνυμο";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Συμφωνία";
			this.columnHeader2.Width = 105;
			// 
			// Button2Dn
			// 
			this.Button2Dn.BackColor = Color.WhiteSmoke;
			this.Button2Dn.BorderStyle = BorderStyle.Fixed3D;
			this.Button2Dn.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			this.Button2Dn.ForeColor = SystemColors.ControlText;
			this.Button2Dn.Image = (System.Drawing.Image)resources.GetObject("Button2Dn.Image");
			this.Button2Dn.ImageIndex = -1;
			this.Button2Dn.ImageList = null;
			this.Button2Dn.Location = new Point(256, 144);
			this.Button2Dn.Name = "Button2Dn";
			this.Button2Dn.Size = new Size(64, 48);
			this.Button2Dn.TabIndex = 2;
			this.Button2Dn.Click += new EventHandler(this.Button2Dn_Click);
			// 
			// Button2Up
			// 
			this.Button2Up.BackColor = Color.WhiteSmoke;
			this.Button2Up.BorderStyle = BorderStyle.Fixed3D;
			this.Button2Up.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			this.Button2Up.ForeColor = SystemColors.ControlText;
			this.Button2Up.Image = (System.Drawing.Image)resources.GetObject("Button2Up.Image");
			this.Button2Up.ImageIndex = -1;
			this.Button2Up.ImageList = null;
			this.Button2Up.Location = new Point(256, 48);
			this.Button2Up.Name = "Button2Up";
			this.Button2Up.Size = new Size(64, 48);
			this.Button2Up.TabIndex = 3;
			this.Button2Up.Click += new EventHandler(this.Button2Up_Click);
			// 
			// Button2Can
			// 
			this.Button2Can.BackColor = Color.FromArgb(((System.Byte)(16)), ((System.Byte)(82)), ((System.Byte)(181)));
			this.Button2Can.BorderStyle = BorderStyle.Fixed3D;
			this.Button2Can.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.Button2Can.ForeColor = Color.Black;
			this.Button2Can.Image = (System.Drawing.Image)resources.GetObject("Button2Can.Image");
			this.Button2Can.ImageIndex = -1;
			this.Button2Can.ImageList = null;
			this.Button2Can.Location = new Point(256, 192);
			this.Button2Can.Name = "Button2Can";
			this.Button2Can.Size = new Size(64, 48);
			this.Button2Can.TabIndex = 1;
			this.Button2Can.Click += new EventHandler(this.Button2Can_Click);
			// 
			// imageList1
			// 
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add((System.Drawing.Image)resources.GetObject("resource"));
			this.imageList1.Images.Add((System.Drawing.Image)resources.GetObject("resource1"));
			this.imageList1.Images.Add((System.Drawing.Image)resources.GetObject("resource2"));
			this.imageList1.Images.Add((System.Drawing.Image)resources.GetObject("resource3"));
			// 
			// label1
			// 
			this.label1.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Regular);
			this.label1.ForeColor = Color.DarkBlue;
			this.label1.Location = new Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(312, 24);
			this.label1.Text = "Επιλογή λογαριασμού";
			// 
			// FormAccount
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new Size(320, 240);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Button2Can);
			this.Controls.Add(this.Button2Dn);
			this.Controls.Add(this.Button2Up);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.Button20);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAccount";
			this.Text = "ORDER Plus CE2";
			this.Load += new EventHandler(this.FormAccount_Load);
			this.Activated += new EventHandler(this.FormAccount_Activated);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Moves the selection up one row, stopping at row 0. With nothing selected it jumps to the
		/// last row; for example, with 5 rows it picks index 4.
		/// </summary>
		private void Button2Up_Click(object sender, EventArgs e)
		{
			int p, items;
			items = this.listView1.Items.Count;
			if (items == 0)
			{
				return;
			}
			ListView.SelectedIndexCollection selIndex = this.listView1.SelectedIndices;
			if (selIndex.Count == 0)
			{
				p = items - 1;
			}
			else
			{
				p = selIndex[0] - 1;
			}
			if (p < 0) p = 0;
			this.listView1.Focus();
			this.listView1.EnsureVisible(p);
			this.listView1.Items[p].Selected = true;
		}

		/// <summary>
		/// Moves the selection down one row, stopping at the last row. With 5 rows and index 4
		/// selected, p becomes 5 and is clamped back to 4. With nothing selected it starts at row
		/// 0.
		/// </summary>
		private void Button2Dn_Click(object sender, EventArgs e)
		{
			int p, items;
			items = this.listView1.Items.Count;
			if (items == 0)
			{
				return;
			}
			ListView.SelectedIndexCollection selIndex = this.listView1.SelectedIndices;
			if (selIndex.Count == 0)
			{
				p = 0;
			}
			else
			{
				p = selIndex[0] + 1;
			}
			if (p >= items) p = items - 1;
			this.listView1.Focus();
			this.listView1.EnsureVisible(p);
			this.listView1.Items[p].Selected = true;
		}


		private void Button2Can_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only the first selected index is used. The value it yields depends on the mode, and the
		/// form closes only after a value is stored.
		/// </summary>
		private void Button20_Click(object sender, EventArgs e)
		{
			ListView.SelectedIndexCollection selIndex = this.listView1.SelectedIndices;
			if (selIndex.Count == 0)
			{
				Master.ShowMessage("Πρέπει να επιλέξετε μιά εγγραφή!");
				return;
			}

			int p = selIndex[0];
			switch (this.level)
			{
				// List rows are added in the same order as ds1 rows, so the list index p also
				// indexes the DataTable.
				case 0:
					Master.account = (string)ds1.Tables[0].Rows[p]["ACCOUNT"];
					break;
				// The first column holds the MENUID text. If it does not parse, the value becomes
				// 0.
				case 1:
					try
					{
						Master.priceListEx = Convert.ToInt32(this.listView1.Items[p].SubItems[0].Text);
					}
					catch
					{
						Master.priceListEx = 0;
					}
					break;
				case 2:
					try
					{
						Master.payMethod = Convert.ToInt32(this.listView1.Items[p].SubItems[0].Text);
					}
					catch
					{
						Master.payMethod = 0;
					}
					break;
			}
			// Levels outside 0 to 2 store nothing but still report ok.
			this.ok = true;
			this.Close();
		}

		/// <summary>
		/// Resets ok on every load so a reused form does not keep an earlier result.
		/// </summary>
		private void FormAccount_Load(object sender, EventArgs e)
		{
			this.ok = false;
			switch (this.level)
			{
				case 0:
					this.listView1.Items.Clear();
					refresh_account();
					break;
				// Nothing here fills the list. The caller must fill it first with the public
				// refresh_pricelist; this step only reselects the current price list.
				case 1:
					pricelist_preselect();
					break;
				case 2:
					this.listView1.Items.Clear();
					refresh_payMethod();
					break;
			}
		}

		/// <summary>
		/// Sends the query text and the agent and room parameters to the host's ishop_xml.php
		/// endpoint, and keeps the result in ds1. It returns false after showing a message if there
		/// is no DataSet, no table, no rows, or fewer than 6 columns. Only when all these checks
		/// pass is the list filled.
		/// </summary>
		private bool refresh_account()
		{
			string q = "SELECT ACCOUNT, FULLNAME, DEAL, DEALBR, DEALME, DEALDI FROM ishop_filo_room WHERE AGENTID=? AND ROOMNR=?";
			string url = "http://" + Master.hostIP + "/ishop/ishop_xml.php";

			NameValueCollection nvc = new NameValueCollection();
			nvc.Add("RESELID", Master.syncUsr);
			nvc.Add("REPASS", Master.syncPwd);
			nvc.Add("QUERY", q);
			nvc.Add("PARAM1", Master.agentId.ToString());
			nvc.Add("PARAM2", Master.room);

			// With func 2, FormMsg hides all its buttons. It is shown without blocking as a wait
			// notice while Execute runs, then closed here.
			FormMsg fm = new FormMsg();
			iFormSend sendIt = new iFormSend(url, nvc);
			fm.msgLabel.Text = "Γίνεται επικοινωνία με την βάση.\r\nΠαρακαλώ περιμένετε...";
			fm.func = 2;
			fm.Show();
			fm.Refresh();
			ds1 = sendIt.Execute();
			fm.Close();
			fm.Dispose();
			if (ds1 == null)
			{
				Master.ShowMessage(sendIt.message);
				return false;
			}
			if (ds1.Tables.Count == 0)
			{
				Master.ShowMessage("Error: no data returned!");
				return false;
			}
			if (ds1.Tables[0].Rows.Count == 0)
			{
				Master.ShowMessage("Λάθος αριθμός δωματίου ή δεν υπάρχει ανοιχτός λογαριασμός!");
				return false;
			}
			object[] fields = ds1.Tables[0].Rows[0].ItemArray;
			if (fields.Length < 6)
			{
				Master.ShowMessage("Error: not enough fields in data record!");
				return false;
			}
			this.refresh_listview_acc();
			return true;
		}


		/// <summary>
		/// Adds fixed rows first, then the payment methods stored in the local table. The row that
		/// matches Master.payMethod is selected.
		/// </summary>
		private void refresh_payMethod()
		{
			string[] C = new string[2];

			// The "-1" row is offered only when an account has already been chosen.
			if (Master.account != string.Empty)
			{
				C[0] = "-1";
				C[1] = "Χρεωστικό";
				listView1.Items.Add(new ListViewItem(C));
			}

			C[0] = "0";
			C[1] = "ΜΕΤΡΗΤΟΙΣ";
			listView1.Items.Add(new ListViewItem(C));

			// If no command can be created, only the fixed rows appear.
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;

			// ασφαλείας διάφορος του μηδενός
			cmd.CommandText = "SELECT MENUID, MENUDES FROM menurep WHERE MENUTYPE=9 AND MENUID>0 ORDER BY MENUID";
			// The query asks for MENUID>0, so the fixed "0" row added above is never repeated from
			// the table.
			SqlCeDataReader dr = null;
			try
			{
				ListViewItem L;
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					C[0] = dr["MENUID"].ToString();
					C[1] = (string)dr["MENUDES"];
					L = new ListViewItem(C);
					if ((int)dr["MENUID"] == Master.payMethod) L.Selected = true;
					listView1.Items.Add(L);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if (dr != null) dr.Close();
			}
		}


		/// <summary>
		/// Appends every type-3 menurep row without clearing the list first, and selects the one
		/// equal to Master.priceListEx. Level 1 needs this to be called before the form is shown.
		/// </summary>
		public void refresh_pricelist()
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;

			ListViewItem L;
			string[] C = new string[2];

			cmd.CommandText = "SELECT MENUID, MENUDES FROM menurep WHERE MENUTYPE=3 ORDER BY MENUID";
			SqlCeDataReader dr = null;
			try
			{
				dr = cmd.ExecuteReader();
				while (dr.Read())
				{
					C[0] = dr["MENUID"].ToString();
					C[1] = (string)dr["MENUDES"];
					L = new ListViewItem(C);
					if ((int)dr["MENUID"] == Master.priceListEx) L.Selected = true;
					listView1.Items.Add(L);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if (dr != null) dr.Close();
			}
		}
		

		/// <summary>
		/// Selects the first row whose first column equals Master.priceListEx. A row whose first
		/// column is not numeric makes Convert.ToInt32 throw.
		/// </summary>
		private void pricelist_preselect()
		{
			int i, j;

			j = this.listView1.Items.Count;
			for (i = 0; i < j; i++)
			{
				if (Master.priceListEx == Convert.ToInt32(this.listView1.Items[i].SubItems[0].Text))
				{
					this.listView1.Items[i].Selected = true;
					break;
				}
			}
		}


		/// <summary>
		/// Builds one list row per ds1 row, showing the full name and the deal fields. The row
		/// whose ACCOUNT equals Master.account is preselected. Any exception silently ends the
		/// loop, keeping the rows added so far.
		/// </summary>
		private void refresh_listview_acc()
		{
			int i;

			int rc = ds1.Tables[0].Rows.Count;

			string[] C = new string[2];
			try
			{
				for (i = 0; i < rc; i++)
				{
					C[0] = ds1.Tables[0].Rows[i]["FULLNAME"].ToString();
					// Joins the four deal fields with slashes. For example, 10, 5, 0 and 0 give
					// "10/5/0/0".
					C[1] = ds1.Tables[0].Rows[i]["DEAL"] + "/" +
						ds1.Tables[0].Rows[i]["DEALBR"] + "/" + ds1.Tables[0].Rows[i]["DEALME"] +
						"/" + ds1.Tables[0].Rows[i]["DEALDI"];

					ListViewItem L = new ListViewItem(C);
					if (ds1.Tables[0].Rows[i]["ACCOUNT"].ToString() == Master.account)
						L.Selected = true;
					listView1.Items.Add(L);
				}
			}
			catch
			{
			}

		}

		/// <summary>
		/// Setting a value from 0 to 2 relabels the title and both columns for that mode. Any other
		/// value changes only _level.
		/// </summary>
		public int level
		{
			get
			{
				return this._level;
			}
			set
			{
				this._level = value;
				switch (this._level)
				{
					case 0:
						this.label1.Text = "Επιλογή λογαριασμού";
						this.listView1.Columns[0].Text = "Ονοματεπώνυμο";
						this.listView1.Columns[0].Width = 150;
						this.listView1.Columns[1].Text = "Συμφωνία";
						this.listView1.Columns[1].Width = 105;
						break;
					case 1:
						this.label1.Text = "Επιλογή τιμοκαταλόγου";
						this.listView1.Columns[0].Text = "Α/Α";
						this.listView1.Columns[0].Width = 55;
						this.listView1.Columns[1].Text = "Ονομασία";
						this.listView1.Columns[1].Width = 200;
						break;
					case 2:
						this.label1.Text = "Κωδ.";
						this.listView1.Columns[0].Text = "Α/Α";
						this.listView1.Columns[0].Width = 55;
						this.listView1.Columns[1].Text = "Τρόπος πληρωμής";
						this.listView1.Columns[1].Width = 200;
						break;
				}
			}
		}

		/// <summary>
		/// Records this form in Master whenever it becomes active.
		/// </summary>
		private void FormAccount_Activated(object sender, EventArgs e)
		{
			Master.currentForm = this;
		}
	}
}
