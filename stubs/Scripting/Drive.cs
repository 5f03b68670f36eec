// Stands in for the Drive, Drives and DriveTypeConst types of the COM "Microsoft Scripting Runtime",
// over System.IO.DriveInfo.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Scripting
{
    public enum DriveTypeConst
    {
        UnknownType = 0,
        Removable = 1,
        Fixed = 2,
        Remote = 3,
        CDRom = 4,
        RamDisk = 5
    }

    public class Drive
    {
        private readonly DriveInfo info;

        internal Drive(DriveInfo info)
        {
            this.info = info;
        }

        public DriveTypeConst DriveType
        {
            get
            {
                switch (info.DriveType)
                {
                    case System.IO.DriveType.Removable: return DriveTypeConst.Removable;
                    case System.IO.DriveType.Fixed: return DriveTypeConst.Fixed;
                    case System.IO.DriveType.Network: return DriveTypeConst.Remote;
                    case System.IO.DriveType.CDRom: return DriveTypeConst.CDRom;
                    case System.IO.DriveType.Ram: return DriveTypeConst.RamDisk;
                    default: return DriveTypeConst.UnknownType;
                }
            }
        }

        public string VolumeName
        {
            get
            {
                // An unreadable label gives an empty string here, where the COM Drive raises an
                // error.
                try { return info.VolumeLabel; }
                catch (Exception) { return ""; }
            }
        }

        // "C:" on Windows, the mount point ("/", "/mnt/x") on Linux
        public string Path
        {
            get
            {
                string path = info.Name.TrimEnd('\\', '/');
                return path.Length == 0 ? info.Name : path;
            }
        }

        public bool IsReady
        {
            get
            {
                try { return info.IsReady; }
                catch (Exception) { return false; }
            }
        }

        public Folder RootFolder
        {
            get { return new Folder(info.Name); }
        }
    }

    /// <summary>
    /// Indexed by position; the COM Drives collection takes a drive letter as its key.
    /// </summary>
    public class Drives : ReadOnlyCollection<Drive>
    {
        internal Drives(IList<Drive> list) : base(list)
        {
        }
    }
}
