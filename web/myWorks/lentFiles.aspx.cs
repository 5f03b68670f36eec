/*
 * Shows the signed-in user's borrowing requests from lentFile in GridView1, and lets the user
 * filter them by approval state, page through them and delete their own. Page_Load fills the state
 * filter on the first request and calls grid1Bind. Later filter changes, paging and deletes rebind
 * through grid1BindByState, which uses the dropdown's current value. The grid's templates call the
 * small helpers once per row, and each helper looks up that row's state again. So only approved
 * (同意) requests get working links, blue styling and a new-window target, and every other row gets
 * '#'.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Data.SqlClient;

/// <summary>
///功能描述：我的文件->借阅文件操作
/// </summary>
public partial class myWorks_lentFiles : System.Web.UI.Page
{
   

    protected void Page_Load( object sender, EventArgs e )
    {
        // A missing login sends the user to the relogin page before any grid work is done.
        if ( Session[ "loginID" ] == null )
            Response.Redirect( "../relogin.aspx" );

        if ( !IsPostBack )

        { //0状态栏选项：全部;1.同意;2.待批3.不同意

            // Each item value is the literal state string stored in lentFile.state, except 全部
            // (all), which grid1BindByState treats as no state filter beyond excluding 转他人.
            DropDownList1.Items.Add( new ListItem( "全部", "全部" ) );
            DropDownList1.Items.Add( new ListItem( "同意", "同意" ) );
            DropDownList1.Items.Add( new ListItem( "待批", "待批" ) );
            DropDownList1.Items.Add( new ListItem( "不同意", "不同意" ) );
            grid1Bind();
        }

    }

    /// <summary>
    /// Binds the unfiltered list. It takes this lender's rows that are not deleted (del=0), not in
    /// state 转他人, and whose edate is empty or later than the current moment, newest id first. The
    /// lender id goes in as a parameter; the current time is formatted into the SQL text.
    /// </summary>
    protected void grid1Bind()
    {
        if ( Session[ "loginid" ] == null )
        {
            Response.Redirect( "../relogin.aspx" );
            return;
        }

        string loginid = Session[ "loginid" ].ToString();
        string cmdstr = "select id,fileno,fname,state,adate,edate,leaderReason,approverid,downloads,prints from lentFile where (edate is null or edate >'" + DateTime.Now + "') and del=0  and  lenderId=@lenderId and (state != '转他人') order by id desc";



        SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
        SqlDataSource1.SelectCommand = cmdstr;
        // Clearing first stops repeated binds from adding a second lenderId parameter.
        SqlDataSource1.SelectParameters.Clear();
        SqlDataSource1.SelectParameters.Add( "lenderId", loginid );
        GridView1.DataBind();

    }

    /// <summary>
    /// Builds client script for an approved request. It looks up the vtfile id by file number; for
    /// file id 42 it returns openw('../document/docpage2.aspx?id= 42','806','485'). Any other state
    /// yields '#'.
    /// </summary>
    protected string getUrl(object fno,object lentfile_id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + lentfile_id.ToString().Trim(), "state") == "同意")
        {
            string fid = LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
            return "openw('../document/docpage2.aspx?id= " + fid + "','806','485')";
        }
        else
            return "#";


    }

    /// <summary>
    /// Blue marks approved requests; Color.Empty leaves the default colour.
    /// </summary>
    protected Color getColor(object fno,object lentfile_id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + lentfile_id.ToString().Trim(), "state") == "同意")
              return Color.Blue;
        else
              return Color.Empty;
          
    }

    /// <summary>
    /// Returns the vtfile id whose fileno equals the trimmed file number.
    /// </summary>
    protected string getFid(object fno)
    {
        return LDBcon.comClassRetStr("select id from vtfile where fileno='" + fno.ToString().Trim() + "'", "id");
    }

    /// <summary>
    /// Returns the string '1' when the request row has downloads=1, otherwise '0'.
    /// </summary>
    protected string getDownload(object id)
    {
        if (LDBcon.checkexit("select * from lentFile where id=" + id.ToString() + " and downloads=1"))
            return "1";
        else
            return "0";

    }


    /// <summary>
    /// Picks an icon from a flag value. The text 'false', in any letter case, gives wd.gif.
    /// Anything else gives yd.gif, including true and null (Convert.ToString turns null into an
    /// empty string).
    /// </summary>
    protected string Getimg(object o)
    {
        string img = "";
        if ( System.Convert.ToString( o ).ToLower() == "false" )
            img = "wd.gif";
        else
            img = "yd.gif";
        return img;
       

    }

    /// <summary>
    /// For an approved request, reads the request's file number, maps it to a vtfile id and builds
    /// an openDoc link that also carries the request id. For example, request 15 for file id 42
    /// gives ../document/openDoc.aspx?from=vtfile&amp;id=42&amp;map=lentfile&amp;mapid=15.
    /// </summary>
    protected string getHref( object id )
    {
        if ( LDBcon.comClassRetStr( "select state from lentFile where id=" + id.ToString().Trim(), "state" ) == "同意" )
        {
            string fno = LDBcon.comClassRetStr( "select fileno from lentFile where id=" + id.ToString().Trim(), "fileno" );
            string fid = LDBcon.comClassRetStr( "select id from vtfile where fileno='" + fno + "'", "id" );

            return "../document/openDoc.aspx?from=vtfile&id=" + fid + "&map=lentfile&mapid=" + id.ToString().Trim();
        }
        else
            return "#";
    }


    /// <summary>
    /// Maps an approver's login id to the uname stored in vtUser.
    /// </summary>
    protected string getApproverName( object logid )
    {
       return LDBcon.comClassRetStr( "select uname from vtUser where loginid='" + logid.ToString() + "'", "uname" );


    }

    /// <summary>
    /// Uses the same approval check as getHref, but resolves the file id with one join of lentFile
    /// and vtfile on fileno, and links to docpage2 instead.
    /// </summary>
    protected string getFileid( object id )
    {
        if ( LDBcon.comClassRetStr( "select state from lentFile where id=" + id.ToString().Trim(), "state" ) == "同意" )
        {
            string fid = LDBcon.comClassRetStr("select vtfile.id as id from vtfile,lentFile where lentFile.id=" + id.ToString().Trim() +" and lentFile.fileno=vtfile.fileno", "id");
            return "../document/docpage2.aspx?id=" + fid;
        }
        else
            return "#";

    }

    /// <summary>
    /// Approved requests open in a new window; the others stay in the current frame.
    /// </summary>
    protected string getTarget(object id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + id, "state") == "同意")
            return "_blank";
        else
            return "_self";
    }

    /// <summary>
    /// Inline-style counterpart of getColor, returning CSS text rather than a Color.
    /// </summary>
    protected string getStyle(object id)
    {
        if (LDBcon.comClassRetStr("select state from lentFile where id=" + id, "state") == "同意")
             return " color:Blue ;";
        else return "";
      

          
    }

   

    /// <summary>
    /// Changing the filter rebinds the grid with the chosen state.
    /// </summary>
    protected void DropDownList1_SelectedIndexChanged( object sender, EventArgs e )
    {
        grid1BindByState();

    }

    /// <summary>
    /// Rebinds GridView1 from the dropdown's value, with each branch setting its own SelectCommand.
    /// The date cutoff is midnight today rather than the current time, so requests ending later
    /// today still show. Only 全部 excludes 转他人; the other branches match one state exactly. These
    /// queries do not select downloads and prints.
    /// </summary>
    private void grid1BindByState()
    {
        if ( Session[ "loginid" ] == null )
        {
            Response.Write( "../relogin.aspx" );
            return;
        }

        string loginid = Session[ "loginid" ].ToString();
        SqlDataSource1.SelectParameters.Clear();
        SqlDataSource1.SelectParameters.Add( "lenderId", loginid );
        if ( DropDownList1.SelectedValue == "全部" )
        {

            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + (DateTime.Now).Date + "') and del=0 and (state != '转他人') and lenderId=@lenderId order by id desc";

            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();


        }
        if ( DropDownList1.SelectedValue == "同意" )
        {

            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + (DateTime.Now).Date + "') and state='同意' and del=0 and lenderId=@lenderId order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();

        }
        if ( DropDownList1.SelectedValue == "待批" )
        {

            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + (DateTime.Now).Date + "') and (state='待批' ) and del=0 and lenderId=@lenderId order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();

        }
        if ( DropDownList1.SelectedValue == "不同意" )
        {

            SqlDataSource1.SelectCommand = "select id,fileno,fname,state,adate,edate,leaderReason,approverid from lentFile where (edate is null or edate >'" + (DateTime.Now).Date + "') and state='不同意' and del=0 and lenderId=@lenderId order by id desc";
            SqlDataSource1.ConnectionString = LDBcon.getSqlConstr();
            GridView1.DataBind();

        }





    }

    /// <summary>
    /// Paging rebinds through the filtered path, so the chosen state filter survives page changes.
    /// </summary>
    protected void GridView1_PageIndexChanging( object sender, GridViewPageEventArgs e )
    {
        GridView1.PageIndex = e.NewPageIndex;
        grid1BindByState();

    }


    //删除操作
    protected void ImageButton2_Click(object sender, ImageClickEventArgs e)

    {
      
    // Deletes one request, taking the row id from the button's CommandName. A value that does not
    // parse as an int is reported as a failure without touching the database.
    lblstate.Text = "";
        if ( Session[ "loginid" ] == null )
        {
            Response.Redirect( "../relogin.aspx" );
            
            return;
        }

        string loginid = Session[ "loginid" ].ToString();

        ImageButton obj = sender as ImageButton;
        int lentId;
        if ( !int.TryParse( obj.CommandName.Trim(), out lentId ) )
        {
            lblstate.Text = "删除记录操作失败！";
            return;
        }
        // The file number is read before the delete because the log entry needs it after the row
        // is gone.
        string fileno = LDBcon.comClassRetStr( "select fileno from lentFile where id=" + lentId, "fileno" );

          try
          {
            SqlConnection con = LDBcon.getcon();
            con.Open();
            try
            {
                // Matching lenderId as well means only the signed-in user's own request can be
                // removed. Zero affected rows, as for another user's id or an already deleted row,
                // is reported as a failure.
                SqlCommand cmd = new SqlCommand( "delete from lentFile where id=@id and lenderId=@lenderId", con );
                cmd.Parameters.AddWithValue( "@id", lentId );
                cmd.Parameters.AddWithValue( "@lenderId", loginid );
                if ( cmd.ExecuteNonQuery() == 0 )
                {
                    lblstate.Text = "删除记录操作失败！";
                    return;
                }
            }
            finally
            {
                // The connection is closed in finally whether or not the delete succeeded, and
                // before logging starts.
                con.Close();
            }
            string uname =LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname");
            XJone.insertvtLog( uname, "删除借阅申请记录：文件编号： " + fileno, "借阅申请操作", DateTime.Now );
            

            // Reloads the parent frame named homeLeft with appleft.aspx?a=0 after the deletion.
            string js = "<script>window.parent['homeLeft'].location='../myapp/appleft.aspx?a=0'</script>";
            ScriptManager.RegisterClientScriptBlock(this, GetType()," ",js,false);
            
            lblstate.Text = "删除记录操作成功！";
            grid1BindByState();
          }
          catch
          {
              lblstate.Text = "删除记录操作失败！";
          }


    }



    /// <summary>
    /// After each bind, wires client script into every row. The leader-words link calls ssx with
    /// the URL-encoded value held in its ValidationGroup. The download link is shown only on
    /// approved rows whose state label has ToolTip '1'.
    /// </summary>
    protected void GridView1_DataBound( object sender, EventArgs e )
    {


        LinkButton lkb = null;
        for ( int i = 0; i < GridView1.Rows.Count; i++ )
        {
          
            lkb = ( LinkButton )GridView1.Rows[i].FindControl( "linkb_checkleaderwords" );
            lkb.OnClientClick = "ssx(" + System.Web.HttpUtility.UrlEncode(lkb.ValidationGroup.Trim())+ ",1)";
            Label lbl = GridView1.Rows[ i ].FindControl( "lbl_state" ) as Label;
          

            if ( lbl.Text.Trim() == "同意" &&lbl.ToolTip=="1" )
            {
                // The download link is searched for only inside the row's seventh cell (index 6).
                // Its ValidationGroup value is passed to df without encoding.
                LinkButton lkb2 = GridView1.Rows[ i ].Cells[ 6 ].FindControl( "linkb_download" ) as LinkButton;
                lkb2.Visible = true;
                lkb2.OnClientClick = "df("+ lkb2.ValidationGroup.Trim() + " )";
            }


        }
    }

}
