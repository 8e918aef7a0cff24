/*
 * Shows the current order's lines (Master.localid) as a checklist and splits them between that
 * order and a second, newly created one. The load handler fills the list with each main line's
 * name, quantity, value and ORDLINE, and the ORDLINE goes in a zero-width column. The quantity
 * button can cut a line in two by appending a remainder row with a negated ORDLINE, and the check
 * handler keeps such rows unchecked. On OK, do_split keeps checked rows, moves or copies unchecked
 * ones into the new order in one transaction, and collects form fields for printed lines. After
 * commit those fields are posted to the host, and process_ret stores the order ids in the reply.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using System.Data.SqlServerCe;
using System.Collections.Specialized;

namespace com.bratanix
{
	public class FormSplit : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private OpenNETCF.Windows.Forms.Button2 buttonQua;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader1;
        private OpenNETCF.Windows.Forms.Button2 button22;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private OpenNETCF.Windows.Forms.Button2 ButtonOK;
		private System.Windows.Forms.ImageList imageList2;
		/// <summary>
		/// Columns by index: 0 item name, 1 quantity, 2 line value, 3 ORDLINE (hidden, width 0).
		/// Every handler reads rows back through these SubItems texts, so the column order must not
		/// change.
		/// </summary>
		public System.Windows.Forms.ListView listView1;
		private OpenNETCF.Windows.Forms.Button2 Button2Can;
		private OpenNETCF.Windows.Forms.Button2 Button2Dn;
		private OpenNETCF.Windows.Forms.Button2 Button2Up;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ColumnHeader columnHeader4;

		public FormSplit()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The form takes the whole primary screen; the designer size of 320x240 is only the
            // layout base.
            this.Width = Screen.PrimaryScreen.Bounds.Width;
            this.Height = Screen.PrimaryScreen.Bounds.Height;

            // set list's font
            System.Drawing.Font m_font = null;
            // Tahoma may be missing on the device, so font creation falls back to the generic
            // sans-serif family. If both fail, the list keeps its designer font.
            try
            {
                m_font = new System.Drawing.Font("Tahoma", 12, System.Drawing.FontStyle.Regular);
            }
            catch
            {
                try
                {
                    m_font = new System.Drawing.Font(FontFamily.GenericSansSerif, 12, System.Drawing.FontStyle.Regular);
                }
                catch
                {
                }
            }

            if (m_font != null) this.listView1.Font = m_font;
            // 192 is twice the 96 DPI design base, so the row icons are doubled from their default
            // size to stay in proportion.
            if (this.CurrentAutoScaleDimensions.Height == 192)
            {
                imageList2.ImageSize = new Size(32, 32);
            }
		}



		/// <summary>
		/// Moves the selection one row up. With nothing selected it jumps to the last row, and from
		/// the first row it stays on row 0. For example, 5 rows with row 0 selected gives idx -1,
		/// clamped to 0.
		/// </summary>
		private void Button2Up_Click(object sender, System.EventArgs e)
		{
			int idx;
			int nct = this.listView1.Items.Count;
			if(nct == 0) return;
			ListView.SelectedIndexCollection lv = this.listView1.SelectedIndices;
			if(lv.Count == 0) idx = nct - 1;
			else idx = lv[0] - 1;
			if(idx < 0) idx = 0;
			// Focus comes first so the selected row is drawn highlighted, and EnsureVisible
			// scrolls the row into view before selecting it.
			this.listView1.Focus();
			this.listView1.EnsureVisible(idx);
			this.listView1.Items[idx].Selected = true;
		}

		/// <summary>
		/// Mirror of the up button. With nothing selected it picks row 0, otherwise the next row,
		/// clamped to the last index.
		/// </summary>
		private void Button2Dn_Click(object sender, System.EventArgs e)
		{
			int idx;
			int nct = this.listView1.Items.Count;
			if(nct == 0) return;
			ListView.SelectedIndexCollection lv = this.listView1.SelectedIndices;
			if(lv.Count == 0) idx = 0;
			else idx = lv[0] + 1;
			if(idx >= nct) idx = nct - 1;
			this.listView1.Focus();
			this.listView1.EnsureVisible(idx);
			this.listView1.Items[idx].Selected = true;
		}

		private void Button2Can_Click(object sender, System.EventArgs e)
		{
			this.Close ();
		}
        /// <summary>
        /// Maps an order line's STATEX to a slot in imageList2. Any value other than 1 or 2 falls
        /// to image 0, including 0 and unexpected codes.
        /// </summary>
        int get_image_index(int statex)
        {
            int iidx = -1;
            switch (statex)
            {
                case 1: iidx = 1; break;                /* printed */
                case 2: iidx = 2; break;                /* done */
                default: iidx = 0; break;               /* sent */
            }
            return iidx;
        }
        /// <summary>
        /// Lists only the main lines (SUBID=0) of the current order, in ORDLINE order, rebuilding
        /// the list from scratch each time the form loads.
        /// </summary>
        private void FormSplit_Load(object sender, EventArgs e)
        {
            listView1.Items.Clear();

            Master.connect();

            string icode, isubcode, iname;
            ListViewItem lvi;
            double quantity, price, meliko;
            // One array is reused for every row. This works because ListViewItem copies the
            // strings into its own subitems at construction.
            string[] lvs = new string[4];

            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null)
            {
                return;
            }

            cmd.CommandText = String.Format(@"SELECT ORDLINE, ICODE, ISUBCODE, QUANTITY, PRICE, STATEX FROM order_line_ex 
WHERE LOCALID={0} AND SUBID=0 
ORDER BY ORDLINE", Master.localid);
            SqlCeDataReader reader = null;
            try
            {
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    icode = (string)reader["ICODE"];
                    isubcode = (string)reader["ISUBCODE"];
                    iname = Master.getItemName(icode);
                    // An item with no name in the catalogue is shown as its code plus '#', and
                    // sub-items with no name are marked the same way.
                    if (iname == String.Empty) iname = icode + "#";
                    if (isubcode != String.Empty)
                    {
                        string isubname = Master.getSubName(icode, isubcode);
                        if (isubname == String.Empty) isubname = isubcode + "#";
                        iname += " " + isubname;
                    }
                    quantity = Convert.ToDouble(reader["QUANTITY"]);
                    price = Convert.ToDouble(reader["PRICE"]);
                    // Line value is quantity times unit price. For example, 3 at 2.5 shows as 7.50
                    // with F2, and buttonQua_Click later divides this shown value back by the
                    // quantity.
                    meliko = quantity * price;
                    lvs[0] = iname.Trim();
                    lvs[1] = quantity.ToString();
                    lvs[2] = meliko.ToString("F2");
                    // ORDLINE is kept as text in the hidden column. do_split and the quantity and
                    // check handlers parse it back, and a negative value marks a remainder row.
                    lvs[3] = reader["ORDLINE"].ToString();
                    lvi = new ListViewItem(lvs);
                    lvi.ImageIndex = get_image_index((int)reader["STATEX"]);
                    listView1.Items.Add(lvi);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// A split needs at least one checked row (stays) and one unchecked row (moves). If every
        /// row is on one side, nothing happens.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            int i;
            int nct = listView1.Items.Count;
            int sel_ct=0, unsel_ct=0;
            for (i = 0; i < nct; i++)
            {
                if (listView1.Items[i].Checked) sel_ct++;
                else unsel_ct++;
            }
            if (sel_ct == 0 || unsel_ct == 0)
            {
                return;
            }

            int localid2 = -1;
            // The new order's LOCALID comes from the clock. Ticks count 100 ns units, so
            // Substring(3, n-10) drops the last seven digits (sub-second) and the first three. For
            // example, an 18-digit tick string leaves 8 digits, which fits in Int32.
            if (unsel_ct > 0)
            {
                string s = System.DateTime.Now.Ticks.ToString();
                int n = s.Length;
                localid2 = Convert.ToInt32(s.Substring(3, n - 10));
            }

            // All row updates and inserts for the split run in this one transaction. Any failure
            // in do_split rolls back the whole split, so the order is never half moved.
            SqlCeTransaction tx = Master.beginTransaction();
            NameValueCollection nvc = new NameValueCollection();
            if (tx == null)
            {
                return;
            }
            if (!do_split(tx, localid2, ref nvc))
            {
                tx.Rollback();
                return;
            }
            // nvc already holds the per-line fields added by do_split. The fields below are
            // appended after the commit.
            tx.Commit();

            string url = "http://" + Master.hostIP + "/ishop/restau_x2.php";
            nvc.Add("SYNCID", Master.syncUsr);
            nvc.Add("REPASS", Master.syncPwd);
            nvc.Add("TODO", "6");
            nvc.Add("MBR_LOGIN", Master.login);
            nvc.Add("RESELID", Master.reselId.ToString());
            nvc.Add("DISCOUNT", Master.discount.ToString());
            nvc.Add("INHOUSE", "0");
            nvc.Add("FILOPRLIST", Master.priceListEx.ToString());
            nvc.Add("FILOACCOUNT", Master.account);
            nvc.Add("FILOROOM", Master.room);
            string retstr = "Unknown error";
            // In training mode the local split stays committed, but nothing is sent to the host.
            if (Master.training) return;
            if (Master.asyncSend)
            {
                // In async mode, delivery and reply handling are left to iAsyncSend, and
                // process_ret is not called here.
                new iAsyncSend(AToDo.SplitOrder, url, nvc);
                return;
            }
            iFormSend iForm = new iFormSend(url, nvc);
            // A null reply means the request failed, and the sender's own message is shown instead
            // of parsing.
            if ((retstr = iForm.ExecuteStr()) == null)
            {
                Master.ShowMessage(iForm.message);
                return;
            }
            process_ret(retstr);
        }


        /// <summary>
        /// Parses the host reply line by line, splitting each line on '=' and ';'. A DONE=1 line
        /// must come first. After it, each LTOFX=a;b line sets ORDERID b on the order_main_ex row
        /// with LOCALID a, so LTOFX=12;34 gives ["LTOFX","12","34"]. LTOFX lines before DONE=1 are
        /// ignored.
        /// </summary>
        void process_ret(string s1)
        {
            string[] dataline2;
            char[] equals = new char[] { '=', ';' };
            bool ok = false;
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            foreach (string dataline in s1.Split(new char[] { '\r', '\n' }))
            {
                dataline2 = dataline.Split(equals);
                if (dataline2.Length >= 2)
                {
                    if (dataline2[0] == "DONE" && dataline2[1] == "1") ok = true;
                    else if (ok && dataline2.Length == 3 && dataline2[0] == "LTOFX")
                    {
                        cmd.CommandText = "UPDATE order_main_ex SET ORDERID=@ORDERID WHERE LOCALID=@LOCALID";
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SqlCeParameter("@ORDERID", dataline2[2]));
                        cmd.Parameters.Add(new SqlCeParameter("@LOCALID", dataline2[1]));
                        Master.executeNonQuery(cmd);
                    }
                }
            }
            // Without DONE=1 the raw reply is shown, since it then carries the host's error text.
            if (!ok) Master.ShowMessage(s1);
        }


        #region split

        /// <summary>
        /// Applies the checked/unchecked state of every row to the database inside tx and returns
        /// false on the first failure, so the caller can roll back. For each printed line (STATEX
        /// &gt; 0) it adds indexed fields (LOCALID[n], ORDLINE[n], ...) to nvc. FXX[n] marks the
        /// action: 1 kept with new quantity, 2 moved whole, 3 remainder line created, 4 sub-row
        /// copied.
        /// </summary>
        bool do_split(SqlCeTransaction tx, int localid2, ref NameValueCollection nvc)
        {
            int i, ct;
            int nct = listView1.Items.Count;
            int ordline;
            int statex;
            double quantity;
            // procid numbers the field groups in nvc from 0 and only advances for printed lines,
            // so the indices stay contiguous.
            int procid = 0;
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            int subrow;
            // intline numbers the lines of the new order 1, 2, 3… in list order. Moved lines and
            // inserted remainder lines share it, so their numbers never collide.
            int intline = 0;
            // Positive ORDLINEs moved whole are recorded here. Remainder rows are always appended
            // after all loaded rows, so their parent line has already been handled by the time
            // they are reached.
            System.Collections.Generic.List<int> moved = new System.Collections.Generic.List<int>();
            if (localid2 >= 0)
            {
                // The new order's main row must exist before any line is moved or inserted under
                // it.
                if (!Master.add_main_row(localid2))
                {
                    return false;
                }
            }
            for (i = 0; i < nct; i++)
            {
                ordline = Convert.ToInt32(listView1.Items[i].SubItems[3].Text);
                quantity = Convert.ToDouble(listView1.Items[i].SubItems[1].Text);

                // STATEX is read with the absolute ORDLINE, so a remainder row reports the state
                // of the line it was cut from.
                cmd.CommandText = String.Format("SELECT STATEX FROM order_line_ex WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0", Master.localid, Math.Abs(ordline));
                cmd.Parameters.Clear();
                statex = Convert.ToInt32(Master.executeScalar(cmd, 0));

                if (listView1.Items[i].Checked)
                {
                    // Checked rows always have positive ORDLINEs because listView1_ItemCheck
                    // refuses negative ones. The quantity written is the list text, which the
                    // quantity button may have lowered.
                    cmd.CommandText = String.Format("UPDATE order_line_ex SET QUANTITY=@QUANTITY WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0", Master.localid, ordline);
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add(new SqlCeParameter("@QUANTITY", quantity));
                    cmd.Transaction = tx;
                    if (Master.executeNonQuery(cmd) < 0)
                    {
                        return false;
                    }

                    if (statex > 0)           // printed rows
                    {
                        nvc.Add(String.Format("LOCALID[{0}]", procid), Master.localid.ToString());
                        nvc.Add(String.Format("ORDLINE[{0}]", procid), ordline.ToString());
                        nvc.Add(String.Format("QUA[{0}]", procid), quantity.ToString());
                        nvc.Add(String.Format("FXX[{0}]", procid), "1");
                        procid++;
                    }
                }
                else if (ordline >= 0)
                {
                    moved.Add(ordline);
                    // This has no SUBID condition, so the line's sub-rows move with it and take
                    // the same new ORDLINE. The line keeps its full stored quantity, which already
                    // includes any remainder that was cut from it in the list.
                    cmd.CommandText = String.Format("UPDATE order_line_ex SET LOCALID={0}, ORDLINE={1} WHERE LOCALID={2} AND ORDLINE={3}", localid2, ++intline, Master.localid, ordline);
                    cmd.Parameters.Clear();
                    cmd.Transaction = tx;
                    if (Master.executeNonQuery(cmd) < 0)
                    {
                        return false;
                    }

                    if (statex > 0)
                    {
                        nvc.Add(String.Format("LOCALID[{0}]", procid), Master.localid.ToString());
                        nvc.Add(String.Format("ORDLINE[{0}]", procid), ordline.ToString());

                        nvc.Add(String.Format("LOCALID2[{0}]", procid), localid2.ToString());
                        nvc.Add(String.Format("ORDLINE2[{0}]", procid), intline.ToString());

                        nvc.Add(String.Format("FXX[{0}]", procid), "2");
                        procid++;
                    }
                }
                else if (!moved.Contains(-ordline))   // the rest of a line that moved whole went with it
                {
                    DataSet ds;
                    DataRow dr;
                    SqlCeDataAdapter ad;

                    // make negative row
                    ds = new DataSet();
                    // The line is re-read (with Math.Abs) to copy its item, price, ticket flag and
                    // state into a new line of the second order that carries only the remainder
                    // quantity.
                    cmd.CommandText = String.Format(
                        @"SELECT ICODE, ISUBCODE, PRICE, ISTICKET, STATEX FROM order_line_ex
                            WHERE LOCALID={0} AND ORDLINE={1} AND SUBID=0", Master.localid, Math.Abs(ordline));
                    cmd.Parameters.Clear();
                    cmd.Transaction = tx;
                    try
                    {
                        ad = new SqlCeDataAdapter(cmd);
                        ad.Fill(ds);
                        // The remainder needs its parent line to copy from. If the line is
                        // missing, the split fails and is rolled back.
                        if (ds.Tables == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        return false;
                    }
                    cmd.CommandText =
                        @"INSERT INTO order_line_ex 
                            (LOCALID, ORDLINE, ICODE, ISUBCODE, QUANTITY, PRICE, ISTICKET, STATEX) VALUES
                            (@LOCALID, @ORDLINE, @ICODE, @ISUBCODE, @QUANTITY, @PRICE, @ISTICKET, @STATEX)";
                    cmd.Parameters.Clear();
                    dr = ds.Tables[0].Rows[0];
                    cmd.Parameters.Add(new SqlCeParameter("@LOCALID", localid2));
                    // The remainder gets the next new-order line number. Its sub-rows below reuse
                    // this same number rather than advancing it.
                    cmd.Parameters.Add(new SqlCeParameter("@ORDLINE", ++intline));
                    cmd.Parameters.Add(new SqlCeParameter("@ICODE", dr["ICODE"]));
                    cmd.Parameters.Add(new SqlCeParameter("@ISUBCODE", dr["ISUBCODE"]));
                    cmd.Parameters.Add(new SqlCeParameter("@QUANTITY", quantity));
                    cmd.Parameters.Add(new SqlCeParameter("@PRICE", dr["PRICE"]));
                    cmd.Parameters.Add(new SqlCeParameter("@ISTICKET", dr["ISTICKET"]));
                    cmd.Parameters.Add(new SqlCeParameter("@STATEX", dr["STATEX"]));
                    cmd.Transaction = tx;
                    if (Master.executeNonQuery(cmd) < 0)
                    {
                        return false;
                    }

                    if (statex > 0)
                    {
                        nvc.Add(String.Format("LOCALID[{0}]", procid), Master.localid.ToString());
                        nvc.Add(String.Format("ORDLINE[{0}]", procid), Math.Abs(ordline).ToString());
                        nvc.Add(String.Format("LOCALID2[{0}]", procid), localid2.ToString());
                        nvc.Add(String.Format("ORDLINE2[{0}]", procid), intline.ToString());
                        nvc.Add(String.Format("QUA[{0}]", procid), quantity.ToString());
                        nvc.Add(String.Format("FXX[{0}]", procid), "3");
                        procid++;
                    }

                    // make subrows
                    ds = new DataSet();
                    cmd.CommandText = String.Format(
                        @"SELECT SUBID, ICODE, ISUBCODE, QUANTITY, PRICE, ISTICKET, STATEX FROM order_line_ex
                            WHERE LOCALID={0} AND ORDLINE={1} AND SUBID>0", Master.localid, Math.Abs(ordline));
                    cmd.Parameters.Clear();
                    cmd.Transaction = tx;
                    try
                    {
                        ad = new SqlCeDataAdapter(cmd);
                        ad.Fill(ds);
                        // An empty table here just means the line has no sub-rows, and the copy
                        // loop below runs zero times.
                        if (ds.Tables == null || ds.Tables.Count == 0)
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        return false;
                    }

                    cmd.CommandText =
                        @"INSERT INTO order_line_ex 
                            (LOCALID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, PRICE, ISTICKET, STATEX) VALUES
                            (@LOCALID, @ORDLINE, @SUBID, @ICODE, @ISUBCODE, @QUANTITY, @PRICE, @ISTICKET, @STATEX)";
                    // Sub-rows are copied with their own quantities and renumbered from SUBID 1 in
                    // the order the query returns them. The original SUBID and the new one are
                    // both sent, so the host can match them.
                    ct = ds.Tables[0].Rows.Count;
                    for (subrow = 0; subrow < ct; subrow++)
                    {
                        cmd.Parameters.Clear();
                        dr = ds.Tables[0].Rows[subrow];
                        cmd.Parameters.Add(new SqlCeParameter("@LOCALID", localid2));
                        cmd.Parameters.Add(new SqlCeParameter("@ORDLINE", intline));
                        cmd.Parameters.Add(new SqlCeParameter("@SUBID", subrow + 1));
                        cmd.Parameters.Add(new SqlCeParameter("@ICODE", dr["ICODE"]));
                        cmd.Parameters.Add(new SqlCeParameter("@ISUBCODE", dr["ISUBCODE"]));
                        cmd.Parameters.Add(new SqlCeParameter("@QUANTITY", dr["QUANTITY"]));
                        cmd.Parameters.Add(new SqlCeParameter("@PRICE", dr["PRICE"]));
                        cmd.Parameters.Add(new SqlCeParameter("@ISTICKET", dr["ISTICKET"]));
                        cmd.Parameters.Add(new SqlCeParameter("@STATEX", dr["STATEX"]));
                        cmd.Transaction = tx;
                        if (Master.executeNonQuery(cmd) < 0)
                        {
                            return false;
                        }

                        // This tests the parent line's STATEX, not the sub-row's, so sub-rows are
                        // reported exactly when their parent line is printed.
                        if (statex > 0)
                        {
                            nvc.Add(String.Format("LOCALID[{0}]", procid), Master.localid.ToString());
                            nvc.Add(String.Format("ORDLINE[{0}]", procid), Math.Abs(ordline).ToString());
                            nvc.Add(String.Format("SUBID[{0}]", procid), dr["SUBID"].ToString());
                            nvc.Add(String.Format("LOCALID2[{0}]", procid), localid2.ToString());
                            nvc.Add(String.Format("ORDLINE2[{0}]", procid), intline.ToString());
                            nvc.Add(String.Format("SUBID2[{0}]", procid), (subrow + 1).ToString());
                            nvc.Add(String.Format("FXX[{0}]", procid), "4");
                            procid++;
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Cuts the selected row's quantity in two: the row keeps the amount typed on the keypad,
        /// and a new row takes the rest. Remainder rows (ORDLINE negative) and rows of quantity 1
        /// cannot be cut, and the device beeps instead.
        /// </summary>
        private void buttonQua_Click(object sender, EventArgs e)
        {
            // find current item
            ListView.SelectedIndexCollection lv = this.listView1.SelectedIndices;
            if (lv.Count == 0)
            {
                OpenNETCF.Media.SystemSounds.Beep.Play();
                return;
            }
            int i = lv[0];
            double quantity;
            int ordline;
            try
            {
                quantity = Convert.ToDouble(listView1.Items[i].SubItems[1].Text);
                ordline = Convert.ToInt32(listView1.Items[i].SubItems[3].Text);
            }
            catch (Exception ex)
            {
                Master.ShowMessage(ex.Message);
                return;
            }
            if (ordline <= 0 || quantity == 1)
            {
                OpenNETCF.Media.SystemSounds.Beep.Play();
                return;
            }

            FormKeypad fkeypad = new FormKeypad();
            fkeypad.level = 3;
            fkeypad.label1.Text = String.Format("({0}) {1}", quantity, listView1.Items[i].SubItems[0].Text);
            fkeypad.input = "";
            fkeypad.ShowDialog();
            // The typed amount must be strictly between 0 and the current quantity, so both parts
            // stay positive. Any other value, or a cancel, leaves the list unchanged.
            if (fkeypad.ok && fkeypad.dvalue > 0 && fkeypad.dvalue < quantity)
            {
                // The unit price is recovered from the shown value. For example, quantity 3 and
                // value 7.50 give 2.5; typing 1 leaves this row at 1 / 2.50 and appends a row 2 /
                // 5.00.
                double price = Convert.ToDouble(listView1.Items[i].SubItems[2].Text) / quantity;
                double q1 = fkeypad.dvalue, m1 = q1 * price;
                listView1.Items[i].SubItems[1].Text = q1.ToString();
                listView1.Items[i].SubItems[2].Text = m1.ToString("F2");
                string[] lvs = new string[4];
                lvs[0] = listView1.Items[i].SubItems[0].Text;
                lvs[1] = (quantity - fkeypad.dvalue).ToString();
                m1 = (quantity - fkeypad.dvalue) * price;
                lvs[2] = m1.ToString("F2");
                // The negated ORDLINE ties the new row to its source line and marks it as a
                // remainder. do_split uses it to copy from the source, and the check handler keeps
                // it unchecked.
                lvs[3] = (-ordline).ToString();
                ListViewItem lvi = new ListViewItem(lvs);
                // The remainder row shows the same print-state icon as its source line.
                lvi.ImageIndex = listView1.Items[i].ImageIndex;
                listView1.Items.Add(lvi);
            }
            fkeypad.Dispose();
            // The keypad form is disposed and a collection forced right away to free memory on the
            // device.
            GC.Collect();
        }

        /// <summary>
        /// The quantity button is disabled first, so a missing selection or an unreadable quantity
        /// leaves it off. It is enabled only when the quantity is not 1.
        /// </summary>
        private void listView1_ItemActivate(object sender, EventArgs e)
        {
            buttonQua.Enabled = false;
            ListView.SelectedIndexCollection lv = this.listView1.SelectedIndices;
            if (lv.Count == 0)
            {
                return;
            }
            int i = lv[0];
            double quantity;
            try
            {
                quantity = Convert.ToDouble(listView1.Items[i].SubItems[1].Text);
            }
            catch (Exception ex)
            {
                Master.ShowMessage(ex.Message);
                return;
            }
            if (quantity != 1) buttonQua.Enabled = true;
        }

        /// <summary>
        /// Remainder rows (negative ORDLINE) can never be checked, so they always go to the new
        /// order, or with their source line if that line moves whole. An unparsable ORDLINE leaves
        /// ordline at 0 and allows the check.
        /// </summary>
        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            int ordline = 0;
            try
            {
                ordline = Convert.ToInt32(listView1.Items[e.Index].SubItems[3].Text);
            }
            catch
            {
            }
            if (ordline < 0)
            {
                e.NewValue = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Registers this form as the current one in Master every time it becomes active.
        /// </summary>
        private void FormSplit_Activated(object sender, EventArgs e)
        {
            Master.currentForm = this;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Only designer components are released here. The list items and the fonts set in
                // the constructor are left to the base Dispose.
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSplit));
            this.buttonQua = new OpenNETCF.Windows.Forms.Button2();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.button22 = new OpenNETCF.Windows.Forms.Button2();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.ButtonOK = new OpenNETCF.Windows.Forms.Button2();
            this.imageList2 = new System.Windows.Forms.ImageList();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.Button2Can = new OpenNETCF.Windows.Forms.Button2();
            this.Button2Dn = new OpenNETCF.Windows.Forms.Button2();
            this.Button2Up = new OpenNETCF.Windows.Forms.Button2();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonQua
            // 
            this.buttonQua.BackColor = System.Drawing.Color.WhiteSmoke;
            this.buttonQua.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.buttonQua.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.buttonQua.ForeColor = System.Drawing.SystemColors.ControlText;
            this.buttonQua.Image = ((System.Drawing.Image)(resources.GetObject("buttonQua.Image")));
            this.buttonQua.ImageIndex = -1;
            this.buttonQua.ImageList = null;
            this.buttonQua.Location = new System.Drawing.Point(0, 192);
            this.buttonQua.Name = "buttonQua";
            this.buttonQua.Size = new System.Drawing.Size(64, 48);
            this.buttonQua.TabIndex = 19;
            this.buttonQua.Click += new System.EventHandler(this.buttonQua_Click);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Αξία";
            this.columnHeader3.Width = 57;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Ειδος";
            this.columnHeader1.Width = 142;
            // 
            // button22
            // 
            this.button22.BackColor = System.Drawing.Color.WhiteSmoke;
            this.button22.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.button22.Enabled = false;
            this.button22.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.button22.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button22.ImageIndex = -1;
            this.button22.ImageList = null;
            this.button22.Location = new System.Drawing.Point(192, 192);
            this.button22.Name = "button22";
            this.button22.Size = new System.Drawing.Size(64, 48);
            this.button22.TabIndex = 20;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Ποσότητα";
            this.columnHeader2.Width = 51;
            // 
            // ButtonOK
            // 
            this.ButtonOK.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonOK.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOK.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.ButtonOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ButtonOK.ImageIndex = -1;
            this.ButtonOK.ImageList = null;
            this.ButtonOK.Location = new System.Drawing.Point(64, 192);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new System.Drawing.Size(128, 48);
            this.ButtonOK.TabIndex = 18;
            this.ButtonOK.Text = "Split";
            this.ButtonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // imageList2
            // 
            this.imageList2.Images.Clear();
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageList2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.Columns.Add(this.columnHeader3);
            this.listView1.Columns.Add(this.columnHeader4);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.Location = new System.Drawing.Point(0, 32);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(256, 160);
            this.listView1.SmallImageList = this.imageList2;
            this.listView1.TabIndex = 14;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Dummy";
            this.columnHeader4.Width = 0;
            // 
            // Button2Can
            // 
            this.Button2Can.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(82)))), ((int)(((byte)(181)))));
            this.Button2Can.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Button2Can.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.Button2Can.ForeColor = System.Drawing.Color.Black;
            this.Button2Can.Image = ((System.Drawing.Image)(resources.GetObject("Button2Can.Image")));
            this.Button2Can.ImageIndex = -1;
            this.Button2Can.ImageList = null;
            this.Button2Can.Location = new System.Drawing.Point(256, 192);
            this.Button2Can.Name = "Button2Can";
            this.Button2Can.Size = new System.Drawing.Size(64, 48);
            this.Button2Can.TabIndex = 15;
            this.Button2Can.Click += new System.EventHandler(this.Button2Can_Click);
            // 
            // Button2Dn
            // 
            this.Button2Dn.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Button2Dn.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Button2Dn.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Button2Dn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Button2Dn.Image = ((System.Drawing.Image)(resources.GetObject("Button2Dn.Image")));
            this.Button2Dn.ImageIndex = -1;
            this.Button2Dn.ImageList = null;
            this.Button2Dn.Location = new System.Drawing.Point(256, 144);
            this.Button2Dn.Name = "Button2Dn";
            this.Button2Dn.Size = new System.Drawing.Size(64, 48);
            this.Button2Dn.TabIndex = 16;
            this.Button2Dn.Click += new System.EventHandler(this.Button2Dn_Click);
            // 
            // Button2Up
            // 
            this.Button2Up.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Button2Up.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Button2Up.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Button2Up.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Button2Up.Image = ((System.Drawing.Image)(resources.GetObject("Button2Up.Image")));
            this.Button2Up.ImageIndex = -1;
            this.Button2Up.ImageList = null;
            this.Button2Up.Location = new System.Drawing.Point(256, 48);
            this.Button2Up.Name = "Button2Up";
            this.Button2Up.Size = new System.Drawing.Size(64, 48);
            this.Button2Up.TabIndex = 17;
            this.Button2Up.Click += new System.EventHandler(this.Button2Up_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.DarkBlue;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(308, 24);
            this.label1.Text = "Επιλέξτε για πληρωμή";
            // 
            // FormSplit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(320, 240);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonQua);
            this.Controls.Add(this.button22);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.Button2Can);
            this.Controls.Add(this.Button2Dn);
            this.Controls.Add(this.Button2Up);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormSplit";
            this.Text = "ORDER Plus CE2";
            this.Load += new System.EventHandler(this.FormSplit_Load);
            this.Activated += new System.EventHandler(this.FormSplit_Activated);
            this.ResumeLayout(false);
        }
		#endregion

    }
}
