public partial class SystemManagement_NoticeManagement
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.HtmlControls.HtmlInputHidden output_name;
    protected System.Web.UI.HtmlControls.HtmlInputHidden output_sql;
    protected System.Web.UI.WebControls.Label lbl_state;
    protected System.Web.UI.WebControls.TextBox txtKeyword;
    protected System.Web.UI.WebControls.DropDownList dpdKeywords;
    protected System.Web.UI.HtmlControls.HtmlInputText txtD1;
    protected System.Web.UI.HtmlControls.HtmlInputText txtD2;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio2;
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox Checkbox1;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;
    protected System.Web.UI.WebControls.ImageButton img_open;
    protected System.Web.UI.WebControls.Panel Panel1;
}
