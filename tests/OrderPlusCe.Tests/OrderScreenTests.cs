using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using com.bratanix;
using OpenNETCF.Windows.Forms;
using Xunit;

namespace OrderPlusCe.Tests
{
    /// <summary>The order screen (FormSales) behind the licence check: login, then the screen shown
    /// and driven through its own handlers; dialogs they open take the scripted answers.</summary>
    public class OrderScreenTests : IDisposable
    {
        FormSales f;

        /// <summary>Synced data (changed by setupSql), seller 1 at the table, the order screen shown.</summary>
        void Open(string table = "3", string setupSql = null)
        {
            Env.Synced();
            if (setupSql != null) Scalar(setupSql);
            Assert.True(Env.Login("1", "1", table).ok);
            Ui.Run(() => { f = new FormSales(); f.Show(); });
        }

        public void Dispose()
        {
            if (f != null) Ui.Run(() => { f.Close(); f.Dispose(); });
            Master.showExtras = true;
            Master.comboInfo = 1;
        }

        void Do(string handler, params Action<Form>[] answers) => Ui.Run(() => Ui.Invoke(f, handler), answers);

        T Get<T>(string field) => (T)typeof(FormSales).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);

        /// <summary>Taps the visible data buttons showing these texts, as the user does.</summary>
        void Tap(params string[] texts) { foreach (string t in texts) Tap(t, new Action<Form>[0]); }

        void Tap(string text, params Action<Form>[] answers) => Ui.Run(() =>
        {
            var shown = new List<string>();
            foreach (Button2 b in Get<Button2[]>("bx"))
                if (b.Visible)
                {
                    shown.Add(b.Text);
                    if (b.Text == text) { Ui.Invoke(f, "ButtonData_Click", b, EventArgs.Empty); return; }
                }
            throw new Exception("no button " + text + " among " + string.Join(",", shown));
        }, answers);

        static Action<Form> Keypad(string input) =>
            Ui.On<FormKeypad>(k => Env.Enter(k, input));

        /// <summary>The order's lines as "ORDLINE/SUBID ICODE [ISUBCODE] QUANTITY PRICE sSTATEX".</summary>
        static List<string> Lines()
        {
            var rows = new List<string>();
            Ui.Run(() =>
            {
                Master.connect();
                var cmd = Master.createCommand();
                cmd.CommandText = "SELECT * FROM order_line_ex WHERE LOCALID=" + Master.localid + " ORDER BY ORDLINE, SUBID";
                var r = cmd.ExecuteReader();
                while (r.Read())
                    rows.Add(string.Format("{0}/{1} {2} {3} {4:R} {5:R} s{6}", r["ORDLINE"], r["SUBID"], r["ICODE"], r["ISUBCODE"],
                        Convert.ToDouble(r["QUANTITY"]), Convert.ToDouble(r["PRICE"]), r["STATEX"]).Replace("  ", " "));
                r.Close();
            });
            return rows;
        }

        /// <summary>The list view's rows, columns joined by '|'.</summary>
        List<string> View()
        {
            var rows = new List<string>();
            Ui.Run(() =>
            {
                foreach (ListViewItem i in Get<ListView>("listView1").Items)
                {
                    var c = new List<string>();
                    foreach (ListViewItem.ListViewSubItem s in i.SubItems) c.Add(s.Text);
                    rows.Add(string.Join("|", c));
                }
            });
            return rows;
        }

        /// <summary>Selects one row of the list view, as a tap does.</summary>
        void Select(int row) => Ui.Run(() =>
        {
            foreach (ListViewItem i in Get<ListView>("listView1").Items) i.Selected = i.Index == row;
        });

        static object Scalar(string sql)
        {
            object o = null;
            Ui.Run(() => o = Env.DeviceSql(sql));
            return o;
        }

        // Job 10: categories, sub-categories, items and subitems; table 7's price list, else PRICE2;
        // season +10%, then rounding to DELTA_ROUNDUP decimals (0 here); weight items ask the quantity.
        [Fact]
        public void Items_add_lines_priced_from_the_tables_list_with_season_delta_and_rounding()
        {
            Open("7", "UPDATE agent_main SET PVALUE='0' WHERE PNAME='DELTA_ROUNDUP'");
            Tap("FOOD", "Souvlaki", "SALADS", "Greek salad");
            Do("Button2C_Click");
            Do("Button2C_Click");
            Tap("DRINKS", "Coffee", "Espresso single");
            Do("Button2C_Click");
            Tap("House wine");
            Assert.Equal(new[] { "FormKeypad" }, Ui.Shown);
            Tap("House wine", Keypad("0.5"));
            Assert.Equal(new[] { "1/0 SOUV 1 11 s0", "2/0 HORI 1 10 s0", "3/0 COF ESP 1 3 s0", "4/0 WINE 0.5 9 s0" }, Lines());
            Assert.Equal(new[] { "Souvlaki|1|1|0", "Greek salad|1|2|0", "Coffee Espresso single|1|3|0", "House wine|0.5|4|0" }, View());
            Assert.Equal("7 1", Scalar("SELECT MBR_LOGIN || ' ' || RESELID FROM order_main_ex WHERE LOCALID=" + Master.localid));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM order_main_ex")));
        }

        // Job 11: + and - skip zero; F1 then Del deletes the selected line; Cancel drops every
        // unsent line and, with nothing left, the order header too.
        [Fact]
        public void Quantity_plus_minus_delete_and_cancel_all_unsent()
        {
            Open();
            Tap("FOOD", "Souvlaki", "Moussaka", "Bread");
            Select(0);
            Do("Button2Add_Click");
            Do("Button2Sub_Click");
            Do("Button2Sub_Click");
            Assert.Equal("Souvlaki|-1|1|0", View()[0]);
            Select(1);
            Do("Button2F1_Click");
            Do("Button2F1_Click");
            Assert.Equal(new[] { "1/0 SOUV -1 9.9 s0", "3/0 BREAD 1 1.1 s0" }, Lines());
            Assert.Equal(new[] { "Souvlaki|-1|1|0", "Bread|1|3|0" }, View());
            Do("Button2T_Click");
            Do("Button2Cancel_Click");
            Assert.Equal(0, Master.localid);
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM order_line_ex")));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM order_main_ex")));
            Assert.Empty(View());
        }

        // Jobs 11-13 on a sent line: Cancel keeps it and the header, + and extras are refused,
        // reordering skips it.
        [Fact]
        public void Sent_lines_are_kept_by_cancel_refuse_changes_and_are_skipped_by_reorder()
        {
            Open();
            Tap("FOOD", "Souvlaki");
            Do("Button2T_Click");
            Do("Button210_Click");
            Do("Button2Can_Click");
            Tap("Moussaka", "Bread");
            Select(2);
            Do("menuItemTop_Click");
            Assert.Equal(new[] { "1/0 SOUV 1 9.9 s1", "2/0 BREAD 1 1.1 s0", "3/0 MOUS 1 12.1 s0" }, Lines());
            const string sent = "Το είδος έχει ήδη αποσταλεί για εκτέλεση!";
            Select(0);
            Do("Button2Add_Click");
            Assert.Equal(new[] { sent }, Ui.Shown);
            Do("Button2F1_Click");
            Do("Button2Add_Click");
            Tap("Fries");
            Assert.Equal(new[] { sent }, Ui.Shown);
            Do("Button2Can_Click");
            Do("Button2T_Click");
            Do("Button2Cancel_Click");
            Assert.Equal(new[] { "1/0 SOUV 1 9.9 s1" }, Lines());
            Assert.Equal(new[] { "Souvlaki|1|1|0" }, View());
            Assert.NotEqual(0, Master.localid);
        }

        // Job 12: with / without / (-) extras of the selected line, a second same extra only beeps,
        // Del removes an extra; * hides and shows the extras in the order view. The salad's onion
        // is given a price so that (-) (price kept) differs from without (price 0).
        [Fact]
        public void Extras_with_without_minus_delete_and_show_or_hide()
        {
            Open("3", "UPDATE ishop_xtra SET PRICE2=0.5 WHERE CODE='HORI' AND XTRCODE='X_ONION'");
            Tap("FOOD", "Souvlaki", "SALADS", "Greek salad");
            Select(0);
            Do("Button2F1_Click");
            Do("Button2Add_Click");
            Tap("Fries");
            Do("Button2Sub_Click");
            Tap("Onion");
            Tap("Onion");
            Assert.Equal(new[] { "Fries|ΜΕ|1", "Onion|Χωρίς|2" }, View());
            Select(0);
            Do("Button2F1_Click");
            Assert.Equal(new[] { "Onion|Χωρίς|2" }, View());
            Do("Button2C_Click");
            Select(2);
            Do("Button2T_Click");
            Tap("Onion");
            Assert.Equal(new[] { "Onion|(-)|1" }, View());
            Do("Button2C_Click");
            Do("Button2Can_Click");
            Assert.Equal(new[] { "1/0 SOUV 1 9.9 s0", "1/2 X_ONION -1 0 s0", "2/0 HORI 1 8.8 s0", "2/1 X_ONION -1 0.5 s0" }, Lines());
            Assert.Equal(new[] { "Souvlaki|1|1|0", "Onion|Χωρίς|1|2", "Greek salad|1|2|0", "Onion|(-)|2|1" }, View());
            Do("ButtonStar_Click");
            Assert.Equal(new[] { "Souvlaki|1|1|0", "Greek salad|1|2|0" }, View());
            Do("ButtonStar_Click");
            Assert.Equal(4, View().Count);
        }

        // Job 13: Top, Up, Down and Bottom renumber the unsent lines; extras move with their line.
        [Fact]
        public void Reorder_top_up_down_bottom()
        {
            Open();
            Tap("FOOD", "Souvlaki", "Moussaka", "Pork steak", "Bread");
            Select(0);
            Do("Button2F1_Click");
            Do("Button2Add_Click");
            Tap("Fries");
            Do("Button2C_Click");
            Do("Button2Can_Click");
            var codes = new List<string>();
            void Move(int row, string menu)
            {
                Select(row);
                Do(menu);
                codes.Add(string.Join(",", Lines().ConvertAll(l => l.Split(' ')[0] + l.Split(' ')[1])));
            }
            Move(4, "menuItemTop_Click");
            Move(4, "menuItemUp_Click");
            Move(0, "menuItemDown_Click");
            Move(0, "menuItemBot_Click");
            Assert.Equal(new[] {
                "1/0BREAD,2/0SOUV,2/1X_FRIES,3/0MOUS,4/0STEAK",
                "1/0BREAD,2/0SOUV,2/1X_FRIES,3/0STEAK,4/0MOUS",
                "1/0SOUV,1/1X_FRIES,2/0BREAD,3/0STEAK,4/0MOUS",
                "1/0BREAD,2/0STEAK,3/0MOUS,4/0SOUV,4/1X_FRIES" }, codes);
            Assert.Equal("Souvlaki|1|4|0", View()[3]);
        }

        // Job 14: the price keypad starts at the line's price; FormInfo saves the kitchen note of an
        // unsent line, and its price button opens the price editor.
        [Fact]
        public void Line_price_and_info_note()
        {
            Open();
            Tap("FOOD", "Souvlaki");
            Select(0);
            string start = null;
            Do("Button2Pri_Click", Ui.On<FormKeypad>(k => { start = k.input; k.input = "7.5"; Ui.Invoke(k, "ButtonOk_Click"); }));
            Assert.Equal("9.9", start);
            Select(0);
            Do("Button2Info_Click", Ui.On<FormInfo>(i => { i.textBoxComments.Text = "no onion"; i.buttonOK_Click(null, null); }));
            Select(0);
            Do("Button2Info_Click", Ui.On<FormInfo>(i => i.buttonPrice_Click(null, null)), Keypad("8"));
            Assert.Equal(new[] { "FormInfo", "FormKeypad" }, Ui.Shown);
            Assert.Equal("8 no onion 0", Scalar("SELECT PRICE || ' ' || COMMENTS || ' ' || DISC FROM order_line_ex"));
        }

        // Job 14 in hotel mode (VALUECALCMETHOD 1): the same button sets the line's discount.
        [Fact]
        public void In_hotel_mode_the_price_button_sets_the_line_discount()
        {
            Open("3", "UPDATE agent_main SET PVALUE='1' WHERE PNAME='VALUECALCMETHOD'");
            Assert.True(Master.isFiloxenia);
            Tap("FOOD", "Souvlaki");
            Select(0);
            Do("Button2Pri_Click", Keypad("15"));
            Assert.Equal("9.9 15", Scalar("SELECT PRICE || ' ' || DISC FROM order_line_ex"));
        }

        // Job 15: E% (enabled in hotel mode) on the keypad (level 8) refuses more than 100 and stores
        // the order discount.
        [Fact]
        public void Order_discount_over_100_refused_then_stored()
        {
            Open("3", "UPDATE agent_main SET PVALUE='1' WHERE PNAME='VALUECALCMETHOD'");
            Tap("FOOD", "Souvlaki");
            Do("Button2T_Click");
            Assert.True(Get<Button2>("button2Dsc").Enabled);
            bool refused = false;
            Do("button2Dsc_Click", Ui.On<FormKeypad>(k =>
            {
                k.input = "150";
                Ui.Invoke(k, "ButtonOk_Click");
                refused = k.Visible && !k.ok;
                k.input = "10";
                Ui.Invoke(k, "ButtonOk_Click");
            }));
            Assert.True(refused);
            Assert.Equal(10.0, Master.discount);
            Assert.Equal(10.0, Convert.ToDouble(Scalar("SELECT DISCOUNT FROM order_main_ex")));
        }

        // Job 23: the totals view shows the value (extras added, discount taken off) without OK.
        [Fact]
        public void Totals_view_shows_the_value_without_OK()
        {
            Open();
            Tap("FOOD", "Souvlaki");
            Select(0);
            Do("Button2Add_Click");
            Do("Button2F1_Click");
            Do("Button2Add_Click");
            Tap("Fries");
            Do("Button2C_Click");
            Master.discount = 10;
            string value = null;
            bool okOn = true;
            Do("Button2S_Click", Ui.On<FormPay>(p =>
            {
                value = p.Controls.Find("labelValue", true)[0].Text;
                okOn = p.Controls.Find("Button2Ok", true)[0].Enabled;
                Ui.Invoke(p, "Button2Can_Click");
            }));
            Assert.Equal("21.42", value);
            Assert.False(okOn);
        }

        // Job 23: the info panel shows memory and battery, hides while ordering and, with option 2,
        // comes back on C; Close stores the option.
        [Fact]
        public void Info_panel_memory_and_battery()
        {
            Open();
            var panel = Get<Panel>("panel5");
            string mem = null;
            Ui.Run(() => { Ui.Invoke(f, "timer1_Tick"); mem = Get<Label>("label1").Text; });
            Assert.Matches(@"^Phys\.m=[1-9]\d*\.\d\d Virt\.m=[1-9]", mem);
            Assert.True(Ui2(() => panel.Visible));
            Tap("FOOD", "Souvlaki");
            Assert.False(Ui2(() => panel.Visible || Get<Timer>("timer1").Enabled));
            Ui.Run(() => Get<ComboBox>("comboInfo").SelectedIndex = 2);
            Do("button1_Click");
            Assert.Equal(2, Master.comboInfo);
            Do("Button2C_Click");
            Assert.True(Ui2(() => panel.Visible && Get<Timer>("timer1").Enabled));
        }

        bool Ui2(Func<bool> q) { bool r = false; Ui.Run(() => r = q()); return r; }
    }
}
