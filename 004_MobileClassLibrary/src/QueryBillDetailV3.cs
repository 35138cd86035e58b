/*
 * Loads one bill's header and detail rows and returns them together in a DataSet. Exec switches on
 * the numeric bill type to pick the detail source: either a SQL query filtered by billnumberid
 * through ExecuteSql, or a stored procedure through ExecuteProc. The header comes from a view only
 * for types 300 and 301; every other type gets it from GP_SelectBillIndex. If either table is
 * null, Exec returns null instead of a partial set. That includes any bill type not listed, since
 * the detail then stays null.
 */
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using MobileClassLibrary;

/// <summary>
/// 单据明细查询
/// </summary>
public class QueryBillDetailV3
{

    public QueryBillDetailV3()
    {
    }

    #region 执行存储过程
    /// <summary>
    /// 执行存储过程
    /// </summary>
    /// <param name="procname"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public DataTable ExecuteProc(string procname, params object[] args)
    {
        string[] array = null;
        // A single argument becomes a one-element array; otherwise the first three are read, so
        // further arguments are ignored and fewer than three make the indexing throw. Each is
        // converted with ToString, so integer arguments reach the procedure as text.
        if (args.Length == 1)
        {
            array = new string[1] { args[0].ToString() };
        }
        else
        {
            array = new string[3] { args[0].ToString(), args[1].ToString(), args[2].ToString() };
        }
        var proc = Procedure.GetParameterAddWithValue(procname, array);
        DataTable info = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(procname, proc);
        return info;
    }
    #endregion

    #region 执行SQL
    /// <summary>
    /// 执行SQL
    /// </summary>
    /// <param name="sql"></param>
    public DataTable ExecuteSql(string sql)
    {
        DataTable info = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sql);
        return info;
    }
    #endregion

    #region 取得单据明细数据
    public DataSet Exec(int billtype, int billid,string operatorid)
    {
        DataTable dtsum = null; //单据合计数据
        DataTable dtbilldetail = null;//单据明细数据
        
        switch (billtype)
        {
            #region 销售单上传明细
            case 300:
            case 301: //销售订单
                // billid is an int, so it is formatted into the SQL as a bare number; these two
                // types are the only ones that fill dtsum here.
                dtsum = ExecuteSql(string.Format("select * from vWeb_OrderBillIndex_NoBillStop where Billnumberid={0}", billid));
                dtbilldetail = ExecuteSql(string.Format("select * from vweb_orderbill where billnumberid={0} order by orderid", billid));
                break;
            // Each repair bill type from 165 to 175 calls the same procedure, passing the operator
            // ID, its own type number and the bill ID in that order.
            case 171:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 171, billid);
                break;
            case 173:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 173, billid);
                break;
            case 175:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 175, billid);
                break;
            case 170:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 170, billid);
                break;
            case 174:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 174, billid);
                break;
            case 172:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 172, billid);
                break;
            case 168:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 168, billid);
                break;
            case 169:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 169, billid);
                break;
            case 167:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 167, billid);
                break;
            case 165:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 165, billid);
                break;
            case 166:
                dtbilldetail = ExecuteProc("Web_LoadRepairBillDetail", operatorid, 166, billid);
                break;

            //报价单转换
            case 143:
            case 147:
                // Web_StatDraftQuery takes the bill ID, a bill-table name and a trailing number
                // that differs by case, e.g. 1 for 143 and 147 but 3 for 140 to 146.
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "CommissionBill", 1);
                break;
            case 140:
            case 141:
            case 142:
            case 144:
            case 145:
            case 146:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "CommissionBill", 3);
                break;
            //订单

            case 139:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "GiveBill", 1);
                break;
            case 126:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "GiveMeBill", 1);
                break;


            #endregion

            #region 收入支出流水
            // These eight money-flow types share one query: comment and total from moneybill, with
            // the account code and name joined from atype, in id order.
            case 93:
            case 36:
            case 10:
            case 5:
            case 78:
            case 85:
            case 84:
            case 158:
                dtbilldetail = ExecuteSql(string.Format("select m.comment as base,m.total, m.atypeid as typeid, a.usercode, a.fullname from moneybill m join atype a on (m.atypeid=a.typeid) where m.billnumberid={0} order by id", billid));
                break;
            case 77:
                // Type 77 reads movemoneybill with all columns of both joined tables plus the mcom
                // and mtotal aliases.
                dtbilldetail = ExecuteSql(string.Format("select m.comment as mcom,m.total as mtotal,* from movemoneybill m join atype a on (m.atypeid=a.typeid) where m.billnumberid={0} order by id", billid));
                break;

            #endregion

            #region 费用单据
            // Expense types read addebtbill joined to btype rather than atype, but return the same
            // base, total, typeid, usercode and fullname columns as the money-flow query.
            case 128:
            case 129:
            case 116:
            case 115://115费用报销, 116销售费用 128管理费用 129其他费用
                dtbilldetail = ExecuteSql(string.Format("select m.comment as base,m.total, m.btypeid as typeid, a.usercode, a.fullname from addebtbill m join btype a on (m.btypeid=a.typeid) where m.billnumberid={0} order by id", billid));
                break;
            #endregion


            #region 收付款单
            case 4:
                dtbilldetail = ExecuteSql(string.Format("select m.comment as base,m.total, m.atypeid as typeid, a.usercode, a.fullname from gatheringbill m join atype a on (m.atypeid=a.typeid) where m.billnumberid={0} order by id", billid));
                break;
            case 6:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "BuyBackBill", 3);
                break;
            case 11:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "SaleBill", 3);
                break;
            case 34:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "BuyBill", 3);
                break;
            case 45:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "SaleBackBill", 3);
                break;
            case 66:
                dtbilldetail = ExecuteSql(string.Format("select m.comment as base,m.total, m.atypeid as typeid, a.usercode, a.fullname from paybill m join atype a on (m.atypeid=a.typeid) where m.billnumberid={0} order by id", billid));
                break;
            case 57:
                dtbilldetail = ExecuteSql(string.Format("select * from vweb_adpricebill where billnumberid={0} order by id", billid));
                break;
            #endregion

            #region 商品上架
            case 21:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "MoveBjBill", 1);
                break;
            #endregion

            #region 调拔单
            case 17:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "MoveBill", 1);
                break;
            #endregion

            #region 组装拆卸单
            case 16:
                // Type 16 aliases the product's first unit columns to unit, unitone and unittwo,
                // fixes isunittwo at 0 and exposes costprice as price.
                dtbilldetail = ExecuteSql(string.Format("select *, p.unit1 as unit, p.unit1 as unitone, p.unit2 as unittwo, p.unitrate1 as unitrate, 0 as isunittwo, m.costprice as price, m.goodscostprice as goodsnumberprice, m.comment as base from disassemblebill m join ptype p on m.ptypeid=p.typeid where billnumberid={0}", billid));
                break;
            #endregion

            #region 流转单

            case 9:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "LoseBill", 1);
                break;
            case 14:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "OverFlowBill", 1);
                break;
            #endregion
            #region 门店应收
            case 148:
            case 150:
                dtbilldetail = ExecuteSql(string.Format("select * from vweb_advantagebill where billnumberid={0} order by id", billid));
                break;
            #endregion
            #region 门店应付
            case 149:
            case 151:
                dtbilldetail = ExecuteSql(string.Format("select * from vweb_priceprotectbill where billnumberid={0} order by id", billid));
                break;
            #endregion

            #region 领退关联
            case 159:
                // For type 159, fullname comes from btype when typeatypeid equals either of the
                // two listed codes and from atype otherwise; usercode holds the atype name of
                // typeatypeid.
                dtbilldetail = ExecuteSql(string.Format("select m.comment as base,m.j_total, m.d_total, m.typeatypeid, m.atypeid as typeid,  case when (typeatypeid = '0000100005'or typeatypeid = '0000200001') then (select fullname from btype where typeid=m.atypeid)else(select fullname from atype where typeid=m.atypeid)end as fullname, (select fullname from atype where typeid=m.typeatypeid)as usercode from accountcredence m where m.billnumberid={0} order by id", billid));
                break;
            #endregion
            #region 退换货
            case 305:
                dtbilldetail = ExecuteProc("Web_StatDraftQuery", billid, "retailbill", 3);
                break;
            #endregion
        }
        #region 单据索引

        // For 300 and 301 a null result from the view also falls back to GP_SelectBillIndex here.
        if (dtsum == null)
        {
            dtsum = ExecuteProc("GP_SelectBillIndex", billid);
        }

        #endregion

        if (dtsum == null || dtbilldetail == null)
        { return null; }

        //为表添加名字
        dtsum.TableName = "billindex";
        // The returned set exposes the tables under these exact names, billindex and billdeatail.
        dtbilldetail.TableName = "billdeatail";
        //创建一个数据集
        DataSet myds = new DataSet("test");

        //把表添加到数据集中

        myds.Tables.Add(dtsum.Copy());
        myds.Tables.Add(dtbilldetail.Copy());

        dtsum.Dispose();
        dtbilldetail.Dispose();

        return myds;
    }
    #endregion
}
