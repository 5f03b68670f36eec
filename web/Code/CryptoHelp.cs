/*
 * Moves files to and from an FTP server. uploadfile reads the whole stream, DES-encrypts it with
 * the shared password, creates each folder along the URL and then uploads. downloadfile fetches
 * with the caller's credentials and decrypts with that same password. Download_ftpFile and
 * deleteFtpFile use the default FTP login, which sysftp looks up on every call. All requests come
 * from one builder in binary mode, and fetch holds the whole response in memory before it is
 * written to disk.
 */
using System.IO;
using System.Net;

/// <summary>
/// FTP 方式的文件传输：上传时用 password 做 DES 加密，downloadfile 取回时解密；
/// Download_ftpFile 取的是文件夹方式保存的明文文件
/// </summary>
public class CryptoHelp
{
    public static string password = LDBcon.crppwd;

    /// <summary>
    /// Copies from the stream's current position to its end and returns every byte; an empty stream
    /// gives an empty array. The stream is neither rewound nor closed here.
    /// </summary>
    public static byte[] getStreamBytes(Stream s)
    {
        MemoryStream ms = new MemoryStream();
        s.CopyTo(ms);
        return ms.ToArray();
    }
    public static void uploadfile(string url, Stream s)
    {
        byte[] data = DESHelper.crypt(getStreamBytes(s), password, true);
        // Folders are made first so that every directory in the path exists when the upload
        // request is sent.
        makeFolders(url);
        FtpWebRequest req = request(url, WebRequestMethods.Ftp.UploadFile);
        using (Stream rs = req.GetRequestStream()) rs.Write(data, 0, data.Length);
        // GetResponse sends the request and waits for the server's reply; closing it releases the
        // connection.
        req.GetResponse().Close();
    }
    public static void downloadfile(string user, string pwd, string url, string localPath)
    {
        File.WriteAllBytes(localPath, DESHelper.crypt(fetch(request(url, user, pwd, WebRequestMethods.Ftp.DownloadFile)), password, false));
    }
    public static void Download_ftpFile(string url, string localPath)
    {
        File.WriteAllBytes(localPath, fetch(request(url, WebRequestMethods.Ftp.DownloadFile)));
    }
    public static void deleteFtpFile(string url)
    {
        request(url, WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
    }
    private static FtpWebRequest request(string url, string user, string pwd, string method)
    {
        FtpWebRequest req = (FtpWebRequest)WebRequest.Create(url);
        req.Credentials = new NetworkCredential(user, pwd);
        req.Method = method;
        req.UseBinary = true;
        return req;
    }
    //默认 FTP 登录的请求
    private static FtpWebRequest request(string url, string method)
    {
        return request(url, sysftp.getFtpUserPwd("ftplogin"), sysftp.getFtpUserPwd("ftppwd"), method);
    }
    private static byte[] fetch(FtpWebRequest req)
    {
        using (WebResponse res = req.GetResponse())
        {
            return getStreamBytes(res.GetResponseStream());
        }
    }
    //逐级建立上传地址中的文件夹（已存在时 FTP 服务器报错，忽略）
    private static void makeFolders(string url)
    {
        string root = url.Substring(0, url.IndexOf('/', url.IndexOf("//") + 2) + 1);
        string[] parts = url.Substring(root.Length).Split('/');
        // Credentials are read once here instead of once per folder.
        string user = sysftp.getFtpUserPwd("ftplogin"), pwd = sysftp.getFtpUserPwd("ftppwd");
        for (int i = 0; i < parts.Length - 1; i++)
        {
            root += parts[i] + "/";
            // Every WebException, including "already exists", is ignored, so a real folder failure
            // only shows up when the upload itself fails.
            try { request(root, user, pwd, WebRequestMethods.Ftp.MakeDirectory).GetResponse().Close(); }
            catch (WebException) { }
        }
    }
}
