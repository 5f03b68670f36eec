public partial class SystemManagement_Default
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
    protected System.Web.UI.WebControls.TextBox TextBox2;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.TextBox TextBox3;
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.CheckBox CheckBox1;
    protected System.Web.UI.WebControls.TextBox TextBox1;
}
