/*
 * Runs the main window of a Windows CE order-taking program: it loads settings from an ini file
 * into the shared static Master fields, makes sure the local SQL Server Compact database file and
 * its tables exist, and starts a background thread from Form1_Load. The start button checks the
 * database, checks the license and switches to full screen. It then loops through a keypad login,
 * order lookup and a modal sales form. Static helpers post orders, receipts and payouts as form
 * fields to a page on Master.hostIP, parse the reply, and record each line's progress in the
 * STATEX column of order_line_ex. Nearly every step reads or writes Master state such as localid,
 * login, training and asyncSend, so a caller must set Master.localid to the current order before
 * calling execute_order, issue_receipt or payout_order.
 */
namespace com.bratanix
{
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using OpenNETCF;
using OpenNETCF.Drawing;
using OpenNETCF.Windows.Forms;

public class Form1 : Form
{
    /// <summary>
    /// Passed, with LicenseAppVers, to cOF_LICENSE.show_form both from the start button and from
    /// the License menu item, so both calls check the same license entry.
    /// </summary>
    String LicenseAppName = "OrderPlusCe";
    String LicenseAppVers = "1.1";

	System.Windows.Forms.MainMenu mainMenu1;
	System.Windows.Forms.MenuItem menuItem1;
	System.Windows.Forms.MenuItem menuItem2;
	System.Windows.Forms.MenuItem menuItem3;
	System.Windows.Forms.MenuItem menuItem4;
	OpenNETCF.Windows.Forms.Button2 Button21;
	OpenNETCF.Windows.Forms.Button2 Button22;
	OpenNETCF.Windows.Forms.Button2 Button23;
	/// <summary>
	/// Created lazily by GoFullScreen and set back to null by GoNormalScreen, so each switch to
	/// full screen builds a new engine and calls InitFullScreen again.
	/// </summary>
	com.bratanix.FSEngine fse;
	System.Windows.Forms.MenuItem menuItem5;
	System.Windows.Forms.MenuItem menuItem6;
	System.Windows.Forms.MenuItem menuItem7;
	System.Windows.Forms.Panel panel1;
	System.Windows.Forms.MenuItem menuItem8;
	System.Windows.Forms.MenuItem menuItem9;
	System.Windows.Forms.MenuItem menuItem11;
	System.Windows.Forms.MenuItem menuItem12;
	System.Windows.Forms.MenuItem menuItem13;
    System.Windows.Forms.LinkLabel linkLabel1;
    System.Windows.Forms.MenuItem menuItem15;
    System.Windows.Forms.MenuItem menuView;
	System.Windows.Forms.MenuItem menuItem10;

	/// <summary>
	/// Started at the end of Form1_Load. Form1_Closing never joins it; instead it polls
	/// iAsyncProc.stopped after setting iAsyncProc.stop.
	/// </summary>
	Thread  bgcom;

    public Form1()
		{
			InitializeComponent();
			// Center text vertically and horizontally
			// and put an icon to the left side of the button, vertically centered.
			Button21.TextAlign = ContentAlignment2.MiddleCenter;
			Button21.ImageAlign = ContentAlignment2.MiddleLeft;
			Button22.ImageAlign = ContentAlignment2.MiddleLeft;
			Button22.TextAlign = ContentAlignment2.MiddleCenter;
			Button23.ImageAlign = ContentAlignment2.MiddleLeft;

            // Runs before the Load event fires, so Master.initialRotation is already read from the
            // ini file when Form1_Load decides which way to rotate the screen.
            ReadIniFile();
		}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
		{ base.Dispose( disposing ); }

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
		mainMenu1 = new System.Windows.Forms.MainMenu();
		menuItem1 = new System.Windows.Forms.MenuItem();
		menuItem12 = new System.Windows.Forms.MenuItem();
		menuItem5 = new System.Windows.Forms.MenuItem();
		menuItem13 = new System.Windows.Forms.MenuItem();
		menuItem6 = new System.Windows.Forms.MenuItem();
		menuItem2 = new System.Windows.Forms.MenuItem();
		menuItem3 = new System.Windows.Forms.MenuItem();
		menuItem15 = new System.Windows.Forms.MenuItem();
		menuItem4 = new System.Windows.Forms.MenuItem();
		menuItem11 = new System.Windows.Forms.MenuItem();
		menuView = new System.Windows.Forms.MenuItem();
		menuItem7 = new System.Windows.Forms.MenuItem();
		menuItem8 = new System.Windows.Forms.MenuItem();
		menuItem9 = new System.Windows.Forms.MenuItem();
		menuItem10 = new System.Windows.Forms.MenuItem();
		Button21 = new OpenNETCF.Windows.Forms.Button2();
		Button22 = new OpenNETCF.Windows.Forms.Button2();
		Button23 = new OpenNETCF.Windows.Forms.Button2();
		panel1 = new System.Windows.Forms.Panel();
        this.linkLabel1 = new System.Windows.Forms.LinkLabel();
		panel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// mainMenu1
		// 
		mainMenu1.MenuItems.Add(menuItem1);
		mainMenu1.MenuItems.Add(menuItem3);
		mainMenu1.MenuItems.Add(menuItem7);
		mainMenu1.MenuItems.Add(menuItem9);
		// 
		// menuItem1
		// 
		menuItem1.MenuItems.Add(menuItem12);
		menuItem1.MenuItems.Add(menuItem5);
		menuItem1.MenuItems.Add(menuItem13);
		menuItem1.MenuItems.Add(menuItem6);
		menuItem1.MenuItems.Add(menuItem2);
		menuItem1.Text = "File";
		// 
		// menuItem12
		// 
		menuItem12.Text = "Drop database";
		menuItem12.Click += new System.EventHandler(menuItem12_Click);
		// 
		// menuItem5
		// 
		menuItem5.Text = "Sync all";
		menuItem5.Click += new System.EventHandler(menuItem5_Click);
		// 
		// menuItem13
		// 
		menuItem13.Text = "Sync single(s)";
		menuItem13.Click += new System.EventHandler(menuItem13_Click);
		// 
		// menuItem6
		// 
		menuItem6.Text = "-";
		// 
		// menuItem2
		// 
		menuItem2.Text = "Exit";
		menuItem2.Click += new System.EventHandler(menuItem2_Click);
		// 
		// menuItem3
		// 
		menuItem3.MenuItems.Add(menuItem15);
		menuItem3.MenuItems.Add(menuView);
		menuItem3.Text = "Tools";
		// 
		// menuItem15
		// 
		menuItem15.MenuItems.Add(menuItem4);
		menuItem15.MenuItems.Add(menuItem11);
		menuItem15.Text = "Edit";
		// 
		// menuItem4
		// 
		menuItem4.Text = "Preferences";
		menuItem4.Click += new System.EventHandler(menuItem4_Click);
		// 
		// menuItem11
		// 
		menuItem11.Text = "License";
		menuItem11.Click += new System.EventHandler(menuItem11_Click);
		// 
		// menuView
		// 
		menuView.Text = "Database files";
		menuView.Click += new System.EventHandler(menuView_Click);
		// 
		// menuItem7
		// 
		menuItem7.MenuItems.Add(menuItem8);
		menuItem7.Text = "Screen";
		// 
		// menuItem8
		// 
		menuItem8.Text = "Rotate";
		menuItem8.Click += new System.EventHandler(menuItem8_Click);
		// 
		// menuItem9
		// 
		menuItem9.MenuItems.Add(menuItem10);
		menuItem9.Text = "Help";
		// 
		// menuItem10
		// 
		menuItem10.Text = "About";
		menuItem10.Click += new System.EventHandler(menuItem10_Click);
		// 
		// Button21
		// 
        this.Button21.BackColor = System.Drawing.Color.WhiteSmoke;
		Button21.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		Button21.Font = new Font("Tahoma", 14F, FontStyle.Bold);
		Button21.ForeColor = System.Drawing.SystemColors.ControlText;
		Button21.Image = ((System.Drawing.Image)(resources.GetObject("Button21.Image")));
		Button21.ImageIndex = -1;
		Button21.ImageList = null;
		Button21.Location = new System.Drawing.Point(32, 0);
		Button21.Name = "Button21";
		Button21.Size = new System.Drawing.Size(216, 40);
        Button21.TabIndex = 0;
		Button21.Text = "ΕΝΑΡΞΗ";
		Button21.Click += new System.EventHandler(Button21_Click);
		// 
		// Button22
		// 
        this.Button22.BackColor = System.Drawing.Color.WhiteSmoke;
		Button22.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		Button22.Font = new Font("Tahoma", 14F, FontStyle.Bold);
		Button22.ForeColor = System.Drawing.SystemColors.ControlText;
		Button22.Image = ((System.Drawing.Image)(resources.GetObject("Button22.Image")));
		Button22.ImageIndex = -1;
		Button22.ImageList = null;
		Button22.Location = new System.Drawing.Point(32, 48);
		Button22.Name = "Button22";
		Button22.Size = new System.Drawing.Size(216, 40);
        Button22.TabIndex = 1;
		Button22.Text = "Training mode";
		Button22.Click += new System.EventHandler(Button22_Click);
		// 
		// Button23
		// 
        this.Button23.BackColor = System.Drawing.Color.WhiteSmoke;
		Button23.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		Button23.Font = new Font("Tahoma", 14F, FontStyle.Bold);
		Button23.ForeColor = System.Drawing.SystemColors.ControlText;
		Button23.Image = ((System.Drawing.Image)(resources.GetObject("Button23.Image")));
		Button23.ImageIndex = -1;
		Button23.ImageList = null;
		Button23.Location = new System.Drawing.Point(32, 96);
		Button23.Name = "Button23";
		Button23.Size = new System.Drawing.Size(216, 40);
        Button23.TabIndex = 2;
		Button23.Text = "ΕΞΟΔΟΣ";
		Button23.Click += new System.EventHandler(Button23_Click);
		// 
		// panel1
		// 
        this.panel1.Controls.Add(this.linkLabel1);
		panel1.Controls.Add(Button21);
		panel1.Controls.Add(Button22);
		panel1.Controls.Add(Button23);
		panel1.Location = new System.Drawing.Point(16, 24);
		panel1.Name = "panel1";
		panel1.Size = new System.Drawing.Size(280, 165);
		// 
        // linkLabel1
        // 
        this.linkLabel1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
        this.linkLabel1.Location = new System.Drawing.Point(49, 145);
        this.linkLabel1.Name = "linkLabel1";
        this.linkLabel1.Size = new System.Drawing.Size(184, 20);
        this.linkLabel1.TabIndex = 3;
        this.linkLabel1.Text = "www.bratanix.com";
        this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		// Form1
		// 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.ClientSize = new System.Drawing.Size(318, 215);
		this.Controls.Add(panel1);
		this.MaximizeBox = false;
		this.Menu = mainMenu1;
		this.Name = "Form1";
		this.Text = "ORDER Plus CE2";
		this.Load += new System.EventHandler(Form1_Load);
		this.Activated += new System.EventHandler(Form1_Activated);
		this.Closing += new System.ComponentModel.CancelEventHandler(Form1_Closing);
		panel1.ResumeLayout(false);
		this.ResumeLayout(false);
	}
	#endregion

	/// The main entry point for the application.
	static void Main() 
	{ Application2.Run(new Form1()); }

    /// <summary>
    /// Each createTbl method fills a CREATE TABLE template whose only placeholder is {0}, the table
    /// name, and hands it to createDbTable. That method drops any existing table of that name
    /// first, so calling one of these on a live database empties that table.
    /// </summary>
    public static void createTblReseller(SqlCeCommand cmd)
    {
        String t1 = "reseller";
        String stmt = @"CREATE TABLE {0} (
  RESELID INT NOT NULL, 
  PASSWD  NVARCHAR(20), 
  RE_BARCODE NVARCHAR(100), 
  RE_NAME NVARCHAR(100), 
  PRIMARY KEY (RESELID) )";
        // A null cmd is allowed. createDbTable then opens its own command through Master, but only
        // for its own use, because the parameter is passed by value.
        Form1.createDbTable(cmd, t1, stmt);
    }

    /// <summary>
    /// PLANID defaults to 1 and is unique together with LOGIN. LOGIN alone is already the primary
    /// key, so the pair is unique anyway.
    /// </summary>
    public static void createTblIshopMbr(SqlCeCommand cmd)
    {
        String t1 = "ishop_mbr";
        String stmt = @"CREATE TABLE {0} (
  LOGIN NVARCHAR(20) NOT NULL default 'L1',
  PASSWORD NVARCHAR(10) NOT NULL default '',
  COMPANY NVARCHAR(40) NOT NULL default '',
  TRKEY NVARCHAR(65),
  BASEDISC numeric(15,2) NOT NULL default '0.00',
  PRLISTNO INT,
  RESELID INT,
  CSALESGRP1 INT,
  PLANID INT default '1',
  MINORDER numeric(15,4) NOT NULL default '0.00',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (LOGIN),
  UNIQUE (PLANID,LOGIN) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblIshopCtg(SqlCeCommand cmd)
    {
        String t1 = "ishop_ctg";
        String stmt = @"CREATE TABLE {0} (
  PAGENO nvarchar(20) NOT NULL default '',
  VIEWSEQ nvarchar(20) NOT NULL default '',
  ABBREV nvarchar(20) NOT NULL default '',
  TITLE nvarchar(60) NOT NULL default '',
  COLOR nvarchar(10) NOT NULL default '',
  BGCOLOR nvarchar(10) NOT NULL default '',
  FONTSIZE int NOT NULL default '0',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (PAGENO),
  UNIQUE (VIEWSEQ, PAGENO) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblIshopItem(SqlCeCommand cmd)
    {
        String t1 = "ishop_item";
        // The only table here with secondary indexes on item data: idx1 serves lookups by name and
        // idx2 serves ordering by VIEWSEQ, each with CODE as a tiebreaker.
        String stmt = @"CREATE TABLE {0} (
  PAGENO nvarchar(20) NOT NULL default '1',
  PAGENO2 nvarchar(20) NOT NULL default '',
  VIEWSEQ nvarchar(20) NOT NULL default 'z',
  COLOR nvarchar(10) NOT NULL default '',
  BGCOLOR nvarchar(10) NOT NULL default '',
  FONTSIZE int NOT NULL default '0',
  CODE nvarchar(20) NOT NULL default '',
  BARCODE nvarchar(40) NOT NULL default '',
  NAME nvarchar(50) NOT NULL default 'Unavailable',
  TRKEY nvarchar(75) default NULL,
  VATCAT tinyint NOT NULL default '2',
  PRICE1 numeric(15,4) NOT NULL default '0.0000',
  PRICE2 numeric(15,4) NOT NULL default '0.0000',
  MAXDISCOUNT numeric(15,4) NOT NULL default '0.0000',
  STDPRICE numeric(15,4) NOT NULL default '0.0000',
  UNIT nvarchar(20) NOT NULL default '',
  AVAILABLE int NOT NULL default '0',
  COUVER tinyint NOT NULL default '0',
  LISTINCAT tinyint NOT NULL default '1',
  ILOCKED tinyint NOT NULL default '0',
  WEIGHTINP tinyint NOT NULL default '0',
  INFO nvarchar(255) NOT NULL default '',
  ISALESGRP1 int default NULL,
  ISALESOMA1 nvarchar(10) default NULL,
  STOMADA int NOT NULL default '0',
  STGRP int NOT NULL default '0',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (CODE) )";
        // The null check is repeated here, and not left to createDbTable, because this method goes
        // on to use cmd for the index statements. A command created inside createDbTable would
        // never reach this variable.
        if (cmd == null)
        {
            Master.connect();
            cmd = Master.createCommand();
        }
        Form1.createDbTable(cmd, t1, stmt);
        // The index statements are not guarded. If the table could not be created, ExecuteNonQuery
        // throws to the caller. Inside CreateDbTables that exception is caught by the outer
        // handler, and the remaining tables in that pass are not checked.
        cmd.CommandText = String.Format("CREATE INDEX idx1 ON {0} " + 
"(NAME,CODE)",t1);
        cmd.ExecuteNonQuery();
        cmd.CommandText = String.Format("CREATE INDEX idx2 ON {0} " +
"(VIEWSEQ,CODE)",t1);
        cmd.ExecuteNonQuery();
    }

    public static void createTblIshopPager(SqlCeCommand cmd)
    {
        String t1 = "ishop_pager";
        // The primary key is the pair (PAGEX, CODE), so one item code can appear on several pages
        // but only once per page.
        String stmt = @"CREATE TABLE {0} (
  PAGEX nvarchar(20) NOT NULL default '1',
  VIEWSEQ nvarchar(20) NOT NULL default 'z',
  CODE nvarchar(20) NOT NULL default '',
  NAME nvarchar(50) NOT NULL default '',
  PRIMARY KEY  (PAGEX,CODE) )";
        // Same pattern as ishop_item: the command must exist here because the two CREATE INDEX
        // statements run on it after the table is built.
        if (cmd == null)
        {
            Master.connect();
            cmd = Master.createCommand();
        }
        Form1.createDbTable(cmd, t1, stmt);
        cmd.CommandText = String.Format("CREATE INDEX idx1 ON {0} " + 
"(PAGEX,NAME,CODE)",t1);
        cmd.ExecuteNonQuery();
        cmd.CommandText = String.Format("CREATE INDEX idx2 ON {0} " +
"(PAGEX,VIEWSEQ,CODE)", t1);
        cmd.ExecuteNonQuery();
    }

    public static void createTblIshopPricing(SqlCeCommand cmd)
    {
        String t1 = "ishop_pricing";
        String stmt = @"CREATE TABLE {0} (
  CODE nvarchar(20) NOT NULL default '',
  PRLISTNO int NOT NULL default '0',
  PRICE numeric(15,4) default NULL,
  PRIC2 numeric(15,4) NOT NULL default '0.0000',
  DISCOUNT numeric(10,4) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (CODE,PRLISTNO) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblIshopPriseason(SqlCeCommand cmd)
    {
        String t1 = "ishop_priseason";
        String stmt = @"CREATE TABLE {0} (
  FROMDAY DATETIME NOT NULL,
  TILLDAY DATETIME NOT NULL,
  DELTA numeric(10,4) NOT NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (FROMDAY) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblIshopSubitem(SqlCeCommand cmd)
    {
        String t1 = "ishop_subitem";
        String stmt = @"CREATE TABLE {0} (
  CODE nvarchar(20) NOT NULL default '',
  SUBCODE nvarchar(20) NOT NULL default '',
  UCODE nvarchar(40) NOT NULL default '',
  SUBCOLOR nvarchar(40) NOT NULL default '',
  SUBSIZE nvarchar(20) NOT NULL default '',
  SUBWIDTH numeric(10,3) default NULL,
  SUBHEIGHT numeric(10,3) default NULL,
  SUBDEPTH numeric(10,3) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (CODE,SUBCODE) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblIshopXtra(SqlCeCommand cmd)
{
        String t1 = "ishop_xtra";
        // XTRID is filled by the database through IDENTITY. The UNIQUE constraint stops the same
        // extra being attached twice to one item and subitem pair.
        String stmt = @"CREATE TABLE {0} (
  XTRID int NOT NULL IDENTITY,
  XDBID int NOT NULL default '0',
  CODE nvarchar(20) NOT NULL default '',
  SUBCODE nvarchar(20) NOT NULL default '',
  VIEWSEQ nvarchar(20) NOT NULL default '',
  XTRCODE nvarchar(20) NOT NULL default '',
  XTRSUBCODE nvarchar(20) NOT NULL default '',
  XTYPE smallint NOT NULL default '1',
  PRICE1 numeric(15,4) default NULL,
  PRICE2 numeric(15,4) default NULL,
  QUANTITY numeric(15,2) NOT NULL default '0.00',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY (XTRID),
  UNIQUE (CODE,SUBCODE,XTRCODE,XTRSUBCODE) )";
        // Needed for the same reason as in createTblIshopItem: the index statement below runs on
        // cmd after the table is created.
        if (cmd == null)
        {
            Master.connect();
            cmd = Master.createCommand();
        }
        Form1.createDbTable(cmd, t1, stmt);
        cmd.CommandText = String.Format("CREATE INDEX idx1 ON {0} " +
"(CODE,SUBCODE,VIEWSEQ,XTRCODE,XTRSUBCODE)", t1);
        cmd.ExecuteNonQuery();
}

    public static void createTblReselpref(SqlCeCommand cmd)
    {
        String t1 = "reselpref";
        String stmt = @"CREATE TABLE {0} (
  RESELID int NOT NULL default '0',
  PNAME nvarchar(64) NOT NULL default '',
  PVALUE nvarchar(255) NOT NULL default '',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (RESELID,PNAME) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblMenurep(SqlCeCommand cmd)
    {
        String t1 = "menurep";
        String stmt = @"CREATE TABLE {0} (
  AGENTID int NOT NULL default '0',
  MENUTYPE int NOT NULL default '0',
  MENUID int NOT NULL default '0',
  MENUDES nvarchar(100) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (MENUTYPE,MENUID) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    public static void createTblAgentMain(SqlCeCommand cmd)
    {
        String t1 = "agent_main";
        String stmt = @"CREATE TABLE {0} (
  PNAME nvarchar(64) NOT NULL default '',
  PVALUE nvarchar(255) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (PNAME) )";
        Form1.createDbTable(cmd, t1, stmt);
    }

    /// <summary>
    /// Drop, then create. A failed DROP is ignored, because on a fresh database the table does not
    /// exist yet. A failed CREATE is shown in a message box and not thrown, so callers carry on as
    /// if it had worked.
    /// </summary>
    private static void createDbTable(SqlCeCommand cmd,String t1,String stmt)
    {
        // This only replaces the local copy of the parameter. The caller's variable stays null.
        if (cmd == null)
        {
            Master.connect();
            cmd = Master.createCommand();
        }
        try
        {
            cmd.CommandText = String.Format("DROP TABLE {0}", t1);
            cmd.ExecuteNonQuery();
        }
        catch
        {
        }
        try
        {
            // String.Format treats any brace in stmt as a placeholder, so the templates may
            // contain braces only as {0}.
            cmd.CommandText = String.Format(stmt, t1);
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            MessageBox.Show("Error creating table " + t1 + ex.Message);
        }
    }

    /// <summary>
    /// Opens a separate connection from Master.costr, reads every table name once, and creates only
    /// the tables that are missing. Existing tables are left as they are; new columns for older
    /// order tables are added later by check_table_ordmain and check_fstatus_ordline. needSync
    /// records whether anything was created.
    /// </summary>
    private static void CreateDbTables(bool alertForSync)
    {
        SqlCeConnection conn = new SqlCeConnection(Master.costr);
        ArrayList tables = new ArrayList();
        String t1;
        String stmt;
        bool needSync = false;
        try
        {
            conn.Open();
            SqlCeCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT * FROM INFORMATION_SCHEMA.TABLES";
            SqlCeDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
               // ArrayList.Contains compares the names with exact, case-sensitive string equality,
               // so every literal below must match the stored name character for character.
               tables.Add((String) rdr["TABLE_NAME"]);
            }
            rdr.Close();
            t1 = "reseller";
            if (!tables.Contains(t1))
            {
                // Any table that had to be created is empty, so its data must come from a sync.
                // The flag is collected here and reported once, at the end.
                needSync = true;
                createTblReseller(cmd);
            }
            t1 = "ishop_mbr";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopMbr(cmd);
            }
            t1 = "ishop_ctg";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopCtg(cmd);
            }
            t1 = "ishop_item";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopItem(cmd);
            }
            t1 = "ishop_pager";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopPager(cmd);
            }
            t1 = "ishop_pricing";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopPricing(cmd);
            }
            t1 = "ishop_priseason";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopPriseason(cmd);
            }
            t1 = "ishop_subitem";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopSubitem(cmd);
            }
            t1 = "ishop_xtra";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblIshopXtra(cmd);
            }
            t1 = "reselpref";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblReselpref(cmd);
            }
            t1 = "menurep";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblMenurep(cmd);
            }
            t1 = "agent_main";
            if (!tables.Contains(t1))
            {
                needSync = true;
                createTblAgentMain(cmd);
            }
            // ORDER_MAIN_EX
            t1 = "order_main_ex";
            // The order header and order line tables are built inline here rather than through
            // createTbl methods. They hold orders taken on the device, so they are dropped and
            // recreated only when they are missing.
            if (!tables.Contains(t1))
            {
                needSync = true;
                stmt = @"CREATE TABLE {0} (
  LOCALID INT NOT NULL,
  ORDERID INT NOT NULL DEFAULT 0,
  RESELID INT NOT NULL DEFAULT 0,
  MBR_LOGIN nvarchar(20),
  LOGTIME DATETIME,
  FILOROOM nvarchar(20),
  FILOACCOUNT nvarchar(50),
  FILOPRLIST INT,
  DISCOUNT numeric(15,4) NOT NULL DEFAULT 0.0,
  ISLOCKED smallint NOT NULL default 0,
  PRIMARY KEY (LOCALID) )";
                Form1.createDbTable(cmd, t1, stmt);
                // Lets the ORDERID lookups, which map a server order back to a local one, avoid a
                // full scan.
                cmd.CommandText = String.Format("CREATE INDEX idx1 ON {0} " +
                    "(ORDERID)", t1);
                cmd.ExecuteNonQuery();
            }
            // ORDER_LINE_EX
            t1 = "order_line_ex";
            if (!tables.Contains(t1))
            {
                needSync = true;
                // One order line can have several rows: SUBID 0 is the line itself and higher
                // SUBID values are rows attached to it. The primary key (LOCALID, ORDLINE, SUBID)
                // keeps them apart.
                stmt = @"CREATE TABLE {0} (
  LOCALID INT NOT NULL,
  ORDLINE INT NOT NULL,
  SUBID INT NOT NULL DEFAULT 0,
  STATEX INT NOT NULL DEFAULT 0,
  PRINTX INT NOT NULL DEFAULT 0,
  ISTICKET TINYINT NOT NULL DEFAULT 0,
  ICODE nvarchar(20) NOT NULL, 
  ISUBCODE nvarchar(20) NOT NULL, 
  QUANTITY numeric(15,4) NOT NULL DEFAULT 0.0,
  PRICE numeric(15,4) NOT NULL DEFAULT 0.0,
  DISC numeric(15,4) NOT NULL DEFAULT 0.0, 
  COMMENTS nvarchar(255) NOT NULL DEFAULT '', 
  PRIMARY KEY (LOCALID, ORDLINE, SUBID) )";
                Form1.createDbTable(cmd, t1, stmt);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        finally
        {
            // Runs on both success and failure, so the schema connection is never left open,
            // whatever happens to Master's own connection.
            conn.Close();
        }
        // A warning appears only when the caller asked for one and at least one table was created
        // during this pass.
        if (alertForSync)
            if (needSync)
            {
                Master.ShowMessage("Χρειάζεται συγχρονισμός!");
            }
    }

    /// <summary>
    /// Reads KEY=VALUE lines; the value runs to the end of the line. A line with no '=' sign, or
    /// an unknown key, is skipped.
    /// </summary>
    private void ReadIniFile()
    {
        StreamReader sr = null;
        try
        {
            FileInfo fi = new FileInfo(Master.IniFile);
            if (fi.Exists)
            {
                sr = new StreamReader(Master.IniFile);
                String buf;
                while ((buf = sr.ReadLine()) != null)
                {
                    String line = buf.Trim();
                    // A limit of 2 splits only at the first '=', so the value may itself contain
                    // '='. Example: "SYNCPWD=a=b" gives the key SYNCPWD and the value "a=b". The
                    // key is not trimmed on its own, so "HOSTIP =x" has the key "HOSTIP " and
                    // matches no case.
                    String[] splited = line.Split(new char[] { '=' }, 2);
                    if (splited.Length == 2)
                    {
                        switch (splited[0])
                        {
                            case "HOSTIP":
                                Master.hostIP = splited[1];
                                break;
                            case "SYNCUSR":
                                Master.syncUsr = splited[1];
                                break;
                            case "SYNCPWD":
                                Master.syncPwd = splited[1];
                                break;
                            case "INITROT":
                                try
                                {
                                    // A value that does not parse falls back to 0. Form1_Load
                                    // reads 0 as "rotate to 90" and any other value as "rotate to
                                    // 270".
                                    Master.initialRotation = int.Parse(splited[1]);
                                }
                                catch
                                {
                                    Master.initialRotation = 0;
                                }
                                break;
                            case "RECOVROT":
                                try
                                {
                                    // Any non-zero integer gives true and "0" gives false. A value
                                    // that does not parse gives true, so the screen is then
                                    // restored on close.
                                    Master.recoverRotation = Convert.ToBoolean(int.Parse(splited[1]));
                                }
                                catch
                                {
                                    Master.recoverRotation = true;
                                }
                                break;
                            case "LOCALORDONLY":
                                // This case has no try block. A value that is not an integer
                                // throws out of ReadIniFile after the finally block runs, and the
                                // exception reaches the constructor.
                                Master.localOrdersOnly = Convert.ToBoolean(int.Parse(splited[1]));
                                break;
                            case "LVTABLES":
                                Master.lvtables= splited[1];
                                break;
                        }
                    }
                }
            }
        }
        finally
        {
            // Runs even if reading failed, so the file is closed and hostIP always ends up set.
            if (sr != null)
            {
                sr.Close();
            }
            // Any blank or missing HOSTIP value is replaced with a fixed default host, so the URLs
            // built later always have a host part.
            if (Master.hostIP == null || Master.hostIP.Trim() == String.Empty)
            {
                Master.hostIP = "192.168.0.1";
            }
        }
    }

	/// <summary>
	/// Close raises the Closing event, so Form1_Closing waits for the background thread before
	/// Application.Exit runs.
	/// </summary>
	private void menuItem2_Click(object sender, System.EventArgs e)
	{
		//close all forms
		this.Close();
		Application.Exit();
	}

	private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
	{
        // Asks the background thread to stop, then blocks the close until it reports that it has
        // stopped, polling every 200 ms. Messages are still handled meanwhile, because the
        // background thread invokes this thread to draw its progress.
        iAsyncProc.stop = true;
        // Full screen is left first, so that restoring the rotation and the waiting loop below
        // happen with normal window bounds.
        GoNormalScreen();
        ScreenMode scr = new ScreenMode();
        // The screen is reset to mode 0 only when the ini file allows it and the device is not
        // already in that mode.
        if (Master.recoverRotation && scr.QueryMode() != 0)
        {
            scr.ChangeMode(0);
        }
        // iAsyncProc.stopped must eventually become true. Until then the window stays open, even
        // though stop has been requested.
        while (iAsyncProc.stopped == false)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(200);
        }
	}

    /// <summary>
    /// On devices that support rotation and sit in mode 0 with a screen taller than it is wide,
    /// this turns the screen to landscape. Example: with bounds 240x320 and INITROT=0 it calls
    /// ChangeMode(90); with INITROT=1 it calls ChangeMode(270). Then it prepares the database and
    /// starts the background thread.
    /// </summary>
    private void Form1_Load(object sender, System.EventArgs e)
    {
        ScreenMode scr = new ScreenMode();
 		bool hasScreenAngle = scr.CanChangeMode();
        if (hasScreenAngle)
        {
            int currAngle = scr.QueryMode();

            // Both bounds are read from PrimaryScreen.Bounds before any rotation, so the
            // comparison reflects the current portrait or landscape state.
            if (hasScreenAngle && currAngle == 0)
            {
                Rectangle rc = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                if (rc.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
                {
                    if (Master.initialRotation == 0)
                    {
                        scr.ChangeMode(90);
                    }
                    else
                    {
                        scr.ChangeMode(270);
                    }
                }
            }
        }

        //
        // clean up memory
        //
        System.GC.Collect();

        //
        // create the database
        //
        checkForDatabase(true);
        //
        // now start background
        //
        System.GC.Collect();
        // The thread runs a static procedure and shares only iAsyncProc's stop and stopped flags
        // with this form.
        bgcom = new Thread( new ThreadStart(iAsyncProc.iAsyncThrdProc ));
        bgcom.Start();
    }

	private void GoFullScreen()
	{
		// The border is removed before FSEngine takes over the screen, so the form can then be
		// stretched to the full screen height from the top edge.
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		if (fse == null)
		{
			fse = new FSEngine();
			fse.InitFullScreen();
		}
		fse.DoFullScreen(true);
		this.Top = 0;
		this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
		this.Refresh();
	}

	private void GoNormalScreen()
	{
		if (fse != null)
			fse.DoFullScreen(false);
		// Uses the working area rather than the full bounds, so the normal window does not cover
		// the system bars.
		this.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top;
		this.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
		// Dropping the engine here means the next GoFullScreen creates and initialises a new one.
		fse = null;
		this.Refresh();
	}

	private void menuItem4_Click(object sender, System.EventArgs e)
	{
		// Shown modally, and disposed right after it closes, so nothing from the dialog stays
		// alive between uses.
		FormSetup fpref = new FormSetup();
		fpref.ShowDialog();
        fpref.Dispose();
        System.GC.Collect();
	}

    private void Button23_Click(object sender, System.EventArgs e)
    {
        // Closes only after a yes/no confirmation. Like the Exit menu item, it then goes through
        // Form1_Closing.
        if (Master.ShowMessageYN("Θέλετε πράγματι να κλείσει η εφαρμογή;"))
        {
            this.Close();
            Application.Exit();
        }
    }

    /// <summary>
    /// Returns true when the logged-in member (Master.login) already has at least one order header
    /// stored locally. The main loop uses this to offer an existing order instead of starting a new
    /// one. The scalar is cast straight to int, matching the type of COUNT(*).
    /// </summary>
    private bool table_pending()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        // With no command there is nothing to check, so the answer is "no pending order" and not
        // an error.
        if (cmd == null)
        {
            return false;
        }
        cmd.CommandText = "SELECT COUNT(*) FROM order_main_ex WHERE MBR_LOGIN=@p1";
        cmd.Parameters.Add(new SqlCeParameter("@p1", Master.login));
        int resok = (int) Master.executeScalar(cmd, 0);
        return resok > 0;
    }

    /// <summary>
    /// Compares the reseller stored on the current order (Master.localid) with the logged-in
    /// reseller. When they differ, the user may confirm and continue; false means the user declined
    /// or there was no command.
    /// </summary>
    public bool resellerAccepted()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        if (cmd == null)
        {
            return false;
        }
        cmd.CommandText = String.Format(
"SELECT RESELID FROM order_main_ex T1 WHERE localid={0}", Master.localid);
        // Master.localid is an int, so formatting it into the SQL cannot add quotes or extra
        // clauses.
        int resok = (int)Master.executeScalar(cmd, -1);
        if (resok != Master.reselId)
        {
            String s = String.Format(
"Η παραγγελία ανήκει στον πωλητή #{0}.\r\nΣυνέχεια;",resok);
            if (!Master.ShowMessageYN(s))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts a working session. The reseller, member and item tables must exist and hold rows, and
    /// the other tables must exist; missing columns are added to the order tables along the way.
    /// After the license check the form goes full screen and loops: keypad login, choose or resume
    /// an order, and open the sales form, until the keypad is cancelled. It does not return before
    /// that loop ends.
    /// </summary>
    private void Button21_Click(object sender, System.EventArgs e)
    {
      bool invalidDb = true;
      // Check first for database file readiness
      String invmsg = null;
      // FileChecker takes its snapshot of table names once, when it is constructed. Each step
      // below only changes which table tableExists and countrecs look at.
      FileChecker fchecker = null;
      Master.connect();
      if (Master.connected)
      {
        fchecker = new FileChecker();
        fchecker.table = "reseller";
        // Thanks to short-circuit evaluation, countrecs runs only for a table that exists, because
        // it builds its COUNT query from the table name.
        if(!fchecker.tableExists() || fchecker.countrecs == 0)
        {
            invmsg = "Αρχείο [Πωλητές] άδειο.";
        }
        else
        {
              fchecker.table = "ishop_mbr";
              if(!fchecker.tableExists() || fchecker.countrecs == 0)
              {
                    invmsg = "Αρχείο [Τραπέζια] άδειο.";
              }
              else
              {
                    fchecker.table = "ishop_item";
                    if(!fchecker.tableExists() || fchecker.countrecs == 0)
                    {
                          invmsg = "Αρχείο [Είδη] άδειο.";
                    }
                    else
                    {
                          // From here on only existence is checked. These tables may be empty and
                          // the session still starts.
                          fchecker.table = "ishop_ctg";
                          if(fchecker.tableExists())
                          {
                                fchecker.table = "ishop_subitem";
                                if(fchecker.tableExists())
                                {
                                      fchecker.table = "ishop_pricing";
                                      if(fchecker.tableExists())
                                      {
                                            fchecker.table = "ishop_priseason";
                                            if(fchecker.tableExists())
                                            {
                                                  fchecker.table = "ishop_xtra";
                                                  if(fchecker.tableExists())
                                                  {
                                                        fchecker.table = "order_main_ex";
                                                        if (fchecker.tableExists())
                                                        {
                                                          // The order header table gets its column upgrade as
                                                          // soon as it is known to exist, before the line
                                                          // table is looked at.
                                                          check_table_ordmain();
                                                          fchecker.table = "order_line_ex";
                                                          if (fchecker.tableExists())
                                                          {
                                                            check_fstatus_ordline();
                                                            fchecker.table = "reselpref";
                                                            if (fchecker.tableExists())
                                                            {
                                                              fchecker.table = "agent_main";
                                                              if (fchecker.tableExists())
                                                              {
                                                                // The only point where the database counts as valid:
                                                                // every table in the chain was found. If
                                                                // Master.connected was false, the chain never runs
                                                                // and invalidDb stays true.
                                                                invalidDb = false;
                                                              }
                                                            }
                                                          }
                                                        }
                                                  }
                                            }
                                      }
                                }
                          }
                    }
              }
        }
      }
      // free the checker
      if (fchecker != null)
      {
        fchecker.cleanup();
      }
      //
      // check database
      //
      if (invalidDb)
      {
        // invmsg is null when the tables merely failed to exist or there was no connection. Adding
        // a string to null in C# gives just that string, so the message is then the sync notice
        // alone. When an empty table was found, its name comes first on its own line.
        String msg = invmsg;
        if (msg != null)
        {
          msg += "\r\n";
        }
        msg += "Χρειάζεται συγχρονισμός!";
        Master.ShowMessage(msg);
        return;
      }
      //
      // check license
      //
      cOF_LICRET licret = cOF_LICENSE.show_form(false, 0, LicenseAppName, 
        LicenseAppVers, null, null);
      // An expired license ends the start here, unless a marker file with a fixed name exists in
      // Master.IniPath. In that case the session still starts after the warning.
      if (licret == cOF_LICRET.OF_LIC_EXPIRED)
      {
          Master.ShowMessage("Χρειάζεται ανανέωση της άδειάς σας!");
          if (!File.Exists(Master.IniPath + "IH32003"))
          {
              return;
          }
      }
      else if(licret == cOF_LICRET.OF_LIC_TOEXPIRE)
      {
          // A license that is about to expire only triggers a warning. The session carries on.
          Master.ShowMessage("Η άδειά σας λήγει σε λιγότερο από 1 μήνα!");
      }
      //
      // program can continue
      //
      this.panel1.Visible = false;
      // Runs after the panel is hidden, so the full-screen form shows nothing of the start buttons
      // behind the modal dialogs.
      GoFullScreen();
      //
      FormKeypad fkeypad = new FormKeypad();
      // The first login uses level 0. The lines below switch it to 2 after a successful login, so
      // every later round uses level 2.
      fkeypad.level = 0; // ADMIN_OR_USER
      //
      while (true)
      {
        // Per-order Master state is cleared at the start of every round, so nothing from the
        // previous order, room or discount carries over to the next login.
        Master.localid = 0;
        Master.room = "";
        Master.account = "";
        Master.payMethod = 0;
        Master.in_house = 0;
        Master.priceListEx = 0;
        Master.discount = 0.0;
        Master.didResync = 0;
        if (fkeypad.level != 0)
        {
          fkeypad.level = 2; // USER
        }
        fkeypad.input = "";
        fkeypad.ShowDialog();
        // Cancelling the keypad is the only way out of the loop. It leads to the cleanup that
        // restores the normal screen and the start panel.
        if (!fkeypad.ok)
        { 
            break; 
        }
        // at this point we have a user only
        fkeypad.level = 2; // USER
        //
        // check for order already started
        //
        if (Master.localid == 0)
        {
          Master.discount = 0.0;
          Master.refresh_order_list();
          // When the member already has stored orders, the keypad asks which one to resume.
          // Declining starts a new round at the login.
          if (table_pending())
          {
            fkeypad.ok = false;
            fkeypad.ask_for_existing(true);
            if (!fkeypad.ok)
            { 
              continue; 
            }
          }
        }
        // resync order if required
        if (Master.localid > 0)
        {
            // A failed resync only shows a warning. The round still goes on to the sales form with
            // whatever data is stored locally.
            if (!Master.resync_order())
            {
                Master.ShowMessage("Δεν μπόρεσα να συγχρονίσω την παραγγελία!\nΙσως να λείπουν δεδομένα.");
            }
            else if (!Master.training && !Master.localOrdersOnly)
            {
                // The reseller check applies only to real, server-synced sessions. Training and
                // local-orders-only modes skip it.
                if (!resellerAccepted())
                {
                    continue;
                }
            }
        }
        //
        // check for filoxenia
        //
        if (Master.isFiloxenia)
        {
          // Bit 1 of needAskForRoom asks for the room at order start, with the keypad at level 5
          // prefilled with the current room. Otherwise a price list is chosen. Bit 2 is checked
          // separately in payout_order.
          if ((Master.needAskForRoom & 1) == 1)
          {
            fkeypad.input = Master.room;
            fkeypad.level = 5;
            fkeypad.ShowDialog();
            if (!fkeypad.ok)
            { 
              continue; 
            }
          }
          else
          {
            if (!fkeypad.get_pricelist())
            {
              continue;
            }
          }
        }
        // Only an existing order (localid not 0) has a header to update, so a new order skips this
        // call.
        if (Master.localid != 0 && Master.isFiloxenia)
        {
            Master.update_filo_master(true);
        }
        //
        Form frmsales = new FormSales();
        // Modal, so the loop waits here until the sales form is closed and then goes back to the
        // keypad for the next login.
        frmsales.ShowDialog();
        frmsales.Dispose();
        System.GC.Collect();
      }
      fkeypad.Dispose();
      System.GC.Collect();
      this.GoNormalScreen();
      this.panel1.Visible = true;
    }

    /// <summary>
    /// Brings an order_main_ex table from an older database up to the current layout by adding
    /// DISCOUNT and ISLOCKED when they are missing. Existing rows get the column defaults.
    /// </summary>
    private void check_table_ordmain()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        if (cmd == null)
        {
            return;
        }
        cmd.CommandText = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='order_main_ex' ";
        bool hasDiscount = false;
        bool isLocked = false;
        try
        {
            SqlCeDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                // The column names are compared with exact, case-sensitive equality against the
                // upper-case names used in the CREATE TABLE statement.
                if ((String)rdr[0] == "DISCOUNT")
                {
                    hasDiscount = true;
                }
                else if ((String)rdr[0] == "ISLOCKED")
                {
                    isLocked = true;
                }
            }
            // The reader must be closed before the same command is reused for ALTER TABLE.
            rdr.Close();
            if (!hasDiscount)
            {
                cmd.CommandText = "ALTER TABLE order_main_ex ADD DISCOUNT numeric(15,4) NOT NULL DEFAULT 0.0";
                Master.executeNonQuery(cmd);
            }
            if (!isLocked)
            {
                cmd.CommandText = "ALTER TABLE order_main_ex ADD ISLOCKED smallint NOT NULL default 0";
                Master.executeNonQuery(cmd);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        finally
        {
            // The command is disposed on every path through the try block, because each call here
            // creates a new one through Master.createCommand.
            cmd.Dispose();
        }
    }

    /// <summary>
    /// Same upgrade pattern as check_table_ordmain, for the COMMENTS column of order_line_ex. The
    /// loop stops as soon as the column is seen.
    /// </summary>
    private void check_fstatus_ordline()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        if (cmd == null)
        {
            return;
        }
        cmd.CommandText = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='order_line_ex' ";
        bool hasComments = false;
        try
        {
            SqlCeDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                if ((String)rdr[0] == "COMMENTS")
                {
                    hasComments = true;
                    break;
                }
            }
            rdr.Close();
            if (!hasComments)
            {
                cmd.CommandText = "ALTER TABLE order_line_ex ADD COMMENTS nvarchar(255) NOT NULL DEFAULT '' ";
                Master.executeNonQuery(cmd);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
        finally
        {
            cmd.Dispose();
        }
    }

    private void Button22_Click(object sender, System.EventArgs e)
    {
        // The flag stays set for the whole session, because Button21_Click returns only once the
        // keypad loop has ended. While it is set, execute_order, issue_receipt and payout_order
        // skip the network and act as if the server had accepted.
        Master.training = true;
        Button21_Click(sender, e);
        Master.training = false;
    }

    private void menuItem5_Click(object sender, System.EventArgs e)
    {
        FormSync fs = new FormSync();
        // Every item in the sync form is selected and the sync handler runs directly, so "Sync
        // all" needs no input. Show is non-modal, and the form is disposed as soon as the handler
        // returns.
        fs.checkAll();
        fs.Show();
        fs.buttonSync_Click(null, null);
        fs.Dispose();
        System.GC.Collect();
    }

    private void menuItem8_Click(object sender, System.EventArgs e)
    {
        ScreenMode scr = new ScreenMode();
        int currAngle = scr.QueryMode();
        // Only mode 1 and mode 4 are switched, to 270 and 90 respectively. Any other value leaves
        // the screen as it is.
        if (currAngle == 1)
        {
            scr.ChangeMode(270);
        }
        else if (currAngle == 4)
        {
            scr.ChangeMode(90);
        }
        System.GC.Collect();
    }

    private void menuItem10_Click(object sender, System.EventArgs e)
    {
        // Shows the version number of the running assembly, the one that contains this form.
        Master.ShowMessage(
    "Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
    }

    private void menuItem11_Click(object sender, System.EventArgs e)
    {
        // The same license call as at session start, but with true as the first argument.
        cOF_LICENSE.show_form(true, 0, LicenseAppName, LicenseAppVers, null, null);
    }

    /// <summary>
    /// Deletes one order's header and all its lines inside a single transaction, so either both
    /// deletes are kept or, after a failure and Rollback, neither is. If a command or the
    /// transaction cannot be created, it returns without deleting anything.
    /// </summary>
    public static void remove_recs_lid(int localid)
    {
        Master.connect();
        SqlCeCommand cmd1 = Master.createCommand();
        if (cmd1 == null)
        {
            return;
        }
        SqlCeCommand cmd2 = Master.createCommand();
        if (cmd2 == null)
        {
            return;
        }
        SqlCeTransaction tran = Master.beginTransaction();
        if (tran == null)
        {
            return;
        }
        cmd1.CommandText = String.Format(
            "DELETE FROM order_main_ex WHERE LOCALID={0}",localid);
        cmd1.Transaction = tran;
        cmd2.CommandText = String.Format(
            "DELETE FROM order_line_ex WHERE LOCALID={0}", localid);
        cmd2.Transaction = tran;
        try
        {
            cmd1.ExecuteNonQuery();
            cmd2.ExecuteNonQuery();
            tran.Commit();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            tran.Rollback();
        }
    }

    /// <summary>
    /// Turns a reply from the order-execution request into an order id (ret) and a map from order
    /// line number to status (olistatus). Lines it does not recognise, and values that do not
    /// parse, are ignored.
    /// </summary>
    private static void process_execOrdRet(String s1,
        ref NameValueCollection olistatus, ref int ret)
    {
        // Splits on both CR and LF, so a CRLF reply yields empty entries between lines; those fail
        // the two-part check and are skipped.
        // s1 is, for example, "ORDERID=3456\r\nORDLINE=1/2/1\r\nORDLINE=2/1/1".
        String[] lines = s1.Split(new char[] { '\r', '\n' });
        char[] EQUALS = new char[1] { '=' };
        char[] SLASH = new char[1] { '/' };
        int n = lines.Length;
        for (int i = 0; i < n; i++)
        {
            String[] splited = lines[i].Split(EQUALS);
            if (splited.Length == 2 && splited[0] == "ORDERID")
            {
                try
                {
                    // If the ORDERID value does not parse, ret keeps whatever value the caller
                    // passed in; execute_order passes -1.
                    ret = int.Parse(splited[1]);
                }
                catch
                {
                }
            }
            else if (splited.Length == 2 && splited[0] == "ORDLINE")
            {
                String[] splited2 = splited[1].Split(SLASH);
                if (splited2.Length == 3) // ordline = (ordline/ordlstatus/istickstatus)
                {
                    try
                    {
                        int listatus = 0;
                        int ordlstatus = int.Parse(splited2[1]);
                        int istickstatus = int.Parse(splited2[2]);
                        if (ordlstatus > 0)
                        {
                            listatus = 1;
                        }
                        if (istickstatus > 0)
                        {
                            listatus = 2;
                        }
                        olistatus.Add(splited2[0], listatus.ToString());
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    public static void execute_order()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        if (cmd == null)
        {
            return;
        }
        int orderid;
        cmd.CommandText = String.Format(
@"SELECT ORDERID FROM order_main_ex WHERE LOCALID={0}",Master.localid);
        Object oobj = Master.executeScalar(cmd, null);
        // Both a missing row and a NULL ORDERID end the call with a message, before the cast to
        // int can throw.
        if (oobj == null || oobj.Equals(DBNull.Value))
        {
            Master.ShowMessage("Δεν υπάρχει τέτοια παραγγελία!");
            return;
        }
        orderid = (int)oobj;
        //
        // find items to execute
        //
        ArrayList ordlines = new ArrayList();
        // Picks only the main lines (SUBID=0) whose STATEX is still 0. The next query then pulls
        // every row, SUBID 0 or higher, of those lines.
        cmd.CommandText = String.Format(
@"SELECT ORDLINE FROM order_line_ex WHERE LOCALID={0} AND SUBID=0 AND STATEX=0 ORDER BY ORDLINE",Master.localid);
        cmd.Parameters.Clear();
        SqlCeDataReader rdr;
        try
        {
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                ordlines.Add(rdr["ORDLINE"].ToString());
            }
            rdr.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            return;
        }
        if (ordlines.Count == 0)
        {
            Master.ShowMessage("Δεν υπάρχουν είδη για εκτέλεση!");
            return;
        }
        DataSet ds = new DataSet();
        cmd.CommandText = String.Format(
@"SELECT * FROM order_line_ex WHERE LOCALID={0} AND ORDLINE IN ( {1} ) ORDER BY ORDLINE, SUBID", Master.localid, String.Join(",", (String[])ordlines.ToArray(typeof(String))));
        cmd.Parameters.Clear();
        SqlCeDataAdapter rdra;
        try
        {
            rdra = new SqlCeDataAdapter(cmd);
            rdra.Fill(ds);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            return;
        }
        if (ds.Tables == null || ds.Tables.Count == 0 ||
            (ds.Tables[0].Rows.Count) == 0)
        {
            Master.ShowMessage("Δεν υπάρχουν είδη για εκτέλεση!");
            return;
        }
        DataView dv = ds.Tables[0].DefaultView;
        int n = dv.Count;
        String[] sa = new String[n];
        for (int j = 0; j < n; j++)
        {
            sa[j] = dv[j]["ORDLINE"].ToString();
        }
        //
        // send order
        //
        String page = "http://" + Master.hostIP + @"/ishop/restau_x2.php";
        NameValueCollection n2 = new NameValueCollection();
        n2.Add("SYNCID", Master.syncUsr);
        n2.Add("REPASS", Master.syncPwd);
        n2.Add("TODO", "1");
        n2.Add("LOCALID", Master.localid.ToString());
        n2.Add("ORDERID", orderid.ToString());
        n2.Add("MBR_LOGIN", Master.login);
        n2.Add("RESELID", Master.reselId.ToString());
        n2.Add("DISCOUNT", Master.discount.ToString());
        n2.Add("INHOUSE", "0");
        for (int j = 0; j < n; j++)
        {
            String sj = j.ToString();
            // Each row becomes one group of indexed fields, for example ORDLINE[0], SUBID[0] and
            // ICODE[0] for the first row, and so on up to n-1.
            n2.Add("ORDLINE[" + sj + "]", dv[j]["ORDLINE"].ToString());
            n2.Add("SUBID[" + sj + "]", dv[j]["SUBID"].ToString());
            n2.Add("ICODE[" + sj + "]", dv[j]["ICODE"].ToString());
            n2.Add("ISUBCODE[" + sj + "]", dv[j]["ISUBCODE"].ToString());
            n2.Add("QUANTITY[" + sj + "]", dv[j]["QUANTITY"].ToString());
            n2.Add("PRICE[" + sj + "]", dv[j]["PRICE"].ToString());
            n2.Add("DISC[" + sj + "]", dv[j]["DISC"].ToString());
            n2.Add("COMMENTS[" + sj + "]", dv[j]["COMMENTS"].ToString());
        }
        //
        n2.Add("FILOPRLIST", Master.priceListEx.ToString());
        n2.Add("FILOACCOUNT", Master.account);
        n2.Add("FILOROOM", Master.room);
        //
        NameValueCollection n3 = new NameValueCollection();
        int ret = -1;
        String msg = "Unknown error";
        // Training and asynchronous sending both set ret to 1 and leave n3 empty. Every line then
        // gets the default status below, and in asynchronous mode update_orderid is not called
        // here.
        if (Master.training)
        {
            ret = 1;
        }
        else if (Master.asyncSend)
        {
            new iAsyncSend(AToDo.ExecuteOrder, page, n2);
            ret = 1;
        }
        else
        {
            iFormSend fs = new iFormSend(page, n2);
            msg = fs.ExecuteStr();
            // A null reply means the request failed. fs.message is shown and the method returns
            // before any line status changes, so the lines stay at STATEX 0.
            if (msg == null)
            {
                Master.ShowMessage(fs.message);
                return;
            }
            process_execOrdRet(msg, ref n3, ref ret);
        }
        // The default line status: 1 means executed, with a receipt still to come. Orders marked
        // with Master.isFiloxenia use 2, so issue_receipt never selects their lines, because it
        // looks only for STATEX 1.
        int executedOk = 1;
        if (Master.isFiloxenia)
        {
            executedOk = 2;
        }
        //
        // set item status
        //
        if (ret > 0)
        {
            // Only main rows (SUBID 0) are updated; their attached rows keep STATEX 0. This does
            // not affect later runs, because the first query of this method filters on SUBID=0.
            cmd.CommandText = String.Format(
@"UPDATE order_line_ex SET STATEX=@p1 WHERE LOCALID={0} AND ORDLINE=@p2",Master.localid);
            n = sa.Length;
            for (int j = 0; j < n; j ++)
            {
                if ((int)dv[j]["SUBID"] == 0)
                {
                    cmd.Parameters.Clear();
                    int listatus;
                    String s1 = dv[j]["ORDLINE"].ToString();
                    // A line the server did not report gets the default status. A reported status
                    // 0 puts the line back to STATEX 0, so it is sent again on the next execution.
                    String s2 = n3[s1];
                    if (s2 != null)
                    {
                        try
                        {
                            listatus = int.Parse(s2);
                        }
                        catch
                        {
                            listatus = executedOk;
                        }
                    }
                    else
                    {
                        listatus = executedOk;
                    }
                    cmd.Parameters.Add("@p1", listatus);
                    cmd.Parameters.Add("@p2", (int)dv[j]["ORDLINE"]);
                    Master.executeNonQuery(cmd);
                }
            }
            if (!Master.asyncSend)
            {
                // The server's ORDERID is stored only for a direct request. In asynchronous mode
                // ret is the placeholder 1 and not a real id.
                Master.update_orderid(ret);
            }
        }
        else
        {
            // When ret is not positive, msg holds the raw server reply, or the initial text when
            // no usable reply was parsed.
            MessageBox.Show(msg);
        }
    }

    public static bool payout_order()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        if (cmd == null)
        {
            return false;
        }
        // A negative id stops the payout silently; any message is left to Master.getOrderId.
        int orderid = Master.getOrderId();
        if (orderid < 0)
        {
            return false;
        }
        //
        // find wether there is a listed item with valid subid = 0 and statex != 2
        // or  whether there is a listed item with valid subid != 0 and statex == 0
        //
        bool hasCompleted = false;
        bool hasUnissued = false;
        cmd.CommandText = String.Format(
@"SELECT STATEX FROM order_line_ex WHERE LOCALID={0} AND SUBID=0",Master.localid);
        cmd.Parameters.Clear();
        SqlCeDataReader rdr;
        int stateX;
        try
        {
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                stateX = (int)rdr["STATEX"];
                if (stateX == 0) // not executed
                {
                    // The reader is closed before the message box, so it is not left open while
                    // the dialog waits for the user.
                    rdr.Close();
                    Master.ShowMessage("Υπάρχουν είδη μη εκτελεσμένα!");
                    return false;
                }
                // Status 1 means executed but no receipt yet.
                if (stateX == 1) // executed but not issued
                {
                    // STATEX 1 counts both as executed and as still needing a receipt. Any value
                    // above 1 counts only as executed.
                    hasCompleted = true;
                    hasUnissued = true;
                }
                else if (stateX > 1) // executed and issued
                {
                    hasCompleted = true;
                }
            }
            rdr.Close();
        }
        catch (Exception ex)
        {
            // If reading fails, both flags stay false, so the "nothing executed" message below
            // follows and the payout stops.
            MessageBox.Show(ex.Message);
        }
        if (!hasCompleted)
        {
            Master.ShowMessage("Δεν υπάρχουν είδη που εκτελέσθηκαν!");
            return false;
        }
        if (hasUnissued)
        {
            // Lines without a receipt block the payout unless the order is marked with
            // Master.isFiloxenia or Master.allow_redeem_open is set. Even then the user must
            // confirm.
            if (!Master.isFiloxenia && !Master.allow_redeem_open)
            {
                Master.ShowMessage("Υπάρχουν ακόμη είδη για τα οποία δεν εκδόθηκε απόδειξη!");
                return false;
            }
            if (!Master.ShowMessageYN("Υπάρχουν ακόμη είδη για τα οποία δεν εκδόθηκε απόδειξη! Συνέχεια;"))
            {
                return false;
            }
        }
        //
        if (Master.isFiloxenia)
        {
            if ((Master.needAskForRoom & 2) == 2)
            {
                if (!getRoom())
                {
                    return false;
                }
            }
        }
        //
        if (!getMasterPay())
        {
            return false;
        }
        //
        Master.payMethod = 0;
        double cash = 0.0;
        if (!getCash(ref cash))
        {
            return false;
        }
        //
        // send order
        //
        String page = "http://" + Master.hostIP + @"/ishop/restau_x2.php";
        NameValueCollection n2 = new NameValueCollection();
        n2.Add("SYNCID", Master.syncUsr);
        n2.Add("REPASS", Master.syncPwd);
        n2.Add("TODO", "3");
        n2.Add("LOCALID", Master.localid.ToString());
        n2.Add("ORDERID", orderid.ToString());
        n2.Add("MBR_LOGIN", Master.login);
        n2.Add("RESELID", Master.reselId.ToString());
        n2.Add("DISCOUNT", Master.discount.ToString());
        // F2 always gives two decimals in the current culture's format. Example: 12.5 is sent as
        // "12.50".
        n2.Add("VALUE", Master.vPay.ToString("F2"));
        n2.Add("CASH", cash.ToString("F2"));
        n2.Add("PAYMETHOD", Master.payMethod.ToString());
        n2.Add("ROOMNR", Master.room);
        n2.Add("RACCOUNT", Master.account);
        String msg = null;
        int ret = -1;
        // Training feeds a fixed reply through Master.process_ordRet instead of calling the
        // server.
        if (Master.training)
        {
            msg = "ORDERID=1";
            Master.process_ordRet(msg, ref ret);
        }
        else if (Master.asyncSend)
        {
            new iAsyncSend(AToDo.PayoutOrder, page, n2);
            // Asynchronous sending sets ret to 0, which the ret >= 0 test below accepts as
            // success. The order is therefore removed locally as soon as it is queued.
            ret = 0;
        }
        else
        {
            iFormSend fs = new iFormSend(page, n2);
            msg = fs.ExecuteStr();
            if (msg == null)
            {
                MessageBox.Show(fs.message, "WEB answer for " + orderid);
                return false;
            }
            Master.process_ordRet(msg, ref ret);
        }
        //
        // reset items
        //
        if (ret >= 0)
        {
            // A settled order leaves the device: its header and all its line rows are deleted in
            // one transaction.
            remove_recs_lid(Master.localid);
        }
        else
        {
            MessageBox.Show(msg, "Final answer for " + orderid);
        }
        // Unlike execute_order and issue_receipt, which need ret > 0, a zero result counts as
        // success here.
        return (ret >= 0);
    }

    public static bool issue_receipt()
    {
        Master.connect();
        SqlCeCommand cmd = Master.createCommand();
        if (cmd == null)
        {
            return false;
        }
        //
        cmd.CommandText = String.Format(
@"SELECT ORDERID FROM order_main_ex WHERE LOCALID={0}", Master.localid);
        cmd.Parameters.Clear();
        Object oobj = Master.executeScalar(cmd, null);
        if (oobj == null)
        {
            Master.ShowMessage("Δεν υπάρχει τέτοια παραγγελία!");
            return false;
        }
        int orderid = (int)oobj;
        //
        // find items to issue
        //
        ArrayList arymenus = new ArrayList();
        cmd.CommandText = String.Format(
@"SELECT ORDLINE FROM order_line_ex WHERE LOCALID={0} AND SUBID=0 AND STATEX=1",Master.localid);
        cmd.Parameters.Clear();
        SqlCeDataReader rdr; 
        try
        {
            rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                arymenus.Add(rdr["ORDLINE"].ToString());
            }
            rdr.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            return false;
        }
        if (arymenus.Count == 0)
        {
            Master.ShowMessage("Δεν υπάρχουν είδη για έκδοση απόδειξης!");
            return false;
        }
        //
        if (Master.issueMakeSel)
        {
            // When Master.issueMakeSel is set, the default list of lines is replaced by the lines
            // ticked in FormIssue. The third column of each list item is read as the line number.
            FormIssue fi = new FormIssue();
            DialogResult dlgret = fi.ShowDialog();
            if (dlgret != DialogResult.OK)
            {
                fi.Dispose();
                System.GC.Collect();
                return false;
            }
            arymenus.Clear();
            foreach (ListViewItem item in fi.listView1.Items)
            {
                if (item.Checked)
                {
                    arymenus.Add(item.SubItems[2].Text);
                }
            }
            fi.Dispose();
            System.GC.Collect();
            if (arymenus.Count == 0)
            {
                Master.ShowMessage("Δεν επιλέξατε είδη για έκδοση απόδειξης!");
                return false;
            }
        }
        // convert arymenus to an array of string
        String[] sa = (String[])(arymenus.ToArray(typeof(String)));
        //
        String page = "http://" + Master.hostIP + @"/ishop/restau_x2.php";
        NameValueCollection n2 = new NameValueCollection();
        n2.Add("SYNCID", Master.syncUsr);
        n2.Add("REPASS", Master.syncPwd);
        n2.Add("TODO", "2");
        n2.Add("LOCALID", Master.localid.ToString());
        n2.Add("ORDERID", orderid.ToString());
        n2.Add("MBR_LOGIN", Master.login);
        n2.Add("RESELID", Master.reselId.ToString());
        n2.Add("DISCOUNT", Master.discount.ToString());

        // INHOUSE is always sent. The USR and PWD credentials are added only when Master.in_house
        // is positive.
        n2.Add("INHOUSE", Master.in_house.ToString());
        if (Master.in_house > 0)
        {
            n2.Add("USR", Master.commander.ToString());
            n2.Add("PWD", Master.cmdPasswd);
        }
        // The line numbers go to the server separated by colons, for example "1:3:4", and into the
        // SQL below separated by commas, "IN( 1,3,4 )".
        n2.Add("LINES", String.Join(":", sa));
        String msg = null;
        int ret = -1;
        if (Master.training)
        {
            msg = "ORDERID=1";
            Master.process_ordRet(msg, ref ret);
        }
        else if (Master.asyncSend)
        {
            new iAsyncSend(AToDo.IssueReceipt, page, n2);
            ret = 1;
        }
        else
        {
            iFormSend fs = new iFormSend(page, n2);
            msg = fs.ExecuteStr();
            if (msg == null)
            {
                MessageBox.Show(fs.message);
                return false;
            }
            Master.process_ordRet(msg, ref ret);
        }
        //
        // set item status
        //
        if (ret > 0)
        {
            cmd.CommandText = String.Format(
@"UPDATE order_line_ex SET STATEX=2 WHERE LOCALID={0} AND ORDLINE IN( {1} )", Master.localid,String.Join(",", sa));
            cmd.Parameters.Clear();
            Master.executeNonQuery(cmd);
            if (!Master.asyncSend)
            {
                Master.update_orderid(ret);
            }
        }
        else
        {
            MessageBox.Show(msg);
        }
        // True only for a positive ret. Training and asynchronous sending both produce 1.
        return (ret > 0);
    }

    private void menuItem12_Click(object sender, System.EventArgs e)
    {
        if (Master.ShowMessageYN("Θέλετε πράγματι να διαγράψετε την βάση;"))
        {
            // The connection is closed first, so the database file is not held open when it is
            // deleted. The file and its tables come back only when checkForDatabase runs again,
            // which this form does in Form1_Load.
            Master.disconnect();
            if (File.Exists(Master.dbFile))
            {
                try
                {
                    File.Delete(Master.dbFile);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Creates an empty database file when none exists, then lets CreateDbTables add any missing
    /// tables. The flag only decides whether a sync warning is shown.
    /// </summary>
    public static void checkForDatabase(bool alertForSync)
    {
        if (!File.Exists(Master.dbFile))
        {
          //create database
          SqlCeEngine ce = new SqlCeEngine(Master.costr);
          ce.CreateDatabase();
          ce.Dispose();
        }
        CreateDbTables(alertForSync);
    }

    private void menuItem13_Click(object sender, System.EventArgs e)
    {
        // Unlike "Sync all", this opens the sync form modally and leaves the choice of what to
        // sync to the user.
        FormSync fs = new FormSync();
        fs.ShowDialog();
        fs.Dispose();
        System.GC.Collect();
    }

  /// <summary>
  /// Asks for the room on the keypad at level 5, with price-list selection turned off and the
  /// current room prefilled. Only a confirmed entry is written back through update_filo_master,
  /// called here with false, where the session loop uses true.
  /// </summary>
  public static bool getRoom()
  {
    FormKeypad fkeypad = new FormKeypad();
    fkeypad.input = Master.room;
    fkeypad.level = 5;
    fkeypad.needPrlist = false;
    fkeypad.ShowDialog();
    bool ret = fkeypad.ok;
    fkeypad.Dispose();
    System.GC.Collect();
    if (ret)
    {
        Master.update_filo_master(false);
    }
    return ret;
  }

  /// <summary>
  /// cash is written only when the keypad is confirmed. After a cancel, the caller's value stays
  /// unchanged and false is returned.
  /// </summary>
  public static bool getCash(ref double cash)
  {
    FormKeypad fkeypad = new FormKeypad();
    fkeypad.level = 4;
    fkeypad.ShowDialog();
    bool ret = fkeypad.ok;
    if (ret)
    { 
      cash = fkeypad.dvalue; 
    }
    fkeypad.Dispose();
    System.GC.Collect();
    return ret;
  }

  public static bool getMasterPay()
  {
    // The OK button is enabled before the form is shown. The form's ok flag decides the result,
    // and the form is disposed before returning.
    FormPay fpay = new FormPay();
    fpay.EnableOkButton(true);
    fpay.ShowDialog();
    bool ret = fpay.ok;
    fpay.Dispose();
    System.GC.Collect();
    return ret;
  }

    private void menuView_Click(object sender, System.EventArgs e)
    {
        FormFileInfo fi = new FormFileInfo();
        fi.ShowDialog();
        fi.Dispose();
        System.GC.Collect();
    }

    private void Form1_Activated(object sender, System.EventArgs e)
    {
    // Master.currentForm is updated each time this window is activated, so it points back here
    // once the modal dialogs close.
    Master.currentForm = this;
    }

    /// <summary>
    /// Takes a snapshot of the database's table names when it is constructed. Tables created after
    /// that are not seen. It uses a command from Master, so Master.connect must have run first. If
    /// no command can be created, the list stays empty and tableExists returns false for every
    /// table.
    /// </summary>
    public class FileChecker
    {
      SqlCeCommand cmd;
      public String table;
      ArrayList tables = new ArrayList(); 
      public FileChecker()
      {
        cmd = null;
        if ((cmd = Master.createCommand()) == null)
        {
            return;
        }
        cmd.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
        try
        {
          SqlCeDataReader rdr = cmd.ExecuteReader();
          while (rdr.Read())
          {
            tables.Add((String) rdr[0]);
          }
          rdr.Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
            // After a read error the list stays partly or fully empty, so later tableExists checks
            // report missing tables and the caller asks for a sync.
            cmd.Dispose();
        }
      }

      public void cleanup()
      {
        if (cmd != null)
          cmd.Dispose();
      }
      
      public bool tableExists()
      {
        // Exact, case-sensitive match against the table property, which must be set before each
        // check.
        return tables.Contains(table); 
      }

      public int countrecs
      {
      get {
            // The table name is concatenated into the SQL. It must be a name that exists in the
            // snapshot, which Button21_Click ensures by calling tableExists first.
            cmd.CommandText = "SELECT COUNT(*) FROM " + table;
            int ret = (int) Master.executeScalar(cmd, 0);
			return ret;
          }
      }
    }
  }
}
