/*
 * Shows the review or approval opinions recorded for one file. It reads the file number and name
 * by id into labels. It then lists matching toApproveFile rows as HTML tables in str, which the
 * page renders; an empty result becomes a placeholder table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

/// <summary>
///功能描述：我的文件->退回文件的审核意见(type=1)、批准意见(type=2)
/// </summary>
public partial class myWorks_checkApproveWords : System.Web.UI.Page
{
    protected string str = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect with one argument ends the response, so the lines below do not run
        // without a session.
        if (Session["loginID"] == null)
            Response.Redirect("../relogin.aspx");

        // A missing type throws here, before the try; any value other than "1" is treated as
        // approval.
        string type = Request["type"].Trim();
        string typeName = type == "1" ? "审核" : "批准";
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = con.CreateCommand();
        SqlDataReader dr;
        try
        {
            con.Open();
            cmd.CommandText = "select fileno,fname from vtfile where id=@id";
            // A null id converts to 0; a non-numeric id throws FormatException, which the empty
            // catch swallows, leaving the placeholder.
            cmd.Parameters.AddWithValue("@id", Convert.ToInt32(Request["id"]));
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                lbl_fileno.Text = dr["fileno"].ToString();
                lbl_fname.Text = dr["fname"].ToString();
            }
            dr.Close();
            cmd.CommandText = "select vtuser.uname,toApproveFile.cdate,toApproveFile.state,toApproveFile.leaderword from toApproveFile left join vtuser on vtuser.loginid=toApproveFile.leaderid" +
                " where toApproveFile.fileno=@fileno and toApproveFile.state like @state order by toApproveFile.id";
            // Reuses the command, so the earlier @id parameter stays attached; the file number
            // comes from the label filled by the first query.
            cmd.Parameters.AddWithValue("@fileno", lbl_fileno.Text);
            // Only the first character is matched. For example, type "1" gives the pattern "%审%",
            // which matches states such as '审核退回'.
            cmd.Parameters.AddWithValue("@state", "%" + typeName.Substring(0, 1) + "%");
            dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                str = str + " <table  cellpadding='0' cellspacing='0' style='width: 600px'><tr><td style='width: 86px;'>" + typeName + "人：</td><td >" + dr["uname"].ToString() +
                    "</td></tr><tr><td style='width: 86px; '>" + typeName + "日期：</td><td> " + dr["cdate"].ToString() +
                    " </td></tr><tr><td style='width: 86px; '>" + typeName + "结果：</td><td>" + dr["state"].ToString().Trim() +
                    "</td></tr><tr><td style='width: 86px;   border-bottom: black 1px dashed;'>" + typeName + "意见：</td><td  style=' border-bottom: black 1px dashed;'>&nbsp;" + HttpUtility.HtmlEncode(dr["leaderword"].ToString()) +
                    "</td></tr></table>";
            }
            dr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
        // Also reached when any database step threw.
        if (str == "")
        {
            str = " <table  cellpadding='0' cellspacing='0' style='width: 600px'>" +
                "<tr><td >------暂无数据------</td></tr></table>";
        }
    }
}
