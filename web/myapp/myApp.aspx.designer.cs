public partial class myApp_myApp
{
}
