/*
 * Shows the logged-in user's files whose approval was sent back, and lets the user delete such a
 * file along with its records. Page_Load checks the session and binds the grid once. bindGrid
 * builds the query from the session login ID and gives it to SqlDataSource1 before
 * GridView1.DataBind, and every later rebind (paging, after a delete) goes through it. The row
 * helpers each take a file number or login ID and run one single-value lookup through LDBcon.
 * ImageButton2_Click removes the stored file and its table rows in one transaction, then logs the
 * action, reloads a parent frame and rebinds.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;

public partial class myWorks_notApproved : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect(string) ends the response, so nothing below runs for a user without a
        // session.
        if (Session["LoginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }

        if (!IsPostBack)
        {
            // Bind errors are swallowed, so a failed query leaves the grid empty instead of
            // showing an error page.
            try
            {
                bindGrid();

            }
            catch { }
        }
    }
    protected void bindGrid()
    {
        if (Session["loginid"] != null)
        {
            // The query joins the approval record to its file on fileno. It keeps only approval
            // rows in one of the two returned states whose file is in the not-approved state and
            // belongs to the session login. The id column is the approval record id and fid is the
            // file id.
            string sql = "select toapprovefile.id as id,vtfile.id as fid," +
                "toapprovefile.fileno as fileno,toapprovefile.leaderid,vtfile.fname as fname,vtfile.version as version," +
                "toapprovefile.state as filestate,vtfile.people as people,toapprovefile.leaderword as leaderword from " +
                "vtfile,toapprovefile where (toapprovefile.state='审核退回 ' or toapprovefile.state='批准退回 ') " +
                "and vtfile.filestate='审批未通过' and vtfile.loginid='" + Session["loginid"].ToString() + "' and vtfile.fileno=toapprovefile.fileno " +
                "order by id ";

            // The connection string and select command must be in place before DataBind, because
            // SqlDataSource runs its select during the bind.
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sql;
            GridView1.DataBind();
        }
        else { Response.Redirect("../relogin.aspx"); }
    }

    protected string getUrl(object fno)
    {
        // The file id is looked up by trimmed file number and placed into a client-side openw(...)
        // call that opens the document page in an 806 by 485 window.
        string fid = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
        return "openw('../document/docpage2.aspx?id= " + fid + "','806','485')";
    }
    protected string getChecker(object fno)
    {
        // The stored checker login is turned into a display name by common.loginToName;
        // getApprover does the same with the approver column.
        string r = LDBcon.comClassRetStr("select checker from vtfile where (fileno='" + fno.ToString().Trim() + "')", "checker");
        return common.loginToName(r);
    }
    protected string getApprover(object fno)
    {
        string r = LDBcon.comClassRetStr("select approver from vtfile where (fileno='" + fno.ToString().Trim() + "')", "approver");
        return common.loginToName(r);
    }

    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select uname from vtuser where loginid='" + Convert.ToString(o).Trim() + "'", "uname").Trim();

    }
    protected string GetEAword(object o)
    {
        string fileno = Convert.ToString(o).Trim();
        // The leader's remark is read straight from toApprovefile by file number rather than from
        // the bound row.
        return LDBcon.comClassRetStr("select leaderword from toApprovefile where   fileno='" + fileno + "'", "leaderword").Trim();
    }

    //文件退回
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)
    {
        string loginid = "";
        // The session is read before anything else, and return stops the handler if the redirect
        // comes back.
        if (Session["loginid"] != null) { loginid = Session["loginid"].ToString(); }
        else
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        SqlConnection cn = LDBcon.getcon();
        SqlTransaction ts = null;
        SqlCommand cmd = null;
        bool deleted = false;
        string fno = "";
        string way = "";
        try
        {
            cn.Open();
            // Only the three deletes run inside the transaction. The FTP or disk delete below is
            // outside it, so a rollback restores the rows but not a file that was already removed.
            ts = cn.BeginTransaction();
            cmd = cn.CreateCommand();
            cmd.Transaction = ts;
            ImageButton imb = (ImageButton)sender;
            // The file number travels in the clicked button's CommandName.
            fno = imb.CommandName.Trim();
            // saveWay is trimmed and lower-cased, so "FTP" also matches. Any value other than ftp
            // or folder skips the physical delete and only the rows are removed.
            way = LDBcon.comClassRetStr("select saveWay from vtfile where fileno='" + fno + "'", "saveWay").Trim().ToLower();
            if (way == "ftp")
            {
                string strid = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + fno + "'", "treeid");
                string tpath = LDBcon.comClassRetStr("select ftppath from vtfile where fileno='" + fno + "'", "ftppath");
                // The full FTP path is the category's root path, after cutftpTail, followed by the
                // relative path stored on the file.
                tpath = sysftp.cutftpTail(LDBcon.getTotalPath(strid, "ftp")) + tpath;
                sysftp.FtpManager2(tpath.Trim(), "DeleteFile", Label3, "");

            }
            else if (way == "folder")
            {
                string strid = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + fno + "'", "treeid");
                string p = LDBcon.comClassRetStr("select fpath from vtfile where fileno='" + fno + "'", "fpath");
                p = sysftp.cutftpTail(LDBcon.getTotalPath(strid, "folder")) + p;
                // The folder path is passed through Server.MapPath, so the combined path must be a
                // virtual path inside the application.
                File.Delete(Server.MapPath(p));
            }
            // The file row, its approval records and its noRightFile rows are deleted together. A
            // failure in any of them rolls back all three.
            cmd.CommandText = "delete from vtfile where fileno='" + fno + "'";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from toapproveFile where fileno='" + fno + "'";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from noRightFile where fileno='" + fno + "'";
            cmd.ExecuteNonQuery();
            deleted = true;
            ts.Commit();


        }
        catch
        {
            // Lookups and the physical delete also run inside this try, so a failure there happens
            // before any row is deleted.
            lbl_state.Text = "删除记录操作失败!";
            deleted = false;
            if (ts != null) ts.Rollback();
        }
        finally
        {
            cn.Close();
        }
        // Logging, the frame reload and the rebind happen only after a successful commit, once the
        // connection is closed.
        if (deleted)
        {
            string uname = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname");
            XJone.insertvtLog(uname, "删除文件记录及文件：文件编号： " + fno, "文件退回操作", System.DateTime.Now);

            // The script reloads the parent window's homeLeft frame with appleft.aspx?a=0.
            string scripts = "<script>window.parent['homeLeft'].location='../myapp/appleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", scripts, false);
            lbl_state.Text = "删除记录操作成功!";
            bindGrid();
        }



    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The new page index must be set before rebinding, or the grid shows the old page again.
        GridView1.PageIndex = e.NewPageIndex;
        bindGrid();
    }

    protected void sendMsgToChecker(string logid, string fstate, string loginList, string fname)
    {
        // Only the two pending states lead to a message; any other fstate sends nothing.
        if (fstate == "待审核文件")
        {
            sendMsg(logid, loginList, "待审核文件", fname);
        }
        else if (fstate == "待批准文件")
        {
            sendMsg(logid, loginList, "待批准文件", fname);
        }

    }
    protected void sendMsg(string logid, string loginList, string fstate, string fname)
    {
        string[] l;
        Char spu = '$';
        // The separator is picked by content: ';' wins over '>', and if neither appears the
        // default '$' is never used to split and the whole string is one recipient.
        if (loginList.Contains(";"))
            spu = ';';
        else if (loginList.Contains(">"))
            spu = '>';
        string tit = "";
        string cap = "";
        // For any other fstate, the title and caption stay empty but the message is still sent.
        if (fstate == "待审核文件")
        {
            tit = "文件审核通知";
            cap = "审核";
        }
        else if (fstate == "待批准文件")
        {
            tit = "文件批准通知";
            cap = "批准";
        }
        // With ';', every non-blank entry is messaged, for example "a;b;" notifies a and b.
        if (spu == ';')
        {
            l = loginList.Split(spu);
            foreach (string i in l)
            {
                if (i.Trim() != "")
                {
					email.sendSystemMsg(i.Trim(), logid, tit, "文件：" + fname + "已经创建成功，请您尽快" + cap + "。", DateTime.Now,1);
                }
            }
        }
        else if (spu == '>')
        {
            // With '>', the break stops after the first non-blank entry, so "a>b>c" notifies only
            // a.
            l = loginList.Split(spu);
            foreach (string i in l)
            {
                if (i.Trim() != "")
                {
                    if (i.Trim() != "")
                    {
						email.sendSystemMsg(i.Trim(), logid, tit, "文件：" + fname + "已经创建成功，请您尽快" + cap + "。", DateTime.Now,1);
                        break;
                    }
                }
            }
        }
        else
        {
            // A single login with no separator is messaged unless it is blank.
            if (loginList.Trim() != "")
            {
				email.sendSystemMsg(loginList.Trim(), logid, tit, "文件：" + fname + "已经创建成功，请您尽快" + cap + "。", DateTime.Now,1);
            }
        }
    }

    protected void GridView1_DataBound(object sender, EventArgs e)
    {

        // Each row's two link buttons get a client px(...) call. The value comes URL-encoded from
        // the button's ValidationGroup, and the second argument 1 or 2 tells the two buttons
        // apart.
        int count = GridView1.Rows.Count;
        for (int i = 0; i < count; i++)
        {
            LinkButton linkb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords");
            linkb.OnClientClick = "px(" + Server.UrlEncode(linkb.ValidationGroup.Trim()) + ",1)";
            linkb = (LinkButton)GridView1.Rows[i].FindControl("linkb_checkleaderwords2");
            linkb.OnClientClick = "px(" + Server.UrlEncode(linkb.ValidationGroup.Trim()) + ",2)";
        }

    }
}
