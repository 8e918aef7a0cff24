// Stand-in for the order server: a small replacement of the HTTP order server the handheld
// program talks to (http://<host>/ishop/ishop_xml.php and restau_x2.php), written from the
// program's callers for development and tests. It is not the real server.
//
// ishop_xml.php  POST RESELID, REPASS, QUERY, PARAM1..n: runs the SELECT (its ? marks bound to
//                PARAM1..n in order) and answers the rows as DataSet XML with inline schema.
//                Refusals answer an HTTP error whose status text says why.
// restau_x2.php  POST SYNCID, REPASS, TODO and the caller's fields: answers KEY=VALUE lines
//                (CRLF); a refusal answers one "ERROR=<why>" line and no ORDERID.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using Mono.Data.Sqlite;

namespace OrderServer
{
    public class Server
    {
        // order_main.STATE values: the open ones are those the program lists as pending.
        const string OpenStates = "(9999,4,9,10)";
        /// <summary>
        /// New orders get this state. It is one of OpenStates, so FindOpenOrder and SplitSource
        /// find those orders until a receipt or payout changes their state.
        /// </summary>
        const int StateOpen = 4;
        /// <summary>
        /// None of 110, 111 or 112 is in OpenStates, so once an order gets one of these states,
        /// FindOpenOrder refuses it by ORDERID and no longer finds it by LOCALID.
        /// </summary>
        const int StatePaid = 110;          // 111 self-delivery, 112 treat (110 + INHOUSE)

        /// <summary>
        /// Built once by the constructor; Open makes a new connection from it each time.
        /// </summary>
        readonly string connStr;
        /// <summary>
        /// Held by Handle for the whole of a request's database work, so requests never touch the
        /// file at the same time.
        /// </summary>
        readonly object dbLock = new object();
        /// <summary>
        /// Set by Start; Stop closes it and sets it back to null.
        /// </summary>
        HttpListener listener;
        Thread loop;

        /// <summary>Full path of the SQLite database file.</summary>
        public string DbFile { get; }

        /// <summary>When set, one line per request is written here.</summary>
        public TextWriter Log { get; set; }

        /// <summary>Uses dbFile; when it does not exist it is created from seed.sql beside this assembly.</summary>
        public Server(string dbFile)
            : this(dbFile, Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.sql"))
        {
        }

        /// <summary>Uses dbFile; when it does not exist it is created from seedFile.</summary>
        public Server(string dbFile, string seedFile)
        {
            // Made absolute against the current directory at construction, so a later change of
            // directory does not move the database.
            DbFile = Path.GetFullPath(dbFile);
            connStr = "Data Source=" + DbFile + ";Version=3;";
            // Seeding happens only when the file is missing; an existing file, even an empty one,
            // is used as it is.
            if (!File.Exists(DbFile))
            {
                Seed(seedFile);
            }
        }

        void Seed(string seedFile)
        {
            // The script is read before any connection is opened, so a missing seed file throws
            // before a database file is created.
            string script = File.ReadAllText(seedFile, Encoding.UTF8);
            try
            {
                // Opening the connection is what creates the new database file.
                using (var c = Open())
                using (var tx = c.BeginTransaction())
                using (var cmd = c.CreateCommand())
                {
                    // The whole script runs as one command inside the transaction.
                    cmd.CommandText = script;
                    cmd.ExecuteNonQuery();
                    tx.Commit();
                }
            }
            catch
            {
                // a half-made database would not be seeded again
                SqliteConnection.ClearAllPools();
                // Pooled connections are cleared first, because one of them could still be holding
                // the file open.
                File.Delete(DbFile);
                // Rethrows, so the constructor fails and no Server is made over a database that is
                // not there.
                throw;
            }
        }

        /// <summary>
        /// Returns an open connection that the caller owns and must dispose.
        /// </summary>
        SqliteConnection Open()
        {
            var c = new SqliteConnection(connStr);
            c.Open();
            return c;
        }

        /// <summary>Serves http://127.0.0.1:port/ishop/ on a background thread.</summary>
        public void Start(int port)
        {
            listener = new HttpListener();
            // Only the loopback address is bound, so only this machine can reach the pages.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/ishop/");
            listener.Start();
            // A background thread does not keep the process alive once Main returns.
            loop = new Thread(Serve) { IsBackground = true, Name = "OrderServer" };
            loop.Start();
        }

        /// <summary>
        /// Returns at once when Start was never called or Stop already ran.
        /// </summary>
        public void Stop()
        {
            if (listener == null) return;
            // Closing the listener makes the blocked GetContext in Serve throw, which ends the
            // loop.
            listener.Close();
            // Waits at most five seconds for Serve to end.
            loop.Join(5000);
            listener = null;
        }

        void Serve()
        {
            // Takes a local copy because Stop sets the field to null while this loop may still be
            // running; the copy still refers to the closed listener, whose GetContext then throws.
            HttpListener l = listener;
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    // Blocks until a request arrives. Requests are handled one after another,
                    // never in parallel.
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    // Any exception here ends the loop, not only the one thrown when the listener
                    // is closed.
                    return;     // listener closed
                }
                try
                {
                    // When Handle throws, the error is logged and the loop goes on with the next
                    // request.
                    Handle(ctx);
                }
                catch (Exception ex)
                {
                    Log?.WriteLine("error: " + ex.Message);
                }
            }
        }

        //----------------------------------------------------------------- HTTP

        class Reply
        {
            public int Status = 200;
            public string StatusText = "OK";
            public string ContentType = "text/plain; charset=utf-8";
            /// <summary>
            /// Every path that builds a Reply sets Body, because Handle reads its Length.
            /// </summary>
            public byte[] Body;
        }

        /// <summary>A request refused for a reason the caller should see.</summary>
        class Refusal : Exception
        {
            /// <summary>
            /// Thrown by the helpers when a request is refused. RestauX2 turns it into an ERROR
            /// line and rolls back; anywhere else it reaches Handle's catch and becomes a 500.
            /// </summary>
            public Refusal(string why) : base(why) { }
        }

        void Handle(HttpListenerContext ctx)
        {
            string page = ctx.Request.Url.AbsolutePath;
            // Only the text after the last '/' counts. For example, "/ishop/ishop_xml.php" gives
            // "ishop_xml.php".
            page = page.Substring(page.LastIndexOf('/') + 1);
            string body;
            // The body is read as UTF-8 and parsed as form fields, whatever the method or content
            // type. The URL's query string is not read.
            using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                body = sr.ReadToEnd();
            }
            NameValueCollection f = HttpUtility.ParseQueryString(body, Encoding.UTF8);

            Reply r;
            try
            {
                // Holding the lock and using a new connection for each request keeps transactions
                // of different requests apart.
                lock (dbLock)
                {
                    using (var c = Open())
                    {
                        if (page == "ishop_xml.php") r = IshopXml(c, f);
                        else if (page == "restau_x2.php") r = Text(RestauX2(c, f));
                        else r = Error(404, "Not found");
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is flattened to one line because it becomes the HTTP status text.
                r = Error(500, OneLine(ex.Message));
            }
            // For a successful XML answer only the word "xml" is logged; for any other answer the
            // body is logged, flattened to one line.
            Log?.WriteLine(page + (f["TODO"] != null ? " TODO " + f["TODO"] : "") + " -> " + r.Status + " " +
                           (r.Status == 200 && page == "ishop_xml.php" ? "xml" : OneLine(Encoding.UTF8.GetString(r.Body))));

            HttpListenerResponse resp = ctx.Response;
            resp.StatusCode = r.Status;
            resp.StatusDescription = r.StatusText;
            resp.ContentType = r.ContentType;
            // The length is set before the body is written.
            resp.ContentLength64 = r.Body.Length;
            resp.OutputStream.Write(r.Body, 0, r.Body.Length);
            resp.Close();
        }

        static string OneLine(string s)
        {
            return s.Replace("\r", " ").Replace("\n", " ").Trim();
        }

        static Reply Text(string s)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(s) };
        }

        static Reply Error(int status, string why)
        {
            // The reason goes both into the status text and into the body, followed by CRLF.
            return new Reply { Status = status, StatusText = why, Body = Encoding.UTF8.GetBytes(why + "\r\n") };
        }

        //----------------------------------------------------------------- SQL helpers

        static SqliteCommand Cmd(SqliteConnection c, string sql, object[] args)
        {
            // The caller disposes the command.
            var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are bound by position as @p0, @p1 and so on, so the SQL must use these
                // names. A null argument becomes SQL NULL.
                cmd.Parameters.Add(new SqliteParameter("@p" + i, args[i] ?? DBNull.Value));
            }
            return cmd;
        }

        static object Scalar(SqliteConnection c, string sql, params object[] args)
        {
            using (var cmd = Cmd(c, sql, args))
            {
                object o = cmd.ExecuteScalar();
                // A missing row and a NULL value both come back as null. For example, MAX over no
                // rows gives NULL, so the result is null.
                return o == DBNull.Value ? null : o;
            }
        }

        static int Exec(SqliteConnection c, string sql, params object[] args)
        {
            using (var cmd = Cmd(c, sql, args))
            {
                // Returns the number of rows affected. MoveTable and Split use it to find out that
                // no row matched.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>AGENTID of the reseller with that id and password, or -1.</summary>
        static int ResellerAgent(SqliteConnection c, string id, string pwd)
        {
            int rid;
            // The id is trimmed and parsed as an invariant integer. A missing field or a
            // non-number gives -1 before any query runs.
            if (id == null || pwd == null || !int.TryParse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out rid))
                return -1;
            // The password must equal the stored one exactly, as SQL "=" compares text.
            object o = Scalar(c, "SELECT AGENTID FROM reseller WHERE RESELID=@p0 AND PASSWD=@p1", rid, pwd);
            // No match, or a NULL AGENTID, gives -1.
            return o == null ? -1 : Convert.ToInt32(o);
        }

        static int Int(NameValueCollection f, string key)
        {
            int v;
            string s = f[key];
            // Surrounding spaces are allowed, so " 12 " gives 12. A missing or non-integer field
            // is refused.
            if (s == null || !int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                throw new Refusal("bad or missing " + key);
            return v;
        }

        static int Int(NameValueCollection f, string key, int dflt)
        {
            string s = f[key];
            // A missing or empty field gives dflt, but a present field that is not an integer is
            // still refused. For example, ORDERID="" gives 0, and ORDERID="x" is refused.
            return string.IsNullOrEmpty(s) ? dflt : Int(f, key);
        }

        // The program formats numbers with the device's culture, so "1,5" is read as 1.5 too.
        static decimal Dec(NameValueCollection f, string key)
        {
            decimal v;
            string s = (f[key] ?? "").Trim();
            // A missing or empty field gives 0.
            if (s.Length == 0) return 0m;
            // A comma becomes the decimal point only when there is no '.'. So "1,5" gives 1.5 and
            // "1,234" gives 1.234; "1.234,5" keeps its comma and fails to parse, because
            // NumberStyles.Float does not allow group separators.
            if (s.IndexOf('.') < 0) s = s.Replace(',', '.');
            if (!decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                throw new Refusal("bad " + key);
            return v;
        }

        //----------------------------------------------------------------- ishop_xml.php

        Reply IshopXml(SqliteConnection c, NameValueCollection f)
        {
            // The credentials only gate access; the reseller's agent does not limit which rows the
            // query can see.
            if (ResellerAgent(c, f["RESELID"], f["REPASS"]) < 0)
                return Error(403, "Wrong RESELID or REPASS");
            string q = (f["QUERY"] ?? "").Trim();
            // Only the start of the text is checked, and case does not matter, so "select ..." is
            // accepted too.
            if (!q.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                return Error(400, "Only a SELECT query is answered");

            var t = new DataTable("Table");
            try
            {
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = q;
                    // Reads PARAM1, PARAM2 and so on until the first one that is missing, so a gap
                    // drops every later parameter. The parameters have no names and bind in order.
                    for (int k = 1; f["PARAM" + k] != null; k++)
                    {
                        cmd.Parameters.Add(new SqliteParameter { Value = f["PARAM" + k] });
                    }
                    using (var rd = cmd.ExecuteReader())
                    {
                        int n = rd.FieldCount;
                        var types = new Type[n];
                        for (int i = 0; i < n; i++)
                        {
                            // The declared type of each result column decides its DataTable type.
                            // An expression column has no declared type and gets null here.
                            types[i] = DeclaredType(rd.GetDataTypeName(i));
                        }
                        // All rows are buffered first, so that an expression column can take its
                        // type from its values before the table's columns are made.
                        var rows = new List<object[]>();
                        while (rd.Read())
                        {
                            var v = new object[n];
                            rd.GetValues(v);
                            rows.Add(v);
                        }
                        for (int i = 0; i < n; i++)
                        {
                            // a column without a declared type (an expression) takes its values' type
                            Type ty = types[i];
                            // Takes the type of the first non-NULL value in the column.
                            for (int j = 0; ty == null && j < rows.Count; j++)
                            {
                                if (rows[j][i] != DBNull.Value) ty = rows[j][i].GetType();
                            }
                            // A column with no declared type whose values are all NULL becomes
                            // string.
                            types[i] = ty ?? typeof(string);
                            t.Columns.Add(rd.GetName(i), types[i]);
                        }
                        foreach (object[] v in rows)
                        {
                            for (int i = 0; i < n; i++)
                            {
                                // Values are converted to the column type. For example, SQLite
                                // gives a long for a column declared INT, and the long becomes an
                                // int; a value that does not fit throws and the request answers
                                // 400.
                                if (v[i] != DBNull.Value && v[i].GetType() != types[i])
                                    v[i] = Convert.ChangeType(v[i], types[i], CultureInfo.InvariantCulture);
                            }
                            t.Rows.Add(v);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure of the query or of the conversion answers 400, with the reason as
                // the status text.
                return Error(400, OneLine("Query failed: " + ex.Message));
            }

            var ds = new DataSet("NewDataSet");
            ds.Tables.Add(t);
            var ms = new MemoryStream();
            // UTF-8 is written without a byte-order mark.
            var xs = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            using (XmlWriter xw = XmlWriter.Create(ms, xs))
            {
                // The schema goes inline ahead of the rows, so the reader can rebuild the column
                // types.
                ds.WriteXml(xw, XmlWriteMode.WriteSchema);
            }
            // Disposing the writer above flushed it, so the stream holds the whole document.
            return new Reply { ContentType = "text/xml; charset=utf-8", Body = ms.ToArray() };
        }

        /// <summary>The .NET type SQL CE gives a column of that declared type; null when undeclared.</summary>
        static Type DeclaredType(string decl)
        {
            // Undeclared, for example an expression column, gives null, and IshopXml then looks at
            // the values.
            if (string.IsNullOrEmpty(decl)) return null;
            string d = decl.ToUpperInvariant();
            int p = d.IndexOf('(');
            // The size is dropped. For example, "DECIMAL(10,2)" becomes "DECIMAL", and
            // "NVARCHAR(50)" becomes "NVARCHAR".
            if (p >= 0) d = d.Substring(0, p);
            switch (d.Trim())
            {
                case "INT":
                case "INTEGER": return typeof(int);
                case "SMALLINT": return typeof(short);
                case "TINYINT": return typeof(byte);
                case "BIGINT": return typeof(long);
                case "NUMERIC":
                case "DECIMAL": return typeof(decimal);
                case "REAL":
                case "FLOAT":
                case "DOUBLE": return typeof(double);
                case "DATETIME": return typeof(DateTime);
                // Every other declared type, for example TEXT or NVARCHAR, maps to string.
                default: return typeof(string);
            }
        }

        //----------------------------------------------------------------- restau_x2.php

        string RestauX2(SqliteConnection c, NameValueCollection f)
        {
            // SYNCID is checked as a reseller id, the same way as RESELID on the other page.
            int agent = ResellerAgent(c, f["SYNCID"], f["REPASS"]);
            // Refusals on this page still answer HTTP 200; the caller reads the ERROR line.
            if (agent < 0) return "ERROR=wrong SYNCID or REPASS\r\n";
            using (var tx = c.BeginTransaction())
            {
                string reply;
                try
                {
                    switch (f["TODO"])
                    {
                        case "1": reply = ExecuteOrder(c, f, agent); break;
                        case "2": reply = IssueReceipt(c, f, agent); break;
                        case "3": reply = Payout(c, f, agent); break;
                        case "4": reply = Analysis(c, f, agent); break;
                        case "5": reply = MoveTable(c, f, agent); break;
                        case "6": reply = Split(c, f, agent); break;
                        // Returns before the commit, so disposing the transaction rolls back
                        // whatever was done.
                        default: return "ERROR=unknown TODO " + f["TODO"] + "\r\n";
                    }
                }
                catch (Refusal r)
                {
                    // An exception other than Refusal also leaves without a commit, and Handle
                    // turns it into a 500.
                    return "ERROR=" + r.Message + "\r\n";       // rolled back
                }
                // The commit comes only after every step succeeded, so a request that fails on one
                // line leaves none of its changes.
                tx.Commit();
                return reply;
            }
        }

        /// <summary>
        /// The open order the request is about: by ORDERID when it is above 0, else the latest open
        /// order the device posted under LOCALID (0 when there is none).
        /// </summary>
        static int FindOpenOrder(SqliteConnection c, int agent, int orderId, int localId)
        {
            if (orderId > 0)
            {
                // The order must belong to this agent.
                object st = Scalar(c, "SELECT STATE FROM order_main WHERE ORDERID=@p0 AND AGENTID=@p1", orderId, agent);
                if (st == null) throw new Refusal("unknown order " + orderId);
                int s = Convert.ToInt32(st);
                // The same open states as in OpenStates, written out here.
                if (s != 9999 && s != 4 && s != 9 && s != 10) throw new Refusal("order " + orderId + " is closed");
                return orderId;
            }
            // A LOCALID of 0 stands for no local order, so nothing is searched.
            if (localId == 0) return 0;
            // MAX picks the newest of several open orders under one LOCALID. With none, MAX gives
            // NULL, which comes back as null and then 0.
            object o = Scalar(c, "SELECT MAX(ORDERID) FROM order_main WHERE AGENTID=@p0 AND LOCALID=@p1 AND STATE IN " + OpenStates,
                              agent, localId);
            return o == null ? 0 : Convert.ToInt32(o);
        }

        static int RequireOrder(SqliteConnection c, NameValueCollection f, int agent)
        {
            // Both ORDERID and LOCALID are optional here; when both are missing or 0, the order is
            // not found and the request is refused.
            int oid = FindOpenOrder(c, agent, Int(f, "ORDERID", 0), Int(f, "LOCALID", 0));
            if (oid == 0) throw new Refusal("unknown order (LOCALID " + f["LOCALID"] + ")");
            return oid;
        }

        static int NewOrder(SqliteConnection c, int agent, string login, int reselId, int localId, decimal discount,
                            string room, string account, int prList)
        {
            // New orders are inserted with ORDTYPE 0 and the open state.
            Exec(c, @"INSERT INTO order_main
(AGENTID, ORDTYPE, STATE, MBR_LOGIN, LOGTIME, RE_RESELID, LOCALID, DISCOUNT, ROOMNR, RACCOUNT, PRLISTNO)
VALUES (@p0, 0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                 agent, StateOpen, login, DateTime.Now, reselId, localId, discount, room, account, prList);
            // Returns the rowid SQLite gave the inserted row, read on the same connection, as the
            // new order's id.
            return Convert.ToInt32(Scalar(c, "SELECT last_insert_rowid()"));
        }

        // In hotel mode (agent_main VALUECALCMETHOD 1) sent lines are charged to the room at once.
        static bool HotelMode(SqliteConnection c)
        {
            // A missing setting, or any value other than 1, means not hotel mode.
            object o = Scalar(c, "SELECT PVALUE FROM agent_main WHERE PNAME='VALUECALCMETHOD'");
            return o != null && o.ToString().Trim() == "1";
        }

        /// <summary>TODO 1: store the posted lines, in a new order when there is none yet.</summary>
        static string ExecuteOrder(SqliteConnection c, NameValueCollection f, int agent)
        {
            // LOCALID is required here, unlike in RequireOrder.
            int localId = Int(f, "LOCALID");
            // A missing DISCOUNT gives 0, which for an existing order replaces the stored
            // discount.
            decimal discount = Dec(f, "DISCOUNT");
            int oid = FindOpenOrder(c, agent, Int(f, "ORDERID", 0), localId);
            if (oid == 0)
            {
                oid = NewOrder(c, agent, f["MBR_LOGIN"] ?? "", Int(f, "RESELID", 0), localId, discount,
                               f["FILOROOM"] ?? "", f["FILOACCOUNT"] ?? "", Int(f, "FILOPRLIST", 0));
            }
            else
            {
                Exec(c, "UPDATE order_main SET DISCOUNT=@p0 WHERE ORDERID=@p1", discount, oid);
            }
            // In hotel mode the lines are stored as printed (1); otherwise as not printed (0).
            int printed = HotelMode(c) ? 1 : 0;
            var sb = new StringBuilder("ORDERID=" + oid + "\r\n");
            // A posted line number that the server order already has (added meanwhile by another
            // device) is stored under the next free number; the answer keeps the device's number.
            var lineOf = new Dictionary<int, int>();
            // The highest line number the server order has so far, 0 when it has none.
            int max = Convert.ToInt32(Scalar(c, "SELECT COALESCE(MAX(ORDLINE),0) FROM order_line WHERE ORDERID=@p0", oid));
            DateTime now = DateTime.Now;
            // Reads ORDLINE[0], ORDLINE[1] and so on until the first index that is missing.
            for (int i = 0; f["ORDLINE[" + i + "]"] != null; i++)
            {
                string ix = "[" + i + "]";
                int line = Int(f, "ORDLINE" + ix);
                int sub = Int(f, "SUBID" + ix, 0);
                int srv;
                if (!lineOf.TryGetValue(line, out srv))
                {
                    bool taken = Convert.ToInt32(Scalar(c, "SELECT COUNT(*) FROM order_line WHERE ORDERID=@p0 AND ORDLINE=@p1",
                                                        oid, line)) > 0;
                    srv = taken ? max + 1 : line;
                    max = Math.Max(max, srv);
                    lineOf[line] = srv;
                }
                // Every line is stored with STATE 1 and the same LOGTIME.
                Exec(c, @"INSERT INTO order_line
(ORDERID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, GTPRICE, DISC, COMMENTS, PRINTED, STATE, LOGTIME)
VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, 1, @p10)",
                     oid, srv, sub, f["ICODE" + ix] ?? "", f["ISUBCODE" + ix] ?? "", Dec(f, "QUANTITY" + ix),
                     Dec(f, "PRICE" + ix), Dec(f, "DISC" + ix), f["COMMENTS" + ix] ?? "", printed, now);
                if (sub == 0)
                {
                    // Only main lines are answered, under the device's number. For example,
                    // "ORDLINE=2/1/0" when not in hotel mode.
                    sb.Append("ORDLINE=" + line + "/1/" + printed + "\r\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>TODO 2: the LINES get a receipt; INHOUSE 1 (self-delivery) or 2 (treat) also ends the order.</summary>
        static string IssueReceipt(SqliteConnection c, NameValueCollection f, int agent)
        {
            int oid = RequireOrder(c, f, agent);
            int inHouse = Int(f, "INHOUSE", 0);
            // Only 0, 1 or 2 are accepted.
            if (inHouse < 0 || inHouse > 2) throw new Refusal("bad INHOUSE " + inHouse);
            int usr = 0;
            if (inHouse > 0)
            {
                // USR and PWD are checked as reseller credentials, and the USR number is stored
                // with the order.
                if (ResellerAgent(c, f["USR"], f["PWD"]) < 0) throw new Refusal("wrong USR or PWD");
                usr = Int(f, "USR");
            }
            // LINES is a colon list such as "1:3:4"; empty entries are skipped.
            foreach (string s in (f["LINES"] ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int line;
                if (!int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out line))
                    throw new Refusal("bad LINES");
                // Every row of that line number is marked, sub-lines included. A line number the
                // order does not have changes nothing and is not refused.
                Exec(c, "UPDATE order_line SET PRINTED=1 WHERE ORDERID=@p0 AND ORDLINE=@p1 AND STATE>0", oid, line);
            }
            if (inHouse > 0)
            {
                // The state becomes 111 or 112, which ends the order. With INHOUSE 0 only the
                // lines are marked.
                Exec(c, "UPDATE order_main SET STATE=@p0, INHOUSE=@p1, INHOUSE_USR=@p2, CLOSETIME=@p3 WHERE ORDERID=@p4",
                     StatePaid + inHouse, inHouse, usr, DateTime.Now, oid);
            }
            return "ORDERID=" + oid + "\r\n";
        }

        /// <summary>TODO 3: record the payment and end the order.</summary>
        static string Payout(SqliteConnection c, NameValueCollection f, int agent)
        {
            int oid = RequireOrder(c, f, agent);
            // Every field is taken from the request. A missing VALUE, CASH or DISCOUNT gives 0,
            // and a missing ROOMNR or RACCOUNT gives an empty text, and these overwrite what the
            // order had.
            Exec(c, @"UPDATE order_main SET STATE=@p0, PAYVALUE=@p1, CASH=@p2, PAYMETHOD=@p3, ROOMNR=@p4, RACCOUNT=@p5,
DISCOUNT=@p6, CLOSETIME=@p7 WHERE ORDERID=@p8",
                 StatePaid, Dec(f, "VALUE"), Dec(f, "CASH"), Int(f, "PAYMETHOD", 0), f["ROOMNR"] ?? "", f["RACCOUNT"] ?? "",
                 Dec(f, "DISCOUNT"), DateTime.Now, oid);
            return "ORDERID=" + oid + "\r\n";
        }

        /// <summary>
        /// TODO 4: the analysis (pre-bill) of the order's sent lines: their value, counted as the
        /// program counts it (extras add or take off their price), is stored with its time.
        /// </summary>
        static string Analysis(SqliteConnection c, NameValueCollection f, int agent)
        {
            int oid = RequireOrder(c, f, agent);
            // A NULL discount reaches Convert.ToDecimal as null and gives 0.
            decimal discount = Convert.ToDecimal(Scalar(c, "SELECT DISCOUNT FROM order_main WHERE ORDERID=@p0", oid));
            decimal total = 0m, qty = 0m, price = 0m;
            // int.MinValue marks that no main line has been read yet.
            int line = int.MinValue;
            using (var cmd = Cmd(c, "SELECT ORDLINE, SUBID, QUANTITY, GTPRICE FROM order_line WHERE ORDERID=@p0 AND STATE>0 ORDER BY ORDLINE, SUBID",
                                 new object[] { oid }))
            using (var rd = cmd.ExecuteReader())
            {
                // Rows come sorted by line, then by SUBID, so each main line is read ahead of its
                // sub-lines.
                while (rd.Read())
                {
                    int l = Convert.ToInt32(rd["ORDLINE"]);
                    decimal q = Convert.ToDecimal(rd["QUANTITY"]), p = Convert.ToDecimal(rd["GTPRICE"]);
                    if (Convert.ToInt32(rd["SUBID"]) == 0)
                    {
                        // A new main line closes the previous one: its quantity times its unit
                        // price, less the discount, rounded to cents.
                        if (line != int.MinValue) total += Math.Round(qty * price * (1 - discount / 100m), 2);
                        line = l; qty = q; price = p;
                    }
                    else if (l == line)
                    {
                        // An extra with a positive quantity adds its price once to the main line's
                        // unit price; otherwise it takes the price off. Its own quantity does not
                        // multiply. For example, with a 10 discount, quantity 2 at 5.00, one extra
                        // of +0.50 and one of -0.20 give 2 × 5.30 × 0.9 = 9.54.
                        price += q > 0 ? p : -p;
                    }
                }
            }
            // Closes the last line, which no later main line did.
            if (line != int.MinValue) total += Math.Round(qty * price * (1 - discount / 100m), 2);
            Exec(c, "UPDATE order_main SET ANAVALUE=@p0, ANATIME=@p1 WHERE ORDERID=@p2", total, DateTime.Now, oid);
            return "ORDERID=" + oid + "\r\n";
        }

        /// <summary>TODO 5: the order moves from table OLD_LOGIN to table MBR_LOGIN.</summary>
        static string MoveTable(SqliteConnection c, NameValueCollection f, int agent)
        {
            int oid = RequireOrder(c, f, agent);
            string to = f["MBR_LOGIN"] ?? "", from = f["OLD_LOGIN"] ?? "";
            // The target table must exist.
            if (Scalar(c, "SELECT LOGIN FROM ishop_mbr WHERE LOGIN=@p0", to) == null)
                throw new Refusal("unknown table " + to);
            // The order moves only when it is at OLD_LOGIN now. Moving it to the table it is
            // already at still succeeds.
            if (Exec(c, "UPDATE order_main SET MBR_LOGIN=@p0 WHERE ORDERID=@p1 AND MBR_LOGIN=@p2", to, oid, from) == 0)
                throw new Refusal("order " + oid + " is not at table " + from);
            return "ORDERID=" + oid + "\r\n";
        }

        /// <summary>
        /// TODO 6: split. Each FXX[i] works on the sent line LOCALID[i]/ORDLINE[i]:
        /// 1 sets its quantity to QUA[i]; 2 moves the whole line (with its sub-lines) to
        /// LOCALID2[i]/ORDLINE2[i]; 3 copies the main line there with quantity QUA[i]; 4 copies its
        /// sub-line SUBID[i] there as SUBID2[i]. A LOCALID2 without an open server order gets a new
        /// one, reported as LTOFX=localid;orderid.
        /// </summary>
        string Split(SqliteConnection c, NameValueCollection f, int agent)
        {
            // Kept for the whole request, so a target order made by one item is found again by
            // later items, as a target or as a source.
            var orders = new Dictionary<int, int>();        // device LOCALID -> server ORDERID
            var targets = new List<int>();                  // LOCALID2 values, in order of first use
            string login = f["MBR_LOGIN"] ?? "";
            for (int i = 0; f["FXX[" + i + "]"] != null; i++)
            {
                string ix = "[" + i + "]";
                int fx = Int(f, "FXX" + ix);
                // The source order is found for each item, even for FXX 1.
                int src = SplitSource(c, f, agent, Int(f, "LOCALID" + ix), login, orders);
                int line = Int(f, "ORDLINE" + ix);
                if (fx == 1)
                {
                    // Only the main line (SUBID 0) gets the new quantity.
                    if (Exec(c, "UPDATE order_line SET QUANTITY=@p0 WHERE ORDERID=@p1 AND ORDLINE=@p2 AND SUBID=0",
                             Dec(f, "QUA" + ix), src, line) == 0)
                        throw new Refusal("unknown line " + line + " of order " + src);
                    continue;
                }
                // Checked after the FXX 1 case, so any value other than 1 to 4 is refused here.
                if (fx < 1 || fx > 4) throw new Refusal("bad FXX" + ix);
                int local2 = Int(f, "LOCALID2" + ix);
                int line2 = Int(f, "ORDLINE2" + ix);
                int dst;
                if (!orders.TryGetValue(local2, out dst))
                {
                    // A target LOCALID that has no open order gets a new one, at the source
                    // order's table rather than at MBR_LOGIN.
                    dst = FindOpenOrder(c, agent, 0, local2);
                    if (dst == 0)
                    {
                        dst = NewOrder(c, agent, (string)Scalar(c, "SELECT MBR_LOGIN FROM order_main WHERE ORDERID=@p0", src),
                                       Int(f, "RESELID", 0), local2, Dec(f, "DISCOUNT"), f["FILOROOM"] ?? "",
                                       f["FILOACCOUNT"] ?? "", Int(f, "FILOPRLIST", 0));
                    }
                    orders[local2] = dst;
                    // Each target LOCALID is listed once, whether its order was found or newly
                    // made.
                    targets.Add(local2);
                }
                int n;
                if (fx == 2)
                {
                    // The main line and all its sub-lines move, renumbered to line2, and keep
                    // their SUBIDs.
                    n = Exec(c, "UPDATE order_line SET ORDERID=@p0, ORDLINE=@p1 WHERE ORDERID=@p2 AND ORDLINE=@p3",
                             dst, line2, src, line);
                }
                else if (fx == 3)
                {
                    // Copies the main line with the new quantity, keeping its prices, PRINTED,
                    // STATE and LOGTIME.
                    n = Exec(c, @"INSERT INTO order_line
(ORDERID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, GTPRICE, DISC, COMMENTS, PRINTED, STATE, LOGTIME)
SELECT @p0, @p1, 0, ICODE, ISUBCODE, @p2, GTPRICE, DISC, COMMENTS, PRINTED, STATE, LOGTIME
FROM order_line WHERE ORDERID=@p3 AND ORDLINE=@p4 AND SUBID=0",
                             dst, line2, Dec(f, "QUA" + ix), src, line);
                }
                else
                {
                    // Copies one sub-line under line2 as SUBID2.
                    n = Exec(c, @"INSERT INTO order_line
(ORDERID, ORDLINE, SUBID, ICODE, ISUBCODE, QUANTITY, GTPRICE, DISC, COMMENTS, PRINTED, STATE, LOGTIME)
SELECT @p0, @p1, @p2, ICODE, ISUBCODE, QUANTITY, GTPRICE, DISC, COMMENTS, PRINTED, STATE, LOGTIME
FROM order_line WHERE ORDERID=@p3 AND ORDLINE=@p4 AND SUBID=@p5",
                             dst, line2, Int(f, "SUBID2" + ix), src, line, Int(f, "SUBID" + ix));
                }
                // When no row matched, the item is refused and the whole split is rolled back.
                if (n == 0) throw new Refusal("unknown line " + line + " of order " + src);
            }
            var sb = new StringBuilder("DONE=1\r\n");
            foreach (int local2 in targets)
            {
                // For example, "LTOFX=7;42" maps device order 7 to server order 42, in the order
                // the targets were first used.
                sb.Append("LTOFX=" + local2 + ";" + orders[local2] + "\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The server order of the device's LOCALID; when the device got the order from the server
        /// list (so the server knows another LOCALID), the only open order at the table.
        /// </summary>
        static int SplitSource(SqliteConnection c, NameValueCollection f, int agent, int localId, string login,
                               Dictionary<int, int> orders)
        {
            int oid;
            // A LOCALID already found in this request is not looked up again.
            if (orders.TryGetValue(localId, out oid)) return oid;
            oid = FindOpenOrder(c, agent, 0, localId);
            if (oid == 0)
            {
                // Looks for the open orders this agent has at the table.
                using (var cmd = Cmd(c, "SELECT ORDERID FROM order_main WHERE AGENTID=@p0 AND MBR_LOGIN=@p1 AND STATE IN " + OpenStates,
                                     new object[] { agent, login }))
                using (var rd = cmd.ExecuteReader())
                {
                    if (rd.Read()) oid = Convert.ToInt32(rd[0]);
                    // The source is found only when exactly one open order is at the table; none,
                    // or a second row, is refused.
                    if (oid == 0 || rd.Read()) throw new Refusal("unknown order (LOCALID " + localId + ")");
                }
            }
            // Cached, so later items with the same LOCALID use the same server order.
            orders[localId] = oid;
            return oid;
        }
    }
}
