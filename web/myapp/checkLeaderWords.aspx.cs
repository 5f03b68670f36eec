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
        fileno = LDBcon.comClassRetStr("select fileno from fileapp where id="+safeId(HttpUtility.UrlDecode(Request["id"].Trim())),"fileno");
        fname = LDBcon.comClassRetStr("select fname from vtfile where fileno='"+fileno+"'","fname");
        lbl_fileno.Text = fileno;
        lbl_fname.Text = fname;
        string type = Request["type"].Trim();
        string str1="";string str2="";string str3="";string str4="";string str5="";string str6="";string str7="";string str8="";
        if (type == "1")
        {
            str1="批准人：";
            str2="同意";str3="不同意";str4="转他人";str5="完成";
            str6="批准日期：";
            str7="批准结果：";
            str8="批准意见：";
        }
        else if (type == "2")
        {
            str1="批准人：";
            str2="同意";str3="不同意";str4="转他人";str5="完成";
            str6="批准日期：";
            str7="批准结果：";
            str8="批准意见：";
        }
        SqlConnection con=LDBcon.getcon();
        SqlCommand cmd=con.CreateCommand();
        SqlDataReader dr;
        string tmpid="",tmploginid="";
        
        
        if (type == "1")
        {
            
            cmd.CommandText="select * from fileapp where lenderstate='修改' and  fileno='"+fileno+
            "' and (state='"+str2+"' or state='"+str3+"' or state='"+str4+"' or state='"+str5+"')"+" order by adate ";
        }
        else if(type=="2")
        {
            cmd.CommandText="select * from fileapp where lenderstate='销毁' and  fileno='"+fileno+
            "' and (state='"+str2+"' or state='"+str3+"' or state='"+str4+"' or state='"+str5+"')"+" order by adate ";
        }
        
        try
        {
            con.Open();
            dr=cmd.ExecuteReader();
            while(dr.Read())
            {
                str=str+" <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td style='width: 86px;'>"
                    +str1+"</td><td >";
                str=str+LDBcon.comClassRetStr("select uname from vtuser where loginid='"+dr["approverid"].ToString().Trim()+"'","uname");
                
                str=str+"</td></tr><tr><td style='width: 86px; '>"
                    +str6+"</td><td> ";
                str=str+dr["adate"].ToString();
                
                str=str+" </td></tr><tr><td style='width: 86px; '>"
                    +str7+"</td><td>";
                if(dr["state"].ToString().Trim()=="完成")
                {
                    str=str+"同意";
                }
                else
                    str=str+dr["state"].ToString().Trim();
                    
                if(dr["state"].ToString().Trim()=="转他人")
                {
                    tmpid=dr["id"].ToString().Trim();
                    tmploginid=LDBcon.comClassRetStr("select approverid from fileapp where from_id="+tmpid,"approverid");
                    str=str+"( "+LDBcon.comClassRetStr("select uname from vtuser where loginid='"+dr["approverid"].ToString().Trim()+"'","uname")+
                        " -> "
                        +LDBcon.comClassRetStr("select uname from vtuser where loginid='"+tmploginid+"'","uname")+" ) ";
                    
                }
                
                str=str+"</td></tr><tr><td style='width: 86px;   border-bottom: black 1px dashed;'>"
                    +str8+"</td><td  style=' border-bottom: black 1px dashed;'>&nbsp;";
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
    protected static string safeId(string id)
    {
        long n;
        if(id!=null && long.TryParse(id.Trim(),out n))
            return n.ToString();
        return "0";
    }
}
