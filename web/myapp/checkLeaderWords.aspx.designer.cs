public partial class myApp_checkLeaderWords
{
    protected System.Web.UI.WebControls.Label lbl_fileno;
    protected System.Web.UI.WebControls.Label lbl_fname;
}
