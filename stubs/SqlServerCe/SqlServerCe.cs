// Replacement for System.Data.SqlServerCe on SQLite: only the members the program calls, handing
// the work to Mono.Data.Sqlite. The SQL in src/ is kept as written; SqlCeCommand.Translate turns
// what SQLite lacks into SQLite, and values come back typed as SQL Server CE returns them.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum ResultSetOptions { None = 0 }

    public class SqlCeEngine : IDisposable
    {
        string file;
        public SqlCeEngine(string connectionString) { file = SqlCeConnection.FileOf(connectionString); }
        public void CreateDatabase() { SqliteConnection.CreateFile(file); }
        public void Dispose() { }
    }

    public class SqlCeConnection : IDisposable
    {
        internal SqliteConnection Inner;

        // LCID and Password have no SQLite counterpart and are dropped.
        public SqlCeConnection(string connectionString)
        {
            Inner = new SqliteConnection("Data Source=" + FileOf(connectionString));
        }

        // Data Source='.\fendalia.sdf' -> ./fendalia.sdf
        internal static string FileOf(string cs)
        {
            Match m = Regex.Match(cs, @"Data Source\s*=\s*(?:'([^']*)'|([^;]*))", RegexOptions.IgnoreCase);
            string f = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value.Trim();
            return f.Replace('\\', '/');
        }

        public ConnectionState State { get { return Inner.State; } }
        public void Open() { Inner.Open(); }
        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
        public SqlCeCommand CreateCommand() { return new SqlCeCommand { Connection = this }; }
        public SqlCeTransaction BeginTransaction() { return new SqlCeTransaction(Inner.BeginTransaction()); }
    }

    // SQLite keeps one transaction per connection, so every command on the connection runs in it,
    // whether or not its Transaction is set.
    public class SqlCeTransaction : IDisposable
    {
        SqliteTransaction inner;
        internal SqlCeTransaction(SqliteTransaction t) { inner = t; }
        public void Commit() { inner.Commit(); }
        public void Rollback() { inner.Rollback(); }
        public void Dispose() { inner.Dispose(); }
    }

    public class SqlCeParameter
    {
        public string ParameterName;
        public SqlDbType SqlDbType;
        public int Size;
        public object Value;
        public SqlCeParameter(string name, object value) { ParameterName = name; Value = value; }
        public SqlCeParameter(string name, SqlDbType type) { ParameterName = name; SqlDbType = type; }
        public SqlCeParameter(string name, SqlDbType type, int size) : this(name, type) { Size = size; }
    }

    public class SqlCeParameterCollection
    {
        internal List<SqlCeParameter> List = new List<SqlCeParameter>();
        public SqlCeParameter this[int index] { get { return List[index]; } }
        public SqlCeParameter this[string name] { get { return List.Find(p => p.ParameterName == name); } }
        public SqlCeParameter Add(SqlCeParameter p) { List.Add(p); return p; }
        public SqlCeParameter Add(string name, object value) { return Add(new SqlCeParameter(name, value)); }
        public SqlCeParameter Add(string name, SqlDbType type) { return Add(new SqlCeParameter(name, type)); }
        public SqlCeParameter AddWithValue(string name, object value) { return Add(new SqlCeParameter(name, value)); }
        public void Clear() { List.Clear(); }
    }

    public class SqlCeCommand : IDisposable
    {
        public string CommandText = "";
        public CommandType CommandType = CommandType.Text;
        public SqlCeConnection Connection;
        public SqlCeTransaction Transaction;
        public SqlCeParameterCollection Parameters = new SqlCeParameterCollection();

        const RegexOptions I = RegexOptions.IgnoreCase;

        // The SQL Server CE dialect the program uses that SQLite lacks.
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES",
                "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite%')", I);
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.COLUMNS",
                "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type='table')", I);
            // Same text form Mono.Data.Sqlite stores DateTime parameters in, so they compare as text.
            sql = Regex.Replace(sql, @"GETDATE\(\)", "datetime('now','localtime')", I);
            // An INTEGER column that is the table's only PRIMARY KEY numbers new rows itself.
            sql = Regex.Replace(sql, @"\bint(\s+NOT\s+NULL)?\s+IDENTITY(\s*\(\s*\d+\s*,\s*\d+\s*\))?", "INTEGER$1", I);
            // Index names belong to their table in SQL CE, to the database in SQLite.
            sql = Regex.Replace(sql, @"CREATE\s+(UNIQUE\s+)?INDEX\s+(\w+)\s+ON\s+(\w+)", "CREATE $1INDEX $3_$2 ON $3", I);
            return sql;
        }

        SqliteCommand Make()
        {
            string sql = CommandType == CommandType.TableDirect ? "SELECT * FROM " + CommandText : CommandText;
            SqliteCommand c = new SqliteCommand(Translate(sql), Connection.Inner);
            foreach (SqlCeParameter p in Parameters.List)
                c.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
            return c;
        }

        // SQL CE gives integers without a declared type (COUNT(*), MAX(...)) as Int32; SQLite as Int64.
        internal static object Map(object v) { return v is long ? (object)(int)(long)v : v; }
        internal static Type Map(Type t) { return t == typeof(long) ? typeof(int) : t; }

        public int ExecuteNonQuery() { using (SqliteCommand c = Make()) return c.ExecuteNonQuery(); }
        public object ExecuteScalar() { using (SqliteCommand c = Make()) return Map(c.ExecuteScalar()); }
        public SqlCeDataReader ExecuteReader() { return new SqlCeDataReader(Make()); }
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options) { return new SqlCeResultSet(Make()); }
        public void Dispose() { }
    }

    public class SqlCeDataReader : IDisposable
    {
        SqliteCommand cmd;
        internal SqliteDataReader Inner;
        internal SqlCeDataReader(SqliteCommand c) { cmd = c; Inner = c.ExecuteReader(); }
        public bool Read() { return Inner.Read(); }
        public object this[int i] { get { return SqlCeCommand.Map(Inner.GetValue(i)); } }
        public object this[string name] { get { return this[Inner.GetOrdinal(name)]; } }
        public void Close() { Inner.Close(); cmd.Dispose(); }
        public void Dispose() { Close(); }
    }

    public class SqlCeResultSet : SqlCeDataReader
    {
        internal SqlCeResultSet(SqliteCommand c) : base(c) { }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        SqlCeCommand cmd;
        public SqlCeDataAdapter(SqlCeCommand selectCommand) { cmd = selectCommand; }

        public int Fill(DataSet ds) { return Fill(ds, 0, 0, "Table"); }

        // Skips startRecord rows and keeps at most maxRecords (0: all). Repeated column names
        // become NAME, NAME1, ... as in ADO.NET.
        public int Fill(DataSet ds, int startRecord, int maxRecords, string srcTable)
        {
            DataTable t = ds.Tables.Contains(srcTable) ? ds.Tables[srcTable] : ds.Tables.Add(srcTable);
            using (SqlCeDataReader rd = cmd.ExecuteReader())
            {
                SqliteDataReader r = rd.Inner;
                int n = r.FieldCount, rows = 0;
                List<string> names = new List<string>();
                DataColumn[] cols = new DataColumn[n];
                for (int i = 0; i < n; i++)
                {
                    string u = r.GetName(i);
                    for (int k = 1; names.Contains(u.ToUpperInvariant()); k++) u = r.GetName(i) + k;
                    names.Add(u.ToUpperInvariant());
                    cols[i] = t.Columns.Contains(u) ? t.Columns[u] : t.Columns.Add(u, SqlCeCommand.Map(r.GetFieldType(i)));
                }
                for (int skip = 0; skip < startRecord && rd.Read(); skip++) { }
                while ((maxRecords == 0 || rows < maxRecords) && rd.Read())
                {
                    DataRow row = t.NewRow();
                    for (int i = 0; i < n; i++) row[cols[i]] = rd[i];
                    t.Rows.Add(row);
                    rows++;
                }
                return rows;
            }
        }

        public void Dispose() { }
    }
}
