public partial class myWorks_notApproved
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.WebControls.Label lbl_state;
    protected System.Web.UI.WebControls.Label Label3;
}
