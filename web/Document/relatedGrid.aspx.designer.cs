public partial class Document_relatedGrid
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.WebControls.Label lblState;
}
