/*
 * Shows the document named by the fileno query value. For users whose role has the relatedAdds
 * right in the document's category, it fills TreeView1 with a tree built from a role-dependent
 * query, so related documents can be picked. The close button ends the window with a script.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Document_addRelated : System.Web.UI.Page
{
    /// <summary>
    /// Work happens only on the first request; postbacks leave the tree as it was built.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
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

            try
            {
                Label1.Text = HttpUtility.HtmlEncode(Request.QueryString["fileno"].Trim());
                Label2.Text = HttpUtility.HtmlEncode(LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlEscape(Request.QueryString["fileno"]) + "'", "fname"));

                int thisUserRoleId;
                bool hasRight;

                thisUserRoleId = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlEscape(loginid) + "'", "roleid");
                // The category id comes back as a string and is converted, then combined with the
                // role id to look up relatedAdds.
                int treeid = Convert.ToInt32(LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + sqlEscape(Request.QueryString["fileno"].Trim()) + "'", "treeid"));
                hasRight = LDBcon.comClassRetBool("select relatedAdds from vtfile_power where treeid=" + treeid + " and roleid=" + thisUserRoleId, "relatedAdds");
                if (!hasRight)
                {
                    commons.MsgBox("您没有相关文件的添加权限 ！");
                    Response.Write("<script>");
                    Response.Write("window.close();");
                    Response.Write("</script>");
                    return;
                }
                // The tree query depends on the user's role, and K0 and the current file number
                // are passed with it to the tree builder.
                string treeSql = LDBconTow.getstring_reads(thisUserRoleId);
                LDBcon.getRelated(TreeView1, treeSql, "K0", "", Request.QueryString["fileno"].Trim());
            }
            catch
            {
            }
        }


    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");

    }
    /// <summary>
    /// Doubles single quotes for use inside SQL literals; null becomes an empty string.
    /// </summary>
    private static string sqlEscape(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
