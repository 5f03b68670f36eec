public partial class SystemManagement_addRoleQX
{
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.TreeView TreeView1;
    protected System.Web.UI.UpdatePanel UpdatePanel3;
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.TextBox TextBox1;
    protected System.Web.UI.WebControls.CheckBox chk_allXX;
    protected System.Web.UI.WebControls.CheckBox chk_reads;
    protected System.Web.UI.WebControls.CheckBox chk_adds;
    protected System.Web.UI.WebControls.CheckBox chk_download;
    protected System.Web.UI.WebControls.CheckBox chk_deletes;
    protected System.Web.UI.WebControls.CheckBox chk_lend;
    protected System.Web.UI.WebControls.CheckBox chk_prints;
    protected System.Web.UI.WebControls.CheckBox chk_editOffice;
    protected System.Web.UI.WebControls.CheckBox chk_attriUpdates;
    protected System.Web.UI.WebControls.CheckBox chk_attAdds;
    protected System.Web.UI.WebControls.CheckBox chk_attReads;
    protected System.Web.UI.WebControls.CheckBox chk_attDownload;
    protected System.Web.UI.WebControls.CheckBox chk_attPrints;
    protected System.Web.UI.WebControls.CheckBox chk_attDels;
    protected System.Web.UI.WebControls.CheckBox chk_verAdds;
    protected System.Web.UI.WebControls.CheckBox chk_verReads;
    protected System.Web.UI.WebControls.CheckBox chk_verDownload;
    protected System.Web.UI.WebControls.CheckBox chk_verPrints;
    protected System.Web.UI.WebControls.CheckBox chk_verDels;
    protected System.Web.UI.WebControls.CheckBox chk_mapAdds;
    protected System.Web.UI.WebControls.CheckBox chk_mapDels;
    protected System.Web.UI.WebControls.CheckBox chk_relatedAdds;
    protected System.Web.UI.WebControls.CheckBox chk_relatedDels;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.UpdatePanel UpdatePanel2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
