/*
 * Replaces a document with a new version once the user's modification request in fileApp has been
 * approved. On first load it confirms that the request belongs to the signed-in user and fills the
 * form from the vtfile record. On submit it checks again and validates the version and name. It
 * then runs one transaction that stores the upload by the record's saveWay (FTP, site folder or
 * database column), may archive the previous version in oldversion, updates vtfile, completes the
 * request and rebuilds approval entries. After commit it deletes the superseded file, sends a
 * notice and logs.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Document_updateVer : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request: the session test comes first, the ownership check and form filling
    /// happen only on the first load, and DefaultButton is set each time.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login the page writes a script that sends the opener window to relogin.aspx
        // and closes this popup, then stops.
        if (Session["LoginID"]==null)
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        
        if(!IsPostBack)
        {
            string loginid=Session["loginid"].ToString().Trim();
            // Without an id the form stays empty; Button1_Click still runs its own checks, where
            // safeId turns a missing id into 0.
            if(Request.QueryString["id"]==null)
                return;
            // The request's lenderid must equal the signed-in login id once both are trimmed;
            // safeId keeps the id numeric before it is joined into the query.
            string lenderid=LDBcon.comClassRetStr("select lenderid from fileapp where id="+
                                                  safeId(Request.QueryString["id"]),"lenderid").Trim();
            if(lenderid!=loginid)
            {
            	Label1.Text="提示：您没有文件修改权限!";
                Label1.Visible=true;
                Response.Write("<script>");
                Response.Write("window.close();");
                Response.Write("</script>");      	
                return;
            }
            gettext();
            TxtPeople2.Text=LDBcon.comClassRetStr("select uname from vtuser where loginid='"+loginid+"'","uname");
            TextBox3.Focus();
        }

        Form.DefaultButton="Button1";
    }
    
    /// <summary>
    /// Fills the form for the request named by the id query value: it finds the request's fileno in
    /// fileApp, reads the matching vtfile row and presets two checkboxes from the XML settings.
    /// Database errors are shown in Label1, not thrown.
    /// </summary>
    protected void gettext()
    {
        string loginid="";
        if(Session["loginid"]!=null)
        {
            loginid=Session["loginid"].ToString();
        }
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return ;
        }
        string fno=LDBcon.comClassRetStr("select fileno from fileApp where id="+safeId(Request.QueryString["id"]),"fileno");
        // Binds DropDownList1 to active users (state=1), showing uname with loginid as the value,
        // and passes the current login id.
        LDBconTow.dropdownlistBind(DropDownList1,"uname","loginid",loginid,"select  uname,loginid from vtuser where state=1 ");

        SqlConnection con=LDBcon.getcon();
        SqlCommand cmd=new SqlCommand("select ftype,fname,version,saveway,fileno,treeid from vtfile where fileno='"+fno+"'",con);
        cmd.CommandType=CommandType.Text;
        try
        {
            con.Open();
            SqlDataReader dr=cmd.ExecuteReader();
            // Only the first matching vtfile row is shown; with no row the fields stay blank and
            // Label1 reports a missing file.
            if(dr.Read())
            {
                TextBox1.Text=dr["fileno"].ToString();
                // The full name is rebuilt from the stored base name and type, e.g. fname report
                // with ftype doc is shown as report.doc.
                TextBox2.Text=dr["fname"].ToString()+"."+dr["ftype"].ToString();
                TxtOldVer.Text=dr["version"].ToString().Trim();
            }
            else
            {
                Label1.Text="提示：文件不存在!";
                Label1.Visible=true;
            }
            dr.Close();
        }
        catch
        {
            Label1.Text="提示：文件记录绑定错误";
            Label1.Visible=true;
        }
        finally
        {
            con.Close();
        }
        // EAafterUpdate only pre-ticks chk_EAYes here; Button1_Click reads the setting again and
        // ignores the checkbox when it picks the new state.
        if(vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"EAafterUpdate").Trim().ToLower()=="true")
        {
            chk_EAYes.Checked=true;
        }
        // When saveOldVer is true the user cannot change chk_saveOld, so its markup state decides
        // whether the old version is archived.
        if(vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"saveOldVer").Trim().ToLower()=="true")
        {
            chk_saveOld.Enabled=false;
        }
    }
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        Response.Write("<script>");
        Response.Write("window.close();");
        Response.Write("</script>");      
    }
    /// <summary>
    /// Order matters here: all checks and the read of the current record come before the
    /// transaction, the file and database work happen inside it, and deleting the old file, the
    /// notice and the log happen only after commit.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        string loginid="";
        if(Session["loginid"]!=null)
        {
            loginid=Session["loginid"].ToString();
        }
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        // Ownership is checked again because the check in Page_Load runs only on the first load,
        // not on this postback.
        if(LDBcon.comClassRetStr("select lenderid from fileapp where id="+safeId(Request.QueryString["id"]),"lenderid").Trim()!=loginid.Trim())
        {
            Label1.Text="提示：您没有文件修改权限!";
            Label1.Visible=true;
            Response.Write("<script>");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }

        string strIsChangeVsion="";
        // With ChangeVerWhenUpdate true, the new version must be non-empty and differ from the old
        // one shown: with old 1.0, a new version of 1.0 or blank is rejected.
        strIsChangeVsion=vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"ChangeVerWhenUpdate").Trim().ToLower();
        if(strIsChangeVsion=="true")
        {
            if(TextBox3.Text.Trim()=="" ||TextBox3.Text.Trim()==TxtOldVer.Text.Trim())
            {
               Label1.Text="提示：请输入新版本号!";
                Label1.Visible=true; 
                TextBox3.Focus();
                return;
            }
        }
        if(File1.PostedFile.FileName=="")
        {
            Label1.Text="提示：最新文件不能为空!";
            Label1.Visible=true;
            File1.Focus();
            return ;
        }
        string fileno=LDBcon.comClassRetStr("select fileno from fileApp where id="+safeId(Request.QueryString["id"]),"fileno");
        string bytes=File1.PostedFile.ContentLength.ToString();
        string filename=Path.GetFileName(File1.PostedFile.FileName);
        // The type is the text after the last dot: report.v2.docx gives docx. A name without a dot
        // gives the whole name, because LastIndexOf returns -1.
        string ftype=filename.Substring(filename.LastIndexOf(".")+1);
        string fname=common.cutFileTail(filename.Substring(filename.LastIndexOf("\\")+1));
        string oldname=LDBcon.comClassRetStr("select fname from vtfile where fileno='"+fileno+"'","fname");
        // Unless chk_sameName is ticked, the name produced by common.cutFileTail must equal the
        // stored fname, or the update stops before anything is written.
        if(!chk_sameName.Checked && fname!=oldname)
        {
            Label1.Text="错误：文件名称不能改变!";
            Label1.Visible=true;
            return ;
        }
        string sqlstr="";
        string theFState="";
        // With EAafterUpdate true the new state is the defaultFileState setting; otherwise it is
        // 已归档文件. That state later decides which approval entry and notice are created.
        string chkIshaveEA=vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"EAafterUpdate").Trim().ToLower();
        if(chkIshaveEA=="true")
        {
            theFState=vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"defaultFileState").Trim();
        }
        else
        {
            theFState="已归档文件";
        }
        
        // These values come from the current record and are captured before the transaction, so
        // the old version can be archived and the old file removed after commit.
        string tmfname="";string fpath="";string oldFtpPath="";string ftppath="";
        string ftpTreePath="";string treepath="";string theNewVer="";string oldBytes="";
        string theSaveWay="";string thePeople="";string theChecker="",theApprover="";string theFType="",theTreeid="";
        SqlConnection con=LDBcon.getcon();
        SqlCommand cmd=new SqlCommand("select checker,approver, ftype,bytes,fname,ffname,version,people,ftppath,fpath,saveway,fileno,treeid from vtfile where fileno='"+fileno+"'",con);
        cmd.CommandType=CommandType.Text;
        SqlDataReader dr;
        try
        {
            con.Open();
            dr=cmd.ExecuteReader();
            // Each row overwrites the captured values, so if several rows share the fileno the
            // last one wins.
            while(dr.Read())
            {
                theChecker=dr["checker"].ToString().Trim();
                theApprover=dr["approver"].ToString().Trim();
                tmfname=dr["ffname"].ToString().Trim();
                thePeople=dr["people"].ToString().Trim();
                oldBytes=dr["bytes"].ToString().Trim();
                theSaveWay=dr["saveWay"].ToString().Trim().ToLower();
                theFType=dr["ftype"].ToString().Trim().ToLower();
                theTreeid=dr["treeid"].ToString().Trim();
                // The location depends on saveWay: ftp keeps ftppath and the FTP tree path, folder
                // keeps fpath and the folder tree path, and database needs neither because the
                // content lives in vtfile.
                if(theSaveWay=="ftp")
                {
                    oldFtpPath=dr["ftppath"].ToString();
                    if(theTreeid!="")
                    {
                        ftpTreePath=LDBcon.getTotalPath(dr["treeid"].ToString(),"ftp");
                    }
                }
                else if(theSaveWay=="folder")
                {
                    fpath=dr["fpath"].ToString();
                    if(theTreeid!="")
                    {
                        treepath=LDBcon.getTotalPath(dr["treeid"].ToString(),"folder");
                    }
                }
            }
            dr.Close();
            dr=null;
        }
        catch
        {
            Label1.Text="提示：文件记录绑定错误";
            Label1.Visible=true;
            return;
        }
        finally
        {
            con.Close();
            con=null;
        }

       
        // A second connection carries the transaction; every later SQL statement and helper call
        // receives conn and Mytrans, so they commit or roll back together.
        SqlConnection conn=LDBcon.getcon();
        SqlTransaction Mytrans=null;
        bool IsCommit=false;
        try
        {
            conn.Open();
            // Serializable isolation keeps locks on the rows read or written here until commit or
            // rollback.
            Mytrans=conn.BeginTransaction(IsolationLevel.Serializable);
            theNewVer=TextBox3.Text.Trim();
            // common.conFFname builds the stored name from the file number, the new version and
            // the uploaded name.
            filename=common.conFFname(fileno,theNewVer,fname+"."+ftype);
            // Path.GetFileName drops any directory part, so a result that contains a separator,
            // such as a\b.doc, no longer equals itself and the update is aborted and rolled back.
            if(filename!=Path.GetFileName(filename))
            {
                throw new InvalidOperationException("错误：文件名称无效!");
            }
            
            // The upload is written before any database row changes; a rollback in the catch below
            // undoes only the SQL work.
            if(theSaveWay=="ftp")
            {
                CryptoHelp.uploadfile(sysftp.addftpTail(ftpTreePath)+filename,File1.PostedFile.InputStream);
            }
            else if(theSaveWay=="database")
            {
                // For database storage with chk_saveOld unticked, the old content is copied into
                // oldversion before vtfile's content is overwritten.
                if(!chk_saveOld.Checked)
                {
                    cmd=new SqlCommand("select fcontents from vtfile where fileno='"+fileno+"'",conn,Mytrans);
                    cmd.CommandType=CommandType.Text;
                    dr=cmd.ExecuteReader();
                    byte[] filebytes=null;
                    if(dr.Read())
                    {
                        // GetBytes with a null buffer returns the field's length, which sizes the
                        // array; the second call copies the bytes.
                        filebytes=new byte[dr.GetBytes(0,0,null,0,int.MaxValue)];
                        dr.GetBytes(0,0,filebytes,0,filebytes.Length);
                    }
                    dr.Close();
                    // Text values pass through escapeSql; the old bytes go in as the @fcontents
                    // parameter of type Image.
                    sqlstr="insert into oldversion (bytes, ftype,fileno,fname,ffname,version,cdate,udate,people,people2,memo,saveWay,fcontents) values ('";
                    sqlstr+=oldBytes+"','";
                    sqlstr+=escapeSql(theFType)+"','";
                    sqlstr+=fileno+"','";
                    sqlstr+=escapeSql(oldname)+"','";
                    sqlstr+=escapeSql(tmfname)+"','";
                    sqlstr+=escapeSql(TxtOldVer.Text.Trim())+"','";
                    sqlstr+=System.DateTime.Now.Date+"','";
                    sqlstr+=System.DateTime.Now.Date+"','";
                    sqlstr+=thePeople+"','";
                    sqlstr+=loginid+"','";
                    sqlstr+=escapeSql(TxtMemo.Text.Trim())+"','database',@fcontents)";
                    cmd=new SqlCommand(sqlstr,conn,Mytrans);
                    cmd.CommandType=CommandType.Text;
                    SqlParameter contents=new SqlParameter("@fcontents ",SqlDbType.Image,filebytes.Length,ParameterDirection.Input,false,0,0,null,DataRowVersion.Current,filebytes);
                    cmd.Parameters.Add(contents);
                    cmd.ExecuteNonQuery();
                }

                // The new content replaces vtfile.fcontents through Fileupload.insertFileToSqlBl,
                // which runs on the same connection and transaction.
                Fileupload.insertFileToSqlBl("update vtFile set fcontents=@content where fileno='"+fileno.Trim()+"'","@content",
                                             CryptoHelp.getStreamBytes(File1.PostedFile.InputStream),conn,Mytrans);
            }
            else if(theSaveWay=="folder")
            {
                // Both paths are mapped from the folder tree path, and the save goes ahead only if
                // the target lies inside that folder.
                string saveFolder=Server.MapPath(sysftp.addftpTail(treepath));
                string savePath=Server.MapPath(sysftp.addftpTail(treepath)+filename);
                if(!isInFolder(saveFolder,savePath))
                {
                    throw new InvalidOperationException("错误：文件名称无效!");
                }
                File1.PostedFile.SaveAs(savePath);
            }
            
            // For ftp and folder storage the archive row keeps only the old path; no content is
            // copied because the old file stays where it is.
            if(!chk_saveOld.Checked)
            {
                if(theSaveWay=="ftp")
                {
                    ftppath=oldFtpPath;
                    sqlstr="insert into oldversion (fileno,fname,ffname,version,ftppath,cdate,udate,people,people2,memo,saveWay,ftype,bytes) values ('";
                    sqlstr+=fileno+"','";
                    sqlstr+=escapeSql(oldname)+"','";
                    sqlstr+=escapeSql(tmfname)+"','";
                    sqlstr+=escapeSql(TxtOldVer.Text.Trim())+"','";
                    sqlstr+=escapeSql(ftppath)+"','";
                    sqlstr+=System.DateTime.Now.Date+"','";
                    sqlstr+=System.DateTime.Now.Date+"','";
                    sqlstr+=thePeople+"','";
                    sqlstr+=loginid+"','";
                    sqlstr+=escapeSql(TxtMemo.Text.Trim())+"','ftp','";
                    sqlstr+=escapeSql(theFType)+"','";
                    sqlstr+=oldBytes+"')";
                    cmd=new SqlCommand(sqlstr,conn,Mytrans);
                    cmd.CommandType=CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                else if(theSaveWay=="folder")
                {
                    ftppath=fpath;
                    sqlstr="insert into oldversion (bytes,fileno,fname,ffname,version,fpath,cdate,udate,people,people2,memo,saveWay,ftype) values ('";
                    sqlstr+=oldBytes+"','";
                    sqlstr+=fileno+"','";
                    sqlstr+=escapeSql(oldname)+"','";
                    sqlstr+=escapeSql(tmfname)+"','";
                    sqlstr+=escapeSql(TxtOldVer.Text.Trim())+"','";
                    sqlstr+=escapeSql(ftppath)+"','";
                    sqlstr+=System.DateTime.Now.Date+"','";
                    sqlstr+=System.DateTime.Now.Date+"','";
                    sqlstr+=thePeople+"','";
                    sqlstr+=loginid+"','";
                    sqlstr+=escapeSql(TxtMemo.Text.Trim())+"','folder','";
                    sqlstr+=escapeSql(theFType)+"')";
                    cmd=new SqlCommand(sqlstr,conn,Mytrans);
                    cmd.CommandType=CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
            // The new location is the tree root plus the built name: a filename X gives /X.
            ftppath="/"+filename   ;
            // ftppath or fpath is updated only when the record has a tree path; database storage
            // sets ffname and the shared fields that follow.
            if(theSaveWay.ToLower()=="ftp" && ftpTreePath!="")
            {
                sqlstr="update vtfile set ftppath='"+escapeSql(ftppath)+"',ffname='";
            }
            else if(theSaveWay.ToLower()=="database" )
            {

                sqlstr="update vtfile set ffname='";
            }
            else if(theSaveWay.ToLower()=="folder" && treepath!="")
            {
                sqlstr="update vtfile set fpath='"+escapeSql(ftppath)+"',ffname='";
            }

            sqlstr+=escapeSql(filename)+"',fname='";     
            sqlstr+=escapeSql(fname)+"',version='";    
            sqlstr+=escapeSql(theNewVer)+"',filestate='";
            sqlstr+=escapeSql(theFState)+"',udate='";      
            sqlstr+=System.DateTime.Now+"',bytes='"; 
            sqlstr+=bytes+"',ftype='"; 
            sqlstr+=escapeSql(ftype)+"'";
            sqlstr+=" where fileno='"+fileno+"'";
            cmd=new SqlCommand(sqlstr,conn,Mytrans);
            cmd.CommandType=CommandType.Text;
            cmd.ExecuteNonQuery();
            
            
            // Marks this request complete, so toUpdate.aspx, which lists only requests in state
            // 同意, no longer shows it.
            cmd=new SqlCommand("update fileapp set state='完成' where id="+safeId(Request.QueryString["id"]),conn,Mytrans);
            cmd.ExecuteNonQuery();

            // Pending approval entries for this file are removed and rebuilt: 待审核文件 adds one for
            // the checker, 待批准文件 adds one for the approver, and any other state adds none.
            LDBcon.executeQry("delete from toApproveFile where fileno='"+fileno+"'",conn,Mytrans);
            if(theFState=="待审核文件")
            {
                common.addToApproveFile(fileno,theChecker,"待审",conn,Mytrans);
            }
            else if(theFState=="待批准文件")
            {
                common.addToApproveFile(fileno,theApprover,"待批",conn,Mytrans);
            }
            
            Label1.Text="提示：文件改版成功!";
            Label1.Visible=true;
            // IsCommit is set before Commit; if Commit throws, the catch returns and the notice
            // and log are skipped.
            IsCommit=true;
            Mytrans.Commit();
            if(chk_saveOld.Checked)//如果需要删除旧的版本（提交之后再删；同名的旧文件已被新文件覆盖，不删）
            {
                // Deletion runs only when the old path differs from the new /filename. Its errors
                // are swallowed, so a failed delete never undoes a committed update.
                if(theSaveWay=="ftp" && oldFtpPath.Trim()!=ftppath)
                {
                    try
                    {
                        string ftpfname=LDBcon.getTotalPath(theTreeid,"ftp")+oldFtpPath;
                        CryptoHelp.deleteFtpFile(ftpfname);                           
                    }
                    catch
                    {
                    }
                }
                else if(theSaveWay=="folder" && fpath.Trim()!=ftppath)
                {
                    try
                    {
                        System.IO.File.Delete(Server.MapPath(LDBcon.getTotalPath(theTreeid,"folder")+fpath));
                    }
                    catch{}
                }
            }
        }
        catch(Exception err)
        {
            // Any failure, including the invalid-name checks, rolls back the SQL work and shows
            // the exception message.
            if(Mytrans!=null) Mytrans.Rollback();
            Label1.Text=err.Message;
            Label1.Visible=true;
            return;
        }
        finally
        {
            conn.Close();
        }
        // Runs after the connection closes: it notifies the next handler, writes the log, then
        // refreshes the opener's left frame and sends the opener back to toUpdate.aspx.
        if(IsCommit)
        {
            sendMsgToChecker(theFState,fileno);
            string uname=commons.getUserInfo(loginid,"Uname");
            XJone.insertvtLog(uname,"更新文件: "+TextBox1.Text,"文件修改操作",System.DateTime.Now);
            Response.Write("<script>");
            Response.Write("window.opener.parent['homeLeft'].location='../myapp/appleft.aspx?a=0';");
            Response.Write("</script>");      
            Response.Write("<script>");
            Response.Write("opener.document.location='toUpdate.aspx';");
            Response.Write("</script>");            
        }
    }
    /// <summary>
    /// Sends a system message for the new state: 待审核文件 goes to the checker, 待批准文件 to the approver
    /// and 待发送文件 to the sender, each read from vtfile; other states send nothing. Errors are
    /// swallowed so the committed update still reports success.
    /// </summary>
    protected void sendMsgToChecker(string fs,string fno)
    {
        if(Session["loginid"]==null) return;
        string loginid=Session["loginid"].ToString();
        string MsgTo="";
        string ftitle=LDBcon.comClassRetStr("select fname from vtfile where fileno='"+fno+"'","fname");
        try
        {
        if(fs=="待审核文件")
        {
            MsgTo=LDBcon.comClassRetStr("select checker from vtfile where fileno='"+fno+"'","checker");
            email.sendSystemMsg(MsgTo,loginid,"文件改版审核通知","文件："+ftitle+"已经改版，请您尽快审核。",System.DateTime.Now,1);
        }
        else if(fs=="待批准文件")
        {
            MsgTo=LDBcon.comClassRetStr("select approver from vtfile where fileno='"+fno+"'","approver");
            email.sendSystemMsg(MsgTo,loginid,"文件改版批准通知","文件："+ftitle+"已经改版，请您尽快批准。",System.DateTime.Now,1);
        }
        else if(fs=="待发送文件")
        {
            MsgTo=LDBcon.comClassRetStr("select sender from vtfile where fileno='"+fno+"'","sender");
            email.sendSystemMsg(MsgTo,loginid,"文件改版发送通知","文件："+ftitle+"已经改版，请您尽快发送。",System.DateTime.Now,1);
        }
        }
        catch{}
    }
    protected void insertIntoOldVersion(string sqlstr,string saveWay)
    {
    }
    /// <summary>
    /// Returns the id as a long written in canonical form, or 0: " 12 " gives 12, 007 gives 7, and
    /// abc or null gives 0.
    /// </summary>
    protected static string safeId(string id)
    {
        long n;
        if(id!=null && long.TryParse(id.Trim(),out n))
            return n.ToString();
        return "0";
    }
    /// <summary>
    /// A trailing separator is added to the folder so a sibling folder with the same prefix fails:
    /// C:\site\files accepts C:\site\files\a.doc but rejects C:\site\files2\a.doc. GetFullPath
    /// resolves .. segments first, and case is ignored.
    /// </summary>
    private static bool isInFolder(string folder,string path)
    {
        string baseDir=Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(baseDir,StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, e.g. O'Neil becomes O''Neil; null
    /// becomes an empty string.
    /// </summary>
    protected static string escapeSql(string s)
    {
        if(s==null)
            return "";
        return s.Replace("'","''");
    }
}
