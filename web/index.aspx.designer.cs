public partial class index
{
    protected System.Web.UI.WebControls.Label lbl_right;
    protected System.Web.UI.WebControls.Label lbl_client;
}
