/*
 * Opens the mail menu's accordion on the pane named by query value a; without it, a first load
 * shows pane 0.
 */
using System;
using System.Web;
using System.Web.UI;

/// <summary>
///功能描述：邮件->左侧菜单，a 为展开的面板：0 收件箱，1 写邮件，2 待办事项
/// </summary>
public partial class mail_myMailleft : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if(Request["a"]!=null)
        {
            // An index matching no pane hides every pane's content, and a non-numeric value throws
            // FormatException.
            Accordion1.SelectedIndex=Convert.ToInt32(Request.QueryString["a"].Trim());
        }
    }
}
