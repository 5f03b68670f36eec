/*
 * FTP path helpers plus a general FTP runner. getFtpUserPwd reads the default login's user,
 * password or root path. The path builders join that root, the category path from
 * LDBcon.getTotalPath and the file's stored relative path.
 */
using System;
using System.Net;
using System.Web.UI.WebControls;

/// <summary>
/// FTP 路径与操作
/// </summary>
public class sysftp
{
    public static string addftpTail(string path)
    {
        // Only one slash is added or removed: cutftpTail("a//") gives "a/".
        return path.EndsWith("/") ? path : path + "/";
    }
    public static string cutftpTail(string path)
    {
        return path.EndsWith("/") ? path.Substring(0, path.Length - 1) : path;
    }
    //默认 FTP 登录（ftplogin 表 ftpdefault=1 的行）的 "ftplogin" 用户名、"ftppwd" 密码或 "ftppath" 地址
    public static string getFtpUserPwd(string column)
    {
        // column is spliced into the SQL, so it must be one of the names above. Without a default
        // row the result is "".
        return LDBcon.comClassRetStr("select " + column + " from ftplogin where ftpdefault=1", column);
    }
    //执行 WebRequestMethods.Ftp 中名为 method 的操作（如 "DeleteFile"），出错时把原因写到 lbl
    public static bool FtpManager(string url, string user, string pwd, string method, Label lbl, string localFile)
    {
        try
        {
            FtpWebRequest req = (FtpWebRequest)WebRequest.Create(url);
            req.Credentials = new NetworkCredential(user, pwd);
            // The name is resolved by reflection on the public fields of WebRequestMethods.Ftp, so
            // "UploadFile" gives its command string. An unknown name makes GetField return null,
            // and the resulting exception is caught and returns false.
            req.Method = (string)typeof(WebRequestMethods.Ftp).GetField(method).GetValue(null);
            // With a local file, its contents are written as the request body before the response
            // is awaited.
            if (localFile != "")
            {
                byte[] data = System.IO.File.ReadAllBytes(localFile);
                using (System.IO.Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            req.GetResponse().Close();
            return true;
        }
        catch (Exception ex)
        {
            if (lbl != null) lbl.Text = ex.Message;
            return false;
        }
    }
    public static bool FtpManager2(string url, string method, Label lbl, string localFile)
    {
        return FtpManager(url, getFtpUserPwd("ftplogin"), getFtpUserPwd("ftppwd"), method, lbl, localFile);
    }
    //FTP 方式保存的文件的地址
    public static string getFtpPath_fromFileid(int id)
    {
        string ftppath = Convert.ToString(LDBcon.retValue("select ftppath from vtfile where id=@p0", "ftppath", id)).Trim();
        if (ftppath == "") return "";
        return cutftpTail(LDBcon.getTotalPath(Convert.ToString(LDBcon.retValue("select treeid from vtfile where id=@p0", "treeid", id)), "ftp")) + ftppath;
    }
    //文件夹方式保存的文件经 FTP（根为网站目录）的地址
    public static string getFolderFtpPath(int id)
    {
        string fpath = Convert.ToString(LDBcon.retValue("select fpath from vtfile where id=@p0", "fpath", id)).Trim();
        if (fpath == "") return "";
        string treeid = Convert.ToString(LDBcon.retValue("select treeid from vtfile where id=@p0", "treeid", id));
        // Substring(2) drops "~/" from "~/folderFiles/a", so the result is the FTP root followed
        // by "folderFiles/a" and then fpath.
        return addftpTail(getFtpUserPwd("ftppath")) + LDBcon.getTotalPath(treeid, "folder").Substring(2) + fpath;
    }
}
