using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using com.bratanix;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OrderPlusCe.Tests
{
    /// <summary>
    /// Runs the program's handlers on one UI thread and answers the modal dialogs they open:
    /// each dialog takes the next scripted answer, or is closed; the text of each is kept in Shown.
    /// </summary>
    public static class Ui
    {
        static Form host;
        static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        static readonly HashSet<Form> handled = new HashSet<Form>();
        public static readonly List<string> Shown = new List<string>();
        static Exception answerFailure;

        static void Start()
        {
            if (host != null) return;
            Form made = null;
            var ready = new ManualResetEvent(false);
            var t = new Thread(() =>
            {
                made = new Form();
                var h = made.Handle;
                var timer = new System.Windows.Forms.Timer { Interval = 40 };
                timer.Tick += Tick;
                timer.Start();
                ready.Set();
                Application.Run();
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.WaitOne();
            host = made;
        }

        /// <summary>Runs action on the UI thread; dialogs it opens take the given answers in turn.</summary>
        public static void Run(Action action, params Action<Form>[] dialogAnswers)
        {
            Start();
            Exception error = null;
            var done = new ManualResetEvent(false);
            lock (answers)
            {
                answers.Clear();
                answerFailure = null;
                foreach (var a in dialogAnswers) answers.Enqueue(a);
                Shown.Clear();
            }
            host.BeginInvoke((MethodInvoker)(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                done.Set();
            }));
            if (!done.WaitOne(TimeSpan.FromSeconds(90)))
                throw new TimeoutException("UI action did not end; dialogs: " + string.Join(" | ", Shown));
            error = error ?? answerFailure;
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void Tick(object sender, EventArgs e)
        {
            var open = new List<Form>();
            foreach (Form f in Application.OpenForms) open.Add(f);
            handled.RemoveWhere(f => f.IsDisposed || !f.Visible);
            for (int i = open.Count - 1; i >= 0; i--)
            {
                Form f = open[i];
                if (!f.Modal || !f.Visible || handled.Contains(f)) continue;
                handled.Add(f);
                f.VisibleChanged += Unhandle;
                Action<Form> answer = null;
                lock (answers)
                {
                    Shown.Add(TextOf(f));
                    if (answers.Count > 0) answer = answers.Dequeue();
                }
                // Posted, so that the timer ticks again for a dialog the answer opens; a failing
                // answer closes its dialog and is thrown again by Run.
                if (answer != null) f.BeginInvoke((MethodInvoker)(() =>
                {
                    try { answer(f); }
                    catch (Exception ex) { answerFailure = ex; f.Close(); }
                }));
                else f.Close();
                return;
            }
        }

        // A dialog shown again (the same keypad) takes the next answer.
        static void Unhandle(object sender, EventArgs e)
        {
            var f = (Form)sender;
            if (f.Visible) return;
            f.VisibleChanged -= Unhandle;
            handled.Remove(f);
        }

        static string TextOf(Form f)
        {
            if (f is FormMsg m) return m.msgLabel.Text;
            FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return fi != null ? (string)fi.GetValue(f) : f.GetType().Name;
        }

        /// <summary>Answers with a click on the named button of the dialog (FormMsg: Button21 is yes).</summary>
        public static Action<Form> Click(string button) =>
            f => ((Button)f.Controls.Find(button, true)[0]).PerformClick();

        public static readonly Action<Form> Yes = Click("Button21");

        /// <summary>Answers a dialog of type T with the given steps.</summary>
        public static Action<Form> On<T>(Action<T> steps) where T : Form => f => steps((T)f);

        /// <summary>Calls a private handler of a form or class as its event would.</summary>
        public static void Invoke(object target, string method, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            MethodInfo mi = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            try { mi.Invoke(target is Type ? null : target, args.Length == 0 && mi.GetParameters().Length == 2 ? new object[] { null, EventArgs.Empty } : args); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
        }
    }

    /// <summary>A fresh working folder for the program: settings, database and sendto/ live there.</summary>
    public static class Env
    {
        public static OrderServer.Server Server;

        public static string Fresh()
        {
            Master.disconnect();
            // Master keeps one connection, opened with the connection string it first saw.
            typeof(Master).GetField("conn", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Master.localid = 0; Master.didResync = 0; Master.login = ""; Master.discount = 0;
            Master.room = ""; Master.account = ""; Master.priceListEx = 0; Master.payMethod = 0; Master.in_house = 0;
            Master.training = false; Master.asyncSend = false; Master.localOrdersOnly = false; Master.isFiloxenia = false;
            string dir = Path.Combine(Path.GetTempPath(), "opce-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            Master.IniPath = dir;
            Master.IniFile = dir + "OrderPlusCe.ini.txt";
            Master.dbFile = dir + "fendalia.sdf";
            Master.costr = "Data Source='" + Master.dbFile + "'; LCID=1032; Password='';";
            return dir;
        }

        /// <summary>A fresh folder, the order server on loopback with a fresh copy of its seed,
        /// and the local tables filled from it as File > Sync all does.</summary>
        public static string Synced()
        {
            string dir = Fresh();
            if (Server != null) Server.Stop();
            Server = new OrderServer.Server(dir + "server.db", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.sql"));
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server.Start(port);
            Master.hostIP = "127.0.0.1:" + port;
            Master.syncUsr = "1";
            Master.syncPwd = "1";
            Ui.Run(() =>
            {
                Form1.checkForDatabase(false);
                var fs = new FormSync();
                fs.checkAll();
                fs.Show();
                fs.buttonSync_Click(null, null);
                fs.Dispose();
            });
            return dir;
        }

        /// <summary>Runs SQL with values @p0, @p1… on the device's database; the first cell of the answer.</summary>
        public static object DeviceSql(string sql, params object[] args)
        {
            Master.connect();
            var cmd = Master.createCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++) cmd.Parameters.Add("@p" + i, args[i]);
            return cmd.ExecuteScalar();
        }

        /// <summary>Runs SQL with values @p0, @p1… on the order server's database, as another device's
        /// orders would get there; the first cell of the answer, integers as Int32.</summary>
        public static object ServerSql(string sql, params object[] args)
        {
            using (var c = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Server.DbFile))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = sql;
                    for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new Mono.Data.Sqlite.SqliteParameter("@p" + i, args[i]));
                    object o = cmd.ExecuteScalar();
                    return o is long l ? (object)(int)l : o;
                }
            }
        }

        /// <summary>Waiter login on the keypad as Form1 runs it: seller id, password, table code.</summary>
        public static FormKeypad Login(string seller, string password, string table)
        {
            FormKeypad k = null;
            Ui.Run(() =>
            {
                k = new FormKeypad();
                k.level = 0;
                Enter(k, seller, password, table);
            });
            return k;
        }

        /// <summary>Keys each input into the keypad with OK.</summary>
        public static void Enter(FormKeypad k, params string[] inputs)
        {
            foreach (string s in inputs)
            {
                k.input = s;
                Ui.Invoke(k, "ButtonOk_Click");
            }
        }
    }
}
