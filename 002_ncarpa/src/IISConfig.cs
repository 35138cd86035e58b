using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Security.AccessControl;

namespace ncarpa
{
    /// <summary>
    /// Creates, updates and removes IIS web sites and virtual directories through the IIS
    /// metabase (the ADSI "IIS://" provider), and lets the IIS user write to a directory.
    /// </summary>
    public class IISConfig
    {
        const string W3SVCPath = "IIS://localhost/W3SVC";
        ConfigArgs cargs;

        public IISConfig(ConfigArgs cargs)
        {
            this.cargs = cargs;
        }

        /// <summary>
        /// Creates the virtual directory under the default web site, or updates it when it exists.
        /// </summary>
        public void CreateVirtualDir()
        {
            DirectoryEntry root = new DirectoryEntry(W3SVCPath + "/1/Root");
            DirectoryEntry vdir = FindChild(root, cargs.VirtualDirName);
            if (vdir == null)
                vdir = root.Children.Add(cargs.VirtualDirName, "IIsWebVirtualDir");
            SetApplication(vdir);
        }

        /// <summary>
        /// Creates the web site named by -h, or updates the one with that name. With -p the site
        /// listens on that port; without it -h is also the host header, on port 80.
        /// </summary>
        public void CreateWebSite()
        {
            if (string.IsNullOrEmpty(cargs.HostName) || string.IsNullOrEmpty(cargs.VirtualDir))
                throw new EConfigError("错误的命令格式！");
            string hostHeader = "";
            if (string.IsNullOrEmpty(cargs.Port))
            {
                cargs.Port = "80";
                hostHeader = cargs.HostName;
            }

            DirectoryEntry w3svc = new DirectoryEntry(W3SVCPath);
            DirectoryEntry site = null;
            int newId = 1;
            foreach (DirectoryEntry child in w3svc.Children)
            {
                if (child.SchemaClassName != "IIsWebServer")
                    continue;
                if (string.Compare((string)child.Properties["ServerComment"].Value, cargs.HostName, true) == 0)
                    site = child;
                int id;
                if (int.TryParse(child.Name, out id) && id >= newId)
                    newId = id + 1;
            }
            bool created = site == null;
            if (created)
            {
                site = w3svc.Children.Add(newId.ToString(), "IIsWebServer");
                site.Properties["ServerComment"].Value = cargs.HostName;
            }
            site.Properties["ServerBindings"].Value = ":" + cargs.Port + ":" + hostHeader;
            site.Properties["ServerAutoStart"].Value = true;
            site.CommitChanges();

            DirectoryEntry root = FindChild(site, "Root");
            if (root == null)
                root = site.Children.Add("Root", "IIsWebVirtualDir");
            SetApplication(root);
            if (created)
                site.Invoke("Start");
        }

        /// <summary>
        /// Sets up again every virtual directory and web site bound to the directory given by -u.
        /// </summary>
        public void UpdateWebSiteOrVDir()
        {
            foreach (DirectoryEntry entry in FindBoundEntries())
                SetApplication(entry);
        }

        /// <summary>
        /// Deletes every virtual directory and web site bound to the directory given by -r. A site
        /// is bound through its Root virtual directory, and goes as a whole.
        /// </summary>
        public void RemoveDir()
        {
            foreach (DirectoryEntry entry in FindBoundEntries())
            {
                if (entry.Parent.SchemaClassName == "IIsWebServer")
                    entry.Parent.DeleteTree();
                else
                    entry.DeleteTree();
            }
        }

        /// <summary>
        /// Lets the IIS user modify the directory given by -sr.
        /// </summary>
        public void SetVDirWritable()
        {
            string user = GetIISUser();
            string dir = Path.GetFullPath(cargs.WritableDir);
            if (!Directory.Exists(dir))
                throw new EConfigError("目录不存在：" + dir);
            SetWritable(dir, user);
        }

        /// <summary>
        /// Makes the entry an application on the -d directory that reads and runs scripts, and
        /// lets the IIS user write to its data directory.
        /// </summary>
        void SetApplication(DirectoryEntry entry)
        {
            entry.Properties["Path"].Value = cargs.VirtualDir;
            entry.Properties["AccessRead"].Value = true;
            entry.Properties["AccessScript"].Value = true;
            entry.Properties["AccessWrite"].Value = false;
            entry.CommitChanges();
            entry.Invoke("AppCreate", true);

            string dataDir = Path.Combine(cargs.VirtualDir, "data");
            if (Directory.Exists(dataDir))
                SetWritable(dataDir, GetIISUser());
        }

        static DirectoryEntry FindChild(DirectoryEntry parent, string name)
        {
            foreach (DirectoryEntry child in parent.Children)
            {
                if (child.SchemaClassName == "IIsWebVirtualDir" && string.Compare(child.Name, name, true) == 0)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// The Root virtual directories of the web sites and the virtual directories whose Path is
        /// the -r/-u directory. Throws when there is none.
        /// </summary>
        List<DirectoryEntry> FindBoundEntries()
        {
            List<DirectoryEntry> list = new List<DirectoryEntry>();
            DirectoryEntry w3svc = new DirectoryEntry(W3SVCPath);
            foreach (DirectoryEntry site in w3svc.Children)
            {
                if (site.SchemaClassName != "IIsWebServer")
                    continue;
                DirectoryEntry root = FindChild(site, "Root");
                if (root != null)
                    FindBoundEntries(root, list);
            }
            if (list.Count == 0)
                throw new EConfigError("找不到绑定该目录的虚拟目录或网站：" + cargs.VirtualDir);
            return list;
        }

        void FindBoundEntries(DirectoryEntry vdir, List<DirectoryEntry> list)
        {
            string path = Convert.ToString(vdir.Properties["Path"].Value).TrimEnd('\\');
            if (string.Compare(path, cargs.VirtualDir.TrimEnd('\\'), true) == 0)
            {
                // What lies below a bound entry goes or is updated with it.
                list.Add(vdir);
                return;
            }
            foreach (DirectoryEntry child in vdir.Children)
            {
                if (child.SchemaClassName == "IIsWebVirtualDir")
                    FindBoundEntries(child, list);
            }
        }

        /// <summary>
        /// ASP.NET runs as ASPNET on IIS5 and as NETWORK SERVICE from IIS6 on.
        /// </summary>
        static string GetIISUser()
        {
            DirectoryEntry info = new DirectoryEntry(W3SVCPath + "/Info");
            int version = Convert.ToInt32(info.Properties["MajorIIsVersionNumber"].Value);
            return version < 6 ? "ASPNET" : "NETWORK SERVICE";
        }

        static void SetWritable(string dir, string user)
        {
            DirectorySecurity security = Directory.GetAccessControl(dir);
            security.AddAccessRule(new FileSystemAccessRule(user, FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(dir, security);
        }
    }
}
