using System.Collections.Generic;
using System.Windows.Forms;

namespace UserConfig
{
    /// <summary>
    /// 宿主窗口：不显示，持有各工具窗口（每种一个实例），程序启动时显示用户配置窗口，关闭该窗口时退出程序
    /// </summary>
    public class frmHost : Form
    {
        private static frmHost host = null;
        private static frmUserConfig userConfigForm = null;
        private static frmAccountConfig registerAccountConfigForm = null;

        /// <summary>
        /// 显示过的工具窗口，退出时逐个移除关闭事件
        /// </summary>
        private static List<FormBase> forms = new List<FormBase>();

        /// <summary>
        /// 手机版用户配置窗口（启动时显示）
        /// </summary>
        public static FormBase UserConfigForm
        {
            get
            {
                // The form is created on first access, and every later call returns that same
                // window.
                if (userConfigForm == null) userConfigForm = new frmUserConfig();
                return userConfigForm;
            }
        }

        /// <summary>
        /// 注册窗口
        /// </summary>
        /// <remarks>
        /// 即用户配置窗口：在账号服务上查询手机版账号并绑定本机机器码，授权信息写入 Message.xml。为注册打开账套配置窗口时，
        /// 在其后显示，因为网站先要有数据库设置
        /// </remarks>
        public static FormBase RegisterForm
        {
            // This is the same instance as UserConfigForm, so both share one window and one
            // FormClosing handler.
            get { return UserConfigForm; }
        }

        /// <summary>
        /// 为注册配置账套信息的窗口（保存后打开注册窗口）
        /// </summary>
        public static FormBase RegisterAccountConfigForm
        {
            get
            {
                if (registerAccountConfigForm == null) registerAccountConfigForm = new frmAccountConfig(true);
                return registerAccountConfigForm;
            }
        }

        /// <summary>
        /// 程序启动：创建宿主并显示用户配置窗口
        /// </summary>
        public static void Start()
        {
            host = new frmHost();
            // 创建句柄，退出才能经消息循环在关闭窗口自己的事件之后执行
            host.CreateHandle();
            UserConfigForm.FormClosing += UserConfigForm_FormClosing;
            UserConfigForm.CustomShow();
        }

        /// <summary>
        /// 窗口显示前调用：记录宿主持有的窗口
        /// </summary>
        public static void FormSingleShow(FormBase form)
        {
            // Each form is added at most once, so Exit removes the close event once per form
            // however often it is shown.
            if (!forms.Contains(form)) forms.Add(form);
        }

        /// <summary>
        /// 退出程序：先移除各窗口的关闭事件，窗口才能真正关闭
        /// </summary>
        public static void Exit()
        {
            foreach (FormBase form in forms)
            {
                form.FormRemoveCloseEvent();
            }
            Application.Exit();
        }

        private static void UserConfigForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // FormBase 已取消本次关闭并隐藏窗口，本事件结束后再退出
            if (e.CloseReason == CloseReason.UserClosing)
                host.BeginInvoke(new MethodInvoker(Exit));
        }
    }
}
