/*
 * Builds the left navigation pane. On first load it stops with a message if the session has
 * expired, opens the accordion pane named by the query string, and fills the file tree from the
 * user's role.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class sysLeft : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                return;
            }
            if (Request.QueryString["dk"] != null)
            {
                Accordion1.SelectedIndex = Convert.ToInt32(Request.QueryString["dk"].Trim());
            }
            if (Request.QueryString["tyu"] != null)
            {
                // When both dk and tyu are present, tyu wins because it is applied last; a
                // non-numeric value makes Convert.ToInt32 throw.
                Accordion1.SelectedIndex = Convert.ToInt32(Request.QueryString["tyu"].Trim());
            }
            TcTreevftile();
        }
    }
    //显示文件系统，只有系统文件管理员才有权限操作
    protected void TcTreevftile()
    {
        if (Session["loginid"] != null)
        {
            string myUser = Session["loginid"].ToString();
            string roleID = LDBcon.comClassRetStr("select * from vtUser where loginId='" + myUser.Replace("'", "''") + "'", "RoleId");
            // The role id selects the SQL that LDBcon.get2 uses to fill treevFile with links to
            // folderMgt.aspx targeting homeRight; an empty role id makes Convert.ToInt32 throw.
            string mySql = LDBconTow.getstring_reads(Convert.ToInt32(roleID));
            TreeView treevFile = AccordionPane3.FindControl("treevFile") as TreeView;
            LDBcon.get2(treevFile, mySql, "K0", "systemManagement/folderMgt.aspx", "homeRight");
        }
    }
}
