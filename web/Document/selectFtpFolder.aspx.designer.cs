public partial class Document_selectFtpFolder
{
}
