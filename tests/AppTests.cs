/*
 * Drives the myapp pages end to end through the shared SiteFixture. Each test seeds rows with
 * site.Exec and site.Insert, opens pages as a given login with site.Browser(...).Get, and posts
 * forms back with Post or PostBack. It then checks labels, HTML, database counts and captured
 * mail. Seed builds a category administered by app_mgr with archived files, and Chk finds the
 * generated checkbox names so a post can tick a given file's row. Tests in the site collection run
 * one at a time, and each seeds its own file numbers and category names.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The application pages of myapp/: the left tree and counts, modification and destruction applications,
// approvers' opinions, the download page and the small pages
[Collection("site")]
public class AppTests
{
    readonly SiteFixture site;
    public AppTests(SiteFixture site) { this.site = site; }

    // The name of the check box `box` of grid `grid` in the row that shows `fileno`
    static string Chk(Page p, string grid, string box, string fileno)
    {
        // Matches the input's name attribute, then scans forward lazily, never crossing a </tr>,
        // to the text >fileno<, so the box and the number must share a table row. With no match it
        // returns an empty string.
        return Regex.Match(p.Html, "name=\"(" + grid + "\\$ctl\\d+\\$" + box + ")\"(?:(?!</tr>).)*?>" + fileno + "<", RegexOptions.Singleline).Groups[1].Value;
    }
    /// <summary>
    /// Returns the first display style after the pane's opening tag, such as block or none, or an
    /// empty string when the pane is absent.
    /// </summary>
    static string Pane(Page p, int n) { return Regex.Match(p.Html, "id=\"AccordionPane" + n + "\">.*?display:(\\w+)", RegexOptions.Singleline).Groups[1].Value; }
    /// <summary>
    /// site.Scalar's result goes through Convert.ToInt32, so count(*) results of any integer type
    /// compare as int.
    /// </summary>
    int Count(string sql, params object[] args) { return Convert.ToInt32(site.Scalar(sql, args)); }

    // A category administered by app_mgr, with archived files: (fileno, fname, approver) each
    int Seed(string tree, params string[] files)
    {
        // The where-not-exists form lets every test call Seed without duplicating the two users or
        // the mail address.
        site.Exec("insert into vtUser (loginid,uname,roleid,roleName,state) select @p0,@p1,1,'db_owner',1 where not exists (select 1 from vtUser where loginid=@p0)", "app_mgr", "申请甲");
        site.Exec("insert into vtUser (loginid,uname,roleid,roleName,state) select @p0,@p1,1,'db_owner',1 where not exists (select 1 from vtUser where loginid=@p0)", "app_ok", "批准乙");
        site.Exec("insert into emailAddr (loginid,email) select 'app_ok','app_ok@example.com' where not exists (select 1 from emailAddr where loginid='app_ok')");
        // The category takes its name as folder name too, sits under parent K0 and has app_mgr as
        // administrator. Insert returns the new id used in the page URLs.
        int t = site.Insert("insert into vtTree (treeName,parentId,folderName,fileAdministrator) values (@p0,'K0',@p0,'app_mgr')", tree);
        // files is read in triples of fileno, fname and approver, so two files take six arguments.
        // The approver fills both the update and the deletion approver columns, so an empty one
        // exercises the no-approver paths.
        for (int i = 0; i < files.Length; i += 3)
            site.Exec("insert into vtFile (fileno,fname,version,treeid,fileState,people,updateapprover,delApprover,cdate) values (@p0,@p1,'A',@p2,'已归档文件','app_mgr',@p3,@p3,'2024-01-02')", files[i], files[i + 1], t, files[i + 2]);
        return t;
    }

    [Fact]
    public void AppLeftShowsTheRolesCategoriesAndTheUsersApplicationCounts()
    {
        // Role 881 may read and lend in the first category but only read in the second. So only
        // the first gets a toLend link, while both get modification and destruction links.
        site.Exec("insert into vtUser (loginid,uname,roleid,roleName,state) values ('app_left','左',881,'r881',1)");
        int lend = site.Insert("insert into vtTree (treeName,parentId,folderName) values ('APP借阅类','K0','appl')");
        int read = site.Insert("insert into vtTree (treeName,parentId,folderName) values ('APP只读类','K0','appr')");
        site.Exec("insert into vtfile_power (roleid,treeid,reads,lends) values (881,@p0,1,1),(881,@p1,1,0)", lend, read);
        // Two pending modifications, one agreed destruction and one refused loan give the counts
        // asserted below.
        site.Exec("insert into fileApp (fileno,lenderId,state,lenderState) values ('DOC-APP-L','app_left','待批','修改'),('DOC-APP-L','app_left','待批','修改'),('DOC-APP-L','app_left','同意','销毁')");
        site.Exec("insert into lentFile (fileno,lenderId,state) values ('DOC-APP-L','app_left','不同意')");
        Page p = site.Browser("app_left").Get("myapp/appleft.aspx?a=2");
        Assert.Contains("href=\"toLend.aspx?id=" + lend + "\" target=\"homeRight\">APP借阅类<", p.Html);
        Assert.DoesNotContain("toLend.aspx?id=" + read + "\"", p.Html);
        foreach (int t in new[] { lend, read })
        {
            Assert.Contains("href=\"updateApp.aspx?id=" + t + "\" target=\"homeRight\">", p.Html);
            Assert.Contains("href=\"toDel.aspx?id=" + t + "\" target=\"homeRight\">", p.Html);
        }
        Assert.Contains("借阅申请：待批 0，同意 0，不同意 1", p.Html);
        Assert.Contains("修改申请：待批 2，<a href=\"../Document/toUpdate.aspx\" target=\"homeRight\">同意 0</a>，不同意 0", p.Html);
        Assert.Contains("销毁申请：待批 0，同意 1，不同意 0", p.Html);
        // With a=2 the third accordion pane is the open one.
        Assert.Equal("block", Pane(p, 3));
        Assert.Equal("none", Pane(p, 1));
    }

    [Fact]
    public void UpdateAppFilesAModificationApplicationPerChosenFileForTheCategoryAdministratorOnly()
    {
        int t = Seed("APP改类", "DOC-APP-1", "改一", "app_ok", "DOC-APP-2", "改二", "app_ok");
        // The existing fileApp row makes DOC-APP-2 a file with an unhandled application, so it is
        // listed with a disabled box and gets no new modification.
        site.Exec("insert into fileApp (fileno,state,lenderState) values ('DOC-APP-2','转他人','销毁')");
        Page p = site.Browser("admin").Get("myapp/updateApp.aspx?id=" + t);
        Assert.Equal("提示：您不是该类别文件的管理员，不能执行此操作！", p.Text("Label2"));
        Assert.DoesNotContain("DOC-APP-1", p.Html);

        Browser b = site.Browser("app_mgr");
        p = b.Get("myapp/updateApp.aspx?id=" + t);
        // Posting with nothing ticked only prompts.
        Assert.Equal("提示：请选择要修改的文件！", b.Post(p, "button1").Text("Label2"));
        p = b.Post(p, "button1", Chk(p, "GridView1", "chk_id", "DOC-APP-1"), "on", Chk(p, "GridView1", "chk_id", "DOC-APP-2"), "on");
        Assert.Contains("id=\"Panel1\"", p.Html);
        // After button1 the chosen files move to Panel1's second grid, with DOC-APP-1 already
        // ticked.
        Assert.Matches("checked=\"checked\"[^<]*</td><td><span[^>]*>\\d+</span></td><td>DOC-APP-1<", p.Html);
        Assert.Matches("title=\"已有未处理申请记录\"><input[^>]*disabled=\"disabled\"(?:(?!</tr>).)*>DOC-APP-2<", p.Html);
        Assert.Equal("提示：请选择要修改的文件", b.Post(p, "Button3").Text("Label4"));
        p = b.Post(p, "Button3", Chk(p, "GridView2", "chk_selected_id", "DOC-APP-1"), "on", "TextBox1", "要改", "CheckBox4", "on");
        // One submitted file gives one application to its update approver, a to-do message and a
        // mail to app_ok's stored address.
        Assert.Equal("提示：1份文件提交成功！", p.Text("Label4"));
        Assert.Equal(1, Count("select count(*) from fileApp where fileno='DOC-APP-1' and fname='改一' and lenderId='app_mgr' and approverId='app_ok' and state='待批' and lenderState='修改' and lendReason='要改'"));
        Assert.Equal(0, Count("select count(*) from fileApp where fileno='DOC-APP-2' and lenderState='修改'"));
        Assert.Equal(1, Count("select count(*) from msg where receiverId='app_ok' and senderId='app_mgr' and topic='文件修改申请审批通知' and contents like '%改一%' and toDo=1"));
        // The pause comes before site.Mails() is read, so a mail sent after the response can still
        // be counted.
        Thread.Sleep(500);
        Assert.Contains(site.Mails(), m => m.StartsWith("To: app_ok@example.com") && m.Contains("您有新的文件修改申请需要审批.文件:改一 请尽快办理."));
        NoLongerAdministrator(b, p, t, "DOC-APP-1");
    }

    // Once the category has another administrator, the page's refresh buttons answer as its first load does
    void NoLongerAdministrator(Browser b, Page p, int t, string fileno)
    {
        // The change is made straight in the database, so the page already loaded still posts its
        // old view, and each refresh button must recheck the administrator.
        site.Exec("update vtTree set fileAdministrator='app_ok' where treeId=@p0", t);
        foreach (string refresh in new[] { "Button2", "ImageButton1" })
        {
            Page q = b.Post(p, refresh);
            Assert.Equal("提示：您不是该类别文件的管理员，不能执行此操作！", q.Text("Label2"));
            Assert.DoesNotContain(">" + fileno + "<", q.Html);
        }
    }

    [Fact]
    public void UpdateAppSelectsAllStopsOnAFileWithoutUpdateApproverAndResets()
    {
        int t = Seed("APP改类2", "DOC-APP-3", "改三", "app_ok", "DOC-APP-4", "改四", "");
        Browser b = site.Browser("app_mgr");
        Page p = b.Get("myapp/updateApp.aspx?id=" + t);
        // CheckBox2 is the grid's select-all box; PostBack raises its change event with the box
        // ticked.
        string all = Regex.Match(p.Html, "name=\"(GridView1\\$ctl\\d+\\$CheckBox2)\"").Groups[1].Value;
        Page q = b.PostBack(p, all, "", all, "on");
        Assert.Equal(2, Regex.Matches(q.Html, "name=\"GridView1\\$ctl\\d+\\$chk_id\" checked=\"checked\"").Count);
        p = b.Post(p, "button1", Chk(p, "GridView1", "chk_id", "DOC-APP-3"), "on", Chk(p, "GridView1", "chk_id", "DOC-APP-4"), "on");
        q = b.Post(p, "Button3", Chk(p, "GridView2", "chk_selected_id", "DOC-APP-3"), "on", Chk(p, "GridView2", "chk_selected_id", "DOC-APP-4"), "on");
        // DOC-APP-4 has no update approver, so the whole submission stops with an alert and
        // neither file gets an application, DOC-APP-3 included.
        Assert.Contains("alert('文件编号为：DOC-APP-4的文件没有设置修改批准人。操作终止。')", q.Html);
        Assert.Equal(0, Count("select count(*) from fileApp where fileno in ('DOC-APP-3','DOC-APP-4')"));
        // Each reset button must drop the second panel and list the files again, including the one
        // that stopped the submission.
        foreach (string reset in new[] { "Button2", "Button4", "ImageButton1" })
        {
            q = b.Post(p, reset);
            Assert.Equal(200, q.Status);
            Assert.DoesNotContain("id=\"Panel1\"", q.Html);
            Assert.Contains(">DOC-APP-4<", q.Html);
        }
    }

    [Fact]
    public void ToDelFilesDestructionApplicationsAndCountsTheFilesWithoutApprover()
    {
        // DOC-APP-6 has no destruction approver.
        int t = Seed("APP销类", "DOC-APP-5", "销五", "app_ok", "DOC-APP-6", "销六", "");
        Assert.Equal("提示：您不是该类别文件的管理员，不能执行此操作！", site.Browser("admin").Get("myapp/toDel.aspx?id=" + t).Text("Label2"));
        Browser b = site.Browser("app_mgr");
        Page p = b.Get("myapp/toDel.aspx?id=" + t);
        Assert.Equal("提示：请选择要申请的文件", b.Post(p, "button1").Text("Label2"));
        p = b.Post(p, "button1", Chk(p, "GridView1", "chk_id", "DOC-APP-5"), "on", Chk(p, "GridView1", "chk_id", "DOC-APP-6"), "on");
        p = b.Post(p, "Button3", Chk(p, "GridView2", "chk_selected_id", "DOC-APP-5"), "on", Chk(p, "GridView2", "chk_selected_id", "DOC-APP-6"), "on",
            "TextBox1", "要销", "CheckBox4", "on");
        // Unlike the modification page, this page files what it can and counts the rest: one
        // submitted, one not.
        Assert.Equal("提示：1 份。未能提交:1 份", p.Text("Label4"));
        Assert.Equal(1, Count("select count(*) from fileApp where fileno='DOC-APP-5' and lenderId='app_mgr' and approverId='app_ok' and state='待批' and lenderState='销毁' and lendReason='要销'"));
        Assert.Equal(0, Count("select count(*) from fileApp where fileno='DOC-APP-6'"));
        Assert.Equal(1, Count("select count(*) from msg where receiverId='app_ok' and topic='文件销毁申请审批通知' and contents like '%销五%'"));
        Thread.Sleep(500);
        Assert.Contains(site.Mails(), m => m.StartsWith("To: app_ok@example.com") && m.Contains("您有新的文件销毁申请需要审批.文件:销五 请尽快办理."));
        Assert.Contains(">DOC-APP-5<", b.Post(p, "Button2").Html);
        NoLongerAdministrator(b, p, t, "DOC-APP-5");
    }

    [Fact]
    public void CheckLeaderPagesShowEachApproversDecisionOrNoData()
    {
        site.Exec("insert into vtUser (loginid,uname,roleid,state) values ('app_l1','领导一',1,1),('app_l2','领导二',1,1)");
        site.Exec("insert into vtFile (fileno,fname) values ('DOC-APP-7','审七')");
        // The first application is forwarded by app_l1; the second, linked to it through from_id,
        // holds app_l2's final decision.
        int a = site.Insert("insert into fileApp (fileno,approverId,state,lenderState,leaderReason,adate) values ('DOC-APP-7','app_l1','转他人','修改','请<b>二审</b>','2024-03-05 10:20:30')");
        site.Exec("insert into fileApp (fileno,approverId,state,lenderState,leaderReason,adate,from_id) values ('DOC-APP-7','app_l2','完成','修改','可以改','2024-03-06 10:20:30',@p0)", a);
        Browser b = site.Browser("admin");
        Page p = b.Get("myapp/checkLeaderWords.aspx?id=" + a + "&type=1");
        Assert.Equal("DOC-APP-7", p.Text("lbl_fileno"));
        Assert.Equal("审七", p.Text("lbl_fname"));
        // The chain is shown by user names, reasons are HTML-encoded and dates are written without
        // leading zeros.
        Assert.Contains("转他人( 领导一 -> 领导二 )", p.Html);
        Assert.Contains("请&lt;b&gt;二审&lt;/b&gt;", p.Html);
        Assert.Contains("2024/3/5 10:20:30", p.Html);
        Assert.Matches("领导二(?:(?!</table>).)*批准结果：</td><td>同意(?:(?!</table>).)*可以改", p.Html);
        // The same id with type=2 finds nothing and shows the no-data text.
        Assert.Contains("------暂无数据------", b.Get("myapp/checkLeaderWords.aspx?id=" + a + "&type=2").Html);
        int l = site.Insert("insert into lentFile (fileno,approverId,state,leaderReason,adate) values ('DOC-APP-7','app_l1','不同意','不借<b>急</b>','2024-03-07 9:00:00')");
        p = b.Get("myapp/checkLeaderWord2.aspx?id=" + l);
        Assert.Equal("审七", p.Text("lbl_fname"));
        Assert.Matches("领导一(?:(?!</table>).)*2024/3/7 9:00:00(?:(?!</table>).)*不同意(?:(?!</table>).)*不借", p.Html);
        Assert.Contains("不借&lt;b&gt;急&lt;/b&gt;", p.Html);
        site.Exec("insert into vtFile (fileno,fname) values ('DOC-APP-8','审八')");
        // A loan with no approver yet also shows the no-data text.
        l = site.Insert("insert into lentFile (fileno,state) values ('DOC-APP-8','待批')");
        Assert.Contains("------暂无数据------", b.Get("myapp/checkLeaderWord2.aspx?id=" + l).Html);
    }

    [Fact]
    public void DownfileHandsTheSessionsValuesToTheDownloadControlOrClosesWithoutSession()
    {
        site.Exec("insert into vtUser (loginid,uname,roleid,state) values ('app_dl','下载者',1,1)");
        Page p = site.Browser("app_dl").Get("myapp/downfile.aspx?tblName=vtfile&id=42");
        // Decrypting Hidden1 with Hidden2 must give the site's connection string.
        Assert.Equal(site.ConStr, DESHelper.DecryptDES(p.Input("Hidden1"), p.Input("Hidden2")));
        Assert.Equal(new[] { "vtonepdm", "42", "vtonepdm", "下载者", "vtfile", "YES" }, new[] { 2, 3, 4, 5, 6, 7 }.Select(i => p.Input("Hidden" + i)));
        // The classid is read from the download control's GuidAttribute, so the test follows that
        // GUID wherever it is set.
        string guid = ((GuidAttribute)typeof(xzwj.UserControl1).GetCustomAttributes(typeof(GuidAttribute), false)[0]).Value;
        Assert.Contains("<object id=\"xzwj\" classid=\"clsid:" + guid + "\"", p.Html);
        Assert.Contains("getElementById('xzwj').Cstc(v('Hidden1'), v('Hidden2'), v('Hidden3'), v('Hidden4'), v('Hidden5'), v('Hidden6'), v('Hidden7'), '')", p.Html);
        // A browser without a login has no session. The page still answers 200 but only alerts and
        // closes the window, and it leaves the fields empty.
        p = site.Browser().Get("myapp/downfile.aspx?tblName=vtfile&id=42");
        Assert.Equal(200, p.Status);
        Assert.Contains("<script>alert('您的会话已经过期，请重新登录！');</script><script>window.close();</script>", p.Html);
        Assert.Equal("", p.Input("Hidden1"));
    }

    [Fact]
    public void AppMyAppAndErrorPagesRender()
    {
        // Without a session, app.aspx redirects to relogin.aspx.
        Assert.EndsWith("/relogin.aspx", site.Browser().Get("myapp/app.aspx").Location);
        Browser b = site.Browser("admin");
        Assert.Equal(200, b.Get("myapp/app.aspx").Status);
        Assert.Equal(200, b.Get("myapp/myApp.aspx").Status);
        Assert.Equal("E-42", b.Get("myapp/error.aspx?code=E-42").Text("Label1"));
        // The code is echoed HTML-encoded, so E<42 appears as E&lt;42.
        Assert.Contains(">E&lt;42<", b.Get("myapp/error.aspx?code=" + Uri.EscapeDataString("E<42")).Html);
    }
}
