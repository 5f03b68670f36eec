/*
 * Tests the notice list, role rights and data backup pages of SystemManagement against the shared
 * site fixture. Each test seeds rows directly with Exec or Insert, signs in through a Browser, and
 * posts pages back the way their buttons or __doPostBack would. It then checks page text, labels,
 * headers, database rows or files on disk. Seeded names carry an SY or sy prefix, which the
 * assertions match on, because every test shares the same database and site folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// xunit hands the constructor the single SiteFixture of the "site" collection.
/// </summary>
[Collection("site")]
public class SystemTests
{
    readonly SiteFixture site;
    public SystemTests(SiteFixture site) { this.site = site; }
    /// <summary>
    /// R is completed with a role id.
    /// </summary>
    const string N = "SystemManagement/NoticeManagement.aspx", R = "SystemManagement/addRoleQX.aspx?id=", B = "SystemManagement/data_backup.aspx";
    /// <summary>
    /// The 22 rights checkboxes of a category; together with chk_allXX they make the 23 boxes a
    /// fully ticked page shows.
    /// </summary>
    static readonly string[] Rights = ("reads adds download deletes lend prints editOffice attriUpdates attAdds attReads attDownload " +
        "attPrints attDels verAdds verReads verDownload verPrints verDels mapAdds mapDels relatedAdds relatedDels").Split(' ').Select(x => "chk_" + x).ToArray();

    void Notice(string theme, string person, DateTime cdate, DateTime edate)
    {
        site.Exec("insert into notice (theme,person,cdate,edate) values (@p0,@p1,@p2,@p3)", theme, person, cdate, edate);
    }
    // Searches as the open panel's 搜索 button does; d1/d2 non-null ticks the date range
    static Page Find(Browser b, Page p, string field, string keyword, bool exact, string d1 = null, string d2 = "")
    {
        // Radio2 asks for an exact match and Radio1 for a fuzzy one; a non-null d1 also ticks
        // Checkbox1 to apply the date range.
        return d1 == null ? b.Post(p, "btnSubmit", "dpdKeywords", field, "txtKeyword", keyword, "match", exact ? "Radio2" : "Radio1")
            : b.Post(p, "btnSubmit", "dpdKeywords", field, "txtKeyword", keyword, "match", exact ? "Radio2" : "Radio1", "Checkbox1", "on", "txtD1", d1, "txtD2", d2);
    }
    /// <summary>
    /// Counts every checked attribute in the page, so it sees ticked boxes and radios alike.
    /// </summary>
    static int Checked(Page p) { return Regex.Matches(p.Html, "checked=\"checked\"").Count; }

    [Fact]
    public void NoticeListShowsCurrentNoticesInPagesAndPanelOpensAndCloses()
    {
        // Eleven current notices with creation times a minute apart, far in the future so they
        // sort ahead of other tests' rows; the asserts show ten rows per page, newest first, which
        // puts SY页00 on page two.
        for (int i = 0; i <= 10; i++) Notice("SY页" + i.ToString("00"), "sy", new DateTime(2098, 1, 1).AddMinutes(i), new DateTime(2099, 1, 1));
        // Expired: it must not be listed even though its creation time is the newest.
        Notice("SY页过期", "sy", new DateTime(2098, 2, 1), new DateTime(2001, 1, 1));
        Browser b = site.Browser("admin");
        Page p = b.Get(N);
        Assert.Contains("SY页10", p.Html);
        Assert.Contains("SY页01", p.Html);
        Assert.DoesNotContain("SY页00", p.Html);
        Assert.DoesNotContain("SY页过期", p.Html);
        // Page$2 is the GridView paging argument for the second page.
        p = b.PostBack(p, "GridView1", "Page$2");
        Assert.Contains("SY页00", p.Html);
        Assert.DoesNotContain("SY页10", p.Html);
        // The search panel starts closed; img_open opens it and a second click closes it again.
        Assert.Null(p.Input("txtKeyword"));
        p = b.Post(p, "img_open");
        Assert.NotNull(p.Input("txtKeyword"));
        Assert.Null(b.Post(p, "img_open").Input("txtKeyword"));
    }

    [Fact]
    public void NoticeSearchByFieldFuzzyOrExactWithOrWithoutDates()
    {
        // One current notice and one expired notice.
        Notice("SY搜甲", "sy_pa", new DateTime(2020, 5, 5), new DateTime(2099, 1, 1));
        Notice("SY搜乙", "sy_pb", new DateTime(2021, 6, 6), new DateTime(2001, 1, 1));
        Browser b = site.Browser("admin");
        // Every Find posts back from this same opened page, so each search starts from the same
        // state; a fuzzy theme search with an empty keyword lists only the current notice.
        Page p = b.Post(b.Get(N), "img_open"), s = Find(b, p, "theme", "", false);
        Assert.Contains("SY搜甲", s.Html);
        Assert.DoesNotContain("SY搜乙", s.Html);
        // With a keyword the expired notice is found too, and matching ignores case: sy搜 finds
        // SY搜甲.
        s = Find(b, p, "theme", "sy搜", false);
        Assert.True(s.Html.Contains("SY搜甲") && s.Html.Contains("SY搜乙"));
        // An exact search needs the whole theme, so a prefix matches nothing.
        Assert.DoesNotContain("SY搜", Find(b, p, "theme", "sy搜", true).Html);
        s = Find(b, p, "theme", "sy搜乙", true);
        Assert.True(!s.Html.Contains("SY搜甲") && s.Html.Contains("SY搜乙"));
        // On the edate field the keyword 是 picks only the expired notice and 不是 only the current
        // one.
        s = Find(b, p, "edate", "是", false);
        Assert.True(!s.Html.Contains("SY搜甲") && s.Html.Contains("SY搜乙"));
        s = Find(b, p, "edate", "不是", true);
        Assert.True(s.Html.Contains("SY搜甲") && !s.Html.Contains("SY搜乙"));
        // A ticked range with an empty start date, then one with an empty end date, each stop with
        // a prompt in lbl_state.
        Assert.Equal("提示：请选择起始时间", Find(b, p, "theme", "sy搜", false, "").Text("lbl_state"));
        Assert.Equal("提示：请选择截止时间", Find(b, p, "theme", "sy搜", true, "2021-01-01").Text("lbl_state"));
        // A range covering only the second notice's creation time leaves the first one out.
        s = Find(b, p, "theme", "sy搜", false, "2021-01-01", "2021-12-31");
        Assert.True(!s.Html.Contains("SY搜甲") && s.Html.Contains("SY搜乙"));
    }

    [Fact]
    public void NoticeExportGivesTheShownRowsAsXls()
    {
        Notice("SY导出", "sy_exp", DateTime.Now, new DateTime(2099, 1, 1));
        Notice("SY不导", "sy_oth", DateTime.Now, new DateTime(2099, 1, 1));
        Browser b = site.Browser("admin");
        // Opens the panel, searches person for sy_exp and exports the result with ImageButton3.
        Page p = b.Post(Find(b, b.Post(b.Get(N), "img_open"), "person", "sy_exp", false), "ImageButton3");
        Assert.Contains(".xls", p.Disposition);
        // The export is markup decoded into Html, so the column header and row text can be
        // checked.
        Assert.Contains("创建人", p.Html);
        Assert.Contains("SY导出", p.Html);
        Assert.DoesNotContain("SY不导", p.Html);
    }

    [Fact]
    public void RoleRightsPerCategoryAreInsertedThenUpdated()
    {
        // A role with no rights, a role with userRoleMgt, and the role whose rights are edited.
        int none = site.Insert("insert into vtRole (roleName) values ('sy_none')");
        int mgr = site.Insert("insert into vtRole (roleName,userRoleMgt) values ('sy_mgr',1)");
        int role = site.Insert("insert into vtRole (roleName) values ('sy_target')");
        site.Exec("insert into vtUser (loginid,uname,roleid,state) values ('sy_none','无权',@p0,1),('sy_mgr','管理',@p1,1)", none, mgr);
        int t = site.Insert("insert into vtTree (treeName,parentId,folderName) values ('SY权限类','K0','syqx')");
        site.Exec("insert into vtfile_power (roleid,treeid,reads) values (@p0,@p1,1)", mgr, t);
        // A user without userRoleMgt is redirected to NoAuthority.aspx.
        Assert.Contains("NoAuthority.aspx", site.Browser("sy_none").Get(R + role).Location);

        Browser b = site.Browser("sy_mgr");
        Page p = b.Get(R + role);
        Assert.Equal("sy_target", p.Text("Label4"));
        // Saving before a category is chosen fails with a prompt in Label3.
        Assert.Equal("请选择文件分类！", b.Post(p, "Button1").Text("Label3"));
        // sel|0 selects the first tree node, which the next assert expects to be the new category.
        p = b.PostBack(p, "TreeView1", "sel|0");
        Assert.Equal("SY权限类", p.Text("Label2"));
        Assert.Equal(0, Checked(p));
        // A postback from chk_allXX with it ticked returns the page with all 23 boxes ticked;
        // TextBox1 carries the category id.
        p = b.PostBack(p, "chk_allXX", "", "TextBox1", t.ToString(), "chk_allXX", "on");
        Assert.Equal(23, Checked(p));
        // Every right as a ticked name/value pair, plus TextBox1 holding the category id.
        string[] all = Rights.SelectMany(x => new[] { x, "on" }).Concat(new[] { "TextBox1", t.ToString() }).ToArray();
        Assert.Equal("操作成功！", b.Post(p, "Button1", all.Concat(new[] { "chk_allXX", "on" }).ToArray()).Text("Label3"));
        // Yields row count, total of the 22 right columns and reads, joined by spaces; "1 22 1"
        // means one row with every right set.
        string sum = "select count(*)||' '||sum(reads+adds+lends+download+prints+deletes+editOffice+attris+attAdds+attReads+attdownload+attPrints+attDels" +
            "+verAdds+verReads+verdownload+verPrints+verDels+relatedAdds+relatedDels+mapAdds+mapDels)||' '||sum(reads) from vtfile_power where roleid=@p0 and treeid=@p1";
        Assert.Equal("1 22 1", site.Scalar(sum, role, t));
        // Posting every right but not chk_allXX, as its change event, clears every box.
        p = b.PostBack(p, "chk_allXX", "", all);
        Assert.Equal(0, Checked(p));
        // Saving with only reads ticked updates the same row instead of adding one, giving "1 1
        // 1".
        Assert.Equal("操作成功！", b.Post(p, "Button1", "TextBox1", t.ToString(), "chk_reads", "on").Text("Label3"));
        Assert.Equal("1 1 1", site.Scalar(sum, role, t));
        // After a fresh load and reselecting the category, only the saved reads box is ticked.
        p = b.PostBack(b.Get(R + role), "TreeView1", "sel|0");
        Assert.Equal(1, Checked(p));
        Assert.Matches("name=\"chk_reads\" checked", p.Html);
    }

    [Fact]
    public void BackupPageRefusesSavingToOthersThanTheSystemAdministrator()
    {
        // The role has othersMgt, yet its user still counts as someone other than the system
        // administrator.
        int r = site.Insert("insert into vtRole (roleName,othersMgt) values ('sy_bkrole',1)");
        site.Exec("insert into vtUser (loginid,uname,roleid,state) values ('sy_bk','备份',@p0,1)", r);
        Page p = site.Browser("sy_bk").Get(B);
        Assert.Equal("只有系统管理员才能备份系统数据！", p.Text("lbl_state"));
        // The save button is rendered disabled.
        Assert.Matches("name=\"btn_save\"[^>]*disabled", p.Html);
        string root = site.Dir + "/syno/";
        Directory.CreateDirectory(root);
        site.Exec("delete from b_data; insert into b_data (b_path,b_days,ftp_path,folder_path) values (@p0,1,@p1,@p2)", root, site.Web + "/ftpFiles/", site.Web + "/folderFiles/");
        Browser b = site.Browser("sy_bk");
        // Posting the backup button anyway is refused and creates nothing under root.
        Assert.Equal("只有系统管理员才能备份系统数据！", b.Post(p, "btn_backup").Text("lbl_state"));
        Assert.Empty(Directory.GetDirectories(root));
        // Saving is refused too, and b_path stays as seeded.
        Assert.Equal("只有系统管理员才能备份系统数据！", b.Post(p, "btn_save", "txt_goalPath", site.Dir).Text("lbl_state"));
        Assert.Equal(root, site.Scalar("select b_path from b_data"));
    }

    [Fact]
    public void BackupSettingsLoadAndSave()
    {
        string root = site.Dir + "/syset";
        Directory.CreateDirectory(root);
        // With b_data empty the page reports that no backup root is set.
        site.Exec("delete from b_data");
        Browser b = site.Browser("admin");
        Page p = b.Get(B);
        Assert.Equal("提示：备份保存根目录还没有设置！", p.Text("lbl_state"));
        Assert.Equal("提示：备份文件根目录不能为空！", b.Post(p, "btn_save", "txt_goalPath", "").Text("lbl_state"));
        Assert.Equal("提示：备份文件根目录不存在，请重新设置", b.Post(p, "btn_save", "txt_goalPath", root + "/no").Text("lbl_state"));
        p = b.Post(p, "btn_save", "txt_goalPath", root, "dropd_period", "每周", "dropd_days", "7", "auto", "Radio1");
        Assert.Equal("提示：成功保存设置！", p.Text("lbl_state"));
        // The saved row gets a trailing slash on b_path, 1 in b_auto from Radio1, the login as
        // adder, and the site's two upload folders.
        Assert.Equal(root + "/|每周|7|1|admin|" + site.Web + "/ftpFiles/|" + site.Web + "/folderFiles/",
            site.Scalar("select b_path||'|'||b_period||'|'||b_days||'|'||b_auto||'|'||adder||'|'||ftp_path||'|'||folder_path from b_data"));
        p = b.Get(B);
        Assert.Equal(root + "/", p.Input("txt_goalPath"));
        // A fresh load shows the saved root, day count and auto choice.
        Assert.Matches("selected=\"selected\" value=\"7\"", p.Html);
        Assert.Matches("id=\"Radio1\"[^>]*checked", p.Html);
        Directory.Delete(root);
        // Once the root folder is gone, loading the page reports it missing.
        Assert.Equal("提示：备份保存根目录不存在，请重新设置", b.Get(B).Text("lbl_state"));
    }

    [Fact]
    public void ManualBackupCopiesFilesAndDatabaseAndRemovesTheExpiredCopies()
    {
        string root = site.Dir + "/sybak/";
        DateTime d = DateTime.Now;
        // Backup folder names use year-month-day with no zero padding; old names the previous
        // day's copies.
        string today = d.ToString("yyyy-M-d"), old = d.AddDays(-1).ToString("yyyy-M-d");
        // One file in each upload folder and a previous-day copy of each of the three backup
        // folders.
        foreach (string f in new[] { site.Web + "/folderFiles/sybk/a.txt", site.Web + "/ftpFiles/sybk/b.txt", root + "folder-" + old + "/x", root + "ftp-" + old + "/x", root + "database-" + old + "/x" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, "sy");
        }
        Browser b = site.Browser("admin");
        // The settings, with one day to keep, are saved first, then the backup posts the same
        // fields.
        Page p = b.Post(b.Get(B), "btn_save", "txt_goalPath", root, "dropd_days", "1");
        p = b.Post(p, "btn_backup", "txt_goalPath", root, "dropd_days", "1");
        Assert.Equal("提示：手工备份数据成功！", p.Text("lbl_state"));
        Assert.Equal("sy", File.ReadAllText(root + "folder-" + today + "/sybk/a.txt"));
        Assert.Equal("sy", File.ReadAllText(root + "ftp-" + today + "/sybk/b.txt"));
        // The database copy begins with the SQLite file header.
        Assert.StartsWith("SQLite format 3", File.ReadAllText(root + "database-" + today + "/vtonepdm_backup.mdf"));
        // With one day to keep, the previous day's copies are removed.
        Assert.False(Directory.Exists(root + "folder-" + old) || Directory.Exists(root + "ftp-" + old) || Directory.Exists(root + "database-" + old));
    }
}
