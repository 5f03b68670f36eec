/*
 * Builds the left-hand application menu. On the first load it reads the user's RoleId and fills
 * three tree views with links into the homeRight frame. A query value can choose the open
 * accordion pane. getApp returns per-user counts of lending, modify, destroy and returned-file
 * requests as strings.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class myApp_appleft : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a session the page returns silently, leaving the trees empty and the accordion
        // unchanged.
        if(Session["loginID"]==null)
        {
            return;
        }

        if (!IsPostBack)
        {
            try
            {
                // An empty RoleId makes Convert.ToInt32 throw; the empty catch then leaves all
                // three trees unbuilt.
                string roleId=LDBcon.comClassRetStr("select * from vtUser where loginId='"+Session["loginid"].ToString()+"'","RoleId");
                string str1=LDBconTow.getstring_lend(Convert.ToInt32(roleId));
                LDBcon.get2(TreeView1,str1,"K0","toLend.aspx","homeRight");
                str1=LDBconTow.getstring_reads(Convert.ToInt32(roleId));
                // TreeView2 and TreeView3 share the same reads string and differ only in target
                // page: updateApp.aspx versus toDel.aspx.
                LDBcon.get2(TreeView2,str1,"K0","updateApp.aspx","homeRight");
                LDBcon.get2(TreeView3,str1,"K0","toDel.aspx","homeRight");
            }
            catch
            {}
        }
        if(Request["a"]!=null)
        {
            // The check reads Request, which also covers form and cookies, but the value is read
            // from QueryString only.
            Accordion1.SelectedIndex=Convert.ToInt32(Request.QueryString["a"].Trim());
        }
    }

    /// <summary>
    /// Each key selects one count query for the logged-in user; an absent session returns an empty
    /// string, not "0".
    /// </summary>
    protected string getApp(string apptype)
    {
        if(Session["loginID"]==null)
            return "";
        string loginid=Session["loginID"].ToString();
        string str="";
        switch (apptype)
        {
            case "lendFile1": 
                // The lendFile cases count only loans with no end date or an end date after today,
                // split by state '待批', '同意' or '不同意'. Today's date is concatenated as text in the
                // server culture's format.
                str=LDBcon.comClassRetStr("SELECT count(id) as countid from lentFile WHERE  (edate is null or edate >'"+System.DateTime.Now.Date+
                    "') and (state='待批' ) and lenderId ='"+loginid+"'","countid");
                break;
            case "lendFile2":
                str=LDBcon.comClassRetStr("SELECT count(id) as countid  from lentFile where (edate is null or edate >'"+System.DateTime.Now.Date+
                    "') and state='同意'  and lenderId='"+loginid+"'","countid");
                break;
            case "lendFile3":
                str=LDBcon.comClassRetStr("SELECT count(id) as countid  from lentFile where (edate is null or edate >'"+System.DateTime.Now.Date+
                    "') and state='不同意'  and lenderId='"+loginid+"'","countid");
                break;    
            case "updateFile1":
                // The updateFile and delFile cases count fileapp rows with lenderState '修改' or
                // '销毁', split by the same three states.
                str=LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and (state='待批' ) and  lenderid='"+loginid+"'","countid");
                break;
            case "updateFile2":
                str=LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and  state='同意' and lenderid='"+loginid+"'","countid");
                break;
            case "updateFile3":
                str=LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='修改' and  state='不同意' and lenderid='"+loginid+"'","countid");
                break;
            case "delFile1":
                str=LDBcon.comClassRetStr("select count(id) as countid from fileapp where lenderState='销毁' and (state='待批' ) and lenderid='"+loginid+"'","countid");
                break;
            case "delFile2":
                str=LDBcon.comClassRetStr("select count(id) as countid from fileapp where   lenderState='销毁' and state='同意' and lenderid='"+loginid+"'","countid");
                break;
            case "delFile3":
                str=LDBcon.comClassRetStr("select count(id) as countid from fileapp where   lenderState='销毁' and state='不同意' and lenderid='"+loginid+"'","countid");
                break;
            case "unEAnewFile":
                // Joins vtfile to toapprovefile on fileno. A file with several returned approval
                // rows is counted once per row.
                str=LDBcon.comClassRetStr("select count(vtfile.id) as countid from vtfile,toapprovefile where " +
                    "(toapprovefile.state='审核退回 ' or toapprovefile.state='批准退回 ') and vtfile.filestate='审批未通过' " +
                    "and vtfile.loginid='"+loginid+"' and vtfile.fileno=toapprovefile.fileno ","countid");
                break;                                
        }
        // An unknown apptype or an empty lookup result both give "0".
        if(str=="")
        {
            str="0";
        }
        return str;
    }
}
