public partial class mail_checkMail
{
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected System.Web.UI.WebControls.DetailsView DetailsView1;
}
