public partial class myApp_appleft
{
    protected AjaxControlToolkit.Accordion Accordion1;
    protected System.Web.UI.WebControls.TreeView TreeView1;
    protected System.Web.UI.WebControls.TreeView TreeView2;
    protected System.Web.UI.WebControls.TreeView TreeView3;
}
