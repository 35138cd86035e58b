using System.Windows.Forms;
using UserConfig.UserService;

namespace UserConfig
{
    /// <summary>
    /// 窗口公用方法：消息框、输入检查及用户服务
    /// </summary>
    public static class FormHelper
    {
        /// <summary>
        /// 用户服务（手机版账号的查询、绑定与解绑）
        /// </summary>
        public static Service service = new Service();

        /// <summary>
        /// 显示消息框（文本、图标）；测试时换成自己的方法以读取消息
        /// </summary>
        public static ShowMessageHandler ShowMessage = delegate(string text, MessageBoxIcon icon)
        {
            // The default shows a modal box titled "提示" with only an OK button.
            MessageBox.Show(text, "提示", MessageBoxButtons.OK, icon);
        };

        public delegate void ShowMessageHandler(string text, MessageBoxIcon icon);

        /// <summary>
        /// 显示错误信息
        /// </summary>
        public static void ShowErrorMsg(string msg)
        {
            ShowMessage(msg, MessageBoxIcon.Error);
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        public static void ShowInfomationMsg(string msg)
        {
            ShowMessage(msg, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 检查输入框不为空；为空时提示并置焦点，返回 false
        /// </summary>
        public static bool CheckEmptyField(TextBox textBox, string fieldName)
        {
            // Whitespace-only input counts as empty. The text in the box is not trimmed.
            if (string.IsNullOrEmpty(textBox.Text.Trim()))
            {
                ShowErrorMsg(string.Format("请录入{0}！", fieldName));
                // Focus is set after the message box closes, so the user lands on the field in
                // error.
                textBox.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查输入长度不少于 minLength 个字符；不足时提示并置焦点，返回 false
        /// </summary>
        public static bool CheckFieldLength(TextBox textBox, string fieldName, int minLength)
        {
            if (textBox.Text.Trim().Length < minLength)
            {
                ShowErrorMsg(string.Format("{0}不能少于{1}位！", fieldName, minLength));
                textBox.Focus();
                return false;
            }
            return true;
        }
    }
}
