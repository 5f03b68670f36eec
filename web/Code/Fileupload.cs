/*
 * Keeps file contents in SQL Server image columns. FileToSqlBlob buffers a stream into msgAttachs
 * and returns the new row's id. insertFileToSqlBl runs the caller's SQL inside the caller's
 * transaction. SqlBlobToLocal writes the first cell of a query result to disk.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

/// <summary>
/// 数据库方式保存的文件
/// </summary>
public class Fileupload
{
    public static string conStr = LDBcon.conStr;

    //保存邮件附件，返回其 id
    public static string FileToSqlBlob(string name, Stream s)
    {
        using (SqlConnection con = new SqlConnection(conStr))
        {
            con.Open();
            SqlCommand cmd = new SqlCommand("insert into msgAttachs (attname,fcontents) values (@attname,@fcontents); select scope_identity() as id", con);
            cmd.Parameters.AddWithValue("@attname", name);
            cmd.Parameters.Add("@fcontents", SqlDbType.Image).Value = CryptoHelp.getStreamBytes(s);
            // scope_identity comes back as a decimal, which Convert.ToString turns into text such
            // as "42".
            return Convert.ToString(cmd.ExecuteScalar());
        }
    }
    //执行带一个二进制参数的语句
    public static void insertFileToSqlBl(string sql, string paramName, byte[] data, SqlConnection conn, SqlTransaction trans)
    {
        SqlCommand cmd = new SqlCommand(sql, conn, trans);
        cmd.Parameters.Add(paramName, SqlDbType.Image).Value = data;
        // The caller owns the connection and the transaction; this method neither opens nor
        // commits them.
        cmd.ExecuteNonQuery();
    }
    //把查询结果第一行第一列的二进制内容写到本地文件
    public static void SqlBlobToLocal(string sql, string localPath)
    {
        using (SqlConnection con = new SqlConnection(conStr))
        {
            con.Open();
            // If there are no rows, ExecuteScalar returns null and WriteAllBytes throws. A DBNull
            // cell fails the cast instead.
            byte[] data = (byte[])new SqlCommand(sql, con).ExecuteScalar();
            File.WriteAllBytes(localPath, data);
        }
    }
}
