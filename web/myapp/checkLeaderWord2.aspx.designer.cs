public partial class myApp_checkLeaderWord2
{
    protected System.Web.UI.WebControls.Label lbl_fileno;
    protected System.Web.UI.WebControls.Label lbl_fname;
}
