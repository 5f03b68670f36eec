/*
 * Drives UserControl1, a Windows Forms download control, against the shared site fixture's
 * database and web folders. The constructor seeds one category once per process, holding three
 * files stored in three ways: ftp (encrypted on disk), database (bytes in fcontents) and folder
 * (plain on disk). Ui hosts the control in a shown form on a thread of its own and answers each
 * modal dialog from a timer, collecting message texts in msgs. Tests then check the list rows, the
 * saved bytes and the vtLog rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using xzwj;
using Xunit;

[Collection("site")]
public class ControlTests
{
    readonly SiteFixture site;
    readonly List<string> msgs = new List<string>();
    /// <summary>
    /// Fixed seeds give the same bytes on every run, and the differing lengths make a swapped file
    /// show up; 1001 is the size that the list must show for CT-F.
    /// </summary>
    static readonly byte[] ftpBytes = Bytes(1001, 1), dbBytes = Bytes(777, 2), folderBytes = Bytes(530, 3);
    static int treeid;

    public ControlTests(SiteFixture site)
    {
        this.site = site;
        // xUnit builds a new instance per test, so the static treeid keeps the seeding to the
        // first instance; this relies on Insert never returning 0.
        if (treeid != 0) return;
        treeid = site.Insert("insert into vtTree (treeName,parentId,folderName,fileAdministrator) values ('ct_cat','K0','ctcat','admin')");
        Seed("CT-F", "ct_ftp", "doc", "ftp", "/CT-F.doc", "", ftpBytes);
        Seed("CT-D", "ct_db", "txt", "database", "", "", dbBytes);
        Seed("CT-L", "ct_folder", "bin", "folder", "", "/CT-L.bin", folderBytes);
        Directory.CreateDirectory(site.Web + "/ftpFiles/ctcat");
        // Only the ftp way is written through DESHelper.crypt with true, so the control must
        // decrypt it; the database way has no file on disk.
        File.WriteAllBytes(site.Web + "/ftpFiles/ctcat/CT-F.doc", DESHelper.crypt(ftpBytes, "vtonepdm", true));
        Directory.CreateDirectory(site.Web + "/folderFiles/ctcat");
        File.WriteAllBytes(site.Web + "/folderFiles/ctcat/CT-L.bin", folderBytes);
    }

    static byte[] Bytes(int n, int seed) { byte[] b = new byte[n]; new Random(seed).NextBytes(b); return b; }
    void Seed(string no, string name, string type, string way, string ftppath, string fpath, byte[] data)
    {
        // fcontents is filled only for the database way, and bytes always carries the length that
        // the list's size column shows.
        site.Exec("insert into vtfile (fileno,fname,ftype,version,treeid,saveWay,ftppath,fpath,bytes,fcontents,loginid,cdate) values (@p0,@p1,@p2,'1.0',@p3,@p4,@p5,@p6,@p7,@p8,'admin','2026-01-02 10:00:00')",
            no, name, type, treeid, way, ftppath, fpath, (long)data.Length, way == "database" ? data : null);
    }
    int Id(string no) { return Convert.ToInt32(site.Scalar("select id from vtfile where fileno=@p0", no)); }

    // Runs act on UserControl1 in a shown window on a UI thread of its own, as downfile.aspx's host calls it; a timer
    // answers the modal dialogs: the folder dialog with `folder`, a question with `answer`, a message with OK (its text
    // goes to msgs)
    void Ui(string id, string table, Action<UserControl1> act, string folder = null, DialogResult answer = DialogResult.Yes)
    {
        // An exception on the UI thread would not fail the test by itself, so it is kept here and
        // rethrown after Join.
        Exception err = null;
        Thread t = new Thread(() =>
        {
            try
            {
                using (Form f = new Form())
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    UserControl1 c = new UserControl1();
                    f.Controls.Add(c);
                    f.Show();
                    // Where(done.Add) yields only forms not seen before, so each dialog is
                    // answered once; seeding the set with the host form keeps it from being
                    // closed.
                    HashSet<Form> done = new HashSet<Form> { f };
                    timer.Tick += delegate
                    {
                        foreach (Form d in Application.OpenForms.Cast<Form>().Where(done.Add).ToList())
                        {
                            BindingFlags nonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
                            // A dialog with a private owner field is taken as the folder dialog;
                            // any other dialog must have msgbox_text, or GetField returns null and
                            // this throws.
                            FieldInfo owner = d.GetType().GetField("owner", nonPublic);
                            if (owner != null) ((FolderBrowserDialog)owner.GetValue(d)).SelectedPath = folder;
                            string text = owner == null ? (string)d.GetType().GetField("msgbox_text", nonPublic).GetValue(d) : null;
                            if (text != null) msgs.Add(text);
                            // Only text ending in '?' counts as a question and gets `answer`; the
                            // folder dialog and plain messages close with OK.
                            d.DialogResult = text != null && text.EndsWith("?") ? answer : DialogResult.OK;
                        }
                    };
                    timer.Start();
                    c.Cstc(DESHelper.EncryptDES(site.ConStr, "vtonepdm"), "vtonepdm", id, "vtonepdm", "ct_op", table, "YES", "");
                    // Modal dialogs opened by act run their own message loop, which keeps the
                    // timer ticking and lets them be answered.
                    act(c);
                }
            }
            catch (Exception e) { err = e; }
        });
        t.Start();
        t.Join();
        if (err != null) throw err;
    }
    static ListView List(UserControl1 c) { return c.Controls.OfType<ListView>().Single(); }
    static void Download(UserControl1 c) { c.Controls.OfType<Button>().Single().PerformClick(); }
    static string[] Row(ListViewItem i) { return i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray(); }
    /// <summary>
    /// A fresh folder per call means no earlier download can trigger the overwrite question.
    /// </summary>
    string NewFolder() { return Directory.CreateDirectory(Path.Combine(site.Dir, "ct-" + Guid.NewGuid().ToString("N"))).FullName; }
    /// <summary>
    /// Only rows by ct_op count, the user that Ui passes to Cstc.
    /// </summary>
    int Logs(string content) { return Convert.ToInt32(site.Scalar("select count(*) from vtLog where uname='ct_op' and logContent=@p0 and logObject='文件下载操作'", content)); }

    [Fact]
    public void CstcListsTheFileOrTheCategoryOrAnEmptyRowForAMissingId()
    {
        Ui(Id("CT-F").ToString(), "vtfile", c =>
        {
            // The file's own id gives exactly one checked row, and the select-all box stays
            // hidden.
            Assert.Equal(new[] { "", "CT-F", "ct_ftp", "1.0", "系统管理员", "2026-01-02", "1001", "doc", "ftp" }, Row(List(c).Items.Cast<ListViewItem>().Single()));
            Assert.True(List(c).Items[0].Checked);
            Assert.False(c.Controls.OfType<CheckBox>().Single().Visible);
        });
        Ui(treeid.ToString(), "vttree", c =>
        {
            // A category id lists all three files; the rows are sorted here because the control's
            // order is not relied on.
            Assert.Equal(new[] { "CT-D/ct_db/database", "CT-F/ct_ftp/ftp", "CT-L/ct_folder/folder" },
                List(c).Items.Cast<ListViewItem>().Select(i => Row(i)[1] + "/" + Row(i)[2] + "/" + Row(i)[8]).OrderBy(s => s));
            Assert.All(List(c).Items.Cast<ListViewItem>(), i => Assert.True(i.Checked));
            CheckBox all = c.Controls.OfType<CheckBox>().Single();
            Assert.True(all.Visible && all.Checked);
        });
        // a missing id reads no row and fails no statement: the list gets one empty row and no message comes
        Ui("999999", "vtfile", c => Assert.Equal("", Row(List(c).Items.Cast<ListViewItem>().Single())[1]));
        Assert.Empty(msgs);
    }

    [Fact]
    public void DownloadSavesEachWaysBytesLogsItAndAsksBeforeOverwriting()
    {
        string dir = NewFolder();
        foreach (var f in new[] { Tuple.Create("CT-F", "ct_ftp.doc", ftpBytes), Tuple.Create("CT-D", "ct_db.txt", dbBytes), Tuple.Create("CT-L", "ct_folder.bin", folderBytes) })
        {
            msgs.Clear();
            Ui(Id(f.Item1).ToString(), "vtfile", Download, dir);
            Assert.Equal(new[] { "下载成功！" }, msgs);
            // The saved name is fname plus '.' plus ftype, and the ftp bytes must come back
            // decrypted.
            Assert.Equal(f.Item3, File.ReadAllBytes(Path.Combine(dir, f.Item2)));
            Assert.Equal(1, Logs("下载文件： " + f.Item1));
        }
        string saved = Path.Combine(dir, "ct_db.txt");
        File.WriteAllText(saved, "old");
        msgs.Clear();
        // Answering No leaves the old text and adds no log row; the later Yes run brings the count
        // to 2.
        Ui(Id("CT-D").ToString(), "vtfile", Download, dir, DialogResult.No);
        Assert.Equal(new[] { "路径下存在相同名称的文件，覆盖该文件吗?" }, msgs);
        Assert.Equal("old", File.ReadAllText(saved));
        msgs.Clear();
        Ui(Id("CT-D").ToString(), "vtfile", Download, dir);
        Assert.Equal(new[] { "路径下存在相同名称的文件，覆盖该文件吗?", "下载成功！" }, msgs);
        Assert.Equal(dbBytes, File.ReadAllBytes(saved));
        Assert.Equal(2, Logs("下载文件： CT-D"));

        dir = NewFolder();
        msgs.Clear();
        Ui(treeid.ToString(), "vttree", Download, dir);
        Assert.Equal(new[] { "下载成功！" }, msgs);
        Assert.Equal(ftpBytes, File.ReadAllBytes(Path.Combine(dir, "ct_ftp.doc")));
        Assert.Equal(dbBytes, File.ReadAllBytes(Path.Combine(dir, "ct_db.txt")));
        Assert.Equal(folderBytes, File.ReadAllBytes(Path.Combine(dir, "ct_folder.bin")));
        // When a whole category is downloaded, each log row names the file by its name rather than
        // its number, and one message covers all three files.
        Assert.All(new[] { "ct_ftp", "ct_db", "ct_folder" }, n => Assert.Equal(1, Logs("下载文件： " + n)));
    }
}
