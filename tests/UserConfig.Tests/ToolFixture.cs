using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DBUtility;
using UserConfig;

namespace UserConfig.Tests
{
    /// <summary>
    /// What the tool runs against: an X display (Xvfb, started when DISPLAY is not set), the licence stand-in as the
    /// HTTP proxy of the account service's fixed address, the SQL Server stand-in with a fresh data folder, and a copy
    /// of the site's db/ (scripts and Message.xml) in the site root the tool sees from the test's bin folder.
    /// </summary>
    public sealed class ToolFixture : IDisposable
    {
        public const string SqlLogin = "sa";
        public const string SqlPassword = "sa-Passw0rd";
        /// <summary>
        /// A V3 4.1 account database of the product, without the mobile site's objects yet.
        /// </summary>
        public const string V3Database = "v3sample";

        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

        readonly List<Process> processes = new List<Process>();
        public readonly List<string> Messages = new List<string>();
        public readonly string SqlServer;
        readonly string serverConnection;
        readonly string data;

        public ToolFixture()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                Environment.SetEnvironmentVariable("DISPLAY", ":" + Start("Xvfb", "-displayfd 1 -nolisten tcp -screen 0 1024x768x24", null).StandardOutput.ReadLine());

            int licencePort = FreePort();
            Start("mono", Quote(Path.Combine(Root, "stubs/Licence/bin/Licence.exe")) + " --port " + licencePort, "listening");
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", licencePort);

            string sqlExe = Path.Combine(Root, "stubs/SqlServer/bin/SqlServer.exe");
            if (File.Exists(sqlExe))
            {
                data = Path.Combine(Path.GetTempPath(), "uc-sql-" + Guid.NewGuid().ToString("N"));
                int sqlPort = FreePort();
                Start("mono", Quote(sqlExe) + " --port " + sqlPort + " --data " + Quote(data) + " --user " + SqlLogin + " --password " + SqlPassword
                    + " --seed " + Quote(Path.Combine(Root, "stubs/SqlServer/seed/v3.sql")) + " --db " + V3Database, "listening");
                SqlServer = "127.0.0.1," + sqlPort;
                serverConnection = string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=", SqlLogin, SqlPassword, SqlServer);
                new DbHelperSQL(serverConnection + V3Database).ExecuteSql("INSERT INTO sysdata (subno, subname, subvalue) VALUES (30, 'version', @version)", new SqlParameter("@version", "4.1.0"));
            }

            FormHelper.ShowMessage = delegate(string text, MessageBoxIcon icon) { Messages.Add(text); };
            Reset();
        }

        /// <summary>
        /// Puts the site's db/ as shipped (empty Message.xml) where the tool looks, drops master's list of the
        /// mobile account sets, and forgets what a test set.
        /// </summary>
        public void Reset()
        {
            string from = Path.Combine(Root, "web/db");
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(ConfigurationHelper.ApplicationStartPath, "db", file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
            // The site's own file may be configured by now (the site's tests do it); as shipped, every node is empty.
            XmlDocument settings = new XmlDocument();
            settings.Load(ConfigurationHelper.XmlInfoFilePath);
            foreach (XmlNode node in settings.DocumentElement.ChildNodes)
                if (node.Name != "mobileversion") node.InnerText = string.Empty;
            settings.Save(ConfigurationHelper.XmlInfoFilePath);
            ConfigurationHelper.DbServer = null;
            ConfigurationHelper.DbUserName = null;
            ConfigurationHelper.DbPwd = null;
            ConfigurationHelper.UserName = null;
            ConfigurationHelper.Password = null;
            Messages.Clear();
            if (SqlServer != null)
                new DbHelperSQL(serverConnection + "master").ExecuteSql("IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_GraspcwZt') DROP TABLE MB_GraspcwZt");
        }

        Process Start(string file, string arguments, string readyLine)
        {
            Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            processes.Add(process);
            if (readyLine != null)
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null && line.IndexOf(readyLine, StringComparison.OrdinalIgnoreCase) < 0)
                {
                }
                // The rest of its output is read and dropped, so that a full pipe never stops it.
                new Thread(delegate() { process.StandardOutput.ReadToEnd(); }) { IsBackground = true }.Start();
            }
            return process;
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Quote(string path)
        {
            return "\"" + path + "\"";
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit();
            }
            if (data != null)
                Directory.Delete(data, true);
        }
    }
}
