public partial class SystemManagement_data_backup
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Button btn_backup;
    protected System.Web.UI.WebControls.TextBox txt_goalPath;
    protected System.Web.UI.WebControls.DropDownList dropd_period;
    protected System.Web.UI.WebControls.DropDownList dropd_days;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio2;
    protected System.Web.UI.WebControls.Label lbl_state;
    protected System.Web.UI.WebControls.Button btn_save;
    protected System.Web.UI.UpdateProgress UpdateProgress1;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
