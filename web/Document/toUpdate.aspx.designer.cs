public partial class Document_toUpdate
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
}
