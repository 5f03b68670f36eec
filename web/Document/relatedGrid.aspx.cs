/*
 * Lists the archived documents of one category in a paged grid, so the user can tick documents to
 * relate to the document named by fileno. The ticked file numbers live in a list kept in view
 * state. CheckBox1_CheckedChanged updates that list, GridView1_DataBound restores the ticks after
 * each bind, and Button1_Click turns each entry into a row of the related table. Page_Load must
 * create the list before any of these read it.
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
using System.Collections.Generic;

public partial class Document_relatedGrid : System.Web.UI.Page
{

    /// <summary>
    /// The list is created only on the first request; later postbacks reuse the one held in view
    /// state.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Session["loginid"] == null)
            {
                commons.MsgBox("您的会话已经过期,请重新登录!");
                Response.Write("<script>");
                Response.Write(" window.close();");
                Response.Write("</script>");
            }
            // Without fileno the page stops before the list is created and the grid is bound.
            if (Request["fileno"] == null)
            {
                return;
            }
            List<string> id = new List<string>();
            ViewState["id"] = id;
            grid1Bind();
        }
        this.Form.DefaultButton = "Button1";
    }
    /// <summary>
    /// Binds only when a session exists and treeid is given, and selects documents in the archived
    /// state for that category, newest first.
    /// </summary>
    protected void grid1Bind()
    {
        if (Session["loginid"] != null)
        {
            if (Request["treeid"] != null)
            {

                string sqlFiles = "SELECT [fileno] as 文件编号, [fname] as 文件名称, [treeid] as 类别编号, [sector] as 编制部门, [people] as 编制人, [version] as 版本号, [cdate] as 编制日期 FROM [vtFile] WHERE (([fileState]='已归档文件') and ([treeid] ='"
                    + sqlEscape(Request["treeid"]) + "')) ORDER BY [cdate] DESC";
                SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
                SqlDataSource1.SelectCommand = sqlFiles;
                // The select text is set before every bind, so paging binds against the same
                // query.
                GridView1.DataBind();
            }
        }
    }
    protected string getTreeName()
    {
        return LDBcon.comClassRetStr("select treeName from vttree where treeid='" + sqlEscape(Request.QueryString["treeid"].Trim()) + "'", "treeName");
    }
    /// <summary>
    /// Looks up a user's display name by login id; null input gives an empty string.
    /// </summary>
    protected string getUname(object ob)
    {
        if (ob != null)
        {
            return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + sqlEscape(ob.ToString()) + "'", "Uname");
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// 检查用户是否完成了选择,右
    /// </summary>
    /// <returns></returns>
    protected bool checkEmptyGrid()
    {
        // Reads the selection list from view state, and its count alone decides the result.
        List<string> id = ViewState["id"] as List<string>;
        if (id.Count != 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Each checkbox carries its row's file number in ValidationGroup, so that value is what gets
    /// added or removed; the Contains checks keep duplicates out of the list.
    /// </summary>
    protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ck = sender as CheckBox;
        List<string> id = ViewState["id"] as List<string>;

        if (ck.Checked)
        {
            if (!id.Contains(ck.ValidationGroup))
            {
                id.Add(ck.ValidationGroup);
            }
        }
        else
        {
            if (id.Contains(ck.ValidationGroup))
            {
                id.Remove(ck.ValidationGroup);
            }
        }
    }
    /// <summary>
    /// Runs after every bind, including page changes, so ticks chosen on other pages reappear when
    /// their rows are shown again.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> id = ViewState["id"] as List<string>;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            System.Web.UI.WebControls.CheckBox ckdel =
                    (System.Web.UI.WebControls.CheckBox)GridView1.Rows[i].FindControl("CheckBox1");
            if (id.Count != 0)
            {
                if (id.Contains(ckdel.ValidationGroup))
                {
                    ckdel.Checked = true;
                }
            }

            
            // The row of the document itself is shaded and its box disabled, so it cannot be
            // related to itself.
            if(GridView1.Rows[i].Cells[0].Text.Trim()==Request["fileno"].ToString())
            {
                ckdel.Enabled = false;
                GridView1.Rows[i].BackColor = System.Drawing.Color.FromArgb(224,235,255);
            }
        }
    }
    /// <summary>
    /// Rechecks the session and the relatedAdds right for the document's category before writing
    /// anything.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        string adder = "";
        if (Session["loginid"] != null)
        {
            adder = Session["loginid"].ToString();
        }
        else
        {
            commons.MsgBox("您的会话已经过期！");
            return;
        }
        
        string fileno = Request.QueryString["fileno"];
        int adderRoleId = LDBcon.comClassRetInt("select roleid from vtuser where loginid='" + sqlEscape(adder.Trim()) + "'", "roleid");
        int fileTreeId = LDBcon.comClassRetInt("select treeid from vtfile where fileno='" + sqlEscape(fileno == null ? null : fileno.Trim()) + "'", "treeid");
        if (!LDBcon.comClassRetBool("select relatedAdds from vtfile_power where treeid=" + fileTreeId + " and roleid=" + adderRoleId, "relatedAdds"))
        {
            lblState.Visible = true;
            lblState.Text = "您没有相关文件的添加权限 ！";
            return;
        }
        if (!checkEmptyGrid())
        {
            lblState.Visible = true;
            lblState.Text = "操作状态提示：您没有选中文件";
            return;
        }


        // The shared front of each insert carries the document number and name; each selected file
        // then appends its own number, name, adder and date.
        string sql_headPart = "insert into related (fileno,fname, rfileno,rfname,adder,cdate) values ('"
            + sqlEscape(fileno) + "','" + sqlEscape(LDBcon.comClassRetStr("select fname from vtfile where fileno='"+sqlEscape(fileno)+"'","fname"))+"','";
        string sql_Part = "";
        // This query is used to skip pairs that are already recorded.
        string sql_search_is_exit = "select fileno from related where fileno='" + sqlEscape(fileno) + "' and rfileno='";
        string sql_search_part = "";
        SqlConnection con = LDBcon.getcon();
        try
        {
            con.Open();
        }
        catch
        {
            lblState.Visible = true;
            lblState.Text = "数据库连接错误，操作终止！";
            return;
        }
        try
        {
            List<string> id = ViewState["id"] as List<string>;
            // Blank entries are skipped, and a pair is inserted only when the lookup for an
            // existing row returns an empty string.
            foreach (string ss in id)
            {
                if (ss.Trim() == "")
                {
                    continue;
                }
                sql_Part = sql_headPart;
                sql_Part = sql_Part + sqlEscape(ss.Trim()) + "','";

                sql_search_part = sql_search_is_exit;
                sql_search_part = sql_search_part + sqlEscape(ss.Trim()) + "'";
                if (LDBcon.comClassRetStr(sql_search_part, "fileno") == "")
                {
                    sql_Part = sql_Part + sqlEscape(LDBcon.comClassRetStr("select fname from vtfile where fileno='" + sqlEscape(ss) + "'", "fname")) + "','" + sqlEscape(adder) + "','" + System.DateTime.Now.Date + "')";

                    // Commands run without a transaction, so rows inserted before an error stay in
                    // place while the error text is shown.
                    SqlCommand cmd = new SqlCommand(sql_Part, con);
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
            lblState.Visible = true;
            lblState.Text = "操作状态提示：添加相关文件成功！";
        }
        catch
        {
            lblState.Visible = true;
            lblState.Text = "添加相关文件出错，操作停止！";

        }
        finally
        {
            con.Close();
        }
    }
    /// <summary>
    /// Rebinds so the grid loads the requested page.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
    /// <summary>
    /// Doubles single quotes for SQL literals; null becomes an empty string.
    /// </summary>
    private static string sqlEscape(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
