/*
 * Builds an HTML history of approval decisions for the file behind a lentfile record and leaves it
 * in the protected str field. The id query value leads to a lentfile row, then to its file number
 * and file name for the labels. Every lentfile row for that file number in one of three decision
 * states then adds one table to str, and an empty result gives a placeholder table instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class myApp_checkLeaderWord2 : System.Web.UI.Page
{
    /// <summary>
    /// str accumulates the markup across the reader loop and starts empty, which the final check
    /// relies on.
    /// </summary>
    protected string str = "";
    protected string fileno = "";
    protected string fname = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        long lentId;
        // A value that does not parse leaves lentId at 0, so the lookup runs with id=0 instead of
        // failing.
        long.TryParse(Server.UrlDecode(Request["id"].Trim()), out lentId);
        fileno = LDBcon.comClassRetStr("select fileno from lentfile where id=" + lentId.ToString(), "fileno");
        fname = LDBcon.comClassRetStr("select fname from vtfile where fileno='" + fileno + "'", "fname");
        lbl_fileno.Text = fileno;
        lbl_fname.Text = fname;

        string cap0 = "";
        string agree = "";
        string notagree = "";
        string tosb = "";
        string cap1 = "";
        string cap2 = "";
        string cap3 = "";

        // The agree, notagree and tosb values must match the state text stored in lentfile,
        // because they are compared literally in the query.
        cap0 = "批准人：";
        agree = "同意";
        notagree = "不同意";
        tosb = "转他人";
        cap1 = "批准日期：";
        cap2 = "批准结果：";
        cap3 = "批准意见：";


        SqlConnection con;
        con = LDBcon.getcon();
        SqlCommand cmd = con.CreateCommand();
        SqlDataReader dr;

        string fid = "";
        string frid = "";

        // Rows are ordered by adate so the history reads oldest decision first.
        cmd.CommandText = "select * from lentfile where fileno='" + fileno + "' and (state='" + agree + "' or state='" + notagree + "' or state='" + tosb + "')  order by adate ";
        try
        {
            con.Open();
            dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                str = str + " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td style='width: 86px;'>" + cap0 + "</td><td >";
                // Each table row shows the approver's display name, the date, the result and the
                // reason.
                str = str + LDBcon.comClassRetStr("select uname from vtuser where loginid='" + dr["approverid"].ToString().Trim() + "'", "uname");
                str = str + "</td></tr><tr><td style='width: 86px; '>" + cap1 + "</td><td> ";
                str = str + dr["adate"].ToString();
                str = str + " </td></tr><tr><td style='width: 86px; '>" + cap2 + "</td><td>";
                str = str + dr["state"].ToString().Trim();
                // For a forwarded decision, the follow-up row whose from_id is this row's id
                // supplies the next approver, shown as "from -> to".
                if (dr["state"].ToString().Trim() == "转他人")
                {
                    fid = dr["id"].ToString().Trim();
                    frid = LDBcon.comClassRetStr("select approverid from lentfile where from_id=" + fid, "approverid");
                    str = str + "( " + LDBcon.comClassRetStr("select uname from vtuser where loginid='" + dr["approverid"].ToString().Trim() + "'", "uname") + " -> " + LDBcon.comClassRetStr("select uname from vtuser where loginid='" + frid + "'", "uname") + " ) ";
                }
                str = str + "</td></tr><tr><td style='width: 86px;   border-bottom: black 1px dashed;'>" + cap3 + "</td><td  style=' border-bottom: black 1px dashed;'>&nbsp;";
                // The reason text is HTML-encoded before it is placed in the table cell.
                str = str + HttpUtility.HtmlEncode(dr["leaderReason"].ToString());
                str = str + "</td></tr></table>";
            }
            dr.Close();
        }
        catch
        {
        }
        finally
        {
            con.Close();
        }
        // When no rows matched, or the query failed before the first row, str is still empty and
        // gets a single placeholder table.
        if (str == "")
        {
            str = str + " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td >------暂无数据------</td></tr></table>";
        }
    }
}
