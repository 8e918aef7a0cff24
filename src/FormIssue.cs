/*
 * Shows the lines of the current local order in a check-box list and lets the user step through
 * them with large touch buttons. The constructor sizes the form to the screen and picks a list
 * font. Load then fills the list from order_line_ex through Master, and each line's STATEX value
 * becomes an icon index. That index also governs the check boxes: rows with icon 1 start checked,
 * and the ItemCheck handler refuses to tick any other row. Activation registers the form as
 * Master.currentForm, which the background sender uses as the parent for its progress bars.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace com.bratanix
{
	public class FormIssue : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        public System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        /// <summary>
        /// Zero-width column that carries each row's ORDLINE number out of sight.
        /// </summary>
        private System.Windows.Forms.ColumnHeader columnHeader3;

        private OpenNETCF.Windows.Forms.Button2 Button2Can;
        private OpenNETCF.Windows.Forms.Button2 Button2Dn;
        private OpenNETCF.Windows.Forms.Button2 Button2Up;
        private OpenNETCF.Windows.Forms.Button2 Button212;
        private OpenNETCF.Windows.Forms.Button2 button21;
        private OpenNETCF.Windows.Forms.Button2 button22;
        /// <summary>
        /// Three icons, chosen by get_image_index from each line's STATEX value.
        /// </summary>
        private ImageList imageList2;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormIssue));
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.imageList2 = new System.Windows.Forms.ImageList();
            this.Button2Can = new OpenNETCF.Windows.Forms.Button2();
            this.Button2Dn = new OpenNETCF.Windows.Forms.Button2();
            this.Button2Up = new OpenNETCF.Windows.Forms.Button2();
            this.Button212 = new OpenNETCF.Windows.Forms.Button2();
            this.button21 = new OpenNETCF.Windows.Forms.Button2();
            this.button22 = new OpenNETCF.Windows.Forms.Button2();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.Columns.Add(this.columnHeader3);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(256, 192);
            this.listView1.SmallImageList = this.imageList2;
            this.listView1.TabIndex = 7;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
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
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            // 
            // Button2Can
            // 
            this.Button2Can.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(82)))), ((int)(((byte)(181)))));
            this.Button2Can.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Button2Can.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.Button2Can.ForeColor = System.Drawing.Color.Black;
            this.Button2Can.Image = ((System.Drawing.Image)(resources.GetObject("Button2Can.Image")));
            this.Button2Can.ImageIndex = -1;
            this.Button2Can.ImageList = null;
            this.Button2Can.Location = new System.Drawing.Point(256, 192);
            this.Button2Can.Name = "Button2Can";
            this.Button2Can.Size = new System.Drawing.Size(64, 48);
            this.Button2Can.TabIndex = 8;
            this.Button2Can.Click += new System.EventHandler(this.Button2Can_Click);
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
            this.Button2Dn.TabIndex = 9;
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
            this.Button2Up.Location = new System.Drawing.Point(256, 0);
            this.Button2Up.Name = "Button2Up";
            this.Button2Up.Size = new System.Drawing.Size(64, 48);
            this.Button2Up.TabIndex = 10;
            this.Button2Up.Click += new System.EventHandler(this.Button2Up_Click);
            // 
            // Button212
            // 
            this.Button212.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Button212.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Button212.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button212.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Button212.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Button212.Image = ((System.Drawing.Image)(resources.GetObject("Button212.Image")));
            this.Button212.ImageIndex = -1;
            this.Button212.ImageList = null;
            this.Button212.Location = new System.Drawing.Point(64, 192);
            this.Button212.Name = "Button212";
            this.Button212.Size = new System.Drawing.Size(128, 48);
            this.Button212.TabIndex = 11;
            this.Button212.Click += new System.EventHandler(this.Button212_Click);
            // 
            // button21
            // 
            this.button21.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button21.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.button21.Enabled = false;
            this.button21.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.button21.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button21.ImageIndex = -1;
            this.button21.ImageList = null;
            this.button21.Location = new System.Drawing.Point(0, 192);
            this.button21.Name = "button21";
            this.button21.Size = new System.Drawing.Size(64, 48);
            this.button21.TabIndex = 12;
            // 
            // button22
            // 
            this.button22.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button22.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.button22.Enabled = false;
            this.button22.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.button22.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button22.ImageIndex = -1;
            this.button22.ImageList = null;
            this.button22.Location = new System.Drawing.Point(192, 192);
            this.button22.Name = "button22";
            this.button22.Size = new System.Drawing.Size(64, 48);
            this.button22.TabIndex = 13;
            // 
            // FormIssue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(320, 240);
            this.Controls.Add(this.button22);
            this.Controls.Add(this.button21);
            this.Controls.Add(this.Button212);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.Button2Can);
            this.Controls.Add(this.Button2Dn);
            this.Controls.Add(this.Button2Up);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormIssue";
            this.Text = "ORDER Plus CE2";
            this.Load += new System.EventHandler(this.FormIssue_Load);
            this.Activated += new System.EventHandler(this.FormIssue_Activated);
            this.ResumeLayout(false);

		}
		#endregion

		public FormIssue()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // The form fills the whole screen, whatever the designer size of 320 by 240.
            this.Width = Screen.PrimaryScreen.Bounds.Width;
            this.Height = Screen.PrimaryScreen.Bounds.Height;

            Font ff = null;
            // Tahoma may be absent on the device, so the generic sans-serif face is tried next; if
            // both fail, the list keeps its designer font.
            try
            {
                ff = new Font("Tahoma", 12, FontStyle.Regular);
            } catch {
                try
                {
                    ff = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
                }
                catch
                {
                }
            }

            if (ff != null)
            {
                listView1.Font = ff;
            }

            // With Dpi scaling, a height of 192 means a 192-dpi screen, so the icons are doubled
            // to 32 by 32 to stay in proportion.
            if (this.CurrentAutoScaleDimensions.Height == 192)
            {
                this.imageList2.ImageSize = new Size(32, 32);
            }
		}

        private void Button2Can_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Button2Dn_Click(object sender, EventArgs e)
        {
            int j;
            // Moves the selection one row down, starting at the top when nothing is selected and
            // stopping at the last row. For example, with 5 rows and row 4 selected, j becomes 5
            // and is clamped back to 4.
            int li = listView1.Items.Count;
            if (li == 0)
            {
                return;
            }
            ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
            if (sic.Count == 0)
            {
                j = 0;
            }
            else
            {
                j = sic[0] + 1;
            }
            if (j >= li)
            {
                j = li - 1;
            }
            listView1.Focus();
            listView1.EnsureVisible(j);
            listView1.Items[j].Selected = true;
        }

        private void Button2Up_Click(object sender, EventArgs e)
        {
            int j;
            int li = listView1.Items.Count;
            if (li == 0)
            {
                return;
            }
            ListView.SelectedIndexCollection sic = listView1.SelectedIndices;
            if (sic.Count == 0)
            {
                // With nothing selected, the upward walk starts from the last row; from row 0, the
                // value -1 is clamped to 0.
                j = li - 1;
            }
            else
            {
                j = sic[0] - 1;
            }
            if (j < 0)
            {
                j = 0;
            }
            listView1.Focus();
            listView1.EnsureVisible(j);
            listView1.Items[j].Selected = true;
        }

        /// <summary>
        /// Like the cancel button, this only closes the form; the designer also gives it
        /// DialogResult.OK for a caller using ShowDialog.
        /// </summary>
        private void Button212_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FormIssue_Load(object sender, EventArgs e)
        {
            // Clearing first means a repeated Load never duplicates rows. The connection is opened
            // before a command is requested, and a null command leaves the list empty.
            listView1.Items.Clear();
            Master.connect();

            string ico, iscode, itemname;
            ListViewItem aline;
            string[] cols = new String[3];

            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null)
            {
                return;
            }
            // Only top-level lines (SUBID 0) of the current local order are read, in line order;
            // the integer localid is formatted straight into the SQL.
            cmd.CommandText = String.Format(
                "SELECT ORDLINE, ICODE, ISUBCODE, QUANTITY, STATEX FROM order_line_ex \r\n" +
                "WHERE LOCALID={0} AND SUBID=0 \r\n"+
                "ORDER BY ORDLINE", Master.localid);
            SqlCeDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    ico      = (string)reader["ICODE"];
                    iscode   = (string)reader["ISUBCODE"];
                    itemname = Master.getItemName(ico);
                    // A code without a name is shown as the code plus '#'. For example, item A1
                    // with subcode 3, neither of them found, reads 'A1# 3#'.
                    if (itemname == string.Empty)
                    {
                        itemname = ico + "#";
                    }
                    if (iscode != string.Empty)
                    {
                        string subname = Master.getSubName(ico, iscode);
                        if (subname == string.Empty)
                        {
                            subname = iscode + "#";
                        }
                        itemname = itemname + " " + subname;
                    }
                    cols[0] = itemname.Trim();
                    // Going through double lets any numeric column type be shown the same way.
                    cols[1] = Convert.ToDouble(reader["QUANTITY"]).ToString();
                    cols[2] = reader["ORDLINE"].ToString();
                    aline = new ListViewItem(cols);
                    // Image for statex
                    aline.ImageIndex = get_image_index((int)reader["STATEX"]);
                    // Rows in state 1 start checked.
                    if (aline.ImageIndex == 1)
                    {
                        aline.Checked = true;
                    }
                    listView1.Items.Add(aline);
                }
            }
            catch (Exception Ereader) {
                // A read or cast failure stops filling at that row, keeps the rows already added
                // and reports the message.
                System.Windows.Forms.MessageBox.Show(Ereader.Message);
            }
            finally {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// STATEX 1 and 2 pick icons 1 and 2; every other value, including 0, picks icon 0.
        /// </summary>
        private int get_image_index(int statex)
        {
            int rc = -1;
            switch (statex) {
                case 1:  rc = 1; break;
                case 2:  rc = 2; break;
                default: rc = 0; break;
            }
            return rc;
        }

        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Allow checkbox only if not 'yet ordered'
            if (listView1.Items[e.Index].ImageIndex != 1)
            {
                // Overriding NewValue cancels the tick, so rows with icon 1 can be ticked and
                // unticked freely while all others stay unticked.
                e.NewValue = CheckState.Unchecked;
            }
        }

        private void FormIssue_Activated(object sender, EventArgs e)
        {
            // Progress bars from iAsyncProc attach to whichever form was activated last.
            Master.currentForm = this;
        }
	}
}
