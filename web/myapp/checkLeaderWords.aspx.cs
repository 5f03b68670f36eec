/*
 * Shows the approver history for one modify or destroy request. It resolves the request id to a
 * file number and name for the labels. It then renders each decided fileapp row as an HTML table
 * in str, with approver, date, result and reason. type "1" selects modify requests and "2" selects
 * destroy requests. Rows passed on to another approver also show who received them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class myApp_checkLeaderWords : System.Web.UI.Page
{
    protected string str = "";
    protected string fileno = "";
    protected string fname = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // The id is URL-decoded and reduced by safeId to an integer string; a missing id throws at
        // Trim before that.
        fileno = LDBcon.comClassRetStr("select fileno from fileapp where id="+safeId(HttpUtility.UrlDecode(Request["id"].Trim())),"fileno");
        fname = LDBcon.comClassRetStr("select fname from vtfile where fileno='"+fileno+"'","fname");
        lbl_fileno.Text = fileno;
        lbl_fname.Text = fname;
        string type = Request["type"].Trim();
        // Both branches below set identical captions. Any other type leaves these strings empty
        // and CommandText unset, so ExecuteReader throws inside the try and the placeholder is
        // shown.
        string cap0="";string agree="";string notagree="";string tosb="";string done="";string cap1="";string cap2="";string cap3="";
        if (type == "1")
        {
            cap0="批准人：";
            agree="同意";notagree="不同意";tosb="转他人";done="完成";
            cap1="批准日期：";
            cap2="批准结果：";
            cap3="批准意见：";
        }
        else if (type == "2")
        {
            cap0="批准人：";
            agree="同意";notagree="不同意";tosb="转他人";done="完成";
            cap1="批准日期：";
            cap2="批准结果：";
            cap3="批准意见：";
        }
        SqlConnection con=LDBcon.getcon();
        SqlCommand cmd=con.CreateCommand();
        SqlDataReader dr;
        string tmpid="",tmploginid="";
        
        
        if (type == "1")
        {
            
            // Keeps only decided states, ordered by adate, so the history reads oldest first.
            cmd.CommandText="select * from fileapp where lenderstate='修改' and  fileno='"+fileno+
            "' and (state='"+agree+"' or state='"+notagree+"' or state='"+tosb+"' or state='"+done+"')"+" order by adate ";
        }
        else if(type=="2")
        {
            cmd.CommandText="select * from fileapp where lenderstate='销毁' and  fileno='"+fileno+
            "' and (state='"+agree+"' or state='"+notagree+"' or state='"+tosb+"' or state='"+done+"')"+" order by adate ";
        }
        
        try
        {
            con.Open();
            dr=cmd.ExecuteReader();
            while(dr.Read())
            {
                str=str+" <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td style='width: 86px;'>"
                    +cap0+"</td><td >";
                // Each approver name is a separate lookup by approverid, made while the reader is
                // open.
                str=str+LDBcon.comClassRetStr("select uname from vtuser where loginid='"+dr["approverid"].ToString().Trim()+"'","uname");
                
                str=str+"</td></tr><tr><td style='width: 86px; '>"
                    +cap1+"</td><td> ";
                str=str+dr["adate"].ToString();
                
                str=str+" </td></tr><tr><td style='width: 86px; '>"
                    +cap2+"</td><td>";
                // '完成' is displayed as '同意'.
                if(dr["state"].ToString().Trim()=="完成")
                {
                    str=str+"同意";
                }
                else
                    str=str+dr["state"].ToString().Trim();
                    
                // For a forwarded row, the next approver is taken from the fileapp row whose
                // from_id equals this row's id, shown as "current -> next".
                if(dr["state"].ToString().Trim()=="转他人")
                {
                    tmpid=dr["id"].ToString().Trim();
                    tmploginid=LDBcon.comClassRetStr("select approverid from fileapp where from_id="+tmpid,"approverid");
                    str=str+"( "+LDBcon.comClassRetStr("select uname from vtuser where loginid='"+dr["approverid"].ToString().Trim()+"'","uname")+
                        " -> "
                        +LDBcon.comClassRetStr("select uname from vtuser where loginid='"+tmploginid+"'","uname")+" ) ";
                    
                }
                
                str=str+"</td></tr><tr><td style='width: 86px;   border-bottom: black 1px dashed;'>"
                    +cap3+"</td><td  style=' border-bottom: black 1px dashed;'>&nbsp;";
                // Only the reason text is HTML-encoded.
                str=str+HttpUtility.HtmlEncode(dr["leaderReason"].ToString());
                    
                str=str+"</td></tr></table>";
            }
            dr.Close();
        }
        catch{}
        finally
        {
            con.Close();
        }
        if(str=="")
        {
        
            str=str+" <table  cellpadding='0' cellspacing='0' style='width: 600px'>" +
                "<tr><td >------暂无数据------</td></tr></table>";
        }
    }
    /// <summary>
    /// Returns the trimmed value as a long written back as text, or "0" when it is null or not a
    /// long. For example, " 42 " gives "42" and "abc" gives "0".
    /// </summary>
    protected static string safeId(string id)
    {
        long n;
        if(id!=null && long.TryParse(id.Trim(),out n))
            return n.ToString();
        return "0";
    }
}
