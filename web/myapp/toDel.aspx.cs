/*
 * Lets the file administrator of one category, named by the id query value, request destruction of
 * archived files. GridView1 lists the category's archived files. button1_Click turns the ticked
 * ids into an IN list in Label3 and shows them in GridView2. GridView2_DataBound pre-ticks rows
 * and locks those that already have an open application. Button3_Click inserts one pending fileApp
 * row per remaining file and messages that file's delete approver. The reset handlers return to
 * the plain list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data.SqlClient;

public partial class myApp_toDel : System.Web.UI.Page
{


    protected void Page_Load(object sender, EventArgs e)
    {
        string userId = "";
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        else
        {
            userId = Session["loginid"].ToString().Trim();
        }
         if (!IsPostBack)
        {

            // Without an id value nothing is bound on the first load.
            if ((Request.QueryString["id"] ?? "") == "") return;
            // The category's administrator login is compared with the session login, ignoring
            // case.
            if (LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + GetTreeId(), "fileAdministrator").ToLower() != userId.ToLower())
            {
                Label2.Text = "提示：您不是该类别文件的管理员，不能执行此操作！";
                return;
            }
            grid1Bind();
        }	
        // Pressing Enter in the form submits Button3.
        Form.DefaultButton = "Button3";


    }
    protected string GetTreeId()
    {
        long treeId;
        // A value that does not parse becomes 0, for example "12 " gives "12" and "x" gives "0",
        // so only digits reach the SQL text.
        long.TryParse(Request.QueryString["id"].Trim(), out treeId);
        return treeId.ToString();
    }
    protected void grid1Bind()
    {
        // The administrator check is repeated here because postback handlers (paging, Button2 and
        // the reset buttons) call grid1Bind without Page_Load's first-load check.
        if (LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + GetTreeId(), "fileAdministrator").ToLower() != Session["loginid"].ToString().Trim().ToLower())
        {
            Label2.Text = "提示：您不是该类别文件的管理员，不能执行此操作！";
            GridView1.Visible = false;
            return;
        }
        // Only archived files of this category are listed, newest id first.
        string sql = "SELECT [fname], [id], [fileno], [version], [filestate],[people],[cdate],delapprover FROM [vtFile] WHERE (([fileState] = '已归档文件') AND ([treeid] =" + GetTreeId() + "))  order by [id] desc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = sql;
        GridView1.DataBind();
    }
    //显示用户名
    public string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + Convert.ToString(o) + "'", "Uname");
    }
    protected void CheckBox2_CheckedChanged1(object sender, EventArgs e)
    {
        CheckBox ck = sender as CheckBox;
        // Ticking the header box sets or clears chk_id on every row of the current page only.
        if (ck.Checked)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox ck_id = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
                ck_id.Checked = true;
            }
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox ck_id = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
                ck_id.Checked = false;
            }
        }
    }
    protected void GridView1_DataBound1(object sender, EventArgs e)
    {
    }
    protected void button1_Click(object sender, EventArgs e)
    {
        Label2.Text = "";
        List<string> list = new List<string>();
        string s = "";
        CheckBox ck_id = new CheckBox();
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            ck_id = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
            if (ck_id.Checked)
            {

                // Each row checkbox carries its file id in ValidationGroup.
                list.Add(ck_id.ValidationGroup);
            }
        }
        if (list.Count == 0)
        {
            Label2.Text = "提示：" + "请选择要申请的文件";
            return;
        }
        foreach (string i in list)
        {
            s = s + i + ",";
        }
        // The trailing comma is dropped, for example ids 3 and 7 give "3,7," then "3,7", and
        // Label3 holds "(3,7)". That text is used directly as the IN clause below.
        s = s.Substring(0, s.Length - 1);
        Label3.Text = "(" + s + ")";
        SqlDataSource2.SelectCommand = "SELECT id ,fileno,fname,people, version, filestate,cdate FROM vtFile WHERE id IN " + Label3.Text.Trim();
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        GridView2.DataBind();
        Panel1.Visible = true;
        // Button3 becomes usable only after a preview has been bound.
        Button3.Enabled = true;
    }

    protected void GridView2_DataBound(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            return;
        }
        List<string> list = new List<string>();
        CheckBox ck_id = new CheckBox();
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            ck_id = GridView1.Rows[i].FindControl("chk_id") as CheckBox;
            if (ck_id.Checked)
            {

                list.Add(ck_id.ValidationGroup);
            }
        }

        try
        {
            // Each previewed row's file number is looked up from the id in its Label2. An empty
            // GetIdentity result means no open application, and the row is pre-ticked. Otherwise
            // the row is unticked and disabled with a tooltip, so Button3 skips it. Errors leave
            // the checkboxes as they were.
            if (list.Count != 0 && GridView2.Rows.Count != 0)
            {
                for (int i = 0; i < GridView2.Rows.Count; i++)
                {
                    CheckBox ck_id2 = GridView2.Rows[i].FindControl("chk_selected_id") as CheckBox;

                    Label l1 = GridView2.Rows[i].FindControl("Label2") as Label;
                    string fileno = LDBcon.comClassRetStr("select fileno from vtfile where id=" + l1.Text.Trim(), "fileno").Trim();
                    string t_id = LDBcon.GetIdentity("SELECT * FROM fileApp WHERE id IN (SELECT id FROM fileapp WHERE (state = '待批' or state='转他人')) AND fileno = '" + fileno + "'");
                    if (t_id == "")
                    {
                        ck_id2.Checked = true;
                    }
                    else
                    {
                        ck_id2.Checked = false;
                        ck_id2.Enabled = false;
                        ck_id2.ToolTip = "已有未处理申请记录";
                        list.Remove(l1.Text.Trim());
                    }
                }
            }
        }
        catch { }


    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        Label4.Text = "";
        grid1Bind();
    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string userId = Session["loginid"].ToString();
        List<string> list = new List<string>();
        CheckBox ck_id = new CheckBox();
        for (int i = 0; i < GridView2.Rows.Count; i++)
        {
            // Only rows ticked in GridView2 are submitted, so files locked in the preview are left
            // out.
            ck_id = GridView2.Rows[i].FindControl("chk_selected_id") as CheckBox;
            if (ck_id.Checked)
            {

                list.Add(ck_id.ValidationGroup);
            }
        }


        List<string> suclist = new List<string>();
        List<string> flist = new List<string>();

        Label4.Text = "";

        string leaderlogin = "";
        if (list.Count == 0)
        {
            Label4.Text = "提示：" + "请选择要销毁的文件";

            return;
        }
        string filenoapp = "";
        string docname = "";

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Trim() == "")
            {
                continue;
            }
            // A file with no delapprover cannot be routed and is counted as a failure.
            leaderlogin = LDBcon.comClassRetStr("select delapprover from vtfile where id=" + list[i].Trim(), "delapprover").Trim();
            if (leaderlogin == "")
            {
                flist.Add(list[i]);
                continue;
            }

            filenoapp = LDBcon.comClassRetStr("select fileno from vtFile where id=" + list[i].Trim(), "fileno").Trim();
            // A file that already has a destruction application is skipped silently and counted
            // neither as success nor as failure.
            if (document.checkExist_inFileapp(filenoapp, "销毁"))//检查是否有改文件的申请记录
            {
                continue;
            }
            docname = LDBcon.comClassRetStr("select fname from vtFile where id=" + list[i].Trim(), "fname").Trim();
            try
            {
                string sql = @"insert into fileApp (fileno,fname,lenderId,approverId,state,returned,cdate,lendReason,lenderState) values ('{0}','{1}','{2}','{3}','{4}',{5},'{6}','{7}','{8}')";
                // Single quotes in the name and reason are doubled to fit the quoted literals. The
                // row starts in the pending state with returned 0 and lenderState marking a
                // destruction request.
                sql = string.Format(sql, filenoapp, docname.Replace("'", "''"), userId, leaderlogin, "待批", 0, DateTime.Now, TextBox1.Text.Trim().Replace("'", "''"), "销毁");
                LDBcon.executeQry(sql);
                suclist.Add(list[i]);
				// The system message is sent after the insert and the success count. If it throws,
				// the file ends up counted in both lists.
				email.sendSystemMsg(leaderlogin, userId.Trim(), "文件销毁申请审批通知", "您有新的文件销毁申请需要审批.文件:" + docname + ". 请尽快办理.", DateTime.Now,1);
                // E-mail goes out only when CheckBox4 is ticked, using the settings file at
                // LDBcon.xmlPath.
                if (CheckBox4.Checked)
                {
                    //email
                    email.dealEmail("您有新的文件销毁申请需要审批.文件:" + docname + " 请尽快办理.", leaderlogin, "文件销毁申请审批", Server.MapPath(LDBcon.xmlPath));
                }
            }
            catch
            {
                flist.Add(list[i]);
            }
        }
        // For example, with three files chosen, one without an approver, one already requested and
        // one inserted, the result reads one success and one failure.
        if (flist.Count == 0)
        {
            Label4.Text = "提示：" + suclist.Count.ToString() + "份文件提交成功！";
        }
        else
        {
            Label4.Text = "提示：" + suclist.Count.ToString() + " 份。未能提交:" + flist.Count.ToString() + " 份";
        }
        Label4.Visible = true;
        // Button3 is disabled so the same selection cannot be submitted twice; button1_Click
        // enables it again after a new preview.
        Button3.Enabled = false;
    }
    protected void Button4_Click(object sender, EventArgs e)
    {
        // Clears the IN list and hides the preview, but leaves GridView2's rows bound.
        Label3.Text = "";
        Panel1.Visible = false;

    }
    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // Resets to the plain list: hides the preview and result, stores an empty list under
        // ViewState "mid", empties GridView2 and rebinds GridView1. Button2_Click1 does the same.
        Panel1.Visible = false;
        Label4.Visible = false;
        List<string> list = new List<string>();
        ViewState["mid"] = list;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();

    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
    protected void Button2_Click1(object sender, EventArgs e)
    {
        Label4.Visible = false;
        Panel1.Visible = false;
        List<string> list = new List<string>();
        ViewState["mid"] = list;
        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
    }
}
