public partial class showLocal
{
    protected System.Web.UI.WebControls.TreeView TreeView1;
}
