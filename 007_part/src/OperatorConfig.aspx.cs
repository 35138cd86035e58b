/*
 * Runs a mobile-forms page where an administrator chooses which employees may log in to the mobile
 * site and what each of them may see. On the first request, Page_Load checks for a session user
 * and runs the admin check. On every request it rebuilds the operator list and the per-menu link
 * commands. Choosing an employee, either from EtypeList or from the EtypeControl1 picker, leads
 * into AddEmployee. Choosing an operator stores its row in HiddenVariables, and the details, menu,
 * column, delete and range handlers read that back as the current operator. Each handler switches
 * screens by setting ActiveForm.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Data.SqlClient;
using ProductCommon;
using BLL;
using MobileClassLibrary;
using Model;
using System.Data.OleDb;
using DBUtility;
using AppCodeCommon;
using System.Web.Profile;
using ASP;


public partial class MobileWeb_Config_OperatorConfig : MobilePage
{
    private DataTable dt;

    /// <summary>
    /// Typed view of the request's profile; the cast throws InvalidCastException if the configured
    /// profile is not a DefaultProfile.
    /// </summary>
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)this.Context.Profile; }
    }

    protected global_asax ApplicationInstance
    {
        get
        {
            return (global_asax)this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Common.PageClearCache();
        if (IsPostBack == false)
        {
            // An empty session or one without CurUser counts as not logged in, and the return
            // skips the rest of the first-load setup.
            if (Session.Count == 0 || Session["CurUser"] == null)
            {
                Common.ShowAndRedirect("你尚未登录后会话已过期，请重新登录！", "../Default.aspx");
                return;
            }

            //权限控制
            if (IsPostBack == false)
            {
                if (App.CheckAdmin(App.LoginUser.TypeId, App.LoginAccountTtype))
                {
                    // An admin account on a mobile browser is sent back to the main page, because
                    // operator rights are meant to be edited from a desktop browser.
                    if (Request.Browser.IsMobileDevice && App.LoginAccountTtype == AccountTtype.admin)
                    {
                        Common.ShowAndRedirect("操权限只能在桌面浏览器操作", "../Main.aspx");
                    }
                    // Seeds the hidden fields that later handlers read as the selected operator;
                    // ConfigType starts as SaleOrderBill.
                    this.HiddenVariables.Add("Lim", "");
                    this.HiddenVariables.Add("Arrange", "");
                    this.HiddenVariables.Add("TempleArrange", "");
                    this.HiddenVariables.Add("ConfigType", "SaleOrderBill");
                }
                else
                {
                    // Users who fail the admin check see only the password form.
                    ActiveForm = FormPwd;
                }
            }
            CommandRange.Visible = false;
            EtypeList.Visible = false;
            EtypeControl1.Visible = false;
            // Admin accounts search employees through EtypeControl1 and CommandRange; other
            // account types pick from EtypeList.
            if (App.LoginAccountTtype == AccountTtype.admin)
            {
                EtypeControl1.Visible = true;
                CommandRange.Visible = true;
            }
            else
            {
                EtypeList.Visible = true;
            }
        }
        // Attached on every request, postbacks included, so that the picker's selection event
        // reaches EtypeControl1_SelectedEtype_Click.
        this.EtypeControl1.SelectedEtype_Click += new WebControls_WebUserControl.SelectedEtypeHandle(EtypeControl1_SelectedEtype_Click);
        DataBindForUser();
        // Recreates the dynamic link commands each request; ASP.NET raises Click only for controls
        // that exist again on the postback, so cmd_Click depends on this.
        BindFields();
    }
    protected void FormOperator_Activate(object sender, EventArgs e)
    {
        DataBindForUser();
    }
    /// <summary>
    /// Copies the chosen row into HiddenVariables, with Arrange written to both Arrange and
    /// TempleArrange, then opens FormDetails. Rows that pass the admin check are refused, and any
    /// exception leaves the form unchanged and is shown as a message box.
    /// </summary>
    protected void OperatorList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        try
        {
            if (App.CheckAdmin(e.ListItem["ETypeId"].ToString(), App.LoginAccountTtype))
            {
                PageChecker.ThrowException("管理员权限不能修改！");
            }
            this.HiddenVariables["Arrange"] = e.ListItem["Arrange"].ToString();
            this.HiddenVariables["TempleArrange"] = e.ListItem["Arrange"].ToString();
            this.HiddenVariables["FullName"] = e.ListItem["FullName"].ToString();
            this.HiddenVariables["ETypeId"] = e.ListItem["ETypeId"].ToString();
            this.HiddenVariables["Lim"] = e.ListItem["Lim"].ToString();
            this.LabelName.Text = e.ListItem["FullName"].ToString();
            ActiveForm = FormDetails;
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }
    /// <summary>
    /// Fills the employee chooser for the current account type, then runs the trial and
    /// registration checks; FormAdd opens only if all of them pass.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        BasicUser basetUser = new BasicUser();
        this.TBE.Text = "";
        if (App.LoginAccountTtype == AccountTtype.admin)
        {
            EtypeList.Visible = false;
            SearchEtype se = new SearchEtype();
            se.SearchType = "etype";
            se.SearchValue = this.TBE.Text;
            // This search uses the fixed operator ID 00001, while CommandQuery_Click passes the
            // logged-in user's TypeId.
            se.OperatorID = "00001";
            EtypeControl1.softVertion = App.softVertion;
            EtypeControl1.EtypeShow(se);
        }
        else
        {
            string sqlstrCount = "";
            DataTable dtFilterBType = SelBaseInfo.GetBaseInfo(App.GetConStr(), AccountTtype.account, BaseType.Etype, TBE.Text, ((Model.User)(Session["CurUser"])).TypeId, ref sqlstrCount);
            MobileTable.AddNo(dtFilterBType);
            EtypeList.DataSource = dtFilterBType;
            EtypeList.DataBind();
        }
        try
        {
            PageChecker.ThrowException(basetUser.IsTrial(), "对不起，试用版不能添加用户，请注册正式版！");
            PageChecker.ThrowException(!Validates.FormalPassValidate(), "对不起，过期的正版用户不能添加操作员，请及时充值！");
            if (basetUser.IsOld())
            {
                // For IsOld users the operator cap comes from UserConfig.UserCount. An empty value
                // is refused, and a non-numeric one makes int.Parse throw, which the catch shows.
                // With "5", MaxUsage is 5 and CanAddOperator decides whether another operator
                // fits.
                PageChecker.ThrowException(string.Empty == UserConfig.UserCount.Trim(), "请先在管家婆手机版服务器设置-用户配置-更新资料！");
                int MaxUsage = int.Parse(UserConfig.UserCount);
                if (!MobileClassLibrary.Reg.CanAddOperator(MaxUsage))
                {
                    Common.MessageBox("您所使用的软件只能有" + MaxUsage + "个操作员（不包括管理员）！");
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return;
        }
        ActiveForm = FormAdd;
    }
    /// <summary>
    /// Loads the login users and turns the two path columns into display labels. A row whose
    /// MangerBTypeID is 00001 keeps the all-customers path, and any other value shows the
    /// partial-authorization text; MangerKTypeID is compared with 00000 in the same way for
    /// warehouses.
    /// </summary>
    protected void DataBindForUser()
    {
        dt = BLL_UserOperator.GetLoginUserList();
        foreach (DataRow dr in dt.Rows)
        {
            dr["MBTypePath"] = @"\全部客户\";
            dr["MKTypePath"] = @"\全部仓库\";
            string strText = @"\★部分授权";
            if ("00001" != dr["MangerBTypeID"].ToString())
            {
                dr["MBTypePath"] = strText;
            }
            if ("00000" != dr["MangerKTypeID"].ToString())
            {
                dr["MKTypePath"] = strText;
            }
        }
        if (dt == null || dt.Rows.Count == 0)
        {
            LabelMessge.Visible = true;
        }
        // Numbers the rows before binding; account-type logins see only the No, UserCode and
        // FullName columns.
        MobileTable.AddNo(dt);
        if (App.LoginAccountTtype == AccountTtype.account)
        {
            OperatorList.TableFields = "No;UserCode;FullName";
        }
        OperatorList.DataSource = dt;
        OperatorList.DataBind();
    }

    protected void CommandModifyPwd_Click(object sender, EventArgs e)
    {
        ActiveForm = FormPwd;
    }
    /// <summary>
    /// Runs the same employee search as CommandAdd_Click with the current TBE text, which is not
    /// cleared first.
    /// </summary>
    protected void CommandQuery_Click(object sender, EventArgs e)
    {
        if (App.LoginAccountTtype == AccountTtype.admin)
        {
            SearchEtype se = new SearchEtype();
            se.SearchType = "etype";
            se.SearchValue = this.TBE.Text;
            se.OperatorID = App.LoginUser.TypeId;
            EtypeControl1.softVertion = App.softVertion;
            EtypeControl1.EtypeShow(se);
        }
        else
        {
            string sqlstrCount = "";
            DataTable dtFilterBType = SelBaseInfo.GetBaseInfo(App.GetConStr(), AccountTtype.account, BaseType.Etype, TBE.Text, ((Model.User)(Session["CurUser"])).TypeId, ref sqlstrCount);
            MobileTable.AddNo(dtFilterBType);
            EtypeList.DataSource = dtFilterBType;
            EtypeList.DataBind();
        }
    }
    protected void EtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        string typeid = e.ListItem["typeid"].ToString();
        AddEmployee(typeid);

    }
    /// <summary>
    /// Shared by both pickers. It refuses when ServerUserInfo is null, when CanAddOperator rejects
    /// its UseCount, or when the employee already has a login row, and only then inserts. An insert
    /// that returns false still returns to FormOperator, while any exception keeps the current
    /// form.
    /// </summary>
    private void AddEmployee(string typeid)
    {
        try
        {
            //如果正式用户达
            if (null == ServiceHelper.ServerUserInfo)
            {
                PageChecker.ThrowException("对不起，试用版不能添加用户，请注册正式版！");
            }
            else
            {
                int MaxUsage = ServiceHelper.ServerUserInfo.UseCount;
                bool boFlag = MobileClassLibrary.Reg.CanAddOperator(MaxUsage);
                string strTip = string.Format("您所使用的软件只能有{0}个操作员（不包括管理员）！", MaxUsage);
                PageChecker.ThrowException(!boFlag, strTip);
            }


            bool IsExist = IsMobileUser(typeid);
            PageChecker.ThrowException(IsExist, "用户已存在!");

            bool flag = BLL_UserOperator.InsertLoginUser(typeid);
            if (flag == true)
            {
                Common.MessageBox("添加用户成功！");
            }
            else
            {
                Common.MessageBox("添加用户失败！");
            }
            ActiveForm = FormOperator;
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }

    private void EtypeControl1_SelectedEtype_Click(object sender, EventArgs e)
    {
        // The picker's RetPtypeInfo.TypeID is used as the employee id.
        string typeid = EtypeControl1.RetPtypeInfo.TypeID;
        AddEmployee(typeid);
    }
    /// <summary>
    /// Looks up mb_loginuser for the id. Single quotes are doubled so that a quote inside the id
    /// stays within the SQL literal, a null id is searched as an empty string, and a null scalar
    /// result means no login exists.
    /// </summary>
    private bool IsMobileUser(string typeid)
    {
        string safeTypeId = (typeid ?? string.Empty).Replace("'", "''");
        string sql = string.Format("select etypeid from mb_loginuser where etypeid='{0}'", safeTypeId);
        object obj = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sql);
        if (obj == null)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Rebuilds the full menu list, clears the all-fields box, then ticks each menu whose WebID
    /// appears in the operator's menu rows. For example, if GetMenuByEtypeID returns WebIDs 3 and
    /// 7, only those two items start selected.
    /// </summary>
    protected void FormDetails_Activate(object sender, EventArgs e)
    {
        string typeid = this.HiddenVariables["ETypeId"].ToString().Trim();
        BindWebMenu();
        CheckALLFileds.Items[0].Selected = false;
        DataTable dt = WebMenu.GetMenuByEtypeID(typeid);
        for (int i = 0; i < SaleConfigList.Items.Count; i++)
        {
            string strWebID = SaleConfigList.Items[i].Value.Trim();
            DataRow[] dr = dt.Select(" WebID ='" + strWebID + "'");
            if (dr.Length > 0)
            {
                SaleConfigList.Items[i].Selected = true;
            }
        }
    }
    /// <summary>
    /// 绑定角色权限
    /// </summary>
    private void BindWebMenu()
    {
        DataTable dt = WebMenu.GetMenu();
        SaleConfigList.Items.Clear();
        foreach (DataRow dr in dt.Rows)
        {
            MobileListItem listitem = new MobileListItem();
            listitem.Text = dr["WebName"].ToString();
            listitem.Value = dr["WebID"].ToString();
            SaleConfigList.Items.Add(listitem);
        }
    }
    protected void CommandColumnsConfig_Click(object sender, EventArgs e)
    {
        ActiveForm = FormColumnsConfig;
    }
    /// <summary>
    /// Menu rights, and for admin accounts the user limits, are removed only after the login row is
    /// deleted; if that first delete fails, nothing else is touched.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        if (BLL_UserOperator.delLoginUser(App.GetConStr(), this.HiddenVariables["ETypeId"].ToString()))
        {
            BLL_UserOperator.DelWebMenu(this.HiddenVariables["ETypeId"].ToString());
            if (App.LoginAccountTtype == AccountTtype.admin)
            {
                BLL_UserOperator.delUserLimit(this.HiddenVariables["ETypeId"].ToString());
            }
            Common.MessageBox("删除用户成功！");
            ActiveForm = FormOperator;
        }
        else
        {
            Common.MessageBox("删除用户失败！");
        }
    }
    protected void CommandRang_Click(object sender, EventArgs e)
    {
        string url;
        //添加权限范围
        url = String.Format("LimArrange.aspx?FullName={0}&ETypeId={1}&Type=K", HttpUtility.HtmlEncode(this.HiddenVariables["FullName"].ToString()), this.HiddenVariables["ETypeId"].ToString());
        Common.Redirect(url);
    }
    //菜单权限设置

    protected void CommandYes_Click(object sender, EventArgs e)
    {
        // Saves the ticked menu WebIDs for the operator together with the all-fields flag. On
        // success it returns to the operator list; otherwise it stays on the details form.
        bool blFields = CheckALLFileds.Items[0].Selected;
        string strEtypeID = this.HiddenVariables["ETypeId"].ToString().Trim();
        ArrayList WebIDList = new ArrayList();
        for (int i = 0; i < SaleConfigList.Items.Count; i++)
        {
            if (SaleConfigList.Items[i].Selected)
            {
                WebIDList.Add(SaleConfigList.Items[i].Value.Trim());
            }
        }


        bool boRes = WebMenu.AddMenuByEtypeID(strEtypeID, WebIDList, blFields);
        if (boRes)
        {
            Common.MessageBox("修改用户权限成功！");
            ActiveForm = FormOperator;
        }
        else
        {
            Common.MessageBox("修改用户权限失败！");
        }
    }
    protected void CommandCancel1_Click(object sender, EventArgs e)
    {
        ActiveForm = FormOperator;
    }
    protected void ColumnsConfig_Ini(object sender, EventArgs e)
    {
        // Rebuilds the menu links and leaves the column list empty until a menu link is clicked.
        BindFields();
        SelectionColumnsList.Items.Clear();
    }

    /// <summary>
    /// 绑定菜单
    /// </summary>
    private void BindFields()
    {
        DataTable dtFields = WebMenu.GetMenuList();
        PanelWebList.Controls.Clear();
        foreach (DataRow dr in dtFields.Rows)
        {
            Command btn = new Command();
            btn.ID = "btn" + dr["WebID"].ToString();
            btn.Text = dr["WebName"].ToString();
            btn.Format = CommandFormat.Link;
            btn.CommandName = dr["WebID"].ToString();
            this.PanelWebList.Controls.Add(btn);
            btn.Click += new EventHandler(cmd_Click);
        }
    }
    /// <summary>
    /// Lists every field of the clicked menu. The menu's WebID is kept in ViewState because
    /// CommandColConfig_Click runs on a later postback and reads it back from there.
    /// </summary>
    private void cmd_Click(object sender, EventArgs e)
    {
        string typeid = this.HiddenVariables["ETypeId"].ToString().Trim();
        DataTable dtusermenu = WebMenu.GetFieldsList(typeid);
        SelectionColumnsList.Items.Clear();
        string WebID = ((Command)sender).CommandName.Trim();
        this.ViewState["WebID"] = WebID;
        LabelMenu.Text = ((Command)sender).Text.Trim();
        DataTable dt = WebMenu.GetMenuAllFields(WebID);
        foreach (DataRow dr in dt.Rows)
        {
            MobileListItem listitem = new MobileListItem();
            listitem.Text = dr["FieldName"].ToString();
            listitem.Value = dr["FieldID"].ToString();
            // A field starts selected when the operator's field list already holds its FieldID,
            // e.g. an existing FieldID 12 ticks item 12.
            if (dtusermenu.Select("FieldID ='" + dr["FieldID"].ToString().Trim() + "'").Length > 0)
            {
                listitem.Selected = true;
            }
            SelectionColumnsList.Items.Add(listitem);
        }
    }

    /// <summary>
    /// Saves the selected field IDs for the operator under the WebID kept by cmd_Click, and passes
    /// an empty WebID if none was stored. It stays on FormColumnsConfig whether the save succeeds
    /// or fails.
    /// </summary>
    protected void CommandColConfig_Click(object sender, EventArgs e)
    {
        string typeid = this.HiddenVariables["ETypeId"].ToString().Trim();
        string WebID = "";
        if (this.ViewState["WebID"] != null)
        {
            WebID = this.ViewState["WebID"].ToString();
        }
        ArrayList FieldIDList = new ArrayList();
        for (int i = 0; i < SelectionColumnsList.Items.Count; i++)
        {
            if (SelectionColumnsList.Items[i].Selected)
            {
                FieldIDList.Add(SelectionColumnsList.Items[i].Value);
            }
        }
        bool boRes = WebMenu.AddFieldsByEtypeID(typeid, WebID, FieldIDList);
        if (boRes)
        {
            Common.MessageBox("修改用户类配置成功！");
        }
        else
        {
            Common.MessageBox("修改用户类配置失败！");
        }
        ActiveForm = FormColumnsConfig;
    }



    /// <summary>
    /// Pairs list item i with row i, so every bound row needs a Checked column convertible to bool
    /// and the item count must match the row count.
    /// </summary>
    protected void IniArrangelist(DataTable dt)
    {
        SelectionColumnsList.DataSource = dt;
        SelectionColumnsList.DataBind();
        for (int i = 0; i < SelectionColumnsList.Items.Count; i++)
        {
            SelectionColumnsList.Items[i].Selected = Convert.ToBoolean(dt.Rows[i]["Checked"]);
        }
    }
    protected bool[] GetBoolList(SelectionList list)
    {
        bool[] SelList = new bool[10];
        for (int i = 0; i < list.Items.Count; i++)
        {
            SelList[i] = list.Items[i].Selected;
        }
        return SelList;
    }

    protected void CommandCancel_Click(object sender, EventArgs e)
    {
        ActiveForm = FormOperator;
    }
    protected void CommandBack_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");

    }
    protected void CommandComeBack_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    protected void CommandCancel2_Click(object sender, EventArgs e)
    {
        ActiveForm = FormDetails;
    }
    /// <summary>
    /// 修改密码
    /// </summary>
    protected void CommandInsertPwd_Click(object sender, EventArgs e)
    {
        bool flag;
        try
        {
            PageChecker.ThrowException(TBpwdnew.Text != TBpwdnew1.Text, "两次输入的密码不一致！");
            flag = BLL_Login.GetLoginUser(App.LoginUser.FullName, TBPwdOld.Text) != null;
            PageChecker.ThrowException(!flag, "旧密码错误，请重新输入!");
            flag = BLL_UserOperator.UpdateUserPwd(App.LoginUser.TypeId, TBpwdnew.Text);
            PageChecker.ThrowException(!flag, "用户密码修改失败!");
            Common.MessageBox("用户密码修改成功!");
            // Admins return to the operator list; everyone else goes to the main page.
            if (App.CheckAdmin(App.LoginUser.TypeId, App.LoginAccountTtype))
            { ActiveForm = FormOperator; }
            else
            {
                Common.Redirect("../Main.aspx");
            }
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }

    protected void Commandfh_Click(object sender, EventArgs e)
    {
        ActiveForm = FormAdd;
        ActiveForm = FormColumnsConfig;

    }
    /// <summary>
    /// Selects every column whether the box was just ticked or cleared.
    /// </summary>
    protected void CheckALLFileds_SelectedIndexChanged(object sender, EventArgs e)
    {
        for (int i = 0; i < SelectionColumnsList.Items.Count; i++)
        {
            SelectionColumnsList.Items[i].Selected = true;
        }
    }


}
