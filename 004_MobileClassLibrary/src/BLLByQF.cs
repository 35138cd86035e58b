/*
 * Reads lookup lists and ledgers from a SQL Server database and saves bills, all through static
 * methods, most of which build a fresh DBHelper or SqlConnection from App.GetConStr() on each
 * call. Lookup methods run a stored procedure or an inline query, and most then add a 1-based
 * string No column; some filter the rows in memory with DataView.RowFilter before copying them out
 * with ToTable. Save methods open one connection and one SqlTransaction and insert a header row
 * through a stored procedure. They get the header's id from SELECT @@IDENTITY or from an
 * InputOutput parameter, then run one prebuilt detail command per BillBody with that id in
 * parameter 0. A save returns true after Commit, and false after Rollback when anything inside its
 * try block throws.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using MobileClassLibrary;
using Model;

/// <summary>
/// Holds only static methods and no fields, so an instance carries no state and callers use the
/// type name directly.
/// </summary>
public class BLLByQF
    {//组合方法
        public BLLByQF()
        {
        }

        /// <summary>
        /// Doubles every single quote so the text stays one value inside a '...' SQL literal; for
        /// example, it's becomes it''s. Null comes back as null, and string concatenation turns
        /// that into nothing, so a null search term builds LIKE '%%', which matches any non-null
        /// column value.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 职员组合
        #region 职员组合
        /// <summary>
        /// 职员组合
        /// </summary>
        /// <returns></returns>
        public static DataTable GetEmployee()
        {
            // Returns the whole employee list from the selb procedure. Each call makes its own
            // DBHelper from App.GetConStr(), and no connection or table is kept between calls.
            DBHelper db = new DBHelper(App.GetConStr());
            // GetEmployee, GetStock and GetSHHW all call selb with this same eleven-entry array
            // and differ only in the values for @DbName, @KtypeId, @IfShowTiny and @type. Values
            // are assigned by array index below, so inserting or reordering an entry here shifts
            // every later index.
            SqlParameter[] parameters = new SqlParameter[]{
                        new SqlParameter("@Parid",SqlDbType.VarChar),
                        new SqlParameter("@DbName",SqlDbType.VarChar),
                        new SqlParameter("@KtypeId",SqlDbType.VarChar),
                        new SqlParameter("@ptypeid",SqlDbType.VarChar),
                        new SqlParameter("@UserID",SqlDbType.VarChar),
                        new SqlParameter("@IfShowTiny",SqlDbType.VarChar),
                        new SqlParameter("@type",SqlDbType.BigInt),
                        new SqlParameter("@ifszposition",SqlDbType.BigInt),//是否树形结构
                        new SqlParameter("@iOfUnit",SqlDbType.BigInt),//单位
                        new SqlParameter("@ifRetailStoreCheck",SqlDbType.BigInt),
                        new SqlParameter("@posid",SqlDbType.BigInt)
                        
                                            };
            // Indices 7 (@ifszposition) and 8 (@iOfUnit) are never assigned, so they go out with a
            // null Value.
            parameters[0].Value = "00000";
            parameters[1].Value = "employee";
            parameters[2].Value = "0";
            parameters[3].Value = "";
            parameters[4].Value = "0";
            parameters[5].Value = "F";
            parameters[6].Value = 1;
            parameters[9].Value = 2;
            parameters[10].Value = -1;
            DataTable dt = db.RunProceduerDt("selb", parameters);
            // A DataColumn created with only a name is a string column, so No holds "1", "2", … in
            // the order selb returned the rows; sorting on it is textual and puts "10" before "2".
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }
            return dt;
        }

        /// <summary>
        /// Runs the same selb call as the parameterless overload, then keeps in memory only the
        /// rows whose usercode, fullname or PinYinCode contains strvalue.
        /// </summary>
        public static DataTable GetEmployee(string strvalue)
        {
            DBHelper db = new DBHelper(App.GetConStr());
            SqlParameter[] parameters = new SqlParameter[]{
                        new SqlParameter("@Parid",SqlDbType.VarChar),
                        new SqlParameter("@DbName",SqlDbType.VarChar),
                        new SqlParameter("@KtypeId",SqlDbType.VarChar),
                        new SqlParameter("@ptypeid",SqlDbType.VarChar),
                        new SqlParameter("@UserID",SqlDbType.VarChar),
                        new SqlParameter("@IfShowTiny",SqlDbType.VarChar),
                        new SqlParameter("@type",SqlDbType.BigInt),
                        new SqlParameter("@ifszposition",SqlDbType.BigInt),//是否树形结构
                        new SqlParameter("@iOfUnit",SqlDbType.BigInt),//单位
                        new SqlParameter("@ifRetailStoreCheck",SqlDbType.BigInt),
                        new SqlParameter("@posid",SqlDbType.BigInt)
                        
                                            };
            parameters[0].Value = "00000";
            parameters[1].Value = "employee";
            parameters[2].Value = "0";
            parameters[3].Value = "";
            parameters[4].Value = "0";
            parameters[5].Value = "F";
            parameters[6].Value = 1;
            parameters[9].Value = 2;
            parameters[10].Value = -1;
            DataTable dt = db.RunProceduerDt("selb", parameters);

            // Rows are numbered before the filter below, so the returned No values keep their
            // unfiltered positions: if only the 2nd and 5th rows match, they come back numbered
            // "2" and "5".
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            // RowFilter is a DataView expression evaluated over the rows already loaded, not SQL
            // sent to the server; LIKE with % on both sides acts as a substring test on each of
            // the three columns.
            dt.DefaultView.RowFilter = " usercode like '%" + strvalue + "%' or fullname like '%" + strvalue + "%' or PinYinCode like '%" + strvalue + "%' ";
            // ToTable copies the filtered view into a new DataTable; dt itself keeps every row and
            // is left with this filter on its DefaultView.
            return dt.DefaultView.ToTable();
        }
        #endregion
        #endregion 职员组合

        #region 仓库组合
        /// <summary>
        /// 仓库组合
        /// </summary>
        /// <returns></returns>
        public static DataTable GetStock(string strvalue)
        {
            // Runs the same selb lookup as GetEmployee, with @DbName "stock" and "00000" passed as
            // @KtypeId.
            DBHelper db = new DBHelper(App.GetConStr());
            SqlParameter[] parameters = new SqlParameter[]{
                        new SqlParameter("@Parid",SqlDbType.VarChar),
                        new SqlParameter("@DbName",SqlDbType.VarChar),
                        new SqlParameter("@KtypeId",SqlDbType.VarChar),
                        new SqlParameter("@ptypeid",SqlDbType.VarChar),
                        new SqlParameter("@UserID",SqlDbType.VarChar),
                        new SqlParameter("@IfShowTiny",SqlDbType.VarChar),
                        new SqlParameter("@type",SqlDbType.BigInt),
                        new SqlParameter("@ifszposition",SqlDbType.BigInt),//是否树形结构
                        new SqlParameter("@iOfUnit",SqlDbType.BigInt),//单位
                        new SqlParameter("@ifRetailStoreCheck",SqlDbType.BigInt),
                        new SqlParameter("@posid",SqlDbType.BigInt)
                        
                                            };
            // Unlike GetEmployee, index 6 (@type) is never assigned here and index 5 gets an empty
            // string instead of "F"; indices 7 and 8 also stay unassigned.
            parameters[0].Value = "00000";
            parameters[1].Value = "stock";
            parameters[2].Value = "00000";
            parameters[3].Value = "";
            parameters[4].Value = "0";
            parameters[5].Value = "";
            parameters[9].Value = 2;
            parameters[10].Value = -1;
            DataTable dt = db.RunProceduerDt("selb", parameters);

            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            // Besides the three-column substring match, the filter drops any row whose typeid is
            // '99999'; the parentheses keep that exclusion applied to all three OR terms.
            dt.DefaultView.RowFilter = "typeid <> '99999' and (fullname like '%" + strvalue + "%' or usercode like '%" + strvalue + "%' or PinYinCode like '%" + strvalue + "%')";
            return dt.DefaultView.ToTable();
        }
        #endregion 仓库组合

        #region 往来查询
        /// <summary>
        /// 往来查询
        /// </summary>
        /// <returns></returns>
        public static DataTable GetBtype(string strValue)
        {
            // Runs an inline query against btype instead of a procedure, so the search term is
            // spliced into the SQL text and goes through EscapeSqlText first.
            DBHelper db = new DBHelper(App.GetConStr());
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select * from btype ");
            // Only rows with soncount and sonnum both 0 are returned; the search condition below
            // is ANDed onto this.
            strSql.Append(" where soncount =0 and sonnum=0  ");

            strValue = EscapeSqlText(strValue);
            // A row qualifies when any of Usercode, fullname or PinYinCode contains the term. An
            // empty or null term builds '%%', which matches every row where at least one of the
            // three columns is non-null.
            strSql.Append("  and ( Usercode like '%" + strValue + "%' or fullname like '%" + strValue + "%' or PinYinCode like '%" + strValue + "%' )");

            DataTable dt = db.RunSqlDt(strSql.ToString());
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            return dt;
        }

        /// <summary>
        /// Searches btype on two fields: userCode must occur in usercode, and fullname must occur
        /// in either fullname or PinYinCode, both as substrings.
        /// </summary>
        public static DataTable GetBtype(string userCode, string fullname)
        {
            DBHelper db = new DBHelper(App.GetConStr());
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select * from btype ");
            strSql.Append(" where soncount =0 and sonnum=0  ");

            userCode = EscapeSqlText(userCode);
            fullname = EscapeSqlText(fullname);
            // The OR is parenthesised so that the usercode test applies to both name columns. With
            // userCode "01" and fullname "ab", a row needs a usercode containing 01 and a fullname
            // or PinYinCode containing ab. An empty userCode leaves only the name test in effect
            // for rows with a non-null usercode.
            strSql.Append("  and ( fullname like '%" + fullname + "%' or PinYinCode like '%" + fullname + "%') and usercode like '%" + userCode + "%' ");
            DataTable dt = db.RunSqlDt(strSql.ToString());
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            return dt;
        }
        #endregion 往来查询

        #region 商品组合
        /// <summary>
        /// 商品组合
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPtypeByBarCode(string strValue)
        {
            // Looks up ptype rows whose BarCode contains strValue, limited to rows with sonnum and
            // soncount both 0.
            StringBuilder strSql = new StringBuilder();

            // Every ptype column comes back plus two aliases, EntryCode (a copy of BarCode) and
            // price (a copy of preprice1); GetPtypeByPYName returns the same shape, so callers can
            // read those names whichever search found the row.
            strSql.Append(@" select *,BarCode as EntryCode,preprice1 as price from ptype ");

            strSql.Append(" where ");
            // The barcode test is a substring match, so "123" also matches "0012345"; the escaped
            // value sits between % wildcards.
            strSql.Append(" BarCode like '%" + EscapeSqlText(strValue) + "%' and (sonnum =0 and soncount=0)");
            DBHelper db = new DBHelper(App.GetConStr());

            DataTable dt = db.RunSqlDt(strSql.ToString());
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            return dt;
        }

        /// <summary>
        /// 商品组合
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPtypeByPYName(string strValue)
        {
            // Returns the same result shape as GetPtypeByBarCode, but the term may appear in
            // PinYinCode, FullName or Usercode.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" select *,BarCode as EntryCode,preprice1 as price from ptype ");
            strSql.Append(" where ");
            strValue = EscapeSqlText(strValue);
            // The OR group is parenthesised so the sonnum and soncount restriction still applies
            // whichever of the three columns matched.
            strSql.Append(" (PinYinCode  like '%" + strValue + "%' or FullName like '%" + strValue + "%' or Usercode like '%" + strValue + "%' )" +
                            " and  (sonnum =0 and soncount=0)");

            DBHelper db = new DBHelper(App.GetConStr());

            DataTable dt = db.RunSqlDt(strSql.ToString());
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            return dt;
        }
        #endregion 商品组合 

        #region 货位查询
        /// <summary>
        /// 货位查询
        /// </summary>
        /// <returns></returns>
        public static DataTable GetSHHW(string stockID)
        {
            // Runs the location lookup through selb with @DbName "Klocation" and the given stockID
            // as @KtypeId, so the rows returned depend on stockID.
            DBHelper db = new DBHelper(App.GetConStr());
            SqlParameter[] parameters = new SqlParameter[]{
                        new SqlParameter("@Parid",SqlDbType.VarChar),
                        new SqlParameter("@DbName",SqlDbType.VarChar),
                        new SqlParameter("@KtypeId",SqlDbType.VarChar),
                        new SqlParameter("@ptypeid",SqlDbType.VarChar),
                        new SqlParameter("@UserID",SqlDbType.VarChar),
                        new SqlParameter("@IfShowTiny",SqlDbType.VarChar),
                        new SqlParameter("@type",SqlDbType.BigInt),
                        new SqlParameter("@ifszposition",SqlDbType.BigInt),//是否树形结构
                        new SqlParameter("@iOfUnit",SqlDbType.BigInt),//单位
                        new SqlParameter("@ifRetailStoreCheck",SqlDbType.BigInt),
                        new SqlParameter("@posid",SqlDbType.BigInt)
                        
                                       };
            parameters[0].Value = "00000";
            parameters[1].Value = "Klocation";
            parameters[2].Value = stockID;
            parameters[3].Value = "";
            parameters[4].Value = "0";
            parameters[5].Value = "f";
            parameters[6].Value = 1;
            parameters[9].Value = 2;
            parameters[10].Value = -1;
            DataTable dt = db.RunProceduerDt("selb", parameters);

            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }
            return dt;
        }
        #endregion 货位查询

        #region 销售开单
        /// <summary>
        /// 销售开单
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveBill(Bill bill, BillBody[] body)
        {
            // Saves a bill-type-11 header through Gp_InsertBillIndex and one gp_InsertSaleBill row
            // per body element, all on one connection and one transaction. The body rows can only
            // be inserted once the header's identity is known.
            string conStr = App.GetConStr();

            // The using block closes the connection on every exit path, including the returns
            // inside try and catch.
            using (SqlConnection con = new SqlConnection(conStr))
            {
                // A newly created SqlConnection is always Closed, so this opens it every time.
                if (con.State == ConnectionState.Closed) con.Open();
                // SqlClient refuses to run a command on a connection with a pending local
                // transaction unless the command's Transaction is set. That is why the header
                // command and every detail command get this transaction.
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "Gp_InsertBillIndex";
                com.Transaction = transaction;
                // Gp_InsertBillIndex receives these 47 parameters. Some are created with a value
                // and then assigned the same value again by index below, and those index-based
                // assignments only line up while this order is kept.
                SqlParameter[] indexsqlpram = {
                                          new SqlParameter("@BillDate",SqlDbType.NVarChar),
                                          new SqlParameter("@BillCode",SqlDbType.NVarChar),
                                          new SqlParameter("@BillType",SqlDbType.Int),
                                          new SqlParameter("@Comment",bill.Comment),
                                          new SqlParameter("@AtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@PtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@BtypeId",bill.BtypeId),
                                          new SqlParameter("@EtypeId",bill.EtypeId),
                                          new SqlParameter("@KtypeId",bill.KtypeId),
                                          new SqlParameter("@KtypeId2",SqlDbType.VarChar),
                                          new SqlParameter("@IfCheck",SqlDbType.VarChar),
                                          new SqlParameter("@CheckE",bill.CheckE),
                                          new SqlParameter("@BillE",bill.CheckE),
                                          new SqlParameter("@TotalMoney",bill.TotalMoney),
                                          new SqlParameter("@TotalQty",bill.TotalQty),
                                          new SqlParameter("@TotalInMoney",SqlDbType.Decimal),
                                          new SqlParameter("@Tax",SqlDbType.Decimal),
                                          new SqlParameter("@szPeriod",SqlDbType.Int),
                                          new SqlParameter("@Explain",SqlDbType.VarChar),
                                          new SqlParameter("@Draft",SqlDbType.Int),
                                          new SqlParameter("@RedWord",SqlDbType.Bit),
                                          new SqlParameter("@OrderId",SqlDbType.Decimal),
                                          new SqlParameter("@posid",SqlDbType.Int),
                                          new SqlParameter("@MoneyDate",bill.BillDate),
                                          new SqlParameter("@szQualityStatus",SqlDbType.VarChar),
                                          new SqlParameter("@GSPID",SqlDbType.VarChar),
                                          new SqlParameter("@gbillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@UniqueBillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@BillStatus",SqlDbType.TinyInt),
                                          new SqlParameter("@PrintTime",SqlDbType.Int),
                                          new SqlParameter("@szAtypeid2",SqlDbType.VarChar),
                                          new SqlParameter("@dTotalMoney2",SqlDbType.Decimal),
                                          new SqlParameter("@dDisTiny",SqlDbType.Decimal),
                                          new SqlParameter("@nSysFlag",SqlDbType.Decimal),
                                          new SqlParameter("@NextBillId",SqlDbType.VarChar),
                                          new SqlParameter("@OfficeId",SqlDbType.Int),
                                          new SqlParameter("@OutStockLaw",SqlDbType.VarChar),
                                          new SqlParameter("@RelatedID",SqlDbType.VarChar),
                                          new SqlParameter("@SendWay",SqlDbType.VarChar),
                                          new SqlParameter("@IsRedWordNew",SqlDbType.VarChar),
                                          new SqlParameter("@BillDetailCount",SqlDbType.Int),
                                          new SqlParameter("@CanDelete",SqlDbType.TinyInt),
                                          new SqlParameter("@InvoiceID",SqlDbType.VarChar),
                                          new SqlParameter("@HandOverTime",SqlDbType.VarChar),

                    new SqlParameter("@nGbillid",SqlDbType.Int),	
	                new SqlParameter("@Buyinvoice",SqlDbType.VarChar),	
	                new SqlParameter("@JsFlag",SqlDbType.VarChar)	
                                       };
                // Index map for the assignments that follow: 2 @BillType, 4 @AtypeId, 10 @IfCheck,
                // 13–14 the totals, 16 @Tax, 23 @MoneyDate, 26–27 the two UniqueIdentifier ids, 36
                // @OutStockLaw, 40 @BillDetailCount, 44–46 the last three parameters.
                indexsqlpram[0].Value = bill.BillDate;
                indexsqlpram[1].Value = bill.BillCode;
                // 11 is the bill type this method writes. BuyOrder, SaveCGTHOrder and SaveSaleBack
                // call the same procedure with 34, 6 and 45, with otherwise nearly identical
                // header values.
                indexsqlpram[2].Value = 11;
                indexsqlpram[3].Value = bill.Comment;
                indexsqlpram[4].Value = "0000100003";
                indexsqlpram[5].Value = "0";
                indexsqlpram[6].Value = bill.BtypeId;
                indexsqlpram[7].Value = bill.EtypeId;
                indexsqlpram[8].Value = bill.KtypeId;
                indexsqlpram[9].Value = "";
                indexsqlpram[10].Value = "f";
                indexsqlpram[11].Value = bill.CheckE;
                // Both @CheckE and @BillE receive bill.CheckE, while bill.EtypeId goes only to
                // @EtypeId.
                indexsqlpram[12].Value = bill.CheckE;
                indexsqlpram[13].Value = bill.TotalMoney;
                indexsqlpram[14].Value = bill.TotalQty;
                indexsqlpram[15].Value = 0;
                // @Tax is sent as -10 in this header and in every other header this file builds,
                // including the two order headers.
                indexsqlpram[16].Value = -10;
                indexsqlpram[17].Value = 1;
                indexsqlpram[18].Value = "";
                indexsqlpram[19].Value = 1;
                indexsqlpram[20].Value = 0;
                indexsqlpram[21].Value = 0;
                indexsqlpram[22].Value = 0;
                indexsqlpram[23].Value = bill.BillDate;
                indexsqlpram[24].Value = "0";
                indexsqlpram[25].Value = "0";
                // SqlClient treats a null Value (unlike DBNull.Value) as no value at all, so the
                // procedure's own default for that parameter applies, and the call fails if it has
                // none. DBNull.Value would send SQL NULL instead.
                indexsqlpram[26].Value = null;
                indexsqlpram[27].Value = null;
                indexsqlpram[28].Value = 0;
                indexsqlpram[29].Value = 0;
                indexsqlpram[30].Value = "";
                indexsqlpram[31].Value = 0;
                indexsqlpram[32].Value = 0;
                indexsqlpram[33].Value = 0;
                indexsqlpram[34].Value = null;
                indexsqlpram[35].Value = 0;
                indexsqlpram[36].Value = "z";
                indexsqlpram[37].Value = null;
                indexsqlpram[38].Value = "";
                indexsqlpram[39].Value = "";
                indexsqlpram[40].Value = 1;
                indexsqlpram[41].Value = 1;
                indexsqlpram[42].Value = null;
                indexsqlpram[43].Value = null;

                indexsqlpram[44].Value = 0;
                indexsqlpram[45].Value = "";
                indexsqlpram[46].Value = "";

                // All 47 parameters go onto the header command here; nothing reaches the database
                // until ExecuteNonQuery inside the try block.
                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }

                #region 子表
                // Every detail command is prepared up front, one per BillBody, with parameter 0
                // left empty for the header id. Anything thrown while building them, such as a
                // null body array at body.Length, happens outside the try block and reaches the
                // caller instead of returning false.
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "gp_InsertSaleBill";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    #region 问题
                    // @DiscountPrice is computed as Price × Discount; for example, Price 10 and
                    // Discount 0.9 give 9, so Discount works as a multiplier. @CostPrice and
                    // @OperCostPrice both take the row's OperCostPrice, and @ProviderId comes from
                    // the row itself.
                    SqlParameter[] comparam ={ 
                                          new SqlParameter("@BillNumberId",SqlDbType.BigInt),
                                          new SqlParameter("@PtypeId",body[i].ChvPTypeID),
                                          new SqlParameter("@Qty",body[i].Qty),
                                          new SqlParameter("@SalePrice",body[i].Price),
                                          new SqlParameter("@Discount",body[i].Discount),//折扣//
                                          new SqlParameter("@DiscountPrice",(body[i].Price*body[i].Discount)),
                                          new SqlParameter("@Jobnumber",body[i].JobNumber),
                                          new SqlParameter("@Total",body[i].Total),
                                          new SqlParameter("@OutFactoryDate",body[i].OutFactoryDate),
                                          new SqlParameter("@TaxPrice",body[i].TaxPrice), 
                                          new SqlParameter("@TaxTotal",body[i].TaxTotal),
                                          new SqlParameter("@Goodsno",body[i].GoodsOrder),
                                          new SqlParameter("@Comment",SqlDbType.VarChar),
                                          new SqlParameter("@CostPrice",body[i].OperCostPrice),
                                          new SqlParameter("@Eligible","合格"),
                                          new SqlParameter("@ValidityPeriod",body[i].ValidityPeriod),
                                          new SqlParameter("@unit",SqlDbType.Int),
                                          new SqlParameter("@RetailPrice",SqlDbType.Decimal),
                                          new SqlParameter("@szKtypeid",bill.KtypeId),
                                          new SqlParameter("@Ord",1),//暂时为1（原来）
                                          new SqlParameter("@goodsover",SqlDbType.Bit),
                                          new SqlParameter("@ProviderId",body[i].ProviderID),
                                          new SqlParameter("@PtypeSource",SqlDbType.TinyInt),
                                          new SqlParameter("@GTypeID",body[i].GTypeID),
                                          new SqlParameter("@StockUniqueID",body[i].StockUniqueID),
                                          new SqlParameter("@OperCostPrice",body[i].OperCostPrice),
                                          new SqlParameter("@Tax",body[i].Tax),
                                          new SqlParameter("@JobCode",SqlDbType.VarChar),
                                          new SqlParameter("@SaleETypeID",bill.EtypeId), 
                                          new SqlParameter("@GermJobNumber",SqlDbType.VarChar), 
                                          new SqlParameter("@CheckReportNo",SqlDbType.VarChar) 
                                          };
                    // Index map for this detail array: 12 @Comment, 16 @unit, 17 @RetailPrice, 20
                    // @goodsover, 22 @PtypeSource, 27 @JobCode, 29 @GermJobNumber, 30
                    // @CheckReportNo. The @unit flag carries the body's IsUnitTow value.
                    comparam[16].Value = body[i].IsUnitTow;
                    comparam[20].Value = 0;
                    comparam[22].Value = 0;
                    comparam[27].Value = string.Empty;
                    comparam[29].Value = string.Empty;
                    comparam[30].Value = string.Empty;
                    comparam[17].Value = 0;
                    comparam[12].Value = "";
                    #endregion

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // The header insert runs first because every detail row needs the id it
                    // creates.
                    com.ExecuteNonQuery();
                    // The header's 47 parameters are removed before the same command is reused as
                    // plain text, so the identity query is sent without them.
                    com.Parameters.Clear();
                    com.CommandType = CommandType.Text;
                    // SELECT @@IDENTITY returns the last identity value produced in this session,
                    // here the one from the header insert just run on the same connection and
                    // transaction. It has to run before any detail insert, since those could
                    // produce identities of their own.
                    com.CommandText = "SELECT @@IDENTITY AS  ID";
                    // A NULL result, or a value beyond Int32 range, makes int.Parse throw, and the
                    // catch then turns that into a rollback and false.
                    int localID = int.Parse(com.ExecuteScalar().ToString());
                    #region 循环发送相关指令
                    foreach (SqlCommand c in comms)
                    {
                        // Each detail command gets the header id in parameter 0 (@BillNumberId)
                        // just before it runs, in body order.
                        c.Parameters[0].Value = localID;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    // Commit is reached only when the header and every detail insert succeeded;
                    // with an empty body, the header alone is committed.
                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // Any exception from the header, the identity query or any detail row rolls
                    // back everything written so far in this transaction. The exception itself is
                    // discarded, and the caller sees only false.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion 销售开单

        #region 销售订单
        /// <summary>
        /// 销售订单
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveOrder(Bill bill, BillBody[] body)
        {

            // Saves an order: a header through gp_InsertOrderIndex with bill type 300, then one
            // gp_InsertOrderBill row per body element, inside one transaction. SaveCGHT follows
            // the same path with bill type 301.
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "gp_InsertOrderIndex";
                com.Transaction = transaction;
                // The logged-in user's TypeId fills both @CheckEId and @BillEId, whereas the
                // bill-index saves take bill.CheckE for their @CheckE and @BillE.
                string userid = App.LoginUser.TypeId;
                // Index map for the assignments below: 7 @BillType, 8 @TotalMoney, 9 @TotalQty, 10
                // @Period, 11 @Checked, 12 @RedWord, 13 @Explain, 16 @Tax. @ReachDate takes the
                // same bill.BillDate as @BillDate.
                SqlParameter[] indexsqlpram = {
                    new SqlParameter("@BtypeId",bill.BtypeId),
                    new SqlParameter("@EtypeId",bill.EtypeId),
                    new SqlParameter("@CheckEId",userid),
                    new SqlParameter("@BillEId",userid),
                    new SqlParameter("@KtypeId",bill.KtypeId),
                    new SqlParameter("@BillDate",bill.BillDate),
                    new SqlParameter("@BillCode",bill.BillCode),
                    new SqlParameter("@BillType",SqlDbType.Decimal),
                    new SqlParameter("@TotalMoney",SqlDbType.Decimal),
                    new SqlParameter("@TotalQty",SqlDbType.Decimal),
                    new SqlParameter("@Period",SqlDbType.Decimal),
                    new SqlParameter("@Checked",SqlDbType.Bit),
                    new SqlParameter("@RedWord",SqlDbType.Bit),
                    new SqlParameter("@Explain",SqlDbType.VarChar),
                    new SqlParameter("@ReachDate",bill.BillDate),
                    new SqlParameter("@Comment",bill.Comment),
                    new SqlParameter("@Tax",SqlDbType.Decimal)
                                                                 };
                indexsqlpram[7].Value = 300;//这里应该是300
                indexsqlpram[8].Value = bill.TotalMoney;
                indexsqlpram[9].Value = bill.TotalQty;
                indexsqlpram[10].Value = 0;
                indexsqlpram[11].Value = 0;
                indexsqlpram[12].Value = 0;
                indexsqlpram[13].Value = "";
                indexsqlpram[16].Value = -10;

                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }

                #region 子表
                // Detail commands are built before the try block, one per body row, and share the
                // connection and transaction.
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "gp_InsertOrderBill";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    #region 问题
                    // @BillNumberID starts as the body's own BillNumberID but is overwritten with
                    // the new header id before execution; quantity, price, totals and tax are
                    // assigned by index just below.
                    SqlParameter[] comparam ={ 
                    new SqlParameter("@BillNumberID",body[i].BillNumberID),
                    new SqlParameter("@PtypeId",body[i].ChvPTypeID),
                    new SqlParameter("@Qty",SqlDbType.Decimal),
                    new SqlParameter("@Price",SqlDbType.Decimal),
                    new SqlParameter("@Total",SqlDbType.Decimal),
                    new SqlParameter("@Comment",""),
                    new SqlParameter("@Unit",SqlDbType.Int),
                    new SqlParameter("@KTypeID",bill.KtypeId),
                    new SqlParameter("@SourceOrd",SqlDbType.Int),
                    new SqlParameter("@Tax",SqlDbType.Decimal),
                    new SqlParameter("@TaxPrice",SqlDbType.Decimal),
                    new SqlParameter("@TaxTotal",SqlDbType.Decimal)
                    
                                          };
                    // Index map: 2 @Qty, 3 @Price, 4 @Total, 6 @Unit (the IsUnitTow value), 8
                    // @SourceOrd fixed at 0, and 9–11 @Tax, @TaxPrice and @TaxTotal taken straight
                    // from the body.
                    comparam[2].Value = body[i].Qty;
                    comparam[3].Value = body[i].Price;
                    comparam[4].Value = body[i].Total;


                    comparam[6].Value = body[i].IsUnitTow;
                    comparam[8].Value = 0;
                    comparam[9].Value = body[i].Tax;
                    comparam[10].Value = body[i].TaxPrice;
                    comparam[11].Value = body[i].TaxTotal;

                    #endregion

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // The header insert runs first so that SELECT @@IDENTITY below returns its
                    // identity.
                    com.ExecuteNonQuery();
                    com.CommandType = CommandType.Text;
                    com.CommandText = "SELECT @@IDENTITY AS ID";
                    // Parses the header's identity as int; a failure here goes to the catch, which
                    // rolls back the header.
                    int localID = int.Parse(com.ExecuteScalar().ToString());

                    #region 循环发送相关指令
                    foreach (SqlCommand c in comms)
                    {
                        // Parameter 0 (@BillNumberID) receives the header id for each row.
                        c.Parameters[0].Value = localID;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    // Commit happens only after the last detail row; an empty body commits just
                    // the header.
                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // Rollback undoes the header and any detail rows already inserted, and false
                    // is returned without the exception.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion

        #region 采购开单
        /// <summary>
        /// 采购开单
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool BuyOrder(Bill bill, BillBody[] body)
        {
            // Follows the same header procedure and transaction flow as SaveBill, but with bill
            // type 34 and gp_insertBuyBill for the detail rows.
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "Gp_InsertBillIndex";
                com.Transaction = transaction;
                SqlParameter[] indexsqlpram = {
                                          new SqlParameter("@BillDate",SqlDbType.NVarChar),
                                          new SqlParameter("@BillCode",SqlDbType.NVarChar),
                                          new SqlParameter("@BillType",SqlDbType.Int),
                                          new SqlParameter("@Comment",bill.Comment),
                                          new SqlParameter("@AtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@PtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@BtypeId",bill.BtypeId),
                                          new SqlParameter("@EtypeId",bill.EtypeId),
                                          new SqlParameter("@KtypeId",bill.KtypeId),
                                          new SqlParameter("@KtypeId2",SqlDbType.VarChar),
                                          new SqlParameter("@IfCheck",SqlDbType.VarChar),
                                          new SqlParameter("@CheckE",bill.CheckE),
                                          new SqlParameter("@BillE",bill.CheckE),
                                          new SqlParameter("@TotalMoney",bill.TotalMoney),
                                          new SqlParameter("@TotalQty",bill.TotalQty),
                                          new SqlParameter("@TotalInMoney",SqlDbType.Decimal),
                                          new SqlParameter("@Tax",SqlDbType.Decimal),
                                          new SqlParameter("@szPeriod",SqlDbType.Int),
                                          new SqlParameter("@Explain",SqlDbType.VarChar),
                                          new SqlParameter("@Draft",SqlDbType.Int),
                                          new SqlParameter("@RedWord",SqlDbType.Bit),
                                          new SqlParameter("@OrderId",SqlDbType.Decimal),
                                          new SqlParameter("@posid",SqlDbType.Int),
                                          new SqlParameter("@MoneyDate",bill.BillDate),
                                          new SqlParameter("@szQualityStatus",SqlDbType.VarChar),
                                          new SqlParameter("@GSPID",SqlDbType.VarChar),
                                          new SqlParameter("@gbillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@UniqueBillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@BillStatus",SqlDbType.TinyInt),
                                          new SqlParameter("@PrintTime",SqlDbType.Int),
                                          new SqlParameter("@szAtypeid2",SqlDbType.VarChar),
                                          new SqlParameter("@dTotalMoney2",SqlDbType.Decimal),
                                          new SqlParameter("@dDisTiny",SqlDbType.Decimal),
                                          new SqlParameter("@nSysFlag",SqlDbType.Decimal),
                                          new SqlParameter("@NextBillId",SqlDbType.VarChar),
                                          new SqlParameter("@OfficeId",SqlDbType.Int),
                                          new SqlParameter("@OutStockLaw",SqlDbType.VarChar),
                                          new SqlParameter("@RelatedID",SqlDbType.VarChar),
                                          new SqlParameter("@SendWay",SqlDbType.VarChar),
                                          new SqlParameter("@IsRedWordNew",SqlDbType.VarChar),
                                          new SqlParameter("@BillDetailCount",SqlDbType.Int),
                                          new SqlParameter("@CanDelete",SqlDbType.TinyInt),
                                          new SqlParameter("@InvoiceID",SqlDbType.VarChar),
                                          new SqlParameter("@HandOverTime",SqlDbType.VarChar),

                    new SqlParameter("@nGbillid",SqlDbType.Int),
	                new SqlParameter("@Buyinvoice",SqlDbType.VarChar),	
	                new SqlParameter("@JsFlag",SqlDbType.VarChar)
                                       };
                indexsqlpram[0].Value = bill.BillDate;
                indexsqlpram[1].Value = bill.BillCode;
                // 34 is the bill type here; every other header value matches SaveBill's.
                indexsqlpram[2].Value = 34;
                indexsqlpram[3].Value = bill.Comment;
                indexsqlpram[4].Value = "0000100003";
                indexsqlpram[5].Value = "0";
                indexsqlpram[6].Value = bill.BtypeId;
                indexsqlpram[7].Value = bill.EtypeId;
                indexsqlpram[8].Value = bill.KtypeId;
                indexsqlpram[9].Value = "";
                indexsqlpram[10].Value = "f";
                indexsqlpram[11].Value = bill.CheckE;
                indexsqlpram[12].Value = bill.CheckE;
                indexsqlpram[13].Value = bill.TotalMoney;
                indexsqlpram[14].Value = bill.TotalQty;
                indexsqlpram[15].Value = 0;
                indexsqlpram[16].Value = -10;
                indexsqlpram[17].Value = 1;
                indexsqlpram[18].Value = "";
                indexsqlpram[19].Value = 1;
                indexsqlpram[20].Value = 0;
                indexsqlpram[21].Value = 0;
                indexsqlpram[22].Value = 0;
                indexsqlpram[23].Value = bill.BillDate;
                indexsqlpram[24].Value = "0";
                indexsqlpram[25].Value = "0";
                indexsqlpram[26].Value = null;
                indexsqlpram[27].Value = null;
                indexsqlpram[28].Value = 0;
                indexsqlpram[29].Value = 0;
                indexsqlpram[30].Value = "";
                indexsqlpram[31].Value = 0;
                indexsqlpram[32].Value = 0;
                indexsqlpram[33].Value = 0;
                indexsqlpram[34].Value = null;
                indexsqlpram[35].Value = 0;
                indexsqlpram[36].Value = "z";
                indexsqlpram[37].Value = null;
                indexsqlpram[38].Value = "";
                indexsqlpram[39].Value = "";
                indexsqlpram[40].Value = 1;
                indexsqlpram[41].Value = 1;
                indexsqlpram[42].Value = null;
                indexsqlpram[43].Value = null;

                indexsqlpram[44].Value = 0;
                indexsqlpram[45].Value = "";
                indexsqlpram[46].Value = "";

                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }

                #region 子表
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "gp_insertBuyBill";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    #region 问题
                    // Unlike SaveBill, @ProviderId comes from bill.BtypeId instead of each body
                    // row. @CostPrice and @OperCostPrice are set to the row's Price by index
                    // below, and @StockUniqueID is sent as DBNull.
                    SqlParameter[] comparam ={ 
                                          new SqlParameter("@BillNumberId",SqlDbType.BigInt),
                                          new SqlParameter("@PtypeId",body[i].ChvPTypeID),
                                          new SqlParameter("@Qty",body[i].Qty),
                                          new SqlParameter("@SalePrice",body[i].Price),
                                          new SqlParameter("@Discount",body[i].Discount),//折扣//
                                          new SqlParameter("@DiscountPrice",(body[i].Price*body[i].Discount)),
                                          new SqlParameter("@Jobno",SqlDbType.VarChar),
                                          new SqlParameter("@Total",body[i].Total),
                                          new SqlParameter("@MakeDate",body[i].OutFactoryDate),
                                          new SqlParameter("@TaxPrice",body[i].TaxPrice), 
                                          new SqlParameter("@TaxTotal",body[i].TaxTotal),
                                          new SqlParameter("@Comment",SqlDbType.VarChar),
                                          new SqlParameter("@CostPrice",SqlDbType.Decimal),
                                          new SqlParameter("@Eligible","合格"),
                                          new SqlParameter("@ValidityPeriod",body[i].ValidityPeriod),
                                          new SqlParameter("@unit",SqlDbType.Int),
                                          new SqlParameter("@RetailPrice",SqlDbType.Decimal),
                                          new SqlParameter("@Ktypeid",bill.KtypeId),
                                          new SqlParameter("@Ord",1),//暂时为1（原来）
                                          new SqlParameter("@goodsover",SqlDbType.Bit),
                                          new SqlParameter("@ProviderId",bill.BtypeId),
                                          new SqlParameter("@PtypeSource",SqlDbType.TinyInt),
                                          new SqlParameter("@GTypeID",body[i].GTypeID),
                                          new SqlParameter("@StockUniqueID",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@OperCostPrice",SqlDbType.Decimal),
                                          new SqlParameter("@Tax",SqlDbType.Decimal),
                                          new SqlParameter("@JobCode",SqlDbType.VarChar),
                                          new SqlParameter("@GermJobNumber",SqlDbType.VarChar), 
                                          new SqlParameter("@CheckReportNo",SqlDbType.VarChar)


                    
                                          };
                    // Index map: 6 @Jobno, 11 @Comment, 12 @CostPrice, 15 @unit, 16 @RetailPrice,
                    // 19 @goodsover, 21 @PtypeSource, 23 @StockUniqueID, 24 @OperCostPrice, 25
                    // @Tax, 26 @JobCode, 27 @GermJobNumber, 28 @CheckReportNo.
                    comparam[6].Value = body[i].JobNumber;
                    comparam[11].Value = "";
                    comparam[12].Value = body[i].Price;//采购暂时设置为原价
                    comparam[15].Value = body[i].IsUnitTow;
                    comparam[16].Value = 0;
                    comparam[19].Value = 0;
                    comparam[21].Value = 0;
                    // DBNull.Value sends SQL NULL for this UniqueIdentifier, unlike the header's
                    // null-valued parameters, which fall back to the procedure's defaults.
                    comparam[23].Value = System.DBNull.Value;

                    comparam[24].Value = body[i].Price;//采购暂时设置为原价
                    comparam[25].Value = body[i].Tax;
                    comparam[28].Value = string.Empty;

                    comparam[26].Value = string.Empty;
                    comparam[27].Value = string.Empty;

                    #endregion

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // Follows the same sequence as SaveBill: header insert, parameters cleared,
                    // then @@IDENTITY read on the same connection before any detail insert.
                    com.ExecuteNonQuery();
                    com.Parameters.Clear();
                    com.CommandType = CommandType.Text;
                    com.CommandText = "SELECT @@IDENTITY AS  ID";
                    int localID = int.Parse(com.ExecuteScalar().ToString());
                    #region 循环发送相关指令
                    foreach (SqlCommand c in comms)
                    {
                        // Every gp_insertBuyBill row is tied to the new header through parameter
                        // 0.
                        c.Parameters[0].Value = localID;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // Any failure undoes the header and details together and returns false.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion 采购开单

        #region 批量订货
        /// <summary>
        /// 批量订货
        /// </summary>
        /// <returns></returns>

        public static DataTable GetBatchOrder(string ptypeid, string ktypeid)
        {
            // Lists Gp_SelectBatchOrder results for a ptype and ktype pair; the empty table
            // created here is replaced by the procedure's result.
            DataTable dt = new DataTable();
            // @BillNumberid, @RealTimeBillID, @Ord and @provideridStock are never assigned, so
            // they go out with null values. The method named Gp_SelectBatchOrder calls the same
            // procedure with 0, 0, 0 and "0" instead, and numbers its rows as "1. | " rather than
            // "1".
            SqlParameter[] parameters ={
                                        new SqlParameter("@PtypeId", ptypeid),
                                        new SqlParameter("@KtypeId", ktypeid),
                                        new SqlParameter("@PeriodFlag", ""),
                                        new SqlParameter("@BillNumberid", SqlDbType.BigInt),
                                        new SqlParameter("@RealTimeBillID", SqlDbType.BigInt),
                                        new SqlParameter("@Ord",SqlDbType.BigInt),
                                        new SqlParameter("@provideridStock", SqlDbType.BigInt)
                                      };

            DBHelper db = new DBHelper(App.GetConStr());
            dt = db.RunProceduerDt("Gp_SelectBatchOrder", parameters);
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }

            return dt;
        }
        #endregion 批量订货

        #region 往来单位信息台帐,往来单位明细
        public static DataTable GetQueryMx(string BeginDate, string EndDate, string ptypeid, string KtypeId)
        {
            // Calls gp_QueryMx for a date range with a fixed @AtypeId and @UserID "00000", sending
            // empty strings for the business unit, mode, handler and other text filters.
            SqlParameter[] parameters ={
                                        new SqlParameter("@BeginDate",BeginDate ),
                                        new SqlParameter("@EndDate",EndDate),
                                        new SqlParameter("@AtypeId","0000100001"),
                                        new SqlParameter("@PtypeId",ptypeid),//--类型编号
                                        new SqlParameter("@BtypeId",""),//"--往来单位编号
                                        new SqlParameter("@KtypeId",KtypeId),//"--仓库编号
                                        new SqlParameter("@cMode", ""),//--模式
                                        new SqlParameter("@PreQty",SqlDbType.Decimal,4,ParameterDirection.Output,true,10,0,"",DataRowVersion.Default,null),
                                        new SqlParameter("@PreTotal", SqlDbType.Decimal,4,ParameterDirection.Output,true,10,0,"",DataRowVersion.Default,null),
                                        new SqlParameter("@UserID", "00000"),//"--操作人
                                        new SqlParameter("@nFlag", SqlDbType.TinyInt),
                                        new SqlParameter("@nOfficeID", SqlDbType.Int),
                                        new SqlParameter("@ETypeID", ""),//"--经手人
                                        new SqlParameter("@BillE", ""),//"--制单人
                                        new SqlParameter("@InKTypeID", ""),
                                        new SqlParameter("@BillType", ""),//

                                        new SqlParameter("@ProviderID", ""),//"--当前客户
                                        new SqlParameter("@PtypeSource", ""),//""--商品来源(0采购商品入库,1客户返货商品入库)"
                                        new SqlParameter("@Mergerd", SqlDbType.Bit)
                                      };
            // By index: 10 @nFlag = 1, 11 @nOfficeID = 0, 18 @Mergerd = 0. SearchByYsYf calls the
            // same gp_QueryMx with @nFlag 11 or 12 instead.
            parameters[10].Value = 1;
            parameters[11].Value = 0;
            parameters[18].Value = 0;
            DBHelper helper = new DBHelper(App.GetConStr());

            // The raw result goes straight into GetResultTable with both opening balances at 0, so
            // ystotal and ysmoney count from the first row of the range.
            DataTable dt = GetResultTable(helper.RunProceduerDt("gp_QueryMx", parameters), 0, 0);
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString();
            }
            return dt;
        }

        /// <summary>
        /// Adds six decimal columns and fills running totals row by row. ystotal is pretotal plus
        /// the cumulative InQty − outQty, ysmoney is presum plus the cumulative InCostTotal −
        /// outCostTotal, and add/reduce and addm/reducem copy the in and out figures.
        /// </summary>
        public static DataTable GetResultTable(DataTable dt, decimal pretotal, decimal presum)
        {

            decimal qtys = 0;
            decimal moneys = 0;
            // Columns.Add throws if a column with the same name already exists, so a table can
            // pass through this method only once.
            dt.Columns.Add("ystotal", typeof(decimal));
            dt.Columns.Add("add", typeof(decimal));
            dt.Columns.Add("reduce", typeof(decimal));

            dt.Columns.Add("ysmoney", typeof(decimal));
            dt.Columns.Add("addm", typeof(decimal));
            dt.Columns.Add("reducem", typeof(decimal));
            // Trace with pretotal 0: rows with InQty/outQty of 5/2 and then 1/3 give ystotal 3 and
            // then 1. The running totals follow whatever row order the procedure returned.
            foreach (DataRow row in dt.Rows)
            {
                //往来查询
                 if (dt.Columns.Contains("InQty"))
                {
                    // InQty and outQty are read and cast to decimal, so the table needs both
                    // columns holding non-null decimals; a DBNull or another numeric type makes
                    // the cast throw.
                    qtys = qtys + ((decimal)row["InQty"] - (decimal)row["outQty"]);
                    
                    row["add"] = row["InQty"];
                    row["reduce"] = row["outQty"];
                }
                //往来查询
                else
                {
                    qtys = qtys + ((decimal)row["InQty"] - (decimal)row["outQty"]);
                    
                    row["add"] = row["InQty"];
                    row["reduce"] = row["outQty"];

                }

                row["ystotal"] = pretotal + qtys;
                if (dt.Columns.Contains("InCostTotal"))
                {
                    // The money columns follow the same rule: InCostTotal and outCostTotal must be
                    // present and hold decimals.
                    moneys = moneys + ((decimal)row["InCostTotal"] - (decimal)row["outCostTotal"]);
                    row["addm"] = row["InCostTotal"];
                    row["reducem"] = row["outCostTotal"];
                }
                else
                {
                    moneys = moneys + ((decimal)row["InCostTotal"] - (decimal)row["outCostTotal"]);
                    row["addm"] = row["InCostTotal"];
                    row["reducem"] = row["outCostTotal"];
                }

                // ysmoney is written after the money sum includes this row, so the last row shows
                // presum plus the net of the whole range.
                row["ysmoney"] = presum + moneys;
            }
            return dt;
        }
        #endregion

        #region 合法往来查询
        public static DataTable GetLegalStock(string fullname)
        {
            SqlParameter[] parameters ={
                                        new SqlParameter("@fullname", SqlDbType.VarChar)
                                      };
            // The % wildcards are added to the bound value, making the pattern a substring match
            // on FullName or PinYinCode; any % or _ inside fullname still acts as a LIKE wildcard.
            parameters[0].Value = "%" + fullname + "%";
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.Append(@" select * from stock ");
            sqlStr.Append(" where ");
            sqlStr.Append(" (FullName like @fullname or PinYinCode like @fullname)");
            sqlStr.Append(@"  and parid ='00000' and typeId<>'99999'");
            // This path uses DBHelper's static connectionString and static Query instead of a
            // DBHelper instance; the assignment sets a class-wide field that stays set after the
            // call.
            DBHelper.connectionString = App.GetConStr();
            // Only the first table of the returned DataSet is used.
            DataTable dt = DBHelper.Query(sqlStr.ToString(), parameters).Tables[0];
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Numbers here take the form "1. | ", "2. | ", unlike the plain "1" used by the
                // earlier lookup methods.
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }
            return dt;
        }
        #endregion

        #region 获取单号
        /// <summary>
        /// 获取单号
        /// </summary>
        /// <returns></returns>
        public static string CteateBillCode()
        {
            // Asks z_CteateBillCode for a new code with bill type 402 and returns it with an "M-"
            // prefix. @userid is the logged-in user's TypeId, and @nbillId1 and @PosId are sent as
            // DBNull.
            SqlParameter[] parameters = {
                                            new SqlParameter("@nBillId",SqlDbType.Int),
                                            new SqlParameter("@nBillType", 402),//盘点单
                                            new SqlParameter("@szBillCode", SqlDbType.VarChar,50,ParameterDirection.Output,true,4,0,"",DataRowVersion.Default,null),
                                            new SqlParameter("@nbillId1", System.DBNull.Value),
                                            new SqlParameter("@machineId",SqlDbType.Int),
                                            new SqlParameter("@userid",App.LoginUser.TypeId),
                                            new SqlParameter("@PosId", System.DBNull.Value)
                                        };
            // Index 0 (@nBillId) and index 4 (@machineId) are both 0.
            parameters[0].Value = 0;
            parameters[4].Value = 0;
            DBHelper helper = new DBHelper(App.GetConStr());
            // The returned DataTable is ignored. The code is read afterwards from the output
            // parameter, which relies on RunProceduerDt executing with these same parameter
            // objects.
            helper.RunProceduerDt("z_CteateBillCode", parameters);

            // If the procedure writes 000123 into @szBillCode, the method returns M-000123.
            string BillCode = "M-" + parameters[2].Value.ToString();

            return BillCode;
        }

        public static string CteateBillCode(int BillType)
        {
            SqlParameter[] parameters = {
                                            new SqlParameter("@nBillId",SqlDbType.Int),
                                            new SqlParameter("@nBillType", BillType),
                                            new SqlParameter("@szBillCode", SqlDbType.VarChar,50,ParameterDirection.Output,true,4,0,"",DataRowVersion.Default,null),
                                            new SqlParameter("@nbillId1", System.DBNull.Value),
                                            new SqlParameter("@machineId",SqlDbType.Int),
                                            new SqlParameter("@userid",App.LoginUser.TypeId),
                                            new SqlParameter("@PosId", System.DBNull.Value)
                                        };
            parameters[0].Value = 0;
            parameters[4].Value = 0;
            DBHelper helper = new DBHelper(App.GetConStr());
            helper.RunProceduerDt("z_CteateBillCode", parameters);

            string BillCode = "M-" + parameters[2].Value.ToString();

            return BillCode;
        }
        #endregion 获取单号

        #region 库存盘点开单保存
        /// <summary>
        /// 库存盘点开单保存
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveCheckedCount(Bill bill, BillBody[] body)
        {
            // Saves a stocktake: zwj_InsertCheckStockM creates the header and hands back its id
            // through the InputOutput @CheckID, then zwj_InsertCheckStockD runs once per body row
            // with that id, all in one transaction.
            string ktypeid = bill.KtypeId;
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.Transaction = transaction;
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "zwj_InsertCheckStockM";
                // @CheckID starts at 0 and holds the procedure's id after ExecuteNonQuery.
                // @BillDate is DateTime.Now in the current culture's format rather than
                // bill.BillDate, and @BillE is fixed at "00000". CteateBillCode() runs while this
                // array is built, before the try block and on its own DBHelper, so it sits outside
                // this transaction and an exception from it reaches the caller.
                SqlParameter[] indexsqlpram = new SqlParameter[]{
                                          new SqlParameter ("@CheckID", SqlDbType.Int, 4, ParameterDirection.InputOutput,true,4,0,"",DataRowVersion.Default,0),  
                                          new SqlParameter("@BillDate",DateTime.Now.ToString()),//放CheckStockStatM
                                          new SqlParameter("@BillCode",CteateBillCode()),//放CheckStockStatM
                                          new SqlParameter("@KTypeID",ktypeid),//放CheckStockStatM
                                          new SqlParameter("@CheckE",bill.CheckE),//放CheckStockStatM
                                          new SqlParameter("@BillE","00000"),//放CheckStockStatM
                                          new SqlParameter("@Comment",bill.Comment),//放CheckStockStatM
                                          new SqlParameter("@AuditingE","")//放CheckStockStatM
                     };

                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }



                #region 子表

                // Detail commands are built up front; no header id exists yet, so parameter 0 is
                // filled in the loop after the header runs.
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "zwj_InsertCheckStockD";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    // @Unit takes body[i].Unit here, whereas the sale and purchase detail rows
                    // send IsUnitTow as their unit value.
                    SqlParameter[] comparam ={
                                           new SqlParameter("@CheckId",SqlDbType.BigInt),
                                           new SqlParameter("@PTypeID",body[i].ChvPTypeID),
                                           new SqlParameter("@JobNumber",body[i].JobNumber),
                                           new SqlParameter("@OutFactoryDate",body[i].OutFactoryDate),
                                           new SqlParameter("@ValidityPeriod",body[i].ValidityPeriod),
                                           new SqlParameter("@Checkqty",SqlDbType.Decimal),
                                           new SqlParameter("@Ord",SqlDbType.Int),
                                           new SqlParameter("@Unit",body[i].Unit),
                                           new SqlParameter("@Rate",SqlDbType.SmallInt),
                                           new SqlParameter("@TinyFlag",SqlDbType.TinyInt),
                                           new SqlParameter("@StopUse",SqlDbType.Int),//停用盘点处理
                                           new SqlParameter("@JobCode",SqlDbType.VarChar),
                                           new SqlParameter("@CostPrice",SqlDbType.Decimal),
                                           new SqlParameter("@RetailPrice",SqlDbType.Decimal),
                                           new SqlParameter("@GermJobNumber",SqlDbType.VarChar),
                                           new SqlParameter("@CheckReportNo",SqlDbType.VarChar) 
                     };
                    // Index map: 5 @Checkqty from Qty, 6 @Ord 1, 8 @Rate 1, 9 @TinyFlag 0, 10
                    // @StopUse 0, 11 @JobCode, 12 @CostPrice from Price, 13 @RetailPrice 0, 14–15
                    // the two report fields.
                    comparam[5].Value = body[i].Qty;
                    comparam[6].Value = 1;
                    comparam[8].Value = 1;
                    comparam[9].Value = 0;
                    comparam[10].Value = 0;
                    comparam[11].Value = "";
                    comparam[12].Value = body[i].Price;
                    comparam[13].Value = 0;
                    comparam[14].Value = "";
                    comparam[15].Value = "";

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // The header must run first so that the output @CheckID is populated.
                    com.ExecuteNonQuery();

                    #region 循环发送相关指令

                    foreach (SqlCommand c in comms)
                    {
                        // Each detail row receives the output @CheckID value in its BigInt
                        // parameter 0, so this path needs no @@IDENTITY query.
                        c.Parameters[0].Value = indexsqlpram[0].Value;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // Rollback covers the header and details, and the false return hides the
                    // cause.
                    transaction.Rollback();
                    return false;
                }
            }
        }

        #endregion 库存盘点开单保存

        #region 盘点购进
        /// <summary>
        /// 保存盘点购进
        /// </summary>
        /// <returns></returns>
        public static DataTable GetPDPH(string ptypeid, string ktypeid)
        {

            // Returns stocktake lines for one ptype in one ktype by joining CheckStocktable to
            // CheckStockStatM on StatID, keeping only headers whose AutoCheck and checkend are
            // both 0.
            StringBuilder sb = new StringBuilder();
            sb.Append(@" select jobnumber,OutFactoryDate OutFactory, ValidityPeriod ,qty,stopUse,  ");
            sb.Append(" g.JobCode,G.CostPrice,G.GermJobNumber,G.CheckReportNo from  ");
            sb.Append(" CheckStocktable g,CheckStockStatM m where m.Statid=g.StatID  ");
            sb.Append(@" and m.AutoCheck=0  and m.checkend=0 and ");
            // Both ids are escaped and compared by equality, not LIKE, so an exact id is needed.
            sb.Append(" PTypeID='" + EscapeSqlText(ptypeid) + "' and M.KTypeID='" + EscapeSqlText(ktypeid) + "' ");
            DBHelper helper = new DBHelper(App.GetConStr());

            DataTable dt = helper.RunSqlDt(sb.ToString());
            // Numbering is left to MobileTable.GetDataTableNo rather than the inline No loop used
            // elsewhere.
            return MobileTable.GetDataTableNo(dt);
        }
        /// <summary>
        /// 保存盘点购进货位
        /// </summary>
        /// <returns></returns>
        public static DataTable GetHWPDPH(string ptypeid, string ktypeid,string GTypeID)
        {

            // Reads GoodsLocationsCheck instead, limited to rows with Statid 0 and an exact match
            // on ptype, ktype and GTypeID. It returns the same column list as GetPDPH.
            StringBuilder sb = new StringBuilder();
            sb.Append(@" select jobnumber,OutFactoryDate OutFactory, ValidityPeriod , ");
            sb.Append(@" qty,stopuse, JobCode, CostPrice,GermJobNumber,CheckReportNo from ");
            sb.Append(@"  GoodsLocationsCheck where Statid=0 and ");
            sb.Append(" PTypeID='" + EscapeSqlText(ptypeid) + "' and KTypeID='" + EscapeSqlText(ktypeid) + "' ");

            sb.Append(" and GTypeID='" + EscapeSqlText(GTypeID) + "'");
            DBHelper helper = new DBHelper(App.GetConStr());

            DataTable dt = helper.RunSqlDt(sb.ToString());
            return MobileTable.GetDataTableNo(dt);
        }
        #endregion 盘点购进

        #region 应付应收查询
        /// <summary>
        /// 往来查询
        /// </summary>
        /// <returns></returns>
        public static DataTable SearchByYsYf(string BeginDate, string EndDate, string BtypeId, string type)
        {
            // Builds a receivable or payable ledger from gp_QueryMx for one BtypeId and date
            // range, then adds a running balance that starts from the @PreTotal output.
            string userid = App.LoginUser.TypeId;

            // @PreQty and @PreTotal are Decimal(18,4) output parameters starting at 0; only
            // @PreTotal, at index 8, is read back.
            SqlParameter[] parameters = {
                    new SqlParameter("@BeginDate",BeginDate ),
                    new SqlParameter("@EndDate",EndDate),
                    new SqlParameter("@AtypeId",SqlDbType.VarChar),
                    new SqlParameter("@PtypeId",SqlDbType.VarChar),//"--类型编号
                    new SqlParameter("@BtypeId",BtypeId),//"--往来单位编号
                    new SqlParameter("@KtypeId",SqlDbType.VarChar),//("--仓库编号
                    new SqlParameter("@cMode", ""),//"--模式
                    new SqlParameter("@PreQty",SqlDbType.Decimal,18,ParameterDirection.Output,true,18,4,"",DataRowVersion.Default,0),
                    new SqlParameter("@PreTotal", SqlDbType.Decimal,18,ParameterDirection.Output,true,18,4,"",DataRowVersion.Default,0),
                    new SqlParameter("@UserID", userid),//"--操作人
                    new SqlParameter("@nFlag", SqlDbType.TinyInt),
                    new SqlParameter("@nOfficeID", SqlDbType.Int),
                    new SqlParameter("@ETypeID", ""),//"--经手人
                    new SqlParameter("@BillE", ""),//"--制单人
                    new SqlParameter("@InKTypeID", SqlDbType.VarChar),//
                    new SqlParameter("@BillType", ""),//

                    new SqlParameter("@ProviderID", SqlDbType.VarChar),//"--当前客户
                    new SqlParameter("@PtypeSource", ""),//""--商品来源(0采购商品入库,1客户返货商品入库)"
                    new SqlParameter("@Mergerd", SqlDbType.Bit)
                };

            // type is compared case-insensitively against "yf"; any other value takes the else
            // branch, and a null type throws at ToLower.
            if (type.ToLower() == "yf")
            {
                // Each branch picks a different fixed @AtypeId, passed to the procedure unchanged.
                parameters[2].Value = "0000200001";
            }
            else
            {
                parameters[2].Value = "0000100005";
            }
            parameters[3].Value = "";
            parameters[5].Value = "";
            if (type.ToLower() == "yf")
            {
                // @nFlag is 12 for "yf" and 11 otherwise, while GetQueryMx sends 1.
                parameters[10].Value = 12;
            }
            else
            {
                parameters[10].Value = 11;
            }
            parameters[11].Value = 0;
            parameters[14].Value = "";
            parameters[16].Value = "";
            parameters[18].Value = 0;


            DBHelper helper = new DBHelper(App.GetConStr());

            DataTable dt = helper.RunProceduerDt("gp_QueryMx", parameters);
            // Reads the @PreTotal output after the procedure has run; decimal.Parse throws if that
            // value is not a number, for example when it comes back as DBNull.
            decimal pretotal = decimal.Parse(parameters[8].Value.ToString());
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Uses the same "1. | " numbering format as the other ledger-style lists.
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }
            // The overload writes into dt and returns that same table, so its return value is not
            // needed here. Nothing adds a ystotal column on this path, so the procedure's result
            // must already contain one.
            GetResultTable(dt, pretotal, type.ToLower());


            return dt;
        }

        //加载往来查询台账  两台账统一处理
        /// <summary>
        /// 往来查询
        /// </summary>
        /// <returns></returns>
        public static DataTable GetResultTable(DataTable dt, decimal pretotal, string ntype)
        {

            // Writes a running balance into the existing ystotal column, adding IncTotal −
            // decTotal for each row to pretotal. For example, pretotal 100 with rows of 30/10 and
            // then 0/50 gives ystotal 120 and then 70. IncTotal and decTotal must hold non-null
            // decimals for the casts to succeed.
            decimal total = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (ntype == "yf")
                {
                    total = ((decimal)dt.Rows[i]["IncTotal"] - (decimal)dt.Rows[i]["decTotal"]);
                    pretotal = pretotal + total;
                    dt.Rows[i]["ystotal"] = pretotal;

                }
                else
                {
                    total = ((decimal)dt.Rows[i]["IncTotal"] - (decimal)dt.Rows[i]["decTotal"]);
                    pretotal = pretotal + total;
                    dt.Rows[i]["ystotal"] = pretotal;

                }

            }
            return dt;

        }
        #endregion 应付应收查询

        #region 购入货物查询
        //购入货物查询
        public static DataTable GetGp_qrWl(string parid, string btypeid)
        {
            // Runs MB_Gp_qrWl for a parent id and a btype id, with the login id fixed at "00000"
            // rather than taken from App.LoginUser, and with empty @szPeriod and @szFlag.
            string loginUserId = "00000";
            SqlParameter[] parameters ={ 
                                        new SqlParameter("@Parid",parid) ,
                                        new SqlParameter("@szPeriod",SqlDbType.Char),
                                        new SqlParameter("@szFlag",SqlDbType.Char),
                                        new SqlParameter("@szLoginUserId",loginUserId),
                                        new SqlParameter("@typeid",btypeid)
                                      };

            parameters[1].Value = "";
            parameters[2].Value = "";
            DBHelper dpHelper = new DBHelper(App.GetConStr());
            DataTable dt = dpHelper.RunProceduerDt("MB_Gp_qrWl", parameters);

            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }
            return dt;
        }
        #endregion 购入货物查询

        #region 采购退货开单
        /// <summary>
        /// 采购退货开单
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveCGTHOrder(Bill bill, BillBody[] body)
        {
            // Uses the same header-then-details transaction as SaveBill, with bill type 6 and
            // gp_insertBuybackBill detail rows.
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "Gp_InsertBillIndex";
                com.Transaction = transaction;
                SqlParameter[] indexsqlpram = {
                                          new SqlParameter("@BillDate",SqlDbType.NVarChar),
                                          new SqlParameter("@BillCode",SqlDbType.NVarChar),
                                          new SqlParameter("@BillType",SqlDbType.Int),
                                          new SqlParameter("@Comment",bill.Comment),
                                          new SqlParameter("@AtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@PtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@BtypeId",bill.BtypeId),
                                          new SqlParameter("@EtypeId",bill.EtypeId),
                                          new SqlParameter("@KtypeId",bill.KtypeId),
                                          new SqlParameter("@KtypeId2",SqlDbType.VarChar),
                                          new SqlParameter("@IfCheck",SqlDbType.VarChar),
                                          new SqlParameter("@CheckE",bill.CheckE),
                                          new SqlParameter("@BillE",bill.CheckE),
                                          new SqlParameter("@TotalMoney",bill.TotalMoney),
                                          new SqlParameter("@TotalQty",bill.TotalQty),
                                          new SqlParameter("@TotalInMoney",SqlDbType.Decimal),
                                          new SqlParameter("@Tax",SqlDbType.Decimal),
                                          new SqlParameter("@szPeriod",SqlDbType.Int),
                                          new SqlParameter("@Explain",SqlDbType.VarChar),
                                          new SqlParameter("@Draft",SqlDbType.Int),
                                          new SqlParameter("@RedWord",SqlDbType.Bit),
                                          new SqlParameter("@OrderId",SqlDbType.Decimal),
                                          new SqlParameter("@posid",SqlDbType.Int),
                                          new SqlParameter("@MoneyDate",bill.BillDate),
                                          new SqlParameter("@szQualityStatus",SqlDbType.VarChar),
                                          new SqlParameter("@GSPID",SqlDbType.VarChar),
                                          new SqlParameter("@gbillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@UniqueBillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@BillStatus",SqlDbType.TinyInt),
                                          new SqlParameter("@PrintTime",SqlDbType.Int),
                                          new SqlParameter("@szAtypeid2",SqlDbType.VarChar),
                                          new SqlParameter("@dTotalMoney2",SqlDbType.Decimal),
                                          new SqlParameter("@dDisTiny",SqlDbType.Decimal),
                                          new SqlParameter("@nSysFlag",SqlDbType.Decimal),
                                          new SqlParameter("@NextBillId",SqlDbType.VarChar),
                                          new SqlParameter("@OfficeId",SqlDbType.Int),
                                          new SqlParameter("@OutStockLaw",SqlDbType.VarChar),
                                          new SqlParameter("@RelatedID",SqlDbType.VarChar),
                                          new SqlParameter("@SendWay",SqlDbType.VarChar),
                                          new SqlParameter("@IsRedWordNew",SqlDbType.VarChar),
                                          new SqlParameter("@BillDetailCount",SqlDbType.Int),
                                          new SqlParameter("@CanDelete",SqlDbType.TinyInt),
                                          new SqlParameter("@InvoiceID",SqlDbType.VarChar),
                                          new SqlParameter("@HandOverTime",SqlDbType.VarChar),

                    new SqlParameter("@nGbillid",SqlDbType.Int),	
	                new SqlParameter("@Buyinvoice",SqlDbType.VarChar),	
	                new SqlParameter("@JsFlag",SqlDbType.VarChar)	
                                       };

                indexsqlpram[0].Value = bill.BillDate;
                indexsqlpram[1].Value = bill.BillCode;
                indexsqlpram[2].Value = 6;
                indexsqlpram[3].Value = bill.Comment;
                indexsqlpram[4].Value = "0000100003";
                indexsqlpram[5].Value = "0";
                indexsqlpram[6].Value = bill.BtypeId;
                indexsqlpram[7].Value = bill.EtypeId;
                indexsqlpram[8].Value = bill.KtypeId;
                indexsqlpram[9].Value = "";
                indexsqlpram[10].Value = "f";
                indexsqlpram[11].Value = bill.CheckE;
                indexsqlpram[12].Value = bill.CheckE;
                indexsqlpram[13].Value = bill.TotalMoney;
                indexsqlpram[14].Value = bill.TotalQty;
                indexsqlpram[15].Value = 0;
                indexsqlpram[16].Value = -10;
                indexsqlpram[17].Value = 1;
                indexsqlpram[18].Value = "";
                indexsqlpram[19].Value = 1;
                indexsqlpram[20].Value = 0;
                indexsqlpram[21].Value = 0;
                indexsqlpram[22].Value = 0;
                indexsqlpram[23].Value = bill.BillDate;
                indexsqlpram[24].Value = "0";
                indexsqlpram[25].Value = "0";
                indexsqlpram[26].Value = null;
                indexsqlpram[27].Value = null;
                indexsqlpram[28].Value = 0;
                indexsqlpram[29].Value = 0;
                indexsqlpram[30].Value = "";
                indexsqlpram[31].Value = 0;
                indexsqlpram[32].Value = 0;
                indexsqlpram[33].Value = 0;
                indexsqlpram[34].Value = null;
                indexsqlpram[35].Value = 0;
                indexsqlpram[36].Value = "z";
                indexsqlpram[37].Value = null;
                indexsqlpram[38].Value = "";
                indexsqlpram[39].Value = "";
                indexsqlpram[40].Value = 1;
                // @CanDelete gets the string "1" here, which SqlClient converts to the parameter's
                // TinyInt type; the other bill-index saves pass the integer 1.
                indexsqlpram[41].Value = "1";   
                indexsqlpram[42].Value = null;
                indexsqlpram[43].Value = null;

                indexsqlpram[44].Value = 0;
                indexsqlpram[45].Value = "";
                indexsqlpram[46].Value = "";

                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }

                #region 子表
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "gp_insertBuybackBill";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    #region 问题
                    // @TaxTotal is computed here as TaxPrice × Qty instead of being taken from the
                    // body; for example, TaxPrice 11.3 and Qty 2 give 22.6. @ProviderId comes from
                    // each body row, and @costprice and @OperCostPrice both use OperCostPrice.
                    SqlParameter[] comparam ={ 
                                          new SqlParameter("@BillNumberId",SqlDbType.BigInt),
                                          new SqlParameter("@PtypeId",body[i].ChvPTypeID),
                                          new SqlParameter("@Qty",body[i].Qty),
                                          new SqlParameter("@SalePrice",body[i].Price),
                                          new SqlParameter("@Discount",body[i].Discount),//折扣//
                                          new SqlParameter("@DiscountPrice",(body[i].Price*body[i].Discount)),
                                          new SqlParameter("@JobNo",SqlDbType.VarChar),
                                          new SqlParameter("@Total",body[i].Total),
                                          new SqlParameter("@MakeDate",body[i].OutFactoryDate),
                                          new SqlParameter("@TaxPrice",body[i].TaxPrice), 
                                          new SqlParameter("@TaxTotal",(body[i].TaxPrice* body[i].Qty)),
                                          new SqlParameter("@GoodsNo",body[i].GoodsOrder),
                                          new SqlParameter("@Comment",SqlDbType.VarChar),
                                          new SqlParameter("@costprice",body[i].OperCostPrice),//成本价格
                                          new SqlParameter("@Eligible","合格"),
                                          new SqlParameter("@unit",SqlDbType.Int),//是否不折算
                                          new SqlParameter("@ValidityPeriod",body[i].ValidityPeriod),//保质期有效期
                                          new SqlParameter("@RetailPrice",SqlDbType.Decimal),
                                          new SqlParameter("@ktypeid",bill.KtypeId),
                                          new SqlParameter("@ord",1),
                                          new SqlParameter("@goodsover",SqlDbType.Bit),
                                          new SqlParameter("@ProviderId",body[i].ProviderID),
                                          new SqlParameter("@PtypeSource",SqlDbType.TinyInt),
                                          new SqlParameter("@SourceBillID",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@OldOrd",SqlDbType.Int),
                                          new SqlParameter("@SourceQty",SqlDbType.Decimal),
                                          new SqlParameter("@GTypeID",body[i].GTypeID),
                                          new SqlParameter("@StockUniqueID",body[i].StockUniqueID),
                                          new SqlParameter("@OperCostPrice",body[i].OperCostPrice),
                                          new SqlParameter("@Tax",body[i].Tax),
                                          new SqlParameter("@JobCode",SqlDbType.VarChar),
                                          new SqlParameter("@GermJobNumber",SqlDbType.VarChar), 
                                          new SqlParameter("@CheckReportNo",SqlDbType.VarChar)
                                          };
                    // Index map: 6 @JobNo, 12 @Comment, 15 @unit (IsUnitTow), 17 @RetailPrice, 20
                    // @goodsover, 22 @PtypeSource, 23 @SourceBillID as DBNull, 24 @OldOrd, 25
                    // @SourceQty, 30 @JobCode, 31 @GermJobNumber, 32 @CheckReportNo.
                    comparam[6].Value = body[i].JobNumber;
                    comparam[12].Value = "";
                    comparam[15].Value = body[i].IsUnitTow;
                    comparam[17].Value = 0;
                    comparam[20].Value = 0;
                    comparam[22].Value = 0;
                    comparam[23].Value = System.DBNull.Value;
                    comparam[24].Value = 0;
                    comparam[25].Value = 0;
                    comparam[30].Value = "";
                    comparam[31].Value = "";
                    comparam[32].Value = "";

                    #endregion

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // Runs the header insert, clears the parameters, then reads @@IDENTITY on the
                    // same connection, exactly as in SaveBill.
                    com.ExecuteNonQuery();
                    com.Parameters.Clear();
                    com.CommandType = CommandType.Text;
                    com.CommandText = "SELECT @@IDENTITY AS  ID";
                    int localID = int.Parse(com.ExecuteScalar().ToString());
                    #region 循环发送相关指令
                    foreach (SqlCommand c in comms)
                    {
                        // Every gp_insertBuybackBill row receives the header id.
                        c.Parameters[0].Value = localID;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // A failure anywhere rolls back the whole bill and returns false.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion 采购退货开单

        #region 开单批量定货
        /// <summary>
        /// 开单批量订货
        /// </summary>
        /// <returns></returns>
        public static DataTable Gp_SelectBatchOrder(string PtypeId, string KtypeId)
        {
            // Calls the same Gp_SelectBatchOrder procedure as GetBatchOrder, but with
            // @BillNumberid, @RealTimeBillID and @Ord typed Int and set to 0, and @provideridStock
            // sent as "0".
            SqlParameter[] parameters ={
                                        new SqlParameter("@PtypeId",PtypeId),
                                        new SqlParameter("@KtypeId", KtypeId),
                                        new SqlParameter("@PeriodFlag", ""),
                                        new SqlParameter("@BillNumberid", SqlDbType.Int),
                                        new SqlParameter("@RealTimeBillID", SqlDbType.Int),//取值字段如Ord,LinkBillDetailID,GoodsNo
                                        new SqlParameter("@Ord",SqlDbType.Int),
                                        new SqlParameter("@provideridStock","0")
                                      };
            parameters[3].Value = 0;
            parameters[4].Value = 0;
            parameters[5].Value = 0;
            DBHelper dpHelper = new DBHelper(App.GetConStr());
            DataTable dt = dpHelper.RunProceduerDt("Gp_SelectBatchOrder", parameters);

            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Numbers the rows as "1. | ", unlike GetBatchOrder's plain "1".
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }
            return dt;
        }
        #endregion 开单批量定货

        #region 销售退货开单
        /// <summary>
        /// 销售退货开单
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveSaleBack(Bill bill, BillBody[] body)
        {
            // Saves a header and its details with bill type 45 and gp_insertSaleBackBill rows, in
            // one transaction like SaveBill.
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "Gp_InsertBillIndex";
                com.Transaction = transaction;
                SqlParameter[] indexsqlpram = {
                                          new SqlParameter("@BillDate",SqlDbType.NVarChar),                                         
                                          new SqlParameter("@BillCode",SqlDbType.NVarChar),
                                          new SqlParameter("@BillType",SqlDbType.Int),
                                          new SqlParameter("@Comment",bill.Comment),
                                          new SqlParameter("@AtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@PtypeId",SqlDbType.VarChar),
                                          new SqlParameter("@BtypeId",bill.BtypeId),
                                          new SqlParameter("@EtypeId",bill.EtypeId),
                                          new SqlParameter("@KtypeId",bill.KtypeId),
                                          new SqlParameter("@KtypeId2",SqlDbType.VarChar),
                                          new SqlParameter("@IfCheck",SqlDbType.VarChar),
                                          new SqlParameter("@CheckE",bill.CheckE),
                                          new SqlParameter("@BillE",bill.CheckE),
                                          new SqlParameter("@TotalMoney",bill.TotalMoney),
                                          new SqlParameter("@TotalQty",bill.TotalQty),
                                          new SqlParameter("@TotalInMoney",SqlDbType.Decimal),
                                          new SqlParameter("@Tax",SqlDbType.Decimal),
                                          new SqlParameter("@szPeriod",SqlDbType.Int),
                                          new SqlParameter("@Explain",SqlDbType.VarChar),
                                          new SqlParameter("@Draft",SqlDbType.Int),
                                          new SqlParameter("@RedWord",SqlDbType.Bit),
                                          new SqlParameter("@OrderId",SqlDbType.Decimal),
                                          new SqlParameter("@posid",SqlDbType.Int),
                                          new SqlParameter("@MoneyDate",bill.BillDate),
                                          new SqlParameter("@szQualityStatus",SqlDbType.VarChar),
                                          new SqlParameter("@GSPID",SqlDbType.VarChar),
                                          new SqlParameter("@gbillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@UniqueBillid",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@BillStatus",SqlDbType.TinyInt),
                                          new SqlParameter("@PrintTime",SqlDbType.Int),
                                          new SqlParameter("@szAtypeid2",SqlDbType.VarChar),
                                          new SqlParameter("@dTotalMoney2",SqlDbType.Decimal),
                                          new SqlParameter("@dDisTiny",SqlDbType.Decimal),
                                          new SqlParameter("@nSysFlag",SqlDbType.Decimal),
                                          new SqlParameter("@NextBillId",SqlDbType.VarChar),
                                          new SqlParameter("@OfficeId",SqlDbType.Int),
                                          new SqlParameter("@OutStockLaw",SqlDbType.VarChar),
                                          new SqlParameter("@RelatedID",SqlDbType.VarChar),
                                          new SqlParameter("@SendWay",SqlDbType.VarChar),
                                          new SqlParameter("@IsRedWordNew",SqlDbType.VarChar),
                                          new SqlParameter("@BillDetailCount",SqlDbType.Int),
                                          new SqlParameter("@CanDelete",SqlDbType.TinyInt),
                                          new SqlParameter("@InvoiceID",SqlDbType.VarChar),
                                          new SqlParameter("@HandOverTime",SqlDbType.VarChar),

                    new SqlParameter("@nGbillid",SqlDbType.Int),	
	                new SqlParameter("@Buyinvoice",SqlDbType.VarChar),	
	                new SqlParameter("@JsFlag",SqlDbType.VarChar)	
                                       };
                indexsqlpram[0].Value = bill.BillDate;
                indexsqlpram[1].Value = bill.BillCode;
                indexsqlpram[2].Value = 45;
                indexsqlpram[3].Value = bill.Comment;
                indexsqlpram[4].Value = "0000100003";
                indexsqlpram[5].Value = "0";
                indexsqlpram[6].Value = bill.BtypeId;
                indexsqlpram[7].Value = bill.EtypeId;
                indexsqlpram[8].Value = bill.KtypeId;
                indexsqlpram[9].Value = "";
                indexsqlpram[10].Value = "f";
                indexsqlpram[11].Value = bill.CheckE;
                indexsqlpram[12].Value = bill.CheckE;
                indexsqlpram[13].Value = bill.TotalMoney;
                indexsqlpram[14].Value = bill.TotalQty;
                indexsqlpram[15].Value = 0;
                indexsqlpram[16].Value = -10;
                indexsqlpram[17].Value = 1;
                indexsqlpram[18].Value = "";
                indexsqlpram[19].Value = 1;
                indexsqlpram[20].Value = 0;
                indexsqlpram[21].Value = 0;
                indexsqlpram[22].Value = 0;
                indexsqlpram[23].Value = bill.BillDate;
                indexsqlpram[24].Value = "0";
                indexsqlpram[25].Value = "0";
                indexsqlpram[26].Value = null;
                indexsqlpram[27].Value = null;
                indexsqlpram[28].Value = 0;
                indexsqlpram[29].Value = 0;
                indexsqlpram[30].Value = "";
                indexsqlpram[31].Value = 0;
                indexsqlpram[32].Value = 0;
                indexsqlpram[33].Value = 0;
                indexsqlpram[34].Value = null;
                indexsqlpram[35].Value = 0;
                indexsqlpram[36].Value = "z";
                indexsqlpram[37].Value = null;
                indexsqlpram[38].Value = "";
                indexsqlpram[39].Value = "";
                indexsqlpram[40].Value = 1;
                indexsqlpram[41].Value = 1;
                indexsqlpram[42].Value = null;
                indexsqlpram[43].Value = null;

                indexsqlpram[44].Value = 0;
                indexsqlpram[45].Value = "";
                indexsqlpram[46].Value = "";

                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }

                #region 子表
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "gp_insertSaleBackBill";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    #region 问题
                    // @TaxTotal is TaxPrice × Qty, @costprice is the row's Price and @ProviderId
                    // is bill.BtypeId. @OperCostPrice, at index 27, is set to the row's TaxPrice
                    // below.
                    SqlParameter[] comparam ={ 
                                          new SqlParameter("@BillNumberId",SqlDbType.BigInt),
                                          new SqlParameter("@PtypeId",body[i].ChvPTypeID),
                                          new SqlParameter("@Qty",body[i].Qty),
                                          new SqlParameter("@SalePrice",body[i].Price),
                                          new SqlParameter("@Discount",body[i].Discount),//折扣//
                                          new SqlParameter("@DiscountPrice",(body[i].Price*body[i].Discount)),
                                          new SqlParameter("@JobNo",SqlDbType.VarChar),
                                          new SqlParameter("@Total",body[i].Total),
                                          new SqlParameter("@MakeDate",body[i].OutFactoryDate),
                                          new SqlParameter("@TaxPrice",body[i].TaxPrice), 
                                          new SqlParameter("@TaxTotal",(body[i].TaxPrice* body[i].Qty)),
                                          new SqlParameter("@Comment",SqlDbType.VarChar),
                                          new SqlParameter("@costprice",body[i].Price),//成本价格
                                          new SqlParameter("@Eligible","合格"),
                                          new SqlParameter("@unit",SqlDbType.Int),//是否不折算
                                          new SqlParameter("@ValidityPeriod",body[i].ValidityPeriod),//保质期有效期
                                          new SqlParameter("@RetailPrice",SqlDbType.Decimal),
                                          new SqlParameter("@ktypeid",bill.KtypeId),
                                          new SqlParameter("@ord",1),
                                          new SqlParameter("@goodsover",SqlDbType.Bit),
                                          new SqlParameter("@ProviderId",bill.BtypeId),
                                          new SqlParameter("@PtypeSource",SqlDbType.TinyInt),
                                          new SqlParameter("@SourceBillID",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@OldOrd",SqlDbType.Int),
                                          new SqlParameter("@SourceQty",SqlDbType.Decimal),
                                          new SqlParameter("@GTypeID",body[i].GTypeID),
                                          new SqlParameter("@StockUniqueID",SqlDbType.UniqueIdentifier),
                                          new SqlParameter("@OperCostPrice",SqlDbType.Decimal),
                                          new SqlParameter("@Tax",body[i].Tax),
                                          new SqlParameter("@JobCode",SqlDbType.VarChar),
                                          new SqlParameter("@SaleETypeID",bill.EtypeId), 
                                          new SqlParameter("@nGoodsNo",SqlDbType.Int),               
                                          new SqlParameter("@GermJobNumber",SqlDbType.VarChar), 
                                          new SqlParameter("@CheckReportNo",SqlDbType.VarChar)
                                          };
                    // Index map: 6 @JobNo, 11 @Comment, 14 @unit (IsUnitTow), 16 @RetailPrice, 19
                    // @goodsover, 21 @PtypeSource, 22 @SourceBillID, 23 @OldOrd, 24 @SourceQty, 26
                    // @StockUniqueID, 29 @JobCode, 31 @nGoodsNo, 32–33 the report fields.
                    comparam[6].Value = body[i].JobNumber;
                    comparam[11].Value = "";
                    comparam[14].Value = body[i].IsUnitTow;
                    comparam[16].Value = 0;
                    comparam[19].Value = 0;
                    comparam[21].Value = 0;

                    // Both UniqueIdentifier parameters, @SourceBillID here and @StockUniqueID
                    // below, are sent as SQL NULL through DBNull.Value.
                    comparam[22].Value = System.DBNull.Value;
                    comparam[23].Value = 0;
                    comparam[24].Value = 0;

                    comparam[26].Value = System.DBNull.Value;


                    comparam[27].Value = body[i].TaxPrice;
                    comparam[29].Value = "";
                    // @nGoodsNo is -1 for every row.
                    comparam[31].Value = -1;
                    comparam[32].Value = string.Empty;
                    comparam[33].Value = string.Empty;
                    #endregion

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // Runs the header insert, clears the parameters, then reads @@IDENTITY before
                    // any detail insert, as in SaveBill.
                    com.ExecuteNonQuery();
                    com.Parameters.Clear();
                    com.CommandType = CommandType.Text;
                    com.CommandText = "SELECT @@IDENTITY AS  ID";
                    int localID = int.Parse(com.ExecuteScalar().ToString());
                    #region 循环发送相关指令
                    foreach (SqlCommand c in comms)
                    {
                        // Each gp_insertSaleBackBill row gets the header id in parameter 0.
                        c.Parameters[0].Value = localID;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // Rolls back the header and any inserted rows, then returns false.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion 销售退货开单

        #region 价格跟踪
        /// <summary>
        /// 价格跟踪
        /// </summary>
        /// <param name="btypeid"></param>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        public static DataTable TrackSalePrice(String btypeid, string ptypeid)
        {
            // Calls Y_InsTrackSalePrice with @Edit "S" and a zero @SalePrice for one btype and
            // ptype pair, and returns the procedure's table unchanged, without a No column.
            DBHelper db = new DBHelper(App.GetConStr());

            SqlParameter[] parms = new SqlParameter[]{
                                       new SqlParameter ("@Edit", "S"),
                                       new SqlParameter("@Btypeid",btypeid),
                                       new SqlParameter("@Ptypeid", ptypeid),
                                       new SqlParameter("@SalePrice",SqlDbType.Money)
                                    };
            parms[3].Value = 0;
            return db.RunProceduerDt("Y_InsTrackSalePrice", parms);
        }
        #endregion

        #region 订单价格跟踪
        /// <summary>
        /// 订单价格跟踪
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        public static DataTable GetOrderPCInfo(string ptypeid)
        {
            // Lists the ReplGoodsStocks rows for one ptype, with the most recent LastModifyDate
            // first.
            StringBuilder sb = new StringBuilder();
            sb.Append(@" select ID,JobNumber,OutFactoryDate,ValidityPeriod,Price,ProviderId,");
            sb.Append(@" PtypeSource,JobCode,GermJobNumber,CheckReportNo, ");
            // isnull turns an empty subquery result into '', so bName is never NULL; if the
            // subquery matched more than one btype row, SQL Server would raise an error.
            sb.Append(@" isnull((select fullname from btype where providerid=typeid),'')bName ");
            sb.Append(@" from ReplGoodsStocks where ptypeid='" + EscapeSqlText(ptypeid) + "' ");
            sb.Append(@" order by LastModifyDate desc ");
            DBHelper helper = new DBHelper(App.GetConStr());

            DataTable dt = helper.RunSqlDt(sb.ToString());
            // No is assigned after the ORDER BY, so "1. | " marks the most recently modified row.
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }
            return dt;
        }

        #endregion 订单价格跟踪

        #region 采购合同
        /// <summary>
        /// 采购合同
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveCGHT(Bill bill, BillBody[] body)
        {

            // Follows the same flow as SaveOrder, through gp_InsertOrderIndex and
            // gp_InsertOrderBill, but with bill type 301 instead of 300.
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "gp_InsertOrderIndex";
                com.Transaction = transaction;
                string userid = App.LoginUser.TypeId;
                SqlParameter[] indexsqlpram = {
                        new SqlParameter("@BtypeId",bill.BtypeId),
                        new SqlParameter("@EtypeId",bill.EtypeId),
                        new SqlParameter("@CheckEId",userid),
                        new SqlParameter("@BillEId",userid),
                        new SqlParameter("@KtypeId",bill.KtypeId),
                        new SqlParameter("@BillDate",bill.BillDate),
                        new SqlParameter("@BillCode",bill.BillCode),
                        new SqlParameter("@BillType",SqlDbType.Decimal),
                        new SqlParameter("@TotalMoney",SqlDbType.Decimal),
                        new SqlParameter("@TotalQty",SqlDbType.Decimal),
                        new SqlParameter("@Period",SqlDbType.Decimal),
                        new SqlParameter("@Checked",SqlDbType.Bit),
                        new SqlParameter("@RedWord",SqlDbType.Bit),
                        new SqlParameter("@Explain",SqlDbType.VarChar),
                        new SqlParameter("@ReachDate",bill.BillDate),
                        new SqlParameter("@Comment",bill.Comment),
                        new SqlParameter("@Tax",SqlDbType.Decimal)
                                                                 };
                indexsqlpram[7].Value = 301;
                indexsqlpram[8].Value = bill.TotalMoney;
                indexsqlpram[9].Value = bill.TotalQty;
                indexsqlpram[10].Value = 0;
                indexsqlpram[11].Value = 0;
                indexsqlpram[12].Value = 0;
                indexsqlpram[13].Value = "";
                indexsqlpram[16].Value = -10;

                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }

                #region 子表
                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "gp_InsertOrderBill";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    #region 问题
                    SqlParameter[] comparam ={ 
                                          new SqlParameter("@BillNumberID",body[i].BillNumberID),
                                          new SqlParameter("@PtypeId",body[i].ChvPTypeID),
                                          new SqlParameter("@Qty",SqlDbType.Decimal),
                                          new SqlParameter("@Price",SqlDbType.Decimal),
                                          new SqlParameter("@Total",SqlDbType.Decimal),
                                          new SqlParameter("@Comment",""),
                                          new SqlParameter("@Unit",SqlDbType.Int),
                                          new SqlParameter("@KTypeID",bill.KtypeId),
                                          new SqlParameter("@SourceOrd",SqlDbType.Int),
                                          new SqlParameter("@Tax",SqlDbType.Decimal),
                                          new SqlParameter("@TaxPrice",SqlDbType.Decimal),
                                          new SqlParameter("@TaxTotal",SqlDbType.Decimal)
                                          };
                    // The detail values match SaveOrder's: quantity, price and total, IsUnitTow as
                    // @Unit, @SourceOrd 0, and the three tax fields from the body.
                    comparam[2].Value = body[i].Qty; ;
                    comparam[3].Value = body[i].Price;
                    comparam[4].Value = body[i].Total;
                    comparam[6].Value = body[i].IsUnitTow;
                    comparam[8].Value = 0;
                    comparam[9].Value = body[i].Tax;
                    comparam[10].Value = body[i].TaxPrice;
                    comparam[11].Value = body[i].TaxTotal;

                    #endregion

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    com.ExecuteNonQuery();
                    com.CommandType = CommandType.Text;
                    com.CommandText = "SELECT @@IDENTITY AS ID";
                    // The header identity read here becomes @BillNumberID for every detail row,
                    // replacing the body's own BillNumberID.
                    int localID = int.Parse(com.ExecuteScalar().ToString());
                    #region 循环发送相关指令
                    foreach (SqlCommand c in comms)
                    {
                        c.Parameters[0].Value = localID;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    transaction.Commit();
                    return true;

                }
                catch
                {
                    // Rolls back the header and any inserted rows, then returns false.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion 采购合同

        #region 所有仓库
        /// <summary>
        /// 所有仓库
        /// </summary>
        /// <param name="usercode"></param>
        /// <param name="fullname"></param>
        /// <param name="ktypeid"></param>
        /// <returns></returns>
        public static DataTable Gp_qrStockAll(String usercode, String fullname, String ktypeid)
        {
            // Fetches stock rows from Mb_Gp_qrStockAll for a name pattern and ktype, filters them
            // in memory by barcode, and adds a Comment column that states each quantity in two
            // units.
            string m_userid = App.LoginUser.TypeId;
            // fullname is wrapped in % wildcards before binding, and @szPeriod, @szFlag,
            // @szBtypeId and @szPtypeSource are empty strings.
            SqlParameter[] parameters ={ 
                                        new SqlParameter("@fullname", "%" + fullname + "%"),
                                        new SqlParameter("@szKtypeId",ktypeid),
                                        new SqlParameter("@szPeriod",""),//空值
                                        new SqlParameter("@szFlag",""),
                                        new SqlParameter("@userid",m_userid),
                                        new SqlParameter("@szBtypeId",""),//商品id为空
                                        new SqlParameter("@szPtypeSource","")//供应链需要
                                      };

            DBHelper helper = new DBHelper(App.GetConStr());

            DataTable dt = helper.RunProceduerDt("Mb_Gp_qrStockAll", parameters);
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }

            // The barcode filter only takes effect when ToTable runs at the end, so No and Comment
            // below are computed for every row and No keeps the unfiltered positions. The usercode
            // argument is matched against the barcode column.
            dt.DefaultView.RowFilter = "  barcode like '%" + usercode + "%'";

            // Comment is added after the filter was set; ToTable still copies it because the view
            // exposes the table's current columns.
            dt.Columns.Add(new DataColumn("Comment"));
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // qty is split by unitrate1 into result, the decimal quotient, and result1, the
                // remainder; for example, qty 25 and unitrate1 10 give 2.5 and 5. A unitrate1 of 0
                // throws DivideByZeroException, and a value that does not parse as a decimal
                // throws FormatException.
                decimal result = decimal.Parse(dt.Rows[j]["qty"].ToString()) / decimal.Parse(dt.Rows[j]["unitrate1"].ToString());
                decimal result1 = decimal.Parse(dt.Rows[j]["qty"].ToString()) % decimal.Parse(dt.Rows[j]["unitrate1"].ToString());
                string unit2 = "";
                // Each part is written only when Common.HasValue accepts its unit name. result is
                // paired with unit2 through NumberUtils.toCutZero, and result1 with unit1 through
                // NumberUtils.toRoundTrz with argument 2.
                if (Common.HasValue(dt.Rows[j]["unit2"].ToString()))
                {
                    unit2 = NumberUtils.toCutZero(result.ToString()) + dt.Rows[j]["unit2"].ToString();
                }
                string unit1 = "";
                if (Common.HasValue(dt.Rows[j]["unit1"].ToString()))
                {
                    unit1 = NumberUtils.toRoundTrz(result1.ToString(), 2) + dt.Rows[j]["unit1"].ToString();
                }
                // Comment is the unit2 text followed directly by the unit1 text with no separator,
                // and it is empty when both parts were skipped.
                dt.Rows[j]["Comment"] = unit2 + unit1;

            }
            // Returns a filtered copy; dt keeps all of its rows.
            return dt.DefaultView.ToTable();
        }
        #endregion 所有仓库

        #region 保存货位盘点
        /// <summary>
        /// 保存货位盘点
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SaveCheckedGCount(Bill bill, BillBody[] body)
        {
            // Saves a location stocktake in three stages on one transaction:
            // zwj_InsertUpdateCheckLocationM writes the header and returns @CheckID,
            // zwj_InsertCheckLocationDTemp stores each body row, and a final
            // zwj_InsertCheckLocationD call runs once for the whole check. The logged-in user
            // fills both @BillE and @AuditingE.
            String m_userid = App.LoginUser.TypeId;
            string ktypeid = bill.KtypeId;
            string conStr = App.GetConStr();

            using (SqlConnection con = new SqlConnection(conStr))
            {
                if (con.State == ConnectionState.Closed) con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                SqlCommand com = con.CreateCommand();
                com.Transaction = transaction;
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "zwj_InsertUpdateCheckLocationM";
                // @CheckID and @Return are InputOutput and start at 0; only @CheckID is read back.
                // @InputDate is DateTime.Now as a culture-formatted string, and @LocationID is
                // bill.DtypeId. CteateBillCode(402) runs while this array is built, on its own
                // connection and outside this transaction.
                SqlParameter[] indexsqlpram = new SqlParameter[]{
                          new SqlParameter ("@CheckID", SqlDbType.Int, 4, ParameterDirection.InputOutput,true,4,0,"",DataRowVersion.Default,0),
                                          new SqlParameter("@InputDate",DateTime.Now.ToString()),//放CheckStockStatM
                                          new SqlParameter("@CheckCode",CteateBillCode(402)),//放CheckStockStatM
                                          new SqlParameter("@KTypeID",ktypeid),//放CheckStockStatM
                                          new SqlParameter("@LocationID",bill.DtypeId),
                                          new SqlParameter("@CheckE",bill.CheckE),//放CheckStockStatM
                                          new SqlParameter("@BillE",m_userid),//放CheckStockStatM
                                          new SqlParameter("@Comment",bill.Comment),//放CheckStockStatM
                                          new SqlParameter("@Return",SqlDbType.TinyInt,4, ParameterDirection.InputOutput,true,4,0,"",DataRowVersion.Default,0),

                     new SqlParameter("@AuditingE",m_userid )//放CheckStockStatM
                     };
                foreach (SqlParameter parm in indexsqlpram)
                {
                    com.Parameters.Add(parm);
                }



                #region 子表

                SqlCommand[] comms = new SqlCommand[body.Length];
                for (int i = 0; i < body.Length; i++)
                {
                    comms[i] = con.CreateCommand();
                    comms[i].CommandText = "zwj_InsertCheckLocationDTemp";
                    comms[i].CommandType = CommandType.StoredProcedure;

                    comms[i].Transaction = transaction;
                    // Uses the same layout as the detail rows in SaveCheckedCount minus @TinyFlag,
                    // so every index from @StopUse onward is one lower than there.
                    SqlParameter[] comparam ={
                                           new SqlParameter("@CheckId",SqlDbType.BigInt),
                                           new SqlParameter("@PTypeID",body[i].ChvPTypeID),
                                           new SqlParameter("@JobNumber",body[i].JobNumber),
                                           new SqlParameter("@OutFactoryDate",body[i].OutFactoryDate),
                                           new SqlParameter("@ValidityPeriod",body[i].ValidityPeriod),
                                           new SqlParameter("@Checkqty",SqlDbType.Decimal),
                                           new SqlParameter("@Ord",SqlDbType.Int),
                                           new SqlParameter("@Unit",body[i].Unit),
                                           new SqlParameter("@Rate",SqlDbType.SmallInt),
                                           new SqlParameter("@StopUse",SqlDbType.Int),//停用盘点处理
                                           new SqlParameter("@JobCode",SqlDbType.VarChar),
                                           new SqlParameter("@CostPrice",SqlDbType.Decimal),
                                           new SqlParameter("@RetailPrice",SqlDbType.Decimal),
                                           new SqlParameter("@GermJobNumber",SqlDbType.VarChar),
                                           new SqlParameter("@CheckReportNo",SqlDbType.VarChar) 
                     };
                    // Index map: 5 @Checkqty from Qty, 6 @Ord 1, 8 @Rate 1, 9 @StopUse 0, 10
                    // @JobCode, 11 @CostPrice from Price, 12 @RetailPrice 0, 13–14 the two report
                    // fields.
                    comparam[5].Value = body[i].Qty; ;
                    comparam[6].Value = 1;
                    comparam[8].Value = 1;
                    comparam[9].Value = 0;
                    comparam[10].Value = "";
                    comparam[11].Value = body[i].Price;
                    comparam[12].Value = 0;
                    comparam[13].Value = "";
                    comparam[14].Value = "";

                    foreach (SqlParameter parm in comparam)
                    {
                        comms[i].Parameters.Add(parm);
                    }
                }
                #endregion

                try
                {
                    // The header must run first, since the output @CheckID it fills is needed by
                    // both later stages.
                    com.ExecuteNonQuery();
                    // The output id is kept as a string, passed to each BigInt detail parameter
                    // and parsed with int.Parse for the final call, so both uses rely on it being
                    // a whole number within Int32 range.
                    string checkId = indexsqlpram[0].Value.ToString();
                    #region 循环发送相关指令

                    foreach (SqlCommand c in comms)
                    {
                        // Every temp detail row gets the same check id.
                        c.Parameters[0].Value = checkId;
                        c.ExecuteNonQuery();
                    }
                    #endregion

                    // The header command is reused for the final step, so its CommandType is still
                    // StoredProcedure, and its parameters are replaced with just @CheckID and
                    // @Row. It runs only after every temp row has been inserted in the same
                    // transaction.
                    com.CommandText = "zwj_InsertCheckLocationD";
                    com.Parameters.Clear();
                    com.Parameters.Add("@CheckID", SqlDbType.Int);
                    com.Parameters[0].Value = int.Parse(checkId);
                    com.Parameters.Add("@Row", SqlDbType.Int);
                    com.Parameters[1].Value = 1;
                    com.ExecuteNonQuery();

                    // Commit follows the final call; a failure at any of the three stages rolls
                    // back the header, the temp rows and the final step together.
                    transaction.Commit();
                    return true;
                }
                catch
                {
                    // Any exception ends in rollback and false, and the cause is not passed on.
                    transaction.Rollback();
                    return false;
                }
            }
        }
        #endregion 保存货位盘点
    }
