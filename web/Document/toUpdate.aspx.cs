/*
 * Lists the signed-in user's file requests that were approved (同意) for modification (修改), newest
 * first, with the approver's name from a left join. A session without a login is sent to
 * relogin.aspx.
 */
using System;
using System.Web;
using System.Web.UI;

/// <summary>
///功能描述：我的申请->修改申请已同意的文件，打开改版页面
/// </summary>
public partial class Document_toUpdate : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = "select fileApp.id,fileApp.fileno,fileApp.fname,fileApp.cdate,fileApp.adate,vtuser.uname from fileApp left join vtuser on vtuser.loginid=fileApp.approverId" +
            " where fileApp.lenderState='修改' and fileApp.state='同意' and fileApp.lenderId=@lenderId order by fileApp.id desc";
        // Page_Load runs on every postback, so the parameter is cleared before it is added again.
        SqlDataSource1.SelectParameters.Clear();
        SqlDataSource1.SelectParameters.Add("lenderId", Session["loginid"].ToString());
        GridView1.DataBind();
    }
}
