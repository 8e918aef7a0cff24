/*
 * Exercises the FormSales actions that reach the order server. Most tests log a waiter in on a
 * synced device through Open, tap category and item buttons by their text and press action buttons
 * by name. The dialogs each press opens are answered by the handlers passed to Ui.Run, in order.
 * Results are checked on the device tables order_main_ex and order_line_ex and on the server's
 * order_main and order_line. The open FormSales is kept in a field so Dispose can release it after
 * the test, since xUnit creates and disposes one instance per test.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.bratanix;
using Xunit;

namespace OrderPlusCe.Tests
{
    /// <summary>
    /// The order screen's actions that talk to the order server (jobs 16-22), behind the licence
    /// check: a waiter logs in, FormSales is open and its buttons are pressed through their handlers.
    /// </summary>
    public class OrderActionsTests : IDisposable
    {
        //---------------------------------------------------------------- helpers

        FormSales form;

        public void Dispose()
        {
            // Null when a test fails before a form is created.
            if (form != null) Ui.Run(() => form.Dispose());
        }

        /// <summary>Synced device and server, a waiter at table 3 and, as Form1.Button21_Click goes on
        /// after the licence check, the pending orders refreshed and FormSales shown.</summary>
        FormSales Open(string seller = "11", string pwd = "1111")
        {
            // Login is for the waiter's code, password and table "3". The pending orders are
            // refreshed before FormSales is built, matching the order in which the main window
            // does it.
            Env.Synced();
            Env.Login(seller, pwd, "3");
            Ui.Run(() =>
            {
                Master.refresh_order_list();
                form = new FormSales();
                form.Show();
            });
            return form;
        }

        /// <summary>Clicks the named button as a user can: only when it is shown and enabled.</summary>
        static void Click(Form f, string name)
        {
            // Searches the whole control tree and takes the first match; an unknown name throws at
            // index 0.
            var b = (Button)f.Controls.Find(name, true)[0];
            // A hidden or disabled button fails the test, since a user couldn't press it either.
            Assert.True(b.Visible && b.Enabled, name + " can't be pressed");
            b.PerformClick();
        }

        /// <summary>Presses the data buttons (category, item, extra) showing these texts, back on the
        /// ordering panel first.</summary>
        static void Tap(FormSales f, params string[] texts)
        {
            // Button2Can is used to return to panel1 only when panel1 is hidden.
            if (!f.Controls.Find("panel1", true)[0].Visible) Click(f, "Button2Can");
            foreach (string text in texts)
            {
                string name = null;
                // Scans data buttons Button21 to Button28 for a visible one with the text. Texts
                // are tapped in order, so each tap can replace the captions the next one looks
                // for, e.g. "DRINKS" then "Beer 500ml".
                for (int i = 1; i <= 8 && name == null; i++)
                {
                    var c = f.Controls.Find("Button2" + i, true)[0];
                    if (c.Visible && c.Text == text) name = c.Name;
                }
                Assert.True(name != null, "no button " + text);
                Click(f, name);
            }
        }

        /// <summary>Presses an action button of FormSales (T opens the actions panel first) inside
        /// Ui.Run, with the answers for the dialogs it opens.</summary>
        static void Press(FormSales f, string button, params Action<Form>[] answers)
        {
            Ui.Run(() =>
            {
                // Button2T is pressed only while panel3 is hidden, so an already open actions
                // panel is left as it is.
                if (!f.Controls.Find("panel3", true)[0].Visible) Click(f, "Button2T");
                Click(f, button);
            }, answers);
        }

        /// <summary>Answers a keypad by typing each input and pressing OK, after the answer returns
        /// (so the dialogs the keypad opens are answered too).</summary>
        static Action<Form> Keys(params string[] inputs) => f => f.BeginInvoke((MethodInvoker)(() =>
        {
            // Runs after the answer returns, so the keypad is already shown modally and any dialog
            // an OK opens can be answered by the next answer.
            var k = (FormKeypad)f;
            foreach (string s in inputs)
            {
                // Inputs go to the same keypad; once it has closed after an accepted input, the
                // remaining ones are dropped. A wrong input keeps it open, as in the table move
                // ("9" then "5").
                if (k.IsDisposed || !k.Visible) return;
                k.input = s;
                Click(k, "Button2Ok");
            }
        }));

        /// <summary>
        /// Depth-first search by text; the first control found wins.
        /// </summary>
        static Control Find(Control c, string text)
        {
            foreach (Control x in c.Controls)
            {
                if (x.Text == text) return x;
                Control y = Find(x, text);
                if (y != null) return y;
            }
            return null;
        }

        /// <summary>
        /// Presses the control captioned "OK" on the pay dialog.
        /// </summary>
        static readonly Action<Form> PayOk = f => Click(f, Find(f, "OK").Name);

        /// <summary>Executes the order, then issues its receipt, as the waiter does on FormSales.</summary>
        static void ExecuteAndIssue(FormSales f)
        {
            Press(f, "Button210");
            Press(f, "ButtonIssue");
            Assert.Empty(Ui.Shown);
        }

        /// <summary>
        /// Lists "ORDLINE:STATEX" for the current order's main lines (SUBID 0), in line order, e.g.
        /// "1:1 2:1".
        /// </summary>
        static string States() =>
            (string)Env.DeviceSql("SELECT group_concat(ORDLINE || ':' || STATEX, ' ') FROM (SELECT ORDLINE, STATEX FROM order_line_ex WHERE LOCALID=" +
                          Master.localid + " AND SUBID=0 ORDER BY ORDLINE)");

        //---------------------------------------------------------------- 16 execute

        [Fact]
        public void Execute_sends_unsent_lines_and_takes_the_servers_line_states()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml", "Water 1L"));
            Press(f, "Button210");
            Assert.Empty(Ui.Shown);
            // Both executed lines take state 1, the device order gets the server id 1001, and the
            // server stores the table as MBR_LOGIN "3".
            Assert.Equal("1:1 2:1", States());
            Assert.Equal(1001, Env.DeviceSql("SELECT ORDERID FROM order_main_ex WHERE LOCALID=" + Master.localid));
            Assert.Equal("3", Env.ServerSql("SELECT MBR_LOGIN FROM order_main WHERE ORDERID=1001 AND LOCALID=" + Master.localid));
            Assert.Equal("BEER WAT", Env.ServerSql("SELECT group_concat(ICODE, ' ') FROM order_line WHERE ORDERID=1001"));

            // the server now answers lines as printed (hotel mode): the new line takes its state 2
            Env.ServerSql("UPDATE agent_main SET PVALUE='1' WHERE PNAME='VALUECALCMETHOD'");
            Ui.Run(() => Tap(f, "Beer 500ml"));
            Press(f, "Button210");
            Assert.Equal("1:1 2:1 3:2", States());
            Assert.Equal(3, Env.ServerSql("SELECT COUNT(*) FROM order_line WHERE ORDERID=1001"));

            // With every line already sent, Execute shows a message and sends nothing.
            Press(f, "Button210");
            Assert.Equal(new[] { "Δεν υπάρχουν είδη για εκτέλεση!" }, Ui.Shown);
        }

        [Fact]
        public void Execute_refused_by_the_server_shows_why_and_marks_nothing_sent()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml"));
            // With a wrong password the server refuses; the line stays unsent (state 0) and the
            // order id stays 0.
            Master.syncPwd = "wrong";
            Press(f, "Button210");
            Assert.Single(Ui.Shown);
            Assert.Contains("wrong SYNCID or REPASS", Ui.Shown[0]);
            Assert.Equal("1:0", States());
            Assert.Equal(0, Env.DeviceSql("SELECT ORDERID FROM order_main_ex WHERE LOCALID=" + Master.localid));
        }

        [Fact]
        public void Execute_with_CE_ASYNCSEND_queues_the_request_and_the_background_sender_posts_it()
        {
            Env.Synced();
            // CE_ASYNCSEND for seller 11 makes Execute queue an xml file in sendto instead of
            // posting, so the server has no order yet.
            Env.DeviceSql("UPDATE reselpref SET PVALUE='1' WHERE RESELID=11 AND PNAME='CE_ASYNCSEND'");
            Env.Login("11", "1111", "3");
            Assert.True(Master.asyncSend);
            FormSales f = null;
            Ui.Run(() => { f = form = new FormSales(); f.Show(); Tap(f, "DRINKS", "Beer 500ml"); });
            Press(f, "Button210");
            Assert.Empty(Ui.Shown);
            Assert.Equal("1:1", States());
            string dir = Master.IniPath + "sendto";
            Assert.Single(Directory.GetFiles(dir, "*.xml"));
            Assert.Null(Env.ServerSql("SELECT ORDERID FROM order_main"));

            // Runs the sender loop directly. The test polls for up to 100 × 100 ms until sendto is
            // empty, then sets stop and joins.
            var t = new Thread(iAsyncProc.iAsyncThrdProc) { IsBackground = true };
            t.Start();
            for (int i = 0; i < 100 && Directory.GetFiles(dir, "*.xml").Length > 0; i++) Thread.Sleep(100);
            iAsyncProc.stop = true;
            Assert.True(t.Join(10000));
            Assert.Empty(Directory.GetFiles(dir));
            Assert.Equal(Master.localid, Env.ServerSql("SELECT LOCALID FROM order_main WHERE ORDERID=1001"));
            Assert.Equal(1001, Env.DeviceSql("SELECT ORDERID FROM order_main_ex WHERE LOCALID=" + Master.localid));
        }

        //---------------------------------------------------------------- 17 issue receipt

        [Fact]
        public void Issue_receipt_marks_the_executed_lines_issued_here_and_on_the_server()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml", "Water 1L"));
            // Before Execute there is nothing to issue. After Execute and Issue both lines reach
            // state 2 and the server's PRINTED sum is 2.
            Press(f, "ButtonIssue");
            Assert.Equal(new[] { "Δεν υπάρχουν είδη για έκδοση απόδειξης!" }, Ui.Shown);
            ExecuteAndIssue(f);
            Assert.Equal("1:2 2:2", States());
            Assert.Equal(2, Env.ServerSql("SELECT SUM(PRINTED) FROM order_line WHERE ORDERID=1001"));
        }

        [Fact]
        public void Issue_receipt_with_CE_ISSUE_MAKESEL_sends_only_the_lines_chosen_on_FormIssue()
        {
            var f = Open("12", "1212");
            Assert.True(Master.issueMakeSel);
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml", "Water 1L"));
            Press(f, "Button210");
            Press(f, "ButtonIssue", Ui.On<FormIssue>(fi =>
            {
                fi.listView1.Items[0].Checked = false;
                Click(fi, "Button212");
            }));
            Assert.Equal("1:1 2:2", States());
            Assert.Equal("0 1", Env.ServerSql("SELECT group_concat(PRINTED, ' ') FROM order_line WHERE ORDERID=1001"));
        }

        //---------------------------------------------------------------- 18 analysis

        [Fact]
        public void Analysis_print_of_the_sent_lines_is_stored_on_the_server_and_marks_them_printed()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml"));
            Press(f, "Button210");
            // Water is tapped but not executed. The analysis value 4.40 covers the sent beer only,
            // and only the beer line gets PRINTX 1.
            Ui.Run(() => Tap(f, "Water 1L"));
            Press(f, "Button2Ana");
            Assert.Empty(Ui.Shown);
            Assert.Equal(4.40m, Env.ServerSql("SELECT ANAVALUE FROM order_main WHERE ORDERID=1001"));
            Assert.Equal("1 0", Env.DeviceSql("SELECT group_concat(PRINTX, ' ') FROM order_line_ex WHERE LOCALID=" + Master.localid));
        }

        //---------------------------------------------------------------- 19 payout

        [Fact]
        public void Payout_in_cash_gives_the_change_closes_the_order_on_the_server_and_removes_it_here()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml", "Water 1L"));
            ExecuteAndIssue(f);
            string change = null;
            // Total 5.50: input 5 shows "Error" with OK disabled, and input 10 shows the change
            // 4.50. The server then holds STATE 110, PAYVALUE 5.5, CASH 10 and method 0.
            Press(f, "ButtonPay", PayOk, Ui.On<FormKeypad>(k =>
            {
                Func<string> left = () => k.Controls.Find("labelResta", true)[0].Text;
                k.input = "5";
                change = left() + " " + k.Button2Ok.Enabled;
                k.input = "10";
                change += " " + left();
                Click(k, "Button2Ok");
            }));
            Assert.Equal("Error False 4.50", change);
            // A paid order hides FormSales and leaves no order or line rows on the device.
            Assert.False(f.Visible);
            Assert.Equal("0/0", Env.DeviceSql("SELECT COUNT(*) FROM order_main_ex") + "/" + Env.DeviceSql("SELECT COUNT(*) FROM order_line_ex"));
            Assert.Equal("110 5.5 10 0", Env.ServerSql("SELECT STATE || ' ' || PAYVALUE || ' ' || CASH || ' ' || PAYMETHOD FROM order_main WHERE ORDERID=1001"));
        }

        [Fact]
        public void Payout_is_refused_with_unsent_or_unissued_lines_and_takes_a_pay_method_from_FormAccount()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml"));
            // Pay is refused first for an unexecuted line, then, after Execute, for a line without
            // a receipt.
            Press(f, "ButtonPay");
            Assert.Equal(new[] { "Υπάρχουν είδη μη εκτελεσμένα!" }, Ui.Shown);
            Press(f, "Button210");
            Press(f, "ButtonPay");
            Assert.Equal(new[] { "Υπάρχουν ακόμη είδη για τα οποία δεν εκδόθηκε απόδειξη!" }, Ui.Shown);
            Press(f, "ButtonIssue");
            // The keypad answer presses Button2Abc to open FormAccount instead of typing an
            // amount. Choosing item 1 stores PAYMETHOD 1 with CASH equal to the 4.4 paid.
            Press(f, "ButtonPay", PayOk,
                k => k.BeginInvoke((MethodInvoker)(() => Click(k, "Button2Abc"))),
                Ui.On<FormAccount>(a =>
                {
                    a.listView1.Items[1].Selected = true;        // Card (0 is cash)
                    Click(a, "Button20");
                }));
            Assert.Equal("110 4.4 4.4 1", Env.ServerSql("SELECT STATE || ' ' || PAYVALUE || ' ' || CASH || ' ' || PAYMETHOD FROM order_main WHERE ORDERID=1001"));
            Assert.Equal(0, Env.DeviceSql("SELECT COUNT(*) FROM order_main_ex"));
        }

        //---------------------------------------------------------------- 20 self-delivery, treat

        [Fact]
        public void Self_delivery_with_a_commander_login_ends_the_order_on_the_server()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml"));
            Press(f, "Button210");
            // Yes confirms, then the keypad takes commander "1" and password "1". The server order
            // becomes STATE 111, INHOUSE 1, user 1, with its line printed.
            Press(f, "ButtonInhouse", Ui.Yes, Keys("1", "1"));
            Assert.Equal("111 1 1", Env.ServerSql("SELECT STATE || ' ' || INHOUSE || ' ' || INHOUSE_USR FROM order_main WHERE ORDERID=1001"));
            Assert.Equal(1, Env.ServerSql("SELECT PRINTED FROM order_line WHERE ORDERID=1001"));
            Assert.Equal(0, Env.DeviceSql("SELECT COUNT(*) FROM order_main_ex"));
            Assert.False(f.Visible);
        }

        [Fact]
        public void Treat_asks_the_commander_again_after_a_wrong_password()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml"));
            Press(f, "Button210");
            // Login 12/0000 fails and shows the failure message; 12/1212 then succeeds. The server
            // order ends as STATE 112, INHOUSE 2, user 12.
            Press(f, "ButtonTreat", Ui.Yes, Keys("12", "0000", "12", "1212"));
            Assert.Contains("Αποτυχία login!", Ui.Shown);
            Assert.Equal("112 2 12", Env.ServerSql("SELECT STATE || ' ' || INHOUSE || ' ' || INHOUSE_USR FROM order_main WHERE ORDERID=1001"));
            Assert.Equal(0, Env.DeviceSql("SELECT COUNT(*) FROM order_line_ex"));
        }

        //---------------------------------------------------------------- 21 move table

        [Fact]
        public void Move_to_another_table_here_and_on_the_server()
        {
            var f = Open();
            Ui.Run(() => Tap(f, "DRINKS", "Beer 500ml"));
            Press(f, "Button210");
            // Table "9" is refused with a message while the keypad stays open; "5" moves the
            // login, the device order and the server order to table 5.
            Press(f, "Button2Met", Keys("9", "5"));
            Assert.Equal(new[] { "FormKeypad", "Λάθος κωδικός τραπεζιού!" }, Ui.Shown);
            Assert.Equal("5", Master.login);
            Assert.Equal("5", Env.DeviceSql("SELECT MBR_LOGIN FROM order_main_ex WHERE LOCALID=" + Master.localid));
            Assert.Equal("5", Env.ServerSql("SELECT MBR_LOGIN FROM order_main WHERE ORDERID=1001"));
        }

        //---------------------------------------------------------------- 22 split

        [Fact]
        public void Split_keeps_the_chosen_lines_and_part_of_a_quantity_and_moves_the_rest_to_a_new_order()
        {
            var f = Open();
            Ui.Run(() =>
            {
                Tap(f, "FOOD", "Souvlaki");
                Click(f, "Button2Add");                         // x2
                Click(f, "Button2F1");                          // extras of the line: with fries
                Click(f, "Button2Add");
                Tap(f, "Fries");
                Click(f, "Button2Can");
                Tap(f, "Bread");
            });
            Press(f, "Button210");
            Thread.Sleep(1100);     // order ids are made of the clock's seconds: the new order gets its own
            Press(f, "Button2Split", Ui.On<FormSplit>(s => s.BeginInvoke((MethodInvoker)(() =>
            {
                s.listView1.Items[0].Selected = true;           // souvlaki x2: keep 1 of them
                Click(s, "buttonQua");
                // Ticks the souvlaki line to keep it, and Keys("1") answers the quantity keypad
                // with 1.
                s.listView1.Items[0].Checked = true;
                Click(s, "ButtonOK");
            }))), Keys("1"));
            Assert.Equal(new[] { "FormSplit", "FormKeypad" }, Ui.Shown);
            int a = Master.localid;
            int b = (int)Env.DeviceSql("SELECT LOCALID FROM order_main_ex WHERE LOCALID<>" + a);
            Func<int, object> lines = lid => Env.DeviceSql("SELECT group_concat(ORDLINE || '.' || SUBID || ICODE || QUANTITY, ' ') FROM (SELECT * FROM order_line_ex WHERE LOCALID=" + lid + " ORDER BY ORDLINE, SUBID)");
            Assert.Equal("1.0SOUV1 1.1X_FRIES1", lines(a));
            Assert.Equal("1.0BREAD1 2.0SOUV1 2.1X_FRIES1", lines(b));
            Assert.Equal(1002, Env.DeviceSql("SELECT ORDERID FROM order_main_ex WHERE LOCALID=" + b));
            Assert.Equal("1001 1.0SOUV1 1001 1.1X_FRIES1 1002 1.0BREAD1 1002 2.0SOUV1 1002 2.1X_FRIES1",
                Env.ServerSql("SELECT group_concat(ORDERID || ' ' || ORDLINE || '.' || SUBID || ICODE || QUANTITY, ' ') FROM (SELECT * FROM order_line ORDER BY ORDERID, ORDLINE, SUBID)"));
        }
    }
}
