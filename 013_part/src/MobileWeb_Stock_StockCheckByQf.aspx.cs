/*
 * Drives a multi-form mobile page that builds a stock count bill: a header with date, employee and
 * stock, and a body of product rows with batch, dates, location and quantity. Each handler
 * switches ActiveForm to move between the header, the body and the pick-list forms. Employee,
 * stock and product choices are kept as objects in Session under "etype", "ktype" and "ptype", and
 * any handler that needs them reads them from there. Body rows build up in ptypeDt, and the
 * "RowNow" and "Modify" hidden variables record whether the next Add appends a row or replaces the
 * selected one. CommandConfirm_Click turns the header and rows into a Bill and a BillBody array
 * and saves them through one of two BLLByQF calls, chosen by whether the first drDownHW item is
 * selected.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Model;
using MobileControls = System.Web.UI.MobileControls;

public partial class MobileWeb_Stock_StockCheckByQf : GoodsBill
{
    private const int digits = 2;
    /// <summary>
    /// Opens the date-picking form; Calendar1_SelectionChanged writes the chosen date back and
    /// returns to the header.
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormDate;
    }
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // ToShortDateString follows the current culture, so CommandConfirm_Click later runs this
        // text through DealWithDate and DateTime.Parse before it formats it as yyyy-MM-dd.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }
    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        ActiveForm = FormArrDate;
    }
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
    }
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Puts the same header and body captions on both pairs of navigation commands.
    /// </summary>
    protected void FormIni(object sender, EventArgs e)
    {
        Commandhead.Text = "库存盘点录入表头";
        Commandbody.Text = "库存盘点录入表体";

        Commandhead1.Text = "库存盘点录入表头";
        Commandbody1.Text = "库存盘点录入表体";

    }
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        // Barcode entry path; the product name search goes through SelBase_Click instead.
        string txtInput = TBBar.Text.Trim();

        // Product lookups are gated by CheckInfoBeforeSelP; when it fails the user is sent back to
        // the header form and nothing is queried.
        if (!this.CheckInfoBeforeSelP())
        {
            this.ActiveForm = this.FormHead;
            return;
        }

        // The result goes into the shared dt field, which SelBase_Click also overwrites, so it
        // holds only the latest lookup.
        dt = BLLByQF.GetPtypeByBarCode(txtInput);

        PtypeList.DataSource = dt;
        // LiteDt runs on the same table object before DataBind, so the list binds whatever state
        // it leaves the table in.
        MobileClassLibrary.DataFormat.LiteDt(dt);
        PtypeList.DataBind();

        if (dt.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("无记录！");
            return;
        }
        // With exactly one match there is no list step: the fields, a one-item unit dropdown and
        // the Session "ptype" are filled directly. The "unit1" lookup matches the "Unit1" column
        // used elsewhere because DataTable column names are looked up case-insensitively.
        if (dt.Rows.Count == 1)
        {
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            this.drpUnit.Items.Clear();
            drpUnit.Items.Add(dt.Rows[0]["unit1"].ToString());
            this.txtStandard.Text = dt.Rows[0]["Standard"].ToString();
            MobileClassLibrary.PType p = new MobileClassLibrary.PType();
            p.FullName = dt.Rows[0]["FullName"].ToString();
            p.UserCode = dt.Rows[0]["UserCode"].ToString();
            p.TypeId = dt.Rows[0]["TypeId"].ToString();
            this.Session.Contents["ptype"] = p;
            return;
        }
        // With several matches the product list form is shown, and the user's pick is handled by
        // BaseSelEd.
        if (dt.Rows.Count > 1)
        {
            this.ActiveForm = this.FormPtype;
            return;
        }
    }
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string errInfo = "";
        MobileClassLibrary.BaseType type = MobileClassLibrary.BaseType.KType;
        string input = "";
        // One handler serves three lookup commands; the sender's ID picks the query, and type
        // records which one ran so the row-count handling below can fill the matching fields or
        // open the matching list.
        switch (((MobileControls.Command)sender).ID)
        {
            case "CommandE":
                type = MobileClassLibrary.BaseType.EType;
                input = this.TBE.Text.Trim();
                dt = BLLByQF.GetEmployee(input);
                MobileClassLibrary.DataFormat.LiteDt(dt);
                EList.DataSource = dt;           //绑定数据源
                this.EList.DataBind();
                break;
            case "CommandK":
                type = MobileClassLibrary.BaseType.KType;
                input = this.TBStock.Text.Trim();

                dt = BLLByQF.GetStock(input);

                MobileClassLibrary.DataFormat.LiteDt(dt);
                this.StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                type = MobileClassLibrary.BaseType.PType;
                input = this.TBPtype.Text.Trim();
                // The name search is gated by the same header check as the barcode entry.
                if (!this.CheckInfoBeforeSelP())
                {
                    this.ActiveForm = this.FormHead;
                    return;
                }
                dt = BLLByQF.GetPtypeByPYName(input);

                if (errInfo != "")
                {
                    MobileClassLibrary.Common.MessageBox(errInfo);
                    this.ActiveForm = this.FormBody;
                    return;
                }
                MobileClassLibrary.DataFormat.LiteDt(dt);
                PtypeList.DataSource = dt;
                PtypeList.DataBind();
                break;

        }
        #region 指定类型错误的处理，而无需重新查询
        // No match shows a message and keeps the current form; the text the user typed stays in
        // place.
        if (dt.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("无记录！");
            return;
        }
        // A single match is applied at once, writing the same fields and Session object that
        // BaseSelEd writes when an item is picked from a list.
        if (dt.Rows.Count == 1)
        {
            MobileClassLibrary.BaseType t = type;
            switch (t)
            {
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.EType:
                    this.TBE.Text = dt.Rows[0]["FullName"].ToString();
                    MobileClassLibrary.EType etype = new MobileClassLibrary.EType();
                    etype.TypeId = dt.Rows[0]["TypeId"].ToString();
                    etype.FullName = dt.Rows[0]["FullName"].ToString();
                    this.Session.Contents["etype"] = etype;
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.KType:
                    this.TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    MobileClassLibrary.KType k = new MobileClassLibrary.KType();
                    k.FullName = dt.Rows[0]["FullName"].ToString();
                    k.TypeId = dt.Rows[0]["TypeId"].ToString();
                    this.Session.Contents["ktype"] = k;
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.PType:
                    this.TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    this.TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    this.drpUnit.Items.Clear();
                    drpUnit.Items.Add(dt.Rows[0]["Unit1"].ToString());
                    this.txtStandard.Text = dt.Rows[0]["Standard"].ToString();
                    MobileClassLibrary.PType p = new MobileClassLibrary.PType();
                    p.FullName = dt.Rows[0]["FullName"].ToString();
                    p.UserCode = dt.Rows[0]["UserCode"].ToString();
                    p.TypeId = dt.Rows[0]["TypeId"].ToString();
                    this.Session.Contents["ptype"] = p;
                    break;
                default:
                    break;
            }
        }
        // For the three lookups above, several matches open FormE, FormStock or FormPtype, and the
        // choice returns through BaseSelEd.
        if (dt.Rows.Count > 1)
        {
            MobileClassLibrary.BaseType t = type;
            switch (t)
            {
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.ArrBillPiID:
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.BillPi:
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.EType:
                    this.ActiveForm = this.FormE;
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.BType:
                    this.ActiveForm = this.FormBtype;
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.KType:
                    this.ActiveForm = this.FormStock;
                    break;
                case (MobileClassLibrary.BaseType)MobileClassLibrary.BaseType.PType:
                    this.ActiveForm = this.FormPtype;
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
    /// <summary>
    /// Receives the selection from any of the three pick lists and stores the chosen record both in
    /// the visible text box and as a Session object that later handlers cast and read.
    /// </summary>
    protected void BaseSelEd(object sender, MobileControls.ObjectListSelectEventArgs e)
    {
        switch (((MobileControls.ObjectList)sender).ID)
        {
            case "EList":
                // The employee and stock text come from the field at position 3 of the list item,
                // while the Session object uses the named TypeId and FullName fields.
                this.TBE.Text = e.ListItem[3];
                MobileClassLibrary.EType etype = new MobileClassLibrary.EType();
                etype.TypeId = e.ListItem["TypeId"].ToString();
                etype.FullName = e.ListItem["FullName"].ToString();
                this.Session.Contents["etype"] = etype;
                break;
            case "StockList":
                this.TBStock.Text = e.ListItem[3];
                MobileClassLibrary.KType k = new MobileClassLibrary.KType();
                k.FullName = e.ListItem["FullName"].ToString();
                k.TypeId = e.ListItem["TypeId"].ToString();
                this.Session.Contents["ktype"] = k;
                break;
            case "PtypeList":
                this.TBBar.Text = e.ListItem["EntryCode"];
                this.TBPtype.Text = e.ListItem["FullName"];
                this.drpUnit.Items.Clear();
                drpUnit.Items.Add(e.ListItem["Unit1"]);
                drpUnit.SelectedIndex = 0;

                this.txtStandard.Text = e.ListItem["Standard"].ToString();

                MobileClassLibrary.PType p = new MobileClassLibrary.PType();
                p.FullName = e.ListItem["FullName"].ToString();
                p.UserCode = e.ListItem["UserCode"].ToString();
                p.TypeId = e.ListItem["TypeId"].ToString();
                this.Session.Contents["ptype"] = p;
                ViewState["TypeId"] = e.ListItem["TypeId"].ToString();
                break;
            default:
                break;
        }
        // A product pick returns to the body form for quantity entry; employee and stock picks
        // return to the header.
        if (((MobileControls.ObjectList)sender).ID == "PtypeList")
        {
            this.ActiveForm = this.FormBody;
        }
        else
        {
            this.ActiveForm = this.FormHead;
        }
    }
    //添加一行商品，在数据表中存储
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // When the first location option is selected, a location id must already be filled in
        // through SHHWList_ItemSelect.
        if (drDownHW.Items[0].Selected)
        {
            if (string.IsNullOrEmpty(txtSHHWID.Text.Trim()))
            {
                MobileClassLibrary.Common.MessageBox("收获货位不能为空！");
                return;
            }
        }
        // GetDetails casts the Session "ptype", so a product must have been chosen before a row
        // can be built.
        if (this.Session.Contents["ptype"] == null)
        {
            MobileClassLibrary.Common.MessageBox("商品不能为空！");
            return;
        }
        System.Data.DataRow aRow;
        int indexPtypeDt = 0;

        // GetDetails builds a detached row from the body controls; it is not in ptypeDt until
        // AddDr is called.
        aRow = GetDetails();
        PtypeLists2.DataSource = ptypeDt;    //绑定新增加的数据

        //将新增数据添加到内存表中
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            // Append mode: "Modify" is "F" after ClearPtype, CommandDel_Click or an earlier add,
            // so the row goes to the end of the table.
            indexPtypeDt = ptypeDt.Rows.Count + 1;
            MobileTable.AddDr(ptypeDt, aRow, false, 0); //在表末添加数据
            PtypeLists2.DataBind();
        }
        else
        {
            // Edit mode, set by DisplayPtype: the row at RowNow is replaced, and its No is RowNow
            // + 1, so editing index 2 keeps No 3.
            indexPtypeDt = Convert.ToInt32(HiddenVariables["RowNow"]);
            aRow["No"] = indexPtypeDt + 1;
            MobileTable.AddDr(ptypeDt, aRow, true, indexPtypeDt);  //修改序号
            PtypeLists2.DataBind();
            HiddenVariables["Modify"] = "F";
        }
        // ClearPtype resets the body fields and editing flags; the next line then points RowNow at
        // the last row, for example 2 when the table holds 3 rows.
        ClearPtype();
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 1).ToString();
    }
    //选取已添加商品
    protected void DisplayPtype(object sender, MobileControls.ObjectListSelectEventArgs e)
    {
        // ClearPtype must run first because it overwrites RowNow and Modify, which this method
        // then sets for the selected row.
        ClearPtype();
        // The list's selected index is used directly as a ptypeDt row index, so the list order
        // must match the table order.
        int svcRowNow = PtypeLists2.SelectedIndex;
        //使控件成员显示前面的录入数据
        TBBar.Text = ptypeDt.Rows[svcRowNow]["EntryCode"].ToString();
        TBPtype.Text = ptypeDt.Rows[svcRowNow]["FullName"].ToString();
        TBQty.Text = ptypeDt.Rows[svcRowNow]["Qty"].ToString();
        // Modify "T" makes the next CommandAdd_Click replace this row instead of appending a copy.
        HiddenVariables["RowNow"] = svcRowNow.ToString();
        HiddenVariables["Modify"] = "T";

        this.txtBH.Text = ptypeDt.Rows[svcRowNow]["jobNumber"].ToString();
        this.txtStandard.Text = ptypeDt.Rows[svcRowNow]["Standard"].ToString();
        this.txtValidityPeriod.Text = ptypeDt.Rows[svcRowNow]["ValidityPeriod"].ToString();
        this.txtStockUniqueID.Text = ptypeDt.Rows[svcRowNow]["StockUniqueID"].ToString();
        this.txtOutFactoryDate.Text = ptypeDt.Rows[svcRowNow]["OutFactoryDate"].ToString();
        this.txtGTypeID.Text = ptypeDt.Rows[svcRowNow]["GTypeID"].ToString();

        //货位
        this.txtSHHW.Text = ptypeDt.Rows[svcRowNow]["shhw"].ToString();
        this.txtSHHWID.Text = ptypeDt.Rows[svcRowNow]["shhwid"].ToString();


        // The unit dropdown is rebuilt with a single item taken from the row's stored unit, so
        // GetDetails reads the same unit back as item 0.
        MobileControls.MobileListItem mobileListItem = new MobileControls.MobileListItem();
        mobileListItem.Text = ptypeDt.Rows[svcRowNow]["unit"].ToString();
        mobileListItem.Value = "1";
        drpUnit.Items.Clear();
        drpUnit.Items.Add(mobileListItem);
        drpUnit.SelectedIndex = 0;

        // Session "ptype" is rebuilt from the row's PTypeId column, so a following Add writes the
        // same product back into the row.
        MobileClassLibrary.PType p = new MobileClassLibrary.PType();
        p.FullName = ptypeDt.Rows[svcRowNow]["FullName"].ToString();
        p.UserCode = ptypeDt.Rows[svcRowNow]["UserCode"].ToString();
        p.TypeId = ptypeDt.Rows[svcRowNow]["PTypeId"].ToString();
        this.Session.Contents["ptype"] = p;
    }
    //删除一行
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // RowNow is -1 when the table is empty after an add or delete, and then no row is removed.
        if (Convert.ToInt32(HiddenVariables["RowNow"]) > -1)
        {
            ptypeDt.Rows.RemoveAt(Convert.ToInt32(HiddenVariables["RowNow"]));
        }
        // The optional hsTable in ViewState is keyed by 1-based row numbers as strings; the
        // deleted row's key (RowNow + 1) is dropped and the remaining entries are copied into a
        // new table with keys renumbered from 1.
        if (ViewState["hsTable"] != null)
        {
            Hashtable hashtable = (Hashtable)ViewState["hsTable"];
            //为删除的商品货位的序号
            hashtable.Remove(Convert.ToString(Convert.ToInt32(HiddenVariables["RowNow"]) + 1));
            int i = 1;
            Hashtable hl = new Hashtable();
            foreach (DictionaryEntry de in hashtable)
            {
                if (hashtable.ContainsKey(de.Key.ToString()))
                {
                    MobileClassLibrary.GetUnitPrice getUnitPrice = (MobileClassLibrary.GetUnitPrice)hashtable[de.Key.ToString()];
                    hl.Add(Convert.ToString(i++), getUnitPrice);
                }
            }
            ViewState["hsTable"] = hl;
        }
        // Row numbers are rewritten 1..n after removal; deleting index 1 of three rows leaves Nos
        // 1 and 2.
        for (int i = 0; i < ptypeDt.Rows.Count; i++)
        {
            ptypeDt.Rows[i]["no"] = Convert.ToString(i + 1);
        }
        PtypeLists2.DataSource = ptypeDt;
        PtypeLists2.DataBind();
        // After a delete the form goes back to append mode, with RowNow on the new last row.
        HiddenVariables["Modify"] = "F";
        ClearPtype();
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 1).ToString();
    }
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }

    //保存表头，表体
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // A non-empty string from VidateRequredData means the header is incomplete; only a general
        // message is shown, not the returned text.
        string errInfo = this.VidateRequredData();

        if (errInfo != "")
        {
            MobileClassLibrary.Common.MessageBox("表头信息输入不完整！");
            return;
        }

        // The check counts bound list items, not ptypeDt rows, so the list must have been bound
        // after the last change.
        if (PtypeLists2.Items.Count < 1)
        {
            MobileClassLibrary.Common.MessageBox("请至少选择一种商品！");
            return;
        }
        string strError = "";

        // CanSave receives the application-wide IsReg flag; when it refuses, the user is
        // redirected to the start page and nothing is saved.
        if (!CanSave(Convert.ToBoolean(Application["IsReg"]), ref strError))
        {
            MobileClassLibrary.Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            MobileClassLibrary.Common.Redirect("~/Default.aspx");
            return;
        }
        // The normalized date text is written back to TBDate before parsing, so the form shows
        // what was saved.
        TBDate.Text = MobileClassLibrary.BillOperation.DealWithDate(TBDate.Text);
        Bill bill = new Bill();
        bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        bill.BillName = "销售单";
        // These casts assume the employee and stock were picked earlier in the session; a missing
        // Session object makes the TypeId access throw.
        bill.CheckE = ((MobileClassLibrary.EType)this.Session.Contents["etype"]).TypeId;
        bill.KtypeId = ((MobileClassLibrary.KType)this.Session.Contents["ktype"]).TypeId;
        bill.Comment = "";
        // The header location id comes from the body field's current value, which is the one last
        // picked or restored by DisplayPtype.
        bill.DtypeId = this.txtSHHWID.Text;//货位ID

        // One body entry per ptypeDt row, in table order.
        BillBody[] bodys = new BillBody[ptypeDt.Rows.Count];

        for (int i = 0; i < ptypeDt.Rows.Count; i++)
        {
            bodys[i] = new BillBody();
            bodys[i].BillNumberID = 0;
            bodys[i].ChvPTypeID = ptypeDt.Rows[i]["PTypeId"].ToString();
            bodys[i].Comment = "";
            bodys[i].Flag = 0;
            // Price and quantity must parse as decimals; Convert.ToDecimal throws FormatException
            // on an empty string, for example when no batch supplied a cost price.
            bodys[i].Price = Convert.ToDecimal(ptypeDt.Rows[i]["price"].ToString());
            bodys[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]);
            bodys[i].ReachQty = 0;
            bodys[i].StockUniqueID = ptypeDt.Rows[i]["StockUniqueID"].ToString();
            bodys[i].OutFactoryDate = ptypeDt.Rows[i]["OutFactoryDate"].ToString();
            bodys[i].JobNumber = ptypeDt.Rows[i]["JobNumber"].ToString();
            bodys[i].ValidityPeriod = ptypeDt.Rows[i]["ValidityPeriod"].ToString();
            // GTypeID is filled from the row's location id column "shhwid", not from its "GTypeID"
            // column.
            bodys[i].GTypeID = ptypeDt.Rows[i]["shhwid"].ToString();
            bodys[i].Unit = ptypeDt.Rows[i]["unit"].ToString();
        }

        // The same first-item check on drDownHW that gates the location requirement in
        // CommandAdd_Click and the batch query in CmdBH_Click chooses the location-aware save
        // here.
        if (drDownHW.Items[0].Selected)
        {
            if (!BLLByQF.SaveCheckedGCount(bill, bodys))
            {
                MobileClassLibrary.Common.MessageBox("表体保存失败！");
                return;
            }
        }
        else
        {
            if (!BLLByQF.SaveCheckedCount(bill, bodys))
            {
                MobileClassLibrary.Common.MessageBox("表体保存失败！");
                return;
            }
        }


        // AddTrialBillNum is called after the redirect call, and only when the save succeeded.
        MobileClassLibrary.Common.MessageBox("保存成功！");
        MobileClassLibrary.Common.Redirect("../Main.aspx");
        MobileClassLibrary.Common.AddTrialBillNum();
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Any activation of FormTemple sends the user to the main page.
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }
    //清空表
    protected void ClearBill()
    {
        // Empties the rows, then calls AddTotalInfo with no row before rebinding the list.
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeLists2.DataBind();
    }
    private void ClearPtype()
    {
        // Clears every control on the body form, including the location fields and the batch and
        // date fields.
        MobileClassLibrary.Common.CtrContextClear(FormBody.Controls);
        // Count - 2 is a provisional value, for example 1 for three rows; CommandAdd_Click,
        // CommandDel_Click and DisplayPtype each overwrite RowNow right after calling this.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }
    private DataRow GetDetails()
    {
        // NewRow gives the table's schema, so each column named here must exist in ptypeDt or the
        // assignment throws.
        DataRow aRow = ptypeDt.NewRow();
        aRow["PTypeId"] = ((MobileClassLibrary.PType)this.Session.Contents["ptype"]).TypeId;
        aRow["UserCode"] = ((MobileClassLibrary.PType)this.Session.Contents["ptype"]).UserCode;
        aRow["FullName"] = ((MobileClassLibrary.PType)this.Session.Contents["ptype"]).FullName;
        aRow["Qty"] = TBQty.Text;
        aRow["jobNumber"] = this.txtBH.Text;

        aRow["EntryCode"] = TBBar.Text;
        // Both unit columns take the first dropdown item, which is the only one the selection
        // handlers put there.
        aRow["unit"] = drpUnit.Items[0].Text;
        aRow["unit1"] = drpUnit.Items[0].Text;
        aRow["price"] = txtPrice.Text;
        aRow["ValidityPeriod"] = this.txtValidityPeriod.Text;
        aRow["OutFactoryDate"] = this.txtOutFactoryDate.Text;
        aRow["StockUniqueID"] = this.txtStockUniqueID.Text;
        aRow["GTypeID"] = this.txtGTypeID.Text;
        aRow["shhw"] = this.txtSHHW.Text;
        aRow["shhwid"] = this.txtSHHWID.Text;
        // In append mode No is the current row count (2 when two rows exist); in edit mode it is
        // RowNow + 1, which CommandAdd_Click sets again.
        if (HiddenVariables["Modify"].ToString() == "F")
            aRow["No"] = ptypeDt.Rows.Count;
        else
            aRow["No"] = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
        aRow["Standard"] = this.txtStandard.Text;
        return aRow;
    }
    #region 计算表体商品的数量
    //计算商品的数量
    private void jsNumber()
    {
        // An empty quantity is treated as zero so decimal.Parse does not fail; other non-numeric
        // text still throws.
        if (string.IsNullOrEmpty(txtNum.Text.Trim()))
        {
            txtNum.Text = "0";
        }
        // The factor converts the entered quantity into the smallest unit: it stays 1 for the
        // first unit, and becomes UnitRate1 or UnitRate2 when lblUnit matches the second or third
        // price item's text.
        decimal jsNumber = 1;
        if (SelectionListPrice.Items.Count > 1
            && lblUnit.Text == SelectionListPrice.Items[1].Text)
        {
            jsNumber = ((MobileClassLibrary.PType)Session["ptype"]).UnitRate1;
        }
        if (SelectionListPrice.Items.Count > 2
            && lblUnit.Text == SelectionListPrice.Items[2].Text)
        {
            jsNumber = ((MobileClassLibrary.PType)Session["ptype"]).UnitRate2;
        }
        // Example: 3 entered in the second unit with UnitRate1 = 12 gives nNum = 36.
        decimal nNum = decimal.Parse(txtNum.Text) * jsNumber;
        // The quantity is then split from the largest unit down: each step shows nNum divided by
        // that unit's rate and keeps the remainder, so with two units 36 gives the quotient 36 /
        // 12 = 3 for txtUnit2 and 0 left. A zero rate throws DivideByZeroException.
        if (SelectionListPrice.Items.Count > 2)
        {
            txtUnit3.Text = NumberUtils.toCutZero(nNum / ((MobileClassLibrary.PType)Session["ptype"]).UnitRate2);
            nNum = nNum % ((MobileClassLibrary.PType)Session["ptype"]).UnitRate2;
        }
        if (SelectionListPrice.Items.Count > 1)
        {
            txtUnit2.Text = NumberUtils.toCutZero(nNum / ((MobileClassLibrary.PType)Session["ptype"]).UnitRate1);
            nNum = nNum % ((MobileClassLibrary.PType)Session["ptype"]).UnitRate1;
        }
        if (SelectionListPrice.Items.Count > 0)
        {
            // Whatever remains is shown in the first unit, rounded through toRoundTrz to 4 decimal
            // places.
            txtUnit1.Text = NumberUtils.toRoundTrz(nNum / 1, 4);
            nNum = nNum % 1;
        }
    }
    #endregion 

    protected void CmdBH_Click(object sender, EventArgs e)
    {
        this.Label20.Text = "商品批次选择框(商品:" + this.TBPtype.Text + ")";

        // Both casts need a product and a stock already chosen in Session; the location id is used
        // only by the location-aware query.
        string typeid_PType = ((MobileClassLibrary.PType)this.Session["ptype"]).TypeId;
        string typeid_Ktype = ((MobileClassLibrary.KType)this.Session["ktype"]).TypeId;
        string typeid_QFType = txtSHHWID.Text;
        DataTable dtBH = new DataTable();
        // The first drDownHW item selects batch lookup within the chosen location; otherwise
        // batches are listed for the product and stock only.
        if (drDownHW.Items[0].Selected)
        {
            dtBH = BLLByQF.GetHWPDPH(typeid_PType, typeid_Ktype,typeid_QFType);

        }
        else
        {
            dtBH = BLLByQF.GetPDPH(typeid_PType, typeid_Ktype);
        }
        BatchOrderList.DataSource = dtBH;
        BatchOrderList.DataBind();

        this.ActiveForm = FormBH;
    }
    protected void BatchOrderList_ItemSelect(object sender, MobileControls.ObjectListSelectEventArgs e)
    {
        // The chosen batch fills the number, factory date and validity period that GetDetails
        // copies into the row.
        this.txtBH.Text = e.ListItem["JobNumber"].ToString();
        this.txtOutFactoryDate.Text = e.ListItem["OutFactory"].ToString();
        this.txtValidityPeriod.Text = e.ListItem["ValidityPeriod"].ToString();
        // The batch cost price becomes the row's price, which CommandConfirm_Click parses as a
        // decimal.
        this.txtPrice.Text = e.ListItem["costPrice"].ToString();

        this.ActiveForm = FormBody;
    }
    protected void CalOutFactoryDate_SelectionChanged(object sender, EventArgs e)
    {
        // The date is kept as short-date text; the row and the BillBody carry it as a string, not
        // as a DateTime.
        this.txtOutFactoryDate.Text = this.CalOutFactoryDate.SelectedDate.ToShortDateString();
        this.ActiveForm = FormBody;
    }
    protected void CalValidityPeriod_SelectionChanged(object sender, EventArgs e)
    {
        this.txtValidityPeriod.Text = this.CalValidityPeriod.SelectedDate.ToShortDateString();
        this.ActiveForm = FormBody;
    }
    protected void CmdOutFactoryDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = Form1;
    }
    protected void CmdValidityPeriod_Click(object sender, EventArgs e)
    {
        this.ActiveForm = Form2;
    }

    protected void CmdSHHW_Click(object sender, EventArgs e)
    {
        // Locations are listed per stock, so without a chosen stock nothing happens and the form
        // does not change.
        if (this.Session.Contents["ktype"] != null)
        {
            this.ActiveForm = this.FormSHHW;
            string typeid_Ktype = ((MobileClassLibrary.KType)this.Session["ktype"]).TypeId;
            DataTable dtSHHW = new DataTable();
            dtSHHW = BLLByQF.GetSHHW(typeid_Ktype);
            this.SHHWList.DataSource = dtSHHW;
            this.SHHWList.DataBind();
        }
    }
    protected void SHHWList_ItemSelect(object sender, MobileControls.ObjectListSelectEventArgs e)
    {
        this.txtSHHW.Text = e.ListItem["fullname"].ToString();
        // The location id set here is the one CommandAdd_Click requires, CmdBH_Click filters by
        // and GetDetails stores as "shhwid".
        this.txtSHHWID.Text = e.ListItem["typeid"].ToString();
        this.ActiveForm = this.FormBody;
    }

}
