/*
 * Serves a mobile bill-entry page shared by sale, sale order, purchase, stock-check and several
 * return bill types, chosen by the "billtype" query string. Page_Load checks the login in session,
 * binds the session product table to the list, and on the first request clears the session tables,
 * fills default dates, employee and stock, runs the bill-type setup, the unit layout and WebMenu
 * column selection. Header choices sit in ViewState properties, while looked-up base records and
 * entered body values go to Session keys such as "btype", "ktype", "etype", "qty", "price" and
 * "discount", which the validation methods read back before a line is added or a bill saved.
 * RaisePostBackEvent fills default quantity, tax and discount before a command's own event runs.
 * The picker forms for product, trading unit, stock and employee each get a return button added on
 * every load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MobileClassLibrary;
using AppCodeCommon;
using Model;
using System.Text;
using PageCommon;
using MobileControls = System.Web.UI.MobileControls;

public partial class GoodsBill : System.Web.UI.MobileControls.MobilePage
{
    protected string validateInfo = "";
    /// <summary>
    /// Page_Load puts this new instance into Session "SCDT" on the first visit; on later requests
    /// the field is replaced by the session instance, so edits persist across requests.
    /// </summary>
    protected StockCheckDT StockCheck = new StockCheckDT();

    /// <summary>
    /// Page_Load replaces this with a new empty table on every request and stores it under Session
    /// "dt", so nothing in it survives a postback.
    /// </summary>
    protected DataTable dt;
    /// <summary>
    /// Read from Session "PtypeDt" on each load. This page clears and binds that table but never
    /// creates it, so it must already be in session before the page is opened.
    /// </summary>
    protected PtypeDt ptypeDt;
    protected Roundtype roundType;
    protected int roundDig;

    /// <summary>
    /// Held in ViewState as text and parsed on each read, so an unset value reads as 1 and a set
    /// value round-trips through ToString and Int32.Parse.
    /// </summary>
    public int UnitCode
    {
        get
        {
            if (this.ViewState["ucode"] == null)
                this.ViewState["ucode"] = "1";
            return Int32.Parse(this.ViewState["ucode"].ToString());
        }
        set { this.ViewState["ucode"] = value; }
    }
    /// <summary>
    /// Created lazily and kept in ViewState, so the HPtypeTable instance must be serializable to
    /// survive a postback.
    /// </summary>
    public HPtypeTable OrderList
    {
        get
        {
            if (this.ViewState["HPtypeTable"] == null)
                this.ViewState["HPtypeTable"] = new HPtypeTable();
            return (HPtypeTable)this.ViewState["HPtypeTable"];
        }
        set { this.ViewState["HPtypeTable"] = value; }
    }

    /// <summary>
    /// Empty until set. GetDefaultConfig uses a non-empty value as the default discount for the
    /// HHuang account type, otherwise it falls back to "1".
    /// </summary>
    public string VipDiscount
    {
        get
        {
            if (this.ViewState["VipDiscount"] == null)
                this.ViewState["VipDiscount"] = "";
            return (string)this.ViewState["VipDiscount"];
        }
        set { this.ViewState["VipDiscount"] = value; }
    }
    public string VipCode
    {
        get
        {
            if (this.ViewState["VipCode"] == null)
                this.ViewState["VipCode"] = "";
            return (string)this.ViewState["VipCode"];
        }
        set { this.ViewState["VipCode"] = value; }
    }
    /// <summary>
    /// An unset value is stored as a boxed 0, so the unboxing cast below works only while the
    /// setter is given an int.
    /// </summary>
    public int VipID
    {
        get
        {
            if (this.ViewState["VipID"] == null)
                this.ViewState["VipID"] = 0;
            return (int)this.ViewState["VipID"];
        }
        set { this.ViewState["VipID"] = value; }
    }
    public decimal VipHHDiscount
    {
        get
        {
            if (this.ViewState["VipHHDiscount"] == null)
                this.ViewState["VipHHDiscount"] = 0m;
            return (decimal)this.ViewState["VipHHDiscount"];
        }
        set { this.ViewState["VipHHDiscount"] = value; }
    }

    /// <summary>
    /// Unlike the string properties, an unset value returns null without writing a default, which
    /// lets CheckHeadInfo detect a missing trading unit.
    /// </summary>
    public BType Btype
    {
        get
        {
            if (this.ViewState["BType"] == null)
            {
                return null;
            }
            else
            {
                return (BType)this.ViewState["BType"];
            }
        }
        set
        {
            this.ViewState["BType"] = value;
        }
    }
    public EType Etype
    {
        get
        {
            if (this.ViewState["EType"] == null)
            {
                return null;
            }
            else
            {
                return (EType)this.ViewState["EType"];
            }
        }
        set
        {
            this.ViewState["EType"] = value;
        }
    }
    public KType Ktype
    {
        get
        {
            if (this.ViewState["KType"] == null)
            {
                return null;
            }
            else
            {
                return (KType)this.ViewState["KType"];
            }
        }
        set
        {
            this.ViewState["KType"] = value;
        }
    }
    public PType Ptype
    {
        get
        {
            if (this.ViewState["PType"] == null)
            {
                return null;
            }
            else
            {
                return (PType)this.ViewState["PType"];
            }
        }
        set
        {
            this.ViewState["PType"] = value;
        }
    }
    /// <summary>
    /// Kept under the ViewState key "No", not "drno".
    /// </summary>
    public string drno
    {
        get
        {
            if (this.ViewState["No"] == null)
                this.ViewState["No"] = "";
            return (string)this.ViewState["No"];
        }
        set { this.ViewState["No"] = value; }
    }

    /// <summary>
    /// PageChecker.CheckNull reports a missing value by throwing; the message is shown and false
    /// returned. Only the trading unit (往来单位) and the stock (仓库) are required here; the employee is
    /// not checked.
    /// </summary>
    public bool CheckHeadInfo
    {
        get
        {
            try
            {
                PageChecker.CheckNull(Btype, "往来单位");
                PageChecker.CheckNull(Ktype, "仓库");

                return true;
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Convert.ToBoolean of a missing ViewState entry gives false, so this reads false until set.
    /// </summary>
    protected bool ChooseCommodityByControl
    {
        get { return Convert.ToBoolean(this.ViewState["chooseCommodityByControl"]); }
        set { this.ViewState["chooseCommodityByControl"] = value; }
    }

    /// <summary>
    /// Convert.ToString of a missing entry gives an empty string, never null.
    /// </summary>
    protected string CommodityNameByControl
    {
        get { return Convert.ToString(this.ViewState["commodityNameByControl"]); }
        set { this.ViewState["commodityNameByControl"] = value; }
    }

    #region PageLoad
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any of these lookups can be null when the markup lacks that form; every use below checks
        // for null first.
        MobileControls.Form FormPtype = (MobileControls.Form)this.FindControl("FormPtype");
        MobileControls.Form FormE = (MobileControls.Form)this.FindControl("FormE");
        MobileControls.Form FormBtype = (MobileControls.Form)this.FindControl("FormBtype");
        MobileControls.Form FormStock = (MobileControls.Form)this.FindControl("FormStock");
        string defLogMsg = "";

        // Without a logged-in user the message is shown and the method returns before touching any
        // session table or attaching form handlers.
        if (this.Session.Count == 0 || this.Session.Contents["CurUser"] == null)
        {
            Common.MessageBox("你尚未登录后会话已过期，请重新登录！");
            return;
        }
        dt = new DataTable();
        Session.Contents["dt"] = dt;
        ptypeDt = (PtypeDt)this.Session.Contents["PtypeDt"];
        // Must run before DefaultInit, which casts Session "SCDT" and clears it without a null
        // check.
        if (this.Session["SCDT"] == null)
        {
            this.Session.Contents["SCDT"] = StockCheck;
        }
        else
        {
            StockCheck = (StockCheckDT)this.Session.Contents["SCDT"];
        }
        MobileControls.ObjectList listPtypes = (MobileControls.ObjectList)this.FindControl("PtypeLists");
        if (listPtypes != null)
        {
            ((MobileControls.ObjectList)this.FindControl("PtypeLists")).DataSource = ptypeDt;
        }
        // Defaults and the bill number are set only on the first request; postbacks keep what the
        // user entered.
        if (this.IsPostBack == false)
        {
            // DefaultInit returns the error text from its base-record lookups.
            defLogMsg = DefaultInit(defLogMsg);

            // The switch matches the lowercased, trimmed value, but each init method tests the raw
            // query string again case-sensitively, so only exactly "XK", "XD", "CG" or "pd" gets
            // its defaults; "xk", for example, reaches SaleOrderInit and sets nothing.
            string billType = "";
            if (Request.QueryString["billtype"] != null)
            {
                billType = Request.QueryString["billtype"].ToString().Trim().ToLower();
            }
            switch (billType)
            {
                case "xk":
                    SaleOrderInit();
                    break;
                case "xd":
                    BillOrderInit();
                    break;
                case "cg":
                    BuyInit();
                    break;
                case "pd":
                    StockCheckInit();
                    break;
                default:
                    break;
            }
            // For these return bill types the number comes from BLLByQF.CteateBillCode with a type
            // argument. "cgth" is numbered under any account type, while "thrk" and "cght" are
            // numbered only under QFBJ.
            if (Request.QueryString["billtype"] != null && Request.QueryString["billtype"].ToLower() == "cgth" && (MobileControls.TextControl)this.FindControl("TBCode") != null)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BLLByQF.CteateBillCode(6);
            }
            if (Request.QueryString["billtype"] != null && Request.QueryString["billtype"].ToLower() == "thrk" && (MobileControls.TextControl)this.FindControl("TBCode") != null)
            {
                if (AccountTtype.QFBJ == App.LoginAccountTtype)
                    ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BLLByQF.CteateBillCode(45);
            }
            if (Request.QueryString["billtype"] != null && Request.QueryString["billtype"].ToLower() == "cght" && (MobileControls.TextControl)this.FindControl("TBCode") != null)
            {
                if (AccountTtype.QFBJ == App.LoginAccountTtype)
                    ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BLLByQF.CteateBillCode(1002);
            }
            // Runs after the bill-type setup so the unit panels and price controls follow the
            // login user's two-unit setting.
            SetTwoUnits();
            // Seeds the hidden values that later postbacks read: edit flag "F", current row "-1"
            // and price type "0".
            HiddenVariables.Add("Modify", "F");
            HiddenVariables.Add("RowNow", "-1");
            HiddenVariables.Add("PriceType", "0");
            MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        }

        // Under the two *_81 versions the product and trading-unit forms get no return button; the
        // stock and employee forms get one under every version.
        bool isHH11 = App.softVertion == SoftVersion.hhII_81;
        bool isHH12 = App.softVertion == SoftVersion.hh366_81;

        if (!isHH12 && !isHH11)
        {
            if (FormPtype != null)
            {
                // Handlers are attached on every request because event wiring is not kept between
                // requests; without this the forms would not add their return buttons, and a
                // dynamically added button must exist again on the postback to raise its Click.
                FormPtype.Load += new EventHandler(FormPtype_Load);
            }
            if (FormBtype != null)
            {
                FormBtype.Load += new EventHandler(FormBtype_Load);
            }
        }

        if (FormStock != null)
        {
            FormStock.Load += new EventHandler(FormStock_Load);
        }

        if (FormE != null)
        {
            FormE.Load += new EventHandler(FormE_Load);
        }

        // Visible columns are chosen from the WebMenu configuration only on the first request, for
        // the body form and the stock status form.
        if (!IsPostBack)
        {
            MobileControls.Form defultBodyForm = (MobileControls.Form)FindControl("FormBody");
            MobileControls.Form defultStockStatus = (MobileControls.Form)FindControl("FormStockStatus");
            if (defultBodyForm != null)
            {
                SetShowObjectListFields(defultBodyForm);
            }
            if (defultStockStatus != null)
            {
                SetShowObjectListFields(defultStockStatus);
            }
        }
    }
    /// <summary>
    /// Asks BillOperation for a new bill number for the given bill name, using the current time and
    /// the login account type.
    /// </summary>
    protected string V3_GetNewTBCode(string billname)
    {

        return BillOperation.GetBillCode(App.GetConStr(), billname, DateTime.Now, App.LoginAccountTtype);
    }
    /// <summary>
    /// Same lookup as V3_GetNewTBCode: bill name, current time and login account type.
    /// </summary>
    protected string HH_GetNewTBCode(string billname)
    {

        return BillOperation.GetBillCode(App.GetConStr(), billname, DateTime.Now, App.LoginAccountTtype);
    }
    /// <summary>
    /// Starts a new bill by clearing the session product and stock-check tables, setting the bill
    /// and arrival dates to today as year-month-day, and applying the user's default employee and
    /// stock. The ref error argument is passed on to each BaseConvert lookup, and its final text is
    /// returned.
    /// </summary>
    protected string DefaultInit(string error)
    {
        User u = (User)this.Session.Contents["CurUser"];
        ((PtypeDt)this.Session.Contents["PtypeDt"]).Clear();
        ((StockCheckDT)this.Session.Contents["SCDT"]).Clear();
        if ((MobileControls.TextControl)this.FindControl("TBDate") != null)
        {
            ((MobileControls.TextControl)this.FindControl("TBDate")).Text = DateTime.Now.ToString("yyyy-MM-dd");
        }
        if ((MobileControls.TextControl)this.FindControl("TBArriveDate") != null)
        {
            ((MobileControls.TextControl)this.FindControl("TBArriveDate")).Text = DateTime.Now.ToString("yyyy-MM-dd");
        }
        // A default is applied only when both the name and its ID are present; the ViewState EType
        // gets the ID and name, while Session "etype" gets the full base record.
        if (((User)this.Session.Contents["CurUser"]).DefaultEtype != "" && !string.IsNullOrEmpty(u.DefaultEtypeID))
        {
            EType e = new EType();
            e.TypeId = u.DefaultEtypeID;
            e.FullName = u.DefaultEtype;
            this.Etype = e;
            if ((MobileControls.TextControl)this.FindControl("TBE") != null)
            {
                ((MobileControls.TextControl)this.FindControl("TBE")).Text = ((User)this.Session.Contents["CurUser"]).DefaultEtype;
            }
            // The lookup is by full name, not by ID, and its result is what CheckInfoBeforeSelP
            // and VidateRequredData test as Session "etype".
            this.Session.Contents["etype"] = BaseConvert.GetBaseByName(this.Etype.FullName, BaseType.Employee, App.GetConStr(), ref error);
        }
        if (((User)this.Session.Contents["CurUser"]).DefaultStock != "" && !string.IsNullOrEmpty(u.DefaultStockID))
        {
            KType k = new KType();
            k.TypeId = u.DefaultStockID;
            k.FullName = u.DefaultStock;
            this.Ktype = k;
            if ((MobileControls.TextControl)this.FindControl("TBStock") != null)
            {
                ((MobileControls.TextControl)this.FindControl("TBStock")).Text = ((User)this.Session.Contents["CurUser"]).DefaultStock;
            }
            // Session "ktype" is filled the same way, by stock name, and is later required by the
            // stock checks.
            this.Session.Contents["ktype"] = BaseConvert.GetBaseByName(this.Ktype.FullName, BaseType.Stock, App.GetConStr(), ref error);
        }
        return error;
    }
    private void StockCheckInit()
    {
        // The caller has already matched "pd" case-insensitively; this test needs the exact
        // lowercase value.
        if (Request.QueryString["billtype"].ToString() == "pd")//盘点单
        {
            if ((MobileControls.TextControl)this.FindControl("TBCode") != null)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "盘点单", DateTime.Now, App.LoginAccountTtype);
            }
            //V3盘点单：可以选择盘点的商品
            if (App.LoginAccountTtype == AccountTtype.V3 && App.softVertion == SoftVersion.V3_50)
            {
                // Only V3 with V3_50 shows the "ifwx" selection list and adds a repair-stock
                // column (维修库存).
                MobileControls.SelectionList ifwx = (MobileControls.SelectionList)this.FindControl("ifwx");
                if (ifwx != null)
                {
                    ifwx.Visible = true;
                }
                //添加维修库存字段
                MobileControls.ObjectList ls = (MobileControls.ObjectList)this.FindControl("PtypeList");
                if (ls != null)
                {
                    MobileControls.ObjectListField wxQtyFld = new MobileControls.ObjectListField();
                    wxQtyFld.Name = "WxQty";
                    wxQtyFld.DataField = "WxQty";
                    wxQtyFld.Title = "维修库存";
                    ls.Fields.Add(wxQtyFld);
                    // TableFields names the columns shown in table view, so WxQty must be listed
                    // here as well as added to Fields to appear.
                    ls.TableFields = "No;EntryCode;UserCode;FullName;Unit1;CostPrice;QTY;FactQty;WxQty";
                }
            }
        }
    }
    //初始化单据
    private void BillInit()
    {
        // Sets up the sale bill and sale order like SaleOrderInit and BillOrderInit, but numbers
        // the bill through BillOperation.GetBillCode by bill name. Under V3 it rebinds field 9 to
        // preprice1 and removes field 10; the indexes depend on the field order in the markup, and
        // removing 10 shifts every later field down by one.
        if (Request.QueryString["billtype"].ToString() == "XK")//销售单
        {
            ((MobileControls.Label)this.FindControl("Labeldate")).Visible = false;
            ((MobileControls.TextControl)this.FindControl("TBArriveDate")).Visible = false;
            ((MobileControls.Command)this.FindControl("CommandArrive")).Visible = false;
            ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);
            HiddenVariables.Add("billtype", "11");
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields[9].DataField = "preprice1";
                ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields.RemoveAt(10);
            }
        }
        else if (Request.QueryString["billtype"].ToString() == "XD")//销售订单
        {
            // For the three older HH versions the product table shows four columns, field 11 is
            // retitled as quantity (数量) and field 12 removed; these indexes rely on the markup
            // order.
            if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                if (App.softVertion == SoftVersion.hh366_71 || App.softVertion == SoftVersion.hh2005 || App.softVertion == SoftVersion.hhII)
                {
                    ((MobileControls.ObjectList)this.FindControl("PtypeList")).TableFields = "No;UserCode;FullName;FactQty";
                    ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields[11].Title = "数量";
                    ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields.RemoveAt(12);
                }
            }

            ((MobileControls.Label)this.FindControl("Labelvip")).Visible = false;
            ((MobileControls.TextControl)this.FindControl("TBVip")).Visible = false;
            ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售订单", DateTime.Now, App.LoginAccountTtype);
            HiddenVariables.Add("billtype", "300");
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields[9].DataField = "preprice1";
                ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields.RemoveAt(10);
            }
        }

    }
    /// <summary>
    /// 销售单默认值设置 
    /// 说明：电脑版页面控件id跟手持的控件id一样，所以共用页面，
    /// 这样就要注意不要引用手持独有的控件id。
    /// </summary>
    private void SaleOrderInit()
    {
        // The sale bill hides its arrival-date label, box and command. These casts are not
        // null-checked, so the markup must contain all three controls.
        if (Request.QueryString["billtype"].ToString() == "XK")//销售单
        {
            ((MobileControls.Label)this.FindControl("Labeldate")).Visible = false;
            ((MobileControls.TextControl)this.FindControl("TBArriveDate")).Visible = false;
            ((MobileControls.Command)this.FindControl("CommandArrive")).Visible = false;
            // The bill number source depends on the account type; any other account type leaves
            // TBCode as it was.
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = PageCommon.BillCodeHelper.V3_CreateSale_BillCode();
            }
            else if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = PageCommon.BillCodeHelper.HH_CreateSale_BillCode();
            }
            else if (App.LoginAccountTtype == AccountTtype.QFBJ)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BLLByQF.CteateBillCode(11);
            }
            HiddenVariables.Add("billtype", "11");
        }
    }
    /// <summary>
    /// 销售订单默认值设置
    /// 说明：电脑版页面控件id跟手持的控件id一样，所以共用页面，
    /// 这样就要注意不要引用手持独有的控件id。
    /// </summary>
    private void BillOrderInit()
    {
        // The sale order hides the VIP inputs and keeps the arrival date, unlike the sale bill.
        if (Request.QueryString["billtype"].ToString() == "XD")//销售订单
        {
            if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                if (App.softVertion == SoftVersion.hh366_71 || App.softVertion == SoftVersion.hh2005 || App.softVertion == SoftVersion.hhII)
                {
                    ((MobileControls.ObjectList)this.FindControl("PtypeList")).TableFields = "No;UserCode;FullName;FactQty";
                    ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields[11].Title = "数量";
                    ((MobileControls.ObjectList)this.FindControl("PtypeList")).Fields.RemoveAt(12);
                }
            }

            ((MobileControls.Label)this.FindControl("Labelvip")).Visible = false;
            ((MobileControls.TextControl)this.FindControl("TBVip")).Visible = false;
            // There is no QFBJ branch here, so under QFBJ the order number box is not filled.
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = PageCommon.BillCodeHelper.V3_CreateOrder_BillCode();
            }
            else if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = PageCommon.BillCodeHelper.HH_CreateOrder_BillCode();
            }
            HiddenVariables.Add("billtype", "300");
        }
    }
    /// <summary>
    /// 采购单默认值设置
    /// 说明：电脑版页面控件id跟手持的控件id一样，所以共用页面，
    /// 这样就要注意不要引用手持独有的控件id。
    /// </summary>
    private void BuyInit()
    {
        // Every control touched before the account-type branch is null-checked, so this works on
        // markups without the arrival-date controls.
        if (Request.QueryString["billtype"].ToString() == "CG")//购货单
        {
            if ((MobileControls.Label)this.FindControl("Labeldate") != null)
            {
                ((MobileControls.Label)this.FindControl("Labeldate")).Visible = false;
            }

            if ((MobileControls.TextControl)this.FindControl("TBArriveDate") != null)
            {
                ((MobileControls.TextControl)this.FindControl("TBArriveDate")).Visible = false;
            }

            if ((MobileControls.Command)this.FindControl("CommandArrive") != null)
            {
                ((MobileControls.Command)this.FindControl("CommandArrive")).Visible = false;
            }
            if ((MobileControls.TextControl)this.FindControl("TBCode") != null)
            {
                if (App.LoginAccountTtype == AccountTtype.QFBJ)
                {
                    ((MobileControls.TextControl)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "入库单", DateTime.Now, 3);
                }
            }

            // The V3 and HHuang branches write TBCode without a null check, so those markups must
            // contain it.
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = PageCommon.BillCodeHelper.V3_CreateBuy_BillCode();
            }
            else if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                ((MobileControls.TextControl)this.FindControl("TBCode")).Text = PageCommon.BillCodeHelper.HH_CreateBuy_BillCode();
            }

            HiddenVariables.Add("billtype", "34");

        }
    }
    /// <summary>
    /// 获取html页面中所有ObjectList控件
    /// </summary>
    /// <param name="Controls"></param>
    private static void GetObjectListFields(Control Controls)
    {
        // Walks the control tree depth-first and registers the fields of each ObjectList found
        // with WebMenu under the "webid" query value, showing a message for each list. A missing
        // "webid" makes Trim throw a NullReferenceException.
        foreach (Control ctrl in Controls.Controls)
        {
            GetObjectListFields(ctrl);
            if (ctrl is MobileControls.ObjectList)
            {
                MobileControls.ObjectList objList = (MobileControls.ObjectList)ctrl;
                string webid = System.Web.HttpContext.Current.Request.QueryString["webid"].Trim();
                WebMenu.AddListFields(objList, webid);
                Common.MessageBox("插入成功！");

            }
        }
    }

    /// <summary>
    /// Walks the control tree depth-first and sets each ObjectList's TableFields from the user's
    /// configured fields for this "webid". Each FieldData is followed by ";", so rows "No" and
    /// "FullName" give "No;FullName;". The local dt hides the page field of the same name.
    /// </summary>
    private void SetShowObjectListFields(Control Controls)
    {
        foreach (Control ctrl in Controls.Controls)
        {
            SetShowObjectListFields(ctrl);
            if (ctrl is MobileControls.ObjectList)
            {
                MobileControls.ObjectList objList = (MobileControls.ObjectList)ctrl;
                string typeid = App.LoginUser.TypeId.Trim();
                string webid = System.Web.HttpContext.Current.Request.QueryString["webid"].Trim();
                DataTable dt = WebMenu.GetFieldsList(typeid, webid);
                StringBuilder sbFields = new StringBuilder();
                foreach (DataRow item in dt.Rows)
                {
                    sbFields.Append(item["FieldData"].ToString() + ";");
                }
                objList.TableFields = sbFields.ToString();
            }
        }
    }
    #endregion
    /// <summary>
    /// Adds a plain web button labelled 返回 (back) on every load of the product picker; its click
    /// returns to FormBody.
    /// </summary>
    private void FormPtype_Load(object sender, EventArgs e)
    {
        MobileControls.Form frmPtype = (MobileControls.Form)sender;
        System.Web.UI.WebControls.Button btnCancel = new System.Web.UI.WebControls.Button();
        btnCancel.Text = "返回";
        btnCancel.Click += new EventHandler(this.btnCancel_Click);
        frmPtype.Controls.Add(btnCancel);
    }

    //事件处理部分

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        // If the page has no FormBody the active form is left unchanged.
        MobileControls.Form defultBodyForm = (MobileControls.Form)this.FindControl("FormBody");
        if (defultBodyForm != null)
        {
            this.ActiveForm = defultBodyForm;
        }
    }
    /// <summary>
    /// The employee picker's back button goes through EbtnCancel_Click, not btnCancel_Click.
    /// </summary>
    private void FormE_Load(object sender, System.EventArgs e)
    {
        MobileControls.Form frmE = (MobileControls.Form)sender;
        System.Web.UI.WebControls.Button btnCancel = new System.Web.UI.WebControls.Button();
        btnCancel.Text = "返回";
        btnCancel.Click += new EventHandler(this.EbtnCancel_Click);
        frmE.Controls.Add(btnCancel);
    }
    /// <summary>
    /// The stock picker shares the employee picker's return handler.
    /// </summary>
    private void FormStock_Load(object sender, EventArgs e)
    {
        MobileControls.Form frmE = (MobileControls.Form)sender;
        System.Web.UI.WebControls.Button btnCancel = new System.Web.UI.WebControls.Button();
        btnCancel.Text = "返回";
        btnCancel.Click += new EventHandler(this.EbtnCancel_Click);
        frmE.Controls.Add(btnCancel);
    }

    /// <summary>
    /// Returns to the first form that exists, in the order FormHead, FormStockStatus,
    /// FormBillConfig, so a page with FormHead always goes back there.
    /// </summary>
    private void EbtnCancel_Click(object sender, EventArgs e)
    {
        MobileControls.Form FormHead = (MobileControls.Form)this.FindControl("FormHead");
        MobileControls.Form FormStock = (MobileControls.Form)this.FindControl("FormStockStatus");
        MobileControls.Form FormBillConfig = (MobileControls.Form)this.FindControl("FormBillConfig");
        if (FormHead != null)
        {
            this.ActiveForm = FormHead;
        }
        else if (FormStock != null)
        {
            this.ActiveForm = FormStock;
        }
        else if (FormBillConfig != null)
        {
            this.ActiveForm = FormBillConfig;
        }
    }
    /// <summary>
    /// The trading-unit picker shares the same return handler.
    /// </summary>
    private void FormBtype_Load(object sender, EventArgs e)
    {
        MobileControls.Form frmBtype = (MobileControls.Form)sender;
        System.Web.UI.WebControls.Button btnCancel = new System.Web.UI.WebControls.Button();
        btnCancel.Text = "返回";
        btnCancel.Click += new EventHandler(this.EbtnCancel_Click);
        frmBtype.Controls.Add(btnCancel);
    }
    #region 辅助方法

    /// <summary>
    /// Shows the price-form command and breaks the line after the price box, so the next control
    /// starts on a new line.
    /// </summary>
    private void HHTwoUnits()
    {
        MobileControls.Command cmdPriceForm = (MobileControls.Command)this.FindControl("cmdPriceForm");

        if (cmdPriceForm != null)
        {
            cmdPriceForm.Visible = true;

        }
        MobileControls.TextControl TBPrice = (MobileControls.TextControl)this.FindControl("TBPrice");
        if (TBPrice != null)
        {
            TBPrice.BreakAfter = true;
        }
    }

    /// <summary>
    /// Takes control IDs and swaps the unit drop-down for a fixed label, then shows the price-form
    /// command; a missing control is skipped.
    /// </summary>
    private void TwoUnits(string drpUnit1, string lblUnit1, string cmdPriceForm1)
    {
        MobileControls.SelectionList drpUnit = (MobileControls.SelectionList)this.FindControl(drpUnit1);
        if (drpUnit != null)
        {
            drpUnit.Visible = false;
        }
        MobileControls.Label lblUnit = (MobileControls.Label)this.FindControl(lblUnit1);
        if (lblUnit != null)
        {
            lblUnit.Visible = true;
        }
        MobileControls.Command cmdPriceForm = (MobileControls.Command)this.FindControl(cmdPriceForm1);
        if (cmdPriceForm != null)
        {
            cmdPriceForm.Visible = true;
        }

    }
    /// <summary>
    /// Only for HHuang, and only when both unit panels exist: both are made visible, then the one
    /// that does not match the user's two-unit setting is hidden, so exactly one stays visible.
    /// </summary>
    private void SetTwoUnitsExtracted()
    {
        if (App.LoginAccountTtype == AccountTtype.HHuang)
        {
            if (this.FindControl("PanelUnitL") != null && this.FindControl("PanelUnitD") != null)
            {
                MobileControls.Panel panelL = (MobileControls.Panel)this.FindControl("PanelUnitL");
                MobileControls.Panel panelD = (MobileControls.Panel)this.FindControl("PanelUnitD");
                panelL.Visible = true;
                panelD.Visible = true;
                if (App.LoginUser.HasTwoUnits == true)//有双单位设置
                {
                    panelL.Visible = false;
                    HHTwoUnits();
                }
                else
                {
                    panelD.Visible = false;
                }
            }
        }
    }
    /// <summary>
    /// The *_81 versions use panel switching. After that, users without two units stop here, and
    /// hh2005, the enum's zero value and V3_60 swap the unit drop-down for a label.
    /// </summary>
    private void SetTwoUnits()
    {
        if (App.softVertion == SoftVersion.hh366_81 || App.softVertion == SoftVersion.hhII_81)
        {
            SetTwoUnitsExtracted();
        }
        if (App.LoginUser.HasTwoUnits == false)
        {
            return;
        }
        if (App.softVertion == SoftVersion.hh2005 || App.softVertion == default(SoftVersion) || App.softVertion == SoftVersion.V3_60)
        {
            TwoUnits("drpUnit", "lblUnit", "cmdPriceForm");
        }

    }

    /// <summary>
    /// Recomputes whichever of price or discount the user left open, using the values
    /// ValidateTableBody and this handler have just stored in session.
    /// </summary>
    protected void TBTotal_TextChanged(object sender, EventArgs e)
    {
        // ValidateTableBody stores the visible quantity, price and discount text in session first;
        // a hidden box is skipped and its session value keeps whatever an earlier request stored.
        if (!ValidateTableBody())
            return;
        try
        {
            // Only the total check is inside this try; the divisions below are not covered, so a
            // zero quantity or divisor reaching them raises DivideByZeroException.
            ValidateDataBody("TBTotal", "金额", "total");
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return;
        }
        // A price of 0 means the price is derived: price = total / qty / discount, passed to
        // RetDecimal with 2 places. For example, total 90, qty 10 and discount 0.9 give 10.
        if (Convert.ToDecimal(Session.Contents["price"]) == 0)
        {
            decimal price = Convert.ToDecimal(Session.Contents["total"]) / Convert.ToDecimal(Session.Contents["qty"]) / Convert.ToDecimal(Session.Contents["discount"]);
            decimal price1 = DataFormat.RetDecimal(price, 2);
            ((MobileControls.TextControl)FindControl("TBPrice")).Text = price1.ToString();
        }
        else
        {
            // Otherwise the discount is derived as total / qty / price with 4 places. For example,
            // total 90, qty 10 and price 10 give 0.9.
            decimal total = Convert.ToDecimal(this.Session.Contents["total"]);
            decimal qty = Convert.ToDecimal(this.Session.Contents["qty"]);
            decimal price = Convert.ToDecimal(this.Session.Contents["price"]);
            decimal discount = total / qty / price;
            decimal discount1 = DataFormat.RetDecimal(discount, 4);
            ((MobileControls.TextControl)this.FindControl("TBDiscount")).Text = discount1.ToString();
        }
    }
    /// <summary>
    /// 检测单据头信息说输入值是否合法
    /// </summary>
    /// <returns></returns>
    protected bool CheckInfoBeforeSelP()
    {
        // Each check applies only when the control exists and is visible; an invalid arrival date
        // on a hidden box passes. The first failure shows its message and returns false.
        if ((MobileControls.TextControl)this.FindControl("TBArriveDate") != null)
        {
            if (Common.CheckDate(((MobileControls.TextControl)this.FindControl("TBArriveDate")).Text.Trim()) == false)
            {
                if (((MobileControls.TextControl)this.FindControl("TBArriveDate")).Visible == true)
                {
                    Common.MessageBox("到货日期格式不正确！");
                    return false;
                }
            }

        }
        if ((MobileControls.TextControl)this.FindControl("TBBtype") != null)
        {
            // A trading unit counts as chosen only when Session "btype" holds a record and the box
            // has text; text typed without a lookup is rejected.
            if (this.Session.Contents["btype"] == null || ((MobileControls.TextControl)this.FindControl("TBBtype")).Text == "")
            {
                if (((MobileControls.TextControl)this.FindControl("TBBtype")).Visible == true)
                {
                    Common.MessageBox("请选择往来单位！");
                    return false;
                }
            }
        }
        if ((MobileControls.TextControl)this.FindControl("TBStock") != null)
        {
            if (this.Session.Contents["ktype"] == null || ((MobileControls.TextControl)this.FindControl("TBStock")).Text == "")
            {
                if (((MobileControls.TextControl)this.FindControl("TBStock")).Visible == true)
                {
                    Common.MessageBox("请选择仓库！");
                    return false;

                }
            }
        }
        if ((MobileControls.TextControl)this.FindControl("TBE") != null)
        {
            if (this.Session.Contents["etype"] == null || ((MobileControls.TextControl)this.FindControl("TBE")).Text == "")
            {
                if (((MobileControls.TextControl)this.FindControl("TBE")).Visible == true)
                {

                    Common.MessageBox("请选择经手人！");
                    return false;
                }
            }
        }
        return true;

    }
    /// <summary>
    /// Clamps the box to max; an empty box is left alone, and non-numeric text throws a
    /// FormatException, which ValidateTableBody catches and shows. For example, with max 1000000000
    /// the text "1500000000" becomes "1000000000".
    /// </summary>
    protected void LimitMaxValue(string controlName, decimal max)
    {
        MobileControls.TextControl tbox = (MobileControls.TextControl)this.FindControl(controlName);

        if (string.IsNullOrEmpty(tbox.Text))
            return;
        decimal tmp = Convert.ToDecimal(tbox.Text);
        if (tmp > max)
        {
            tbox.Text = max.ToString();
        }
    }
    /// <summary>
    /// Each field check throws on failure, so the first bad field in the listed order is reported
    /// and the rest are skipped. A control the markup lacks is skipped.
    /// </summary>
    protected bool ValidateTableHeader()
    {
        try
        {
            ValidateDataHeader("TBDate", "录单日期");
            ValidateDataHeader("TBCode", "单据编号");
            ValidateDataHeader("TBE", "经手人");
            ValidateDataHeader("TBBtype", "往来单位");
            ValidateDataHeader("TBArriveDate", "到货日期");
            ValidateDataHeader("TBStock", "仓库");

            return true;
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return false;
        }
    }
    private void ValidateDataHeader(string controlName, string msg)
    {
        if ((MobileControls.TextControl)this.FindControl(controlName) == null)
        {
            return;
        }
        MobileControls.TextControl txtCtrl = (MobileControls.TextControl)this.FindControl(controlName);

        PageChecker.CheckEmptyField(txtCtrl, msg);
        // Both date boxes must also hold a valid date, not just be non-empty.
        if (controlName.Equals("TBDate") || controlName.Equals("TBArriveDate"))
        {
            PageChecker.CheckIsValidDate(txtCtrl);
        }
    }
    /// <summary>
    /// 验证表身部分商品数量，单价，折扣
    /// 确认添加商品前，所需验证项
    /// </summary>
    /// <returns></returns>
    protected bool ValidateTableBody()
    {
        try
        {
            // A null session name means the product box is checked but nothing is stored.
            ValidateDataBody("TBPtype", "商品", null);

            // HHuang with two units, on any version but hh2005, takes quantity from txtNum; every
            // other case uses TBQty.
            if (App.LoginAccountTtype == AccountTtype.HHuang
                    && App.softVertion != SoftVersion.hh2005
                        && App.LoginUser.HasTwoUnits)
            {
                ValidateDataBody("txtNum", "数量", "qty");
                // The clamp runs after the value is stored, so Session "qty" keeps the text as
                // entered while the box shows the limit: 2000000000 is stored as is and the box
                // shows 1000000000.
                LimitMaxValue("txtNum", TBQtyMax);
            }
            else
            {
                ValidateDataBody("TBQty", "数量", "qty");
                LimitMaxValue("TBQty", TBQtyMax);
            }
            // Price and discount go to session as raw text for TBTotal_TextChanged to convert.
            ValidateDataBody("TBPrice", "单价", "price");
            ValidateDataBody("TBDiscount", "折扣", "discount");
            return true;
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return false;
        }
    }
    private void ValidateDataBody(string controlName, string typename, string sessionname)
    {
        MobileControls.TextControl txtCtrl = (MobileControls.TextControl)this.FindControl(controlName);

        // A missing or hidden control is skipped and leaves its session key unchanged.
        if (txtCtrl == null || txtCtrl.Visible == false)
            return;

        // BillOperation.CheckData reports bad input by throwing, which the callers catch and show.
        BillOperation.CheckData(txtCtrl.Text, typename);
        if (sessionname != null)
            this.Session.Contents[sessionname] = (txtCtrl.Text);


    }

    /// <summary>
    /// Returns a message for the first missing required field instead of throwing, or an empty
    /// string when all pass. Hidden or missing controls are not required.
    /// </summary>
    protected string VidateRequredData()
    {
        string msg = "不能为空!";
        MobileControls.TextControl txtCtrl = null;
        txtCtrl = (MobileControls.TextControl)this.FindControl("TBDate");
        if (txtCtrl != null && string.IsNullOrEmpty(txtCtrl.Text.Trim()) && txtCtrl.Visible == true)
        {
            return string.Format("单据日期{0}", msg);
        }
        txtCtrl = (MobileControls.TextControl)this.FindControl("TBCode");
        if (txtCtrl != null && string.IsNullOrEmpty(txtCtrl.Text.Trim()) && txtCtrl.Visible == true)
        {
            return string.Format("单据编号{0}", msg);
        }
        txtCtrl = (MobileControls.TextControl)this.FindControl("TBBtype");
        if (txtCtrl != null && txtCtrl.Visible == true)
        {
            // As in CheckInfoBeforeSelP, the looked-up session record and the text box must both
            // be present.
            if (this.Session.Contents["btype"] == null || string.IsNullOrEmpty(txtCtrl.Text.Trim()))
            {
                return string.Format("往来单位{0}", msg);
            }
        }
        txtCtrl = (MobileControls.TextControl)this.FindControl("TBE");
        if (txtCtrl != null && txtCtrl.Visible == true)
        {
            if (this.Session.Contents["etype"] == null || string.IsNullOrEmpty(txtCtrl.Text.Trim()))
            {
                return string.Format("经手人{0}", msg);
            }
        }
        txtCtrl = (MobileControls.TextControl)this.FindControl("TBStock");
        if (txtCtrl != null && txtCtrl.Visible == true)
        {
            if (this.Session.Contents["ktype"] == null || string.IsNullOrEmpty(txtCtrl.Text.Trim()))
            {
                return string.Format("出货仓库{0}", msg);
            }
        }
        return "";
    }

    protected void CheckVip_Click(object sender, EventArgs e)
    {
        string vipNo = ((MobileControls.TextControl)FindControl("TBVip")).Text;
        // A VIP number is refused once the product table holds more than one row.
        if (ptypeDt.Rows.Count > 1)
        {
            Common.MessageBox("表下已有此商品，不能录入！");
            return;
        }
        // The "vip" hidden value marks that a number was accepted, so a second entry is refused.
        if (HiddenVariables["vip"] != null)
        {
            Common.MessageBox("只能录入一次VIP号！");
            return;
        }
        // The empty product ID asks only whether the card exists; a null row means it does not.
        DataRow dr = BillOperation.GetVipDiscount(App.GetConStr(), App.LoginAccountTtype, vipNo, "");

        if (dr == null)
        {
            Common.MessageBox("VIP卡号不存在！");
            return;
        }
        BillOperation.GetVipInfo(vipNo);
        // A card whose EndDate is before now is refused and nothing is stored.
        if (Convert.ToDateTime(dr["EndDate"]) < DateTime.Now)
        {
            Common.MessageBox("VIP卡号已经到期！");
            return;
        }
        else
        {
            HiddenVariables.Add("vip", vipNo);
            // The first column of the returned row is kept as "vipdiscount"; the ViewState
            // VipDiscount property is not changed here.
            HiddenVariables.Add("vipdiscount", dr[0].ToString());
            Common.MessageBox("VIP卡号插入成功！");
        }
    }

    /// <summary>
    /// Fills the price or discount box from the VIP data for the product in Session "ptype", and
    /// only after CheckVip_Click has accepted a number.
    /// </summary>
    protected void GetVipPrice()
    {
        switch (App.LoginAccountTtype)
        {
            case AccountTtype.V3:
                if (HiddenVariables["vip"] != null)
                {
                    string vipno = ((MobileControls.TextControl)this.FindControl("TBVip")).Text;
                    DataRow dr = BillOperation.GetVipDiscount(App.GetConStr(), App.LoginAccountTtype, vipno, ((PType)Session.Contents["ptype"]).TypeId);
                    if (dr == null)
                    {
                        return;
                    }
                    // Under V3, Flag "1" applies a VIP price and Flag "0" a VIP discount; a value
                    // of -1 leaves the box unchanged.
                    if (dr["Flag"].ToString() == "1" && Convert.ToDecimal(dr["VipPrice"]) != -1)
                    {

                        ((MobileControls.TextControl)FindControl("TBPrice")).Text = DataFormat.CutZero(dr["VipPrice"]).ToString();
                    }
                    if (dr["Flag"].ToString() == "0" && Convert.ToDecimal(dr["VipDiscount"]) != -1)
                    {
                        ((MobileControls.TextControl)FindControl("TBDiscount")).Text = DataFormat.CutZero(dr["VipDiscount"]).ToString();
                    }
                }
                break;
            case AccountTtype.HHuang:
                if (HiddenVariables["vip"] != null)
                {
                    string vipno = ((MobileControls.TextControl)this.FindControl("TBVip")).Text;
                    DataRow dr = BillOperation.GetVipDiscount(App.GetConStr(), App.LoginAccountTtype, vipno, ((PType)Session.Contents["ptype"]).TypeId);
                    if (dr == null)
                    {
                        return;
                    }
                    // HHuang stores the discount as a percentage, so 95 becomes 0.95 before
                    // CutZero.
                    decimal d = (Convert.ToDecimal(dr["discount"]) / 100);

                    d = DataFormat.CutZero(d);
                    ((MobileControls.TextControl)this.FindControl("TBDiscount")).Text = d.ToString();
                }
                break;
            default:
                break;
        }
    }

    //回到单据首页
    protected void CommandReturnHead_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// Maps a price mode to a type number: 0 and 1 both give 5, and any other n gives n + 4, so 2
    /// gives 6 and 4 gives 8.
    /// </summary>
    protected static int DealWithV3PriceType(int typeMode)
    {
        if (typeMode == 0)
            return 5;
        else
            return typeMode + 4;
    }
    protected static string DealWithV3PriceTypeStr(int typeMode)
    {
        string priceType = "";
        // Modes 0 (accounting cost) and 1 (latest purchase cost) share preprice1, and 2 to 4 map
        // to preprice2 to preprice4; any other mode returns an empty string.
        switch (typeMode)
        {
            case 0://会计核算成本
            case 1://最近采购成本
                priceType = "preprice1";
                break;
            case 2://批发价
                priceType = "preprice2";
                break;
            case 3://零售价
                priceType = "preprice3";
                break;
            case 4:
                priceType = "preprice4";
                break;
            default:
                break;
        }
        return priceType;
    }
    public static void IniPtypeSel(MobileControls.ObjectList list, string priceMode)
    {
        switch (App.LoginAccountTtype)
        {
            // HHuang shows four columns and binds field 7 to the column named by priceMode,
            // renaming it "price"; the indexes rely on the markup's field order.
            case AccountTtype.HHuang:
                list.TableFields = "No;UserCode;FullName;OrderQty";
                MobileControls.ObjectListField fldPrice = new MobileControls.ObjectListField();
                list.Fields[7].DataField = priceMode;
                list.Fields[7].Name = "price";
                break;
            case AccountTtype.V3:
                // V3 shows five columns and binds field 6 to Qty.
                list.TableFields = "No;UserCode;FullName;OrderQty;FactQty";
                list.Fields[6].DataField = "Qty";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 检查是否可以保存单据
    /// </summary>
    /// <returns></returns>
    protected static bool CanSave(bool betaVertion, ref string error)
    {

        // A beta build skips the registration check; otherwise MobileClassLibrary.Reg.CanSaveBill
        // decides. The error argument is not written.
        return betaVertion || MobileClassLibrary.Reg.CanSaveBill(50, App.GetConStr(), App.LoginAccountTtype);

    }

    #endregion

    /// <summary>
    /// The upper bound LimitMaxValue applies to both quantity boxes.
    /// </summary>
    protected const decimal TBQtyMax = 1000000000;


    protected override void RaisePostBackEvent(IPostBackEventHandler sourceControl, string eventArgument)
    {
        // Defaults are filled before the base class raises the control's event, so the command's
        // own handler already sees the default quantity, tax and discount.
        GetDefaultConfig(sourceControl, eventArgument);
        base.RaisePostBackEvent(sourceControl, eventArgument);
    }
    /// <summary>
    /// 获取默认配置信息
    /// 采购单：
    ///       数量=批发预设数量配置
    ///       税率=
    /// 销售单：
    ///         数量=零售预设数量配置
    ///         折扣=VIP折扣
    /// 点击触发按钮获取的条件：点击确认按钮或保存按钮
    /// </summary>
    /// <param name="sourceControl"></param>
    /// <param name="eventArgument"></param>
    public void GetDefaultConfig(IPostBackEventHandler sourceControl, string eventArgument)
    {
        // Only Command controls qualify, and only on cg, xk or xd bills when the command is
        // CommandEntryCode or CommandP.
        if (sourceControl is MobileControls.Command)
        {
            MobileControls.Command command = (MobileControls.Command)sourceControl;
            string billType = "";
            if (HttpContext.Current.Request.QueryString["billtype"] != null)
            {
                billType = HttpContext.Current.Request.QueryString["billtype"].ToLower();
            }
            if (billType == "cg" || billType == "xk"
                    || billType == "xd")
            {
                if (command.ID == "CommandEntryCode" || command.ID == "CommandP")
                {
                    MobileControls.TextControl txtQty = null;
                    //获取数量文本框，默认未双单位
                    if (!App.LoginUser.HasTwoUnits)
                        txtQty = (MobileControls.TextControl)FindControl("TBQty");
                    else
                    {
                        // With two units, V3 and hh2005 still use TBQty and other versions use
                        // txtNum, and QFBJ is forced back to TBQty. This choice differs from
                        // ValidateTableBody's, which depends on HHuang rather than V3.
                        if (App.LoginAccountTtype == AccountTtype.V3 || App.softVertion == SoftVersion.hh2005)
                        {
                            txtQty = (MobileControls.TextControl)FindControl("TBQty");
                        }
                        else
                        {
                            txtQty = (MobileControls.TextControl)FindControl("txtNum");
                        }
                        //QFBJ账套的数量依然使用TBQty
                        if (App.LoginAccountTtype == AccountTtype.QFBJ)
                        {
                            txtQty = (MobileControls.TextControl)FindControl("TBQty");
                        }
                    }
                    if (txtQty != null)
                    {
                        // A configured amount of "0" means no default, so the box is left alone;
                        // otherwise, for example, "5" replaces whatever quantity was typed.
                        if (billType == "cg" && App.LoginUser.DefaultPurchaseAmount != "0")
                        {
                            txtQty.Text = App.LoginUser.DefaultPurchaseAmount;
                        }
                        if ((billType == "xk" || billType == "xd") && App.LoginUser.DefaultSaleAmount != "0")
                        {
                            txtQty.Text = App.LoginUser.DefaultSaleAmount;
                        }
                    }
                    //默认税率17
                    if (App.LoginAccountTtype == AccountTtype.QFBJ
                            || App.LoginAccountTtype == AccountTtype.CMSQ)
                    {
                        // The tax box is filled only when it exists and is visible, and the value
                        // is overwritten on each qualifying command.
                        MobileControls.TextControl txtTax = (MobileControls.TextControl)FindControl("txtTax");
                        if (txtTax != null && txtTax.Visible == true)
                            txtTax.Text = "17";
                    }
                    //默认折扣1，HHuang账套优先使用VIP折扣
                    MobileControls.TextControl txtDis = (MobileControls.TextControl)FindControl("TBDiscount");
                    if (txtDis != null && txtDis.Visible == true)
                    {
                        // HHuang prefers the ViewState VIP discount when one is set; every other
                        // account type resets the discount to "1" on each qualifying command.
                        if (App.LoginAccountTtype == AccountTtype.HHuang)
                        {
                            if (string.IsNullOrEmpty(VipDiscount))
                            {
                                txtDis.Text = "1";
                            }
                            else
                            {
                                txtDis.Text = VipDiscount.Trim();
                            }

                        }
                        else
                        {
                            txtDis.Text = "1";
                        }
                    }
                }

            }
        }
    }
}
