public partial class myWorks_checkApproveWords
{
    protected System.Web.UI.WebControls.Label lbl_fileno;
    protected System.Web.UI.WebControls.Label lbl_fname;
}
