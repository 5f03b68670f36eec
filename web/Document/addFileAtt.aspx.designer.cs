public partial class Document_addFileAtt
{
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio2;
    protected System.Web.UI.WebControls.Label lblftppath;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.HtmlControls.HtmlInputFile File1;
    protected System.Web.UI.WebControls.Label Label3;
}
