/*
 * Drives the main window through its private handlers, by name. A handler runs either inside a
 * Ui.Run on the test thread or on a separate STA program thread that StartProgram creates. The
 * separate thread is used when a test needs the background sender or a real close of the window.
 * Every test first calls Env.Fresh or Env.Synced, then checks the dialogs recorded in Ui.Shown,
 * the static settings in Master, the ini file and the device and server tables. Master and
 * iAsyncProc hold static state, so each assertion depends on that first call and on the values the
 * test sets before acting.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.bratanix;
using OpenNETCF.Windows.Forms;
using Xunit;

namespace OrderPlusCe.Tests
{
    /// <summary>The main window (Form1): start, menus, exit, and ΕΝΑΡΞΗ up to the licence check.</summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Dialog texts compared exactly with Ui.Shown; SyncNeeded also ends the empty-sellers
        /// message in the ΕΝΑΡΞΗ test, joined after a CRLF.
        /// </summary>
        const string SyncNeeded = "Χρειάζεται συγχρονισμός!";
        const string Licence = "Χρειάζεται ανανέωση της άδειάς σας!";

        /// <summary>
        /// Reads a public or private instance field by reflection. A wrong name makes GetField
        /// return null, so the call throws; a wrong T throws InvalidCastException.
        /// </summary>
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Polls done every 20 ms for at most 30 seconds, pumping the calling thread's message
        /// queue in between. On a timeout the assertion message lists the dialogs shown so far.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            // DoEvents lets windows owned by the waiting thread keep processing messages, so a
            // condition set by a handler on that same thread can become true.
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(done(), "timed out; dialogs: " + string.Join(" | ", Ui.Shown));
        }

        /// <summary>
        /// Only visible forms of type T count, so a hidden but undisposed dialog reads as closed.
        /// </summary>
        static bool FormOpen<T>()
        {
            foreach (Form g in Application.OpenForms) if (g is T && g.Visible) return true;
            return false;
        }

        /// <summary>
        /// The sender counts as running only if the "bgcom" thread exists, is alive and
        /// iAsyncProc.stopped is still false. It serves both as a wait condition and as an
        /// assertion.
        /// </summary>
        static bool SenderRunning(Form1 f)
        {
            var t = Field<Thread>(f, "bgcom");
            return t != null && t.IsAlive && !iAsyncProc.stopped;
        }

        /// <summary>Runs the program as Form1.Main does, on its own UI thread, until its window is
        /// loaded and active and the background sender runs; its start alert is closed.</summary>
        static Form1 StartProgram(out Thread program)
        {
            // Assigned on the program thread and read by Pump on the caller's thread, which stays
            // false until the constructor has returned.
            Form1 f = null;
            Thread t = new Thread(() =>
            {
                // Exceptions on the program thread are swallowed, so a failure there shows up only
                // as a Pump timeout or a failed join.
                try { f = new Form1(); Application2.Run(f); }
                catch (Exception) { }
            });
            // Windows Forms needs a single-threaded apartment for the thread that runs the message
            // loop.
            t.SetApartmentState(ApartmentState.STA);
            // Waits until the window exists, has a handle and the background sender is running
            // before the test goes on.
            Ui.Run(() => { t.Start(); Pump(() => f != null && f.IsHandleCreated && SenderRunning(f)); });
            // xvfb has no window manager to activate the window as the device shell does
            f.Invoke((MethodInvoker)(() => Ui.Invoke(f, "Form1_Activated")));
            // The thread is handed back so tests can Join it after closing the window, proving
            // that the message loop ended.
            program = t;
            return f;
        }

        /// <summary>
        /// BeginInvoke queues the handler on the program thread and returns at once. A handler that
        /// closes the window or opens a modal dialog therefore doesn't block the test, unlike
        /// f.Invoke, which waits.
        /// </summary>
        static void OnProgram(Form1 f, string handler) =>
            f.BeginInvoke((MethodInvoker)(() => Ui.Invoke(f, handler)));

        /// <summary>
        /// Answers a dialog by setting its DialogResult to Yes directly; used for the "Resync
        /// file?" question.
        /// </summary>
        static readonly Action<Form> MessageBoxYes = f => f.DialogResult = DialogResult.Yes;

        [Fact]
        public void Start_reads_the_ini_creates_the_database_alerts_and_runs_the_sender()
        {
            string dir = Env.Fresh();
            // Mixes valid keys with a non-numeric INITROT, a non-boolean RECOVROT, a value
            // containing '=' and a line without '=', to show the start survives them.
            File.WriteAllLines(Master.IniFile, new[] {
                "HOSTIP=127.0.0.1:8080", "SYNCUSR=7", "SYNCPWD=s3", "INITROT=x", "RECOVROT=x",
                "LVTABLES=1,2", "A=B=C", "junk" });
            // Preset opposite to the expected results, so the assertions prove the ini read
            // overwrote them: "x" leaves initialRotation 0 and recoverRotation true.
            Master.initialRotation = 3;
            Master.recoverRotation = false;

            Form1 f = StartProgram(out Thread program);

            // On a fresh device the only start dialog is the sync-needed alert.
            Assert.Equal(new[] { SyncNeeded }, Ui.Shown);
            Assert.Equal(("127.0.0.1:8080", "7", "s3", "1,2"), (Master.hostIP, Master.syncUsr, Master.syncPwd, Master.lvtables));
            Assert.Equal(0, Master.initialRotation);
            Assert.True(Master.recoverRotation);
            Assert.True(File.Exists(dir + "fendalia.sdf"));
            // The created database must hold 14 tables and 6 indexes whose names contain "idx".
            Assert.Equal(14, (int)Env.DeviceSql("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES"));
            Assert.Equal(6, (int)Env.DeviceSql("SELECT COUNT(*) FROM sqlite_master WHERE type='index' AND name LIKE '%idx%'"));
            Assert.True(SenderRunning(f));

            // Close runs on the program thread. The join then proves the loop ended, and
            // iAsyncProc.stopped proves the sender was stopped on the way out.
            f.Invoke((MethodInvoker)f.Close);
            Assert.True(program.Join(20000));
            Assert.True(iAsyncProc.stopped);
        }

        [Fact]
        public void Preferences_OK_saves_and_applies_the_settings_and_Cancel_changes_nothing()
        {
            Env.Fresh();
            File.WriteAllLines(Master.IniFile, new[] { "HOSTIP=1.1.1.1", "SYNCUSR=1", "SYNCPWD=1", "LVTABLES=3" });
            Master.initialRotation = 0; Master.recoverRotation = true; Master.localOrdersOnly = false;
            Form1 f = null;
            // First run: a non-numeric rotation makes OK show an error instead of saving; Cancel
            // then closes. Ui.Shown records the form name before the message.
            Ui.Run(() => { f = new Form1(); Ui.Invoke(f, "menuItem4_Click"); },
                (Ui.On<FormSetup>(s =>
                {
                    s.textBoxHost.Text = "9.9.9.9";
                    s.textBoxRot.Text = "x";
                    s.buttonOK_Click(null, null);
                    s.buttonCancel_Click(null, null);
                })));
            // After Cancel neither Master.hostIP nor the four-line ini has changed.
            Assert.Equal(new[] { "FormSetup", "Initial rotation must be a number!" }, Ui.Shown);
            Assert.Equal("1.1.1.1", Master.hostIP);
            Assert.Equal(4, File.ReadAllLines(Master.IniFile).Length);

            Ui.Run(() => Ui.Invoke(f, "menuItem4_Click"),
                Ui.On<FormSetup>(s =>
                {
                    Assert.Equal("1.1.1.1", s.textBoxHost.Text);
                    s.textBoxHost.Text = " 127.0.0.1:81 ";
                    s.textBoxPwd.Text = "2";
                    s.textBoxRot.Text = "1";
                    s.checkBoxRecov.Checked = false;
                    s.checkBoxLocal.Checked = true;
                    Ui.Click("buttonOK")(s);
                }));
            Assert.Equal(("127.0.0.1:81", "1", "2", 1, false, true),
                (Master.hostIP, Master.syncUsr, Master.syncPwd, Master.initialRotation, Master.recoverRotation, Master.localOrdersOnly));
            // The saved ini holds one KEY=value line per setting, in key order. The untouched
            // SYNCUSR keeps 1, and booleans are written as 1 or 0.
            Assert.Equal(new[] { "HOSTIP=127.0.0.1:81", "INITROT=1", "LOCALORDONLY=1", "LVTABLES=3", "RECOVROT=0", "SYNCPWD=2", "SYNCUSR=1" },
                File.ReadAllLines(Master.IniFile));

            // the saved file reads back as it was saved
            Master.hostIP = ""; Master.syncPwd = ""; Master.initialRotation = 0; Master.recoverRotation = true; Master.localOrdersOnly = false;
            // Constructing a Form1 reloads the ini, so the statics cleared just above return to
            // the saved values.
            Ui.Run(() => new Form1().Dispose());
            Assert.Equal(("127.0.0.1:81", "2", 1, false, true),
                (Master.hostIP, Master.syncPwd, Master.initialRotation, Master.recoverRotation, Master.localOrdersOnly));
        }

        [Fact]
        public void Sync_replaces_the_local_master_tables_and_a_refused_download_keeps_the_rows()
        {
            // The local tables are made to differ from the server: reseller 12 removed, 99 added,
            // ishop_item emptied. The full sync (menuItem5) must restore exactly resellers 1, 11
            // and 12 and the 16 items.
            Env.Synced();
            Env.DeviceSql("DELETE FROM reseller WHERE RESELID=12");
            Env.DeviceSql("INSERT INTO reseller (RESELID, PASSWD) VALUES (99, '9')");
            Env.DeviceSql("DELETE FROM ishop_item");
            Form1 f = null;
            Ui.Run(() => { f = new Form1(); Ui.Invoke(f, "menuItem5_Click"); });
            Assert.Empty(Ui.Shown);
            Assert.Equal(3, (int)Env.DeviceSql("SELECT COUNT(*) FROM reseller WHERE RESELID IN (1, 11, 12)"));
            Assert.Equal(3, (int)Env.DeviceSql("SELECT COUNT(*) FROM reseller"));
            Assert.Equal(16, (int)Env.DeviceSql("SELECT COUNT(*) FROM ishop_item"));

            // Sync single(s): only the ticked table is replaced
            Env.DeviceSql("INSERT INTO reseller (RESELID, PASSWD) VALUES (99, '9')");
            Env.DeviceSql("DELETE FROM ishop_ctg");
            // Only checkBox1 is ticked. Reseller is reloaded (99 gone, count back to 3), while the
            // emptied ishop_ctg stays empty.
            Ui.Run(() => Ui.Invoke(f, "menuItem13_Click"),
                Ui.On<FormSync>(s => { s.checkBox1.Checked = true; Ui.Click("buttonSync")(s); Ui.Click("buttonClose")(s); }));
            Assert.Equal(new[] { "FormSync" }, Ui.Shown);
            Assert.Equal(3, (int)Env.DeviceSql("SELECT COUNT(*) FROM reseller"));
            Assert.Equal(0, (int)Env.DeviceSql("SELECT COUNT(*) FROM ishop_ctg"));

            // a wrong sync password is refused, shown, and the local rows stay
            Master.syncPwd = "wrong";
            Env.DeviceSql("INSERT INTO reseller (RESELID, PASSWD) VALUES (99, '9')");
            Ui.Run(() => Ui.Invoke(f, "menuItem13_Click"),
                (Ui.On<FormSync>(s => { s.checkBox1.Checked = true; s.checkBox3.Checked = true; Ui.Click("buttonSync")(s); s.Close(); })));
            Assert.Equal(2, Ui.Shown.Count);
            Assert.Contains("reseller: Σφάλμα HTTP 403 Wrong RESELID or REPASS", Ui.Shown[1]);
            Assert.Contains("ishop_ctg: ", Ui.Shown[1]);
            Assert.Equal(4, (int)Env.DeviceSql("SELECT COUNT(*) FROM reseller"));
        }

        [Fact]
        public void Drop_database_asks_and_deletes_the_database_file()
        {
            Env.Fresh();
            // Creates the database and connects, so there is a file for the drop to delete.
            Ui.Run(() => Form1.checkForDatabase(false));
            Master.connect();
            Form1 f = null;
            // Without an answer the question isn't confirmed, so the file stays; the second run
            // answers Yes.
            Ui.Run(() => { f = new Form1(); Ui.Invoke(f, "menuItem12_Click"); });
            Assert.Equal(new[] { "Θέλετε πράγματι να διαγράψετε την βάση;" }, Ui.Shown);
            Assert.True(File.Exists(Master.dbFile));
            Ui.Run(() => Ui.Invoke(f, "menuItem12_Click"), Ui.Yes);
            Assert.False(File.Exists(Master.dbFile));
            Assert.False(Master.connected);
        }

        [Fact]
        public void Database_files_pages_each_table_and_resyncs_it_with_edit_buttons_by_permission()
        {
            string dir = Env.Synced();
            // Sets CE_MAI_FILES for reseller 1 before the window opens; table 3 then shows the
            // add, edit and drop buttons.
            Env.DeviceSql("INSERT INTO reselpref (RESELID, PNAME, PVALUE, LASTUPDATE) VALUES (1, 'CE_MAI_FILES', '1', '2024-01-01')");
            // A queued request file in sendto gives list entry 10 a row to show.
            Directory.CreateDirectory(dir + "sendto");
            File.WriteAllText(dir + "sendto/0001.xml", "<x/>");
            (int, int, object) edited = default;
            Form1 f = null;
            Ui.Run(() => { f = new Form1(); Ui.Invoke(f, "menuView_Click"); }, (Ui.On<FormFileInfo>(fi =>
            {
                var grid = Field<DataGrid>(fi, "dataGrid1");
                Func<int> rows = () => ((DataTable)grid.DataSource).Rows.Count;
                Func<string> page = () => Field<Label>(fi, "label_pgno").Text;
                Action<int> open = i => { Field<ListBox>(fi, "listBox1").SelectedIndex = i; Ui.Invoke(fi, "buttonOpen_Click"); };
                Func<string, bool> shown = b => Field<Button2>(fi, b).Visible;

                open(3);
                // Table 3 holds 16 rows: a single page and a record count of "16".
                Assert.Equal((16, "1/1", "16"), (rows(), page(), Field<Label>(fi, "label_recs").Text));
                Assert.True(shown("buttonAdd") && shown("buttonEdit") && shown("buttonDrop"));
                // Asking for 5 rows per page is raised to 10. With 16 rows that gives pages of 10
                // and 6, shown as "1/2".
                Field<TextBox>(fi, "textBoxRpp").Text = "5";
                Ui.Invoke(fi, "buttonSet_Click");
                Assert.Equal(("10", 10, "1/2"), (Field<TextBox>(fi, "textBoxRpp").Text, rows(), page()));
                Ui.Invoke(fi, "go_next_page");
                Assert.Equal((6, "2/2"), (rows(), page()));
                // Next on the last page leaves the page and its 6 rows unchanged.
                Ui.Invoke(fi, "go_next_page");
                Assert.Equal((6, "2/2"), (rows(), page()));
                Ui.Invoke(fi, "go_prev_page");
                Assert.Equal((10, "1/2"), (rows(), page()));

                // Edit opens the server page (FormIE) on the chosen row; no resync after it
                Ui.Invoke(fi, "buttonEdit_Click");
                // Edit passes query 3, action 2 and the first visible row to FormIE.
                Assert.Equal((3, 2, ((DataTable)grid.DataSource).Rows[0]["CODE"]), edited);

                // resync: the table is downloaded again and the first page shown
                Env.DeviceSql("DELETE FROM ishop_item WHERE CODE LIKE 'X_%'");
                Ui.Invoke(fi, "buttonSync_Click");
                Assert.Equal(16, (int)Env.DeviceSql("SELECT COUNT(*) FROM ishop_item"));
                Assert.Equal((10, "1/2"), (rows(), page()));

                // Entry 0 has 3 rows and no edit buttons, and entry 7 has no add button: the
                // buttons follow the chosen table.
                open(0);
                Assert.Equal(3, rows());
                Assert.False(shown("buttonAdd") || shown("buttonEdit") || shown("buttonDrop"));
                open(7);
                Assert.False(shown("buttonAdd"));
                open(10);
                Assert.Equal("0001.xml", ((DataTable)grid.DataSource).Rows[0][0]);
                fi.Close();
            })), Ui.On<FormIE>(ie => { edited = (ie.queryNo, ie.todo, ie.row["CODE"]); ie.Close(); }), g => g.Close(), MessageBoxYes);
            Assert.Equal(new[] { "FormFileInfo", "FormIE", "Resync file?", "Resync file?" }, Ui.Shown);
        }

        [Fact]
        public void Rotate_toggles_between_the_two_landscape_modes_and_exit_restores_when_RECOVROT()
        {
            Env.Fresh();
            var scr = new ScreenMode();
            // Starts in mode 0, so the window has no reason to turn the screen at start.
            scr.ChangeMode(0);
            Form1 f = StartProgram(out Thread program);
            Assert.Equal(0, scr.QueryMode());   // the xvfb screen is landscape: no turn at start
            // From 90, the first toggle gives QueryMode 4 and the second gives 1.
            scr.ChangeMode(90);
            f.Invoke((MethodInvoker)(() => Ui.Invoke(f, "menuItem8_Click")));
            Assert.Equal(4, scr.QueryMode());
            f.Invoke((MethodInvoker)(() => Ui.Invoke(f, "menuItem8_Click")));
            Assert.Equal(1, scr.QueryMode());
            // With recoverRotation true, closing puts the screen back to 0.
            Master.recoverRotation = true;
            f.Invoke((MethodInvoker)f.Close);
            Assert.True(program.Join(20000));
            Assert.Equal(0, scr.QueryMode());

            // RECOVROT=0 is read at start, so after the close the mode set to 270 remains
            // (QueryMode 4).
            File.WriteAllText(Master.IniFile, "RECOVROT=0\r\n");
            f = StartProgram(out program);
            scr.ChangeMode(270);
            f.Invoke((MethodInvoker)f.Close);
            Assert.True(program.Join(20000));
            Assert.Equal(4, scr.QueryMode());
            // Restores mode 0 for the tests that follow.
            scr.ChangeMode(0);
        }

        [Fact]
        public void About_shows_the_version_and_License_is_refused()
        {
            Env.Fresh();
            Ui.Run(() =>
            {
                var f = new Form1();
                Ui.Invoke(f, "menuItem10_Click");
                Ui.Invoke(f, "menuItem11_Click");
            });
            // About shows the version; License shows that the licence isn't valid.
            Assert.Equal(new[] { "Version 1.1.0.0", "OrderPlusCe 1.1: η άδεια δεν ισχύει." }, Ui.Shown);
        }

        [Fact]
        public void Exit_stops_the_sender_first_and_ΕΞΟΔΟΣ_asks_before()
        {
            Env.Synced();
            Form1 f = StartProgram(out Thread program);
            // menuItem2 exits without a question: the thread ends, the sender is stopped and the
            // window is disposed.
            OnProgram(f, "menuItem2_Click");
            Assert.True(program.Join(20000));
            Assert.True(iAsyncProc.stopped);
            Assert.True(f.IsDisposed);

            f = StartProgram(out program);
            // The first ΕΞΟΔΟΣ question is closed without Yes, so the program and sender keep
            // running; the second is answered Yes and the thread ends.
            Ui.Run(() =>
            {
                OnProgram(f, "Button23_Click");
                // Waits until the question has been recorded and its FormMsg has gone before
                // checking that the program is still alive.
                Pump(() => Ui.Shown.Count == 1 && !FormOpen<FormMsg>());
                Assert.False(program.Join(1000));
                Assert.True(SenderRunning(f));
                OnProgram(f, "Button23_Click");
                Pump(() => !program.IsAlive);
            }, g => g.Close(), Ui.Yes);
            Assert.Equal(2, Ui.Shown.Count);
            Assert.Equal("Θέλετε πράγματι να κλείσει η εφαρμογή;", Ui.Shown[1]);
            Assert.True(iAsyncProc.stopped);
        }

        [Fact]
        public void Exit_while_a_queued_request_is_being_posted_waits_for_the_sender_and_ends()
        {
            string dir = Env.Fresh();
            // Port 0 lets the system pick a free loopback port.
            var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            server.Start();
            int port = ((System.Net.IPEndPoint)server.LocalEndpoint).Port;
            // Queues a request for the listener before the program starts, so the sender begins
            // posting it right away.
            new iAsyncSend(AToDo.ExecuteOrder, "http://127.0.0.1:" + port + "/ishop/restau_x2.php",
                new System.Collections.Specialized.NameValueCollection { { "TODO", "1" } });
            Form1 f = StartProgram(out Thread program);
            var posting = server.AcceptSocketAsync();   // the sender is posting the request
            Assert.True(posting.Wait(20000));
            // BeginInvoke so the close starts on the program thread while the test goes on to
            // break the connection.
            f.BeginInvoke((MethodInvoker)f.Close);
            // Gives the close time to begin while the post is still pending.
            Thread.Sleep(500);
            posting.Result.Close();                     // the post fails while the window closes
            server.Stop();
            Assert.True(program.Join(20000));
            Assert.True(iAsyncProc.stopped);
            // The request that failed to post stays in sendto, under the name shown here.
            Assert.True(File.Exists(dir + "sendto/0000000001.xml"));
        }

        [Fact]
        public void ΕΝΑΡΞΗ_checks_the_local_data_then_stops_at_the_licence()
        {
            Env.Fresh();
            // An empty but created database: ΕΝΑΡΞΗ reports the empty sellers file, then the
            // sync-needed line.
            Ui.Run(() => Form1.checkForDatabase(false));
            Form1 f = null;
            Ui.Run(() => { f = new Form1(); Ui.Invoke(f, "Button21_Click"); });
            Assert.Equal(new[] { "Αρχείο [Πωλητές] άδειο.\r\n" + SyncNeeded }, Ui.Shown);

            Env.Synced();
            // With synced data but agent_main dropped, only the sync-needed alert is shown.
            Env.DeviceSql("DROP TABLE agent_main");
            Ui.Run(() => Ui.Invoke(f, "Button21_Click"));
            Assert.Equal(new[] { SyncNeeded }, Ui.Shown);

            Env.Synced();
            // With all data present the check goes on and stops at the licence.
            Ui.Run(() => Ui.Invoke(f, "Button21_Click"));
            Assert.Equal(new[] { Licence }, Ui.Shown);

            // Button22 stops at the same licence message and doesn't switch on training mode.
            Ui.Run(() => Ui.Invoke(f, "Button22_Click"));
            Assert.Equal(new[] { Licence }, Ui.Shown);
            Assert.False(Master.training);
        }
    }
}
