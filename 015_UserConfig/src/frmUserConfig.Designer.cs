namespace UserConfig
{
    partial class frmUserConfig
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUserConfig));
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnSaveUserInfo = new System.Windows.Forms.Button();
            this.btnUpdateUserInfo = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnUnLock = new System.Windows.Forms.Button();
            this.toolMenuZtConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.toolMenuRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.toolMenuCharge = new System.Windows.Forms.ToolStripMenuItem();
            this.toolMenuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnRegister = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(17, 28);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(77, 12);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "手机版账号：";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(17, 56);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(77, 12);
            this.lblPassword.TabIndex = 1;
            this.lblPassword.Text = "密      码：";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(100, 25);
            this.txtUserName.MaxLength = 20;
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(100, 21);
            this.txtUserName.TabIndex = 2;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(100, 53);
            this.txtPassword.MaxLength = 20;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(100, 21);
            this.txtPassword.TabIndex = 3;
            // 
            // btnSaveUserInfo
            // 
            this.btnSaveUserInfo.Location = new System.Drawing.Point(310, 131);
            this.btnSaveUserInfo.Name = "btnSaveUserInfo";
            this.btnSaveUserInfo.Size = new System.Drawing.Size(79, 23);
            this.btnSaveUserInfo.TabIndex = 4;
            this.btnSaveUserInfo.Text = "保存(&S)";
            this.btnSaveUserInfo.UseVisualStyleBackColor = true;
            this.btnSaveUserInfo.Click += new System.EventHandler(this.btnSaveUserInfo_Click);
            // 
            // btnUpdateUserInfo
            // 
            this.btnUpdateUserInfo.Enabled = false;
            this.btnUpdateUserInfo.Location = new System.Drawing.Point(144, 131);
            this.btnUpdateUserInfo.Name = "btnUpdateUserInfo";
            this.btnUpdateUserInfo.Size = new System.Drawing.Size(79, 23);
            this.btnUpdateUserInfo.TabIndex = 5;
            this.btnUpdateUserInfo.Text = "更新资料(&U)";
            this.btnUpdateUserInfo.UseVisualStyleBackColor = true;
            this.btnUpdateUserInfo.Click += new System.EventHandler(this.btnUpdateUserInfo_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(17, 89);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(77, 12);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.Text = "状      态：";
            // 
            // btnUnLock
            // 
            this.btnUnLock.Enabled = false;
            this.btnUnLock.Location = new System.Drawing.Point(227, 131);
            this.btnUnLock.Name = "btnUnLock";
            this.btnUnLock.Size = new System.Drawing.Size(79, 23);
            this.btnUnLock.TabIndex = 8;
            this.btnUnLock.Text = "解绑(&L)";
            this.btnUnLock.UseVisualStyleBackColor = true;
            this.btnUnLock.Click += new System.EventHandler(this.btnUnLock_Click);
            // 
            // toolMenuZtConfig
            // 
            this.toolMenuZtConfig.Name = "toolMenuZtConfig";
            this.toolMenuZtConfig.Size = new System.Drawing.Size(32, 19);
            // 
            // toolMenuRegister
            // 
            this.toolMenuRegister.Name = "toolMenuRegister";
            this.toolMenuRegister.Size = new System.Drawing.Size(32, 19);
            // 
            // toolMenuCharge
            // 
            this.toolMenuCharge.Name = "toolMenuCharge";
            this.toolMenuCharge.Size = new System.Drawing.Size(32, 19);
            // 
            // toolMenuOpen
            // 
            this.toolMenuOpen.Name = "toolMenuOpen";
            this.toolMenuOpen.Size = new System.Drawing.Size(32, 19);
            // 
            // toolMenuExit
            // 
            this.toolMenuExit.Name = "toolMenuExit";
            this.toolMenuExit.Size = new System.Drawing.Size(32, 19);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.ForeColor = System.Drawing.Color.Red;
            this.lblInfo.Location = new System.Drawing.Point(102, 89);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(0, 12);
            this.lblInfo.TabIndex = 9;
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(19, 131);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(79, 23);
            this.btnRegister.TabIndex = 10;
            this.btnRegister.Text = "注册(&R)";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // frmUserConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(401, 176);
            this.Controls.Add(this.btnRegister);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnUnLock);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnUpdateUserInfo);
            this.Controls.Add(this.btnSaveUserInfo);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUserName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmUserConfig";
            this.Text = "手机版用户配置";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnSaveUserInfo;
        private System.Windows.Forms.Button btnUpdateUserInfo;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnUnLock;
        private System.Windows.Forms.ToolStripMenuItem toolMenuOpen;
        private System.Windows.Forms.ToolStripMenuItem toolMenuExit;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ToolStripMenuItem toolMenuRegister;
        private System.Windows.Forms.ToolStripMenuItem toolMenuCharge;
        private System.Windows.Forms.ToolStripMenuItem toolMenuZtConfig;
        private System.Windows.Forms.Button btnRegister;
    }
}
