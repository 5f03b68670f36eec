/*
 * Builds role-based category queries, loads query results into DataTables and fills DropDownLists
 * from them. LDBcon also uses getTbl to build its trees.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// 类别查询与数据绑定
/// </summary>
public class LDBconTow
{
    //角色可查看的类别（getstring 另加该用户管理的类别）
    public static string getstring(int roleid, string loginid)
    {
        // A category is listed when the role has reads=1 on it or the user is its
        // fileAdministrator. roleid is an int, so it is spliced in as a number. Single quotes in
        // loginid are doubled so the value stays inside the string literal.
        return "select * from vtTree where treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1)"
            + " or fileAdministrator='" + loginid.Replace("'", "''") + "' order by treeid";
    }
    public static string getstring_reads(int roleid)
    {
        return "select * from vtTree where treeid in (select treeid from vtfile_power where roleid=" + roleid + " and reads=1) order by treeid";
    }
    public static string getstring_lend(int roleid)
    {
        return "select * from vtTree where treeid in (select treeid from vtfile_power where roleid=" + roleid + " and lends=1) order by treeid";
    }
    public static DataTable getTbl(string sql)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = LDBcon.getcon())
        {
            // Fill opens and closes the connection itself; errors reach the caller.
            new SqlDataAdapter(sql, con).Fill(dt);
        }
        return dt;
    }
    //把查询结果加到下拉框后面，并选中 selectedValue
    public static void dropdownlistBind(DropDownList ddl, string textField, string valueField, string selectedValue, string sql)
    {
        // Existing items are kept and the new ones are appended after them.
        foreach (DataRow dr in getTbl(sql).Rows)
        {
            ddl.Items.Add(new ListItem(Convert.ToString(dr[textField]).Trim(), Convert.ToString(dr[valueField]).Trim()));
        }
        // If selectedValue is not among the items, the current selection is left unchanged.
        ListItem item = ddl.Items.FindByValue(selectedValue);
        if (item != null)
        {
            ddl.ClearSelection();
            item.Selected = true;
        }
    }
    //文本与值同为 field；emptyFirst 为 1 时先加一个空项
    public static void dropdownlistBind2(DropDownList ddl, string field, string selectedValue, string sql, int emptyFirst)
    {
        ddl.Items.Clear();
        // The blank item goes first so that an empty choice exists even when the query returns
        // rows.
        if (emptyFirst == 1) ddl.Items.Add("");
        dropdownlistBind(ddl, field, field, selectedValue, sql);
    }
}
