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
            string constr = string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=", User, Password, Server);
            File.WriteAllText(file, original
                .Replace("<softtype></softtype>", "<softtype>" + DBUtility.Encrypt.Encode(softType) + "</softtype>")
                .Replace("<servername></servername>", "<servername>" + DBUtility.Encrypt.Encode(Server) + "</servername>")
                .Replace("<username></username>", "<username>" + DBUtility.Encrypt.Encode(User) + "</username>")
                .Replace("<pwd></pwd>", "<pwd>" + DBUtility.Encrypt.Encode(Password) + "</pwd>")
                .Replace("<constr></constr>", "<constr>" + DBUtility.Encrypt.Encode(constr) + "</constr>"));
        }

        public void Dispose()
        {
            File.WriteAllText(file, original);
        }
    }
}
