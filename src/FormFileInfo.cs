/*
 * Shows one of eleven local data sets, picked from a list, in a grid one page at a time, and hands
 * the selected row to a reused FormIE dialog for add, edit or drop. Opening a set sets records to
 * 0, which makes the next fill count the total again. fill_datagrid then picks, by queryNo, a
 * count-plus-select query, a table-direct read or a listing of pending files. The currentPage
 * setter rebuilds the page label from records and rpp, so those must be set before it is assigned.
 * After the dialog, ask_for_update can run a sync for the current set and reloads from the first
 * page.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using OpenNETCF.Media;

namespace com.bratanix
{
	public partial class FormFileInfo : Form
	{
		public FormFileInfo()
		{
			InitializeComponent();
			// A queryNo of -1 means no data set is open yet; rpp starts at 100 rows per page, and
			// the single FormIE instance is reused for every edit and disposed when the form
			// closes.
			queryNo = -1;
			rpp = 100;
			textBoxRpp.Text = rpp.ToString();
			ceMaiReseller = false;
			ceMaiFiles = false;
			fie = new FormIE();
		}

		public int currentPage
		{
			get
			{
				return _currentPage;
			}
			set
			{
				_currentPage = value;
				// Ceiling division: with records 250 and rpp 100 this gives 2, the remainder 50
				// adds one page, and page 0 shows as "1/3". rpp is never below 10 here, since only
				// the constructor and buttonSet_Click assign it.
				int pages = records / rpp;
				if (records % rpp > 0)
				{
					pages++;
				}
				label_pgno.Text = String.Format("{0}/{1}", _currentPage + 1, pages);
			}
		}

		private void fill_pending()
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = new DataTable();
			DataColumn column;
			column = new DataColumn("Filename", typeof(string));
			dataTable.Columns.Add(column);
			column = new DataColumn("CreDate", typeof(string));
			dataTable.Columns.Add(column);
			column = new DataColumn("LastAccess", typeof(string));
			dataTable.Columns.Add(column);
			// Lists the files in the sendto folder under Master.IniPath, sorted by full path. If
			// the folder is missing, the table stays empty but is still bound, so the grid shows
			// just the three column headers.
			string path = Master.IniPath + "sendto";
			string[] files = null;
			if (System.IO.Directory.Exists(path))
			{
				files = System.IO.Directory.GetFiles(path);
			}
			if (files != null)
			{
				Array.Sort<string>(files);
				string created;
				string accessed;
				foreach (var file in files)
				{
					try
					{
						var fileCreationTime = System.IO.File.GetCreationTime(file);
						created = fileCreationTime.ToString();
					}
					catch (Exception ex)
					{
						// A file whose time can't be read shows the exception message in that cell
						// instead of a date.
						created = ex.Message;
					}
					try
					{
						var fileAccessTime = System.IO.File.GetLastAccessTime(file);
						accessed = fileAccessTime.ToString();
					}
					catch (Exception ex)
					{
						accessed = ex.Message;
					}
					dataTable.Rows.Add(new object[] {
						System.IO.Path.GetFileName(file),
						created,
						accessed
					});
				}
			}
			dataSet.Tables.Add(dataTable);
			dataGrid1.DataSource = dataSet.Tables[0];
		}

		private void fill_from_table(String t1)
		{
			SqlCeCommand sqlCeCommand = Master.createCommand();
			SqlCeDataAdapter sqlCeDataAdapter = new SqlCeDataAdapter(sqlCeCommand);
			DataSet dataSet = new DataSet();
			// The total is counted only on the first fill after a reset; paging reuses it.
			if (records == 0)
			{
				sqlCeCommand.CommandText = String.Format("SELECT COUNT(*) FROM {0}", t1);
				records = Convert.ToInt32(Master.executeScalar(sqlCeCommand, 0));
				label_recs.Text = records.ToString();
				currentPage = 0;
			}
			// With TableDirect the command text is the bare table name, so t1 must be a table
			// name, not a query.
			sqlCeCommand.CommandType = CommandType.TableDirect;
			sqlCeCommand.CommandText = t1;
			try
			{
				// Loads rows from currentPage * rpp onward, at most rpp of them; page 2 with rpp
				// 100 loads rows 200 to 299.
				sqlCeDataAdapter.Fill(dataSet, currentPage * rpp, rpp, t1);
				dataGrid1.DataSource = dataSet.Tables[0];
			}
			catch (Exception ex)
			{
				Master.ShowMessage(ex.Message);
			}
			buttonPrev.Enabled = true;
			buttonNext.Enabled = true;
			buttonSet.Enabled = true;
		}

		private void fill_from_query(String s1, String s2)
		{
			SqlCeCommand sqlCeCommand = Master.createCommand();
			SqlCeDataAdapter sqlCeDataAdapter = new SqlCeDataAdapter(sqlCeCommand);
			DataSet dataSet = new DataSet();
			if (records == 0)
			{
				// s1 must return a single count value, and s2 the rows to page through.
				sqlCeCommand.CommandText = s1;
				records = Convert.ToInt32(Master.executeScalar(sqlCeCommand, 0));
				label_recs.Text = records.ToString();
				currentPage = 0;
			}
			sqlCeCommand.CommandText = s2;
			try
			{
				// The table named t1 is added first so Fill loads into it and Tables[0] is that
				// table.
				dataSet.Tables.Add("t1");
				sqlCeDataAdapter.Fill(dataSet, currentPage * rpp, rpp, "t1");
				dataGrid1.DataSource = dataSet.Tables[0];
			}
			catch (Exception ex)
			{
				Master.ShowMessage(ex.Message);
			}
			buttonPrev.Enabled = true;
			buttonNext.Enabled = true;
			buttonSet.Enabled = true;
		}

		private void enable_buttons(int fx)
		{
			// Bit 1 shows Add, bit 2 Edit, bit 4 Drop; 7 shows all three and 0 hides them.
			buttonAdd.Visible = ((fx & 1) != 0);
			buttonEdit.Visible = ((fx & 2) != 0);
			buttonDrop.Visible = ((fx & 4) != 0);
		}

		private void buttonOpen_Click(object sender, EventArgs e)
		{
			queryNo = listBox1.SelectedIndex;
			// No list selection gives a beep and leaves the view unchanged.
			if (queryNo < 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			enable_buttons(0);
			// records is reset before currentPage so the label is rebuilt at 0 and fill_datagrid
			// counts the new set again.
			records = 0;
			label_recs.Text = records.ToString();
			currentPage = 0;
			tabControl1.SelectedIndex = 1;
			groupBox1.Hide();
			fill_datagrid();
		}

		private void read_allowedTo()
		{
			Master.connect();
			SqlCeCommand sqlCeCommand = Master.createCommand();
			if (sqlCeCommand == null)
			{
				return;
			}
			// Reads only the two permission names for the reseller in Master.syncUsr.
			sqlCeCommand.CommandText = "SELECT PNAME, PVALUE FROM reselpref WHERE RESELID=@reselId AND PNAME IN ('CE_MAI_RESELLER', 'CE_MAI_FILES')";
			sqlCeCommand.Parameters.AddWithValue("@reselId", Master.syncUsr);
			try
			{
				var reader = sqlCeCommand.ExecuteReader();
				while (reader.Read())
				{
					int pvalue;
					try
					{
						pvalue = Convert.ToInt32(reader["PVALUE"]);
					}
					catch
					{
						// A PVALUE that does not convert to a number counts as 0, which means
						// false.
						pvalue = 0;
					}
					string pname = reader["PNAME"].ToString();
					if (pname != null)
					{
						// CE_MAI_RESELLER is stored and the loop moves to the next row;
						// CE_MAI_FILES breaks out to the assignment below; any other name is
						// skipped.
						switch (pname)
						{
							case "CE_MAI_RESELLER":
							ceMaiReseller = Convert.ToBoolean(pvalue);
							continue;
							case "CE_MAI_FILES":
							break;
							default:
							continue;
						}
						ceMaiFiles = Convert.ToBoolean(pvalue);
					}
				}
				reader.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Master.title);
			}
		}

		private void fill_datagrid()
		{
			// Unbinds the old table before the new fill.
			if (dataGrid1.DataSource != null)
			{
				dataGrid1.DataSource = null;
				dataGrid1.Refresh();
				GC.Collect();
			}
			Master.connect();
			// Cases follow the list box order. Cases 6 to 10 do not call enable_buttons, so the
			// edit buttons stay hidden from buttonOpen_Click. The reseller list depends on
			// ceMaiReseller and the other editable sets depend on ceMaiFiles.
			switch (queryNo)
			{
				case 0:
					{
						fill_from_query("SELECT COUNT(*) FROM reseller",
							"SELECT RESELID, RE_NAME FROM reseller");
						enable_buttons(ceMaiReseller ? 7 : 0);
						break;
					}
				case 1:
					{
						fill_from_table("ishop_mbr");
						enable_buttons(ceMaiFiles ? 7 : 0);
						break;
					}
				case 2:
					{
						fill_from_table("ishop_ctg");
						enable_buttons(ceMaiFiles ? 7 : 0);
						break;
					}
				case 3:
					{
						fill_from_table("ishop_item");
						enable_buttons(ceMaiFiles ? 7 : 0);
						break;
					}
				case 4:
					{
						fill_from_query("SELECT COUNT(*) FROM ishop_subitem",
							"SELECT T2.NAME, T1.* FROM ishop_subitem T1 LEFT JOIN ishop_item T2 ON (T2.CODE=T1.CODE) ORDER BY T1.CODE");
						enable_buttons(ceMaiFiles ? 7 : 0);
						break;
					}
				case 5:
					{
						fill_from_query("SELECT COUNT(*) FROM ishop_xtra",
							"SELECT T1.CODE, T1.SUBCODE, T2.NAME, T1.XTYPE, T1.XTRCODE, T1.XTRSUBCODE, T3.NAME, T1.PRICE2\r\nFROM ishop_xtra T1\r\nLEFT JOIN ishop_item T2 ON (T2.CODE=T1.CODE)\r\nLEFT JOIN ishop_item T3 ON (T3.CODE=T1.XTRCODE)\r\nORDER BY T1.CODE, T1.SUBCODE");
						enable_buttons(ceMaiFiles ? 7 : 0);
						break;
					}
				case 6:
					{
						fill_from_table("ishop_priseason");
						break;
					}
				case 7:
					{
						fill_from_table("reselpref");
						break;
					}
				case 8:
					{
						fill_from_table("menurep");
						break;
					}
				case 9:
					{
						fill_from_table("agent_main");
						break;
					}
				case 10:
					fill_pending();
					break;
			}
		}

		private void go_prev_page(object sender, EventArgs e)
		{
			groupBox1.Show();
			// The previous page is loaded only when the current one is past the first.
			if (currentPage > 0)
			{
				currentPage--;
				fill_datagrid();
			}
		}

		private void go_next_page(object sender, EventArgs e)
		{
			groupBox1.Show();
			// Same ceiling as in the currentPage setter; with no records pages is 0, the test fails
			// and the page never moves.
			int pages = records / rpp;
			if (records % rpp > 0)
			{
				pages++;
			}
			if (currentPage < pages - 1)
			{
				currentPage++;
				fill_datagrid();
			}
		}

		private void buttonX_Click(object sender, EventArgs e)
		{
			groupBox1.Hide();
		}

		private void buttonSet_Click(object sender, EventArgs e)
		{
			try
			{
				// Text below 10, such as "5", becomes 10, and text that doesn't parse becomes 100.
				// The page goes back to 0, but records is kept, so no new count runs.
				rpp = Convert.ToInt32(textBoxRpp.Text);
				if (rpp < 10)
				{
					rpp = 10;
				}
			}
			catch
			{
				rpp = 100;
			}
			textBoxRpp.Text = rpp.ToString();
			currentPage = 0;
			fill_datagrid();
		}

		private void menuClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void FormFileInfo_Load(object sender, EventArgs e)
		{
			// On a pocket device the form keeps its own placement; otherwise it fills the screen's
			// working area and the tab control starts below the menu.
			if (Master.isPocket)
			{
				tabControl1.Top = 0;
			}
			else
			{
				base.Left = 0;
				base.Top = 0;
				base.Width = Screen.PrimaryScreen.WorkingArea.Width;
				base.Height = Screen.PrimaryScreen.WorkingArea.Height;
				tabControl1.Top = SystemInformation.MenuHeight;
			}
			tabControl1.Width = ClientSize.Width;
			tabControl1.Height = ClientSize.Height - tabControl1.Top;
			dataGrid1.Width = tabPage2.ClientSize.Width;
			dataGrid1.Height = tabPage2.ClientSize.Height - dataGrid1.Top;
			enable_buttons(0);
			// Permissions are read here in Load, so later changes to reselpref do not affect this
			// open form.
			read_allowedTo();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			fie.queryNo = queryNo;
			fie.todo = 1;
			fie.ShowDialog();
			GC.Collect();
			ask_for_update();
		}

		private void buttonEdit_Click(object sender, EventArgs e)
		{
			call_update(2);
		}

		private void buttonDrop_Click(object sender, EventArgs e)
		{
			call_update(3);
		}

		private void call_update(int xtodo)
		{
			object dataSource = dataGrid1.DataSource;
			if (dataSource == null)
			{
				SystemSounds.Beep.Play();
				return;
			}
			// The cast holds because every fill method binds a DataTable.
			DataTable dataTable = (DataTable)dataSource;
			if (dataTable.Rows.Count == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}
			int currentRowIndex = dataGrid1.CurrentRowIndex;
			// A current row index below zero means no row is selected.
			if (currentRowIndex < 0)
			{
				MessageBox.Show("You need select a row first!", Master.title);
				return;
			}
			fie.queryNo = queryNo;
			fie.todo = xtodo;
			fie.row = dataTable.Rows[currentRowIndex];
			fie.ShowDialog();
			GC.Collect();
			ask_for_update();
		}

		private void ask_for_update()
		{
			DialogResult dialogResult = MessageBox.Show("Resync file?", Master.title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			if (dialogResult == DialogResult.Yes)
			{
				// For the pending-file list a resync only re-lists the folder.
				if (queryNo == 10)
				{
					fill_pending();
				}
				else
				{
					FormSync formSync = new FormSync();
					// Ticks the FormSync checkbox for the open set; the numbers do not follow the
					// list order, for example case 6 ticks checkBox12.
					switch (queryNo)
					{
						case 0:
							formSync.checkBox1.Checked = true;
							break;
						case 1:
							formSync.checkBox2.Checked = true;
							break;
						case 2:
							formSync.checkBox3.Checked = true;
							break;
						case 3:
							formSync.checkBox4.Checked = true;
							break;
						case 4:
							formSync.checkBox6.Checked = true;
							break;
						case 5:
							formSync.checkBox7.Checked = true;
							break;
						case 6:
							formSync.checkBox12.Checked = true;
							break;
						case 7:
							formSync.checkBox9.Checked = true;
							break;
						case 8:
							formSync.checkBox10.Checked = true;
							break;
						case 9:
							formSync.checkBox11.Checked = true;
							break;
					}
					formSync.Show();
					// The sync runs by calling the form's handler directly; the form is disposed
					// right after it returns.
					formSync.buttonSync_Click(null, null);
					formSync.Dispose();
				}
				GC.Collect();
				// After a sync the total is counted again and the page goes back to the first one.
				records = 0;
				currentPage = 0;
				fill_datagrid();
			}
		}

		private void FormFileInfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			fie.Dispose();
		}

		private void buttonSync_Click(object sender, EventArgs e)
		{
			ask_for_update();
		}

		private void FormFileInfo_Activated(object sender, EventArgs e)
		{
			// Registers this form as Master.currentForm each time it gains focus.
			Master.currentForm = this;
		}
	}
}
