using System;
using System.IO;
using System.Xml;
using DBUtility;
using MobileClassLibrary;

namespace UserConfig
{
    /// <summary>
    /// 配置信息：网站的 db\Message.xml（各值经 DBUtility.Encrypt 编码）及本机信息
    /// </summary>
    /// <remarks>
    /// 各设置在程序赋值前读取文件中对应节点，按网站的方式解码；赋值只在本次运行有效。文件由各窗口自己写入（取 Document，再 Save 到 XmlInfoFilePath）
    /// </remarks>
    public static class ConfigurationHelper
    {
        /// <summary>
        /// Null means not assigned in this run, so the getter reads the file. Assigning null
        /// reverts to the file value.
        /// </summary>
        static string dbServer;
        static string dbUserName;
        static string dbPwd;
        static string userName;
        static string password;

        /// <summary>
        /// 网站根目录（以目录分隔符结尾）：程序在网站的 bin 目录中，取其上一级目录
        /// </summary>
        public static string ApplicationStartPath
        {
            get
            {
                // BaseDirectory ends with a separator, so it is trimmed first. GetDirectoryName
                // then gives the parent of bin, e.g. "D:\site\bin\" gives "D:\site\".
                string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
                return Path.GetDirectoryName(bin) + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// 配置文件路径：网站根目录下的 db\Message.xml
        /// </summary>
        public static string XmlInfoFilePath
        {
            get { return Path.Combine(Path.Combine(ApplicationStartPath, "db"), "Message.xml"); }
        }

        /// <summary>
        /// 配置文件（根节点 root），每次读取都重新加载；保存时保留原有格式
        /// </summary>
        public static XmlDocument Document
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                // No resolver is set, so DTDs and external entities are not fetched while loading.
                doc.XmlResolver = null;
                // Whitespace is kept, so a window that saves this document does not reformat the
                // file.
                doc.PreserveWhitespace = true;
                doc.Load(XmlInfoFilePath);
                return doc;
            }
        }

        /// <summary>
        /// 数据库服务器
        /// </summary>
        public static string DbServer
        {
            // Until a value is assigned, every read reloads and decodes the file.
            get { return dbServer ?? GetConfigInfo("servername"); }
            set { dbServer = value; }
        }

        /// <summary>
        /// 数据库登录用户
        /// </summary>
        public static string DbUserName
        {
            get { return dbUserName ?? GetConfigInfo("username"); }
            set { dbUserName = value; }
        }

        /// <summary>
        /// 数据库登录口令
        /// </summary>
        public static string DbPwd
        {
            get { return dbPwd ?? GetConfigInfo("pwd"); }
            set { dbPwd = value; }
        }

        /// <summary>
        /// 数据库连接串（服务器及登录部分，以 "Initial Catalog=" 结尾），同时交给 DbHelperSQL
        /// </summary>
        public static string ConnectionString
        {
            get { return DbHelperSQL.ServerConnectionString; }
            set { DbHelperSQL.ServerConnectionString = value; }
        }

        /// <summary>
        /// 软件类型："HHuang" 或 "V3"
        /// </summary>
        public static string DefaulSoftType
        {
            // There is no cache and no setter, so every read goes to the file.
            get { return GetConfigInfo("softtype"); }
        }

        /// <summary>
        /// 手机版账号
        /// </summary>
        public static string UserName
        {
            get { return userName ?? GetConfigInfo("cardnum"); }
            set { userName = value; }
        }

        /// <summary>
        /// 手机版账号密码
        /// </summary>
        public static string Password
        {
            get { return password ?? GetConfigInfo("cardpwd"); }
            set { password = value; }
        }

        /// <summary>
        /// 本机机器码：网站自己的 HardIdHelper（Mobile.dll）算出的、网站发给注册服务的同一个值
        /// </summary>
        public static string PcNo
        {
            get { return new HardIdHelper().GetHardId(); }
        }

        /// <summary>
        /// 读取配置文件中一个节点的值并解码；文件或节点不存在、或值无法解码时返回空串
        /// </summary>
        private static string GetConfigInfo(string name)
        {
            try
            {
                XmlNode node = Document.SelectSingleNode("root/" + name);
                if (node == null)
                    return string.Empty;
                // The text is trimmed before decoding and again after. A null decode result
                // becomes an empty string.
                return (Encrypt.Decode(node.InnerText.Trim()) ?? string.Empty).Trim();
            }
            catch (Exception)
            {
                // A missing file, bad XML or a decode failure all give an empty string, which
                // callers cannot tell apart from a blank value.
                return string.Empty;
            }
        }
    }
}
