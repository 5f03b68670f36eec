// Stands in for the Folder, Folders, File and Files types of the COM "Microsoft Scripting Runtime",
// over System.IO.DirectoryInfo.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Scripting
{
    public class Folder
    {
        private readonly string path;

        internal Folder(string path)
        {
            this.path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(path.TrimEnd('\\', '/')); }
        }

        public string Path
        {
            get { return path; }
        }

        // folders that cannot be read (or are missing) have no subfolders
        public Folders SubFolders
        {
            get
            {
                List<Folder> list = new List<Folder>();
                try
                {
                    foreach (DirectoryInfo dir in new DirectoryInfo(path).GetDirectories())
                    {
                        list.Add(new Folder(dir.FullName));
                    }
                }
                catch (Exception)
                {
                    // Any failure gives an empty list; the COM Folder raises an error instead.
                    list.Clear();
                }
                return new Folders(list);
            }
        }
    }

    /// <summary>
    /// Indexed by position; the COM Folders collection is keyed by folder name.
    /// </summary>
    public class Folders : ReadOnlyCollection<Folder>
    {
        internal Folders(IList<Folder> list) : base(list)
        {
        }
    }

    public class File
    {
        private readonly string path;

        internal File(string path)
        {
            this.path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(path); }
        }

        public string Path
        {
            get { return path; }
        }
    }

    public class Files : ReadOnlyCollection<File>
    {
        internal Files(IList<File> list) : base(list)
        {
        }
    }
}
