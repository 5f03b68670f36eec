// Stands in for Microsoft SQL Server (a small working replacement; no real SQL Server can be had here).
// TSql: the one place where T-SQL as the site writes it becomes SQLite SQL. Every rewrite is here:
//  * string literals are masked first (so no rewrite touches text inside quotes), comments dropped,
//    N'..' becomes '..'; the batch is split into statements on ';' (and on GO lines);
//  * 'select [distinct] top N ...' -> 'select [distinct] ... limit N' at the end of that select
//    (end of the statement, or the closing parenthesis of the sub-query it stands in);
//  * literals holding a date as the site writes them ('2026/12/14 22:05:03', '2026/12/14 0:00:00',
//    '2026-12-1 0:0:0', '2026/12/14') -> ISO 'yyyy-MM-dd HH:mm:ss' (DateText, also used for parameters);
//  * getdate() -> local time as ISO text; isnull( -> ifnull(; len( -> length(;
//    @@identity / scope_identity() -> $identity (the Engine binds the session's last inserted id);
//    [dbo]. / dbo. prefixes dropped;
//  * 'backup database X to disk = <expr>' -> VACUUM INTO <expr> (backslashes to '/', trailing blanks cut);
//  * SET ... statements -> nothing (answered with a plain DONE);
//  * schema: '(max)' dropped, 'int identity(1,1) [not null] [primary key]' -> INTEGER PRIMARY KEY
//    AUTOINCREMENT, text types in CREATE TABLE get COLLATE NOCASE (SQL Server's default is case-insensitive).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

static class TSql
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
    static readonly Regex DateRx = new Regex(@"^\s*(\d{4})[-/](\d{1,2})[-/](\d{1,2})(?:[ T]+(\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:\.\d+)?)?)?\s*$");
    static readonly Regex TopRx = new Regex(@"\bselect\s+(distinct\s+)?top\s*(\(\s*(\d+)\s*\)|(\d+))\s*", I);
    static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0002");

    /// <summary>Turns a T-SQL batch into SQLite statements; a null entry is a statement with nothing to run.</summary>
    public static List<string> Translate(string batch)
    {
        var lits = new List<string>();
        string masked = Mask(batch, lits);
        masked = Regex.Replace(masked, @"^\s*go\s*$", ";", I | RegexOptions.Multiline);
        var list = new List<string>();
        foreach (string part in masked.Split(';'))
        {
            string s = part.Trim();
            if (s.Length == 0) continue;
            s = Rewrite(s);
            list.Add(s == null ? null : Placeholder.Replace(s, m => Literal(lits[int.Parse(m.Groups[1].Value)])));
        }
        return list;
    }

    static string Rewrite(string s)
    {
        if (Regex.IsMatch(s, @"^set\s", I)) return null;
        var bk = Regex.Match(s, @"^backup\s+database\s+\S+\s+to\s+disk\s*=\s*(.+?)(\s+with\s+.*)?$", I | RegexOptions.Singleline);
        if (bk.Success) return "VACUUM INTO rtrim(replace(" + bk.Groups[1].Value + ", '\\', '/'))";
        s = Regex.Replace(s, @"\[dbo\]\.|\bdbo\.", "", I);
        s = Regex.Replace(s, @"\bgetdate\s*\(\s*\)", "(strftime('%Y-%m-%d %H:%M:%S','now','localtime'))", I);
        s = Regex.Replace(s, @"\bisnull\s*\(", "ifnull(", I);
        s = Regex.Replace(s, @"\blen\s*\(", "length(", I);
        s = Regex.Replace(s, @"@@identity\b|\bscope_identity\s*\(\s*\)", "$$identity", I);
        s = Regex.Replace(s, @"\(\s*max\s*\)", "", I);
        if (Regex.IsMatch(s, @"^create\s+table\b", I))
        {
            s = Regex.Replace(s, @"\b(big)?int\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?(\s+primary\s+key)?(\s+(non)?clustered)?",
                "INTEGER PRIMARY KEY AUTOINCREMENT", I);
            s = Regex.Replace(s, @"(?<=[\w\]""]\s+)(n?varchar|n?char|n?text)\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", I);
        }
        for (Match m; (m = TopRx.Match(s)).Success;)
        {
            string n = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
            int end = s.Length, depth = 0;
            for (int i = m.Index + m.Length; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && depth-- == 0) { end = i; break; }
            }
            s = s.Substring(0, end).TrimEnd() + " limit " + n + s.Substring(end);
            s = s.Substring(0, m.Index) + "select " + m.Groups[1].Value + s.Substring(m.Index + m.Length);
        }
        return s;
    }

    // Replaces each '...' literal by a placeholder (kept in lits), drops comments and the N of N'...'.
    static string Mask(string sql, List<string> lits)
    {
        var sb = new StringBuilder(sql.Length);
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c == '\'')
            {
                var lit = new StringBuilder();
                for (i++; i < sql.Length; i++)
                {
                    if (sql[i] == '\'') { if (i + 1 < sql.Length && sql[i + 1] == '\'') { lit.Append('\''); i++; } else break; }
                    else lit.Append(sql[i]);
                }
                if (sb.Length > 0 && (sb[^1] == 'N' || sb[^1] == 'n') && (sb.Length == 1 || !IsWord(sb[^2]))) sb.Length--;
                sb.Append('\u0001').Append(lits.Count).Append('\u0002');
                lits.Add(lit.ToString());
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; sb.Append('\n'); }
            else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') { int e = sql.IndexOf("*/", i + 2); i = e < 0 ? sql.Length : e + 1; sb.Append(' '); }
            else sb.Append(c);
        }
        return sb.ToString();
    }

    static bool IsWord(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#';

    static string Literal(string text) => "'" + (DateText(text) ?? text).Replace("'", "''") + "'";

    /// <summary>ISO 'yyyy-MM-dd HH:mm:ss' for a date written as the site writes it, else null.</summary>
    public static string DateText(string text)
    {
        var m = DateRx.Match(text);
        if (!m.Success) return null;
        int G(int k) => m.Groups[k].Success ? int.Parse(m.Groups[k].Value) : 0;
        try { return new DateTime(G(1), G(2), G(3), G(4), G(5), G(6)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        catch (ArgumentOutOfRangeException) { return null; }
    }
}
