/*
 * Drives a touch screen that builds one order held in the local SQL Server CE tables order_main_ex
 * and order_line_ex, keyed by Master.localid. The left side pages through category, item, sub-item
 * and extra buttons. enum_ctgs, enum_items, make_data_collection2 and fill_wwout fill the shared
 * idxs list with dataIndex entries. draw_data_buttons paints a window of that list onto the eight
 * bx buttons, starting at startDraw, and ButtonData_Click dispatches on each entry's datatype.
 * listView1 shows the order; its hidden columns carry ORDLINE and SUBID, which the edit, delete,
 * price and reorder handlers parse back. The level setter switches between browsing (0), editing
 * the extras of one line held in itemRow (1), and the payment, receipt and transfer panels (any
 * other value), and the shared buttons act according to that level.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Data;
using System.Windows.Forms;
 
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;
using OpenNETCF.Media;
 
namespace com.bratanix
{
	public class FormSales : Form
	{
		private Button2 Button21;
		private Button2 Button22;
		private Button2 Button23;
		private Button2 Button2Up;
		private Button2 Button2Dn;
		private Button2 Button24;
		private Button2 Button25;
		private Button2 Button26;
		private Button2 Button27;
		private Button2 Button28;
		private Button2 ButtonStar;
		private Button2 Button2Can;

		/// <summary>
		/// Ordered pager entries. On the first page idxs[0] is drawn in bx[0], and each drawn
		/// button's Tag holds its index into this list.
		/// </summary>
		private ArrayList idxs;
		private ImageList imageList1;
		/// <summary>
		/// The eight data buttons. Slot 0 doubles as the back arrow (Tag -1) and slot maxButtonAA
		/// as the forward arrow (Tag -2).
		/// </summary>
		private Button2[] bx;
		private Button2 Button2C;
		/// <summary>
		/// Index in idxs of the entry drawn in bx[1]. draw_data_buttons keeps it at 1 or more,
		/// because idxs[0] belongs to bx[0] on the first page.
		/// </summary>
		private int startDraw = 0;
		private ListView listView1;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ImageList imageList2;
		private Button2 Button2Sub;
		private Button2 Button2F1;
		/// <summary>
		/// Dot-separated PAGENO path of the category being browsed. Null or empty means the top
		/// level, and onItemClick appends ".x" while sub-items are shown.
		/// </summary>
		private string data0 = null;
		private Button2 Button2Add;
		private Button2 Button2T;
		/// <summary>
		/// Screen mode, written only through the level setter: 0 is browse, 1 is the extras of one
		/// line, and any other value shows the action panels.
		/// </summary>
		private int _level;
		/// <summary>
		/// 0 while listView1 shows the whole order, 1 after fill_LV_extra_ordered has replaced it
		/// with the extras of itemRow. The column layouts differ between the two views, so handlers
		/// check this before parsing columns.
		/// </summary>
		private int lvType = 0;
		/// <summary>
		/// Extras mode chosen by Button2Add (0), Button2Sub (1) or Button2T (2). fill_wwout uses it
		/// to pick XTYPE, and OrderAddExtra uses it to pick the quantity, price and label of the
		/// new row.
		/// </summary>
		private int wwout;

		/// <summary>
		/// Data buttons per page, set to 7 in the constructor. bx[maxButtonAA] is the last slot and
		/// is the one that becomes the forward arrow.
		/// </summary>
		private int maxButtonAA;

		private ColumnHeader columnHeader3;
		private Panel panel1;
		private Panel panel2;
		private Panel panel3;
		private Panel panel4;
		private Button2 Button210;
		private Button2 ButtonPay;
		private Button2 ButtonIssue;
		private Button2 Button2S;
		private Button2 Button2Info;
		private Button2 Button2Pri;
		private Button2 Button2Met;
		private Button2 Button2Split;
		private Button2 Button2Cancel;
		private Button2 Button2Ana;
		private Button2 ButtonInhouse;
		private Button2 ButtonTreat;
		/// <summary>
		/// The SUBID 0 row of order_line_ex whose extras are being edited at level 1. get_item
		/// loads it, and leaving the extras view or entering level 1 sets it back to null.
		/// </summary>
		private DataRow itemRow;
		 
		/// <summary>
		/// Releases the measuring Graphics and the four bold fonts that the constructor created,
		/// after base.Dispose has run.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
				base.Dispose(disposing);
				if (disposing)
				{
					g1.Dispose();
					font7.Dispose(); font8.Dispose(); font9.Dispose(); font10.Dispose();
				}
		}
		
		/// <summary>
		/// Builds the controls, sizes the form to the primary screen, and prepares the button
		/// array, fonts and Graphics that adjust_text_pos needs before any button is drawn.
		/// </summary>
		public FormSales()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Full-screen sizing replaces the designer ClientSize of 704x237.
			Rectangle rc = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			Width = rc.Width;
			rc = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			Height = rc.Height;
			maxButtonAA = 7;

			Button210.ImageAlign = ContentAlignment2.MiddleLeft;

			idxs = new ArrayList();
			// The order follows the panel layout: Button21 to Button24 form the top row and
			// Button25 to Button28 the bottom row, so bx[7] is the bottom-right slot where the
			// forward arrow goes.
			bx = new Button2[] { Button21, Button22, Button23, Button24, Button25, Button26, Button27, Button28 };

			data0 = null;

			// Tries Tahoma first and then the generic sans-serif family. If both fail, the list
			// keeps its default font.
			Font ff = null;
			try
			{
				ff = new Font("Tahoma", 12, FontStyle.Regular);
			}
            catch
            {
                try
                {
                    ff = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
                }
                catch
                { }
            }
			if (ff != null) listView1.Font = ff;

			// A yellow close button marks training mode, in which the server requests are replaced
			// by the fixed reply "ORDERID=1".
			if (Master.training) Button2Can.BackColor = Color.Yellow;

			// The action panels start hidden and are moved to the same left edge as panel1 and
			// panel2, so the level setter can swap them by visibility alone.
			panel3.Visible = false;
			panel3.Left = 0;
			panel4.Visible = false;
			panel4.Left = 0;

			// One Graphics kept for the form's lifetime lets adjust_text_pos measure captions
			// without creating one per button.
			g1 = this.CreateGraphics();
			font7 = new Font("Tahoma", 7, FontStyle.Bold);
			font8 = new Font("Tahoma", 8, FontStyle.Bold);
			font9 = new Font("Tahoma", 9, FontStyle.Bold);
			font10 = new Font("Tahoma", 10, FontStyle.Bold);

			// Space separator used by adjust_text_pos to split captions into words.
			sep1 = new char[] { ' ' };

			// At 192 DPI the order list icons are doubled to 32x32.
			if (CurrentAutoScaleDimensions.Height == 192F)
				imageList2.ImageSize = new Size(32, 32);
		}

		Font font7, font8, font9, font10;
		Graphics g1;

		#region Windows Form Designer generated code
		/// <summary>
		/// panel1 holds the eight data buttons plus C and the star toggle, and panel2 holds the F1,
		/// add, subtract and T row. panel3 and panel4 hold the action buttons, and panel5 is the
		/// memory and battery strip. All eight data buttons share ButtonData_Click.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (FormSales));
			Button21 = new Button2();
			Button22 = new Button2();
			Button23 = new Button2();
			Button2Up = new Button2();
			Button2Dn = new Button2();
			Button24 = new Button2();
			Button25 = new Button2();
			Button26 = new Button2();
			Button27 = new Button2();
			Button28 = new Button2();
			ButtonStar = new Button2();
			Button2Can = new Button2();
			imageList1 = new ImageList();
			Button2C = new Button2();
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			columnHeader3 = new ColumnHeader();
			imageList2 = new ImageList();
			Button2Sub = new Button2();
			Button2F1 = new Button2();
			Button2T = new Button2();
			Button2Add = new Button2();
			panel1 = new Panel();
			panel2 = new Panel();
			panel3 = new Panel();
			button2Dsc = new Button2();
			ButtonTreat = new Button2();
			Button2Ana = new Button2();
			Button2S = new Button2();
			Button2Cancel = new Button2();
			ButtonPay = new Button2();
			Button210 = new Button2();
			ButtonIssue = new Button2();
			ButtonInhouse = new Button2();
			panel4 = new Panel();
			Button2Split = new Button2();
			Button2Met = new Button2();
			Button2Pri = new Button2();
			Button2Info = new Button2();
			timer1 = new Timer();
			panel5 = new Panel();
			comboInfo = new ComboBox();
			batteryLife1 = new BatteryLife();
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			contextMenu1 = new System.Windows.Forms.ContextMenu();
			menuItemTop = new System.Windows.Forms.MenuItem();
			menuItemUp = new System.Windows.Forms.MenuItem();
			menuItemDown = new System.Windows.Forms.MenuItem();
			menuItemBot = new System.Windows.Forms.MenuItem();
			menuItemX = new System.Windows.Forms.MenuItem();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// Button21
			// 
			this.Button21.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button21.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button21.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button21.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button21.ImageIndex = -1;
			this.Button21.ImageList = null;
			this.Button21.Location = new System.Drawing.Point(0, 0);
			this.Button21.Name = "Button21";
			this.Button21.Size = new System.Drawing.Size(64, 48);
			this.Button21.TabIndex = 0;
			this.Button21.Text = "Button21";
			this.Button21.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// Button22
			// 
			this.Button22.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button22.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button22.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button22.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button22.ImageIndex = -1;
			this.Button22.ImageList = null;
			this.Button22.Location = new System.Drawing.Point(63, -1);
			this.Button22.Name = "Button22";
			this.Button22.Size = new System.Drawing.Size(64, 48);
			this.Button22.TabIndex = 1;
			this.Button22.Text = "Button22";
			this.Button22.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// Button23
			// 
			this.Button23.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button23.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button23.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button23.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button23.ImageIndex = -1;
			this.Button23.ImageList = null;
			this.Button23.Location = new System.Drawing.Point(128, 0);
			this.Button23.Name = "Button23";
			this.Button23.Size = new System.Drawing.Size(64, 48);
			this.Button23.TabIndex = 2;
			this.Button23.Text = "Button23";
			this.Button23.Click += new System.EventHandler(this.ButtonData_Click);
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
			this.Button2Up.Location = new System.Drawing.Point(256, 0);
			this.Button2Up.Name = "Button2Up";
			this.Button2Up.Size = new System.Drawing.Size(64, 48);
			this.Button2Up.TabIndex = 6;
			this.Button2Up.Click += new System.EventHandler(this.Button2Up_Click);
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
			this.Button2Dn.Location = new System.Drawing.Point(256, 48);
			this.Button2Dn.Name = "Button2Dn";
			this.Button2Dn.Size = new System.Drawing.Size(64, 48);
			this.Button2Dn.TabIndex = 5;
			this.Button2Dn.Click += new System.EventHandler(this.Button2Dn_Click);
			// 
			// Button24
			// 
			this.Button24.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button24.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button24.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button24.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button24.ImageIndex = -1;
			this.Button24.ImageList = null;
			this.Button24.Location = new System.Drawing.Point(192, 0);
			this.Button24.Name = "Button24";
			this.Button24.Size = new System.Drawing.Size(64, 48);
			this.Button24.TabIndex = 3;
			this.Button24.Text = "Button24";
			this.Button24.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// Button25
			// 
			this.Button25.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button25.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button25.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button25.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button25.ImageIndex = -1;
			this.Button25.ImageList = null;
			this.Button25.Location = new System.Drawing.Point(0, 48);
			this.Button25.Name = "Button25";
			this.Button25.Size = new System.Drawing.Size(64, 48);
			this.Button25.TabIndex = 5;
			this.Button25.Text = "Button25";
			this.Button25.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// Button26
			// 
			this.Button26.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button26.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button26.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button26.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button26.ImageIndex = -1;
			this.Button26.ImageList = null;
			this.Button26.Location = new System.Drawing.Point(64, 48);
			this.Button26.Name = "Button26";
			this.Button26.Size = new System.Drawing.Size(64, 48);
			this.Button26.TabIndex = 6;
			this.Button26.Text = "Button26";
			this.Button26.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// Button27
			// 
			this.Button27.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button27.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button27.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button27.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button27.ImageIndex = -1;
			this.Button27.ImageList = null;
			this.Button27.Location = new System.Drawing.Point(128, 48);
			this.Button27.Name = "Button27";
			this.Button27.Size = new System.Drawing.Size(64, 48);
			this.Button27.TabIndex = 9;
			this.Button27.Text = "Button27";
			this.Button27.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// Button28
			// 
			this.Button28.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button28.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button28.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button28.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button28.ImageIndex = -1;
			this.Button28.ImageList = null;
			this.Button28.Location = new System.Drawing.Point(192, 48);
			this.Button28.Name = "Button28";
			this.Button28.Size = new System.Drawing.Size(64, 48);
			this.Button28.TabIndex = 7;
			this.Button28.Text = "Button28";
			this.Button28.Click += new System.EventHandler(this.ButtonData_Click);
			// 
			// ButtonStar
			// 
			this.ButtonStar.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonStar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ButtonStar.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.ButtonStar.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonStar.Image = ((System.Drawing.Image)(resources.GetObject("ButtonStar.Image")));
			this.ButtonStar.ImageIndex = -1;
			this.ButtonStar.ImageList = null;
			this.ButtonStar.Location = new System.Drawing.Point(256, 48);
			this.ButtonStar.Name = "ButtonStar";
			this.ButtonStar.Size = new System.Drawing.Size(64, 48);
			this.ButtonStar.TabIndex = 8;
			this.ButtonStar.Click += new System.EventHandler(this.ButtonStar_Click);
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
			this.Button2Can.TabIndex = 4;
			this.Button2Can.Click += new System.EventHandler(this.Button2Can_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(32, 32);
			this.imageList1.Images.Clear();
			imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			// 
			// Button2C
			// 
			this.Button2C.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2C.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2C.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.Button2C.ForeColor = System.Drawing.Color.Red;
			this.Button2C.ImageIndex = -1;
			this.Button2C.ImageList = null;
			this.Button2C.Location = new System.Drawing.Point(256, 0);
			this.Button2C.Name = "Button2C";
			this.Button2C.Size = new System.Drawing.Size(64, 48);
			this.Button2C.TabIndex = 4;
			this.Button2C.Text = "C";
			this.Button2C.Click += new System.EventHandler(this.Button2C_Click);
			// 
			// listView1
			// 
			this.listView1.Columns.Add(this.columnHeader1);
			this.listView1.Columns.Add(this.columnHeader2);
			this.listView1.Columns.Add(this.columnHeader3);
			this.listView1.FullRowSelect = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(256, 96);
			this.listView1.SmallImageList = this.imageList2;
			this.listView1.TabIndex = 3;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Ειδος";
			this.columnHeader1.Width = 200;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Ποσότητα";
			this.columnHeader2.Width = 40;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Dummy";
			this.columnHeader3.Width = 0;
			// 
			// imageList2
			// 
			this.imageList2.Images.Clear();
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			// 
			// Button2Sub
			// 
			this.Button2Sub.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Sub.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Sub.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.Button2Sub.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Sub.ImageIndex = 3;
			this.Button2Sub.ImageList = this.imageList1;
			this.Button2Sub.Location = new System.Drawing.Point(64, 0);
			this.Button2Sub.Name = "Button2Sub";
			this.Button2Sub.Size = new System.Drawing.Size(64, 48);
			this.Button2Sub.TabIndex = 2;
			this.Button2Sub.Click += new System.EventHandler(this.Button2Sub_Click);
			// 
			// Button2F1
			// 
			this.Button2F1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2F1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2F1.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.Button2F1.ForeColor = System.Drawing.Color.RoyalBlue;
			this.Button2F1.ImageIndex = -1;
			this.Button2F1.ImageList = null;
			this.Button2F1.Location = new System.Drawing.Point(192, 0);
			this.Button2F1.Name = "Button2F1";
			this.Button2F1.Size = new System.Drawing.Size(64, 48);
			this.Button2F1.TabIndex = 0;
			this.Button2F1.Text = "F1";
			this.Button2F1.Click += new System.EventHandler(this.Button2F1_Click);
			// 
			// Button2T
			// 
			this.Button2T.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2T.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2T.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.Button2T.ForeColor = System.Drawing.Color.Black;
			this.Button2T.ImageIndex = 4;
			this.Button2T.ImageList = this.imageList1;
			this.Button2T.Location = new System.Drawing.Point(128, 0);
			this.Button2T.Name = "Button2T";
			this.Button2T.Size = new System.Drawing.Size(64, 48);
			this.Button2T.TabIndex = 3;
			this.Button2T.Click += new System.EventHandler(this.Button2T_Click);
			// 
			// Button2Add
			// 
			this.Button2Add.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Add.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Add.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.Button2Add.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Add.ImageIndex = 2;
			this.Button2Add.ImageList = this.imageList1;
			this.Button2Add.Location = new System.Drawing.Point(0, 0);
			this.Button2Add.Name = "Button2Add";
			this.Button2Add.Size = new System.Drawing.Size(64, 48);
			this.Button2Add.TabIndex = 1;
			this.Button2Add.Click += new System.EventHandler(this.Button2Add_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.Button21);
			this.panel1.Controls.Add(this.Button22);
			this.panel1.Controls.Add(this.Button23);
			this.panel1.Controls.Add(this.Button24);
			this.panel1.Controls.Add(this.Button2C);
			this.panel1.Controls.Add(this.Button25);
			this.panel1.Controls.Add(this.Button26);
			this.panel1.Controls.Add(this.Button28);
			this.panel1.Controls.Add(this.ButtonStar);
			this.panel1.Controls.Add(this.Button27);
			this.panel1.Location = new System.Drawing.Point(0, 96);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 96);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.Button2F1);
			this.panel2.Controls.Add(this.Button2Add);
			this.panel2.Controls.Add(this.Button2Sub);
			this.panel2.Controls.Add(this.Button2T);
			this.panel2.Location = new System.Drawing.Point(0, 192);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(256, 48);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.button2Dsc);
			this.panel3.Controls.Add(this.ButtonTreat);
			this.panel3.Controls.Add(this.Button2Ana);
			this.panel3.Controls.Add(this.Button2S);
			this.panel3.Controls.Add(this.Button2Cancel);
			this.panel3.Controls.Add(this.ButtonPay);
			this.panel3.Controls.Add(this.Button210);
			this.panel3.Controls.Add(this.ButtonIssue);
			this.panel3.Controls.Add(this.ButtonInhouse);
			this.panel3.Location = new System.Drawing.Point(320, 96);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(320, 96);
			// 
			// button2Dsc
			// 
			this.button2Dsc.BackColor = System.Drawing.Color.WhiteSmoke;
			this.button2Dsc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button2Dsc.Font = new System.Drawing.Font("Courier New", 20F, System.Drawing.FontStyle.Bold);
			this.button2Dsc.ForeColor = System.Drawing.Color.Olive;
			this.button2Dsc.ImageIndex = -1;
			this.button2Dsc.ImageList = null;
			this.button2Dsc.Location = new System.Drawing.Point(256, 48);
			this.button2Dsc.Name = "button2Dsc";
			this.button2Dsc.Size = new System.Drawing.Size(64, 48);
			this.button2Dsc.TabIndex = 8;
			this.button2Dsc.Text = "E%";
			this.button2Dsc.Click += new System.EventHandler(this.button2Dsc_Click);
			// 
			// ButtonTreat
			// 
			this.ButtonTreat.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonTreat.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ButtonTreat.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.ButtonTreat.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonTreat.ImageIndex = -1;
			this.ButtonTreat.ImageList = null;
			this.ButtonTreat.Location = new System.Drawing.Point(64, 48);
			this.ButtonTreat.Name = "ButtonTreat";
			this.ButtonTreat.Size = new System.Drawing.Size(64, 48);
			this.ButtonTreat.TabIndex = 0;
			this.ButtonTreat.Text = "Κέρασ.";
			this.ButtonTreat.Click += new System.EventHandler(this.Button214_Click);
			// 
			// Button2Ana
			// 
			this.Button2Ana.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Ana.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Ana.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Ana.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Ana.Image = ((System.Drawing.Image)(resources.GetObject("Button2Ana.Image")));
			this.Button2Ana.ImageIndex = -1;
			this.Button2Ana.ImageList = null;
			this.Button2Ana.Location = new System.Drawing.Point(128, 48);
			this.Button2Ana.Name = "Button2Ana";
			this.Button2Ana.Size = new System.Drawing.Size(64, 48);
			this.Button2Ana.TabIndex = 1;
			this.Button2Ana.Click += new System.EventHandler(this.Button2Ana_Click);
			// 
			// Button2S
			// 
			this.Button2S.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2S.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2S.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2S.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2S.Image = ((System.Drawing.Image)(resources.GetObject("Button2S.Image")));
			this.Button2S.ImageIndex = -1;
			this.Button2S.ImageList = null;
			this.Button2S.Location = new System.Drawing.Point(256, 0);
			this.Button2S.Name = "Button2S";
			this.Button2S.Size = new System.Drawing.Size(64, 48);
			this.Button2S.TabIndex = 2;
			this.Button2S.Click += new System.EventHandler(this.Button2S_Click);
			// 
			// Button2Cancel
			// 
			this.Button2Cancel.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Cancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Cancel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Cancel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Cancel.Image = ((System.Drawing.Image)(resources.GetObject("Button2Cancel.Image")));
			this.Button2Cancel.ImageIndex = -1;
			this.Button2Cancel.ImageList = null;
			this.Button2Cancel.Location = new System.Drawing.Point(192, 48);
			this.Button2Cancel.Name = "Button2Cancel";
			this.Button2Cancel.Size = new System.Drawing.Size(64, 48);
			this.Button2Cancel.TabIndex = 3;
			this.Button2Cancel.Click += new System.EventHandler(this.Button2Cancel_Click);
			// 
			// ButtonPay
			// 
			this.ButtonPay.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonPay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ButtonPay.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.ButtonPay.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonPay.Image = ((System.Drawing.Image)(resources.GetObject("ButtonPay.Image")));
			this.ButtonPay.ImageIndex = -1;
			this.ButtonPay.ImageList = null;
			this.ButtonPay.Location = new System.Drawing.Point(192, 0);
			this.ButtonPay.Name = "ButtonPay";
			this.ButtonPay.Size = new System.Drawing.Size(64, 48);
			this.ButtonPay.TabIndex = 4;
			this.ButtonPay.Click += new System.EventHandler(this.Button211_Click);
			// 
			// Button210
			// 
			this.Button210.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button210.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button210.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button210.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button210.Image = ((System.Drawing.Image)(resources.GetObject("Button210.Image")));
			this.Button210.ImageIndex = -1;
			this.Button210.ImageList = null;
			this.Button210.Location = new System.Drawing.Point(0, 0);
			this.Button210.Name = "Button210";
			this.Button210.Size = new System.Drawing.Size(128, 48);
			this.Button210.TabIndex = 5;
			this.Button210.Text = "Εκτέλεση";
			this.Button210.Click += new System.EventHandler(this.Button210_Click);
			// 
			// ButtonIssue
			// 
			this.ButtonIssue.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonIssue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ButtonIssue.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.ButtonIssue.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonIssue.Image = ((System.Drawing.Image)(resources.GetObject("ButtonIssue.Image")));
			this.ButtonIssue.ImageIndex = -1;
			this.ButtonIssue.ImageList = null;
			this.ButtonIssue.Location = new System.Drawing.Point(128, 0);
			this.ButtonIssue.Name = "ButtonIssue";
			this.ButtonIssue.Size = new System.Drawing.Size(64, 48);
			this.ButtonIssue.TabIndex = 6;
			this.ButtonIssue.Click += new System.EventHandler(this.Button212_Click);
			// 
			// ButtonInhouse
			// 
			this.ButtonInhouse.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonInhouse.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ButtonInhouse.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.ButtonInhouse.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonInhouse.ImageIndex = -1;
			this.ButtonInhouse.ImageList = null;
			this.ButtonInhouse.Location = new System.Drawing.Point(0, 48);
			this.ButtonInhouse.Name = "ButtonInhouse";
			this.ButtonInhouse.Size = new System.Drawing.Size(64, 48);
			this.ButtonInhouse.TabIndex = 7;
			this.ButtonInhouse.Text = "Αυτοπ.";
			this.ButtonInhouse.Click += new System.EventHandler(this.Button213_Click);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.Button2Split);
			this.panel4.Controls.Add(this.Button2Met);
			this.panel4.Controls.Add(this.Button2Pri);
			this.panel4.Controls.Add(this.Button2Info);
			this.panel4.Location = new System.Drawing.Point(320, 192);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(256, 48);
			// 
			// Button2Split
			// 
			this.Button2Split.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Split.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Split.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Split.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Split.Image = ((System.Drawing.Image)(resources.GetObject("Button2Split.Image")));
			this.Button2Split.ImageIndex = -1;
			this.Button2Split.ImageList = null;
			this.Button2Split.Location = new System.Drawing.Point(192, 0);
			this.Button2Split.Name = "Button2Split";
			this.Button2Split.Size = new System.Drawing.Size(64, 48);
			this.Button2Split.TabIndex = 0;
			this.Button2Split.Click += new System.EventHandler(this.Button2Split_Click);
			// 
			// Button2Met
			// 
			this.Button2Met.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Met.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Met.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Met.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Met.Image = ((System.Drawing.Image)(resources.GetObject("Button2Met.Image")));
			this.Button2Met.ImageIndex = -1;
			this.Button2Met.ImageList = null;
			this.Button2Met.Location = new System.Drawing.Point(128, 0);
			this.Button2Met.Name = "Button2Met";
			this.Button2Met.Size = new System.Drawing.Size(64, 48);
			this.Button2Met.TabIndex = 1;
			this.Button2Met.Click += new System.EventHandler(this.Button2Met_Click);
			// 
			// Button2Pri
			// 
			this.Button2Pri.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Pri.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Pri.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Pri.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Pri.ImageIndex = -1;
			this.Button2Pri.ImageList = null;
			this.Button2Pri.Location = new System.Drawing.Point(64, 0);
			this.Button2Pri.Name = "Button2Pri";
			this.Button2Pri.Size = new System.Drawing.Size(64, 48);
			this.Button2Pri.TabIndex = 2;
			this.Button2Pri.Text = "Τιμή";
			this.Button2Pri.Click += new System.EventHandler(this.Button2Pri_Click);
			// 
			// Button2Info
			// 
			this.Button2Info.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Info.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Button2Info.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.Button2Info.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Info.Image = ((System.Drawing.Image)(resources.GetObject("Button2Info.Image")));
			this.Button2Info.ImageIndex = -1;
			this.Button2Info.ImageList = null;
			this.Button2Info.Location = new System.Drawing.Point(0, 0);
			this.Button2Info.Name = "Button2Info";
			this.Button2Info.Size = new System.Drawing.Size(64, 48);
			this.Button2Info.TabIndex = 3;
			this.Button2Info.Click += new System.EventHandler(this.Button2Info_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// panel5
			// 
			this.panel5.BackColor = System.Drawing.Color.LemonChiffon;
			this.panel5.Controls.Add(this.comboInfo);
			this.panel5.Controls.Add(this.batteryLife1);
			this.panel5.Controls.Add(this.label2);
			this.panel5.Controls.Add(this.label1);
			this.panel5.Controls.Add(this.button1);
			this.panel5.Location = new System.Drawing.Point(320, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(256, 96);
			// 
			// comboInfo
			// 
			this.comboInfo.Items.Add("Εμφάνιση ΠΟΤΕ");
			this.comboInfo.Items.Add("Εμφάνιση με νέα παραγγελία");
			this.comboInfo.Items.Add("Αυτόματη επανανεμφάνιση [C]");
			this.comboInfo.Location = new System.Drawing.Point(15, 68);
			this.comboInfo.Name = "comboInfo";
			this.comboInfo.Size = new System.Drawing.Size(171, 22);
			this.comboInfo.TabIndex = 8;
			// 
			// batteryLife1
			// 
			this.batteryLife1.Location = new System.Drawing.Point(68, 23);
			this.batteryLife1.Name = "batteryLife1";
			this.batteryLife1.PercentageBarColor = System.Drawing.Color.DarkGreen;
			this.batteryLife1.Size = new System.Drawing.Size(179, 20);
			this.batteryLife1.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(15, 23);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(58, 20);
			this.label2.Text = "Battery";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(232, 20);
			this.label1.Text = "label1";
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.button1.ForeColor = System.Drawing.Color.Red;
			this.button1.Location = new System.Drawing.Point(192, 59);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(55, 31);
			this.button1.TabIndex = 0;
			this.button1.Text = "Close";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.Add(this.menuItemTop);
			this.contextMenu1.MenuItems.Add(this.menuItemUp);
			this.contextMenu1.MenuItems.Add(this.menuItemDown);
			this.contextMenu1.MenuItems.Add(this.menuItemBot);
			this.contextMenu1.MenuItems.Add(this.menuItemX);
			// 
			// menuItemTop
			// 
			this.menuItemTop.Text = "Top";
			this.menuItemTop.Click += new System.EventHandler(this.menuItemTop_Click);
			// 
			// menuItemUp
			// 
			this.menuItemUp.Text = "Up";
			this.menuItemUp.Click += new System.EventHandler(this.menuItemUp_Click);
			// 
			// menuItemDown
			// 
			this.menuItemDown.Text = "Down";
			this.menuItemDown.Click += new System.EventHandler(this.menuItemDown_Click);
			// 
			// menuItemBot
			// 
			this.menuItemBot.Text = "Bottom";
			this.menuItemBot.Click += new System.EventHandler(this.menuItemBot_Click);
			// 
			// menuItemX
			// 
			this.menuItemX.Text = "[x]";
			// 
			// FormSales
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(704, 237);
			this.ControlBox = false;
			this.Controls.Add(this.panel5);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.Button2Can);
			this.Controls.Add(this.Button2Dn);
			this.Controls.Add(this.Button2Up);
			this.Controls.Add(this.panel4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSales";
			this.Text = "ORDER Plus CE2";
			this.Load += new System.EventHandler(this.FormSales_Load);
			this.Activated += new System.EventHandler(this.FormSales_Activated);
			this.Closing += new CancelEventHandler(this.FormSales_Closing);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// At level 0 this closes the form. At any other level it returns to browsing through the
		/// level setter, which reloads the order and the category page.
		/// </summary>
		private void Button2Can_Click(object sender, System.EventArgs e)
		{
			if (_level == 0)
				this.Close();
			else
				level = 0;
		}

		/// <summary>
		/// Parses an #RRGGBB string into bx[j]'s back colour when fb is 0, otherwise into its fore
		/// colour. A string not starting with # or not exactly 7 characters long is ignored, and
		/// bad hex digits are caught, so the button keeps its cleared colours. Example: "#FF8000"
		/// gives 255, 128, 0.
		/// </summary>
		private void applyColor(int j, int fb, string s1)
		{
			if (s1.Substring(0, 1) != "#")
				return;
			if (s1.Length != 7)
				return;
			try
			{
				int r1 = int.Parse(s1.Substring(1, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
				int g1 = int.Parse(s1.Substring(3, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
				int b1 = int.Parse(s1.Substring(5, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
			
				if (fb == 0)
					bx[j].BackColor = Color.FromArgb(r1, g1, b1);
				else
					bx[j].ForeColor = Color.FromArgb(r1, g1, b1);
			}
			catch {}
		}

		/// <summary>
		/// Applies the Master permission flags to the action buttons once, on load. isFiloxenia
		/// turns off the Ana, Inhouse and Treat buttons whatever their own flags say.
		/// </summary>
		private void enable_buttons()
		{

            if (Master.isFiloxenia)
            {
                Button2Split.Enabled = false;
                Button2Ana.Enabled = false;
            }
			Button2Met.Enabled = Master.btnMetafora;
			ButtonIssue.Enabled = Master.canIssueOrder;
			ButtonPay.Enabled = Master.canRedeemOrder;
            if (Master.isFiloxenia)
                ButtonInhouse.Enabled = false;
            else
                ButtonInhouse.Enabled = Master.canChargeOTH;
            if (Master.isFiloxenia)
                ButtonTreat.Enabled = false;
            else
			    ButtonTreat.Enabled = Master.canTreatOrder;
			button2Dsc.Enabled = Master.canSetTotDiscount && Master.isFiloxenia; 
			Button2Pri.Enabled = Master.canChangePrice;
			Button2Split.Enabled = Master.splitOrder;
		}

		/// <summary>
		/// Paints idxs[i] onto bx[j] according to datatype. Categories (0) use ABBREV plus optional
		/// colours, items (1) use NAME, sub-items (2) show colour and size, and extras (3) show the
		/// item name plus the sub-name. An i past the end returns before anything is drawn, leaving
		/// the button as draw_data_buttons cleared it.
		/// </summary>
		private void draw_button(int j, int i)
		{
			if (i >= idxs.Count)
				return;
			Master.connect();

			dataIndex dix = (dataIndex)idxs[i];
			int dtt = dix.datatype;
			DataRow rx = dix.rx;
			string s1, s2, s3, s4;

			switch (dtt)
			{
				case 0: //ctg
					bx[j].Text = (string)rx["ABBREV"];
					// TITLE is not handled
					s1 = (string)rx["BGCOLOR"];
					// Empty colour strings are skipped, so the button keeps the WhiteSmoke and
					// Black set by draw_data_buttons.
					if (s1 != string.Empty)
						applyColor(j, 0, s1);
					s1 = (string)rx["COLOR"];
					if (s1 != string.Empty)
						applyColor(j, 1, s1);
					break;
				case 1: //item
					s2 = (string)rx["CODE"];
					s1 = (string)rx["NAME"];
					// A blank name falls back to the trimmed code with a trailing #; for example
					// code "A12 " becomes "A12#". Items with no sub-items turn light blue because
					// a tap orders them directly.
					if (s1.Trim() == string.Empty) s1 = s2.Trim() + "#";
					bx[j].Text = s1;
					if (!Master.hasSubitems(s2))
						bx[j].BackColor = Color.LightBlue;
					break;
				case 2: //subitems
					// For example, SUBCOLOR "Red" and SUBSIZE "L" give "Red L". If both are blank,
					// SUBCODE plus # is shown instead.
					s1 = (string)rx["SUBCOLOR"] + " " + (string)rx["SUBSIZE"];
					if (s1.Trim() == string.Empty) s1 = (string)rx["SUBCODE"] + "#";
					bx[j].Text = s1.Trim();
					bx[j].BackColor = Color.LightBlue;
					break;
				case 3: // extra items
					s2 = (string)rx["XTRCODE"];
					s3 = (string)rx["XTRSUBCODE"];
					// Extras carry only codes, so the item and sub-item names are looked up
					// through Master, with code plus # used when a name is empty.
					s1 = Master.getItemName(s2);
					if (s1 == string.Empty) s1 = s2 + "#";
					if (s3 != string.Empty)
					{
						s4 = Master.getSubName(s2, s3);
						if (s4 == string.Empty) s4 = s3 + "#";
						s1 += s4;
					}
					bx[j].Text = s1.Trim();
					break;
			}
			// The font must be chosen after Text is set, because adjust_text_pos measures the
			// caption.
			adjust_text_pos(bx[j]);
			bx[j].Visible = true;
			// Clears any arrow image that a previous page left on this reused button.
			bx[j].ImageIndex = -1;
			// Tag carries the idxs index back to ButtonData_Click.
			bx[j].Tag = i;
		}

		/// <summary>
		/// Returns the pixel width of the widest word under font fx, converted to int by
		/// Convert.ToInt32. An empty array gives 0.
		/// </summary>
		private int get_maxL(string[] ws, Font fx)
		{
			SizeF size = new SizeF(0F, 0F);
			int i;
			int ll = ws.Length;
			int mx = 0;

			for (i = 0; i < ll; i++)
			{
				size = g1.MeasureString(ws[i], fx);
				if (size.Width > mx)
					mx = Convert.ToInt32(size.Width);
			}
			return mx;
		}

		/// <summary>
		/// Picks the largest bold font whose widest word fits the button's client width. A single
		/// word is centred and several words are top-aligned. Four or more words always get 7 pt;
		/// three words try 8 pt and then 7 pt; one or two words try 10, 9, 8 and then 7 pt.
		/// Example: a two-word caption too wide at 10 pt but fitting at 9 pt gets font9.
		/// </summary>
		private void adjust_text_pos(Button2 b2)
		{
			// Without the measuring Graphics no width can be taken, so the button keeps its
			// current font.
			if (g1 == null)
				return;

			string[] words = b2.Text.Split(sep1);
			int wl = words.Length;
			int mxl = get_maxL(words, font10);

			if (wl <= 1)
				b2.TextAlign = ContentAlignment2.MiddleCenter;
			else
				b2.TextAlign = ContentAlignment2.TopCenter;
			if (wl >= 4)
			{
				b2.Font = font7;
				return;
			}
			if (wl >= 3)
			{
				mxl = get_maxL(words, font8);
				if (mxl <= b2.ClientSize.Width)
				{
					b2.Font = font8;
					return;
				}
				b2.Font = font7;
				return;
			}
			if (mxl <= b2.ClientSize.Width)
			{
				b2.Font = font10;
				return;
			}
			mxl = get_maxL(words, font9);
			if (mxl <= b2.ClientSize.Width)
			{
				b2.Font = font9;
				return;
			}
			mxl = get_maxL(words, font8);
			if (mxl <= b2.ClientSize.Width)
			{
				b2.Font = font8;
				return;
			}
			b2.Font = font7;
		}

		/// <summary>
		/// Redraws one page of idxs. Slots 1 to maxButtonAA-1 show entries from startDraw onward,
		/// bx[0] shows idxs[0] or a back arrow, and the last slot shows a forward arrow, the final
		/// entry, or nothing. Example with 7 per page, 10 entries and startDraw 1: slots 1 to 6
		/// show entries 1 to 6, slot 0 shows entry 0, and since 10 &gt; 8 slot 7 becomes the
		/// forward arrow.
		/// </summary>
		private void draw_data_buttons()
		{
			int i, j;
			int llb = bx.Length;
			int lli = idxs.Count;

			// clear draw buttons
			for (i = 0; i < llb; i++)
			{
				// Resets colours and hides every button, because applyColor and item drawing leave
				// per-entry colours on reused buttons. Any slot left undrawn stays hidden.
				bx[i].BackColor = Color.WhiteSmoke;
				bx[i].ForeColor = Color.Black;
				bx[i].Visible = false;
			}
			// Index 0 is reserved for bx[0], so paging never starts below 1.
			if (startDraw < 1) startDraw = 1;

			// draw buttons
			for (i = startDraw, j = 1; i < lli; i++, j++)
			{
				if (j >= maxButtonAA)
					break;
				draw_button(j, i);
			}
			// draw special buttons
			if (startDraw == 1)
			{
				// On the first page bx[0] shows idxs[0]. With an empty idxs, draw_button returns
				// and bx[0] stays hidden.
				draw_button(0, 0);
			}
			else
			{
				// Back arrow: image 0 of imageList1, with Tag -1 for ButtonData_Click.
				bx[0].Text = "";
				bx[0].ImageList = imageList1;
				bx[0].ImageIndex = 0;
				bx[0].Visible = true;
				bx[0].Tag = -1;
			}

			// put the right arrow when more data follows
			if (idxs.Count > startDraw + maxButtonAA)
			{
				// Forward arrow: image 1 of imageList1, with Tag -2.
				bx[maxButtonAA].Text = "";
				bx[maxButtonAA].ImageList = imageList1;
				bx[maxButtonAA].ImageIndex = 1;
				bx[maxButtonAA].Visible = true;
				bx[maxButtonAA].Tag = -2;
			}
			else if (idxs.Count == startDraw + maxButtonAA)
			{
				// When exactly one entry remains past the middle slots, it fits in the last slot
				// and is drawn instead of an arrow. Example: startDraw 1 with 8 entries draws
				// entry 7 in slot 7.
				draw_button(maxButtonAA, startDraw + maxButtonAA - 1);
			}

			GC.Collect();
		}

		/// <summary>
		/// One pager entry. datatype 0 is a category, 1 an item, 2 a sub-item and 3 an extra; rx is
		/// the row that draw_button and ButtonData_Click read.
		/// </summary>
		class dataIndex
		{
			public int datatype;
			public DataRow rx;

			public dataIndex(int t, DataRow r1, string cs)
			{
				datatype = t;
				rx = r1;
			}
		}

		/// <summary>
		/// Replaces listView1 with the extras (SUBID not 0) already attached to itemRow's line.
		/// Column 0 is the name, column 1 a label with icon 4, 5 or 6, and column 2 the SUBID that
		/// DeleteOrderSubid parses. A positive quantity means an added extra, a zero price a
		/// removal without charge, and anything else a removal with a price.
		/// </summary>
		private void fill_LV_extra_ordered()
		{
			string ec, et, en;
			int pnt;
			int j;
			string[] cols = new string[3];

			listView1.Items.Clear();
			Master.connect();
			ListViewItem lvi;
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			// itemRow must already be loaded by get_item; its ORDLINE ties the extras to their
			// parent line.
			pnt = (int)itemRow["ORDLINE"];
			cmd.CommandText = string.Format(
						@"SELECT SUBID, ICODE, ISUBCODE, QUANTITY, PRICE 
FROM order_line_ex 
WHERE LOCALID={0} AND ORDLINE={1} AND SUBID<>0", Master.localid, pnt);
			try
			{
				SqlCeDataReader rdR = cmd.ExecuteReader();
				while (rdR.Read())
				{
					ec = (string)rdR["ICODE"];
					et = (string)rdR["ISUBCODE"];
					en = Master.getItemName(ec);
					if (en == string.Empty) en = ec + "#";
					if (et != string.Empty)
					{
						string et1 = Master.getSubName(ec, et);
						if (et1 == string.Empty) et1 = et + "#";
						en += " " + et1;
					}
					cols[0] = en.Trim();
					if (Convert.ToDouble(rdR["QUANTITY"]) > 0)
					{
						cols[1] = "ΜΕ";
						j = 4;
					}
					else if (Convert.ToDouble(rdR["PRICE"]) == 0)
					{
						cols[1] = "Χωρίς";
						j = 5;
					}
					else
					{
						cols[1] = "(-)";
						j = 6;
					}
					cols[2] = rdR["SUBID"].ToString();
					lvi = new ListViewItem(cols);
					lvi.ImageIndex = j;
					listView1.Items.Add(lvi);
				}
				rdR.Close();
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
		}

		/// <summary>
		/// Loads the extras offered for itemRow's item and sub-item into idxs as datatype 3
		/// entries, then draws page one. wwout 0 asks for XTYPE 1 rows; wwout 1 and 2 ask for XTYPE
		/// 0 rows. The first call after entering level 1 also switches listView1 to the extras view
		/// by setting lvType to 1.
		/// </summary>
		private void fill_wwout()
		{
			Master.connect();
			idxs.Clear();

			if (lvType == 0)
			{
				lvType = 1;
				fill_LV_extra_ordered();
			}

			string s1 = (string)itemRow["ICODE"];
			string s2 = (string)itemRow["ISUBCODE"];
			int i, ij;

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText =
@"SELECT XDBID, XTRCODE, XTRSUBCODE, XTYPE, PRICE1, PRICE2, QUANTITY 
FROM ishop_xtra 
WHERE CODE=@p1 AND SUBCODE=@p2 AND XTYPE=@p3
ORDER BY VIEWSEQ, XTRCODE, XTRSUBCODE";
			cmd.Parameters.Add(new SqlCeParameter("@p1", s1));
			cmd.Parameters.Add(new SqlCeParameter("@p2", s2));
			cmd.Parameters.Add(new SqlCeParameter("@p3", (short)((wwout == 0) ? 1 : 0)));

			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				if (ds.Tables.Count > 0)
				{
					i = ds.Tables[0].Rows.Count;
					for (ij = 0; ij < i; ij++)
					{
						idxs.Add(new dataIndex(3, ds.Tables[0].Rows[ij], null));
					}
				}
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}

			// The pager restarts at page one for each new extras list.
			startDraw = 1;
			draw_data_buttons();
		}

		/// <summary>
		/// Replaces idxs with the sub-items of item icode, skipping rows with an empty SUBCODE, as
		/// datatype 2 entries. The caller draws them. With no rows, idxs stays empty.
		/// </summary>
		private void make_data_collection2(string icode)
		{
			Master.connect();
			idxs.Clear();

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = @"SELECT * FROM ishop_subitem WHERE CODE=@p1 AND SUBCODE<>'' ";
			cmd.Parameters.Add(new SqlCeParameter("@p1", icode));

			int i, ij;

			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				ij = ds.Tables[0].Rows.Count;
				if (ij == 0)
					return;
				for (i = 0; i < ij; i++)
				{
					idxs.Add(new dataIndex(2, ds.Tables[0].Rows[i], null));
				}
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
		}

		/// <summary>
		/// Rebuilds idxs for the category path in data0, with child categories first and then the
		/// items on that page, so categories always come before items in the pager. It then draws
		/// page one and enables C so the user can step back.
		/// </summary>
		private void make_data_collection()
		{
			idxs.Clear();

			enum_ctgs();

			enum_items();

			startDraw = 1;
			draw_data_buttons();
			
			Button2C.Enabled = true;
		}

		/// <summary>
		/// Adds the direct child categories of data0 to idxs. PAGENO is a dot path: with data0 "3",
		/// the query keeps "3.%" but not "3.%.%", so "3.1" is listed and "3.1.2" is not. With no
		/// data0, only PAGENO values without a dot are read.
		/// </summary>
		private void enum_ctgs()
		{
			char[] sep1;
			string s1, s2;
			int lhd;
			string[] wh;

			string[] ws;
			int mi, i;
			
			// This local sep1 hides the form's space separator; here PAGENO is split on dots.
			sep1 = new char[] { '.' };

			s1 = "";
			lhd = 0;
			if (data0 != null)
				if (data0 != string.Empty)
				{
					s1 = data0;
					wh = s1.Split(sep1);
					// lhd is the depth of the current path, for example 2 for "3.1". A row is
					// added only when its own path has more segments than that.
					lhd = wh.Length;
				}

			Master.connect();

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			if (s1 != string.Empty)
			{
				cmd.CommandText = @"SELECT * FROM ishop_ctg WHERE PAGENO LIKE @p1 AND PAGENO NOT LIKE @p2";
				cmd.Parameters.Add(new SqlCeParameter("@p1", s1 + ".%"));
				cmd.Parameters.Add(new SqlCeParameter("@p2", s1 + ".%.%"));
			}
			else
			cmd.CommandText = 
@"SELECT PAGENO, VIEWSEQ, ABBREV, TITLE, COLOR, BGCOLOR, FONTSIZE 
FROM ishop_ctg 
WHERE PAGENO NOT LIKE '%.%' ";
			// ctgViewSeq chooses the order: 0 by PAGENO, 1 by abbreviation, 2 by VIEWSEQ. Any
			// other value adds no ORDER BY.
			switch (Master.ctgViewSeq)
			{
				case 0:
					cmd.CommandText += " ORDER BY PAGENO";
					break;
				case 1:
					cmd.CommandText += " ORDER BY ABBREV, PAGENO";
					break;
				case 2:
					cmd.CommandText += " ORDER BY VIEWSEQ, PAGENO";
					break;
			}
		

			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				if ((ds.Tables == null) || (ds.Tables.Count == 0)) return;
				int ii = ds.Tables[0].Rows.Count;
				for (i = 0; i < ii; i++)
				{
					s2 = (string)ds.Tables[0].Rows[i]["PAGENO"];
					ws = s2.Split(sep1);
					mi = ws.Length;
					if (lhd < mi)
					{
						idxs.Add(new dataIndex(0, ds.Tables[0].Rows[i], ws[lhd]));
					}
				}
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
		}

		/// <summary>
		/// Appends the items linked to page data0 through ishop_pager as datatype 1 entries, after
		/// the categories. A null data0 is sent as an empty string.
		/// </summary>
		private void enum_items()
		{
			Master.connect();
			int i, ii;

			string s1 = "";
			if (data0 != null)
				s1 = data0;

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = @"SELECT T2.* FROM ishop_pager T1 LEFT JOIN ishop_item T2 ON T2.CODE=T1.CODE 
                WHERE T1.PAGEX=@p1";
			cmd.Parameters.Add("@p1", s1);
			// itemViewSeq chooses the order: 0 by code, 1 by name, 2 by VIEWSEQ. Any other value
			// adds no ORDER BY.
			switch (Master.itemViewSeq)
			{
				case 0:
					cmd.CommandText += " ORDER BY T1.CODE";
					break;
				case 1:
					cmd.CommandText += " ORDER BY T1.NAME, T1.CODE";
					break;
				case 2:
					cmd.CommandText += " ORDER BY T1.VIEWSEQ, T1.CODE";
					break;
			}
			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				if ((ds.Tables == null) || (ds.Tables.Count == 0)) return;
				ii = ds.Tables[0].Rows.Count;
				for (i = 0; i < ii; i++)
				{
					idxs.Add(new dataIndex(1, ds.Tables[0].Rows[i], null));
				}
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
		}
		
		/// <summary>
		/// Maps a line's print and send state to its icon in imageList2. STATEX 1 gives 3 when
		/// PRINTX is above 0 and 1 otherwise, STATEX 2 gives 2, and any other state gives 0.
		/// Reordering and the row menu accept only icon 0.
		/// </summary>
		private int get_image_index(int printx, int statex)
		{
			int ret = -1;
			if (statex == 1) // unsent
			{
				if (printx > 0) // printed
					ret = 3; // send (printed)
				else
					ret = 1; // send
			}
			else if (statex == 2)
				ret = 2; // sent
			else
				ret = 0; // blank
			return ret;
		}

		/// <summary>
		/// Fills listView1 with every line of the current order, sorted by ORDLINE and then SUBID
		/// so each extra follows its parent line. Column 2 holds ORDLINE and column 3 holds SUBID
		/// for every row. Extras are included only while Master.showExtras is on.
		/// </summary>
		private void do_show_order()
		{
			listView1.Items.Clear();
			Master.connect();
			string ec, et, en;
			ListViewItem lvi;
			double bu;
			int j;
			string[] cols = new string[4];

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			string s1 = @"SELECT ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, PRICE, PRINTX, STATEX 
FROM order_line_ex 
WHERE LOCALID={0} ";
			if (!Master.showExtras)
				s1 += " AND SUBID=0 ";
			s1 += " ORDER BY ORDLINE, SUBID";
			cmd.CommandText = string.Format(s1, Master.localid);
			try
			{
				SqlCeDataReader rdR = cmd.ExecuteReader();
				while (rdR.Read())
				{
					ec = (string)rdR["ICODE"];
					et = (string)rdR["ISUBCODE"];
					en = Master.getItemName(ec);
					if (en == string.Empty) en = ec + "#";
					if (et != string.Empty)
					{
						string et1 = Master.getSubName(ec, et);
						if (et1 == string.Empty) et1 = et + "#";
						en += " " + et1;
					}
					cols[0] = en.Trim();
					bu = Convert.ToDouble(rdR["QUANTITY"]);
					// Main lines show their numeric quantity and a state icon. Extras get the same
					// labels and icons 4 to 6 as in fill_LV_extra_ordered.
					if ((int)rdR["SUBID"] == 0)
					{
						cols[1] = bu.ToString();
						j = get_image_index((int)rdR["PRINTX"], (int)rdR["STATEX"]);
					}
					else if (bu > 0)
					{
						cols[1] = "ΜΕ";
						j = 4;
					}
					else if (Convert.ToDouble(rdR["PRICE"]) == 0)
					{
						cols[1] = "Χωρίς";
						j = 5;
					}
					else
					{
						cols[1] = "(-)";
						j = 6;
					}
					cols[2] = rdR["ORDLINE"].ToString();
					cols[3] = rdR["SUBID"].ToString();
					lvi = new ListViewItem(cols);
					lvi.ImageIndex = j;
					listView1.Items.Add(lvi);
				}
				rdR.Close();
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
		}

		/// <summary>
		/// Applies the permissions, then enters browse mode, which draws the first category page
		/// and reloads any open order. panel5 is moved over the left edge and hidden only when the
		/// saved comboInfo choice is 0. An index the combo rejects falls back to 1.
		/// </summary>
		private void FormSales_Load(object sender, System.EventArgs e)
		{
			enable_buttons();
			level = 0;
			panel5.Left = 0;
            try
            {
                comboInfo.SelectedIndex = Master.comboInfo;
            }
            catch
            {
                comboInfo.SelectedIndex = 1;
            }
                if (comboInfo.SelectedIndex == 0)
                {
                    panel5.Hide();
                }
            }

		/// <summary>
		/// An item with sub-items opens a sub-item page instead of being ordered. ".x" is appended
		/// once, so "3.1" becomes "3.1.x", which ClearCtgNav trims back to "3.1". A null data0
		/// becomes ".x", which trims to the top level "". Any other item is added to the order
		/// directly.
		/// </summary>
		private void onItemClick(DataRow rx)
		{
			string s2 = (string)rx["CODE"];
			if (Master.hasSubitems(s2))
			{
				if (data0 == null || !data0.EndsWith(".x"))
					data0 += ".x";
				make_data_collection2(s2);
				startDraw = 1;
				draw_data_buttons();
				Button2C.Enabled = true;
				return;
			}

			OrderAddItem(rx, null);
		}

		/// <summary>
		/// Adds one main line for item rx, and for sub-item rxs when given. It finds the member's
		/// price list by Master.login, asks for a weight when WEIGHTINP is set, and takes the list
		/// price from ishop_pricing or falls back to PRICE2. It then applies Master.delta unless
		/// COUVER is 2, rounds, creates the header when localid is 0, inserts the line, and appends
		/// a list row with icon 0.
		/// </summary>
		private void OrderAddItem(DataRow rx, DataRow rxs)
		{
			double q1 = 1;
			int wtinp = Convert.ToInt32((byte)(rx["WEIGHTINP"]));
			string s1 = (string)rx["CODE"];
			double pr = Convert.ToDouble(rx["PRICE2"]);
			string dscr = (string)rx["NAME"];
			int pricelist = 0;

			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			if (rxs != null)
			{
				dscr = dscr + " " + (string)rxs["SUBCOLOR"];
				dscr = dscr + " " + (string)rxs["SUBSIZE"];
			}
			dscr = dscr.Trim();

			cmd.CommandText = "SELECT PRLISTNO FROM ishop_mbr WHERE LOGIN=@p1";
			cmd.Parameters.Clear();
			cmd.Parameters.Add(new SqlCeParameter("@p1", Master.login));
			object oz = Master.executeScalar(cmd, null);
			// With no member row for the login, the item is not added.
			if (oz == null)
			{
				MessageBox.Show("Could not find customer");
				return;
			}
			pricelist = (int)oz;

			// A weighed item asks for its quantity on a keypad. Cancelling returns before anything
			// is written.
			if (wtinp > 0)
			{
				FormKeypad fk = new FormKeypad();
				fk.level = 3;
				string uu = (string)rx["UNIT"];
				fk.label1.Text = (uu + " " + dscr).Trim();
				fk.ShowDialog();
				if (fk.ok)
				{
					q1 = fk.dvalue;
					fk.Dispose();
					GC.Collect();
				}
				else
				{
					fk.Dispose();
					GC.Collect();
					return;
				}
			}

			cmd.CommandText = "SELECT PRIC2 FROM ishop_pricing WHERE CODE=@p1 AND PRLISTNO=@p2";
			cmd.Parameters.Clear();
			cmd.Parameters.Add(new SqlCeParameter("@p1", s1));
			cmd.Parameters.Add(new SqlCeParameter("@p2", pricelist));
			oz = Master.executeScalar(cmd, null);
			if (oz != null)
				pr = Convert.ToDouble(oz);

			// COUVER 2 rows keep their list price and are inserted with ISTICKET 1.
			int cv = Convert.ToInt32(rx["COUVER"]);
			if ((cv != 2) && (Master.delta != 0))
				pr *= 1 + Master.delta / 100;
			// Rounding to Master.delta_roundup decimals runs whether or not delta was applied.
			pr = Math.Round(pr, Master.delta_roundup);

			// With no open order, a new localid is taken from the clock tick string and a header
			// row is created. If the header cannot be added, no line is inserted.
			if (Master.localid == 0)
			{
				string ss = DateTime.Now.Ticks.ToString();
				int si = ss.Length;
				Master.localid = Convert.ToInt32(ss.Substring(3, si - 10));
				Master.ordline = 0;
				if (!Master.add_main_row(Master.localid))
					return;
			}

			// The new line number is MAX(ORDLINE) from the table plus one, stored back into
			// Master.ordline.
			cmd.CommandText = string.Format(@"SELECT MAX(ORDLINE) FROM order_line_ex WHERE LOCALID={0}", Master.localid);
			cmd.Parameters.Clear();
			Master.ordline = Convert.ToInt32(Master.executeScalar(cmd, 0));

			cmd.CommandText = @"INSERT INTO order_line_ex 
(LOCALID, ORDLINE, ICODE, ISUBCODE, QUANTITY, PRICE, ISTICKET) 
VALUES(@LOCALID, @ORDLINE, @ICODE, @ISUBCODE, @QUANTITY, @PRICE, @ISTICKET)";
			cmd.Parameters.Clear();
			cmd.Parameters.Add(new SqlCeParameter("@LOCALID", Master.localid));
			cmd.Parameters.Add(new SqlCeParameter("@ORDLINE", ++Master.ordline));
			cmd.Parameters.Add(new SqlCeParameter("@ICODE", s1));
			cmd.Parameters.Add(new SqlCeParameter("@ISUBCODE", (rxs == null) ? "" : (string)rxs["SUBCODE"]));
			cmd.Parameters.Add(new SqlCeParameter("@QUANTITY", q1));
			cmd.Parameters.Add(new SqlCeParameter("@PRICE", pr));
			cmd.Parameters.Add(new SqlCeParameter("@ISTICKET", (cv == 2) ? (byte)1 : (byte)0)); //If ticket (couver is ticket)
			if (Master.executeNonQuery(cmd) < 0)
				return;

			// The new list row copies do_show_order's layout: ORDLINE in column 2 and SUBID 0 in
			// column 3, which the later handlers parse.
			string[] cols = new string[4];
			cols[0] = dscr;
			cols[1] = q1.ToString();
			cols[2] = Master.ordline.ToString();
			cols[3] = "0";
			ListViewItem lvi = new ListViewItem(cols);
			lvi.ImageIndex = 0;
			listView1.Items.Add(lvi);
			listView1.EnsureVisible(listView1.Items.Count - 1);
			lvi.Selected = true;
		}

		/// <summary>
		/// Attaches extra rxx to itemRow's line as the next SUBID. It is refused with a message
		/// once that line's STATEX is above 0, and with a beep when the same code and sub-code are
		/// already on the line. Example: MAX(SUBID) 2 gives SUBID 3, shown in column 2 of the
		/// extras view.
		/// </summary>
		private void OrderAddExtra(DataRow rxx)
		{
			string ec = (string)rxx["XTRCODE"];
			string es = (string)rxx["XTRSUBCODE"];
			string dscr;
			int pntv = (int)itemRow["ORDLINE"];

			if ((int)itemRow["STATEX"] > 0)
			{
				Master.ShowMessage("Το είδος έχει ήδη αποσταλεί για εκτέλεση!");
				return;
			}

			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = string.Format(
							@"SELECT COUNT(*) FROM order_line_ex 
WHERE LOCALID={0} AND ORDLINE={1} AND ICODE=@p1 AND ISUBCODE=@p2 AND SUBID>=0",
							Master.localid, pntv);
			cmd.Parameters.Add(new SqlCeParameter("@p1", ec));
			cmd.Parameters.Add(new SqlCeParameter("@p2", es));
			int iwx = Convert.ToInt32(Master.executeScalar(cmd, 0));
			if (iwx > 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			dscr = Master.getItemName(ec, es);
			cmd.CommandText = string.Format("SELECT MAX(SUBID) FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1}",
											Master.localid, pntv);
			cmd.Parameters.Clear();
			int si = Convert.ToInt32(Master.executeScalar(cmd, 0));

			cmd.CommandText = @"INSERT INTO order_line_ex 
(LOCALID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, PRICE) 
VALUES(@LOCALID, @ORDLINE, @SUBID, @ICODE, @ISUBCODE, @QUANTITY, @PRICE)";
			cmd.Parameters.Clear();
			cmd.Parameters.Add(new SqlCeParameter("@LOCALID", Master.localid));
			cmd.Parameters.Add(new SqlCeParameter("@ORDLINE", pntv));
			cmd.Parameters.Add(new SqlCeParameter("@SUBID", ++si));
			cmd.Parameters.Add(new SqlCeParameter("@ICODE", ec));
			cmd.Parameters.Add(new SqlCeParameter("@ISUBCODE", es));
			// wwout 0 adds quantity 1 at PRICE2. wwout 1 removes (quantity -1) at price 0. wwout 2
			// removes at PRICE2.
			cmd.Parameters.Add(new SqlCeParameter("@QUANTITY", (wwout == 0) ? 1d : -1d));
			cmd.Parameters.Add(new SqlCeParameter("@PRICE", (wwout == 0 || wwout == 2) ? Convert.ToDouble(rxx["PRICE2"]) : 0));
			if (Master.executeNonQuery(cmd) < 0)
				return;

			string[] cols = new string[3];
			cols[0] = dscr;
			int j;
			if (wwout == 0)
			{
				cols[1] = "ΜΕ";
				j = 4;
			}
			else if (wwout == 1)
			{
				cols[1] = "Χωρίς";
				j = 5;
			}
			else
			{
				cols[1] = "(-)";
				j = 6;
			}
			cols[2] = si.ToString();
			ListViewItem lvi = new ListViewItem(cols);
			lvi.ImageIndex = j;
			listView1.Items.Add(lvi);
			listView1.EnsureVisible(listView1.Items.Count - 1);
		}
		/// <summary>
		/// Looks up the parent item of sub-item row rxs by CODE and adds it through OrderAddItem
		/// with rxs, so the line gets the SUBCODE and the colour and size text. An unknown code
		/// adds nothing.
		/// </summary>
		private void OrderAddSubItem(DataRow rxs)
		{
			Master.connect();
			string ec = (string)rxs["CODE"];

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = @"SELECT * FROM ishop_item WHERE CODE=@p1";
			cmd.Parameters.Add(new SqlCeParameter("@p1", ec));

			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				if ((ds.Tables == null) || (ds.Tables.Count == 0) || (ds.Tables[0].Rows.Count == 0)) return;
				OrderAddItem(ds.Tables[0].Rows[0], rxs);
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
		}

		/// <summary>
		/// Shared click handler for the data buttons. Arrows move by maxButtonAA-1 entries, so back
		/// subtracts 6 and stops at 1. Forward with 17 entries: from startDraw 7 it goes to 13, and
		/// since 13+6 &gt; 17 it is pulled back to 11 so the last page stays full.
		/// </summary>
		private void ButtonData_Click(object sender, System.EventArgs e)
		{
			if (((Button2)sender).Tag == null) return;
			int i = (int)((Button2)sender).Tag;
			if (i == -1) // left box - go back
			{
				if (startDraw > 1)
				{
					startDraw -= (maxButtonAA - 1);
					if (startDraw < 1) startDraw = 1;
					draw_data_buttons();
				}
			}
			else if (i == -2) // right box - go forward
			{
				startDraw += (maxButtonAA - 1);
				if (startDraw + (maxButtonAA - 1) > idxs.Count)
					startDraw = idxs.Count - (maxButtonAA - 1);
				draw_data_buttons();
			}
			else
			{
				// A Tag beyond the current idxs, left over from an earlier list, is ignored.
				if (i >= idxs.Count) return;
				dataIndex dix = (dataIndex)idxs[i];
				DataRow rx = dix.rx;
				switch (dix.datatype)
				{
					case 0:
						// A category tap goes one level down: data0 becomes its PAGENO and the
						// pager is rebuilt.
						data0 = (string)rx["PAGENO"];
						make_data_collection();
						startDraw = 1;
						draw_data_buttons();
						break;
					case 1:
						// Ordering an item hides the info strip and stops its memory timer.
						panel5.Hide();
						timer1.Enabled = false;
						onItemClick(rx);
						break;
					case 2:
						OrderAddSubItem(rx);
						break;
					case 3:
						OrderAddExtra(rx);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// C steps back. At level 0 it goes up one category level and shows panel5 again when
		/// comboInfo is 2. At other levels it leaves the extras view for the whole order.
		/// </summary>
		private void Button2C_Click(object sender, System.EventArgs e)
		{
			if (_level == 0)
			{
				ClearCtgNav();

                if (comboInfo.SelectedIndex == 2)
				{
					panel5.Show();
					timer1.Enabled = true;
				}
			}
			else
			{
				ClearLevel_1();
			}
		}

		/// <summary>
		/// Drops the last dot segment of data0 and rebuilds: "3.1" becomes "3", and a single
		/// segment becomes "", the top level. With a null data0, it only returns the pager to page
		/// one.
		/// </summary>
		private void ClearCtgNav()
		{
			if (data0 == null)
			{
				if (startDraw > 1)
				{
					startDraw = 1;
					draw_data_buttons();
				}
				return;
			}
			string aa = data0;
			string[] aa1;
			char[] ss = new char[] { '.' };
			aa1 = aa.Split(ss);
			if (aa1.Length == 1)
				data0 = "";
			else if (aa1.Length > 1)
				data0 = string.Join(".", aa1, 0, aa1.Length - 1);

			make_data_collection();
			startDraw = 1;
			draw_data_buttons();
		}

		/// <summary>
		/// Leaves the extras view. It beeps when the list already shows the whole order. Otherwise
		/// it reloads the order, hides the data buttons and clears itemRow, so the next add,
		/// subtract or T picks a line from the list again.
		/// </summary>
		private void ClearLevel_1()
		{
			if (lvType == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			lvType = 0;
			listView1.Items.Clear();
			if (Master.localid > 0)
				show_orderGC();
			int llb = bx.Length;
			for (int i = 0; i < llb; i++)
			{
				bx[i].Visible = false;
			}
			itemRow = null;
		}

		/// <summary>
		/// Moves the selection up one row, or to the last row when nothing is selected, stopping at
		/// row 0.
		/// </summary>
		private void Button2Up_Click(object sender, System.EventArgs e)
		{
			int s1;
			int lvis = listView1.Items.Count;
			if (lvis == 0)
				return;
			System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
			if (a1.Count == 0)
				s1 = lvis - 1;
			else
				s1 = a1[0] - 1;
			if (s1 < 0)
				s1 = 0;
			listView1.Focus();
			listView1.EnsureVisible(s1);
			listView1.Items[s1].Selected = true;
		}

		/// <summary>
		/// Moves the selection down one row, or to the first row when nothing is selected, stopping
		/// at the last row.
		/// </summary>
		private void Button2Dn_Click(object sender, System.EventArgs e)
		{
			int s1;
			int lvis = listView1.Items.Count;
			if (lvis == 0)
				return;
			System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
			if (a1.Count == 0)
				s1 = 0;
			else
				s1 = a1[0] + 1;
			if (s1 >= lvis)
				s1 = lvis - 1;
			listView1.Focus();
			listView1.EnsureVisible(s1);
			listView1.Items[s1].Selected = true;
		}

		/// <summary>
		/// Changes the selected line's QUANTITY by one, first in the table and then in the list.
		/// Selecting an extra also works, since its column 2 holds the parent's ORDLINE. Lines
		/// whose STATEX is above 0 are refused with a message.
		/// </summary>
		private void add_quantity(bool add)
		{
			System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
			if (a1.Count == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			Master.connect();

			bool canchg = false;
			double qnty = 0.0;
			int s1 = a1[0];
			int s1a = int.Parse(listView1.Items[s1].SubItems[2].Text); // ordline is in column=2!!!
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = string.Format("SELECT STATEX, QUANTITY FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0",
											Master.localid, s1a);
			try
			{
				SqlCeDataReader rdr = cmd.ExecuteReader();
				if (rdr.Read())
					if ((int)rdr["STATEX"] > 0)
						Master.ShowMessage("Το είδος έχει ήδη αποσταλεί για εκτέλεση!");
					else
					{
						qnty = Convert.ToDouble(rdr["QUANTITY"]);
						canchg = true;
					}
				rdr.Close();
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
			}
			if (!canchg)
				return;

			cmd = Master.createCommand();
			if (cmd == null) return;
			if (add)
			{
				// Zero is skipped in both directions: stepping down from 1 gives -1, and stepping
				// up from -1 gives 1.
				qnty++;
				if (qnty == 0)
					qnty = 1.0;
			}
			else
			{
				qnty--;
				if (qnty == 0)
					qnty = -1.0;
			}
			cmd.CommandText = string.Format(@"UPDATE order_line_ex SET QUANTITY=@p1 WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0",
											Master.localid, s1a);
			cmd.Parameters.Add(new SqlCeParameter("@p1", qnty));
			if (Master.executeNonQuery(cmd) < 0)
				return;

			// Walks back from the selected row past extras (SUBID above 0) to the main row. That
			// row's text is updated only if its ORDLINE matches the line just changed.
			while ((Convert.ToInt32(listView1.Items[s1].SubItems[3].Text) > 0) && (s1 > 0))
			{ //column=3, SUBID
				--s1;
			}
			if (int.Parse(listView1.Items[s1].SubItems[2].Text) != s1a) // column=2, ORDLINE
				return;
			listView1.Items[s1].SubItems[1].Text = qnty.ToString();
		}

		/// <summary>
		/// Loads the main row for the selected list row into itemRow and returns true. It returns
		/// false when nothing is selected, column 2 does not parse, or no such line exists. It
		/// expects the whole-order layout, where column 2 is ORDLINE.
		/// </summary>
		private bool get_item()
		{
			System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
			if (a1.Count == 0)
			{
				SystemSounds.Beep.Play();
				return false;
			}
			int s1 = a1[0];
			int s1a;
			try
			{
				s1a = int.Parse(listView1.Items[s1].SubItems[2].Text); // ordline is in column=2!!!
			}
			catch
			{
				return false;
			}

			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return false;
			cmd.CommandText = string.Format("SELECT * FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0",
											Master.localid, s1a);
			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				DataSet ds = new DataSet();
				da.Fill(ds);
				if ((ds.Tables == null) || (ds.Tables.Count == 0) || (ds.Tables[0].Rows.Count == 0)) return false;
				itemRow = ds.Tables[0].Rows[0];
				ds.Dispose();
				return true;
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
				return false;
			}
		}

		/// <summary>
		/// At level 0 this adds one to the selected line. At other levels it picks the selected
		/// line if none is held and lists extras to add (wwout 0), highlighting this button as the
		/// active mode.
		/// </summary>
		private void Button2Add_Click(object sender, System.EventArgs e)
		{
			if (_level == 0)
			{
				add_quantity(true);
				return;
			}
			if (itemRow == null)
				if (!get_item()) return;
			wwout = 0;
			fill_wwout();
			Button2Add.BackColor = Color.LightBlue;
			Button2Sub.BackColor = Color.WhiteSmoke;
			Button2T.BackColor = Color.WhiteSmoke;
		}

		/// <summary>
		/// At level 0 this subtracts one from the selected line. At other levels it lists extras to
		/// remove without charge (wwout 1) and highlights this button.
		/// </summary>
		private void Button2Sub_Click(object sender, System.EventArgs e)
		{
			if (_level == 0)
			{
				add_quantity(false);
				return;
			}
			if (itemRow == null)
				if (!get_item()) return;
			wwout = 1;
			fill_wwout();
			Button2Add.BackColor = Color.WhiteSmoke;
			Button2Sub.BackColor = Color.LightBlue;
			Button2T.BackColor = Color.WhiteSmoke;
		}

		/// <summary>
		/// Chooses how to delete by view: in the whole-order view the selected row is a line or an
		/// extra, and in the extras view it is an extra of itemRow.
		/// </summary>
		private void DeleteOrderItem()
		{
			System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
			if (a1.Count == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			int s1 = a1[0];
			if (lvType == 0)
			{
				DeleteOrderLine(s1);
			}
			else
			{
				DeleteOrderSubid(s1);
			}
		}

		/// <summary>
		/// Refuses once the parent line's STATEX is above 0. A main row (SUBID 0) deletes the line
		/// together with all its extras; an extra row deletes only its own SUBID. The list is
		/// rebuilt from the table afterwards.
		/// </summary>
		private void DeleteOrderLine(int i)
		{
			int ordline = int.Parse(listView1.Items[i].SubItems[2].Text); // ordline is in column=2!!!
			int subid = int.Parse(listView1.Items[i].SubItems[3].Text);   // subid is in column=3!!!

			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = string.Format(@"SELECT STATEX FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0",
											Master.localid, ordline);
			object o1 = Master.executeScalar(cmd, null);

			if (o1 == null)
				return;
			if ((int)o1 > 0)
			{
				Master.ShowMessage("Το είδος έχει ήδη αποσταλεί για εκτέλεση!");
				return;
			}

			cmd = Master.createCommand();
			if (cmd == null) return;
			if (subid == 0)
			{
				cmd.CommandText = string.Format(@"DELETE FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1}",
												Master.localid, ordline);
			}
			else
			{
				cmd.CommandText = string.Format(@"DELETE FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID={2}",
												Master.localid, ordline, subid);
			}

			// When nothing was deleted or the call failed, the list is left as it is.
			if (Master.executeNonQuery(cmd) <= 0)
				return;

			show_orderGC();
		}

		/// <summary>
		/// In the extras view column 2 holds SUBID, not ORDLINE, so the parent line number comes
		/// from itemRow. Only the deleted row is removed from the list instead of reloading it.
		/// </summary>
		private void DeleteOrderSubid(int i)
		{
			if ((int)itemRow["STATEX"] > 0)
			{
				Master.ShowMessage("Το είδος έχει ήδη αποσταλεί για εκτέλεση!");
				return;
			}
			int subid = int.Parse(listView1.Items[i].SubItems[2].Text);   // this is SUBID!!!
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = string.Format(@"DELETE FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID={2}",
											Master.localid, (int)itemRow["ORDLINE"], subid);
			if (Master.executeNonQuery(cmd) <= 0)
				return;

			listView1.Items.RemoveAt(i);
		}

		/// <summary>
		/// At level 0 this switches to level 1; otherwise it deletes the selected row.
		/// </summary>
		private void Button2F1_Click(object sender, System.EventArgs e) 
		{
			timer1.Enabled = false;
			panel5.Hide();
			if (_level == 0)
			{
				level = 1;
				return;
			}
			DeleteOrderItem();
		}

		/// <summary>
		/// At level 0 this opens the action panels (level 2). At level 1 it lists extras that will
		/// be stored with quantity -1 and their PRICE2 (wwout 2).
		/// </summary>
		private void Button2T_Click(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			panel5.Hide();
			if (_level == 0)
			{
				level = 2;
				return;
			}
			if (_level == 1)
			{
				if (itemRow == null)
					if (!get_item()) return;
				wwout = 2;
				fill_wwout();
				Button2Add.BackColor = Color.WhiteSmoke;
				Button2Sub.BackColor = Color.WhiteSmoke;
				Button2T.BackColor = Color.LightBlue;
			}
		}

		#region changing desk

		/// <summary>
		/// Moves the open order to login t2. It checks that t2 exists in ishop_mbr, rewrites
		/// MBR_LOGIN on the header and switches Master.login. Only when some line has already been
		/// sent (STATEX above 0) does it notify the server, passing the old login.
		/// </summary>
		private void apply_new_table(string t2)
		{
			Master.connect();
			int n1 = 0;

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = "SELECT COUNT(*) FROM ishop_mbr WHERE LOGIN=@p1";
			cmd.Parameters.Add(new SqlCeParameter("@p1", t2));
			n1 = (int)Master.executeScalar(cmd, 0);
			if (n1 == 0)
				return;

			cmd.CommandText = string.Format("UPDATE order_main_ex SET MBR_LOGIN=@p1 WHERE LOCALID={0}", Master.localid);
			cmd.Parameters.Clear();
			cmd.Parameters.Add(new SqlCeParameter("@p1", t2));
			if (Master.executeNonQuery(cmd) < 0)
				return;

			string tx = Master.login;
			Master.login = t2;

			cmd.CommandText = string.Format("SELECT COUNT(*) FROM order_line_ex WHERE LOCALID={0} AND STATEX>0",
											Master.localid);
			cmd.Parameters.Clear();
			n1 = (int)Master.executeScalar(cmd, 0);
			if (n1 <= 0)
				return;

			updateServerTable(tx);
		}

		private void updateServerTable(string old_login)
		{
			string urlx = "http://" + Master.hostIP + "/ishop/restau_x2.php";

			System.Collections.Specialized.NameValueCollection nvc =
				new System.Collections.Specialized.NameValueCollection();
			nvc.Add("SYNCID", Master.syncUsr);
			nvc.Add("REPASS", Master.syncPwd);
			nvc.Add("TODO", "5");
			nvc.Add("LOCALID", Master.localid.ToString());
			nvc.Add("ORDERID", Master.getOrderId().ToString());
			nvc.Add("MBR_LOGIN", Master.login);
			nvc.Add("OLD_LOGIN", old_login);
			nvc.Add("RESELID", Master.reselId.ToString());
			nvc.Add("DISCOUNT", Master.discount.ToString());

			string s1x;
			if (Master.training)
			{
				s1x = "ORDERID=1";
			}
			else
			{
				iFormSend ifs = new iFormSend(urlx, nvc);
				s1x = ifs.ExecuteStr();
				if (s1x == null)
				{
					MessageBox.Show(ifs.message);
					return;
				}
			}

			string[] lines;
			string[] line2;
			char[] sep;
			int j, jj;
			int orderid = -1;

			// Splitting on CR and LF separately leaves empty entries between them, which the
			// two-part check skips. For example, "OK\r\nORDERID=42" gives 42.
			sep = new char[] { '\r', '\n' };
			lines = s1x.Split(sep);
			sep = new char[] { '=' };
			for (j = 0, jj = lines.Length; j < jj; j++)
			{
				line2 = lines[j].Split(sep);
				if (line2.Length != 2) continue;
				if (line2[0] != "ORDERID") continue;
				try
				{
					orderid = int.Parse(line2[1]);
				}
				catch
				{
					continue;
				}
				break;
			}
			if (orderid <= 0)
				MessageBox.Show(s1x);
		}

		#endregion


		/// <summary>
		/// Reads a login from the keypad at level 23 and moves the order to it when it differs from
		/// the current one.
		/// </summary>
		private void Button2Met_Click(object sender, System.EventArgs e)
		{
			FormKeypad fk = new FormKeypad();
			fk.level = 23;
			fk.ShowDialog();

			if (fk.ok)
			{
				try
				{
					string ss = fk.input.Trim();
					if (ss != Master.login)
					{
						apply_new_table(ss);
					}
				}
				catch (Exception ee)
				{
					MessageBox.Show(ee.Message);
				}
			}
			fk.Dispose();
			GC.Collect();
		}

		/// <summary>
		/// Edits the selected main line's PRICE, or its DISC percentage when isFiloxenia is set,
		/// through a keypad prefilled with the current value. Lines with STATEX 2 or more are
		/// refused with a message. priceName is only ever PRICE or DISC.
		/// </summary>
		private void Button2Pri_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
			if (a1.Count == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			Master.connect();
			int s1 = a1[0];
			int ordline = int.Parse(listView1.Items[s1].SubItems[2].Text); // ordline is in column=2!!!
			SqlCeResultSet rs1 = null;

			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = string.Format(
						@"SELECT STATEX, ICODE, ISUBCODE, PRICE, DISC FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0",
						Master.localid, ordline);
			try
			{
				rs1 = cmd.ExecuteResultSet(ResultSetOptions.None);
				if ((rs1 == null) || (!rs1.Read()))
					return;
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
				return;
			}
			if ((int)rs1["STATEX"] >= 2)
			{
				Master.ShowMessage("Ηδη έχει εκτυπωθεί απόδειξη για το είδος!");
				rs1.Dispose();
				return;
			}
			string ec = (string)rs1["ICODE"];
			string es = (string)rs1["ISUBCODE"];
			string dsc = Master.getItemName(ec, es);
			FormKeypad fk1 = new FormKeypad();
			fk1.level = 3;
            string priceName;
            if (Master.isFiloxenia)
            {
                fk1.label1.Text = "Εκπτωση % " + dsc;
                priceName = "DISC";  
            }
            else
            {
                fk1.label1.Text = "Τιμή " + dsc;
                priceName = "PRICE";
            }
			// The value is read before rs1 is disposed, because the result set is closed before
			// the dialog opens.
			fk1.input = Convert.ToDouble(rs1[priceName]).ToString();
			rs1.Dispose();
			fk1.ShowDialog();
			if (fk1.ok)
			{
				try
				{
                    cmd.CommandText = string.Format(@"UPDATE order_line_ex SET {0}=@p1 WHERE LOCALID={1} AND ORDLINE={2} AND SUBID=0",
                                                     priceName, Master.localid, ordline);
				    cmd.Parameters.Clear();
					cmd.Parameters.Add("@p1", fk1.dvalue);
					Master.executeNonQuery(cmd);
				}
				catch (Exception ee)
				{
					MessageBox.Show(ee.Message);
				}
			}
			fk1.Dispose();
			GC.Collect();
		}



        /// <summary>
        /// Shows the selected main line in FormInfo. A result of 2 continues into the price editor
        /// for the same selection.
        /// </summary>
        private void Button2Info_Click(object sender, System.EventArgs e)
        {
            int retx = 0;
            System.Windows.Forms.ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
            if (a1.Count == 0)
            {
                SystemSounds.Beep.Play();
                return;
            }
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            int s1 = a1[0];
            int ordline = int.Parse(listView1.Items[s1].SubItems[2].Text); // ordline is in column=2!!!
            cmd.CommandText = string.Format(
                        @"SELECT * FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0",
                        Master.localid, ordline);
            try
            {
                SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
                DataSet ds = new DataSet();
                da.Fill(ds);
                da.Dispose();
                if ((ds.Tables == null) || (ds.Tables.Count == 0) || (ds.Tables[0].Rows.Count == 0))
                    return;

                FormInfo finfo = new FormInfo();
                finfo.rxo = ds.Tables[0].Rows[0];
                finfo.ShowDialog();
                retx = finfo.ret;
                finfo.Dispose();
                GC.Collect();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
            if (retx == 2)
            {
                Button2Pri_Click(sender, e);
            }
        }

		/// <summary>
		/// Runs Form1.execute_order for the current order, then reloads the list to show the new
		/// line states.
		/// </summary>
		private void Button210_Click(object sender, System.EventArgs e)
		{
			Form1.execute_order();
            show_orderGC();
		}

		/// <summary>
		/// Deletes every main line still at STATEX 0 together with its extras, since the delete
		/// matches on ORDLINE alone. If no lines remain, the header is deleted as well and localid
		/// is reset to 0, so the next item starts a new order. It beeps when there is nothing to
		/// cancel.
		/// </summary>
		private void Button2Cancel_Click(object sender, System.EventArgs e)
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if (cmd == null) return;
			cmd.CommandText = string.Format("SELECT ORDLINE FROM order_line_ex WHERE LOCALID={0} AND SUBID=0 AND STATEX=0",
											Master.localid);
			DataSet ds = new DataSet();
			try
			{
				SqlCeDataAdapter da = new SqlCeDataAdapter(cmd);
				da.Fill(ds);
			}
			catch (Exception ee)
			{
				MessageBox.Show(ee.Message);
				return;
			}
			if ((ds.Tables == null) || (ds.Tables.Count == 0))
			{
				SystemSounds.Beep.Play();
				return;
			}
			int rix = ds.Tables[0].Rows.Count;
			if (rix == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}

			string[] cans = new string[rix];
			DataView dw = ds.Tables[0].DefaultView;
			int i;
			for (i = rix - 1; i >= 0; i--)
			{
				cans[i] = dw[i]["ORDLINE"].ToString();
			}

			cmd.CommandText = string.Format(@"DELETE FROM order_line_ex WHERE LOCALID={0} AND ORDLINE IN ( {1} )",
											Master.localid, string.Join(",", cans));
			cmd.Parameters.Clear();
			Master.executeNonQuery(cmd);
			cmd.CommandText = string.Format(@"SELECT COUNT(*) FROM order_line_ex WHERE LOCALID={0}", Master.localid);
			cmd.Parameters.Clear();
			if ((int)Master.executeScalar(cmd, -1) == 0)
			{
				cmd.CommandText = string.Format(@"DELETE FROM order_main_ex WHERE LOCALID={0}", Master.localid);
				cmd.Parameters.Clear();
				if (Master.executeNonQuery(cmd) >= 0)
					Master.localid = 0;
			}

			show_orderGC();
		}

        /// <summary>
        /// Reloads the order list and forces a garbage collection. Most handlers that change lines
        /// call this afterwards.
        /// </summary>
        private void show_orderGC()
        {
            do_show_order();
            GC.Collect();
        }

		/// <summary>
		/// Issues a normal receipt (in_house 0) and reloads the list on success.
		/// </summary>
		private void Button212_Click(object sender, System.EventArgs e)
		{
            Master.in_house = 0;
            if (Form1.issue_receipt())
            {
                show_orderGC();
            }
        }

        /// <summary>
        /// Asks the server for an itemised printout of the lines already sent. It needs the
        /// header's ORDERID and at least one main line with STATEX above 0. On a positive ORDERID
        /// in the reply, those lines get PRINTX 1 and the returned id is stored through
        /// Master.update_orderid; otherwise the reply is shown.
        /// </summary>
        private void Button2Ana_Click(object sender, System.EventArgs e)
        {
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            cmd.CommandText = string.Format(@"SELECT ORDERID FROM order_main_ex WHERE LOCALID={0}", Master.localid);
            cmd.Parameters.Clear();
            object oz = Master.executeScalar(cmd, null);
            if (oz == null)
            {
                Master.ShowMessage("Δεν υπάρχει τέτοια παραγγελία!");
                return;
            }
            int orderid = (int)oz;
            string[] pntx;
            System.Collections.ArrayList pnts = new System.Collections.ArrayList();
            cmd.CommandText = string.Format(@"SELECT ORDLINE FROM order_line_ex WHERE LOCALID={0} AND SUBID=0 AND STATEX>0", Master.localid);
            cmd.Parameters.Clear();
            try
            {
                SqlCeDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    pnts.Add(rdr["ORDLINE"].ToString());
                }
                rdr.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return;
            }
            if (pnts.Count == 0)
            {
                Master.ShowMessage("Δεν υπάρχουν είδη για εκτύπωση ανάλυσης!");
                return;
            }

            string urlx = "http://" + Master.hostIP + "/ishop/restau_x2.php";

            System.Collections.Specialized.NameValueCollection nvc =
                new System.Collections.Specialized.NameValueCollection();
            nvc.Add("SYNCID", Master.syncUsr);
            nvc.Add("REPASS", Master.syncPwd);
            nvc.Add("TODO", "4");
            nvc.Add("LOCALID", Master.localid.ToString());
            nvc.Add("ORDERID", orderid.ToString());
            nvc.Add("MBR_LOGIN", Master.login);
            nvc.Add("RESELID", Master.reselId.ToString());
            nvc.Add("DISCOUNT", Master.discount.ToString());

			string s1x;
			if (Master.training)
			{
				s1x = "ORDERID=1";
			}
			else
			{
				iFormSend ifs = new iFormSend(urlx, nvc);
				s1x = ifs.ExecuteStr();
				if (s1x == null)
				{
					MessageBox.Show(ifs.message);
					return;
				}
			}

			string[] lines;
			string[] line2;
			char[] sep;
			int j, jj;
			int orderidx = -1;

			sep = new char[] { '\r', '\n' };
			lines = s1x.Split(sep);
			sep = new char[] { '=' };
			for (j = 0, jj = lines.Length; j < jj; j++)
			{
				line2 = lines[j].Split(sep);
				if (line2.Length != 2) continue;
				if (line2[0] != "ORDERID") continue;
				try
				{
					orderidx = int.Parse(line2[1]);
				}
				catch
				{
					continue;
				}
				break;
			}
			// PRINTX 1 makes lines still at STATEX 1 show icon 3 after the reload.
			if (orderidx > 0)
			{
				pntx = (string[])pnts.ToArray(typeof(string));
				cmd.CommandText = string.Format(@"UPDATE order_line_ex SET PRINTX=1 WHERE LOCALID={0} AND ORDLINE IN ( {1} )",
												Master.localid, string.Join(",", pntx));
				cmd.Parameters.Clear();
				Master.executeNonQuery(cmd);
				Master.update_orderid(orderidx);
                show_orderGC();
			}
			else
			{
				MessageBox.Show(s1x);
			}
		}

		/// <summary>
		/// Pays out the order. It resyncs with the server first and stops with a message if that
		/// fails. A completed payout closes the form; otherwise the list is reloaded.
		/// </summary>
		private void Button211_Click(object sender, System.EventArgs e)
		{
			if (!Master.resync_order())
			{
				Master.ShowMessage("Δεν μπορώ να συγχρονίσω την παραγγελία!");
				return;
			}
			if (Form1.payout_order())
			{
				this.Close();
				return;
			}
            show_orderGC();
		}

		/// <summary>
		/// After confirmation and the keypad check in getCommander, issues the receipt with
		/// in_house 1, deletes the order's local records and closes the form.
		/// </summary>
		private void Button213_Click(object sender, System.EventArgs e)
		{
			if (!Master.ShowMessageYN("Εχετε επιλέξει ΑΥΤΟΠΑΡΑΔΟΣΗ. Συνέχεια;"))
				return;
			if (!getCommander())
				return;
			Master.in_house = 1;
			if (Form1.issue_receipt())
			{
				Form1.remove_recs_lid(Master.localid);
				this.Close();
			}
		}

		/// <summary>
		/// Same flow as Button213_Click, but with in_house 2.
		/// </summary>
		private void Button214_Click(object sender, System.EventArgs e)
		{
			if (!Master.ShowMessageYN("Εχετε επιλέξει ΚΕΡΑΣΜΑ. Συνέχεια;"))
				return;
			if (!getCommander())
				return;
			Master.in_house = 2;
			if (Form1.issue_receipt())
			{
				Form1.remove_recs_lid(Master.localid);
				this.Close();
			}
		}

		/// <summary>
		/// Shows the keypad at level 6 and returns whether it ended with ok. The dialog is disposed
		/// either way.
		/// </summary>
		private bool getCommander()
		{
			FormKeypad fkx = new FormKeypad();
			fkx.level = 6;
			fkx.ShowDialog();
			bool rx = fkx.ok;
			fkx.Dispose();
			GC.Collect();
			return rx;
		}

		/// <summary>
		/// Resyncs the order, opens FormPay with its OK button disabled, and reloads the list when
		/// FormPay closes.
		/// </summary>
		private void Button2S_Click(object sender, System.EventArgs e)
		{
            if (!Master.resync_order())
            {
                Master.ShowMessage("Δεν μπορώ να συγχρονίσω την παραγγελία!");
                return;
            }
            FormPay fpp = new FormPay();
            fpp.EnableOkButton(false);
            fpp.ShowDialog();
            fpp.Dispose();
            GC.Collect();
            show_orderGC();
		}

		/// <summary>
		/// Opens FormSplit and reloads the list afterwards, so any change it made is shown.
		/// </summary>
		private void Button2Split_Click(object sender, System.EventArgs e)
		{
			FormSplit frs = new FormSplit();
			frs.ShowDialog();
			frs.Dispose();
			GC.Collect();
            show_orderGC();
		}
		
		/// <summary>
		/// Setter only. Level 0 shows the data panels with icon captions, resets lvType, reloads
		/// the order and rebuilds the category page. Level 1 relabels add, subtract, T and F1 for
		/// extras and deletion, hides the data buttons and clears itemRow, keeping the current
		/// panels. Any other value swaps in panel3 and panel4.
		/// </summary>
		private int level
		{
			set
			{
				_level = value;
				if (_level == 0)
				{
					panel3.Visible = false;
					panel4.Visible = false;
					panel1.Visible = true;
					panel2.Visible = true;
					Button2Add.ImageIndex = 2;
					Button2Add.Text = "";
					Button2Add.BackColor = Color.WhiteSmoke;
					Button2Sub.ImageIndex = 3;
					Button2Sub.Text = "";
					Button2Sub.BackColor = Color.WhiteSmoke;
					Button2T.ImageIndex = 4;
					Button2T.Text = "";
					Button2T.BackColor = Color.WhiteSmoke;
					Button2F1.Text = "F1";
					Button2F1.ForeColor = Color.RoyalBlue;
					// lvType is reset before the reload so that later handlers read the
					// whole-order column layout.
					lvType = 0;
					listView1.Items.Clear();
					if (Master.localid > 0)
                        show_orderGC();
					make_data_collection();
					return;
				}
				else if (_level == 1)
				{
					Button2Add.ImageIndex = -1;
					Button2Add.Text = "Με";
					Button2Sub.ImageIndex = -1;
					Button2Sub.Text = "Χωρίς";
					Button2T.ImageIndex = -1;
					Button2T.Text = "(-)";
					Button2F1.Text = "Del";
					Button2F1.ForeColor = Color.Red;
					int llb = bx.Length;
					for (int i = 0; i < llb; i++)
					{
						bx[i].Visible = false;
					}
					itemRow = null;
					return;
				}
				panel1.Visible = false;
				panel2.Visible = false;
				panel3.Visible = true;
				panel4.Visible = true;
			}
		}

        private Timer timer1;
        private Panel panel5;
        private Button button1;
        private Label label2;
        private Label label1;
        private BatteryLife batteryLife1;
        private ContextMenu contextMenu1;
        private MenuItem menuItemTop;
        private MenuItem menuItemUp;
        private MenuItem menuItemDown;
        private MenuItem menuItemBot;
        private MenuItem menuItemX;

        /// <summary>
        /// Once a second while enabled, shows free physical and virtual memory in millions of bytes
        /// with two decimals; for example, 12345678 bytes appear as 12.35.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            string tx = string.Format("Phys.m={0:F2} Virt.m={1:F2}M",
                            OpenNETCF.WindowsCE.MemoryManagement.AvailablePhysicalMemory/1000000.0,
                            OpenNETCF.WindowsCE.MemoryManagement.AvailableVirtualMemory/1000000.0);
            label1.Text = tx;

        }

        /// <summary>
        /// Closing the info strip saves the combo choice to Master.comboInfo, which FormSales_Load
        /// reads the next time the form opens.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            Master.comboInfo = comboInfo.SelectedIndex;
            timer1.Enabled = false;
            panel5.Hide();
        }

        /// <summary>
        /// Stops the timer so that no tick runs while the form closes.
        /// </summary>
        private void FormSales_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Opens the reorder menu only in the whole-order view, and only for rows with icon 0.
        /// Extras and lines at STATEX 1 or 2 carry other icons.
        /// </summary>
        private void listView1_ItemActivate(object sender, System.EventArgs e)
        {
            if (lvType != 0)
                return;

            ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
            if (a1.Count == 0) return;
            if (listView1.Items[a1[0]].ImageIndex != 0)
                return;
            contextMenu1.Show(listView1, new Point(50, 10));
        }

        private void menuItemTop_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
            if (a1.Count == 0) return;
            if (listView1.Items[a1[0]].ImageIndex != 0)
                return;
            int ord2mov = int.Parse(listView1.Items[a1[0]].SubItems[2].Text);
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            cmd.CommandText = string.Format(
                        @"SELECT ORDLINE FROM order_line_ex 
WHERE LOCALID={0} AND ORDLINE<{1} AND SUBID=0 AND STATEX=0 
ORDER BY ORDLINE DESC", Master.localid, ord2mov);
            System.Collections.ArrayList lines = new System.Collections.ArrayList();
            try
            {
                SqlCeDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    lines.Add(Convert.ToInt32(rdr["ORDLINE"]));
                }
                rdr.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return;
            }
            if (lines.Count == 0)
                return;
            SqlCeTransaction txn = Master.beginTransaction();
            if (txn == null) return;
            cmd.Transaction = txn;
            lines.Insert(0, ord2mov);
            if (moveLine_toTop(cmd, lines))
            {
                txn.Commit();
                show_orderGC();
            }
            else
            {
                txn.Rollback();
            }
        }

        /// <summary>
        /// Rotates ORDLINE numbers along olines. The first line is parked at -1, each following
        /// line takes its predecessor's number, and the parked line takes the last number. With
        /// [5,3,1]: 5 becomes -1, 3 becomes 5, 1 becomes 3, and -1 becomes 1. Parking keeps two
        /// rows from sharing a number midway. The updates match ORDLINE without SUBID, so extras
        /// move with their line. A failure returns false so the caller rolls back.
        /// </summary>
        private bool moveLine_toTop(SqlCeCommand cmd, System.Collections.ArrayList olines)
        {
            int i;
            int ilast = olines.Count;

            cmd.CommandText = string.Format(
                @"UPDATE order_line_ex SET ORDLINE=-1 WHERE localid={0} AND ORDLINE={1}",
                Master.localid, olines[0]);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return false;
            }
            for (i = 1; i < ilast; i++)
            {
                cmd.CommandText = string.Format(
                                                "UPDATE order_line_ex SET ORDLINE={0} WHERE localid={1} AND ORDLINE={2}",
                                                olines[i-1], Master.localid, olines[i]);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ee)
                {
                    MessageBox.Show(ee.Message);
                    return false;
                }
            }
            cmd.CommandText = string.Format(
                            "UPDATE order_line_ex SET ORDLINE={0} WHERE localid={1} AND ORDLINE=-1",
                            olines[ilast - 1], Master.localid);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like Top, but only the nearest earlier unsent line is read, so the rotation becomes a
        /// swap: [5,3] gives 5 becomes 3 and 3 becomes 5.
        /// </summary>
        private void menuItemUp_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
            if (a1.Count == 0) return;
            if (listView1.Items[a1[0]].ImageIndex != 0)
                return;
            int ord2mov = int.Parse(listView1.Items[a1[0]].SubItems[2].Text);
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            cmd.CommandText = string.Format(
                        @"SELECT ORDLINE FROM order_line_ex 
WHERE LOCALID={0} AND ORDLINE<{1} AND SUBID=0 AND STATEX=0 
ORDER BY ORDLINE DESC", Master.localid, ord2mov);
            System.Collections.ArrayList lines = new System.Collections.ArrayList();
            try
            {
                SqlCeDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    lines.Add(Convert.ToInt32(rdr["ORDLINE"]));
                    break;
                }
                rdr.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return;
            }
            if (lines.Count == 0)
                return;
            SqlCeTransaction txn = Master.beginTransaction();
            if (txn == null) return;
            cmd.Transaction = txn;
            lines.Insert(0, ord2mov);
            if (moveLine_toTop(cmd, lines))
            {
                txn.Commit();
                show_orderGC();
            }
            else
            {
                txn.Rollback();
            }
        }

        /// <summary>
        /// Mirror of Top. Later STATEX 0 lines are read in ascending order, so the selected line
        /// ends with the highest number.
        /// </summary>
        private void menuItemBot_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
            if (a1.Count == 0) return;
            if (listView1.Items[a1[0]].ImageIndex != 0)
                return;
            int ord2mov = int.Parse(listView1.Items[a1[0]].SubItems[2].Text);
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            cmd.CommandText = string.Format(
                        @"SELECT ORDLINE FROM order_line_ex 
WHERE LOCALID={0} AND ORDLINE>{1} AND SUBID=0 AND STATEX=0 
ORDER BY ORDLINE", Master.localid, ord2mov);
            System.Collections.ArrayList lines = new System.Collections.ArrayList();
            try
            {
                SqlCeDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    lines.Add(Convert.ToInt32(rdr["ORDLINE"]));
                }
                rdr.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return;
            }
            if (lines.Count == 0)
                return;
            SqlCeTransaction txn = Master.beginTransaction();
            if (txn == null) return;
            cmd.Transaction = txn;
            lines.Insert(0, ord2mov);
            if (moveLine_toBottom(cmd, lines))
            {
                txn.Commit();
                show_orderGC();
            }
            else
            {
                txn.Rollback();
            }
        }

        /// <summary>
        /// The same rotation as moveLine_toTop; the direction comes from the caller's ascending
        /// list. With [2,4,6]: 2 becomes -1, 4 becomes 2, 6 becomes 4, and -1 becomes 6.
        /// </summary>
        private bool moveLine_toBottom(SqlCeCommand cmd, System.Collections.ArrayList olines)
        {
            int i;
            int ilast = olines.Count;

            cmd.CommandText = string.Format(
                @"UPDATE order_line_ex SET ORDLINE=-1 WHERE localid={0} AND ORDLINE={1}",
                Master.localid, olines[0]);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return false;
            }
            for (i = 1; i < ilast; i++)
            {
                cmd.CommandText = string.Format(
                                                "UPDATE order_line_ex SET ORDLINE={0} WHERE localid={1} AND ORDLINE={2}",
                                                olines[i - 1], Master.localid, olines[i]);
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ee)
                {
                    MessageBox.Show(ee.Message);
                    return false;
                }
            }
            cmd.CommandText = string.Format(
                            "UPDATE order_line_ex SET ORDLINE={0} WHERE localid={1} AND ORDLINE=-1",
                            olines[ilast - 1], Master.localid);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like Bottom, but only the next unsent line is read, so the selected line swaps numbers
        /// with it.
        /// </summary>
        private void menuItemDown_Click(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection a1 = listView1.SelectedIndices;
            if (a1.Count == 0) return;
            if (listView1.Items[a1[0]].ImageIndex != 0)
                return;
            int ord2mov = int.Parse(listView1.Items[a1[0]].SubItems[2].Text);
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            cmd.CommandText = string.Format(
                        @"SELECT ORDLINE FROM order_line_ex 
WHERE LOCALID={0} AND ORDLINE>{1} AND SUBID=0 AND STATEX=0 
ORDER BY ORDLINE", Master.localid, ord2mov);
            System.Collections.ArrayList lines = new System.Collections.ArrayList();
            try
            {
                SqlCeDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    lines.Add(Convert.ToInt32(rdr["ORDLINE"]));
                    break;
                }
                rdr.Close();
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
                return;
            }
            if (lines.Count == 0)
                return;
            SqlCeTransaction txn = Master.beginTransaction();
            if (txn == null) return;
            cmd.Transaction = txn;
            lines.Insert(0, ord2mov);
            if (moveLine_toBottom(cmd, lines))
            {
                txn.Commit();
                show_orderGC();
            }
            else
            {
                txn.Rollback();
            }
        }

        /// <summary>
        /// Toggles whether extras are listed under their lines. The list is reloaded only in the
        /// whole-order view, since the extras view does not read this flag.
        /// </summary>
        private void ButtonStar_Click(object sender, System.EventArgs e)
        {
            Master.showExtras = !Master.showExtras;
            if (lvType == 0)
                show_orderGC();
        }

        /// <summary>
        /// Sets a discount between 0 and 100 for the whole order. With Master.totDiscOnItem, it is
        /// written to DISC on every row of the order and Master.discount is reset to 0; otherwise
        /// it is stored on the header. When no change is allowed, the keypad opens with OK disabled
        /// and its value is ignored.
        /// </summary>
        private void button2Dsc_Click(object sender, EventArgs e)
        {
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return;
            bool noChoice;

            // Per-item discount needs at least one main line with STATEX below 2. A header
            // discount is blocked once any main line has STATEX 2 or more.
            if (Master.totDiscOnItem)
            {
                cmd.CommandText = string.Format(
                    "SELECT COUNT(*) FROM order_line_ex WHERE LOCALID={0} AND SUBID=0 AND STATEX<2",
                                                    Master.localid);
                int y1 = (int)Master.executeScalar(cmd, 0);
                noChoice = (y1 == 0);
            }
            else
            {
                cmd.CommandText = string.Format(
                    "SELECT COUNT(*) FROM order_line_ex WHERE LOCALID={0} AND SUBID=0 AND STATEX>=2",
                                                    Master.localid);
                int y1 = (int)Master.executeScalar(cmd, 0);
                noChoice = (y1 > 0);
            }

            FormKeypad fx = new FormKeypad();
            fx.level = 8;
            fx.input = Master.discount.ToString();
            if (noChoice)
                fx.Button2Ok.Enabled = false;


            fx.ShowDialog();
            if ((!fx.ok) || noChoice)
            {
                fx.Dispose();
                GC.Collect();
                return;
            }

            Master.discount = fx.dvalue;
            // Out-of-range input is clamped, so 120 becomes 100 and -5 becomes 0.
            if (Master.discount < 0) Master.discount = 0;
            else if (Master.discount > 100) Master.discount = 100;
            fx.Dispose();
            GC.Collect();

            if (Master.totDiscOnItem)
            {
                cmd.CommandText = string.Format(
                        @"UPDATE order_line_ex SET DISC=@DISC WHERE LOCALID={0}",
                                                Master.localid);
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new SqlCeParameter("@DISC", Master.discount));
                Master.executeNonQuery(cmd);
                Master.discount = 0; // so as not to add to ordermain
            }
            else
            {
                cmd.CommandText = string.Format(@"UPDATE order_main_ex SET DISCOUNT=@DISCOUNT WHERE LOCALID={0}",
                                                Master.localid);
                cmd.Parameters.Clear();
                cmd.Parameters.Add(new SqlCeParameter("@DISCOUNT", Master.discount));
                Master.executeNonQuery(cmd);
            }
        }

        /// <summary>
        /// Registers this form as Master.currentForm each time it is activated.
        /// </summary>
        private void FormSales_Activated(object sender, EventArgs e)
        {
            Master.currentForm = this;
        }

        private Button2 button2Dsc;
        private ComboBox comboInfo;
        private char[] sep1;
	}
}
