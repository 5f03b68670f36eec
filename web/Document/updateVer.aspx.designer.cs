public partial class Document_updateVer
{
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.TextBox TxtPeople2;
    protected System.Web.UI.WebControls.TextBox TextBox3;
    protected System.Web.UI.WebControls.TextBox TextBox1;
    protected System.Web.UI.WebControls.TextBox TextBox2;
    protected System.Web.UI.WebControls.TextBox TxtOldVer;
    protected System.Web.UI.WebControls.CheckBox chk_EAYes;
    protected System.Web.UI.WebControls.CheckBox chk_saveOld;
    protected System.Web.UI.HtmlControls.HtmlInputFile File1;
    protected System.Web.UI.WebControls.CheckBox chk_sameName;
    protected System.Web.UI.WebControls.TextBox TxtMemo;
    protected System.Web.UI.WebControls.DropDownList DropDownList1;
}
