public partial class SystemManagement_toDo
{
    protected System.Web.UI.WebControls.Label lbl_db;
    protected System.Web.UI.WebControls.GridView GridView1;
}
