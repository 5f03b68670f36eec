public partial class sp_downfile
{
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden2;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden3;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden4;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden5;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden6;
    protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden7;
}
