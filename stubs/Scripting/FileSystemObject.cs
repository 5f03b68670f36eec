// Stands in for the COM "Microsoft Scripting Runtime" (its FileSystemObject) as showLocal uses it,
// over System.IO: the drives (mount points on Linux) and the folders under a path.
using System.Collections.Generic;
using System.IO;

namespace Scripting
{
    public interface FileSystemObject
    {
        Drives Drives { get; }

        Folder GetFolder(string FolderPath);
    }

    public class FileSystemObjectClass : FileSystemObject
    {
        public Drives Drives
        {
            get
            {
                List<Drive> list = new List<Drive>();
                foreach (DriveInfo info in DriveInfo.GetDrives())
                {
                    list.Add(new Drive(info));
                }
                return new Drives(list);
            }
        }

        // A missing or unreadable folder is given all the same; it just has no subfolders.
        public Folder GetFolder(string FolderPath)
        {
            // A drive's Path on Linux is its mount point ("/"), so "drive + '/' + name" starts with "//".
            return new Folder(FolderPath.StartsWith("//") ? FolderPath.Substring(1) : FolderPath);
        }
    }
}
