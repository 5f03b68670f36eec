public partial class Document_OperationDocuments
{
    protected System.Web.UI.WebControls.TreeView TreeView1;
}
