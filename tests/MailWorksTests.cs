/*
 * Covers the internal mail and my-works pages. These are sending messages to chosen users with or
 * without an attachment, reading them and their attachments, the to-do list, the lent files list,
 * and returned files with their reviewers' opinions. Grid check boxes and row buttons post back
 * under generated names, so the helpers find those names in the HTML. Ticked re-sends whatever
 * boxes the last reply had ticked, as a browser would.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class MailWorksTests
{
    readonly SiteFixture site;
    public MailWorksTests(SiteFixture site) { this.site = site; }

    // Names of the ticked check boxes, which a browser posts along
    static string[] Ticked(Page p, string but = null)
    {
        // Finds every check box input marked checked, takes its name, drops `but`, and returns
        // name/"on" pairs ready to post. Returns an empty array when none is ticked.
        return Regex.Matches(p.Html, "<input[^>]*type=\"checkbox\"[^>]*>").Cast<Match>().Where(m => m.Value.Contains("checked"))
            .Select(m => Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value).Where(n => n != but).SelectMany(n => new[] { n, "on" }).ToArray();
    }
    /// <summary>
    /// Presses a button, posting the ticked boxes before the given fields.
    /// </summary>
    static Page Send(Browser b, Page p, string button, params string[] fields) { return b.Post(p, button, Ticked(p).Concat(fields).ToArray()); }
    // Ticks (or unticks) a check box that posts back at once
    static Page Tick(Browser b, Page p, string name, bool on = true)
    {
        // The box's own pair is left out of the re-sent boxes and added back only when ticking.
        // Unticking therefore posts it as absent, which is how an unchecked box is submitted.
        return b.PostBack(p, name, "", Ticked(p, name).Concat(on ? new[] { name, "on" } : new string[0]).ToArray());
    }
    // The posted name of control `id` in the grid row that shows `text`
    static string InRow(Page p, string text, string id)
    {
        // Rows are matched lazily without crossing another <tr, and the first row holding the text
        // is taken. First throws when no row holds it.
        Match row = Regex.Matches(p.Html, "<tr[^>]*>((?:(?!<tr).)*?)</tr>", RegexOptions.Singleline).Cast<Match>().First(m => m.Value.Contains(text));
        // The control's name ends in $id after the grid's naming prefix.
        return Regex.Match(row.Value, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
    }
    /// <summary>
    /// The postback target of a link button whose name ends in $id, read from the HTML-encoded
    /// __doPostBack call.
    /// </summary>
    static string Target(Page p, string id) { return Regex.Match(p.Html, "__doPostBack\\(&#39;([^&]*\\$" + id + ")&#39;").Groups[1].Value; }
    /// <summary>
    /// Users get role id 1 and the db_owner role name.
    /// </summary>
    void User(string loginid, string uname) { site.Exec("insert into vtUser (loginid,uname,roleid,roleName,state) values (@p0,@p1,1,'db_owner',1)", loginid, uname); }

    [Fact]
    public void SendMailToChosenUsersWithAndWithoutAttachment()
    {
        for (int i = 0; i < 10; i++) User("mw_s" + i, "邮件用户" + i);
        // rank is mw_s9's 1-based place among users ordered by Uid. With ten users per grid page
        // it sits on page (rank-1)/10+1, e.g. rank 23 gives page 3.
        int rank = Convert.ToInt32(site.Scalar("select count(*) from vtUser where Uid <= (select Uid from vtUser where loginid='mw_s9')"));
        Browser b = site.Browser("mw_s0");
        Page p = b.PostBack(b.Get("mail/sendMail.aspx"), "GridView1", "Page$" + ((rank - 1) / 10 + 1));
        // Ticking the row's box puts the user's name, in brackets, into the recipients box.
        p = Tick(b, p, InRow(p, "邮件用户9", "CheckBox3"));
        Assert.Equal("(邮件用户9)", p.Input("TextBox1"));
        // Subject, body and recipients are each required, and none of these refused posts stores a
        // message.
        Assert.Contains("主题不能为空！", Send(b, p, "Button1", "TextBox3", "正文").Html);
        Assert.Contains("内容不能为空！", Send(b, p, "Button1", "TextBox2", "mw主题1").Html);
        Assert.Contains("收件人不能为空！", Send(b, b.Get("mail/sendMail.aspx"), "Button1", "TextBox2", "mw主题1", "TextBox3", "正文").Html);
        Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from msg where senderId='mw_s0'")));
        // CheckBox1 makes the message urgent; after sending, no box stays ticked.
        p = Send(b, p, "Button1", "TextBox2", "mw主题1", "TextBox3", "正文一", "CheckBox1", "on");
        Assert.Contains("发送成功！", p.Html);
        Assert.Empty(Ticked(p));
        Assert.Equal(1, Convert.ToInt32(site.Scalar("select count(*) from msg where receiverId='mw_s9' and senderId='mw_s0' and topic='mw主题1' and contents='正文一' and urgent=1 and attId is null")));

        // CheckBox2 ticks every user on the shown page, so the second message goes to all of them.
        // mw_s9, the last user inserted, ends that page, so it holds rank % 10 users, or ten when
        // that is zero: rank 23 gives 3.
        p = Tick(b, p, Regex.Match(p.Html, "name=\"([^\"]*CheckBox2)\"").Groups[1].Value);
        Assert.Contains("(邮件用户9)", p.Input("TextBox1"));
        byte[] data = Encoding.UTF8.GetBytes("附件内容");
        // The attachment is stored once in msgAttachs, and every sent row refers to it by attId.
        p = b.Upload(p, "Button1", "FileUpload1", "mw附件.txt", data, Ticked(p).Concat(new[] { "TextBox2", "mw主题2", "TextBox3", "正文二" }).ToArray());
        Assert.Contains("发送成功！", p.Html);
        int att = Convert.ToInt32(site.Scalar("select id from msgAttachs where attname='mw附件.txt'"));
        Assert.Equal(data, (byte[])site.Scalar("select fcontents from msgAttachs where id=@p0", att));
        int sent = Convert.ToInt32(site.Scalar("select count(*) from msg where topic='mw主题2' and urgent=0 and attId=@p0", att));
        Assert.Equal(rank % 10 == 0 ? 10 : rank % 10, sent);
        Assert.Equal(1, Convert.ToInt32(site.Scalar("select count(*) from msg where topic='mw主题2' and receiverId='mw_s9'")));

        // the receiver's inbox (收件箱 in top.aspx) lists both, newest first; checkMail marks the opened one read
        site.Exec("insert into msg (receiverId,senderId,topic,cdate,del) values ('mw_s9','mw_s0','mw已删',@p0,1)", DateTime.Now);
        Browser r = site.Browser("mw_s9");
        Assert.Contains("href=\"mail/myMailleft.aspx\" target=\"homeLeft\" onclick=\"window.parent['homeRight'].location='mail/receiveMail.aspx'\"", r.Get("top.aspx").Html);
        p = r.Get("mail/receiveMail.aspx");
        // The newer message comes first, unread and shown with the sender's name, linking to
        // checkMail with its id and pg=1; the older one follows.
        Match m = Regex.Match(p.Html, "<td>邮件用户0</td><td><a href='(checkMail.aspx\\?id=\\d+)&amp;(pg=1)'[^>]*>mw主题2</a></td><td>[^<]+</td><td>未读</td>.*>mw主题1<", RegexOptions.Singleline);
        Assert.True(m.Success && !p.Html.Contains("mw已删"));
        // Opening it shows the body and turns its state to read.
        Assert.Contains("正文二", r.Get("mail/" + m.Groups[1].Value + "&" + m.Groups[2].Value).Html);
        Assert.Matches(">mw主题2</a></td><td>[^<]+</td><td>已读</td>", r.Get("mail/receiveMail.aspx").Html);
        // a=2 opens the third pane of the left menu, the one holding the to-do link.
        p = r.Get("mail/myMailleft.aspx?a=2");
        Assert.Matches("(?s)id=\"AccordionPane3\">(?:(?!AccordionPane).)*display:block(?:(?!AccordionPane).)*href=\"toDo.aspx\" target=\"homeRight\"", p.Html);
        Assert.Contains("href=\"receiveMail.aspx\" target=\"homeRight\"", p.Html);
    }

    [Fact]
    public void CheckMailShowsMarksReadAndOpensTheAttachment()
    {
        User("mw_c1", "寄件人甲");
        int att = site.Insert("insert into msgAttachs (attname,fcontents) values ('mw说明.doc',@p0)", new byte[] { 1, 2 });
        // One unread, urgent message with an attachment, and one read message without.
        int a = site.Insert("insert into msg (receiverId,senderId,topic,contents,cdate,urgent,attId,reads) values ('mw_c2','mw_c1','mw带附件','内容甲',@p0,1,@p1,0)", DateTime.Now, att);
        int n = site.Insert("insert into msg (receiverId,senderId,topic,contents,cdate,urgent,reads) values ('mw_c2','mw_c1','mw无附件','内容乙',@p0,0,1)", DateTime.Now);
        Browser b = site.Browser("mw_c2");
        Page p = b.Get("mail/checkMail.aspx?id=" + a + "&pg=2");
        Assert.Contains("opener.document.location='toDo.aspx?fresh=0'", p.Html);
        foreach (string s in new[] { "mw带附件", "寄件人甲", "紧急", "内容甲", "mw说明.doc", "下载" }) Assert.Contains(s, p.Html);
        Assert.True((bool)site.Scalar("select reads from msg where id=@p0", a));
        p = b.Get("mail/checkMail.aspx?id=" + a + "&pg=2");
        Assert.DoesNotContain("opener", p.Html);
        foreach (string pg in new[] { "1 receiveMail", "3 dustbin" })
        {
            int u = site.Insert("insert into msg (receiverId,senderId,topic,cdate,reads) values ('mw_c2','mw_c1','mw未读',@p0,0)", DateTime.Now);
            Assert.Contains("opener.document.location='" + pg.Substring(2) + ".aspx?fresh=0'", b.Get("mail/checkMail.aspx?id=" + u + "&pg=" + pg[0]).Html);
        }
        // LinkButton1 downloads the attachment through downfile.aspx and LinkButton2 opens it
        // through openDoc.aspx, both by attachment id. LinkButton2 on a message without one
        // answers 没有附件.
        Assert.Contains("window.open('../myapp/downfile.aspx?tblName=msgAttachs&id=" + att + "'", b.PostBack(p, Target(p, "LinkButton1"), "").Html);
        Page open = b.PostBack(p, Target(p, "LinkButton2"), "");
        Assert.Contains("window.open('../Document/openDoc.aspx?from=msgAttachs&id=" + att + "'", open.Html);
        Assert.DoesNotContain("没有附件", open.Html);
        p = b.Get("mail/checkMail.aspx?id=" + n + "&pg=1");
        Assert.DoesNotContain("没有附件", p.Html);
        Assert.Contains("没有附件", b.PostBack(p, Target(p, "LinkButton2"), "").Html);
        // only the signed-in receiver sees the message and marks it read
        int o = site.Insert("insert into msg (receiverId,senderId,topic,contents,cdate,reads) values ('mw_c2','mw_c1','mw他人','内容丙',@p0,0)", DateTime.Now);
        // Another signed-in user can't see the body, and an anonymous one is sent to relogin.aspx;
        // neither marks the message read.
        Assert.DoesNotContain("内容丙", site.Browser("mw_c3").Get("mail/checkMail.aspx?id=" + o + "&pg=1").Html);
        Assert.EndsWith("/relogin.aspx", site.Browser().Get("mail/checkMail.aspx?id=" + o + "&pg=1").Location);
        Assert.False((bool)site.Scalar("select reads from msg where id=@p0", o));
    }

    [Fact]
    public void ToDoListsCountsPagesAndMarksChosenDone()
    {
        // Twelve open to-do messages and one done one. The list counts 12 and shows the newest
        // first, so mwtodo-a11 is on the first page and a01 on the second.
        for (int i = 0; i < 12; i++) site.Exec("insert into msg (receiverId,senderId,topic,contents,cdate,urgent,toDo) values ('mw_t1','admin',@p0,'请办理',@p1,0,1)", "mwtodo-a" + i.ToString("00"), DateTime.Now);
        site.Exec("insert into msg (receiverId,senderId,topic,cdate,toDo) values ('mw_t1','admin','mwtodo-done',@p0,0)", DateTime.Now);
        // Counts mw_t1's still open to-do messages whose topic matches a LIKE pattern.
        Func<string, int> todo = t => Convert.ToInt32(site.Scalar("select count(*) from msg where receiverId='mw_t1' and toDo=1 and topic like @p0", t));
        Browser b = site.Browser("mw_t1");
        Page p = b.Get("mail/toDo.aspx");
        Assert.Equal("12", p.Text("lbl_db"));
        Assert.Contains("mwtodo-a11", p.Html);
        Assert.DoesNotContain("mwtodo-a01", p.Html);
        Assert.DoesNotContain("mwtodo-done", p.Html);
        p = b.PostBack(p, "GridView1", "Page$2");
        Assert.Contains("mwtodo-a01", p.Html);
        Assert.Contains("checkMail.aspx?id=", p.Html);
        // Ticking one row and pressing Button6 marks that message done and drops it from the list.
        p = Send(b, Tick(b, p, InRow(p, "mwtodo-a00", "CheckBox3")), "Button6");
        Assert.Equal(0, todo("mwtodo-a00"));
        Assert.Equal(11, todo("mwtodo-a%"));
        Assert.DoesNotContain("mwtodo-a00", p.Html);
        // CheckBox2 ticks every row of the shown page. Only mwtodo-a01 remains there, so exactly
        // one more is marked done.
        p = Send(b, Tick(b, p, Regex.Match(p.Html, "name=\"([^\"]*CheckBox2)\"").Groups[1].Value), "Button6");
        Assert.Equal(0, todo("mwtodo-a01"));
        Assert.Equal(10, todo("mwtodo-a%"));
    }

    [Fact]
    public void LentFilesListsFiltersPagesAndDeletes()
    {
        User("mw_l1", "借阅人"); User("mw_lap", "借阅审批人");
        int fid = site.Insert("insert into vtfile (fileno,fname) values ('DOC-MW-L1','mw借阅甲')");
        // Eight filler loans push the list onto a second page.
        for (int i = 0; i < 8; i++) site.Exec("insert into lentFile (fileno,fname,lenderId,state,adate,del) values ('DOC-MW-LX',@p0,'mw_l1','不同意',@p1,0)", "mwfill" + i, DateTime.Now);
        int a = site.Insert("insert into lentFile (fileno,fname,lenderId,approverId,state,downloads,adate,del) values ('DOC-MW-L1','mw借阅甲','mw_l1','mw_lap','同意',1,@p0,0)", DateTime.Now);
        int w = site.Insert("insert into lentFile (fileno,fname,lenderId,state,adate,del) values ('DOC-MW-L2','mw借阅乙','mw_l1','待批',@p0,0)", DateTime.Now);
        site.Exec("insert into lentFile (fileno,fname,lenderId,state,adate,del) values ('DOC-MW-L3','mw借阅丙','mw_l1','不同意',@p0,0)", DateTime.Now);
        // A deleted loan and one passed to another approver never show, even under 全部.
        site.Exec("insert into lentFile (fileno,fname,lenderId,state,adate,del) values ('DOC-MW-L4','mw借阅删','mw_l1','待批',@p0,1),('DOC-MW-L5','mw借阅转','mw_l1','转他人',@p0,0)", DateTime.Now);
        Browser b = site.Browser("mw_l1");
        Page p = b.Get("myWorks/lentFiles.aspx");
        // Only the approved loan gets a download call df with the file's vtfile id; ssx is called
        // with the loan id.
        foreach (string s in new[] { "mw借阅甲", "mw借阅乙", "mw借阅丙", "借阅审批人", "ssx(" + a + ",1)", "df(" + fid + " )" }) Assert.Contains(s, p.Html);
        Assert.Single(Regex.Matches(p.Html, @"df\(\d+ \)"));
        Assert.Contains("mwfill0", b.PostBack(p, "GridView1", "Page$2").Html);
        // DropDownList1 filters by state; paging keeps the filter because its value is posted
        // again.
        p = b.PostBack(p, "DropDownList1", "", "DropDownList1", "待批");
        Assert.Contains("mw借阅乙", p.Html);
        Assert.DoesNotContain("mw借阅甲", p.Html);
        Assert.DoesNotContain("mw借阅删", p.Html);
        Assert.DoesNotContain("mw借阅甲", b.PostBack(p, "GridView1", "Page$1", "DropDownList1", "待批").Html);
        string all = b.PostBack(p, "DropDownList1", "", "DropDownList1", "全部").Html;
        Assert.Contains("mw借阅甲", all);
        Assert.DoesNotContain("mw借阅删", all);
        Assert.DoesNotContain("mw借阅转", all);
        // ImageButton2 in a row deletes that loan request and logs the deletion under the user's
        // name.
        p = b.Post(p, InRow(p, "mw借阅乙", "ImageButton2"), "DropDownList1", "待批");
        Assert.Contains("删除记录操作成功！", p.Html);
        Assert.DoesNotContain("mw借阅乙", p.Html);
        Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from lentFile where id=@p0", w)));
        Assert.Equal(1, Convert.ToInt32(site.Scalar("select count(*) from vtLog where uname='借阅人' and logContent='删除借阅申请记录：文件编号： DOC-MW-L2'")));
    }

    [Fact]
    public void ReturnedFileOpinionsShowEachUnderItsType()
    {
        User("mw_o1", "意见审核者"); User("mw_o2", "意见批准者");
        // A returned file of mw_o0 with one opinion from review and one from approval; the state
        // texts carry a trailing space as stored.
        int f = site.Insert("insert into vtfile (fileno,fname,fileState,loginid) values ('DOC-MW-O1','mw意见文件','审批未通过','mw_o0')");
        int none = site.Insert("insert into vtfile (fileno,fname) values ('DOC-MW-O2','mw无意见')");
        string back = "insert into toApproveFile (fileno,leaderid,state,leaderword,cdate) values ('DOC-MW-O1',@p0,@p1,@p2,@p3)";
        site.Exec(back, "mw_o1", "审核退回 ", "mw请补<b>图表</b>", DateTime.Now);
        site.Exec(back, "mw_o2", "批准退回 ", "mw请加签字", DateTime.Now);
        Browser b = site.Browser("mw_o0");
        Assert.Contains("window.open('checkApproveWords.aspx?id=' + id + '&type=' + t", b.Get("myWorks/notApproved.aspx").Html);
        // type=1 shows review opinions and type=2 approval opinions, each with its person's name.
        // Markup in an opinion is shown HTML-encoded.
        Page check = b.Get("myWorks/checkApproveWords.aspx?id=" + f + "&type=1"), approve = b.Get("myWorks/checkApproveWords.aspx?id=" + f + "&type=2");
        Assert.Equal("DOC-MW-O1|mw意见文件", check.Text("lbl_fileno") + "|" + check.Text("lbl_fname"));
        Assert.Matches("审核人：</td><td >意见审核者.*审核结果：</td><td>审核退回</td>.*审核意见：.*mw请补&lt;b&gt;图表&lt;/b&gt;", check.Html);
        Assert.Matches("批准人：</td><td >意见批准者.*批准结果：</td><td>批准退回</td>.*批准意见：.*mw请加签字", approve.Html);
        Assert.False(check.Html.Contains("mw请加签字") || approve.Html.Contains("mw请补"));
        // A file without opinions shows the no-data line.
        Assert.Contains("------暂无数据------", b.Get("myWorks/checkApproveWords.aspx?id=" + none + "&type=1").Html);
    }

    [Fact]
    public void NotApprovedListsReturnedFilesAndDeletesThemWithTheirStoredFile()
    {
        User("mw_n1", "退回者"); User("mw_ck", "审核者"); User("mw_apv", "批准者");
        int tree = site.Insert("insert into vtTree (treeName,parentId,folderName) values ('mw类别','K0','mwcat')");
        string ftp = site.Web + "/ftpFiles/mwcat/DOC-MW-F1.txt", folder = site.Web + "/folderFiles/mwcat/DOC-MW-F2.txt";
        // Both stored files sit under the category's folder name, and their directories are opened
        // to every user so the site can delete the files.
        foreach (string f in new[] { ftp, folder }) { Directory.CreateDirectory(Path.GetDirectoryName(f)); File.WriteAllText(f, "x"); SiteFixture.Sh("chmod 777 " + Path.GetDirectoryName(f)); }
        string file = "insert into vtfile (fileno,fname,version,treeid,fileState,saveWay,ftppath,fpath,loginid,checker,approver) values (@p0,@p1,'A',@p2,'审批未通过',@p3,@p4,@p4,'mw_n1','mw_ck','mw_apv')";
        int f1 = site.Insert(file, "DOC-MW-F1", "mw退回甲", tree, "ftp", "/DOC-MW-F1.txt");
        site.Insert(file, "DOC-MW-F2", "mw退回乙", tree, "folder", "/DOC-MW-F2.txt");
        string back = "insert into toApproveFile (fileno,leaderid,state,leaderword) values (@p0,@p1,@p2,@p3)";
        site.Exec(back, "DOC-MW-F1", "mw_ck", "审核退回 ", "请补充附录");
        site.Exec(back, "DOC-MW-F2", "mw_apv", "批准退回 ", "格式不对");
        // A noRightFile row of the file, which deleting must remove too.
        site.Exec("insert into noRightFile (fileno,forbidLoginid) values ('DOC-MW-F1','admin')");
        Browser b = site.Browser("mw_n1");
        Page p = b.Get("myWorks/notApproved.aspx");
        // px is called with the file id and 1 or 2, opening the review or approval opinions.
        foreach (string s in new[] { "mw退回甲", "mw退回乙", "审核者", "批准者", "请补充附录", "格式不对", "px(" + f1 + ",1)", "px(" + f1 + ",2)" }) Assert.Contains(s, p.Html);
        // Deleting a returned file removes its stored file and its rows in vtfile, toApproveFile
        // and noRightFile, and writes a log entry.
        p = b.Post(p, InRow(p, "mw退回甲", "ImageButton2"));
        Assert.Contains("删除记录操作成功!", p.Html);
        Assert.DoesNotContain("mw退回甲", p.Html);
        Assert.False(File.Exists(ftp));
        foreach (string t in new[] { "vtfile", "toApproveFile", "noRightFile" })
            Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from " + t + " where fileno='DOC-MW-F1'")));
        Assert.Equal(1, Convert.ToInt32(site.Scalar("select count(*) from vtLog where uname='退回者' and logContent='删除文件记录及文件：文件编号： DOC-MW-F1'")));
        p = b.Post(p, InRow(p, "mw退回乙", "ImageButton2"));
        Assert.Contains("删除记录操作成功!", p.Html);
        Assert.False(File.Exists(folder));
        Assert.Equal(0, Convert.ToInt32(site.Scalar("select count(*) from vtfile where fileno='DOC-MW-F2'")));
    }
}
