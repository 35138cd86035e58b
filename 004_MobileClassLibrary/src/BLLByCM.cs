/*
 * Runs the SQL Server lookups, reports and bill saves behind a mobile front end, returning a
 * DataTable passed through MobileTable.GetDataTableNo, or a bool for saves. Lookup methods build
 * parameterized LIKE queries against btype, Employee, stock and ptype and run them through the
 * static DBHelper.Query after setting DBHelper.connectionString from App.GetConStr(). Report
 * methods call stored procedures through a DBHelper instance, then filter or extend the result in
 * memory, escaping user text with EscapeFilterValue for DataView row filters. Several methods read
 * the current warehouse or counterparty from the ASP.NET session under "ktype" or "ybtype", so
 * those entries must be set first. The save methods share one pattern: count the parameters of
 * p_jxc_insertdlyndx, insert the header through it inside a transaction, read the new identity,
 * and write that value into each detail row inserted into bakdly before committing.
 */
using MobileClassLibrary;
using Model;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;

/// <summary>
/// Every member is static, so callers use the methods directly on the class; the database target is
/// fetched from App.GetConStr() on each call rather than kept here.
/// </summary>
public class BLLByCM
{
    private static Int32 pcount;

    #region 单据保存
    /// <summary>
    /// 获取往来单位 无上下级关系
    /// </summary>
    public static DataTable GetBtype(string strvalue)
    {
        // Keeps btype rows with isclient = 1 and both soncount and sonnum equal to 0, then narrows
        // them to rows whose fullname, UserCode or Namepy contains the search text.
        StringBuilder sbCode = new StringBuilder();
        sbCode.Append("	select * from btype ");
        sbCode.Append(" where ");
        sbCode.Append(@"  isclient = 1
								 and
								 soncount=0
								 and
								 sonnum=0
								 ");
        sbCode.Append(" and ");
        sbCode.Append(@" (fullname like @value or UserCode like @value or Namepy like @value ) ");

        // The text is wrapped in % on both sides, so it matches anywhere in the column; a null or
        // empty strvalue becomes '%%', which matches every row whose column is not NULL. A % or _
        // typed by the user is not escaped and keeps its LIKE meaning.
        SqlParameter sp = new SqlParameter("@value", "%" + strvalue + "%");
        // DBHelper.Query is static and reads this shared connectionString, so it is set
        // immediately before each query.
        DBHelper.connectionString = App.GetConStr();
        DataTable dtCode = DBHelper.Query(sbCode.ToString(), sp).Tables[0];
        
        // The raw result goes through MobileTable.GetDataTableNo, and that method's return value
        // is what the caller receives.
        return MobileTable.GetDataTableNo(dtCode);
    }

    /// <summary>
    /// 获取往来单位 无上下级关系
    /// </summary>
    public static DataTable GetBtype(string strvalue,string userCode)
    {
        // Same btype filter as the one-argument overload, but the search text is tried only
        // against fullname and Namepy, while UserCode must separately contain userCode; both
        // conditions have to hold.
        StringBuilder sbCode = new StringBuilder();
        sbCode.Append("	select * from btype ");
        sbCode.Append(" where ");
        sbCode.Append(@"  isclient = 1
								 and
								 soncount=0
								 and
								 sonnum=0
								 ");
        sbCode.Append(" and ");
        sbCode.Append(@" (fullname like @value or Namepy like @value )  and usercode like @userCode" 
            );

        // Two independent patterns: strvalue "abc" with userCode "" gives '%abc%' and '%%', so any
        // row with a matching name and a non-NULL usercode is returned.
        SqlParameter[] sp = new SqlParameter[]{
                        new SqlParameter("@value", "%" + strvalue + "%"),
                        new SqlParameter("@userCode", "%" + userCode + "%")

        };

        DBHelper.connectionString = App.GetConStr();
        DataTable dtCode = DBHelper.Query(sbCode.ToString(), sp).Tables[0];
        
        return MobileTable.GetDataTableNo(dtCode);
    }

    /// <summary>
    /// 获取经办人 有上下级关系
    /// </summary>
    public static DataTable GetEmployeeTree(string strvalue)
    {
            // Reads Employee rows whose Parid is '00000' and deleted is '0', then applies the same
            // three-column contains search used by GetBtype.
            StringBuilder sbCode = new StringBuilder();
            sbCode.Append("	select * from Employee ");
            sbCode.Append(@" where 
								 Parid='00000'
								 and
								 deleted='0'
								 ");
             sbCode.Append(" and ");
            sbCode.Append(@" (fullname like @value or usercode like @value or Namepy like @value)");

            // Only rows under Parid '00000' are searched, so a row with any other Parid never
            // appears, however well its name matches.
            SqlParameter sp = new SqlParameter("@value", "%" + strvalue + "%");
            DBHelper.connectionString = App.GetConStr();
            DataTable dt = DBHelper.Query(sbCode.ToString(), sp).Tables[0];
            
            return MobileTable.GetDataTableNo(dt);
    }

    /// <summary>
    /// 获取仓库 有上下级关系
    /// </summary>
    public static DataTable GetStock(string strvalue)
    {
       
            //仓库表
            StringBuilder sbCode = new StringBuilder();
            // Same shape as GetEmployeeTree but over the stock table: parid '00000', deleted '0',
            // and a contains match on fullname, usercode or Namepy.
            sbCode.Append(@" select * from stock ");
            sbCode.Append(@" where 
							    parid='00000'
								 and 
								 deleted='0'");
            sbCode.Append(@" and ");
            sbCode.Append(@" (fullname like @value or usercode like @value or Namepy like @value)");
            SqlParameter sp = new SqlParameter("@value", "%" + strvalue + "%");
            DBHelper.connectionString = App.GetConStr();
            DataTable dt = DBHelper.Query(sbCode.ToString(), sp).Tables[0];
           
            return MobileTable.GetDataTableNo(dt);
            
        
    }

    /// <summary>
    /// 获取商品 
    /// </summary>
    public static DataTable GetPtype(string strfullname, string strcode)
    {

        // Requires the session to hold a KType under "ktype"; if that entry is absent the cast
        // yields null and reading TypeId throws before any query runs.
        string ktypeid = ((KType)System.Web.HttpContext.Current.Session["ktype"]).TypeId;
        StringBuilder sbCode = new StringBuilder();
        // The qty column is a correlated subquery per ptype row that looks up goodsstocks for this
        // product and the session's ktypeid, giving 0 when no row exists; the subquery appears
        // twice, once for the NULL test and once for the value. It expects at most one goodsstocks
        // row per ptypeid and ktypeid pair, because SQL Server raises an error when a scalar
        // subquery returns more than one row.
        sbCode.Append(@" select "
                        +"(case when (select qty from goodsstocks as g where g.ptypeid = ptype.typeid and  g.ktypeid =@ktypeid )  is null then 0  " 
                        +"else (select qty from goodsstocks as g where g.ptypeid = ptype.typeid and  g.ktypeid =@ktypeid )   end ) as qty "
                        + " ,* from ptype ");
        sbCode.Append(@" where ");
        sbCode.Append(@" sonnum=0 and soncount=0 ");
        sbCode.Append(@" and ");
        // Name text is matched against fullname, Namepy or usercode, and code text against
        // barcode; both must match, so a product with a NULL barcode is left out even when strcode
        // is empty.
        sbCode.Append(@" ( fullname like @fullname or Namepy like @fullname or usercode like @fullname  ) and barcode like @code  ");

        SqlParameter[] sp = new SqlParameter[]{
                        new SqlParameter("@fullname", "%" + strfullname + "%"),
                        new SqlParameter("@code","%"+strcode+"%"),
                        new SqlParameter("@ktypeid", (object)ktypeid ?? "")
                    };
        DBHelper.connectionString = App.GetConStr();
        DataTable dtCode = DBHelper.Query(sbCode.ToString(), sp).Tables[0];

        return MobileTable.GetDataTableNo(dtCode);
    }


    /// <summary>
    /// 获取供应商 
    /// </summary>
    public static DataTable GetSupplier(string strvalue)
    {

        // Mirror of the one-argument GetBtype with isclient = 0 instead of 1; the search text
        // behaves the same way.
        StringBuilder sbCode = new StringBuilder();
        sbCode.Append("	select * from btype ");
        sbCode.Append(" where ");
        sbCode.Append(@"  isclient = 0
								 and
								 soncount=0
								 and
								 sonnum=0
								 ");
        sbCode.Append(" and ");
        sbCode.Append(@" (fullname like @value or UserCode like @value or Namepy like @value  ) ");

        SqlParameter sp = new SqlParameter("@value", "%" + strvalue + "%");
        DBHelper.connectionString = App.GetConStr();
        DataTable dtCode = DBHelper.Query(sbCode.ToString(), sp).Tables[0];
        
        return MobileTable.GetDataTableNo(dtCode);
    }

    /// <summary>
    /// 获取供应商 
    /// </summary>
    public static DataTable GetSupplier(string strvalue, string strcode)
    {

        // Mirror of the two-argument GetBtype with isclient = 0: strvalue is searched in fullname
        // or Namepy, and strcode must appear in UserCode.
        StringBuilder sbCode = new StringBuilder();
        sbCode.Append("	select * from btype ");
        sbCode.Append(" where ");
        sbCode.Append(@"  isclient = 0
								 and
								 soncount=0
								 and
								 sonnum=0
								 ");
        sbCode.Append(" and ");
        sbCode.Append(@" (fullname like @value  or Namepy like @value ) and UserCode like @userCode ");

        SqlParameter[] sp = new SqlParameter[]{
                        new SqlParameter("@value", "%" + strvalue + "%"),
                        new SqlParameter("@userCode", "%" + strcode + "%")

        };

        DBHelper.connectionString = App.GetConStr();
        DataTable dtCode = DBHelper.Query(sbCode.ToString(), sp).Tables[0];
        
        return MobileTable.GetDataTableNo(dtCode);
    }
    #endregion

    /// <summary>
    /// 保存订单 AtypeID ='0000100001'
    /// </summary>
    public static bool SaveOrder(Bill bill, BillBody[] body)
    {
        // Header and detail rows go through one connection and one transaction, so either all of
        // them are written or, on a failure inside the try block, none are.
        string connstring = App.GetConStr();
        using (SqlConnection conn = new SqlConnection(connstring))
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();


            }
            // The transaction starts before any command is built, and every command below is
            // attached to it, because SQL Server rejects a command on a connection that has a
            // pending local transaction unless the command is enlisted in it.
            SqlTransaction tx = conn.BeginTransaction();
            // sp_sproc_columns runs on a separate DBHelper connection, outside the transaction; it
            // returns one row per parameter of p_jxc_insertdlyndx plus a row for the return value,
            // which is why one row is subtracted below.
            DBHelper config = new DBHelper(App.GetConStr());
            SqlParameter[] pp ={ 
                               new SqlParameter("@procedure_name","p_jxc_insertdlyndx")
                           };
            // dtColumns is used only for its row count.
            DataTable dtColumns = config.RunProceduerDt("dbo.sp_sproc_columns", pp);
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "p_jxc_insertdlyndx";
            cmd.Transaction = tx;
            // The array holds 37 parameters in procedure order. @VchType 151 is also written as a
            // literal into the vchtype column of each detail row below, so the two values must be
            // changed together.
            SqlParameter[] sp ={ 
                               new SqlParameter("@Date",bill.BillDate),
                               new SqlParameter("@Number",bill.BillCode),
                               new SqlParameter("@VchType",151),
                               new SqlParameter("@Summary",bill.Comment),
                               new SqlParameter("@Comment",""),
                               new SqlParameter("@btypeid",bill.BtypeId),
                               new SqlParameter("@etypeid",bill.EtypeId),
                               new SqlParameter("@ktypeid",bill.KtypeId),
                               new SqlParameter("@ktypeid2",""),
                               new SqlParameter("@ifcheck",""),
                               new SqlParameter("@checke",""),
                               new SqlParameter("@Period",SqlDbType.Int){Value=0},
                               new SqlParameter("@accounte",""),
                               new SqlParameter("@inputno","00001"),
                               new SqlParameter("@draft",1),
                               new SqlParameter("@redword","f"),
                               new SqlParameter("@attach",SqlDbType.Int){Value=0},
                               new SqlParameter("@BillType",SqlDbType.Int){Value=0},
                               new SqlParameter("@GatheringDate",bill.BillDate),
                               new SqlParameter("@Projectid","00001"),
                               new SqlParameter("@Custom1",""),
                               new SqlParameter("@Custom2",""),
                               new SqlParameter("@Custom3",""),
                               new SqlParameter("@Custom4",""),
                               new SqlParameter("@Custom5",""),
                               new SqlParameter("@ETypeID2",""),
                               new SqlParameter("@SourceNumber",""),
                               new SqlParameter("@SourceVchcode",SqlDbType.Int){Value=0},
                               new SqlParameter("@SourceVchtype",SqlDbType.Int){Value=0},
                               new SqlParameter("@CashOver",SqlDbType.Int){Value=0},
                               new SqlParameter("@dTotal",bill.TotalMoney),
                               new SqlParameter("@szTemp1",""),
                               new SqlParameter("@szTemp2",""),
                               new SqlParameter("@UserDefined01",""),
                               new SqlParameter("@UserDefined02",""),
                               new SqlParameter("@UserDefined03",""),
                               new SqlParameter("@Audit",""),
        };
            // Fits the array to the procedure's actual parameter count. For example, 39 rows from
            // sp_sproc_columns mean 38 parameters, so the array grows by one empty slot at index
            // 37, which the next lines fill. 38 rows mean 37 parameters and leave the array
            // unchanged. Fewer rows drop parameters from the end, starting with @Audit.
            Array.Resize(ref sp, dtColumns.Rows.Count - 1);
            if (sp.Length == 38)
            {
                // Only the 38-parameter form receives @BTypeID2, sent as an empty string.
                sp[37] = new SqlParameter("@BTypeID2", "");
            }
            foreach (SqlParameter s in sp)
            {
                cmd.Parameters.Add(s);
            }

            // One text command per detail line, built now but executed only after the header
            // insert has supplied the vchcode.
            SqlCommand[] cmdBody = new SqlCommand[body.Length];
              
            for (int j = 0; j < body.Length; j++)
            {
                cmdBody[j] = conn.CreateCommand();
                cmdBody[j].CommandType = CommandType.Text;
                cmdBody[j].Transaction = tx;
                StringBuilder sbsql = new StringBuilder();
                sbsql.Append(" insert into bakdly (");
                sbsql.Append(" vchcode,atypeid,btypeid,etypeid,ktypeid,");
                sbsql.Append(" ptypeid,qty,discount,discountprice,goodsno,");
                sbsql.Append(" price,total,taxprice,taxtotal,date,usedtype,");
                sbsql.Append(" tax_total,tax,discounttotal,vchtype,projectid,custom5,unit)");
                sbsql.Append(" values (");
                // BillNumberId is a literal placeholder in the SQL text, not a parameter, and is
                // replaced by the header identity before execution. atypeid, goodsno, usedtype,
                // vchtype, projectid and custom5 are fixed values in the statement.
                sbsql.Append(" BillNumberId,'0000100001',@btypeid,@etypeid,@ktypeid,");
                sbsql.Append(" @ptypeid,@qty,@discount,@discountprice,-9999,");
                sbsql.Append(" @price,@total,@taxprice,@taxtotal,@date,'1',");
                // @taxtotal fills both the taxtotal and the tax_total columns.
                sbsql.Append(" @taxtotal,@tax,@discounttotal,151,'00001','1',@unit)");
                cmdBody[j].CommandText = sbsql.ToString();
                // Counterparty, employee and warehouse come from the header, not from the line, so
                // every detail row repeats them; null values are sent as empty strings.
                cmdBody[j].Parameters.AddWithValue("@btypeid", (object)bill.BtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@etypeid", (object)bill.EtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@ktypeid", (object)bill.KtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@ptypeid", (object)body[j].ChvPTypeID ?? "");
                cmdBody[j].Parameters.AddWithValue("@qty", body[j].Qty);
                cmdBody[j].Parameters.AddWithValue("@discount", body[j].Discount);
                // Derived amounts: discountprice is Discount times Price, and discounttotal below
                // is Discount times Price times Qty. For example, Discount 0.9, Price 10 and Qty 3
                // give 9 and 27. Total, TaxPrice, TaxTotal and Tax are taken from the line as
                // given and are not recomputed.
                cmdBody[j].Parameters.AddWithValue("@discountprice", body[j].Discount * body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@price", body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@total", body[j].Total);
                cmdBody[j].Parameters.AddWithValue("@taxprice", body[j].TaxPrice);
                cmdBody[j].Parameters.AddWithValue("@taxtotal", body[j].TaxTotal);
                cmdBody[j].Parameters.AddWithValue("@date", (object)bill.BillDate ?? "");
                cmdBody[j].Parameters.AddWithValue("@tax", body[j].Tax);
                cmdBody[j].Parameters.AddWithValue("@discounttotal", body[j].Discount * body[j].Price * body[j].Qty);
                // The unit column receives the line's IsUnitTow value.
                cmdBody[j].Parameters.AddWithValue("@unit", body[j].IsUnitTow);
            }

            try
            {
                // Runs p_jxc_insertdlyndx with the fitted parameter list to create the header row.
                cmd.ExecuteNonQuery();

                // The same command object is reused, so the identity query runs in the same
                // session and transaction. @@IDENTITY returns the last identity generated in that
                // session, and that value becomes the vchcode of every detail row.
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT @@IDENTITY AS ID";
                // A null or non-numeric result makes int.Parse throw, which lands in the catch and
                // rolls everything back.
                int id = int.Parse(cmd.ExecuteScalar().ToString());
                foreach (SqlCommand c in cmdBody)
                {
                    // Inlines the id as text: with id 1234, 'values ( BillNumberId,' becomes
                    // 'values ( 1234,'.
                    c.CommandText = c.CommandText.Replace("BillNumberId", id.ToString());
                    c.ExecuteNonQuery();
                }
                tx.Commit();
                return true;
            }
            catch
            {
                // Any exception inside the try is swallowed: the transaction is rolled back and
                // the caller only sees false. Exceptions raised earlier, such as while opening the
                // connection or reading sp_sproc_columns, are not caught here and reach the
                // caller.
                tx.Rollback();
                return false;
            }
        }
    }

    /// <summary>
    /// 保存批發單 AtypeID='0000100001'
    /// </summary>
    public static bool SaveBill(Bill bill, BillBody[] body)
    {
        // Same flow as SaveOrder; the only difference is voucher type 11, used both for @VchType
        // and for the vchtype column of each detail row.
        string connstring = App.GetConStr();
        using (SqlConnection conn = new SqlConnection(connstring))
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();


            }
            SqlTransaction tx = conn.BeginTransaction();
            DBHelper config = new DBHelper(App.GetConStr());
            SqlParameter[] pp ={ 
                               new SqlParameter("@procedure_name","p_jxc_insertdlyndx")
                           };
            // Only the row count of this result matters; it comes from a connection outside the
            // transaction.
            DataTable dtColumns = config.RunProceduerDt("dbo.sp_sproc_columns", pp);
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "p_jxc_insertdlyndx";
            cmd.Transaction = tx;
            SqlParameter[] sp ={ 
                               new SqlParameter("@Date",bill.BillDate),
                               new SqlParameter("@Number",bill.BillCode),
                               new SqlParameter("@VchType",11),
                               new SqlParameter("@Summary",bill.Comment),
                               new SqlParameter("@Comment",""),
                               new SqlParameter("@btypeid",bill.BtypeId),
                               new SqlParameter("@etypeid",bill.EtypeId),
                               new SqlParameter("@ktypeid",bill.KtypeId),
                               new SqlParameter("@ktypeid2",""),
                               new SqlParameter("@ifcheck",""),
                               new SqlParameter("@checke",""),
                               new SqlParameter("@Period",SqlDbType.Int){Value=0},
                               new SqlParameter("@accounte",""),
                               new SqlParameter("@inputno","00001"),
                               new SqlParameter("@draft",1),
                               new SqlParameter("@redword","f"),
                               new SqlParameter("@attach",SqlDbType.Int){Value=0},
                               new SqlParameter("@BillType",SqlDbType.Int){Value=0},
                               new SqlParameter("@GatheringDate",bill.BillDate),
                               new SqlParameter("@Projectid","00001"),
                               new SqlParameter("@Custom1",""),
                               new SqlParameter("@Custom2",""),
                               new SqlParameter("@Custom3",""),
                               new SqlParameter("@Custom4",""),
                               new SqlParameter("@Custom5",""),
                               new SqlParameter("@ETypeID2",""),
                               new SqlParameter("@SourceNumber",""),
                               new SqlParameter("@SourceVchcode",SqlDbType.Int){Value=0},
                               new SqlParameter("@SourceVchtype",SqlDbType.Int){Value=0},
                               new SqlParameter("@CashOver",SqlDbType.Int){Value=0},
                               new SqlParameter("@dTotal",bill.TotalMoney),
                               new SqlParameter("@szTemp1",""),
                               new SqlParameter("@szTemp2",""),
                               new SqlParameter("@UserDefined01",""),
                               new SqlParameter("@UserDefined02",""),
                               new SqlParameter("@UserDefined03",""),
                               new SqlParameter("@Audit",""),
        };
            // As in SaveOrder, the array is fitted to the parameter count reported by
            // sp_sproc_columns minus its return-value row, and a 38th slot becomes @BTypeID2.
            Array.Resize(ref sp, dtColumns.Rows.Count - 1);
            if (sp.Length == 38)
            {
                sp[37] = new SqlParameter("@BTypeID2", "");
            }
            foreach (SqlParameter s in sp)
            {
                cmd.Parameters.Add(s);
            }

            SqlCommand[] cmdBody = new SqlCommand[body.Length];

            for (int j = 0; j < body.Length; j++)
            {
                cmdBody[j] = conn.CreateCommand();
                cmdBody[j].CommandType = CommandType.Text;
                cmdBody[j].Transaction = tx;
                StringBuilder sbsql = new StringBuilder();
                sbsql.Append(" insert into bakdly (");
                sbsql.Append(" vchcode,atypeid,btypeid,etypeid,ktypeid,");
                sbsql.Append(" ptypeid,qty,discount,discountprice,goodsno,");
                sbsql.Append(" price,total,taxprice,taxtotal,date,usedtype,");
                sbsql.Append(" tax_total,tax,discounttotal,vchtype,projectid,custom5,unit)");
                sbsql.Append(" values (");
                sbsql.Append(" BillNumberId,'0000100001',@btypeid,@etypeid,@ktypeid,");
                sbsql.Append(" @ptypeid,@qty,@discount,@discountprice,-9999,");
                sbsql.Append(" @price,@total,@taxprice,@taxtotal,@date,'1',");
                // Voucher type 11 is repeated here as a literal and must match @VchType in the
                // header parameters.
                sbsql.Append(" @taxtotal,@tax,@discounttotal,11,'00001','1',@unit)");
                cmdBody[j].CommandText = sbsql.ToString();
                cmdBody[j].Parameters.AddWithValue("@btypeid", (object)bill.BtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@etypeid", (object)bill.EtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@ktypeid", (object)bill.KtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@ptypeid", (object)body[j].ChvPTypeID ?? "");
                cmdBody[j].Parameters.AddWithValue("@qty", body[j].Qty);
                cmdBody[j].Parameters.AddWithValue("@discount", body[j].Discount);
                cmdBody[j].Parameters.AddWithValue("@discountprice", body[j].Discount * body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@price", body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@total", body[j].Total);
                cmdBody[j].Parameters.AddWithValue("@taxprice", body[j].TaxPrice);
                cmdBody[j].Parameters.AddWithValue("@taxtotal", body[j].TaxTotal);
                cmdBody[j].Parameters.AddWithValue("@date", (object)bill.BillDate ?? "");
                cmdBody[j].Parameters.AddWithValue("@tax", body[j].Tax);
                // discounttotal multiplies by the line's Qty as passed in, so the sign of Qty
                // carries into it.
                cmdBody[j].Parameters.AddWithValue("@discounttotal", body[j].Discount * body[j].Price * body[j].Qty);
                cmdBody[j].Parameters.AddWithValue("@unit", body[j].IsUnitTow);
            }

            try
            {
                cmd.ExecuteNonQuery();

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT @@IDENTITY AS ID";
                // @@IDENTITY is read on the header command, still inside the transaction, before
                // any bakdly row is written.
                int id = int.Parse(cmd.ExecuteScalar().ToString());
                foreach (SqlCommand c in cmdBody)
                {
                    // Every detail command receives the same header id.
                    c.CommandText = c.CommandText.Replace("BillNumberId", id.ToString());
                    c.ExecuteNonQuery();
                }
                tx.Commit();
                return true;
            }
            catch
            {
                // A failure after the transaction began undoes the header and all detail rows
                // together, and the method returns false.
                tx.Rollback();
                return false;
            }
        }
    }

    /// <summary>
    /// 保存進貨單 AtypeID='0000100001'
    /// </summary>
    public static bool SaveBuy(Bill bill, BillBody[] body)
    {
        // Identical to SaveOrder and SaveBill except that voucher type 34 is used for the header
        // and for the detail rows.
        string connstring = App.GetConStr();
        using (SqlConnection conn = new SqlConnection(connstring))
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();


            }
            SqlTransaction tx = conn.BeginTransaction();
            DBHelper config = new DBHelper(App.GetConStr());
            SqlParameter[] pp ={ 
                               new SqlParameter("@procedure_name","p_jxc_insertdlyndx")
                           };
            // The parameter count is looked up on every call, so the array below follows whichever
            // form of p_jxc_insertdlyndx the database currently has.
            DataTable dtColumns = config.RunProceduerDt("dbo.sp_sproc_columns", pp);
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "p_jxc_insertdlyndx";
            cmd.Transaction = tx;
            SqlParameter[] sp ={ 
                               new SqlParameter("@Date",bill.BillDate),
                               new SqlParameter("@Number",bill.BillCode),
                               new SqlParameter("@VchType",34),
                               new SqlParameter("@Summary",bill.Comment),
                               new SqlParameter("@Comment",""),
                               new SqlParameter("@btypeid",bill.BtypeId),
                               new SqlParameter("@etypeid",bill.EtypeId),
                               new SqlParameter("@ktypeid",bill.KtypeId),
                               new SqlParameter("@ktypeid2",""),
                               new SqlParameter("@ifcheck",""),
                               new SqlParameter("@checke",""),
                               new SqlParameter("@Period",SqlDbType.Int){Value=0},
                               new SqlParameter("@accounte",""),
                               new SqlParameter("@inputno","00001"),
                               new SqlParameter("@draft",1),
                               new SqlParameter("@redword","f"),
                               new SqlParameter("@attach",SqlDbType.Int){Value=0},
                               new SqlParameter("@BillType",SqlDbType.Int){Value=0},
                               new SqlParameter("@GatheringDate",bill.BillDate),
                               new SqlParameter("@Projectid","00001"),
                               new SqlParameter("@Custom1",""),
                               new SqlParameter("@Custom2",""),
                               new SqlParameter("@Custom3",""),
                               new SqlParameter("@Custom4",""),
                               new SqlParameter("@Custom5",""),
                               new SqlParameter("@ETypeID2",""),
                               new SqlParameter("@SourceNumber",""),
                               new SqlParameter("@SourceVchcode",SqlDbType.Int){Value=0},
                               new SqlParameter("@SourceVchtype",SqlDbType.Int){Value=0},
                               new SqlParameter("@CashOver",SqlDbType.Int){Value=0},
                               new SqlParameter("@dTotal",bill.TotalMoney),
                               new SqlParameter("@szTemp1",""),
                               new SqlParameter("@szTemp2",""),
                               new SqlParameter("@UserDefined01",""),
                               new SqlParameter("@UserDefined02",""),
                               new SqlParameter("@UserDefined03",""),
                               new SqlParameter("@Audit",""),
        };
            // Resized by the same rule as in SaveOrder: reported rows minus one, with index 37
            // becoming @BTypeID2 when the length is 38.
            Array.Resize(ref sp, dtColumns.Rows.Count - 1);
            if (sp.Length == 38)
            {
                sp[37] = new SqlParameter("@BTypeID2", "");
            }
            foreach (SqlParameter s in sp)
            {
                cmd.Parameters.Add(s);
            }

            SqlCommand[] cmdBody = new SqlCommand[body.Length];
           
            for (int j = 0; j < body.Length; j++)
            {
                cmdBody[j] = conn.CreateCommand();
                cmdBody[j].CommandType = CommandType.Text;
                cmdBody[j].Transaction = tx;
                StringBuilder sbsql = new StringBuilder();
                sbsql.Append(" insert into bakdly (");
                sbsql.Append(" vchcode,atypeid,btypeid,etypeid,ktypeid,");
                sbsql.Append(" ptypeid,qty,discount,discountprice,goodsno,");
                sbsql.Append(" price,total,taxprice,taxtotal,date,usedtype,");
                sbsql.Append(" tax_total,tax,discounttotal,vchtype,projectid,custom5,unit)");
                sbsql.Append(" values (");
                sbsql.Append(" BillNumberId,'0000100001',@btypeid,@etypeid,@ktypeid,");
                sbsql.Append(" @ptypeid,@qty,@discount,@discountprice,-9999,");
                sbsql.Append(" @price,@total,@taxprice,@taxtotal,@date,'1',");
                // 34 here must stay equal to the @VchType value in the header parameters.
                sbsql.Append(" @taxtotal,@tax,@discounttotal,34,'00001','1',@unit)");
                cmdBody[j].CommandText = sbsql.ToString();
                cmdBody[j].Parameters.AddWithValue("@btypeid", (object)bill.BtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@etypeid", (object)bill.EtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@ktypeid", (object)bill.KtypeId ?? "");
                cmdBody[j].Parameters.AddWithValue("@ptypeid", (object)body[j].ChvPTypeID ?? "");
                cmdBody[j].Parameters.AddWithValue("@qty", body[j].Qty);
                cmdBody[j].Parameters.AddWithValue("@discount", body[j].Discount);
                cmdBody[j].Parameters.AddWithValue("@discountprice", body[j].Discount * body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@price", body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@total", body[j].Total);
                cmdBody[j].Parameters.AddWithValue("@taxprice", body[j].TaxPrice);
                cmdBody[j].Parameters.AddWithValue("@taxtotal", body[j].TaxTotal);
                cmdBody[j].Parameters.AddWithValue("@date", (object)bill.BillDate ?? "");
                cmdBody[j].Parameters.AddWithValue("@tax", body[j].Tax);
                // Unlike SavePDOrder, this method leaves the sign of Qty as given, so a negative
                // quantity gives a negative discounttotal.
                cmdBody[j].Parameters.AddWithValue("@discounttotal", body[j].Discount * body[j].Price * body[j].Qty);
                cmdBody[j].Parameters.AddWithValue("@unit", body[j].IsUnitTow);
            }

            try
            {
                cmd.ExecuteNonQuery();

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT @@IDENTITY AS ID";
                // The identity value is converted through its string form; anything other than an
                // integer throws and is handled by the catch.
                int id = int.Parse(cmd.ExecuteScalar().ToString());
                foreach (SqlCommand c in cmdBody)
                {
                    c.CommandText = c.CommandText.Replace("BillNumberId", id.ToString());
                    c.ExecuteNonQuery();
                }
                tx.Commit();
                return true;
            }
            catch
            {
                // Rollback covers the header and any detail rows already inserted in this call.
                tx.Rollback();
                return false;
            }
        }
    }

    #region 库存汇总表

    /// <summary>
    /// 获取库存汇总表 跟据名称获得类型       
    /// </summary>
    public static DataTable GetGoodSStocks(string strfullname,string strcode)
    {
        // Warehouse comes from the session entry "ktype" and the operator from App.LoginUser, so
        // both must be set before the call.
        string ktypeid = ((KType)System.Web.HttpContext.Current.Session["ktype"]).TypeId;
        string employeeCode = App.LoginUser.TypeId;

        // Parameters for Mb_p_jxc_GoodsStocLay: the name GoodSStocks, parent id '00000', Custom1
        // 0, mode 'N' and the session warehouse.
        SqlParameter[] sqlPara ={
                                    new SqlParameter("@szDbname","GoodSStocks"),
                                    new SqlParameter("@szParID","00000"),
                                    new SqlParameter("@OperatorId",employeeCode),
                                    new SqlParameter("@Custom1",SqlDbType.Int){Value=0},
                                    new SqlParameter("@cMode","N"),
                                    new SqlParameter("@ktypeid",ktypeid)
                                };

        DBHelper config = new DBHelper(App.GetConStr());
        DataTable dt = config.RunProceduerDt("Mb_p_jxc_GoodsStocLay", sqlPara);


        // The filter is applied through the table's DefaultView, so dt itself keeps every row and
        // only the final ToTable copy is filtered.
        DataView dv = dt.DefaultView;

        // User text goes into a RowFilter expression rather than an SQL parameter, so it is
        // escaped with EscapeFilterValue first; a null value concatenates as empty, giving '%%'.
        string filterName = EscapeFilterValue(strfullname);
        string filterCode = EscapeFilterValue(strcode);
        // Name text may appear in fullname, usercode or namepy; code text must appear in barcode.
        dv.RowFilter=
            " (fullname like '%" + filterName + "%' or usercode like '%" + filterName + "%' or namepy like '%" + filterName + "%') and barcode like '%" + filterCode + "%'";

        // Columns.Add with only a name creates a string column, so the decimal price is stored as
        // its text form.
        dt.Columns.Add("price");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // Unit price is total divided by qty, computed from the unrounded total because total
            // is overwritten on the next line; for example, total 10 and qty 4 give price 2.5. A
            // qty of 0 throws DivideByZeroException, and a DBNull in either column throws
            // FormatException, ending the method.
            dt.Rows[i]["price"]=Convert.ToDecimal(dt.Rows[i]["total"].ToString()) /
                    Convert.ToDecimal(dt.Rows[i]["qty"].ToString());

            // Total is replaced by NumberUtils.toRoundTrz with 2 digits. The loop covers every row
            // of dt, including rows the filter hides.
            dt.Rows[i]["total"] = NumberUtils.toRoundTrz(dt.Rows[i]["total"].ToString(), 2);//截取小数点2位
        }

        
        // ToTable copies only the rows that pass the filter, now with the price column and the
        // adjusted total.
        return MobileTable.GetDataTableNo(dv.ToTable());
    }
    #endregion


    #region 往来汇总表


    /// <summary>
    /// 获取往来汇总表 记录
    /// </summary>
    public static DataTable GetYsYfSearch(string beginDate,string endDate,int isClient)
    {
            // The counterparty is the BType stored in session under "ybtype"; the operator id is
            // passed as a fixed "00001".
            string btypeid=((BType)System.Web.HttpContext.Current.Session["ybtype"]).TypeId;
            string employeeCode = "00001";
            // beginDate and endDate are passed as strings, so their format must be one
            // p_Jxc_ARAPGroup accepts; isClient is sent as @lIsClient.
            SqlParameter[] sqlPara ={
                                    new SqlParameter("@szBTypeID",btypeid),

                                    new SqlParameter("@szBeginDate",beginDate),
                                    new SqlParameter("@szEndDate",endDate),
                                    new SqlParameter("@lIsClient",SqlDbType.Int){Value=isClient},
                                    new SqlParameter("@Custom1",SqlDbType.Int){Value=0},
                                    new SqlParameter("@OperatorID",employeeCode),
                                    new SqlParameter("@Custom4",SqlDbType.Int){Value=0}
                                };
            DBHelper config = new DBHelper(App.GetConStr());
            DataTable dt = config.RunProceduerDt("p_Jxc_ARAPGroup", sqlPara);
            // Both columns are added as string columns and stay empty except where filled below.
            dt.Columns.Add("ARTotal00");
            dt.Columns.Add("APTotal00");
            // Only the first row receives a balance: APTotal00 when isClient is 0, ARTotal00 for
            // any other value. An empty result gets neither.
            if (dt.Rows.Count != 0)
            {
                if (isClient == 0)
                {
                    dt.Rows[0]["APTotal00"] = ARTotal00(btypeid, isClient);
                }
                else
                {
                    dt.Rows[0]["ARTotal00"] = ARTotal00(btypeid, isClient);
                }
            }

            return MobileTable.GetDataTableNo(dt);
    }


    /// <summary>
    /// Reads the balance column of one btype row, choosing APTotal00 when isClient is 0 and
    /// ARTotal00 otherwise, and returns it as text. With no matching row the result is "0"; a
    /// DBNull value becomes an empty string.
    /// </summary>
    private static string ARTotal00(string btypeid, int isClient)
    {
        string ARTotal00 = "0";
        string sql = " select ARTotal00 from btype where typeid =@btypeid";
        if (isClient == 0)
        {
            sql = " select APTotal00  from btype where typeid =@btypeid";
        }
        DBHelper.connectionString = App.GetConStr();
        DataTable dt = DBHelper.Query(sql, new SqlParameter("@btypeid", (object)btypeid ?? "")).Tables[0];
        if (dt.Rows.Count != 0)
        {
            ARTotal00 = dt.Rows[0][0].ToString();
        }
        return ARTotal00;
    }
    #endregion


    /// <summary>
    /// 往来对账
    /// </summary>
    public static DataTable Get_jxc_Memo(string beginDate,string endDate,int isClient)
    {
        // The id comes from the "ybtype" session BType and is sent as @szBtypeId; @szAtypeId stays
        // empty.
        string atypeid = ((BType)System.Web.HttpContext.Current.Session["ybtype"]).TypeId;
        string employeeCode = "00001";
        // Mode 'B', lMode '0', period '0' and empty filters for every other type id; the date
        // range and operator complete the call to p_jxc_Memo.
        SqlParameter[] sqlPara ={
                                   new SqlParameter("@cMode","B"),
                                   new SqlParameter("@lMode","0"),
                                   new SqlParameter("@Vchtype",""),
                                   new SqlParameter("@szAtypeId",""),
                                   new SqlParameter("@szPtypeId",""),
                                   new SqlParameter("@szBtypeId",atypeid),
                                   new SqlParameter("@szEtypeId",""),
                                   new SqlParameter("@szKtypeId",""),
                                   new SqlParameter("@szDtypeId",""),
                                   new SqlParameter("@cZTypeID",""),
                                   new SqlParameter("@szPeriod","0"),
                                   new SqlParameter("@szbeginDate",beginDate),
                                   new SqlParameter("@szendDate",endDate),
                                   new SqlParameter("@OperatorID",employeeCode),
                                   new SqlParameter("@szPinPai","")
                                };

        DBHelper config = new DBHelper(App.GetConStr());
        DataTable dt = config.RunProceduerDt("p_jxc_Memo", sqlPara);

        // The starting balance comes from ARTotal00 for the same btype and is parsed with
        // decimal.Parse, so it must be numeric text; "0" is used when the btype row is absent.
        // GetResultTable adds the running balance to dt in place, which is why its return value is
        // not kept.
        GetResultTable(dt,decimal.Parse(ARTotal00(atypeid,isClient)),isClient);
        
        return MobileTable.GetDataTableNo(dt);
    }

    /// <summary>
    /// 获取正确余额表
    /// </summary>
    /// <param name="dt">数据表</param>
    /// <param name="pretotal">期初余额</param>
    /// <param name="ntype">类型 1为客户往来 0为供应商往来</param>
    /// <returns>转换后的数据表</returns>
    public static DataTable GetResultTable(DataTable dt, decimal pretotal, int ntype)
    {
        // Adds a decimal ystotal column; calling this twice on one table throws because the column
        // already exists.
        dt.Columns.Add("ystotal", typeof(decimal));
        // ntype 1 adds ATotal and subtracts DTotal; any other ntype does the reverse.
        if (ntype == 1)//客户往来
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Running balance carried from row to row in table order. For example, pretotal
                // 100 with rows (ATotal 50, DTotal 20) then (ATotal 0, DTotal 30) gives 130 then
                // 100. The casts unbox, so ATotal and DTotal must hold decimal values; DBNull or
                // another numeric type throws InvalidCastException.
                pretotal = pretotal + (decimal)dt.Rows[i]["ATotal"] - (decimal)dt.Rows[i]["DTotal"];
                dt.Rows[i]["ystotal"] = pretotal;
            }
        }
        else//供应商往来
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Reverse direction: the same rows and pretotal 100 give 70 then 100.
                pretotal = pretotal - (decimal)dt.Rows[i]["ATotal"] + (decimal)dt.Rows[i]["DTotal"];
                dt.Rows[i]["ystotal"] = pretotal;
            }
        }

        // Returns the same table object that was passed in, now with ystotal filled.
        return dt;
    }

    #region 获取录单日期

    /// <summary>
    /// 获取录单日期
    /// </summary>

    public static string GetOrderDate()
    {
        // The fallback date is computed up front in the server's current-culture short date
        // format.
        string now = System.DateTime.Now.ToShortDateString();

        // A stored value under subname 'inidate' wins when present and is returned as text without
        // reformatting.
        string strsql = " select subvalue from  t_gbl_sysdatacw   where  subname = 'inidate'";
        DBHelper.connectionString = App.GetConStr();
        object obj = DBHelper.GetSingle(strsql);
        // Only a null result falls back to today's date.
        if (obj != null)
        {
            return obj.ToString();
        }
        else
        {
            return now;
        }
        
        
    }
    

    #endregion

    #region 添加丟失單

    /// <summary>
    /// 添加 丟失單 和 報溢單 
    /// </summary>
    public static bool SavePDOrder(Bill bill,Bill bxbill, BillBody[] body)
    {
        // Saves up to two optional headers in one transaction: bill with voucher type 14 and
        // bxbill with voucher type 9. Each detail line goes to one of them by the sign of its Qty:
        // zero or positive lines attach to bill, negative lines to bxbill.
        string connstring = App.GetConStr();
        using (SqlConnection conn = new SqlConnection(connstring))
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();


            }

            // Unlike the other save methods, the parameter count is read before the transaction
            // begins, again through a separate DBHelper connection.
            DBHelper config = new DBHelper(App.GetConStr());
            SqlParameter[] pstemp ={ 
                               new SqlParameter("@procedure_name","p_jxc_insertdlyndx")
                           };
            DataTable dtColumns = config.RunProceduerDt("dbo.sp_sproc_columns", pstemp);

            SqlTransaction tx = conn.BeginTransaction();
            // cmd is created even when bill is null, but it is only configured and executed for a
            // non-null bill.
            SqlCommand cmd = conn.CreateCommand();
            if (bill != null)
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "p_jxc_insertdlyndx";
                cmd.Transaction = tx;
                // This header uses a fixed summary text, an empty btypeid, the logged-in user's
                // TypeId as etypeid, and an empty redword instead of the 'f' sent by the other
                // save methods.
                SqlParameter[] sp ={ 
                               new SqlParameter("@Date",bill.BillDate),
                               new SqlParameter("@Number",bill.BillCode),
                               new SqlParameter("@VchType",14),
                               new SqlParameter("@Summary","库存盘点生成的草稿"),
                               new SqlParameter("@Comment",""),
                               new SqlParameter("@btypeid",""),
                               new SqlParameter("@etypeid",App.LoginUser.TypeId),
                               new SqlParameter("@ktypeid",bill.KtypeId),
                               new SqlParameter("@ktypeid2",""),
                               new SqlParameter("@ifcheck",""),
                               new SqlParameter("@checke",""),
                               new SqlParameter("@Period",SqlDbType.Int){Value=0},
                               new SqlParameter("@accounte",""),
                               new SqlParameter("@inputno","00001"),
                               new SqlParameter("@draft",1),
                               new SqlParameter("@redword",""),
                               new SqlParameter("@attach",SqlDbType.Int){Value=0},
                               new SqlParameter("@BillType",SqlDbType.Int){Value=0},
                               new SqlParameter("@GatheringDate",bill.BillDate),
                               new SqlParameter("@Projectid","00001"),
                               new SqlParameter("@Custom1",""),
                               new SqlParameter("@Custom2",""),
                               new SqlParameter("@Custom3",""),
                               new SqlParameter("@Custom4",""),
                               new SqlParameter("@Custom5",""),
                               new SqlParameter("@ETypeID2",""),
                               new SqlParameter("@SourceNumber",""),
                               new SqlParameter("@SourceVchcode",SqlDbType.Int){Value=0},
                               new SqlParameter("@SourceVchtype",SqlDbType.Int){Value=0},
                               new SqlParameter("@CashOver",SqlDbType.Int){Value=0},
                               new SqlParameter("@dTotal",bill.TotalMoney),
                               new SqlParameter("@szTemp1",""),
                               new SqlParameter("@szTemp2",""),
                               new SqlParameter("@UserDefined01",""),
                               new SqlParameter("@UserDefined02",""),
                               new SqlParameter("@UserDefined03",""),
                               new SqlParameter("@Audit",""),
        };
                // Sized to the procedure's parameter count by the same rule as in SaveOrder.
                Array.Resize(ref sp, dtColumns.Rows.Count - 1);
                if (sp.Length == 38)
                {
                    sp[37] = new SqlParameter("@BTypeID2", "");
                }
                foreach (SqlParameter s in sp)
                {
                    cmd.Parameters.Add(s);
                }
            }
            SqlCommand cmd2 = conn.CreateCommand();
            // bxbill gets the same parameter set as bill and differs only in voucher type 9 and
            // its own date, code, warehouse and total.
            if (bxbill != null)
            {
                cmd2.CommandType = CommandType.StoredProcedure;
                cmd2.CommandText = "p_jxc_insertdlyndx";
                cmd2.Transaction = tx;
                SqlParameter[] sp2 ={ 
                               new SqlParameter("@Date",bxbill.BillDate),
                               new SqlParameter("@Number",bxbill.BillCode),
                               new SqlParameter("@VchType",9),
                               new SqlParameter("@Summary","库存盘点生成的草稿"),
                               new SqlParameter("@Comment",""),
                               new SqlParameter("@btypeid",""),
                               new SqlParameter("@etypeid",App.LoginUser.TypeId),
                               new SqlParameter("@ktypeid",bxbill.KtypeId),
                               new SqlParameter("@ktypeid2",""),
                               new SqlParameter("@ifcheck",""),
                               new SqlParameter("@checke",""),
                               new SqlParameter("@Period",SqlDbType.Int){Value=0},
                               new SqlParameter("@accounte",""),
                               new SqlParameter("@inputno","00001"),
                               new SqlParameter("@draft",1),
                               new SqlParameter("@redword",""),
                               new SqlParameter("@attach",SqlDbType.Int){Value=0},
                               new SqlParameter("@BillType",SqlDbType.Int){Value=0},
                               new SqlParameter("@GatheringDate",bxbill.BillDate),
                               new SqlParameter("@Projectid","00001"),
                               new SqlParameter("@Custom1",""),
                               new SqlParameter("@Custom2",""),
                               new SqlParameter("@Custom3",""),
                               new SqlParameter("@Custom4",""),
                               new SqlParameter("@Custom5",""),
                               new SqlParameter("@ETypeID2",""),
                               new SqlParameter("@SourceNumber",""),
                               new SqlParameter("@SourceVchcode",SqlDbType.Int){Value=0},
                               new SqlParameter("@SourceVchtype",SqlDbType.Int){Value=0},
                               new SqlParameter("@CashOver",SqlDbType.Int){Value=0},
                               new SqlParameter("@dTotal",bxbill.TotalMoney),
                               new SqlParameter("@szTemp1",""),
                               new SqlParameter("@szTemp2",""),
                               new SqlParameter("@UserDefined01",""),
                               new SqlParameter("@UserDefined02",""),
                               new SqlParameter("@UserDefined03",""),
                               new SqlParameter("@Audit",""),
        };
                // Same resize rule, applied independently to the second header's array.
                Array.Resize(ref sp2, dtColumns.Rows.Count - 1);
                if (sp2.Length == 38)
                {
                    sp2[37] = new SqlParameter("@BTypeID2", "");
                }
                foreach (SqlParameter s in sp2)
                {
                    cmd2.Parameters.Add(s);
                }
            }


            SqlCommand[] cmdBody = new SqlCommand[body.Length];
          
            for (int j = 0; j < body.Length; j++)
            {
                // byId and bsId are placeholders for the two header ids; atypeid1 holds the
                // voucher type text written into vchtype and defaults to 14.
                string sname = "byId";
                string atypeid1 = "14";
                string date = "";
                // The line date comes from bill when present, otherwise from bxbill; if both are
                // null and body has lines, reading bxbill.BillDate throws before anything is
                // executed.
                if (bill != null)
                {
                    date = bill.BillDate;
                }
                else
                {
                    date = bxbill.BillDate;
                }
                // A negative Qty switches the line to bsId and vchtype 9. For example, Qty -2 goes
                // under bxbill's header with qty 2, while Qty 3 or 0 goes under bill's header.
                if (body[j].Qty < 0)
                {
                    sname = "bsId";
                    atypeid1 = "9";
                }

                // The absolute value is written back into the caller's array element, so after the
                // call all body quantities are non-negative.
                body[j].Qty = Math.Abs(body[j].Qty);
                cmdBody[j] = conn.CreateCommand();
                cmdBody[j].CommandType = CommandType.Text;
                cmdBody[j].Transaction = tx;
                StringBuilder sbsql = new StringBuilder();
                // This insert carries no btypeid, etypeid, ktypeid, tax or discounttotal columns;
                // goodsno is 0, usedtype '1', readonly 'F' and unit 1.
                sbsql.Append(" insert into bakdly (");
                sbsql.Append(" vchcode,ptypeid,qty,discount,");
                sbsql.Append(" discountprice,goodsno,price,total, ");
                sbsql.Append(" taxprice,taxtotal,date,usedtype, ");
                sbsql.Append(" vchtype,readonly,unit )");
                sbsql.Append(" values(");
                // sname and atypeid1 are inlined as SQL text; both take only the fixed values set
                // above.
                sbsql.Append(" " + sname + ",@ptypeid,@qty,@discount,");
                sbsql.Append("@discountprice,0,@price,@total,");
                sbsql.Append("@taxprice,@taxtotal,@date,'1',");
                sbsql.Append("" + atypeid1 + ",'F',1)");
                cmdBody[j].CommandText = sbsql.ToString();
                cmdBody[j].Parameters.AddWithValue("@ptypeid", (object)body[j].ChvPTypeID ?? "");
                cmdBody[j].Parameters.AddWithValue("@qty", body[j].Qty);
                cmdBody[j].Parameters.AddWithValue("@discount", body[j].Discount);
                // discountprice is Discount times Price and does not depend on Qty.
                cmdBody[j].Parameters.AddWithValue("@discountprice", body[j].Discount * body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@price", body[j].Price);
                cmdBody[j].Parameters.AddWithValue("@total", body[j].Total);
                cmdBody[j].Parameters.AddWithValue("@taxprice", body[j].TaxPrice);
                cmdBody[j].Parameters.AddWithValue("@taxtotal", body[j].TaxTotal);
                cmdBody[j].Parameters.AddWithValue("@date", (object)date ?? "");
            }

            try
            {
                // id and id2 stay 0 for an absent header.
                int id = 0;
                int id2 = 0;
                if (bill != null)
                {
                    // The header for bill is inserted and its identity read first, then the header
                    // for bxbill; each @@IDENTITY read follows its own insert, so the two ids
                    // differ.
                    cmd.ExecuteNonQuery();

                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT @@IDENTITY AS ID";
                    id = int.Parse(cmd.ExecuteScalar().ToString());
                }
                if (bxbill != null)
                {
                    cmd2.ExecuteNonQuery();

                    cmd2.CommandType = CommandType.Text;
                    cmd2.CommandText = "SELECT @@IDENTITY AS ID";
                    id2 = int.Parse(cmd2.ExecuteScalar().ToString());
                }
                foreach (SqlCommand c in cmdBody)
                {
                    // Placeholders are replaced only for headers that exist. A line whose sign
                    // points to an absent header keeps byId or bsId as text, its insert fails on
                    // SQL Server, and the whole save rolls back and returns false.
                    if (bill != null)
                    {
                        c.CommandText = c.CommandText.Replace("byId", id.ToString());
                    }
                    if (bxbill != null)
                    {
                        c.CommandText = c.CommandText.Replace("bsId", id2.ToString());
                    }
                    c.ExecuteNonQuery();
                }
                tx.Commit();
                return true;
            }
            catch
            {
                // Rolls back both headers and all detail rows written so far.
                tx.Rollback();
                return false;
            }
        }
    }

    #endregion

    #region 获取商品(盘点专用)
    /// <summary>
    /// 获取库存 
    /// </summary>
    public static DataTable GetPDPtype(string code, string fullname)
    {
        // The parameter order is code first and fullname second, the reverse of GetGoodSStocks;
        // the session must hold a KType under "ktype".
        string ktypeid = ((KType)System.Web.HttpContext.Current.Session["ktype"]).TypeId;

        // Calls mb_p_jxc_CheckGoodsQtyNdxAvg for parent id '00000', the session warehouse and
        // today's date as a short-date string in the server's culture, with an empty mode.
        SqlParameter[] sqlPara ={
                                   new SqlParameter("@szPtypeId","00000"),
                                   new SqlParameter("@szKtypeId",ktypeid),
                                   new SqlParameter("@szEndDate",DateTime.Now.ToShortDateString()),
                                   new SqlParameter("@cMode","")
                                  
                               };

        DBHelper config = new DBHelper(App.GetConStr());
        DataTable dt = config.RunProceduerDt("mb_p_jxc_CheckGoodsQtyNdxAvg", sqlPara);
        DataView dv = dt.DefaultView;
        string filterName = EscapeFilterValue(fullname);
        string filterCode = EscapeFilterValue(code);
        // Same in-memory filtering as GetGoodSStocks: name text in usercode, namepy or fullname,
        // and code text in barcode; no price column is added here.
        dv.RowFilter = "( usercode like '%" + filterName + "%' or namepy like '%" + filterName + "%' or fullname like '%" + filterName + "%') and barcode like '%" + filterCode + "%'";
        return MobileTable.GetDataTableNo(dv.ToTable());




    }
    #endregion

    /// <summary>
    /// Prepares text for a DataView.RowFilter LIKE pattern inside single quotes. The characters *,
    /// %, [ and ] are wrapped in brackets so they match literally, and a single quote is doubled so
    /// the value stays inside the string literal. Examples: "50%" becomes "50[%]", "a]b" becomes
    /// "a[]]b", and "O'Neil" becomes "O''Neil".
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        // Null or empty input is returned unchanged; callers concatenate it, and a null
        // concatenates as an empty string.
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        StringBuilder sb = new StringBuilder();
        foreach (char c in value)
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
}
