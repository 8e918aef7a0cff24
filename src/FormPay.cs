/*
 * Shows a full-screen payment summary for the current order and lets the user confirm, cancel, or
 * open a cash or Z view. On load it takes the order totals from Master, fills labels from local
 * SQL CE tables, and stores the amount still to pay in Master.vPay. When Master.isFiloxenia is
 * set, the order value is first fetched from a remote host. If that fetch fails, the form hides
 * and a timer closes it. Callers read the public ok field after the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.Collections.Specialized; //NameValueCollection
using OpenNETCF.Windows.Forms;

namespace com.bratanix
{
	public class FormPay : System.Windows.Forms.Form {
		private System.Windows.Forms.Label label_tbl;
		private System.Windows.Forms.Label label_ordid;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label_reselid;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelValue;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label_min;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label_ticket;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label_left;
		private OpenNETCF.Windows.Forms.Button2 Button2Ok;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Timer timer1;
		private OpenNETCF.Windows.Forms.Button2 buttonZ;
		private OpenNETCF.Windows.Forms.Button2 buttonCash;
		private OpenNETCF.Windows.Forms.Button2 Button2Can;
		private System.Windows.Forms.Label labelmem;
		/// <summary>
		/// Reset to false on each load and set true only by the OK button, so Cancel and the timer
		/// close both leave it false.
		/// </summary>
		public bool ok;
		public FormPay() {
			InitializeComponent();

			// Replaces the designer's 320x237 client size with the full primary screen.
			this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
			this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (FormPay));
			this.label_tbl = new System.Windows.Forms.Label();
			this.label_ordid = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label_reselid = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelValue = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label_min = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label_ticket = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label_left = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.Button2Ok = new OpenNETCF.Windows.Forms.Button2();
			this.timer1 = new System.Windows.Forms.Timer();
			this.buttonZ = new OpenNETCF.Windows.Forms.Button2();
			this.buttonCash = new OpenNETCF.Windows.Forms.Button2();
			this.Button2Can = new OpenNETCF.Windows.Forms.Button2();
			this.labelmem = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label_tbl
			// 
			this.label_tbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label_tbl.Location = new System.Drawing.Point(102, 28);
			this.label_tbl.Name = "label_tbl";
			this.label_tbl.Size = new System.Drawing.Size(192, 20);
			this.label_tbl.Text = "...";
			// 
			// label_ordid
			// 
			this.label_ordid.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label_ordid.Location = new System.Drawing.Point(102, 8);
			this.label_ordid.Name = "label_ordid";
			this.label_ordid.Size = new System.Drawing.Size(192, 20);
			this.label_ordid.Text = "...";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(8, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 20);
			this.label2.Text = "Τραπέζι";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 20);
			this.label1.Text = "Παραγγελία";
			// 
			// label_reselid
			// 
			this.label_reselid.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label_reselid.Location = new System.Drawing.Point(102, 56);
			this.label_reselid.Name = "label_reselid";
			this.label_reselid.Size = new System.Drawing.Size(218, 20);
			this.label_reselid.Text = "...";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(9, 56);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(88, 20);
			this.label4.Text = "Σερβιτόρος";
			// 
			// labelValue
			// 
			this.labelValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelValue.Location = new System.Drawing.Point(102, 80);
			this.labelValue.Name = "labelValue";
			this.labelValue.Size = new System.Drawing.Size(192, 20);
			this.labelValue.Text = "...";
			// 
			// label8
			// 
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label8.Location = new System.Drawing.Point(8, 80);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 20);
			this.label8.Text = "Αξία";
			// 
			// label_min
			// 
			this.label_min.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label_min.ForeColor = System.Drawing.Color.Red;
			this.label_min.Location = new System.Drawing.Point(102, 104);
			this.label_min.Name = "label_min";
			this.label_min.Size = new System.Drawing.Size(192, 20);
			this.label_min.Text = "...";
			// 
			// label10
			// 
			this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label10.ForeColor = System.Drawing.Color.Red;
			this.label10.Location = new System.Drawing.Point(9, 104);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(88, 20);
			this.label10.Text = "Ελάχιστο";
			// 
			// label_ticket
			// 
			this.label_ticket.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label_ticket.Location = new System.Drawing.Point(102, 128);
			this.label_ticket.Name = "label_ticket";
			this.label_ticket.Size = new System.Drawing.Size(192, 20);
			this.label_ticket.Text = "...";
			// 
			// label12
			// 
			this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label12.Location = new System.Drawing.Point(8, 128);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(88, 20);
			this.label12.Text = "Εισιτήρια";
			// 
			// label_left
			// 
			this.label_left.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label_left.Location = new System.Drawing.Point(102, 152);
			this.label_left.Name = "label_left";
			this.label_left.Size = new System.Drawing.Size(192, 20);
			this.label_left.Text = "...";
			// 
			// label14
			// 
			this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
			this.label14.Location = new System.Drawing.Point(8, 152);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(88, 20);
			this.label14.Text = "Υπόλοιπο";
			// 
			// Button2Ok
			// 
			this.Button2Ok.BackColor = System.Drawing.Color.WhiteSmoke;
			this.Button2Ok.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Button2Ok.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.Button2Ok.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Button2Ok.ImageIndex = -1;
			this.Button2Ok.ImageList = null;
			this.Button2Ok.Location = new System.Drawing.Point(64, 192);
			this.Button2Ok.Name = "Button2Ok";
			this.Button2Ok.Size = new System.Drawing.Size(128, 48);
			this.Button2Ok.TabIndex = 0;
			this.Button2Ok.Text = "OK";
			this.Button2Ok.Click += new System.EventHandler(this.Button2Ok_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 20;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// buttonZ
			// 
			this.buttonZ.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonZ.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.buttonZ.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.buttonZ.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonZ.Image = (System.Drawing.Image)(resources.GetObject("buttonZ.Image"));
			this.buttonZ.ImageIndex = -1;
			this.buttonZ.ImageList = null;
			this.buttonZ.Location = new System.Drawing.Point(192, 192);
			this.buttonZ.Name = "buttonZ";
			this.buttonZ.Size = new System.Drawing.Size(64, 48);
			this.buttonZ.TabIndex = 15;
			this.buttonZ.Click += new System.EventHandler(this.buttonZ_Click);
			// 
			// buttonCash
			// 
			this.buttonCash.BackColor = System.Drawing.Color.WhiteSmoke;
			this.buttonCash.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.buttonCash.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.buttonCash.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonCash.Image = (System.Drawing.Image)(resources.GetObject("buttonCash.Image"));
			this.buttonCash.ImageIndex = -1;
			this.buttonCash.ImageList = null;
			this.buttonCash.Location = new System.Drawing.Point(0, 192);
			this.buttonCash.Name = "buttonCash";
			this.buttonCash.Size = new System.Drawing.Size(64, 48);
			this.buttonCash.TabIndex = 16;
			this.buttonCash.Click += new System.EventHandler(this.buttonCash_Click);
			// 
			// Button2Can
			// 
			this.Button2Can.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(16)), ((System.Byte)(82)), ((System.Byte)(181)));
			this.Button2Can.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Button2Can.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.Button2Can.ForeColor = System.Drawing.Color.Black;
			this.Button2Can.Image = (System.Drawing.Image)(resources.GetObject("Button2Can.Image"));
			this.Button2Can.ImageIndex = -1;
			this.Button2Can.ImageList = null;
			this.Button2Can.Location = new System.Drawing.Point(256, 192);
			this.Button2Can.Name = "Button2Can";
			this.Button2Can.Size = new System.Drawing.Size(64, 48);
			this.Button2Can.TabIndex = 32;
			this.Button2Can.Click += new System.EventHandler(this.Button2Can_Click);
			// 
			// labelmem
			// 
			this.labelmem.ForeColor = System.Drawing.Color.Gray;
			this.labelmem.Location = new System.Drawing.Point(9, 172);
			this.labelmem.Name = "labelmem";
			this.labelmem.Size = new System.Drawing.Size(308, 20);
			this.labelmem.Text = "memory";
			// 
			// FormPay
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(320, 237);
			this.ControlBox = false;
			this.Controls.Add(this.labelmem);
			this.Controls.Add(this.Button2Can);
			this.Controls.Add(this.buttonCash);
			this.Controls.Add(this.buttonZ);
			this.Controls.Add(this.Button2Ok);
			this.Controls.Add(this.label_left);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.label_ticket);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label_min);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.labelValue);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label_reselid);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label_tbl);
			this.Controls.Add(this.label_ordid);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormPay";
			this.Text = "ORDER Plus CE2";
			this.Load += new System.EventHandler(this.FormPay_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void FormPay_Load(object sender, System.EventArgs e)
		{
			// The AND keeps an earlier EnableOkButton(false) in effect, and it also requires
			// Master.canRedeemOrder.
			Button2Ok.Enabled &= Master.canRedeemOrder;
			Master.connect();
			ok = false;
			// Totals must be loaded before orderValue and ticketValue are read below;
			// getFiloOrderValue may overwrite orderValue afterwards.
			Master.getOrderTotals();
			if( Master.isFiloxenia ) {
				Master.gotFiloValue = false;
				// The close is handed to timer1_Tick, which fires after 20 ms, instead of
				// happening inside Load.
				if( !getFiloOrderValue() ) {
					this.Hide();
					timer1.Enabled = true;
					return;
				}
			}
			label_ordid.Text = Master.localid.ToString();

			double vMin = 0;
			// This fallback text stays if no member row is found or the query throws.
			label_tbl.Text = Master.login+"#";
			SqlCeCommand c = Master.createCommand();
			SqlCeDataReader rd = null;
			if(c != null) {
				c.CommandText = "SELECT COMPANY, MINORDER FROM ishop_mbr WHERE LOGIN=@p1";
				c.Parameters.Add("@p1", Master.login);
				try {
					rd = c.ExecuteReader();
					if(rd.Read()) {
						label_tbl.Text = (string)rd["COMPANY"];
						// vMin stays 0 when there is no row, and that hides the minimum labels
						// further down.
						vMin = Convert.ToDouble(rd["MINORDER"]);
					}
				} catch (Exception e2) {
					MessageBox.Show(e2.Message);
				} finally {
					if(rd != null) rd.Close();
				}
			}
			label_reselid.Text = Master.reselId.ToString()+"#";
			string resName;
			SqlCeCommand c2 = Master.createCommand();
			if(c2 != null) {
				c2.CommandText = "SELECT RE_NAME FROM reseller WHERE RESELID=@p1";
				c2.Parameters.Add(new SqlCeParameter("@p1", Master.reselId));
				try {
					resName = (string)c2.ExecuteScalar();
					if(resName != null) {
						label_reselid.Text = resName;
					}
				} catch (Exception e2) {
					MessageBox.Show(e2.Message);
				}
			}
			// Appends the reseller stored on the order in brackets when it differs from the
			// current Master.reselId.
			SqlCeCommand c3 = Master.createCommand();
			if(c3 != null) {
				c3.CommandText = 
					"SELECT T1.RESELID, T2.RE_NAME FROM order_main_ex T1\r\n"+
					"LEFT JOIN reseller T2 ON (T2.RESELID=T1.RESELID)\r\n"+
					"WHERE T1.LOCALID=@p1";
				c3.Parameters.Add(new SqlCeParameter("@p1", Master.localid));
				try {
					rd = c3.ExecuteReader();
					if(rd.Read()) {
						int resId = Convert.ToInt32(rd["RESELID"]);
						if(resId != Master.reselId) {
							label_reselid.Text += 
								String.Format(" [{0}]", (string)rd["RE_NAME"]);
						}
					}
				} catch (Exception e2) {
					MessageBox.Show(e2.Message);
				} finally {
					if(rd != null) rd.Close();
				}
			}
			labelValue.Text = Master.orderValue.ToString("F2");
			if(vMin > 0.0) {
				label10.Visible = true;
				label_min.Visible = true;
				label_min.Text = vMin.ToString("F2");
			} else {
				label10.Visible = false;
				label_min.Visible = false;
			}
			if(Master.ticketValue > 0.0) {
				label_ticket.Visible = true;
				label12.Visible = true;
				label_left.Visible = true;
				label14.Visible = true;
				label_ticket.Text = Master.ticketValue.ToString("F2");
				if(Master.ticketQua > 0.0) {
					label_ticket.Text += String.Format(" (τεμ. {0})", Master.ticketQua);
				}
				// The amount due is the larger of the order value and the minimum, minus tickets,
				// floored at 0. For example, order 15, minimum 10, tickets 4 gives 11. Order 8.50,
				// minimum 10, tickets 12 gives -2, which becomes 0.
				Master.vPay = Master.orderValue;
				if(vMin > Master.orderValue) {
					Master.vPay = vMin;
				}
				Master.vPay -= Master.ticketValue;
				if(Master.vPay < 0.0) {
					Master.vPay = 0.0;
				}
				label_left.Text = Master.vPay.ToString();
			} else {
				label_ticket.Visible = false;
				label12.Visible = false;
				label_left.Visible = false;
				label14.Visible = false;
				// Without tickets, the minimum order is not applied to vPay.
				Master.vPay = Master.orderValue;
			}
			buttonCash.Enabled = Master.btnCash;
			buttonZ.Enabled = Master.btnIssueZ;
			// Bytes divided by 1,000,000; for example, 23,500,000 shows as "23.50M".
			labelmem.Text = 
				"Phys.m="+((double)OpenNETCF.WindowsCE.MemoryManagement.AvailablePhysicalMemory / 1000000.0).ToString("F2")+"M "+
				" Virt.m="+((double)OpenNETCF.WindowsCE.MemoryManagement.AvailableVirtualMemory / 1000000.0).ToString("F2")+"M ";
		}

		public void EnableOkButton(bool enbl) {
			Button2Ok.Enabled = enbl;
		}

		/// <summary>
		/// Sends the query and the sync credentials to the host's script through iFormSend while a
		/// wait message is shown. It returns false on a transport error, on no tables, on an empty
		/// row, or on a non-double AMOUNT. It returns true with gotFiloValue still false when no
		/// rows exist yet. On success it replaces Master.orderValue and sets gotFiloValue.
		/// </summary>
		private bool getFiloOrderValue() {
			string sql;
			NameValueCollection qs;
            iFormSend iSend;
            DataSet ds;

			sql = "SELECT AMOUNT FROM ishop_filo_bill WHERE AGENTID=? AND MBR_LOGIN=? AND ANSWERDAYTI>=REQUESTDAYTI";
			string php = "http://"+Master.hostIP+"/ishop/ishop_xml.php";
			qs = new NameValueCollection();
			qs.Add("RESELID", Master.syncUsr);
			qs.Add("REPASS", Master.syncPwd);
			qs.Add("QUERY", sql);
			qs.Add("PARAM1", Master.agentId.ToString());
			qs.Add("PARAM2", Master.login);
			FormMsg f = new FormMsg();
			iSend = new iFormSend(php, qs);
			f.msgLabel.Text = "Γίνεται επικοινωνία με την βάση.\r\nΠαρακαλώ περιμένετε...";
			f.func = 2;
			f.Show();
			f.Refresh();		
			//--- call
			ds = iSend.Execute();
			f.Close();
			f.Dispose();
			if(ds == null) {
				Master.ShowMessage(iSend.message);
				return false;
			}
			if(ds.Tables.Count == 0) {
				MessageBox.Show("No data returned from host!");
				return false;
			}
			if(ds.Tables[0].Rows.Count == 0) {
				Master.ShowMessage("Δεν υπάρχουν ακόμη οι πληροφορίες αξίας λογαριασμού.\r\nΠαρακαλούμε δοκιμάστε ξανά σε λίγο!");
				return true;
			}
			object[] r0 = ds.Tables[0].Rows[0].ItemArray;
			if(r0.Length == 0) {
				MessageBox.Show("Error: not enough fields in data record!");
				return false;
			}
			try {
				// The unboxing cast needs a boxed double; any other type throws and is reported
				// below.
				Master.orderValue = (double)ds.Tables[0].Rows[0]["AMOUNT"];
			} catch {
				Master.ShowMessage("Error: bad data in record!");
				return false;
			}
			Master.gotFiloValue = true;
			return true;
		}

		private void Button2Ok_Click(object sender, System.EventArgs e) {
			ok = true;
			this.Close();
		}

		private void timer1_Tick(object sender, System.EventArgs e) {
			timer1.Enabled = false;
			this.Close();
		}

		private void buttonCash_Click(object sender, System.EventArgs e) {
			open_IE(101);
		}

		private void buttonZ_Click(object sender, System.EventArgs e) {
			open_IE(102);
		}

		/// <summary>
		/// Shows FormIE modally with the action code (101 for cash, 102 for Z), then disposes it
		/// and forces a collection.
		/// </summary>
		private void open_IE(int x) {
			FormIE f = new FormIE();
			f.todo = x;
			f.ShowDialog();
			f.Dispose();
			GC.Collect();
		}

		private void Button2Can_Click(object sender, System.EventArgs e) {
			this.Close();
		}
	}
}
