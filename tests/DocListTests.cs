/*
 * Drives the document list pages through the shared SiteFixture. Each test seeds roles, users,
 * categories, rights and files straight into the database with the small helpers below. It then
 * loads the pages in a Browser signed in as one user and checks the returned HTML. Shows, Row and
 * Button pick items out of that markup by their rendered text or control ids, so they depend on
 * the exact markup the list emits. Tests that change the site's config file or file folders
 * restore or create them themselves.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The "site" collection shares one fixture with the other test classes, and xUnit runs a
/// collection's classes one at a time. Rows stay in the shared database, so every test gives its
/// users, categories and files their own prefix to keep counts and look-ups clear of other tests'
/// data.
/// </summary>
[Collection("site")]
public class DocListTests
{
    readonly SiteFixture site;
    public DocListTests(SiteFixture site) { this.site = site; }

    // A role without vtRole rights and its one user (uname "名" + loginid); returns the roleid
    int User(string loginid)
    {
        // The role gets only a name, so it holds no vtRole rights; rights on categories come
        // separately through Power.
        int role = site.Insert("insert into vtRole (roleName) values (@p0)", loginid);
        // The role name repeats the login id, and state 1 is what the tests use for an active user
        // (the disabled user in LoginTests has state 0).
        site.Exec("insert into vtUser (loginid,uname,roleid,roleName,state) values (@p0,@p1,@p2,@p0,1)", loginid, "名" + loginid, role);
        return role;
    }
    /// <summary>
    /// Adds a top-level category (parent 'K0') whose shown name and folder name are both `folder`.
    /// `admin` is the login id that administers it, empty for none. Returns the new tree id.
    /// </summary>
    int Tree(string folder, string admin = "")
    {
        return site.Insert("insert into vtTree (treeName,parentId,folderName,fileAdministrator) values (@p0,'K0',@p0,@p1)", folder, admin);
    }
    /// <summary>
    /// Gives the role read access to the category, with download and delete rights only when 1 is
    /// passed.
    /// </summary>
    void Power(int role, int tree, int download = 0, int deletes = 0)
    {
        site.Exec("insert into vtfile_power (roleid,treeid,reads,download,deletes) values (@p0,@p1,1,@p2,@p3)", role, tree, download, deletes);
    }
    /// <summary>
    /// Inserts a file row in the category and returns its id. Its shown name is "名" plus the
    /// number, which Shows looks for. ftppath and fpath both get "/&lt;no&gt;.txt", loginid and
    /// people both get `people`, and nvarchar1 repeats the file number so the search test can find
    /// it by that extra field. The defaults make an archived, live, database-stored file of admin.
    /// </summary>
    int File(int tree, string no, string state = "已归档文件", string people = "admin", string way = "database", int del = 0, string date = "2021-01-01")
    {
        return site.Insert("insert into vtfile (fileno,fname,ftype,version,treeid,fileState,saveWay,ftppath,fpath,loginid,people,cdate,del,nvarchar1) " +
            "values (@p0,@p1,'doc','1.0',@p2,@p3,@p4,@p5,@p5,@p6,@p6,@p7,@p8,@p0)", no, "名" + no, tree, state, way, "/" + no + ".txt", people, DateTime.Parse(date), del);
    }
    /// <summary>
    /// True when the page holds the file's link, whose text is "名" plus the number as File sets it.
    /// </summary>
    static bool Shows(Page p, string no) { return p.Html.Contains(">名" + no + "</a>"); }
    // The list row of the file with that id ("" when not shown)
    static string Row(Page p, int id) { return Regex.Match(p.Html, "<td>\\s*<span id=\"[^\"]*lbl_id[^\"]*\">" + id + "</span>.*?</td>", RegexOptions.Singleline).Value; }
    /// <summary>
    /// The whole &lt;input&gt; tag with that id, or "" when absent, so tests can check its title or
    /// onclick.
    /// </summary>
    static string Button(Page p, string id) { return Regex.Match(p.Html, "<input[^>]*id=\"" + id + "\"[^>]*>").Value; }

    [Fact]
    public void CategoryTreeOpensDoclistOfReadableAndAdministeredCategories()
    {
        int role = User("dl_tree");
        // The role may read only the first category through Power. The user administers the second
        // without any power row. The third is reachable neither way and must not appear.
        int read = Tree("dl_读"), adm = Tree("dl_管", "dl_tree");
        Tree("dl_无");
        Power(role, read);
        Browser b = site.Browser("dl_tree");
        Page p = b.Get("Document/OperationDocuments.aspx");
        Assert.Contains("href=\"doclist.aspx?id=" + read + "\" target=\"homeRight\">dl_读<", p.Html);
        Assert.Contains("href=\"doclist.aspx?id=" + adm + "\" target=\"homeRight\">dl_管<", p.Html);
        Assert.DoesNotContain("dl_无", p.Html);
        Assert.Equal("dl_读", b.Get("Document/doclist.aspx?id=" + read).Text("Label7"));
        // A browser with no sign-in gets the category page without any doclist links.
        Assert.DoesNotContain("doclist.aspx?id=", site.Browser().Get("Document/OperationDocuments.aspx").Html);
    }

    [Fact]
    public void FolderPickerReturnsTheChosenReadableCategory()
    {
        int role = User("dl_sel");
        int read = Tree("dl_可选");
        Tree("dl_不可选");
        Power(role, read);
        Browser b = site.Browser("dl_sel");
        Page p = b.Get("Document/selectFileFolder.aspx");
        Assert.DoesNotContain("dl_不可选", p.Html);
        // Pulls the postback argument of the readable category's node out of the HTML-encoded
        // __doPostBack call, so the click can be replayed as TreeView1's event.
        string arg = Regex.Match(p.Html, "__doPostBack\\(&#39;TreeView1&#39;,&#39;([^&]*)&#39;\\)\">dl_可选<").Groups[1].Value;
        p = b.PostBack(p, "TreeView1", arg);
        // Choosing the node writes the category's tree id into the dialog's return value.
        Assert.Contains("window.parent.returnValue='" + read + "'", p.Html);
        // Without a session the picker answers with the session-expired alert instead of a tree.
        Assert.Contains("alert('您的会话已经过期,请重新登录!')", site.Browser().Get("Document/selectFileFolder.aspx").Html);
        Assert.Equal(200, b.Get("Document/selectFtpFolder.aspx").Status);
    }

    [Fact]
    public void NewestListShowsTheNewestTwentyArchivedReadableFiles()
    {
        int role = User("dl_new");
        int a = Tree("dl_新"), other = Tree("dl_新外");
        Power(role, a);
        // Twenty archived files plus DLN-A1 make twenty-one readable ones. DLN-F00, inserted
        // first, is the one expected to drop out of a list of twenty. The temporary file, the file
        // forbidden through noRightFile and the other category's file must not show at all.
        for (int i = 0; i < 20; i++) File(a, "DLN-F" + i.ToString("00"));
        File(a, "DLN-A1", people: "dl_new");
        File(a, "DLN-TMP", "临时文件");
        File(a, "DLN-NO");
        site.Exec("insert into noRightFile (fileno,forbidLoginid) values ('DLN-NO','dl_new')");
        File(other, "DLN-OUT");
        Browser b = site.Browser("dl_new");
        Page p = b.Get("Document/doclist.aspx");
        Assert.Equal("最新文件", p.Text("Label7"));
        Assert.Equal("20", p.Text("Label9"));
        Assert.True(Shows(p, "DLN-A1") && Shows(p, "DLN-F01") && !Shows(p, "DLN-F00"));
        Assert.False(Shows(p, "DLN-TMP") || Shows(p, "DLN-NO") || Shows(p, "DLN-OUT"));
        // A row reads number, version, uploader, date and type separated by " | "; the uploader
        // appears as the user's uname, not the people login id.
        Assert.Matches("DLN-A1 \\| 1.0 \\| 名dl_new \\|\\s+2021-01-01 \\| doc", p.Html);
        // No category is chosen in the newest list, so the category buttons are disabled with
        // explanatory titles, and no row has a delete button.
        Assert.Contains("title=\"您没有选择类别\"", Button(p, "img_filemove"));
        Assert.Contains("title=\"您没有选择类别\"", Button(p, "img_lotsadd"));
        Assert.Contains("title=\"您没有选择父类别\"", Button(p, "img_addtree"));
        Assert.DoesNotContain("ImageButton5", p.Html);
        // With singleFileRight switched off in the site config, the noRightFile entry should be
        // ignored. The saved text is written back in finally so later tests see the usual config.
        string config = Path.Combine(site.Web, "App_Data", "vtconfig.xml"), saved = System.IO.File.ReadAllText(config);
        System.IO.File.WriteAllText(config, saved.Replace("<singleFileRight>true<", "<singleFileRight>false<"));
        try { Assert.True(Shows(b.Get("Document/doclist.aspx"), "DLN-NO")); }
        finally { System.IO.File.WriteAllText(config, saved); }
        // An anonymous request is redirected to relogin.aspx.
        Assert.Contains("relogin.aspx", site.Browser().Get("Document/doclist.aspx").Location);
    }

    [Fact]
    public void CategoryListAndButtonsFollowTheRights()
    {
        int role = User("dl_cat");
        User("dl_cadm");
        // dl_cat may read, download and delete in t but administers nothing. dl_cadm administers t
        // with no power row. u is a second category dl_cat cannot read.
        int t = Tree("dl_类", "dl_cadm"), u = Tree("dl_类外");
        Power(role, t, download: 1, deletes: 1);
        // For dl_cat the expected list is DLC-1 (archived, another user's), DLC-2 and DLC-3 (own
        // temporary and to-be-modified files), and DLC-7, which belongs to u but is linked into t
        // through totree. Hidden are DLC-4 (another user's file awaiting review), DLC-5 (deleted)
        // and DLC-6 (forbidden to dl_cat). That gives the 4 checked on Label9.
        int c1 = File(t, "DLC-1", people: "dl_oth"), c2 = File(t, "DLC-2", "临时文件", "dl_cat"), c3 = File(t, "DLC-3", "待修改文件", "dl_cat");
        File(t, "DLC-4", "待审核文件", "dl_oth");
        File(t, "DLC-5", del: 1);
        File(t, "DLC-6");
        File(u, "DLC-7");
        site.Exec("insert into noRightFile (fileno,forbidLoginid) values ('DLC-6','dl_cat')");
        site.Exec("insert into totree (fileno,totreeid) values ('DLC-7',@p0)", t);
        Page p = site.Browser("dl_cat").Get("Document/doclist.aspx?id=" + t);
        Assert.Equal("4", p.Text("Label9"));
        Assert.True(Shows(p, "DLC-1") && Shows(p, "DLC-2") && Shows(p, "DLC-3") && Shows(p, "DLC-7"));
        Assert.False(Shows(p, "DLC-4") || Shows(p, "DLC-5") || Shows(p, "DLC-6"));
        // Read, download and delete rights still leave the move, add, batch-add and
        // add-subcategory buttons disabled.
        Assert.Contains("title=\"您没有操作权限\"", Button(p, "img_filemove"));
        Assert.Contains("title=\"您没有添加权限\"", Button(p, "img_addfile"));
        Assert.Contains("title=\"您没有添加权限\"", Button(p, "img_lotsadd"));
        Assert.Contains("title=\"您没有操作权限\"", Button(p, "img_addtree"));
        // Both the archived file and the own temporary file get a delete button and a download
        // call carrying the file id.
        foreach (int id in new[] { c1, c2 })
        {
            Assert.Contains("ImageButton5", Row(p, id));
            Assert.Contains("onclick=\"df(" + id + " );\"", Row(p, id));
        }
        // The own file waiting for modification is listed, but its row gets no controls.
        Assert.DoesNotContain("<input", Row(p, c3));
        Assert.Contains("DLC-3", Row(p, c3));
        // The category administrator sees all of t's files, including the deleted, awaiting-review
        // and forbidden ones. It may add subcategories but still may not move files.
        p = site.Browser("dl_cadm").Get("Document/doclist.aspx?id=" + t);
        Assert.True(Shows(p, "DLC-4") && Shows(p, "DLC-5") && Shows(p, "DLC-6") && Shows(p, "DLC-7"));
        Assert.Contains("onclick=\"addtree(&#39;" + t + "&#39;);\"", Button(p, "img_addtree"));
        Assert.Contains("title=\"您没有操作权限\"", Button(p, "img_filemove"));
        p = site.Browser("admin").Get("Document/doclist.aspx?id=" + t);
        Assert.True(Shows(p, "DLC-4") && Shows(p, "DLC-5") && Shows(p, "DLC-6"));
        // For admin every category button is live; each pair gives the button id and the script
        // function its onclick calls with the tree id.
        foreach (string f in new[] { "img_filemove:zy", "img_addfile:addfile", "img_lotsadd:lotsadd", "img_addtree:addtree" })
            Assert.Contains("onclick=\"" + f.Split(':')[1] + "(&#39;" + t + "&#39;);\"", Button(p, f.Split(':')[0]));
    }

    [Fact]
    public void PagingMovesThroughPagesOfFifteen()
    {
        int t = Tree("dl_页");
        // Sixteen files in one category with fifteen rows per page make two pages. The first holds
        // DLP-16 down to DLP-02 and the second only DLP-01, since later-inserted files come first.
        for (int i = 1; i <= 16; i++) File(t, "DLP-" + i.ToString("00"));
        Browser b = site.Browser("admin");
        Page p = b.Get("Document/doclist.aspx?id=" + t);
        Assert.Equal(new[] { "16", "1", "2" }, new[] { p.Text("Label9"), p.Text("lblCurrent"), p.Text("lblTotal") });
        Assert.True(Shows(p, "DLP-16") && Shows(p, "DLP-02") && !Shows(p, "DLP-01"));
        // On the first page the previous link is rendered disabled.
        Assert.Contains("id=\"linkbPrev\" class=\"aspNetDisabled\"", p.Html);
        p = b.PostBack(p, "linkbNext", "");
        Assert.Equal("2", p.Text("lblCurrent"));
        Assert.True(Shows(p, "DLP-01") && !Shows(p, "DLP-02"));
        Assert.Contains("id=\"linkbNext\" class=\"aspNetDisabled\"", p.Html);
        p = b.PostBack(p, "linkbPrev", "");
        Assert.Equal("1", p.Text("lblCurrent"));
        Assert.True(Shows(p, "DLP-16") && !Shows(p, "DLP-01"));
        // Picking page 2 in the dpd_Page drop-down posts it back with that value and jumps
        // straight there.
        p = b.PostBack(p, "dpd_Page", "", "dpd_Page", "2");
        Assert.Equal("2", p.Text("lblCurrent"));
        Assert.True(Shows(p, "DLP-01"));
    }

    [Fact]
    public void DeleteRemovesTheStoredFileOfEachWayAndItsRows()
    {
        int role = User("dl_del");
        int t = Tree("dl_del");
        Power(role, t, deletes: 1);
        // The ftp and folder ways keep files under ftpFiles and folderFiles, in a subfolder named
        // after the category's folder name, at the path stored in the row.
        string ftpDir = Path.Combine(site.Web, "ftpFiles", "dl_del"), folderDir = Path.Combine(site.Web, "folderFiles", "dl_del");
        // Opens the directories to every user so the site's process can remove the files from
        // them.
        foreach (string d in new[] { ftpDir, folderDir }) { Directory.CreateDirectory(d); SiteFixture.Sh("chmod 777 " + d); }
        // One file per storage way: database, ftp and folder. The folder one is dl_del's own
        // temporary file.
        int db = File(t, "DLD-1"), ftp = File(t, "DLD-2", way: "ftp"), folder = File(t, "DLD-3", "临时文件", "dl_del", "folder");
        site.Exec("update vtfile set fcontents=@p0 where id=@p1", Encoding.UTF8.GetBytes("db"), db);
        System.IO.File.WriteAllText(ftpDir + "/DLD-2.txt", "ftp");
        System.IO.File.WriteAllText(folderDir + "/DLD-3.txt", "folder");
        // An older version of the folder file is stored as well, and the database file has an
        // attachment row. Deleting must remove the old file with its oldVersion row, and the
        // attachment row.
        System.IO.File.WriteAllText(folderDir + "/DLD-3-old.txt", "old");
        site.Exec("insert into oldVersion (fileno,saveWay,fpath) values ('DLD-3','folder','/DLD-3-old.txt')");
        site.Exec("insert into attFile (fileno,attfname) values ('DLD-1','附件')");
        Browser b = site.Browser("dl_del");
        Page p = b.Get("Document/doclist.aspx?id=" + t);
        foreach (int id in new[] { db, ftp, folder })
        {
            // Each round presses the delete button in that file's row, read from the previous
            // response so its generated name matches the current page.
            p = b.Post(p, Regex.Match(Row(p, id), "name=\"([^\"]*ImageButton5)\"").Groups[1].Value);
            Assert.Equal("", Row(p, id));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from vtfile where id=@p0", id)));
        }
        Assert.False(System.IO.File.Exists(ftpDir + "/DLD-2.txt") || System.IO.File.Exists(folderDir + "/DLD-3.txt") || System.IO.File.Exists(folderDir + "/DLD-3-old.txt"));
        Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from attFile where fileno='DLD-1'")) + Convert.ToInt32(site.Scalar("select count(*) from oldVersion where fileno='DLD-3'")));
        // One log entry per deletion; the _ in the LIKE pattern matches the single digit of the
        // file numbers.
        Assert.Equal(3, Convert.ToInt32(site.Scalar("select count(*) from vtLog where uname='名dl_del' and logContent like '删除记录：文件编号为 DLD-_的文件记录'")));
    }

    [Fact]
    public void SearchPanelSearchesEachWay()
    {
        int role = User("dl_s");
        int t = Tree("dl_查");
        Power(role, t);
        // Registering nvarchar1 in user_adds makes it a choosable search field shown as DL附加.
        site.Exec("insert into user_adds (vtfile_name,show_name) values ('nvarchar1','DL附加')");
        File(t, "DLS-1", people: "dl_s", way: "folder", date: "2021-03-05");
        File(t, "DLS-2", date: "2021-05-05");
        File(t, "DLS-12", date: "2021-07-01");
        Browser b = site.Browser("dl_s");
        // ImageButton1 opens the search panel; pressed again at the end, it closes it.
        Page p = b.Post(b.Get("Document/doclist.aspx?id=" + t), "ImageButton1");
        Assert.Contains("title=\"收起查询面板\"", Button(p, "ImageButton1"));
        Assert.Contains("<option value=\"nvarchar1\">DL附加</option>", p.Html);
        // Presses btnSubmit with field, keyword and match way, plus any extra name/value pairs.
        // The result is kept in p so the next search posts from it.
        void search(string field, string word, string way, params string[] more) =>
            p = b.Post(p, "btnSubmit", new[] { "dpdKeywords", field, "txtKeyword", word, "searchWay", way }.Concat(more).ToArray());
        string none = "", fuzzy = "Radio1", exact = "Radio2";
        // Checks which of the three files show, joined in this fixed order.
        Action<string> only = nos => Assert.Equal(nos, string.Join(",", new[] { "DLS-1", "DLS-2", "DLS-12" }.Where(n => Shows(p, n))));
        // A fuzzy search for dls-1 matches DLS-1 and DLS-12 regardless of case; the exact search
        // that follows matches only DLS-1.
        search("fileno", "dls-1", fuzzy);
        Assert.Equal("查询结果", p.Text("Label7"));
        only("DLS-1,DLS-12");
        search("fileno", "dls-1", exact); only("DLS-1");
        // The person field is searched by the user's name, not the login id.
        search("people", "名dl_s", exact); only("DLS-1");
        search("people", "无此人", fuzzy); only(none);
        Assert.Equal("提示：用户不存在", p.Text("lbl_state"));
        // The save way is searched by its shown label, here matching the folder way of DLS-1.
        search("saveway", "文件夹", exact); only("DLS-1");
        search("nvarchar1", "dls-2", fuzzy); only("DLS-2");
        // With the date box ticked, a missing start date and then a missing end date are each
        // refused with a message. The full range then given holds DLS-1 and DLS-2 but not DLS-12.
        search("fileno", "dls", fuzzy, new[] { "Checkbox1", "on" });
        Assert.Equal("提示：请选择起始时间", p.Text("lbl_state"));
        search("fileno", "dls", fuzzy, new[] { "Checkbox1", "on", "txtD1", "2021-3-1" });
        Assert.Equal("提示：请选择截止时间", p.Text("lbl_state"));
        search("fileno", "dls", fuzzy, new[] { "Checkbox1", "on", "txtD1", "2021-3-1", "txtD2", "2021-5-31" }); only("DLS-1,DLS-2");
        search("fileno", "dls-2", exact, new[] { "Checkbox1", "on", "txtD1", "2021-3-1", "txtD2", "2021-5-31" }); only("DLS-2");
        p = b.Post(p, "ImageButton1");
        Assert.Contains("title=\"展开查询面板\"", Button(p, "ImageButton1"));
        Assert.DoesNotContain("txtKeyword", p.Html);
    }

    [Fact]
    public void ExportSendsTheShownListAsXls()
    {
        int t = Tree("dl_导");
        File(t, "DLE-1");
        File(t, "DLE-2", date: "2021-02-01");
        Browser b = site.Browser("admin");
        // imgBtn_toexcel on the plain list answers with an Excel download holding an HTML table of
        // the listed files.
        Page list = b.Get("Document/doclist.aspx?id=" + t), p = b.Post(list, "imgBtn_toexcel");
        Assert.StartsWith("application/vnd.ms-excel", p.ContentType);
        Assert.EndsWith(".xls", p.Disposition);
        Assert.Contains("<th>文件编号</th>", p.Html);
        Assert.True(p.Html.Contains("<td>DLE-1</td>") && p.Html.Contains("<td>DLE-2</td>"));
        // after a search by person, and one with dates, the export sends the found rows
        Page panel = b.Post(list, "ImageButton1");
        // The first search finds admin's files by the user's name, exactly. The second finds by
        // file number within a date range that only DLE-1 falls in.
        foreach (string[] s in new[] { new[] { "people", "系统管理员", "Radio2" }, new[] { "fileno", "dle", "Radio1", "Checkbox1", "on", "txtD1", "2021-1-1", "txtD2", "2021-1-31" } })
        {
            p = b.Post(b.Post(panel, "btnSubmit", new[] { "dpdKeywords", s[0], "txtKeyword", s[1], "searchWay", s[2] }.Concat(s.Skip(3)).ToArray()), "imgBtn_toexcel");
            Assert.StartsWith("application/vnd.ms-excel", p.ContentType);
            Assert.Contains("<td>DLE-1</td>", p.Html);
        }
        // Checked after the loop, so it applies only to the export of the date-limited search.
        Assert.DoesNotContain("<td>DLE-2</td>", p.Html);
    }
}
