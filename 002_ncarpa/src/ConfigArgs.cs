/*
 * Turns command-line arguments into one command kind plus its parameters. Parse walks the array
 * with a shared cursor: each switch handler consumes its switch and value, and a bare two-argument
 * form is taken as a virtual directory name and path. The CommandType setter lets switches repeat
 * only if they all map to the same command, so mixing commands fails with EConfigError. Call Parse
 * once after construction, before reading any property.
 */
namespace ncarpa
{
    public enum ConfigCommandType :int
    {
        None,
        CreateVirtual,
        CreateHost,
        UpdateHostOrVirtual,
        RemoveDir,
        SetDirWritable,
        ShowDllVersion,
        ModifyWebConfig,
        PrintHelp
    }

    public class ConfigArgs
    {
        string hostName;//主机头名称
        string virtualDir;
        string virtualDirName;
        string writableDir;
        string port;
        string dllFilename;
        string webConfigFilename;
        string webConfigOutputFilename;

        /// <summary>
        /// Cursor into args shared by all parse methods; every parse step must move it forward, or
        /// the loop in Parse would not end.
        /// </summary>
        int parseIndex = 0;
        string[] args;
        ConfigCommandType commandType=ConfigCommandType.None;

        /// <summary>
        /// An argument starting with '-', '/' or '\\' is a switch, so "/h" and "-h" are equivalent.
        /// </summary>
        bool IsSwitch()
        {
            switch (args[parseIndex][0])
            {
                case '-':
                case '/':
                case '\\':
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Skips the switch at the cursor and returns the argument after it; e.g. with
		/// ["-h","site"] and cursor 0 it returns "site" and leaves the cursor at 2.
		/// </summary>
		string CheckGetNextParameter()
		{
            if (++parseIndex >= args.Length) 
				throw new EConfigError("错误的参数！");
            return args[parseIndex++];
		}

        /// <summary>
        /// Returns the argument at the cursor itself and then advances, so it reads a second value
        /// after CheckGetNextParameter has taken one.
        /// </summary>
        string CheckPeekNextParameter()
        {
            if (parseIndex >= args.Length)
                throw new EConfigError("错误的参数！");
            return args[parseIndex++];
        }

        bool ParseSwitch()
        {
            if (!IsSwitch())
                return false;
            string switchName = args[parseIndex].Substring(1);
            if (string.IsNullOrEmpty(switchName))
                throw new EConfigError("错误的参数！");
            // -h, -p and -d all select CreateHost, so they combine in any order; a switch for
            // another command in the same call throws in the CommandType setter.
            if (switchName == "h")
            {
                CommandType = ConfigCommandType.CreateHost;
                hostName = CheckGetNextParameter();
            }
            else if (switchName == "p")
            {
                CommandType = ConfigCommandType.CreateHost;
                port = CheckGetNextParameter();
            }
            else if (switchName == "d")
            {
                CommandType = ConfigCommandType.CreateHost;
                virtualDir = CheckGetNextParameter();
            }
            else if (switchName == "r")
            {
                CommandType = ConfigCommandType.RemoveDir;
                virtualDir = CheckGetNextParameter();
            }
            else if (switchName == "sr")
            {
                CommandType = ConfigCommandType.SetDirWritable;
                writableDir = CheckGetNextParameter();
            }
            else if (switchName == "u")
            {
                CommandType = ConfigCommandType.UpdateHostOrVirtual;
                virtualDir = CheckGetNextParameter();
            }
            else if (switchName == "v")
            {
                CommandType = ConfigCommandType.ShowDllVersion;
                dllFilename = CheckGetNextParameter();
            }
            else if (switchName == "modifywebconfig")
            {
                CommandType = ConfigCommandType.ModifyWebConfig;
                webConfigFilename = CheckGetNextParameter();
                webConfigOutputFilename = CheckPeekNextParameter();
            }
            else if (switchName == "help"|| switchName=="?")
            {
                CommandType = ConfigCommandType.PrintHelp;
                // Help takes no value, so only the switch itself is consumed.
                parseIndex++;
            }
			else throw new EConfigError("错误的参数！");

			return true;
        }

        /// <summary>
        /// Accepts only "name path": exactly two arguments read from position 0; any other count,
        /// or a non-switch argument after a switch, throws.
        /// </summary>
        void ParseCreateDefaultVirtualDir()
        {
            if (args.Length != 2 || parseIndex != 0)
                throw new EConfigError("错误的参数！");
            CommandType = ConfigCommandType.CreateVirtual;
            virtualDirName = args[parseIndex++];
            virtualDir = args[parseIndex++];
        }

        public ConfigArgs(string[] args)
        {
            this.args = args;
        }

        public void Parse()
        {
            if (args.Length == 0)
            {
                CommandType = ConfigCommandType.PrintHelp;
                return;
            }

            parseIndex = 0;
            while (parseIndex < args.Length)
            {
                if (ParseSwitch()) continue;
                ParseCreateDefaultVirtualDir();
            }

            // A relative path is resolved against the current working directory, and the directory
            // must already exist; WritableDir is not checked here.
            if (!string.IsNullOrEmpty(virtualDir))
            {
                virtualDir =System.IO.Path.GetFullPath(virtualDir);
                if (!System.IO.Directory.Exists(virtualDir))
                    throw new EConfigError("目录不存在：" + virtualDir);
            }
        }

        //特性
        public string Port
        {
            get { return port; }
            set { port = value; }
        }
        public string WritableDir
        {
            get { return writableDir; }
        }
        public string VirtualDirName
        {
            get { return virtualDirName; }
        }
        public string VirtualDir
        {
            get { return virtualDir; }
        }
        public string HostName
        {
            get { return hostName; }
        }
        public ConfigCommandType CommandType
        {
            get
            {
                return commandType;
            }
            set
            {
                // Setting the same kind again is allowed, but changing from one non-None kind to
                // another throws, e.g. -h followed by -r.
                if(commandType != ConfigCommandType.None && commandType!=value)
                    throw new EConfigError("错误的命令格式！");
                commandType = value;
            }
        }

        public string DllFileName
        {
            get { return dllFilename; }
        }
        public string WebConfigFilename
        {
            get { return webConfigFilename; }
        }
        public string WebConfigOutputFilename
        {
            get { return webConfigOutputFilename; }
        }
    }
}
