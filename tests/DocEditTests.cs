/*
 * Exercises the Document and myWorks web pages through the fixture's Browser and Page helpers:
 * adding attachments and related files, storing a new version, and resubmitting a rejected file.
 * Each test makes its own category with Category, seeds files with SeedFile in one of the
 * database, ftp or folder ways, then posts forms. It checks the page labels against the rows, the
 * stored bytes, the messages and the log entries. Config and Restore edit vtconfig.xml around a
 * test in try/finally, so later tests see the original settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// web/Document: addFileAtt, addRelated, relatedGrid, updateVer, CreateFile
[Collection("site")]
public class DocEditTests
{
    readonly SiteFixture site;
    /// <summary>
    /// UV and CF take an id appended to them; OK and Re are the exact success labels the pages must
    /// show.
    /// </summary>
    const string UV = "Document/updateVer.aspx?id=", CF = "Document/CreateFile.aspx?id=", OK = "提示：文件改版成功!", Re = "文件重新提交成功！", A = "DOC-DE-A1", R = "DOC-DE-R";
    public DocEditTests(SiteFixture site)
    {
        this.site = site;
        // The users are seeded once. de_n has role 2, which Category never grants, while de_c1 and
        // de_c2 are the checkers; all three share a department that the checker picker later
        // filters by.
        if (Count("select count(*) from vtUser where loginid='de_n'") == 0)
            site.Exec("insert into vtUser (loginid,uname,roleid,state,approverYes,dept) values ('de_n','无权者',2,1,1,'de部门'),('de_c1','审核甲',1,1,1,'de部门'),('de_c2','审核乙',1,1,1,'de部门')");
    }

    // A top category with its folders; admin's role may read it and add attachments and related files
    int Category(string name)
    {
        // folderName is "de_" plus name, and Disk appends a stored name that begins with '/'
        // straight to it.
        int tree = site.Insert("insert into vtTree (treeName,parentId,folderName) values (@p0,'K0',@p1)", "de" + name, "de_" + name);
        // chmod 777 lets the web server write into the new folders; a category name used twice
        // would make mkdir fail.
        SiteFixture.Sh("cd " + site.Web + " && mkdir folderFiles/de_" + name + " ftpFiles/de_" + name + " && chmod 777 */de_" + name);
        // Only role 1, admin's, gets read, attachment and related rights, so de_n is refused
        // everywhere.
        site.Exec("insert into vtfile_power (roleid,treeid,reads,attAdds,relatedAdds) values (1,@p0,1,1,1)", tree);
        return tree;
    }
    string Disk(string way, int tree, string name)
    {
        // Every way except ftp maps to folderFiles, so this is only meaningful for ftp and folder
        // files.
        return site.Web + (way == "ftp" ? "/ftpFiles/" : "/folderFiles/") + site.Scalar("select folderName from vtTree where treeid=@p0", tree) + name;
    }
    // The bytes of a stored ftp-way (decrypted) or folder-way file
    byte[] OnDisk(string way, int tree, string name)
    {
        byte[] b = File.ReadAllBytes(Disk(way, tree, name));
        // ftp-way files are encrypted with crypt(…, true), and false reverses it.
        return way == "ftp" ? DESHelper.crypt(b, "vtonepdm", false) : b;
    }
    // admin's file "a.txt" v1 (checker de_c1), stored the given way as "/<fileno>-v1-a.txt"
    string SeedFile(string fileno, int tree, string way, string state, byte[] data, int age = 0)
    {
        // The leading '/' goes into ftppath or fpath as is, while ffname drops it.
        string name = "/" + fileno + "-v1-a.txt";
        site.Exec("insert into vtfile (fileno,fname,ftype,ffname,version,treeid,treeName,fileState,saveWay,ftppath,fpath,bytes,fcontents,loginid,people,checker,cdate) " +
            "values (@p0,'a','txt',@p1,'v1',@p2,'de',@p3,@p4,@p5,@p6,@p7,@p8,'admin','admin','de_c1',@p9)", fileno, name.Substring(1), tree, state, way,
            way == "ftp" ? name : "", way == "folder" ? name : "", data.Length, way == "database" ? data : B(""), DateTime.Now.AddMinutes(-age));
        if (way != "database") File.WriteAllBytes(Disk(way, tree, name), way == "ftp" ? DESHelper.crypt(data, "vtonepdm", true) : data);
        return name;
    }
    // The file's content as its row says it is stored now
    byte[] Stored(string way, int tree, string fileno)
    {
        // The path is read from the row, so a name changed by a page is followed.
        if (way == "database") return (byte[])site.Scalar("select fcontents from vtfile where fileno=@p0", fileno);
        return OnDisk(way, tree, (string)site.Scalar("select " + (way == "ftp" ? "ftppath" : "fpath") + " from vtfile where fileno=@p0", fileno));
    }
    // The rows, one a line, their columns trimmed and joined by '|'
    string Row(string sql, params object[] args)
    {
        // Parameters are named @p0, @p1 and so on, the same convention as site.Scalar.
        SqlDataAdapter da = new SqlDataAdapter(sql, site.ConStr);
        for (int i = 0; i < args.Length; i++) da.SelectCommand.Parameters.AddWithValue("@p" + i, args[i]);
        DataTable t = new DataTable();
        da.Fill(t);
        // Convert.ToString turns DBNull into "", so a null column shows as an empty slot, as in
        // "v2|待审核文件|name||".
        return string.Join("\n", t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(o => Convert.ToString(o).Trim()))));
    }
    int Count(string sql, params object[] args) { return Convert.ToInt32(site.Scalar(sql, args)); }
    // Sets settings in vtconfig.xml (name, value, ...); returns the old text for Restore
    string Config(params string[] nv)
    {
        string f = site.Web + "/App_Data/vtconfig.xml", old = File.ReadAllText(f), s = old;
        // Each pair replaces the text up to the next '<'. For example,
        // Config("saveOldVer","false") turns "<saveOldVer>true<" into "<saveOldVer>false<"; values
        // must contain no '<'.
        for (int i = 0; i < nv.Length; i += 2) s = Regex.Replace(s, "<" + nv[i] + ">[^<]*<", "<" + nv[i] + ">" + nv[i + 1] + "<");
        File.WriteAllText(f, s);
        // The whole old text is returned so that Restore writes back exactly what was there.
        return old;
    }
    void Restore(string old) { File.WriteAllText(site.Web + "/App_Data/vtconfig.xml", old); }
    // The name of the check box in the grid row holding `text`, or whose ToolTip is `text`
    static string Box(Page p, string text)
    {
        string t = Regex.Escape(text);
        // The first branch finds a cell holding the text, then the next name in the same row; the
        // second finds a title equal to the text, then a name inside the same span. With no match
        // the result is "".
        return Regex.Match(p.Html, "(?:" + t + "</td>(?:(?!</tr>).)*?|title=\"" + t + "\"(?:(?!</span>).)*?)name=\"([^\"]+)\"", RegexOptions.Singleline).Groups[1].Value;
    }
    // An input's value (Mono leaves '>' unencoded in attributes, where Page.Input stops)
    static string Val(Page p, string name)
    {
        // The tag is matched one quoted attribute at a time, so a '>' inside a value does not end
        // it.
        string tag = Regex.Match(p.Html, "<input(?:\\s+[\\w-]+=\"[^\"]*\")*\\s+name=\"" + Regex.Escape(name) + "\"(?:\\s+[\\w-]+=\"[^\"]*\")*").Value;
        return System.Net.WebUtility.HtmlDecode(Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value);
    }
    // The page's text inputs with their values, as a browser posts them, then `more`
    static string[] F(Page p, params string[] more)
    {
        // Only type="text" inputs are collected, and `more` follows them. For example, F(p,
        // "TextBox12", "v2") ends with "TextBox12", "v2".
        return Regex.Matches(p.Html, "<input(?:\\s+[\\w-]+=\"[^\"]*\")*").Cast<Match>().Where(m => m.Value.Contains("type=\"text\""))
            .Select(m => Regex.Match(m.Value, "name=\"([^\"]+)\"").Groups[1].Value).SelectMany(n => new[] { n, Val(p, n) }).Concat(more).ToArray();
    }
    static byte[] B(string s) { return Encoding.UTF8.GetBytes(s); }

    [Fact]
    public void AddFileAttStoresTheChosenFileAsAnAttachmentOnlyWithTheRight()
    {
        int tree = Category("附件");
        SeedFile(A, tree, "database", "已归档文件", B("x"));
        // Pointing the category at the fixture's FTP port lets the ftp way (Radio2) store the
        // file, which lands under the web folder where OnDisk reads it.
        site.Exec("update vtTree set ftppath=@p0 where treeid=@p1", "ftp://127.0.0.1:" + site.FtpPort + "/ftpFiles/de_附件", tree);
        Browser b = site.Browser("admin");
        Page p = b.Get("Document/addFileAtt.aspx?fileno=" + A);
        Assert.Equal(A + "|a", p.Text("Label1") + "|" + p.Text("Label2"));
        // An empty file name leaves Label3 absent and stores nothing, which the final count of 2
        // also confirms.
        Assert.Null(b.Upload(p, "Button1", "File1", "", B(""), "saveWay", "Radio1").Text("Label3"));
        Page r = b.Upload(p, "Button1", "File1", "plan.doc", B("att"), "saveWay", "Radio1");
        Assert.Equal("操作结果：添加文件附件成功！", r.Text("Label3"));
        // attfname drops the extension into ftype, and bytes is 3 for "att".
        Assert.Equal("plan|doc|database|admin|3", Row("select attfname,ftype,SaveWay,adder,bytes from attFile where fileno=@p0", A));
        Assert.Equal(B("att"), site.Scalar("select fcontents from attFile where fileno=@p0", A));
        Assert.Equal("添加文件附件成功！", b.Upload(p, "Button1", "File1", "plan2.doc", B("att2"), "saveWay", "Radio2").Text("Label3"));
        Assert.Equal(B("att2"), OnDisk("ftp", tree, "/" + A + "-Att-plan2.doc"));
        Assert.Equal("ftp", site.Scalar("select SaveWay from attFile where attfname='plan2'"));
        Assert.Null(b.Post(r, "Button3").Text("Label3"));
        Assert.Contains("window.close();", b.Post(r, "Button2").Html);

        // Without rights, the GET answers with an alert and window.close(), and a direct upload is
        // refused too.
        Browser n = site.Browser("de_n");
        p = n.Get("Document/addFileAtt.aspx?fileno=" + A);
        Assert.Contains("您没有添加文件附件的权限 ！');</script><script>window.close();", p.Html);
        Assert.Contains("您没有添加文件附件的权限 ！", n.Upload(p, "Button1", "File1", "x.doc", B("x"), "saveWay", "Radio1").Html);
        Assert.Equal(2, Count("select count(*) from attFile where fileno=@p0", A));
        // the file number shows as text
        foreach (string page in new[] { "addFileAtt", "addRelated" })
            Assert.Contains(">R&amp;D&lt;1<", b.Get("Document/" + page + ".aspx?fileno=" + Uri.EscapeDataString("R&D<1")).Html);
    }

    [Fact]
    public void RelatedFilesAreChosenFromReadableCategoriesAndAddedOnce()
    {
        int tree = Category("相关");
        // This category gets no vtfile_power row, so admin must not see it.
        site.Exec("insert into vtTree (treeName,parentId) values ('de不可读','K0')");
        // Twelve archived files make the grid need a second page, while the pending DOC-DE-RX must
        // not be listed at all.
        for (int i = 0; i < 12; i++) SeedFile(R + i, tree, "database", "已归档文件", B("r"), i);
        SeedFile("DOC-DE-RX", tree, "database", "待审核文件", B("r"));
        Browser b = site.Browser("admin");
        Page p = b.Get("Document/addRelated.aspx?fileno=" + R + 0);
        Assert.Contains("relatedGrid.aspx?treeid=" + tree + "&amp;fileno=" + R + "0\">de相关", p.Html);
        Assert.DoesNotContain("de不可读", p.Html);

        p = b.Get("Document/relatedGrid.aspx?fileno=" + R + "0&treeid=" + tree);
        Assert.DoesNotContain("DOC-DE-RX", p.Html);
        // The file's own row is highlighted and its box disabled, so a file cannot be related to
        // itself.
        Assert.Matches("(?i)<tr style=\"background-color:#E0EBFF;\">\\s*<td>DOC-DE-R0</td>[^\\n]*disabled", p.Html);
        Assert.Equal("操作状态提示：您没有选中文件", b.Post(p, "Button1").Text("lblState"));
        string r1 = Box(p, "DOC-DE-R1");
        // Each box is checked by a postback and then stays posted as on through the paging, so R1
        // and R11 from different pages are both chosen.
        p = b.PostBack(b.PostBack(p, r1, "", r1, "on"), "GridView1", "Page$2", r1, "on");
        string r11 = Box(p, "DOC-DE-R11");
        p = b.PostBack(b.PostBack(p, r11, "", r11, "on"), "GridView1", "Page$1", r11, "on");
        // Back on page 1, R1 is still checked, so the selection survives paging.
        Assert.Matches("DOC-DE-R1</td>[^\\n]*checked", p.Html);
        // Only R1 is posted with Button1, yet R11 is added too, so the choice is kept across
        // requests; posting R1 again adds no second row.
        Page r = b.Post(p, "Button1", r1, "on");
        Assert.Equal("操作状态提示：添加相关文件成功！", r.Text("lblState"));
        b.Post(r, "Button1", r1, "on");
        Assert.Equal("a|DOC-DE-R1|a|admin\na|DOC-DE-R11|a|admin", Row("select fname,rfileno,rfname,adder from related where fileno=@p0 order by rfileno", R + 0));

        Browser n = site.Browser("de_n");
        p = n.Get("Document/addRelated.aspx?fileno=" + R + 0);
        Assert.Contains("您没有相关文件的添加权限 ！", p.Html);
        Assert.DoesNotContain("relatedGrid.aspx", p.Html);
        p = n.Get("Document/relatedGrid.aspx?fileno=" + R + "0&treeid=" + tree);
        // A direct post by de_n is refused even though the page was fetched.
        Assert.Equal("您没有相关文件的添加权限 ！", n.Post(p, "Button1", Box(p, "DOC-DE-R2"), "on").Text("lblState"));
    }

    int App(string fileno, string lender = "admin")
    {
        // An approved modify application by `lender`; its id is what updateVer.aspx?id= takes.
        return site.Insert("insert into fileApp (fileno,fname,lenderId,state,lenderState,cdate) values (@p0,'a',@p1,'通过','修改',@p2)", fileno, lender, DateTime.Now);
    }

    [Theory, InlineData("database"), InlineData("ftp"), InlineData("folder")]
    public void UpdateVerStoresTheNewVersionAndKeepsOrDeletesTheOldOne(string way)
    {
        // With saveOldVer and ChangeVerWhenUpdate off, the page's own check box decides; the
        // finally restores the settings.
        string cfg = Config("saveOldVer", "false", "ChangeVerWhenUpdate", "false");
        try
        {
            int tree = Category("改版" + way), app;
            string fno = "DOC-DE-U" + way, n1 = SeedFile(fno, tree, way, "已归档文件", B("v1")), n2 = "/" + fno + "-v2-a.txt";
            Browser b = site.Browser("admin");
            Page p = b.Get(UV + (app = App(fno)));
            Assert.Equal(fno + "|a.txt|v1", p.Input("TextBox1") + "|" + p.Input("TextBox2") + "|" + p.Input("TxtOldVer"));
            // The new name "/<fileno>-v2-a.txt" is made from the new version and the file name.
            Assert.Equal(OK, b.Upload(p, "Button1", "File1", "a.txt", B("v2"), "TextBox3", "v2", "TxtMemo", "m2").Text("Label1"));
            Assert.Equal(B("v2"), Stored(way, tree, fno));
            // The format picks the column that holds the path for this way: for ftp it gives
            // "|/DOC-DE-Uftp-v2-a.txt|", and for database both columns are empty.
            string f = way == "ftp" ? "|{0}|" : way == "folder" ? "||{0}" : "||";
            Assert.Equal("v2|待审核文件|" + n2.Substring(1) + string.Format(f, n2), Row("select version,fileState,ffname,ftppath,fpath from vtfile where fileno=@p0", fno));
            // oldVersion keeps v1's path and saveWay together with the memo and uploader of the
            // replacing upload.
            Assert.Equal("v1|a|" + way + string.Format(f, n1) + "|m2|admin", Row("select version,fname,saveWay,ftppath,fpath,memo,people2 from oldVersion where fileno=@p0", fno));
            Assert.Equal(B("v1"), way == "database" ? site.Scalar("select fcontents from oldVersion where fileno=@p0", fno) : OnDisk(way, tree, n1));
            // After a stored version, the application is done, a pending approval for de_c1
            // exists, and a message and a log row record it.
            Assert.Equal("完成", site.Scalar("select state from fileApp where id=@p0", app));
            Assert.Equal("de_c1|待审", Row("select leaderid,state from toApproveFile where fileno=@p0", fno));
            Assert.Equal("文件改版审核通知|文件：a已经改版，请您尽快审核。", Row("select top 1 topic,contents from msg where receiverId='de_c1' order by id desc"));
            Assert.Equal("文件修改操作", site.Scalar("select logObject from vtLog where logContent=@p0", "更新文件: " + fno));

            p = b.Get(UV + App(fno));
            Assert.Equal("a.txt", p.Input("TextBox2"));
            // With chk_saveOld on, the replaced v2 gets no oldVersion row and its disk file is
            // deleted, while the v1 archived earlier stays.
            Assert.Equal(OK, b.Upload(p, "Button1", "File1", "a.txt", B("v3"), "TextBox3", "v3", "chk_saveOld", "on").Text("Label1"));
            Assert.Equal(B("v3"), Stored(way, tree, fno));
            Assert.Equal(1, Count("select count(*) from oldVersion where fileno=@p0", fno));
            if (way != "database") Assert.Equal("False|True", File.Exists(Disk(way, tree, n2)) + "|" + File.Exists(Disk(way, tree, n1)));
            // the same version again, deleting the old one: the new file stays
            Assert.Equal(OK, b.Upload(b.Get(UV + App(fno)), "Button1", "File1", "a.txt", B("v3b"), "TextBox3", "v3", "chk_saveOld", "on").Text("Label1"));
            Assert.Equal(B("v3b"), Stored(way, tree, fno));
        }
        finally { Restore(cfg); }
    }

    [Fact]
    public void UpdateVerAnswersItsErrorsAndArchivesWithoutApproval()
    {
        SeedFile("DOC-DE-UE", Category("改版错误"), "database", "已归档文件", B("v1"));
        Browser b = site.Browser("admin");
        // The application belongs to de_c1, so admin is refused on both GET and upload, and no
        // fields are filled.
        Page p = b.Get(UV + App("DOC-DE-UE", "de_c1"));
        Assert.Equal("提示：您没有文件修改权限!", p.Text("Label1"));
        Assert.Contains("window.close();", p.Html);
        Assert.Equal("", Val(p, "TextBox1"));
        Assert.Equal("提示：您没有文件修改权限!", b.Upload(p, "Button1", "File1", "a.txt", B("v2"), "TextBox3", "v9").Text("Label1"));
        p = b.Get(UV + App("DOC-DE-UE"));
        // An empty version and a changed name without chk_sameName are both refused, and the row
        // stays v1.
        Assert.Equal("提示：请输入新版本号!", b.Upload(p, "Button1", "File1", "a.txt", B("v2"), "TextBox3", "").Text("Label1"));
        Assert.Equal("错误：文件名称不能改变!", b.Upload(p, "Button1", "File1", "b.txt", B("v2"), "TextBox3", "v2").Text("Label1"));
        Assert.Equal("v1|a", Row("select version,fname from vtfile where fileno='DOC-DE-UE'"));
        // With EAafterUpdate off, the renamed v2 goes straight to archived, with no toApproveFile
        // row.
        string cfg = Config("EAafterUpdate", "false");
        try { Assert.Equal(OK, b.Upload(p, "Button1", "File1", "b.txt", B("v2"), "TextBox3", "v2", "chk_sameName", "on").Text("Label1")); }
        finally { Restore(cfg); }
        Assert.Equal("v2|b|已归档文件", Row("select version,fname,fileState from vtfile where fileno='DOC-DE-UE'"));
        Assert.Equal(0, Count("select count(*) from toApproveFile where fileno='DOC-DE-UE'"));
        Assert.Contains("window.close();", b.Post(p, "Button2").Html);
    }

    [Fact]
    public void ToUpdateListsApprovedModifyApplicationsUntilTheNewVersionIsStored()
    {
        SeedFile("DOC-DE-T1", Category("待改版"), "database", "已归档文件", B("v1"));
        string app = "insert into fileApp (fileno,fname,lenderId,state,lenderState,cdate) values ('DOC-DE-T1','a',@p0,@p1,'修改',@p2)";
        // Only ok, approved and admin's own, may be linked; a pending one or another user's must
        // not be.
        int ok = site.Insert(app, "admin", "同意", DateTime.Now), waiting = site.Insert(app, "admin", "待批", DateTime.Now), other = site.Insert(app, "de_c1", "同意", DateTime.Now);
        Browser b = site.Browser("admin");
        Page p = b.Get("Document/toUpdate.aspx");
        string link = Regex.Match(p.Html, "href='(updateVer.aspx\\?id=" + ok + ")'").Groups[1].Value;
        Assert.False(link == "" || p.Html.Contains("updateVer.aspx?id=" + waiting + "'") || p.Html.Contains("updateVer.aspx?id=" + other + "'"));
        Assert.Equal(OK, b.Upload(b.Get("Document/" + link), "Button1", "File1", "a.txt", B("v2"), "TextBox3", "v2").Text("Label1"));
        // Storing the new version removes the application from the list.
        Assert.DoesNotContain("updateVer.aspx?id=" + ok + "'", b.Get("Document/toUpdate.aspx").Html);
    }

    // A rejected file of admin's and the toApproveFile row that CreateFile.aspx?id= takes
    int Rejected(string fileno, int tree, string way)
    {
        SeedFile(fileno, tree, way, "审批未通过", B("v1"));
        return site.Insert("insert into toApproveFile (fileno,leaderid,state,cdate) values (@p0,'de_c1','审核退回 ',@p1)", fileno, DateTime.Now);
    }

    [Theory, InlineData("database"), InlineData("ftp"), InlineData("folder")]
    public void CreateFileResubmitsWithANewFileOrNone(string way)
    {
        int tree = Category("重交" + way);
        string fno = "DOC-DE-C" + way, n2 = "/" + fno + "-v2-b.txt";
        int id = Rejected(fno, tree, way);
        // Two checkers joined by ';' must give two pending approvals and two messages, and the
        // forbidden user must survive the resubmit.
        site.Exec("update vtfile set checker='de_c1;de_c2' where fileno=@p0", fno);
        site.Exec("insert into noRightFile (fileno,forbidLoginid) values (@p0,'de_n')", fno);
        Browser b = site.Browser("admin");
        // The edit page is reached through the link on notApproved.aspx, not by building the URL.
        Page p = b.Get("myWorks/" + Regex.Match(b.Get("myWorks/notApproved.aspx").Html, "href='(../Document/CreateFile.aspx\\?id=" + id + ")'").Groups[1].Value);
        Assert.Equal(fno + "|a.txt|v1", p.Text("lbl_fileno") + "|" + p.Input("Text1") + "|" + p.Input("TextBox12"));
        Assert.Matches("id=\"Radio" + (way == "database" ? 1 : way == "ftp" ? 2 : 3) + "\"[^>]*checked", p.Html);
        // Uploading b.txt as v2 stores it as "/<fileno>-v2-b.txt" with bytes 2, and the v1 file is
        // removed from disk.
        Assert.Equal(Re, b.Upload(p, "Button3", "File1", "b.txt", B("v2"), F(p, "TextBox12", "v2")).Text("lblState"));
        Assert.Equal(B("v2"), Stored(way, tree, fno));
        Assert.Equal("待审核文件|v2|" + (way == "database" ? "" : n2) + "|2", Row("select fileState,version," + (way == "ftp" ? "ftppath" : "fpath") + ",bytes from vtfile where fileno=@p0", fno));
        if (way != "database") Assert.False(File.Exists(Disk(way, tree, "/" + fno + "-v1-a.txt")));
        Assert.Equal("de_c1|待审\nde_c2|待审", Row("select leaderid,state from toApproveFile where fileno=@p0 order by leaderid", fno));
        Assert.Equal("de_n", Row("select forbidLoginid from noRightFile where fileno=@p0", fno));
        Assert.Equal("de_c1|文件审核通知\nde_c2|文件审核通知", Row("select receiverId,topic from msg where contents=@p0 order by receiverId", "文件：" + fno + "已经创建成功，请您尽快审核。"));

        // The state is set back to rejected before each reuse of the page, which otherwise answers
        // with a state error.
        site.Exec("update vtfile set fileState='审批未通过' where fileno=@p0", fno);
        p = b.Get(CF + site.Scalar("select min(id) from toApproveFile where fileno=@p0", fno));
        // With chk_nofile, only the version changes to v3; the stored content stays v2.
        Assert.Equal(Re, b.Upload(p, "Button3", "File1", "", B(""), F(p, "TextBox12", "v3", "chk_nofile", "on")).Text("lblState"));
        Assert.Equal(B("v2"), Stored(way, tree, fno));
        Assert.Equal("v3", site.Scalar("select version from vtfile where fileno=@p0", fno));
        // a later step fails: the stored file stays; then the same name again replaces it
        site.Exec("update vtfile set fileState='审批未通过' where fileno=@p0", fno);
        p = b.Get(CF + site.Scalar("select min(id) from toApproveFile where fileno=@p0", fno));
        // Renaming noRightFile makes a later statement fail, so the failure must leave v2 in
        // place; the finally renames it back.
        site.Exec("alter table noRightFile rename to de_nr");
        try { Assert.Equal("文件重新提交失败！", b.Upload(p, "Button3", "File1", "c.txt", B("v4"), F(p, "TextBox12", "v4")).Text("lblState")); }
        finally { site.Exec("alter table de_nr rename to noRightFile"); }
        Assert.Equal(B("v2"), Stored(way, tree, fno));
        p = b.Get(CF + site.Scalar("select min(id) from toApproveFile where fileno=@p0", fno));
        // Reusing the stored name with v2 replaces its content with v5.
        Assert.Equal(Re, b.Upload(p, "Button3", "File1", "b.txt", B("v5"), F(p, "TextBox12", "v2")).Text("lblState"));
        Assert.Equal(B("v5"), Stored(way, tree, fno));
    }

    [Fact]
    public void CreateFileAnswersItsErrorsAndSetsCheckersFieldsAndForbiddenUsers()
    {
        int tree = Category("重交选择"), id = Rejected("DOC-DE-CX", tree, "database");
        // Three extra field definitions (a text field, a list fed from dedic, and a date); the
        // finally deletes them so other pages don't show them.
        int[] adds = { site.Insert("insert into user_adds (vtfile_name,show_name,drop_yes) values ('nvarchar7','de文本',0)"),
            site.Insert("insert into user_adds (vtfile_name,show_name,drop_yes,datadic_name) values ('nvarchar8','de列表',1,'dedic')"),
            site.Insert("insert into user_adds (vtfile_name,show_name) values ('date2','de日期')") };
        site.Exec("insert into dataDetails (dataname,nameValue,orderid) values ('dedic','de甲',1),('dedic','de乙',2),('部门','de部门',1)");
        // Only de_c2 has an email row, so chk_email can mail only that checker.
        site.Exec("insert into emailAddr (loginid,email) values ('de_c2','de_c2@example.com')");
        Browser b = site.Browser("admin");
        // de_n is refused both on GET and when posting admin's page.
        Assert.Equal("文件状态错误或没有修改权限", site.Browser("de_n").Get(CF + id).Text("lblState"));
        Page a = b.Get(CF + id);
        Assert.Equal("文件状态错误或没有修改权限", site.Browser("de_n").Upload(a, "Button3", "File1", "", B(""), F(a, "chk_nofile", "on")).Text("lblState"));
        // Each Lock setting must disable one of the five checker and approver controls.
        string cfg = Config("LockInChecker", "true", "LockInEApeople", "true", "LockInUpdateEApeople", "true", "LockInLendEApeople", "true", "LockInDelEApeople", "true");
        try { Assert.Equal(5, Regex.Matches(b.Get(CF + id).Html, "(?i)<[^>]*name=\"(btn_checker|btn_approver|dpdupdate|dpdlend|dpdDel)\"[^>]*disabled").Count); }
        finally { Restore(cfg); }
        try
        {
            Page p = b.Get(CF + id);
            // With no file and no chk_nofile, the page asks for a file and the state stays
            // rejected.
            Assert.Equal("请选择文件！", b.Upload(p, "Button3", "File1", "", B(""), F(p)).Text("lblState"));
            Assert.Equal("审批未通过", site.Scalar("select fileState from vtfile where fileno='DOC-DE-CX'"));
            Assert.Contains("window.close();", b.Post(p, "Button4", F(p)).Html);

            // In the checker picker, radiob1 joins the checked users with '>' in click order, and
            // radiob2 joins them with ';'.
            p = b.Post(p, "btn_checker", F(p));
            Assert.Equal("审核人", p.Text("lbl_checker"));
            string c1 = Box(p, "de_c1"), c2 = Box(p, "de_c2");
            Func<string, string[]> both = o => F(p, c1, "on", c2, "on", "order", o);
            p = b.PostBack(p, c2, "", F(p, c2, "on", "order", "radiob1"));
            p = b.PostBack(p, c1, "", both("radiob1"));
            Assert.Equal("de_c2>de_c1|审核乙>审核甲", Val(p, "txb_selectedUsers") + "|" + Val(p, "txb_checker"));
            // ImageButton1 and btn_reset act on throwaway pages; p keeps the selection for what
            // follows.
            Assert.Null(b.Post(p, "ImageButton1", both("radiob1")).Text("lbl_checker"));
            Assert.Equal("", Val(b.Post(p, "btn_reset", both("radiob1")), "txb_selectedUsers"));
            p = b.PostBack(p, "radiob2", "", both("radiob2"));
            Assert.Equal("de_c2;de_c1", Val(p, "txb_selectedUsers"));
            p = b.PostBack(p, "radiob1", "", both("radiob1"));
            // btn_set copies the ordered ids and names into the form with the department chosen,
            // then closes the picker.
            p = b.Post(p, "btn_set", both("radiob1").Concat(new[] { "DropDownList1", "de部门" }).ToArray());
            Assert.Equal("de_c2>de_c1|审核乙>审核甲", Val(p, "txt_checker") + "|" + Val(p, "txt_checker_name"));
            Assert.Null(p.Text("lbl_checker"));

            // Menu1 tab 1 shows the extra field labels; tab 2, posted with their values, lists
            // users to forbid.
            p = b.PostBack(p, "Menu1", "1", F(p));
            Assert.Equal("de文本|de列表|de日期", p.Text("lbl77_showname") + "|" + p.Text("lbl88_showname") + "|" + p.Text("lbldate2_showname"));
            p = b.PostBack(p, "Menu1", "2", F(p, "txt_nvarchar77", "值7", "dpd_88", "de乙", "txtD2", "2026-01-02"));
            string n = Box(p, "de_n");
            p = b.PostBack(p, n, "", F(p, n, "on"));
            Assert.Contains("无权者", Val(p, "txt_userlist"));
            Page r = b.Upload(p, "Button3", "File1", "", B(""), F(p, n, "on", "chk_nofile", "on", "chk_email", "on"));
            Assert.Equal(Re, r.Text("lblState"));
        }
        finally { site.Exec("delete from user_adds where id in (@p0,@p1,@p2)", adds[0], adds[1], adds[2]); }
        Assert.Equal("de部门|de_c2>de_c1|值7|de乙", Row("select sector,checker,nvarchar7,nvarchar8 from vtfile where fileno='DOC-DE-CX'"));
        Assert.Equal(new DateTime(2026, 1, 2), site.Scalar("select date2 from vtfile where fileno='DOC-DE-CX'"));
        Assert.Equal("de_n", Row("select forbidLoginid from noRightFile where fileno='DOC-DE-CX'"));
        // With '>' only the first checker, de_c2, gets a message, whereas ';' in the theory
        // notified both.
        Assert.Equal("de_c2", Row("select receiverId from msg where contents='文件：DOC-DE-CX已经创建成功，请您尽快审核。'"));
        // The pause gives the mail time to reach the fixture's mail store before Mails is read.
        Thread.Sleep(500);
        Assert.Contains(site.Mails(), m => m.StartsWith("To: de_c2@example.com") && m.Contains("DOC-DE-CX已经创建成功"));
    }
}
