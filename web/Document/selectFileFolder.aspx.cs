/*
 * Shows a folder-picker tree of the folders the user's role may read, and hands the chosen folder
 * back to the window that opened it. When the session has expired, an alert is shown and script to
 * close the window is written instead of loading the tree. Picking a node on postback registers
 * script that sets the parent's returnValue to the node's value and closes it.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class Document_selectFileFolder : System.Web.UI.Page
{
    protected string topTreeName = "K0";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Page_Load keeps running after the close script is written, so this flag is what stops
        // the tree query.
        bool sessionExpired = false;
        if (Session["loginid"] == null)
        {
            commons.MsgBox("您的会话已经过期,请重新登录!");
            sessionExpired = true;
            Response.Write("<script>");
            Response.Write("window.close();");
            Response.Write("</script>");
        }
        if (!IsPostBack && !sessionExpired)
        {
            string roleid = commons.getUserInfo(((string)Session["LoginID"]).Trim(), "RoleID");
            // Convert.ToInt32 throws if the stored role id is not numeric, so only integers reach
            // the query.
            string sql = "select * from vttree where treeid in (select treeid from " +
            "vtfile_power where roleid=" + Convert.ToInt32(roleid) + " and reads=1)";
            LDBcon.selectFileFolder(TreeView1, sql, topTreeName, "TreeOne");
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
    }
    protected void TreeView1_SelectedNodeChanged1(object sender, EventArgs e)
    {
        if (this.IsPostBack)
        {
            string scriptText = "<script>\r\n";
            scriptText = scriptText + "window.parent.returnValue='" + TreeView1.SelectedNode.Value + "'\r\n";
            scriptText += "window.parent.close()\r\n";
            scriptText += "</script>\r\n";
            // The fixed key allows only one such block per request.
            if (!IsClientScriptBlockRegistered("clientScript"))
            {
                RegisterClientScriptBlock("clientScript", scriptText);
            }
        }
    }
}
