using System;
using System.IO;

namespace Site.Tests
{
    /// <summary>
    /// Points the running site at the SQL Server stand-in that ./start.sh starts (127.0.0.1, login sa), by writing
    /// the site's web/db/Message.xml through DBUtility.Encrypt as the configuration tool does; restores the file after.
    /// </summary>
    public sealed class SiteSettings : IDisposable
    {
        public const string Server = "127.0.0.1";
        public const string User = "sa";
        public const string Password = "Mobile-2026";
        static readonly string file = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/db/Message.xml"));
        readonly string original = File.ReadAllText(file);

        public void Configure(string softType)
        {
            Write(file, softType, Server, User, Password);
        }

        /// <summary>A settings file as the configuration tool writes it: the server part encoded, the licence part empty.</summary>
        internal static void Write(string file, string softType, string server, string user, string pwd)
        {
            string constr = string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=", user, pwd, server);
            Save(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>" +
                "<softtype>" + DBUtility.Encrypt.Encode(softType) + "</softtype><softvertion></softvertion>" +
                "<servername>" + DBUtility.Encrypt.Encode(server) + "</servername>" +
                "<username>" + DBUtility.Encrypt.Encode(user) + "</username>" +
                "<pwd>" + DBUtility.Encrypt.Encode(pwd) + "</pwd>" +
                "<constr>" + DBUtility.Encrypt.Encode(constr) + "</constr>" +
                "<usernum></usernum><cardnum></cardnum><cardpwd></cardpwd><dognum></dognum><hardwarekey></hardwarekey>" +
                "<mobileversion>3.0</mobileversion></root>");
        }

        public void Dispose()
        {
            Save(file, original);
        }

        /// <summary>
        /// Replaces the file in one step (rename), so the configuration tool's tests, which copy the site's db/ while
        /// these run, never read it half written.
        /// </summary>
        static void Save(string file, string text)
        {
            string next = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Message.xml.new");
            File.WriteAllText(next, text);
            if (File.Exists(file)) File.Replace(next, file, null);
            else File.Move(next, file);
        }
    }
}
