/*
 * Stores backup settings and runs a manual backup for the server. Page_Load and bind_data show the
 * single settings row from b_data. btn_save_Click replaces that row. btn_backup_Click reads the
 * row back, recreates today's dated folders under the target path, backs up the database, copies
 * the two application file folders into those folders, and then deletes the set of folders dated
 * b_days earlier. Both buttons check again on the server that the user has the db_owner role.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;
using System.IO;
public partial class SystemManagement_data_backup : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string str_loginid = "";
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        else
        {
            str_loginid = Session["loginID"].ToString().Trim();
        }
        if (!IsPostBack)
        {
            string str_authority = LDBcon.comClassRetStr("select vtrole.rolename from vtrole, vtuser where vtuser.loginid='" + str_loginid.Replace("'", "''") + "' and vtuser.roleid=vtrole.roleid ", "rolename").ToLower();
            // Users with the othersMgt right may open the page. Only db_owner may save settings or
            // back up; everyone else sees a notice, and the save button is disabled.
            if (!document.checkRight(str_loginid, "vtRole", "othersMgt") && str_authority != "db_owner")
            {
                Response.Redirect("../NoAuthority.aspx");
            }
            if (str_authority != "db_owner")
            {
                lbl_state.Text = "只有系统管理员才能备份系统数据！";
                btn_save.Enabled = false;
            }
            else
            {
                bind_data();
            }

        }
    }
    /// <summary>
    /// Fills the form from the first row of b_data, which btn_save_Click keeps as the only row.
    /// </summary>
    protected void bind_data()
    {
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        SqlDataReader sdr = null;
        string strSql = "";
        strSql = "select * from b_data";
        try
        {
            con.Open();
            cmd = new SqlCommand(strSql, con);
            sdr = cmd.ExecuteReader();
            if (sdr.Read())
            {
                txt_goalPath.Text = sdr["b_path"].ToString().Trim();
                dropd_period.Text = sdr["b_period"].ToString().Trim();
                dropd_days.Text = sdr["b_days"].ToString().Trim();
                Radio1.Checked = Convert.ToBoolean(sdr["b_auto"].ToString());
            }
        }
        catch { }
        finally { con.Close(); }
        // Radio2 is the opposite choice to Radio1, so it is set whenever automatic backup is off
        // or unknown.
        if (Radio1.Checked == false)
        {
            Radio2.Checked = true;
        }
        if (txt_goalPath.Text.Trim() == "")
        {
            lbl_state.Text = "提示：备份保存根目录还没有设置！";
        }
        else
        {
            // Directory.Exists looks at the web server's file system, so the path must exist on
            // that machine.
            if (!Directory.Exists(txt_goalPath.Text.Trim()))
            {
                lbl_state.Text = "提示：备份保存根目录不存在，请重新设置 ";
            }
        }
    }
    /// <summary>
    /// Saves the backup settings. It checks the role again because a postback click does not repeat
    /// the Page_Load check.
    /// </summary>
    protected void btn_save_Click(object sender, EventArgs e)
    {
        string str_loginid = "";
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        else
        {
            str_loginid = Session["loginID"].ToString().Trim();
        }
        //只有系统管理员才能保存设置
        if (!isSysAdmin(str_loginid))
        {
            lbl_state.Text = "只有系统管理员才能备份系统数据！";
            return;
        }
        if (txt_goalPath.Text.Trim() == "")
        {
            lbl_state.Text = "提示：备份文件根目录不能为空！";
            lbl_state.Focus();
            return;
        }
        else
        {
            if (!Directory.Exists(txt_goalPath.Text.Trim()))
            {
                lbl_state.Text = "提示：备份文件根目录不存在，请重新设置 ";
                lbl_state.Focus();
                return;
            }
        }
        // btn_backup_Click adds "folder-", "ftp-" and "database-" straight onto the stored path,
        // so the stored value needs a trailing separator.
        string strGoalPath = sysftp.addftpTail(txt_goalPath.Text.Trim());
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = null;
        string strSql = "";
        // The physical paths of ~/ftpFiles and ~/folderFiles are stored with a trailing "/" so the
        // backup can find the source folders later.
        string server_ftp_path = Server.MapPath("~/ftpFiles") + "/";
        string server_folder_path = Server.MapPath("~/folderFiles") + "/";
        int autoBak = this.Radio1.Checked ? 1 : 0;
        try
        {
            con.Open();
            // Deleting all rows before the insert keeps b_data at one row. If the insert then
            // fails, the table is left empty and bind_data shows blank fields.
            strSql = "delete  from b_data ";
            cmd = new SqlCommand(strSql, con);
            cmd.ExecuteNonQuery();
            strSql = "insert into b_data (b_path,b_period,b_days,b_auto, adder, ftp_path,folder_path) values (@b_path,@b_period,@b_days,@b_auto,@adder,@ftp_path,@folder_path) ";
            cmd = new SqlCommand(strSql, con);
            cmd.Parameters.AddWithValue("@b_path", strGoalPath);
            cmd.Parameters.AddWithValue("@b_period", dropd_period.Text);
            cmd.Parameters.AddWithValue("@b_days", dropd_days.Text);
            cmd.Parameters.AddWithValue("@b_auto", autoBak);
            cmd.Parameters.AddWithValue("@adder", str_loginid);
            cmd.Parameters.AddWithValue("@ftp_path", server_ftp_path);
            cmd.Parameters.AddWithValue("@folder_path", server_folder_path);
            cmd.ExecuteNonQuery();
            lbl_state.Text = "提示：成功保存设置！";
        }
        catch
        {
            lbl_state.Text = "提示：保存设置失败！";
        }
        finally
        {
            con.Close();
        }

    }
    /// <summary>
    /// Runs one backup now, using the saved settings rather than the values currently on the form.
    /// </summary>
    protected void btn_backup_Click(object sender, EventArgs e)
    {
        if (Session["loginID"] == null)
        {
            Response.Redirect("../relogin.aspx");
            return;
        }
        //只有系统管理员才能备份
        if (!isSysAdmin(Session["loginID"].ToString().Trim()))
        {
            lbl_state.Text = "只有系统管理员才能备份系统数据！";
            return;
        }
        string ftpPath = "";
        string foldPath = "";
        int b_days = 0;
        string goalPath = "";
        SqlConnection con = LDBcon.getcon();
        SqlCommand cmd = con.CreateCommand();
        SqlDataReader sdr = null;
        cmd.CommandText = "select * from b_data";
        try
        {
            con.Open();
            sdr = cmd.ExecuteReader();
            if (sdr.Read())
            {
                goalPath = sdr["b_path"].ToString().Trim();
                b_days = Convert.ToInt32(sdr["b_days"]);
                ftpPath = sdr["ftp_path"].ToString().Trim();
                foldPath = sdr["folder_path"].ToString().Trim();
            }
            sdr.Close();
            // Any empty path, including the case where b_data has no row, stops the backup before
            // any folder is touched.
            if (goalPath == "" || ftpPath == "" || foldPath == "")
            {
                lbl_state.Text = "提示：数据保存路径设置有误，请重新设置！";
                return;
            }
            else
            {
                if (Directory.Exists(goalPath) && Directory.Exists(ftpPath) && Directory.Exists(foldPath))
                {
                    //开始备份
                    string today = getToday();//当前系统日期
                    // getToDeleteDay uses the same year-month-day format with no leading zeros as
                    // getToday, so the names match the folders created on that earlier day.
                    string day_delete = getToDeleteDay(b_days);//要删除的日期日期
                    //第一步：判断是否存在备份数据，有就删除
                    if (Directory.Exists(goalPath + "folder-" + today))
                    {
                        // Running the backup twice on the same day replaces that day's earlier
                        // copy instead of merging into it.
                        Directory.Delete(goalPath + "folder-" + today, true);//folder备份
                    }
                    if (Directory.Exists(goalPath + "ftp-" + today))
                    {
                        Directory.Delete(goalPath + "ftp-" + today, true);//ftp备份
                    }
                    if (Directory.Exists(goalPath + "database-" + today))
                    {
                        Directory.Delete(goalPath + "database-" + today, true);//数据库备份
                    }
                    //第二步：创建要备份的文件夹
                    Directory.CreateDirectory(goalPath + "folder-" + today);
                    Directory.CreateDirectory(goalPath + "ftp-" + today);
                    Directory.CreateDirectory(goalPath + "database-" + today);
                    //第三步：备份操作：a,数据备份仅支持数据库所在的机器上操作
                    string str = "backup database vtonepdm to disk=@disk";
                    cmd = new SqlCommand(str, con);
                    cmd.Parameters.AddWithValue("@disk", goalPath + "database-" + today + "/vtonepdm_backup.mdf ");
                    cmd.ExecuteNonQuery();
                    //第四步：b,文件夹备份
                    CopyFolder(foldPath, goalPath + "folder-" + today);
                    //第五步：c,ftp备份
                    CopyFolder(ftpPath, goalPath + "ftp-" + today);
                    //第六步：手工删除操作
                    if (Directory.Exists(goalPath + "folder-" + day_delete))
                    {
                        // Only the folders dated exactly b_days ago are deleted; folders from
                        // other days are kept.
                        Directory.Delete(goalPath + "folder-" + day_delete, true);
                    }
                    if (Directory.Exists(goalPath + "ftp-" + day_delete))
                    {
                        Directory.Delete(goalPath + "ftp-" + day_delete, true);
                    }
                    if (Directory.Exists(goalPath + "database-" + day_delete))
                    {
                        Directory.Delete(goalPath + "database-" + day_delete, true);
                    }

                    lbl_state.Text = "提示：手工备份数据成功！";
                }
                else
                {
                    lbl_state.Text = "提示：数据保存路径设置有误，请重新设置！";
                }
            }
        }
        catch (Exception ex)
        {
            lbl_state.Text = "提示：手工备份数据失败！";
            // This overwrites the failure message, so the exception text is what the user sees.
            lbl_state.Text = ex.Message;

        }
        finally
        {
            con.Close();
        }

    }
    /// <summary>
    /// Copies strFromPath into strToPath, along with all files and subfolders. A source path ending
    /// in a separator gives an empty folder name, so its contents land straight in strToPath. For
    /// example, "...\folderFiles\" yields "" and files go to strToPath + "\". The recursive calls
    /// pass paths with no trailing separator, so subfolders keep their names.
    /// </summary>
    private void CopyFolder(string strFromPath, string strToPath)
    {
        if (!Directory.Exists(strFromPath))
            return;
        strFromPath = strFromPath.Replace("/", "\\");
        strToPath = strToPath.Replace("/", "\\");
        string strFolderName = strFromPath.Substring(strFromPath.LastIndexOf("\\") + 1, strFromPath.Length - strFromPath.LastIndexOf("\\") - 1);
        if (!Directory.Exists(strToPath + "\\" + strFolderName))
        {
            Directory.CreateDirectory(strToPath + "\\" + strFolderName);
        }

        string[] strFiles = Directory.GetFiles(strFromPath);

        for (int i = 0; i < strFiles.Length; i++)
        {
            string strFileName = Path.GetFileName(strFiles[i]);

            // Existing files with the same name are overwritten.
            System.IO.File.Copy(strFiles[i], strToPath + "\\" + strFolderName + "\\" + strFileName, true);
        }

        DirectoryInfo theFolder = new DirectoryInfo(strFromPath);
        DirectoryInfo[] dirInfo = theFolder.GetDirectories();
        //遍历文件夹
        foreach (DirectoryInfo NextFolder in dirInfo)
        {
            string strNextFolder = strFromPath + "\\" + NextFolder.Name;
            CopyFolder(strNextFolder, strToPath + "\\" + strFolderName);  //递归遍历
        }
    }
    private string getToday()
    {
        DateTime currentTime = DateTime.Now;
        DateTime currentDate = currentTime.Date;
        return currentDate.ToString("yyyy-M-d");
    }
    //系统管理员（db_owner 角色）才能备份和保存设置
    private static bool isSysAdmin(string loginid)
    {
        return Convert.ToString(LDBcon.retValue("select vtrole.rolename from vtrole, vtuser where vtuser.loginid=@p0 and vtuser.roleid=vtrole.roleid ", "rolename", loginid)).Trim().ToLower() == "db_owner";
    }
    /// <summary>
    /// Builds the name part for the date days_ago days before today. Example: day 20 with 7 days
    /// gives day 13 of the same month. Day 7 with 7 days gives the last day of the previous month.
    /// Day 3 with 5 days, when the previous month has 30 days, gives 30 - (5 - 3) = 28. Going back
    /// from month 1 gives month 12 of the previous year.
    /// </summary>
    private string getToDeleteDay(int days_ago)
    {
        int day = 0, month = 0, year = 0;
        DateTime currentTime = DateTime.Now;
        day = currentTime.Day;
        DateTime currentTime1 = DateTime.Now;
        month = currentTime1.Month;
        DateTime currentTime2 = DateTime.Now;
        year = currentTime2.Year;
        if (day < days_ago)
        {
            month--;
            if (month == 0)
            {
                month = 12;
                year--;
            }
            day = DateTime.DaysInMonth(year, month) - (days_ago - day);
        }
        else
            if (day == days_ago)
            {
                month--;
                if (month == 0)
                {
                    month = 12;
                    year--;
                }
                day = DateTime.DaysInMonth(year, month);
            }
            else if (day > days_ago)
            {
                day = day - days_ago;
            }
        return year + "-" + month + "-" + day;
    }

}
