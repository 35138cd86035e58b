/*
 * Drives a multi-form mobile page for entering a sales bill. The header form collects the date,
 * the BType, EType and KType entries and a comment, and the body form builds the line items that
 * are saved together as one bill. Lookups go through BLLByQF: one match fills the fields at once,
 * and several matches switch ActiveForm to a list whose selection is handled in BaseSelEd. Chosen
 * header entries live in Session, line items in ptypeDt (whose last row holds the totals), and
 * per-line unit data in ViewState["hsTable"] keyed by line number. HiddenVariables "Modify" and
 * "RowNow" decide whether the next add appends a line or replaces one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Collections;
using Model;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI.MobileControls;
using MobileClassLibrary;


/// 销售单

public partial class MobileWeb_Bill_SaleBillByQf : GoodsBill, System.Web.SessionState.IRequiresSessionState
{
 
    #region 属性
    //自定义
    const int digits = 2;
    #endregion

    /// <summary>
    /// ChooseDate日历控件切换到选择日期
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        // Switching ActiveForm is the only navigation on this mobile page; the chosen date comes
        // back through Calendar1_SelectionChanged.
        ActiveForm = FormDate;
    }
    /// <summary>
    /// 选择了日期，切换到销售单表头
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Writes the short date string that CommandConfirm_Click later normalizes and parses.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        //日期选择完切换到销售单表头
        ActiveForm = FormHead;
    }
    /// <summary>
    /// ChooseArrDate日历控件切换到选择日期
    /// </summary>
    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        ActiveForm = FormArrDate;
    }
    /// <summary>
    /// 选择了日期，切换到销售单表头
    /// </summary>
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        //日期选择完切换到销售单表头
        ActiveForm = FormHead;
    }
    /// 切换到销售单表头
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }
    /// 切换到销售单表体
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
        // The VIP field is kept only when the "vip" hidden variable exists; otherwise it is
        // blanked each time the body form is shown.
        if (!HiddenVariables.Contains("vip"))
            TBVip.Text = "";

    }
    /// <summary>
    /// 表头及表体tabstrip标题及header
    /// </summary>
    protected void FormIni(object sender, EventArgs e)
    {
        // Both the header form and the body form carry the same pair of tab commands, so all four
        // captions are set together.
        this.Commandhead.Text = "销售单表头";
        this.Commandbody.Text = "销售单表体";
        this.Commandhead1.Text = "销售单表头";
        this.Commandbody1.Text = "销售单表体";
    }
    #region 按钮事件

    /// <summary>
    /// Looks up a product by the code typed into TBBar and follows the same rule as SelBase_Click:
    /// no rows shows a message, one row fills the body fields, and several rows open the product
    /// list.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        string codebar = TBBar.Text.Trim();
        // Product lookup is refused until the header checks in CheckInfoBeforeSelP pass, and the
        // user is sent back to the header form.
        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }

        // The result goes into the shared dt field, which SelBase_Click also overwrites.
        dt = BLLByQF.GetPtypeByBarCode(codebar);

        PtypeList.DataSource = dt;
        DataFormat.LiteDt(dt);
        PtypeList.DataBind();
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            // Tax is rounded to the two places held in digits.
            txtTax.Text = NumberUtils.toRoundTrz(dt.Rows[0]["ltax"].ToString(), digits);

            txtStandard.Text = dt.Rows[0]["Standard"].ToString();
            // SetUnitPrice takes the whole table here and a list event in BaseSelEd, so it must
            // accept either source.
            SetUnitPrice(dt);
        }
        else if (dt.Rows.Count > 1)
        {
            ActiveForm = FormPtype;
        }

    }
    /// <summary>
    /// 单据表头——经手人全选Button的Click触发的事件
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        // mess is declared empty and is only read after the product lookup.
        string mess = "";

        // bt starts as KType and is replaced by whichever command raised the click, chosen by the
        // sender's control ID.
        BaseType bt = BaseType.KType;
        string key = "";

        switch (((System.Web.UI.MobileControls.Command)sender).ID)
        {
            case "CommandE":
                bt = BaseType.EType;
                key = TBE.Text.Trim();
                // The employee list is fetched without the typed key, so every employee is
                // returned and key is not used for the query.
                dt = BLLByQF.GetEmployee();
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                bt = BaseType.BType;
                key = TBBtype.Text.Trim();
                dt = BLLByQF.GetBtype(key);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                bt = BaseType.KType;
                key = TBStock.Text.Trim();
                dt = BLLByQF.GetStock(key);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                bt = BaseType.PType;
                key = TBPtype.Text.Trim();
                // Same header precondition as the barcode lookup; on failure nothing is bound and
                // the header form is shown.
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;
                }
                dt = BLLByQF.GetPtypeByPYName(key);
                if (mess != "")
                {
                    Common.MessageBox(mess);
                    ActiveForm = FormBody;
                    return;
                }

                DataFormat.LiteDt(dt);
                PtypeList.DataSource = dt;
                PtypeList.DataBind();
                break;
        }
        // The row count of whichever table the branch above loaded decides the outcome: zero shows
        // "no record", one fills the field directly, more opens the matching list form.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            switch (bt)
            {
                case BaseType.EType:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    // The chosen entry is stored in Session under the key that
                    // CommandConfirm_Click and the batch and location lookups later read.
                    this.Session["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.EType); ;
                    break;
                case BaseType.BTypeRePlace:
                    break;
                case BaseType.BType:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    {
                        BType b = (BType)BaseConvert.GetBase(dt.Rows[0], BaseType.BType);
                        this.Session["btype"] = b;
                        // The business entry's discount is shown after CutZero formatting.
                        LabelDiscount.Text = DataFormat.CutZero(b.Discount).ToString();
                    }
                    break;
                case BaseType.KType:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    this.Session["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.KType);
                    break;
                case BaseType.PType:
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    txtTax.Text = NumberUtils.toRoundTrz(dt.Rows[0]["ltax"].ToString(), digits);

                    txtStandard.Text = dt.Rows[0]["Standard"].ToString();
                    SetUnitPrice(dt);
                    break;
            }

        }
        else if (dt.Rows.Count > 1)
        {
            switch (bt)
            {
                case BaseType.EType:
                    ActiveForm = FormE;
                    break;
                case BaseType.BTypeRePlace:
                    break;
                case BaseType.BType:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.KType:
                    ActiveForm = FormStock;
                    break;
                case BaseType.PType:
                    ActiveForm = FormPtype;
                    break;
            }
        }
    }
    /// <summary>
    /// 选择按钮）选择事件处理
    /// </summary>
    /// 经手人、业务类型、仓库、品牌型号
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        // Handles a pick from any of the four lists. Each branch copies the chosen row into the
        // text box and Session (or the body fields), and the code after the switch returns to the
        // header form, or to the body form for a product pick.
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                // Column index 3 of the list item is what the text box shows; the Session object
                // gets TypeId and FullName by name.
                TBE.Text = e.ListItem[3];
                EType etype = new EType();
                etype.TypeId = e.ListItem["TypeId"].ToString();
                etype.FullName = e.ListItem["FullName"].ToString();
                this.Session["etype"] = etype;

                break;
            case "BtypeList":
                TBBtype.Text = e.ListItem[3];
                BType btype = new BType();
                btype.TypeId = e.ListItem["TypeId"].ToString();
                btype.FullName = e.ListItem["FullName"].ToString();
                this.Session["btype"] = btype;

                // btype here is newly built and only TypeId and FullName are set on it, so the
                // label shows whatever Discount the new object holds.
                LabelDiscount.Text = DataFormat.CutZero(btype.Discount).ToString();
                //加载价格类型
                if (App.LoginAccountTtype == AccountTtype.Normal)
                {
                    // The price type is kept only for Normal accounts, taken from column index 4
                    // of the picked row.
                    HiddenVariables["PriceType"] = e.ListItem[4];

                }
                break;
            case "StockList":
                TBStock.Text = e.ListItem[3];
                KType ktype = new KType();
                ktype.FullName = e.ListItem["FullName"].ToString();
                ktype.TypeId = e.ListItem["TypeId"].ToString();
                this.Session["ktype"] = ktype;
                break;
            case "PtypeList":
                TBBar.Text = e.ListItem["EntryCode"];
                TBPtype.Text = e.ListItem["FullName"];

                // The price selector is reset to hold only Unit1 before SetUnitPrice runs, so a
                // second unit from a previous product does not linger.
                SelectionListPrice.Items.Clear();
                SelectionListPrice.Items.Add(e.ListItem["Unit1"]);
                SelectionListPrice.SelectedIndex = 0;

                txtStandard.Text = e.ListItem["Standard"].ToString();
                // Price is rounded to 4 places and tax to 2, so a recprice of 12.34567 shows as
                // 12.3457.
                TBPrice.Text = NumberUtils.toRoundTrz(e.ListItem["recprice"].ToString(), 4);
                txtTax.Text = NumberUtils.toRoundTrz(e.ListItem["ltax"].ToString(), 2);
                // TypeId is kept in ViewState so it survives postbacks on this page.
                this.ViewState["TypeId"] = e.ListItem["TypeId"].ToString();

                SetUnitPrice(e);
                break;
            default:
                break;
        }
        if (((ObjectList)sender).ID != "PtypeList")
        {
            ActiveForm = FormHead;
        }
        else//如果点击的是选择商品中的一个ptypelist
            ActiveForm = FormBody;
    }
    /// <summary>
    /// 加入到表格中
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // Adds the entered line to ptypeDt, or replaces the line being edited when Modify is "T",
        // then rebinds the grid and clears the body fields.
        if (!ValidateTableBody())
        {
            return;
        }
        int rownow = 0;
        // GTypeID and the batch number are filled only by BatchOrderList_ItemSelect, so a batch
        // must be picked before any line can be added.
        if (String.IsNullOrEmpty(txtGTypeID.Text.Trim()) || String.IsNullOrEmpty(txtBH.Text.Trim()))
        {
            Common.MessageBox("批号不能为空，请选择！");
            return;
        }
        // GetDetails must run before the Modify branch because it also reads Modify and RowNow to
        // number the row.
        DataRow dr = GetDetails();
        this.PtypeLists2.DataSource = ptypeDt;
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            // rownow is captured but not used later in this branch.
            rownow = ptypeDt.Rows.Count;
            MobileTable.AddTotalInfo(ptypeDt, dr, false, 0);
            //添加后重新赋值
            PtypeLists2.DataBind();

        }
        else //修改
        {
            rownow = Convert.ToInt32(HiddenVariables["RowNow"]);
            dr["No"] = rownow + 1;
            // Replaces the row at index rownow; No is the 1-based line number, so index 2 gets No
            // 3.
            MobileTable.AddTotalInfo(ptypeDt, dr, true, rownow);
            //添加后重新赋值
            PtypeLists2.DataBind();
            HiddenVariables["Modify"] = "F";  //modify false
        }
        // The bound table is stored in ViewState so CommandDel_Click can rebind it on a later
        // postback.
        this.ViewState["PtypeList"] = this.PtypeLists2.DataSource;
        ClearPtype();
        // Rows.Count minus 2 is the index of the last item row because the totals row is last:
        // three items plus totals gives 4 rows and RowNow 2.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
    }
    /// <summary>
    /// 删除行--选择ptypelist中某行数据切换到焦点里
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        // Loads the picked grid row back into the body fields and sets Modify to "T", so the next
        // Add replaces that row and Delete removes it.
        ClearPtype();

        // Clearing first also resets Modify and RowNow, so picking the totals row leaves the form
        // in append mode.
        int rownow = PtypeLists2.SelectedIndex;
        //最后一行不可选择
        if (rownow == PtypeLists2.Items.Count - 1)
        {
            return;
        }
        TBBar.Text = ptypeDt.Rows[rownow]["EntryCode"].ToString();
        TBPtype.Text = ptypeDt.Rows[rownow]["FullName"].ToString();
        TBPrice.Text = ptypeDt.Rows[rownow]["recPrice"].ToString();
        TBQty.Text = ptypeDt.Rows[rownow]["Qty"].ToString();
        TBDiscount.Text = ptypeDt.Rows[rownow]["Discount"].ToString();
        TBTotal.Text = ptypeDt.Rows[rownow]["Total"].ToString();
        HiddenVariables["RowNow"] = rownow.ToString();

        HiddenVariables["Modify"] = "T";

        txtBH.Text = ptypeDt.Rows[rownow]["jobNumber"].ToString();
        txtStandard.Text = ptypeDt.Rows[rownow]["Standard"].ToString();
        txtValidityPeriod.Text = ptypeDt.Rows[rownow]["ValidityPeriod"].ToString();
        txtStockUniqueID.Text = ptypeDt.Rows[rownow]["StockUniqueID"].ToString();
        txtOutFactoryDate.Text = ptypeDt.Rows[rownow]["OutFactoryDate"].ToString();
        txtGTypeID.Text = ptypeDt.Rows[rownow]["GTypeID"].ToString();
        txtTax.Text = ptypeDt.Rows[rownow]["Tax"].ToString();
        txtSHHW.Text = ptypeDt.Rows[rownow]["shhw"].ToString();
        txtSHHWID.Text = ptypeDt.Rows[rownow]["shhwID"].ToString();

        Hashtable ht;
        // The unit map is created on first use so the lookup below never reads a missing ViewState
        // entry.
        if (this.ViewState["hsTable"] == null)
        {
            ht = new Hashtable();
            this.ViewState["hsTable"] = ht;
        }
        else
            ht = (Hashtable)this.ViewState["hsTable"];
        // The unit data saved by GetDetails is found by the row's No value and is used to rebuild
        // the price/unit selector.
        UnitNumByQF du = (UnitNumByQF)ht[ptypeDt.Rows[rownow]["No"]];

        ProductCommonByQf.SetPtypeToSession(ptypeDt.Rows[rownow]);
        ProductCommonByQf.SetDUnit(du, SelectionListPrice);
    }
    /// <summary>
    /// 删除某行数据信息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // Removes the row at RowNow and then renumbers the unit map so its keys again run 1..n in
        // line order.
        MobileTable.DelRowInfo(ptypeDt, Convert.ToInt32(HiddenVariables["RowNow"]));
        if (this.ViewState["hsTable"] != null)
        {
            Hashtable ht = (Hashtable)this.ViewState["hsTable"];
            // Map keys are 1-based line numbers, hence RowNow plus one.
            int delNo = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
            int i = 1;
            Hashtable htnew = new Hashtable();
            List<object> keys = new List<object>();
            foreach (object k in ht.Keys)
                if (Convert.ToInt32(k) != delNo) keys.Add(k);
            keys.Sort((a, b) => Convert.ToInt32(a).CompareTo(Convert.ToInt32(b)));
            foreach (object k in keys)
            {
                // Each remaining entry is copied into htnew in line order under the next number.
                UnitNumByQF du = (UnitNumByQF)ht[k];
                htnew.Add(Convert.ToString(i++), du);
            }

            this.ViewState["hsTable"] = htnew;
        }

        // The table stored by CommandAdd_Click is rebound if present; otherwise the grid keeps its
        // current source.
        if (this.ViewState["PtypeList"] != null)
        {
            PtypeLists2.DataSource = (DataTable)this.ViewState["PtypeList"];
        }
        PtypeLists2.DataBind();
        HiddenVariables["Modify"] = "F";
        // After deleting, the form returns to append mode aimed at the new last item row.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        ClearPtype();
    }
    /// <summary>
    /// 清除
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    /// <summary>
    /// 单据录入完成注释后的页面，最后确认！
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        //判断表头数据的输入
        bool res = ValidateTableHeader();
        // Saves the whole bill. Header checks run first, then required data, then at least one
        // item row, then the entry limit, and only then is the Bill built.
        if (!res)
        {
            return;
        }

        //验证完整性数据
        string str = VidateRequredData();
        if (str != "")
        {
            Common.MessageBox("表头信息输入不完整！");
            return;
        }
        // The grid always holds the totals row, so fewer than two items means no product line.
        if (PtypeLists2.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }

        //检查是否超过入单数量
        string mes = "";
        // CanSave receives the application's registration flag; when it fails, the user is
        // redirected to the start page and nothing is saved.
        if (!CanSave(Convert.ToBoolean(Application["IsReg"]), ref mes))
        {
            Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            Common.Redirect("~/Default.aspx");
            return;
        }

        // The date text is normalized before parsing so DateTime.Parse below gets a value it can
        // read; the bill stores it as yyyy-MM-dd.
        TBDate.Text = MobileClassLibrary.BillOperation.DealWithDate(TBDate.Text);
        Model.Bill bill = new Model.Bill();
        bill.BillCode = TBCode.Text;
        bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        bill.BillName = "销售单";

        //ywy
        bill.BtypeId = ((BType)this.Session["btype"]).TypeId;

        //jsr
        bill.CheckE = ((User)this.Session["CurUser"]).TypeId;

        //jsr
        EType etype;
        // With no employee chosen, the bill is saved with EtypeId "0".
        if (Session.Contents["etype"] != null)
        {
            etype = (EType)Session.Contents["etype"];
        }
        else
        {
            etype = new EType();
            etype.TypeId = "0";
        }
        bill.EtypeId = etype.TypeId;

        bill.Explain = "";
        bill.Comment = TBComment.Text;

        //asr
        bill.KtypeId = ((KType)this.Session["ktype"]).TypeId;
        //Vip此处无vip

        decimal snne = new decimal(0);
        // Loops stop before the last row because it is the totals row; rows with no TaxTotal value
        // are skipped in the money sum.
        for (int i = 0; i < (ptypeDt.Rows.Count - 1); i++)
        {
            if (Common.HasValue(ptypeDt.Rows[i]["TaxTotal"]))
                snne += Convert.ToDecimal(ptypeDt.Rows[i]["TaxTotal"]);
        }
        bill.TotalMoney = snne;
        // Total quantity is read from the totals row rather than summed here.
        bill.TotalQty = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Qty"]);

        // One body per item row, so the array is one shorter than the table.
        BillBody[] billBodys = new BillBody[ptypeDt.Rows.Count - 1];
        for (int i = 0; i < (ptypeDt.Rows.Count - 1); i++)
        {
            billBodys[i] = new BillBody();
            billBodys[i].BillNumberID = 0;
            billBodys[i].ChvPTypeID = ptypeDt.Rows[i]["PTypeId"].ToString();
            billBodys[i].Comment = "";
            billBodys[i].Discount = Convert.ToDecimal(ptypeDt.Rows[i]["Discount"]);
            billBodys[i].Flag = 0;
            billBodys[i].Price = Convert.ToDecimal(ptypeDt.Rows[i]["recPrice"]);
            billBodys[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]);
            billBodys[i].ReachQty = 0;
            billBodys[i].Total = Convert.ToDecimal(ptypeDt.Rows[i]["Total"]);
            billBodys[i].StockUniqueID = ptypeDt.Rows[i]["StockUniqueID"].ToString();
            billBodys[i].OutFactoryDate = ptypeDt.Rows[i]["OutFactoryDate"].ToString();
            billBodys[i].JobNumber = ptypeDt.Rows[i]["JobNumber"].ToString();
            billBodys[i].ValidityPeriod = ptypeDt.Rows[i]["ValidityPeriod"].ToString();
            // The body's GTypeID comes from the shhwID column, not the GTypeID column.
            billBodys[i].GTypeID = ptypeDt.Rows[i]["shhwID"].ToString();
            billBodys[i].ProviderID = ptypeDt.Rows[i]["ProviderID"].ToString();
            billBodys[i].GoodsOrder = ptypeDt.Rows[i]["GoodsOrder"].ToString();
            billBodys[i].OperCostPrice = ptypeDt.Rows[i]["OperCostPrice"].ToString();

            // The line's unit is compared with unit1 and unit2 to find which one was sold in;
            // u1Unit is computed but not used later.
            bool u1Unit = (ptypeDt.Rows[i]["unit1"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim());
            bool u2Unit = (ptypeDt.Rows[i]["unit2"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim());
            int u2u1Tab = 1;
            // Lines sold in unit2 are converted to unit1 amounts: with UnitRate1 12, 2 units at
            // 120 become 24 at 10, and IsUnitTow is set to 2.
            if (u2Unit)
            {
                u2u1Tab = 2;
                billBodys[i].Price = billBodys[i].Price / Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
                billBodys[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]) * Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            }
            billBodys[i].Tax = decimal.Parse(ptypeDt.Rows[i]["tax"].ToString());
            // Tax is a percentage: price 10 with tax 13 gives TaxPrice 11.3, and qty 3 gives
            // TaxTotal 33.9 (not rounded here).
            billBodys[i].TaxPrice = billBodys[i].Price + ((billBodys[i].Price) * (billBodys[i].Tax / 100));
            billBodys[i].TaxTotal = billBodys[i].TaxPrice * billBodys[i].Qty;
            billBodys[i].IsUnitTow = u2u1Tab;
        }
        if (BLLByQF.SaveBill(bill, billBodys))
        {
            Common.MessageBox("保存成功！");

            // Redirect and the trial counter run only after a successful save; a failed save keeps
            // the page and its data.
            Common.Redirect("../Main.aspx");
            Common.AddTrialBillNum();
            return;
        }
        Common.MessageBox("表体保存失败！");
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// 清空整张单据所有数据
    /// </summary>
    protected void ClearBill()
    {
        // Emptying the table also removes the totals row, so AddTotalInfo is called with no row to
        // restore it before rebinding.
        this.ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeLists2.DataBind();
        TBBtype.Text = "";
        TBComment.Text = "";
        //清除单据编号
        //(销售单)单据编码
        System.Web.UI.MobileControls.TextBox LblCode = ((System.Web.UI.MobileControls.TextBox)this.FindControl("TBCode"));
        // A fresh bill code is generated for the current time and account type.
        LblCode.Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);
    }
    private void ClearPtype()
    {
        // Clears every control on the body form and returns to append mode aimed at the last item
        // row.
        Common.CtrContextClear(FormBody.Controls);
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }
    /// <summary>
    /// 设置价格和折扣
    /// </summary>
    private void SetUnitPrice(object obj)
    {
        // The three calls are passed the same source object, either the lookup table or a list
        // selection event.
        ProductCommonByQf.SetPtypeToSession(obj);
        ProductCommonByQf.SetDUnit(obj, SelectionListPrice);
        ProductCommonByQf.SetSalePriceByCtr(TBPrice, obj);
    }
    /// <summary>
    /// 获取一条信息(保存datatable序列)
    /// </summary>
    /// <returns>获取数据行</returns>
    private DataRow GetDetails()
    {
        // Builds, but does not add, the row for the current body fields; it also records the
        // line's unit data in ViewState["hsTable"] under the row's No.
        DataRow dr = ptypeDt.NewRow();
        dr["PTypeId"] = ((PType)this.Session["ptype"]).TypeId;
        dr["UserCode"] = ((PType)this.Session["ptype"]).UserCode;
        dr["FullName"] = ((PType)this.Session["ptype"]).FullName;
        dr["recPrice"] = TBPrice.Text;
        dr["Price"] = ((PType)this.Session["ptype"]).Price;
        dr["Qty"] = TBQty.Text;
        // Empty tax and discount are written back as "1", so the shown fields match what is
        // stored.
        if (string.IsNullOrEmpty(txtTax.Text.Trim())) { txtTax.Text = "1"; }
        if (string.IsNullOrEmpty(TBDiscount.Text.Trim())) { TBDiscount.Text = "1"; }
        dr["Discount"] = TBDiscount.Text;
        dr["tax"] = txtTax.Text;
        dr["jobNumber"] = txtBH.Text;
        dr["EntryCode"] = TBBar.Text;
        dr["unit"] = lblUnit.Text;
        dr["unit1"] = SelectionListPrice.Items[0].Text;
        dr["UnitRate1"] = "1";
        // A second unit exists only when the selector holds two items; otherwise UnitRate1 stays
        // "1" and unit2 is left unset.
        if (SelectionListPrice.Items.Count > 1)
        {
            dr["unit2"] = SelectionListPrice.Items[1].Text;
            dr["UnitRate1"] = ((PType)this.Session["ptype"]).UnitRate1;
        }
        dr["shhw"] = txtSHHW.Text;
        dr["shhwID"] = txtSHHWID.Text;
        dr["ValidityPeriod"] = txtValidityPeriod.Text;
        dr["OutFactoryDate"] = txtOutFactoryDate.Text;
        dr["StockUniqueID"] = txtStockUniqueID.Text;
        dr["GTypeID"] = txtGTypeID.Text;
        dr["Standard"] = txtStandard.Text;
        dr["OperCostPrice"] = txtOperCostPrice.Text;
        dr["GoodsOrder"] = txtGoodsOrder.Text;
        dr["ProviderID"] = txtProviderID.Text;
        //NO字段 
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            // For a new line, No is the count including the totals row, which equals its 1-based
            // position: two items plus totals gives No 3.
            dr["No"] = ptypeDt.Rows.Count;
        }
        else// 如果是修改，则要最Datatalbe的编辑行的No赋值
        {
            dr["No"] = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
        }

        //单位换算
        Hashtable ht;
        if (this.ViewState["hsTable"] == null)
        {
            ht = new Hashtable();
            this.ViewState["hsTable"] = ht;
        }
        else
            ht = (Hashtable)this.ViewState["hsTable"];

        UnitNumByQF du = new UnitNumByQF();
        du.SelectdUnit = lblUnit.Text;
        du.Unit1 = SelectionListPrice.Items[0].Text;

        if (SelectionListPrice.Items.Count > 1)
        {
            du.Unit2 = SelectionListPrice.Items[1].Text;
            du.UnitRate1 = ((PType)this.Session["ptype"]).UnitRate1;
        }
        // An existing entry for this No is overwritten when a line is edited; a new No is added.
        if (ht[dr["No"]] != null)
        {
            ht[dr["No"]] = du;
        }
        else
        {
            ht.Add(dr["No"], du);
        }

        decimal SalePrice = decimal.Parse(TBPrice.Text);
        decimal dTotalTax = decimal.Parse(TBQty.Text);
        // When the chosen unit is not Unit1, quantity and price are converted to Unit1 for the
        // taxed total: qty 2 at 120 with rate 12 gives 24 at 10, and 13% tax gives TaxTotal 271.2.
        if (du.SelectdUnit != du.Unit1)
        {
            dTotalTax = dTotalTax * ((PType)this.Session["ptype"]).UnitRate1;
            SalePrice = decimal.Parse(TBPrice.Text) / ((PType)this.Session["ptype"]).UnitRate1;
        }
        decimal TaxPrice = SalePrice + (SalePrice) * (decimal.Parse(txtTax.Text) / 100);
        dr["TaxTotal"] = decimal.Round(dTotalTax * TaxPrice, digits);

        //无列，qty和price和(必要时折算)
        dr["Total"] = decimal.Round((decimal.Parse(TBQty.Text) * decimal.Parse(TBPrice.Text) * decimal.Parse(TBDiscount.Text)), digits);
        return dr;
    }
    #endregion

    /// <summary>
    /// Lists the batches of the chosen product in the chosen stock and opens the batch form;
    /// nothing happens when no product is in Session.
    /// </summary>
    protected void CmdBH_Click(object sender, EventArgs e)
    {
        Label20.Text = "商品批次选择框(商品:" + TBPtype.Text + ")";
        if (((PType)this.Session["ptype"]) != null)
        {
            string tyPID = ((PType)this.Session["ptype"]).TypeId;
            string KtypeId = ((KType)this.Session["ktype"]).TypeId;
            DataTable dtBH = BLLByQF.Gp_SelectBatchOrder(tyPID, KtypeId);
            // When the second unit is selected, stock quantities are divided by UnitRate1 so they
            // read in that unit: 24 at rate 12 shows as 2.
            if (this.SelectionListPrice.SelectedIndex == 1)
            {
                for (int i = 0; i < dtBH.Rows.Count; i++)
                {
                    decimal rate = ((PType)this.Session["ptype"]).UnitRate1;
                    dtBH.Rows[i]["qty"] = Decimal.Parse(dtBH.Rows[i]["qty"].ToString()) / rate;
                    dtBH.Rows[i]["recqty"] = Decimal.Parse(dtBH.Rows[i]["recqty"].ToString()) / rate;
                }

            }
            DataFormat.LiteDtcz(dtBH);
            BatchOrderList.DataSource = dtBH;
            BatchOrderList.DataBind();

            ActiveForm = FormBH;
        }
    }
    protected void BatchOrderList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Fills the batch fields that CommandAdd_Click requires; both dates are reformatted as
        // short dates only when present.
        txtBH.Text = e.ListItem["JobNumber"].ToString();
        if (!string.IsNullOrEmpty(e.ListItem["OutFactoryDate"].ToString()))
        {
            txtOutFactoryDate.Text = DateTime.Parse(e.ListItem["OutFactoryDate"].ToString()).ToShortDateString();
        }
        if (!string.IsNullOrEmpty(e.ListItem["ValidityPeriod"].ToString()))
        {
            txtValidityPeriod.Text = DateTime.Parse(e.ListItem["ValidityPeriod"].ToString()).ToShortDateString();
        }

        txtStockUniqueID.Text = e.ListItem["StockUniqueID"].ToString();
        // The batch's GTypeID is also written into the location ID field, which is the value saved
        // as the body's GTypeID.
        txtGTypeID.Text = e.ListItem["GTypeID"].ToString();
        txtSHHWID.Text = e.ListItem["GTypeID"].ToString();
        txtSHHW.Text = e.ListItem["Gfullname"].ToString();
        txtProviderID.Text = e.ListItem["ProviderID"].ToString();
        txtOperCostPrice.Text = e.ListItem["OperCostPrice"].ToString();
        txtGoodsOrder.Text = e.ListItem["GoodsOrder"].ToString();
        ActiveForm = FormBody;
    }
    #region 货号
    protected void CmdSHHW_Click(object sender, EventArgs e)
    {
        // The location list needs a chosen stock; without one the click does nothing and the form
        // stays.
        if (this.Session["ktype"] != null)
        {
            ActiveForm = FormSHHW;
            string KtypeId = ((KType)this.Session["ktype"]).TypeId;
            DataTable dtSHHW = BLLByQF.GetSHHW(KtypeId);
            SHHWList.DataSource = dtSHHW;
            SHHWList.DataBind();
        }
    }
    protected void SHHWList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The picked location's name and ID go into the fields that GetDetails copies into the
        // row.
        txtSHHW.Text = e.ListItem["fullname"].ToString();
        txtSHHWID.Text = e.ListItem["typeid"].ToString();
        ActiveForm = FormBody;
    }
    #endregion
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        // The selected item's value becomes the price and its text becomes the unit label, which
        // GetDetails compares with Unit1 to decide on conversion.
        if (SelectionListPrice.Selection != null)
        {
            TBPrice.Text = SelectionListPrice.Selection.Value;
            string pTypeId = ((PType)this.Session["ptype"]).TypeId;
            string btypeId = ((BType)this.Session["btype"]).TypeId;
            lblUnit.Text = SelectionListPrice.Selection.Text;

        }
        ActiveForm = FormBody;
    }
    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSetPrice;
    }


}
