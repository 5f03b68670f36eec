/// <summary>
/// 角色与文件权限
/// </summary>
public class document
{
    //用户所属角色在 table（vtRole）中的权限列
    public static bool checkRight(string loginid, string table, string column)
    {
        // table and column are spliced into the SQL, so they must be identifiers. A missing user
        // or role gives false through toBool.
        return LDBcon.toBool(LDBcon.retValue("select " + table + "." + column + " as r from " + table + ", vtUser where vtUser.loginid=@p0 and vtUser.roleid=" + table + ".roleid", "r", loginid));
    }
    //用户所属角色对类别 treeid 的文件权限列（vtfile_power）
    public static bool checkFileRight(string loginid, int treeid, string column)
    {
        // Without a matching vtfile_power row, retValue returns null and the result is false.
        return LDBcon.toBool(LDBcon.retValue("select vtfile_power." + column + " as r from vtfile_power, vtUser where vtUser.loginid=@p0 and vtUser.roleid=vtfile_power.roleid and vtfile_power.treeid=@p1", "r", loginid, treeid));
    }
    //该文件是否有未处理的该类申请（修改、销毁…）
    public static bool checkExist_inFileapp(string fileno, string kind)
    {
        // True if any pending row matches; the id value itself is not used.
        return LDBcon.retValue("select id from fileApp where fileno=@p0 and lenderState=@p1 and (state='待批' or state='转他人')", "id", fileno, kind) != null;
    }
}
