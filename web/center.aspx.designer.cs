public partial class Center
{
}
