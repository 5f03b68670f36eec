using System;
using System.Windows.Forms;

// Stands in for the browser that hosts the control on myapp/downfile.aspx: puts UserControl1 in a window and calls
// its Cstc with the command line's values (Hidden1..7 of that page, then the folder base)
static class Program
{
    [STAThread]
    static void Main(string[] a)
    {
        Form f = new Form { Text = "xzwj" };
        xzwj.UserControl1 c = new xzwj.UserControl1();
        f.Controls.Add(c);
        f.ClientSize = c.Size;
        f.Shown += delegate { c.Cstc(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7]); };
        Application.Run(f);
    }
}
