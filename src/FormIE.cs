using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;

namespace com.bratanix {
	public class FormIE : System.Windows.Forms.Form {
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.ComponentModel.IContainer components;
		//
		public int queryNo;
		public int todo;
		public System.Data.DataRow row;
		bool do_auth;
		//
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		//
		private void InitializeComponent() {
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// webBrowser1
			// 
			this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(338, 195);
			this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.menuItem2);
			this.menuItem1.Text = "File";
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Close";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// FormIE
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(338, 195);
			this.Controls.Add(this.webBrowser1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "FormIE";
			this.Text = "Server access";
			this.Load += new System.EventHandler(this.FormIE_Load);
			this.Activated += new System.EventHandler(this.FormIE_Activated);
			this.ResumeLayout(false);

		}
		//
		public FormIE() {
			queryNo=-1;
			todo=-1;
			row=null;
			do_auth=true;
			//
			InitializeComponent();
		}
		//
		private void FormIE_Load(object sender, System.EventArgs e) {
			// When not on a Pocket device, the form fills the screen and drops its menu, so the
			// Close item is not shown there.
			if(Master.isPocket==false) {
				WindowState=FormWindowState.Maximized;
				Menu=null;
			}
			string target=null;
			if(todo==1 || todo==2 || todo==3) {
				target=string.Format("http://{0}/ishop/restau_ce1.php?QUERYNO={1}&TODO={2}",Master.hostIP,queryNo,todo);
				if(do_auth==true) {
					do_auth=false;
				}
				else {
					target+="&FUNCTION="+1;
				}
			}
			else if(todo==101 || todo==102) {
				target=string.Format("http://{0}/ishop/restau_ce2.php?FUNCTION={1}",Master.hostIP,todo);
				target+="&RESELID="+Uri.EscapeDataString(Master.syncUsr);
				target+="&REPASS="+Uri.EscapeDataString(Master.syncPwd);
				target+="&LOGINUSER="+Uri.EscapeDataString(Master.reselId.ToString());
			}
			//
			// fix parameters
			//
			if(todo==2 || todo==3) {
				// Appends the key values of row as repeated XDATA[] parameters in a fixed order.
				// For example, queryNo 4 with CODE "A" and SUBCODE "B" adds &XDATA[]=A&XDATA[]=B.
				// A queryNo outside 0 to 5 adds nothing. Row must be non-null and have these
				// columns, since this runs outside the try.
				switch(queryNo) {
					case 0: // TABLES   : [RESELID]
						target+="&XDATA[]="+Uri.EscapeDataString(row["RESELID"].ToString());
						break;
					case 1: // USERS    : [LOGIN]
						target+="&XDATA[]="+Uri.EscapeDataString(row["LOGIN"].ToString());
						break;
					case 2: // PAGES    : [PAGENO]
						target+="&XDATA[]="+Uri.EscapeDataString(row["PAGENO"].ToString());
						break;
					case 3: // GROUPS   : [CODE]
						target+="&XDATA[]="+Uri.EscapeDataString(row["CODE"].ToString());
						break;
					case 4: // SUBGROUPS: [CODE][SUBCODE]
						target+="&XDATA[]="+Uri.EscapeDataString(row["CODE"].ToString());
						target+="&XDATA[]="+Uri.EscapeDataString(row["SUBCODE"].ToString());
						break;
					case 5: // ITEMS    : [CODE][SUBCODE][XTRCODE][XTRSUBCODE]
						target+="&XDATA[]="+Uri.EscapeDataString(row["CODE"].ToString());
						target+="&XDATA[]="+Uri.EscapeDataString(row["SUBCODE"].ToString());
						target+="&XDATA[]="+Uri.EscapeDataString(row["XTRCODE"].ToString());
						target+="&XDATA[]="+Uri.EscapeDataString(row["XTRSUBCODE"].ToString());
						break;
				}
			}
			//
			try {
				webBrowser1.Url=new Uri(target);
			} catch(Exception ex) {
				MessageBox.Show(ex.Message,Master.title);
			}
		}
		private void webBrowser1_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) {
		}
		//
		private void menuItem2_Click(object sender, System.EventArgs e) {
			Close();
		}
		private void FormIE_Activated(object sender, System.EventArgs e) {
			Master.currentForm=this;
		}
	}
}
