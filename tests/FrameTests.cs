/*
 * Checks the frame pages around the document pages: index.aspx with its frames, and the top bar's
 * counters, timer and log-out. It also covers the sysLeft menu, the system pages that need the sys
 * right, and the server folder browser showLocal.aspx. Users come from User, which can give their
 * role the sys right; the tests read counts and links out of the HTML each page returns.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

[Collection("site")]
public class FrameTests
{
    readonly SiteFixture site;
    public FrameTests(SiteFixture site) { this.site = site; }

    // A role with or without the `sys` right and a user of it
    int User(string loginid, string role, bool sys)
    {
        // sys is the role's right to the system management pages; the role name is copied onto the
        // user as well.
        int roleid = site.Insert("insert into vtRole (roleName, sys) values (@p0, @p1)", role, sys);
        site.Exec("insert into vtUser (loginid, uname, roleid, roleName, state) values (@p0, @p1, @p2, @p3, 1)", loginid, loginid + "名", roleid, role);
        return roleid;
    }
    /// <summary>
    /// Reads the number shown after a label and its full-width colon, or "" when the label is
    /// missing.
    /// </summary>
    static string Count(Page p, string label) { return Regex.Match(p.Html, label + "：(\\d+)").Groups[1].Value; }

    [Fact]
    public void IndexNeedsSessionAndShowsLicenceAndUser()
    {
        // Without a session index.aspx redirects to login.aspx. The admin's page shows the licence
        // text, the user's name with its role, and the three frames.
        Assert.Contains("login.aspx", site.Browser().Get("index.aspx").Location);
        Page p = site.Browser("admin").Get("index.aspx");
        Assert.Equal("版权信息©：样例开发商 软件版本：V3.0", p.Text("lbl_right"));
        Assert.Equal("授权给：示例公司", p.Text("lbl_client"));
        Assert.Contains("系统管理员（db_owner）", p.Html);
        Assert.Contains("src=\"top.aspx\"", p.Html);
        Assert.Contains("name=\"homeLeft\"", p.Html);
        Assert.Contains("name=\"homeRight\"", p.Html);
    }

    [Fact]
    public void TopCountsTheUsersRowsAndHidesSysWithoutTheRight()
    {
        User("fr_c", "fr_plain", false);
        // Four messages to fr_c as (reads, del): two unread and live, one read, one deleted.
        // Label1 is expected to count only the two unread live ones.
        foreach (object[] m in new[] { new object[] { 0, 0 }, new object[] { 0, 0 }, new object[] { 1, 0 }, new object[] { 0, 1 } })
            site.Exec("insert into msg (receiverId, senderId, topic, reads, del) values ('fr_c', 'admin', 't', @p0, @p1)", m);
        // The rows below, spread over applications, files to send, approvals, loans and received
        // files, must add up to the to-do count of 5 and the applications count of 2. The sentfile
        // rows differ only in read state and end date.
        site.Exec("insert into fileApp (fileno, approverId, lenderId, state) values ('FR-1', 'fr_c', 'x', '待批'), ('FR-2', 'fr_c', 'x', '同意'), ('FR-3', 'x', 'fr_c', '待批'), ('FR-4', 'x', 'fr_c', '转他人')");
        site.Exec("insert into vtfile (fileno, fileState, sender) values ('FR-5', '待发送文件', 'fr_c')");
        site.Exec("insert into toApproveFile (fileno, leaderid, state) values ('FR-6', 'fr_c', '待审')");
        site.Exec("insert into lentFile (fileno, approverId, lenderId, state) values ('FR-7', 'fr_c', 'x', '待批'), ('FR-8', 'x', 'fr_c', '同意')");
        site.Exec("insert into sentfile (receiver, reads, withDrawal, edate) values ('fr_c', '未读', 0, null), ('fr_c', '已读', 0, null), ('fr_c', '未读', 0, '2020-01-01')");
        Browser b = site.Browser("fr_c");
        Page p = b.Get("top.aspx");
        Assert.Contains("fr_c名（fr_plain）", p.Html);
        Assert.Equal("2", p.Text("Label1"));
        Assert.Equal("5", Count(p, "待办事项"));
        Assert.Equal("2", Count(p, "我的申请"));
        Assert.DoesNotContain("id=\"sysMgt\"", p.Html);
        // The notice count is read before one is added, so notices left by other tests don't
        // matter; only the rise by one is checked.
        int notices = int.Parse(Count(p, "公告"));
        site.Exec("insert into notice (theme, person, cdate, edate) values ('fr_notice', 'admin', '2026-01-01', '2099-01-01')");
        Assert.Equal((notices + 1).ToString(), Count(b.Get("top.aspx"), "公告"));

        // The system menu link appears for a role with the sys right, and for a role named
        // DB_Owner even without it.
        User("fr_s", "fr_sys", true);
        User("fr_o", "DB_Owner", false);
        foreach (string id in new[] { "fr_s", "fr_o" })
            Assert.Contains("id=\"sysMgt\"><a href=\"sysLeft.aspx\" target=\"homeLeft\"", site.Browser(id).Get("top.aspx").Html);
    }

    [Fact]
    public void Timer1RefreshesTheMailCountAndButton1LogsOut()
    {
        User("fr_t", "fr_plain2", false);
        Browser b = site.Browser("fr_t");
        Page p = b.Get("top.aspx");
        Assert.Equal("0", p.Text("Label1"));
        site.Exec("insert into msg (receiverId, senderId, topic, reads, del) values ('fr_t', 'admin', 'new', 0, 0)");
        // Replays the Timer1 tick as an ASP.NET AJAX partial postback: ScriptManager1 names the
        // panel and trigger, and __ASYNCPOST marks it asynchronous. The reply is the delta format
        // for UpdatePanel1, with Label1 now counting the new message.
        Page tick = b.Post(p, null, "ScriptManager1", "UpdatePanel1|Timer1", "__EVENTTARGET", "Timer1", "__ASYNCPOST", "true");
        Assert.Contains("|updatePanel|UpdatePanel1|", tick.Html);
        Assert.Equal("1", tick.Text("Label1"));

        // Button1 logs out. The reply sends the whole frame set to login.aspx, after which
        // index.aspx redirects there and top.aspx shows no count.
        Page o = b.Post(p, "Button1");
        Assert.Contains("window.parent.location = 'login.aspx';", o.Html);
        Assert.Contains("login.aspx", b.Get("index.aspx").Location);
        Assert.Equal("", b.Get("top.aspx").Text("Label1"));
    }

    [Fact]
    public void SysLeftOpensTheChosenPaneWithTheReadableCategories()
    {
        // Without a session sysLeft answers with the session-expired alert.
        Assert.Contains("alert('您的会话已经过期,请重新登录!')", site.Browser().Get("sysLeft.aspx").Html);
        int role = User("fr_l", "fr_reader", false);
        int top = site.Insert("insert into vtTree (treeName, parentId, folderName) values ('fr_读类别', 'K0', 'fr1')");
        int sub = site.Insert("insert into vtTree (treeName, parentId, folderName) values ('fr_子类别', @p0, 'fr2')", top.ToString());
        int hidden = site.Insert("insert into vtTree (treeName, parentId, folderName) values ('fr_禁类别', 'K0', 'fr3')");
        // The reader role may read the top category and its subcategory; the reads=0 row must keep
        // the third out of the menu.
        site.Exec("insert into vtfile_power (roleid, treeid, reads) values (@p0, @p1, 1), (@p0, @p2, 1), (@p0, @p3, 0)", role, top, sub, hidden);
        Browser b = site.Browser("fr_l");
        // The last digit of each query string is the index of the pane expected open
        // (display:block); the other four of the five panes stay closed.
        foreach (string q in new[] { "dk=2", "tyu=3" })
        {
            Page p = b.Get("sysLeft.aspx?" + q);
            MatchCollection shown = Regex.Matches(p.Html, "<div id=\"(AccordionPane\\d)\">\\s*<div [^>]*>[^<]*</div><div style=\"display:(\\w+);\">");
            Assert.Equal(5, shown.Count);
            for (int i = 0; i < 5; i++)
                Assert.Equal(i == int.Parse(q.Substring(q.Length - 1)) ? "block" : "none", shown[i].Groups[2].Value);
            Assert.Equal("AccordionPane3", shown[2].Groups[1].Value);
        }
        // Without a query the menu lists the readable categories as folderMgt links, plus the
        // fixed system links.
        Page t = b.Get("sysLeft.aspx");
        Assert.Contains("href=\"systemManagement/folderMgt.aspx?id=" + top + "\" target=\"homeRight\"", t.Html);
        Assert.Contains(">fr_子类别</a>", t.Html);
        Assert.Contains("folderMgt.aspx?id=" + sub + "\"", t.Html);
        Assert.DoesNotContain("fr_禁类别", t.Html);
        Assert.Contains("href=\"MyXiTong.aspx\" target=\"homeRight\"", t.Html);
        Assert.Contains("href=\"SystemManagement/data_backup.aspx\"", t.Html);
        Assert.Contains("href=\"SystemManagement/NoticeManagement.aspx\"", t.Html);
    }

    [Fact]
    public void SystemPagesNeedTheSysRightAndHomeNeedsSession()
    {
        User("fr_n", "fr_nosys", false);
        Page p = site.Browser("fr_n").Get("MyXiTong.aspx");
        Assert.EndsWith("/NoAuthority.aspx", p.Location);
        // NoAuthority.aspx itself loads without a session.
        Assert.Contains("alt=\"您没有此项操作的权限！\"", site.Browser().Get(p.Location).Html);
        Browser admin = site.Browser("admin");
        p = admin.Get("MyXiTong.aspx");
        Assert.Equal(200, p.Status);
        Assert.Contains("系统管理：", p.Html);
        // Home.aspx redirects to relogin.aspx without a session.
        Assert.EndsWith("/relogin.aspx", site.Browser().Get("Home.aspx").Location);
        Assert.Contains("欢迎使用", admin.Get("Home.aspx").Html);
        foreach (string page in new[] { "noticeLeft", "noticeHome", "center", "sysOnline", "Errors", "noRight" })
            Assert.Equal(200, admin.Get(page + ".aspx").Status);
        Assert.Contains("href=\"SystemManagement/NoticeManagement.aspx\" target=\"homeRight\"", admin.Get("noticeLeft.aspx").Html);
    }

    [Fact]
    public void ShowLocalBrowsesTheServersFoldersAndReturnsTheChosenOne()
    {
        // The folder browser lists the server's own folders. A desktop folder with a subfolder is
        // created for it and removed in finally: the whole desktop folder when the test had to
        // create it.
        string desk = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        bool had = Directory.Exists(desk);
        Directory.CreateDirectory(Path.Combine(desk, "fr_desk", "fr_sub"));
        try
        {
            Browser b = site.Browser("admin");
            Page p = b.Get("showLocal.aspx");
            Assert.Contains(">桌面</a>", p.Html);
            // Tree nodes are posted by position paths of indexes joined by _, as sel|path to
            // select or ec|path to expand or collapse; 0_0 is the node shown as 我的电脑.
            Assert.Contains("&#39;sel|0_0&#39;)\" style=\"text-decoration:none;\">我的电脑</a>", p.Html);
            string folder = Node(p, "0", "fr_desk");
            Assert.EndsWith("/relogin.aspx", site.Browser().Get("showLocal.aspx").Location);
            p = b.PostBack(p, "TreeView1", "ec|0_0");   // 我的电脑 expanded: the drives' folders are added
            p = b.PostBack(p, "TreeView1", "ec|" + Node(p, "0_0", "/"));
            // Expanding the root folder's node lists tmp among its children.
            Node(p, "0_0_0", "tmp");
            p = b.PostBack(b.PostBack(p, "TreeView1", "ec|0_0"), "TreeView1", "ec|0_0");   // collapsed and expanded again: added once
            Assert.Single(Regex.Matches(p.Html, "&#39;sel\\|0_0_0_\\d+&#39;\\)\" style=\"text-decoration:none;\">tmp</a>"));
            p = b.PostBack(p, "TreeView1", "ec|" + folder);   // a folder expanded: its sub-folders are populated
            p = b.PostBack(p, "TreeView1", "sel|" + Node(p, folder, "fr_sub"));
            // The reply returns the chosen path URL-encoded and then closes the dialog.
            Assert.Contains("window.parent.returnValue='" + HttpUtility.UrlEncode(desk + "/fr_desk/fr_sub") + "'\r\nwindow.parent.close()", p.Html);
        }
        finally { Directory.Delete(had ? Path.Combine(desk, "fr_desk") : desk, true); }
    }
    // The position path of the tree node under `parent` that shows `name`
    static string Node(Page p, string parent, string name)
    {
        // Fails the test, with the name as message, when no such node is shown.
        Match m = Regex.Match(p.Html, "&#39;sel\\|(" + parent + "_\\d+)&#39;\\)\" style=\"text-decoration:none;\">" + Regex.Escape(name) + "</a>");
        Assert.True(m.Success, name);
        return m.Groups[1].Value;
    }
}
