/*
 * Builds a private, running copy of the web site for the tests and gives them a browser without
 * script to drive it. The fixture constructor copies web/ and the test pages into a temp folder
 * and picks free loopback ports. It rewrites the copied configs to use those ports, then starts
 * the SQL server program, vsftpd, a Python SMTP debugging server, fastcgi-mono-server4 and nginx,
 * waiting on each port and then on login.aspx. Tests share the fixture through the "site"
 * collection: they seed rows with Exec or Insert, read mails from the SMTP log, and drive pages
 * with Browser, whose Pages carry their hidden inputs into the next postback. Dispose kills every
 * started process and deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// A copy of web/ in a temp folder, with the test-only pages of tests/Site, served by its own SQL Server
/// stand-in (fresh database), vsftpd, SMTP server, fastcgi-mono-server4 and nginx on free ports.
/// </summary>
public class SiteFixture : IDisposable
{
    /// <summary>
    /// Root is the folder holding vtonepdm.slnx, Dir this fixture's temp folder, Web the served
    /// copy inside it, and SmtpLog the file that receives the SMTP server's output.
    /// </summary>
    public readonly string Root, Dir, Web, SmtpLog;
    public readonly int WebPort, SqlPort, FtpPort, SmtpPort;
    public readonly string ConStr;
    /// <summary>
    /// Every process started through Start, so that Dispose can kill them all.
    /// </summary>
    readonly List<Process> procs = new List<Process>();

    public SiteFixture()
    {
        Root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "vtonepdm.slnx"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
        // Eight hex digits of a new GUID give each fixture its own folder.
        Dir = Path.Combine(Path.GetTempPath(), "pdmtest-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Web = Path.Combine(Dir, "web");
        Copy(Path.Combine(Root, "web"), Web);
        // The test pages are copied second, so a file of the same name in tests/Site replaces the
        // site's own.
        Copy(Path.Combine(Root, "tests", "Site"), Web);
        foreach (string d in new[] { "ftpFiles", "folderFiles" }) Directory.CreateDirectory(Path.Combine(Web, d));
        // Runs as one shell line that must have rights to chown to the ftp account; folderFiles is
        // made writable by everyone.
        Sh("mkdir -p /var/run/vsftpd/empty && chmod 755 " + Dir + " " + Web + " && chown ftp:ftp " + Web + "/ftpFiles " + Web + "/folderFiles && chmod 777 " + Web + "/folderFiles");
        SqlPort = FreePort(); FtpPort = FreePort(); SmtpPort = FreePort(); WebPort = FreePort();
        // pasv is the first passive FTP port; the vsftpd config is given the range pasv to
        // pasv+20.
        int fcgi = FreePort(), pasv = FreePort();
        ConStr = "Data Source=127.0.0.1," + SqlPort + ";Initial Catalog=vtonepdm;User ID=sa;Password=vtonepdm";
        // The copied web.config and vtconfig.xml have their default SQL and SMTP addresses
        // replaced, so the site under test talks only to this fixture's servers.
        Replace(Path.Combine(Web, "web.config"), "127.0.0.1,1433", "127.0.0.1," + SqlPort);
        Replace(Path.Combine(Web, "App_Data", "vtconfig.xml"), "127.0.0.1:25", "127.0.0.1:" + SmtpPort);

        // The SQL server gets its database file under Dir/db, the same sa login that ConStr uses,
        // and the site's schema script from App_Data.
        Start("dotnet", Root + "/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll --port " + SqlPort + " --db " + Dir + "/db/vtonepdm.db --user sa --password vtonepdm --schema " + Web + "/App_Data/vtonepdm.sql");
        // Exec below needs the database, so the wait happens here, before the other servers start.
        WaitPort(SqlPort);
        // Points every ftplogin row at this fixture's FTP port.
        Exec("update ftplogin set ftppath=@p0", "ftp://127.0.0.1:" + FtpPort + "/");
        File.WriteAllText(Dir + "/vsftpd.conf", File.ReadAllText(Root + "/deploy/vsftpd.conf").Replace("@WEB@", Web)
            .Replace("@FTP_PORT@", FtpPort.ToString()).Replace("@PASV_MAX@", (pasv + 20).ToString()).Replace("@PASV@", pasv.ToString()));
        Start("vsftpd", Dir + "/vsftpd.conf");
        SmtpLog = Dir + "/smtp.log";
        // python3 -u keeps output unbuffered, so each message reaches SmtpLog as it is printed,
        // where Mails reads it; exec makes python take over the shell's PID, so the kill in
        // Dispose reaches the server itself.
        Start("sh", "-c \"exec python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:" + SmtpPort + " > " + SmtpLog + " 2>&1\"");
        // umask 000 leaves files the site writes open to all; MONO_IOMAP=all makes Mono tolerate
        // differences in path case and separators.
        Start("sh", "-c \"umask 000; MONO_IOMAP=all exec fastcgi-mono-server4 /applications=/:" + Web + " /socket=tcp:127.0.0.1:" + fcgi + " > " + Dir + "/fastcgi.log 2>&1\"");
        Directory.CreateDirectory(Dir + "/nginx");
        File.WriteAllText(Dir + "/nginx.conf", File.ReadAllText(Root + "/deploy/nginx.conf").Replace("@WEB@", Web)
            .Replace("@PORT@", WebPort.ToString()).Replace("@FCGI@", fcgi.ToString()).Replace("@DATA@", Dir + "/nginx"));
        // -p makes Dir/nginx, created just above, nginx's prefix folder.
        Start("nginx", "-c " + Dir + "/nginx.conf -p " + Dir + "/nginx");
        foreach (int p in new[] { FtpPort, SmtpPort, fcgi, WebPort }) WaitPort(p);
        // An open port does not mean the application is ready; login.aspx is polled up to 20
        // times, 500 ms apart (about ten seconds), and the constructor returns even if it never
        // answers 200.
        for (int i = 0; i < 20 && Browser().Get("login.aspx").Status != 200; i++) Thread.Sleep(500);
    }

    public void Dispose()
    {
        // The pause gives the killed processes time to exit before their folder is removed.
        foreach (Process p in procs) Sh("kill " + p.Id);
        Thread.Sleep(500);
        Sh("rm -rf " + Dir);
    }

    /// <summary>
    /// Copies a folder recursively, overwriting existing files and skipping every directory named
    /// obj at any depth.
    /// </summary>
    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        foreach (string d in Directory.GetDirectories(from))
            if (Path.GetFileName(d) != "obj") Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }
    static void Replace(string file, string from, string to) { File.WriteAllText(file, File.ReadAllText(file).Replace(from, to)); }
    /// <summary>
    /// Binding port 0 makes the OS pick an unused port, which is read back and released.
    /// </summary>
    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
    static void WaitPort(int port)
    {
        // Up to 200 connection attempts, 150 ms apart (about 30 seconds); returns at the first one
        // that connects.
        for (int i = 0; i < 200; i++)
        {
            try { using (new TcpClient("127.0.0.1", port)) return; } catch { Thread.Sleep(150); }
        }
        throw new Exception("port " + port + " did not open");
    }
    /// <summary>
    /// cmd is wrapped in double quotes for sh -c, so it must not contain double quotes itself; the
    /// call blocks until the shell exits.
    /// </summary>
    public static void Sh(string cmd) { Process.Start(new ProcessStartInfo("sh", "-c \"" + cmd + "\"") { UseShellExecute = false }).WaitForExit(); }
    void Start(string exe, string args)
    {
        // Output is not redirected, so a server writes to the test runner's console unless its
        // command line redirects it, as the sh wrappers do.
        procs.Add(Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = false }));
    }

    // Database rows the tests seed and check, through SqlClient; args are @p0, @p1, ...
    SqlCommand Command(SqlConnection con, string sql, object[] args)
    {
        SqlCommand cmd = new SqlCommand(sql, con);
        // Parameters are named by position, @p0 for args[0] and so on; a null argument is sent as
        // DBNull.Value, that is SQL NULL.
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
        return cmd;
    }
    public int Exec(string sql, params object[] args)
    {
        // Each call opens and disposes its own connection.
        using (SqlConnection con = new SqlConnection(ConStr)) { con.Open(); return Command(con, sql, args).ExecuteNonQuery(); }
    }
    public object Scalar(string sql, params object[] args)
    {
        using (SqlConnection con = new SqlConnection(ConStr)) { con.Open(); return Command(con, sql, args).ExecuteScalar(); }
    }
    // Inserts a row and returns its identity
    public int Insert(string sql, params object[] args)
    {
        // scope_identity runs in the same batch, so it returns the identity of this insert;
        // Convert accepts whatever numeric type comes back.
        return Convert.ToInt32(Scalar(sql + "; select scope_identity()", args));
    }
    // The mails the SMTP server printed so far, each as "To: <address>\n<body text>"
    public List<string> Mails()
    {
        List<string> mails = new List<string>();
        // The debugging server prints this separator before each message; Skip(1) drops the text
        // ahead of the first one.
        foreach (string m in File.ReadAllText(SmtpLog).Split(new[] { "---------- MESSAGE FOLLOWS ----------" }, StringSplitOptions.None).Skip(1))
        {
            // Each message line is printed as a Python bytes literal b'...'; the group keeps the
            // text between the quotes.
            List<string> lines = Regex.Matches(m, "^b'(.*)'$", RegexOptions.Multiline).Cast<Match>().Select(x => x.Groups[1].Value).ToList();
            // Headers end at the first empty line; if there is none, IndexOf gives -1 and every
            // line counts as body.
            int blank = lines.IndexOf("");
            // Body lines are joined without separators, which keeps base64 text decodable.
            string body = string.Concat(lines.Skip(blank + 1));
            if (lines.Contains("Content-Transfer-Encoding: base64")) body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
            // First throws when a message has no To: line.
            mails.Add(lines.First(l => l.StartsWith("To: ")) + "\n" + body);
        }
        return mails;
    }
    public Browser Browser(string loginid = null)
    {
        Browser b = new Browser("http://127.0.0.1:" + WebPort + "/");
        // The browser's cookie container keeps whatever session this test sign-in page sets, so
        // later requests run as that login.
        if (loginid != null) b.Get("testSignIn.aspx?id=" + loginid);
        return b;
    }
}

/// <summary>
/// Every test class in the "site" collection shares one SiteFixture, built once and disposed after
/// them all.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }

/// <summary>A page as the site answered it.</summary>
public class Page
{
    public int Status;
    /// <summary>
    /// Url is the absolute request URI, which Post sends back to; Location and Disposition are the
    /// raw headers, null when absent.
    /// </summary>
    public string Url, Html, Location, ContentType, Disposition;
    public byte[] Body;
    public override string ToString() { return Html; }
    // The value of an input, or null where the page has none of that name
    public string Input(string name)
    {
        // Takes the first input tag whose name attribute equals name, expecting double-quoted
        // attributes; an input with no value attribute gives an empty string.
        Match m = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>");
        if (!m.Success) return null;
        Match v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
        return v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
    }
    /// <summary>
    /// Maps each hidden input's decoded name to its value, the later one winning on a repeated
    /// name; this is what carries the page state into a postback.
    /// </summary>
    public Dictionary<string, string> Hidden()
    {
        Dictionary<string, string> d = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
        {
            Match n = Regex.Match(m.Value, "name=\"([^\"]*)\"");
            Match v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
            if (n.Success) d[WebUtility.HtmlDecode(n.Groups[1].Value)] = v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
        }
        return d;
    }
    // The text of the element with that id
    public string Text(string id)
    {
        // The lazy match stops at the first closing tag, so it returns only what precedes it,
        // decoded and trimmed; null when no element has that id.
        Match m = Regex.Match(Html, "id=\"" + Regex.Escape(id) + "\"[^>]*>(.*?)</", RegexOptions.Singleline);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value).Trim() : null;
    }
}

/// <summary>A browser without script: keeps cookies, posts a page back with all its hidden inputs.</summary>
public class Browser
{
    readonly string baseUrl;
    readonly CookieContainer cookies = new CookieContainer();
    public Browser(string baseUrl) { this.baseUrl = baseUrl; }

    public Page Get(string path) { return Send(path, null, null); }

    // Posts the page back as its button `button` does (an image button posts name.x/name.y), with fields on top
    public Page Post(Page page, string button, params string[] fields)
    {
        // Starts from the page's hidden fields, so the page state goes back as it was received.
        Dictionary<string, string> form = page.Hidden();
        if (button != null)
        {
            // An image button submits click coordinates instead of a value; any coordinates
            // register the click.
            if (Regex.IsMatch(page.Html, "<input[^>]*type=\"image\"[^>]*name=\"" + Regex.Escape(button) + "\""))
            { form[button + ".x"] = "1"; form[button + ".y"] = "1"; }
            else form[button] = page.Input(button) ?? "";
        }
        // fields are name/value pairs applied last, so they override hidden inputs and the button.
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return Send(page.Url, form, null);
    }
    // Posts the page back as __doPostBack(target, argument) does
    public Page PostBack(Page page, string target, string argument, params string[] fields)
    {
        // No button is passed; the event target and argument go in as ordinary fields ahead of the
        // caller's.
        List<string> all = new List<string> { "__EVENTTARGET", target, "__EVENTARGUMENT", argument };
        all.AddRange(fields);
        return Post(page, null, all.ToArray());
    }
    // Posts the page back with a file in the input `fileField`
    public Page Upload(Page page, string button, string fileField, string fileName, byte[] content, params string[] fields)
    {
        Dictionary<string, string> form = page.Hidden();
        // Upload always posts button as a plain button, never as an image button.
        form[button] = page.Input(button) ?? "";
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return Send(page.Url, form, new Tuple<string, string, byte[]>(fileField, fileName, content));
    }

    Page Send(string path, Dictionary<string, string> form, Tuple<string, string, byte[]> file)
    {
        // Absolute URLs such as Page.Url are used as given; others are resolved against baseUrl.
        Uri uri = path.StartsWith("http") ? new Uri(path) : new Uri(new Uri(baseUrl), path);
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
        req.CookieContainer = cookies;
        // Redirects are not followed, so tests can read the status and Location header themselves.
        req.AllowAutoRedirect = false;
        req.Timeout = 300000;
        if (form != null)
        {
            req.Method = "POST";
            byte[] body;
            if (file == null)
            {
                req.ContentType = "application/x-www-form-urlencoded";
                body = Encoding.UTF8.GetBytes(string.Join("&", form.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
            }
            else
            {
                // A random boundary keeps field text from ending a part.
                string b = "----pdmtest" + Guid.NewGuid().ToString("N");
                req.ContentType = "multipart/form-data; boundary=" + b;
                MemoryStream ms = new MemoryStream();
                Action<string> w = s => { byte[] x = Encoding.UTF8.GetBytes(s); ms.Write(x, 0, x.Length); };
                // Names and values are written as they are, one part per form field, before the
                // file part.
                foreach (var kv in form) w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + kv.Key + "\"\r\n\r\n" + kv.Value + "\r\n");
                w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + file.Item1 + "\"; filename=\"" + file.Item2 + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                ms.Write(file.Item3, 0, file.Item3.Length);
                w("\r\n--" + b + "--\r\n");
                body = ms.ToArray();
            }
            using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
        }
        HttpWebResponse res;
        try { res = (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
        using (res)
        {
            MemoryStream ms = new MemoryStream();
            res.GetResponseStream().CopyTo(ms);
            Page p = new Page { Status = (int)res.StatusCode, Url = uri.ToString(), Body = ms.ToArray(), Location = res.Headers["Location"],
                ContentType = res.ContentType, Disposition = res.Headers["Content-Disposition"] };
            // Html is always the body decoded as UTF-8, even for downloads; Body keeps the raw
            // bytes.
            p.Html = Encoding.UTF8.GetString(p.Body);
            return p;
        }
    }
}
