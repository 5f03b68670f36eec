/*
 * Lists the signed-in user's inbox. Without a session it redirects to re-login; otherwise it
 * points SqlDataSource1 at the user's undeleted messages and binds GridView1.
 */
using System;
using System.Web;
using System.Web.UI;

/// <summary>
///功能描述：邮件->收件箱
/// </summary>
public partial class mail_receiveMail : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        // The left join keeps messages whose sender has no vtuser row, with uname null; ordering
        // by id descending puts the newest first.
        SqlDataSource1.SelectCommand = "select msg.id,vtuser.uname,msg.topic,msg.cdate,msg.reads from msg left join vtuser on vtuser.loginid=msg.senderId" +
            " where msg.receiverId=@receiverId and msg.del=0 order by msg.id desc";
        // Clearing leaves receiverId as the only select parameter.
        SqlDataSource1.SelectParameters.Clear();
        SqlDataSource1.SelectParameters.Add("receiverId", Session["loginid"].ToString());
        GridView1.DataBind();
    }
}
