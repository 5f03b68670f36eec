/*
 * Page helpers that write script to the response, and a lookup of user columns. Removes a file's
 * related rows and the stored files of its old versions. Reads and updates the licence XML through
 * vtconfig.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Xml;

/// <summary>
/// 页面提示、用户信息、文件删除与授权文件
/// </summary>
public class commons
{
    public static void MsgBox(string msg)
    {
        // JavaScriptStringEncode escapes quotes and line breaks so the message fits inside the
        // single-quoted alert.
        HttpContext.Current.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");
    }
    public static void closeWindow()
    {
        HttpContext.Current.Response.Write("<script>window.close();</script>");
    }
    public static string getUserInfo(string loginid, string column)
    {
        // column is used both in the select list and for the reader lookup, so it must be a plain
        // column name. A missing user gives "".
        return Convert.ToString(LDBcon.retValue("select " + column + " from vtUser where loginid=@p0", column, loginid)).Trim();
    }
    //删除文件在其他表中的记录（附件、相关文件、历史版本、审批、申请、权限、分类）
    public static void deleteAll_other(string fileno)
    {
        using (SqlConnection con = LDBcon.getcon())
        {
            con.Open();
            // The deletes run one by one on the same connection with no transaction. If one
            // throws, the loop stops and the earlier deletes have already taken effect.
            foreach (string sql in new string[] { "delete from attFile where fileno=@p0", "delete from related where fileno=@p0 or rfileno=@p0",
                "delete from oldVersion where fileno=@p0", "delete from toApproveFile where fileno=@p0", "delete from fileApp where fileno=@p0",
                "delete from lentFile where fileno=@p0", "delete from noRightFile where fileno=@p0", "delete from totree where fileno=@p0" })
            {
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@p0", fileno);
                cmd.ExecuteNonQuery();
            }
        }
    }
    //删除文件（vtfile 的 id）各历史版本保存在 FTP 或文件夹中的文件
    public static void deleteFile_oldVersion(int id)
    {
        // treeid is read from the current vtfile row, so every old version is located under the
        // file's present category path.
        string treeid = Convert.ToString(LDBcon.retValue("select treeid from vtfile where id=@p0", "treeid", id));
        SqlConnection con = LDBcon.getcon();
        SqlDataAdapter da = new SqlDataAdapter("select saveWay,ftppath,fpath from oldVersion where fileno=(select fileno from vtfile where id=@p0)", con);
        da.SelectCommand.Parameters.AddWithValue("@p0", id);
        DataTable dt = new DataTable();
        da.Fill(dt);
        foreach (DataRow dr in dt.Rows)
        {
            // saveWay is compared in lower case; any other value is skipped.
            string way = Convert.ToString(dr["saveWay"]).Trim().ToLower();
            try
            {
                if (way == "ftp")
                    CryptoHelp.deleteFtpFile(sysftp.cutftpTail(LDBcon.getTotalPath(treeid, "ftp")) + Convert.ToString(dr["ftppath"]).Trim());
                else if (way == "folder")
                    File.Delete(HttpContext.Current.Server.MapPath(sysftp.cutftpTail(LDBcon.getTotalPath(treeid, "folder")) + Convert.ToString(dr["fpath"]).Trim()));
            }
            catch { }
        }
    }

    //授权文件（XML）：edition 为 trial 或 formal，version、company、userNum、endDate、tries
    public static void check_verflag(string path)
    {
        // Any failure reading edition sets ver_flag to "", which matches neither edition.
        try { LDBcon.ver_flag = vtconfig.GetElement(path, "edition").ToLower(); }
        catch { LDBcon.ver_flag = ""; }
    }
    public static string getVer(string path)
    {
        return vtconfig.GetElement(path, "version");
    }
    public static string getCompanyName(string path)
    {
        return vtconfig.GetElement(path, "company");
    }
    public static int get_userNum(string path)
    {
        // A missing or non-numeric userNum throws.
        return Convert.ToInt32(vtconfig.GetElement(path, "userNum"));
    }
    //记下这一次试用，返回已试用的次数
    public static int checkTrialNumber(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlNode tries = doc.DocumentElement.SelectSingleNode("tries");
        // Example: stored tries "3" is saved as 4 and 4 is returned. Every call rewrites the file.
        int n = Convert.ToInt32(tries.InnerText.Trim()) + 1;
        tries.InnerText = n.ToString();
        doc.Save(path);
        return n;
    }
    //试用期未过时为 true
    public static bool checkTrialDays(string path)
    {
        // Only dates are compared, so the end date itself still counts as inside the trial.
        return DateTime.Now.Date <= Convert.ToDateTime(vtconfig.GetElement(path, "endDate"));
    }
}
