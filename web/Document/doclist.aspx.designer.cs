public partial class docList
{
    protected System.Web.UI.WebControls.Panel Panel1;
    protected System.Web.UI.WebControls.Label Label7;
    protected System.Web.UI.WebControls.ImageButton img_filemove;
    protected System.Web.UI.WebControls.ImageButton img_addfile;
    protected System.Web.UI.WebControls.ImageButton img_lotsadd;
    protected System.Web.UI.WebControls.ImageButton img_addtree;
    protected System.Web.UI.HtmlControls.HtmlInputHidden output_name;
    protected System.Web.UI.HtmlControls.HtmlInputHidden output_sql;
    protected System.Web.UI.WebControls.Label lblCurrent;
    protected System.Web.UI.WebControls.Label Label9;
    protected System.Web.UI.WebControls.Label lblTotal;
    protected System.Web.UI.WebControls.LinkButton linkbPrev;
    protected System.Web.UI.WebControls.LinkButton linkbNext;
    protected System.Web.UI.WebControls.DropDownList dpd_Page;
    protected System.Web.UI.WebControls.DataList DataList1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.Label lbl_to;
    protected System.Web.UI.WebControls.Label lbl_tail;
    protected System.Web.UI.WebControls.Label lbl_state;
    protected System.Web.UI.WebControls.TextBox txtKeyword;
    protected System.Web.UI.WebControls.DropDownList dpdKeywords;
    protected System.Web.UI.HtmlControls.HtmlInputText txtD1;
    protected System.Web.UI.HtmlControls.HtmlInputText txtD2;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio2;
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox Checkbox1;
    protected System.Web.UI.HtmlControls.HtmlInputRadioButton Radio1;
    protected System.Web.UI.WebControls.ImageButton ImageButton1;
}
