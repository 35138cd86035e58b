/*
 * Static data-access helpers for one ERP database. They look up VIP cards, price-table values,
 * partners, warehouses, products, accounts and ledgers, and they save bills, orders and stock
 * counts. Queries run through DbHelperSQL.ProductDbHelper(), through DBHelper instances built from
 * App.GetConStr(), or through the static DBHelper.connectionString, which GetLegalStock,
 * GetDlyMemo8 and GetOrderID overwrite before use. The save methods open one connection and one
 * transaction, run a header procedure first, copy its new bill id into every detail command, and
 * commit only if all commands succeed; otherwise they roll back and return false. Many list
 * methods append a "No" column that numbers rows from 1, and user search text is escaped with
 * EscapeFilterValue or EscapeFilterLikeValue before it is spliced into DataView filters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using DBUtility;
using Model;
using MobileClassLibrary;

/// <summary>
/// 针对HHERPV3_G版建立的
/// </summary>
public class BLLByHH2008
{
    /// <summary>
    /// The class holds no instance state and every member is static, so this constructor does
    /// nothing and callers use the static methods directly.
    /// </summary>
    public BLLByHH2008()
    { }
    /// <summary>
    /// 返回会员卡资料
    /// </summary>
    /// <param name="cardnum"></param>
    /// <returns></returns>
    public static DataRow GetVipState(string cardnum)
    {
        // The inner join means a card whose btypeid has no matching btype row is treated as not
        // found, and the method then returns null.
        string strsql = @"select v.SavePass,v.usedcount,v.ValidDate,cardstate,v.btypeid,b.bfullname from VIPCards v inner join 
btype b on v.btypeid = b.btypeid where  v.cardno=@cardno";
        // A null card number is sent as an empty string, which matches only a card stored with an
        // empty cardno.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@cardno", cardnum ?? "")
          };
        DataTable table = DbHelperSQL.ProductDbHelper().QueryTable(strsql, parameter);
        DataRow dr = table.Rows.Count == 0 ? null : table.Rows[0];
        if (dr == null)
        {
            return dr;
        }
        // The message column is added to the result table itself, so callers read dr["message"].
        // For any cardstate other than 1 or 2 it stays DBNull.
        dr.Table.Columns.Add("message");
        // Both the disabled state 1 and the reported-lost state 2 still return the row rather than
        // null, so a caller must check message, not just null, before accepting the card.
        if (dr["cardstate"].ToString() == "1")//停用
        {
            dr["message"] = "该会员卡已经停用！";
            return dr;
        }
        if (dr["cardstate"].ToString() == "2")//挂失
        {
            dr["message"] = "该会员卡已经挂失！";
            return dr;
        }
        return dr;
    }
    /// <summary>
    /// 获取储值卡
    /// </summary>
    /// <param name="vipcardno">会员卡卡号</param>
    public static DataTable GetSaveVipCard(string vipcardno)
    {
        // lsVIPPwd is computed in SQL: 1 when the card has a non-empty SavePass, otherwise 0. A
        // NULL SavePass also yields 0 because NULL <> '' is not true. The comma join keeps only
        // cards whose CardTypeID exists in VIPCardTypes. An unknown card gives an empty table, not
        // null.
        string strsql = "select t.lsSave, lsVIPPwd = (case when vc.SavePass <> '' then 1 else 0 end) from vipcards vc, VIPCardTypes t where  vc.CardTypeID = t.CardTypeID and vc.cardno = @cardno";
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@cardno", vipcardno ?? "")
          };
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(strsql, parameter);
    }
    /// <summary>
    /// 根据不同的类型返回对应的DataRow,查询不到返回null
    /// </summary>
    /// <param name="type">返回值类型</param>
    /// <param name="oldData">限制条件（旧的数据）在传入时请用null代替</param>
    /// <returns></returns>
    public static DataRow GetBaseInfo(string con, AccountTtype ztType, BaseType baseType, string oldData, string eTypeId, int priceMode, ref string error)
    {
        // The lookup logic lives in the stored procedure Mb_SelBaseInfo. This method passes the
        // lookup kind, the old value, the employee id and the price mode, then hands back the
        // first row of the result.
        DBHelper db = DBHelper.CreateDbhelper(con);
        SqlParameter[] param = new SqlParameter[]{
                new SqlParameter("@typeName", SqlDbType.VarChar, 50),
                new SqlParameter("@oldData", SqlDbType.VarChar, 50),
                new SqlParameter("@ETypeId", SqlDbType.VarChar, 50),
                new SqlParameter("@PriceMode", SqlDbType.Int)
                };
        // baseType.ToString() sends the enum member's name, not its number, so renaming a BaseType
        // member changes what the procedure receives.
        param[0].Value = baseType.ToString();
        param[1].Value = oldData;
        param[2].Value = eTypeId;
        param[3].Value = priceMode;
        // The ref error string is passed on to RunProceduerDt. A null table and an empty table
        // both make the method return null, so null alone does not tell a caller which of the two
        // happened.
        DataTable dt = db.RunProceduerDt("Mb_SelBaseInfo", param, ref error);
        if (dt == null || dt.Rows.Count == 0)
        {
            return null;
        }
        DataRow row = dt.Rows[0];
        return row;
    }
    /// <summary>
    /// 根据单据类型，往来单位，商品ID  从调价单中获取单价(用于销售记帐、退货记录)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetPriceTrackBySale(string BtypeID, string PtypeID, ref int ucode)
    {
        // Picks the price row with the highest UCode for this partner and product. For example,
        // with rows for UCode 1 and 2, it returns the saleprice of UCode 2 and writes 2 into
        // ucode. When nothing matches it returns 0 and leaves ucode as the caller passed it.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
          };
        string sqlText = "select top 1 saleprice,ucode from price where BtypeID = @BtypeID and PtypeID=@PtypeID order by UCode desc ";
        DataTable dt = DbHelperSQL.ProductDbHelper().QueryTable(sqlText, parameter);
        if (dt.Rows.Count != 0)
        {
            // Both columns are parsed from their text form, so the found row needs non-null
            // numeric ucode and saleprice values or Parse throws.
            ucode = int.Parse(dt.Rows[0]["ucode"].ToString());
            return decimal.Parse(dt.Rows[0]["saleprice"].ToString());
        }
        return 0;
    }

    /// <summary>
    /// 根据往来单位，商品ID, 单位 从调价单中获取单价(用于销售查价)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetPriceTrackBySale(string BtypeID, string PtypeID, int ucode)
    {
        // Restricted to the given UCode. The result is the saleprice GetSingle returns for that
        // unit, or 0 when GetSingle returns null.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
                new SqlParameter("@UCode", ucode),
          };
        string sqlText = "select top 1 saleprice from price where BtypeID = @BtypeID and PtypeID=@PtypeID  and UCode=@UCode order by UCode desc ";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 根据往来单位，商品ID  调价单中获取单价(用于销售订单录单，无单位)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetPriceTrackBySaleOrder(string BtypeID, string PtypeID)
    {
        // UCode is not part of the condition. With no ORDER BY, when the partner has price rows
        // for several units, the query does not fix which row TOP 1 returns. A result of 0 means
        // no row was found.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
          };
        string sqlText = "select top 1 saleprice from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 根据往来单位，商品ID 调价单中获取销售折扣（默认取最新）(用于销售订单录单)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetSalediscount(string BtypeID, string PtypeID)
    {
        // Reads salediscount from one matching row regardless of UCode. A missing row gives 0,
        // unlike the ucode overload, which gives 1.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
          };
        string sqlText = "select top 1 salediscount from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 根据往来单位，商品ID 调价单中获取销售折扣（根据互联单位取UCODE值）(用于销售记帐，销售退货)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetSalediscount(string BtypeID, string PtypeID, int ucode)
    {
        // When no row exists for this unit the result is 1, so a price multiplied by it stays
        // unchanged. The two-argument overload returns 0 in the same situation.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
                new SqlParameter("@ucode",ucode)
          };
        string sqlText = "select top 1 salediscount from price where BtypeID = @BtypeID and PtypeID=@PtypeID and UCode=@ucode";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 1;
    }
    /// <summary>
    /// 获取成本价  (成本设置：1为批次成本价)(成本设置：3为移动平均成本价)(成本设置：4为账户成本价)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    public static decimal GetCostPrice(string BtypeID, string PtypeID)
    {
        // Reads the stored costPrice column from the same price table as the sale lookups, for any
        // UCode of this partner and product, and returns 0 when no row is found. None of the cost
        // modes listed in the summary are chosen here.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
          };
        string sqlText = "select top 1 costPrice from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }
    /// <summary>
    /// 获取成本价 (成本设置：1为批次成本价)(成本设置：3为移动平均成本价)(成本设置：4为账户成本价)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <param name="ucode"></param>
    /// <returns></returns>
    public static decimal GetCostPrice(string BtypeID, string PtypeID, int ucode)
    {
        // Only a row whose ucode equals the argument counts, and 0 comes back when that unit has
        // no row.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
                new SqlParameter("@ucode",ucode)
          };
        string sqlText = "select top 1 costPrice from price where BtypeID = @BtypeID and PtypeID=@PtypeID and ucode=@ucode";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }
    /// <summary>
    /// 根据往来单位，商品ID 调价单中获取进货折扣（默认取最新）(用于采购原订单录单)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetBuyDiscount(string BtypeID, string PtypeID)
    {
        // Counterpart of GetSalediscount for buydiscount: any UCode, the first row the server
        // returns, and 0 when none is found.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
          };
        string sqlText = "select top 1 buydiscount from price where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 根据往来单位，商品ID 调价单中获取进货折扣（根据互联单位取UCODE值）(用于采购记帐，退货记录)
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static decimal GetBuyDiscount(string BtypeID, string PtypeID, int unit)
    {
        // The unit argument is bound to @ucode, so it must be the unit code stored in the price
        // table. A missing row returns 0 here, whereas GetSalediscount with a unit returns 1.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@BtypeID", BtypeID),
                new SqlParameter("@PtypeID", PtypeID),
                    new SqlParameter("@ucode", unit),
          };
        string sqlText = "select top 1 buydiscount from price where BtypeID = @BtypeID and PtypeID=@PtypeID and ucode=@ucode";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sqlText, parameter);
        if (obj != null)
        {
            return decimal.Parse(obj.ToString());
        }
        return 0;
    }
    /// <summary>
    /// 返回往来单位树
    /// </summary>
    /// <param name="busercode"></param>
    /// <param name="bfullname"></param>
    /// <returns>No-编号|btypeid-往来单位编号|busercode-往来单位代码|bnamepy-往来单位拼音码|bfullname-往来单位全名|parid-上级往来单位编号</returns>
    public static DataTable GetAllBSBtypeTree(string busercode, string bfullname)
    {
        // Both search terms are wrapped as %term% for a contains match inside MB_btype. A null
        // term becomes '%%' because string concatenation treats null as empty.
        SqlParameter[] ps = new SqlParameter[]{
             new SqlParameter("@usercode",SqlDbType.VarChar),
             new SqlParameter("@fullname",SqlDbType.VarChar)
                };
        ps[0].Value = "%" + busercode + "%";
        ps[1].Value = "%" + bfullname + "%";
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("MB_btype", ps);
        // Each row gets a text label in No, built from its position in the procedure's order; for
        // example, the third row gets "3. | ".
        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
        }
        return dt;
    }
    /// <summary>
    /// 前台传的值有BtypeId
    /// </summary>
    /// <returns></returns>
    public static DataTable GetBTypeIni2(string szTypeId, string szParId)
    {
        // The account set and operator are both fixed to "00000". The caller supplies both the
        // partner id and its parent id, unlike the one-argument overload, which looks the parent
        // up itself.
        string cZTypeID = "00000";
        string OperatorID = "00000";
        SqlParameter[] param ={ new SqlParameter("@cZTypeID", cZTypeID),
                               new SqlParameter("@szParId", szParId),
                               new SqlParameter("@szTypeId", szTypeId),
                               new SqlParameter("@OperatorID", OperatorID) };
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_p_hh_GetBTypeIni2", param);
        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
        }
        return dt;
    }
    /// <summary>
    /// 查询往来单位对账(包括期初，合计)
    /// btypeid,atypeid(为应收或应付),ntype(1往来对账，2往来对账情况2)
    /// </summary>
    /// <returns></returns>
    public static DataTable GetDlyMemo(string szBtypeid, string szBeginDate, string szEndDate, int ntype)
    {
        // 期初与明细用同一科目：应付 0000200001，应收 0000100005
        string aTypeId = ntype == 2 ? "0000200001" : "0000100005";
        // The array has 13 slots. Slots 0 to 9 serve P_HH_GetCurrentTotal, with slots 7 to 9 as
        // the money outputs, and slots 10 to 12 stay null until the array is refilled for
        // P_HH_GetDlyMemo.
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@szSelect", "BTYPE"),
                new SqlParameter("@szAtypeid", aTypeId) ,
                new SqlParameter("@szPtypeid", "" ),
                new SqlParameter("@szBtypeid", szBtypeid) ,
                new SqlParameter("@szEtypeid", "" ),
                new SqlParameter("@szKtypeid", "00000"),
                new SqlParameter("@szEndDate", szEndDate),  //至结束日期止的商品库存
                new SqlParameter("@dQty",SqlDbType.Money),//输出期初
                new SqlParameter("@dTotal",SqlDbType.Money),//输出期初
                new SqlParameter("@YSdTotal", SqlDbType.Money),
                null, null, null
            };
        // The three money values come back only as output parameters, so their direction must be
        // set before the procedure runs.
        parameter[7].Direction = ParameterDirection.Output;
        parameter[8].Direction = ParameterDirection.Output;
        parameter[9].Direction = ParameterDirection.Output;

        DataTable dt = new DataTable();
        string strCONSTRING = DBHelper.connectionString;
        // Runs first so its outputs can seed the balances. They are read right after this call,
        // before the array is overwritten, because refilling puts new input parameters into slots
        // 7 to 9.
        DBUtility.DbHelperSQL.ProductDbHelper().RunProcedure("P_HH_GetCurrentTotal", parameter);
        // Each output is parsed through its text form, so this line needs the procedure to set all
        // three outputs; a DBNull output turns into "" and Parse throws.
        decimal dQty = decimal.Parse(parameter[7].Value.ToString());
        decimal dTotal = decimal.Parse(parameter[8].Value.ToString());//
        decimal dyTotal = decimal.Parse(parameter[9].Value.ToString());//
        // For ntype 2 both branches amount to negation: 150 becomes -150, -80 becomes 80, and 0
        // stays 0. The same is done for dyTotal, while dTotal is left as returned.
        if (ntype == 2)
        {
            if (dQty > 0)
            {
                dQty = 0 - dQty;
            }
            else
            {
                dQty = Math.Abs(dQty);
            }
            if (dyTotal > 0)
            {
                dyTotal = 0 - dyTotal;
            }
            else
            {
                dyTotal = Math.Abs(dyTotal);
            }
        }
        else
        {
            aTypeId = "0000100005";
        }

        // Reuses the same array for P_HH_GetDlyMemo and now fills all 13 slots. aTypeId is the
        // same account used for the totals above, so the detail lines and the seeded figures refer
        // to one account.
        parameter[0] = new SqlParameter("@cMode", "B");
        parameter[1] = new SqlParameter("@Vchtype", "0");
        parameter[2] = new SqlParameter("@szAtypeId", aTypeId);
        parameter[3] = new SqlParameter("@szPtypeId", "");
        parameter[4] = new SqlParameter("@szBtypeId", szBtypeid);
        parameter[5] = new SqlParameter("@szEtypeId", "");
        parameter[6] = new SqlParameter("@szKtypeId", "00000");
        parameter[7] = new SqlParameter("@szDtypeId", "");
        parameter[8] = new SqlParameter("@szZTypeID", "");
        parameter[9] = new SqlParameter("@szPeriod", "");
        parameter[10] = new SqlParameter("@szBeginDate", szBeginDate);
        parameter[11] = new SqlParameter("@szEndDate", szEndDate);
        parameter[12] = new SqlParameter("@szKtypeId2", "00000");
        dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_GetDlyMemo", parameter);
        // ystotal and yfye are typed decimal because GetResultTable writes decimal values into
        // them. The No labels follow the "1. | " pattern used elsewhere in this class.
        dt.Columns.Add(new DataColumn("No"));
        dt.Columns.Add("ystotal", typeof(decimal));
        dt.Columns.Add("yfye", typeof(decimal));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
        }
        // Only the last row is seeded, with dQty and dyTotal. With no detail rows nothing is
        // seeded, and the returned table is empty.
        if (dt.Rows.Count != 0)
        {
            dt.Rows[dt.Rows.Count - 1]["ystotal"] = dQty;
            dt.Rows[dt.Rows.Count - 1]["yfye"] = dyTotal;
        }
        // GetResultTable then walks upward from the seeded last row and gives every earlier row
        // its balance.
        dt = GetResultTable(dt, dQty, dyTotal, ntype);
        return dt;

    }
    /// <summary>
    /// 向DataTable里添加列并计算该行里他的差值。
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="pretotal1"></param>
    /// <param name="pretotal2"></param>
    /// <returns></returns>
    public static DataTable GetResultTable(DataTable dt, decimal pretotal1, decimal pretotal2, int ntype)
    {
        // Works backwards: the last row already holds its balance, and each earlier row's balance
        // is the later row's balance minus the later row's net change. For example, with a last
        // balance of 200 and rows (Increase, Reduce) of (100,0), (50,20) and (0,30): row 2 changes
        // by -30, so row 1 gets 230; row 1 changes by +30, so row 0 gets 200. yfye is derived the
        // same way from Total3 minus Total4.
        decimal lj = 0;
        decimal lj2 = 0;
        for (int i = dt.Rows.Count - 1; i >= 0; i--)
        {
            // Increase, Reduce, Total3 and Total4 are unboxed directly to decimal, so every row
            // needs non-null decimal values in these columns or the cast throws.
            lj = (decimal)dt.Rows[i]["Increase"] - (decimal)dt.Rows[i]["Reduce"];
            // Row 0 has no row above it, so its own change is computed but not written anywhere.
            if (i - 1 >= 0)
            {
                pretotal1 -= lj;
                dt.Rows[i - 1]["ystotal"] = pretotal1;
            }
            lj2 = (decimal)dt.Rows[i]["Total3"] - (decimal)dt.Rows[i]["Total4"];
            if (i - 1 >= 0)
            {
                pretotal2 -= lj2;
                dt.Rows[i - 1]["yfye"] = pretotal2;
            }
        }

        return dt;
    }
    /// <summary>
    /// 获取期初期末日期
    /// </summary>
    /// <returns></returns>
    public static DataTable GetPeriodOrDate()
    {
        // @lMode is 1. The period number and the begin and end dates come back as outputs, and
        // only the two dates are used afterwards.
        SqlParameter[] parameter = new SqlParameter[]
        {
                new SqlParameter("@lMode",1),
                new SqlParameter("@lPeriod",SqlDbType.Int,4),
                new SqlParameter("@szBeginDate",SqlDbType.VarChar,10),
                new SqlParameter("@szEndDate",SqlDbType.VarChar, 10)
        };
        parameter[1].Direction = ParameterDirection.Output;
        parameter[2].Direction = ParameterDirection.Output;
        parameter[3].Direction = ParameterDirection.Output;
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetPeriodOrDate", parameter);
        dt.Columns.Add("BeginDate");
        dt.Columns.Add("EndDate");
        // A DBNull output becomes an empty string, so the date row is added only when both dates
        // are present. The row is appended after any rows the procedure itself returned, so it is
        // the last row, not necessarily the first.
        if (!string.IsNullOrEmpty(parameter[2].Value.ToString()) && !string.IsNullOrEmpty(parameter[3].Value.ToString()))
        {
            DataRow row = dt.NewRow();
            row["BeginDate"] = parameter[2].Value.ToString();
            row["EndDate"] = parameter[3].Value.ToString();
            dt.Rows.Add(row);
        };
        return dt;
    }
    /// <summary>
    /// 保存单据（没有子表的时候要修改你们的商品、往来单位、仓库、员工的值）（销售类的进行三个单位设置后再执行）
    /// </summary>
    /// <param name="bill"></param>
    /// <param name="body"></param>
    /// <returns></returns>
    public static bool SaveBill(Bill bill, BillBody[] body)
    {
        // Always saves under AccountTtype.HHuang, which is sent as its integer value in @Type to
        // both procedures.
        string conStr = App.GetConStr();
        AccountTtype ztType = AccountTtype.HHuang;
        using (SqlConnection con = new SqlConnection(conStr))
        {
            // A newly constructed connection is closed, so this simply opens it. The using block
            // closes it again even when the save fails.
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            // One transaction covers the header and all detail commands. Each command is enlisted
            // through its Transaction property, which SqlClient requires while a local transaction
            // is pending on the connection.
            SqlTransaction trans = con.BeginTransaction();
            SqlCommand sqlComandFather = con.CreateCommand();
            sqlComandFather.CommandType = CommandType.StoredProcedure;
            sqlComandFather.CommandText = "MB_InsertBillIndex";
            sqlComandFather.Transaction = trans;
            // Parameter order matters: the output @MBillNumberID is read later by index 13, so
            // inserting a parameter before it would shift that index.
            SqlParameter[] sqlParamsFather = new SqlParameter[]{
                new SqlParameter("@Type", SqlDbType.Int),
                   new SqlParameter("@MBillDate", SqlDbType.VarChar, 10),
                    new SqlParameter("@MBillCode", SqlDbType.VarChar, 200),
                     new SqlParameter("@MBillName", SqlDbType.VarChar, 50),
                      new SqlParameter("@MExplain", SqlDbType.VarChar, 50),
                    new SqlParameter("@MBtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MEtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MKtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MCheckE", SqlDbType.VarChar, 50),
                      new SqlParameter("@MTotalMoney", SqlDbType.Decimal),
                      new SqlParameter("@MTotalQty", SqlDbType.Decimal),
                  new SqlParameter("@MVipCode", SqlDbType.Int),
                  new SqlParameter("@MVIPDisCount", SqlDbType.Decimal),
                   new SqlParameter("@MBillNumberID", SqlDbType.Int, 4),
                   new SqlParameter("@MSaveCardID", SqlDbType.Int)
                };
            sqlParamsFather[0].Value = (int)ztType;
            sqlParamsFather[1].Value = bill.BillDate;
            sqlParamsFather[2].Value = bill.BillCode;
            sqlParamsFather[3].Value = bill.BillName;
            sqlParamsFather[4].Value = bill.Explain;
            sqlParamsFather[5].Value = bill.BtypeId;
            sqlParamsFather[6].Value = bill.EtypeId;
            sqlParamsFather[7].Value = bill.KtypeId;
            sqlParamsFather[8].Value = bill.CheckE;
            sqlParamsFather[9].Value = bill.TotalMoney;
            sqlParamsFather[10].Value = bill.TotalQty;
            // VipID goes into an Int parameter here, while BuyOrder sends VipCode as text under
            // the same parameter name.
            sqlParamsFather[11].Value = bill.VipID;
            sqlParamsFather[12].Value = bill.VipDisCount;
            // Output only: MB_InsertBillIndex returns the new header's id here, and that id is
            // what links the detail rows to the header.
            sqlParamsFather[13].Direction = ParameterDirection.Output;
            sqlParamsFather[14].Value = bill.SaveCardID;//H2020增加

            foreach (SqlParameter p in sqlParamsFather)
            {
                sqlComandFather.Parameters.Add(p);
            }
            //循环保存子表数据
            SqlCommand[] sqlCommands = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                sqlCommands[i] = con.CreateCommand();
                sqlCommands[i].CommandText = "MB_InsertSaleBill";
                sqlCommands[i].CommandType = CommandType.StoredProcedure;
                sqlCommands[i].Transaction = trans;
                // Index positions are fixed: 6 is @MBillNumberId, which receives the header id
                // before execution, and 21 is @MProdate, filled from the line's Prodate. The unit,
                // batch, batch number, cost price and cost total parameters take their values from
                // the line when they are created.
                SqlParameter[] sqlParams = new SqlParameter[]{
                new SqlParameter("@Type", SqlDbType.Int),
                    new SqlParameter("@Mbtypeid", SqlDbType.VarChar, 50),
                     new SqlParameter("@Metypeid", SqlDbType.VarChar, 50),
                      new SqlParameter("@Mktypeid", SqlDbType.VarChar, 50),
                      new SqlParameter("@MBillName", SqlDbType.VarChar, 10),
                      new SqlParameter("@MDate", SqlDbType.VarChar, 10),
                      new SqlParameter("@MBillNumberId", SqlDbType.Decimal),
                      new SqlParameter("@MPtypeId", SqlDbType.VarChar, 50),
                      new SqlParameter("@MQty", SqlDbType.Decimal),
                      new SqlParameter("@MSalePrice", SqlDbType.Decimal),
                      new SqlParameter("@MTotal", SqlDbType.Decimal),
                      new SqlParameter("@MDiscount", SqlDbType.Decimal),
                      new SqlParameter("@MDiscountPrice", SqlDbType.Decimal),
                      new SqlParameter("@MnCostMode", SqlDbType.Int),
                      new SqlParameter("@Mdiscounttotal", SqlDbType.Decimal),
                      new SqlParameter("@MSaleTotal", SqlDbType.Decimal),
                      new SqlParameter("@unit",body[i].IsUnitTow),
                      new SqlParameter("@batchs",body[i].Batchs),
                      new SqlParameter("@batchnumber",body[i].Batchnumber),
                      new SqlParameter("@MCostPrice", body[i].CostPrice),
                      new SqlParameter("@MCostTotal", body[i].CostTotal),
                   //新加字段
                     new SqlParameter("@MProdate", SqlDbType.VarChar,10)
                    };
                sqlParams[0].Value = (int)ztType;
                sqlParams[1].Value = bill.BtypeId;
                sqlParams[2].Value = bill.EtypeId;
                sqlParams[3].Value = bill.KtypeId;
                sqlParams[4].Value = bill.BillName;
                sqlParams[5].Value = bill.BillDate;
                // This value is replaced with the header id after MB_InsertBillIndex runs, before
                // this command executes.
                sqlParams[6].Value = body[i].BillNumberID;
                sqlParams[7].Value = body[i].ChvPTypeID;
                sqlParams[8].Value = body[i].Qty;
                sqlParams[9].Value = body[i].Price;
                // Line amounts, for example with Qty 3, Price 10 and Discount 0.9: @MTotal and
                // @Mdiscounttotal both get HHTotal(27), @MSaleTotal gets HHTotal(30), and
                // @MDiscountPrice is 9 rounded to two places by decimal.Round, which rounds halves
                // to even by default.
                sqlParams[10].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price * body[i].Discount);
                sqlParams[11].Value = body[i].Discount;
                sqlParams[12].Value = decimal.Round(body[i].Discount * body[i].Price, 2);
                // Cost mode 0 is sent for lines without batches and 3 for batched lines. BuyOrder
                // instead takes the cost mode from the line's CostMode.
                sqlParams[13].Value = body[i].Batchs == 0 ? 0 : 3;
                sqlParams[14].Value = DataFormat.HHTotal(body[i].Discount * body[i].Price * body[i].Qty);
                sqlParams[15].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price);
                //新加字段
                sqlParams[21].Value = body[i].Prodate;

                foreach (SqlParameter p in sqlParams)
                {
                    sqlCommands[i].Parameters.Add(p);
                }

            }

            try
            {
                // The header runs first. Its output id is read from parameter 13 and copied into
                // parameter 6 of each detail command before that command runs.
                sqlComandFather.ExecuteNonQuery();
                int id = int.Parse(sqlComandFather.Parameters[13].Value.ToString());
                foreach (SqlCommand comand in sqlCommands)
                {
                    comand.Parameters[6].Value = id;
                    comand.ExecuteNonQuery();
                }
                trans.Commit();
                return true;
            }
            catch
            {
                // Any exception from the header or from a detail line rolls the whole bill back.
                // The exception itself is not rethrown, so the caller only sees false.
                trans.Rollback();
                return false;
            }
        }
    }

    /// <summary>
    /// 保存销售订单
    /// </summary>
    /// <param name="bill"></param>
    /// <param name="body"></param>
    /// <returns></returns>
    public static bool SaveOrder(Bill bill, BillBody[] body)
    {
        // Same header-then-details pattern as SaveBill, but against MB_InsertOrderIndex and
        // MB_UpdateOrderBill. Here the output id is parameter 12, and each detail's id slot is
        // parameter 1.
        string conStr = App.GetConStr();
        AccountTtype ztType = AccountTtype.HHuang;
        using (SqlConnection con = new SqlConnection(conStr))
        {
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            SqlTransaction trans = con.BeginTransaction();
            SqlCommand sqlComandFather = con.CreateCommand();
            sqlComandFather.CommandType = CommandType.StoredProcedure;
            sqlComandFather.CommandText = "MB_InsertOrderIndex";
            sqlComandFather.Transaction = trans;
            // The field order differs from SaveBill's header: Explain is sent as @MComment,
            // ReachDate is included, and there are no VIP or stored-value-card fields.
            SqlParameter[] sqlParamsFather = new SqlParameter[]{
                new SqlParameter("@Type", SqlDbType.Int),
                    new SqlParameter("@MBtypeId", SqlDbType.VarChar, 50),
                      new SqlParameter("@MEtypeId", SqlDbType.VarChar, 50),
                        new SqlParameter("@MKtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MBillDate", SqlDbType.VarChar, 50),
                    new SqlParameter("@MBillCode", SqlDbType.VarChar, 50),
                     new SqlParameter("@MBillName", SqlDbType.VarChar, 50),
                      new SqlParameter("@MTotalMoney", SqlDbType.Decimal),
                      new SqlParameter("@MTotalQty", SqlDbType.Decimal),
                      new SqlParameter("@MComment", SqlDbType.VarChar, 200),
                       new SqlParameter("MChecke", SqlDbType.VarChar, 200),
                        new SqlParameter("@MReachDate", SqlDbType.VarChar, 200),
                        new SqlParameter("@MBillNumberID", SqlDbType.Int, 4)
                };

            sqlParamsFather[0].Value = (int)ztType;
            sqlParamsFather[1].Value = bill.BtypeId;
            sqlParamsFather[2].Value = bill.EtypeId;
            sqlParamsFather[3].Value = bill.KtypeId;
            sqlParamsFather[4].Value = bill.BillDate;
            sqlParamsFather[5].Value = bill.BillCode;
            sqlParamsFather[6].Value = bill.BillName;
            sqlParamsFather[7].Value = bill.TotalMoney;
            sqlParamsFather[8].Value = bill.TotalQty;
            sqlParamsFather[9].Value = bill.Explain;
            sqlParamsFather[10].Value = bill.CheckE;
            sqlParamsFather[11].Value = bill.ReachDate;
            sqlParamsFather[12].Direction = ParameterDirection.Output;
            foreach (SqlParameter p in sqlParamsFather)
            {
                sqlComandFather.Parameters.Add(p);
            }
            //循环保存子表数据
            SqlCommand[] sqlCommands = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                sqlCommands[i] = con.CreateCommand();
                sqlCommands[i].CommandText = "MB_UpdateOrderBill";
                sqlCommands[i].CommandType = CommandType.StoredProcedure;
                sqlCommands[i].Transaction = trans;
                // Unlike SaveBill, @numTotal holds the undiscounted Qty × Price and @discounttotal
                // holds the discounted amount, and the discount price goes through HHPrice instead
                // of rounding to two places. @MnCostMode is decided when the parameter is created:
                // 0 without batches, 3 with batches. Index 18 is @MProdate.
                SqlParameter[] sqlParams = new SqlParameter[]{
                 new SqlParameter("@Type", SqlDbType.Int),
                new SqlParameter("@intBillNumberID", SqlDbType.Decimal),
                    new SqlParameter("@Mbtypeid", SqlDbType.VarChar, 50),
                     new SqlParameter("@Metypeid", SqlDbType.VarChar, 50),
                      new SqlParameter("@Mktypeid", SqlDbType.VarChar, 50),
                    new SqlParameter("@chvPTypeID", SqlDbType.VarChar, 50),
                      new SqlParameter("@numQty", SqlDbType.Decimal),
                      new SqlParameter("@numPrice", SqlDbType.Decimal),
                      new SqlParameter("@numTotal", SqlDbType.Decimal),
                      new SqlParameter("@numDiscount", SqlDbType.Decimal),
                      new SqlParameter("@numDiscountPrice", SqlDbType.Decimal),
                      new SqlParameter("@Mdate", SqlDbType.VarChar, 10),
                      new SqlParameter("@discounttotal", SqlDbType.Decimal),
                      new SqlParameter("@intIsUnitTow",body[i].IsUnitTow),
                      new SqlParameter("@batchs",body[i].Batchs),
                      new SqlParameter("@batchnumber",body[i].Batchnumber),
                      new SqlParameter("@MnCostMode", body[i].Batchs == 0 ? 0 :3),
                      new SqlParameter("@MCostPrice", body[i].CostPrice),
                //新增
                    new SqlParameter("@MProdate",SqlDbType.VarChar,10)
                    };
                sqlParams[0].Value = (int)ztType;
                // This value is replaced with the order header id after MB_InsertOrderIndex has
                // run.
                sqlParams[1].Value = body[i].BillNumberID;
                sqlParams[2].Value = bill.BtypeId;
                sqlParams[3].Value = bill.EtypeId;
                sqlParams[4].Value = bill.KtypeId;
                sqlParams[5].Value = body[i].ChvPTypeID;
                sqlParams[6].Value = body[i].Qty;
                sqlParams[7].Value = body[i].Price;
                sqlParams[8].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price);
                sqlParams[9].Value = body[i].Discount;
                sqlParams[10].Value = DataFormat.HHPrice(body[i].Discount * body[i].Price);
                sqlParams[11].Value = bill.BillDate;
                sqlParams[12].Value = DataFormat.HHTotal(body[i].Discount * body[i].Price * body[i].Qty);

                //新增字段
                sqlParams[18].Value = body[i].Prodate;

                foreach (SqlParameter p in sqlParams)
                {
                    sqlCommands[i].Parameters.Add(p);
                }
            }

            // The header must run first so that output parameter 12 holds the new order id. That
            // id is then copied into parameter 1 of every detail command before it executes.
            try
            {
                //执行保存订单信息
                sqlComandFather.ExecuteNonQuery();
                //获取生成订单的订单号
                int id = int.Parse(sqlComandFather.Parameters[12].Value.ToString());
                foreach (SqlCommand comand in sqlCommands)
                {
                    comand.Parameters[1].Value = id;
                    comand.ExecuteNonQuery();
                }
                trans.Commit();
                return true;
            }
            catch
            {
                // Any failure undoes the order header and all of its lines together, and the
                // caller sees only false.
                trans.Rollback();
                return false;
            }
        }
    }
    /// <summary>
    /// 保存采购销售订单（这个方法会丢掉3个价格设置的值）（销售类的进行三个单位设置后再执行）
    /// </summary>
    /// <param name="bill"></param>
    /// <param name="body"></param>
    /// <returns></returns>
    public static bool BuyOrder(Bill bill, BillBody[] body)
    {
        // Uses the same header and detail procedures as SaveBill, but it reads the new header id
        // with a separate query and sends every line with batchs 0 and an empty batch number.
        string conStr = App.GetConStr();
        AccountTtype ztType = AccountTtype.HHuang;
        using (SqlConnection con = new SqlConnection(conStr))
        {
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            SqlTransaction trans = con.BeginTransaction();
            SqlCommand sqlComandFather = con.CreateCommand();
            sqlComandFather.CommandType = CommandType.StoredProcedure;
            sqlComandFather.CommandText = "MB_InsertBillIndex";
            sqlComandFather.Transaction = trans;
            // Here @MVipCode is declared VarChar and receives bill.VipCode, and @MSaveCardID is
            // fixed to 0.
            SqlParameter[] sqlParamsFather = new SqlParameter[]{
                new SqlParameter("@Type", SqlDbType.Int),
                   new SqlParameter("@MBillDate", SqlDbType.VarChar, 10),
                    new SqlParameter("@MBillCode", SqlDbType.VarChar, 200),
                     new SqlParameter("@MBillName", SqlDbType.VarChar, 50),
                      new SqlParameter("@MExplain", SqlDbType.VarChar, 50),
                    new SqlParameter("@MBtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MEtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MKtypeId", SqlDbType.VarChar, 50),
                    new SqlParameter("@MCheckE", SqlDbType.VarChar, 50),
                      new SqlParameter("@MTotalMoney", SqlDbType.Decimal),
                      new SqlParameter("@MTotalQty", SqlDbType.Decimal),
                  new SqlParameter("@MVipCode", SqlDbType.VarChar, 50),
                  new SqlParameter("@MVIPDisCount", SqlDbType.Decimal),
                   new SqlParameter("@MBillNumberID", SqlDbType.Int, 4),
                    new SqlParameter("@MSaveCardID", SqlDbType.Int)
                };
            sqlParamsFather[0].Value = (int)ztType;
            sqlParamsFather[1].Value = bill.BillDate;
            sqlParamsFather[2].Value = bill.BillCode;
            sqlParamsFather[3].Value = bill.BillName;
            sqlParamsFather[4].Value = bill.Explain;
            sqlParamsFather[5].Value = bill.BtypeId;
            sqlParamsFather[6].Value = bill.EtypeId;
            sqlParamsFather[7].Value = bill.KtypeId;
            sqlParamsFather[8].Value = bill.CheckE;
            sqlParamsFather[9].Value = bill.TotalMoney;
            sqlParamsFather[10].Value = bill.TotalQty;
            sqlParamsFather[11].Value = bill.VipCode;
            sqlParamsFather[12].Value = bill.VipDisCount;
            sqlParamsFather[13].Direction = ParameterDirection.Output;
            sqlParamsFather[14].Value = 0;//H2020新增
            foreach (SqlParameter p in sqlParamsFather)
            {
                sqlComandFather.Parameters.Add(p);
            }
            //循环保存子表数据
            SqlCommand[] sqlCommands = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                sqlCommands[i] = con.CreateCommand();
                sqlCommands[i].CommandText = "MB_InsertSaleBill";
                sqlCommands[i].CommandType = CommandType.StoredProcedure;
                sqlCommands[i].Transaction = trans;
                // This detail list ends at @batchnumber, so this method sends MB_InsertSaleBill no
                // cost price, cost total or production date.
                SqlParameter[] sqlParams = new SqlParameter[]{
                new SqlParameter("@Type", SqlDbType.Int),
                    new SqlParameter("@Mbtypeid", SqlDbType.VarChar, 50),
                     new SqlParameter("@Metypeid", SqlDbType.VarChar, 50),
                      new SqlParameter("@Mktypeid", SqlDbType.VarChar, 50),
                      new SqlParameter("@MBillName", SqlDbType.VarChar, 10),
                      new SqlParameter("@MDate", SqlDbType.VarChar, 10),
                      new SqlParameter("@MBillNumberId", SqlDbType.Decimal),
                      new SqlParameter("@MPtypeId", SqlDbType.VarChar, 50),
                      new SqlParameter("@MQty", SqlDbType.Decimal),
                      new SqlParameter("@MSalePrice", SqlDbType.Decimal),
                      new SqlParameter("@MTotal", SqlDbType.Decimal),
                      new SqlParameter("@MDiscount", SqlDbType.Decimal),
                      new SqlParameter("@MDiscountPrice", SqlDbType.Decimal),
                      new SqlParameter("@MnCostMode", SqlDbType.Int),
                      new SqlParameter("@Mdiscounttotal", SqlDbType.Decimal),
                      new SqlParameter("@MSaleTotal", SqlDbType.Decimal),
                      new SqlParameter("@unit",body[i].IsUnitTow),
                      new SqlParameter("@batchs",SqlDbType.Int) { Value = 0 },
                      new SqlParameter("@batchnumber","")
                    };
                sqlParams[0].Value = (int)ztType;
                sqlParams[1].Value = bill.BtypeId;
                sqlParams[2].Value = bill.EtypeId;
                sqlParams[3].Value = bill.KtypeId;
                sqlParams[4].Value = bill.BillName;
                sqlParams[5].Value = bill.BillDate;
                sqlParams[6].Value = body[i].BillNumberID;
                sqlParams[7].Value = body[i].ChvPTypeID;
                sqlParams[8].Value = body[i].Qty;
                sqlParams[9].Value = body[i].Price;
                sqlParams[10].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price * body[i].Discount);
                sqlParams[11].Value = body[i].Discount;
                sqlParams[12].Value = DataFormat.HHPrice(body[i].Discount * body[i].Price);
                // The cost mode comes from the line's CostMode, not from its batch count.
                sqlParams[13].Value = body[i].CostMode;
                sqlParams[14].Value = DataFormat.HHTotal(body[i].Discount * body[i].Price * body[i].Qty);
                sqlParams[15].Value = DataFormat.HHTotal(body[i].Qty * body[i].Price);
                foreach (SqlParameter p in sqlParams)
                {
                    sqlCommands[i].Parameters.Add(p);
                }
            }

            try
            {
                // After the header insert, the same command object is switched to plain text and
                // reused to read the id.
                sqlComandFather.ExecuteNonQuery();

                //使用查询取id
                sqlComandFather.CommandType = CommandType.Text;
                // SELECT @@IDENTITY returns the last identity value generated on this connection
                // in any scope, so the id is whatever MB_InsertBillIndex, or anything it fires,
                // inserted last.
                sqlComandFather.CommandText = "SELECT @@IDENTITY AS ID";
                int id = int.Parse(sqlComandFather.ExecuteScalar().ToString());
                foreach (SqlCommand comand in sqlCommands)
                {
                    comand.Parameters[6].Value = id;
                    comand.ExecuteNonQuery();
                }
                trans.Commit();
                return true;
            }
            catch
            {
                // A failed header or line undoes everything and returns false without passing the
                // exception on.
                trans.Rollback();
                return false;
            }
        }
    }
    /// <summary>
    /// 查询仓库资料
    /// </summary>
    /// <param name="fullname"></param>
    /// <returns>返回仓库资料，如果返回条数为1时直接显示仓库名称，反之则列表展现</returns>
    public static DataTable GetLegalStock(string fullname)
    {
        // The search term is wrapped as %term% and matched against the name, Namepy and user code
        // columns.
        SqlParameter[] sp = new SqlParameter[1];
        sp[0] = new SqlParameter("@fullname", SqlDbType.VarChar);
        sp[0].Value = "%" + fullname + "%";
        StringBuilder strSql = new StringBuilder();

        // Both branches keep only rows whose parid is '00000'.
        if (App.softVertion == SoftVersion.hhII_81)
        {
            // hhII_81 版仓库列名带 k 前缀，取别名与另一分支返回的列名一致
            strSql.Append(" select *,ktypeid as TypeId,kfullname as fullname,kusercode as usercode from stock ");
            strSql.Append(" where ");
            strSql.Append(" (kFullName like @fullname or kNamepy like @fullname or kusercode like @fullname )");
            strSql.Append("  and parid ='00000'");
        }
        else
        {
            strSql.Append(" select * from stock ");
            strSql.Append(" where ");
            strSql.Append(" (FullName like @fullname or Namepy like @fullname or usercode like @fullname )");
            strSql.Append("  and parid ='00000'");
        }
        // DBHelper.connectionString is static and shared. It is set to the current database before
        // the static Query call, and it keeps that value after this method returns.
        string strCONSTRING = DBHelper.connectionString;
        DBHelper.connectionString = App.GetConStr();
        DataTable dt = DBHelper.Query(strSql.ToString(), sp).Tables[0];
        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
        }
        return dt;
    }
    /// <summary>
    /// 返回商品树
    /// </summary>
    /// <param name="ktypeId">仓库编号</param>
    /// <param name="strvalue"> 查询关键字</param>
    /// <param name="type"> 查询方式 pn 编码名称查询 bs 过滤商品条码</param>
    /// <returns></returns>
    public static DataTable GetBSGoodsTree(string ktypeId, string strvalue, string type)
    {
        // The procedure gets parent '00000', the warehouse, @BHAVEQTY '0', operator '00000' and
        // @DISPLAYSTOP 1. For hhII_81 the Mb_ variant of the procedure is called.
        DBHelper db = new DBHelper(App.GetConStr());
        SqlParameter[] sp = new SqlParameter[]{
                new SqlParameter("@SZPARID","00000"),
                new SqlParameter("@SZKTYPEID",ktypeId),
                new SqlParameter("@BHAVEQTY","0"),
                new SqlParameter("@OPERATORID","00000"),
                new SqlParameter("@DISPLAYSTOP",SqlDbType.Int)
                 };
        sp[4].Value = 1;
        DataTable dt = new DataTable();
        if (App.softVertion == SoftVersion.hhII_81)
        {
            dt = db.RunProceduerDt("Mb_p_hh_GetBSGoodsTree", sp);
        }
        else
        {
            dt = db.RunProceduerDt("p_hh_GetBSGoodsTree", sp);
        }
        // Rows are numbered before filtering, so No keeps each row's position in the full list.
        // For example, if only rows 2 and 4 match, the result shows No values "2" and "4". These
        // labels have no ". | " suffix, unlike most other lists in this class.
        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString();
        }
        // The search text is escaped for DataColumn LIKE syntax before it is spliced into
        // RowFilter, so a ' or % typed by the user is matched literally.
        string likeValue = EscapeFilterLikeValue(strvalue);
        // type is upper-cased, so "pn" and "PN" both select name search, and any other value, such
        // as "bs", searches bar codes. type must not be null.
        if (type.ToUpper() == "PN")
        {
            //两种模式，编码名称查询和条码查询
            dt.DefaultView.RowFilter = " (FullName like '%" + likeValue + "%' or Namepy like '%" + likeValue + "%' or usercode like '%" + likeValue + "%') ";
        }
        else
        {
            // Uses the uBarCode column when the procedure returns one and falls back to BarCode
            // otherwise.
            if (dt.Columns["uBarCode"] != null)
            {
                dt.DefaultView.RowFilter = "  uBarCode like '%" + likeValue + "%'";
            }
            else
            {
                dt.DefaultView.RowFilter = "  BarCode like '%" + likeValue + "%'";
            }

        }
        // ToTable copies only the rows passing the filter into a new table and leaves dt's own
        // rows as they are.
        return dt.DefaultView.ToTable();
    }
    /// <summary>
    /// 返回商品详情，
    /// </summary>
    /// <param name="ptypeId"></param>
    /// <returns></returns>
    public static DataTable QueryOneGoodsStocks(string ptypeId)
    {
        // The warehouse comes from the session entry "ktype", so this needs a current HttpContext
        // with a KType stored there; otherwise the as-cast yields null and .TypeId throws.
        string ktypeid = (HttpContext.Current.Session["ktype"] as KType).TypeId;
        // @Date is today's date formatted by ToShortDateString, so its text depends on the current
        // culture.
        SqlParameter[] sps = new SqlParameter[]{
                                new SqlParameter("@cMode",1),
                                new SqlParameter("@szKTypeID",ktypeid),
                                new SqlParameter("@szPTypeID",ptypeId),
                                new SqlParameter("@Price",SqlDbType.Decimal),
                                new SqlParameter("@JobNumber",""),
                                new SqlParameter("@OutFactoryDate",""),
	                            new SqlParameter("@Date",DateTime.Now.ToShortDateString()),
	                            new SqlParameter("@Operator","00000"),
	                            new SqlParameter("@GoodsOrder",SqlDbType.Int),
	                            new SqlParameter("@qty",SqlDbType.Int)
                                };
        sps[3].Value = 0;
        sps[8].Value = 0;
        sps[9].Value = 0;
        DBHelper db = new DBHelper(App.GetConStr());
        DataTable dt = db.RunProceduerDt("P_HH_QueryOneGoodsStocks", sps);
        return dt;
    }
    /// <summary>
    /// 盘点的保存操作,商品资料--> 仓库盘点
    /// </summary>
    /// <param name="bill"></param>
    /// <param name="body"></param>
    /// <returns></returns>
    public static bool SaveCheckedCount(Bill bill, BillBody[] body)
    {
        // Count lines are saved for the bill's warehouse, and BillCode serves as the count tag,
        // sent as @nUpdateTag and matched against UpdateTag.
        string typeId = App.LoginUser.TypeId;
        string ktypeid = bill.KtypeId;
        string conStr = App.GetConStr();
        using (SqlConnection con = new SqlConnection(conStr))
        {
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            SqlTransaction trans = con.BeginTransaction();
            // This extra command is used only to read the existing count rows inside the same
            // transaction.
            SqlCommand sqlComand = con.CreateCommand();
            sqlComand.Transaction = trans;
            //循环保存子表数据
            SqlCommand[] sqlCommands = new SqlCommand[body.Length];
            // Each line first gets a p_hh_SaveCheckedCount command. Lines that already have a
            // count row are switched below to a text UPDATE that reuses the same attached
            // parameters.
            for (int i = 0; i < body.Length; i++)
            {
                sqlCommands[i] = con.CreateCommand();
                sqlCommands[i].CommandText = "p_hh_SaveCheckedCount";
                sqlCommands[i].CommandType = CommandType.StoredProcedure;
                sqlCommands[i].Transaction = trans;
                // Positions matter: later code reads the product id from index 1 and the counted
                // quantity from index 2.
                SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@szKTypeID", ktypeid),
                    new SqlParameter("@szPTypeID", body[i].ChvPTypeID),
                    new SqlParameter("@dQty", body[i].Qty),
                    new SqlParameter("@lGoodsNO",SqlDbType.Int),
                    new SqlParameter("@lCostMode", SqlDbType.Int),
                    new SqlParameter("@Date", bill.BillDate),
                    new SqlParameter("@StockQty", body[i].StockQty),
                    new SqlParameter("@nUpdateTag", bill.BillCode),
                    new SqlParameter("@JobNumber", ""),
                    new SqlParameter("@OutFactoryDate", ""),
                    new SqlParameter("@Total",body[i].Total),//H0920新增价格
                    new SqlParameter("@etypeid",typeId),//会引起仓库盘点清空的条件
                    new SqlParameter("@checkedmode",SqlDbType.Int),
                    new SqlParameter("@CheckedID",SqlDbType.Int)
                    };
                sqlParams[3].Value = 0;
                sqlParams[4].Value = 0;
                sqlParams[12].Value = 0;
                sqlParams[13].Value = 0;
                foreach (SqlParameter p in sqlParams)
                {
                    sqlCommands[i].Parameters.Add(p);
                }
            }
            try
            {
                sqlComand.CommandType = CommandType.Text;
                StringBuilder str = new StringBuilder();

                // Existing rows for this tag and warehouse are loaded once, before any line is
                // written, and rows with an empty ptypeid are left out.
                str.Append(" select * from CheckedCount ");
                str.Append(" where ");
                str.Append(" UpdateTag = @UpdateTag");

                str.Append(" and ");
                str.Append(" KTypeID = @KTypeID");
                str.Append(" and ptypeid<>''");

                sqlComand.CommandText = str.ToString();
                sqlComand.Parameters.AddWithValue("@UpdateTag", (object)bill.BillCode ?? DBNull.Value);
                sqlComand.Parameters.AddWithValue("@KTypeID", (object)ktypeid ?? DBNull.Value);

                SqlDataAdapter da = new SqlDataAdapter(sqlComand);
                DataTable dt = new DataTable();

                // Fill runs on the already open connection inside the transaction, because
                // sqlComand is enlisted in it.
                da.Fill(dt);

                foreach (SqlCommand cm in sqlCommands)
                {
                    // Rows are matched by product only, and the product id is quote-escaped
                    // because it is spliced into the Select expression. If several rows match,
                    // only the first is used.
                    DataRow[] rows = dt.Select(" PtypeID = '" + EscapeFilterValue(cm.Parameters[1].Value.ToString()) + "'");
                    if (rows.Length != 0)
                    {
                        cm.CommandType = CommandType.Text;
                        StringBuilder str2 = new StringBuilder();
                        decimal checkedNumber = new decimal(0);
                        // An empty CheckedNumber counts as 0, and the new quantity is added to the
                        // stored one; for example, a stored 5 plus a counted 3 writes 8.
                        if (!string.IsNullOrEmpty(rows[0]["CheckedNumber"].ToString()))
                        {
                            checkedNumber = decimal.Parse(rows[0]["CheckedNumber"].ToString());
                        }
                        checkedNumber = checkedNumber + decimal.Parse(cm.Parameters[2].Value.ToString());
                        // The new total is written into the SQL text itself, while the WHERE
                        // clause binds to @nUpdateTag, @szKTypeID and @szPTypeID, which are
                        // already attached to this command. The other attached parameters have no
                        // placeholder in this text.
                        str2.Append(" update  CheckedCount  set CheckedNumber =" + checkedNumber.ToString());
                        str2.Append(" where ");
                        str2.Append(" UpdateTag = @nUpdateTag ");

                        str2.Append(" and ");
                        str2.Append(" KTypeID = @szKTypeID");

                        str2.Append(" and ptypeid= @szPTypeID");
                        cm.CommandText = str2.ToString();
                    }
                    // Runs either the UPDATE or, when no row matched, the stored procedure.
                    cm.ExecuteNonQuery();
                }
                trans.Commit();
                return true;
            }
            catch
            {
                // Any failure undoes every line of the count, and only false reaches the caller.
                trans.Rollback();
                return false;
            }
        }
    }

    /// <summary>
    /// 返回一个仓库盘点编号对象，包括日期updatetag和日期
    /// </summary>
    /// <param name="ktypeid"></param>
    /// <returns></returns>
    public static DataTable p_hh_AddOneCheckTag(string ktypeid)
    {
        // @date is InputOutput but gets no value here. AddOneCheckTag below passes a date in the
        // same slot. @updatetag and @mode are outputs only.
        string typeId = App.LoginUser.TypeId;
        SqlParameter[] sp ={
	                        new SqlParameter("@ktypeid",ktypeid),
	                        new SqlParameter("@date",SqlDbType.VarChar,10),
	                        new SqlParameter("@updatetag",SqlDbType.Int,4),
	                        new SqlParameter("@etypeid",typeId),
	                        new SqlParameter("@mode",SqlDbType.Int,4)
                        };
        sp[1].Direction = ParameterDirection.InputOutput;
        sp[2].Direction = ParameterDirection.Output;
        sp[4].Direction = ParameterDirection.Output;

        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_AddOneCheckTag", sp);
        dt.Columns.Add("date");
        dt.Columns.Add("updatetag");
        // The output date and tag are appended as a new row after any rows the procedure returned,
        // so they sit in the last row.
        DataRow row = dt.NewRow();
        row["date"] = sp[1].Value;
        row["updatetag"] = sp[2].Value;
        dt.Rows.Add(row);
        return dt;
    }
    /// <summary>
    /// 返回一个仓库盘点编号对象，包括日期date和updatetag
    /// </summary>
    /// <param name="date">盘点日期</param>
    /// <returns></returns>
    public static DataTable AddOneCheckTag(string date)
    {
        // Same call as p_hh_AddOneCheckTag, but the warehouse comes from the session entry "ktype"
        // and the caller's date is sent in. The returned row carries the date the procedure hands
        // back in that slot.
        string typeId = App.LoginUser.TypeId;
        string ktypeid = (HttpContext.Current.Session["ktype"] as KType).TypeId;
        SqlParameter[] sp ={
	                        new SqlParameter("@ktypeid",ktypeid),
	                        new SqlParameter("@date",SqlDbType.VarChar,10),
	                        new SqlParameter("@updatetag",SqlDbType.Int,4),
	                        new SqlParameter("@etypeid",typeId),
	                        new SqlParameter("@mode",SqlDbType.Int,4)
                        };
        sp[1].Direction = ParameterDirection.InputOutput;
        sp[1].Value = date;
        sp[2].Direction = ParameterDirection.Output;
        sp[4].Direction = ParameterDirection.Output;

        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_AddOneCheckTag", sp);
        dt.Columns.Add("date");
        dt.Columns.Add("updatetag");
        DataRow row = dt.NewRow();
        row["date"] = sp[1].Value;
        row["updatetag"] = sp[2].Value;
        dt.Rows.Add(row);
        return dt;
    }
    /// <summary>
    /// 判断是否启用会计期间
    /// </summary>
    /// <returns></returns>
    public static string GetSysValueByPeriod()
    {
        // Falls back to "2" when p_hh_GetSysValue returns nothing for "Period". Any value that
        // Common.HasValue accepts replaces it unchanged.
        string period = "2";//最新版用年
        SqlParameter[] sp = new SqlParameter[]{
		            new SqlParameter("@szName","Period"),
		            new SqlParameter("@szReturn",SqlDbType.VarChar,22)
	                };
        sp[1].Direction = ParameterDirection.Output;
        DBUtility.DbHelperSQL.ProductDbHelper().RunProcedure("p_hh_GetSysValue", sp);
        if (Common.HasValue(sp[1].Value.ToString()))
        {
            period = sp[1].Value.ToString();//返回0为非会计期间
        }
        return period;
    }
    /// <summary>
    /// 修改hh版的账户
    /// </summary>
    /// <returns></returns>
    public static DataTable GetAllAtpeInfo()
    {
        //获取启用期间和年
        string period = GetSysValueByPeriod();
        // The period found above is passed to F_GetAllAtypeInfo in mode "C" with an empty account
        // id.
        SqlParameter[] parameter = new SqlParameter[]{
			new SqlParameter("@cMode","C"),
			new SqlParameter("@szAtypeId",""),
			new SqlParameter("@szPeriod", period)//启用期
		    };
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("F_GetAllAtypeInfo", parameter);
        // The whole atype table is read once so that names can be looked up in memory for every
        // account row.
        DataTable dt2 = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(" select * from atype ");
        // lj is ttl00 plus ttl for each row; for example, 100 and 25 give 125. Both are parsed
        // from text, so each row needs numeric values in them.
        dt.Columns.Add("lj");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["lj"] = (decimal.Parse(dt.Rows[i]["ttl00"].ToString()) + decimal.Parse(dt.Rows[i]["ttl"].ToString()));

        }
        // Only for softVertion hhII are typeid, usercode and fullname filled: typeid copies
        // atypeid, and ausercode and afullname are looked up in atype. An account missing from
        // atype gets empty strings.
        if (App.softVertion == SoftVersion.hhII)
        {
            if (dt.Columns["typeid"] == null)
            {
                dt.Columns.Add("typeid");
            }
            if (dt.Columns["usercode"] == null)
            {
                dt.Columns.Add("usercode");
            }
            if (dt.Columns["fullname"] == null)
            {
                dt.Columns.Add("fullname");
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["typeid"] = dt.Rows[i]["atypeid"];
                DataRow[] rows = dt2.Select("atypeid = '" + dt.Rows[i]["atypeid"].ToString() + "'");
                string usercode = "";
                string fullname = "";
                if (rows.Length != 0)
                {
                    usercode = rows[0]["ausercode"].ToString();
                    fullname = rows[0]["afullname"].ToString();
                }
                dt.Rows[i]["usercode"] = usercode;
                dt.Rows[i]["fullname"] = fullname;
            }
        }

        // The table is passed through MobileTable.GetDataTableNo before it is returned.
        return MobileTable.GetDataTableNo(dt);
    }
    /// <summary>
    /// 查询是否启用会计期间，启用则返回启用到的期间，不启用则返回年
    /// </summary>
    /// <returns>不会计期间返回1表示年，会计期间返回2表示月</returns>
    private static string GetPeriod()
    {
        // Unlike GetSysValueByPeriod there is no fallback: a DBNull output becomes an empty
        // string, and that string is what Gethh_GetAtypeInfo sends as @szPeriod.
        SqlParameter[] param = new SqlParameter[]{
						new SqlParameter("@szName","Period"),
						new SqlParameter("@szReturn",SqlDbType.VarChar,100)
		            };
        param[1].Direction = ParameterDirection.Output;
        DBUtility.DbHelperSQL.ProductDbHelper().RunProcedure("p_hh_GetSysValue", param);
        return param[1].Value.ToString();
    }
    /// <summary>
    /// 商品统计和仓库统计使用（日结表方法）（获取当前会计月份[1表示按年，2表示月]）
    /// </summary>
    /// <returns></returns>
    public static DataTable Gethh_GetAtypeInfo()
    {
        // Calls p_hh_GetAtypeInfo in mode "S" with account "00000" and the raw period setting.
        string period = GetPeriod();
        SqlParameter[] parameter = new SqlParameter[]{
			new SqlParameter("@cMode","S"),
			new SqlParameter("@szAtypeID","00000"),
			new SqlParameter("@szPeriod",period)//启用期
			};
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetAtypeInfo", parameter);
        DataTable dt2 = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(" select * from atype ");
        // typeid, usercode and fullname are added only if the procedure did not return them, so
        // callers can rely on all three columns existing.
        if (dt.Columns["typeid"] == null)
        {
            dt.Columns.Add("typeid");
        }
        if (dt.Columns["usercode"] == null)
        {
            dt.Columns.Add("usercode");
        }
        if (dt.Columns["fullname"] == null)
        {
            dt.Columns.Add("fullname");
        }
        // typeid is copied from atypeid for every softVertion, but only when the procedure returns
        // an atypeid column.
        if (dt.Columns["atypeid"] != null)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["typeid"] = dt.Rows[i]["atypeid"];
            }
        }

        // Only the hhII_81 and hh366_81 values fill usercode and fullname from atype, and this
        // branch needs the atypeid column to be present.
        if (App.softVertion == SoftVersion.hhII_81 || App.softVertion == SoftVersion.hh366_81)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["typeid"] = dt.Rows[i]["atypeid"];
                DataRow[] rows = dt2.Select("atypeid = '" + dt.Rows[i]["atypeid"].ToString() + "'");
                string usercode = "";
                string fullname = "";
                if (rows.Length != 0)
                {
                    usercode = rows[0]["ausercode"].ToString();
                    fullname = rows[0]["afullname"].ToString();
                }
                dt.Rows[i]["usercode"] = usercode;
                dt.Rows[i]["fullname"] = fullname;
            }
        }
        return MobileTable.GetDataTableNo(dt);
    }
    /// <summary>
    /// 返回当前日期
    /// </summary>
    /// <returns></returns>
    public static string GetSysValue()
    {
        // Defaults to today's date as culture-dependent ToShortDateString text, and uses the
        // "startdate" system value instead whenever one is set.
        string dateTime = DateTime.Now.ToShortDateString();
        SqlParameter[] sp = new SqlParameter[]{
		            new SqlParameter("@szName","startdate"),
		            new SqlParameter("@szReturn",SqlDbType.VarChar,22)
	                };
        sp[1].Direction = ParameterDirection.Output;
        DBUtility.DbHelperSQL.ProductDbHelper().RunProcedure("p_hh_GetSysValue", sp);
        if (Common.HasValue(sp[1].Value.ToString()))
        {
            dateTime = sp[1].Value.ToString();
        }
        return dateTime;
    }
    /// <summary>
    /// Lists the journal lines of one account between two dates, labels each line with its voucher
    /// type name, and adds a running balance starting at 0 through the two-argument GetResultTable.
    /// </summary>
    public static DataTable GetGainDetails(string strBeginDate, string strEndDate, string typeid)
    {
        // Mode "A" is used with the account id as @szAtypeId. The period is fixed to "1", and the
        // other type filters are empty or "00000".
        SqlParameter[] param ={ new SqlParameter("@cMode", "A"),
                               new SqlParameter("@Vchtype", "0"),
                               new SqlParameter("@szAtypeId", typeid),
                               new SqlParameter("@szPtypeId", ""),
                               new SqlParameter("@szBtypeId", ""),
                               new SqlParameter("@szEtypeId", ""),
                               new SqlParameter("@szKtypeId", ""),
                               new SqlParameter("@szDtypeId","00000"),
                               new SqlParameter("@szZTypeID","00000"),
                               new SqlParameter("@szPeriod","1"),
                               new SqlParameter("@szBeginDate",strBeginDate),
                               new SqlParameter("@szEndDate", strEndDate),
                               new SqlParameter("@szKtypeId2", "00000")
                               };
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_GetDlyMemo", param);
        dt.Columns.Add("vchtypename");

        DBHelper db = new DBHelper(App.GetConStr());
        string str = "select vchtype,vname from vchtype";
        DataTable dtV = db.RunSqlDt(str);
        // Voucher type names are matched in memory by the text of vchtype.
        SetDtVchtypename(dt, dtV);

        // For softVertion hhII the procedure's aname column is renamed to ename, the same column
        // name GetGainDetails8 produces.
        if (App.softVertion == SoftVersion.hhII)
        {
            dt.Columns["aname"].ColumnName = "ename";
        }
        // The running balance starts from 0, so the first row's ystotal equals its own Increase
        // minus Reduce.
        return MobileTable.GetDataTableNo(GetResultTable(dt, 0));
    }
    /// <summary>
    /// 供收支明细调用（给往来资金明细表的vchtypename列赋值）
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="dtV"></param>
    private static void SetDtVchtypename(DataTable dt, DataTable dtV)
    {
        // For each row, scans the voucher-type table up to the first matching vchtype and copies
        // vname into vchtypename. Rows with no match keep DBNull, and the work grows with rows
        // times voucher types.
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            for (int j = 0; j < dtV.Rows.Count; j++)
            {
                if (dt.Rows[i]["vchtype"].ToString().Equals(dtV.Rows[j]["vchtype"].ToString()))
                {
                    dt.Rows[i]["vchtypename"] = dtV.Rows[j]["vname"].ToString();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 向DataTable里添加列并计算该行里他的差值。
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="pretotal"></param>
    /// <returns></returns>
    public static DataTable GetResultTable(DataTable dt, decimal pretotal)
    {
        // Builds a forward running balance: each row's ystotal is the previous balance plus its
        // Increase minus Reduce. For example, starting from 0 with rows (100,0) and (0,30),
        // ystotal becomes 100 and then 70.
        decimal lj = 0;
        // ystotal is added only when it is missing, so a table that already has the column gets
        // its values overwritten instead of Add throwing on a duplicate name.
        if (dt.Columns.IndexOf("ystotal") == -1)
        {
            dt.Columns.Add("ystotal", typeof(decimal));
        }
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // Increase and Reduce must hold non-null decimals, because they are unboxed directly.
            lj = (decimal)dt.Rows[i]["Increase"] - (decimal)dt.Rows[i]["Reduce"];
            pretotal += lj;
            dt.Rows[i]["ystotal"] = pretotal;
        }
        return dt;
    }
    /// <summary>
    /// Lists the products of the given warehouse from mb_p_hh_GetBSGoodsTree and keeps rows whose
    /// pnamepy, pfullname or pusercode contains strfullname and whose barcode contains strcode.
    /// Both terms are escaped for LIKE, and a null or empty term reduces to '%%'.
    /// </summary>
    public static DataTable GetHHPtypeBy8(string strfullname, string strcode, string ktypeId)
    {
        string ktypeid = ktypeId;
        SqlParameter[] sp ={ new SqlParameter("@szparid", "00000"),
                               new SqlParameter("@szktypeid", ktypeid),
                               new SqlParameter("@bhaveqty", SqlDbType.Bit),
                               new SqlParameter("@operatorid", "00000"),
                               new SqlParameter("@displaystop", SqlDbType.Int)
                               };
        // @bhaveqty is a bit set to 1 and @displaystop is 0, whereas GetBSGoodsTree sends '0' and
        // 1.
        sp[2].Value = 1;
        sp[4].Value = 0;
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("mb_p_hh_GetBSGoodsTree", sp);

        DataView dv = dt.DefaultView;
        //H0920//H0919增加Barcode为条件
        string nameValue = EscapeFilterLikeValue(strfullname);
        // Both conditions must hold, so a product that matches the name text but not the bar code
        // text is dropped.
        dv.RowFilter = " (pnamepy like '%" + nameValue + "%' or pfullname like '%" + nameValue + "%' or pusercode like '%" + nameValue + "%') and barcode like '%" + EscapeFilterLikeValue(strcode) + "%'";

        DataTable dtrevalue2 = dv.ToTable();

        return MobileTable.GetDataTableNo(dtrevalue2);
    }
    /// <summary>
    /// Same as the overload above, except that the warehouse comes from the session entry "ktype",
    /// which must hold a KType.
    /// </summary>
    public static DataTable GetHHPtypeBy8(string strfullname, string strcode)
    {
        string ktypeid = (HttpContext.Current.Session["ktype"] as KType).TypeId;
        SqlParameter[] sp ={ new SqlParameter("@szparid", "00000"),
                               new SqlParameter("@szktypeid", ktypeid),
                               new SqlParameter("@bhaveqty", SqlDbType.Bit),
                               new SqlParameter("@operatorid", "00000"),
                               new SqlParameter("@displaystop", SqlDbType.Int)
                               };
        sp[2].Value = 1;
        sp[4].Value = 0;
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("mb_p_hh_GetBSGoodsTree", sp);

        DataView dv = dt.DefaultView;
        //H0920//H0919增加Barcode为条件
        string nameValue = EscapeFilterLikeValue(strfullname);
        dv.RowFilter = " (pnamepy like '%" + nameValue + "%' or pfullname like '%" + nameValue + "%' or pusercode like '%" + nameValue + "%') and barcode like '%" + EscapeFilterLikeValue(strcode) + "%'";

        DataTable dtrevalue2 = dv.ToTable();
        return MobileTable.GetDataTableNo(dtrevalue2);
    }
    /// <summary>
    /// Finds the partner's parent itself, calls p_hh_GetBTypeIni2, then adds code, name,
    /// TelAndAddress and Area to each returned row from btype.
    /// </summary>
    public static DataTable GetBTypeIni2(string btypeid)
    {
        DBHelper db = new DBHelper(App.GetConStr());
        // The whole btype table is loaded once and used both to find the parent and to fill the
        // extra columns.
        DataTable btypeDt = db.RunSqlDt(" select * from btype ");
        string cZTypeID = "00000";
        string szParId = "00000";
        string OperatorID = "00000";
        // If the partner id is not in btype, the parent stays "00000".
        DataRow[] rows = btypeDt.Select(" btypeid = '" + EscapeFilterValue(btypeid) + "'");
        if (rows.Length != 0)
        {
            szParId = rows[0]["ParId"].ToString();
        }
        SqlParameter[] param ={ new SqlParameter("@cZTypeID", cZTypeID),
                               new SqlParameter("@szParId", szParId),
                               new SqlParameter("@szTypeId", btypeid),
                               new SqlParameter("@OperatorID", OperatorID) };
        DataTable dt = db.RunProceduerDt("p_hh_GetBTypeIni2", param);
        dt.Columns.Add("usercode");
        dt.Columns.Add("fullname");
        dt.Columns.Add("TelAndAddress");
        dt.Columns.Add("Area");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string ptypeid = dt.Rows[i]["btypeid"].ToString();
            rows = btypeDt.Select(" btypeid = '" + ptypeid + "'");
            // Rows whose btypeid is not in btype keep DBNull in the four added columns.
            if (rows.Length != 0)
            {
                dt.Rows[i]["usercode"] = rows[0]["busercode"].ToString();
                dt.Rows[i]["fullname"] = rows[0]["bfullname"].ToString();
                dt.Rows[i]["TelAndAddress"] = rows[0]["TelAndAddress"].ToString();
                dt.Rows[i]["Area"] = rows[0]["Area"].ToString();
            }
        }
        return MobileTable.GetDataTableNo(dt);
    }
    /// <summary>
    /// 查询往来单位对账(包括期初，合计)
    /// btypeid,atypeid(为应收或应付),ntype(1往来对账，2往来对账情况2)
    /// </summary>
    /// <returns></returns>
    public static DataTable GetDlyMemo8(string szBtypeid, string szBeginDate, string szEndDate, int ntype)
    {
        // Same flow as GetDlyMemo, except that the logged-in user's id is sent as @OPERATORID to
        // both procedures. As a result the array has 14 slots and the money outputs are at indexes
        // 8, 9 and 10.
        string typeId = App.LoginUser.TypeId;
        string aTypeId = "0000100005";
        if (ntype == 2)
        {
            aTypeId = "0000200001";
        }
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@szSelect", "BTYPE"),
                new SqlParameter("@szAtypeid", aTypeId) ,
                new SqlParameter("@szPtypeid", "" ),
                new SqlParameter("@szBtypeid", szBtypeid) ,
                new SqlParameter("@szEtypeid", "" ),
                new SqlParameter("@szKtypeid", "00000"),
                new SqlParameter("@szEndDate", szEndDate),  //至结束日期止的商品库存
                new SqlParameter("@OPERATORID", typeId),  //操作员
                new SqlParameter("@dQty",SqlDbType.Money),//输出期初
                new SqlParameter("@dTotal",SqlDbType.Money),//输出期初
                new SqlParameter("@YSdTotal", SqlDbType.Money),
                null, null, null
            };
        parameter[8].Direction = ParameterDirection.Output;
        parameter[9].Direction = ParameterDirection.Output;
        parameter[10].Direction = ParameterDirection.Output;

        DataTable dt = new DataTable();
        string strCONSTRING = DBHelper.connectionString;
        // The totals call goes through the static DBHelper.RunProcedure, which uses the shared
        // static connection string set here. The detail query further down uses a separate
        // DBHelper instance.
        DBHelper.connectionString = App.GetConStr();
        DBHelper.RunProcedure("P_HH_GetCurrentTotal", parameter, "tt");

        // These values are read before the array is refilled below, because slots 8 to 10 are then
        // replaced by input parameters.
        decimal dQty = decimal.Parse(parameter[8].Value.ToString());
        decimal dTotal = decimal.Parse(parameter[9].Value.ToString());
        decimal dyTotal = decimal.Parse(parameter[10].Value.ToString());
        // Negation for ntype 2, as in GetDlyMemo: 150 becomes -150 and -80 becomes 80.
        if (ntype == 2)
        {
            if (dQty > 0)
            {
                dQty = 0 - dQty;
            }
            else
            {
                dQty = Math.Abs(dQty);
            }
            if (dyTotal > 0)
            {
                dyTotal = 0 - dyTotal;
            }
            else
            {
                dyTotal = Math.Abs(dyTotal);
            }
        }
        else
        {
            aTypeId = "0000100005";
        }

        parameter[0] = new SqlParameter("@cMode", "B");
        parameter[1] = new SqlParameter("@Vchtype", "0");
        parameter[2] = new SqlParameter("@szAtypeId", aTypeId);
        parameter[3] = new SqlParameter("@szPtypeId", "");
        parameter[4] = new SqlParameter("@szBtypeId", szBtypeid);
        parameter[5] = new SqlParameter("@szEtypeId", "");
        parameter[6] = new SqlParameter("@szKtypeId", "00000");
        parameter[7] = new SqlParameter("@szDtypeId", "");
        parameter[8] = new SqlParameter("@szZTypeID", "");
        parameter[9] = new SqlParameter("@szPeriod", "");
        parameter[10] = new SqlParameter("@szBeginDate", szBeginDate);
        parameter[11] = new SqlParameter("@szEndDate", szEndDate);
        parameter[12] = new SqlParameter("@szKtypeId2", "00000");
        parameter[13] = new SqlParameter("@OPERATORID", typeId);
        DBHelper db = new DBHelper(App.GetConStr());
        string msg = "";
        dt = db.RunProceduerDt("P_HH_GetDlyMemo", parameter, ref msg);
        dt.Columns.Add(new DataColumn("No"));
        dt.Columns.Add("ystotal", typeof(decimal));
        dt.Columns.Add("yfye", typeof(decimal));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
        }
        // As in GetDlyMemo, the last row is seeded with the two figures, and GetResultTable then
        // fills the earlier rows backwards.
        if (dt.Rows.Count != 0)
        {
            dt.Rows[dt.Rows.Count - 1]["ystotal"] = dQty;
            dt.Rows[dt.Rows.Count - 1]["yfye"] = dyTotal;
        }
        dt = GetResultTable(dt, dQty, dyTotal, ntype);
        return dt;

    }
    /// <summary>
    /// hh8.0版
    /// </summary>
    /// <returns></returns>
    public static DataTable GetAllAtpeInfo8()
    {
        // Unlike GetAllAtpeInfo, the name columns are filled for every softVertion, and all
        // queries go through one DBHelper instance on App.GetConStr().
        string period = GetSysValueByPeriod();
        SqlParameter[] parameter = new SqlParameter[]{
			new SqlParameter("@cMode","C"),
			new SqlParameter("@szAtypeId",""),
			new SqlParameter("@szPeriod",period)//启用期
			};
        DBHelper db = new DBHelper(App.GetConStr());
        DataTable dt = db.RunProceduerDt("F_GetAllAtypeInfo", parameter);
        DataTable dt2 = db.RunSqlDt(" select * from atype ");
        dt.Columns.Add("lj");
        if (dt.Columns["typeid"] == null)
        {
            dt.Columns.Add("typeid");
        }
        if (dt.Columns["usercode"] == null)
        {
            dt.Columns.Add("usercode");
        }
        if (dt.Columns["fullname"] == null)
        {
            dt.Columns.Add("fullname");
        }
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // lj is ttl00 plus ttl. typeid mirrors atypeid, and usercode and fullname come from
            // atype, or are empty strings when the account is not found there.
            dt.Rows[i]["lj"] = (decimal.Parse(dt.Rows[i]["ttl00"].ToString()) + decimal.Parse(dt.Rows[i]["ttl"].ToString()));
            dt.Rows[i]["typeid"] = dt.Rows[i]["atypeid"];
            DataRow[] rows = dt2.Select("atypeid = '" + dt.Rows[i]["atypeid"].ToString() + "'");
            string usercode = "";
            string fullname = "";
            if (rows.Length != 0)
            {
                usercode = rows[0]["ausercode"].ToString();
                fullname = rows[0]["afullname"].ToString();
            }
            dt.Rows[i]["usercode"] = usercode;
            dt.Rows[i]["fullname"] = fullname;
        }
        return MobileTable.GetDataTableNo(dt);
    }
    public static DataTable GetGainDetails8(string strBeginDate, string strEndDate, string typeid)
    {
        string typeId = App.LoginUser.TypeId;
        SqlParameter[] param ={ new SqlParameter("@cMode", "A"),
                               new SqlParameter("@Vchtype", "0"),
                               new SqlParameter("@szAtypeId", typeid),
                               new SqlParameter("@szPtypeId", ""),
                               new SqlParameter("@szBtypeId", ""),
                               new SqlParameter("@szEtypeId", ""),
                               new SqlParameter("@szKtypeId", ""),
                               new SqlParameter("@szDtypeId","00000"),
                               new SqlParameter("@szZTypeID","00000"),
                               new SqlParameter("@szPeriod","1"),
                               new SqlParameter("@szBeginDate",strBeginDate),
                               new SqlParameter("@szEndDate", strEndDate),
                               new SqlParameter("@szKtypeId2", "00000"),
                               new SqlParameter("@OPERATORID", typeId)};
        DBHelper db = new DBHelper(App.GetConStr());
        DataTable dt = db.RunProceduerDt("P_HH_GetDlyMemo", param);
        string str = " select * from employee ";
        DataTable dt2 = db.RunSqlDt(str);
        dt.Columns.Add("vchtypename");
        dt.Columns.Add("ename");

        string str2 = "select vchtype,vname from vchtype";
        DataTable dv = db.RunSqlDt(str2);
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            SetDtVchtypename(dt, dv);
            // Employee names are matched in memory, and a row whose etypeid is not in employee
            // keeps ename as DBNull.
            DataRow[] rows = dt2.Select(" etypeid = '" + dt.Rows[i]["etypeid"].ToString() + "'");
            if (rows.Length != 0)
            {
                dt.Rows[i]["ename"] = rows[0]["efullname"].ToString();
            }
        }
        return MobileTable.GetDataTableNo(GetResultTable(dt, 0));
    }
    public static DataTable GetBSGoodsTree8(string ktypeId, string strvalue, string type)
    {
        DBHelper db = new DBHelper(App.GetConStr());
        SqlParameter[] sp = new SqlParameter[]{
                new SqlParameter("@SZPARID","00000"),
                new SqlParameter("@SZKTYPEID",ktypeId),
                new SqlParameter("@BHAVEQTY","1"),
                new SqlParameter("@OPERATORID","00000"),
                new SqlParameter("@DISPLAYSTOP",SqlDbType.Int)
                 };
        sp[4].Value = 0;
        DataTable dt = new DataTable();
        dt = db.RunProceduerDt("Mb_p_hh_GetBSGoodsTree", sp);
        string str2 = " select * from ptype ";
        DataTable dt2 = db.RunSqlDt(str2);
        dt.Columns.Add(new DataColumn("No"));
        dt.Columns.Add(new DataColumn("FullName"));
        dt.Columns.Add(new DataColumn("Namepy"));
        dt.Columns.Add(new DataColumn("usercode"));
        dt.Columns.Add(new DataColumn("BarCode"));
        dt.Columns.Add(new DataColumn("typeid"));
        dt.Columns.Add(new DataColumn("Unit1"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // No is set before filtering, so the result keeps each row's position in the full
            // list.
            dt.Rows[i]["No"] = (i + 1).ToString();
            DataRow[] rows = dt2.Select(" ptypeid = '" + dt.Rows[i]["ptypeid"] + "'");
            if (rows.Length != 0)
            {
                dt.Rows[i]["FullName"] = rows[0]["pfullName"].ToString();
                dt.Rows[i]["Namepy"] = rows[0]["pnamepy"].ToString();
                dt.Rows[i]["usercode"] = rows[0]["pusercode"].ToString();
                dt.Rows[i]["BarCode"] = rows[0]["BarCode"].ToString();
                dt.Rows[i]["typeid"] = rows[0]["ptypeid"].ToString();
                dt.Rows[i]["unit1"] = rows[0]["unit1"].ToString();
            }
        }
        string likeValue = EscapeFilterLikeValue(strvalue);
        // Offers name search (type "PN" in any case) or bar-code search. Only BarCode is checked
        // here, never uBarCode.
        if (type.ToUpper() == "PN")
        {
            //两种模式，编码名称查询和条码查询
            dt.DefaultView.RowFilter = " (FullName like '%" + likeValue + "%' or Namepy like '%" + likeValue + "%' or usercode like '%" + likeValue + "%') ";
        }
        else
        {
            dt.DefaultView.RowFilter = "  BarCode like '%" + likeValue + "%'";
        }
        return dt.DefaultView.ToTable();
    }
    /// <summary>
    /// Saves counted stock lines for a warehouse and date, matching existing count rows by product,
    /// batch number and production date, and, for batched goods, by unit price as well. A matched
    /// row gets a text UPDATE that replaces CheckedNumber with the new quantity, while an unmatched
    /// line goes to p_hh_SaveCheckedCount. Everything runs in one transaction, which is rolled back
    /// with false returned on any exception.
    /// </summary>
    public static bool SaveCheckedCount8(Bill bill, BillBody[] body)
    {
        string typeId = App.LoginUser.TypeId;
        string ktypeid = bill.KtypeId;
        string conStr = App.GetConStr();

        using (SqlConnection con = new SqlConnection(conStr))
        {
            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            SqlTransaction trans = con.BeginTransaction();
            SqlCommand sqlComand = con.CreateCommand();
            sqlComand.Transaction = trans;
            //循环保存子表数据
            SqlCommand[] sqlCommands = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                // A null batch number is sent as an empty string in @JobNumber.
                string num = body[i].Batchnumber;
                int batch = body[i].Batchs;
                sqlCommands[i] = con.CreateCommand();
                sqlCommands[i].CommandText = "p_hh_SaveCheckedCount";
                sqlCommands[i].CommandType = CommandType.StoredProcedure;
                sqlCommands[i].Transaction = trans;
                // Indexes used later: 1 is the product id, 2 the counted quantity, 9 the batch
                // number and 10 the production date. @lGoodsNO carries the line's Batchs value.
                SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@szKTypeID", ktypeid),
                    new SqlParameter("@szPTypeID", body[i].ChvPTypeID),
                    new SqlParameter("@dQty", body[i].Qty),
                    new SqlParameter("@lGoodsNO",SqlDbType.Int),
                    new SqlParameter("@lCostMode", SqlDbType.Int),
                    new SqlParameter("@Date", bill.BillDate),
                    new SqlParameter("@StockQty", body[i].StockQty),
                    new SqlParameter("@checkSideQty", SqlDbType.Decimal),
                    new SqlParameter("@nUpdateTag", bill.BillCode),
                    new SqlParameter("@JobNumber", num==null?"":num),
                    new SqlParameter("@OutFactoryDate", body[i].OutFactoryDate),
                    new SqlParameter("@Total",body[i].Total),//H0920新增价格
                    new SqlParameter("@etypeid",typeId),
                    new SqlParameter("@checkedmode",SqlDbType.Int),
                    new SqlParameter("@CheckedID",SqlDbType.Int)

                    };
                sqlParams[3].Value = batch;
                sqlParams[4].Value = 0;
                sqlParams[7].Value = 0;
                sqlParams[13].Value = 0;
                sqlParams[14].Value = 0;
                foreach (SqlParameter p in sqlParams)
                {
                    sqlCommands[i].Parameters.Add(p);
                }
            }
            try
            {
                sqlComand.CommandType = CommandType.Text;
                StringBuilder str = new StringBuilder();

                // The existing-row query adds the bill date to the tag and warehouse, so rows
                // under the same tag but a different date are not matched.
                str.Append(" select * from CheckedCount ");
                str.Append(" where ");
                str.Append(" UpdateTag = @UpdateTag");

                str.Append(" and ");
                str.Append(" KTypeID = @KTypeID");
                //H2.0版时增加日期为条件
                str.Append(" and Date =@BillDate ");

                sqlComand.CommandText = str.ToString();
                sqlComand.Parameters.AddWithValue("@UpdateTag", (object)bill.BillCode ?? DBNull.Value);
                sqlComand.Parameters.AddWithValue("@KTypeID", (object)ktypeid ?? DBNull.Value);
                sqlComand.Parameters.AddWithValue("@BillDate", (object)bill.BillDate ?? DBNull.Value);

                SqlDataAdapter da = new SqlDataAdapter(sqlComand);
                DataTable dt = new DataTable();


                da.Fill(dt);
                for (int i = 0; i < sqlCommands.Length; i++)
                {
                    SqlCommand cm = sqlCommands[i];
                    string ptypeId = cm.Parameters[1].Value.ToString();
                    string jobNumber = cm.Parameters[9].Value.ToString();
                    string outFactoryDate = cm.Parameters[10].Value.ToString();
                    // Unit price for batch matching: when StockQty is not zero it is HHPrice(Total
                    // / StockQty); for example, Total 120 over StockQty 12 gives HHPrice(10). When
                    // StockQty is zero the line's own Price is kept.
                    decimal price = body[i].Price;
                    decimal total = 0;
                    decimal.TryParse(body[i].Total.ToString(), out total);

                    decimal stockqty = 0;
                    decimal.TryParse(body[i].StockQty.ToString(), out stockqty);
                    if( stockqty!=0)
                    {
                        price = DataFormat.HHPrice(total / stockqty);
                    }
                   
                    // All three values are quote-escaped because they are spliced into the Select
                    // expression, and OutFactoryDate is compared as text.
                    string queryStr = string.Format(" PtypeID = '{0}' and  jobNumber = '{1}' and OutFactoryDate ='{2}'", EscapeFilterValue(ptypeId), EscapeFilterValue(jobNumber), EscapeFilterValue(outFactoryDate));
                    DataRow[] rows = dt.Select(queryStr);
                    foreach (DataRow row in rows)
                    {
                        // A line without batches updates the first row that matched on product,
                        // batch number and production date.
                        if (body[i].Batchs == 0)
                        {
                            string ied = row["id"].ToString();
                            cm.CommandType = CommandType.Text;
                            StringBuilder str2 = new StringBuilder();
                            decimal checkedNumber = new decimal(0);

                            // The counted quantity replaces CheckedNumber rather than being added
                            // to it, unlike SaveCheckedCount.
                            checkedNumber = decimal.Parse(cm.Parameters[2].Value.ToString());
                            str2.Append(" update  CheckedCount  set CheckedNumber =" + checkedNumber.ToString());
                            str2.Append(" where ");
                            str2.Append(" UpdateTag = @nUpdateTag ");
                            str2.Append(" and ");
                            str2.Append(" KTypeID = @szKTypeID");
                            str2.Append(" and ptypeid= @szPTypeID");
                            str2.Append(" and jobNumber= @jobNumber");
                            str2.Append(" and OutFactoryDate= @OutFactoryDate");
                            // The row id taken from the loaded table limits the UPDATE to that one
                            // row, and the date condition repeats the bill date.
                            str2.Append(" and [id]=" + ied);
                            str2.Append(" and [date]=@Date");
                            cm.CommandText = str2.ToString();

                            break;
                        }
                        else
                        {
                            // For batched lines, the stored row's unit price is HHPrice(Total /
                            // StockQty), or 0 when StockQty is 0, and only a row whose price
                            // equals the line's HHPrice(price) is updated. For example, a stored
                            // row with Total 60 and StockQty 6 matches a line priced 10.
                            decimal totalrow = new decimal(0);
                            decimal.TryParse(row["Total"].ToString(), out totalrow);

                            decimal stockqtyrow = new decimal(0);
                            decimal.TryParse(row["StockQty"].ToString(), out stockqtyrow);
                            decimal rowPrice = new decimal(0);
                            if (new decimal(0)!= stockqtyrow)
                            {
                                rowPrice = DataFormat.HHPrice(totalrow / stockqtyrow);
                            }
                            if (DataFormat.HHPrice(price) == rowPrice)
                            {
                                //找到批次数据
                                string ied = row["id"].ToString();
                                cm.CommandType = CommandType.Text;
                                StringBuilder str2 = new StringBuilder();
                                decimal checkedNumber = new decimal(0);

                                checkedNumber = decimal.Parse(cm.Parameters[2].Value.ToString());
                                str2.Append(" update  CheckedCount  set CheckedNumber =" + checkedNumber.ToString());
                                str2.Append(" where ");
                                str2.Append(" UpdateTag = @nUpdateTag ");
                                str2.Append(" and ");
                                str2.Append(" KTypeID = @szKTypeID");
                                str2.Append(" and ptypeid= @szPTypeID");
                                str2.Append(" and jobNumber= @jobNumber");
                                str2.Append(" and OutFactoryDate= @OutFactoryDate");
                                str2.Append(" and [id]=" + ied);
                                str2.Append(" and [date]=@Date");
                                cm.CommandText = str2.ToString();

                                break;
                            }
                        }
                    }
                    // If no row matched, the command is still the stored procedure, and that
                    // procedure runs instead.
                    cm.ExecuteNonQuery();
                }
                trans.Commit();
                return true;
            }
            catch
            {
                trans.Rollback();
                return false;
            }
        }
    }
    /// <summary>
    /// Builds the next bill number for today in the form strNo-yyyyMMdd-NNNN. The highest existing
    /// Number with that prefix is read from tableName. If none is found the suffix is 0001;
    /// otherwise it is the numeric suffix plus one, padded to four digits. For example, prefix "XS"
    /// with a latest suffix of 0041 gives a number ending in -0042, and an unparsable suffix counts
    /// as 0 and gives 0001.
    /// </summary>
    public static string GetOrderID(string strNo, string tableName)
    {
        // Sets the shared static DBHelper.connectionString, which the static Query call below
        // uses.
        DBHelper.connectionString = App.GetConStr();
        string strDate = DateTime.Now.ToString("yyyyMMdd");
        string strOrderID = strNo + "-" + strDate + "-";

        string idfield = "Number";

        // A table name cannot be passed as a SQL parameter, so it is bracket-quoted by
        // QuoteTableName, while the prefix goes in as @OrderID with a trailing %.
        string StrSql = string.Format(" select top 1 {0} from {1} where {0} like @OrderID order by {0} desc ", idfield, QuoteTableName(tableName));
        SqlParameter[] sp = new SqlParameter[]{
                new SqlParameter("@OrderID", SqlDbType.VarChar) { Value = strOrderID + "%" }
          };

        DataTable orderTable = DBHelper.Query(StrSql, sp).Tables[0];
        object objOrderID = orderTable.Rows.Count == 0 ? null : orderTable.Rows[0][0];
        if (objOrderID == null || objOrderID == DBNull.Value)
        {
            return strOrderID + "0001";
        }
        int oId = 0;
        // Replace removes the prefix, leaving the suffix digits for TryParse.
        int.TryParse(objOrderID.ToString().Replace(strOrderID, ""), out oId);
        strOrderID = strOrderID + Convert.ToString(oId + 1).PadLeft(4, '0');
        return strOrderID;
    }
    /// <summary>
    /// Brackets each dot-separated part and doubles any closing bracket inside it: "dbo.DlyNdx"
    /// becomes "[dbo].[DlyNdx]" and "a]b" becomes "[a]]b]". A null name yields "[]".
    /// </summary>
    private static string QuoteTableName(string name)
    {
        string[] parts = (name ?? "").Split('.');
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
        }
        return string.Join(".", parts);
    }
    /// <summary>
    /// Doubles single quotes so a value can sit inside '...' in a DataTable.Select or RowFilter
    /// expression; for example, a'b becomes a''b. Null becomes an empty string.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        return (value ?? "").Replace("'", "''");
    }
    /// <summary>
    /// Prepares text for a LIKE inside a DataColumn expression. The wildcards * and % and the
    /// brackets [ and ] are each wrapped in brackets so they match literally, and single quotes are
    /// doubled. For example, 50%'s becomes 50[%]''s, and null gives an empty string.
    /// </summary>
    private static string EscapeFilterLikeValue(string value)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in value ?? "")
        {
            if (c == '*' || c == '%' || c == '[' || c == ']')
            {
                sb.Append('[').Append(c).Append(']');
            }
            else if (c == '\'')
            {
                sb.Append("''");
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
    /// <summary>
    /// Returns true when GetSingle returns any non-null object for this Number in DlyNdx. A null id
    /// is looked up as an empty string.
    /// </summary>
    public static bool ExistsOrderID(string strOrderID)
    {
        string strSql = "select Number from DlyNdx where Number=@Number";
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@Number", strOrderID ?? "")
          };
        object strTest = DbHelperSQL.ProductDbHelper().GetSingle(strSql, parameter);
        if (strTest != null)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same check as ExistsOrderID, run against DlyNdxOrder instead of DlyNdx.
    /// </summary>
    public static bool ExistsDlyNdxOrderID(string strOrderID)
    {
        string strSql = "select Number from DlyNdxOrder where Number=@Number";
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@Number", strOrderID ?? "")
          };
        object strTest = DbHelperSQL.ProductDbHelper().GetSingle(strSql, parameter);
        if (strTest != null)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Sends the card code, an empty string and "00000" to p_hh_GetVipSelect through
    /// Procedure.GetParameterAddWithValue, and returns the CardID of the first row, or 0 when no
    /// row comes back.
    /// </summary>
    public static int GetVipCode(string vipcode)
    {
        string[] s = new string[] { vipcode, "", "00000" };
        SqlParameter[] par = Procedure.GetParameterAddWithValue("p_hh_GetVipSelect", s);
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("p_hh_GetVipSelect", par);
        if (dt.Rows.Count != 0)
        {
            // CardID is parsed from text, so the first row must carry an integer there.
            return int.Parse(dt.Rows[0]["CardID"].ToString());
        }
        return 0;
    }
    public static string GetVIPDiscount(int orderType, string vipcode)
    {
        SqlParameter[] p ={
                          new SqlParameter("@nVchType",orderType),
                          new SqlParameter("@VIPCardID",vipcode),
                          new SqlParameter("@VIPDisCount",SqlDbType.Decimal),
                          new SqlParameter("@iAutoDiscount",SqlDbType.Decimal)
                          };
        p[2].Direction = ParameterDirection.Output;
        // Precision 18 and scale 4 are set so the decimal outputs come back with four decimal
        // places.
        p[2].Precision = 18;
        p[2].Scale = 4;
        p[3].Direction = ParameterDirection.Output;
        p[3].Precision = 18;
        p[3].Scale = 4;
        DbHelperSQL.ProductDbHelper().RunProcedure("p_hh_GetVIPDiscount", p);
        return p[2].Value.ToString();
    }
    /// <summary>
    /// 获得商品当前品牌的库存
    /// </summary>
    /// <param name="ptype"></param>
    /// <returns></returns>
    public static DataTable P_HH_QueryOneGoodsStocks(OrderPtype ptype, string ktypeid, string Date)
    {
        // Queries stock for one product, batch number and production date in a warehouse on a
        // given date, with the logged-in user as @Operator. The mode is an empty string, price and
        // qty are 0, and @GoodsOrder is "0".
        string goodsOrder = "0";
        SqlParameter[] sps = new SqlParameter[]{
                                    new SqlParameter("@cMode",SqlDbType.VarChar),
                                    new SqlParameter("@szKTypeID",ktypeid),
                                    new SqlParameter("@szPTypeID",ptype.TypeId),
                                    new SqlParameter("@Price",SqlDbType.Decimal),
                                    new SqlParameter("@JobNumber",ptype.Batchnumber),
                                    new SqlParameter("@OutFactoryDate",SqlDbType.VarChar),
                                    new SqlParameter("@GoodsOrder",goodsOrder),
                                    new SqlParameter("@qty",SqlDbType.Decimal),
                                    new SqlParameter("@Date",Date),
                                    new SqlParameter("@Operator",App.LoginUser.TypeId)
                                    };
        sps[0].Value = "";//并不是仓库盘点
        sps[3].Value = 0;
        sps[5].Value = ptype.OutFactoryDate;
        sps[7].Value = 0;
        return DbHelperSQL.ProductDbHelper().RunProdtable("P_HH_QueryOneGoodsStocks", sps);
    }
    /// <summary>
    /// 查询该会员卡是否拥有优惠权限
    /// </summary>
    /// <param name="cardno"></param>
    /// <returns></returns>
    public static int GetLimitCount(string cardno)
    {
        // Reads LimitCount for the card's type through a subquery. An unknown card, a NULL
        // LimitCount and a non-integer value all give 0.
        StringBuilder strSql = new StringBuilder();

        strSql.Append("  select LimitCount from VIPCardTypes where ");
        strSql.Append("  CardTypeID = (select CardTypeID from vipcards where cardno=@cardno) ");
        SqlParameter[] parameter = new SqlParameter[]{
                new SqlParameter("@cardno", cardno ?? "")
          };
        int count = 0;
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(strSql.ToString(), parameter);
        if (obj != null)
        {
            int.TryParse(obj.ToString(), out count);
        }
        return count;
    }

}
