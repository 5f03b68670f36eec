/*
 * Central data access. Holds the connection string and settings read by other classes, and runs
 * parameterised lookups through retValue. Typed wrappers turn null, DBNull or errors into "", 0 or
 * false. Also builds category trees for TreeView controls from vtTree rows, and resolves a
 * category's storage path by walking parentId links upward.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// 数据库连接与常用查询
/// </summary>
public class LDBcon
{
    //web.config 中的连接字符串；下载控件没有 web.config，由它自己设置
    public static string conStr = ConfigurationManager.ConnectionStrings["vtonepdm"] == null ? "" : ConfigurationManager.ConnectionStrings["vtonepdm"].ConnectionString;
    public static string xmlPath = "~/App_Data/vtconfig.xml"; //系统设置
    public static string trialAccessName = "~/App_Data/licence.xml"; //授权文件
    public static string crppwd = "vtonepdm"; //DES 密钥（8位）
    public static string ver_flag = ""; //"trial"、"formal" 或 ""

    /// <summary>
    /// Each call returns a new, unopened connection; callers open and dispose it.
    /// </summary>
    public static SqlConnection getcon()
    {
        return new SqlConnection(conStr);
    }
    public static string getSqlConstr()
    {
        return conStr;
    }
    //第一行某列的值；无行或出错时为 null。args 依次作为参数 @p0、@p1…
    public static object retValue(string sql, string column, params object[] args)
    {
        // Any exception, whether bad SQL, a missing column or a failed connection, is swallowed
        // and yields null, the same as no rows.
        try
        {
            using (SqlConnection con = getcon())
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                // Example: retValue(sql, "uname", "abc", 3) binds @p0 = "abc" and @p1 = 3.
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    // Only the first row is read. A DBNull cell is returned as it is.
                    if (dr.Read()) return dr[column];
                }
            }
        }
        catch { }
        return null;
    }
    public static string comClassRetStr(string sql, string column)
    {
        object o = retValue(sql, column);
        // Both null and DBNull become ""; any other value becomes trimmed text.
        return o == null || o is DBNull ? "" : Convert.ToString(o).Trim();
    }
    public static int comClassRetInt(string sql, string column)
    {
        object o = retValue(sql, column);
        // A value that cannot convert, such as "abc", gives 0, just like a missing row.
        try { return o == null || o is DBNull ? 0 : Convert.ToInt32(o); }
        catch { return 0; }
    }
    public static bool comClassRetBool(string sql, string column)
    {
        return toBool(retValue(sql, column));
    }
    public static bool toBool(object o)
    {
        // Convert.ToBoolean accepts bool, numbers (nonzero is true) and "True"/"False" text. The
        // string "1" throws and so gives false.
        try { return o != null && !(o is DBNull) && Convert.ToBoolean(o); }
        catch { return false; }
    }
    public static bool checkexit(string sql)
    {
        try
        {
            using (SqlConnection con = getcon())
            {
                con.Open();
                using (SqlDataReader dr = new SqlCommand(sql, con).ExecuteReader())
                {
                    // True when the query returns at least one row; errors also give false.
                    return dr.Read();
                }
            }
        }
        catch { return false; }
    }
    public static int executeQry(string sql)
    {
        using (SqlConnection con = getcon())
        {
            con.Open();
            // Unlike the readers above, exceptions reach the caller. Returns the number of
            // affected rows.
            return new SqlCommand(sql, con).ExecuteNonQuery();
        }
    }
    public static int executeQry(string sql, SqlConnection conn, SqlTransaction trans)
    {
        return new SqlCommand(sql, conn, trans).ExecuteNonQuery();
    }
    public static string GetIdentity(string sql)
    {
        // The sql must alias the identity column as "id".
        return comClassRetStr(sql, "id");
    }
    public static int checkUserNum()
    {
        return comClassRetInt("select count(*) as num from vtuser", "num");
    }

    //类别树：顶层节点的 parentId 为 top，节点值为 treeid
    public static void get2(TreeView tv, string sql, string top, string url, string target)
    {
        fillTree(tv, sql, top, delegate (TreeNode nd)
        {
            // An empty url leaves nodes with no link.
            if (url != "") nd.NavigateUrl = url + "?id=" + nd.Value;
            nd.Target = target;
        });
    }
    public static void getRelated(TreeView tv, string sql, string top, string url, string fileno)
    {
        fillTree(tv, sql, top, delegate (TreeNode nd)
        {
            // An empty url falls back to relatedGrid.aspx. fileno is URL-escaped before it is
            // appended.
            nd.NavigateUrl = (url == "" ? "relatedGrid.aspx" : url) + "?treeid=" + nd.Value + "&fileno=" + Uri.EscapeDataString(fileno);
        });
    }
    public static void selectFileFolder(TreeView tv, string sql, string top, string name)
    {
        // Nodes select on click instead of navigating.
        fillTree(tv, sql, top, delegate (TreeNode nd) { nd.SelectAction = TreeNodeSelectAction.Select; });
    }
    private static void fillTree(TreeView tv, string sql, string top, Action<TreeNode> setNode)
    {
        // The whole table is loaded once and every tree level is built from it.
        DataTable dt = LDBconTow.getTbl(sql);
        tv.Nodes.Clear();
        addNodes(tv.Nodes, dt, top, setNode);
    }
    private static void addNodes(TreeNodeCollection nodes, DataTable dt, string parent, Action<TreeNode> setNode)
    {
        foreach (DataRow dr in dt.Rows)
        {
            // Example: with top "K0", rows whose parentId is "K0" become roots. Each new node's
            // treeid then becomes the parent value for the next level down. Every level rescans
            // all rows.
            if (Convert.ToString(dr["parentId"]).Trim() != parent) continue;
            TreeNode nd = new TreeNode(Convert.ToString(dr["treeName"]).Trim(), Convert.ToString(dr["treeid"]).Trim());
            setNode(nd);
            nodes.Add(nd);
            addNodes(nd.ChildNodes, dt, nd.Value, setNode);
        }
    }

    //类别的完整存放位置："ftp" 为默认 FTP 地址 + ftpFiles/…，"folder" 为 ~/folderFiles/…
    public static string getTotalPath(string treeid, string way)
    {
        string path = "";
        string id = treeid.Trim();
        // Walks upward at most 100 levels, stopping at an empty id or "K0", and prepends each
        // folderName. Example: row 5 (folder "b", parent 3) under row 3 (folder "a", parent K0)
        // gives "/a/b". A missing row makes id "", which ends the loop.
        for (int i = 0; i < 100 && id != "" && id != "K0"; i++)
        {
            path = "/" + Convert.ToString(retValue("select folderName from vtTree where treeid=@p0", "folderName", id)).Trim() + path;
            id = Convert.ToString(retValue("select parentId from vtTree where treeid=@p0", "parentId", id)).Trim();
        }
        if (way == "ftp")
        {
            return sysftp.addftpTail(sysftp.getFtpUserPwd("ftppath")) + "ftpFiles" + path;
        }
        // Any way other than "ftp" gives the folder form.
        return "~/folderFiles" + path;
    }
    //项目文件（pfile）的 folderno 即所在类别的 treeid
    public static string getTotalPath_pfile(string folderno, string way)
    {
        return getTotalPath(folderno, way);
    }
}
