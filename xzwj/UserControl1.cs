/*
 * Shows one file record, or every file under a tree node, in a checkable list and saves the chosen
 * files to a local folder picked by the user. The host must call Cstc first; it sets static
 * connection and password state on the helper classes, reads the rows for the given table name,
 * and fills the list plus the instance fields that hold the file name, type, saving way and source
 * paths. button1_Click then branches on the same table name and saving way ("ftp", "database" or
 * "folder") to one of three download routes, and for most tables writes a row to vtLog. The
 * IObjectSafety methods answer a COM host's safety queries from two flags that no shown code
 * changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Net;
////////////////////////////////////////
using System.Runtime.InteropServices;

namespace xzwj
{
    [GuidAttribute("7FDC248B-EA43-4f28-9194-3CB5A2D737B4")]
    public partial class UserControl1 : UserControl, IObjectSafety
    {
        /// <summary>
        /// The requested interface id is formatted with Guid.ToString("B") (braced and hyphenated)
        /// and matched against these strings in a string switch; the first two select the scripting
        /// answer and the last three the initialization answer.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-C000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";
        /// <summary>
        /// Bit flags: when combined they give 3, which GetInterfaceSafetyOptions always reports as
        /// the supported set.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        /// <summary>
        /// HRESULT return codes for the safety methods; unchecked is needed because both error
        /// values are above int.MaxValue.
        /// </summary>
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Neither flag is assigned anywhere else in the shown code, so the flag test in both
        /// safety methods always passes.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        /// <summary>
        /// button1_Click lowercases this and picks the download route from it; the vttree branch
        /// overwrites it per list row before each download.
        /// </summary>
        protected string savetype = ""; //存储类型（"ftp","database","folder"）
        /// <summary>
        /// Read only when building the vtLog message text.
        /// </summary>
        protected string filenoo = ""; //用于查询日志
        protected string recordId = ""; //记录ID
        protected string fileftp = ""; //数据库存储的FTP路径
        /// <summary>
        /// Built in Cstc as cutftpTail(the tree's "ftp" path) plus the row's ftppath, and passed to
        /// CryptoHelp.downloadfile.
        /// </summary>
        protected string ftpFile_path = ""; //FTP服务器文件的完成路径
        /// <summary>
        /// With filelx this forms the local target name, filename + "." + filelx; the msgattachs
        /// route uses filename alone.
        /// </summary>
        protected string filename = ""; //系统中文件的名称
        protected string filelx = ""; //文件的类型
        protected string uname = ""; //操作员的名称
        /// <summary>
        /// Copied from Cstc's tblName; button1_Click branches on it, so it has to stay what Cstc
        /// was given.
        /// </summary>
        protected string tableName = ""; //表名

        /// <summary>
        /// Assembled as addftpTail(default root) + cutftpTail(folder path of the tree minus its
        /// first two characters) + the row's fpath, then passed to CryptoHelp.Download_ftpFile.
        /// </summary>
        protected string folderFile_path = ""; //文件夹方式保存时使用(文件的相对路径）
        /// <summary>
        /// Set only in Cstc; when true every message box and log text uses the English wording.
        /// </summary>
        protected bool english_ver = false;

        public UserControl1()
        {
            // The designer code wires the Load, Click and CheckedChanged handlers here; the list
            // columns are not created until Load runs.
            InitializeComponent();
        }

        private void UserControl1_Load(object sender, EventArgs e)
        {
            // Builds nine columns whose order must match the nine-slot strText arrays in Cstc and
            // the SubItems indexes read in button1_Click (1 file no, 2 name, 7 type, 8 saving
            // way).
            this.listView1.View = View.Details; //指定以报表形式显示
            this.listView1.GridLines = true; //显示表格线
            this.listView1.MultiSelect = true;
            // Column 0 has an empty header and always receives "" as text; with CheckBoxes on, the
            // row check box is drawn in it.
            ColumnHeader head = new ColumnHeader();
            head.Text = "";
            head.Width = 40;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "文件编号(File No.)";
            head.Width = 90;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();//列名为：名称
            head.Text = "文件名称(File Name)";
            head.Width = 120;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "版本号(Version)";
            head.Width = 100;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "编制人(Author)";
            head.Width = 90;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "创建日期(Adding Date)";
            head.Width = 100;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "文件大小(Size)";
            head.Width = 100;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "文件类型(Type)";
            head.Width = 67;
            this.listView1.Columns.Add(head);
            head = new ColumnHeader();
            head.Text = "保存方式(Saving)";
            head.Width = 67;
            this.listView1.Columns.Add(head);
        }
        /// <summary>
        /// 初始化控件，读取要下载的文件
        /// </summary>
        /// <param name="sqlconn">登录字符串</param>
        /// <param name="key">密钥</param>
        /// <param name="tblId">表ID</param>
        /// <param name="filepwd">文件解密用密码</param>
        /// <param name="u_name">操作员名称</param>
        /// <param name="tblName">数据表名称</param>
        /// <param name="encrypYes">为"yes"或"no"时使用英文界面</param>       
        public void Cstc(string sqlconn, string key, string tblId, string filepwd, string u_name, string tblName,string encrypYes, string folderFile_serverPath)
        {          
            // Decrypts the connection string with key; the result is kept in a static field, so
            // every later LDBcon and Fileupload call in this control uses it.
            LDBcon.conStr = DESHelper.DecryptDES(sqlconn, key); //得到数据库连接字符串
            // Fileupload.SqlBlobToLocal needs the same connection string for the "database" saving
            // way.
            Fileupload.conStr = LDBcon.conStr; //后备材料
            // Kept in a static field on CryptoHelp; the download helpers called from button1_Click
            // run after this assignment.
            CryptoHelp.password = filepwd;
            recordId = tblId; //记录ID
            tableName = tblName;
            uname = u_name; //操作员名称
            // Either "yes" or "no" turns on English; any other value, empty included, keeps the
            // Chinese texts.
            if (encrypYes == "yes" || encrypYes =="no")
            {
                english_ver = true;
            }
            // Read once, outside every try block, so a failure here goes back to the caller of
            // Cstc; only the folder paths below use it.
            string ftproot=LDBcon.comClassRetStr("select ftppath from ftplogin where ftpdefault=1","ftppath");
            //-----------------------------------------------------------
            SqlConnection conn = new SqlConnection(LDBcon.conStr);
            // One connection is opened for the branch below; each matched branch closes it in its
            // finally block.
            conn.Open();
           
            // Trim and ToLower make the match tolerant of case and padding, e.g. " VTFile "
            // selects this branch.
            if (tblName.Trim().ToLower() == "vtfile")
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    // Parameterized by record id; the reader indexes below follow this column
                    // order, dr[0] fileno through dr[10] treeid.
                    cmd.CommandText = "select fileno,fname,version,loginid,cdate,bytes,ftype,saveway,ftppath ,fpath,treeid from vtfile where id=@id";
                    cmd.Parameters.AddWithValue("@id", recordId ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    // One slot per list column; slot 0 is left "" for the check box column.
                    string[] strText = new string[9];
                    if (dr.Read())
                    {
                        strText[0] = "";
                        // Kept for the log entry written after the download.
                        filenoo = Convert.ToString(dr[0]).Trim();
                        strText[1] = Convert.ToString(dr[0]).Trim();
                        strText[2] = Convert.ToString(dr[1]).Trim();
                        strText[3] = Convert.ToString(dr[2]).Trim();
                        strText[4] = Convert.ToString(dr[3]).Trim();
                        // A NULL or blank cdate shows as an empty date cell instead of reaching
                        // Convert.ToDateTime.
                        if (dr[4].ToString().Trim() != "")
                        {
                            // Only the date part is shown, as a four-digit year, month and day
                            // joined by hyphens.
                            strText[5] = Convert.ToDateTime(dr[4]).ToString("yyyy-MM-dd");
                        }
                        else {
                            strText[5] = "";
                        }
                         
                        strText[6] = Convert.ToString(dr[5]).Trim();
                        strText[7] = Convert.ToString(dr[6]).Trim();
                        strText[8] = Convert.ToString(dr[7]).Trim();

                      
                        // These three fields drive button1_Click: target name filename.filelx and
                        // the download route.
                        filename = strText[2];
                        filelx = strText[7];                        
                        savetype = strText[8];
                        fileftp = Convert.ToString(dr[8]).Trim(); //存储FTP路径
                        //=====================================
                        if (savetype.ToLower() == "folder")
                        {
                            // Substring(2) drops the first two characters of the "folder" path; a
                            // result shorter than two characters throws, and the catch below then
                            // shows the error message.
                            folderFile_path = sysftp.addftpTail(ftproot) 
                                + sysftp.cutftpTail(LDBcon.getTotalPath(Convert.ToString(dr[10]).Trim(), "folder").Substring(2))
                                + Convert.ToString(dr[9]).Trim();
                        }
                        else if (savetype.ToLower() == "ftp")
                        {
                            // The FTP route needs no root prefix: the tree's "ftp" path with its
                            // tail cut is joined directly to the stored ftppath.
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(Convert.ToString(dr[10]).Trim(), "ftp")) + Convert.ToString(dr[8]).Trim();
                        }
                        //=====================================
                    }
                    // The reader is closed first, then slot 4 is changed from the login id to the
                    // user name found in vtuser; with no matching row slot 4 is still null and
                    // SqlLiteral turns it into ''.
                    dr.Close();
                    strText[4] = LDBcon.comClassRetStr("select uname from vtuser where loginid=" + SqlLiteral(strText[4]), "uname").Trim();
                    // The item is added even when no row was read, so the list always gets one
                    // entry in this branch.
                    ListViewItem item = new ListViewItem(strText);
                    this.listView1.Items.Add(item);
                    // Shown checked; the vtfile download does not read check states and always
                    // saves this single record.
                    this.listView1.Items[0].Checked = true;
                }
                catch
                {
                    // Any failure in reading or path building only shows a message; the fields
                    // keep whatever was already assigned.
                    if (!english_ver)
                    { MessageBox.Show("下载出错,请检查文件是否存在！"); }
                    else
                    { MessageBox.Show("Error in downloading ! Please check its existing ."); }
                }
                finally //等同于.net中Connection.close;
                {
                    // Runs on both success and failure, closing the connection opened above.
                    conn.Close();
                }
            }
            //--------------------------------
            else if (tblName.Trim().ToLower() == "vttree")
            {
                // The select-all box is made visible only for tree listings, the one case with
                // several rows.
                checkBox1.Visible = true;                 
                try
                {
                    ListViewItem item = null;
                    SqlCommand cmd = conn.CreateCommand();
                    // Lists every vtfile row under tree node recordId instead of a single record.
                    cmd.CommandText = "select fileno,fname,version,loginid,cdate,bytes,ftype,saveway,ftppath ,fpath,treeid from vtfile where treeid=@treeid";
                    cmd.Parameters.AddWithValue("@treeid", recordId ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    string[] strText = new string[9];
                    while (dr.Read())
                    {
                        strText[0] = "";
                        strText[1] = Convert.ToString(dr[0]).Trim();
                        strText[2] = Convert.ToString(dr[1]).Trim();
                        strText[3] = Convert.ToString(dr[2]).Trim();
                        // The author name is looked up per row, one extra query for each file
                        // listed.
                        strText[4] = LDBcon.comClassRetStr("select uname from vtuser where loginid=" + SqlLiteral(Convert.ToString(dr[3]).Trim()), "uname").Trim();                       
                        
                        if (dr[4].ToString().Trim() != "")
                        {
                            strText[5] = Convert.ToDateTime(dr[4]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strText[5] = "";
                        }

                        strText[6] = Convert.ToString(dr[5]).Trim();
                        strText[7] = Convert.ToString(dr[6]).Trim();
                        // Saving way is stored lowercased in column 8; button1_Click reads it back
                        // per row, since the instance fields cannot hold one value per file.
                        strText[8] = Convert.ToString(dr[7]).Trim().ToLower();
                        // Source paths are not computed here; button1_Click rebuilds them for each
                        // checked row.
                        item = new ListViewItem(strText);
                        this.listView1.Items.Add(item);
                    }
                    dr.Close();
                }
                catch
                {
                    if (!english_ver)
                    { MessageBox.Show("下载出错,请检查文件类别是否存在！"); }
                    else
                    { MessageBox.Show("Error in downloading ! Please check its existing ."); }
                }
                finally //等同于.net中Connection.close;
                {
                    conn.Close();
                }
                // Runs after the connection is closed, so rows read before a failure still end up
                // checked.
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    listView1.Items[i].Checked = true;
                }
                // When the box was unchecked this change raises checkBox1_CheckedChanged, which
                // checks all rows again.
                checkBox1.Checked = true ;
            }
            //---------------------------------------
            else if (tblName.Trim().ToLower() == "pfile")
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    // pfile rows carry folderno instead of treeid and have no author or saving-way
                    // column.
                    cmd.CommandText = "select fileno,fname,version,cdate,bytes,ftype ,fpath ,folderno from pfile where id=@id";
                    cmd.Parameters.AddWithValue("@id", recordId ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    string[] strText = new string[9];
                    if (dr.Read())
                    {
                        strText[0] = "";
                        strText[1] = Convert.ToString(dr[0]).Trim();
                        filenoo = Convert.ToString(dr[0]).Trim(); 
                        strText[2] = Convert.ToString(dr[1]).Trim();
                        strText[3] = Convert.ToString(dr[2]).Trim();
                        // No author column in pfile, so the Author cell stays blank.
                        strText[4] = "";
                        if (dr[3].ToString().Trim() != "")
                        {
                            strText[5] = Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strText[5] = "";
                        }                      
                        strText[6] = Convert.ToString(dr[4]).Trim();
                        strText[7] = Convert.ToString(dr[5]).Trim();                       
                       
                        filename = strText[2]; //系统中文件的名称
                        filelx = strText[7];  //文件的类型                    
                        // Fixed to "folder" whatever the row says; slot 8 is left null, so the
                        // Saving cell shows nothing.
                        savetype = "folder"; //项目文件管理中的版本控制--采用folder明文上传/下载                        

                        // Same assembly as the vtfile folder route, except the folder path comes
                        // from getTotalPath_pfile with the row's folderno.
                        folderFile_path = sysftp.addftpTail(ftproot) 
                            + sysftp.cutftpTail(LDBcon.getTotalPath_pfile(Convert.ToString(dr[7]).Trim(), "folder").Substring(2))
                            + Convert.ToString(dr[6]).Trim();
                    }
                    dr.Close();
                    ListViewItem item = new ListViewItem(strText);
                    this.listView1.Items.Add(item);  
                }
                catch
                {
                    if (!english_ver)
                    { MessageBox.Show("下载出错,请检查文件是否存在！"); }
                    else
                    { MessageBox.Show("Error in downloading ! Please check its existing ."); }
                }
                finally //等同于.net中Connection.close;
                {
                    conn.Close();
                }
            }
            else if (tblName.Trim().ToLower() == "oldversion")
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    // oldVersion supplies people2 as the author and udate as the date; it has no
                    // tree id column.
                    cmd.CommandText = "select fileno,fname,version,people2,udate,bytes,ftype,saveway,ftppath,fpath from oldVersion where id=@id";
                    cmd.Parameters.AddWithValue("@id", recordId ?? "");
                    SqlDataReader dr = cmd.ExecuteReader(); 
                    string[] strText = new string[9];
                    string treeid = "";//文件目录ID
                    if (dr.Read())
                    {
                        strText[0] = "";
                        strText[1] = Convert.ToString(dr[0]).Trim(); 
                        // The tree id is taken from the vtfile row with the same fileno, because
                        // the path builders below need it.
                        treeid = LDBcon.comClassRetStr("select treeid from vtfile where fileno=" + SqlLiteral(strText[1]),"treeid").Trim();
                        
                        filenoo = Convert.ToString(dr[0]).Trim(); 
                        strText[2] = Convert.ToString(dr[1]).Trim();
                        strText[3] = Convert.ToString(dr[2]).Trim();
                        strText[4] = Convert.ToString(dr[3]).Trim();
                        if (dr[4].ToString().Trim()!="")
                        {
                            strText[5] = Convert.ToDateTime(dr[4]).ToString("yyyy-MM-dd");
                        }
                        else {
                            strText[5] = "";
                           }
                        
                        strText[6] = Convert.ToString(dr[5]).Trim();
                        strText[7] = Convert.ToString(dr[6]).Trim();                       
                        filename = strText[2]; //系统中文件的名称
                        filelx = strText[7]; //文件的类型
                        // Lowercased here, unlike the vtfile branch; button1_Click lowercases
                        // again either way.
                        savetype = Convert.ToString(dr[7]).Trim().ToLower();                        
                        fileftp = Convert.ToString(dr[8]).Trim(); //存储FTP路径
                        if (savetype == "folder")
                        {
                            folderFile_path = sysftp.addftpTail(ftproot)
                                + sysftp.cutftpTail(LDBcon.getTotalPath(treeid, "folder").Substring(2))
                                + Convert.ToString(dr[9]).Trim(); 
                        }
                        else if (savetype == "ftp")
                        {
                            // Uses ftppath (dr[8]) of the old version joined to the tree's "ftp"
                            // path found through the vtfile tree id.
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(treeid, "ftp")) + Convert.ToString(dr[8]).Trim();
                        }
                    }
                    dr.Close();                            
                    ListViewItem item = new ListViewItem(strText);
                    this.listView1.Items.Add(item);  

                }
                catch
                {
                    if (!english_ver)
                    { MessageBox.Show("下载出错,请检查文件是否存在！"); }
                    else
                    { MessageBox.Show("Error in downloading ! Please check its existing ."); }
                }
                finally //等同于.net中Connection.close;
                {
                    conn.Close();
                }
            }
            else if (tableName.Trim().ToLower() == "msgattachs")
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    // Attachments have only id, name and saving way, so most list cells stay
                    // blank.
                    cmd.CommandText = "select id,attname ,saveWay from msgattachs where id=@id";
                    cmd.Parameters.AddWithValue("@id", recordId ?? "");
                    SqlDataReader dr = cmd.ExecuteReader();
                    string[] strText = new string[9];
                    if (dr.Read())
                    {
                        strText[0] = "";
                        strText[1] = Convert.ToString(dr[0]).Trim();
                        strText[2] = Convert.ToString(dr[1]).Trim();
                        // filelx is not set in this branch; the msgattachs download saves under
                        // filename alone.
                        savetype = Convert.ToString(dr[2]).Trim();                       
                        filename = strText[2]; //系统中文件的名称
                        // The saving way is shown in the Version column; slot 8 stays null.
                        strText[3] = savetype;
                        strText[4] = "";
                        strText[5] = "";
                        strText[6] = "";
                        strText[7] = "";
                    }
                    dr.Close();
                    ListViewItem item = new ListViewItem(strText);
                    this.listView1.Items.Add(item);  

                }
                catch
                {
                    if (!english_ver)
                    { MessageBox.Show("下载出错,请检查文件是否存在！"); }
                    else
                    { MessageBox.Show("Error in downloading ! Please check its existing ."); }
                }
                finally //等同于.net中Connection.close;
                {
                    conn.Close();
                }
            }
            //--------------------------
            else if (tableName.Trim().ToLower() == "attfile")
            {
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    // attfile gives adder in the Version column and has no tree id, so one is
                    // looked up through vtfile below.
                    cmd.CommandText = "select fileno,attfname,adder,cdate,bytes,ftype,saveway,ftppath,fpath from attfile where id=@id";
                    cmd.Parameters.AddWithValue("@id", recordId ?? "");
                    string treeid = "";//文件目录ID
                    SqlDataReader dr = cmd.ExecuteReader(); 
                    string[] strText = new string[9];
                    if (dr.Read())
                    {
                        strText[0] = "";
                        strText[1] = Convert.ToString(dr[0]).Trim();
                        // Tree id of the parent file, found by its fileno; the folder and ftp
                        // paths below depend on it.
                        treeid = LDBcon.comClassRetStr("select treeid from vtfile where fileno=" + SqlLiteral(strText[1]), "treeid").Trim();
                        
                        filenoo = Convert.ToString(dr[0]).Trim();
                        strText[2] = Convert.ToString(dr[1]).Trim();
                        strText[3] = Convert.ToString(dr[2]).Trim();
                        strText[4] = "";
                        if (dr[3].ToString().Trim() != "")
                        {
                            strText[5] = Convert.ToDateTime(dr[3]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strText[5] = "";
                        }
                        strText[6] = Convert.ToString(dr[4]).Trim();
                        strText[7] = Convert.ToString(dr[5]).Trim();                       
                        filename = strText[2]; //系统中文件的名称
                        filelx = strText[7]; //文件的类型
                        savetype = Convert.ToString(dr[6]).Trim().ToLower();                        
                        fileftp = Convert.ToString(dr[7]).Trim(); //存储FTP路径
                        if (savetype == "folder")
                        {
                            folderFile_path = sysftp.addftpTail(ftproot)
                                + sysftp.cutftpTail(LDBcon.getTotalPath(treeid, "folder").Substring(2))
                                + Convert.ToString(dr[8]).Trim(); 
                        }
                        else if (savetype == "ftp")
                        {
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(treeid, "ftp")) + Convert.ToString(dr[7]).Trim();
                        }
                    }
                    dr.Close();                  
                    ListViewItem item = new ListViewItem(strText);
                    this.listView1.Items.Add(item);  

                }
                catch
                {
                    if (!english_ver)
                    { MessageBox.Show("下载出错,请检查文件是否存在！"); }
                    else
                    { MessageBox.Show("Error in downloading ! Please check its existing ."); }
                }
                finally //等同于.net中Connection.close;
                {
                    conn.Close();
                }
            }
        }

        //--下载
        private void button1_Click(object sender, EventArgs e)
        {
            // Each branch depends on the fields Cstc filled for the same table name; without a
            // prior Cstc call they are all "".
            if (tableName.Trim().ToLower() == "vtfile")
            {
                try
                {
                    // The dialog result is not checked; cancelling leaves SelectedPath empty,
                    // which the check below turns into an early return.
                    FolderBrowserDialog file = new FolderBrowserDialog();
                    file.ShowDialog();
                    string path = file.SelectedPath;
                    // FTP login data is fetched before the path check, so it is read even when the
                    // user cancels.
                    string ftpUserPwd = sysftp.getFtpUserPwd("ftplogin"); //FTP登录用户名和密码 
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd"); //FTP连接密码
                    if (path.Trim() == "")
                    {
                        return;
                    }
                    // Compared with the exact target name, e.g. filename "plan" and filelx "doc"
                    // look for "plan.doc" in the chosen folder.
                    if (checkSameFile(path, filename + "." + filelx) == true) //检查目标路径有无同名文件--权限
                    {
                        if (!english_ver)
                        {
                            // Yes falls through to the download; any other answer returns with
                            // nothing saved or logged.
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                    }
                    // Route chosen by saving way; a value matching none of the three saves nothing
                    // but still reaches the log and success message.
                    if (savetype.ToLower() == "ftp")
                    {
                        CryptoHelp.downloadfile(ftpUserPwd, ftpPwd, ftpFile_path, path + "\\" + filename + "." + filelx);
                    }
                    else if (savetype.ToLower() == "database")
                    {
                        // The file content is read from the fcontents column of the same record
                        // and written straight to the target path.
                        string strSql1 = "select fcontents from vtfile where id=" + SqlLiteral(recordId);
                        Fileupload.SqlBlobToLocal(strSql1, path + "\\" + filename + "." + filelx);
                    }
                    else if (savetype.ToLower() == "folder")
                    {
                        // Folder saving way uses the path assembled in Cstc from the default root.
                        CryptoHelp.Download_ftpFile(folderFile_path, path + "\\" + filename + "." + filelx);
                    }
                    //=================下载 记录日志=================
                    if (!english_ver)
                    { insertvtLog(uname, "下载文件： " + filenoo, "文件下载操作", DateTime.Now); }
                    else
                    { insertvtLog(uname, "Download : " + filenoo, "Operation of downloading file", DateTime.Now); }

                }
                catch (Exception error)
                {
                    // Any exception, including one from writing the log, shows its raw message and
                    // returns before the success message.
                    MessageBox.Show(error.Message);
                    return;
                }
                //==============================================
                if (!english_ver)
                { MessageBox.Show("下载成功！"); }
                else
                { MessageBox.Show("Download file successfully !"); }
            }
            else if (tableName.Trim().ToLower() == "vttree")
            {
                try
                {
                    FolderBrowserDialog file = new FolderBrowserDialog();
                    file.ShowDialog();
                    string path = file.SelectedPath;
                    string ftpUserPwd = sysftp.getFtpUserPwd("ftplogin"); //FTP登录用户名和密码 
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd");  //FTP连接密码
                    // Holds the file number of the current row; it keys every per-file lookup
                    // below.
                    String fid = "";

                    // Cancelling the dialog ends here before any row is processed.
                    if (path.Trim() == "")
                    {
                        return;
                    }
                    // Only checked rows are downloaded; the shared fields are overwritten per row,
                    // so afterwards they describe the last checked row.
                    for (int i = 0; i < listView1.Items.Count; i++)
                    {
                        if (!listView1.Items[i].Checked) //只下载选中的文件
                        {
                            continue;
                        }
                        // Column indexes follow Load: 8 saving way, 1 file no, 2 name, 7 type.
                        savetype = listView1.Items[i].SubItems[8].Text.Trim();
                        fid = listView1.Items[i].SubItems[1].Text.Trim();
                        filename = listView1.Items[i].SubItems[2].Text.Trim();
                        filelx = listView1.Items[i].SubItems[7].Text.Trim();
                        if (checkSameFile(path, filename + "." + filelx) == true) //检查目标路径有无同名文件
                        {
                            if (!english_ver)
                            {
                                // Declining stops the whole loop: files saved earlier stay, later
                                // rows are skipped, and no success message is shown.
                                DialogResult dr = MessageBox.Show("路径下存在相同名称的文件："+filename+"，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dr == DialogResult.Yes)
                                { }
                                else return;
                            }
                            else
                            {
                                DialogResult dr = MessageBox.Show("File with a same file name:" + filename + "  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (dr == DialogResult.Yes)
                                { }
                                else return;
                            }
                        }
                        //==========================================================================
                        if (savetype.ToLower() == "ftp")
                        {
                            // The ftp path is rebuilt per file from its stored ftppath plus the
                            // tree's path, using recordId because every listed row shares that
                            // tree.
                            ftpFile_path = LDBcon.comClassRetStr("select ftppath from vtfile where fileno=" + SqlLiteral(fid), "ftppath");
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(recordId, "ftp")) + ftpFile_path;
                            CryptoHelp.downloadfile(ftpUserPwd, ftpPwd, ftpFile_path, path + "\\" + filename + "." + filelx);
                        }
                        else if (savetype.ToLower() == "database")
                        {
                            // Quotes are doubled inline the same way SqlLiteral does.
                            string strSql1 = "select fcontents from vtfile where fileno='" + fid.Replace("'", "''") + "'";
                            Fileupload.SqlBlobToLocal(strSql1, path + "\\" + filename + "." + filelx);
                        }
                        else if (savetype.ToLower() == "folder")
                        {
                            // The default root is read again for each folder file rather than
                            // reused from Cstc.
                            string rootPath = LDBcon.comClassRetStr("select ftppath from ftplogin where ftpdefault=1", "ftppath");
                            folderFile_path = LDBcon.comClassRetStr("select fpath from vtfile where fileno=" + SqlLiteral(fid), "fpath");

                            // Same assembly as Cstc's folder route; the first two characters of
                            // the folder path are dropped before joining.
                            folderFile_path = sysftp.addftpTail(rootPath)
                                            + sysftp.cutftpTail(LDBcon.getTotalPath(recordId, "folder").Substring(2))
                                            + folderFile_path; //服务器上相对文件的路径

                            CryptoHelp.Download_ftpFile(folderFile_path, path + "\\" + filename + "." + filelx);
                        }
                        //====================
                        if (!english_ver)
                        { insertvtLog(uname, "下载文件： " + filename, "文件下载操作", DateTime.Now); }
                        else
                        { insertvtLog(uname, "Download : " + filename, "Operation of downloading file", DateTime.Now); }
                        //---------------
                    }
                }
                catch
                {
                    // Any failure ends the loop with a generic message; files already saved remain
                    // on disk.
                    if (!english_ver)
                    { MessageBox.Show("下载文件出错！"); }
                    else
                    { MessageBox.Show("Error in downloading !"); }
                    return;
                }
                // Reached even when no row was checked, in which case nothing was downloaded.
                if (!english_ver)
                { MessageBox.Show("下载成功！"); }
                else
                { MessageBox.Show("Download file successfully !"); }
            }
            else if (tableName.Trim().ToLower() == "pfile")
            {
                try
                {
                    FolderBrowserDialog file = new FolderBrowserDialog();
                    file.ShowDialog();
                    string path = file.SelectedPath;
                    // pfile only ever uses the folder route set up in Cstc, so no FTP login is
                    // read and no log entry is written.
                    if (path.Trim() == "")
                    {
                        return;
                    }
                    // The target name check uses the filename and filelx read by Cstc.
                    if (checkSameFile(path, filename + "." + filelx) == true)
                    {
                        if (!english_ver)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                    }
                    //=================================================================
                    CryptoHelp.Download_ftpFile(folderFile_path, path + "\\" + filename + "." + filelx);
                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                    return;
                }
                if (!english_ver)
                { MessageBox.Show("下载成功！"); }
                else
                { MessageBox.Show("Download file successfully !"); }    
            }
            else if (tableName.Trim().ToLower() == "oldversion")
            {
                try
                {
                    FolderBrowserDialog file = new FolderBrowserDialog();
                    file.ShowDialog();
                    string path = file.SelectedPath;
                    if (path.Trim() == "")
                    {
                        return;
                    }
                    if (checkSameFile(path, filename + "." + filelx) == true)
                    {
                        if (!english_ver)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                    }
                    // Here the FTP login data is read only after the path and overwrite checks
                    // have passed.
                    string ftpUserPwd = sysftp.getFtpUserPwd("ftplogin"); //FTP登录用户名和密码 
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd"); //FTP连接密码
                    if (savetype.ToLower() == "ftp")
                    {
                        CryptoHelp.downloadfile(ftpUserPwd, ftpPwd, ftpFile_path, path + "\\" + filename + "." + filelx);
                    }
                    else if (savetype.ToLower() == "database")
                    {
                        // The content comes from the oldVersion table rather than vtfile.
                        string strSql1 = "select fcontents from oldVersion where id=" + SqlLiteral(recordId);
                        Fileupload.SqlBlobToLocal(strSql1, path + "\\" + filename + "." + filelx);
                    }
                    else if (savetype.ToLower() == "folder")
                    {
                        CryptoHelp.Download_ftpFile(folderFile_path, path + "\\" + filename + "." + filelx);
                    }
                    //=================下载 记录日志=================
                    if (!english_ver)
                    { insertvtLog(uname,"下载文件："+ filenoo +" 的历史版本,版本号："+
                        LDBcon.comClassRetStr("select version from oldVersion where id=" + SqlLiteral(recordId), "version")
                        , "文件下载操作", DateTime.Now); }
                    else
                    { insertvtLog(uname,"Download the old version of :"+ filenoo + " ,Version No. is "+
                        LDBcon.comClassRetStr("select version from oldVersion where id=" + SqlLiteral(recordId), "version")
                        , "Operation of downloading file", DateTime.Now); }

                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                    return;
                }
                //==============================================
                if (!english_ver)
                { MessageBox.Show("下载成功！"); }
                else
                { MessageBox.Show("Download file successfully !"); }
            }
            else if (tableName.Trim().ToLower() == "msgattachs")
            {
                try
                {
                    FolderBrowserDialog file = new FolderBrowserDialog();
                    file.ShowDialog();
                    string path = file.SelectedPath;
                    // Cancelling the dialog returns before anything is read.
                    if (path.Trim() == "")
                    {
                        return;
                    }
                    // Attachments can only be saved from the database; there is no overwrite check
                    // here and no log entry is written.
                    if (savetype.ToLower() == "database")
                    {
                        // The target has no extension added, because Cstc left filelx unset for
                        // attachments.
                        Fileupload.SqlBlobToLocal("select fcontents from msgattachs where id=" + SqlLiteral(recordId), path + "\\" + filename);
                    }
                    else
                    {
                        // Any other saving way shows a message and returns without saving.
                        if (!english_ver)
                        { MessageBox.Show("文件保存方式有误"); }
                        else
                        { MessageBox.Show("Wrong file saving way !"); }
                        return;
                    }
                }
                catch (Exception error)
                {

                    MessageBox.Show(error.Message);
                    return;
                }
                if (!english_ver)
                { MessageBox.Show("下载成功！"); }
                else
                { MessageBox.Show("Download file successfully !"); }
            }
            //---------------------
            else if (tableName.Trim().ToLower() == "attfile")
            {
                try
                {
                    FolderBrowserDialog file = new FolderBrowserDialog();
                    file.ShowDialog();
                    string path = file.SelectedPath;
                    // As in the vtfile branch, login data is fetched before the cancelled-dialog
                    // check.
                    string ftpUserPwd = sysftp.getFtpUserPwd("ftplogin"); //FTP登录用户名和密码 
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd"); //FTP连接密码
                    if (path.Trim() == "")
                    {
                        return;
                    }
                    if (checkSameFile(path, filename + "." + filelx) == true) //检查目标路径有无同名文件--权限
                    {
                        if (!english_ver)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            { }
                            else return;
                        }
                    }
                    if (savetype.ToLower() == "ftp")
                    {
                        CryptoHelp.downloadfile(ftpUserPwd, ftpPwd, ftpFile_path, path + "\\" + filename + "." + filelx);
                    }
                    else if (savetype.ToLower() == "database")
                    {
                        // Content is read from the attfile record itself.
                        string strSql1 = "select fcontents from attfile where id=" + SqlLiteral(recordId);
                        Fileupload.SqlBlobToLocal(strSql1, path + "\\" + filename + "." + filelx);
                    }
                    else if (savetype.ToLower() == "folder")
                    {
                        CryptoHelp.Download_ftpFile(folderFile_path, path + "\\" + filename + "." + filelx);
                    }
                    //=================下载 记录日志=================
                    if (!english_ver)
                    { insertvtLog(uname,"下载文件："+filenoo + " 的附件,附件名称：" + 
                        LDBcon.comClassRetStr("select attfname from attfile where id=" + SqlLiteral(recordId), "attfname")
                        , "文件下载操作", DateTime.Now); }
                    else
                    { insertvtLog(uname,"Download the attachment of "+ filenoo+",attachment name is "+
                        LDBcon.comClassRetStr("select attfname from attfile where id=" + SqlLiteral(recordId), "attfname")
                        , "Operation of downloading file", DateTime.Now); }

                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                    return;
                }
                //==============================================
                if (!english_ver)
                { MessageBox.Show("下载成功！"); }
                else
                { MessageBox.Show("Download file successfully !"); }
            }
        }

        //-----------
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the box state to every row, checking or unchecking them all; setting it in
            // Cstc runs this handler as well.
            if (checkBox1.Checked == true)
            {
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    listView1.Items[i].Checked = true;
                }
            }
            else
            {
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    listView1.Items[i].Checked = false;
                }
            }
        }

        //=============================
        //接口函数
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)// IObjectSafety           
        {
            // Every case of the switch overwrites this value, so E_FAIL is never returned.
            int retVal = E_FAIL;
            // The "B" format gives the braced, hyphenated form that the IID constants are written
            // in.
            string iid = riid.ToString("B");
            // Both flags are reported as supported for every id, including ones that end in
            // E_NOINTERFACE.
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

            switch (iid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retVal = S_OK;
                    // Cleared first, then set to the one flag that matches this interface group.
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retVal = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                // Unknown interfaces leave pdwEnabledOptions as the caller passed it.
                default:
                    retVal = E_NOINTERFACE;
                    break;
            }

            return retVal;
        }

        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)// IObjectSafety           
        {
            // Get the interface that's being asked for.
            int retVal = E_FAIL;
            // Formatted the same way as in GetInterfaceSafetyOptions so the same constants match.
            string iid = riid.ToString("B");

            switch (iid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:

                    // Only the masked bits count and they must equal exactly one flag: mask 3 with
                    // enabled 1 gives 1 and succeeds, while enabled 3 gives 3 and fails. Nothing
                    // is stored on success.
                    if (((dwEnabledOptions & dwOptionSetMask) ==
                        INTERFACESAFE_FOR_UNTRUSTED_CALLER) && _fSafeForScripting == true)
                        retVal = S_OK;

                    break;

                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    // Same test for the persistence ids, with the untrusted-data flag (2) as the
                    // only accepted value.
                    if (((dwEnabledOptions & dwOptionSetMask) ==
                        INTERFACESAFE_FOR_UNTRUSTED_DATA) && _fSafeForInitializing == true)
                        retVal = S_OK;
                    break;

                default:
                    retVal = E_NOINTERFACE;
                    break;
            }

            return retVal;
        }
        //==============================================================================
        //日志保存
        protected void insertvtLog(string uName, string LogContent, string LogObject, DateTime LogDate) //日志保存 
        {
            // Stays "" if the host name resolves to no addresses.
            String ip = "";
            // The first address for the machine name is logged, whichever address family the
            // resolver lists first.
            System.Net.IPHostEntry ipHostInfo = System.Net.Dns.Resolve(Environment.MachineName);
            if (ipHostInfo.AddressList.Length > 0)
                ip = ipHostInfo.AddressList[0].ToString();
            // All values are passed as parameters; null text arguments are stored as "".
            string strSql = "insert into vtLog (uname,ip, logContent, logObject,logDate) values (@uname,@ip,@logContent,@logObject,@logDate)";
            //执行动作
            SqlConnection Cn = LDBcon.getcon();
            Cn.Open();
            // The single insert runs in a transaction that is committed only when it succeeds.
            SqlTransaction trans = Cn.BeginTransaction();
            try
            {
                SqlCommand sqlcmd = new SqlCommand(strSql, Cn, trans);
                sqlcmd.CommandType = CommandType.Text;
                sqlcmd.Parameters.AddWithValue("@uname", uName ?? "");
                sqlcmd.Parameters.AddWithValue("@ip", ip);
                sqlcmd.Parameters.AddWithValue("@logContent", LogContent ?? "");
                sqlcmd.Parameters.AddWithValue("@logObject", LogObject ?? "");
                sqlcmd.Parameters.AddWithValue("@logDate", LogDate);
                sqlcmd.ExecuteNonQuery();
                trans.Commit();
            }
            catch
            {
                // A failed insert is rolled back and not reported, so the caller still shows
                // download success.
                trans.Rollback();
            }
            finally //等同于.net中Connection.close;
            {
                // Runs after both commit and rollback.
                Cn.Close();
            }
        }
        //==============================================================================
        //SQL字符串常量（单引号转义）
        private static string SqlLiteral(string value)
        {
            // Wraps the value in single quotes and doubles embedded ones, e.g. a'b becomes 'a''b';
            // null becomes ''.
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }
        //==============================================================================
        //通用方法--检查路径下有无相同的文件
        protected bool checkSameFile(string path, string fname)
        {
            // Lists only files directly in path, not subfolders; a path that does not exist throws
            // to the caller's catch.
            string[] dir = Directory.GetFiles(path);
            string name;
            foreach (string file in dir)
            {
                name = Path.GetFileName(file);
                // Plain string equality, so names that differ only in letter case count as
                // different files.
                if (fname == name)
                {
                    return true;
                }
            }
            return false;
        }

        
    }
}
