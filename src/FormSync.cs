/*
 * Downloads the ticked master-data tables from the order server and rebuilds the local SQL Server
 * CE copies from them. The tables and columns arrays run in parallel with boxes, so index i
 * selects the checkbox, the table name, the column list used in both the server query and the
 * local INSERT, and the createTbl call in create_table. buttonSync_Click walks the ticked boxes in
 * order and calls sync_table for each. That method posts the query, and only when a DataSet comes
 * back does it recreate the table and insert every row inside one transaction, rolling back on any
 * exception.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;

namespace com.bratanix
{
	/// <summary>
	/// Replaces the ticked master-data tables with the order server's rows. A table whose
	/// download or reload fails keeps the rows it had.
	/// </summary>
	public class FormSync : Form
	{
		public CheckBox checkBox1;
		public CheckBox checkBox2;
		public CheckBox checkBox3;
		public CheckBox checkBox4;
		public CheckBox checkBox5;
		public CheckBox checkBox6;
		public CheckBox checkBox7;
		public CheckBox checkBox8;
		public CheckBox checkBox9;
		public CheckBox checkBox10;
		public CheckBox checkBox11;
		public CheckBox checkBox12;
		public Label labelStatus;
		private OpenNETCF.Windows.Forms.Button2 buttonSync;
		private OpenNETCF.Windows.Forms.Button2 buttonClose;
		/// <summary>
		/// Same order as tables and columns; adding a table means extending all three and the
		/// switch in create_table.
		/// </summary>
		private CheckBox[] boxes;

		// One entry per checkbox, in checkbox order: the local table and the columns asked for.
		// ishop_xtra leaves out its IDENTITY column XTRID, which the local database numbers.
		private static readonly string[] tables = {
			"reseller", "ishop_mbr", "ishop_ctg", "ishop_item", "ishop_pager", "ishop_subitem",
			"ishop_xtra", "ishop_pricing", "reselpref", "menurep", "agent_main", "ishop_priseason" };
		/// <summary>
		/// Each list is sent as is in the SELECT and reused as the INSERT column list, and its
		/// names must match the columns of the returned DataTable, since rows are read by those
		/// names.
		/// </summary>
		private static readonly string[] columns = {
			"RESELID, PASSWD, RE_BARCODE, RE_NAME",
			"LOGIN, PASSWORD, COMPANY, TRKEY, BASEDISC, PRLISTNO, RESELID, CSALESGRP1, PLANID, MINORDER, LASTUPDATE",
			"PAGENO, VIEWSEQ, ABBREV, TITLE, COLOR, BGCOLOR, FONTSIZE, LASTUPDATE",
			"PAGENO, PAGENO2, VIEWSEQ, COLOR, BGCOLOR, FONTSIZE, CODE, BARCODE, NAME, TRKEY, VATCAT, PRICE1, PRICE2, MAXDISCOUNT, STDPRICE, UNIT, AVAILABLE, COUVER, LISTINCAT, ILOCKED, WEIGHTINP, INFO, ISALESGRP1, ISALESOMA1, STOMADA, STGRP, LASTUPDATE",
			"PAGEX, VIEWSEQ, CODE, NAME",
			"CODE, SUBCODE, UCODE, SUBCOLOR, SUBSIZE, SUBWIDTH, SUBHEIGHT, SUBDEPTH, LASTUPDATE",
			"XDBID, CODE, SUBCODE, VIEWSEQ, XTRCODE, XTRSUBCODE, XTYPE, PRICE1, PRICE2, QUANTITY, LASTUPDATE",
			"CODE, PRLISTNO, PRICE, PRIC2, DISCOUNT, LASTUPDATE",
			"RESELID, PNAME, PVALUE, LASTUPDATE",
			"AGENTID, MENUTYPE, MENUID, MENUDES, LASTUPDATE",
			"PNAME, PVALUE, LASTUPDATE",
			"FROMDAY, TILLDAY, DELTA, LASTUPDATE" };

		public FormSync()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Built after InitializeComponent because the checkbox fields are null until then.
			boxes = new CheckBox[] {
				checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6,
				checkBox7, checkBox8, checkBox9, checkBox10, checkBox11, checkBox12 };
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
			this.checkBox1 = new CheckBox();
			this.checkBox2 = new CheckBox();
			this.checkBox3 = new CheckBox();
			this.checkBox4 = new CheckBox();
			this.checkBox5 = new CheckBox();
			this.checkBox6 = new CheckBox();
			this.checkBox7 = new CheckBox();
			this.checkBox8 = new CheckBox();
			this.checkBox9 = new CheckBox();
			this.checkBox10 = new CheckBox();
			this.checkBox11 = new CheckBox();
			this.checkBox12 = new CheckBox();
			this.labelStatus = new Label();
			this.buttonSync = new OpenNETCF.Windows.Forms.Button2();
			this.buttonClose = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// checkBox1 .. checkBox12: two columns of six
			// 
			this.setupBox(this.checkBox1, "checkBox1", "Resellers", 8, 4, 0);
			this.setupBox(this.checkBox2, "checkBox2", "Tables", 8, 26, 1);
			this.setupBox(this.checkBox3, "checkBox3", "Categories", 8, 48, 2);
			this.setupBox(this.checkBox4, "checkBox4", "Items", 8, 70, 3);
			this.setupBox(this.checkBox5, "checkBox5", "Pages", 8, 92, 4);
			this.setupBox(this.checkBox6, "checkBox6", "Subitems", 8, 114, 5);
			this.setupBox(this.checkBox7, "checkBox7", "Extras", 160, 4, 6);
			this.setupBox(this.checkBox8, "checkBox8", "Pricing", 160, 26, 7);
			this.setupBox(this.checkBox9, "checkBox9", "Resel.pref.", 160, 48, 8);
			this.setupBox(this.checkBox10, "checkBox10", "Menu gen.", 160, 70, 9);
			this.setupBox(this.checkBox11, "checkBox11", "Agent main", 160, 92, 10);
			this.setupBox(this.checkBox12, "checkBox12", "Seasonal prices", 160, 114, 11);
			// 
			// labelStatus
			// 
			this.labelStatus.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.labelStatus.ForeColor = Color.DarkBlue;
			this.labelStatus.Location = new Point(8, 138);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new Size(302, 32);
			// 
			// buttonSync
			// 
			this.buttonSync.BackColor = Color.WhiteSmoke;
			this.buttonSync.BorderStyle = BorderStyle.Fixed3D;
			this.buttonSync.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.buttonSync.ForeColor = SystemColors.ControlText;
			this.buttonSync.ImageIndex = -1;
			this.buttonSync.ImageList = null;
			this.buttonSync.Location = new Point(40, 172);
			this.buttonSync.Name = "buttonSync";
			this.buttonSync.Size = new Size(112, 40);
			this.buttonSync.TabIndex = 12;
			this.buttonSync.Text = "Sync";
			this.buttonSync.Click += new EventHandler(this.buttonSync_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.BackColor = Color.WhiteSmoke;
			this.buttonClose.BorderStyle = BorderStyle.Fixed3D;
			this.buttonClose.Font = new Font("Tahoma", 14F, FontStyle.Bold);
			this.buttonClose.ForeColor = SystemColors.ControlText;
			this.buttonClose.ImageIndex = -1;
			this.buttonClose.ImageList = null;
			this.buttonClose.Location = new Point(168, 172);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(112, 40);
			this.buttonClose.TabIndex = 13;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
			// 
			// FormSync
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.checkBox4);
			this.Controls.Add(this.checkBox5);
			this.Controls.Add(this.checkBox6);
			this.Controls.Add(this.checkBox7);
			this.Controls.Add(this.checkBox8);
			this.Controls.Add(this.checkBox9);
			this.Controls.Add(this.checkBox10);
			this.Controls.Add(this.checkBox11);
			this.Controls.Add(this.checkBox12);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonSync);
			this.Controls.Add(this.buttonClose);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSync";
			this.Text = "Sync";
			this.Activated += new EventHandler(this.FormSync_Activated);
			this.ResumeLayout(false);

		}
		#endregion

		// The checkboxes differ only in name, caption, place and tab order.
		private void setupBox(CheckBox cb, string name, string text, int x, int y, int tab)
		{
			cb.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			cb.Location = new Point(x, y);
			cb.Name = name;
			cb.Size = new Size(148, 20);
			cb.TabIndex = tab;
			cb.Text = text;
		}

		/// <summary>
		/// Only ticks every box; nothing syncs until buttonSync_Click runs.
		/// </summary>
		public void checkAll()
		{
			foreach (CheckBox cb in boxes)
			{
				cb.Checked = true;
			}
		}

		/// <summary>
		/// Syncs each ticked table in turn, showing which one it is on, then lists the tables that
		/// failed and why.
		/// </summary>
		public void buttonSync_Click(object sender, EventArgs e)
		{
			string errs = "";
			int done = 0;
			int failed = 0;
			for (int i = 0; i < boxes.Length; i++)
			{
				if (!boxes[i].Checked) continue;
				labelStatus.Text = String.Format("{0}: {1}...", boxes[i].Text, tables[i]);
				// Refresh repaints at once; the loop runs on the UI thread, and without it the
				// label would not update until the loop ends.
				labelStatus.Refresh();
				// A failed table does not stop the loop, so later ticked tables are still tried.
				string err = sync_table(i);
				if (err == null)
				{
					done++;
				}
				else
				{
					failed++;
					errs += tables[i] + ": " + err + "\r\n";
				}
			}
			// With no box ticked both counts are 0 and no message box appears.
			labelStatus.Text = String.Format("Synced {0} table(s), failed {1}.", done, failed);
			labelStatus.Refresh();
			if (failed > 0)
			{
				MessageBox.Show("Sync failed for:\r\n" + errs, Master.title);
			}
		}

		/// <summary>
		/// Downloads one table through ishop_xml.php, then recreates it empty and inserts the rows
		/// in one transaction. Returns null when done, or why it failed.
		/// </summary>
		private string sync_table(int i)
		{
			string s0 = "http://" + Master.hostIP + "/ishop/ishop_xml.php";
			NameValueCollection pms = new NameValueCollection();
			pms.Add("RESELID", Master.syncUsr);
			pms.Add("REPASS", Master.syncPwd);
			// The sync user and password go as RESELID and REPASS; the SELECT text is built from
			// the two fixed arrays only.
			pms.Add("QUERY", "SELECT " + columns[i] + " FROM " + tables[i]);
			iFormSend ifm = new iFormSend(s0, pms);
			DataSet ds = ifm.Execute();
			// On a network error or a reply that is not a DataSet, nothing local has been touched
			// yet, so the old rows remain.
			if (ds == null)
			{
				return ifm.message;
			}

			// Example: "PNAME, PVALUE, LASTUPDATE" splits into three names, trimmed for the row
			// lookup, with parameters @p0, @p1 and @p2, giving INSERT INTO agent_main (PNAME,
			// PVALUE, LASTUPDATE) VALUES (@p0, @p1, @p2).
			string[] cols = columns[i].Split(',');
			string[] pars = new string[cols.Length];
			for (int j = 0; j < cols.Length; j++)
			{
				cols[j] = cols[j].Trim();
				pars[j] = "@p" + j;
			}
			string ins = String.Format("INSERT INTO {0} ({1}) VALUES ({2})",
				tables[i], columns[i], String.Join(", ", pars));

			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null)
			{
				return "No database connection!";
			}
			SqlCeTransaction tran = Master.beginTransaction();
			// If no transaction can start, the method returns before create_table runs.
			if (tran == null)
			{
				return "No database transaction!";
			}
			try
			{
				cmd.Transaction = tran;
				// cmd is enrolled in the transaction before the table is recreated, so a later
				// failure rolls back together with it.
				create_table(i, cmd);
				// An answer with no table is an empty result: the table is left empty.
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						cmd.CommandText = ins;
						// The same command is reused for every row, so its parameters are cleared
						// each time; a column missing from the reply throws and rolls back the
						// whole table.
						cmd.Parameters.Clear();
						for (int j = 0; j < cols.Length; j++)
						{
							cmd.Parameters.Add(new SqlCeParameter(pars[j], row[cols[j]]));
						}
						cmd.ExecuteNonQuery();
					}
				}
				tran.Commit();
			}
			catch (Exception ex)
			{
				// A rollback covers this table only; tables synced earlier in the same run stay
				// committed.
				tran.Rollback();
				return ex.Message;
			}
			return null;
		}

		private static void create_table(int i, SqlCeCommand cmd)
		{
			// An index outside 0 to 11 matches no case and does nothing.
			switch (i)
			{
				case 0: Form1.createTblReseller(cmd); break;
				case 1: Form1.createTblIshopMbr(cmd); break;
				case 2: Form1.createTblIshopCtg(cmd); break;
				case 3: Form1.createTblIshopItem(cmd); break;
				case 4: Form1.createTblIshopPager(cmd); break;
				case 5: Form1.createTblIshopSubitem(cmd); break;
				case 6: Form1.createTblIshopXtra(cmd); break;
				case 7: Form1.createTblIshopPricing(cmd); break;
				case 8: Form1.createTblReselpref(cmd); break;
				case 9: Form1.createTblMenurep(cmd); break;
				case 10: Form1.createTblAgentMain(cmd); break;
				case 11: Form1.createTblIshopPriseason(cmd); break;
			}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void FormSync_Activated(object sender, EventArgs e)
		{
			Master.currentForm = this;
		}
	}
}
