/*
 * Stores internal messages in the msg table and sends mail over SMTP. dealEmail looks up the
 * recipient's address, reads the sender address, password and server from the settings XML, and
 * then calls sendEmail.
 */
using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.Text;

/// <summary>
/// 系统消息与电子邮件
/// </summary>
public class email
{
    //写一条系统消息（toDo 为 1 时列入待办事项）
    public static void sendSystemMsg(string receiverId, string senderId, string topic, string contents, DateTime cdate, int toDo)
    {
        using (SqlConnection con = LDBcon.getcon())
        {
            con.Open();
            // urgent is always stored as 0 here.
            SqlCommand cmd = new SqlCommand("insert into msg (receiverId,senderId,topic,contents,cdate,urgent,toDo) values (@p0,@p1,@p2,@p3,@p4,0,@p5)", con);
            cmd.Parameters.AddWithValue("@p0", receiverId);
            cmd.Parameters.AddWithValue("@p1", senderId);
            cmd.Parameters.AddWithValue("@p2", topic);
            cmd.Parameters.AddWithValue("@p3", contents);
            cmd.Parameters.AddWithValue("@p4", cdate);
            cmd.Parameters.AddWithValue("@p5", toDo);
            cmd.ExecuteNonQuery();
        }
    }
    //用设置中的系统邮箱把内容发到该用户的邮件地址（没有地址则不发）
    public static void dealEmail(string contents, string loginid, string title, string xmlPath)
    {
        string eTo = Convert.ToString(LDBcon.retValue("select email from emailAddr where loginid=@p0", "email", loginid)).Trim();
        // With no address row, retValue gives null, which becomes "", so no mail is sent and
        // nothing throws.
        if (eTo == "") return;
        string eFrom = vtconfig.GetElement(xmlPath, "techEmail");
        // The system mailbox address serves as the sender, the display name and the SMTP user
        // name.
        sendEmail(eFrom, eFrom, eFrom, vtconfig.GetElement(xmlPath, "techPass"), eTo, title, contents, vtconfig.GetElement(xmlPath, "smtp"));
    }
    //smtpHost 可写作 "主机" 或 "主机:端口"
    public static void sendEmail(string from, string fromName, string user, string password, string to, string subject, string body, string smtpHost)
    {
        MailMessage msg = new MailMessage(new MailAddress(from, fromName, Encoding.UTF8), new MailAddress(to));
        msg.Subject = subject;
        msg.SubjectEncoding = Encoding.UTF8;
        msg.Body = body;
        msg.BodyEncoding = Encoding.UTF8;
        string[] hp = smtpHost.Split(':');
        // Example: "h:587" gives host "h" and port 587; without a colon the port is 25. A
        // non-numeric port throws FormatException.
        SmtpClient client = new SmtpClient(hp[0], hp.Length > 1 ? Convert.ToInt32(hp[1]) : 25);
        client.Credentials = new NetworkCredential(user, password);
        // Send is synchronous and throws on failure.
        client.Send(msg);
    }
}
