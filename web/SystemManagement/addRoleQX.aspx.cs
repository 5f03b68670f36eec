/*
 * Lets an administrator set one role's file-access rights for each node of a category tree.
 * Page_Load checks that the user may manage roles and fills TreeView1. Choosing a node puts its id
 * in TextBox1 and loads that role's saved flags into the checkboxes. Button1_Click reads TextBox1
 * back and writes the checkbox states as 0/1 columns of one vtfile_power row per (role, tree
 * node). The role being edited always comes from the "id" query-string value, not from the
 * logged-in user.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
public partial class SystemManagement_addRoleQX : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing loginID means the session has ended, so a message is shown and the window is
        // asked to close.
        if (Session["loginID"] == null)
        {
            commons.MsgBox("您的会话已经过期，请重新登录");
            commons.closeWindow();
        }
        // Access checks and tree loading run only on first load; on postbacks the TreeView and
        // checkbox states come from view state.
        if (!IsPostBack)
        {
            string login_id = Session["loginID"].ToString();
            // Looks up the logged-in user's role name, lower-cased, so it can be compared with
            // "db_owner".
            string str_authority = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + login_id.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // Access is granted when the user either holds the userRoleMgt right on vtRole or has
            // the db_owner role; only users with neither are redirected.
            if (!document.checkRight(login_id, "vtRole", "userRoleMgt") && str_authority != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx"); 
            }
            try
            {
                // The tree is built from the logged-in user's own role, so an editor is offered
                // only the categories their own role can reach. This is separate from the role
                // named by the query string.
                string Roleid = LDBcon.comClassRetStr("select roleId from vtUser where loginId='" + Session["loginid"].ToString().Replace("'", "''") + "'", "RoleId");
                // Convert.ToInt32 throws when the user has no role id, which lands in the catch
                // below.
                string strSql = LDBconTow.getstring_reads(Convert.ToInt32(Roleid));
                // "K0" is passed as the starting key for filling TreeView1.
                LDBcon.get2(TreeView1, strSql, "K0", "", "");
                // Label4 shows the name of the role being edited. A missing or non-numeric "id"
                // throws here and ends in the error message below.
                Label4.Text = LDBcon.comClassRetStr("select roleName from vtrole where roleId=" + Convert.ToInt32(Request.QueryString["id"].Trim()), "RoleName");
            }
            catch
            {
                Response.Write("数据加载出错。。。。。。");
            }
        }
    }
    /// <summary>
    /// Loads the saved rights for the selected node and the edited role. Button1_Click uses
    /// TextBox1 as the record of which node is selected.
    /// </summary>
    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        TextBox1.Text = TreeView1.SelectedNode.Value.Trim();
        SqlConnection con = LDBcon.getcon();
        con.Open();
        SqlCommand cmd = con.CreateCommand();
        // Both values are bound as parameters here, unlike the string-built SQL elsewhere on the
        // page.
        cmd.CommandText = "select * from vtfile_power where roleid=@roleid and treeid=@treeid";
        cmd.Parameters.AddWithValue("@roleid", Request.QueryString["id"].Trim());
        cmd.Parameters.AddWithValue("@treeid", TextBox1.Text.Trim());
        SqlDataReader sdr = null;
        try
        {
            sdr = cmd.ExecuteReader();
            // Only the first matching row is read; the (roleid, treeid) pair is treated as unique
            // because Button1_Click updates an existing row instead of inserting a second one.
            if (sdr.Read())
            {
                // A flag counts as granted only when it equals 1; any other value clears the box.
                // Some column names differ from their checkbox names: chk_lend uses "lends" and
                // chk_attriUpdates uses "attris".
                chk_reads.Checked = Convert.ToInt32(sdr["reads"]) == 1 ? true : false;
                chk_adds.Checked = Convert.ToInt32(sdr["adds"]) == 1 ? true : false;
                chk_download.Checked = Convert.ToInt32(sdr["download"]) == 1 ? true : false;
                chk_deletes.Checked = Convert.ToInt32(sdr["deletes"]) == 1 ? true : false;
                chk_lend.Checked = Convert.ToInt32(sdr["lends"]) == 1 ? true : false;
                chk_prints.Checked = Convert.ToInt32(sdr["prints"]) == 1 ? true : false;

                chk_editOffice.Checked = Convert.ToInt32(sdr["editOffice"]) == 1 ? true : false;

                chk_attriUpdates.Checked = Convert.ToInt32(sdr["attris"]) == 1 ? true : false;
                chk_attAdds.Checked = Convert.ToInt32(sdr["attAdds"]) == 1 ? true : false;
                chk_attReads.Checked = Convert.ToInt32(sdr["attReads"]) == 1 ? true : false;
                chk_attDownload.Checked = Convert.ToInt32(sdr["attDownload"]) == 1 ? true : false;
                chk_attPrints.Checked = Convert.ToInt32(sdr["attPrints"]) == 1 ? true : false;
                chk_attDels.Checked = Convert.ToInt32(sdr["attDels"]) == 1 ? true : false;
                chk_verDownload.Checked = Convert.ToInt32(sdr["verdownload"]) == 1 ? true : false;
                chk_verPrints.Checked = Convert.ToInt32(sdr["verPrints"]) == 1 ? true : false;
                chk_verAdds.Checked = Convert.ToInt32(sdr["verAdds"]) == 1 ? true : false;
                chk_verReads.Checked = Convert.ToInt32(sdr["verReads"]) == 1 ? true : false;
                chk_verDels.Checked = Convert.ToInt32(sdr["verDels"]) == 1 ? true : false;
                chk_relatedAdds.Checked = Convert.ToInt32(sdr["relatedAdds"]) == 1 ? true : false;
                chk_relatedDels.Checked = Convert.ToInt32(sdr["relatedDels"]) == 1 ? true : false;
                chk_mapAdds.Checked = Convert.ToInt32(sdr["mapAdds"]) == 1 ? true : false;
                chk_mapDels.Checked = Convert.ToInt32(sdr["mapDels"]) == 1 ? true : false;
            }
            else
            {
                // With no saved row, every box is cleared, so a node the role has never been given
                // rights on shows no rights.
                chk_reads.Checked = false;
                chk_adds.Checked = false;
                chk_download.Checked = false;
                chk_deletes.Checked = false;
                chk_lend.Checked = false;
                chk_prints.Checked = false;
                chk_editOffice.Checked = false;
                chk_attriUpdates.Checked = false;
                chk_attAdds.Checked = false;
                chk_attReads.Checked = false;
                chk_attDownload.Checked = false;
                chk_attPrints.Checked = false;
                chk_attDels.Checked = false;
                chk_verDownload.Checked = false;
                chk_verPrints.Checked = false;
                chk_verAdds.Checked = false;
                chk_verReads.Checked = false;
                chk_verDels.Checked = false;
                chk_relatedAdds.Checked = false;
                chk_relatedDels.Checked = false;
                chk_mapAdds.Checked = false;
                chk_mapDels.Checked = false;
            }
            sdr.Close();
        }
        catch { }
        finally
        {
            con.Close();
        }
        // Select-all is reset without changing the individual boxes, so it does not reflect what
        // was just loaded.
        chk_allXX.Checked = false;
        Label3.Text = "";
        // Label2 shows the selected category's name. The node value is converted to an integer
        // before it is placed in the SQL.
        Label2.Text = LDBcon.comClassRetStr("select treeName from vtTree where treeid=" + Convert.ToInt32(TreeView1.SelectedNode.Value.Trim()), "treeName");
    }
    /// <summary>
    /// Saves the current checkbox states for the selected node and edited role, either updating the
    /// existing row or inserting a new one.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        // TextBox1 stays empty until a tree node has been selected, so there is no treeid to save
        // against.
        if (TextBox1.Text.Trim() == "")
        {
            Label3.Text = "请选择文件分类！";
            return;
        }
        // Each checkbox becomes 1 or 0, the same encoding that TreeView1_SelectedNodeChanged reads
        // back.
        int reads = chk_reads.Checked ? 1 : 0;
        int adds = chk_adds.Checked ? 1 : 0;
        int download = chk_download.Checked ? 1 : 0;
        int deletes = chk_deletes.Checked ? 1 : 0;//模拟删除
        int lends = chk_lend.Checked ? 1 : 0;//借阅
        int prints = chk_prints.Checked ? 1 : 0;//打印
        int editOffices = chk_editOffice.Checked ? 1 : 0;

        int attris = chk_attriUpdates.Checked ? 1 : 0;
        int attAdds = chk_attAdds.Checked ? 1 : 0;
        int attReads = chk_attReads.Checked ? 1 : 0;
        int attDownload = chk_attDownload.Checked ? 1 : 0;
        int attDels = chk_attDels.Checked ? 1 : 0;
        int attPrints = chk_attPrints.Checked ? 1 : 0;

        int verAdds = chk_verAdds.Checked ? 1 : 0;
        int verDownload = chk_verDownload.Checked ? 1 : 0;
        int verPrints = chk_verPrints.Checked ? 1 : 0;
        int verReads = chk_verReads.Checked ? 1 : 0;
        int verDels = chk_verDels.Checked ? 1 : 0;
        int relatedAdds = chk_relatedAdds.Checked ? 1 : 0;
        int relatedDels = chk_relatedDels.Checked ? 1 : 0;
        int mapAdds = chk_mapAdds.Checked ? 1 : 0;
        int mapDels = chk_mapDels.Checked ? 1 : 0;
        try
        {
            // Both ids pass through Convert.ToInt32 before they reach the SQL text. Non-numeric
            // input throws and shows the failure message.
            int roleId = Convert.ToInt32(Request.QueryString["id"].Trim());
            int treeId = Convert.ToInt32(TextBox1.Text.Trim());
            // This is an update-or-insert step. An existing row for this role and node is
            // overwritten, so repeated saves never create duplicate rows.
            if (LDBcon.checkexit("select id from vtfile_power where roleid=" + roleId + " and treeid= " + treeId))
            {
                // The placeholder numbers follow the argument order of the Format call, not the
                // order of the columns. verPrints uses {22} and editOffice uses {23}, after roleId
                // {20} and treeId {21}. Adding a column means taking index 24 and adding the value
                // at the end of the argument list.
                string str_update = "update vtfile_power set " +
                                     "adds={0}," +////添加POWER
                                     "reads={1}," +////查看POWER
                                     "lends={2}," +////借阅POWER
                                     "download={3}," +////下载POWER
                                     "prints={4}," +////打印POWER
                                     "deletes={5}," +//模拟删除
                                     "attris={6}," +//主文件属性修改POWER
                                     "attAdds={7}," +
                                     "attReads={8}," +
                                     "attdownload={9}," +
                                     "attPrints={10}," +
                                     "attDels={11}, " +
                                     "verAdds={12}," +//版本的添加、查看、下载、打印
                                     "verReads={13}," +
                                     "verdownload={14}," +
                                     "verPrints={22}, " +
                                     "verDels={15},"+
                                     "relatedAdds={16},"+//相关文档添加
                                     "relatedDels={17},"+//相关文档删除
                                     "mapAdds={18}," +
                                     "mapDels={19}," +
                                     "editOffice={23} "+
                                     " where roleid={20} and treeid= {21}";
                LDBcon.executeQry(string.Format(str_update, adds, reads, lends, download, prints, deletes, attris, attAdds, attReads, attDownload, attPrints, attDels, verAdds, verReads, verDownload, verDels, relatedAdds, relatedDels, mapAdds, mapDels, roleId, treeId,verPrints,editOffices));
                Label3.Text = "操作成功！";
            }
            else
            {
                // The column list and the values list must stay in the same order. Here editOffice
                // comes last, after roleid and treeid.
                LDBcon.executeQry("insert into vtfile_power " +
                    "(adds,"+
                    "reads," +
                    "lends," +
                    "download," +
                    "prints," +
                    "deletes," +
                    "attris," +
                    "attAdds," +
                    "attReads," +
                    "attdownload," +
                    "attPrints," +
                    "attDels," +
                    "verAdds," +
                    "verReads," +
                    "verdownload," +
                    "verPrints," +
                    "verDels," +
                    "relatedAdds," +
                    "relatedDels," +
                    "mapAdds," +
                    "mapDels," +
                    "roleid, " +
                    "treeid , editOffice" +
                    ") " +
                    "values (" + adds + "," + reads + "," + lends + "," + download + "," + prints + "," + deletes + "," + attris + "," + attAdds + "," + attReads + "," + attDownload + "," + attPrints + "," + attDels + "," + verAdds + "," + verReads + "," + verDownload + "," + verPrints + "," + verDels + "," + relatedAdds + "," + relatedDels + "," + mapAdds + "," + mapDels + "," + roleId + "," + treeId + "," + editOffices + ") ");
                Label3.Text = "操作成功！";
            }
        }
        catch (Exception)
        {
            Label3.Text = "操作失败！";
        }
    }
    /// <summary>
    /// Sets all 22 right checkboxes to match select-all. Nothing is saved until Button1 is clicked.
    /// </summary>
    protected void chk_allXX_CheckedChanged(object sender, EventArgs e)
    {
        if (chk_allXX.Checked)
        {
            chk_adds.Checked = true;
            chk_attAdds.Checked = true;
            chk_attDels.Checked = true;
            chk_attDownload.Checked = true;
            chk_attPrints.Checked = true;
            chk_attReads.Checked = true;
            chk_attriUpdates.Checked = true; 
            chk_deletes.Checked = true;
            chk_download.Checked = true;
            chk_editOffice.Checked = true;
            chk_lend.Checked = true;
            chk_mapAdds.Checked = true;
            chk_mapDels.Checked = true;
            chk_prints.Checked = true;
            chk_reads.Checked = true;
            chk_relatedAdds.Checked = true;
            chk_relatedDels.Checked = true;
            chk_verAdds.Checked = true;
            chk_verDels.Checked = true;
            chk_verDownload.Checked = true;
            chk_verPrints.Checked = true;
            chk_verReads.Checked = true; 
        }
        else
        { 
             chk_adds.Checked = false;
            chk_attAdds.Checked = false;
            chk_attDels.Checked = false;
            chk_attDownload.Checked = false;
            chk_attPrints.Checked = false;
            chk_attReads.Checked = false;
            chk_attriUpdates.Checked = false; 
            chk_deletes.Checked = false;
            chk_download.Checked = false;
            chk_editOffice.Checked = false;
            chk_lend.Checked = false;
            chk_mapAdds.Checked = false;
            chk_mapDels.Checked = false;
            chk_prints.Checked = false;
            chk_reads.Checked = false;
            chk_relatedAdds.Checked = false;
            chk_relatedDels.Checked = false;
            chk_verAdds.Checked = false;
            chk_verDels.Checked = false;
            chk_verDownload.Checked = false;
            chk_verPrints.Checked = false;
            chk_verReads.Checked = false; 
        }
    
    }
}
