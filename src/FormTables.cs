/*
 * Shows a full-screen list of open orders read from local SQL Server CE tables and lets the user
 * pick one to continue, or execute, print, pay, view totals for, or delete it on the device. On
 * load it refreshes the order list, gathers order headers that have no live lines, then rebuilds
 * the list. fill_listview groups order lines by LOCALID into cOID entries kept in a1, whose
 * positions match the list rows. Most actions copy the selected entry into Master's static state
 * with fill_master, resync it, call into Form1, then redraw and clear that state. Callers read ok
 * after the form closes, and column widths persist through Master.lvtables and the ini file.
 */
namespace com.bratanix
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using System.Data.SqlServerCe;
	using OpenNETCF.Windows.Forms;
	using OpenNETCF.Media;

	/// <summary>
	/// Form that lists open orders; row i of listView1 stands for a1[i], and any row past a1.Count
	/// is the extra "new order" row added by redraw_listview.
	/// </summary>
	public class FormTables : System.Windows.Forms.Form
	{
		private OpenNETCF.Windows.Forms.Button2 ButtonOk;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private OpenNETCF.Windows.Forms.Button2 Button2Dn;
		private OpenNETCF.Windows.Forms.Button2 Button2Up;
		private System.Windows.Forms.ImageList imageList1;
		private OpenNETCF.Windows.Forms.Button2 Button2Can;
		private System.Windows.Forms.ListView listView1;

		// Ekswteriki metavliti pou allazei to filtarisma
		public  bool filterLogin;

		/// <summary>
		/// cOID entries in list-row order; rebuilt from scratch on every redraw, so an index taken
		/// from SelectedIndices is only valid until the next redraw.
		/// </summary>
		private System.Collections.ArrayList a1;

		private OpenNETCF.Windows.Forms.Button2 Button2C;
		private System.Windows.Forms.Label label1;
		private OpenNETCF.Windows.Forms.Button2 buttonExec;
		private OpenNETCF.Windows.Forms.Button2 buttonPay;
		private OpenNETCF.Windows.Forms.Button2 buttonTotal;
		private OpenNETCF.Windows.Forms.Button2 buttonIssue;
		/// <summary>
		/// Result read by the caller after the form closes: true when an order was chosen, when the
		/// new-order row was picked, or when a filtered list came up empty.
		/// </summary>
		public bool ok;
		
		// Υποειδικη δομη για ευκολη πληροφοριακη πρσβαση στις παραγγελιες
		class cOID
		{
			// Master.localid
			public int id;

			// Πληθος γραμμων
			public int nrec;

			// Πληθος ομαδοποιημενων που εχουν εκτελεσθει
			public int nExecuted;

			// Πληθος ομαδοποιημενων που εχουν πληρωθει
			public int nPrinted;

			// Ονομα Σερβιτορου
			public string login;

			// Χρονος εκτελεσης
			public DateTime d1;

			// Ευρετηριο εικονας
			public int ii;

			// δηλώσει ποσοστό έκπτωσης
			public double discount;

			// Συνολικα ποσοτητα προιοντων και υπηρεσιων στην παραγγελια (για την Επιλογή Τραπεζιου και την Επιβεβαίωση)
			public double sumqua;

			// φιλοξενούμενος σε ξενοδοχείο
			public string room = "";
			
			/// <summary>
			/// Counters start at zero and are raised row by row in fill_listview, so an entry added
			/// there always has nrec of at least 1.
			/// </summary>
			public cOID(int x)
			{
				id = x;
			}

			// Παράγει ειδικη εικονα
			public void make_ii()
			{
				// Fully printed wins first, e.g. nrec=3, nPrinted=3 gives image 2; nExecuted=1,
				// nPrinted=2 fails this test but passes the next and gives 1; with no executed or
				// printed lines the image is 0.
				if (nPrinted > 0 && nPrinted >= nrec)
				{
					ii = 2;
					return;
				}
				if (nExecuted > 0 && nExecuted + nPrinted >= nrec)
				{
					ii = 1;
					return;
				}
				ii = 0;
			}
			
			// Μεθόδου για τη μελλοντική ανασύσταση της τρέχουσας παραγγελίας
			public void fill_master()
			{
				// Loads this order into Master's statics so that later Master and Form1 calls act
				// on it; ordline is reset here and set again by ButtonOk_Click from the highest
				// stored line.
				Master.localid =  id;
				Master.login   =  login;
				Master.discount = discount;
				Master.room = room;
				Master.ordline = 0;
			}
		}

		public FormTables()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Αυξηση του font, λογω Pocket
			 this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			 // The form is stretched to the full screen, while its controls keep their designer
			 // positions.
			 this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

			filterLogin = false;
			a1 = new ArrayList();
			ok=false;

			// Tahoma is tried first, then the generic sans-serif family; if both fail the list
			// keeps its designer font.
			System.Drawing.Font f = null; 
			try
			{
				 f = new System.Drawing.Font("Tahoma", 12, FontStyle.Regular);
			}
			catch
			{
				try
				{
					 f = new System.Drawing.Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
				}
				catch
				{
				}
			}
			if(f!=null)
			{
				this.listView1.Font  = f;
			}
			if (Master.training)
			{
				// A yellow cancel button marks training mode.
				Button2Can.BackColor = Color.Yellow;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTables));
			this.ButtonOk = new OpenNETCF.Windows.Forms.Button2();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.Button2Dn = new OpenNETCF.Windows.Forms.Button2();
			this.Button2Up = new OpenNETCF.Windows.Forms.Button2();
			this.Button2Can = new OpenNETCF.Windows.Forms.Button2();
			this.Button2C = new OpenNETCF.Windows.Forms.Button2();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonExec = new OpenNETCF.Windows.Forms.Button2();
			this.buttonPay = new OpenNETCF.Windows.Forms.Button2();
			this.buttonTotal = new OpenNETCF.Windows.Forms.Button2();
			this.buttonIssue = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// ButtonOk
			// 
			this.ButtonOk.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonOk.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ButtonOk.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.ButtonOk.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonOk.ImageIndex = -1;
			this.ButtonOk.ImageList = null;
			this.ButtonOk.Location = new System.Drawing.Point(0, 192);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.Size = new System.Drawing.Size(64, 48);
			this.ButtonOk.TabIndex = 7;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// listView1
			// 
			this.listView1.Columns.Add(this.columnHeader1);
			this.listView1.Columns.Add(this.columnHeader2);
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new System.Drawing.Point(0, 32);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(256, 160);
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.TabIndex = 1;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Τραπέζι";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Ωρα";
			this.columnHeader2.Width = 105;
			// 
			// imageList1
			// 
			this.imageList1.Images.Clear();
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			// 
			// Button2Dn
			// 
			this.Button2Dn.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Dn.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Dn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Dn.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Dn.Image = ((System.Drawing.Image)(resources.GetObject("Button2Dn.Image")));
			this.Button2Dn.ImageIndex = -1;
			this.Button2Dn.ImageList = null;
			this.Button2Dn.Location = new System.Drawing.Point(256, 144);
			this.Button2Dn.Name = "Button2Dn";
			this.Button2Dn.Size = new System.Drawing.Size(64, 48);
			this.Button2Dn.TabIndex = 5;
			this.Button2Dn.Click += new System.EventHandler(this.Button2Dn_Click);
			// 
			// Button2Up
			// 
			this.Button2Up.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Up.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Up.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Up.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Up.Image = ((System.Drawing.Image)(resources.GetObject("Button2Up.Image")));
			this.Button2Up.ImageIndex = -1;
			this.Button2Up.ImageList = null;
			this.Button2Up.Location = new System.Drawing.Point(256, 48);
			this.Button2Up.Name = "Button2Up";
			this.Button2Up.Size = new System.Drawing.Size(64, 48);
			this.Button2Up.TabIndex = 3;
			this.Button2Up.Click += new System.EventHandler(this.Button2Up_Click);
			// 
			// Button2Can
			// 
			this.Button2Can.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(16)), ((System.Byte)(82)), ((System.Byte)(181)));
			this.Button2Can.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Can.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.Button2Can.ForeColor = System.Drawing.Color.Black;
			this.Button2Can.Image = ((System.Drawing.Image)(resources.GetObject("Button2Can.Image")));
			this.Button2Can.ImageIndex = -1;
			this.Button2Can.ImageList = null;
			this.Button2Can.Location = new System.Drawing.Point(256, 192);
			this.Button2Can.Name = "Button2Can";
			this.Button2Can.Size = new System.Drawing.Size(64, 48);
			this.Button2Can.TabIndex = 9;
			this.Button2Can.Click += new System.EventHandler(this.Button2Can_Click);
			// 
			// Button2C
			// 
			this.Button2C.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2C.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2C.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.Button2C.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2C.Image = ((System.Drawing.Image)(resources.GetObject("Button2C.Image")));
			this.Button2C.ImageIndex = -1;
			this.Button2C.ImageList = null;
			this.Button2C.Location = new System.Drawing.Point(256, 96);
			this.Button2C.Name = "Button2C";
			this.Button2C.Size = new System.Drawing.Size(64, 48);
			this.Button2C.TabIndex = 4;
			this.Button2C.Click += new System.EventHandler(this.Button2C_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular);
			this.label1.ForeColor = System.Drawing.Color.DarkBlue;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(256, 24);
			this.label1.Text = "Ανοιχτά τραπέζια";
			// 
			// buttonExec
			// 
			this.buttonExec.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonExec.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonExec.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.buttonExec.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonExec.Image = ((System.Drawing.Image)(resources.GetObject("buttonExec.Image")));
			this.buttonExec.ImageIndex = -1;
			this.buttonExec.ImageList = null;
			this.buttonExec.Location = new System.Drawing.Point(64, 192);
			this.buttonExec.Name = "buttonExec";
			this.buttonExec.Size = new System.Drawing.Size(64, 48);
			this.buttonExec.TabIndex = 6;
			this.buttonExec.Click += new System.EventHandler(this.buttonExec_Click);
			// 
			// buttonPay
			// 
			this.buttonPay.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonPay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonPay.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.buttonPay.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonPay.Image = ((System.Drawing.Image)(resources.GetObject("buttonPay.Image")));
			this.buttonPay.ImageIndex = -1;
			this.buttonPay.ImageList = null;
			this.buttonPay.Location = new System.Drawing.Point(192, 192);
			this.buttonPay.Name = "buttonPay";
			this.buttonPay.Size = new System.Drawing.Size(64, 48);
			this.buttonPay.TabIndex = 8;
			this.buttonPay.Click += new System.EventHandler(this.buttonPay_Click);
			// 
			// buttonTotal
			// 
			this.buttonTotal.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonTotal.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.buttonTotal.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonTotal.Image = ((System.Drawing.Image)(resources.GetObject("buttonTotal.Image")));
			this.buttonTotal.ImageIndex = -1;
			this.buttonTotal.ImageList = null;
			this.buttonTotal.Location = new System.Drawing.Point(256, 0);
			this.buttonTotal.Name = "buttonTotal";
			this.buttonTotal.Size = new System.Drawing.Size(64, 48);
			this.buttonTotal.TabIndex = 2;
			this.buttonTotal.Click += new System.EventHandler(this.buttonTotal_Click);
			// 
			// buttonIssue
			// 
			this.buttonIssue.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonIssue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonIssue.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.buttonIssue.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonIssue.Image = ((System.Drawing.Image)(resources.GetObject("buttonIssue.Image")));
			this.buttonIssue.ImageIndex = -1;
			this.buttonIssue.ImageList = null;
			this.buttonIssue.Location = new System.Drawing.Point(128, 192);
			this.buttonIssue.Name = "buttonIssue";
			this.buttonIssue.Size = new System.Drawing.Size(64, 48);
			this.buttonIssue.TabIndex = 10;
			this.buttonIssue.Click += new System.EventHandler(this.ButtonIssue_Click);
			// 
			// FormTables
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.buttonTotal);
			this.Controls.Add(this.ButtonOk);
			this.Controls.Add(this.buttonExec);
			this.Controls.Add(this.buttonIssue);
			this.Controls.Add(this.buttonPay);
			this.Controls.Add(this.Button2Up);
			this.Controls.Add(this.Button2C);
			this.Controls.Add(this.Button2Dn);
			this.Controls.Add(this.Button2Can);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormTables";
			this.Text = "ORDER Plus CE2";
			this.Load += new System.EventHandler(this.FormTables_Load);
			this.Activated += new System.EventHandler(this.FormTables_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormTables_Closing);
			this.ResumeLayout(false);

		}

		private void Button2Up_Click(object sender, System.EventArgs e)
		{
			int i;
			int n = listView1.Items.Count;
			if (n == 0)
			{
				return;
			}

			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if (sic.Count == 0)
			{
				// With nothing selected, Up jumps to the last row; otherwise it moves one up and
				// stops at row 0, e.g. n=5 with row 0 selected stays on 0.
				i = n-1;
			}
			else
			{
				i = sic[0]-1;
			}
			if (i < 0)
			{
				i = 0;
			}

			// Focus comes first so the selection shows as highlighted on the device.
			listView1.Focus();
			listView1.EnsureVisible(i);
			listView1.Items[i].Selected = true;
		}

		private void Button2Dn_Click(object sender, System.EventArgs e)
		{
			int i;
			int n = listView1.Items.Count;
			if (n == 0)
			{
				return;
			}

			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if (sic.Count == 0)
			{
				// With nothing selected, Down starts at row 0; otherwise it moves one down and
				// stops at the last row, n-1.
				i = 0;
			}
			else
			{
				i = sic[0]+1;
			}
			if (i >= n)
			{
				i = n-1;
			}

			listView1.Focus();
			listView1.EnsureVisible(i);
			listView1.Items[i].Selected = true;
		}

		private void Button2Can_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if ( sic.Count == 0 )
			{
				SystemSounds.Beep.Play();
				return;
			}
			int i = sic[0];
			// An index past a1 is the "new order" row, so the form closes with ok set and loads no
			// order.
			if (i >= a1.Count)
			{
				ok = true;
				this.Close();
				return;
			}
				
			((cOID) a1[i]).fill_master();
			// On a failed resync the user may carry on; if they decline, the order id is dropped
			// and the form stays open.
			if (!Master.resync_order() && !Master.ShowMessageYN("Δεν μπορώ να συγχρονίσω την παραγγελία! Συνέχεια;"))
			{
				Master.localid = 0;
				return;
			}
			
			Master.connect();

			SqlCeCommand command = Master.createCommand();
			if (command == null)
			{
				return;
			}

			command.CommandText =
				string.Format("SELECT MAX(ORDLINE) FROM order_line_ex WHERE LOCALID={0}", Master.localid);
			// The default of -1 stands in when the query gives no value, so an order with no lines
			// fails the next test, beeps, and keeps the form open.
			int ordline = Convert.ToInt32 (Master.executeScalar(command, -1) );
			if ( ordline > 0 )
			{
				Master.ordline = ordline;
				ok = true;
				this.Close();
				return;
			}
			SystemSounds.Beep.Play();
		}

		void redraw_listview()
		{
			// Clearing a1 and the rows together keeps row indices aligned with a1.
			a1.Clear();
			listView1.Items.Clear();
			ok=false;
			
			fill_listview();
		
			if (filterLogin)
			{
				// With the login filter on and no orders for this user, the form closes at once
				// with ok true, leaving the caller to start a new order.
				if (listView1.Items.Count == 0)
				{
					ok=true;
					this.Close();
					return;
				}

				// The "new order" row is added only under the login filter and when
				// Master.isFiloxenia is false; it sits past a1 and is caught by the a1.Count
				// checks in the handlers.
				if (!Master.isFiloxenia)
				{
					string[] sa={"ΝΕΑ Παραγγελία", "Τώρα"};
					ListViewItem lvi = new ListViewItem(sa);
					listView1.Items.Add(lvi);
				}
			}
		}

		private void FormTables_Load(object sender, System.EventArgs e)
		{
			// Order of steps: the order list is refreshed, the buttons are set from permissions,
			// empty headers are gathered, and only then is the list drawn.
			Master.refresh_order_list();
			//
			// Ελεγχος επιφορτησης αποδειξοεκδοσης
			// 
			buttonIssue.Enabled = Master.canIssueOrder;

			// Ελεγχος εξουσιοδοτησης αποπληρωμής
			//
			buttonPay.Enabled= Master.canRedeemOrder;

			cleanup_empty_ord();

			redraw_listview();
		}

		void reset_col_widths()
		{
			int ncol = listView1.Columns.Count;

			string sp = Master.lvtables;
			string[] ss = sp.Split(new char[] {';'});
			int codex;
			// Widths are applied by position, so "120;90;" sets columns 0 and 1; the trailing ';'
			// written on closing gives an empty last piece, which the ncol bound or the catch
			// skips, and any piece that is not a number leaves that column's width as it was.
			for (codex = 0; codex < ncol && codex < ss.Length;  codex++)
			{
				try
				{
					listView1.Columns[codex].Width = Convert.ToInt32( ss[codex] );
				}
				catch
				{
				}

			}
		}

		private void cleanup_empty_ord()
		{
			Master.connect();

			SqlCeCommand command = Master.createCommand();
			if (command == null)
			{
				return;
			}
			
			
			// The LEFT JOIN with the IS NULL test keeps only headers that have no line other than
			// STATEX 3.
			command.CommandText =
@"SELECT T1.LOCALID, T2.* FROM order_main_ex T1 
LEFT JOIN order_line_ex T2 ON (T2.LOCALID=T1.LOCALID AND T2.STATEX<>3)
WHERE T2.LOCALID IS NULL ORDER BY T1.LOCALID, T2.ORDLINE";

			ArrayList arrlist = new ArrayList();

			try
			{
				SqlCeDataReader dr;
				dr = command.ExecuteReader();
				while (dr.Read())
				{
					arrlist.Add( dr["LOCALID"].ToString() );
				}
				dr.Close();
			}
			catch (Exception e)
			{
				MessageBox.Show( e.Message );
				return;
			}
			if (arrlist.Count == 0)
			{
				return;
			}

			// The collected ids are joined into DELETE text, e.g. ids 4 and 7 give "... IN (4,7)".
			command.CommandText = 
				 "DELETE FROM order_main_ex WHERE LOCALID IN (" + string.Join(",", (string[])arrlist.ToArray(typeof(string))) +")";
		}
		
		void fill_listview()
		{
			Master.connect();

			SqlCeCommand command = Master.createCommand();
			if (command == null)
			{
				return;
			}
			
			
			// Only SUBID 0 lines that are not STATEX 3 are counted; sorting by LOCALID puts each
			// order's lines next to each other, which the grouping loop below depends on.
			command.CommandText =
@"SELECT T1.LOCALID, T1.MBR_LOGIN, T1.LOGTIME, T1.DISCOUNT, T1.FILOROOM, T2.STATEX, T2.QUANTITY 
FROM order_main_ex T1 
LEFT JOIN order_line_ex T2 ON (T2.LOCALID=T1.LOCALID)
WHERE T2.SUBID=0 AND T2.STATEX<>3 ";

			if (filterLogin)
			{
				command.CommandText += " AND T1.MBR_LOGIN=@MBR_LOGIN ";
				command.Parameters.Add(new SqlCeParameter( "@MBR_LOGIN", Master.login ));
			}
			
			command.CommandText += " ORDER BY T1.LOCALID, T2.ORDLINE ";
			

			int odx;
			int newid;
			int status;
			// The id -1 means no order has been started yet, so the first row never flushes an
			// empty entry.
			cOID o = new cOID(-1);
			SqlCeDataReader dr = null;
			try
			{
				dr = command.ExecuteReader();
				while (dr.Read())

				{
					newid = (int)dr["LOCALID"];
					// A new LOCALID closes the previous entry (its image is set and it is added to
					// a1) and opens a new one, whose header fields are read from this first row.
					if (newid != o.id)
					{
						if (o.id >= 0)
						{
							o.make_ii();
							a1.Add(o);
						}
						o = new cOID( newid );
						o.login = (string)dr["MBR_LOGIN"];
						o.d1 = (DateTime)dr["LOGTIME"];
						o.discount = Convert.ToDouble(dr["DISCOUNT"]);
						try
						{
							// FILOROOM failures are ignored, and room then keeps its default empty
							// string.
							o.room = (string)dr["FILOROOM"];
						}
						catch
						{
						}
					}
					// Each line adds to nrec and sumqua; STATEX 1 counts as executed and 2 as
					// printed, and any other status counts toward nrec only.
					o.nrec++;
					o.sumqua += Convert.ToDouble(dr["QUANTITY"]);

					status = (int)dr["STATEX"];
					if (status == 1)
					{
						o.nExecuted++;
					}
					else if (status == 2)
					{
						o.nPrinted++;
					}
				}

			}
			catch (Exception e)
			{
				// On a read error no rows are added to the list view.
				MessageBox.Show( e.Message );
				return;
			}
			finally
			{
				if (dr != null) dr.Close();
			}
			// The last order has no following id change to flush it, so it is added here.
			if (o.id >= 0)
			{
				o.make_ii();
				a1.Add(o);
			}

			listView1.Columns.Clear();
			listView1.Columns.Add("Τραπέζι", 120, HorizontalAlignment.Left);

			#region ordsel

			// Each ordSel bit adds a column, and the row loop below adds values with the same bit
			// tests in the same order, so cells stay under their headers.
			if ( (Master.ordSel & 1) != 0 ) listView1.Columns.Add("Ωρα",    90, HorizontalAlignment.Left);
			if ( (Master.ordSel & 2) != 0 ) listView1.Columns.Add("Γραμμές",  60, HorizontalAlignment.Right);
			if ( (Master.ordSel & 4) != 0 ) listView1.Columns.Add("Ποσότητα",  60, HorizontalAlignment.Right);
			if ( (Master.ordSel & 8) != 0 ) listView1.Columns.Add("Αξία",  60, HorizontalAlignment.Right);
			#endregion
			// Saved widths override the defaults above by position.
			reset_col_widths();


			SqlCeCommand command1 = Master.createCommand();
			if ( command1 == null )
			{
				return;
			}
			command1.CommandText = "SELECT COMPANY FROM ishop_mbr WHERE LOGIN=@p1";
			command1.Parameters.Add( new SqlCeParameter( "@p1", SqlDbType.NVarChar, 20) );
			ArrayList a2 = new ArrayList();
			for (odx = 0; odx  < a1.Count; odx++)
			{
				a2.Clear();


				if ( (Master.ordSel & 16) != 0 ) 
				{
					command1.Parameters[0].Value =  ((cOID)a1[odx]).login;
					// With bit 16 set the first cell shows the member's COMPANY; an empty result
					// falls back to login followed by '#', which is also what is shown without bit
					// 16.
					string r1 = (string)Master.executeScalar(command1, "");
					if (r1 == "")
					{
						r1 = ((cOID)a1[odx]).login + "#";
					}
				
				
					a2.Add(r1);
				}
				else
				{
					a2.Add(((cOID)a1[odx]).login + "#");
				}


				if ( (Master.ordSel & 1) != 0 ) 
				{
					string x1 =  ((cOID)a1[odx]).d1.ToString("HH:mm d/M/yy");
					a2.Add( x1 );
				}

				if ( (Master.ordSel & 2) != 0 ) 
				{
					string x2 =  ((cOID)a1[odx]).nrec.ToString();
					a2.Add( x2 );
				}

				if ((Master.ordSel & 4) != 0 )
				{
					string x4 =  ((cOID)a1[odx]).sumqua.ToString();
					a2.Add( x4 );
				}

				if ((Master.ordSel & 8) != 0)
				{

					// getOrderTotals reads Master.localid, so it is pointed at each order in turn
					// and set back to 0 afterwards.
					Master.localid = ((cOID)a1[odx]).id;
					Master.getOrderTotals();																 
					string x08 =  Master.orderValue.ToString("F2");
					a2.Add( x08 );
					Master.localid = 0;
				}

				string[] sa = (string[])a2.ToArray(typeof(string));
				ListViewItem lvi = new ListViewItem( sa );
				lvi.ImageIndex = ((cOID)a1[odx]).ii;
				
				listView1.Items.Add(lvi);
			}
		}

		private void Button2C_Click(object sender, System.EventArgs e)
		{


			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if ( sic.Count == 0 )
			{
				SystemSounds.Beep.Play();
				return;
			}
			int odx = sic[0];
			if ( odx >= a1.Count )
			{
				SystemSounds.Beep.Play();
				return;
			}
			// Deleting needs the user's consent and removes only the device's records for that
			// LOCALID.
			if (!Master.ShowMessageYN("Η παραγγελία θα σβύσει από το PDA, ενώ θα συνεχίσει να υπάρχει στον server, εφόσον εκτελέσθηκε. Συνέχεια;"))
			{
				return;
			}
				
			int ttx = ((cOID) a1[odx]).id;
			Form1.remove_recs_lid(ttx);
			
			redraw_listview();
		}


		private void buttonExec_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if ( sic.Count == 0 )
			{
				SystemSounds.Beep.Play();
				return;
			}
			int odx = sic[0];
			if ( odx >= a1.Count )
			{
				SystemSounds.Beep.Play();
				return;
			}
				
			((cOID) a1[odx]).fill_master();
			// A failed resync clears the loaded order and stops before anything is executed.
			if (!Master.resync_order())
			{
				Master.ShowMessage("Δεν μπορώ να συγχρονίσω την παραγγελία!");
				Master.clearOrderInfo();
				return;
			}

			// The list is redrawn after execution so status images show the new line states, and
			// only then is the order info cleared.
			Form1.execute_order();
			redraw_listview();

			Master.clearOrderInfo();
		}

		private void buttonTotal_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if ( sic.Count == 0 )
			{
				SystemSounds.Beep.Play();
				return;
			}
			int odx = sic[0];
			if ( odx >= a1.Count )
			{
				SystemSounds.Beep.Play();
				return;
			}
				
			((cOID) a1[odx]).fill_master();
			if (!Master.resync_order())
			{
				Master.ShowMessage("Δεν μπορώ να συγχρονίσω την παραγγελία!");
			}
			else
			{
				FormPay fp = new FormPay();
				// FormPay is shown with its OK button disabled, only to view totals; Master's
				// order info is cleared whether or not the resync succeeds.
				fp.EnableOkButton(false);
				fp.ShowDialog();
				fp.Dispose();
				GC.Collect ();
			}
			Master.clearOrderInfo();
		}

		private void buttonPay_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if ( sic.Count == 0 )
			{
				SystemSounds.Beep.Play();
				return;
			}
			int odx = sic[0];
			if ( odx >= a1.Count )
			{
				SystemSounds.Beep.Play();
				return;
			}
				
			((cOID) a1[odx]).fill_master();
			if (!Master.resync_order())
			{
				Master.ShowMessage("Δεν μπορώ να συγχρονίσω την παραγγελία!");
				Master.clearOrderInfo();
				return;
			}
			
			// The list is redrawn only when payout_order reports true.
			if (Form1.payout_order())
			{
				redraw_listview();
			}
			Master.clearOrderInfo();
		}

		private void FormTables_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SortedList sl = new SortedList();
			int codex;
			int ncol = listView1.Columns.Count;
			Master.lvtables = "";
			for (codex=0; codex < ncol; codex++)
			{
				// Widths are written as "w0;w1;...;" with a trailing ';', e.g. "120;90;", the
				// format reset_col_widths reads back.
				Master.lvtables += listView1.Columns[codex].Width.ToString() + ";";
			}
			sl.Add("LVTABLES", Master.lvtables );
			Master.SaveIniFile( sl );
		}

		private void FormTables_Activated(object sender, System.EventArgs e)
		{
			// Registers this form as Master's current form each time it becomes active.
			Master.currentForm = this;
		}

		private void ButtonIssue_Click(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
			if ( sic.Count == 0 )
			{
				SystemSounds.Beep.Play();
				return;
			}
			int odx = sic[0];
			if ( odx >= a1.Count )
			{
				SystemSounds.Beep.Play();
				return;
			}

			((cOID) a1[odx]).fill_master();
			if (!Master.resync_order())
			{
				Master.ShowMessage("Δεν μπορώ να συγχρονίσω την παραγγελία!");
			}

			else
			{
				// in_house is set to 0 before issue_receipt runs for the loaded order.
				Master.in_house = 0;

				if (Form1.issue_receipt())
				{
					redraw_listview();
				}
			}
			Master.clearOrderInfo();
		}

	}
}
