/*
 * Runs the main page after login. On the first load it shows version and licensee labels read from
 * the file at LDBcon.trialAccessName, and it sends visitors with no login to login.aspx. Two
 * helpers return the current user's name and role from vtuser.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class index : System.Web.UI.Page
{
    
  
    #region PageEvent

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            // Any failure while reading the version or licensee sends the user to login.aspx. This
            // runs before the login check, so it applies to users who are already logged in as
            // well.
            try
            {
                lbl_right.Text = "版权信息©：样例开发商 软件版本：" + commons.getVer(Server.MapPath(LDBcon.trialAccessName));
                lbl_right.Visible = true;
                lbl_right.ForeColor = System.Drawing.Color.Yellow;
                lbl_right.Width = Unit.Pixel(300);

                lbl_client.Text = "授权给：" + commons.getCompanyName(Server.MapPath(LDBcon.trialAccessName));
                lbl_client.Visible = true;
                lbl_client.ForeColor = System.Drawing.Color.Yellow;
            }
            catch
            {
                Response.Redirect("login.aspx");
                return;
            }

            if (Session["loginid"] == null)
            {
                Response.Redirect("login.aspx");
             
            }
        }
     


    }
      #endregion
    #region Page Method




    /// <summary>
    /// Returns the uname of the vtuser row whose loginId equals the trimmed session login, with
    /// single quotes doubled for the literal. Returns an empty string when no one is logged in.
    /// </summary>
    public string getUserName()
    {
        if (Session["loginid"] != null)
        {
            return LDBcon.comClassRetStr("select uname  from vtuser where loginId='" + Session["LoginId"].ToString().Trim().Replace("'", "''") + "'", "uname");
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Same lookup as getUserName, for the roleName column.
    /// </summary>
    public string getUserRole()
    {
        if (Session["loginid"] != null)
        {
            return LDBcon.comClassRetStr("select roleName  from vtuser where loginId='" + Session["LoginId"].ToString().Trim().Replace("'", "''") + "'", "roleName");
        }
        else
        {
            return "";
        }
    }

    #endregion


   
}
