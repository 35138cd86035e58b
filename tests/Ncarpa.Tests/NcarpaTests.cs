using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace Ncarpa.Tests
{
    /// <summary>
    /// Runs ncarpa.exe under mono with a command line, as a user would, and checks what it prints
    /// and its exit code (1 on success, 0 on failure).
    /// </summary>
    public class NcarpaTests : IDisposable
    {
        static readonly string ExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ncarpa.exe");
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own directory and Dispose
        /// removes it recursively.
        /// </summary>
        readonly string workDir = Path.Combine(Path.GetTempPath(), "ncarpa-tests-" + Guid.NewGuid().ToString("N"));

        public NcarpaTests()
        {
            Directory.CreateDirectory(workDir);
        }

        public void Dispose()
        {
            Directory.Delete(workDir, true);
        }

        int Run(out string output, params string[] args)
        {
            return RunProgram("mono", ExePath, args, out output);
        }

        int RunProgram(string program, string exePath, string[] args, out string output)
        {
            StringBuilder line = new StringBuilder(exePath);
            // Each argument is wrapped in double quotes so paths with spaces stay one argument.
            // exePath is passed as is, which lets the caller put extra words in front of it.
            foreach (string arg in args)
                line.Append(" \"").Append(arg).Append('"');
            ProcessStartInfo info = new ProcessStartInfo(program, line.ToString());
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            info.WorkingDirectory = workDir;
            // MONO_IOMAP lets Windows-style paths and differing letter case resolve under mono.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // A UTF-8 locale makes mono write the Chinese messages as UTF-8, which matches
            // StandardOutputEncoding above.
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(info))
            {
                // The whole output is read before waiting for exit, because a child that fills the
                // pipe buffer would block while the test waits on it.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void NoArgumentsOrHelpSwitchPrintsHelp()
        {
            string output;
            Assert.Equal(1, Run(out output));
            Assert.Contains("-h 网站名或主机头 -d 目录名 -p 端口", output);
            Assert.Equal(1, Run(out output, "-?"));
            Assert.Contains("-sr 目录名", output);
        }

        [Fact]
        public void ModifyWebConfigWritesTheReleaseCopy()
        {
            string input = Path.Combine(workDir, "Web.config");
            string result = Path.Combine(workDir, "Web_Release.config");
            File.WriteAllLines(input, new[] {
                "<configuration>",
                "  <compilation debug=\"true\" enableDebugJs=\"true\">",
                "    <add assembly=\"System.Web.Extensions\"/>",
                "  </compilation>",
                "  <appSettings>",
                "    <add key=\"defaultUserName\" value=\"admin\"/>",
                "    <add key=\"other\" value=\"1\"/>",
                "  </appSettings>",
                "</configuration>" });

            string output;
            Assert.Equal(1, Run(out output, "-modifywebconfig", input, result));
            // The release copy drops enableDebugJs, the System.Web.Extensions entry and
            // defaultUserName, and keeps every other line unchanged.
            Assert.Equal(new[] {
                "<configuration>",
                "  <compilation debug=\"true\">",
                "  </compilation>",
                "  <appSettings>",
                "    <add key=\"other\" value=\"1\"/>",
                "  </appSettings>",
                "</configuration>" }, File.ReadAllLines(result));
        }

        [Fact]
        public void ModifyWebConfigReportsMissingInput()
        {
            string input = Path.Combine(workDir, "none.config");
            string output;
            Assert.Equal(0, Run(out output, "-modifywebconfig", input, Path.Combine(workDir, "out.config")));
            Assert.Contains("文件不存在：" + input, output);
            Assert.False(File.Exists(Path.Combine(workDir, "out.config")));
        }

        /// <summary>
        /// -v puts the line on the X clipboard before printing it, so it runs under a virtual X
        /// server.
        /// </summary>
        [XServerFact]
        public void ShowDllVersionPrintsFileAndVersion()
        {
            // The xunit assert assembly is a DLL that is always present and has a version.
            string dll = typeof(Assert).Assembly.Location;
            string expected = Path.GetFileName(dll) + " 版本 " + AssemblyName.GetAssemblyName(dll).Version;
            string output;
            // Here exePath carries "-a mono" and the quoted exe path. -a lets xvfb-run pick a free
            // display number, so parallel runs don't collide.
            int exitCode = RunProgram("xvfb-run", "-a mono \"" + ExePath + "\"", new[] { "-v", dll }, out output);
            Assert.Equal(1, exitCode);
            Assert.Equal(expected, output.Trim());
        }

        [Theory]
        [InlineData("错误的参数！", "-x")]
        [InlineData("错误的参数！", "-r")]
        [InlineData("错误的参数！", "onlyone")]
        [InlineData("错误的命令格式！", "-r", ".", "-u", ".")]
        [InlineData("错误的命令格式！", "-h", "www.example.test")]
        public void BadCommandLineIsRefused(string message, params string[] args)
        {
            string output;
            Assert.Equal(0, Run(out output, args));
            Assert.Equal(message, output.Trim());
        }

        [Fact]
        public void MissingDirectoryIsRefused()
        {
            string dir = Path.Combine(workDir, "none");
            string output;
            Assert.Equal(0, Run(out output, "-u", dir));
            Assert.Equal("目录不存在：" + dir, output.Trim());
        }

        /// <summary>
        /// This machine has no IIS and Mono's DirectoryServices no IIS provider: each command
        /// parses, reaches its IISConfig method and ends at the provider, printed in full.
        /// </summary>
        [Theory]
        [InlineData("IISConfig.CreateVirtualDir", "myapp", "site")]
        [InlineData("IISConfig.CreateWebSite", "-h", "www.example.test", "-d", "site", "-p", "8081")]
        [InlineData("IISConfig.RemoveDir", "-r", "site")]
        [InlineData("IISConfig.UpdateWebSiteOrVDir", "-u", "site")]
        [InlineData("IISConfig.SetVDirWritable", "-sr", "site")]
        public void IISCommandsReachTheMetabase(string method, params string[] args)
        {
            // The directory must exist, or the command is refused before it reaches IISConfig.
            Directory.CreateDirectory(Path.Combine(workDir, "site"));
            string output;
            Assert.Equal(0, Run(out output, args));
            Assert.Contains("URL scheme is not ldap", output);
            // The trailing space keeps a method name from matching as the prefix of a longer one.
            Assert.Contains("at ncarpa." + method + " ", output);
        }
    }

    /// <summary>
    /// A fact that is skipped when no X server can be had (no xvfb-run on the PATH).
    /// </summary>
    public class XServerFactAttribute : FactAttribute
    {
        public XServerFactAttribute()
        {
            // The PATH is split on ':' as on Unix, and empty entries are skipped.
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':'))
            {
                if (dir.Length > 0 && File.Exists(Path.Combine(dir, "xvfb-run")))
                    return;
            }
            Skip = "xvfb-run (Debian package xvfb) is not installed";
        }
    }
}
