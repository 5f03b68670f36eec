/*
 * Lets a logged-in user attach an uploaded file to the document named by the fileno query value.
 * Page_Load fills the document labels and the category's ftp path, and warns users whose role
 * lacks the attAdds right in that category. BtnAtt_Click checks that right again. It then either
 * writes the file bytes into attFile, or inserts a row that points at an ftp path and uploads the
 * stream to that path. Both branches share one serializable transaction, so the attFile row is
 * committed only when the storing step also succeeds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

public partial class Document_addFileAtt : System.Web.UI.Page
{
    /// <summary>
    /// Default storage mode. The click handler takes its mode from Radio1 (database) or Radio2 (ftp).
    /// </summary>
    protected string defaultAttSaveIn = "database";

    /// <summary>
    /// The session check, the lookups and the right check run only on the first request; postbacks
    /// skip them and only set the default button.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Session["loginid"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                Response.Write("<script>");
                Response.Write(" window.close();");
                Response.Write("</script>");
                return;
            }
            string loginid = Session["loginid"].ToString().Trim();

            string fileno = Request.QueryString["fileno"].Trim();
            // The category id found here drives both the ftp path lookup and the attAdds right
            // check below.
            int treeid = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlEscape(fileno) + "'", "treeid");
            // The click handler reads this label instead of querying again, so the ftp branch uses
            // the path loaded here.
            lblftppath.Text = LDBcon.comClassRetStr("select ftppath from vttree where treeid=" + treeid, "ftpPath");
            Radio1.Checked = true;

            try
            {
                int thisUserRoleId;
                bool hasRight;

                Label1.Text = HttpUtility.HtmlEncode(Request.QueryString["fileno"].Trim());

                Label2.Text = HttpUtility.HtmlEncode(LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlEscape(Request.QueryString["fileno"]) + "'", "fname"));
                thisUserRoleId = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlEscape(loginid) + "'", "roleid");

                // Rights are kept per category and role: the vtfile_power row for this treeid and
                // the user's roleid decides whether attachments may be added.
                hasRight = LDBcon.comClassRetBool("select attAdds from vtfile_power where treeid=" + treeid + " and roleid=" + thisUserRoleId, "attAdds");
                if (!hasRight)
                {
                    commons.MsgBox("您没有添加文件附件的权限 ！");
                    Response.Write("<script>");
                    Response.Write("window.close();");
                    Response.Write("</script>");
                }
            }
            catch
            {
            }
        }
        // This is set on every request, so pressing Enter submits through Button1.
        this.Form.DefaultButton = "Button1";
    }
    /// <summary>
    /// Stores the posted file as an attachment of the fileno document, in the mode picked by the
    /// radio buttons.
    /// </summary>
    protected void BtnAtt_Click(object sender, EventArgs e)
    {
        // An empty client file name means no file was chosen, so nothing is stored.
        if (File1.PostedFile.FileName == "")
        {
            return;
        }

        string adder = "";
        if (Session["loginid"] != null)
        {
            adder = Session["loginid"].ToString();
        }
        else
        {
            return;
        }

        string fileno = Request.QueryString["fileno"].Trim();
        int treeid = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlEscape(fileno) + "'", "treeid");

        // The right is checked again here because the warning in Page_Load does not stop a later
        // postback.
        int adderRoleId = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlEscape(adder.Trim()) + "'", "roleid");
        if (!LDBcon.comClassRetBool("select attAdds from vtfile_power where treeid=" + treeid + " and roleid=" + adderRoleId, "attAdds"))
        {
            commons.MsgBox("您没有添加文件附件的权限 ！");
            return;
        }

        // attfname feeds consAtt to build the ftp file name, while attname and ftype are the
        // values written to the attfname and ftype columns.
        string attfname = common.getFilenameFromPath(File1.PostedFile.FileName);
        string attname = common.cutFileTail(attfname);
        string ftype = common.FileTail(File1.PostedFile.FileName);
        int fsize = File1.PostedFile.ContentLength;
        string saveway = "";
        string attffname = "";
        string ftppath = "";

        string sSQL = "";

        // saveway stays empty when neither option is checked, and an empty value falls into the
        // default branch, which stores nothing.
        if (Radio1.Checked)
        {
            saveway = "database";
        }
        else if (Radio2.Checked)
        {
            saveway = "ftp";
        }

        SqlConnection con = LDBcon.getcon();
        // If the connection cannot open, the request ends with a message before any transaction
        // exists.
        try
        {
            con.Open();
        }
        catch
        {
            commons.MsgBox("数据库连接错误，操作终止！");
            return;
        }

        // The transaction is begun before the switch. The default branch and the early returns in
        // the ftp branch roll it back and close the connection.
        SqlTransaction transaction = con.BeginTransaction(IsolationLevel.Serializable);


        switch (saveway)
        {
            case "database":
                {
                    // Only the file bytes go through the @fcontents parameter; the other values
                    // are escaped and concatenated, and cdate takes the full current time.
                    sSQL = "insert into attFile ( fileno,attfname,adder,cdate,SaveWay,ftype,bytes,fcontents ) values ('" + sqlEscape(fileno) + "','" + sqlEscape(attname) + "','" + sqlEscape(adder) + "','" + System.DateTime.Now + "','" + saveway + "','" + sqlEscape(ftype) + "'," + fsize + ",@fcontents )";
                    try
                    {
                        Stream s = File1.PostedFile.InputStream;
                        // The whole upload stream is read into a byte array and inserted inside
                        // the transaction.
                        Fileupload.insertFileToSqlBl(sSQL, "@fcontents", CryptoHelp.getStreamBytes(s), con, transaction);
                        s.Close();
                        Label3.Text = "操作结果：添加文件附件成功！";
                        Label3.Visible = true;

                        // If Commit throws, the catch replaces the success text with the error
                        // text and rolls back.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        Label3.Text = "操作结果：添加文件附件出错！";
                        Label3.Visible = true;
                    }
                    finally
                    {
                        con.Close();
                    }
                    break;
                }
            case "ftp":
                {
                    // Example: fileno F001 with file plan.doc gives F001-Att-plan.doc, the name
                    // that is checked for duplicates and appended to the ftp path.
                    attffname = consAtt(fileno, attfname);
                    // A second attachment with the same generated name on the same document is
                    // refused before anything is written.
                    if (LDBcon.checkexit(" select fileno from attfile where  fileno='" + sqlEscape(fileno) + "' and attffname='" + sqlEscape(attffname) + "'"))
                    {
                        commons.MsgBox("该文件已经存在相同文件名的附件，操作终止！");
                        transaction.Rollback();
                        con.Close();
                        return;
                    }
                    ftppath = lblftppath.Text;
                    if (ftppath.Trim() == "")
                    {
                        commons.MsgBox("文件类别ftp路径没有设置，操作终止！");
                        transaction.Rollback();
                        con.Close();
                        return;
                    }
                    // Example: path /docs and name F001-Att-plan.doc give /docs/F001-Att-plan.doc,
                    // which is stored in the row and used as the upload target.
                    ftppath = ftppath + "/" + attffname;
                    // This row carries no bytes, and its cdate keeps only the date part of the
                    // current time.
                    sSQL = "insert into attFile ( fileno,attfname,attffname,ftppath,adder,cdate,SaveWay,ftype ) values ('" + sqlEscape(fileno) + "','" + sqlEscape(attname) + "','" + sqlEscape(attffname) + "','" + sqlEscape(ftppath) + "','" + sqlEscape(adder) + "','" + System.DateTime.Now.Date + "','" + saveway + "','" + sqlEscape(ftype) + "' )";

                    try
                    {
                        // The row is inserted before the upload, so an upload failure rolls the
                        // row back and leaves no record without a file.
                        SqlCommand sqlTempCmd = new SqlCommand(sSQL, con, transaction);
                        sqlTempCmd.CommandType = CommandType.Text;
                        sqlTempCmd.ExecuteNonQuery();

                        Stream s = File1.PostedFile.InputStream;
                        CryptoHelp.uploadfile(ftppath, s);
                        s.Close();

                        Label3.Text = "添加文件附件成功！";
                        Label3.Visible = true;

                        transaction.Commit();
                    }
                    catch
                    {
                        Label3.Text = "添加文件文附件出错，操作停止。";
                        Label3.Visible = true;
                        transaction.Rollback();
                    }
                    finally
                    {
                        con.Close();
                    }
                    break;
                }
            default:
                {
                    transaction.Rollback();
                    con.Close();
                    return;
                }
        }

    }
    /// <summary>
    /// Builds the stored name of an ftp attachment by joining the document number and the original
    /// file name with -Att-.
    /// </summary>
    protected string consAtt(string flno, string attfname)
    {
        return flno + "-Att-" + attfname;
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");
    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        Label3.Visible = false;
    }
    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, so O'Neil becomes
    /// O''Neil; null becomes an empty string.
    /// </summary>
    private static string sqlEscape(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
