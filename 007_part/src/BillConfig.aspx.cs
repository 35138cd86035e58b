/*
 * This mobile page edits a logged-in user's bill defaults: a default stock, a default employee
 * (往来), the two-unit, price-tracking and discount switches, default sale and purchase quantities,
 * and a default sale price type. On first load the controls are filled from the session's CurUser,
 * and lookups then pick a data source by App.LoginAccountTtype, either binding an ObjectList or
 * handing off to a search user control. Each pick writes the name to a text box and the id to
 * ViewState, and sets a HasDefault flag; editing a text box by hand clears that flag. Confirm
 * saves through BLL_UserOperator, copies the values back into the session user and redirects to
 * the main page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;
using BLL;
using System.Data;
using MobileClassLibrary;

public partial class MobileWeb_Config_BillConfig : GoodsBill, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Hides the base Profile with a typed version cast from Context.Profile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    /// <summary>
    /// Hides the base ApplicationInstance with a typed version cast from
    /// Context.ApplicationInstance.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Holds the result of the latest stock or employee lookup. It is a page field, so it lasts
    /// only for the current request and is not carried between postbacks.
    /// </summary>
    DataTable dt;
    /// <summary>
    /// 是否保存默认仓库、职员的名称；存于本页的 ViewState，各用户互不影响
    /// </summary>
    bool HasDefatltStock { get { return ViewState["HasDefatltStock"] != null && (bool)ViewState["HasDefatltStock"]; } set { ViewState["HasDefatltStock"] = value; } }
    /// <summary>
    /// Has the same pattern as the stock flag: a missing ViewState entry reads as false, so nothing
    /// counts as picked until IniForm or a selection handler sets it.
    /// </summary>
    bool HasDefaultEType { get { return ViewState["HasDefaultEType"] != null && (bool)ViewState["HasDefaultEType"]; } set { ViewState["HasDefaultEType"] = value; } }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Non-LIGHT accounts show the ObjectLists for results, and LIGHT accounts show the stock
        // and employee search controls instead. This runs before the session check on every
        // request.
        if (App.LoginAccountTtype != AccountTtype.LIGHT)
        {
            this.StockList.Visible = true;
            this.EList.Visible = true;
        }
        else if (App.LoginAccountTtype == AccountTtype.LIGHT)
        {
            this.StypeControl.Visible = true;
            this.EtypeControl1.Visible = true;
        }

        // With no session or no CurUser, the page shows a message and redirects. The return also
        // skips event wiring and form setup.
        if (this.Session.Count == 0 || this.Session.Contents["CurUser"] == null)
        {
            Common.ShowAndRedirect("你尚未登陆或登陆会话超时，请重新登陆！", "../Default.aspx");
            return;
        }
        // AddPriceType has to run before IniForm, because IniForm picks the saved price type by
        // matching item values, and those items must already exist.
        if (!IsPostBack)
        {
            AddPriceType();
            IniForm((Model.User)this.Session.Contents["CurUser"]);
            // Account-type tweaks on first load: LIGHT hides the discount option, QUASI relabels
            // the first unit option, and COMMON hides the unit selector entirely.
            if (App.LoginAccountTtype == AccountTtype.LIGHT)
            {
                this.sltdiscount.Visible = false;
            }
            if (App.LoginAccountTtype == AccountTtype.QUASI)
            {
                this.sltunit.Items[0].Text = "使用大单位";
            }
            if (App.LoginAccountTtype == AccountTtype.COMMON)
            {
                this.sltunit.Visible = false;
            }
        }

        // The selection handlers are attached on every load, postbacks included, so that the user
        // controls can raise their selection events back to this page in each request.
        this.EtypeControl1.SelectedEtype_Click += new WebControls_WebUserControl.SelectedEtypeHandle(EtypeControl1_SelectedEtype_Click);
        this.StypeControl.SelectedStype_Click += new WebControls_StypeControl.SelectedStypeHandle(StypeControl_SelectedStype_Click);
    }

    /// <summary>
    /// Takes the stock picked in the search control. It stores the id for saving and the name for
    /// display, marks the stock as picked so DefStock returns it, and goes back to the settings
    /// form.
    /// </summary>
    void StypeControl_SelectedStype_Click(object sender, EventArgs e)
    {
        string TypeName = StypeControl.RetStypeInfo.FullName;
        this.ViewState["StockID"] = StypeControl.RetStypeInfo.TypeID;
        this.TBStock.Text = TypeName;
        HasDefatltStock = true;
        ActiveForm = FormBillConfig;//转到页面开始帖子
    }

    /// <summary>
    /// 搜索仓库
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        // Searches stocks by the trimmed text box. FULL, QUASI and COMMON bind the rows to
        // StockList, while LIGHT runs the search inside StypeControl; the stock form is shown in
        // every case.
        string condition = this.TBStock.Text.Trim();
        if (App.LoginAccountTtype == AccountTtype.FULL)
        {
            string errorList = "";
            dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, BaseType.STOCK, condition, ((Model.User)this.Session.Contents["CurUser"]).TypeId, ref errorList);
            this.StockList.DataSource = dt;
            this.StockList.DataBind();
        }
        if (App.LoginAccountTtype == AccountTtype.LIGHT)
        {
            Model.SearchStype search = new Model.SearchStype();
            search.SearchType = "stock";
            search.Parid = "";
            // The operator id is a fixed literal here, whereas CommandEtype_Click passes the login
            // user's TypeId.
            search.OperatorID = "00001";
            string searchMode = "";
            search.FullName = condition;
            search.BillName = "";
            // A non-empty condition searches by full name or user code. An empty one sends an
            // empty mode with an empty name.
            if (condition != "")
                searchMode = "FullNameOrUserCode";
            else
                searchMode = "";
            search.SearchMode = searchMode;
            this.StypeControl.ExecuteSearch(search);
        }
        if (App.LoginAccountTtype == AccountTtype.QUASI)
        {
            dt = BLLByQF.GetLegalStock(condition);
            this.StockList.DataSource = dt;
            this.StockList.DataBind();
        }
        if (App.LoginAccountTtype == AccountTtype.COMMON)
        {
            dt = BLLByCM.GetStock(condition);
            this.StockList.DataSource = dt;
            this.StockList.DataBind();
        }
        ActiveForm = FormStock;
    }
    /// <summary>
    /// Besides storing the name and id, this handler looks up the employee's base info by name and
    /// keeps it in Session "etype". Any errors in errorList are not read.
    /// </summary>
    private void EtypeControl1_SelectedEtype_Click(object sender, EventArgs e)
    {
        string TypeName = this.EtypeControl1.RetPtypeInfo.FullName;
        this.ViewState["EtypeID"] = EtypeControl1.RetPtypeInfo.TypeID;
        string errorList = "";
        this.TBE.Text = TypeName;
        HasDefaultEType = true;
        Session.Contents["etype"] = BaseConvert.GetEtypeBaseInfo(TypeName, BaseType.ETYPE, ref errorList);
        ActiveForm = FormBillConfig;//转到页面开始帖子
    }

    /// <summary>
    /// Handles row picks from both ObjectLists, using the list's control ID to tell them apart.
    /// Field 2 of the picked item is used as the display name and field 3 as the id, so the list
    /// field order must keep those positions.
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                TBE.Text = e.ListItem[2]; this.ViewState["EtypeID"] = e.ListItem[3];
                HasDefaultEType = true;
                break;
            case "StockList":
                TBStock.Text = e.ListItem[2];
                this.ViewState["StockID"] = e.ListItem[3];
                HasDefatltStock = true;
                break;
            default:
                break;
        }
        ActiveForm = FormBillConfig;//转到页面开始帖子
    }

    /// <summary>
    /// 选择仓库或往来
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        // This is a shared handler for the employee and stock commands, told apart by sender ID.
        // FULL and LIGHT employee searches go to EtypeControl1 and return at once. All other
        // searches fill dt, and the row count decides the next step: 0 rows shows a message, 1 row
        // fills the name and id in place, and more switches to the list form.
        string errorList = "";
        BaseType baseType = BaseType.STOCK;
        string condition = "";
        switch (((Command)sender).ID)
        {
            case "CommandEtype":
                baseType = BaseType.ETYPE;
                condition = this.TBE.Text.Trim();
                if (App.LoginAccountTtype == AccountTtype.QUASI)
                {
                    dt = BLLByQF.GetEmployee(condition);
                }
                else if (App.LoginAccountTtype == AccountTtype.COMMON)
                {
                    dt = BLLByCM.GetEmployeeTree(condition);
                }
                else
                {
                    Model.SearchEtype searchEtype = new Model.SearchEtype();
                    searchEtype.SearchType = "etype";
                    searchEtype.SearchValue = this.TBE.Text;
                    searchEtype.OperatorID = "00001";
                    EtypeControl1.EtypeShow(searchEtype);
                    ActiveForm = FormE;
                    return;
                }
                this.EList.DataSource = dt;
                this.EList.DataBind();
                break;
            case "CommandK":
                baseType = BaseType.STOCK;
                condition = this.TBStock.Text.Trim();
                if (App.LoginAccountTtype == AccountTtype.FULL)
                {
                    dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, condition, ((Model.User)this.Session.Contents["CurUser"]).TypeId, ref errorList);
                }
                if (App.LoginAccountTtype == AccountTtype.LIGHT)
                {
                    dt = BllByV3.GetLegalStock(((Model.User)this.Session.Contents["CurUser"]).TypeId, condition);
                }
                if (App.LoginAccountTtype == AccountTtype.QUASI)
                {
                    dt = BLLByQF.GetLegalStock(condition);
                }
                if (App.LoginAccountTtype == AccountTtype.COMMON)
                {
                    dt = BLLByCM.GetStock(condition);
                }
                break;
            default: break;
        }
        // For example, a stock search in QUASI that returns one row sets TBStock and StockID from
        // that row and stays on the current form, with no list shown.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            switch (baseType)
            {
                case BaseType.ETYPE:
                    // Rows from every lookup source used above are read through the "FullName" and
                    // "typeid" columns.
                    this.TBE.Text = dt.Rows[0]["FullName"].ToString(); ViewState["EtypeID"] = dt.Rows[0]["typeid"].ToString(); HasDefaultEType = true; break;
                case BaseType.STOCK:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString(); ViewState["StockID"] = dt.Rows[0]["typeid"].ToString(); HasDefatltStock = true; break;
                default: break;
            }
            return;
        }
        else if (dt.Rows.Count > 1)
        {
            switch (baseType)
            {
                case BaseType.ETYPE:
                    this.ActiveForm = FormE; break;
                case BaseType.STOCK:
                    this.ActiveForm = FormStock; break;
                default: break;
            }
        }
        return;
    }

    /// <summary>
    /// 默认仓库
    /// </summary>
    public string DefStock
    {
        get
        {
            // Typed text alone is not a default. Only a name loaded by IniForm or chosen through a
            // lookup is returned; otherwise the result is empty.
            if (!HasDefatltStock)
                return "";
            return this.TBStock.Text;
        }
    }

    /// <summary>
    /// 默认往来
    /// </summary>
    public string DefEtype
    {
        get
        {
            // Follows the same rule as DefStock. TBE_TextChanged clears the flag, so a hand-edited
            // name is returned as empty.
            if (!HasDefaultEType)
                return "";
            return this.TBE.Text;
        }
    }

    /// <summary>
    /// 使用双单位
    /// </summary>
    public bool IsUnitTow
    {
        get
        {
            // The first item of the selection list carries the switch, and whether it is selected
            // gives the value.
            return this.sltunit.Items[0].Selected;
        }
    }

    /// <summary>
    /// 价格跟踪
    /// </summary>
    public bool IsPriceTrack
    {
        get
        {
            return this.sltptrack.Items[0].Selected;
        }
    }

    /// <summary>
    /// 销售折扣
    /// </summary>
    public bool IsSalediscount
    {
        get
        {
            return this.sltdiscount.Items[0].Selected;
        }
    }

    /// <summary>
    /// 往来id
    /// </summary>
    public string EtypeId
    {
        get
        {
            // Returns the id stored by IniForm or a selection handler. The getter calls ToString
            // on the entry, so a null entry throws here.
            return this.ViewState["EtypeID"].ToString();
        }
        set
        {
            this.ViewState["EtypeID"] = value;
        }
    }

    /// <summary>
    /// 仓库id
    /// </summary>
    public string StypeId
    {
        get
        {
            // Follows the same rule as EtypeId, using the StockID entry.
            return this.ViewState["StockID"].ToString();
        }
        set
        {
            this.ViewState["StockID"] = value;
        }
    }
    /// <summary>
    /// 确认修改
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // The switches and names are read through the properties above, so unpicked names are
        // saved as empty strings.
        Model.MBConfig MBConfig = new Model.MBConfig();//新建类MBConfig;
        MBConfig.DefaultEtype = DefEtype;   //往来默认 TExtbox
        MBConfig.DefaultStock = DefStock;   //仓库默认 TExtbox
        MBConfig.HasPriceTrack = IsPriceTrack;     //价格跟踪 Selct
        MBConfig.HasDiscount = IsSalediscount;      //销售折扣
        MBConfig.HasTwoUnits = IsUnitTow;       //使用双单位
        // CheckNum reports bad quantities by throwing. The catch shows the message and stops
        // before anything is saved.
        try
        {
            // Example: an empty box gives 0, so "0" is saved. Text such as "abc" throws
            // "默认销售数量请输入数字!".
            MBConfig.DefaultSaleAmount = CheckNum(txtDefXsQty.Text, "销售").ToString();  //默认销售数量 Textbox 
            MBConfig.DefaultPurchaseAmount = CheckNum(txtDefRkQty.Text, "入库").ToString();              //默认入库 Textbox],
            // An empty name also clears the matching id, so an old id is not saved under a blank
            // default.
            if (String.IsNullOrEmpty(TBStock.Text))
                StypeId = "";
            if (String.IsNullOrEmpty(TBE.Text))
                EtypeId = "";
            MBConfig.DefaultStockID = StypeId;
            MBConfig.DefaultEtypeID = EtypeId;
            // SelectedIndex -1 means no price type is chosen, and DefaultSalePrice is then left as
            // MBConfig's default.
            if (this.PriceTypeList.SelectedIndex != -1)
            {
                MBConfig.DefaultSalePrice = PriceTypeList.Items[PriceTypeList.SelectedIndex].Value; //销售价格类型 选择器
            }
            string UserName = App.LoginUser.TypeId;
            // The system config is saved and the session updated only when the per-user bill
            // config save reports success. On false, nothing further happens and no message is
            // shown.
            if (BLL_UserOperator.UpdateBillConfig(UserName, MBConfig) == true)
            {
                BLL_UserOperator.UpdateSysConfig(MBConfig);
                SetBillDefault(MBConfig);
            }
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }

    /// <summary>
    /// Copies the saved values into the session user, so later pages in this session see them
    /// without reloading. It then shows a confirmation and redirects to the main page.
    /// </summary>
    private void SetBillDefault(Model.MBConfig Config)
    {
        ((Model.User)this.Session.Contents["CurUser"]).DefaultEtypeID = EtypeId;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultStockID = StypeId;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultEtype = DefEtype;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultStock = DefStock;
        ((Model.User)this.Session.Contents["CurUser"]).HasTwoUnits = IsUnitTow;
        ((Model.User)this.Session.Contents["CurUser"]).HasPriceTrack = IsPriceTrack;
        ((Model.User)this.Session.Contents["CurUser"]).HasDiscount = IsSalediscount;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultSaleAmount = Config.DefaultSaleAmount;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultPurchaseAmount = Config.DefaultPurchaseAmount;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultSalePrice = Config.DefaultSalePrice;
        ((Model.User)this.Session.Contents["CurUser"]).DefaultEtypeID = Config.DefaultEtypeID;
        Common.MessageBox("设置成功！");
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// This is a second save path with inline validation. An empty quantity box is rewritten to "0"
    /// in the control, and any value that decimal.TryParse accepts is kept after DataFormat.V3Qty,
    /// with no check for values below zero.
    /// </summary>
    protected void _CommandConfirm_Click(object sender, EventArgs e)
    {
        string DefaultStock = HasDefatltStock ? TBStock.Text : "";
        string DefaultEtype = HasDefaultEType ? TBE.Text : "";
        int IsUnitTow = this.sltunit.Items[0].Selected ? 1 : 0;
        int IsPriceTrack = this.sltptrack.Items[0].Selected ? 1 : 0;
        int IsSalediscount = this.sltdiscount.Items[0].Selected ? 1 : 0;

        //修改单据模版
        Model.MBConfig MBConfig = new Model.MBConfig();//新建类MBConfig;
        MBConfig.DefaultEtype = DefaultEtype;   //往来默认 TExtbox
        MBConfig.DefaultStock = DefaultStock;   //仓库默认 TExtbox
        MBConfig.HasPriceTrack = IsPriceTrack == 1 ? true : false;     //价格跟踪 Selct
        MBConfig.HasDiscount = IsSalediscount == 1 ? true : false;      //销售折扣
        MBConfig.HasTwoUnits = IsUnitTow == 1 ? true : false;       //使用双单位
        decimal DefaultSaleAmount = 0;
        txtDefXsQty.Text = string.IsNullOrEmpty(txtDefXsQty.Text) ? "0" : txtDefXsQty.Text;
        if (decimal.TryParse(txtDefXsQty.Text, out DefaultSaleAmount))
        {
            DefaultSaleAmount = DataFormat.V3Qty(DefaultSaleAmount);
            MBConfig.DefaultSaleAmount = DefaultSaleAmount.ToString();  //默认销售数量 Textbox 
        }
        else
        {
            Common.MessageBox("默认销售数量请输入数字!");
            return;
        }

        decimal DefaultPurchaseAmount = 0;
        txtDefRkQty.Text = string.IsNullOrEmpty(txtDefRkQty.Text) ? "0" : txtDefRkQty.Text;
        if (decimal.TryParse(txtDefRkQty.Text, out DefaultPurchaseAmount))
        {
            DefaultPurchaseAmount = DataFormat.V3Qty(DefaultPurchaseAmount);
            MBConfig.DefaultPurchaseAmount = DefaultPurchaseAmount.ToString();              //默认入库 Textbox 
        }
        else
        {
            Common.MessageBox("默认入库数量请输入数字!");
            return;
        }
        // The bill config passed to UpdateBillConfig carries the login user's TypeId as
        // DefaultEtypeID. Only after that save is it replaced with the chosen employee id, if
        // there is one, before UpdateSysConfig runs.
        MBConfig.DefaultEtypeID = App.LoginUser.TypeId;//变化为默认登陆员工ID

        if (this.PriceTypeList.SelectedIndex != -1)
        {
            MBConfig.DefaultSalePrice = PriceTypeList.Items[PriceTypeList.SelectedIndex].Value; //销售价格类型 选择器
        }
        string UserName = App.LoginUser.TypeId;
        if (BLL_UserOperator.UpdateBillConfig(UserName, MBConfig) == true)
        {
            // Empty text boxes null out the stored ids, so the checks below keep the earlier
            // MBConfig values for those fields.
            if (string.IsNullOrEmpty(TBE.Text))
                this.ViewState["EtypeID"] = null;
            if (string.IsNullOrEmpty(TBStock.Text))
                this.ViewState["StockID"] = null;
            if (this.ViewState["EtypeID"] != null)
                MBConfig.DefaultEtypeID = this.ViewState["EtypeID"].ToString();
            if (this.ViewState["StockID"] != null)
                MBConfig.DefaultStockID = this.ViewState["StockID"].ToString();

            BLL_UserOperator.UpdateSysConfig(MBConfig);

            ((Model.User)this.Session.Contents["CurUser"]).DefaultEtypeID = MBConfig.DefaultEtypeID;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultStockID = MBConfig.DefaultStockID;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultEtype = DefaultEtype;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultStock = DefaultStock;
            ((Model.User)this.Session.Contents["CurUser"]).HasTwoUnits = IsUnitTow == 1;
            ((Model.User)this.Session.Contents["CurUser"]).HasPriceTrack = IsPriceTrack == 1;
            ((Model.User)this.Session.Contents["CurUser"]).HasDiscount = IsSalediscount == 1;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultSaleAmount = MBConfig.DefaultSaleAmount;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultPurchaseAmount = MBConfig.DefaultPurchaseAmount;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultSalePrice = MBConfig.DefaultSalePrice;
            ((Model.User)this.Session.Contents["CurUser"]).DefaultEtypeID = MBConfig.DefaultEtypeID;
            MobileClassLibrary.Common.MessageBox("设置成功！");
            MobileClassLibrary.Common.Redirect("../Main.aspx");
        }
    }

    /// <summary>
    /// Converts a quantity box to a decimal. Empty text returns 0 without passing through
    /// DataFormat.V3Qty; non-numeric text throws a message built from the error word. Otherwise the
    /// value goes through V3Qty, and a result below zero throws.
    /// </summary>
    private decimal CheckNum(string text, string error)
    {
        decimal num = 0;
        if (string.IsNullOrEmpty(text))
            return 0;
        if (!decimal.TryParse(text, out num))
            throw new Exception(string.Format("默认{0}数量请输入数字!", error));
        // The second parse cannot fail, because TryParse has already accepted the same text.
        num = DataFormat.V3Qty(decimal.Parse(text));
        if (num < 0)
            throw new Exception(string.Format("默认{0}数量不能小于0!", error));
        return num;
    }


    protected int RoundingSelector(SelectionList list)
    {
        // Returns the selected index, which is -1 when nothing is selected.
        return list.SelectedIndex;
    }

    /// <summary>
    /// 初始化登录时的默认状态
    /// </summary>
    /// <param name="user"></param>
    protected void IniForm(Model.User user)
    {
        // Restores the page from the session user. The picked flags are set only when a saved name
        // is non-empty, which lets the save path tell a real default from an empty box.
        this.sltunit.Items[0].Selected = user.HasTwoUnits;
        this.sltptrack.Items[0].Selected = user.HasPriceTrack;
        this.sltdiscount.Items[0].Selected = user.HasDiscount;
        this.TBE.Text = user.DefaultEtype;
        HasDefaultEType = !string.IsNullOrEmpty(user.DefaultEtype);
        this.TBStock.Text = user.DefaultStock;
        HasDefatltStock = !string.IsNullOrEmpty(user.DefaultStock);
        this.txtDefRkQty.Text = user.DefaultPurchaseAmount.ToString();
        this.txtDefXsQty.Text = user.DefaultSaleAmount.ToString();
        // The ids go straight into ViewState so that a save with no new pick keeps the stored ids.
        ViewState["EtypeID"] = user.DefaultEtypeID;
        ViewState["StockID"] = user.DefaultStockID;
        // Without a saved price type, the list keeps its default selection.
        if (!MobileClassLibrary.Common.HasValue(user.DefaultSalePrice))
            return;
        // Items are compared on trimmed values, and the first match is selected.
        for (int i = 0; i < this.PriceTypeList.Items.Count; i++)
        {
            if (this.PriceTypeList.Items[i].Value.Trim() == user.DefaultSalePrice.Trim())
            {
                this.PriceTypeList.SelectedIndex = i;
                return;
            }
        }
    }

    /// <summary>
    /// Fills the same controls as IniForm, but it neither sets the picked flags nor stores the ids
    /// in ViewState.
    /// </summary>
    protected void _IniForm(Model.User user)
    {
        this.TBE.Text = user.DefaultEtype;
        this.TBStock.Text = user.DefaultStock;
        if (user.HasTwoUnits)
            this.sltunit.Items[0].Selected = true;
        else
            this.sltunit.Items[0].Selected = false;
        if (user.HasPriceTrack)
            this.sltptrack.Items[0].Selected = true;
        else
            this.sltptrack.Items[0].Selected = false;
        if (user.HasDiscount)
            this.sltdiscount.Items[0].Selected = true;
        else
            this.sltdiscount.Items[0].Selected = false;
        this.txtDefRkQty.Text = user.DefaultPurchaseAmount.ToString();
        this.txtDefXsQty.Text = user.DefaultSaleAmount.ToString();
        if (MobileClassLibrary.Common.HasValue(user.DefaultSalePrice))
        {
            for (int i = 0; i < this.PriceTypeList.Items.Count; i++)
            {
                if (this.PriceTypeList.Items[i].Value.Trim() == user.DefaultSalePrice.Trim())
                {
                    this.PriceTypeList.SelectedIndex = i;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 取消按钮返回
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Command2_Click(object sender, EventArgs e)
    {
        // Leaves without saving by redirecting to the main page.
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }
    protected void CmdLdConfig_Click(object sender, EventArgs e)
    {
        // Switches the view to the bill settings form.
        ActiveForm = FormBillConfig;
    }
    protected void CmdSysConfig_Click(object sender, EventArgs e)
    {
        // Switches the view to the system settings form.
        ActiveForm = FormSystemConfig;
    }
    #region 添加下拉价格引用
    /// <summary>
    /// Only V3 gets price choices: a blank first item followed by three preset prices with values
    /// preprice1 to preprice3. Other versions leave the list as it is. The method is called only on
    /// the first load.
    /// </summary>
    private void AddPriceType()
    {
        MobileListItem blank = new MobileListItem();
        if (App.softVertion == SoftVersion.V3)
        {
            MobileListItem V3Price1 = new MobileListItem("预设售价1", "preprice1");
            MobileListItem V3Price2 = new MobileListItem("预设售价2", "preprice2");
            MobileListItem V3Price3 = new MobileListItem("预设售价3", "preprice3");
            this.PriceTypeList.Items.Add(blank);
            this.PriceTypeList.Items.Add(V3Price1);
            this.PriceTypeList.Items.Add(V3Price2);
            this.PriceTypeList.Items.Add(V3Price3);
        }
    }
    #endregion

    #region 按钮选择仓库、往来
    protected void CommandEtype_Click(object sender, EventArgs e)
    {
        // The LIGHT branch hands display to the user control, while FULL, QUASI and COMMON bind
        // the results to EList; all then show FormE.
        if (App.LoginAccountTtype == AccountTtype.LIGHT)
        {
            // For LIGHT, the search runs under the login user's TypeId, and the software version
            // is passed to the control before EtypeShow.
            Model.SearchEtype search = new Model.SearchEtype();
            search.SearchType = "etype";
            search.SearchValue = this.TBE.Text;
            search.OperatorID = App.LoginUser.TypeId;
            EtypeControl1.softVertion = App.softVertion;
            EtypeControl1.EtypeShow(search);
        }
        if (App.LoginAccountTtype == AccountTtype.FULL)
        {
            string errorList = "";
            string condition = this.TBE.Text.Trim();
            dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, BaseType.ETYPE, condition, ((Model.User)this.Session.Contents["CurUser"]).TypeId, ref errorList);
            this.EList.DataSource = dt;
            this.EList.DataBind();
        }
        if (App.LoginAccountTtype == AccountTtype.QUASI)
        {
            dt = BLLByQF.GetEmployee(this.TBE.Text.Trim());
            this.EList.DataSource = dt;
            this.EList.DataBind();
        }
        if (App.LoginAccountTtype == AccountTtype.COMMON)
        {
            dt = BLLByCM.GetEmployeeTree(this.TBE.Text.Trim());
            this.EList.DataSource = dt;
            this.EList.DataBind();
        }
        ActiveForm = FormE;
    }
    #endregion

    protected void TBStock_TextChanged(object sender, EventArgs e)
    {
        // A hand edit means the name no longer matches a picked stock, so DefStock returns empty
        // until a lookup sets the flag again.
        HasDefatltStock = false;
    }

    protected void TBE_TextChanged(object sender, EventArgs e)
    {
        // Follows the same rule for the employee: after a hand edit, DefEtype returns empty until
        // the next pick.
        HasDefaultEType = false;
    }

}
