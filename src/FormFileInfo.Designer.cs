namespace com.bratanix
{
	public partial class FormFileInfo : global::System.Windows.Forms.Form
	{
		private global::System.ComponentModel.IContainer components;

		private global::System.Windows.Forms.MainMenu mainMenu1;

		private global::System.Windows.Forms.TabControl tabControl1;

		private global::System.Windows.Forms.TabPage tabPage1;

		private global::System.Windows.Forms.TabPage tabPage2;

		private global::System.Windows.Forms.ListBox listBox1;

		private global::System.Windows.Forms.Button buttonOpen;

		private global::System.Windows.Forms.DataGrid dataGrid1;

		private global::OpenNETCF.Windows.Forms.Button2 buttonPrev;

		private global::OpenNETCF.Windows.Forms.Button2 buttonNext;

		private global::System.Windows.Forms.MenuItem menuItem1;

		private global::System.Windows.Forms.MenuItem menuClose;

		private global::OpenNETCF.Windows.Forms.GroupBox groupBox1;

		private global::System.Windows.Forms.Label label_recs;

		private global::System.Windows.Forms.Button buttonX;

		private global::System.Windows.Forms.Label label_pgno;

		private global::System.Windows.Forms.Label label1;

		private global::OpenNETCF.Windows.Forms.Button2 buttonSet;

		private global::System.Windows.Forms.Label label2;

		private global::System.Windows.Forms.TextBox textBoxRpp;

		private global::System.Windows.Forms.Label label3;

		private global::OpenNETCF.Windows.Forms.Button2 buttonAdd;

		private global::OpenNETCF.Windows.Forms.Button2 buttonEdit;

		private global::OpenNETCF.Windows.Forms.Button2 buttonDrop;

		private global::OpenNETCF.Windows.Forms.Button2 buttonSync;

		public string query;

		private int queryNo;

		private int records;

		private int rpp;

		private int _currentPage;

		private bool ceMaiReseller;

		private bool ceMaiFiles;

		private FormIE fie;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(FormFileInfo));
			this.mainMenu1 = new global::System.Windows.Forms.MainMenu();
			this.menuItem1 = new global::System.Windows.Forms.MenuItem();
			this.menuClose = new global::System.Windows.Forms.MenuItem();
			this.tabControl1 = new global::System.Windows.Forms.TabControl();
			this.tabPage1 = new global::System.Windows.Forms.TabPage();
			this.buttonOpen = new global::System.Windows.Forms.Button();
			this.listBox1 = new global::System.Windows.Forms.ListBox();
			this.tabPage2 = new global::System.Windows.Forms.TabPage();
			this.buttonSync = new global::OpenNETCF.Windows.Forms.Button2();
			this.buttonDrop = new global::OpenNETCF.Windows.Forms.Button2();
			this.buttonEdit = new global::OpenNETCF.Windows.Forms.Button2();
			this.buttonAdd = new global::OpenNETCF.Windows.Forms.Button2();
			this.groupBox1 = new global::OpenNETCF.Windows.Forms.GroupBox();
			this.label_recs = new global::System.Windows.Forms.Label();
			this.buttonX = new global::System.Windows.Forms.Button();
			this.label_pgno = new global::System.Windows.Forms.Label();
			this.label1 = new global::System.Windows.Forms.Label();
			this.buttonSet = new global::OpenNETCF.Windows.Forms.Button2();
			this.label2 = new global::System.Windows.Forms.Label();
			this.textBoxRpp = new global::System.Windows.Forms.TextBox();
			this.label3 = new global::System.Windows.Forms.Label();
			this.buttonNext = new global::OpenNETCF.Windows.Forms.Button2();
			this.buttonPrev = new global::OpenNETCF.Windows.Forms.Button2();
			this.dataGrid1 = new global::System.Windows.Forms.DataGrid();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.menuItem1.MenuItems.Add(this.menuClose);
			this.menuItem1.Text = "File";
			this.menuClose.Text = "Close";
			this.menuClose.Click += new global::System.EventHandler(this.menuClose_Click);
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new global::System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new global::System.Drawing.Size(318, 159);
			this.tabControl1.TabIndex = 0;
			this.tabPage1.Controls.Add(this.buttonOpen);
			this.tabPage1.Controls.Add(this.listBox1);
			this.tabPage1.Location = new global::System.Drawing.Point(0, 0);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new global::System.Drawing.Size(318, 136);
			this.tabPage1.Text = "File selection";
			this.buttonOpen.Location = new global::System.Drawing.Point(3, 107);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new global::System.Drawing.Size(72, 20);
			this.buttonOpen.TabIndex = 1;
			this.buttonOpen.Text = "Open";
			this.buttonOpen.Click += new global::System.EventHandler(this.buttonOpen_Click);
			this.listBox1.Items.Add("Resellers");
			this.listBox1.Items.Add("Tables");
			this.listBox1.Items.Add("Categories");
			this.listBox1.Items.Add("Items");
			this.listBox1.Items.Add("Subitems");
			this.listBox1.Items.Add("Extras");
			this.listBox1.Items.Add("Seasonal prices");
			this.listBox1.Items.Add("Resel.pref.");
			this.listBox1.Items.Add("Menu gen.");
			this.listBox1.Items.Add("Agent main");
			this.listBox1.Items.Add("Pending requests");
			this.listBox1.Location = new global::System.Drawing.Point(3, 3);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new global::System.Drawing.Size(193, 86);
			this.listBox1.TabIndex = 0;
			this.tabPage2.Controls.Add(this.buttonSync);
			this.tabPage2.Controls.Add(this.buttonDrop);
			this.tabPage2.Controls.Add(this.buttonEdit);
			this.tabPage2.Controls.Add(this.buttonAdd);
			this.tabPage2.Controls.Add(this.groupBox1);
			this.tabPage2.Controls.Add(this.buttonNext);
			this.tabPage2.Controls.Add(this.buttonPrev);
			this.tabPage2.Controls.Add(this.dataGrid1);
			this.tabPage2.Location = new global::System.Drawing.Point(0, 0);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new global::System.Drawing.Size(310, 133);
			this.tabPage2.Text = "Local data";
			this.buttonSync.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonSync.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonSync.Image");
			this.buttonSync.ImageIndex = -1;
			this.buttonSync.ImageList = null;
			this.buttonSync.Location = new global::System.Drawing.Point(143, 3);
			this.buttonSync.Name = "buttonSync";
			this.buttonSync.Size = new global::System.Drawing.Size(22, 20);
			this.buttonSync.TabIndex = 7;
			this.buttonSync.Click += new global::System.EventHandler(this.buttonSync_Click);
			this.buttonDrop.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonDrop.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonDrop.Image");
			this.buttonDrop.ImageIndex = -1;
			this.buttonDrop.ImageList = null;
			this.buttonDrop.Location = new global::System.Drawing.Point(115, 3);
			this.buttonDrop.Name = "buttonDrop";
			this.buttonDrop.Size = new global::System.Drawing.Size(22, 20);
			this.buttonDrop.TabIndex = 5;
			this.buttonDrop.Click += new global::System.EventHandler(this.buttonDrop_Click);
			this.buttonEdit.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonEdit.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonEdit.Image");
			this.buttonEdit.ImageIndex = -1;
			this.buttonEdit.ImageList = null;
			this.buttonEdit.Location = new global::System.Drawing.Point(87, 3);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new global::System.Drawing.Size(22, 20);
			this.buttonEdit.TabIndex = 4;
			this.buttonEdit.Click += new global::System.EventHandler(this.buttonEdit_Click);
			this.buttonAdd.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonAdd.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonAdd.Image");
			this.buttonAdd.ImageIndex = -1;
			this.buttonAdd.ImageList = null;
			this.buttonAdd.Location = new global::System.Drawing.Point(59, 3);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new global::System.Drawing.Size(22, 20);
			this.buttonAdd.TabIndex = 3;
			this.buttonAdd.Click += new global::System.EventHandler(this.buttonAdd_Click);
			this.groupBox1.BackColor = global::System.Drawing.Color.LemonChiffon;
			this.groupBox1.Controls.Add(this.label_recs);
			this.groupBox1.Controls.Add(this.buttonX);
			this.groupBox1.Controls.Add(this.label_pgno);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.buttonSet);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.textBoxRpp);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new global::System.Drawing.Point(3, 29);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new global::System.Drawing.Size(200, 100);
			this.groupBox1.Text = "Records";
			this.label_recs.Location = new global::System.Drawing.Point(103, 52);
			this.label_recs.Name = "label_recs";
			this.label_recs.Size = new global::System.Drawing.Size(94, 20);
			this.label_recs.Text = "...";
			this.buttonX.Location = new global::System.Drawing.Point(175, 9);
			this.buttonX.Name = "buttonX";
			this.buttonX.Size = new global::System.Drawing.Size(22, 20);
			this.buttonX.TabIndex = 5;
			this.buttonX.Text = "x";
			this.buttonX.Click += new global::System.EventHandler(this.buttonX_Click);
			this.label_pgno.Location = new global::System.Drawing.Point(103, 32);
			this.label_pgno.Name = "label_pgno";
			this.label_pgno.Size = new global::System.Drawing.Size(94, 20);
			this.label_pgno.Text = "...";
			this.label1.Location = new global::System.Drawing.Point(3, 32);
			this.label1.Name = "label1";
			this.label1.Size = new global::System.Drawing.Size(100, 20);
			this.label1.Text = "Page";
			this.buttonSet.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonSet.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonSet.Image");
			this.buttonSet.ImageIndex = -1;
			this.buttonSet.ImageList = null;
			this.buttonSet.Location = new global::System.Drawing.Point(168, 72);
			this.buttonSet.Name = "buttonSet";
			this.buttonSet.Size = new global::System.Drawing.Size(25, 23);
			this.buttonSet.TabIndex = 4;
			this.buttonSet.Click += new global::System.EventHandler(this.buttonSet_Click);
			this.label2.Location = new global::System.Drawing.Point(3, 52);
			this.label2.Name = "label2";
			this.label2.Size = new global::System.Drawing.Size(100, 20);
			this.label2.Text = "Table records";
			this.textBoxRpp.Location = new global::System.Drawing.Point(103, 72);
			this.textBoxRpp.Name = "textBoxRpp";
			this.textBoxRpp.Size = new global::System.Drawing.Size(59, 21);
			this.textBoxRpp.TabIndex = 3;
			this.label3.Location = new global::System.Drawing.Point(3, 72);
			this.label3.Name = "label3";
			this.label3.Size = new global::System.Drawing.Size(100, 20);
			this.label3.Text = "Records/page";
			this.buttonNext.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonNext.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonNext.Image");
			this.buttonNext.ImageIndex = -1;
			this.buttonNext.ImageList = null;
			this.buttonNext.Location = new global::System.Drawing.Point(31, 3);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new global::System.Drawing.Size(22, 20);
			this.buttonNext.TabIndex = 2;
			this.buttonNext.Click += new global::System.EventHandler(this.go_next_page);
			this.buttonPrev.ForeColor = global::System.Drawing.SystemColors.ControlText;
			this.buttonPrev.Image = (global::System.Drawing.Image)componentResourceManager.GetObject("buttonPrev.Image");
			this.buttonPrev.ImageIndex = -1;
			this.buttonPrev.ImageList = null;
			this.buttonPrev.Location = new global::System.Drawing.Point(3, 3);
			this.buttonPrev.Name = "buttonPrev";
			this.buttonPrev.Size = new global::System.Drawing.Size(22, 20);
			this.buttonPrev.TabIndex = 1;
			this.buttonPrev.Click += new global::System.EventHandler(this.go_prev_page);
			this.dataGrid1.BackgroundColor = global::System.Drawing.Color.FromArgb(128, 128, 128);
			this.dataGrid1.Location = new global::System.Drawing.Point(0, 27);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new global::System.Drawing.Size(311, 136);
			this.dataGrid1.TabIndex = 0;
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
			base.AutoScroll = true;
			base.ClientSize = new global::System.Drawing.Size(318, 195);
			base.Controls.Add(this.tabControl1);
			base.MaximizeBox = false;
			base.Menu = this.mainMenu1;
			base.MinimizeBox = false;
			base.Name = "FormFileInfo";
			this.Text = "File information";
			base.Load += new global::System.EventHandler(this.FormFileInfo_Load);
			base.Activated += new global::System.EventHandler(this.FormFileInfo_Activated);
			base.Closing += new global::System.ComponentModel.CancelEventHandler(this.FormFileInfo_Closing);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
