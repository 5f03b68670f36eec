/*
 * Exports a query as an HTML table served as .xls. Turns lists of login ids into user names and
 * removes entries from them. Inserts one approval row per approver inside the caller's
 * transaction. Also splits file names into base name and extension.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Web;

/// <summary>
/// 导出、用户名单与文件名处理
/// </summary>
public class common
{
    //把查询结果作为 Excel（.xls）文件下载
    public static void toExcel(string sql, string name)
    {
        DataTable dt = LDBconTow.getTbl(sql);
        // Excel opens an HTML table as a sheet. Headers and cells are HTML-encoded so values
        // containing < or & keep the markup intact.
        StringBuilder sb = new StringBuilder("<table border=\"1\"><tr>");
        foreach (DataColumn c in dt.Columns) sb.Append("<th>").Append(HttpUtility.HtmlEncode(c.ColumnName)).Append("</th>");
        sb.Append("</tr>");
        foreach (DataRow dr in dt.Rows)
        {
            sb.Append("<tr>");
            foreach (object o in dr.ItemArray) sb.Append("<td>").Append(HttpUtility.HtmlEncode(Convert.ToString(o).Trim())).Append("</td>");
            sb.Append("</tr>");
        }
        sb.Append("</table>");
        HttpResponse res = HttpContext.Current.Response;
        res.Clear();
        res.ContentType = "application/vnd.ms-excel";
        res.Charset = "utf-8";
        res.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(name, Encoding.UTF8) + ".xls");
        // The meta tag tells Excel the body is UTF-8, so non-ASCII text is read correctly.
        res.Write("<meta http-equiv=\"content-type\" content=\"application/vnd.ms-excel; charset=utf-8\"/>" + sb);
        // Response.End stops the rest of page processing by throwing ThreadAbortException.
        res.End();
    }
    //把以 ';' 或 '>' 分隔的登录名换成用户名，分隔符不变
    public static string loginToName(string list)
    {
        // ';' is chosen if it appears anywhere; otherwise '>' is used. If neither appears, the
        // whole list is treated as one id.
        return loginToName(list, list.Contains(";") ? ';' : '>');
    }
    public static string loginToName(string list, char sep)
    {
        string[] ids = list.Split(sep);
        for (int i = 0; i < ids.Length; i++)
        {
            if (ids[i].Trim() != "")
                ids[i] = Convert.ToString(LDBcon.retValue("select uname from vtUser where loginid=@p0", "uname", ids[i].Trim())).Trim();
        }
        return string.Join(sep.ToString(), ids);
    }
    public static string removeLogin(string list, string loginid, char sep)
    {
        // Drops blank entries and every entry whose trimmed text equals loginid; the kept entries
        // keep their original spacing. Example: "a; b;;c" with "b" and ';' gives "a;c".
        return string.Join(sep.ToString(), Array.FindAll(list.Split(sep), delegate (string s) { return s.Trim() != "" && s.Trim() != loginid; }));
    }
    //每个审核/批准人一行
    public static void addToApproveFile(string fileno, string approvers, string state, SqlConnection conn, SqlTransaction trans)
    {
        // Splits on both ';' and '>' so either list form works. Each row gets its own
        // DateTime.Now.
        foreach (string id in approvers.Split(';', '>'))
        {
            if (id.Trim() == "") continue;
            SqlCommand cmd = new SqlCommand("insert into toApproveFile (fileno,leaderid,state,cdate) values (@p0,@p1,@p2,@p3)", conn, trans);
            cmd.Parameters.AddWithValue("@p0", fileno);
            cmd.Parameters.AddWithValue("@p1", id.Trim());
            cmd.Parameters.AddWithValue("@p2", state);
            cmd.Parameters.AddWithValue("@p3", DateTime.Now);
            cmd.ExecuteNonQuery();
        }
    }
    //保存时的文件名：文件编号-版本号-原文件名
    public static string conFFname(string fileno, string version, string name)
    {
        // Example: ("F01", "2", "x.doc") gives "F01-2-x.doc".
        return fileno + "-" + version + "-" + name;
    }
    public static string cutFileTail(string name)
    {
        int i = name.LastIndexOf('.');
        // Example: "a.b.txt" gives "a.b"; a name with no dot is returned unchanged.
        return i < 0 ? name : name.Substring(0, i);
    }
    public static string FileTail(string path)
    {
        string name = getFilenameFromPath(path);
        int i = name.LastIndexOf('.');
        // Only the last path segment is searched, so a dot in a folder name is ignored:
        // "dir.v1/readme" gives "".
        return i < 0 ? "" : name.Substring(i + 1);
    }
    public static string getFilenameFromPath(string path)
    {
        // With no separator, LastIndexOfAny returns -1, the start becomes 0 and the whole path is
        // returned.
        return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
    }
}
