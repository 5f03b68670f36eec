/*
 * Guards this page: a request with no login in session goes to relogin.aspx, and one whose login
 * lacks the sys right under vtRole goes to NoAuthority.aspx, unless the login is admin in any
 * letter case.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class MyXiTong : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        if (Session["loginid"] == null)
        {
            Response.Redirect("relogin.aspx");
        }
        if (!document.checkRight(Session["loginID"].ToString().Trim(), "vtRole", "sys") && Session["loginid"].ToString().ToLower()!="admin")
        {
            Response.Redirect("NoAuthority.aspx");
        }

    }
}
