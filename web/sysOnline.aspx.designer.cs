public partial class sysOnline
{
}
