using System.Windows.Forms;

namespace UserConfig
{
    /// <summary>
    /// 删除确认：确定返回 DialogResult.OK，取消或关闭返回 DialogResult.Cancel
    /// </summary>
    /// <remarks>
    /// 不继承 FormBase：FormBase 会取消所有关闭，而模式对话框须关闭 ShowDialog 才能返回
    /// </remarks>
    public partial class frmDelConfirm : Form
    {
        public frmDelConfirm()
        {
            InitializeComponent();
        }
    }
}
