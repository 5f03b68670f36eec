/*
 * Lets the signed-in user write one message and send a copy to each chosen user. Chosen login ids
 * live in a List<string> kept in ViewState["uid"]. The per-row and select-all check boxes add or
 * remove ids and rewrite TextBox1 with the chosen names, and GridView1_DataBound re-ticks listed
 * rows after every bind. Button1_Click checks subject, body and recipients, stores an uploaded
 * file first if there is one, and inserts one msg row per recipient. On success it clears the form
 * and the list and reloads the left frame.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class SystemManagement_Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }

        if (!Page.IsPostBack)
        {
            // The list must exist before any handler runs, because every handler casts
            // ViewState["uid"] and uses it without a null check.
            List<string> lt = new List<string>(); //发送邮件给谁
            ViewState["uid"] = lt;
            grid1Bind();
        }
    }

    protected void grid1Bind()
    {
        String ss = "SELECT [Uid], [loginId], [Uname] FROM [vtUser]";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = ss;
        GridView1.DataBind();
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // The session can expire between rendering the form and the click, so it is checked again
        // before the login id is read.
        if (Session["loginid"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        string loginid = Session["loginid"].ToString();
        // The checks stop at the first failure, so only one message is shown and nothing is
        // written.
        if (TextBox2.Text.Trim() == "")
        {
            Label2.Text = "主题不能为空！";
            Label2.Visible = true;
            return;
        }
        if (TextBox3.Text.Trim() == "")
        {
            Label2.Text = "内容不能为空！";
            Label2.Visible = true;
            return;
        }
        if ((ViewState["uid"] as List<string>).Count == 0)
        {
            Label2.Text = "收件人不能为空！";
            Label2.Visible = true;
            return;
        }

        try
        {
            // With a file, the attachment is stored first and its id is reused in every
            // recipient's row, so all copies share one stored attachment.
            if (FileUpload1.HasFile)
            {
                String attname = FileUpload1.PostedFile.FileName.Trim();
                // Doubling single quotes keeps the text inside the quoted SQL literals built
                // below.
                string topic = TextBox2.Text.Trim().Replace("'", "''");
                string contents = TextBox3.Text.Trim().Replace("'", "''");
                string urgent = CheckBox1.Checked ? "1" : "0";

                // 每次多选发给
                List<string> lt = ViewState["uid"] as List<string>;
                string toid = "";
                Stream attStream = FileUpload1.PostedFile.InputStream;
                // FileToSqlBlob must return a non-empty id; anything else aborts before any msg
                // row is written.
                string attId = Fileupload.FileToSqlBlob(attname, attStream);

                if (attStream != null)
                {
                    attStream = null;
                }

                if (attId != null && attId != "")
                {
                    // Blank ids are skipped, and each copy is a separate insert, so an exception
                    // part way through leaves the rows already inserted and lands in the catch
                    // below.
                    for (int i = 0; i < lt.Count; i++)
                    {
                        toid = lt[i];//得到每个ID
                        if (toid.Trim() != "")
                        {
                            LDBcon.executeQry(string.Format("insert into msg (receiverId,senderId,topic,contents,cdate,urgent,attId,toDO) values ('{0}','{1}','{2}','{3}','{4}','{5}',{6},{7})", toid, loginid, topic, contents, DateTime.Now.ToString(), urgent, attId, 0));
                        }
                    }
                }
                else//附件未存入，不发送
                {
                    // Returning here skips the reset, so the form and the recipient list stay
                    // filled for another try.
                    Label2.Text = "发送失败！";
                    return;
                }
            }
            else//没有附件，直接发邮件
            {
                string topic = TextBox2.Text.Trim().Replace("'", "''");
                string contents = TextBox3.Text.Trim().Replace("'", "''");
                string urgent = CheckBox1.Checked ? "1" : "0";

                // 每次多选发给
                List<string> lt = ViewState["uid"] as List<string>;
                string toid = "";
                for (int i = 0; i < lt.Count; i++)
                {
                    toid = lt[i];//得到每个ID
                    if (toid.Trim() != "")
                    {
                        LDBcon.executeQry(string.Format("insert into msg (receiverId,senderId,topic,contents,cdate,urgent,toDo) values ('{0}','{1}','{2}','{3}','{4}','{5}',{6})", toid, loginid, topic, contents, DateTime.Now.ToString(), urgent, 0));
                    }
                }
            }
            Label2.Text = "发送成功！";
        }
        catch (Exception)
        {
            // Any exception, including one raised while storing the file, returns before the
            // reset, so the user's input is kept.
            Label2.Text = "发送失败！";
            return;//保留已填写的内容
        }

        // The reset runs only after success; the rebind clears every tick because the new empty
        // list matches no row in GridView1_DataBound.
        ViewState["uid"] = new List<string>();
        grid1Bind();
        TextBox1.Text = "";
        TextBox2.Text = "";
        TextBox3.Text = "";
        CheckBox1.Checked = false;

        //刷新左边太
        string script = "<script>window.parent['homeLeft'].location='./myMailleft.aspx?a=1'</script>";
        Response.Write(script);
    }
    /// <summary>
    /// Each row's check box carries its user's login id in ValidationGroup. Ticking adds the id
    /// once and unticking removes it, and then TextBox1 is rebuilt from the whole list with one
    /// name lookup per id, so two picks read "(first)(second)". Label2 is cleared so an earlier
    /// send result no longer shows.
    /// </summary>
    protected void CheckBox3_CheckedChanged(object sender, EventArgs e)
    {
        Label2.Text = "";
        CheckBox cb = sender as CheckBox;
        List<string> lt = ViewState["uid"] as List<string>;
        if (cb.Checked == true)
        {
            if (!lt.Contains(cb.ValidationGroup))
            {
                lt.Add(cb.ValidationGroup);
            }
            if (lt.Count != 0)
            {
                string st = "";
                for (int i = 0; i < lt.Count; i++)
                {
                    st += "(" + LDBcon.comClassRetStr("select Uname from vtuser where loginid='" + lt[i] + "'", "Uname").Trim() + ")";
                }
                TextBox1.Text = st;
            }
            else
            {
                TextBox1.Text = "";
            }
        }
        else
        {
            if (lt.Contains(cb.ValidationGroup))
            {
                lt.Remove(cb.ValidationGroup);
            }
            if (lt.Count != 0)
            {
                string st = "";
                for (int i = 0; i < lt.Count; i++)
                {
                    st += "(" + LDBcon.comClassRetStr("select Uname from vtuser where loginid='" + lt[i] + "'", "Uname").Trim() + ")";
                }
                TextBox1.Text = st;
            }
            else
            {
                TextBox1.Text = "";
            }
        }
        // Storing the list back keeps the change for the next postback and for
        // GridView1_DataBound.
        ViewState["uid"] = lt;
    }
    /// <summary>
    /// Acts only on the rows of the current grid page; ids chosen on other pages stay in the list
    /// and stay in TextBox1.
    /// </summary>
    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        Label2.Text = "";
        CheckBox cb = sender as CheckBox;
        List<string> lt = ViewState["uid"] as List<string>;
        if (cb.Checked == true)
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                // Cells[3] is searched for the row check box; a row whose id is already listed
                // keeps the tick it has.
                CheckBox cb2 = GridView1.Rows[i].Cells[3].FindControl("CheckBox3") as CheckBox;
                if (!lt.Contains(cb2.ValidationGroup))
                {
                    lt.Add(cb2.ValidationGroup);
                    cb2.Checked = true;
                }
            }
        }
        else
        {
            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                CheckBox cb2 = GridView1.Rows[i].Cells[3].FindControl("CheckBox3") as CheckBox;
                if (lt.Contains(cb2.ValidationGroup))
                {
                    lt.Remove(cb2.ValidationGroup);
                    cb2.Checked = false;
                }
            }
        }
        if (lt.Count != 0)
        {
            string st = "";
            for (int i = 0; i < lt.Count; i++)
            {
                st += "(" + LDBcon.comClassRetStr("select Uname from vtuser where loginid='" + lt[i] + "'", "Uname").Trim() + ")";
            }
            TextBox1.Text = st;
        }
        else
        {
            TextBox1.Text = "";
        }
        ViewState["uid"] = lt;

    }

    /// <summary>
    /// Runs after every bind, paging included, so the ticks follow the list rather than the
    /// controls' own state.
    /// </summary>
    protected void GridView1_DataBound(object sender, EventArgs e)
    {
        List<string> lt = ViewState["uid"] as List<string>;
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox cb = GridView1.Rows[i].Cells[3].FindControl("CheckBox3") as CheckBox;
            if (lt.Contains(cb.ValidationGroup))
            {
                cb.Checked = true;
            }
        }
    }

    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Setting the index before grid1Bind makes the bind render the new page, and
        // GridView1_DataBound then restores its ticks.
        GridView1.PageIndex = e.NewPageIndex;
        grid1Bind();
    }
}
