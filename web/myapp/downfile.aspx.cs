/*
 * Prepares hidden fields for client-side download script. On first load with an id it writes the
 * DES-encrypted connection string, the key, the file id, the user's name, the table name and a
 * "YES" marker.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class sp_downfile : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e) {
        // An expired session shows a message, closes the window and fills nothing.
        if (Session["LoginID"] == null)
        {
            commons.MsgBox("您的会话已经过期，请重新登录！");
            commons.closeWindow();
            return;
        }
        if (!IsPostBack)
        {
            if (Request.QueryString["id"] == null) return;  
        
        
            string loginid = Session["loginid"].ToString();
            string conStr = LDBcon.getSqlConstr();
            // The same pwd value passed to EncryptDES is also written to Hidden2 and Hidden4.
            string pwd = LDBcon.crppwd; 
            Hidden1.Value = DESHelper.EncryptDES(conStr, pwd);
            Hidden2.Value = pwd;
            Hidden3.Value = Request.QueryString["id"].Trim();

            Hidden4.Value = pwd;
            Hidden5.Value = LDBcon.comClassRetStr("select uname from vtUser where loginid='" + loginid + "'", "uname"); 
            // Only id is checked above, so a missing tblName throws here.
            Hidden6.Value = Request.QueryString["tblName"].Trim();

            Hidden7.Value = "YES";
        }
    }
}
