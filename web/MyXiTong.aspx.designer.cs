public partial class MyXiTong
{
}
