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
            // The host stays hidden; it shows the user configuration window and ends the message loop on exit.
            frmHost.Start();
            Application.Run();
        }
    }
}
