public partial class mail_receiveMail
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource1;
    protected System.Web.UI.WebControls.GridView GridView1;
}
