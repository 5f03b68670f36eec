/*
 * Writes one vtLog row per call, together with the client IP of the current request.
 */
using System;
using System.Data.SqlClient;
using System.Web;

/// <summary>
/// 操作日志
/// </summary>
public class XJone
{
    public static void insertvtLog(string uName, string LogContent, string LogObject, DateTime LogDate)
    {
        // Outside a web request there is no HttpContext, so the IP is stored as empty text.
        string ip = HttpContext.Current == null ? "" : HttpContext.Current.Request.UserHostAddress;
        using (SqlConnection con = LDBcon.getcon())
        {
            con.Open();
            SqlCommand cmd = new SqlCommand("insert into vtLog (uname,ip,logContent,logObject,logDate) values (@uname,@ip,@logContent,@logObject,@logDate)", con);
            // Null strings are replaced with "" because AddWithValue with a null value sends no
            // parameter at all and the insert fails.
            cmd.Parameters.AddWithValue("@uname", uName ?? "");
            cmd.Parameters.AddWithValue("@ip", ip ?? "");
            cmd.Parameters.AddWithValue("@logContent", LogContent ?? "");
            cmd.Parameters.AddWithValue("@logObject", LogObject ?? "");
            cmd.Parameters.AddWithValue("@logDate", LogDate);
            cmd.ExecuteNonQuery();
        }
    }
}
