// Stands in for Microsoft SQL Server (a small working replacement; no real SQL Server can be had here).
// Usage: dotnet SqlServer.dll --port 1433 --db <sqlite file> --user <login> --password <pwd> [--schema <T-SQL script>]
// Listens on 127.0.0.1, speaks TDS 7.4 (Tds.cs), runs every statement on SQLite (Engine.cs) after
// translating it from T-SQL (TSql.cs). A missing database file is made from the schema script.
using System.Net;
using System.Net.Sockets;
using System.Text;

var opt = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-').ToLowerInvariant()] = args[i + 1];
if (!opt.ContainsKey("db") || !opt.ContainsKey("user") || !opt.ContainsKey("password"))
{
    Console.Error.WriteLine("usage: SqlServer --port 1433 --db <file> --user <login> --password <pwd> [--schema <script>]");
    return 2;
}
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
string db = Path.GetFullPath(opt["db"]);
Directory.CreateDirectory(Path.GetDirectoryName(db));
if (!File.Exists(db) && opt.TryGetValue("schema", out string schema))
{
    string fresh = db + ".new";
    File.Delete(fresh);
    var maker = new Engine(fresh);
    maker.Begin(0);
    long identity = 0;
    maker.Execute(File.ReadAllText(schema), null, ref identity, out string err);
    if (err != null)
    {
        maker.End(0, false);
        maker.Close();
        File.Delete(fresh);
        Console.Error.WriteLine("schema " + schema + ": " + err);
        return 1;
    }
    maker.End(0, true);
    maker.Close();
    File.Move(fresh, db);
}
int port = int.Parse(opt.GetValueOrDefault("port", "1433"));
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + " (database " + db + ")");
while (true)
{
    var session = new Session(listener.AcceptTcpClient(), db, opt["user"], opt["password"]);
    new Thread(session.Run) { IsBackground = true }.Start();
}
