/*
 * Drives the waiter login, the open-orders list and server sync by running the program's forms
 * against a device database and a server database, checking what is shown and what ends up stored.
 * Helpers seed rows directly (ServerOrder on the server, LocalOrder on the device), read device
 * rows back as '|'-joined strings through SqlCeDataAdapter, and flatten ListView contents the same
 * way so assertions compare plain strings. Start and Tables replay a dialog flow inside Ui.Run,
 * where each answer takes the next form to open, so the answers must be listed in the order the
 * dialogs appear. Every test first calls Env.Synced(), and Master's static fields carry login
 * state from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using com.bratanix;
using Xunit;

namespace OrderPlusCe.Tests
{
    /// <summary>Jobs 9 (waiter login to the order screen), 24 (open orders, FormTables) and 25 (server sync).</summary>
    public class LoginAndOrdersTests
    {
        /// <summary>
        /// Packs one order line for ServerOrder or LocalOrder, so a call reads L("COF", 1, 2.75, 0)
        /// instead of a new object[] expression.
        /// </summary>
        static object[] L(params object[] cells) => cells;

        /// <summary>An open order of another device on the server: lines are (code, quantity, price, printed).</summary>
        static int ServerOrder(string table, int seller, params object[][] lines)
        {
            // The insert and SELECT last_insert_rowid() go in one call so the new ORDERID comes
            // back as the scalar; @p0, @p1 and @p2 take table, time and seller in argument order,
            // while AGENTID 1 and LOCALID 999 are fixed.
            int oid = Convert.ToInt32(Env.ServerSql(@"INSERT INTO order_main (AGENTID, MBR_LOGIN, LOGTIME, RE_RESELID, LOCALID)
VALUES (1, @p0, @p1, @p2, 999); SELECT last_insert_rowid();", table, DateTime.Now, seller));
            // ORDLINE counts from 1 in argument order, and each line's four cells fill ICODE,
            // QUANTITY, GTPRICE and PRINTED.
            for (int i = 0; i < lines.Length; i++)
                Env.ServerSql(@"INSERT INTO order_line (ORDERID, ORDLINE, ICODE, QUANTITY, GTPRICE, PRINTED, LOGTIME)
VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", oid, i + 1, lines[i][0], lines[i][1], lines[i][2], lines[i][3], DateTime.Now);
            return oid;
        }

        /// <summary>A local order as FormSales and execute_order leave it: lines are (line, subid, code, quantity, price, statex).</summary>
        static int LocalOrder(int localid, int orderid, string table, params object[][] lines)
        {
            // RESELID is fixed at 11, the id the login steps use, whatever table is given.
            Env.DeviceSql("INSERT INTO order_main_ex (LOCALID, ORDERID, MBR_LOGIN, RESELID, LOGTIME) VALUES (@p0, @p1, @p2, 11, @p3)",
                localid, orderid, table, DateTime.Now);
            // ISUBCODE is always empty; a row with SUBID above 0 shares the ORDLINE of the main
            // line it belongs to, as X_MILK does under COF.
            foreach (object[] l in lines)
                Env.DeviceSql(@"INSERT INTO order_line_ex (LOCALID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, PRICE, STATEX)
VALUES (@p0, @p1, @p2, @p3, '', @p4, @p5, @p6)", localid, l[0], l[1], l[2], l[3], l[4], l[5]);
            // Returning localid unchanged lets a caller write Master.localid = LocalOrder(...).
            return localid;
        }

        /// <summary>The device's rows for sql, cells joined with '|'.</summary>
        static List<string> Rows(string sql)
        {
            // Connecting first binds the new command to the device database; Fill then goes
            // through the stub's Translate and Map, so COUNT results arrive as Int32.
            Master.connect();
            var cmd = Master.createCommand();
            cmd.CommandText = sql;
            var ds = new System.Data.DataSet();
            new System.Data.SqlServerCe.SqlCeDataAdapter(cmd).Fill(ds);
            var rows = new List<string>();
            // Invariant formatting keeps 4.4 as "4.4" on any locale, and a NULL cell converts to
            // an empty string, which is how "|" + other arises for a hidden LOCALID.
            foreach (System.Data.DataRow r in ds.Tables[0].Rows)
                rows.Add(string.Join("|", Array.ConvertAll(r.ItemArray, v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))));
            return rows;
        }

        /// <summary>
        /// The first sub-item is the item's own text, so a row reads like "Coffee|2|1|0".
        /// </summary>
        static List<string> Cells(ListView lv)
        {
            var all = new List<string>();
            foreach (ListViewItem it in lv.Items)
            {
                var cells = new List<string>();
                foreach (ListViewItem.ListViewSubItem c in it.SubItems) cells.Add(c.Text);
                all.Add(string.Join("|", cells));
            }
            return all;
        }

        /// <summary>The open orders list: its headers with widths, then its rows with the time as "t" and the icon.</summary>
        static List<string> Orders(Form f)
        {
            ListView lv = List(f);
            var rows = Cells(lv);
            // A time such as "|14:05 3/7/24" collapses to "|t" so rows don't depend on the clock,
            // and "@" plus ImageIndex records the state icon; a row with no image gives "@-1", as
            // the new-order row does.
            for (int i = 0; i < rows.Count; i++)
                rows[i] = Regex.Replace(rows[i], @"\|\d\d:\d\d \d+/\d+/\d\d", "|t") + "@" + lv.Items[i].ImageIndex;
            // The header row leads as "text:width" pairs, so a width change made on the form or
            // read from the ini file shows up in the assertions.
            var h = new List<string>();
            foreach (ColumnHeader c in lv.Columns) h.Add(c.Text + ":" + c.Width);
            rows.Insert(0, string.Join("|", h));
            return rows;
        }

        /// <summary>
        /// Searches nested controls too and takes the first match; with no such control the indexer
        /// throws.
        /// </summary>
        static ListView List(Form f) => (ListView)f.Controls.Find("listView1", true)[0];

        /// <summary>Selects a row of the form's list and calls the handler.</summary>
        static void Pick(Form f, int row, string handler)
        {
            // The handler reads the list's selection, so the row must be selected before it runs.
            List(f).Items[row].Selected = true;
            Ui.Invoke(f, handler);
        }

        /// <summary>Taps the order screen's data button showing text (category, item) through its handler.</summary>
        static void Tap(Form sales, string text)
        {
            // Data buttons are the siblings of Button21; only visible ones with an int Tag count,
            // and their text is compared with whitespace runs collapsed, so a label broken over
            // two lines still matches "Beer 500ml".
            foreach (Control c in sales.Controls.Find("Button21", true)[0].Parent.Controls)
                if (c is Button b && b.Visible && b.Tag is int && Regex.Replace(b.Text, @"\s+", " ") == text)
                {
                    Ui.Invoke(sales, "ButtonData_Click", b, EventArgs.Empty);
                    return;
                }
            throw new InvalidOperationException("no button " + text);
        }

        /// <summary>
        /// Builds an answer that fills the next FormKeypad with the inputs in order.
        /// </summary>
        static Action<Form> Keys(params string[] inputs) => Ui.On<FormKeypad>(k => Env.Enter(k, inputs));

        /// <summary>
        /// ΕΝΑΡΞΗ behind the licence check, as Form1.Button21_Click runs it: the keypad login
        /// (answered by the first answer), then one pass of its loop; the later dialogs take the other answers.
        /// </summary>
        static void Start(params Action<Form>[] answers) => Ui.Run(() =>
        {
            // Level 0 is the login stage; after OK the same keypad is switched to level 2 and
            // reused by the pass, and it is disposed only after the pass returns.
            var k = new FormKeypad();
            k.level = 0;
            k.input = "";
            k.ShowDialog();
            if (k.ok)
            {
                k.level = 2;
                Pass(new Form1(), k);
            }
            k.Dispose();
        }, answers);

        /// <summary>The loop body of Form1.Button21_Click after the keypad's OK.</summary>
        static void Pass(Form1 main, FormKeypad k)
        {
            // Localid 0 means no order is chosen yet: the discount is reset and the open orders
            // refreshed, and table_pending, a private method, is reached by reflection; if it is
            // true the login-filtered list is shown, and cancelling it ends the pass.
            if (Master.localid == 0)
            {
                Master.discount = 0.0;
                Master.refresh_order_list();
                if ((bool)typeof(Form1).GetMethod("table_pending", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null))
                {
                    k.ok = false;
                    k.ask_for_existing(true);
                    if (!k.ok) return;
                }
            }
            // A failed resync only shows a message and carries on; after a good one the pass stops
            // unless training, local-only mode or resellerAccepted lets it through.
            if (Master.localid > 0)
            {
                if (!Master.resync_order())
                    Master.ShowMessage("Δεν μπόρεσα να συγχρονίσω την παραγγελία!\nΙσως να λείπουν δεδομένα.");
                else if (!Master.training && !Master.localOrdersOnly && !main.resellerAccepted())
                    return;
            }
            // In hotel mode, bit 1 of needAskForRoom asks for the room on keypad level 5 with the
            // current room filled in; otherwise the price list is asked.
            if (Master.isFiloxenia)
            {
                if ((Master.needAskForRoom & 1) == 1)
                {
                    k.input = Master.room;
                    k.level = 5;
                    k.ShowDialog();
                    if (!k.ok) return;
                }
                else if (!k.get_pricelist()) return;
            }
            // The hotel master data is updated only when an order is chosen.
            if (Master.localid != 0 && Master.isFiloxenia) Master.update_filo_master(true);
            var sales = new FormSales();
            sales.ShowDialog();
            sales.Dispose();
        }

        // ---------------------------------------------------------------- job 9

        [Fact]
        public void Login_checks_password_and_table_and_reads_the_sellers_permissions()
        {
            // The first try uses a wrong password, so a single message appears and the keypad
            // stays at level 0, not OK.
            Env.Synced();
            FormKeypad k = null;
            Ui.Run(() => Env.Enter(k = new FormKeypad(), "11", "9999"));
            Assert.Equal(new[] { "Αποτυχία login!" }, Ui.Shown);
            Assert.Equal(0, k.level);
            Assert.False(k.ok);

            // These preferences are set before the good login so it reads them: asyncSend true,
            // ordSel 6, no delta rounding.
            Env.DeviceSql("UPDATE reselpref SET PVALUE='1' WHERE RESELID=11 AND PNAME='CE_ASYNCSEND'");
            Env.DeviceSql("UPDATE reselpref SET PVALUE='6' WHERE RESELID=11 AND PNAME='CE_ORDSEL'");
            Env.DeviceSql("UPDATE agent_main SET PVALUE='0' WHERE PNAME='DELTA_ROUNDUP'");
            Env.DeviceSql("DELETE FROM ishop_priseason");
            DateTime now = DateTime.Now;
            // Three seasons as day offsets from now: (-300, +300, 5), (-1, +1, 20) and (+1, +9,
            // 30); the last starts tomorrow, so two hold today and the expected delta is 20.
            foreach (var season in new[] { Tuple.Create(-300, 300, 5), Tuple.Create(-1, 1, 20), Tuple.Create(1, 9, 30) })
                Env.DeviceSql("INSERT INTO ishop_priseason (FROMDAY, TILLDAY, DELTA, LASTUPDATE) VALUES (@p0, @p1, @p2, @p3)",
                    now.AddDays(season.Item1), now.AddDays(season.Item2), season.Item3, now);
            // The password passes and the keypad moves to level 2, where table 8 is refused.
            Ui.Run(() => Env.Enter(k, "11", "1111", "8"));
            Assert.Equal(new[] { "Λάθος κωδικός τραπεζιού!" }, Ui.Shown);
            Assert.Equal(2, k.level);
            Assert.False(k.ok);
            Assert.Equal(11, Master.reselId);
            Assert.True(Master.asyncSend);
            Assert.Equal(6, Master.ordSel);
            Assert.False(Master.canChangePrice);
            Assert.True(Master.canSetTotDiscount);
            Assert.False(Master.isFiloxenia);
            Assert.Equal(0, Master.delta_roundup);
            Assert.Equal(20.0, Master.delta);                 // the latest season that holds today

            // The same keypad, still at level 2, now accepts table 7.
            Ui.Run(() => Env.Enter(k, "7"));
            Assert.True(k.ok);
            Assert.Equal("7", Master.login);
            Master.delta_roundup = 2;                         // as the seed's agent_main has it, for later tests
        }

        [Fact]
        public void Hotel_mode_asks_the_room_then_the_account_from_the_server_and_the_price_list()
        {
            Env.Synced();
            // Value method and the room request are switched on, and local order 51 on table 4 has
            // no server ORDERID yet.
            Env.DeviceSql("UPDATE agent_main SET PVALUE='1' WHERE PNAME='VALUECALCMETHOD'");
            Env.DeviceSql("UPDATE reselpref SET PVALUE='1' WHERE RESELID=11 AND PNAME='CE_REQUEST_ROOM'");
            LocalOrder(51, 0, "4", L(1, 0, "COF", 1, 2.75, 0));
            var seen = new List<string>();
            // The room keypad gets 102 then 101; the two plain closes answer the message for room
            // 102 and the empty account list, and the two FormAccount answers pick an account and
            // then the second price list.
            Start(Keys("11", "1111", "4"),
                Ui.On<FormTables>(f => { seen.AddRange(Orders(f)); Pick(f, 0, "ButtonOk_Click"); }),   // no new order row in hotel mode
                Ui.On<FormKeypad>(k => Env.Enter(k, "102", "101")),
                f => f.Close(),                                   // no account for room 102
                f => f.Close(),                                   // the account list stays empty: back
                Ui.On<FormAccount>(f => { seen.AddRange(Cells(List(f))); Pick(f, 0, "Button20_Click"); }),
                Ui.On<FormAccount>(f => { seen.AddRange(Cells(List(f))); Pick(f, 1, "Button20_Click"); }),
                Ui.On<FormSales>(f => f.Close()));
            Assert.True(Master.isFiloxenia);
            Assert.Equal(new[] { "FormKeypad", "FormTables", "FormKeypad", "Λάθος αριθμός δωματίου ή δεν υπάρχει ανοιχτός λογαριασμός!",
                "FormAccount", "FormAccount", "FormAccount", "FormSales" }, Ui.Shown);
            // The list rows are followed by the account row (name and board codes) and then the
            // two price-list rows.
            Assert.Equal(new[] { "Τραπέζι:120|Ωρα:90|Γραμμές:60|Ποσότητα:60|Αξία:60", "Table 4|t|1|1|2.75@0", "Papadopoulos Nikos|HB/BR/ME/-", "1|Standard", "2|Half board" }, seen);
            // The chosen room, account and price list number end up on the local order.
            Assert.Equal(new[] { "101|A101|2" }, Rows("SELECT FILOROOM, FILOACCOUNT, FILOPRLIST FROM order_main_ex WHERE LOCALID=51"));
        }

        [Fact]
        public void Training_takes_executes_issues_and_pays_an_order_without_the_server()
        {
            Env.Synced();
            // Seller 11 has an open server order on table 3, which training mode must not fetch.
            ServerOrder("3", 11, L("COF", 1, 2.75, 0));
            Master.training = true;
            var seen = new List<string>();
            Start(Keys("11", "1111", "3"), Ui.On<FormSales>(f =>
            {
                Tap(f, "DRINKS");
                Tap(f, "Beer 500ml");
                Ui.Invoke(f, "Button210_Click");              // execute
                Ui.Invoke(f, "Button212_Click");              // issue
                seen.AddRange(Rows("SELECT ORDLINE, ICODE, STATEX, PRICE FROM order_line_ex"));
                Ui.Invoke(f, "Button211_Click");              // pay
                f.Close();
            }), Ui.Click("Button2Ok"), Keys("10"));
            // no open orders list: the table's server order was not fetched
            Assert.Equal(new[] { "FormKeypad", "FormSales", "FormPay", "FormKeypad" }, Ui.Shown);
            // The single beer line was executed and issued before paying, so STATEX is 2 and PRICE
            // 4.4.
            Assert.Equal(new[] { "1|BEER|2|4.4" }, seen);
            Assert.Empty(Rows("SELECT LOCALID FROM order_main_ex"));
            // The server still holds only the seeded order and line, with no close time.
            Assert.Equal("1|1|0", Env.ServerSql("SELECT COUNT(*) || '|' || (SELECT COUNT(*) FROM order_line) || '|' || COUNT(CLOSETIME) FROM order_main"));
        }

        [Fact]
        public void Login_opens_the_tables_open_order_from_the_server_then_the_order_screen()
        {
            Env.Synced();
            // Both orders belong to seller 12 while the login is seller 11; only table 3's order
            // is listed, and the ownership question is answered Yes.
            int oid = ServerOrder("3", 12, L("COF", 2, 2.75, 0), L("BEER", 1, 4.4, 1));
            ServerOrder("5", 12, L("WAT", 1, 1.1, 0));
            var seen = new List<string>();
            Start(Keys("11", "1111", "3"),
                Ui.On<FormTables>(f => { seen.AddRange(Cells(List(f))); Pick(f, 0, "ButtonOk_Click"); }),
                Ui.Yes,
                Ui.On<FormSales>(f => { seen.AddRange(Cells(List(f))); f.Close(); }));
            Assert.Equal(new[] { "FormKeypad", "FormTables", "Η παραγγελία ανήκει στον πωλητή #12.\r\nΣυνέχεια;", "FormSales" }, Ui.Shown);
            // the table's order as refreshed (a placeholder line), a new order; then the order screen after the resync
            Assert.Matches(@"^Table 3\|\d\d:\d\d [\d/]+\|1\|0\|0\.00$", seen[0]);
            Assert.Equal(new[] { "ΝΕΑ Παραγγελία|Τώρα", "Coffee|2|1|0", "Beer 500ml|1|2|0" }, seen.GetRange(1, 3));
            // The device's chosen LOCALID is linked to the server ORDERID that was opened.
            Assert.Equal(oid, Convert.ToInt32(Env.DeviceSql("SELECT ORDERID FROM order_main_ex WHERE LOCALID=@p0", Master.localid)));
        }

        // ---------------------------------------------------------------- job 25

        [Fact]
        public void Refresh_drops_ended_orders_and_adds_the_sellers_open_server_orders()
        {
            Env.Synced();
            // Server orders: open, paid (110), treat (112), another table, one of seller 11 and an
            // ended one (111); local orders 12, 13 and 14 point to paid, treat and an ORDERID the
            // server lacks, and 15 was never sent.
            Env.Login("12", "1212", "1");                     // OTHER_RESELLER 0: only own orders come
            int open = ServerOrder("1", 12, L("COF", 1, 2.75, 0));
            int paid = ServerOrder("2", 12, L("WAT", 1, 1.1, 1));
            int treat = ServerOrder("4", 12, L("BEER", 1, 4.4, 1));
            Env.ServerSql("UPDATE order_main SET STATE=110 WHERE ORDERID=@p0", paid);
            Env.ServerSql("UPDATE order_main SET STATE=112 WHERE ORDERID=@p0", treat);
            int other = ServerOrder("5", 12, L("SOUV", 2, 9.9, 0), L("MOUS", 1, 12.1, 0));
            ServerOrder("3", 11, L("MOUS", 1, 12.1, 0));
            int ended = ServerOrder("3", 12, L("MOUS", 1, 12.1, 0));
            Env.ServerSql("UPDATE order_main SET STATE=111 WHERE ORDERID=@p0", ended);
            LocalOrder(11, open, "1", L(1, 0, "COF", 1, 2.75, 1));
            LocalOrder(12, paid, "2", L(1, 0, "WAT", 1, 1.1, 2), L(1, 1, "X_MILK", 1, 0.33, 2));
            LocalOrder(13, treat, "4", L(1, 0, "BEER", 1, 4.4, 2));
            LocalOrder(14, 4242, "2", L(1, 0, "BEER", 1, 4.4, 1));
            LocalOrder(15, 0, "3", L(1, 0, "BREAD", 1, 1.1, 0));

            Ui.Run(Master.refresh_order_list);
            Assert.Empty(Ui.Shown);
            var orders = new[] { "15|0|3", "11|" + open + "|1", "|" + other + "|5" };
            // LOCALIDs below 100 are the seeded ones; the CASE hides the id the refresh gives to
            // the new order, so its cell is empty. Orders 12, 13 and 14 are gone, and seller 11's
            // and the ended order were not taken.
            Assert.Equal(orders, Rows("SELECT CASE WHEN LOCALID<100 THEN LOCALID END, ORDERID, MBR_LOGIN FROM order_main_ex ORDER BY ORDERID"));
            // The fetched order gets one placeholder line with STATEX 1, while 11 and 15 keep
            // their own lines.
            Assert.Equal(new[] { "11|COF|1", "15|BREAD|0", "|Place holder|1" },     // the new order's placeholder line
                Rows("SELECT CASE WHEN LOCALID<100 THEN LOCALID END, ICODE, STATEX FROM order_line_ex ORDER BY LOCALID"));

            // the agent lookup finds the server down, which is back for the next request: no order is taken for ended
            typeof(Master).GetField("_agentId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
            // Both private static fields are set by reflection before the server stops; one dialog
            // and unchanged order rows are then expected.
            typeof(Master).GetField("lastMsg", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Env.Server.Stop();
            // The answer to that dialog restarts the server on the port taken from hostIP's
            // "host:port" and closes it, so later requests in the same refresh reach the server.
            Ui.Run(Master.refresh_order_list, f => { Env.Server.Start(int.Parse(Master.hostIP.Split(':')[1])); f.Close(); });
            Assert.Single(Ui.Shown);
            Assert.Equal(orders, Rows("SELECT CASE WHEN LOCALID<100 THEN LOCALID END, ORDERID, MBR_LOGIN FROM order_main_ex ORDER BY ORDERID"));
        }

        [Fact]
        public void Resync_takes_the_servers_lines_renumbers_unsent_ones_after_them_and_fails_without_the_server()
        {
            Env.Synced();
            Env.Login("11", "1111", "3");
            int oid = ServerOrder("3", 11, L("COF", 2, 2.75, 1), L("SOUV", 1, 9.9, 0), L("MOUS", 1, 12.1, 0));
            Env.ServerSql("UPDATE order_line SET STATE=0 WHERE ORDERID=@p0 AND ORDLINE=3", oid);   // cancelled on the server
            Master.localid = LocalOrder(7, oid, "3", L(1, 0, "COF", 2, 2.75, 1), L(1, 1, "X_MILK", 1, 0.33, 1),
                L(2, 0, "BEER", 1, 4.4, 0), L(3, 0, "WAT", 1, 1.1, 0), L(3, 1, "X_SUGAR", -1, 0, 0));
            var done = new List<bool>();
            Ui.Run(() => done.Add(Master.resync_order()));
            Assert.Empty(Ui.Shown);
            var lines = new[] { "1|0|COF|2|2", "2|0|SOUV|1|1", "3|0|BEER|1|0", "4|0|WAT|1|0", "4|1|X_SUGAR|-1|0" };
            Assert.Equal(lines, Rows("SELECT ORDLINE, SUBID, ICODE, QUANTITY, STATEX FROM order_line_ex ORDER BY ORDLINE, SUBID"));

            // without the server: nothing is refreshed away, and the resync fails unless requests are queued
            Env.Server.Stop();
            // With the server stopped the refresh keeps every row; didResync is cleared so the
            // next resync runs again and fails, and with asyncSend on it succeeds.
            Ui.Run(() =>
            {
                Master.refresh_order_list();
                Master.didResync = 0;
                done.Add(Master.resync_order());
                Master.asyncSend = true;
                done.Add(Master.resync_order());
            });
            Assert.Equal(new[] { true, false, true }, done);
            Assert.Equal(lines, Rows("SELECT ORDLINE, SUBID, ICODE, QUANTITY, STATEX FROM order_line_ex ORDER BY ORDLINE, SUBID"));
        }

        // ---------------------------------------------------------------- job 24

        static void Tables(bool filterLogin, params Action<Form>[] answers) => Ui.Run(() =>
        {
            // The keypad is only a host for ask_for_existing; true lists only the logged-in
            // table's orders.
            var k = new FormKeypad();
            k.ask_for_existing(filterLogin);
            k.Dispose();
        }, answers);

        [Fact]
        public void Open_orders_show_the_CE_ORDSEL_columns_and_keep_their_widths()
        {
            Env.Synced();
            Env.Login("11", "1111", "3");                     // CE_ORDSEL 31: all columns, table names
            // Table 3's value is 2 × (2.75 + 0.33) + 4.4 = 10.56, the extra priced per main
            // quantity, and quantity counts main lines only (2 + 1); table 7 is 3 × 11 = 33.00,
            // with icon 2 for its STATEX 2.
            LocalOrder(21, 0, "3", L(1, 0, "COF", 2, 2.75, 1), L(1, 1, "X_MILK", 1, 0.33, 1),
                L(2, 0, "BEER", 1, 4.4, 0));
            LocalOrder(22, 0, "7", L(1, 0, "SOUV", 3, 11, 2));
            var seen = new List<string>();
            Tables(false, Ui.On<FormTables>(f => { seen.AddRange(Orders(f)); List(f).Columns[0].Width = 140; f.Close(); }));
            Assert.Equal(new[] { "Τραπέζι:120|Ωρα:90|Γραμμές:60|Ποσότητα:60|Αξία:60",
                "Table 3|t|2|3|10.56@0", "Terrace 7|t|1|3|33.00@2" }, seen);
            // Widening the first column to 140 is saved in the ini file when the list closes.
            Assert.Contains("LVTABLES=140;90;60;60;60;", System.IO.File.ReadAllText(Master.IniFile));

            Env.DeviceSql("UPDATE reselpref SET PVALUE='10' WHERE RESELID=12 AND PNAME='CE_ORDSEL'");
            Env.Login("12", "1212", "3");                     // lines and value only; may not pay
            // Clearing lvtables makes the new Form1 read the saved widths, which then apply by
            // position to the three columns seller 12 sees.
            Master.lvtables = "";
            Ui.Run(() => new Form1().Dispose());              // the next start reads the widths
            seen.Clear();
            Tables(false, Ui.On<FormTables>(f =>
            {
                seen.AddRange(Orders(f));
                seen.Add("pay " + f.Controls.Find("buttonPay", true)[0].Enabled + ", issue " + f.Controls.Find("buttonIssue", true)[0].Enabled);
                f.Close();
            }));
            Assert.Equal(new[] { "Τραπέζι:140|Γραμμές:90|Αξία:60", "3#|2|10.56@0", "7#|1|33.00@2", "pay False, issue True" }, seen);
            // Reset so later tests start with default widths.
            Master.lvtables = "";
        }

        [Fact]
        public void Open_orders_of_the_table_pick_one_or_a_new_order_and_delete_from_the_device()
        {
            Env.Synced();
            Env.Login("11", "1111", "3");
            LocalOrder(21, 0, "3", L(1, 0, "COF", 2, 2.75, 1), L(2, 0, "BEER", 1, 4.4, 0));
            LocalOrder(22, 0, "3", L(1, 0, "WAT", 1, 1.1, 0));
            LocalOrder(23, 0, "5", L(1, 0, "SOUV", 1, 9.9, 0));
            var seen = new List<string>();
            Tables(true, Ui.On<FormTables>(f =>
            {
                seen.AddRange(Orders(f));
                // The first question is answered by the plain close (no); the second by Ui.Yes,
                // which removes order 22, and row 1 is then the new-order row, which asks nothing.
                Pick(f, 1, "Button2C_Click");                 // delete: no
                Pick(f, 1, "Button2C_Click");                 // delete: yes
                Pick(f, 1, "Button2C_Click");                 // the new order row is not deleted
                seen.AddRange(Orders(f));
                Pick(f, 0, "ButtonOk_Click");
            }), f => f.Close(), Ui.Yes);
            string head = "Τραπέζι:120|Ωρα:90|Γραμμές:60|Ποσότητα:60|Αξία:60";
            Assert.Equal(new[] { head, "Table 3|t|2|3|9.90@0", "Table 3|t|1|1|1.10@0", "ΝΕΑ Παραγγελία|Τώρα@-1",
                head, "Table 3|t|2|3|9.90@0", "ΝΕΑ Παραγγελία|Τώρα@-1" }, seen);
            Assert.Equal(3, Ui.Shown.Count);                  // the list and two delete questions
            Assert.StartsWith("Η παραγγελία θα σβύσει από το PDA", Ui.Shown[2]);
            // Picking order 21 makes it current, with ordline at its highest line, 2.
            Assert.Equal(21, Master.localid);
            Assert.Equal(2, Master.ordline);
            Assert.Equal(new[] { "21", "23" }, Rows("SELECT DISTINCT LOCALID FROM order_line_ex UNION SELECT LOCALID FROM order_main_ex"));

            // Row 1 is now the new-order row, so choosing it leaves localid 0.
            Tables(true, Ui.On<FormTables>(f => Pick(f, 1, "ButtonOk_Click")));
            Assert.Equal(0, Master.localid);
        }

        [Fact]
        public void Open_orders_list_executes_shows_totals_issues_and_pays_an_order()
        {
            Env.Synced();
            Env.Login("11", "1111", "4");
            // Value is 2 × 4.4 + 2.75 + 0.33 = 11.88.
            LocalOrder(31, 0, "4", L(1, 0, "BEER", 2, 4.4, 0), L(2, 0, "COF", 1, 2.75, 0),
                L(2, 1, "X_MILK", 1, 0.33, 0));
            var seen = new List<string>();
            Tables(false, Ui.On<FormTables>(f =>
            {
                Pick(f, 0, "buttonExec_Click");
                seen.Add(Orders(f)[1]);
                Pick(f, 0, "buttonTotal_Click");
                Pick(f, 0, "ButtonIssue_Click");
                seen.Add(Orders(f)[1]);
                Pick(f, 0, "buttonPay_Click");
                seen.Add(Orders(f).Count + " rows");
                f.Close();
            }), Ui.On<FormPay>(f => { seen.Add(f.Controls.Find("labelValue", true)[0].Text + " OK " + f.Controls.Find("Button2Ok", true)[0].Enabled); f.Close(); }), Ui.Click("Button2Ok"), Keys("20"));
            Assert.Equal(new[] { "FormTables", "FormPay", "FormPay", "FormKeypad" }, Ui.Shown);
            // Icon 1 after execute and 2 after issue; after payment only the header row is left.
            Assert.Equal(new[] { "Table 4|t|2|3|11.88@1", "11.88 OK False", "Table 4|t|2|3|11.88@2", "1 rows" }, seen);
            Assert.Equal("110|11.88|20", string.Join("|", Env.ServerSql("SELECT STATE || '|' || PAYVALUE || '|' || CASH FROM order_main")));
            // All three lines reached the server, the main lines printed and X_MILK as a sub line.
            Assert.Equal(3, Env.ServerSql("SELECT COUNT(*) FROM order_line WHERE PRINTED=1 OR SUBID>0"));
            Assert.Empty(Rows("SELECT LOCALID FROM order_line_ex"));
        }
    }
}
