public partial class myApp_app
{
}
