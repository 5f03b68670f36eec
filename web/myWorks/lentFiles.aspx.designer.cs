public partial class myWorks_lentFiles
{
    protected System.Web.UI.WebControls.DropDownList DropDownList1;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.WebControls.Label lblstate;
}
