using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class SystemManagement_toDo : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            if (Session["loginID"] == null)
            {
                // Redirect with one argument ends the response, so nothing below runs when the
                // session is missing.
                Response.Redirect("../relogin.aspx");
            }

            // Every handler casts ViewState["mid"] without a null check, so the list must be
            // created here.
            List<string> lt = new List<string>();
            ViewState["mid"] = lt;

            gridvBind();

            lbl_db.Text = LDBcon.comClassRetStr("select count(*) as num from msg where  receiverId='" + Session["loginid"].ToString().Trim().Replace("'", "''") + "' and del=0 and toDo=1", "num");
            // Only the presence of fresh matters, as in the fresh=0 link from checkMail; any value
            // reloads the left frame.
            if (Request["fresh"] != null)
            {
                Response.Write("<script>window.parent['homeLeft'].location='myMailleft.aspx?a=2'</script>");
            }
        }
    }

    /// <summary>
    /// 用于显示邮件是否紧急
    /// </summary>
    public string Getjj(object o)
    {
        return Convert.ToBoolean(o) ? "紧急" : "普通";
    }

    protected string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginid='" + Convert.ToString(o).Replace("'", "''") + "'", "Uname");
    }

    protected string GetContents30(object o)
    {
        // Cuts the text to its first 30 characters for the list, so a 45-character body shows
        // characters 0 to 29; shorter text, and null, which becomes an empty string, are returned
        // whole.
        string s = Convert.ToString(o);
        int len = s.Length;
        if (len > 30)
        {
            return s.Substring(0, 30);
        }
        else
        {
            return s.Substring(0, len);
        }
    }

    protected string Getattname(object o)
    {
        // The attachment is looked up by its attId column.
        return LDBcon.comClassRetStr("select attname from msgAttachs where attId=" + Convert.ToString(o), "attname");
    }

    protected string Getimg(object o)
    {
        return Convert.ToBoolean(o) ? "yd.gif" : "wd.gif";
    }
    protected string Getimg1(object o)
    {
        return Convert.ToBoolean(o) ? "db.gif" : "wb.gif";
    }

    /// <summary>
    /// Does nothing on an empty grid; otherwise it ticks or unticks every row on the current page,
    /// and ids on other pages stay as they are.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        if (GridView1.Rows.Count != 0)
        {

            List<string> lt = ViewState["mid"] as List<string>;
            CheckBox cb = sender as CheckBox;
            if (cb.Checked == true)
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    // The row's message id travels in the check box's ValidationGroup, and
                    // Contains keeps the list free of duplicates.
                    CheckBox cb2 = GridView1.Rows[i].Cells[1].FindControl("CheckBox3") as CheckBox;
                    if (!lt.Contains(cb2.ValidationGroup))
                    {
                        lt.Add(cb2.ValidationGroup);
                    }
                    cb2.Checked = true;
                }
            }
            else
            {
                for (int i = 0; i < GridView1.Rows.Count; i++)
                {
                    CheckBox cb2 = GridView1.Rows[i].Cells[1].FindControl("CheckBox3") as CheckBox;
                    if (lt.Contains(cb2.ValidationGroup))
                    {
                        lt.Remove(cb2.ValidationGroup);
                    }
                    cb2.Checked = false;
                }
            }
            ViewState["mid"] = lt;

        }
    }
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        // Adds or removes this row's id only; a repeated tick never lists an id twice.
        CheckBox cb = sender as CheckBox;
        List<string> lt = ViewState["mid"] as List<string>;
        if (cb.Checked == true)
        {
            if (!lt.Contains(cb.ValidationGroup))
            {
                lt.Add(cb.ValidationGroup);
            }

        }
        else
        {
            if (lt.Contains(cb.ValidationGroup))
            {
                lt.Remove(cb.ValidationGroup);
            }
        }
        ViewState["mid"] = lt;

    }

    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> lt = ViewState["mid"] as List<string>;
        int rows = GridView1.Rows.Count;
        if (lt.Count != 0)
        {
            if (rows != 0)
            {
                for (int i = 0; i < rows; i++)
                {
                    // Ticks are restored by matching Label1 against the list, so Label1 must show
                    // the same id that the check box carries in ValidationGroup.
                    Label lb = GridView1.Rows[i].Cells[0].FindControl("Label1") as Label;
                    if (lt.Contains(lb.Text))
                    {
                        CheckBox cb = GridView1.Rows[i].Cells[0].FindControl("CheckBox3") as CheckBox;
                        cb.Checked = true;
                    }
                }
            }
        }
    }
    protected void Button6_Click(object sender, EventArgs e)
    {
        List<string> lt = ViewState["mid"] as List<string>;
        if (lt.Count != 0)
        {
            string s = "";
            for (int i = 0; i < lt.Count; i++)
            {
                s += lt[i] + ",";
            }
            LDBcon.executeQry(string.Format("update msg set toDo=0 where id in(" + s.Substring(0, s.Length - 1) + ")"));
        }
        ViewState["mid"] = new List<string>();
        gridvBind();

        string scriptx = "<script>window.parent['homeLeft'].location='myMailleft.aspx?a=0'</script>";
        // After the flags are cleared, the parent's homeLeft frame is reloaded with a=0.
        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", scriptx, false);

    }

    /// <summary>
    /// Each call reads the whole list fresh from the database. The connection is closed straight
    /// after Fill, and the in-memory table is bound so the grid can page over every row.
    /// </summary>
    protected void gridvBind()
    {

        // A missing session leaves no receiver to filter by, so the request is sent to the login
        // page.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginid"].ToString();
        //连接字符串
        SqlConnection Con = LDBcon.getcon();
        //打开数据库连接
        Con.Open();
        //设置查询字符串
        string sql = "SELECT id,receiverId, senderId,topic,contents, cdate,urgent,reads,toDo  FROM msg WHERE (receiverId = @receiverId"
                   + " and del=0 and toDo=1) order by id desc";
        //创建数据适配器(传入查询字符串和连接对象)
        SqlDataAdapter Adapter = new SqlDataAdapter();
        Adapter.SelectCommand = new SqlCommand(sql, Con);
        Adapter.SelectCommand.Parameters.AddWithValue("@receiverId", loginid);
        //创建DataSet数据集
        DataSet Ds = new DataSet();
        //把数据适配器中的数据填充到数据集中
        Adapter.Fill(Ds, "t1");
        Con.Close();
        GridView1.DataSource = Ds.Tables["t1"];
        GridView1.DataBind();
    }
    protected void GridView1_PageIndexChanging1(object sender, GridViewPageEventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginid"].ToString();
        // The new index must be set before DataBind so that the re-run query renders that page,
        // and GridView1_DataBound then restores its ticks.
        GridView1.PageIndex = e.NewPageIndex;
        //连接字符串
        SqlConnection Con = LDBcon.getcon();
        //打开数据库连接
        Con.Open();
        //设置查询字符串
        string sql = "SELECT id,receiverId, senderId,topic,contents, cdate,urgent,reads,toDo  FROM msg WHERE (receiverId = @receiverId"
                   + " and del=0 and toDo=1) order by id desc";
        //创建数据适配器(传入查询字符串和连接对象)
        SqlDataAdapter Adapter = new SqlDataAdapter();
        Adapter.SelectCommand = new SqlCommand(sql, Con);
        Adapter.SelectCommand.Parameters.AddWithValue("@receiverId", loginid);
        //创建DataSet数据集
        DataSet Ds = new DataSet();
        //把数据适配器中的数据填充到数据集中
        Adapter.Fill(Ds, "t1");
        Con.Close();
        GridView1.DataSource = Ds.Tables["t1"];
        GridView1.DataBind();
    }
}
