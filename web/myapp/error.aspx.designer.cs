public partial class myApp_error
{
    protected System.Web.UI.WebControls.Label Label1;
}
