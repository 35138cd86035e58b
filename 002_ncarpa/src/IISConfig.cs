using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Security.AccessControl;

namespace ncarpa
{
    /// <summary>
    /// 通过 IIS 元数据库（ADSI "IIS://"）创建、更新、删除网站和虚拟目录，并给 IIS 用户目录的写权限
    /// </summary>
    public class IISConfig
    {
        /// <summary>
        /// Sites are the numbered children of this path, so "/1/Root" is the root virtual directory
        /// of site 1.
        /// </summary>
        const string W3SVCPath = "IIS://localhost/W3SVC";
        ConfigArgs cargs;

        public IISConfig(ConfigArgs cargs)
        {
            this.cargs = cargs;
        }

        /// <summary>
        /// 在默认网站下创建虚拟目录，已存在时更新
        /// </summary>
        public void CreateVirtualDir()
        {
            // Site id 1 is taken as the default site, and its root is the parent of the new
            // virtual directory.
            DirectoryEntry root = new DirectoryEntry(W3SVCPath + "/1/Root");
            DirectoryEntry vdir = FindChild(root, cargs.VirtualDirName);
            if (vdir == null)
                vdir = root.Children.Add(cargs.VirtualDirName, "IIsWebVirtualDir");
            SetApplication(vdir);
        }

        /// <summary>
        /// 创建 -h 指定名称的网站，已存在时更新；有 -p 时使用该端口，否则 -h 同时作主机头，端口 80
        /// </summary>
        public void CreateWebSite()
        {
            // The site name is also stored as ServerComment, which is how the site is found again
            // on later runs.
            if (string.IsNullOrEmpty(cargs.HostName) || string.IsNullOrEmpty(cargs.VirtualDir))
                throw new EConfigError("错误的命令格式！");
            // With -p the host header stays empty, so any host name reaches the site on that port.
            // Without -p, sites share port 80 and are told apart by host header.
            string hostHeader = "";
            if (string.IsNullOrEmpty(cargs.Port))
            {
                cargs.Port = "80";
                hostHeader = cargs.HostName;
            }

            DirectoryEntry w3svc = new DirectoryEntry(W3SVCPath);
            DirectoryEntry site = null;
            // newId ends one above the highest numeric site id, and gaps are not reused. For
            // example, sites 1 and 3 give 4.
            int newId = 1;
            foreach (DirectoryEntry child in w3svc.Children)
            {
                if (child.SchemaClassName != "IIsWebServer")
                    continue;
                // The name is matched case-insensitively. The loop does not stop at a match,
                // because it still needs every id, so if several sites share the name the last one
                // enumerated wins.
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
            // The format is IP:port:host, and the empty IP part means all addresses. For example,
            // -h shop with no -p gives ":80:shop".
            site.Properties["ServerBindings"].Value = ":" + cargs.Port + ":" + hostHeader;
            site.Properties["ServerAutoStart"].Value = true;
            // The site's properties are committed before its Root child is looked up or added.
            site.CommitChanges();

            DirectoryEntry root = FindChild(site, "Root");
            if (root == null)
                root = site.Children.Add("Root", "IIsWebVirtualDir");
            SetApplication(root);
            // Only a newly created site is started; an existing site keeps its current state.
            if (created)
                site.Invoke("Start");
        }

        /// <summary>
        /// 重新设置绑定到 -u 目录的所有虚拟目录和网站
        /// </summary>
        public void UpdateWebSiteOrVDir()
        {
            foreach (DirectoryEntry entry in FindBoundEntries())
                SetApplication(entry);
        }

        /// <summary>
        /// 删除绑定到 -r 目录的所有虚拟目录和网站；网站经其 Root 虚拟目录绑定，整个删除
        /// </summary>
        public void RemoveDir()
        {
            foreach (DirectoryEntry entry in FindBoundEntries())
            {
                // A bound entry whose parent is a site is that site's Root, so the whole site is
                // deleted instead of leaving it without a Root.
                if (entry.Parent.SchemaClassName == "IIsWebServer")
                    entry.Parent.DeleteTree();
                else
                    entry.DeleteTree();
            }
        }

        /// <summary>
        /// 给 IIS 用户 -sr 目录的修改权限
        /// </summary>
        public void SetVDirWritable()
        {
            string user = GetIISUser();
            // A relative -sr path is resolved against the current working directory.
            string dir = Path.GetFullPath(cargs.WritableDir);
            if (!Directory.Exists(dir))
                throw new EConfigError("目录不存在：" + dir);
            SetWritable(dir, user);
        }

        /// <summary>
        /// 设为指向 -d 目录的应用程序（可读、可运行脚本），并给 IIS 用户其 data 目录的写权限
        /// </summary>
        void SetApplication(DirectoryEntry entry)
        {
            // HTTP write access is off. File-system write access is granted only on the data
            // folder below.
            entry.Properties["Path"].Value = cargs.VirtualDir;
            entry.Properties["AccessRead"].Value = true;
            entry.Properties["AccessScript"].Value = true;
            entry.Properties["AccessWrite"].Value = false;
            entry.CommitChanges();
            // The argument is the in-process flag for the new application.
            entry.Invoke("AppCreate", true);

            // The data folder is optional; when it is missing, no permissions are changed.
            string dataDir = Path.Combine(cargs.VirtualDir, "data");
            if (Directory.Exists(dataDir))
                SetWritable(dataDir, GetIISUser());
        }

        static DirectoryEntry FindChild(DirectoryEntry parent, string name)
        {
            foreach (DirectoryEntry child in parent.Children)
            {
                // Only virtual directories match, and names compare case-insensitively.
                if (child.SchemaClassName == "IIsWebVirtualDir" && string.Compare(child.Name, name, true) == 0)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// 路径为 -r/-u 目录的网站 Root 虚拟目录及虚拟目录；一个也没有时抛出异常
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
            // An empty result is an error, so update and remove never finish silently having done
            // nothing.
            if (list.Count == 0)
                throw new EConfigError("找不到绑定该目录的虚拟目录或网站：" + cargs.VirtualDir);
            return list;
        }

        void FindBoundEntries(DirectoryEntry vdir, List<DirectoryEntry> list)
        {
            // A missing Path becomes an empty string. Trailing backslashes are dropped on both
            // sides, so "C:\web\" matches "C:\web".
            string path = Convert.ToString(vdir.Properties["Path"].Value).TrimEnd('\\');
            if (string.Compare(path, cargs.VirtualDir.TrimEnd('\\'), true) == 0)
            {
                // 其下的虚拟目录随之删除或更新
                list.Add(vdir);
                // Nested virtual directories under a match are not added, so RemoveDir never
                // deletes a child that already went with its parent's DeleteTree.
                return;
            }
            foreach (DirectoryEntry child in vdir.Children)
            {
                if (child.SchemaClassName == "IIsWebVirtualDir")
                    FindBoundEntries(child, list);
            }
        }

        /// <summary>
        /// IIS5 上 ASP.NET 以 ASPNET 运行，IIS6 起以 NETWORK SERVICE 运行
        /// </summary>
        static string GetIISUser()
        {
            DirectoryEntry info = new DirectoryEntry(W3SVCPath + "/Info");
            int version = Convert.ToInt32(info.Properties["MajorIIsVersionNumber"].Value);
            // Major versions below 6 (IIS 5.x) use the ASPNET account.
            return version < 6 ? "ASPNET" : "NETWORK SERVICE";
        }

        static void SetWritable(string dir, string user)
        {
            DirectorySecurity security = Directory.GetAccessControl(dir);
            // Modify is inherited by all subfolders and files. Existing rules are kept, and this
            // rule is added to them.
            security.AddAccessRule(new FileSystemAccessRule(user, FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(dir, security);
        }
    }
}
