/*
 * Static data-access helpers for a mobile sales and inventory front end. They read base records,
 * price and discount history, stock levels, account balances and membership cards. They write
 * sales bills, orders, purchase orders and stock-count results. Most readers fill a SqlParameter
 * array, call a stored procedure or parameterized query through DbHelperSQL.ProductDbHelper(),
 * then add display columns in memory, such as a numbered "No" prefix or a running balance. The
 * three bill writers share one sequence: open a connection and transaction, prepare every command,
 * insert the header, read the new id with @@IDENTITY, stamp it into each line command, then
 * commit, or roll back and return false. Several methods read the signed-in user from
 * App.LoginUser or the warehouse from the ASP.NET session, so they need a live login and request
 * context.
 */
using DBUtility;
using Microsoft.VisualBasic;
using System;
using System.Data ;
using System.Data.SqlClient ;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using MobileClassLibrary ;
using Model;
using System.Text;

/// <summary>
///BLLByHH2005 的摘要说明
/// </summary>
public class BLLByHH2005
{
	/// <summary>
	/// Every member is static and this constructor does nothing, so instances carry no state and
	/// nothing has to be set up before calling the methods.
	/// </summary>
	public BLLByHH2005()
	{
	
	}
    /// <summary>
    /// 基础资料获取
    /// </summary>
    /// <param name="ztType">帐套类型</param>
    /// <param name="baseType">基础资料类型</param>
    /// <param name="oldData">查询条件</param>
    /// <param name="eTypeId">业务员</param>
    /// <returns></returns>
    public static  DataRow GetBaseInfo(string con,AccountTtype ztType, BaseType baseType, string oldData,string eTypeId,int priceMode, ref string error)
    {

        // Uses the caller's connection string instead of DbHelperSQL.ProductDbHelper(), so this
        // lookup can target a database chosen by the caller.
        DBHelper dbHelper = DBHelper.CreateDbhelper(con);
        SqlParameter[] param = new SqlParameter[4];
        param[0] = new SqlParameter("@typeName", SqlDbType.VarChar, 50);
        // The procedure receives the enum member's name as text, so renaming a BaseType member
        // changes which kind of record the procedure is asked for.
        param[0].Value = baseType.ToString();

        param[1] = new SqlParameter("@oldData", SqlDbType.VarChar, 50);
        param[1].Value = oldData;

        param[2] = new SqlParameter("@ETypeId", SqlDbType.VarChar, 50);
        param[2].Value = eTypeId;

        param[3] = new SqlParameter("@PriceMode", SqlDbType.Int);
        param[3].Value = priceMode;

        // Any error text comes back through the ref parameter from the helper; a null table and an
        // empty table are handled the same way below.
        DataTable dtBaseData = dbHelper.RunProceduerDt("Mb_SelBaseInfo", param, ref error);

        if (dtBaseData == null || (dtBaseData.Rows.Count)== 0)
            return null;
        // Only the first row is returned even when several match; callers get null both for a
        // failed call and for no match, and must look at the error string to tell them apart.
        DataRow dr = dtBaseData.Rows[0];
        return dr;
    }
    
   

    /// <summary>
    /// 获取进价（成本价）
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetCostPrice(string BtypeID, string PtypeID)
    {
        SqlParameter[] paras=new SqlParameter[]{
            new SqlParameter("@BtypeID",BtypeID),
            new SqlParameter("@PtypeID",PtypeID)
        };
        // Reads CostPrice from the price table for one partner and product pair, with both ids
        // bound as parameters.
        string sql = "select top 1 CostPrice from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sql,paras);
        // A missing row gives null from GetSingle and the method returns 0, so callers cannot tell
        // an absent price from a stored zero; a found value is parsed through its string form with
        // decimal.Parse.
        if (obj != null)
            return decimal.Parse(obj.ToString());
        else
            return 0;
    }
    /// <summary>
    /// 获取进价折扣
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetBuyDiscount(string BtypeID,string PtypeID)
    {
        SqlParameter[] paras = new SqlParameter[]{
            new SqlParameter("@BtypeID",BtypeID),
            new SqlParameter("@PtypeID",PtypeID)
        };
        // Same lookup as GetCostPrice but on the buydiscount column; 0 is also returned when no
        // row exists, which would zero any total that is multiplied by it.
        string sql = "select top 1 buydiscount from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sql, paras);
        if (obj != null)
            return decimal.Parse(obj.ToString());
        else
            return 0;
    }
    /// <summary>
    /// 获取销售价
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetPriceTrackBySale(string BtypeID, string PtypeID)
    {
        SqlParameter[] paras = new SqlParameter[]{
            new SqlParameter("@BtypeID",BtypeID),
            new SqlParameter("@PtypeID",PtypeID)
        };
        // Same lookup pattern on the saleprice column, returning 0 when the pair has no price row.
        string sql = "select top 1 saleprice from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sql, paras);
        if (obj != null)
            return decimal.Parse(obj.ToString());
        else
            return 0;
    }
    /// <summary>
    /// 获取销售价折扣
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetSalediscount(string BtypeID, string PtypeID)
    {
        SqlParameter[] paras = new SqlParameter[]{
            new SqlParameter("@BtypeID",BtypeID),
            new SqlParameter("@PtypeID",PtypeID)
        };
        // Same lookup pattern on the salediscount column; as with the buy discount, no row gives 0
        // rather than a neutral multiplier of 1.
        string sql = "select top 1 salediscount from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sql, paras);
        if (obj != null)
            return decimal.Parse(obj.ToString());
        else
            return 0;
    }
    
    /// <summary>
    /// 订单计算价格折扣和常销折扣(针对商品输入界面)
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="ktypeid"></param>
    /// <param name="btypeid"></param>
    /// <param name="orderType"></param>
    /// <returns></returns>
    public static DataTable GetOneTrackPrice(string ptypeid, string ktypeid, string btypeid, int orderType,int nLoadType)
    {
        // Twelve parameters in a fixed order; indexes 9 to 11 are outputs that are read by
        // position after the call, so their places must not shift.
        SqlParameter[] paras = new SqlParameter[12];
        paras[0] = new SqlParameter("@szPtypeId", ptypeid);
        paras[1] = new SqlParameter("@szKtypeid", ktypeid);
        // Date and time come from the server clock at call time, in fixed yyyy-MM-dd and HH:mm:ss
        // formats that do not depend on culture.
        paras[2] = new SqlParameter("@szDate", DateTime.Now.ToString("yyyy-MM-dd"));
        paras[3] = new SqlParameter("@szTime", DateTime.Now.ToString("HH:mm:ss"));
        paras[4] = new SqlParameter("@nVchtype", SqlDbType.Int);
        paras[4].Value = orderType;
        // The card id is always 0 and @nLoadPrice always 1 here; only product, warehouse, partner,
        // bill type and load type vary between calls.
        paras[5] = new SqlParameter("@nCardID", SqlDbType.Int);
        paras[5].Value = 0;
        paras[6] = new SqlParameter("@szBtypeId", btypeid);
        paras[7] = new SqlParameter("@nLoadType", SqlDbType.Int);
        paras[7].Value = nLoadType;
        paras[8] = new SqlParameter("@nLoadPrice", SqlDbType.Int);
        paras[8].Value = 1;
        // The outputs are declared with explicit precision and scale; @dTraceDiscount is
        // decimal(18,4), so four decimal places come back.
        paras[9] = new SqlParameter("@dTracePrice", SqlDbType.Float, 22, ParameterDirection.Output,true ,4 , 0,"",DataRowVersion.Default ,null);
        paras[10] = new SqlParameter("@dTraceDiscount", SqlDbType.Decimal, 22, ParameterDirection.Output,true , 18, 4, "", DataRowVersion.Default , null);
        paras[11] = new SqlParameter("@nDlyOrder", SqlDbType.Int, 22, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);
        // The procedure's result set is ignored; only the output parameter values are used.
        DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetOneTrackPrice", paras);
        DataTable dt = new DataTable();
        // These columns are untyped, so values are stored as strings; the discount column is
        // spelled TraceDiscoun and callers must use that exact name.
        dt.Columns.Add("TracePrice");
        dt.Columns.Add("TraceDiscoun");
        dt.Columns.Add("DlyOrder");
        DataRow dr = dt.NewRow();
        // A DBNull output turns into an empty string through ToString, so a missing price reads as
        // "0" and a missing discount as "1", a multiplier that leaves the price unchanged.
        dr["TracePrice"] = string.IsNullOrEmpty(paras[9].Value.ToString()) ? "0" : paras[9].Value.ToString();
        dr["TraceDiscoun"] = string.IsNullOrEmpty(paras[10].Value.ToString()) ? "1" : paras[10].Value.ToString();
        // DlyOrder is copied without a default, so it can hold DBNull.
        dr["DlyOrder"] = paras[11].Value;
        dt.Rows.Add(dr);

        return dt;
    }
    /// <summary>
    /// 获取路线供应商
    /// </summary>
    /// <param name="szTypeId"></param>
    /// <returns></returns>
    public static DataTable GetBTypeIni2(string szTypeId)
    {
        // Zone and parent id start as "00000"; the parent stays "00000" when szTypeId is not found
        // in btype.
        string cZTypeID = "00000";
        string szParId = "00000";
        // The whole btype table is loaded once and reused below as an in-memory lookup, first for
        // the parent id and then for every returned row's full name.
        DataTable dt = DbHelperSQL.ProductDbHelper().QueryTable(" select * from btype ");
        // EscapeFilterValue doubles single quotes so the id can sit inside the quoted filter
        // literal.
        DataRow[] drs = dt.Select(" typeid ='"+EscapeFilterValue(szTypeId)+"'");
        if (drs.Length != 0)
        { 
            szParId = drs[0]["ParId"].ToString();
        }
        
        string OperatorId = "00000";
        SqlParameter[] paras = new SqlParameter[4];
        paras[0] = new SqlParameter("@cZTypeID", cZTypeID);
        paras[1] = new SqlParameter("@szParId", szParId);
        paras[2] = new SqlParameter("@szTypeId", szTypeId);
        paras[3] = new SqlParameter("@OperatorID", OperatorId);
        // The operator id sent here is the fixed "00000", not the signed-in user.
        DataTable dt1=DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetBTypeIni2", paras);
        dt1.Columns.Add(new DataColumn("No"));
        for (int m = 0; m < dt1.Rows.Count; m++)
        {
            string typeid=dt1.Rows[m]["typeid"].ToString();
            drs = dt.Select(" typeid ='"+EscapeFilterValue(typeid)+"'");
            if (drs.Length != 0)
            {
                // Each returned row's fullname is overwritten with the btype fullname when its
                // typeid is found; rows without a match keep the name the procedure returned.
                dt1.Rows[m]["fullname"] = drs[0]["fullname"].ToString();
            }
            // Display prefix built from the row position; for example, the third row gets "3. | ".
            dt1.Rows[m]["No"] = (m + 1) + ". | ";
        }
        return dt1;
    }
    /// <summary>
    /// 往来明细
    /// </summary>
    /// <param name="szBtypeid"></param>
    /// <param name="szBeginDate"></param>
    /// <param name="szEndDate"></param>
    /// <param name="ntype">1应收，2应付</param>
    /// <returns></returns>
    public static DataTable GetDlyMemo(string szBtypeid, string szBeginDate, string szEndDate,int ntype)
    {
        // Account id for the first balance query; it is also used for the detail query only when
        // ntype is 2.
        string szAtypeid = "0000200001";
        // Sized for the later thirteen-parameter call; the first procedure call below fills only
        // slots 0 to 8.
        SqlParameter[] paras = new SqlParameter[13];
        paras[0] = new SqlParameter("@szSelect", "BTYPE");
        paras[1] = new SqlParameter("@szAtypeid", szAtypeid);
        paras[2] = new SqlParameter("@szPtypeid", "");
        paras[3] = new SqlParameter("@szBtypeid", szBtypeid);
        paras[4] = new SqlParameter("@szEtypeid", "");
        paras[5] = new SqlParameter("@szKtypeid", "00000");
        paras[6] = new SqlParameter("@szEndDate", szEndDate);
        // Both outputs are declared as money; the @dQty output is the one later used as the
        // starting balance.
        paras[7] = new SqlParameter("@dQty", SqlDbType.Money, 22, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);
        paras[8] = new SqlParameter("@dTotal", SqlDbType.Money, 22, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);

        DataTable TTL = new DataTable();
	    TTL = DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_GetCurrentTotal", paras);
        // pretotal comes from the @dQty output and total from @dTotal; decimal.Parse throws if
        // either output is DBNull, because its string form is empty.
        decimal pretotal = decimal.Parse(paras[7].Value.ToString());
	    decimal total=decimal.Parse(paras[8].Value.ToString());
        // For payables (ntype 2) the sign is flipped: a positive 50 becomes -50, and -20 becomes
        // 20 through Math.Abs, so the two branches together simply negate the value.
        if (ntype == 2)
        {
            if (pretotal > 0) pretotal = 0 - pretotal;
            else pretotal = Math.Abs(pretotal);
        }
	
        //销售差额，变化前的余额起始值。2005字段为BTypeId.
        if (ntype == 2) { }
	    else	szAtypeid="0000100005";
        // Every slot is replaced with a new SqlParameter for the detail procedure; the account is
        // "0000200001" for ntype 2 and "0000100005" otherwise, as chosen just above.
        paras[0] = new SqlParameter("@cMode", "B");
        paras[1] = new SqlParameter("@Vchtype", "0");
        paras[2] = new SqlParameter("@szAtypeId", szAtypeid);
        paras[3] = new SqlParameter("@szPtypeId", "");
        paras[4] = new SqlParameter("@szBtypeId", szBtypeid);
        paras[5] = new SqlParameter("@szEtypeId", "");
        paras[6] = new SqlParameter("@szKtypeId", "00000");
        paras[7] = new SqlParameter("@szDtypeId","" );
        paras[8] = new SqlParameter("@szZTypeID","" );
        paras[9] = new SqlParameter("@szPeriod", "");
        paras[10] = new SqlParameter("@szBeginDate", szBeginDate);
        paras[11] = new SqlParameter("@szEndDate",szEndDate);
        paras[12] = new SqlParameter("@szKtypeId2", "00000");
        // TTL is replaced by the detail rows; the table from the balance procedure is discarded.
        TTL = DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_GetDlyMemo", paras);
        TTL.Columns.Add(new DataColumn("No"));
        // ystotal is created as decimal here, so GetResultTable finds it and does not add it
        // again.
        TTL.Columns.Add("ystotal", typeof(decimal));
        for (int i = 0; i < TTL.Rows.Count; i++)
        {
            TTL.Rows[i]["No"] = (i + 1) + ". | ";
        }
        if (TTL.Rows.Count != 0)
        {
            // Only the last row is seeded with the starting balance; GetResultTable then fills the
            // earlier rows by walking backward from it. With no rows nothing is seeded, and the
            // loop there does nothing.
            TTL.Rows[TTL.Rows.Count - 1]["ystotal"] = pretotal;
        }
        //取初始的ystotal值，并计算出余额
        decimal beginystotal = pretotal;
        TTL = GetResultTable(TTL, beginystotal, ntype);

        return TTL;
    }
    /// <summary>
    /// 往来明细计算余额
    /// </summary>
    /// <param name="dt">要计算余额的datatable</param>
    /// <param name="pretotal">变化前余额起始值</param>
    /// <returns></returns>
    public static DataTable GetResultTable(DataTable dt, decimal pretotal,int ntype)
    {
        decimal total = 0;
        // The column is added only if missing, so a caller that created ystotal itself keeps the
        // seed value it wrote into the last row.
        if (dt.Columns.IndexOf("ystotal") == -1)
        {
            dt.Columns.Add("ystotal", typeof(decimal));
        }
        // Walks from the last row to the first. For each row i above 0 it subtracts that row's
        // Increase minus Reduce from the running balance and writes the result to row i-1. Example
        // with a seed of 100 on row 2: row 2 has Increase 30 and Reduce 10, so row 1 gets 80; row
        // 1 has Increase 5 and Reduce 0, so row 0 gets 75. Row 0's own movement is never used.
        for (int i = dt.Rows.Count - 1; i >= 0; i--)
        {
		    // The casts require Increase and Reduce to be non-null decimal values; DBNull or
		    // another type throws InvalidCastException.
		    total=(decimal)dt.Rows[i]["Increase"] - (decimal)dt.Rows[i]["Reduce"];
		    if (i-1>=0)
            {
                pretotal -= total;
                dt.Rows[i - 1]["ystotal"] = pretotal;
            }
        }
        return dt;
    }
    /// <summary>
    /// 保存销售订单(接收订单)
    /// </summary>
    /// <param name="bill">单据Model类</param>
    /// <param name="body">单据明细Model类</param>
    /// <returns></returns>

    public static bool SaveBill(Bill bill, BillBody[] body)
    {
        // Every command in this method, header and lines, gets this account type as @Type.
        AccountTtype ztType = AccountTtype.HHuang;
        string con = DbHelperSQL.ProductDbHelper().GetConnStr();

       
        // The connection, the transaction and all commands live inside this using block, so the
        // connection is disposed on every return path.
        using (SqlConnection conn = new SqlConnection(con))
        {

            if (conn.State == ConnectionState.Closed)
                conn.Open();
            // The transaction is begun before any command is created and is assigned to each
            // command, because SqlClient requires every command on a connection with a pending
            // local transaction to carry it.
            SqlTransaction tran = conn.BeginTransaction();
            SqlCommand cmdIndex = conn.CreateCommand();
            cmdIndex.CommandType = CommandType.StoredProcedure;
            cmdIndex.CommandText = "MB_InsertBillIndex";
            cmdIndex.Transaction = tran;

            // Fourteen header parameters; @MVipCode is sent as an int from VipID, whereas BuyOrder
            // sends VipCode as text.
            SqlParameter[] indexParam = new SqlParameter[14];
            indexParam[0] = new SqlParameter("@Type", SqlDbType.Int);
            indexParam[0].Value = (int)ztType;
            indexParam[1] = new SqlParameter("@MBillDate", SqlDbType.VarChar, 10);
            indexParam[1].Value = bill.BillDate;
            indexParam[2] = new SqlParameter("@MBillCode", SqlDbType.VarChar, 200);
            indexParam[2].Value = bill.BillCode;
            indexParam[3] = new SqlParameter("@MBillName", SqlDbType.VarChar, 50);
            indexParam[3].Value = bill.BillName;
            indexParam[4] = new SqlParameter("@MExplain", SqlDbType.VarChar, 50);
            indexParam[4].Value = bill.Explain;
            indexParam[5] = new SqlParameter("@MBtypeId", SqlDbType.VarChar, 50);
            indexParam[5].Value = bill.BtypeId;
            indexParam[6] = new SqlParameter("@MEtypeId", SqlDbType.VarChar, 50);
            indexParam[6].Value = bill.EtypeId;
            indexParam[7] = new SqlParameter("@MKtypeId", SqlDbType.VarChar, 50);
            indexParam[7].Value = bill.KtypeId;
            indexParam[8] = new SqlParameter("@MCheckE", SqlDbType.VarChar, 50);
            indexParam[8].Value = bill.CheckE;
            indexParam[9] = new SqlParameter("@MTotalMoney", SqlDbType.Decimal);
            // Header total and quantity go through DataFormat.HHTotal and HHQty, the same helpers
            // used for the matching amounts on each line.
            indexParam[9].Value = DataFormat.HHTotal(bill.TotalMoney);
            indexParam[10] = new SqlParameter("@MTotalQty", SqlDbType.Decimal);
            indexParam[10].Value = DataFormat.HHQty(bill.TotalQty);
            indexParam[11] = new SqlParameter("@MVipCode", SqlDbType.Int );
            indexParam[11].Value = bill.VipID ;
            indexParam[12] = new SqlParameter("@MVIPDisCount", SqlDbType.Decimal);
            indexParam[12].Value = bill.VipDisCount;
            // Declared as an output, but its value is not read; the new id is fetched with
            // @@IDENTITY after the insert.
            indexParam[13] = new SqlParameter("@MBillNumberID", SqlDbType.Int, 4, ParameterDirection.Output, true, 10, 0, "", DataRowVersion.Default, null);

            #region Foreach添加参数
            foreach (SqlParameter param in indexParam)
            {
                cmdIndex.Parameters.Add(param);
            }
            #endregion
            // All line commands are built before anything runs, and this building happens outside
            // the try block. An exception here leaves the method without a commit, and disposing
            // the connection ends the uncommitted transaction.
            SqlCommand[] cmdBody = new SqlCommand[body.Length];

            #region 单据明细命令添加参数
            for (int i = 0; i < body.Length; i++)
            {

                cmdBody[i] = conn.CreateCommand();
                cmdBody[i].CommandText = "MB_InsertSaleBill";
                cmdBody[i].CommandType = CommandType.StoredProcedure;
                cmdBody[i].Transaction = tran;

                SqlParameter[] bodyParam = new SqlParameter[22];
                bodyParam[0] = new SqlParameter("@Type", SqlDbType.Int);
                bodyParam[0].Value = (int)ztType;
                bodyParam[1] = new SqlParameter("@Mbtypeid", SqlDbType.VarChar, 50);
                bodyParam[1].Value = bill.BtypeId;
                bodyParam[2] = new SqlParameter("@Metypeid", SqlDbType.VarChar, 50);
                bodyParam[2].Value = bill.EtypeId;
                bodyParam[3] = new SqlParameter("@Mktypeid", SqlDbType.VarChar, 50);
                bodyParam[3].Value = bill.KtypeId;
                bodyParam[4] = new SqlParameter("@MBillName", SqlDbType.VarChar, 10);
                bodyParam[4].Value = bill.BillName;
                bodyParam[5] = new SqlParameter("@MDate", SqlDbType.VarChar, 10);
                bodyParam[5].Value = bill.BillDate;
                bodyParam[6] = new SqlParameter("@MBillNumberId", SqlDbType.Decimal);
                // The body's own BillNumberID is only a placeholder: it is overwritten with the
                // header's new id before each line runs, which is why this parameter must stay at
                // index 6.
                bodyParam[6].Value = body[i].BillNumberID;
                bodyParam[7] = new SqlParameter("@MPtypeId", SqlDbType.VarChar, 50);
                bodyParam[7].Value = body[i].ChvPTypeID;
                bodyParam[8] = new SqlParameter("@MQty", SqlDbType.Decimal);
                // Converts a quantity entered in the second unit to base units, for example 3 with
                // UnitRate1 12 becomes 36. The BillBody object itself is changed, so passing the
                // same array again would multiply a second time.
                if (body[i].IsUnitTow == 1)//数量*换算率
                {
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }
                bodyParam[8].Value = DataFormat.HHQty( body[i].Qty);
                bodyParam[9] = new SqlParameter("@MSalePrice", SqlDbType.Decimal);
                bodyParam[9].Value =DataFormat.HHPrice( body[i].Price);
                bodyParam[10] = new SqlParameter("@MTotal", SqlDbType.Decimal);
                // Totals use the converted quantity with the unconverted Price. For example, 36 ×
                // 2.5 × 0.9 gives 81 for @MTotal and the same for @Mdiscounttotal, while
                // @MSaleTotal leaves out the discount and gives 90.
                bodyParam[10].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price * body[i].Discount);
                bodyParam[11] = new SqlParameter("@MDiscount", SqlDbType.Decimal);
                bodyParam[11].Value = DataFormat.HHDiscount(body[i].Discount);
                bodyParam[12] = new SqlParameter("@MDiscountPrice", SqlDbType.Decimal);
                bodyParam[12].Value = DataFormat.HHPrice(body[i].Discount * body[i].Price);
                bodyParam[13] = new SqlParameter("@MnCostMode", SqlDbType.Int);
                // Cost mode is 3 for batch items (Batchs not 0) and 0 otherwise.
                bodyParam[13].Value = body[i].Batchs == 0 ? 0 : 3;
                bodyParam[14] = new SqlParameter("@Mdiscounttotal", SqlDbType.Decimal);
                bodyParam[14].Value =DataFormat.HHTotal(body[i].Discount * body[i].Price * body[i].Qty);
                bodyParam[15] = new SqlParameter("@MSaleTotal", SqlDbType.Decimal);
                bodyParam[15].Value =DataFormat.HHTotal(body[i].Qty * body[i].Price);
                //unit<>1说明是大单位为2                
                if (body[i].IsUnitTow == 1)
                {
                    body[i].IsUnitTow = 2;
                }
                else
                {
                    body[i].IsUnitTow = 1;
                }
                // Built from a value without an explicit type, so SqlClient infers int from
                // IsUnitTow.
                bodyParam[16] = new SqlParameter("@unit", body[i].IsUnitTow);

                bodyParam[17] = new SqlParameter("@batchs", SqlDbType.Int);
                bodyParam[17].Value = body[i].Batchs;
                bodyParam[18] = new SqlParameter("@batchnumber", SqlDbType.VarChar, 20);
                bodyParam[18].Value = body[i].Batchnumber;
                bodyParam[19] = new SqlParameter("@MProdate", SqlDbType.VarChar, 20);
                bodyParam[19].Value = body[i].Prodate;
                bodyParam[20] = new SqlParameter("@MCostPrice", SqlDbType.Decimal);
                bodyParam[20].Value = DataFormat.HHPrice(body[i].CostPrice);
                bodyParam[21] = new SqlParameter("@MCostTotal", SqlDbType.Decimal);
                bodyParam[21].Value = DataFormat.HHTotal(body[i].CostTotal);
                #region Foreach添加参数
                foreach (SqlParameter param in bodyParam)
                {
                    cmdBody[i].Parameters.Add(param);
                }
                #endregion
            }
            #endregion

            try
            {
                // The header insert runs first. The same command object is then switched to a
                // plain text query, so @@IDENTITY is read on the same connection and inside the
                // same transaction.
                cmdIndex.ExecuteNonQuery();
                cmdIndex.CommandType = CommandType.Text;
                cmdIndex.CommandText = "SELECT @@IDENTITY AS ID";

                // @@IDENTITY returns the last identity value generated on this connection in any
                // table; int.Parse throws if the result is DBNull, and that lands in the catch.
                int BillNumberID = int.Parse(cmdIndex.ExecuteScalar().ToString());
                foreach (SqlCommand cmd in cmdBody)
                {
                    // Index 6 is @MBillNumberId; reordering bodyParam would write the id into a
                    // different parameter.
                    cmd.Parameters[6].Value = BillNumberID;
                    cmd.ExecuteNonQuery();
                }
                // Header and all lines commit together; any exception rolls all of them back, and
                // the caller sees only false because the exception is discarded.
                tran.Commit();
                return true;
            }
            catch
            {
                tran.Rollback();
                return false;
            }

        }

    }
    /// <summary>
    /// 保存订单
    /// </summary>
    /// <param name="bill">单据Model类</param>
    /// <param name="body">单据明细Model类</param>
    /// <returns></returns>
    public static bool SaveOrder(Bill bill, BillBody[] body)
    {
        AccountTtype ztType = AccountTtype.HHuang;
        string con = DbHelperSQL.ProductDbHelper().GetConnStr();
    
       
        using (SqlConnection conn = new SqlConnection(con))
        {

            if (conn.State == ConnectionState.Closed)
                conn.Open();
            SqlTransaction tran = conn.BeginTransaction();
            SqlCommand cmdIndex = conn.CreateCommand();
            cmdIndex.CommandType = CommandType.StoredProcedure;
            // The order header goes to MB_InsertOrderIndex with thirteen parameters, including the
            // comment and the reach date, in a different order from the bill header.
            cmdIndex.CommandText = "MB_InsertOrderIndex";
            cmdIndex.Transaction = tran;

            SqlParameter[] indexParam = new SqlParameter[13];
            indexParam[0] = new SqlParameter("@Type", SqlDbType.Int);
            indexParam[0].Value = (int)ztType;
            indexParam[1] = new SqlParameter("@MBtypeId", SqlDbType.VarChar, 50);
            indexParam[1].Value = bill.BtypeId;
            indexParam[2] = new SqlParameter("@MEtypeId", SqlDbType.VarChar, 50);
            indexParam[2].Value = bill.EtypeId;
            indexParam[3] = new SqlParameter("@MKtypeId", SqlDbType.VarChar, 50);
            indexParam[3].Value = bill.KtypeId;
            indexParam[4] = new SqlParameter("@MBillDate", SqlDbType.VarChar, 50);
            indexParam[4].Value = bill.BillDate;
            indexParam[5] = new SqlParameter("@MBillCode", SqlDbType.VarChar, 50);
            indexParam[5].Value = bill.BillCode;
            indexParam[6] = new SqlParameter("@MBillName", SqlDbType.VarChar, 50);
            indexParam[6].Value = bill.BillName;
            indexParam[7] = new SqlParameter("@MTotalMoney", SqlDbType.Decimal);
            indexParam[7].Value = DataFormat.HHTotal(bill.TotalMoney);
            indexParam[8] = new SqlParameter("@MTotalQty", SqlDbType.Decimal);
            indexParam[8].Value = DataFormat.HHQty(bill.TotalQty);
            indexParam[9] = new SqlParameter("@MComment", SqlDbType.VarChar, 200);
            indexParam[9].Value = bill.Explain;
            indexParam[10] = new SqlParameter("MChecke", SqlDbType.VarChar, 200);
            indexParam[10].Value = bill.CheckE;
            indexParam[11] = new SqlParameter("@MReachDate", SqlDbType.VarChar, 200);
            indexParam[11].Value = bill.ReachDate;
            indexParam[12] = new SqlParameter("@MBillNumberID", SqlDbType.Int, 4, ParameterDirection.Output, true, 10, 0, "", DataRowVersion.Default, null);

            #region Foreach添加命令参数
            foreach (SqlParameter param in indexParam)
            {
                cmdIndex.Parameters.Add(param);
            }
            #endregion
            SqlCommand[] cmdBody = new SqlCommand[body.Length];

            #region 单据明细添加命令参数

            for (int i = 0; i < body.Length; i++)
            {

                cmdBody[i] = conn.CreateCommand();
                // Each line is sent to MB_UpdateOrderBill; the header's new id is written into
                // parameter index 1 (@intBillNumberID) before each call.
                cmdBody[i].CommandText = "MB_UpdateOrderBill";
                cmdBody[i].CommandType = CommandType.StoredProcedure;
                cmdBody[i].Transaction = tran;

                SqlParameter[] bodyParam = new SqlParameter[19];
                bodyParam[0] = new SqlParameter("@Type", SqlDbType.Int);
                bodyParam[0].Value = (int)ztType;
                bodyParam[1] = new SqlParameter("@intBillNumberID", SqlDbType.Decimal);
                bodyParam[1].Value = body[i].BillNumberID;
                bodyParam[2] = new SqlParameter("@Mbtypeid", SqlDbType.VarChar, 50);
                bodyParam[2].Value = bill.BtypeId;
                bodyParam[3] = new SqlParameter("@Metypeid", SqlDbType.VarChar, 50);
                bodyParam[3].Value = bill.EtypeId;
                bodyParam[4] = new SqlParameter("@Mktypeid", SqlDbType.VarChar, 50);
                bodyParam[4].Value = bill.KtypeId;
                bodyParam[5] = new SqlParameter("@chvPTypeID", SqlDbType.VarChar, 50);
                bodyParam[5].Value = body[i].ChvPTypeID;
                bodyParam[6] = new SqlParameter("@numQty", SqlDbType.Decimal);
                // Same in-place conversion as in SaveBill: 2 with rate 6 becomes 12 base units and
                // stays changed on the caller's object.
                if (body[i].IsUnitTow == 1)//数量*换算率
                {
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }
                bodyParam[6].Value = DataFormat.HHQty(body[i].Qty);
                bodyParam[7] = new SqlParameter("@numPrice", SqlDbType.Decimal);
                bodyParam[7].Value = DataFormat.HHPrice(body[i].Price);
                bodyParam[8] = new SqlParameter("@numTotal", SqlDbType.Decimal);
                // @numTotal is quantity times price without the discount, for example 12 × 5 = 60.
                bodyParam[8].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price);
                bodyParam[9] = new SqlParameter("@numDiscount", SqlDbType.Decimal);
                bodyParam[9].Value = DataFormat.HHDiscount(body[i].Discount);
                bodyParam[10] = new SqlParameter("@numDiscountPrice", SqlDbType.Decimal);
                bodyParam[10].Value = DataFormat.HHPrice(body[i].Discount * body[i].Price);
                bodyParam[11] = new SqlParameter("@Mdate", SqlDbType.VarChar, 10);
                bodyParam[11].Value = bill.BillDate;
                bodyParam[12] = new SqlParameter("@discounttotal", SqlDbType.Decimal);
                // Unlike the other amounts, this one is rounded directly with decimal.Round to 2
                // places, which by default rounds halves to even: 2.345 becomes 2.34 and 2.355
                // becomes 2.36.
                bodyParam[12].Value =decimal.Round(body[i].Discount * body[i].Price * body[i].Qty, 2);
                //unit<>1说明是大单位为2
                if (body[i].IsUnitTow == 1)
                {
                    body[i].IsUnitTow = 2;
                }
                else
                {
                    body[i].IsUnitTow = 1;
                }
                bodyParam[13] = new SqlParameter("@intIsUnitTow", body[i].IsUnitTow);

                bodyParam[14] = new SqlParameter("@batchs", SqlDbType.Int);
                bodyParam[14].Value = body[i].Batchs;
                bodyParam[15] = new SqlParameter("@batchnumber", SqlDbType.VarChar, 20);
                bodyParam[15].Value = body[i].Batchnumber;

                bodyParam[16] = new SqlParameter("@MCostPrice", SqlDbType.Decimal);
                // Cost price and cost total are sent as given, without the DataFormat rounding
                // that SaveBill applies.
                bodyParam[16].Value = body[i].CostPrice;
                bodyParam[17] = new SqlParameter("@MCostTotal", SqlDbType.Decimal);
                bodyParam[17].Value = body[i].CostTotal;
                bodyParam[18] = new SqlParameter("@MnCostMode", SqlDbType.Int);
                bodyParam[18].Value = body[i].Batchs == 0 ? 0 : 3;
                #region Foreach添加命令参数
                foreach (SqlParameter param in bodyParam)
                {
                    cmdBody[i].Parameters.Add(param);
                }
                #endregion
            }
            #endregion
            

            try
            {
                cmdIndex.ExecuteNonQuery();
                cmdIndex.CommandType = CommandType.Text;
                cmdIndex.CommandText = "SELECT @@IDENTITY AS ID";

                int BillNumberID = int.Parse(cmdIndex.ExecuteScalar().ToString());
                foreach (SqlCommand cmd in cmdBody)
                {
                    // Index 1 is @intBillNumberID here, not index 6 as in SaveBill and BuyOrder.
                    cmd.Parameters[1].Value = BillNumberID;
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
                return true;
            }
            catch
            {
                tran.Rollback();
                return false;
            }

        }

    }
    /// <summary>
    /// 保存采购订单(供应链)
    /// </summary>
    /// <param name="bill">单据Model类</param>
    /// <param name="body">单据明细Model类</param>
    /// <returns></returns>
    public static bool BuyOrder(Bill bill, BillBody[] body)
    {
        AccountTtype ztType = AccountTtype.HHuang;
        string con = DbHelperSQL.ProductDbHelper().GetConnStr();


        using (SqlConnection conn = new SqlConnection(con))
        {

            if (conn.State == ConnectionState.Closed)
                conn.Open();
            SqlTransaction tran = conn.BeginTransaction();
            SqlCommand cmdIndex = conn.CreateCommand();
            cmdIndex.CommandType = CommandType.StoredProcedure;
            // Uses the same header procedure as SaveBill, but @MVipCode is text from VipCode and
            // the VIP discount goes through HHDiscount.
            cmdIndex.CommandText = "MB_InsertBillIndex";
            cmdIndex.Transaction = tran;

            SqlParameter[] indexParam = new SqlParameter[14];
            indexParam[0] = new SqlParameter("@Type", SqlDbType.Int);
            indexParam[0].Value = (int)ztType;
            indexParam[1] = new SqlParameter("@MBillDate", SqlDbType.VarChar, 10);
            indexParam[1].Value = bill.BillDate;
            indexParam[2] = new SqlParameter("@MBillCode", SqlDbType.VarChar, 200);
            indexParam[2].Value = bill.BillCode;
            indexParam[3] = new SqlParameter("@MBillName", SqlDbType.VarChar, 50);
            indexParam[3].Value = bill.BillName;
            indexParam[4] = new SqlParameter("@MExplain", SqlDbType.VarChar, 50);
            indexParam[4].Value = bill.Explain;
            indexParam[5] = new SqlParameter("@MBtypeId", SqlDbType.VarChar, 50);
            indexParam[5].Value = bill.BtypeId;
            indexParam[6] = new SqlParameter("@MEtypeId", SqlDbType.VarChar, 50);
            indexParam[6].Value = bill.EtypeId;
            indexParam[7] = new SqlParameter("@MKtypeId", SqlDbType.VarChar, 50);
            indexParam[7].Value = bill.KtypeId;
            indexParam[8] = new SqlParameter("@MCheckE", SqlDbType.VarChar, 50);
            indexParam[8].Value = bill.CheckE;
            indexParam[9] = new SqlParameter("@MTotalMoney", SqlDbType.Decimal);
            indexParam[9].Value = DataFormat.HHTotal(bill.TotalMoney);
            indexParam[10] = new SqlParameter("@MTotalQty", SqlDbType.Decimal);
            indexParam[10].Value = DataFormat.HHQty(bill.TotalQty);
            indexParam[11] = new SqlParameter("@MVipCode", SqlDbType.VarChar, 50);
            indexParam[11].Value = bill.VipCode;
            indexParam[12] = new SqlParameter("@MVIPDisCount", SqlDbType.Decimal);
            indexParam[12].Value = DataFormat.HHDiscount(bill.VipDisCount);
            indexParam[13] = new SqlParameter("@MBillNumberID", SqlDbType.Int, 4, ParameterDirection.Output, true, 10, 0, "", DataRowVersion.Default, null);

            #region Foreach添加参数
            foreach (SqlParameter param in indexParam)
            {
                cmdIndex.Parameters.Add(param);
            }
            #endregion
            SqlCommand[] cmdBody = new SqlCommand[body.Length];

            #region 单据明细命令添加参数
            for (int i = 0; i < body.Length; i++)
            {

                cmdBody[i] = conn.CreateCommand();
                cmdBody[i].CommandText = "MB_InsertSaleBill";
                cmdBody[i].CommandType = CommandType.StoredProcedure;
                cmdBody[i].Transaction = tran;

                // Nineteen line parameters: no production date or cost values, and the batch
                // fields are fixed values.
                SqlParameter[] bodyParam = new SqlParameter[19];
                bodyParam[0] = new SqlParameter("@Type", SqlDbType.Int);
                bodyParam[0].Value = (int)ztType;
                bodyParam[1] = new SqlParameter("@Mbtypeid", SqlDbType.VarChar, 50);
                bodyParam[1].Value = bill.BtypeId;
                bodyParam[2] = new SqlParameter("@Metypeid", SqlDbType.VarChar, 50);
                bodyParam[2].Value = bill.EtypeId;
                bodyParam[3] = new SqlParameter("@Mktypeid", SqlDbType.VarChar, 50);
                bodyParam[3].Value = bill.KtypeId;
                bodyParam[4] = new SqlParameter("@MBillName", SqlDbType.VarChar, 10);
                bodyParam[4].Value = bill.BillName;
                bodyParam[5] = new SqlParameter("@MDate", SqlDbType.VarChar, 10);
                bodyParam[5].Value = bill.BillDate;
                bodyParam[6] = new SqlParameter("@MBillNumberId", SqlDbType.Decimal);
                bodyParam[6].Value = body[i].BillNumberID;
                bodyParam[7] = new SqlParameter("@MPtypeId", SqlDbType.VarChar, 50);
                bodyParam[7].Value = body[i].ChvPTypeID;
                bodyParam[8] = new SqlParameter("@MQty", SqlDbType.Decimal);
                if (body[i].IsUnitTow == 1)//数量*换算率
                {
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }
                bodyParam[8].Value = DataFormat.HHQty(body[i].Qty);
                bodyParam[9] = new SqlParameter("@MSalePrice", SqlDbType.Decimal);
                bodyParam[9].Value = DataFormat.HHPrice(body[i].Price);
                bodyParam[10] = new SqlParameter("@MTotal", SqlDbType.Decimal);
                bodyParam[10].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price * body[i].Discount);
                bodyParam[11] = new SqlParameter("@MDiscount", SqlDbType.Decimal);
                bodyParam[11].Value = DataFormat.HHDiscount(body[i].Discount);
                bodyParam[12] = new SqlParameter("@MDiscountPrice", SqlDbType.Decimal);
                bodyParam[12].Value = DataFormat.HHPrice(body[i].Discount * body[i].Price);
                bodyParam[13] = new SqlParameter("@MnCostMode", SqlDbType.Int);
                // Cost mode comes from the line's CostMode instead of being derived from Batchs.
                bodyParam[13].Value = body[i].CostMode;
                bodyParam[14] = new SqlParameter("@Mdiscounttotal", SqlDbType.Decimal);
                bodyParam[14].Value = DataFormat.HHTotal(body[i].Discount * body[i].Price * body[i].Qty);
                bodyParam[15] = new SqlParameter("@MSaleTotal", SqlDbType.Decimal);
                bodyParam[15].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price);
                //unit<>1说明是大单位为2                
                if (body[i].IsUnitTow == 1)
                {
                    body[i].IsUnitTow = 2;
                }
                else
                {
                    body[i].IsUnitTow = 1;
                }
                bodyParam[16] = new SqlParameter("@unit", body[i].IsUnitTow);

                bodyParam[17] = new SqlParameter("@batchs", SqlDbType.Int);
                // Batch count 0 and an empty batch number are always sent, whatever the BillBody
                // holds.
                bodyParam[17].Value = 0;
                bodyParam[18] = new SqlParameter("@batchnumber", SqlDbType.VarChar, 20);
                bodyParam[18].Value = "";
                #region Foreach添加参数
                foreach (SqlParameter param in bodyParam)
                {
                    cmdBody[i].Parameters.Add(param);
                }
                #endregion
            }
            #endregion

            try
            {
                cmdIndex.ExecuteNonQuery();
                cmdIndex.CommandType = CommandType.Text;
                cmdIndex.CommandText = "SELECT @@IDENTITY AS ID";

                int BillNumberID = int.Parse(cmdIndex.ExecuteScalar().ToString());
                foreach (SqlCommand cmd in cmdBody)
                {
                    // Index 6 is @MBillNumberId, matching the layout used in SaveBill.
                    cmd.Parameters[6].Value = BillNumberID;
                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
                return true;
            }
            catch
            {
                tran.Rollback();
                return false;
            }
        }
    }
    #region 校验库存盘点menu
    /// <summary>
    /// 获取合法的仓库
    /// </summary>
    /// <param name="fullname"></param>
    /// <returns></returns>
    public static DataTable GetLegalStock(string fullname)
    {
        SqlParameter param = new SqlParameter();
        param = new SqlParameter("@fullname", SqlDbType.VarChar);
        // The term is wrapped in % so it matches anywhere in the full name, pinyin name or user
        // code; a % or _ typed inside the term keeps its wildcard meaning in SQL LIKE.
        param.Value = "%" + fullname + "%";
        StringBuilder sb = new StringBuilder();
        sb.Append(" select * from stock ");
        sb.Append(" where ");
        sb.Append(" (FullName like @fullname or Namepy like @fullname or usercode like @fullname) ");
        // Only warehouses whose parent id is "00000" are returned; rows are then numbered in the
        // order the query returns them.
        sb.Append(" and parid ='00000' ");
        DataTable dt=DbHelperSQL.ProductDbHelper().QueryTable(sb.ToString(),param);
        dt.Columns.Add(new DataColumn("No"));
        for (int m = 0; m < dt.Rows.Count; m++)
        {
            dt.Rows[m]["No"] = (m + 1) + ". | ";
        }
        return dt;
    }
    

    #endregion
    #region 商品盘点menu
    /// <summary>
    /// 仓位商品查询-商品树形选择界面
    /// </summary>
    /// <param name="typeId">类别</param>
    /// <param name="ktypeId">仓库</param>
    /// <returns></returns>
    public static DataTable GetBSGoodsTree(string typeId, string ktypeId,string strvalue,string type)
    {
        SqlParameter[] paras = new SqlParameter[4];
        paras[0] = new SqlParameter("@SZPARID", typeId);
        paras[1] = new SqlParameter("@SZKTYPEID", ktypeId);
        // Asks the procedure for items with stock (@BHAVEQTY "1") under the given category and
        // warehouse, with operator "00000".
        paras[2] = new SqlParameter("@BHAVEQTY", "1");
        paras[3] = new SqlParameter("@OPERATORID", "00000");
        DataTable dt=DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetBSGoodsTree", paras);
        dt.Columns.Add(new DataColumn("No"));
        for (int m = 0; m < dt.Rows.Count; m++)
        {
            // These numbers are plain "1", "2" and so on, without the ". | " suffix used
            // elsewhere. They are assigned before filtering, so results can skip numbers: if only
            // rows 2 and 4 match, those are the No values returned.
            dt.Rows[m]["No"] = (m + 1).ToString();
        }
        // The escaping targets DataView LIKE syntax, because the search text is placed into a
        // RowFilter string rather than sent to SQL Server.
        string likeValue = EscapeLikeValue(strvalue);
        // type is compared to "PN" without regard to case and must not be null; any other value
        // searches the BarCode column.
        if (type.ToUpper() == "PN")
        {
            dt.DefaultView.RowFilter = " (FullName like '%" + likeValue + "%' or Namepy like '%" + likeValue + "%' or UserCode like '%" + likeValue + "%' ) ";
        }
        else
        {
            dt.DefaultView.RowFilter = "  BarCode like '%" + likeValue + "%'";
        }
        
        // ToTable copies only the rows that pass the filter into a new table.
        return dt.DefaultView.ToTable();
    }
    /// <summary>
    /// P_HH_QueryOneGoodsStocks 查询单一商品在多仓库的库存
    /// </summary>
    /// <param name="ptypeId"></param> 商品编号
    /// <returns></returns>
    public static DataTable QueryOneGoodsStocks(string ptypeId)
    {
        // Requires the ASP.NET session to hold a KType under "ktype"; a missing entry makes the
        // TypeId access throw NullReferenceException.
        string userKtypeGroup = ((KType)HttpContext.Current.Session["ktype"]).TypeId;
        SqlParameter[] paras = new SqlParameter[8];
        paras[0] = new SqlParameter("@cMode", 1);
        paras[1] = new SqlParameter("@szKTypeID", userKtypeGroup);
        paras[2] = new SqlParameter("@szPTypeID", ptypeId);
        paras[3] = new SqlParameter("@Price", SqlDbType.Decimal);
        paras[3].Value = 0;
        paras[4] = new SqlParameter("@JobNumber","");
        paras[5] = new SqlParameter("@OutFactoryDate", "");
        // Mode 1 with price 0, empty batch fields and today's date in the server culture's short
        // date format.
        paras[6] = new SqlParameter("@Date", DateTime.Now.ToShortDateString());
        paras[7] = new SqlParameter("@Operator", "00000");
        DataTable dt=DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_QueryOneGoodsStocks", paras);
        return dt;
    }

    public static DataTable P_HH_QueryOneGoodsStocks(OrderPtype ptype, string ktypeid, string Date)
    {
        string userKtypeGroup = App.LoginUser.TypeId;
        SqlParameter[] paras = new SqlParameter[8];
        paras[0] = new SqlParameter("@cMode", SqlDbType.VarChar);
        paras[0].Value = "";
        paras[1] = new SqlParameter("@szKTypeID", ktypeid);
        paras[2] = new SqlParameter("@szPTypeID", ptype.TypeId);
        paras[3] = new SqlParameter("@Price", SqlDbType.Decimal);
        paras[3].Value = 0;
        paras[4] = new SqlParameter("@JobNumber", ptype.Batchnumber);
        paras[5] = new SqlParameter("@OutFactoryDate", ptype.OutFactoryDate);
        paras[6] = new SqlParameter("@Date", Date);
        paras[7] = new SqlParameter("@Operator",userKtypeGroup);//操作员可用全0

        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_QueryOneGoodsStocks", paras);

        return dt;
    }
    /// <summary>
    /// 保存盘点
    /// </summary>
    /// <returns></returns>
    public static bool SaveCheckedCount(Bill bill, BillBody[] body)
    {
        // The operator is the signed-in user; the warehouse comes from the bill.
        string etypeId = App.LoginUser.TypeId;
        string ktypeId=bill.KtypeId;//仓库可添加
        string con = DbHelperSQL.ProductDbHelper().GetConnStr();


        using (SqlConnection conn = new SqlConnection(con))
        {

            if (conn.State == ConnectionState.Closed)
                conn.Open();
            SqlTransaction tran = conn.BeginTransaction();
            // cmdIndex gets no text yet; inside the try block it is used to load the existing
            // count rows.
            SqlCommand cmdIndex = conn.CreateCommand();
            cmdIndex.Transaction = tran;

            SqlCommand[] cmdBody = new SqlCommand[body.Length];
            
            #region 填充命令集
            for (int i = 0; i < body.Length; i++)
            {
                int IsBatch = body[i].Batchs;
                cmdBody[i] = conn.CreateCommand();
                cmdBody[i].CommandText = "p_hh_SaveCheckedCount";
                cmdBody[i].CommandType = CommandType.StoredProcedure;
                cmdBody[i].Transaction = tran;

                // One command per line is prepared as a call to p_hh_SaveCheckedCount. The loop
                // further down may turn it into an UPDATE, which reuses these parameters by name
                // and position.
                SqlParameter[] bodyParam = new SqlParameter[14];
                bodyParam[0] = new SqlParameter("@szKTypeID", ktypeId);
                bodyParam[1] = new SqlParameter("@szPTypeID", body[i].ChvPTypeID);
                // @dQty carries the counted quantity; it is read back from index 2 when an UPDATE
                // is built.
                bodyParam[2] = new SqlParameter("@dQty", body[i].Qty);
                bodyParam[3] = new SqlParameter("@lGoodsNO", SqlDbType.Int);
                bodyParam[3].Value = 0;
                bodyParam[4] = new SqlParameter("@lCostMode", SqlDbType.Int);
                bodyParam[4].Value = body[i].CostMode;
                bodyParam[5] = new SqlParameter("@Date", bill.BillDate);
                bodyParam[6] = new SqlParameter("@StockQty", body[i].StockQty);
                bodyParam[7] = new SqlParameter("@nUpdateTag", bill.BillCode);//替换可用&billcode
                bodyParam[8] = new SqlParameter("@JobNumber", body[i].JobNumber);
                bodyParam[9] = new SqlParameter("@OutFactoryDate", body[i].OutFactoryDate);
                bodyParam[10] = new SqlParameter("@Total",  body[i].Total);
                bodyParam[11] = new SqlParameter("@etypeid",  etypeId);
                bodyParam[12] = new SqlParameter("@checkedmode", SqlDbType.Int);
                bodyParam[12].Value = 0;
                // @CheckedID is input-output with an initial value of 0; its returned value is not
                // read.
                bodyParam[13] = new SqlParameter("@CheckedID", SqlDbType.Int, 32, ParameterDirection.InputOutput, true, 4, 0, "", DataRowVersion.Default, 0);
                #region foreach添加参数
                foreach (SqlParameter param in bodyParam)
                {
                    cmdBody[i].Parameters.Add(param);
                }
                #endregion
            }
            #endregion

            try
            {
                #region 查询盘点库CheckedCount
                // Loads every existing CheckedCount row for this count tag (the bill code),
                // warehouse and date into memory, inside the same transaction.
                cmdIndex.CommandType = CommandType.Text;
                StringBuilder sbselect = new StringBuilder();
                sbselect.Append(" select * from CheckedCount ");
                sbselect.Append(" where ");
                sbselect.Append(" UpdateTag = @UpdateTag ");
                sbselect.Append(" and KTypeID = @KTypeID");
                sbselect.Append(" and Date =@Date ");
                cmdIndex.CommandText = sbselect.ToString();
                // Null values are sent as DBNull, because a parameter whose value is null is
                // treated as not supplied.
                cmdIndex.Parameters.AddWithValue("@UpdateTag", (object)bill.BillCode ?? DBNull.Value);
                cmdIndex.Parameters.AddWithValue("@KTypeID", (object)ktypeId ?? DBNull.Value);
                cmdIndex.Parameters.AddWithValue("@Date", (object)bill.BillDate ?? DBNull.Value);
                SqlDataAdapter sda = new SqlDataAdapter(cmdIndex);
                DataTable dt = new DataTable();
                sda.Fill(dt);
                #endregion
                #region 更新盘点命令
                for (int i = 0; i < cmdBody.Length; i++)
                {
                    SqlCommand cmd = cmdBody[i];
                    // Product, batch number and factory date are read back from the line's
                    // parameters at indexes 1, 8 and 9, so those positions must not change.
                    string PtypeID = cmd.Parameters[1].Value.ToString();
                    string jobNumber = cmd.Parameters[8].Value.ToString();
                    string OutFactoryDate = cmd.Parameters[9].Value.ToString();
                    decimal price = body[i].Price;
                    decimal InTotal = 0;//输入的总金额
                    // TryParse leaves 0 when the text cannot be parsed.
                    decimal.TryParse(body[i].Total.ToString(),out InTotal);
                    decimal InQty = 0;//输入的数量
                    decimal.TryParse(body[i].StockQty.ToString(), out InQty);
                    // The line's unit cost is Total divided by StockQty when StockQty is not zero,
                    // for example 120 / 8 = 15; with StockQty 0 the BillBody Price is kept.
                    if (0 != InQty ) {
                        price = DataFormat.HHPrice(InTotal/InQty);
                    }//由计算得到成本价
                    // Filter values are quote-escaped for DataTable.Select.
                    string where = string.Format(" PtypeID = '{0}' and  jobNumber = '{1}' and OutFactoryDate ='{2}'",EscapeFilterValue(PtypeID),EscapeFilterValue(jobNumber),EscapeFilterValue(OutFactoryDate));
                    foreach (DataRow  dr in dt.Select(where))
                    {
                        // For non-batch lines, the first existing row with the same product, batch
                        // number and factory date is updated.
                        if (body[i].Batchs == 0)//非批次
                        {
                            string id = dr["id"].ToString();
                            cmd.CommandType = CommandType.Text;
                            StringBuilder builder = new StringBuilder();
                            decimal No = 0;//盘点数量
                            No = decimal.Parse(cmd.Parameters[2].Value.ToString());
                            // The counted quantity and the row id are written into the SQL text as
                            // literals. The other conditions reuse the line's parameters, so
                            // @nUpdateTag, @szKTypeID, @szPTypeID, @OutFactoryDate and @Date must
                            // keep those names.
                            builder.Append(" update  CheckedCount  set CheckedNumber ="+No);
                            builder.Append(" where ");
                            builder.Append(" UpdateTag = @nUpdateTag ");
                            builder.Append(" and KTypeID = @szKTypeID");
                            builder.Append(" and ptypeid= @szPTypeID");
                            builder.Append(" and jobNumber= @jobNumber");
                            builder.Append(" and OutFactoryDate= @OutFactoryDate");
                            builder.Append(" and [id]=" + id);
                            builder.Append(" and [date]=@Date");
                            cmd.CommandText = builder.ToString();
                            break;
                        }
                        else
                        {
                            // For batch lines, an existing row is updated only if its own cost,
                            // Total / StockQty, rounds to the same price as the line's. For
                            // example, a row with Total 45 and StockQty 3 gives 15 and matches a
                            // line priced at 15. A row with StockQty 0 gets price 0.
                            decimal Total = 0;//总价有计算出的总价和总价有出入的。
                            decimal.TryParse(dr["Total"].ToString(), out Total);
                            decimal StockQty = 0;
                            decimal.TryParse(dr["StockQty"].ToString(), out StockQty);
                            decimal Drprice = 0;
                            if (0 != StockQty)
                            {
                                Drprice = DataFormat.HHPrice(Total / StockQty);//由计算得到成本价
                            }

                            if (DataFormat.HHPrice( price) == Drprice)
                            {
                                string id = dr["id"].ToString();
                                cmd.CommandType = CommandType.Text;
                                StringBuilder builder = new StringBuilder();
                                decimal No = 0;//盘点数量
                                No = decimal.Parse(cmd.Parameters[2].Value.ToString());
                                builder.Append(" update  CheckedCount  set CheckedNumber =" + No);
                                builder.Append(" where ");
                                builder.Append(" UpdateTag = @nUpdateTag ");
                                builder.Append(" and KTypeID = @szKTypeID");
                                builder.Append(" and ptypeid= @szPTypeID");
                                builder.Append(" and jobNumber= @jobNumber");
                                builder.Append(" and OutFactoryDate= @OutFactoryDate");
                                builder.Append(" and [id]=" + id);
                                builder.Append(" and [date]=@Date");
                                cmd.CommandText = builder.ToString();
                                break;
                            }
                        }
                    }
                    // When no row matched, the command still holds the stored-procedure call and
                    // runs that instead of an UPDATE.
                    cmd.ExecuteNonQuery();
                   
                }
                #endregion
                // All lines commit together; any exception rolls back every line and the method
                // returns false.
                tran.Commit();
                return true;
            }
            catch
            {
                tran.Rollback();
                return false;
            }

        }
    }
    public static DataTable AddOneCheckTag(string date)
    {
        string userCode = App.LoginUser.TypeId;
        // The warehouse comes from the session entry "ktype", while p_hh_AddOneCheckTag takes it
        // as an argument.
        string ktypeid = ((KType)HttpContext.Current.Session["ktype"]).TypeId;
        SqlParameter[] paras = new SqlParameter[5];
        paras[0] = new SqlParameter("@ktypeid", ktypeid);
        // @date is input-output: the given date goes in, and whatever the procedure returns
        // replaces it in the result row.
        paras[1] = new SqlParameter("@date", SqlDbType.VarChar, 10, ParameterDirection.InputOutput, false, 4, 0, "", DataRowVersion.Default, date);
        paras[2] = new SqlParameter("@updatetag",SqlDbType.Int,4,ParameterDirection.Output ,true ,4 , 0,"",DataRowVersion.Default ,null);
        paras[3] = new SqlParameter("@etypeid", userCode);
        paras[4] = new SqlParameter("@mode", SqlDbType.Int, 4,ParameterDirection.Output , true, 4, 0, "", DataRowVersion.Default, null);
        // The procedure's result table gets two extra columns and one extra row carrying the
        // output date and tag. The result must not already have columns named date or updatetag,
        // because adding a duplicate column name throws.
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_AddOneCheckTag", paras);
        dt.Columns.Add("date");
        dt.Columns.Add("updatetag");
        DataRow dr = dt.NewRow();
        dr["date"] = paras[1].Value;
        dr["updatetag"] = paras[2].Value;
        dt.Rows.Add(dr);
        return dt;
    }
    /// <summary>
    /// Same as AddOneCheckTag but with an explicit warehouse and a null input date, so the date in
    /// the added row is only what the procedure returns.
    /// </summary>
    public static DataTable p_hh_AddOneCheckTag(string ktypeId)
    {
        string userCode = App.LoginUser.TypeId;
        SqlParameter[] paras = new SqlParameter[5];
        paras[0] = new SqlParameter("@ktypeid", ktypeId);
        paras[1] = new SqlParameter("@date", SqlDbType.VarChar, 10, ParameterDirection.InputOutput, false, 4, 0, "", DataRowVersion.Default, null);
        paras[2] = new SqlParameter("@updatetag", SqlDbType.Int, 4, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);
        paras[3] = new SqlParameter("@etypeid", userCode);
        paras[4] = new SqlParameter("@mode", SqlDbType.Int, 4, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_AddOneCheckTag", paras);
        dt.Columns.Add("date");
        dt.Columns.Add("updatetag");
        DataRow dr = dt.NewRow();
        dr["date"] = paras[1].Value;
        dr["updatetag"] = paras[2].Value;
        dt.Rows.Add(dr);
        return dt;
    }
    #endregion
    /// <summary>
    /// 获取资金账户
    /// </summary>
    /// <returns></returns>
    public static DataTable GetAllAtpeInfo()
    {
        // The Period setting from p_hh_GetSysValue, "1" by default, selects the period whose
        // balances F_GetAllAtypeInfo returns.
        String Period = GetSysValueByPeriod();
        SqlParameter[] paras = new SqlParameter[3];
        paras[0] = new SqlParameter("@cMode", "C");
        paras[1] = new SqlParameter("@szAtypeId", "");
        paras[2] = new SqlParameter("@szPeriod", Period);

        DataTable dt= DbHelperSQL.ProductDbHelper().RunProdtable("F_GetAllAtypeInfo", paras);
        dt.Columns.Add("lj");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // lj is the sum of ttl00 and ttl; for example, 100 and 25 give 125. An empty or
            // non-numeric value makes decimal.Parse throw. The column is untyped, so the sum is
            // stored as text.
            dt.Rows[i]["lj"]=decimal.Parse(dt.Rows[i]["ttl00"].ToString()) + decimal.Parse(dt.Rows[i]["ttl"].ToString());
        }
        return MobileTable.GetDataTableNo(dt);
    }
    /// <summary>
    /// 获取资金账户
    /// </summary>
    /// <returns></returns>
    public static DataTable Gethh_GetAtypeInfo()
    {
        SqlParameter[] paras = new SqlParameter[3];
        paras[0] = new SqlParameter("@cMode", "S");
        paras[1] = new SqlParameter("@szAtypeID", "00000");
        // Mode "S", account "00000" and period "2" are fixed; no caller input reaches this query.
        paras[2] = new SqlParameter("@szPeriod", "2");

        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetAtypeInfo", paras);

        return MobileTable.GetDataTableNo(dt);
    }

    /// <summary>
    /// 返回启用日期
    /// </summary>
    /// <returns>DateTime</returns>
    public static string GetSysValue()
    {
        // The fallback is today's date in the server's short date format, returned when the
        // startdate setting has no value.
        string outDate = DateTime.Now.ToShortDateString();
        SqlParameter[] paras = new SqlParameter[2];
        paras[0] = new SqlParameter("@szName", "startdate");
        // The output is varchar(22), so a longer stored value comes back cut to that length.
        paras[1] = new SqlParameter("@szReturn", SqlDbType.VarChar, 22, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);

        DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetSysValue", paras);
        //如果可以转换代表获取到了一个真正的日期
        if (Common.HasValue(paras[1].Value.ToString()))
        {
            outDate=paras[1].Value.ToString();
        }
        return outDate;
    }
    /// <summary>
    /// 查询没有开账期的值
    /// </summary>
    /// <returns></returns>
    public static string GetSysValueByPeriod()
    {
        // Falls back to "1" when the Period setting has no value.
        string value = "1";
        SqlParameter[] paras = new SqlParameter[2];
        paras[0] = new SqlParameter("@szName", "Period");
        paras[1] = new SqlParameter("@szReturn", SqlDbType.VarChar, 22, ParameterDirection.Output, true, 4, 0, "", DataRowVersion.Default, null);

        DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetSysValue", paras);
        if (Common.HasValue(paras[1].Value.ToString()))
        {
            value = paras[1].Value.ToString();
        }
        return value;
    }

    /// <summary>
    /// GetGainDetails 获取资金明细
    /// </summary>
    /// <param name="strBeginDate">开始日期</param>
    /// <param name="strEndDate">结束日期</param>
    /// <returns></returns>
    public static DataTable GetGainDetails(string strBeginDate, string strEndDate,string typeid)
    {
        SqlParameter[] paras = new SqlParameter[13];
        // Mode "A" asks for detail rows of the account in typeid, with department and zone "00000"
        // and period "1".
        paras[0] = new SqlParameter("@cMode", "A");
        paras[1] = new SqlParameter("@Vchtype", "0");
        paras[2] = new SqlParameter("@szAtypeId", typeid);
        paras[3] = new SqlParameter("@szPtypeId", "");
        paras[4] = new SqlParameter("@szBtypeId", "");
        paras[5] = new SqlParameter("@szEtypeId", "");
        paras[6] = new SqlParameter("@szKtypeId", "");
        paras[7] = new SqlParameter("@szDtypeId", "00000");
        paras[8] = new SqlParameter("@szZTypeID", "00000");
        paras[9] = new SqlParameter("@szPeriod", "1");
        paras[10] = new SqlParameter("@szBeginDate", strBeginDate);
        paras[11] = new SqlParameter("@szEndDate", strEndDate);
        paras[12] = new SqlParameter("@szKtypeId2", "00000");
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_GetDlyMemo", paras);
        dt.Columns.Add("vchtypename");
        // Voucher type names come through a separate DBHelper built from App.GetConStr(), not
        // through ProductDbHelper.
        DBHelper dbHelper = new DBHelper(App.GetConStr());
        string sql = "select vchtype,[name] as vname from vchtype";
        DataTable dtV = dbHelper.RunSqlDt(sql);

        SetDtVchtypename(dt, dtV);

        // The current-total helper receives the end date and account. The balance it computes
        // becomes the ending balance in GetResultTable; the 0 passed alongside it is not used
        // there.
        P_HH_GetCurrentTotal pretotal = new P_HH_GetCurrentTotal();
        pretotal.Enddate=strEndDate;
        pretotal.AType = typeid;

        return MobileTable.GetDataTableNo(GetResultTable(dt, 0, pretotal));
    }

    /// <summary>
    /// Copies each row's voucher type name from dtV by comparing vchtype as text. The first match
    /// wins, and rows without a match keep DBNull. The work grows with the row count of dt times
    /// that of dtV.
    /// </summary>
    private static void SetDtVchtypename(DataTable dt, DataTable dtV)
    {
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            for (int n = 0; n < dtV.Rows.Count; n++)
            {
                if (dt.Rows[i]["vchtype"].ToString().Equals(dtV.Rows[n]["vchtype"].ToString()))
                {
                    dt.Rows[i]["vchtypename"] = dtV.Rows[n]["vname"].ToString();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 往来明细计算余额
    /// </summary>
    /// <param name="dt">要计算余额的datatable</param>
    /// <param name="pretotal">变化前余额起始值</param>
    /// <returns></returns>
    public static DataTable GetResultTable(DataTable dt, decimal pretotal,P_HH_GetCurrentTotal currenTotal)
    {
        // Starts from the ending balance returned by GetCurrentTotal and works backward, so the
        // last row shows the current balance.
        decimal total = Convert.ToDecimal(currenTotal.GetCurrentTotal());
        if (dt.Columns.IndexOf("ystotal") == -1)
        {
            dt.Columns.Add("ystotal", typeof(decimal));
        }
        int count = dt.Rows.Count;
        // A single row just gets the ending balance; with no rows, count becomes -2 and the loop
        // does not run.
        if (count == 1)
        {
            dt.Rows[0]["ystotal"] = total;
            return dt;
        }
        count = count - 2;
        // Each earlier row's balance is the later row's balance plus that later row's Reduce minus
        // its Increase. Example: with an ending balance of 200, row 2 has Increase 50, so row 1
        // gets 150; row 1 has Reduce 30, so row 0 gets 180.
        for (; count > -1; count--)
        {
            if (count == dt.Rows.Count-2)
            {
                dt.Rows[count + 1]["ystotal"] = total;
            }
            total = total + (decimal)dt.Rows[count + 1]["Reduce"] - (decimal)dt.Rows[count + 1]["Increase"];
            dt.Rows[count]["ystotal"] = total;
        }
        string[] columnsB = { "increase", "reduce", "ystotal" };
        string[] columnsP = { };
        string[] columnsS = { };
        // increase, reduce and ystotal are passed as the third column list to
        // PrecisionHelper.RoundHH, and the table it returns replaces dt.
        dt = PrecisionHelper.RoundHH(dt, columnsP, columnsS, columnsB);

        return dt;
    }

    public static bool TBCodeAlreadyExist(string tableName, string number)
    {
        string con = DbHelperSQL.ProductDbHelper().GetConnStr();
        // Only the table name is formatted into the text, after QuoteTableName brackets it; the
        // number itself goes in as a parameter.
        string sql = string.Format("select count(*) from {0} where number=@number", QuoteTableName(tableName));

        using (SqlConnection conn = new SqlConnection(con))
        {
            if (conn.State == ConnectionState.Closed)
                conn.Open();

            DataTable vipCardCount = new DataTable();
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            adapter.SelectCommand.Parameters.AddWithValue("@number", (object)number ?? DBNull.Value);
            adapter.Fill(vipCardCount);
            // Returns true when at least one row of the table has this number.
            if (Convert.ToInt16(vipCardCount.Rows[0][0]) > 0)
                return true;
            else
                return false;
        }
        
    }

    /// <summary>
    /// Brackets each dot-separated part of a possibly schema-qualified name: "dbo.Orders" becomes
    /// "[dbo].[Orders]", an existing "[Orders]" loses its brackets first, and a ] inside a part is
    /// doubled. A dot inside brackets still splits the name.
    /// </summary>
    private static string QuoteTableName(string tableName)
    {
        string[] parts = tableName.Split('.');
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = "[" + parts[i].Trim().TrimStart('[').TrimEnd(']').Replace("]", "]]") + "]";
        }
        return string.Join(".", parts);
    }

    /// <summary>
    /// Doubles single quotes for a quoted literal in DataTable.Select or RowFilter, so O'Neil
    /// becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Makes a value match literally inside a DataView LIKE pattern: *, %, [ and ] are wrapped in
    /// brackets and single quotes are doubled, so 50% becomes 50[%]; null gives an empty string.
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
        if (value == null)
            return "";
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                case '*':
                case '%':
                case '[':
                case ']':
                    sb.Append('[').Append(c).Append(']');
                    break;
                case '\'':
                    sb.Append("''");
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }

    public static DataTable GetVipInfo(string cardno)
    {
        StringBuilder sbSql = new StringBuilder ();
        // Returns usage count, valid date, state, card id, owner id and name, and card kind for
        // one card number. Inner joins are used, so a card whose owner or card type row is missing
        // produces no row.
        sbSql.Append(" select vc.usedcount,vc.ValidDate,vc.CardState,vc.cardid, vc.btypeid, b.fullname, vt.cardkind ");
        sbSql.Append(" from vipcards vc, btype b, vipcardtypes vt ");
        sbSql.Append(" where vc.btypeid = b.typeid and vc.cardtypeid = vt.cardtypeid ");
        sbSql.Append(" and vc.cardno = @cardno");
        SqlParameter param = new SqlParameter("@cardno", cardno);
        
        return DbHelperSQL.ProductDbHelper().QueryTable(sbSql.ToString(), param);
    }

    public static string GetVipState(string btypeid, string cardnum)
    {
        SqlParameter[] paras = new SqlParameter[]{
            new SqlParameter("@btypeid", (object)btypeid ?? DBNull.Value),
            new SqlParameter("@cardno", (object)cardnum ?? DBNull.Value)
        };
        string sql = "select cardstate from VIPCards where btypeid=@btypeid and cardno=@cardno";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sql, paras);
        // Null from GetSingle means no card for this owner and number. State "1" returns a
        // deactivated-card message, "2" a reported-lost message, and any other state an empty
        // string.
        if (obj == null)
            return "没有找到符合条件的会员卡。";
        else if (obj.ToString() == "1")
            return "该会员卡已经停用！" ;
        else if (obj.ToString() == "2")
            return "该会员卡已经挂失！" ;
        else
            return "";
        
    }

    public static string GetVIPDiscount(string vipid)
    {
        SqlParameter[] param = new SqlParameter[2];
        param[0] = new SqlParameter("@VIPCardID", vipid);
        param[1] = new SqlParameter("@VIPDisCount", SqlDbType.Decimal, 4, ParameterDirection.Output, true, 10, 0, "", DataRowVersion.Default, null);
        DbHelperSQL.ProductDbHelper().RunProcedure("p_hh_GetVIPDiscount", param);

        // The output comes back as text; a DBNull result becomes an empty string.
        return param[1].Value.ToString();
    }

    public static DataTable GetOneTrackPrice(HH2005UnitArgs Args)
    {
        string Ptypeid = Args.Ptypeid;
        string Btypeid = Args.Btypeid;
        string Ktypeid = Args.Ktypeid;
        string Billtype = Args.Billtype;
        int LoadType = 0;

        // The load type is built from the user's two permissions: price tracking only gives 1,
        // discount only gives 2, both give 3 because the later checks overwrite the earlier ones,
        // and neither gives 0.
        if (App.LoginUser.HasPriceTrack)
        {
            LoadType = 1;
        }
        if (App.LoginUser.HasDiscount)
        {
            LoadType = 2;
        }
        if (App.LoginUser.HasPriceTrack && App.LoginUser.HasDiscount)
        {
            LoadType = 3;
        }
        if (!App.LoginUser.HasPriceTrack && !App.LoginUser.HasDiscount)
        {
            LoadType = 0;
            // With neither permission, the partner id is cleared before the lookup.
            Btypeid = "";
        }

        // Billtype must be numeric text, otherwise int.Parse throws FormatException.
        DataTable dt = GetOneTrackPrice(Ptypeid, Ktypeid, Btypeid, int.Parse(Billtype), LoadType);
        return dt;
    }
    /// <summary>
    /// 显示商品列表界面的商品列表
    /// </summary>
    /// <param name="SearchValue">查询字段</param>
    /// <param name="ktypeid">仓库</param>
    /// <returns></returns>
    public static DataTable p_hh_GetBSGoodsList(string SearchValue,string ktypeid)
    {
        SqlParameter[] paras = new SqlParameter[6];
        paras[0] = new SqlParameter("@NMODE", SqlDbType.Int);
        paras[0].Value = 0;
        paras[1] = new SqlParameter("@CUSTOM1", SqlDbType.VarChar);
        // The search text is wrapped in % for a contains match; the mode and the match setting are
        // both fixed at 0.
        paras[1].Value = "%" + SearchValue + "%";
        paras[2] = new SqlParameter("@CUSTOM2", SqlDbType.Int);
        paras[2].Value=0;//决定按什么方式匹配....
        paras[3] = new SqlParameter("@SZKTYPEID", SqlDbType.VarChar);
        paras[3].Value =ktypeid;
        paras[4] = new SqlParameter("@SZBTYPEID", SqlDbType.VarChar);
        paras[4].Value ="";
        paras[5] = new SqlParameter("@OPERATORID", SqlDbType.VarChar);
        paras[5].Value =App.LoginUser.TypeId;
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetBSGoodsList", paras);
        DataView dv = dt.DefaultView;
        // Only rows whose LSSERIAL is 0 are returned, copied into a new table.
        dv.RowFilter = " LSSERIAL =0 ";
        return dv.ToTable();
    }

    /// <summary>
    /// 根据卡号找出会员卡类型的LimitCount
    /// </summary>
    /// <param name="cardno">卡号</param>
    /// <returns></returns>
    public static int GetLimitCount(string cardno)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("  select LimitCount from VIPCardTypes where ");
        // The card type is found from the card number in a subquery; if the card does not exist,
        // the outer query returns no row.
        builder.Append("  CardTypeID = (select CardTypeID from vipcards where cardno=@cardno) ");
        SqlParameter[] paras = new SqlParameter[]{
            new SqlParameter("@cardno", (object)cardno ?? DBNull.Value)
        };

        int limitCount = 0;
        object obj_LimitCount = DbHelperSQL.ProductDbHelper().GetSingle(builder.ToString(), paras);
        // Stays 0 when there is no row or when the value is not an integer.
        if (obj_LimitCount != null)
            int.TryParse(obj_LimitCount.ToString(), out limitCount);
        return limitCount;
    }
}
