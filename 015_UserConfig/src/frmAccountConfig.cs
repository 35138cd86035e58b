/*
 * A two-step form that registers databases as mobile-edition accounts. Step one checks the server
 * name and user, tests the login, stores the connection settings in ConfigurationHelper, runs
 * db\master.sql through xp_cmdshell and osql, and then switches to panel1. In step two the
 * selected version radio button drives rbtnV1_CheckedChanged, which fills lstAccount from
 * MB_GraspcwZt and fills lstOldAccount with the databases not yet registered. The add, delete and
 * show-list actions change MB_GraspcwZt and then call that handler again to rebuild both lists.
 * Saving runs a per-version script against each registered database, writes the encoded settings
 * to the XML config file and closes the form.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using DBUtility;
using System.Xml;

namespace UserConfig
{
    /// <summary>
    /// 账套信息管理
    /// </summary>
    public partial class frmAccountConfig : FormBase
    {
        /// <summary>
        /// 辉煌版账套临时表
        /// </summary>
        private AccountTable AddHHuangeTable = null;
        /// <summary>
        /// V3账套临时表
        /// </summary>
        private AccountTable AddV3Table = null;

        /// <summary>
        /// 是否是注册服务器配置账套信息
        /// </summary>
        private bool isRegister = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public frmAccountConfig()
        {
            // isRegister stays false here, so saving never reopens the registration form.
            this.InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="register">是否是注册服务器配置账套信息</param>
        public frmAccountConfig(bool register)
        {
            this.InitializeComponent();

            // When true, btnComplet_Click calls frmHost.RegisterForm.CustomShow after a successful
            // save.
            this.isRegister = register;
        }

       
        /// <summary>
        /// 加载软件信息
        /// </summary>
        public override void LoadData()
        {
            // Only the server and user are prefilled, so the password must be typed again before
            // the connection test can pass.
            cmbServerIP.Text = ConfigurationHelper.DbServer;
            txtUserName.Text = ConfigurationHelper.DbUserName;
        }
        
        /// <summary>
        /// 窗体加载使，初始化辉煌版账套和V3账套列表信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frma_Load(object sender, EventArgs e)
        {
            // Both tables are created on Load, before any button can be clicked, so
            // btnAcccountAdd_Click always finds them non-null.
            this.AddHHuangeTable = new AccountTable();
            this.AddV3Table = new AccountTable();
        }

        #region 动作
        /// <summary>
        /// 连接服务器，刷新账套信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectVersion_Click(object sender,EventArgs e)
        {
            try
            {
                // The finally block resets the cursor, so each early return below also restores
                // it.
                this.Cursor = Cursors.WaitCursor;

                // Trim is used only for this emptiness check; the untrimmed server text is what
                // gets tested and stored. The password is never checked, so an empty password is
                // passed through.
                if (string.IsNullOrEmpty(this.cmbServerIP.Text.Trim()))
                {
                    FormHelper.ShowErrorMsg("服务器名不能为空，请录入服务器名！");
                    return;
                }

                if (string.IsNullOrEmpty(this.txtUserName.Text.Trim()))
                {
                    FormHelper.ShowErrorMsg("登陆用户不能为空，请录入登陆用户！");
                    return;
                }

                // The test runs before anything is stored, so failed credentials leave
                // ConfigurationHelper unchanged.
                if (!DbHelperSQL.TestSqlConnection(this.cmbServerIP.Text, this.txtUserName.Text.Trim(), txtPwd.Text))
                {
                    FormHelper.ShowErrorMsg("连接数据库失败，请检查登录用户名及登录口令后重试！");
                    return;
                }

                ConfigurationHelper.DbUserName = this.txtUserName.Text.Trim();
                ConfigurationHelper.DbServer = this.cmbServerIP.Text;
                ConfigurationHelper.DbPwd = this.txtPwd.Text;
                // Initial Catalog is left empty, so this string names no database.
                ConfigurationHelper.ConnectionString = string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=", this.txtUserName.Text.Trim(), this.txtPwd.Text, this.cmbServerIP.Text);



                string master_location = ConfigurationHelper.ApplicationStartPath + "db\\master.sql";
                // CmdArg wraps each osql argument in double quotes after dropping any double
                // quotes, and SqlText then doubles single quotes so the whole command fits inside
                // the single-quoted xp_cmdshell literal. Example: password ab'c"d becomes "ab'cd",
                // then "ab''cd".
                string sql = "EXEC   master..xp_cmdshell  '" + SqlText("osql -S " + CmdArg(this.cmbServerIP.Text) + " -U " + CmdArg(this.txtUserName.Text) + "  -P " + CmdArg(this.txtPwd.Text) + " -d master -i \"" + master_location + "\"") + "'";
                // Any exception here reaches the catch block, which shows a generic error, and the
                // form stays on step one.
                DBUtility.DbHelperSQL.MasterDbHelper().ExecuteSql(sql);

                // The panels are swapped only after the script has run without throwing.
                this.gpBoxStep1.Visible = false;
                this.panel1.Visible = true;
                // "HHuang" selects rbtnV1 and any other value selects rbtnV3.
                if (ConfigurationHelper.DefaulSoftType == "HHuang")
                {
                    this.rbtnV1.Checked = true;
                }
                else
                {
                    this.rbtnV3.Checked = true;
                }

                // Setting Checked raises CheckedChanged only when the value changes, so this
                // explicit call ensures the lists load even if the button was already checked.
                RadioButton ret = this.rbtnV1.Checked ? this.rbtnV1 : this.rbtnV3;
                this.rbtnV1_CheckedChanged(ret, null);

            }
            catch (Exception)
            {
                FormHelper.ShowErrorMsg("配置数据库连接失败！");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// 返回数据库配置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfigServer_Click(object sender, EventArgs e)
        {
            // Going back only swaps panel visibility; the settings already stored in
            // ConfigurationHelper are kept.
            this.gpBoxStep1.Visible = true;
            this.panel1.Visible = false;
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCofnigZt_Click(object sender, EventArgs e)
        {
            // Closes the form without saving anything.
            this.Close();
        }

        /// <summary>
        /// 删除账套
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDel_Click(object sender, EventArgs e)
        {
            // lstAccount_ItemChecked keeps at most one item checked, so CheckedItems[0] below is
            // the only selection.
            if (lstAccount.CheckedItems.Count < 1)
            {
                FormHelper.ShowInfomationMsg("请选择一项手机版账套信息！");
            }
            else if (new frmDelConfirm().ShowDialog() == DialogResult.OK)
            {
                // The row is matched by the item's first column, which holds the order value
                // loaded from MB_GraspcwZt.
                string sql = string.Format("DELETE FROM MB_GraspcwZt WHERE [order]='{0}'", SqlText(lstAccount.CheckedItems[0].Text));

                int a = DbHelperSQL.MasterDbHelper().ExecuteSql(sql);
                // The lists are rebuilt only when a row was actually deleted.
                if(a>0)
                {
                    RadioButton ret = this.rbtnV1.Checked ? this.rbtnV1 : this.rbtnV3;
                    this.rbtnV1_CheckedChanged(ret, null);
                }
            }
        }

        /// <summary>
        /// 打开添加账套信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // gpbOldAccount overlaps panel1, so it is brought to the front, and the form grows to
            // 365 to fit it; btnCancelAdd_Click shrinks it back to 300.
            this.gpbOldAccount.BringToFront();
            this.gpbOldAccount.Visible = true;
            this.gpbOldAccount.Top = 202;
            this.gpbOldAccount.Left = 2;
            this.Height = 365;

            RadioButton ret = this.rbtnV1.Checked ? this.rbtnV1 : this.rbtnV3;
            this.rbtnV1_CheckedChanged(ret, null);

        }

        /// <summary>
        /// 设置账套信息单选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstAccount_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Unchecking the other items raises this event again, but those calls return here, so
            // the loop does not recurse further.
            if (!e.Item.Checked) return;

            foreach (ListViewItem lv in this.lstAccount.Items)
            {
                if (lv != e.Item)
                    lv.Checked = false;
            }
        }

        /// <summary>
        /// 版本变更重新加载账套信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnV1_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Both radio buttons share this handler, so a switch raises it twice; the call for
                // the button being unchecked returns at once.
                RadioButton rbtn = sender as RadioButton;
                if (!rbtn.Checked) return;

                this.Cursor = Cursors.WaitCursor;

                this.lstAccount.Items.Clear();
                this.lstOldAccount.Items.Clear();

                DataTable dt = null;
                DataTable ztDt = null;
                // The branch follows rbtnV1's state, not the sender's, so both explicit calls and
                // event calls load the selected version.
                if (rbtnV1.Checked)
                {
                    dt = AccountHelper.GetHHDBList();
                    // A null list returns with both lists already cleared; the finally block still
                    // restores the cursor.
                    if (null == dt) return;

                    // The zttype prefix keeps the two versions apart; zttype receives the version
                    // column inserted by btnAcccountAdd_Click.
                    ztDt = DbHelperSQL.MasterDbHelper().QueryTable("select * from MB_GraspcwZt where zttype like 'hh%'");
                }
                else
                {
                    dt = AccountHelper.GetV3DBList();
                    if (null == dt) return;

                    ztDt = DbHelperSQL.MasterDbHelper().QueryTable("select * from MB_GraspcwZt where zttype like 'v3%'");
                }

                if (null != ztDt)
                {
                    foreach (DataRow dr in ztDt.Rows)
                    {
                        // A row that throws, for example on a missing column, is skipped without a
                        // message.
                        try
                        {
                            // The column order (order, FullName, dbname, ztType) matches the list
                            // headers; btnComplet_Click reads SubItems[2] as the database and
                            // SubItems[3] as the version.
                            ListViewItem lv = new ListViewItem(dr["order"].ToString());
                            lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, dr["FullName"].ToString()));
                            lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, dr["dbname"].ToString()));
                            lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, dr["ztType"].ToString()));

                            this.lstAccount.Items.Add(lv);
                        }
                        catch
                        { }
                    }
                }

                if (null != dt)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        try
                        {
                            // Fields of a deleted DataRow cannot be read, so such rows are
                            // skipped.
                            if (dr.RowState == DataRowState.Deleted)
                            {
                                continue;
                            }

                            DataRow[] drs = null;
                            if (null != ztDt && ztDt.Rows.Count > 0)
                                drs = ztDt.Select("fullname='" + SqlText(dr["FullName"].ToString()) + "'");
                            if (null == drs || drs.Length == 0)
                            {
                                ListViewItem lv = new ListViewItem(dr["order"].ToString());
                                lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, dr["FullName"].ToString()));
                                lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, dr["dbname"].ToString()));
                                // The vertion value becomes zttype when the item is inserted.
                                lv.SubItems.Add(new ListViewItem.ListViewSubItem(lv, dr["vertion"].ToString()));

                                this.lstOldAccount.Items.Add(lv);
                            }
                        }
                        catch
                        { }
                    }
                }
            }
            catch
            {
                FormHelper.ShowErrorMsg("获取账套数据错误！");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
              
        /// <summary>
        /// 撤销添加账套
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelAdd_Click(object sender, EventArgs e)
        {
            this.gpbOldAccount.Visible = false;
            // Restores the height the form had before btnAdd_Click enlarged it.
            this.Height = 300; 
        }

        /// <summary>
        /// 添加账套信息  到临时表 添加到  MB_GraspcwZt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAcccountAdd_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // Each checked item is inserted by its own statement; an exception stops the loop,
                // and rows already inserted stay.
                foreach (ListViewItem lv in this.lstOldAccount.Items)
                {
                    if (lv.Checked)
                    {
                        string dbName = lv.SubItems[2].Text;
                        string fullName = lv.SubItems[1].Text;
                        string veriosn = lv.SubItems[3].Text;

                        string sql = string.Format("INSERT INTO MB_GraspcwZt(dbname,fullname,zttype) VALUES('{0}','{1}','{2}')", SqlText(dbName), SqlText(fullName), SqlText(veriosn));

                        int i = DbHelperSQL.MasterDbHelper().ExecuteSql(sql);
                        if (i > 0)
                        {
                            if (this.rbtnV3.Checked)
                            {

                                // DataTable column names are matched case-insensitively when
                                // unambiguous, so "dbName" resolves to the DBName column.
                                DataRow dr = this.AddV3Table.NewRow();
                                dr["dbName"] = dbName;
                                dr["SoftType"] = veriosn;
                                this.AddV3Table.Rows.Add(dr);
                            }
                            else
                            {
                                DataRow dr = this.AddHHuangeTable.NewRow();
                                dr["dbName"] = dbName;
                                dr["SoftType"] = veriosn;
                                this.AddHHuangeTable.Rows.Add(dr);
                            }
                            RadioButton ret = this.rbtnV1.Checked ? this.rbtnV1 : this.rbtnV3;
                            // The rebuild after each successful insert moves the new account from
                            // lstOldAccount into lstAccount.
                            this.rbtnV1_CheckedChanged(ret, null);
                        }
                    }
                }
            }
            catch
            {
                FormHelper.ShowErrorMsg("添加账套信息错误!");
            }
            finally
            {
                this.Cursor = Cursors.Default; 
            }
        }

        /// <summary>
        /// 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnComplet_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                // type selects the script subfolder and the version column names the file.
                // Example: V3 with version A1 gives db\v3\A1.sql under the start path.
                string type = "v3";
                AccountTable addTable = null;
                if (this.rbtnV3.Checked) addTable = this.AddV3Table;
                else 
                { 
                    addTable = this.AddHHuangeTable;
                    type = "hh";
                }

                // A script is built for every account in lstAccount of the selected version, not
                // just the ones added in this session.
                ArrayList sqlList = new ArrayList();
                foreach (ListViewItem ret in this.lstAccount.Items)
                {
                    string dbName = ret.SubItems[2].Text;
                    string soft = ret.SubItems[3].Text;
                    string sqlFilePath = string.Format(ConfigurationHelper.ApplicationStartPath + "db\\{0}\\{1}.sql", type, soft);

                    string sql = GetProductProcedure(dbName, sqlFilePath);
                    sqlList.Add(sql);
                }

                // All scripts are passed together to ExecuteSqlTran; this is skipped when the list
                // is empty.
                if(sqlList.Count>0)DbHelperSQL.MasterDbHelper().ExecuteSqlTran(sqlList);

                // Each config node is updated only if it already exists; a missing node is not
                // created.
                XmlDocument doc = ConfigurationHelper.Document;

                XmlNode n = doc.SelectSingleNode("root/constr");
                if (n != null) n.InnerText = DBUtility.Encrypt.Encode(string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=", this.txtUserName.Text.Trim(), this.txtPwd.Text, this.cmbServerIP.Text));

                XmlNode soft_n = doc.SelectSingleNode("root/softtype");
                // The stored value uses the same "HHuang" literal that btnSelectVersion_Click
                // compares against.
                if (soft_n != null) soft_n.InnerText = DBUtility.Encrypt.Encode(this.rbtnV1.Checked ? "HHuang" : "V3");

                XmlNode server_n = doc.SelectSingleNode("root/servername");
                if (server_n != null) server_n.InnerText = DBUtility.Encrypt.Encode(this.cmbServerIP.Text);

                XmlNode user_n = doc.SelectSingleNode("root/username");
                if (user_n != null) user_n.InnerText = DBUtility.Encrypt.Encode(this.txtUserName.Text.Trim());

                XmlNode pwd_n = doc.SelectSingleNode("root/pwd");
                if (pwd_n != null) pwd_n.InnerText = DBUtility.Encrypt.Encode(this.txtPwd.Text);

                // An exception before this point leaves the file unsaved and the form open.
                doc.Save(ConfigurationHelper.XmlInfoFilePath);
                                
                FormHelper.ShowInfomationMsg("配置完成！");

                if (isRegister)
                {
                    UserConfig.frmHost.RegisterForm.CustomShow();
                }

                this.Close();

            }
            catch
            {
                FormHelper.ShowErrorMsg("保存账套数据失败！");
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// 设置存储执行语句
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="SqlFilePath"></param>
        /// <returns></returns>
        private string GetProductProcedure(string dbName, string SqlFilePath)
        {
            // The quoting matches the master script in btnSelectVersion_Click, but -d selects the
            // account's own database.
            return "EXEC   master..xp_cmdshell  '" + SqlText("osql -S " + CmdArg(this.cmbServerIP.Text) + " -U " + CmdArg(this.txtUserName.Text) + "  -P " + CmdArg(this.txtPwd.Text) + " -d " + CmdArg(dbName) + " -i \"" + SqlFilePath + "\"") + "'";
        }

        /// <summary>
        /// 转义 SQL 字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Null becomes an empty string; a'b becomes a''b.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 将命令行参数置于双引号中
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string CmdArg(string value)
        {
            // Double quotes are removed rather than escaped: a"b becomes "ab".
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
        #endregion

        #region 私有类型

        /// <summary>
        /// A table with two untyped columns, DBName and SoftType, that holds each account added in
        /// this session.
        /// </summary>
        private class AccountTable : DataTable
        {
            public AccountTable()
            {
                this.Columns.Add("DBName");
                this.Columns.Add("SoftType");
            }
        }
        #endregion

      
    }
}
