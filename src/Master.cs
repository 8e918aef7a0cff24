using System;
using System.Data.SqlServerCe;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using OpenNETCF;

namespace com.bratanix
{
	public class Master
	{
		public static string title = "Order PLUS CE";	//program title
		public static bool isPocket;	//device type.
		private static int _agentId = -1;		//local authentication
		//---- vars from parameters file
		public static double delta = 0;		//seasonal price correction, percent
		public static int delta_roundup = 2;	//rounding decimals
		public static string IniPath;			//program execution path
		public static string IniFile;			//program ini file
		public static string dbFile;			//db file
		public static string costr;			//db connection string
		public static string hostIP;			//masterhost ip
		public static string syncUsr;		//sync user name
		public static string syncPwd;		//sync user password
		public static int initialRotation = 0;	//startup screen rotation
		public static bool asyncSend = false;	//order submit async
		public static bool recoverRotation = true;	//restore rotation after plugged off from monitor
		public static bool localOrdersOnly = false;	//process only local orders
		public static bool training = false;	//training mode
		public static bool isFiloxenia = false;	//hotel mode
		public static bool gotFiloValue = false;	//hotel mode param found
		public static bool abc_customer = false;	//hotel mode param for specific customers
        //---- vars from distance2_parameters
        public static int reselId = 0;		//resel ID
        //------------------
        public static int localid = 0;		//local order id
		public static int didResync = 0;	//to track resync
		public static int ordline = 0;		//selected order line
		public static string login = "";		//customer id
		public static double discount = 0;	//discount percent
		public static string room = "";		//filo room number
		public static string account = "";    //filo room account
		public static int priceListEx = 0;	//filo price list code
		public static int payMethod = 0;		//order loading method
		public static int in_house = 0;		//customer order payment
        //----- vars from reseller
        public static int comboInfo = 1;		//combos displayed in description('N')
		public static int commander = 0;		//restrict actions for order leader
		public static string cmdPasswd;		//password to unlock
		public static string lvtables = "";
		//---- order totals
		public static double orderValue;
		public static double ticketValue;
		public static double ticketQua;
		public static double vPay;
        public static bool allow_redeem_open = false;   // Check behavior when status <= cancelation
        public static bool canRedeemOrder = false;  //redeem order
		public static bool canIssueOrder = false;	//issue order to kitchen
        public static bool canChargeOTH = false;  //charge other room order
        public static bool canTreatOrder = false;	//fry limited orders
        public static bool splitOrder = false;	//multiple orders at same table
        public static bool otherReseller = false;	//can see all resellers data
        public static bool issueMakeSel = false;	//pre-selected selAction
        //---- in-room (hotel mode) buttons
        public static bool showExtras = true;	//include p/l for welcome kit
        public static bool btnCash = false;     //cash register
        public static bool btnIssueZ = false;	//record in-room to loaded PMS
        public static bool btnMetafora = false;	//metafora orders
        public static bool canChangePrice = false;	//edit & change price.
        public static bool canSetTotDiscount = false;	//set discount to order
        public static bool totDiscOnItem = false;	//discounts on items only
        //--- next fields must be singletons
        public static int needAskForRoom = 0;	//update room number from customer
        public static int ordSel = 1;			//1: Table 2: Pending 3: Ended	
        public static int ctgViewSeq = 0;	//track ctg/items view - keep orders focus
        public static int itemViewSeq = 0;	//track ctg/items view - keep orders focus
        public static Form currentForm = null;//currently displayed form - for device restore
        //---- background sender progress
        public static int pro_n = 0;			//files to send
        public static int pro_i = 0;			//files sent
        //------ control dups
        static string lastMsg = null;
		static DateTime lastMsgTime = DateTime.Now;
		//--- database connection
		static SqlCeConnection conn = null; //database connection

		//-------------------------------------------
		//device type, paths and default settings
		static Master()
		{
			// Device type comes only from the machine name prefix.
			isPocket = Environment2.MachineName.StartsWith("Pocket") || Environment2.MachineName.StartsWith("WM");
			string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
			int pos = codeBase.LastIndexOf('\\');
			// IniPath keeps the trailing backslash, e.g. "\Program Files\app\app.exe" gives
			// "\Program Files\app\". Without any backslash the current directory is used.
			if ( pos > -1 ) IniPath = codeBase.Substring(0, pos + 1);
			else IniPath = ".\\";
			IniFile = IniPath + "OrderPlusCe.ini.txt";
			dbFile = IniPath + "fendalia.sdf";
			costr = "Data Source='" + dbFile + "'; LCID=1032; Password='<DB_PASSWORD>';";
			hostIP = "192.168.0.1";
			syncUsr = "user1";
			syncPwd = "1";
		}

		//-------------------------------------------
		//load ini file and read key-value pairs
		//set values to variables
		public static bool SaveIniFile
		(
			SortedList sli	//changed values to save
		)
		{
			// Keys are held sorted, so the file is rewritten in key order, and lines without '='
			// are dropped.
			SortedList sle = new SortedList();
			//read to list
			if ( File.Exists(IniFile) )
			{
				try 
				{
					using (StreamReader sr = new StreamReader(IniFile))
					{
                        char[] delimiters = "=".ToCharArray();
                        string line;
						while ((line = sr.ReadLine()) != null)
						{
							// The split limit of 2 keeps any further '=' inside the value.
							// Trimming removes outer spaces, but spaces beside '=' stay in the key
							// and the value.
							string[] pars = line.Trim().Split(delimiters, 2);
							// A key repeated in the file makes Add throw. The catch then returns
							// false before anything is written.
							if( pars.Length==2 ) sle.Add( pars[0], pars[1] );
						}
						sr.Close();
					}
				}
				catch (Exception e) 
				{
					MessageBox.Show(e.Message, title);
					return false;
				}
			}
			//overwrite changes
			foreach( DictionaryEntry ent in sli )
			{
				// Assigning through the indexer replaces an existing key or adds a new one.
				// Without an existing file, only the changed values are written.
				sle[ent.Key] = ent.Value;
			}
			//write from list	
			try 
			{
				using (StreamWriter sw = new StreamWriter(IniFile, false))
				{
					foreach( DictionaryEntry ent in sle )
					{
						sw.WriteLine(ent.Key+"="+ent.Value);
					}
					sw.Close();
					return true;
				}
			}
			catch (Exception e) 
			{
				MessageBox.Show(e.Message, title);
				return false;
			}
		} //end fn. SaveIniFile

		//-------------------------------------------
		//clear order data for new order
		public static void clearOrderInfo()
		{
			// Only the order header fields are reset. Totals and didResync stay, and a new localid
			// still triggers its own resync.
			localid = 0;
			login = "";
			discount = 0;
			room = "";
			account = "";
			priceListEx = 0;
			payMethod = 0;
        } //end fn. clearOrderInfo

        //-------------------------------------------
        //get subitem color and size
        public static string getSubName
        (
            string icode,
            string isubcode
        )
        {
            Master.connect();
            string s1 = "";
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return s1;
			cmd.CommandText = "SELECT SUBCOLOR, SUBSIZE FROM ishop_subitem WHERE CODE=@p1 AND SUBCODE=@p2";
			cmd.Parameters.Add( new SqlCeParameter("@p1", icode) );
			cmd.Parameters.Add( new SqlCeParameter("@p2", isubcode) );
			try
			{
				SqlCeDataReader reader = cmd.ExecuteReader(); 
				if( reader.Read() )
				{
					s1 = reader["SUBCOLOR"] +" "+ reader["SUBSIZE"];
				}
				reader.Close();
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
			}
			return s1;
        }//end fn. getSubName

        //-------------------------------------------
        //get full item name
        public static string getItemName
        (
            string icode,
            string isubcode
        )
        {
            Master.connect();
            string s1 = Master.getItemName(icode);
            // An item not found is shown as its code plus "#".
            if (s1 == String.Empty) s1 = icode + "#";
            string s2 = "";
            if (isubcode != String.Empty) s2 = Master.getSubName(icode, isubcode);
            // Trim drops the trailing space when there is no subitem name.
            s1 = (s1 + " " + s2).Trim();
            return s1;
        }//end fn. getItemName
         
        //-------------------------------------------
        //get item name
        public static string getItemName
		(
			string icode
		)
		{
			Master.connect();
			string ret = "";
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd!=null )
			{
				cmd.CommandText = "SELECT NAME FROM ishop_item WHERE CODE=@p1";
				cmd.Parameters.Add( new SqlCeParameter("@p1", icode) );
				ret = (string)executeScalar( cmd, "" );
			}
			return ret;
		}//end fn. getItemName

		//-------------------------------------------
		//do some arithmetics for order totals
		public static void getOrderTotals()
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;	
			// ORDER BY ORDLINE, SUBID reads each main line (SUBID 0) before its subitems, which
			// the loop needs to find the parent in ln.
			cmd.CommandText = 
				"SELECT T2.ORDLINE, T2.SUBID, T2.ISTICKET, T2.QUANTITY, T2.PRICE \r\n"+
				"FROM order_main_ex T1\r\n"+
				"LEFT JOIN order_line_ex T2 ON (T2.LOCALID=T1.LOCALID)\r\n"+
				"WHERE T1.LOCALID=@p1\r\n"+
				"ORDER BY T2.ORDLINE, T2.SUBID ";
			cmd.Parameters.Add(new SqlCeParameter("@p1", localid));
			int n = 0;
			int index = 0;
			double val;
			ArrayList ln = new ArrayList();
			ArrayList qt = new ArrayList();
			ArrayList pr = new ArrayList();
			orderValue = 0;
			ticketValue = 0;
			ticketQua = 0;
			SqlCeDataReader reader = null;
			try
			{
				//loop lines, add main lines for calc, update combos if correct
				reader = cmd.ExecuteReader();
				while( reader.Read() )
				{
					//a header without lines yet joins one empty row
					if ( reader["ORDLINE"] is DBNull ) continue;
					int le = (int)reader["ORDLINE"];
					if ( ((int)reader["SUBID"])==0 ) 
					{
						// Ticket lines go to their own totals, with no discount and no rounding.
						if(Convert.ToBoolean(reader["ISTICKET"])) 
						{
							ticketQua += Convert.ToDouble(reader["QUANTITY"]);
							ticketValue += Convert.ToDouble(reader["QUANTITY"])*Convert.ToDouble(reader["PRICE"]);
						}
						else
						{
							ln.Add(le);
							qt.Add( Convert.ToDouble(reader["QUANTITY"]) );
							pr.Add( Convert.ToDouble(reader["PRICE"]) );
							n++;
						}
					}
					else if ( (index=ln.IndexOf(le)) >=0 )
					{
						if(Convert.ToDouble(reader["QUANTITY"])>0)
							val = Convert.ToDouble(pr[index]) + Convert.ToDouble(reader["PRICE"]);
						else
							val = Convert.ToDouble(pr[index]) - Convert.ToDouble(reader["PRICE"]);
						pr[index] = val;
					}
				}
			} 
			catch( Exception ex )
			{
				// After a read error the totals hold whatever rows were read before it.
				MessageBox.Show(ex.Message, title);
            }
			finally
			{
				if ( reader != null ) reader.Close();
			}
			for( int i=0; i<n; i++ )
			{
				// Each line is rounded to 2 decimals after the discount. Example: quantity 2,
				// price 3.50 plus a 0.50 subitem, discount 10 gives 2 × 4.00 × 0.9 = 7.20.
				orderValue += 
					Math.Round( Convert.ToDouble(qt[i])*Convert.ToDouble(pr[i])*(1-discount/100), 2);
			}
        }//end fn. getOrderTotals

        //-------------------------------------------
        //show error
        public static void MessageBoxEx
		(
			string msg
		)
		{
			// The same text is shown again only after 60 seconds without it. The timestamp is
			// renewed on every call, shown or not, so a message repeated every 30 seconds appears
			// only once.
			TimeSpan ts = DateTime.Now - lastMsgTime;
			if ( (	(msg!=lastMsg) || 
					ts.TotalSeconds > 60 
				 ) 
			 )
				 MessageBox.Show(msg, title);
			lastMsg = msg;
			lastMsgTime = DateTime.Now;
		}//end fn. MessageBoxEx

		//-------------------------------------------
		//show message
		public static void ShowMessage
		(
			string msg
		)
		{
			FormMsg f = new FormMsg();
			f.msgLabel.Text = msg;
			f.func = 0;
			f.ShowDialog();
			f.Dispose();
			GC.Collect();
		}//end fn. ShowMessage

		//-------------------------------------------
		//show question confirmation
		public static bool ShowMessageYN
		( 
			string msg
		)
		{
			FormMsg f = new FormMsg();
			f.msgLabel.Text = msg;
			f.func = 1;
			f.ShowDialog();
			bool val = f.ret;
			f.Dispose();
			GC.Collect();
			return val;
		}//end fn. ShowMessageYN

		//*************************
		// Routers
		//*************************
		public static int agentId
		{
			get
			{
				// A failed lookup leaves _agentId at -1, so every read asks the host again until
				// one succeeds.
				if ( _agentId < 0 ) hostReadAgentId();
				return _agentId;
			}
		}

		//-------------------------------------------
		//parse xml
		public static bool hostReadAgentId()
		{
			//build url, get data
			string s0 = "http://"+hostIP+"/ishop/ishop_xml.php";
            NameValueCollection pms = new NameValueCollection();
            pms.Add("RESELID", syncUsr);
            pms.Add("REPASS", syncPwd);
            pms.Add("QUERY", "SELECT AGENTID FROM reseller WHERE RESELID=? AND PASSWD=?");
            pms.Add("PARAM1", syncUsr);
            pms.Add("PARAM2", syncPwd);
            iFormSend ifm = new iFormSend(s0, pms);
			DataSet ds = ifm.Execute();
			if ( ds==null ) 
			{
				MessageBoxEx(ifm.message);
				return false;
			}
			if ( ds.Tables.Count == 0 )
			{
				MessageBox.Show("No tables returned!", title);
				return false;
			}
			if ( ds.Tables[0].Rows.Count == 0 ) 
			{
				MessageBox.Show("No records in dataset!", title);
				return false;
			}
			object[] fields = ds.Tables[0].Rows[0].ItemArray;
			if ( fields.Length == 0 )
			{
				MessageBox.Show("No fields in record!", title);
				return false;
			}
			// The cast needs the first column to arrive as Int32.
			_agentId = (int)fields[0];
			return true;
        }//end fn. hostReadAgentId


        //-------------------------------------------
        //check for subitems
        public static bool hasSubitems
        (
            string icode
        )
        {
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return false;
            // Rows with an empty SUBCODE do not count as subitems.
            cmd.CommandText = "SELECT COUNT(*) FROM ishop_subitem WHERE CODE=@p1 AND SUBCODE<>'' ";
            cmd.Parameters.Add(new SqlCeParameter("@p1", icode));
            int n = (int)executeScalar(cmd, 0);
            return (n>0);
        } //end fn. hasSubitems

        //-------------------------------------------
        //get oid
        public static int getOrderId()
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return -1;
			cmd.CommandText = string.Format(
				"SELECT ORDERID FROM order_main_ex WHERE LOCALID={0}",
				localid
				);
			// Null comes back both when no header exists and when ORDERID is NULL; both give -1.
			object qo = executeScalar(cmd, null);
			if ( qo == null )
			{
				ShowMessage("Δεν υπάρχει τέτοια παραγγελία!");
				return -1;
			}
			return (int)qo;
		}//end fn. getOrderId

		//*************************
		// Database access
		//*************************
		public static void connect()
		{
			if ( conn == null )
			{
				try
				{
					conn = new SqlCeConnection( Master.costr );
				}
				catch( Exception ex )
				{
					MessageBox.Show(ex.Message, title);
					conn = null;
					return;
				}
			}
			// One shared connection stays open across calls. After a failure conn is null or
			// closed, and createCommand then returns null, which every caller checks.
			if ( conn.State == ConnectionState.Open ) return;
			try 
			{
				conn.Open(); 
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
			}
		}//end fn. connect

		public static void disconnect()
		{
			if( conn!=null ) conn.Close();
		}//end fn. disconnect
		
		public static bool connected
		{
			get
			{
				if ( conn==null ) return false;
				return conn.State == ConnectionState.Open;
				
			}
		}//end prop. connected

		public static SqlCeCommand createCommand()
		{
			if ( (conn == null) || (conn.State != ConnectionState.Open) ) return null;
			try
			{
				return conn.CreateCommand();
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
				return null;
			}
		}//end fn. createCommand
		
		public static object executeScalar
        (
            SqlCeCommand cmd,
            object default_value
        )
		{
            object ret = default_value;
			if ( (conn == null) || (conn.State != ConnectionState.Open) || (cmd==null) ) return ret;
			try 
			{
				ret = cmd.ExecuteScalar();
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
			}
            // NULL and DBNull both give the default. Callers cast the result directly, so the
            // default must be of the type they cast to.
            if (((ret==null) || (ret.Equals(DBNull.Value))))
                ret = default_value;
			return ret;
		}//end fn. executeScalar

		public static int executeNonQuery
		(
			SqlCeCommand cmd
		)
		{
			// -1 means not connected or failed, and add_main_row relies on this.
			if ( (conn == null) || (conn.State != ConnectionState.Open) || (cmd==null) ) return -1;
			try 
			{
				int rowsAffected = cmd.ExecuteNonQuery();
				return rowsAffected;
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
				return -1;
			}
		}//end fn. executeNonQuery

		public static SqlCeTransaction beginTransaction()
		{
			if ( (conn==null) || (conn.State != ConnectionState.Open) ) return null;
            SqlCeTransaction st = null;
			try 
			{
				st = conn.BeginTransaction();
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
			}
			// Returns null when the transaction could not be started.
			return st;
		}//end fn. beginTransaction

        //*************************
		// Multi-resellers support
		//*************************
		
		//-------------------------------------------
		//update local order line numbers from host
		public static bool resync_order()
		{
			// In training or local-only mode, or with no current order, there is nothing to merge,
			// and this is reported as success.
			if ( training || localOrdersOnly  || localid<=0 ) return true;
			if ( localid == didResync ) return true;

			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return false;

			//get oid from localid
			cmd.CommandText = string.Format(
				"SELECT ORDERID FROM order_main_ex T1 WHERE localid={0}",
				localid
				);
			int oid = (int)executeScalar(cmd, 0);
			
			//if not on server, ok
			if ( oid == 0 ) return true;

			//ok on server, get the document
			DataTable dt1 = Master.get_pending_order(oid);
			//if problem with web, must consider asyncsend mode
			if ( dt1 == null )
			{
				// In async send mode a failed fetch counts as success, so the caller goes on with
				// the local lines alone.
				if (asyncSend) return true;
				
				return false;
			}
			bool islocked = false;
			if ( dt1.Rows.Count > 0 )
			{
				// A server STATE of 12 marks the order locked. RESELID and the lock flag are
				// copied only when the server returned at least one row; with no rows the local
				// lines are still renumbered below.
				islocked = Convert.ToInt32(dt1.Rows[0]["STATE"]) == 12;
				cmd.CommandText = string.Format(
					"UPDATE order_main_ex SET RESELID={2}, ISLOCKED={1} WHERE localid={0}",
					localid,
					Convert.ToInt32(islocked),
					Convert.ToInt32(dt1.Rows[0]["RE_RESELID"])
					);
				executeNonQuery(cmd);
			}
			
			//update local exec, to-delete lines
			delete_local_exec();
			// A locked order keeps no unsent local lines. Otherwise they are negated, which frees
			// their numbers for the server lines.
			set_local_toNegative(islocked);
			//insert server orders lines
			insert_server_lines(dt1);
			//update to-delete lines
			reset_local_negative();
			//set to done
			didResync = localid;
			return true;
		}//end fn. resync_order

		//set orderid for localid
		public static void update_orderidEx(int localID, int serverID)
		{
			Master.connect();			
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;
			cmd.CommandText = string.Format(
				"UPDATE order_main_ex SET ORDERID={0} WHERE LOCALID={1}",
				serverID, localID
				);
			executeNonQuery(cmd);
		}//end fn. update_order oid

		//set orderid for current localid
		public static void update_orderid(int oid)
		{
			update_orderidEx(localid, oid);
		}//end fn. update_order oid

		//-------------------------------------------
		//refresh order lines to local
		private static void insert_server_lines
		(
			DataTable dt1
		)
		{
			int rows;
			if ( (rows=dt1.Rows.Count) == 0 ) return;
	
			Master.connect();	
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;

			//prepare command
			cmd.CommandText = @"INSERT INTO order_line_ex
(LOCALID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, PRICE, STATEX)
VALUES (@LOCALID, @ORDLINE, @SUBID, @ICODE, @ISUBCODE, @QUANTITY, @PRICE, @STATEX)";
			cmd.Parameters.Add(new SqlCeParameter("@LOCALID", SqlDbType.Int));
			cmd.Parameters.Add(new SqlCeParameter("@ORDLINE", SqlDbType.Int));
			cmd.Parameters.Add(new SqlCeParameter("@SUBID", SqlDbType.Int));
			cmd.Parameters.Add(new SqlCeParameter("@ICODE", SqlDbType.NVarChar, 20));
			cmd.Parameters.Add(new SqlCeParameter("@ISUBCODE", SqlDbType.NVarChar, 20));
			cmd.Parameters.Add(new SqlCeParameter("@QUANTITY", SqlDbType.Float));
			cmd.Parameters.Add(new SqlCeParameter("@PRICE", SqlDbType.Float));
			cmd.Parameters.Add(new SqlCeParameter("@STATEX", SqlDbType.Int));
			
			//for each row
			int rm;
			DataRow row;
			for( int i=0; i<rows; i++ )
			{
				row = dt1.Rows[i];
				//reset parameters
				cmd.Parameters["@LOCALID"].Value = localid;
				cmd.Parameters["@ORDLINE"].Value = row["ORDLINE"];
				cmd.Parameters["@SUBID"].Value = row["SUBID"];
				cmd.Parameters["@ICODE"].Value = row["ICODE"].ToString();
				cmd.Parameters["@ISUBCODE"].Value = row["ISUBCODE"].ToString();
				cmd.Parameters["@QUANTITY"].Value = row["QUANTITY"];
				cmd.Parameters["@PRICE"].Value = row["GTPRICE"];
				rm = 1;
				// Server lines are stored with STATEX 2 when printed and 1 otherwise. Both are
				// above zero, so the next resync deletes them and fetches them again. The price
				// comes from GTPRICE.
				if( (int)row["PRINTED"]>0 ) rm = 2;
				cmd.Parameters["@STATEX"].Value = rm;
				//submit query					
				executeNonQuery(cmd);
			}
		}//end fn. insert_server_lines

		//-------------------------------------------
		//to negative line numbers
		private static void set_local_toNegative
		(
            bool islocked
		)
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;
            if (!islocked)
            {
                cmd.CommandText = string.Format(
                    "UPDATE order_line_ex SET ORDLINE = -ORDLINE WHERE LOCALID={0} AND ORDLINE>0", 
                    localid
                    );
            }
            else
            {
                cmd.CommandText = string.Format(
                    "DELETE FROM order_line_ex WHERE LOCALID={0} AND ORDLINE>0", 
                    localid
                    );
            }
			try 
			{
				cmd.ExecuteNonQuery(); 
			}
			catch( Exception ex )
			{
				ShowMessage( ex.Message );
			}
		}//end fn. set_local_toNegative

		//-------------------------------------------
		//delete executed items, let pens
		private static void delete_local_exec()
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;
			cmd.CommandText = string.Format(
				"SELECT ORDLINE FROM order_line_ex WHERE localid={0} AND (STATEX>0 OR ORDLINE<0) AND SUBID=0", localid
				);
			ArrayList ln = new ArrayList();
			try
			{
				SqlCeDataReader reader = cmd.ExecuteReader();
				while( reader.Read() )
				{
					ln.Add( reader["ORDLINE"].ToString() );
				}
				reader.Close();
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
				return;
			}
			// An empty list would leave "IN ()", which is not valid SQL.
			if ( ln.Count == 0 ) return;

			// Only main lines (SUBID 0) are selected, but this IN list deletes every row with
			// those numbers, subitems included. Negative lines left by an interrupted run are
			// removed too.
			cmd.CommandText = string.Format(
				"DELETE FROM order_line_ex WHERE localid={0} AND ORDLINE IN ({1})", 
				localid, string.Join(",", (string[])ln.ToArray(typeof(string)))
				);
			try 
			{
				cmd.ExecuteNonQuery(); 
			}
			catch( Exception ex )
			{
				ShowMessage( ex.Message );
			}
		}//end fn. delete_local_exec

		//-------------------------------------------
		//update server returned items
		private static void reset_local_negative()
		{
			Master.connect();
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;

			//get pending lines
			cmd.CommandText = string.Format(
				"SELECT ORDLINE FROM order_line_ex WHERE LOCALID={0} AND ORDLINE<=0 AND SUBID=0", 
				localid
				);
			ArrayList ln = new ArrayList();
			try
			{
				SqlCeDataReader reader = cmd.ExecuteReader();
				while( reader.Read() )
				{
					ln.Add( Convert.ToInt32(reader["ORDLINE"]) );
				}
				reader.Close();
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
				return;
			}
			if ( ln.Count == 0 ) return;
			//-2 before -3: lines keep their order
			ln.Sort();
			ln.Reverse();
			
			//get new ordline to avoid pk error
			cmd.CommandText = string.Format(
				"SELECT MAX(ORDLINE) FROM order_line_ex WHERE LOCALID={0}",
				localid
				);
			int ol;
			try
			{
				ol = Convert.ToInt32(executeScalar(cmd, 0));
			}
			catch( Exception ex )
			{
				ShowMessage( ex.Message );
				return;
			}
			if ( ol < 0 ) ol=0;

			//update to new line num
			cmd.CommandText = string.Format(
				"UPDATE order_line_ex SET ORDLINE=@p2 WHERE LOCALID={0} AND ORDLINE=@p1",
				localid
				);
			cmd.Parameters.Clear();
			cmd.Parameters.Add("@p1", SqlDbType.Int);
			cmd.Parameters.Add("@p2", SqlDbType.Int);
			int rows = ln.Count;
			for( int i=0; i<rows; i++ )
			{
				// Matching on ORDLINE alone moves a main line and all its subitem rows together.
				cmd.Parameters["@p1"].Value = (int)ln[i];
				cmd.Parameters["@p2"].Value = ++ol;
				executeNonQuery(cmd);
			}
		} //end fn. reset_local_negative

		//-------------------------------------------
		//get a server pending order, over http
		private static DataTable get_pending_order
		(
			int oid
		)
		{
			//build url, get data
			string ps = 
				"SELECT T1.STATE, T1.RE_RESELID, T2.ORDLINE, T2.SUBID, T2.ICODE, T2.ISUBCODE, T2.QUANTITY, T2.GTPRICE, T2.PRINTED\r\n"+
				"FROM order_main T1               \r\n"+
				"LEFT JOIN order_line T2 USING (ORDERID)\r\n"+
				"WHERE T1.ORDERID=? AND T1.STATE IN (9999,4,9,10) AND T2.STATE>0\r\n"+
				"ORDER BY T2.ORDLINE, T2.SUBID";
			string s0 = "http://"+hostIP+"/ishop/ishop_xml.php";
            NameValueCollection pms = new NameValueCollection(5);
            pms.Add("RESELID", syncUsr );
            pms.Add("REPASS", syncPwd );
            pms.Add("QUERY", ps);
            pms.Add("PARAM1", oid.ToString());
            iFormSend ifm = new iFormSend(s0, pms);
			DataSet ds = ifm.Execute();
			if ( ds==null ) 
			{
				MessageBoxEx(ifm.message);
				return null;
			}
			if ( ds.Tables.Count == 0 )
			{
				MessageBox.Show("No tables returned for update!", title);
				return null;
			}
			return ds.Tables[0];
        }//end fn. get_pending_order

        //-------------------------------------------
        //refresh order list from web
        //------------------------------------
        public static void refresh_order_list()
        {
            if (training || localOrdersOnly) return;
            //show please wait
            FormMsg fm = new FormMsg();
            fm.msgLabel.Text = "Γίνεται επικοινωνία με την βάση.\r\nΠαρακαλώ περιμένετε...";
            fm.func = 2;
            fm.Show();
            // Refresh paints the wait box before the blocking host calls run.
            fm.Refresh();
            //check and empty finished from local database data
            clear_old_data();
            //get pending and update local database data
            get_pending_data();
            //close showplease wait
            fm.Close();
            fm.Dispose();
        }//end fn. refresh_order_list

        //-------------------------------------------
        //clear old data
        private static bool clear_old_data()
        {
            // get all local order ids known to the server
            string[] oids = getVerifiedOids();
            // nothing to check
            if ( oids == null ) return false;
            // no agent: the server would answer no rows and every local order would go
            int aid = agentId;
            if ( aid < 0 ) return false;

            // setup query for host (get pending orders):
            string ps = 
                "SELECT ORDERID, STATE FROM order_main WHERE AGENTID=? AND ORDTYPE=0 AND ORDERID IN (";
            ps += string.Join(",", oids);
            ps += ")";
            // build url, get data
            string s0 = "http://" + hostIP + "/ishop/ishop_xml.php";
            NameValueCollection pms = new NameValueCollection(5);
            pms.Add("RESELID", syncUsr);
            pms.Add("REPASS", syncPwd);
            pms.Add("QUERY", ps);
            pms.Add("PARAM1", aid.ToString());
            iFormSend ifm = new iFormSend(s0, pms);
            DataSet ds = ifm.Execute();
            // data error?
            if (ds == null)
            {
                MessageBoxEx(ifm.message);
                return false;
            }
            if (ds.Tables.Count == 0)
            {
                MessageBox.Show("No tables returned for cleanup!", title);
                return false;
            }
            // prepare to read
            ArrayList aa = new ArrayList();
            int n;
            // get exited from server oids
            int j = ds.Tables[0].Rows.Count;
            string[] oidb = new string[j];
            // A server state in this list makes the order count as finished and removed locally.
            int[] OST = { 110, 111, 112 };
            for (n = 0; n < j; n++)
            {
                oidb[n] = ds.Tables[0].Rows[n][0].ToString();
                int k = Convert.ToInt32(ds.Tables[0].Rows[n][1]);
                if (Array.IndexOf(OST, k) >= 0) aa.Add(oidb[n]);
            }
            // get from local oids not exists on server
            j = oids.Length;
            for (n = 0; n < j; n++)
            {
                // Any local order the query did not return, such as one with another AGENTID or
                // ORDTYPE, is removed as well. Ids are compared as exact strings on both sides.
                if (Array.IndexOf(oidb, oids[n]) < 0) aa.Add(oids[n]);
            }
            j = aa.Count;
            oids = new string[j];
            aa.CopyTo(oids);
            // remove oids from local database
            remove_recs_oid(oids);
            return true;
        }//end fn. clear_old_data

        //-------------------------------------------
        //get orders from web and update local database
        private static bool get_pending_data()
		{
			string[] oids = getVerifiedOids();

			//build filter for host
			string ps = 
				"SELECT T1.ORDERID, T1.MBR_LOGIN, T1.LOGTIME, T1.RE_RESELID, MIN(T2.ORDLINE) F1 FROM order_main T1 \r\n"+
				"LEFT JOIN order_line T2 ON (T2.ORDERID=T1.ORDERID)\r\n"+
				"WHERE T1.AGENTID=? AND T1.ORDTYPE=0 AND T1.STATE IN (9999,4,9,10) AND T2.SUBID=0 AND T2.STATE>0 ";
			if ( !otherReseller ) ps += string.Format(" AND T1.RE_RESELID={0} ", reselId);
			// Orders already held locally with a server id are excluded, so only new ones are
			// fetched.
			if( oids!=null ) ps += " AND T1.ORDERID NOT IN ("+string.Join(",", oids)+")";
			ps += " GROUP BY T1.ORDERID ORDER BY T1.ORDERID";
			
			//build url, get data
			string s0 = "http://"+hostIP+"/ishop/ishop_xml.php";
            NameValueCollection pms = new NameValueCollection(5);
            pms.Add("RESELID", syncUsr);
            pms.Add("REPASS", syncPwd);
            pms.Add("QUERY", ps);
            pms.Add("PARAM1", agentId.ToString());
            iFormSend ifm = new iFormSend(s0, pms);
			DataSet ds = ifm.Execute();
			if ( ds==null ) 
			{
				MessageBoxEx(ifm.message);
				return false;
			}
			if ( ds.Tables.Count == 0 )
			{
				MessageBox.Show("No tables returned for update!", title);
				return false;
			}
			//read the orders
			int n;
			int ln;
			// No pending orders returns false, the same as a failure.
			if ( (ln=ds.Tables[0].Rows.Count) == 0 ) return false;
			object[] fields = ds.Tables[0].Rows[0].ItemArray;
			if ( fields.Length == 0 )
			{
				MessageBox.Show("No fields in cleanup record!", title);
				return false;
			}

			//prepare local database command
			Master.connect();
			SqlCeCommand cmdH = Master.createCommand();
			if ( cmdH == null ) return false;
			cmdH.CommandText = "SELECT COUNT(*) FROM order_main_ex WHERE ORDERID=@p1";
			cmdH.Parameters.Add( new SqlCeParameter("@p1", SqlDbType.Int) );

			//now lid seems to be probem, when many order loaded at the same second
			SqlCeCommand cmdL = Master.createCommand();
			if ( cmdL == null ) return false;
			cmdL.CommandText = "SELECT LOCALID FROM order_main_ex WHERE ORDERID=@p1";
			cmdL.Parameters.Add( new SqlCeParameter("@p1", SqlDbType.Int) );
						
			//prepare header insert
			SqlCeCommand cmdI = Master.createCommand();
			if ( cmdI == null ) return false;
			cmdI.CommandText = @"INSERT INTO order_main_ex 
(LOCALID, ORDERID, MBR_LOGIN, LOGTIME, RESELID) 
VALUES(@LOCALID, @ORDERID, @MBR_LOGIN, @LOGTIME, @RESELID)";
			cmdI.Parameters.Add( new SqlCeParameter("@LOCALID", SqlDbType.Int) );
			cmdI.Parameters.Add( new SqlCeParameter("@ORDERID", SqlDbType.Int) );
			cmdI.Parameters.Add( new SqlCeParameter("@MBR_LOGIN", SqlDbType.NVarChar, 20) );
			cmdI.Parameters.Add( new SqlCeParameter("@LOGTIME", SqlDbType.DateTime) );
			cmdI.Parameters.Add( new SqlCeParameter("@RESELID", SqlDbType.Int) );

			//prepare dummy line insert
			SqlCeCommand cmdD = Master.createCommand();
			if ( cmdD == null ) return false;
			cmdD.CommandText = @"INSERT INTO order_line_ex 
(LOCALID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, PRICE, STATEX) 
VALUES (@LOCALID, @ORDLINE, @SUBID, @ICODE, @ISUBCODE, @QUANTITY, @PRICE, @STATEX)";
			cmdD.Parameters.Add( new SqlCeParameter("@LOCALID", SqlDbType.Int) );
			cmdD.Parameters.Add( new SqlCeParameter("@ORDLINE", SqlDbType.Int) );
			cmdD.Parameters.Add( new SqlCeParameter("@SUBID", SqlDbType.Int) );
			cmdD.Parameters.Add( new SqlCeParameter("@ICODE", SqlDbType.NVarChar, 20) );
			cmdD.Parameters.Add( new SqlCeParameter("@ISUBCODE", SqlDbType.NVarChar, 20) );
			cmdD.Parameters.Add( new SqlCeParameter("@QUANTITY", SqlDbType.Float) );
			cmdD.Parameters.Add( new SqlCeParameter("@PRICE", SqlDbType.Float) );
			cmdD.Parameters.Add( new SqlCeParameter("@STATEX", SqlDbType.Int) );

			int lid;
			int last_lid=-1;

			//for each row			
			for( int i=0; i<ln; i++ )
			{
				DataRow row = ds.Tables[0].Rows[i];
				//do we have it already?
				cmdH.Parameters[0].Value = (int)row["ORDERID"];
				n = (int)executeScalar(cmdH, 0);
				if ( n == 0 )
				{
					//no, header
					string ls = DateTime.Now.Ticks.ToString();
					int ll = ls.Length;
					// The local id is the row index plus 100, followed by a slice of the current
					// tick count. Taking Length-13 characters from position 6 of an 18-digit tick
					// string keeps five digits, so row 0 with ticks 633912345678901234 gives "100"
					// + "34567" = 10034567.
					string s1 = (100+i).ToString() + ls.Substring(6, ll-13);
					lid = Convert.ToInt32(s1);
					// The id is forced above the one given to the previous row, so headers added
					// in one pass never share a local id, even when the tick slice repeats.
					if ( lid <= last_lid ) lid = last_lid + 1;
					cmdI.Parameters["@LOCALID"].Value = lid;
					cmdI.Parameters["@ORDERID"].Value = row["ORDERID"];
					cmdI.Parameters["@MBR_LOGIN"].Value = row["MBR_LOGIN"];
					cmdI.Parameters["@LOGTIME"].Value = row["LOGTIME"];
					cmdI.Parameters["@RESELID"].Value = row["RE_RESELID"];
					executeNonQuery(cmdI);
					last_lid = lid;
				}
				else
				{
					//yes, lid for use
					cmdL.Parameters[0].Value = (int)row["ORDERID"];
					lid = (int)executeScalar(cmdL, 0);
					// Zero means the header was not found, and no placeholder is added.
					if ( lid == 0 ) continue;
				}
				//then dummy line for pending
				cmdD.Parameters["@LOCALID"].Value = lid;
				// Each new pending order gets one placeholder main line, number 1 with STATEX 1.
				// Because STATEX is above zero, delete_local_exec drops it on the first resync,
				// before the server lines go in.
				cmdD.Parameters["@ORDLINE"].Value = 1;
				cmdD.Parameters["@SUBID"].Value = 0;
				cmdD.Parameters["@ICODE"].Value = "Place holder";
				cmdD.Parameters["@ISUBCODE"].Value = "";
				cmdD.Parameters["@QUANTITY"].Value = 0.0;
				cmdD.Parameters["@PRICE"].Value = 0.0;
				cmdD.Parameters["@STATEX"].Value = 1;
				executeNonQuery(cmdD);
			}
			return true;
        }//end fn. get_pending_data

        //-------------------------------------------
        //verified recs: local orders that have a server order id
        private static string[] getVerifiedOids()
        {
            Master.connect();
            SqlCeCommand cmd = Master.createCommand();
            if (cmd == null) return null;
            ArrayList aa = new ArrayList();
            cmd.CommandText = "SELECT ORDERID FROM order_main_ex WHERE ORDERID>0 ORDER BY ORDERID";
            try
            {
                SqlCeDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    aa.Add(reader["ORDERID"].ToString());
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, title);
            }
            if (aa.Count == 0) return null;
            return (string[])aa.ToArray(typeof(string));
        }//end fn. get_verified_oids

        //-------------------------------------------
        //remove recs: get localid from orderid 
        private static void remove_recs_oid
        (
            string[] oids
        )
		{
			Master.connect();
			// An empty list would produce "IN (  )".
			if ( oids.Length == 0 ) return;
			ArrayList aa = new ArrayList();
			SqlCeCommand cmdL = Master.createCommand();
			if ( cmdL == null ) return;
			cmdL.CommandText = string.Format(
				"SELECT LOCALID FROM order_main_ex WHERE ORDERID IN ( {0} )",
				string.Join(",", oids)
				);
			cmdL.Parameters.Clear();
			try
			{
				SqlCeDataReader reader = cmdL.ExecuteReader();
				while( reader.Read() )
				{
					aa.Add( reader["LOCALID"].ToString() );
				}
				reader.Close();
			} 
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
				return;
			}
			if ( aa.Count == 0 ) return;

			// From here on the array holds local ids, not order ids.
			oids = (string[])aa.ToArray(typeof(string));

			SqlCeCommand cmdH = Master.createCommand();
			if ( cmdH == null ) return;
			// The header and line deletes share one transaction, so an order is removed whole or
			// not at all.
			SqlCeTransaction tran = Master.beginTransaction();
			if ( tran == null ) return;
			cmdL.CommandText = string.Format(
				"DELETE FROM order_main_ex WHERE LOCALID IN ( {0} )", string.Join(",", oids)
				);
			cmdL.Parameters.Clear();
			cmdL.Transaction = tran;
			cmdH.CommandText = string.Format(
				"DELETE FROM order_line_ex WHERE LOCALID IN ( {0} )", string.Join(",", oids)
				);
			cmdH.Parameters.Clear();
			cmdH.Transaction = tran;

			try
			{
				cmdL.ExecuteNonQuery(); 
				cmdH.ExecuteNonQuery(); 
				tran.Commit();
			}
			catch( Exception ex2 )
			{
				MessageBox.Show(ex2.Message, title);
				tran.Rollback();
			}
		}//end fn. remove_recs_oid

		//-------------------------------------------
		//get remote order id
		public static void process_ordRet
		(
			string s1,
			ref int ret
		)
		{
			//get char value
			string[] sl = s1.Split(new char[] {'\r', '\n'});
			char[] del = "=".ToCharArray();
			//get line num
			int li = sl.Length;
			for( int l=0; l<li; l++ )
			{
				// There is no split limit, so "ORDERID=1=2" gives three parts and is skipped.
				string[] sv = sl[l].Split(del);
				if ( (sv.Length==2) && (sv[0]=="ORDERID") )
				{
					try 
					{
						// Only the first line that parses sets ret; if none does, ret keeps the
						// caller's value. Splitting on '\r' and '\n' separately leaves empty
						// entries, which are harmless.
						ret = Int32.Parse(sv[1]);
					} 
					catch 
					{
						continue;
					}
					break;
				}
			}
		}//end fn. process_ordRet

		//-------------------------------------------
		//add header to local cache
		//done for order placement
		public static bool add_main_row
		(
			int local_id
		)
		{
			Master.connect();	
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return false;

			cmd.CommandText = @"INSERT INTO order_main_ex 
(LOCALID, MBR_LOGIN, RESELID, LOGTIME, FILOROOM, FILOACCOUNT, FILOPRLIST) 
VALUES (@LOCALID, @MBR_LOGIN, @RESELID, @LOGTIME, @FILOROOM, @FILOACCOUNT, @FILOPRLIST)";
			cmd.Parameters.Add( new SqlCeParameter("@LOCALID", local_id) );
			cmd.Parameters.Add( new SqlCeParameter("@MBR_LOGIN", Master.login) );
			cmd.Parameters.Add( new SqlCeParameter("@RESELID", reselId) );
			cmd.Parameters.Add( new SqlCeParameter("@LOGTIME", DateTime.Now) );
			cmd.Parameters.Add( new SqlCeParameter("@FILOROOM", Master.room) );
			cmd.Parameters.Add( new SqlCeParameter("@FILOACCOUNT", Master.account) );
			cmd.Parameters.Add( new SqlCeParameter("@FILOPRLIST", Master.priceListEx) );
			//submit query					
			if ( Master.executeNonQuery(cmd) >= 0 ) return true;
			return false;
        }//end fn. add_main_row

        //-------------------------------------------
        //filoxenia master parameters
        public static void update_filo_master
        (
            bool updatePriceList
        )
		{
			Master.connect();	
			SqlCeCommand cmd = Master.createCommand();
			if ( cmd == null ) return;
			// The price-list column is set only when requested; otherwise the stored value stays.
			string s1 = "UPDATE order_main_ex SET FILOROOM=@p1, FILOACCOUNT=@p2"+ (updatePriceList?", FILOPRLIST=@p3":"")+ " WHERE LOCALID={0}"; 
			cmd.CommandText = string.Format( s1, localid );
			cmd.Parameters.Add( "@p1", Master.room );
			cmd.Parameters.Add( "@p2", Master.account );
			if ( updatePriceList ) cmd.Parameters.Add( "@p3", Master.priceListEx );
			try 
			{
				executeNonQuery(cmd);
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message, title);
			}
        }//end fn. update_filo_master
    }//end class Master
}
