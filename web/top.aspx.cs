/*
 * Drives the top bar for a signed-in user. On first load it hides the system-management link
 * unless the user has the sys right or the db_owner role. Its string methods return counts for
 * display: unread messages, the user's own requests, items awaiting them, current notices, plus
 * name and role. Each returns an empty string when no login id is in session. Timer1 refreshes the
 * message count and Button1 clears the login id.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Top : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Session["LoginID"] == null)
            {
                return;

            }
            // Session keys are case-insensitive, so loginID, LoginID and loginid all read the same
            // entry.
            string loginid1 = Session["loginID"].ToString();
            string roleName = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='"
                + loginid1.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // The link is hidden only when both tests fail: no sys right on vtRole and a
            // lowercased role name other than db_owner.
            if (!document.checkRight(loginid1, "vtRole", "sys") && roleName != "db_owner")
            { sysMgt.Visible = false; }
        }
    }
    /// <summary>
    /// 获取邮件数
    /// </summary>
    /// <returns></returns>
    protected string Getmail()
    {
        
        if (Session["loginid"] != null)
        {
           
            // Counts only messages to this user that are unread and not deleted.
            return LDBcon.comClassRetStr("select count(id) as countid from msg where receiverId='" + Session["LoginId"].ToString().Trim().Replace("'", "''") + "' and reads=0 and del=0", "countid");
        }
        return "";

 
    }

    /// <summary>
    /// 获取用户姓名
    /// </summary>
    /// <returns></returns>
    protected string getUserName()
    {
        
        if (Session["loginid"] != null)
        {

            return LDBcon.comClassRetStr("select uname  from vtuser where loginId='" + Session["LoginId"].ToString().Trim().Replace("'", "''") + "'", "uname");

        }
        return "";
    }
    /// <summary>
    /// 获取用户角色
    /// </summary>
    /// <returns></returns>
    protected string getUserRole()
    {
       
        if (Session["loginid"] != null)
        {
            return LDBcon.comClassRetStr("select roleName  from vtuser where loginId='" + Session["LoginId"].ToString().Trim().Replace("'", "''") + "'", "roleName");
        }
        return "";

 
    }
    /// <summary>
    /// 获取待审批公文数
    /// </summary>
    /// <returns></returns>
    protected string GetMyApp()
    {
        string myuser = "";
        if (Session["loginid"] != null)
        {

            myuser = Session["loginid"].ToString().Replace("'", "''");
            
            // Requests forwarded to someone else are excluded; for example 2 fileapp rows and 3
            // lentfile rows give "5".
            int c1 = LDBcon.comClassRetInt("select count(id) as countid from fileapp where  lenderid='" + myuser + "' and state !='转他人'", "countid");
            int c2 = LDBcon.comClassRetInt("select count(id) as countid from lentfile where  lenderid='" + myuser + "' and state !='转他人'", "countid");
            
            return Convert.ToString(c1+c2);
        }
        return "";

    }
    /// <summary>
    /// Sums five counts: pending fileapp approvals (narrowed by lenderState when apptype is
    /// non-empty), files waiting to be sent, pending or in-review items, pending loan approvals,
    /// and unread, unwithdrawn received files.
    /// </summary>
    protected string GetApp(string apptype)
    {
        string myuser = "";
        int d = 0, e = 0, f = 0, g = 0, h = 0;
        if (Session["loginid"] != null)
        {
            
            myuser = Session["loginid"].ToString().Replace("'", "''");
            if (apptype == "")
            {
                d = LDBcon.comClassRetInt("select count(id) as countid from fileapp where approverid='" + myuser + "' and state='待批'", "countid");
            }
            else
            {
                d = LDBcon.comClassRetInt("select count(id) as countid from fileapp where approverid='" + myuser + "' and state='待批' and lenderState='" + apptype.Replace("'", "''") + "'", "countid");
            }
            e = LDBcon.comClassRetInt("select count(id) as countid from vtfile where ( fileState='待发送文件' and  sender='" + myuser + "')", "countid");
            f = LDBcon.comClassRetInt("select count(id) as countid from toapprovefile where leaderid='" + myuser + "' and (state='待批' or State='待审') ", "countid");
            g = LDBcon.comClassRetInt("select count(id) as countid from lentfile where  approverid='" + myuser + "' and state='待批'", "countid");
            // Rows with no edate never expire; others count only while edate is later than the
            // current server time.
            h = LDBcon.comClassRetInt("select count(id) as countid from sentfile where  receiver='" + myuser + "' and withDrawal=0  and reads='未读' and (edate is null or edate > '" + DateTime.Now + "')", "countid");
            return Convert.ToString(d + e + f + g + h);
        }
        return "";
 
    }
    public string GetNotice()
    {
        if (Session["loginid"] != null)
        {
            // Only notices whose edate is after today count, so one ending today is already
            // excluded.
            return LDBcon.comClassRetStr("select count(id) as countid from notice where edate > '" + DateTime.Now.Date.ToShortDateString() + "' ", "countid");

        }
        return "";

    }
    /// <summary>
    /// 邮件数量自动刷新定义
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Timer1_Tick(object sender, EventArgs e)
    {
        // Each tick reloads the unread-message count so the label stays current without a full
        // page reload.
        Label1.Text = Getmail();
     
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] != null)
        {
            // Only the login id is cleared; other session entries remain.
            Session["loginid"] = null;
        }
    }
}
