using System;
using System.Windows.Forms;

namespace UserConfig
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // 宿主窗口不显示，由它显示用户配置窗口，退出时结束消息循环
            frmHost.Start();
            // With no main form, closing windows does not end this loop; only Application.Exit in
            // frmHost.Exit does.
            Application.Run();
        }
    }
}
