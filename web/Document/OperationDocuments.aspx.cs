/*
 * Fills the document tree for the logged-in user on first load only, and does nothing when the
 * session has no login id. The user's role id is looked up, passed with the login id to build the
 * tree query, and the tree is bound with nodes aimed at doclist.aspx in the homeRight frame. Any
 * error in these steps is swallowed.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Document_OperationDocuments : System.Web.UI.Page
{
    /// <summary>
    /// Stays empty when the session has no login id.
    /// </summary>
    protected string tree_loginid = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            if (Session["loginid"] == null)
            {
                return;
            }
            else
            {
                tree_loginid = Session["loginid"].ToString().Trim();
                try
                {
                    // Doubling single quotes keeps the login id inside the SQL string literal.
                    int roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + tree_loginid.Replace("'", "''") + "'", "RoleID");
                    string treeSql = LDBconTow.getstring(roleid, tree_loginid);
                    LDBcon.get2(TreeView1, treeSql, "K0", "doclist.aspx", "homeRight");
                }
                catch
                {
                }
            }
        }
    }
}
