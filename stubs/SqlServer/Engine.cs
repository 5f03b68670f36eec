// Stands in for Microsoft SQL Server (a small working replacement; no real SQL Server can be had here).
// Engine: runs translated statements on SQLite.
// Concurrency model: each TDS session has its own SQLite connection to the database file (WAL journal),
// as each SQL Server session is its own. Readers never block and see what is committed; a writer waits
// (busy timeout) while another session's transaction holds the write lock. A transaction is a SQLite
// savepoint, which takes no lock until its first statement, so a transaction begun and never used holds
// nothing. Backup (VACUUM INTO) fails while this session has a transaction open.
using Microsoft.Data.Sqlite;
using SQLitePCL;

sealed class Result
{
    public string[] Names, Decl;
    public List<object[]> Rows;      // values: null, long, double, string, byte[]
    public bool Query, Counted;
    public long Count;
    public ushort CurCmd;            // DONE CurCmd: 0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update
}

sealed class SqlError : Exception { public SqlError(string m) : base(m) { } }

sealed class Engine
{
    readonly SqliteConnection conn;
    readonly sqlite3 db;
    readonly List<int> savepoints = new List<int>();   // the session's open transaction, if any

    public Engine(string path)
    {
        conn = new SqliteConnection("Data Source=" + path + ";Pooling=False");
        conn.Open();
        db = conn.Handle;
        Run("PRAGMA busy_timeout=15000");
        Run("PRAGMA journal_mode=WAL");
    }

    public void Close() => conn.Close();

    void Run(string sql)
    {
        if (raw.sqlite3_exec(db, sql) != raw.SQLITE_OK) throw new SqlError(raw.sqlite3_errmsg(db).utf8_to_string());
    }

    /// <summary>Runs a T-SQL batch; results so far and the error (or null) come back.</summary>
    public List<Result> Execute(string tsql, Dictionary<string, object> args, ref long identity, out string error)
    {
        var results = new List<Result>();
        error = null;
        try
        {
            foreach (string s in TSql.Translate(tsql))
            {
                if (s == null) { results.Add(new Result()); continue; }
                string rest = s;
                while (!string.IsNullOrWhiteSpace(rest))
                {
                    if (raw.sqlite3_prepare_v2(db, rest, out sqlite3_stmt st, out string tail) != raw.SQLITE_OK)
                        throw new SqlError(raw.sqlite3_errmsg(db).utf8_to_string());
                    using (st) if (st != null) results.Add(Step(st, rest, args, ref identity));
                    rest = tail;
                }
            }
        }
        catch (Exception e) { error = e.Message; }
        return results;
    }

    Result Step(sqlite3_stmt st, string sql, Dictionary<string, object> args, ref long identity)
    {
        for (int i = 1; i <= raw.sqlite3_bind_parameter_count(st); i++)
        {
            string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
            object v = null;
            if (name == "$identity") v = identity == 0 ? null : identity;
            else if (name != null && args != null) args.TryGetValue(name, out v);
            switch (v)
            {
                case null: raw.sqlite3_bind_null(st, i); break;
                case long l: raw.sqlite3_bind_int64(st, i, l); break;
                case double d: raw.sqlite3_bind_double(st, i, d); break;
                case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
                default: raw.sqlite3_bind_text(st, i, (string)v); break;
            }
        }
        int n = raw.sqlite3_column_count(st);
        var r = new Result { Query = n > 0, Names = new string[n], Decl = new string[n], Rows = new List<object[]>() };
        for (int i = 0; i < n; i++)
        {
            r.Names[i] = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "";
            r.Decl[i] = (raw.sqlite3_column_decltype(st, i).utf8_to_string() ?? "").ToLowerInvariant();
        }
        int rc;
        while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
                row[i] = raw.sqlite3_column_type(st, i) switch
                {
                    raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
                    raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
                    raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
                    raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
                    _ => null
                };
            r.Rows.Add(row);
        }
        if (rc != raw.SQLITE_DONE) throw new SqlError(raw.sqlite3_errmsg(db).utf8_to_string());
        string verb = sql.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToLowerInvariant();
        if (r.Query) { r.Counted = true; r.Count = r.Rows.Count; r.CurCmd = 0xC1; }
        else if (verb == "insert" || verb == "update" || verb == "delete")
        {
            r.Counted = true;
            r.Count = raw.sqlite3_changes(db);
            if (verb == "insert" && r.Count > 0) identity = raw.sqlite3_last_insert_rowid(db);
            r.CurCmd = verb == "insert" ? (ushort)0xC3 : verb == "delete" ? (ushort)0xC4 : (ushort)0xC5;
        }
        return r;
    }

    public void Begin(int session)
    {
        if (!savepoints.Contains(session)) { Run("SAVEPOINT s" + session); savepoints.Add(session); }
    }

    /// <summary>Ends the session's transaction, if it has one; the ones nested in it end with it.</summary>
    public void End(int session, bool commit)
    {
        int k = savepoints.IndexOf(session);
        if (k < 0) return;
        savepoints.RemoveRange(k, savepoints.Count - k);
        if (!commit) Run("ROLLBACK TO s" + session);
        Run("RELEASE s" + session);
    }
}
