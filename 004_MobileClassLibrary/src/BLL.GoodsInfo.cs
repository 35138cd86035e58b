/*
 * Maps Chinese column captions to the field names used in bill data, with one Hashtable per
 * instance. Each constructor fills a different mapping: the one taking a string adds warehouse,
 * secondary-quantity, invoice and account-ledger captions, and it spells several fields
 * differently. BillField looks up one caption, and GetColumns hands out the whole table, which
 * p_hh_LoadDly.AddTableAtype walks to add any missing columns.
 */
using System;
using System.Web;
using System.Collections;

/// <summary>
///GoodsInfo 的摘要说明
/// </summary>
public class GoodsInfo
{
    /// <summary>
    /// Keys are captions and values are field names. Hashtable.Add throws ArgumentException on a
    /// repeated caption, so each caption may appear only once per constructor.
    /// </summary>
    private Hashtable goodsInfo = new Hashtable();

    public GoodsInfo()
    {
        goodsInfo.Add("商品编号", "pusercode");
        goodsInfo.Add("商品全名", "pfullname");
        goodsInfo.Add("单位", "unit1");
        goodsInfo.Add("数量", "Qty");
        goodsInfo.Add("单价", "price");
        goodsInfo.Add("金额", "total");
        goodsInfo.Add("备注", "comment");
        goodsInfo.Add("状态", "PStutas");
        goodsInfo.Add("规格", "standard");
        goodsInfo.Add("型号", "type");
        goodsInfo.Add("产地", "area");
        goodsInfo.Add("生产日期", "ProDate");
        goodsInfo.Add("批号", "Blockno");
        goodsInfo.Add("辅助数量", "assistant");
        goodsInfo.Add("折扣", "discount");
        goodsInfo.Add("折后单价", "DiscountPrice");
        goodsInfo.Add("折后金额", "discounttotal");
        goodsInfo.Add("税率", "tax");
        goodsInfo.Add("税额", "TaxTotal");
        goodsInfo.Add("含税单价", "TaxPrice");
        goodsInfo.Add("含税金额", "tax_total");
        goodsInfo.Add("零售价", "RetailPrice");
    }

    public GoodsInfo(string SoftwareVersion)
    {
        goodsInfo.Add("商品编号", "pusercode");
        goodsInfo.Add("商品全名", "pfullname");
        goodsInfo.Add("仓库编号", "kusercode");
        goodsInfo.Add("仓库全名", "kfullname");
        goodsInfo.Add("辅助数量1", "secqty1");
        goodsInfo.Add("辅助数量2", "secqty2");

        goodsInfo.Add("单位", "uname");
        goodsInfo.Add("数量", "qty");
        goodsInfo.Add("单价", "price");
        goodsInfo.Add("金额", "total");
        goodsInfo.Add("状态", "pstutas");
        goodsInfo.Add("生产日期", "prodate");
        goodsInfo.Add("批号", "blockno");
        goodsInfo.Add("折扣", "discount");
        goodsInfo.Add("折后单价", "discountprice");
        goodsInfo.Add("折后金额", "discounttotal");
        goodsInfo.Add("税率", "taxrate");
        goodsInfo.Add("税额", "taxtotal");
        goodsInfo.Add("含税单价", "hantaxprice");
        goodsInfo.Add("含税金额", "hantaxtotal");
        goodsInfo.Add("零售价", "retailprice");
        goodsInfo.Add("零售金额", "retailtotal");
        goodsInfo.Add("开票金额", "invocetotal");
        goodsInfo.Add("辅助数量", "mixqty");
        goodsInfo.Add("备注", "vchmemo");
        goodsInfo.Add("规格", "standard");
        goodsInfo.Add("型号", "type");
        goodsInfo.Add("产地", "area");
        goodsInfo.Add("摘要", "comment");
        goodsInfo.Add("借方", "LenderTotal");
        goodsInfo.Add("贷方", "DebitTotal");
        goodsInfo.Add("明细科目", "MXName");
        goodsInfo.Add("账户编号", "AUSERCODE");
        goodsInfo.Add("科目全名", "AFULLNAME");
    }

    /// <summary>
    /// 单据中文名转字段
    /// </summary>
    /// <param name="BillName"></param>
    /// <returns></returns>
    public string BillField(string BillName)
    {
        // An unknown caption yields an empty string rather than an exception: "单价" gives "price",
        // while "库存" gives "". A null caption makes Hashtable.Contains throw
        // ArgumentNullException.
        if (!goodsInfo.Contains(BillName))
        {
            return "";
        }

        return goodsInfo[BillName].ToString();
    }

    public Hashtable GetColumns()
    {
        // Returns the live table, not a copy, so changes made by the caller show up in later
        // BillField calls. Enumerating a Hashtable does not follow the order of the Add calls.
        return goodsInfo;
    }


}
