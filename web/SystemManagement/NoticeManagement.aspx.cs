/*
 * Lists, searches and exports notices for a logged-in user. On the first load the grid shows
 * notices whose edate is after today's date, newest cdate first. The search button checks the
 * keyword, the field and an optional cdate range, then hands off to SearchWithDate or
 * SearchWithoutDate, which build the SQL text and bind the same grid. Every binding stores an
 * aliased copy of its SQL through replaceKeywords and setOutputSql. The export button later runs
 * that stored text from ViewState into a spreadsheet titled from output_name, and an arrow image
 * shows or hides the query panel.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class SystemManagement_NoticeManagement : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // Response.Redirect ends the response here, so the rest of the handler runs only when a
        // login is in session.
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
        }
        // Binding only on the first request stops postbacks, such as a search, from swapping the
        // grid contents back to the default list.
        if (!this.Page.IsPostBack)
        {
            grid1Bind();
        }
        // 默认"搜索"按钮为Enter动作
        Form.DefaultButton = "btnSubmit";
    }
    /// <summary>
    /// Default listing of unexpired notices. It repeats the session check because
    /// GridView1_PageIndexChanging also calls it directly.
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] != null)
        {
            // DateTime.Now.Date is joined in as text at midnight in the server's date format, so a
            // notice whose edate is exactly today's midnight is left out by the strict comparison.
            string sql = "select id, theme,person, cdate,edate from notice where edate >'" + DateTime.Now.Date + "'  order by cdate desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sql;
            this.GridView1.DataSource = SqlDataSource1;
            this.GridView1.DataBind();
            output_name.Value = "系统公告";
            // Only the export copy gets the Chinese column aliases; the grid itself binds to the
            // raw column names.
            setOutputSql(replaceKeywords(sql));
        }
    }

    /// <summary>
    /// Keeps the export SQL in two places: output_sql for the page and ViewState for
    /// ImageButton3_Click, which reads only the ViewState copy.
    /// </summary>
    private void setOutputSql(string sqlstr)
    {
        output_sql.Value = sqlstr;
        ViewState["output_sql"] = sqlstr;
    }

    /// <summary>
    /// Swaps column names in the select list for display aliases by plain text replacement, which
    /// depends on the exact spacing the page's queries use. Example: 'select id, theme,person,
    /// cdate,edate from notice' becomes 'select id as 序号, theme as 主题,person as 创建人, cdate as
    /// 创建日期,edate as 过期日期 from notice'.
    /// </summary>
    protected string replaceKeywords(string sqlstr)
    {
        sqlstr = sqlstr.Replace("id,", "id as 序号,");
        sqlstr = sqlstr.Replace("theme,", "theme as 主题,");
        sqlstr = sqlstr.Replace("person,", "person as 创建人,");
        // Only the comma-prefixed edate of the select list matches, so an edate in the where
        // clause, which follows a space, keeps its name.
        sqlstr = sqlstr.Replace(",edate", ",edate as 过期日期");
        sqlstr = sqlstr.Replace("cdate,", "cdate as 创建日期,");
        return sqlstr;
    }

    /// <summary>
    /// Checks the search form and dispatches. Radio1 and Radio2 choose the matching mode that the
    /// search methods apply, and Checkbox1 adds a cdate range that needs both dates. With neither
    /// radio checked, nothing is searched.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
          lbl_state.Text = "";
        // 获取关键字
        string keyword = this.txtKeyword.Text.Trim().ToLower().Replace("'", "''");
        // The keyword has already been trimmed and lowercased, with single quotes doubled. An
        // empty one stops the search without a message and only moves focus back to the box.
        if (keyword == "")
        {
            this.txtKeyword.Focus();
            
            return;
        }
        // The selected value names the column to search and goes into the SQL unchanged.
        string dpdkeyword = this.dpdKeywords.SelectedValue;
        // 获取开始时间
        string startDate = txtD1.Value.Trim().Replace("'", "''");

        // 获取结束时间
        string endDate = txtD2.Value.Trim().Replace("'", "''");
        // The value must be one of the dropdown's own items, because the search methods use it
        // directly as a column name.
        if (dpdkeyword == "" || this.dpdKeywords.Items.FindByValue(dpdkeyword) == null)
        {
            this.dpdKeywords.Focus();
            
            return;
        }

        // Both radio branches run the same checks; the difference between exact and partial
        // matching is made in the search methods.
        if (Radio2.Checked)
        {
            if (Checkbox1.Checked)
            {
                // Dates are checked in order, so a missing start date is reported before a missing
                // end date.
                if (startDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else if (startDate != "")
                {

                    if (endDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else if (endDate != "")
                    {
                        // 按照时间进行查询
                        SearchWithDate(keyword, dpdkeyword, startDate, endDate);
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

            if (Checkbox1.Checked)
            {
                if (startDate == "")
                {
                    lbl_state.Text = "提示：请选择起始时间";
                    return;
                }
                else if (startDate != "")
                {

                    if (endDate == "")
                    {
                        lbl_state.Text = "提示：请选择截止时间";
                        return;
                    }
                    else if (endDate != "")
                    {
                        // 按照时间进行查询
                        SearchWithDate(keyword, dpdkeyword, startDate, endDate);
                        return;
                    }
                }
            }

            else if (!Checkbox1.Checked)
            {
                SearchWithoutDate(keyword, dpdkeyword);
            }

        }

    }
    /// <summary>
    /// Builds a query with no date range. Radio1 uses LIKE '%keyword%' on the chosen column and
    /// Radio2 requires equality. When the column is edate, it tests expired or unexpired instead,
    /// and the keyword must be one of the listed yes or no words.
    /// </summary>
    protected void SearchWithoutDate(string keyword, string dpdkeyword)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        string sql = "";
        if (Radio1.Checked)
        {
                if (dpdkeyword == "edate")
                {
                  
                        // These words ask for expired notices (edate before today), and the next
                        // list asks for unexpired ones (edate after today). Example: the keyword
                        // 已过期 gives "where edate < today".
                        if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                        {
                            sql = "select id, theme,person, cdate,edate  from notice where edate  < '" + DateTime.Now.Date + "'";
                        }
                        else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                        {
                            sql = "select id, theme,person, cdate,edate  from notice where edate  > '" + DateTime.Now.Date + "'";
                        }
                        else
                        {
                            // Any other keyword clears the grid and returns without storing export
                            // SQL, so a later export still uses the previous query.
                            this.GridView1.DataSource = null;
                            this.GridView1.DataBind();
                            this.txtKeyword.Focus();
                            return;
                        }
                   
                }
                else
                {
                    // Example: column theme with keyword abc gives "where theme like '%abc%'".
                    sql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " like '%" + keyword + "%'";
                }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sql;
            GridView1.DataSource = SqlDataSource1;
            // Search results are shown unpaged, all on one page.
            this.GridView1.AllowPaging = false;
            this.GridView1.DataBind();
            output_name.Value = "查询结果";
            setOutputSql(replaceKeywords(sql));
            return;
        }
        else if (Radio2.Checked)
        {
            if (dpdkeyword == "edate")
            {

                if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                {
                    sql = "select id, theme,person, cdate,edate  from notice where edate  < '" + DateTime.Now.Date + "'";
                }
                else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                {
                    sql = "select id, theme,person, cdate,edate  from notice where edate  > '" + DateTime.Now.Date + "'";
                }
                else
                {
                    this.GridView1.DataSource = null;
                    this.GridView1.DataBind();
                    this.txtKeyword.Focus();
                    return;
                }

            }
            else
            {
                // Example: column person with keyword abc gives "where person = 'abc'"; the
                // keyword was lowercased before it got here.
                sql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " = '" + keyword + "'";
            }
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            SqlDataSource1.SelectCommand = sql;
            GridView1.DataSource = SqlDataSource1;
            this.GridView1.AllowPaging = false;
            this.GridView1.DataBind();
            output_name.Value = "查询结果";
            setOutputSql(replaceKeywords(sql));
        }


    }
    /// <summary>
    /// Same shape as SearchWithoutDate with an extra cdate filter. The start date gets 0:0:0 and
    /// the end date 23:59:59, so both end days are covered in full: a range from D1 to D2 runs from
    /// midnight of D1 through the last second of D2.
    /// </summary>
    protected void SearchWithDate(string keyword, string dpdkeyword, string startDate, string endDate)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        string sql = "";
        try
        {
            if (Radio1.Checked)
            {
                if (dpdkeyword == "edate")
                {

                        if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                        {
                            // The parentheses only group the edate test; the Radio2 branch builds
                            // the same filter without them.
                            sql = "select id, theme,person, cdate,edate  from notice where (" + dpdkeyword + " < '" +DateTime.Now.Date + "') and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                        }
                        else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                        {
                            sql = "select id, theme,person, cdate,edate  from notice where (" + dpdkeyword + " > '" + DateTime.Now.Date + "') and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59' ";
                        }
                        else
                        {
                            this.GridView1.DataSource = null;
                            this.GridView1.DataBind();
                            this.txtKeyword.Focus();
                            return;
                        }
                    
                }
                else
                {
                    sql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " like '%" + keyword + "%' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                // SelectCommand and ConnectionString are both set before DataBind, which is when
                // the query runs, so their order here has no effect.
                SqlDataSource1.SelectCommand = sql;
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                this.GridView1.DataSource = SqlDataSource1;
                this.GridView1.AllowPaging = false;
                this.GridView1.DataBind();
                output_name.Value = "查询结果";
                setOutputSql(replaceKeywords(sql));


            }
            else if (Radio2.Checked)
            {
                if (dpdkeyword == "edate")
                {

                        if (keyword == "是" || keyword == "过期" || keyword == "已过期" || keyword == "已经过期")
                        {
                            sql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " < '" + DateTime.Now.Date + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                        }
                        else if (keyword == "不是" || keyword == "不过期" || keyword == "否" || keyword == "没有" || keyword == "没有过期" || keyword == "未过期")
                        {
                            sql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " > '" + DateTime.Now.Date + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                        }
                        else
                        {
                            this.GridView1.DataSource = null;
                            this.GridView1.DataBind();
                            this.txtKeyword.Focus();
                            return;
                        }
                    
                }
                else
                {
                    sql = "select id, theme,person, cdate,edate  from notice where " + dpdkeyword + " = '" + keyword + "' and cdate between '" + startDate + " 0:0:0' and '" + endDate + " 23:59:59'";
                }
                SqlDataSource1.SelectCommand = sql;
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                this.GridView1.DataSource = SqlDataSource1;
                this.GridView1.AllowPaging = false;
                this.GridView1.DataBind();
                output_name.Value = "查询结果";
                setOutputSql(replaceKeywords(sql));
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Exports the last stored query. The text comes from ViewState, not from output_sql, and is
    /// exported only when it is not blank and checkexit accepts it.
    /// </summary>
    protected void ImageButton3_Click(object sender, ImageClickEventArgs e)
    {
        string exportSql = ViewState["output_sql"] as string;
        if (exportSql != null && exportSql.Trim() != "" && LDBcon.checkexit(exportSql.Trim()))
        {
            // The file title joins output_name, which holds the default or search title, with a
            // notice-list suffix.
            common.toExcel(exportSql.Trim(), output_name.Value.Trim() + "-公告列表");
        }
    }
    /// <summary>
    /// Paging always rebinds the default unexpired list through grid1Bind, so moving to another
    /// page leaves any search result.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
    /// <summary>
    /// Toggles the query panel by the current arrow image. An image URL matching neither arrow
    /// leaves everything as it is.
    /// </summary>
    protected void img_open_Click(object sender, ImageClickEventArgs e)
    {
        if (img_open.ImageUrl == "Images/arrow_d.gif")
        {
            img_open.ImageUrl = "Images/arrow_u.gif";
            img_open.ToolTip = "收起查询面板";
                Panel1.Visible = true;
        }
        else if (img_open.ImageUrl == "Images/arrow_u.gif")
        {
            img_open.ImageUrl = "Images/arrow_d.gif";
            img_open.ToolTip = "展开查询面板";
                Panel1.Visible = false;
        }
    }


}
