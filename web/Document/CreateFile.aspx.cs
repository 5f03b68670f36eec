/*
 * Lets the creator of a file whose approval was rejected edit its metadata, optionally replace its
 * stored content, and send it back for checking or approval. On the first request, Page_Load turns
 * the query-string id into a file number through toapproveFile. It then fills the form with
 * loadData and ticks the users listed in noRightFile. Button3_Click1 repeats the state and owner
 * check, then runs one serializable transaction: it replaces the toApproveFile row, updates vtfile
 * with a statement chosen by storage way (ftp, database or folder) and by which dates are filled,
 * and rewrites noRightFile. After the commit it removes the superseded stored file and notifies
 * the next handler. The other handlers keep the name list in txt_userlist in step with the
 * DataList1 ticks, and let a popup panel (menu3) build checker or approver login lists joined by
 * '>' or ';'.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

public partial class Document_CreateFile : System.Web.UI.Page
{


    /// <summary>
    /// Display names of the eight custom text columns of vtfile, read from user_adds by loadData.
    /// An empty name means the column is not configured, and its input controls are hidden.
    /// </summary>
    protected string nvarchar1 = "";
    protected string nvarchar2 = "";
    protected string nvarchar3 = "";
    protected string nvarchar4 = "";
    protected string nvarchar5 = "";
    protected string nvarchar6 = "";
    protected string nvarchar7 = "";
    protected string nvarchar8 = "";
    /// <summary>
    /// Display names of the two custom date columns, filled the same way as the nvarchar fields. An
    /// empty name hides the matching date panel.
    /// </summary>
    protected string date1 = "";
    protected string date2 = "";
  
    /// <summary>
    /// Runs on every request, but only the first request fills the form. Postbacks keep control
    /// values from view state, so the user's edits are not overwritten before Button3_Click1 reads
    /// them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a login in session, a script sends the opener window to the relogin page and
        // closes this popup. Page_Load still goes on, and loadData then returns early because it
        // repeats the same session check.
        if (Session["loginid"] == null)
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
        }

       

        // Filling only on the first request matters: reloading on a postback would reset every
        // edited field to its stored value.
        if (!IsPostBack)
        {
            string strfileno = "";
            // The id query-string value selects a toapproveFile row. Its fileno is the key for
            // every later vtfile and noRightFile query on this page. sqlSafe doubles any quotes in
            // the id before it goes into the literal.
            strfileno = LDBcon.comClassRetStr("select fileno from toapproveFile where id='" + sqlSafe(Request.QueryString["id"].ToString()) + "'", "fileno");
            // loadData also stores the file number in the hidden mytext field, which the submit
            // handler reads back for the storage way, tree id and new file name.
            this.loadData(strfileno);
            //绑定权限用户列表
            string strsqllist = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
            // DataList1 must be bound before getFileNorightList runs, because getFileNorightList
            // ticks boxes by scanning DataList1.Items. With the order swapped, nothing would be
            // ticked.
            getlist(strsqllist);
            //设置访问权限
            lbl_fileno.Text = strfileno;
            
            // The text box gets the names of users already barred from this file, and the matching
            // DataList1 boxes are ticked as a side effect.
            txt_userlist.Text = getFileNorightList(strfileno);
            
            // Sequential mode ('>' separator) is the default for the checker and approver picker.
            radiob1.Checked = true;
        }

        // Pressing Enter in any field submits through Button3, the resubmit button.
        this.Form.DefaultButton = "Button3";
    }
    /// <summary>
    /// Binds DataList1 to a SqlDataSource running the given select. Each bound item carries a
    /// CheckBox1 whose ToolTip the rest of the page treats as that user's login id.
    /// </summary>
    private void getlist(string sqlstr)
    {
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sqlstr;
        DataList1.DataSource = SqlDataSource1;
        DataList1.DataBind();
    }
    //获取文件访问权限列表
    protected string getFileNorightList(string fno)
    {       
               // The connection is opened inside the try, so a failed Open also ends in the empty
               // catch and returns an empty list.
               SqlConnection conn = LDBcon.getcon();
               SqlCommand cmd = null;
               SqlDataReader sdr = null;
               string initRightList = "";
               string strsql = "";
               strsql = "select forbidLoginid from noRightFile where fileno='" + fno + "'";
                try
                {
                    conn.Open();
                    cmd = new SqlCommand(strsql, conn);
                    sdr = cmd.ExecuteReader();
                    while (sdr.Read())
                    {
                        
                        // Each forbidden login is turned into a display name with a separate
                        // lookup. A login with no vtUser row adds an empty name, giving a bare ";"
                        // segment.
                        initRightList = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sdr["forbidLoginid"].ToString().Trim() + "'", "uname") + ";" + initRightList;
                        getListChecked(sdr["forbidLoginid"].ToString().Trim());
                    }
                    
                }
                catch
                {
                }
                finally
                {
                    // Closing the connection in finally also ends the open reader, which is never
                    // closed on its own.
                    conn.Close();
                }
                return initRightList;
        
    }



    /// <summary>
    /// 选择权限表
    /// </summary>
    protected void getListChecked(string logid)
    {
        // Ticks every DataList1 box whose ToolTip equals the given login id. It never unticks, so
        // repeated calls only add ticks. Any exception, such as an item without a CheckBox1,
        // silently stops the scan.
        CheckBox chk = null;
        try
        {
            for (int i = 0; i < DataList1.Items.Count; i++)
            {


                chk = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
                if (chk.ToolTip == logid)
                {
                    chk.Checked = true;
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// menu菜单选择处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
    {
        // The menu item's Value is both the MultiView index and the tab number. The selected tab
        // gets its "-selected" image and the other two the plain one. Text is cleared so that only
        // the images show. A value other than 0 to 2 switches the view but leaves the images as
        // they were.
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);

        if (Convert.ToInt32(e.Item.Value) == 0)
        {
            Menu1.Items[0].ImageUrl = @"../images/tab1-selected.gif";
            Menu1.Items[0].Text = "";
          
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
          

            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        else if(Convert.ToInt32(e.Item.Value) == 1)
        {
            Menu1.Items[1].ImageUrl = @"../images/tab2-selected.gif";
            Menu1.Items[1].Text = "";
           

            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
        

            Menu1.Items[2].ImageUrl = "../images/tab3.gif";
            Menu1.Items[2].Text = "";
        }
        else if (Convert.ToInt32(e.Item.Value) == 2)
        {
            Menu1.Items[2].ImageUrl = @"../images/tab3-selected.gif";
            Menu1.Items[2].Text = "";
         

            Menu1.Items[0].ImageUrl = "../images/tab1.gif";
            Menu1.Items[0].Text = "";
         
            Menu1.Items[1].ImageUrl = "../images/tab2.gif";
            Menu1.Items[1].Text = "";
        }
    }
  
    /// <summary>
    /// 提交文件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Button3_Click1(object sender, EventArgs e)
    {
        // An empty PostedFile.FileName means no file was picked. That is allowed only when
        // chk_nofile says the stored content is kept.
        if (File1.PostedFile.FileName == "" && !chk_nofile.Checked)
        {
            File1.Focus();
            lblState.Text = "请选择文件！";
            return;
        }


        string loginid = "";
        // The session can expire between loading the popup and submitting it. In that case the
        // opener is sent to relogin and nothing is written.
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            Response.Write("<script>");
            Response.Write("opener.document.location='../relogin.aspx';");
            Response.Write("window.close();");
            Response.Write("</script>");
            return;
        }
        string strfileno = "";
        // The file number is derived again from the query string, the same way as on load, so the
        // checks below apply to that record.
        strfileno = LDBcon.comClassRetStr("select fileno from toapproveFile where id='" + sqlSafe(Request.QueryString["id"].ToString()) + "'", "fileno");
        //与载入时相同：只有文件的创建者能重新提交审批未通过的文件
        if (Convert.ToString(LDBcon.retValue("select fileState from vtfile where fileno=@p0", "fileState", strfileno)).Trim() != "审批未通过" || Convert.ToString(LDBcon.retValue("select loginid from vtfile where fileno=@p0", "loginid", strfileno)).Trim() != loginid)
        {
            // Same rule as loadData: only a rejected file owned by the current login may be
            // resubmitted. Otherwise the handler stops before any connection is opened.
            lblState.Text = "文件状态错误或没有修改权限";
            return;
        }
        string fstate = "";





        //此处代码修改：将create file的事务隔离级别调高，防止编码同时产生自增变量的的时候冲突。
        SqlConnection conn = LDBcon.getcon();
        // Every statement below that is given conn and trans commits or rolls back together at the
        // end of the try.
        conn.Open();
        SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
        // Becomes true only once every write has succeeded. After the finally block it decides
        // whether notifications and the opener refresh happen.
        bool rsbool = false;
        try
        {
          
            string strsql = "";
            string ftppath = "";
            string treeid = "";
            string folderpath = "";
            string myloginid = "";
            string mypwd = "";
            string fnamee = "";
            string strwayy = "";
            string path1 = "";
            string oldfile = "";
            long bytess = 0;
      

            // Storage way and tree id are keyed by the hidden mytext value set in loadData.
            // saveWay is trimmed and lowercased so that, for example, "FTP " matches "ftp".
            strwayy = LDBcon.comClassRetStr("select saveWay from vtfile where fileno='" + sqlSafe(mytext.Value) + "'", "saveWay").Trim().ToLower();
            treeid = LDBcon.comClassRetStr("select treeid from vtfile where fileno='" + sqlSafe(mytext.Value) + "'", "treeid");


            // The visible text of the state dropdown is compared with the fixed strings below, so
            // the dropdown texts must match them exactly.
            fstate = dpdfilestate.SelectedItem.Text;
            // Every pending-approval row for the file is removed first, so at most one new row
            // exists after the branch below.
            strsql = "delete from toApproveFile where fileno='" + strfileno + "'";
            LDBcon.executeQry(strsql, conn, trans);
            if (fstate == "待审核文件")
            {
                // "待审核文件" (awaiting check) queues the file for the checker login list as "待审".
                // "待批准文件" (awaiting approval) queues it for the approver as "待批". Any other state
                // queues nothing.
                common.addToApproveFile(strfileno, txt_checker.Text.Trim(), "待审", conn, trans);
            }
            else if (fstate == "待批准文件")
            {
                common.addToApproveFile(strfileno, txt_approver.Text.Trim(), "待批", conn, trans);
            }
            //新加nvarchar显示

            string na1 = "";
            string na2 = "";
            string na3 = "";
            string na4 = "";
            string na5 = "";
            string na6 = "";
            string na7 = "";
            string na8 = "";

            string dd1 = "";
            string dd2 = "";

            // For each custom column, the text box wins over the dropdown. loadData hides one of
            // the two and leaves the other empty, so normally only the visible control carries a
            // value. Example: text empty, dropdown "X" gives na1 = "X". Both empty gives "", which
            // clears the stored column.
            if (txt_nvarchar11.Text.Trim() != "")
            {
                na1 = sqlSafe(txt_nvarchar11.Text.Trim());
            }
            else if (dpd_11.Text.Trim() != "")
            {
                na1 = sqlSafe(dpd_11.Text.Trim());
            }


            if (txt_nvarchar22.Text.Trim() != "")
            {
                na2 = sqlSafe(txt_nvarchar22.Text.Trim());
            }
            else if (dpd_22.Text.Trim() != "")
            {
                na2 = sqlSafe(dpd_22.Text.Trim());
            }

            if (txt_nvarchar33.Text.Trim() != "")
            {
                na3 = sqlSafe(txt_nvarchar33.Text.Trim());
            }
            else if (dpd_33.Text.Trim() != "")
            {
                na3 = sqlSafe(dpd_33.Text.Trim());
            }

            if (txt_nvarchar44.Text.Trim() != "")
            {
                na4 = sqlSafe(txt_nvarchar44.Text.Trim());
            }
            else if (dpd_44.Text.Trim() != "")
            {
                na4 = sqlSafe(dpd_44.Text.Trim());
            }

            if (txt_nvarchar55.Text.Trim() != "")
            {
                na5 = sqlSafe(txt_nvarchar55.Text.Trim());
            }
            else if (dpd_55.Text.Trim() != "")
            {
                na5 = sqlSafe(dpd_55.Text.Trim());
            }

            if (txt_nvarchar66.Text.Trim() != "")
            {
                na6 = sqlSafe(txt_nvarchar66.Text.Trim());
            }
            else if (dpd_66.Text.Trim() != "")
            {
                na6 = sqlSafe(dpd_66.Text.Trim());
            }


            if (txt_nvarchar77.Text.Trim() != "")
            {
                na7 = sqlSafe(txt_nvarchar77.Text.Trim());
            }
            else if (dpd_77.Text.Trim() != "")
            {
                na7 = sqlSafe(dpd_77.Text.Trim());
            }

            if (txt_nvarchar88.Text.Trim() != "")
            {
                na8 = sqlSafe(txt_nvarchar88.Text.Trim());
            }
            else if (dpd_88.Text.Trim() != "")
            {
                na8 = sqlSafe(dpd_88.Text.Trim());
            }

            // Dates are copied only when filled. The four update variants below then leave an
            // empty date's column untouched instead of writing an empty string into it.
            if (txtD1.Value.Trim() != "")
            {
                dd1 = sqlSafe(txtD1.Value.Trim());
            }
            if (txtD2.Value.Trim() != "")
            {
                dd2 = sqlSafe(txtD2.Value.Trim());
            }

            //********************************判断文件大小*************
            bytess = (long)Convert.ToDouble(LDBcon.comClassRetStr("select bytes from vtfile where fileno='" + strfileno + "'", "bytes"));
            // bytess starts as the stored byte count read just above (string to double to long,
            // "2048" becomes 2048), so a resubmission without a new file keeps the old size. Each
            // branch below replaces it only when a file is uploaded.
            if (strwayy == "ftp")
            {
                // Physical FTP folder of the file's tree node. Stored paths are relative to it.
                folderpath = LDBcon.getTotalPath(treeid, "ftp");
                // Without a new upload, the stored ftpPath is written back unchanged.
                string ftppath2 = LDBcon.comClassRetStr("select ftpPath from vtfile where fileno='" + strfileno + "'", "ftpPath");
                path1 = sqlSafe(ftppath2);
                if (!chk_nofile.Checked)
                {
                    // The default FTP credentials are kept in local variables because the old-file
                    // delete after the commit needs them again.
                    myloginid = LDBcon.comClassRetStr("select ftplogin from ftplogin where ftpdefault=1", "ftplogin");
                    mypwd = LDBcon.comClassRetStr("select ftppwd from ftplogin where ftpdefault=1", "ftppwd");
                    // The old file's full path is kept so that it can be removed after the commit.
                    // It is also compared with ftppath there, to spot a same-name overwrite.
                    oldfile = folderpath + ftppath2;//提交之后再删除旧文件
                    // The new stored name is built by common.conFFname from the file number, the
                    // version box and the uploaded name. Path.GetFileName drops any client-side
                    // folder that some browsers send with the name.
                    fnamee = common.conFFname(mytext.Value, TextBox12.Text.Trim(), Path.GetFileName(File1.PostedFile.FileName));
                    // The full remote path is used for the upload, but only "/" plus the name is
                    // stored. For example, name "a.doc" stores "/a.doc" under the tree's folder.
                    ftppath = folderpath + "/" + fnamee;
                    path1 = sqlSafe("/" + fnamee);
                    Stream stream1 = File1.PostedFile.InputStream;
                    // The size written to vtfile is the uploaded stream's length, not the old
                    // stored count.
                    bytess = stream1.Length;
                    CryptoHelp.uploadfile(ftppath, stream1);
                    if (stream1 != null)
                    {
                        stream1.Close();
                        stream1 = null;
                    }
                }
                // The four variants differ only in which date columns they set, and the
                // placeholder numbers shift with them. With only date1 filled, the second variant
                // applies, date1 is {21} and the fileno is {22}.
                if (txtD1.Value.Trim() != "" && txtD2.Value.Trim() != "")
                {
                    // Placeholder {9} is path1, already passed through sqlSafe. {12} is the byte
                    // count. The last placeholder is always the file number in the where clause.
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',date2='{22}' where fileno='{23}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess,na1,na2,na3,na4,na5,na6,na7,na8,dd1,dd2, strfileno);
                   

                }
                else if (txtD1.Value.Trim() != "" && txtD2.Value.Trim() == "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}' where fileno='{22}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd1, strfileno);

                }
                else if (txtD2.Value.Trim() != "" && txtD1.Value.Trim() == "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date2='{21}' where fileno='{22}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd2, strfileno);


                }
                else
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',ftppath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}' where fileno='{21}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, strfileno);

                }
                // A single update covers all FTP cases. The chosen statement is executed inside
                // the transaction.
                LDBcon.executeQry(strsql, conn, trans);
            }
            else if (strwayy == "database")
            {
                // The input stream is taken even without a new file, so that it can be closed
                // below. Its length replaces the stored size only when a file is uploaded.
                Stream stream1 = File1.PostedFile.InputStream;
                if (!chk_nofile.Checked)
                {
                    bytess = stream1.Length;
                }
                // Same date-driven choice as in the FTP branch, but fpath is written as an empty
                // string because the content lives in the row itself.
                if (txtD1.Value.Trim() != "" && txtD2.Value.Trim() != "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',date2='{22}' where fileno='{23}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), "", sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd1, dd2, strfileno);
                }
                else if (txtD1.Value.Trim() != "" && txtD2.Value.Trim() == "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}' where fileno='{22}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), "", sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd1, strfileno);
                }
                else if (txtD2.Value.Trim() != "" && txtD1.Value.Trim() == "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date2='{21}' where fileno='{22}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), "", sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd2, strfileno);

                }
                else
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}' where fileno='{21}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), "", sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, strfileno);

                }
                if (!chk_nofile.Checked)
                {
                    // With a new file, the built statement is rewritten to also set fcontents from
                    // the @content parameter, which holds the stream's bytes. This depends on
                    // every variant starting exactly with "update vtfile set ".
                    Fileupload.insertFileToSqlBl(strsql.Replace("update vtfile set ", "update vtfile set fcontents=@content,"), "@content", CryptoHelp.getStreamBytes(stream1),conn,trans);
                }
                else
                {
                    // Without a new file, the plain update runs and fcontents keeps its current
                    // value.
                    LDBcon.executeQry(strsql, conn, trans);
                }
                if (stream1 != null)
                {
                    stream1.Close();
                    stream1 = null;
                }
            }
            else if (strwayy == "folder")
            {
                // Without a new upload, the stored fPath is written back unchanged.
                string path2 = LDBcon.comClassRetStr("select fPath from vtfile where fileno='" + strfileno + "'", "fPath");
                path1 = sqlSafe(path2);
                folderpath = LDBcon.getTotalPath(treeid, "folder");
                if (!chk_nofile.Checked)
                {
                    // The old file's physical path is the tree folder, minus the tail that
                    // sysftp.cutftpTail trims, plus the stored relative path, mapped on the
                    // server. It is compared after the commit with the new file's mapped path.
                    oldfile = Server.MapPath(sysftp.cutftpTail(folderpath) + path2);//提交之后再删除旧文件
                    fnamee = common.conFFname(mytext.Value, TextBox12.Text.Trim(), Path.GetFileName(File1.PostedFile.FileName));
                    // sysftp.addftpTail prepares the folder for appending the new name. The file
                    // is then saved under the site at the mapped path.
                    folderpath = sysftp.addftpTail(folderpath) + fnamee;
                    File1.PostedFile.SaveAs(Server.MapPath(folderpath));
                    bytess = File1.PostedFile.InputStream.Length;
                    // As in the FTP branch, only "/" plus the new name is stored.
                    path1 = sqlSafe("/" + fnamee);
                }
                // The folder branch uses the same four date-driven update variants as the other
                // two ways.
                if (txtD1.Value.Trim() != "" && txtD2.Value.Trim() != "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}',date2='{22}' where fileno='{23}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd1, dd2, strfileno);


                }
                else if (txtD1.Value.Trim() != "" && txtD2.Value.Trim() == "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date1='{21}' where fileno='{22}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd1, strfileno);

                }
                else if (txtD2.Value.Trim() != "" && txtD1.Value.Trim() == "")
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}',date2='{21}' where fileno='{22}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, dd2, strfileno);

                }
                else
                {
                    strsql = "update vtfile set keywords='{0}',filestate='{1}',sector='{2}',people='{3}',sender='{4}', approver='{5}',delApprover='{6}',updateapprover='{7}',lendApprover='{8}',fpath='{9}',checker='{10}',version='{11}',bytes='{12}',nvarchar1='{13}',nvarchar2='{14}',nvarchar3='{15}',nvarchar4='{16}',nvarchar5='{17}',nvarchar6='{18}',nvarchar7='{19}',nvarchar8='{20}' where fileno='{21}'";
                    strsql = string.Format(strsql, sqlSafe(txtkeyword.Text.Trim()), sqlSafe(fstate), sqlSafe(DropDownList1.SelectedItem.Text), sqlSafe(dpdpeople.SelectedValue), sqlSafe(dpdsend.SelectedValue), sqlSafe(txt_approver.Text.Trim()), sqlSafe(dpdDel.SelectedValue), sqlSafe(dpdupdate.SelectedValue), sqlSafe(dpdlend.SelectedValue), path1, sqlSafe(txt_checker.Text.Trim()), sqlSafe(TextBox12.Text.Trim()), bytess, na1, na2, na3, na4, na5, na6, na7, na8, strfileno);

                }
                // A saveWay other than ftp, database or folder matches no branch, so vtfile is not
                // updated although the rest of the transaction still runs.
                LDBcon.executeQry(strsql, conn, trans);
            }


            // The barred-user table is rebuilt from the DataList1 ticks. txt_userlist only decides
            // whether any rows are inserted: when it is empty, all rows for the file are deleted
            // and none are added.
            if (txt_userlist.Text.Trim() != "")
            {
                CheckBox tmpchk = null;
                strsql = "delete from noRightFile where fileno='" + strfileno + "'";
                LDBcon.executeQry(strsql, conn, trans);
                for (int i = 0; i < DataList1.Items.Count; i++)
                {
                    tmpchk = (CheckBox)DataList1.Items[i].FindControl("CheckBox1");
                    if (tmpchk.Checked)
                    {
                        // One row per ticked user, recording the current login as adder.
                        // DateTime.Now is turned into text with the server's culture settings
                        // inside the literal.
                        strsql = "insert into noRightFile (fileno, forbidLoginid, adder, cdate) values ('" + strfileno + "','" + tmpchk.ToolTip + "','" + loginid + "','" + System.DateTime.Now + "')";
                        LDBcon.executeQry(strsql, conn, trans);
                    }
                }
            }
            else
            {
                strsql = "delete from noRightFile where fileno='" + strfileno + "'";
                LDBcon.executeQry(strsql, conn, trans);
            }

            
            // The success text is set before Commit. If Commit throws, the catch below replaces it
            // with the failure text.
            lblState.Text = "文件重新提交成功！";
            rsbool = true;
            // Old stored files are removed only after the commit, so a rollback never loses the
            // previous content.
            trans.Commit();
            //同名的旧文件已被新文件覆盖，不删
            if (strwayy == "ftp" && oldfile != "" && oldfile != ftppath)
            {
                // The FTP delete uses the default credentials read before the upload.
                sysftp.FtpManager(oldfile, myloginid, mypwd, "DeleteFile", null, "");
            }
            else if (strwayy == "folder" && oldfile != "" && oldfile != Server.MapPath(folderpath))
            {
                try
                {
                    // The local delete is caught here so that the outer catch, which calls
                    // Rollback, is not reached for a transaction that is already committed.
                    System.IO.File.Delete(oldfile);
                }
                catch { }
            }
        }
        catch
        {
            // Any failure in the try, including upload errors, rolls back every SQL change. The
            // return skips the notifications.
            trans.Rollback();
            lblState.Text = "文件重新提交失败！";
            rsbool = false;
            return ;
        }
        finally
        {
            // The connection is closed on success, on failure and after the early return in the
            // catch.
            conn.Close();
        }
        if (rsbool)
        {
            // Notifications go out only after a successful commit, using the state chosen on the
            // form.
            this.sendMsgToChecker(loginid, fstate);

            Response.Write("<script>");
            // The opener's parent frame "homeLeft" is reloaded so its counts refresh, and the
            // opener itself is sent to the list of rejected files.
            Response.Write("window.opener.parent['homeLeft'].location='../myapp/appleft.aspx?a=0';");
            Response.Write("</script>");

            Response.Write("<script>");
            Response.Write("opener.document.location='../myWorks/notApproved.aspx';");
            Response.Write("</script>");
        }
    }

    /// <summary>
    /// 送消息到审核人
    /// </summary>
    /// <param name="logid"></param>
    protected void sendMsgToChecker(string logid, string fstate)
    {

        
        // Routes the notification by state. Awaiting check goes to the checker list, awaiting
        // approval goes to the approver list, and "待发送文件" (awaiting send) goes to the sender
        // picked in dpdsend. Other states send nothing.
        if (fstate == "待审核文件")
        {
       

            this.sendMsg(logid, txt_checker.Text.Trim(), "待审核文件");
  
        }
        else if (fstate == "待批准文件")
        {
       
            this.sendMsg(logid, txt_approver.Text.Trim(), "待批准文件");
       
        }
        else if (fstate == "待发送文件")
        {
            // A system message is always sent. A mail is also sent when chk_email is ticked, with
            // mail settings taken from the XML config file.
            email.sendSystemMsg(dpdsend.SelectedValue.Trim(), logid, "文件发送通知", "文件：" + mytext.Value + "已经创建成功，请您尽快发送。", DateTime.Now, 1);
            if (chk_email.Checked)
            {
                email.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快发送。", dpdsend.SelectedValue.Trim(), "文件发送通知", Server.MapPath(LDBcon.xmlPath));
            }
        }
    }

    /// <summary>
    /// 载入显示
    /// </summary>
    /// <param name="fileno"></param>
    protected void loadData(string fileno)
    {
        // The hidden field is filled before any check, so it holds the file number even when the
        // form is then refused.
        mytext.Value = fileno;

        bool isDropdown = false;
        string sql = "select * from vtfile where fileno='" + fileno + "'";

        string mystate = "";
        string myloginid = "";


        // This repeats Page_Load's session check, because Page_Load does not stop after writing
        // its relogin script.
        if (Session["loginid"] == null)
        {
            return;
        }

        string logid = Session["loginid"].ToString();
        // The default state from the config file is later preselected in the state dropdown,
        // whatever the file's stored state.
        string autoState = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "defaultFileState").Trim();//获取配置
        SqlConnection conn = LDBcon.getcon();
        conn.Open();
        try
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            SqlDataReader sdr = cmd.ExecuteReader();

            // One pass per vtfile row with this file number, each pass filling the same controls.
            while (sdr.Read())
            {

                //*******文件状态
                mystate = sdr["fileState"].ToString().Trim();
                myloginid = sdr["loginid"].ToString().Trim();
                // Only a rejected file ("审批未通过") whose owner is the session login may be edited.
                // Otherwise the return leaves the form empty, and the finally block still closes
                // the connection.
                if (mystate != "审批未通过" || myloginid != logid)
                {
                    lblState.Text = "文件状态错误或没有修改权限";
                    return;
                }
            

                // The name box shows the stored name and extension joined by a dot, for example
                // "report" and "doc" give "report.doc".
                Text1.Value = sdr["fname"].ToString().Trim() + "." + sdr["ftype"].ToString().Trim();
                // The storage radios only show the stored way. The submit handler reads saveWay
                // from the database again.
                if (sdr["saveWay"].ToString().Trim().ToLower() == "database")
                {
                    Radio1.Checked = true;
                }
                else if (sdr["saveWay"].ToString().Trim().ToLower() == "ftp")
                {
                    Radio2.Checked = true;
                }
                else if (sdr["saveWay"].ToString().Trim().ToLower() == "folder")
                {
                    Radio3.Checked = true;
                }

               

                // The department dropdown is bound from the dataDetails rows named "部门"
                // (department), and the stored sector is passed to the bind helper.
                LDBconTow.dropdownlistBind2(DropDownList1, "namevalue", sdr["sector"].ToString().Trim(), "select distinct nameValue from dataDetails where dataname='部门' ", 1);
                LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", sdr["people"].ToString().Trim(), "select  uname,loginid from vtuser");
                TextBox12.Text = sdr["version"].ToString().Trim();
                
                txt_checker.Text = sdr["checker"].ToString().Trim();
                txt_approver.Text = sdr["approver"].ToString().Trim();

                // The checker and approver fields hold login lists, and common.loginToName gives
                // the display names shown beside them.
                txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim());
                txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim());
                //是否权限锁定
                if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInChecker").ToLower() == "true")
                {
                    // When the config flag LockInChecker is true, the picker button is disabled,
                    // so the stored checker cannot be changed here. LockInEApeople does the same
                    // for the approver.
                    btn_checker.Enabled = false;
                }
                if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInEApeople").ToLower() == "true")
                {
                    btn_approver.Enabled = false;
                }

                // Each approver-type dropdown lists only users with approverYes=1 and is given the
                // stored login of its role.
                string selectedId = sdr["sender"].ToString().Trim();
           
                LDBconTow.dropdownlistBind(dpdsend, "uname", "loginid", selectedId, "select  uname,loginid from vtuser where approverYes=1");
                selectedId = sdr["updateapprover"].ToString().Trim();
                LDBconTow.dropdownlistBind(dpdupdate, "uname", "loginid", selectedId, "select  uname,loginid from vtuser where approverYes=1");
                //又否权限锁定检测
                if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInUpdateEApeople").ToLower() == "true")
                {
                    // Config flags can freeze the update, lend and delete approver choices in the
                    // same way.
                    dpdupdate.Enabled = false;
                }

                selectedId = sdr["lendapprover"].ToString().Trim();
                LDBconTow.dropdownlistBind(dpdlend, "uname", "loginid", selectedId, "select uname,loginid from vtuser where approverYes=1");
                if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInLendEApeople").ToLower() == "true")
                {
                    dpdlend.Enabled = false;
                }

                selectedId = sdr["delapprover"].ToString().Trim();
                LDBconTow.dropdownlistBind(dpdDel, "uname", "loginid", selectedId, "select uname,loginid from vtuser where approverYes=1");
                if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "LockInDelEApeople").ToLower() == "true")
                {
                    dpdDel.Enabled = false;
                }

                //文件接受者部分自动选中处理

                selectedId = sdr["loginid"].ToString().Trim();
                // The receiver dropdown gets the owner's login. The next lines preset the state
                // dropdown to the configured default and refill the keyword box with the file
                // name, replacing the stored keywords.
                LDBconTow.dropdownlistBind(DropDownList2, "uname", "loginid", selectedId, "select uname,loginid from vtuser where approverYes=1");

              
                //文件状态

                dpdfilestate.Text = autoState;

                //文件资料树
                txtTreeName.Text = sdr["treeName"].ToString().Trim();

                //文件关键词
                txtkeyword.Text = Text1.Value;


                /////自定义属性（NVARCHAR 与DATE）处理////////////

                nvarchar1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar1'", "show_name");
                // Each custom column's display name comes from user_adds. An empty result means
                // the column is not used, and its controls are hidden below.
                nvarchar2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar2'", "show_name");
                nvarchar3 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar3'", "show_name");
                nvarchar4 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar4'", "show_name");
                nvarchar5 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar5'", "show_name");
                nvarchar6 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar6'", "show_name");
                nvarchar7 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar7'", "show_name");
                nvarchar8 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='nvarchar8'", "show_name");

                date1 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date1'", "show_name");
                date2 = LDBcon.comClassRetStr("select show_name from user_adds where vtfile_name='date2'", "show_name");

                string tmpstr = "";

                string tmpnamevalue = "";



                //*****************NVARCHAR1
                if (nvarchar1 == "")
                {
                    // An unconfigured column hides both inputs. The submit handler then reads
                    // empty text from both and writes "" to the column.
                    dpd_11.Visible = false;
                    txt_nvarchar11.Visible = false;

                }
                else
                {
                    lbl11_showname.Text = nvarchar1;
                    lbl11_showname.Visible = true;
                    // drop_yes=1 in user_adds makes the column a dropdown whose options come from
                    // the data dictionary linked through datadic_name, ordered by orderid.
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar1' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar11.Visible = false;
                        dpd_11.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar1' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar1"].ToString().Trim();
                        // An empty first item is added before binding, so the user can choose no
                        // value. The stored value is given to the bind helper.
                        dpd_11.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_11, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_11.Visible = false;
                        // A free-text column shows its stored value in the text box, and the
                        // hidden dropdown stays empty.
                        txt_nvarchar11.Text = sdr["nvarchar1"].ToString().Trim();
                    }
                }



                //*****************NVARCHAR2
                if (nvarchar2 == "")
                {
                    // Same handling as nvarchar1, for the second custom column.
                    dpd_22.Visible = false;
                    txt_nvarchar22.Visible = false;

                }
                else
                {
                    lbl22_showname.Text = nvarchar2;
                    lbl22_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar2' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar22.Visible = false;
                        dpd_22.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar2' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar2"].ToString().Trim();
                        dpd_22.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_22, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_22.Visible = false;
                        txt_nvarchar22.Text = sdr["nvarchar2"].ToString().Trim();
                    }
                }



                //*****************NVARCHAR3
                if (nvarchar3 == "")
                {
                    // Same handling as nvarchar1, for the third custom column.
                    dpd_33.Visible = false;
                    txt_nvarchar33.Visible = false;

                }
                else
                {
                    lbl33_showname.Text = nvarchar3;
                    lbl33_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar3' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar33.Visible = false;
                        dpd_33.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar3' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar3"].ToString().Trim();
                        dpd_33.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_33, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_33.Visible = false;
                        txt_nvarchar33.Text = sdr["nvarchar3"].ToString().Trim();
                    }
                }


                //*****************NVARCHAR4
                if (nvarchar4 == "")
                {
                    // Same handling as nvarchar1, for the fourth custom column.
                    dpd_44.Visible = false;
                    txt_nvarchar44.Visible = false;

                }
                else
                {
                    lbl44_showname.Text = nvarchar4;
                    lbl44_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar4' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar44.Visible = false;
                        dpd_44.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar4' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar4"].ToString().Trim();
                        dpd_44.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_44, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_44.Visible = false;
                        txt_nvarchar44.Text = sdr["nvarchar4"].ToString().Trim();
                    }
                }



                //*****************NVARCHAR5
                if (nvarchar5 == "")
                {
                    // Same handling as nvarchar1, for the fifth custom column.
                    dpd_55.Visible = false;
                    txt_nvarchar55.Visible = false;

                }
                else
                {
                    lbl55_showname.Text = nvarchar5;
                    lbl55_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar5' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar55.Visible = false;
                        dpd_55.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar5' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar5"].ToString().Trim();
                        dpd_55.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_55, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_55.Visible = false;
                        txt_nvarchar55.Text = sdr["nvarchar5"].ToString().Trim();
                    }
                }



                //*****************NVARCHAR6
                if (nvarchar6 == "")
                {
                    // Same handling as nvarchar1, for the sixth custom column.
                    dpd_66.Visible = false;
                    txt_nvarchar66.Visible = false;

                }
                else
                {
                    lbl66_showname.Text = nvarchar6;
                    lbl66_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar6' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar66.Visible = false;
                        dpd_66.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar6' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar6"].ToString().Trim();
                        dpd_66.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_66, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_66.Visible = false;
                        txt_nvarchar66.Text = sdr["nvarchar6"].ToString().Trim();
                    }
                }



                //*****************NVARCHAR7
                if (nvarchar7 == "")
                {
                    // Same handling as nvarchar1, for the seventh custom column.
                    dpd_77.Visible = false;
                    txt_nvarchar77.Visible = false;

                }
                else
                {
                    lbl77_showname.Text = nvarchar7;
                    lbl77_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar7' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar77.Visible = false;
                        dpd_77.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar7' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar7"].ToString().Trim();
                        dpd_77.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_77, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_77.Visible = false;
                        txt_nvarchar77.Text = sdr["nvarchar7"].ToString().Trim();
                    }
                }



                //*****************NVARCHAR8
                if (nvarchar8 == "")
                {
                    // Same handling as nvarchar1, for the eighth custom column.
                    dpd_88.Visible = false;
                    txt_nvarchar88.Visible = false;

                }
                else
                {
                    lbl88_showname.Text = nvarchar8;
                    lbl88_showname.Visible = true;
                    isDropdown = LDBcon.checkexit("select id from user_adds where vtfile_name='nvarchar8' and drop_yes=1");
                    if (isDropdown)
                    {
                        txt_nvarchar88.Visible = false;
                        dpd_88.Visible = true;
                        tmpstr = "select datadetails.nameValue, datadetails.orderid  from user_adds,datadetails where user_adds.vtfile_name='nvarchar8' and user_adds.datadic_name=datadetails.dataname order by datadetails.orderid";
                        tmpnamevalue = sdr["nvarchar8"].ToString().Trim();
                        dpd_88.Items.Add("");
                        LDBconTow.dropdownlistBind(dpd_88, "namevalue", "namevalue", tmpnamevalue, tmpstr);

                    }
                    else
                    {
                        dpd_88.Visible = false;
                        txt_nvarchar88.Text = sdr["nvarchar8"].ToString().Trim();
                    }
                }



                //***************DATE1
                if (date1 == "")
                {
                    // An unconfigured date column hides its whole panel.
                    date_11.Visible = false;

                }
                else
                {
                    lbldate1_showname.Visible = true;
                    lbldate1_showname.Text = date1;

                    if (sdr["date1"].ToString().Trim() != "")
                    {
                        // A stored date is shown as yyyy-MM-dd, for example 2 March gives
                        // "…-03-02". An empty stored value leaves the box blank, so the submit
                        // handler skips that column.
                        this.txtD1.Value = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime((sdr["date1"])));
                    }
                }


                //***************DATE2
                if (date2 == "")
                {
                    date_22.Visible = false;

                }
                else
                {
                    lbldate2_showname.Visible = true;
                    lbldate2_showname.Text = date2;
                    if (sdr["date2"].ToString().Trim() != "")
                    {
                        this.txtD2.Value = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime((sdr["date2"])));
                    }
                }



            }
            // Reached only when every row passed the owner and state check. An error anywhere in
            // the loop is swallowed and leaves the form partly filled.
            sdr.Close();
             
        }catch
        {

        }
        finally
        {
            conn.Close();
        }
    }
    protected void Button4_Click(object sender, EventArgs e)
    {
        // Closes the popup through a client-side script without saving anything.
        Response.Write("<script language:javascript>javascript:window.close();</script>");
    }
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        // Keeps the name list in txt_userlist in step with the DataList1 tick that caused the
        // postback, using the box's ToolTip as the login id.
        CheckBox mychk = (CheckBox)sender;
        string olduserlist = txt_userlist.Text.Trim();



        if (mychk.Checked)
        {
            olduserlist = checkContains(olduserlist, mychk.ToolTip.Trim(), ';');
        }
        else if (!mychk.Checked)
        {
            olduserlist = removeOneLoginid(olduserlist, mychk.ToolTip.Trim(), ';');
        }
        txt_userlist.Text = olduserlist;

    }

    /// <summary>
    /// 判断某一个字符串是否在多个字符串里
    /// </summary>
    /// <param name="mother"></param>
    /// <param name="sun"></param>
    /// <param name="tag"></param>
    /// <returns></returns>
    protected string checkContains(string mother, string sun, char tag)
    {
        // Adds the name of login sun to the separated name list mother unless that login is
        // already in it. Each listed name is turned back into a login id with a vtUser lookup.
        // With list "A;B" and sun naming C, the result is "C;A;B". An empty list returns just the
        // name, with no separator.
        string[] myarr = mother.Split(tag);
        string tmploginid = "";

        if (mother.Trim() == "")
        {
            return  LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sun + "'", "uname");
        }

        foreach (string tmpname in myarr)
        {
            tmploginid = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlSafe(tmpname.Trim()) + "'", "loginid");
            if (sun == tmploginid)
            {
                return mother;
            }
        }
        return  LDBcon.comClassRetStr("select uname from vtUser where loginid='" + sun + "'", "uname") + ";" + mother;
    }
    protected string removeOneLoginid(string mother, string sun, char tag)
    {
        // Rebuilds the list without the entries whose name maps to login sun, dropping empty
        // segments. Because survivors are prepended, the order reverses and a trailing separator
        // appears. Removing A from "C;A;B" gives "B;C;".
        string[] myarr = mother.Split(tag);
        string userlist = "";
        string loginid = "";



        foreach (string tmpname in myarr)
        {
            if (tmpname.Trim() == "")
            {
                continue;
            }
            loginid = LDBcon.comClassRetStr("select loginid from vtUser where uname='" + sqlSafe(tmpname.Trim()) + "'", "loginid");



            if (loginid != sun)
            {
                userlist = tmpname + ";" + userlist;
            }
        }
        return userlist;

    }

    protected void sendMsg(string logid, string loginList, string fstate)
    {
        // Sends the new-file notice to a login list. ';' joins parallel receivers, who are all
        // notified. '>' joins a sequence, where only the first is notified. With neither
        // separator, the whole string is one receiver.
        string[] myarr = new string[20];
        char tag = '$';
        if (loginList.Contains(";"))
        {
            tag = ';';
        }
        else if (loginList.Contains(">"))
        {
            tag = '>';
        }
        string titlestring = "";
        string reason = "";
        // The title and reason text depend on the state. Any other state leaves both empty.
        if (fstate == "待审核文件")
        {
            titlestring = "文件审核通知";
            reason = "审核";
        }
        else if (fstate == "待批准文件")
        {
            titlestring = "文件批准通知";
            reason = "批准";
        }
        if (tag == ';')
        {
            // Every non-empty receiver in a ';' list gets a system message, plus an email when
            // chk_email is ticked.
            myarr = loginList.Split(tag);
            foreach (string receiver in myarr)
            {
                if (receiver.Trim() != "")
                {
                    email.sendSystemMsg(receiver.Trim(), logid, titlestring, "文件：" + mytext.Value + "已经创建成功，请您尽快" + reason + "。", DateTime.Now, 1);

                    if (chk_email.Checked)
                    {
                        email.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + reason + "。", receiver.Trim(), titlestring, Server.MapPath(LDBcon.xmlPath));
                    }
                }
            }
        }
        else if (tag == '>')
        {
            // For a '>' chain, the break after the first non-empty receiver means "u1>u2>u3"
            // notifies only u1.
            myarr = loginList.Split(tag);
            foreach (string receiver in myarr)
            {
                if (receiver.Trim() != "")
                {
                    if (receiver.Trim() != "")
                    {
                        email.sendSystemMsg(receiver.Trim(), logid, titlestring, "文件：" + mytext.Value + "已经创建成功，请您尽快" + reason + "。", DateTime.Now, 1);

                        if (chk_email.Checked)
                        {
                            email.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + reason + "。", receiver.Trim(), titlestring, Server.MapPath(LDBcon.xmlPath));

                        }
                    }
                    break;
                }
            }
        }
        else
        {
            // A single receiver is notified only when the trimmed list is not empty.
            if (loginList.Trim() != "")
            {
                email.sendSystemMsg(loginList.Trim(), logid, titlestring, "文件：" + mytext.Value + "已经创建成功，请您尽快" + reason + "。", DateTime.Now, 1);

                if (chk_email.Checked)
                {
                    email.dealEmail("文件：" + mytext.Value + "已经创建成功，请您尽快" + reason + "。", loginList.Trim(), titlestring, Server.MapPath(LDBcon.xmlPath));
                }

            }
        }
    }
    /// <summary>
    /// Opens the picker panel for the checker role. lbl_checker's text, "审核人" (checker), tells
    /// btn_set_Click which field receives the result.
    /// </summary>
    protected void btn_checker_Click(object sender, EventArgs e)
    {
        string sqlstr;
        sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        this.getlist2(sqlstr);
        lbl_checker.Text = "审核人";
        menu3.Visible = true;
    }
    /// <summary>
    /// Same picker, labelled "批准人" (approver), so btn_set_Click writes the result to the approver
    /// field.
    /// </summary>
    protected void btn_approver_Click(object sender, EventArgs e)
    {
        string sqlstr;
        sqlstr = "select  loginid, uname,dept from vtUser where state=1 order by dept ";
        this.getlist2(sqlstr);
        lbl_checker.Text = "批准人";
        menu3.Visible = true;
    }

    /// <summary>
    /// Binds the picker list DataList2 in the same way getlist binds DataList1.
    /// </summary>
    private void getlist2(string sqlstr)
    {
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource2.SelectCommand = sqlstr;
        DataList2.DataSource = SqlDataSource2;
        DataList2.DataBind();
    }

    /// <summary>
    /// Cancels the picker: the working boxes are cleared and the panel hidden, while the DataList2
    /// ticks stay as they are.
    /// </summary>
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        txb_selectedUsers.Text = "";
        txb_checker.Text ="";
        menu3.Visible = false;
    }

    /// <summary>
    /// Switches the picker to sequential mode and turns every ';' in the working lists into '&gt;'.
    /// Only lists that already have content are converted.
    /// </summary>
    protected void radiob1_CheckedChanged(object sender, EventArgs e)
    {
        radiob2.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace(';', '>');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace(';', '>');
        }
    }
    /// <summary>
    /// Switches the picker to parallel mode and turns every '&gt;' in the working lists into ';'.
    /// </summary>
    protected void radiob2_CheckedChanged(object sender, EventArgs e)
    {
        radiob1.Checked = false;
        if (txb_checker.Text.Trim() != "")
        {
            txb_checker.Text = txb_checker.Text.Trim().Replace('>', ';');
            txb_selectedUsers.Text = txb_selectedUsers.Text.Trim().Replace('>', ';');
        }
    }
    /// <summary>
    /// 明细处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void chk_selectUser_CheckedChanged(object sender, EventArgs e)
    {
        // Appends or removes the ticked user's login in txb_selectedUsers with the current mode's
        // separator, then refreshes the name view. The first pick gets no separator, so ticking u1
        // then u2 in sequential mode gives "u1>u2". Removal goes through common.removeLogin.
        CheckBox thischk = sender as CheckBox;
        if (radiob1.Checked)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (thischk.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ">" + thischk.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), thischk.ToolTip.Trim(), '>');
                }
            }
            else
            {
                if (thischk.Checked)
                {
                    txb_selectedUsers.Text = thischk.ToolTip.Trim();
                }
            }
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }
        else if (radiob2.Checked)
        {
            if (txb_selectedUsers.Text.Trim() != "")
            {
                if (thischk.Checked)
                {
                    txb_selectedUsers.Text = txb_selectedUsers.Text.Trim() + ";" + thischk.ToolTip.Trim();
                }
                else
                {
                    txb_selectedUsers.Text = common.removeLogin(txb_selectedUsers.Text.Trim(), thischk.ToolTip.Trim(), ';');
                }
            }
            else
            {
                if (thischk.Checked)
                {
                    txb_selectedUsers.Text = thischk.ToolTip.Trim();
                }
            }
            txb_checker.Text = common.loginToName(txb_selectedUsers.Text);
        }

    }
    /// <summary>
    /// Copies the working login list into the checker or approver field named by lbl_checker, shows
    /// the names split on the current mode's separator, then clears and hides the panel.
    /// </summary>
    protected void btn_set_Click(object sender, EventArgs e)
    {
        char mytag = '>';
        if (radiob1.Checked)
        {
            mytag = '>';
        }
        else if (radiob2.Checked)
        {
            mytag = ';';
        }

        if (lbl_checker.Text == "审核人")
        {
            txt_checker.Text = txb_selectedUsers.Text;
            txt_checker_name.Text = common.loginToName(txt_checker.Text.Trim(),mytag);
        }
        else if (lbl_checker.Text == "批准人")
        {
            txt_approver.Text = txb_selectedUsers.Text;
            txt_approver_name.Text = common.loginToName(txt_approver.Text.Trim(), mytag);
        }
        txb_selectedUsers.Text = "";
        txb_checker.Text = "";
        menu3.Visible = false;
    }
    /// <summary>
    /// Clears the working lists and unticks every DataList2 box, leaving the panel open.
    /// </summary>
    protected void btn_reset_Click(object sender, EventArgs e)
    {
        txb_checker.Text = "";
        txb_selectedUsers.Text = "";
        CheckBox chk = null;
        for (int i = 0; i < DataList2.Items.Count; i++)
        {

            chk = (CheckBox)DataList2.Items[i].FindControl("chk_selectUser");
            if (chk.Checked)
            {
                chk.Checked = false;
            }
        }
    }
    /// <summary>
    /// After a department change, the people dropdown is rebound to that department's approver
    /// users, with no preselection.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        string sectorname = DropDownList1.Text.Trim();
        if (sectorname != "")
        {
            string tmpstr = "select * from vtuser where approverYes=1 and dept='" + sqlSafe(sectorname) + "' order by dept";
            LDBconTow.dropdownlistBind(dpdpeople, "uname", "loginid", "", tmpstr);
        }
    }

    private static string sqlSafe(string value)
    {
        // Doubles every single quote, so "O'Neil" becomes "O''Neil". A null input is returned as
        // null.
        return value == null ? value : value.Replace("'", "''");
    }
}
