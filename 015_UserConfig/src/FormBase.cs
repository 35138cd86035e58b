/*
 * Turns closing into hiding, so the same form instance can be shown again. CustomShow runs the
 * overridable LoadData first, passes the form to frmHost.FormSingleShow, then activates it if
 * IsShown is already true or shows it otherwise; the FormClosing handler clears IsShown and
 * cancels the close.
 */
using System.Windows.Forms;

namespace UserConfig
{
    public partial class FormBase : Form
    {
        public FormBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 是否窗口当前为显示状态
        /// </summary>
        public bool IsShown
        {
            set { this._IsShown = value; }
            get { return this._IsShown; }
        }
        bool _IsShown = false;

        private void FormBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.IsShown = false;
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// 移除关闭事件
        /// </summary>
        public void FormRemoveCloseEvent()
        {
            // A new delegate still detaches the handler, because delegates compare equal by target
            // and method; after this a close is no longer cancelled.
            this.FormClosing -= new FormClosingEventHandler(FormBase_FormClosing);
        }

        /// <summary>
        /// 显示this窗口
        /// </summary>
        public void CustomShow()
        {
            //重载LoadData方法可实现窗口显示前接下来要进行的加载工作
            this.LoadData();

            frmHost.FormSingleShow(this);

            //Show窗口
            if (this.IsShown)
            {
                this.Activate();
            }
            else
            {
                this.Show();
            }

            this.IsShown = true;
        }

        /// <summary>
        /// 重载此方法传入进行加载的数据
        /// </summary>
        public virtual void LoadData()
        {
        }
    }
}
