public partial class Document_selectFileFolder
{
    protected System.Web.UI.WebControls.TreeView TreeView1;
}
