/*
 * Entry point that parses arguments with ConfigArgs and dispatches on the resulting command kind,
 * either to IISConfig operations or to two local file tools. ShowDllVersion reports an assembly's
 * version on the console and clipboard. ModifyWebConfig writes a copy of a web.config with debug
 * and setup lines removed. Any caught failure is printed and makes the return value 0.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using System.DirectoryServices;
using System.Reflection;
using System.IO;
using System.Linq;

namespace ncarpa
{
    class Program
    {
        static void PrintHelp()
        {
            string strhelp = "虚拟目录名 目录名\n  （创建或更新已有虚拟目录）\n-h 网站名或主机头 -d 目录名 -p 端口\n  （创建或更新已有网站，-p参数可选，没有则用-h参数指定的值为主机头和网站名）\n" +
                              "-r 目录名\n  （删除已有虚拟目录或网站，找到-r指定的目录绑定的虚拟目录或网站，把它们都删除；找不到绑定的则不管并返回失败）\n" +
                              "-u 目录名\n  （更新已有虚拟目录或网站，找到-u指定的目录绑定的虚拟目录或网站，把它们都更新为Carpa3的配置；找不到绑定的则不管并返回失败）\n" +
                              "-sr 目录名\n  （设置该目录对IIS用户可写，IIS5为ASPNET、IIS6为NET Service；默认情况只设了data目录）\n";
            Console.WriteLine(strhelp);
        }

        /// <summary>
        /// Needed because ShowDllVersion uses the Windows Forms clipboard, which requires a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Returns 1 on success and 0 on any caught error, so a calling script must treat 1 as
            // success.
            int returnValue = 1;
            try
            {
                ConfigArgs cargs = new ConfigArgs(args);
                cargs.Parse();

                switch (cargs.CommandType)
                {
                    case ConfigCommandType.PrintHelp:
                        PrintHelp();
                        break;
                    case ConfigCommandType.CreateHost:
                        new IISConfig(cargs).CreateWebSite();
                        break;
                    case ConfigCommandType.CreateVirtual:
                        new IISConfig(cargs).CreateVirtualDir();
                        break;
                    case ConfigCommandType.UpdateHostOrVirtual:
                        new IISConfig(cargs).UpdateWebSiteOrVDir();
                        break;
                    case ConfigCommandType.SetDirWritable:
                        new IISConfig(cargs).SetVDirWritable();
                        break;
                    case ConfigCommandType.ShowDllVersion:
                        ShowDllVersion(cargs.DllFileName);
                        break;
                    case ConfigCommandType.ModifyWebConfig:
                        ModifyWebConfig(cargs.WebConfigFilename, cargs.WebConfigOutputFilename);
                        break;
                    case ConfigCommandType.RemoveDir:
                        new IISConfig(cargs).RemoveDir();
                        break;
                    default: //其他模式没有实现
                        throw new EConfigError("错误的命令格式！");

                }
            }
            catch (EConfigError ex)
            {
                // Configuration errors show only their message; other exceptions below print their
                // full text including the stack trace.
                Console.WriteLine(ex.Message);
                returnValue = 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                returnValue = 0;
            }

            return returnValue;
        }

        static void ShowDllVersion(string filename)
        {
            if (!System.IO.File.Exists(filename))
                throw new Exception("文件不存在：" + filename);
            string filenameonly = System.IO.Path.GetFileName(filename);
            // Reflection-only loading inspects the assembly's metadata without allowing any of its
            // code to run.
            var asm = Assembly.ReflectionOnlyLoadFrom(filename);
            string line = string.Format("{0} 版本 {1}", filenameonly, asm.GetName().Version);
            System.Windows.Forms.Clipboard.SetText(line);
            Console.WriteLine(line);
        }

        static void ModifyWebConfig(string inputFilename, string outputFilename)
        {
            if (!System.IO.File.Exists(inputFilename))
                throw new Exception("文件不存在：" + inputFilename);
            string[] lines = System.IO.File.ReadAllLines(inputFilename);
            List<string> list = new List<string>();
            list.AddRange(lines);
            // Walks backwards so RemoveAt does not shift the lines still to be visited.
            for(int i = list.Count - 1;i >= 0;i --)
            {
                string line = list[i];
                // A line with this attribute only loses the attribute, even if it also matches the
                // removal test below; lines with "<add assembly" or the defaultUserName key are
                // dropped whole.
                if(line.Contains(" enableDebugJs=\"true\""))
                {
                    list[i] = line.Replace(" enableDebugJs=\"true\"", "");
                }
                else if(line.Contains("<add assembly") || line.Contains("<add key=\"defaultUserName\" value="))
                {
                    list.RemoveAt(i);
                }
            }

            // Creates or overwrites the output file; giving the input name as output rewrites it
            // in place.
            System.IO.File.WriteAllLines(outputFilename, list.ToArray());
        }

        public static void Test()
        {
            ModifyWebConfig(@"E:\erp419\GalbeniaERP\Web.config", @"E:\erp419\GalbeniaERP\Web_Release.config");
        }
    }
}
