/*
 * Lists the documents of one category (the `id` query value), or the newest 20 archived files when
 * no category is given, in a DataList. It also enables or disables the toolbar buttons for moving,
 * adding and creating categories from the user's role rights and category-administrator status.
 * Every listing or search method builds a SQL string and stores an aliased copy in `output_sql`
 * and ViewState for the Excel export. It then binds through one of the `getlist` variants. Paging
 * state is the 1-based page text in `lblCurrent`, with `lblTotal` and `dpd_Page`; each paging
 * postback rebuilds the category query from the query string. Row-level delete and download
 * buttons are switched on per item from the role's rights on the current category.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Security.Cryptography;

public partial class docList : System.Web.UI.Page ,System.Web.SessionState.IRequiresSessionState 
{
    /// <summary>
    /// Checks for a logged-in session first. `Response.Redirect` with one argument ends the
    /// response, so code after it runs only for a logged-in user. Everything else except the
    /// default button runs only on the first request, because postbacks are handled by the paging,
    /// search and delete handlers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Stays empty only when the redirect above is taken; otherwise it holds the trimmed login
        // used for every rights check below.
        string login = "";
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        else
        {
            login = Session["loginID"].ToString().Trim();
        }

        // Button states, the bound list and the added dropdown items are set once here and carried
        // through later postbacks by the controls' own state.
        if (!Page.IsPostBack)
        {
            // An empty `id` means no category was chosen; each permission region below then
            // disables its buttons with the "no category selected" tooltip instead of checking
            // rights.
            string id = "";
            if (Request.QueryString["id"] != null)
            {
                id = Request.QueryString["id"].Trim();                
            }
            //将查询panel隐藏
            Panel1.Visible = false;
            //初始化字段赋值
            if (Request["id"] == null)
            {
                // Without a category the newest-20 list is shown with its paging controls hidden.
                getlist_new20(getSqlStr_20());
                Label7.Text = " 最新文件";
            }
            else
            {
                // Any failure while reading the category name or building and binding the list is
                // swallowed, so the page still renders with whatever was bound.
                try
                {
                    // `Label7` must be set before `getSqlStr` runs, because `getSqlStr` copies
                    // `Label7` into `output_name` as the export file name.
                    Label7.Text = LDBcon.comClassRetStr("select treename from vttree where treeid=" + sqlNumber(id), "treename");
                    getlist(getSqlStr());
                    
                }
                catch
                { 
                }
            }
            //自定义查询字段
            addUserKeyWords();
    //-------------------获取登陆用户角色名-------------------
            string sysdbownerrole = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + login + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

    //------------------整理文件权限-----------------------------
            #region----1.图标文件整理-----
            if (id == "")
            {
                img_filemove.Enabled = false;
                img_filemove.ToolTip = "您没有选择类别";
            }
            else
            {
                // Moving files is allowed when the role has the `filemove` right in `vtRole` or
                // when the role name, lowercased, equals `db_owner`; either condition is enough.
                if (!document.checkRight(login, "vtRole", "filemove") &&sysdbownerrole!="db_owner")
                {
                    img_filemove.Enabled = false;
                    img_filemove.ToolTip = "您没有操作权限";
                }
                else
                {
                    // Passes the category id to the client-side `zy` function, so the browser
                    // opens the move dialog for this category.
                    this.img_filemove.OnClientClick = "zy('" + id + "')";
                }
            }
            #endregion

            #region-----2.图标文件添加-----
            if (id == "")
            {
                img_addfile.Enabled = false;
                img_addfile.ToolTip = "您没有选择类别";

                img_lotsadd.Enabled = false;
                img_lotsadd.ToolTip = "您没有选择类别";
            }
            else
            {

                // Here `id` goes through `Convert.ToInt32`, not `sqlNumber`, so it must be a valid
                // integer. The `adds` right on this category, or the `db_owner` role, controls
                // both the single-add and the batch-add buttons together.
                if (!document.checkFileRight(login, System.Convert.ToInt32(id), "adds") && sysdbownerrole != "db_owner")
                {
                    img_addfile.ToolTip = "您没有添加权限";
                    img_addfile.Enabled = false;
                    img_lotsadd.ToolTip = "您没有添加权限";
                    img_lotsadd.Enabled = false;
                }
                else
                {
                    // Both client calls receive the same category id; the functions they name run
                    // in the browser.
                    this.img_lotsadd.OnClientClick = "lotsadd('" + id + "')";
                    this.img_addfile.OnClientClick = "addfile('" + id + "')";
                }
            }
            #endregion

            #region ----3.图标类型添加（包括文件和类别）---
             /* 权限验证步骤
             * 1.验证角色是否具有新建类别的权限
             * 2.验证登录账户是否是该子类别的管理员
             * 3.验证系统配置文件中是否允许子类别的管理员新建子子类别 
             */

            if (id == "")
            {
                // A new category needs a parent, so without a selected category the add-category
                // button is disabled outright.
                img_addtree.Enabled = false;
                img_addtree.ToolTip = "您没有选择父类别";
            }
            else
            {
                //验证权限
                checkMgtTreeRight(login, id);
            }
            #endregion

            
        }

        //页面默认按钮
        Form.DefaultButton = "btnSubmit";
    }

    /// <summary>
    /// verify the login account, whether it has the right to manage current tree
    /// </summary>
    /// <param name="loginid"></param>
    /// <param name="treeid"></param>

    protected void checkMgtTreeRight(string loginid ,string treeid)
    {
        // Enables the add-category button when either of two grants holds. B1 is the role-level
        // `folderMgt` right, or the `db_owner` role. B2 requires both that this login is the
        // category's `fileAdministrator` and that the config element `fileadminmgttree` reads
        // "true". Example: a user without `folderMgt` who administers category 7, with the config
        // set to " True ", gets B1 false and B2 true, so the button is enabled with
        // `addtree('7')`.
        string sysdbownerrole = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + loginid + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();

        bool B1 = true;
        bool B2 = true; ;
        if (!document.checkRight(loginid, "vtRole", "folderMgt") && sysdbownerrole!="db_owner")
        {
            B1 = false;
        }
        // Both sides are lowercased, so the administrator match ignores case. `treeid` goes
        // through `sqlNumber`, so a non-numeric id looks up category 0.
        if (LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + sqlNumber(treeid), "fileAdministrator").ToLower() != loginid.ToLower())
        {
            B2 = false;
        }
        // The config value is trimmed and lowercased before comparing; any value other than "true"
        // cancels the administrator grant even for the category's own administrator.
        if (vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "fileadminmgttree").Trim().ToLower() != "true")
        {
            B2 = false;
        }
        // The button is disabled only when neither grant holds.
        if (!B1 && !B2)
        {
            img_addtree.Enabled = false;
            img_addtree.ToolTip = "您没有操作权限";
        }
        else
        {
            this.img_addtree.OnClientClick = "addtree('" + treeid + "')";
        }
        
    }
    /// <summary>
    /// Returns the trimmed `id` from the query string, or an empty string when there is none.
    /// </summary>
    protected string getTreeid()
    {
        if (Request["id"] != null)
        {
            return Request.QueryString["id"].Trim();
        }
        return "";
    }

    /// <summary>
    /// returns the value as a number usable in sql, or 0 when it is no number
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string sqlNumber(string value)
    {
        // `int.TryParse` with default styles accepts surrounding spaces and a sign, and the number
        // is written back from the parsed value, so the result holds only digits and an optional
        // minus. Examples: " 12 " gives "12", "12a" gives "0", and null gives "0".
        int number;
        return int.TryParse(value, out number) ? number.ToString() : "0";
    }

    /// <summary>
    /// returns the value with its quotes escaped for a sql string literal
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string sqlText(string value)
    {
        // Doubles every single quote so the text can sit inside a quoted SQL literal; for example
        // O'Neil becomes O''Neil. Null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }

    //DataList数据绑定
    protected string getTreeName(object trid)
    {
        // Data-binding helper that turns a row's `treeid` into its category name; the value is
        // trimmed and inserted into the query as it is.
        return LDBcon.comClassRetStr("select treename from vttree where treeid=" + trid.ToString().Trim(), "treeName");
    }

    /// <summary>
    /// Data-binding helper that maps a stored login id to the user's display name from `vtuser`.
    /// </summary>
    protected string getUname(object logid)
    {
        return LDBcon.comClassRetStr("select uname from vtuser where loginid='" + logid.ToString().Trim() + "'", "uname");
    }
    /// <summary>
    /// Builds the client-side call that opens `docpage2.aspx` for one file id in an 806 by 485
    /// window.
    /// </summary>
    protected string getUrl(object idd)
    {
        return "openw('docpage2.aspx?id=" + idd.ToString().Trim() + "','806','485')";
    }

    /// <summary>
    /// this method is used to initialize the SQL string 
    /// that is, get the newest 20 docs
    /// </summary>
    /// <returns></returns>
    private string getSqlStr_20()
    {
        // ASP.NET session keys ignore case, so this reads the same value that `Page_Load` checked
        // under `loginID`.
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            // With no session the method returns an empty query and leaves `output_name`,
            // `output_sql` and ViewState unchanged.
            return "";
        }

        //账户用户角色roleid
        int roleid;
        //得到sql语句字符串
        string sql = "";
        /* 根据文件文件夹权限获取
         * 此处为两层权限限制
         * 1、根据角色权限获取结果
         * 2、根据文件权限向文件添加noRightFile的文档排除
         */
        //单文件权限是否开启
        string isSinFileRight = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath),"singleFileRight").Trim();

        //角色配置文件权限读取
        try
        {
            // If the role lookup throws, the catch leaves `sql` empty, and that empty string is
            // still exported and returned.
            roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
            
            /*获取在查询中的文件
             界面得到的结果为归档还是临时，经BS后台对调顺序，以图标方式代替之
             options：文件状态
             */
            
            if(isSinFileRight=="true")
            {
                // Picks the 20 highest ids among archived files in categories where this role has
                // `reads=1`. With single-file rights on, it also drops every `fileno` listed in
                // `noRightFile` for this login.
                sql =  "select  top 20 id , fileno,fname,treeid,version,people,filestate,cdate from vtfile" + 
                " where " + " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) "+
                " and filestate='已归档文件' "+
                //单文件权限扩展
                " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "'))" + 
                " order by id desc";
            }
            else
            {
                sql = "select  top 20 id , fileno,fname,treeid,version,people,filestate,cdate from vtfile" +
                 " where " + " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) " +
                   " and filestate='已归档文件' " +
                  " order by id desc";
            }
        }
        catch
        {
        }
        // 用于excel、word导出查询功能的设计
        output_name.Value = "最新20份文件";//excel、word导出的文件名称
        // The export copy gets display aliases from `replaceKeywords`. The ViewState copy is what
        // `imgBtn_toexcel_Click` reads on a later postback.
        output_sql.Value = replaceKeywords(sql);//excel、word导出的sql语句
        ViewState["output_sql"] = output_sql.Value;
        return sql;
    }
    //得到 sql 字符串
    private string getSqlStr()
    {
        // Builds the file query for the category in the `id` query value. That value must be
        // present, since it is trimmed before `sqlNumber` turns it into a number. There are three
        // visibility levels. The `db_owner` role and the category's `fileAdministrator` see every
        // file with no state or `del` filter. Other users see archived files plus their own,
        // excluding rows with `del` set. With single-file rights on, they also lose the
        // `noRightFile` entries for their login.
        string vtQry = "";
        if (Session["loginid"] == null)
        {
            return "";
        }
        string loginid = Session["loginid"].ToString();
        string treeid = sqlNumber(Request.QueryString["id"].Trim());
        string singleFileRight = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").Trim();
        //获取是否存在拆分后的类别
        bool RT = LDBcon.checkexit("select totreeid from totree ");
        //判断登录账户是否是系统管理员
        string sysdbownerrole = LDBcon.comClassRetStr("select rolename from vtuser where vtuser.loginid='" + loginid + "'", "rolename").ToLower();
        // The role name here is read directly from `vtuser.rolename`, whereas `Page_Load` and
        // `checkMgtTreeRight` join `vtrole` for it.
        if (sysdbownerrole != "db_owner")
        {
            //文件权限单独设置的处理方式-先验证
            if (LDBcon.checkexit("select treeid from vtTree where treeid=" + treeid + " and  fileAdministrator='" + loginid + "'"))
            {
                if (RT)
                {
                    // `totree` appears in the FROM list without a join condition, so each matching
                    // `vtfile` row repeats once per `totree` row. `distinct` collapses those
                    // repeats back to one row per file.
                    vtQry = "select distinct vtfile.id , vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate" +
                  " from vtfile , totree  where " + "  ((vtfile.treeid=" + treeid + ") or " + " vtfile.fileno in (select totree.fileno from totree where " + " totreeid=" + treeid + "))" +
                  " order by vtfile.id desc";
                }
                else
                {
                    vtQry = "select distinct id , fileno,fname,treeid,version,people,filestate,cdate from vtfile" +
               " where " + " treeid=" + treeid +
               " order by id desc";
                }
            }
            else
            {
                //如果是拆分类型的数据库
                if (RT)
                {
                    //如果是单文件权限限制方式
                    if (singleFileRight == "true")
                    {
                        // The OR either matches the file's own category or pairs the file with a
                        // `totree` row that points it at this category. For example, file F in
                        // category 3 that is linked to category 9 shows up under both 3 and 9.
                        vtQry = "select distinct vtfile.id , vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate" +
                                " from vtfile , totree " +
                                " where " + " " +
                                " ((vtfile.treeid=" + treeid + ") or " + "(vtfile.fileno=totree.fileno and totree.totreeid=" + treeid + "))" +
                                " and (filestate='已归档文件' or loginid='" + loginid + "') " +
                                "and  del=0 " +
                                //新添加单文件权限限制
                                " and (vtfile.fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )" +
                                " order by vtfile.id desc";
                    }
                    else
                    {
                        vtQry = "select distinct vtfile.id , vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate" +
                     " from vtfile , totree " +
                     " where " + " " +
                     " ((vtfile.treeid=" + treeid + ") or " + "(vtfile.fileno=totree.fileno and totree.totreeid=" + treeid + "))" +
                     " and (filestate='已归档文件' or loginid='" + loginid + "') " +
                     "and  del=0 " +
                     " order by vtfile.id desc";
                    }
                }
                else
                {
                    if (singleFileRight=="true")
                    {
                         // Same rules without `totree`: this category only, archived or own files,
                         // `del=0`, minus the logged-in user's `noRightFile` entries.
                         vtQry = "select distinct id , fileno,fname,treeid,version,people,filestate,cdate from vtfile" +
                " where " + " (treeid=" + treeid + ")" +
                " and (filestate='已归档文件' or loginid='" + loginid + "') " +
                " and  del=0 " +
                //新添加单文件权限限制
                " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "')) "+
                " order by id desc";
                    }
                    else
                    {
                        vtQry = "select distinct id , fileno,fname,treeid,version,people,filestate,cdate from vtfile" +
                  " where " + " (treeid=" + treeid + ")" +
                  " and (filestate='已归档文件' or loginid='" + loginid + "') " +
                  " and  del=0 " +
                  " order by id desc";
                    }
                 
                }
            }

            
        }
        else
        {
            // The `db_owner` role gets the same unfiltered query as a category administrator.
            if (RT)
            {
                vtQry = "select distinct vtfile.id , vtfile.fileno,vtfile.fname,vtfile.treeid,version,people,filestate,vtfile.cdate" +
              " from vtfile , totree  where " + "  ((vtfile.treeid=" + treeid + ") or " + " vtfile.fileno in (select totree.fileno from totree where " + " totreeid=" + treeid + "))" +
              " order by vtfile.id desc";
            }
            else
            {
                vtQry = "select distinct id , fileno,fname,treeid,version,people,filestate,cdate from vtfile" +
                   " where " + " treeid=" + treeid +
                   " order by id desc";
            }
        }
        // 用于excel、word导出查询功能的设计
        output_name.Value = Label7.Text.Trim();//excel、word导出的文件名称
        // The export name is taken from `Label7`, so the category title or search title must be
        // set before this method runs.
        output_sql.Value = replaceKeywords(vtQry);//excel、word导出的sql语句
        ViewState["output_sql"] = output_sql.Value;
        return vtQry;
    }

    /// <summary>
    /// Adds display aliases for the export by plain substring replacement on the column list. The
    /// patterns include the trailing comma, or " ," for `id`, so conditions such as `treeid in (`
    /// or `filestate='...'` are left alone. For example, "filestate,cdate from vtfile" becomes
    /// "filestate as 文件状态,cdate as 创建日期 from vtfile".
    /// </summary>
    protected string replaceKeywords(string sqlstr)
    {
        sqlstr = sqlstr.Replace("id ,", "id as 序号,");
        sqlstr = sqlstr.Replace("fileno,", "fileno as 文件编号,");
        sqlstr = sqlstr.Replace("fname,", "fname as 文件名称,");
        sqlstr = sqlstr.Replace("treeid,", "treeid as 类别id,");
        sqlstr = sqlstr.Replace("version,", "version as 版本号,");
        sqlstr = sqlstr.Replace("people,", "people as 编制人,");
        sqlstr = sqlstr.Replace("filestate,", "filestate as 文件状态,");
        // A lookahead is used for `cdate` because it is usually the last column. It is aliased
        // only when followed by a comma or `from`, so `cdate between` in date searches stays
        // intact.
        sqlstr = System.Text.RegularExpressions.Regex.Replace(sqlstr, "cdate(?=\\s*(,|from))", "cdate as 创建日期");
        return sqlstr;
    }
    //使用DataList方式
    private void getlist(string sqlstr)
    {
        // `lblCurrent` holds a 1-based page number and `PagedDataSource` wants a 0-based index,
        // hence the minus one. Example: 40 rows at 15 per page gives a `PageCount` of 3. On page 3
        // the next link is disabled and `Label9` shows 40, the full row count.
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        DataTable dtb = LDBconTow.getTbl(sqlstr);
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = dtb.DefaultView;
        Label9.Text = dtb.Rows.Count.ToString();
        objPds.AllowPaging = true;
        objPds.PageSize = 15;
        objPds.CurrentPageIndex = currentpage - 1;
        lblTotal.Text = objPds.PageCount.ToString();
        linkbPrev.Enabled = true;
        linkbNext.Enabled = true;
        if (currentpage == 1)
        {
            linkbPrev.Enabled = false;
        }
        if (currentpage == objPds.PageCount)
        {
            linkbNext.Enabled = false;
        }
        // The page dropdown is filled only while it has no items, so its entries keep the page
        // count from the first fill.
        if (dpd_Page.Items.Count == 0)
        {
            for (int i = 1; i <= objPds.PageCount; i++)
            {
                dpd_Page.Items.Add(i.ToString());
            }
        }
        DataList1.DataSource = objPds;
        DataList1.DataBind();

    }

    /// <summary>
    /// bind list for new last 20 docs
    /// </summary>
    /// <param name="sqlstr"></param>
    private void getlist_new20(string sqlstr)
    {
        // Page size 20 matches the `top 20` query, so all rows fit on one page; the paging labels,
        // links and dropdown are hidden instead of updated.
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        DataTable dtb = LDBconTow.getTbl(sqlstr);
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = dtb.DefaultView;
        Label9.Text = dtb.Rows.Count.ToString();
        objPds.AllowPaging = true;
        objPds.PageSize = 20;
        objPds.CurrentPageIndex = currentpage - 1;
        lblTotal.Visible = false;
        linkbPrev.Visible = false;
        linkbNext.Visible = false;

        Label1.Visible = false;
        lblCurrent.Visible = false;
        Label3.Visible = false;
        Label4.Visible = false;
        Label6.Visible = false;
        lblTotal.Visible = false;
        lbl_to.Visible = false;
        dpd_Page.Visible = false;
        lbl_tail.Visible = false;

        DataList1.DataSource = objPds;
        DataList1.DataBind();

    }

    /// <summary>
    /// used to get data list with nopaging design
    /// </summary>
    /// <param name="sqlstr"></param>
    private void getlist_nopaging(string sqlstr)
    {
        // Paging is off, so every row of the result is bound; this is used for search results and
        // hides the same paging controls as the newest-20 list.
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        DataTable dtb = LDBconTow.getTbl(sqlstr);
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = dtb.DefaultView;
        Label9.Text = dtb.Rows.Count.ToString();
        objPds.AllowPaging = false;
        objPds.CurrentPageIndex = currentpage - 1;
        lblTotal.Visible = false;
        linkbPrev.Visible = false;
        linkbNext.Visible = false;

        Label1.Visible = false;
        lblCurrent.Visible = false;
        Label3.Visible = false;
        Label4.Visible = false;
        Label6.Visible = false;
        lblTotal.Visible = false;
        lbl_to.Visible = false;
        dpd_Page.Visible = false;
        lbl_tail.Visible = false;

        DataList1.DataSource = objPds;
        DataList1.DataBind();

    }

    /// <summary>
    /// Binds the `vtfile` table from a DataSet with 15 rows per page. `Label9` is set after binding
    /// from `objPds.Count`, which with paging on counts only the rows of the current page.
    /// </summary>
    private void getlist2(DataSet ds)
    {
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        DataTable dt = ds.Tables["vtfile"];
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = dt.DefaultView;
        objPds.AllowPaging = true;
        objPds.PageSize = 15;
        objPds.CurrentPageIndex = currentpage - 1;
        lblTotal.Text = objPds.PageCount.ToString();
        linkbPrev.Enabled = true;
        linkbNext.Enabled = true;
        if (currentpage == 1)
        {
            linkbPrev.Enabled = false;
        }
        if (currentpage == objPds.PageCount)
        {
            linkbNext.Enabled = false;
        }
        DataList1.DataSource = objPds;
        DataList1.DataBind();
        Label9.Text = objPds.Count.ToString();
    }
    //不分页化的查询
    private void getlist_nopage(DataSet ds)
    {
        // Binds the `vtfile` table without paging. With paging off, `objPds.Count` is the full row
        // count, and all paging controls are hidden.
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        DataTable dt = ds.Tables["vtfile"];
        PagedDataSource objPds = new PagedDataSource();
        objPds.DataSource = dt.DefaultView;
        objPds.AllowPaging = false;
        objPds.CurrentPageIndex = currentpage - 1;
        lblTotal.Text = objPds.PageCount.ToString();
        if (currentpage == 1)
        {
            linkbPrev.Enabled = false;
        }
        lblTotal.Visible = false;
        linkbPrev.Visible = false;
        linkbNext.Visible = false;

        Label1.Visible = false;
        lblCurrent.Visible = false;
        Label3.Visible = false;
        Label4.Visible = false;
        Label6.Visible = false;
        lblTotal.Visible = false;
        lbl_to.Visible = false;
        dpd_Page.Visible = false;
        lbl_tail.Visible = false;


        DataList1.DataSource = objPds;
        DataList1.DataBind();
        Label9.Text = objPds.Count.ToString();

    }
    /// <summary>
    /// Runs once per bound row. For data rows only, it shows the delete and download buttons
    /// according to the role's rights on the category in the query string. It only ever makes
    /// buttons visible, never hides them. When the page has no `id` query value, the `Trim` call
    /// throws and the catch leaves both buttons untouched for that row.
    /// </summary>
    protected void DataList1_ItemDataBound(object sender, DataListItemEventArgs e)
    {
        string login = "";
        int roleid = 0;
        string treeid = "";
        bool B = false;
        string filestate = "";
        if (Session["loginid"] == null)
        {
            return;
        }
        login = Session["loginid"].ToString();
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {

            // The file id comes from the row's hidden `lbl_id` label, which the delete command
            // also reads.
            string id = ((Label)e.Item.FindControl("lbl_id")).Text;
            try
            {
                filestate = LDBcon.comClassRetStr("select filestate from vtfile where id=" + id, "filestate");
                roleid = LDBcon.comClassRetInt("select roleid from vtUser where loginid='" + login + "'", "RoleID");
                treeid = sqlNumber(Request.QueryString["id"].Trim());
                // The delete button requires `deletes=1` for this role on this category, and a
                // file state of either temporary or archived.
                B = LDBcon.checkexit("select deletes from vtfile_power where roleid=" + roleid + " and treeid=" + treeid + " and deletes=1");
                if (B)
                {
                    //根据不同的状态分配不同的权限
                    {
                        if (filestate == "临时文件" || filestate == "已归档文件")
                        {
                            ((ImageButton)e.Item.FindControl("ImageButton5")).Visible = true;
                        }
                    }


                }

                // The download button requires `Download=1` and any state other than the
                // pending-modification one. It calls the client-side `df` function with the file
                // id.
                B = LDBcon.checkexit("select download from vtfile_power where roleid=" + roleid + " and treeid=" + treeid + " and Download=1");
                if (B && filestate != "待修改文件")
                {
                    ImageButton _ib = (ImageButton)e.Item.FindControl("img_download");
                    _ib.Visible = true;
                    _ib.OnClientClick = "df(" + id + " )";
                }


            }
            catch
            {
            }
        }
    }
    //只删除未归档或者已归档的文件 保存方式为FTP或数据库均有效
    protected void DataList1_DeleteCommand(object source, DataListCommandEventArgs e)
    {
        // Deletes one file and then rebinds the current category. Only temporary or archived files
        // are deleted; any other state returns without change. `fileno` and `saveWay` are read
        // first because they come from the `vtfile` row that is removed next.
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        string sqlstr = "";
        int id = Convert.ToInt32(((Label)e.Item.FindControl("lbl_id")).Text.Trim());
        string filestate = (LDBcon.comClassRetStr("select filestate from vtfile where id=" + id, "filestate")).Trim();
        if (filestate != "临时文件" && filestate != "已归档文件")
        {
            return;
        }
        string fileno = LDBcon.comClassRetStr("select fileno from vtfile where id=" + id, "fileno");
        string treeid = LDBcon.comClassRetStr("select treeid from vtfile where id=" + id, "treeid");
        //删除ftp上的文件（明确是ftp保存的情况下删除ftp文件）
        string saveWay = LDBcon.comClassRetStr("select saveWay from vtfile where id=" + id, "saveWay").ToLower();
        try
        {
            // Stored content is removed only for `ftp` and `folder` storage, each with its own
            // path lookup. Old versions are cleaned through `commons.deleteFile_oldVersion`. Any
            // other `saveWay` value skips this step.
            if (saveWay == "ftp")
            {
                sqlstr = sysftp.getFtpPath_fromFileid(id);
                
                // An empty path from the lookup skips the remote delete, but old versions are
                // still cleaned.
                if (sqlstr != "")
                {
                    CryptoHelp.deleteFtpFile(sqlstr);
                }
                //删除其他文件中的文件及其残留
                commons.deleteFile_oldVersion(id);
            }
            else if (saveWay == "folder")
            {
                sqlstr = sysftp.getFolderFtpPath(id);
                if (sqlstr != "")
                {
                    CryptoHelp.deleteFtpFile(sqlstr);
                }
                commons.deleteFile_oldVersion(id);
            }

        }
        catch
        {
        }

        ///删除vtfile主文件里独有的数据及相应的文件
        try
        {
            // All three storage types run the same steps: delete the `vtfile` row, remove related
            // data by `fileno`, and write a log entry with the user's display name. A `saveWay`
            // outside these three leaves the row in place.
            if (saveWay == "ftp")
            {
                sqlstr = "delete from vtfile where id=" + id;
                LDBcon.executeQry(sqlstr);
                commons.deleteAll_other(fileno);

                XJone.insertvtLog(LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid + "'", "uname"), "删除记录：文件编号为 " + fileno + "的文件记录", "数据删除操作", DateTime.Now);
            }
            else if (saveWay == "database")
            {
                sqlstr = "delete from vtfile where id=" + id;
                LDBcon.executeQry(sqlstr);
                commons.deleteAll_other(fileno);
                XJone.insertvtLog(LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid + "'", "uname"), "删除记录：文件编号为 " + fileno + "的文件记录", "数据删除操作", DateTime.Now);
            }
            else if (saveWay == "folder")
            {
                sqlstr = "delete from vtfile where id=" + id;
                LDBcon.executeQry(sqlstr);
                commons.deleteAll_other(fileno);
                XJone.insertvtLog(LDBcon.comClassRetStr("select uname from vtuser where loginid='" + loginid + "'", "uname"), "删除记录：文件编号为 " + fileno + "的文件记录", "数据删除操作", DateTime.Now);
            }
        }
        catch
        {
        }
        // Rebuilds the category list, which requires the `id` query value used by `getSqlStr`.
        getlist(getSqlStr());
    }


    /// <summary>
    /// 这个是下一页
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void linkbNext_Click(object sender, EventArgs e)
    {
        // Moves forward only while the current page is below the total, rebinds the category
        // query, and selects the new page in the dropdown.
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        if (currentpage < Convert.ToInt32(lblTotal.Text))
        {
            lblCurrent.Text = Convert.ToString(currentpage + 1);
        }
        getlist(getSqlStr());

        //页数控制
        dpd_Page.Text = lblCurrent.Text;

    }

    protected void linkbPrev_Click(object sender, EventArgs e)
    {
        // Decrements the page number while it is above zero, then rebinds and syncs the dropdown
        // the same way as the next link.
        int currentpage = Convert.ToInt32(lblCurrent.Text);
        if (currentpage > 0)
        {
            lblCurrent.Text = Convert.ToString(currentpage - 1);
        }
        getlist(getSqlStr());
        //页数控制
        dpd_Page.Text = lblCurrent.Text;
    }
    
    /// <summary>
    /// Validates the search input, normalizes the keyword, then picks the dated or undated search.
    /// `Radio1` and `Radio2` choose the match mode used inside the search methods. If neither radio
    /// button is checked, nothing is searched.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        Label7.Text ="查询结果";
        lbl_state.Text = "";

        // The keyword is lowercased here, so every later comparison and lookup, including the
        // user-name lookup, uses the lowercase text.
        string keyword = txtKeyword.Text.Trim().ToLower();
        if (keyword == "")
        {
            txtKeyword.Focus();
            return;
        
        }
        string dpdkeyword = dpdKeywords.SelectedValue.Trim();
        if (dpdkeyword == "")
        {
            dpdKeywords.Focus();
            return;
        }

        //对于名字转换为LOGINID的查询方式
        if (dpdkeyword == "checker" || dpdkeyword == "approver" || dpdkeyword == "sender" || dpdkeyword == "lendapprover" || dpdkeyword == "updateapprover" || dpdkeyword == "delapprover" || dpdkeyword == "loginid" || dpdkeyword == "people")
        {
            keyword =LDBcon.comClassRetStr( "select loginid from vtuser where uname='"+sqlText(keyword.Trim())+"'","loginid");
            if (keyword == "")
            {
                lbl_state.Text = "提示：用户不存在";
                //严格模式下获得精确名称的查询
                txtKeyword.ToolTip = "必须采用精确查询用户";
                // For an unknown user, the method shows the message and binds a query on an empty
                // `fileno` through the unpaged binder, then stops.
                getlist_nopaging("select * from vtfile where fileno=''");
                return;
            }
        }

        /*对于文件保存方式的查询精细化方式，后台处理时注意准确性
         *“数据库”，“ftp”，“文件夹”三种关键词，既是查询内容也是显示内容
         */
        else if (dpdkeyword == "saveway")
        {

            // Maps several typed spellings of the storage type to the stored codes; for example,
            // `数据库保存` becomes "database" and "ftp方式" becomes "ftp". Unmatched text is searched as
            // typed.
            if (keyword == "数据库" || keyword.ToLower() == "database" ||
                keyword == "数据库方式" || keyword == "数据库保存" || keyword == "数据库保存方式") 
         {
             keyword = "database";
            }

            if (keyword.ToLower() == "ftp" || keyword.ToLower() == "ftp服务器" || keyword.ToLower() == "ftp方式" ||
                keyword.ToLower() == "ftp保存方式")
            {
                keyword = "ftp";
            }
            if (keyword.ToLower() == "folder" || keyword.ToLower() == "文件夹" || keyword.ToLower() == "文件夹保存" || 
                keyword.ToLower() == "文件夹保存方式" || keyword.ToLower() == "文件夹方式")
            {
                keyword = "folder";
            }
        }
        // Read from HTML input controls through `Value`; the dates are checked only for being
        // non-empty before use.
        string t1 = txtD1.Value.Trim();
        string t2 = txtD2.Value.Trim();
        //按最新更新时间查询
        if (Radio2.Checked)
        {
            // When `Checkbox1` is checked, both a start date and an end date are required; a
            // missing one sets a message and stops.
            if (Checkbox1.Checked)
            {

                if (t1 == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";                   
                    return;
                }
                else
                {
                    if (t2 == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";                        
                        return;
                    }
                    else
                    {
                        SearchWithDate(keyword, dpdkeyword, t1, t2);
                        return;
                        
                    }
                }
            }
            else if (!Checkbox1.Checked)
            {                    
                    SearchWithoutDate(keyword, dpdkeyword);
                    return;
            
            }
        }

        else if (Radio1.Checked)
        {
            // Routes the same way as the `Radio2` branch; only the match mode differs, and that is
            // decided inside the search methods.
            if (Checkbox1.Checked)
            {
                if (t1 == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";                    
                    return;
                }
                else
                {
                    if (t2 == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";                        
                        return;
                    }
                    else
                    {
                        SearchWithDate(keyword, dpdkeyword, t1, t2);
                       return;
                    }
                }
            }
            else if (!Checkbox1.Checked)
            {
                  SearchWithoutDate(keyword, dpdkeyword);
                  return;
            }
        }
    }
    /// <summary>
    /// do search without datetime restrict
    /// </summary>
    /// <param name="keyword"></param>
    /// <param name="dpdkeyword"></param>
    protected void SearchWithoutDate(string keyword, string dpdkeyword)
    {
        // Builds and binds an unpaged search over `vtFile` with no date limit. `keyword` is
        // quote-escaped. `dpdkeyword` is a dropdown value and is used as the column name as it
        // stands.
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        keyword = sqlText(keyword);
            
            //记录单文件权限配置情况
            string singleFileRight = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").Trim();
            //获取该账户的权限
            int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
            //判断登录账户是否是系统管理员
            string sysdbownerrole = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
            
            string vtQry = "";//生成sql语句
            try
            {
                
                 //查询复制后的结果
                 if (Radio1.Checked)
                    {
                        // `Radio1` uses `like '%keyword%'` for every field. The `db_owner` role
                        // searches all files in any state. Other users are limited to archived
                        // files in categories where their role has `reads=1`, minus their
                        // `noRightFile` entries when single-file rights are on.
                        if (sysdbownerrole == "db_owner")
                        {
                            vtQry = "select id ,fileno,fname,treeid,version, people, filestate, cdate from vtFile where " + dpdkeyword + " like '%" + keyword + "%' ";
                        }
                        else
                        {
                            if (singleFileRight == "true")
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate from vtFile where " +
                               " (filestate='已归档文件' ) " + " and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " like '%" + keyword + "%' " +
                               "  and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                            }
                            else
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate from vtFile where " +
                               " (filestate='已归档文件' ) " + " and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " like '%" + keyword + "%' ";
                            }
                             
                        }
                        output_name.Value = "查询结果";//excel、word导出的文件名称
                        output_sql.Value = replaceKeywords(vtQry);//excel、word导出的sql语句
                        ViewState["output_sql"] = output_sql.Value;
                        getlist_nopaging(vtQry);
                       
                    }
                   
                    else if (Radio2.Checked)
                    {
                        //判断是否系统管理员拥有最高文件查看权限
                        if (sysdbownerrole == "db_owner")
                        {
                            // `Radio2` uses exact equality except for `checker` and `approver`,
                            // which still use a substring match. The rights filters are the same
                            // as in the `Radio1` branch.
                            if (dpdkeyword == "checker" || dpdkeyword == "approver")
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate   from vtFile where " + dpdkeyword + " like'%" + keyword + "%'";
                            }
                            else
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate   from vtFile where " + dpdkeyword + " ='" + keyword + "'";
                            }
                        }
                        else
                        {
                            if (singleFileRight == "true")
                            {
                                if (dpdkeyword == "checker" || dpdkeyword == "approver")
                                {
                                    vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " +
                                    " (filestate='已归档文件') " + " and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " like '%" + keyword + "%'   " +
                                    " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                                }
                                else
                                {
                                    vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " +
                                    " (filestate='已归档文件') " + " and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " ='" + keyword + "'" +
                                    " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                                }
                            }
                            else
                            {
                                if (dpdkeyword == "checker" || dpdkeyword == "approver")
                                {
                                    vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " +
                                    " (filestate='已归档文件') " + " and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " like '%" + keyword + "%' ";
                                }
                                else
                                {
                                    vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " +
                                    " (filestate='已归档文件') " + " and (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and " + dpdkeyword + " ='" + keyword + "' ";
                                }
                            }
                           
                        }
                        output_name.Value = "查询结果";//excel、word导出的文件名称
                        output_sql.Value = replaceKeywords(vtQry);//excel、word导出的sql语句
                        ViewState["output_sql"] = output_sql.Value;
                        getlist_nopaging(vtQry);

                    }
                
            }
            catch
            { }
    }

    /// <summary>
    /// Same search as `SearchWithoutDate`, further limited by creation date. The date texts are
    /// quote-escaped and wrapped to cover whole days. For a start S and end E, the condition is
    /// "cdate between 'S 0:0:0' and 'E 23:59:59'", so files created on both end days are included.
    /// </summary>
    protected void SearchWithDate(string keyword, string dpdkeyword, string startDate, string endDate)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        string loginid = Session["loginid"].ToString();
        keyword = sqlText(keyword);
        startDate = sqlText(startDate);
        endDate = sqlText(endDate);

        //记录单文件权限配置情况
        string singleFileRight = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "singleFileRight").Trim();
        //获取该账户的权限
        int roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + loginid + "'", "roleid");
        //判断登录账户是否是系统管理员
        string sysdbownerrole = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();

        string vtQry = "";//生成sql语句
        try
        {
            #region
            if (Radio1.Checked)
            {
                if ((dpdkeyword != "") && (dpdkeyword != ""))
                {
                    
                    //判断是否系统管理员
                    if (sysdbownerrole == "db_owner")
                    {
                        // The `Radio1` queries also select the person and sector columns.
                        // `replaceKeywords` has no alias for these, so they keep their column
                        // names in the export.
                        vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate, checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid" +
                        "   from vtFile where  " + dpdkeyword + " like '%" + keyword + "%' and cdate between '" + startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59'";
                    }
                    else
                    {
                        if (singleFileRight == "true")
                        {
                            vtQry = "select  id ,fileno,fname,treeid,version, people, filestate,cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid "
                                + " from vtFile where (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and (filestate='已归档文件') " +
                                " and " + dpdkeyword + " like '%" + keyword + "%' and cdate between '" + startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59' " +
                                " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                        }
                        else
                        {
                            vtQry = "select  id ,fileno,fname,treeid,version, people, filestate,cdate , checker,approver,lendapprover,updateapprover,delapprover,sender,sector,loginid "
                               + " from vtFile where (treeid in (select treeid from vtfile_power where roleid=" +
                               roleid + " and reads=1 ) ) and (filestate='已归档文件') " +
                               " and " + dpdkeyword + " like '%" + keyword + "%' and cdate between '" + startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59' ";
                        }
                    }
                }
                // Export fields and binding run even if no query was built, in which case they
                // receive an empty string.
                output_name.Value = "查询结果";//excel、word导出的文件名称
                output_sql.Value =replaceKeywords(vtQry);//excel、word导出的sql语句
                ViewState["output_sql"] = output_sql.Value;
                getlist_nopaging(vtQry);
                    
                
               }


                else if (Radio2.Checked)
                {
                    //判断是否系统管理员拥有最高文件查看权限
                    if (sysdbownerrole == "db_owner")
                    {
                        // As in the undated search, `checker` and `approver` use a substring match
                        // and every other field uses exact equality.
                        if (dpdkeyword == "checker" || dpdkeyword == "approver")
                        {
                            vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " + dpdkeyword + " like'%" + keyword +
                                "%' and cdate between '" + startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59'";
                        }
                        else
                        {
                            vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " + dpdkeyword + " ='" + keyword +
                                "' and cdate between '" + startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59'";
                        }

                    }

                    else
                    {
                        if (singleFileRight == "true")
                        {
                            if (dpdkeyword == "checker" || dpdkeyword == "approver")
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " +
                               "(treeid in (select treeid from vtfile_power where roleid=" +
                               roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " like'%" + keyword + "%' and cdate between '" +
                               startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59' " +
                                // 新添加的单个文件权限配置权限
                                " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                            }
                            else
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate   from vtFile where " +
                                "(treeid in (select treeid from vtfile_power where roleid=" +
                                roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " ='" + keyword + "' and cdate between '" +
                                startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59' " +
                                // 新添加的单个文件权限配置权限
                                " and (fileno not in (select distinct fileno from noRightFile where forbidLoginid='" + loginid + "') )";
                            }
                        }
                        else
                        {
                            if (dpdkeyword == "checker" || dpdkeyword == "approver")
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate  from vtFile where " +
                               "(treeid in (select treeid from vtfile_power where roleid=" +
                               roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " like'%" + keyword + "%' and cdate between '" +
                               startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59'  ";
                            }
                            else
                            {
                                vtQry = "select  id ,fileno,fname,treeid,version, people, filestate, cdate   from vtFile where " +
                                "(treeid in (select treeid from vtfile_power where roleid=" +
                                roleid + " and reads=1 ) ) and (filestate='已归档文件')  and  " + dpdkeyword + " ='" + keyword + "' and cdate between '" +
                                startDate.Trim() + " 0:0:0' and '" + endDate.Trim() + " 23:59:59' "; 
                            }
                        }
                       
                    }
                    output_name.Value = "查询结果";//excel、word导出的文件名称
                    output_sql.Value = replaceKeywords(vtQry);//excel、word导出的sql语句
                    ViewState["output_sql"] = output_sql.Value;
                    getlist_nopaging(vtQry);
                }
                #endregion

        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the category name for the current `id`, or the same newest-files title that
    /// `Page_Load` shows when there is no `id`.
    /// </summary>
    protected string getTreeName()
    {
        if (Request["id"] != null)
        {
            string id = sqlNumber(Request["id"]);
            return LDBcon.comClassRetStr("select treename from vttree where treeid=" + id, "treename");
        }
        return "最新文件";
    }

    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // The panel's open or closed state is read from the arrow image URL itself. Down means
        // closed and opens the panel; up means open and closes it. Any other URL leaves everything
        // unchanged.
        if (ImageButton1.ImageUrl == "../Images/arrow_d.gif")
        {
            Panel1.Visible = true;
            ImageButton1.ImageUrl = "../Images/arrow_u.gif";
            ImageButton1.ToolTip = "收起查询面板";
        }
        else
            if (ImageButton1.ImageUrl == "../Images/arrow_u.gif")
            {
                Panel1.Visible = false;
                ImageButton1.ImageUrl = "../Images/arrow_d.gif";
                ImageButton1.ToolTip = "展开查询面板";
            }
    }
    protected void dpd_Page_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Jumps to the chosen page by copying its text into `lblCurrent` and rebuilding the
        // category list.
        lblCurrent.Text = dpd_Page.SelectedItem.Text;
        getlist(getSqlStr());
    }
    /// <summary>
    /// Exports whatever query was stored last in ViewState, so it follows the list or search shown
    /// before this postback. The query runs only if it returns at least one row, and the file name
    /// is `output_name` plus a fixed suffix.
    /// </summary>
    protected void imgBtn_toexcel_Click(object sender, ImageClickEventArgs e)
    {
        //根据不同的情况将excel文件输出
        string exportSql = Convert.ToString(ViewState["output_sql"]).Trim();
        if (exportSql != "")
        {
            if (LDBcon.checkexit(exportSql))
            {
                common.toExcel(exportSql, output_name.Value.Trim()+ "-文件列表");
            }
        }
    }
    //获得 大报表的 sql 字符串
    private string getSqlStr_20_excel()
    {
        // Builds a stand-alone newest-20 query with display aliases and without the `noRightFile`
        // exclusion. A failed role lookup leaves it empty.
        string vtQry = "";
        string login = "";
        if (Session["loginid"] != null)
        {
            login = Session["loginid"].ToString();
        }
        else
        {
            return "";
        }
        //获取该账户的权限
        int roleid;
        try
        {
            roleid = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + login + "'", "roleid");
            vtQry = "select  top 20  fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile" +
           " where " + " (treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1 ) ) and filestate='已归档文件' order by id desc";

        }
        catch
        { 
        }
        
        return vtQry;
    }

    /// <summary>
    /// 得到 sql 字符串excel
    /// </summary>
    /// <returns></returns>
    private string getSqlStr_excel()
    {
        // Builds an aliased category query. Its rules differ from `getSqlStr`: administrator and
        // `db_owner` branches filter `del=0`, ordinary users see only archived files with no
        // own-file clause, and no `noRightFile` exclusion applies.
        string vtQry = "";
        string loginid = "";
        if (Session["loginid"] != null)
        {
            loginid = Session["loginid"].ToString();
        }
        else
        {
            return "";
        }
        //判断登录账户是否是系统管理员
        string sysdbownerrole = LDBcon.comClassRetStr("select rolename from vtuser where loginid='" + loginid + "'", "rolename").ToLower();
        string treeid = sqlNumber(Request.QueryString["id"].Trim());

        //-------------------------------拆表判断----------
        bool RT = LDBcon.checkexit("select totreeid from totree ");

        
        if (sysdbownerrole != "db_owner")
        {
            //文件权限单独设置的处理方式
            if (LDBcon.checkexit("select treeid from vtTree where treeid=" + treeid + " and  fileAdministrator='" + loginid + "'"))
            {
                if (RT)
                {
                    vtQry = "select distinct vtfile.id as 编号, vtfile.fileno as 文件编号,vtfile.fname as 文件名称,vtfile.treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,vtfile.cdate  as 创建日期" +
                  " from vtfile , totree  where " + "  ((vtfile.treeid=" + treeid + ") or " + " vtfile.fileno in (select totree.fileno from totree where " + " totreeid=" + treeid + "))"+
                  " and vtfile.del=0 "+
                  " order by vtfile.id desc";
                }
                else
                {
                    vtQry = "select  distinct vtfile.id as 编号, fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile" +
                   " where " + " treeid=" + treeid + " " +
                   " and del=0 order by id desc";
                }
            }
            else //文件权限单独设置的通用方式
            {

                //如果是拆分类型的数据库
                if (RT)
                {
                    vtQry = "select  distinct vtfile.id as 编号, vtfile.fileno as 文件编号,vtfile.fname as 文件名称,vtfile.treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,vtfile.cdate  as 创建日期" +
              " from vtfile , totree where " +
              " ((vtfile.treeid=" + treeid + ") or " + "(vtfile.fileno=totree.fileno and totree.totreeid=" + treeid + "))"+
              " and (filestate='已归档文件' ) " + 
              " and  del=0 " +
             " order by vtfile.id desc";

                }
                else
                {
                    vtQry = "select  distinct vtfile.id as 编号,  fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile" +
                  " where " + " (treeid=" + treeid + ")  and (filestate='已归档文件') " +
                  " and  del=0 " +
                   " order by id desc";
                }
            }
        }
        else
        {
            if (RT)
            {
                vtQry = "select distinct vtfile.id as 编号, vtfile.fileno as 文件编号,vtfile.fname as 文件名称,vtfile.treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,vtfile.cdate  as 创建日期" +
              " from vtfile , totree  where " + "  ((vtfile.treeid=" + treeid + ") or " + " vtfile.fileno in (select totree.fileno from totree where " + " totreeid=" + treeid + "))" +
              " and vtfile.del=0 "+
              " order by vtfile.id desc";
            }
            else
            {
                vtQry = "select  distinct vtfile.id as 编号, fileno as 文件编号,fname as 文件名称,treeid as 类别编号,version as 版本号,people as 编制人,filestate as 文件状态,cdate as 创建日期 from vtfile" +
               " where " + " treeid=" + treeid + " " +
               " and del=0 order by id desc";
            }
        }
       
        return vtQry;
    }
    //添加用户定义的查询字段
    protected void addUserKeyWords()
    {
        //显示用户定义的关键字的sql语句
        string sql2 = "select vtfile_name, show_name from user_adds ";
        // Adds user-defined search fields from `user_adds` to the field dropdown. `show_name` is
        // the text shown and `vtfile_name` is the value, which the search methods use as the
        // column name. Read errors are swallowed, and the connection is closed in `finally`.
        SqlConnection conn = LDBcon.getcon();
        SqlCommand comm = new SqlCommand(sql2, conn);
        conn.Open();
        ListItem pItem = null;
        //读取数据，将字段名称显示
        try
        {
            SqlDataReader reader = comm.ExecuteReader();
            while (reader.Read())
            {
                // Each row is appended after the dropdown's existing items, so the defaults stay
                // first.
                pItem = new ListItem(reader["show_name"].ToString().Trim(), reader["vtfile_name"].ToString().Trim());
                dpdKeywords.Items.Add(pItem);
            }
            reader.Close();
        }
        catch
        {
        }
        finally
        {
            conn.Close();
        }
    }
    /// <summary>
    /// Data-binding helper that returns the `ftype` of the file with the given `fileno`, or an
    /// empty string when the number is blank, without querying.
    /// </summary>
    protected string GetFType(object fn)
    {
        string fileno = fn.ToString().Trim();
        if (fileno != "")
        {
            return LDBcon.comClassRetStr("select ftype from vtfile where fileno='" + fileno + "'", "ftype");
        }
        else
        {
            return "";
        }
    }
}
