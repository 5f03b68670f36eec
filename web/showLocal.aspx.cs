/*
 * Builds a folder picker over the server's own file system through the Scripting FileSystemObject
 * COM library. The first load creates a desktop root whose value is the desktop path, a computer
 * node with value 1 holding one node per drive, and the desktop's subfolders as on-demand nodes.
 * Expanding the computer node fills in the drives' root folders, and populating a folder node
 * lists its subfolders from the path kept in its value. Selecting a node writes script that hands
 * the URL-encoded value to the parent window and closes it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Scripting;
public partial class showLocal : System.Web.UI.Page
{
    public string[] drivers;
    /// <summary>
    /// Created with each page instance, so every request gets its own FileSystemObject; the other
    /// fields hold only working values for one request.
    /// </summary>
    public Scripting.FileSystemObject fso = new Scripting.FileSystemObjectClass();
    public Scripting.Drives drvs;
    public Scripting.Folder fldr;
    public Scripting.Folders fldrs;
    public Scripting.File fl;
    public Scripting.Files fls;
    public TreeNode nd;
    public string[] SourcePath;
    public string destinePath;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["loginid"] == null)
        {
            Response.Redirect("relogin.aspx");
            return;
        }
        if (!(IsPostBack))
        {
            nd = new TreeNode("桌面", "0", "");
            nd.Text = "桌面";
            // Overwrites the value 0 given in the constructor with the desktop path, so the root
            // never carries 0.
            nd.Value = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            TreeView1.Nodes.Add(nd);

            nd = new TreeNode("我的电脑", "1", "images/ico/monitor.gif");
            nd.Text = "我的电脑";
            // Value 1 marks this node for TreeView1_TreeNodeExpanded, which fills in drive folders
            // when it is expanded.
            TreeView1.Nodes[0].ChildNodes.Add(nd);

            Folder desktopFolder = fso.GetFolder(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            fldrs = desktopFolder.SubFolders;

            foreach (Folder fdl in fldrs)
            {
                nd = new TreeNode(fdl.Name, "", "images/ico/folder.gif");
                nd.Value = fdl.Path;
                nd.PopulateOnDemand = true;

                TreeView1.Nodes[0].ChildNodes.Add(nd);
            }

            drvs = fso.Drives;

            int j = 0;
            string str = "";

            foreach (Drive drv in drvs)
            {
                // Drive types not listed keep the previous drive's icon, or get none if it is the
                // first drive.
                switch (drv.DriveType)
                {
                    case DriveTypeConst.CDRom: str = "images/ico/cd.gif"; break;
                    case DriveTypeConst.RamDisk: str = "images/ico/floppy.gif"; break;
                    case DriveTypeConst.Removable: str = "images/ico/drive.gif"; break;
                    case DriveTypeConst.Remote: str = "images/ico/drive.gif"; break;
                    case DriveTypeConst.Fixed: str = "images/ico/drive.gif"; break;
                }
                if (drv.DriveType == DriveTypeConst.Fixed)
                {
                    nd = new TreeNode(drv.VolumeName + "(" + drv.Path + ")", "2", str);
                    TreeView1.Nodes[0].ChildNodes[0].ChildNodes.Add(nd);
                }
                else
                {
                    nd = new TreeNode(drv.Path, "2", str);
                    TreeView1.Nodes[0].ChildNodes[0].ChildNodes.Add(nd);
                }
                // Replaces the text set above with the bare drive path, which
                // TreeView1_TreeNodeExpanded later uses to build folder paths. j follows the drive
                // enumeration order, matching the index used there.
                TreeView1.Nodes[0].ChildNodes[0].ChildNodes[j].Text = drv.Path;
                j++;
            }

        }
    }
    protected void TreeView1_TreeNodeExpanded(object sender, TreeNodeEventArgs e)
    {
        int i = 0;
        if (e.Node.Value == "1")
        {
            drvs = fso.Drives;
            foreach (Drive drv in drvs)
            {
                if (drv.DriveType != DriveTypeConst.Removable)
                {
                    // i counts every drive, removable ones included, so it stays aligned with the
                    // node order built in Page_Load. A drive node that already has children is
                    // skipped, so expanding again adds nothing twice.
                    if (drv.IsReady && TreeView1.Nodes[0].ChildNodes[0].ChildNodes[i].ChildNodes.Count == 0)//已展开过的不再添加
                    {
                        fldrs = drv.RootFolder.SubFolders;

                        foreach (Folder fldr in fldrs)
                        {
                            nd = new TreeNode(fldr.Name, "", "images/ico/folder.gif");
                            // Example: drive text C: and folder Windows give the value C:/Windows,
                            // which TreeView1_TreeNodePopulate passes to GetFolder.
                            nd.Value = TreeView1.Nodes[0].ChildNodes[0].ChildNodes[i].Text + "/" +fldr.Name;
                            nd.PopulateOnDemand = true;
                            TreeView1.Nodes[0].ChildNodes[0].ChildNodes[i].ChildNodes.Add(nd);
                        }
                    }

                }
                i++;
            }
        }

    }
    protected void TreeView1_TreeNodePopulate(object sender, TreeNodeEventArgs e)
    {

        int i = 0;
        // Values 0, 1 and 2 belong to the fixed nodes rather than folder paths, so only folder
        // nodes are listed.
        if (e.Node.Value != "0" && e.Node.Value != "1" && e.Node.Value != "2")
        {
            fldrs = fso.GetFolder(e.Node.Value).SubFolders;
            TreeNode node;
            foreach (Folder fldr in fldrs)
            {
                node = new TreeNode(fldr.Name, "", "images/ico/folder.gif");
                node.PopulateOnDemand = true;
                e.Node.ChildNodes.Add(node);
                // The index i matches the new node's position because a node populated on demand
                // starts with no children.
                e.Node.ChildNodes[i].Value = e.Node.Value + "/" + fldr.Name;
                i++;
            }
        }
    }

    protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            string script = "<script>\r\n";
            // The path is URL-encoded, so the parent window receives it encoded and must decode
            // it.
            script += "window.parent.returnValue='" + Server.UrlEncode(TreeView1.SelectedNode.Value) + "'\r\n";
            script += "window.parent.close()\r\n";
            script += "</script>\r\n";

            // The key check keeps a single copy of the script per response.
            if (!IsClientScriptBlockRegistered("clientScript"))
            {
                RegisterClientScriptBlock("clientScript", script);
            }

        }
    }
}
