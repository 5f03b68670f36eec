/*
 * Runs the login page and its password recovery panel. Button1_Click first applies the edition
 * check (userTrialCheck for trial, checkVTDBMS for formal), then probes the database, then passIn
 * matches the entered name and DES-encrypted password against vtuser and stores the login id in
 * session on success. The recovery panel getpwd starts hidden; btn_getPwd_Click shows it,
 * next_ServerClick loads the user's question and email, and btnSummit_Click checks the answer and
 * mails the decrypted password. Login messages go to Label1, recovery messages to lbl_pwd_state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using AjaxControlToolkit;
using System.Data.SqlClient;
using System.Diagnostics;
public partial class relogin : System.Web.UI.Page
{
    /// <summary>
    /// Only on first load: clearing the session login id means opening this page signs the current
    /// user out before the recovery panel is hidden and the name box focused.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            if (Session["loginid"] != null)
            {
                Session["loginid"] = null;
            }
            getpwd.Visible = false;
            Text1.Focus();
        }
    }
    /// <summary>
    /// Returns true if any running process is named crypvtmgt, compared case-insensitively by
    /// lowercasing both sides; the loop visits every process rather than stopping at the first
    /// match.
    /// </summary>
    private bool checkVTDBMS()
    {
        Process[] processes = Process.GetProcesses();
        bool ret = false;
        foreach (Process p in processes)
        {
            if (p.ProcessName.ToLower() == "crypvtmgt".ToLower()) { ret = true; }
        }
        return ret;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        commons.check_verflag(Server.MapPath(LDBcon.trialAccessName));        
        // The edition flag decides which gate applies; any value other than trial or formal ends
        // the click without a message.
        if (LDBcon.ver_flag == "trial")
        {
            if (!userTrialCheck()) { return; };
        }
        else if (LDBcon.ver_flag == "formal")
        {
            if( !checkVTDBMS() )
            {
                string msg1 ="<script>alert('加密狗程序未启动。');</script>";
                ScriptManager.RegisterClientScriptBlock(this, this.GetType()," ", msg1, false);
                // Disabling Button1 keeps further login attempts from this page until it is loaded
                // again.
                Button1.Enabled = false;

                return;
            }
        }
        else { return; }
        
        
        // A connection is opened and closed only to prove the database is reachable; any exception
        // shows the SQL Server message and passIn is never reached.
        try
        {
            SqlConnection sqlconn = LDBcon.getcon();
            sqlconn.Open();
            sqlconn.Close();
            sqlconn = null;
        }
        catch
        {
            Label1.Text = "错误：服务器端未打开SQL Server 服务管理器 ！";
            return;
        }
        passIn();
    }
    /// <summary>
    /// The password is encrypted with LDBcon.crppwd before comparison, so stored passwords must use
    /// the same key; single quotes are doubled in every value placed in the queries.
    /// </summary>
    protected void passIn()
    {
        //密码验证
        string a, b, c, d;
        a = "select loginid from vtuser  where loginId='" + Text1.Value.Trim().Replace("'", "''") + "' and passWord='" + DESHelper.EncryptDES(Text2.Value.Trim(), LDBcon.crppwd).Replace("'", "''") + "' and state=1";
        b = "select loginid from vtuser  where loginId='" + Text1.Value.Trim().Replace("'", "''") + "' and passWord='" + DESHelper.EncryptDES(Text2.Value.Trim(), LDBcon.crppwd).Replace("'", "''") + "'";
        c = "select loginid from vtuser  where loginId='" + Text1.Value.Trim().Replace("'", "''") + "'";//用户名不存在
        d = "select loginid from vtuser  where loginId='" + Text1.Value.Trim().Replace("'", "''") + "' and state=1";//用户能用

        // An empty result means no row; a match on name, password and state 1 stores the trimmed,
        // lowercased name in session and redirects.
        if (LDBcon.comClassRetStr(a, "loginid") != "")
        {
            Session["LoginID"] = Text1.Value.Trim().ToLower();
            Response.Redirect("sysOnline.aspx");
            return;
        }
        else
        {//无此用户，用户已被禁用,密码错误
            // The disabled check runs first, so a disabled user with a wrong password sees the
            // disabled message: name found by c but not by d.
            if (LDBcon.comClassRetStr(c, "loginid") != "" && LDBcon.comClassRetStr(d, "loginid") == "")
            {
                Label1.Text = "此用户已被禁用!";
                Label1.Visible = true;
                Text1.Value = "";
                Text1.Focus();
                return;

            }
            if (LDBcon.comClassRetStr(c, "loginid") == "")
            {
                Label1.Text = "无此用户!";
                Label1.Visible = true;
                Text1.Value = "";
                Text1.Focus();
                return;

            }
            // Reached for an existing, active name whose password does not match, so only the
            // password box is cleared.
            if (LDBcon.comClassRetStr(c, "loginid") != "" && LDBcon.comClassRetStr(b, "loginid") == "")
            {
                Label1.Text = "密码错误!";
                Label1.Visible = true;
                Text2.Value = "";
                Text2.Focus();
                return;
            }
        }
    }
    /// <summary>
    /// The answer match is evaluated first, but a user with no registered email gets that message
    /// and returns before the match is used.
    /// </summary>
    protected void btnSummit_Click(object sender, EventArgs e)
    {
        /*密码提示问题与答案是否匹配对*/
        bool isRight = LDBcon.checkexit("select loginid from vtuser where loginid='" + userloginid.Value.Trim().Replace("'", "''") + "' and password_answer='" + txtAnswer.Text.Trim().Replace("'", "''") + "'");
        string mypwd = "";
        string eFrom = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techEmail");
        string eName = "维通文档管理系统邮件";
        string ePass = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "techPass");
        string eSmtp = vtconfig.GetElement(Server.MapPath(LDBcon.xmlPath), "smtp");
        // Convert.ToString turns a null result into an empty string, so Trim is safe and the empty
        // check below catches a missing address.
        string eTo = Convert.ToString(LDBcon.retValue("select email from emailAddr where loginid=@p0", "email", userloginid.Value.Trim())).Trim();//用户登记的邮箱
        if (eTo == "") { lbl_pwd_state.Text = "您没有设置个人email地址信息，不能进行密码恢复操作!"; return;}

        if (isRight)
        {
            mypwd = LDBcon.comClassRetStr("select password from vtuser where loginid='" + userloginid.Value.Trim().Replace("'", "''") + "'", "password");
            // The configured techEmail value serves as both the sender address and the SMTP login
            // name.
            email.sendEmail(eFrom, eName, eFrom,ePass,eTo,"恢复密码通知",
                            "尊敬的维通文档管理系统用户您好，您的密码已经找到。用户名：" + userloginid.Value.Trim()+ " 密码：" + DESHelper.DecryptDES(mypwd, LDBcon.crppwd) + "。请保管好您的密码。",eSmtp);
            lbl_pwd_state.Text = "您的密码已经发送到你的邮箱，请查收！";
            return;
        }
        lbl_pwd_state.Text = "您的回答不正确！";        
    }
    protected void btn_getPwd_Click(object sender, EventArgs e)
    {
        getpwd.Visible = true;

    }
    /// <summary>
    /// An empty user id does nothing; an unknown id reports that the user does not exist.
    /// </summary>
    protected void next_ServerClick(object sender, EventArgs e)
    {
        if ( userloginid.Value.Trim()=="")
        {
            return;
        }
        else
        {
            string mysql = "select * from vtuser  where loginId='" + userloginid.Value.Trim().Replace("'", "''") + "'";
            if (LDBcon.checkexit(mysql))
            {
                /*创建密码提醒，并显示，等待提交回答*/
                string password_question = LDBcon.comClassRetStr("select password_question from vtuser where loginid='" + userloginid.Value.Trim().Replace("'", "''") + "'", "password_question");
                lbl_ask.Text = password_question;
                if (lbl_ask.Text.Trim() == "")
                {
                    lbl_pwd_state.Text = "您没有设置密码恢复问题及答案，密码恢复操作不能进行！";
                    // Without a question there is nothing to answer, so submitting is disabled.
                    btnSummit.Enabled = false;
                    return;
                }
                else
                {
                    // Focus moves to the answer box and the user's registered email is shown for
                    // confirmation.
                    txtAnswer.Focus();
                    lbl_pwd_state.Text = "请填写问题答案然后提交！";
                    /*获取用户email地址*/
                    txt_email.Text = LDBcon.comClassRetStr("select email from emailAddr where loginid='" + userloginid.Value.Trim().Replace("'", "''") + "'", "email");
                }
            }
            else
            {
                lbl_pwd_state.Text = "该用户名不存在！";
            }
        }
        return;
    }
    /// <summary>
    /// 关闭密码恢复窗口
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void img_btn_exit_Click(object sender, ImageClickEventArgs e)
    {
        getpwd.Visible = false;
    }

    //试用版判断测试，是否符合条件
    private bool userTrialCheck()
    {
        //验证系统用户数目是否满足限制条件
        int sysUserCount = LDBcon.checkUserNum();
        int TrialUserCount = commons.get_userNum(Server.MapPath(LDBcon.trialAccessName));
        // The limit is strict: with a limit of 5, five users pass and six fail.
        if (sysUserCount > TrialUserCount)
        {
            Label1.Text = "系统用户数已经超过试用版规定的"+TrialUserCount.ToString().Trim()+"用户数，请删除多出用户!";
            Button1.Enabled = false;
            return false;
        }
        
        //判断文件数目限制条件
        int fileCount = LDBcon.comClassRetInt("select count(*) as count from vtfile ", "count");
        // More than 900 rows in vtfile block login; exactly 900 still passes.
        if (fileCount > 900)
        {
            Label1.Text = "系统文件数目已经超过试用版规定，请删除多出文件!";
            Button1.Enabled = false;
            return false;
        }
        //验证试用次数
        if (commons.checkTrialNumber(Server.MapPath(LDBcon.trialAccessName)) > 900)
        {
            string msg="<script>alert('维通文档系统试用次数已经超过规定的次数!');</script>";
            // The script already carries its own script tags, hence false; registering through
            // ScriptManager lets the alert run during partial postbacks.
            ScriptManager.RegisterClientScriptBlock(this, this.GetType()," ",msg,false);

            Button1.Enabled = false;
            return false;
        }
        //验证试用日期
        if (commons.checkTrialDays(Server.MapPath(LDBcon.trialAccessName)) == false)
        {
            string msg = "<script>alert('维通文档系统试用已经超过期限!');</script>";
            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), " ", msg, false);
            Button1.Enabled = false;
            return false;
        }
        // Reached only when users, files, trial count and trial dates all pass.
        return true;
    }
}
