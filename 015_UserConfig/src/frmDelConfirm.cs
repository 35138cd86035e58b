using System.Windows.Forms;

namespace UserConfig
{
    /// <summary>
    /// 删除确认：确定返回 DialogResult.OK，取消或关闭返回 DialogResult.Cancel
    /// </summary>
    /// <remarks>
    /// Not a FormBase: FormBase cancels every close, and a modal dialog has to close for ShowDialog to return.
    /// </remarks>
    public partial class frmDelConfirm : Form
    {
        public frmDelConfirm()
        {
            InitializeComponent();
        }
    }
}
