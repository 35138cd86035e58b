namespace UserConfig
{
    partial class frmAccountConfig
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
            this.label1 = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbServerIP = new System.Windows.Forms.ComboBox();
            this.btnSelectVersion = new System.Windows.Forms.Button();
            this.gpBoxStep1 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.gpBoxStep2 = new System.Windows.Forms.GroupBox();
            this.rbtnV3 = new System.Windows.Forms.RadioButton();
            this.rbtnV1 = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lstAccount = new System.Windows.Forms.ListView();
            this.colNo = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colDatabase = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.btnConfigServer = new System.Windows.Forms.Button();
            this.btnComplet = new System.Windows.Forms.Button();
            this.gpbOldAccount = new System.Windows.Forms.GroupBox();
            this.btnCancelAdd = new System.Windows.Forms.Button();
            this.btnAcccountAdd = new System.Windows.Forms.Button();
            this.lstOldAccount = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.gpBoxStep1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.gpBoxStep2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.gpbOldAccount.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 119);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "服务器名：";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(135, 149);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(100, 21);
            this.txtUserName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(64, 152);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "登录用户：";
            // 
            // txtPwd
            // 
            this.txtPwd.Location = new System.Drawing.Point(135, 182);
            this.txtPwd.Name = "txtPwd";
            this.txtPwd.PasswordChar = '*';
            this.txtPwd.Size = new System.Drawing.Size(100, 21);
            this.txtPwd.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(64, 185);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "登录口令：";
            // 
            // cmbServerIP
            // 
            this.cmbServerIP.FormattingEnabled = true;
            this.cmbServerIP.Location = new System.Drawing.Point(135, 116);
            this.cmbServerIP.Name = "cmbServerIP";
            this.cmbServerIP.Size = new System.Drawing.Size(154, 20);
            this.cmbServerIP.TabIndex = 0;
            this.cmbServerIP.Text = "127.0.0.1";
            // 
            // btnSelectVersion
            // 
            this.btnSelectVersion.Location = new System.Drawing.Point(252, 230);
            this.btnSelectVersion.Name = "btnSelectVersion";
            this.btnSelectVersion.Size = new System.Drawing.Size(75, 23);
            this.btnSelectVersion.TabIndex = 3;
            this.btnSelectVersion.Text = "下一步";
            this.btnSelectVersion.UseVisualStyleBackColor = true;
            this.btnSelectVersion.Click += new System.EventHandler(this.btnSelectVersion_Click);
            // 
            // gpBoxStep1
            // 
            this.gpBoxStep1.Controls.Add(this.label5);
            this.gpBoxStep1.Controls.Add(this.label4);
            this.gpBoxStep1.Controls.Add(this.pictureBox1);
            this.gpBoxStep1.Controls.Add(this.btnSelectVersion);
            this.gpBoxStep1.Controls.Add(this.cmbServerIP);
            this.gpBoxStep1.Controls.Add(this.txtPwd);
            this.gpBoxStep1.Controls.Add(this.label1);
            this.gpBoxStep1.Controls.Add(this.label3);
            this.gpBoxStep1.Controls.Add(this.label2);
            this.gpBoxStep1.Controls.Add(this.txtUserName);
            this.gpBoxStep1.Location = new System.Drawing.Point(2, 2);
            this.gpBoxStep1.Name = "gpBoxStep1";
            this.gpBoxStep1.Size = new System.Drawing.Size(356, 265);
            this.gpBoxStep1.TabIndex = 13;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.White;
            this.label5.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new System.Drawing.Point(63, 42);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(273, 14);
            this.label5.TabIndex = 17;
            this.label5.Text = "请先输入本地服务器的登录用户和登录口令";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label4.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.ForeColor = System.Drawing.Color.Red;
            this.label4.Location = new System.Drawing.Point(20, 14);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 14);
            this.label4.TabIndex = 16;
            this.label4.Text = "数据库管理";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(356, 90);
            this.pictureBox1.TabIndex = 14;
            this.pictureBox1.TabStop = false;
            // 
            // gpBoxStep2
            // 
            this.gpBoxStep2.Controls.Add(this.rbtnV3);
            this.gpBoxStep2.Controls.Add(this.rbtnV1);
            this.gpBoxStep2.Location = new System.Drawing.Point(0, 3);
            this.gpBoxStep2.Name = "gpBoxStep2";
            this.gpBoxStep2.Size = new System.Drawing.Size(356, 46);
            this.gpBoxStep2.TabIndex = 14;
            this.gpBoxStep2.TabStop = false;
            this.gpBoxStep2.Text = "选择软件版本";
            // 
            // rbtnV3
            // 
            this.rbtnV3.AutoSize = true;
            this.rbtnV3.Location = new System.Drawing.Point(135, 21);
            this.rbtnV3.Name = "rbtnV3";
            this.rbtnV3.Size = new System.Drawing.Size(119, 16);
            this.rbtnV3.TabIndex = 1;
            this.rbtnV3.TabStop = true;
            this.rbtnV3.Text = "管家婆分销ERP V3";
            this.rbtnV3.UseVisualStyleBackColor = true;
            this.rbtnV3.CheckedChanged += new System.EventHandler(this.rbtnV1_CheckedChanged);
            // 
            // rbtnV1
            // 
            this.rbtnV1.AutoSize = true;
            this.rbtnV1.Location = new System.Drawing.Point(34, 21);
            this.rbtnV1.Name = "rbtnV1";
            this.rbtnV1.Size = new System.Drawing.Size(95, 16);
            this.rbtnV1.TabIndex = 0;
            this.rbtnV1.TabStop = true;
            this.rbtnV1.Text = "管家婆辉煌版";
            this.rbtnV1.UseVisualStyleBackColor = true;
            this.rbtnV1.CheckedChanged += new System.EventHandler(this.rbtnV1_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.btnConfigServer);
            this.panel1.Controls.Add(this.btnComplet);
            this.panel1.Controls.Add(this.gpBoxStep2);
            this.panel1.Location = new System.Drawing.Point(2, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(356, 265);
            this.panel1.TabIndex = 21;
            this.panel1.Visible = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnDel);
            this.groupBox1.Controls.Add(this.btnAdd);
            this.groupBox1.Controls.Add(this.lstAccount);
            this.groupBox1.Location = new System.Drawing.Point(0, 52);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(356, 178);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "手机版账套列表";
            // 
            // btnDel
            // 
            this.btnDel.Location = new System.Drawing.Point(73, 149);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(56, 23);
            this.btnDel.TabIndex = 17;
            this.btnDel.Text = "删除";
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(7, 149);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(56, 23);
            this.btnAdd.TabIndex = 16;
            this.btnAdd.Text = "添加";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lstAccount
            // 
            this.lstAccount.CheckBoxes = true;
            this.lstAccount.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNo,
            this.colName,
            this.colDatabase,
            this.colVersion});
            this.lstAccount.Dock = System.Windows.Forms.DockStyle.Top;
            this.lstAccount.FullRowSelect = true;
            this.lstAccount.GridLines = true;
            this.lstAccount.Location = new System.Drawing.Point(3, 17);
            this.lstAccount.Name = "lstAccount";
            this.lstAccount.Size = new System.Drawing.Size(350, 126);
            this.lstAccount.TabIndex = 18;
            this.lstAccount.UseCompatibleStateImageBehavior = false;
            this.lstAccount.View = System.Windows.Forms.View.Details;
            this.lstAccount.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstAccount_ItemChecked);
            // 
            // colNo
            // 
            this.colNo.Text = "No.";
            this.colNo.Width = 40;
            // 
            // colName
            // 
            this.colName.Text = "账套名称";
            this.colName.Width = 100;
            // 
            // colDatabase
            // 
            this.colDatabase.Text = "数据库名";
            this.colDatabase.Width = 100;
            // 
            // colVersion
            // 
            this.colVersion.Text = "版本号";
            this.colVersion.Width = 80;
            // 
            // btnConfigServer
            // 
            this.btnConfigServer.Location = new System.Drawing.Point(187, 236);
            this.btnConfigServer.Name = "btnConfigServer";
            this.btnConfigServer.Size = new System.Drawing.Size(75, 23);
            this.btnConfigServer.TabIndex = 23;
            this.btnConfigServer.Text = "上一步";
            this.btnConfigServer.UseVisualStyleBackColor = true;
            this.btnConfigServer.Click += new System.EventHandler(this.btnConfigServer_Click);
            // 
            // btnComplet
            // 
            this.btnComplet.Location = new System.Drawing.Point(268, 236);
            this.btnComplet.Name = "btnComplet";
            this.btnComplet.Size = new System.Drawing.Size(75, 23);
            this.btnComplet.TabIndex = 22;
            this.btnComplet.Text = "保  存";
            this.btnComplet.UseVisualStyleBackColor = true;
            this.btnComplet.Click += new System.EventHandler(this.btnComplet_Click);
            // 
            // gpbOldAccount
            // 
            this.gpbOldAccount.Controls.Add(this.btnCancelAdd);
            this.gpbOldAccount.Controls.Add(this.btnAcccountAdd);
            this.gpbOldAccount.Controls.Add(this.lstOldAccount);
            this.gpbOldAccount.Location = new System.Drawing.Point(1, 134);
            this.gpbOldAccount.Name = "gpbOldAccount";
            this.gpbOldAccount.Size = new System.Drawing.Size(357, 133);
            this.gpbOldAccount.TabIndex = 19;
            this.gpbOldAccount.TabStop = false;
            this.gpbOldAccount.Text = "可添加账套列表";
            this.gpbOldAccount.Visible = false;
            // 
            // btnCancelAdd
            // 
            this.btnCancelAdd.Location = new System.Drawing.Point(288, 104);
            this.btnCancelAdd.Name = "btnCancelAdd";
            this.btnCancelAdd.Size = new System.Drawing.Size(56, 23);
            this.btnCancelAdd.TabIndex = 22;
            this.btnCancelAdd.Text = "隐藏";
            this.btnCancelAdd.UseVisualStyleBackColor = true;
            this.btnCancelAdd.Click += new System.EventHandler(this.btnCancelAdd_Click);
            // 
            // btnAcccountAdd
            // 
            this.btnAcccountAdd.Location = new System.Drawing.Point(226, 104);
            this.btnAcccountAdd.Name = "btnAcccountAdd";
            this.btnAcccountAdd.Size = new System.Drawing.Size(56, 23);
            this.btnAcccountAdd.TabIndex = 21;
            this.btnAcccountAdd.Text = "添加";
            this.btnAcccountAdd.UseVisualStyleBackColor = true;
            this.btnAcccountAdd.Click += new System.EventHandler(this.btnAcccountAdd_Click);
            // 
            // lstOldAccount
            // 
            this.lstOldAccount.CheckBoxes = true;
            this.lstOldAccount.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lstOldAccount.Dock = System.Windows.Forms.DockStyle.Top;
            this.lstOldAccount.FullRowSelect = true;
            this.lstOldAccount.GridLines = true;
            this.lstOldAccount.Location = new System.Drawing.Point(3, 17);
            this.lstOldAccount.Name = "lstOldAccount";
            this.lstOldAccount.Size = new System.Drawing.Size(351, 81);
            this.lstOldAccount.TabIndex = 19;
            this.lstOldAccount.UseCompatibleStateImageBehavior = false;
            this.lstOldAccount.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "No.";
            this.columnHeader1.Width = 40;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "账套名称";
            this.columnHeader2.Width = 100;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "数据库名";
            this.columnHeader3.Width = 100;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "版本号";
            this.columnHeader4.Width = 80;
            // 
            // frmAccountConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 275);
            this.Controls.Add(this.gpBoxStep1);
            this.Controls.Add(this.gpbOldAccount);
            this.Controls.Add(this.panel1);
            this.Name = "frmAccountConfig";
            this.Text = "手机版账套管理";
            this.Load += new System.EventHandler(this.frma_Load);
            this.gpBoxStep1.ResumeLayout(false);
            this.gpBoxStep1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.gpBoxStep2.ResumeLayout(false);
            this.gpBoxStep2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.gpbOldAccount.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbServerIP;
        private System.Windows.Forms.Button btnSelectVersion;
        private System.Windows.Forms.Panel gpBoxStep1;
        private System.Windows.Forms.GroupBox gpBoxStep2;
        private System.Windows.Forms.RadioButton rbtnV3;
        private System.Windows.Forms.RadioButton rbtnV1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnConfigServer;
        private System.Windows.Forms.Button btnComplet;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListView lstAccount;
        private System.Windows.Forms.ColumnHeader colNo;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colDatabase;
        private System.Windows.Forms.ColumnHeader colVersion;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.GroupBox gpbOldAccount;
        private System.Windows.Forms.ListView lstOldAccount;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button btnCancelAdd;
        private System.Windows.Forms.Button btnAcccountAdd;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
    }
}
