/*
 * Lets the administrator of one file category request changes to archived files. The category id
 * arrives as query string id, and Page_Load and grid1Bind both require that
 * vttree.fileAdministrator for that id matches the session login, ignoring case. The flow has
 * three steps. First the user ticks files in GridView1; button1_Click then copies their ids into
 * Label3 and shows them in GridView2 inside Panel1, where GridView2_DataBound pre-ticks only files
 * without an open request. Finally Button3_Click inserts one pending 修改 row per file into fileApp
 * and notifies each file's update approver by system message, plus email if chosen.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

/// <summary>
/// 功能描述：
///         “文件管理->修改申请”操作。提供给各文件管理员修改文件的申请
/// </summary>
public partial class myApp_updateApp : System.Web.UI.Page
{
    /// <summary>
    /// An empty or missing id stops quietly and leaves the grid unbound. A non-numeric id, or a
    /// different administrator, shows the warning instead.
    /// </summary>
    protected void Page_Load( object sender, EventArgs e )
    {
        string loginid = "";
        if ( Session[ "loginid" ] == null )
        {
            Response.Redirect( "../relogin.aspx" );
            
            return;
        }
        loginid = Session["loginid"].ToString().Trim();
        if ( !IsPostBack )
        {
            if ( ( Request.QueryString["id"] ?? "" ).Trim() == "" )
                return;
            string id = Request.QueryString[ "id" ].Trim();
            int treeId;
            if (!int.TryParse(id, out treeId) || LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + treeId, "fileAdministrator").ToLower()!= loginid.ToLower())
            {
                Label2.Text = "提示：您不是该类别文件的管理员，不能执行此操作！";
                return;
            }
            grid1Bind();
        }
        // Set on every request so that pressing Enter in the form triggers Button3.
        Form.DefaultButton = "Button3";

    }

    /// <summary>
    /// Repeats the administrator check because postback handlers also call it, and Page_Load's
    /// check does not run on postbacks; on failure it hides GridView1. Lists only files in state
    /// 已归档文件 within this category, newest id first.
    /// </summary>
    protected void grid1Bind()
    {
        int treeId;
        if (!int.TryParse(Request.QueryString["id"], out treeId) || LDBcon.comClassRetStr("select fileAdministrator from vttree where treeId=" + treeId, "fileAdministrator").ToLower() != Session["loginid"].ToString().Trim().ToLower())
        {
            Label2.Text = "提示：您不是该类别文件的管理员，不能执行此操作！";
            GridView1.Visible = false;
            return;
        }
        string cmdstr = "SELECT [fileno], [fname], [id], [version], [filestate],[people],[cdate],updateapprover FROM [vtFile] WHERE (([fileState] = '已归档文件') AND ([treeid] = @treeid)) order by [id] desc";
        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = cmdstr;
        SqlDataSource1.SelectParameters.Clear();
        // The raw query string value is bound as the parameter; the TryParse above has already
        // rejected non-numeric values.
        SqlDataSource1.SelectParameters.Add( "treeid", Request.QueryString[ "id" ] );
        GridView1.DataBind();


        
    }

    /// <summary>
    /// Returns the vtUser Uname for a login id; a null argument becomes an empty string through
    /// Convert.ToString.
    /// </summary>
    public string GetUname(object o)
    {
        return LDBcon.comClassRetStr("select Uname from vtUser where loginId='" + Convert.ToString(o) + "'","Uname");

    }

    /// <summary>
    /// Select-all box: copies its own checked state onto every row's chk_id on the current page of
    /// GridView1.
    /// </summary>
    protected void CheckBox2_CheckedChanged( object sender, EventArgs e )
    {
        CheckBox obj = sender as CheckBox;
        if ( obj.Checked == true )
        {
            for ( int i = 0; i < GridView1.Rows.Count; i++ )
            {
                CheckBox chk_id = GridView1.Rows[ i ].FindControl( "chk_id" ) as CheckBox;
                chk_id.Checked = true;
            }

        }
        else
        {
            for ( int i = 0; i < GridView1.Rows.Count; i++ )
            {
                CheckBox chk_id = GridView1.Rows[ i ].FindControl( "chk_id" ) as CheckBox;
                chk_id.Checked = false;
            }

        }

    }

    protected void button1_Click(object sender, EventArgs e)
    {
        
        Label2.Text = "";
        List<string> fIDList = new List<string>();
        string strFileindex = "";
        //先把选中的文件放置到集合fIDlist中。
        CheckBox chk_id = new CheckBox();
        // Each row's checkbox carries the vtfile id in its ValidationGroup.
        for ( int i = 0; i < GridView1.Rows.Count; i++ )
        {
            chk_id = GridView1.Rows[ i ].FindControl( "chk_id" ) as CheckBox;
            if ( chk_id.Checked == true )
            {
                fIDList.Add( chk_id.ValidationGroup );
            }

        }

        // Nothing is bound or shown when no file is ticked.
        if ( fIDList.Count == 0 )
        {
            Label2.Text = "提示：请选择要修改的文件！";
            return;

        }



        foreach ( string file in fIDList )
        {
            strFileindex = strFileindex + file + ",";

        }

        // Drops the trailing comma. Ids 3 and 7 become '3,7,' and then '3,7', so Label3 holds
        // '(3,7)' for the IN clause.
        strFileindex = strFileindex.Substring( 0, strFileindex.Length - 1 );
        Label3.Text = "(" + strFileindex + ")";
        // Label3 keeps the id list across postbacks, and the query is built from its text rather
        // than from parameters.
        SqlDataSource2.SelectCommand = "SELECT fileno, fname, id, " +
                                      " version, filestate,people,cdate " +
                                     "FROM vtFile WHERE id IN " + Label3.Text.Trim();
        SqlDataSource2.ConnectionString = LDBcon.getSqlConstr();
        GridView2.DataBind();
        Panel1.Visible = true;
        // Submitting becomes possible only after a selection has been loaded into GridView2.
        Button3.Enabled = true;

    }

    /// <summary>
    /// Runs after GridView2 binds. It rebuilds the ticked list from GridView1 and, only when that
    /// list is non-empty, sets the default for each row of the second grid.
    /// </summary>
    protected void GridView2_DataBound( object sender, EventArgs e )
    {

        if ( Session[ "loginid" ] == null )
            return ;


        List<string> frelist = new List<string>();
        CheckBox chk_id = new CheckBox();
        for ( int i = 0; i < GridView1.Rows.Count; i++ )
        {
            chk_id = GridView1.Rows[ i ].FindControl( "chk_id" ) as CheckBox;
            if ( chk_id.Checked == true )
            {
                frelist.Add( chk_id.ValidationGroup );
            }

        }

        if ( frelist.Count != 0 )
        {

            if ( GridView2.Rows.Count == 0 )
            {
                return;
            }

            for ( int i = 0; i < GridView2.Rows.Count; i++ )
            {
                CheckBox chk_selected_id = GridView2.Rows[ i ].FindControl( "chk_selected_id" ) as CheckBox;
                Label lbl = GridView2.Rows[ i ].FindControl( "Label2" ) as Label;
                string fno = LDBcon.comClassRetStr( "select fileno from vtfile where id=" + lbl.Text.Trim(), "fileno" ).Trim();

               // Looks for a fileApp row with the same file number that is still 待批 or 转他人; an
               // empty result is taken as no open request.
               string id=LDBcon.GetIdentity("SELECT * FROM fileApp WHERE id IN (SELECT id FROM fileapp WHERE  (state = '待批' or state='转他人')) AND fileno = '" + fno + "'");
                // Files without an open request start ticked. Files with one are unticked and
                // disabled with a tooltip, so Button3 never submits them.
                if (id == "")
                    chk_selected_id.Checked = true;

                else
                 {
                    chk_selected_id.Checked = false;

                    chk_selected_id.Enabled = false;
                    chk_selected_id.ToolTip = "已有未处理申请记录";

                    frelist.Remove( lbl.Text.Trim() );
                   
                }
            }
        }

    }
    /// <summary>
    /// Clears the result message and rebinds the first grid.
    /// </summary>
    protected void Button2_Click( object sender, EventArgs e )
    {

        Label4.Text = "";
        GridView1.DataBind();
    }
    protected void Button3_Click( object sender, EventArgs e )
    {
        if ( Session[ "loginid" ] == null )
            return ;
        string loginid = Session[ "loginid" ].ToString();

        List<string> fIDList = new List<string>();
        CheckBox chk_selected_id = new CheckBox();
        string upapprover = "";
        // A first pass checks every ticked row in GridView2. If any lacks an update approver, an
        // alert names its file number and the whole submission stops before anything is inserted.
        for ( int i = 0; i < GridView2.Rows.Count; i++ )
        {
            chk_selected_id = GridView2.Rows[ i ].FindControl( "chk_selected_id" ) as CheckBox;
            // The approver is looked up for unticked rows too, but only a ticked row can stop the
            // submission.
            upapprover = LDBcon.comClassRetStr("select updateapprover from vtfile where id=" + chk_selected_id.ValidationGroup, "updateapprover").Trim();
            if (upapprover == "" && chk_selected_id.Checked)
            {

                upapprover = LDBcon.comClassRetStr("select fileno from vtfile where id=" + chk_selected_id.ValidationGroup, "fileno").Trim();
                ScriptManager.RegisterClientScriptBlock(this,GetType()," ","<script>alert('文件编号为：" + upapprover + "的文件没有设置修改批准人。操作终止。');</script>", false);
                return;
            }
            if ( chk_selected_id.Checked == true )
            {
                fIDList.Add( chk_selected_id.ValidationGroup );
            }

        }
        Label4.Text = "";
        if ( fIDList.Count == 0 )
        {
            Label4.Text = "提示：请选择要修改的文件";
            Label4.Visible = true;
            return;
        }

     
      

        string fileno = "";
        string fname = "";
        // One connection serves all inserts and is closed in finally; the lookups run through
        // separate LDBcon calls.
        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlCommand cmd = null;

        try
        {

           

            for ( int i = 0; i < fIDList.Count; i++ )
            {

                //该fileid文件的修改批准人
               upapprover  = LDBcon.comClassRetStr("select updateapprover from vtfile where id=" + fIDList[ i ].Trim(), "updateapprover").Trim();


                fileno = LDBcon.comClassRetStr( "select fileno from vtFile where id=" + fIDList[ i ].Trim(), "fileno" ).Trim();
               //判断要申请修改的文件是否已经存在于申请表——》如果不存在则增加一条新的修改申请记录
                if ( document.checkExist_inFileapp( fileno ,"修改") == false )
                {
                   
                    fname = LDBcon.comClassRetStr( "select fname from vtFile where id=" + fIDList[ i ].Trim(), "fname" ).Trim();

                    // The new row records the signed-in administrator as lenderId and the file's
                    // update approver as approverId. It also stores state 待批, returned 0, the
                    // current time as text, TextBox1 as the reason and 修改 as lenderState.
                    string sql = "insert into fileApp (fileno,fname,lenderId,approverId,state,returned,cdate,lendReason,lenderState) values (@fileno,@fname,@lenderId,@approverId,@state,@returned,@cdate,@lendReason,@lenderState)";
                    cmd = new SqlCommand( sql, con );
                    cmd.Parameters.AddWithValue( "@fileno", fileno );
                    cmd.Parameters.AddWithValue( "@fname", fname );
                    cmd.Parameters.AddWithValue( "@lenderId", loginid );
                    cmd.Parameters.AddWithValue( "@approverId", upapprover );
                    cmd.Parameters.AddWithValue( "@state", "待批" );
                    cmd.Parameters.AddWithValue( "@returned", 0 );
                    cmd.Parameters.AddWithValue( "@cdate", DateTime.Now.ToString() );
                    cmd.Parameters.AddWithValue( "@lendReason", TextBox1.Text.Trim() );
                    cmd.Parameters.AddWithValue( "@lenderState", "修改" );


                    cmd.ExecuteNonQuery();

                    //插入一条记录到系统临时消息表
                    email.sendSystemMsg(upapprover,loginid, "文件修改申请审批通知", "您有新的文件修改申请需要审批.文件:" + fname + " 请尽快办理.", System.DateTime.Now, 1);
                    //判断是否要发送email:
                    if ( CheckBox4.Checked )
                    {
                        // The email goes to the same approver, with LDBcon.xmlPath mapped to a
                        // server path as its last argument.
                        email.dealEmail( "您有新的文件修改申请需要审批.文件:" + fname + " 请尽快办理.",upapprover, "文件修改申请审批",Server.MapPath(LDBcon.xmlPath));
                    }

                }

            }

            // The count is fIDList.Count, so it includes files skipped because a request already
            // existed.
            Label4.Text = "提示：" + fIDList.Count + "份文件提交成功！";
            // Disabling Button3 stops the same selection being submitted twice; button1_Click
            // enables it again.
            Button3.Enabled = false;
        }
        catch
        {
            // Any exception, including one from messaging, reports failure, while rows inserted
            // before it remain.
            Label4.Text = "提示：提交失败！";
        }
        finally
        {

            con.Close();
        }



    }

    /// <summary>
    /// Cancels the selection step: rebinds the first grid, clears the stored id list and hides the
    /// panel.
    /// </summary>
    protected void Button4_Click( object sender, EventArgs e )
    {
        GridView1.DataBind();
        Label3.Text = "";
        Panel1.Visible = false;
    }
    /// <summary>
    /// ImageButton1 and Button2_Click1 perform the same reset. They hide the panel, store an empty
    /// list under ViewState 'mid', rebind GridView2 with a null DataSource, and rebind GridView1
    /// through the administrator check.
    /// </summary>
    protected void ImageButton1_Click( object sender, ImageClickEventArgs e )
    {
        Panel1.Visible = false;
        Label4.Text = "";


        List<string> idstr = new List<string>();
        ViewState[ "mid" ] = idstr;

        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();
       

    }
    protected void Button2_Click1( object sender, EventArgs e )
    {
        Label4.Text = "";
        Panel1.Visible = false;
        List<string> idstr = new List<string>();
        ViewState[ "mid" ] = idstr;

        GridView2.DataSource = null;
        GridView2.DataBind();
        grid1Bind();

    }


}
