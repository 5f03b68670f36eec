/*
 * Shows one message addressed to the signed-in user and marks it read the first time it is opened.
 * Page_Load first checks the session. On the first request only, it looks up the query-string id
 * among that user's unread messages. If the id is found, it sets reads=1 and, when pg names the
 * list that opened this window, reloads that list in the opener. gridBind then loads the same id,
 * still restricted to the receiver, into DetailsView1, whose template calls the Get helpers to
 * turn column values into names, icons and captions. The two link buttons open attachment pages in
 * new windows.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class mail_checkMail : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a logged-in user there is no receiver to filter by, so the request goes to the
        // login page and nothing else runs.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        // Marking and binding happen only on the first GET; postbacks from the link buttons reuse
        // what DetailsView1 kept in view state.
        if (!IsPostBack)
        {
            //只查看、标记收件人为当前用户的邮件
            string id = SqlId(Request.QueryString["id"]);
            // The query returns a row only when the id is unread and belongs to the current user,
            // so an already-read message, or someone else's, yields an empty string and is never
            // updated below.
            string reads = Convert.ToString(LDBcon.retValue("select reads from msg where id =" + id + " and reads=0 and receiverId=@p0", "reads", Session["loginID"].ToString()));

            if (reads != "")
            {
                // The flag is written before the opener is told to reload, so the list it reloads
                // already shows the message as read.
                LDBcon.executeQry("update msg set reads=1 where id= " + id);

                // pg names the opening list: 1 is the inbox, 2 the to-do list, 3 the dustbin; any
                // other value or none reloads nothing.
                if (Request["pg"] != null)
                {
                    string pgid = Request["pg"].Trim();
                    if (pgid == "1")
                    {
                        Response.Write("<script>");
                        Response.Write("opener.document.location='receiveMail.aspx?fresh=0';");
                        Response.Write("</script>");
                    }
                    else if (pgid == "2")
                    {
                        Response.Write("<script>");
                        Response.Write("opener.document.location='toDo.aspx?fresh=0';");
                        Response.Write("</script>");
                    }
                    else if (pgid == "3")
                    {
                        Response.Write("<script>");
                        Response.Write("opener.document.location='dustbin.aspx?fresh=0';");
                        Response.Write("</script>");
                    }
                }
            }
            // The view is bound whether or not the message was unread, so read messages are still
            // shown.
            gridBind();
        }

    }

    /// <summary>
    /// 取得可安全拼入SQL的数字ID
    /// </summary>
    private static string SqlId(string value)
    {
        // Only text that parses as a 64-bit integer survives, rewritten from the number, so " 42"
        // becomes "42" while "4a", an empty string or null all give "0".
        long n;
        return long.TryParse(value, out n) ? n.ToString() : "0";
    }

    protected void gridBind()
    {
        // The receiver filter stays in this query too, so the view stays empty for an id that
        // belongs to another user.
        string ss = "SELECT [id], [attId], [topic], [contents], [cdate], [reads], [urgent], [senderId] FROM [msg] WHERE ([id] ="
                  + SqlId(Request.QueryString["id"]) + " AND [receiverId] = @receiverId) ORDER BY [id] DESC";
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = ss;
        DetailsView1.DataBind();
    }
    protected void LinkButton2_Click(object sender, EventArgs e)
    {
        // Row 0 of the view holds the message id in Label2; the attachment id is then read from
        // the database rather than from the view.
        Label lb = DetailsView1.Rows[0].FindControl("Label2") as Label;

        string attId = LDBcon.comClassRetStr("select attid from msg where id=" + lb.Text, "attid").Trim();
        // An empty attid means the message has no attachment, so the hidden Label5 in row 8 is
        // shown instead of opening a window.
        if (attId != "")
        {
            Response.Write("<script>");
            Response.Write(" window.open('../Document/openDoc.aspx?from=msgAttachs&id=" + attId + "','','');");
            Response.Write("</script>");
        }
        else
        {
            Label lb2 = DetailsView1.Rows[8].FindControl("Label5") as Label;
            lb2.Visible = true;
        }
    }

    protected string GetUname(object o)
    {
        // Single quotes are doubled so a login id containing one stays inside the string literal.
        return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + Convert.ToString(o).Replace("'", "''") + "'", "Uname");
    }

    protected string Getattname(object o)
    {
        return LDBcon.comClassRetStr("select attname from msgAttachs where id=" + Convert.ToString(o), "attname");
    }

    protected string Getattname2(object o)
    {
        // Returns the download caption only when an attachment row exists, so the template shows
        // no link text otherwise.
        if (LDBcon.checkexit("select attname from msgAttachs where id=" + Convert.ToString(o)))
        {
            return "下载";
        }
        else
        {
            return "";
        }

    }

    /// <summary>
    /// 用于显示邮件是否已读
    /// </summary>
    protected string Getimg(object o)
    {
        return Convert.ToBoolean(o) ? "yd.gif" : "wd.gif";
    }
    /// <summary>
    /// 用于显示邮件是否待办
    /// </summary>
    protected string Getimg1(object o)
    {
        return Convert.ToBoolean(o) ? "db.gif" : "wb.gif";
    }
    /// <summary>
    /// 用于显示邮件是否紧急
    /// </summary>
    protected string Getjj(object o)
    {
        return Convert.ToBoolean(o) ? "紧急" : "普通";
    }

    protected void LinkButton1_Click(object sender, EventArgs e)//附件不在邮箱里，需单独下载
    {
        // The attachment id is taken from the message in the query string and passed to the
        // download popup as is, even when it is empty.
        string attId = LDBcon.comClassRetStr("select attid from msg where id=" + SqlId(Request.QueryString["id"]), "attid").Trim();

        Response.Write("<script>");
        Response.Write(" window.open('../myapp/downfile.aspx?tblName=msgAttachs&id=" + attId + "','','width=675,height=130,top=260,left=300');");
        Response.Write("</script>");
    }

}
