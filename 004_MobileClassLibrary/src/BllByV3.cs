/*
 * Provides static data access for mobile sales, purchasing and stock screens over the product SQL
 * Server database. Read methods run a stored procedure or a parameterized query through
 * DbHelperSQL.ProductDbHelper() or MobileClassLibrary.DBHelper. They then reshape the DataTable,
 * for example by adding a "No" label column, flipping signs, filtering, or adding running-balance
 * columns. SaveBill, SaveOrder, BuyOrder and StockCheckSave each open one connection and one
 * transaction. Each inserts a header that yields an ID, writes that ID into every prepared body
 * command, and then either commits or rolls back and reports -1 or false. Several methods read
 * shared App state: the connection string, the logged-in user and the software version.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using DBUtility;
using MobileClassLibrary;
using Model;

/// <summary>
///BaseInfo 的摘要说明
/// </summary>
public class BllByV3
{
    /// <summary>
    /// GetDiscount is the only instance member, so an instance is needed just to call it.
    /// </summary>
    public BllByV3()
    {
    }
    /// <summary>
    /// V3.0根据业务员与商品得到该业务员上次出售的价格
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetPriceTrackBySale(string BtypeID, string PtypeID)
    {
        SqlParameter[] parameters = new SqlParameter[] 
        {
         new SqlParameter ("@BtypeID",BtypeID),
         new SqlParameter("@PtypeID",PtypeID)
        };
        // "top 1" has no ORDER BY, so when several PriceTrack rows match the pair, the server
        // decides which row's price comes back.
        string sql = "select top 1 SalePrice from PriceTrack where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object objDisCount = DbHelperSQL.ProductDbHelper().GetSingle(sql, parameters);
        // GetSingle returns null when no row matches, and the method then answers 1 instead of a
        // price.
        if (objDisCount != null)
        {
            return decimal.Parse(objDisCount.ToString());
        }
        else
        {
            // The fallback here is 1, while GetCostPrice falls back to 0, so callers cannot tell a
            // tracked price of 1 from a missing track.
            return decimal.Parse("1");
        }
    }

    /// <summary>
    /// V3.0根据业务员与商品得到该业务员上次出售的价格
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetPriceTrackBySaleOrder(string BtypeID, string PtypeID)
    {
        // MobileClassLibrary.DBHelper keeps its connection string in a static field, so it is set
        // before every query; GetSingle below depends on this assignment coming first.
        MobileClassLibrary.DBHelper.connectionString = App.GetConStr();
        SqlParameter[] parameters = new SqlParameter[] 
        {
         new SqlParameter ("@BtypeID",BtypeID),
         new SqlParameter("@PtypeID",PtypeID)
        };

        // Same lookup as GetPriceTrackBySale but reads the SaleOrderPrice column and goes through
        // MobileClassLibrary.DBHelper instead of the product helper.
        string sql = "select top 1 SaleOrderPrice from PriceTrack where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object objDisCount = MobileClassLibrary.DBHelper.GetSingle(sql, parameters);
        if (objDisCount != null)
        {
            return decimal.Parse(objDisCount.ToString());
        }
        else
        {
            return decimal.Parse("1");
        }
    }


    /// <summary>
    /// V3.0根据业务员与商品得到该业务员的商品成本价
    /// </summary>
    /// <param name="BtypeID"></param>
    /// <param name="PtypeID"></param>
    /// <returns></returns>
    public static decimal GetCostPrice(string BtypeID, string PtypeID)
    {
        // Resets the shared static connection string before querying, as GetPriceTrackBySaleOrder
        // does.
        MobileClassLibrary.DBHelper.connectionString = App.GetConStr();

        SqlParameter[] parameters = new SqlParameter[] 
        {
         new SqlParameter ("@BtypeID",BtypeID),
         new SqlParameter("@PtypeID",PtypeID)
        };
        string sql = "select top 1 CostPrice from PriceTrack where BtypeID = @BtypeID and PtypeID=@PtypeID";
        object objDisCount = MobileClassLibrary.DBHelper.GetSingle(sql, parameters);
        if (objDisCount != null)
        {
            return decimal.Parse(objDisCount.ToString());
        }
        else
        {
            // A missing PriceTrack row yields a cost of 0.
            return decimal.Parse("0");
        }
    }



    public static DataTable GetLegalStock(string etypeid, string fullname)
    {
        SqlParameter[] paras = new SqlParameter[]{
         new SqlParameter("@etypeid", SqlDbType.VarChar),
         new SqlParameter("@fullname",SqlDbType.VarChar)};
        paras[0].Value = etypeid;
        // The name is wrapped in percent signs before it is sent, so "abc" is sent as "%abc%" and
        // an empty name as "%%".
        paras[1].Value = "%" + fullname + "%";
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_GetLegalStock", paras);

        // A DataColumn created without a type holds strings, so "No" carries display labels rather
        // than numbers.
        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // Rows are labelled from 1 in the order the procedure returned them: row 0 gets "1. |
            // ", row 1 gets "2. | ".
            dt.Rows[i]["No"] = (i + 1) + ". | ";
        }
        return dt;
    }


    public static DataTable GetLegelSupplier(string etypeid, string fullname)
    {
        SqlParameter[] paras = new SqlParameter[]{
         new SqlParameter("@etypeid", SqlDbType.VarChar),
         new SqlParameter("@fullname",SqlDbType.VarChar)};
        paras[0].Value = etypeid;
        // Same shape as GetLegalStock, but it calls MB_GetLegalSupplier.
        paras[1].Value = "%" + fullname + "%";
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_GetLegalSupplier", paras);

        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1) + ". | ";
        }
        return dt;
    }

    public static DataTable GetFArapCx(string parId, int ntype)
    {
        // The operator ID is fixed here, unlike GetFArapCxDetail, which takes it from the
        // logged-in user.
        string operatorId = "00001";
        SqlParameter[] parameters = new SqlParameter[]
        {
         new SqlParameter ("@OperatorID",operatorId),
         new SqlParameter("@ParId",parId),
         new SqlParameter("@szEndDatePoint",""),
         new SqlParameter("@szEtypeIDS",""),
          new SqlParameter("@nType",ntype)
        };
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrWl30625", parameters);

        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1) + ". | ";
        }

        // With ntype 2 every araptotal is negated, so 150.00 becomes -150.00. A value TryParse
        // cannot read leaves arap at 0, and the cell is written as 0.
        if (ntype == 2)
        {
            foreach (DataRow dr in dt.Rows)
            {
                decimal arap = 0;
                decimal.TryParse(dr["araptotal"].ToString(), out arap);
                dr["araptotal"] = arap * -1;
            }
        }
        return dt;

    }
    /// <summary>
    /// 往来对账明细
    /// </summary>
    /// <param name="btypeid">客户的Typeid</param>
    /// <param name="ntype">操作类型（客户是1,供应商是是2）</param>
    /// <returns></returns>
    public static DataTable GetFArapCxDetail(string btypeid, int ntype, string StartDate, string EndDate)
    {
        // The parameters are declared by type and filled by index below, so index order must stay
        // in step with the assignments that follow.
        SqlParameter[] parameters = new SqlParameter[]
        {
         new SqlParameter ("@OperatorID",SqlDbType.VarChar),
         new SqlParameter("@BtypeID",SqlDbType.VarChar),
         new SqlParameter("@szEtypeIDS",SqlDbType.VarChar),
          new SqlParameter("@nType",SqlDbType.Int),
          new SqlParameter("@Orderby",SqlDbType.VarChar),
          new SqlParameter("@showRedWord",SqlDbType.Int),
          new SqlParameter("@StartDate",SqlDbType.VarChar),
          new SqlParameter("@EndDate",SqlDbType.VarChar),
        };
        // The logged-in user's TypeId is used both as the procedure's operator and as the Operator
        // of the opening-balance query further down.
        string Etypeid = App.LoginUser.TypeId;
        parameters[0].Value = Etypeid;
        parameters[1].Value = btypeid;
        parameters[2].Value = "";
        parameters[3].Value = ntype;
        // This sort string is passed to GP_WLDZ323 as-is.
        parameters[4].Value = "BillDate,billtype,billcode";
        parameters[5].Value = 0;
        parameters[6].Value = StartDate;
        parameters[7].Value = EndDate;

        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("GP_WLDZ323", parameters);

        dt.Columns.Add(new DataColumn("No"));

        // "djxx" receives the bill-type name looked up from the BillName table.
        dt.Columns.Add(new DataColumn("djxx"));

        // The whole BillName table is loaded once, before the loop, so each row's lookup is an
        // in-memory Select rather than a database call.
        DataTable dtBillName = DbHelperSQL.ProductDbHelper().QueryTable("select * from BillName");

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1) + ". | ";

            // The date is reparsed and rewritten with the current culture's short date format; a
            // value DateTime.Parse cannot read throws.
            dt.Rows[i]["BillDate"] = DateTime.Parse(dt.Rows[i]["BillDate"].ToString()).ToShortDateString();

            string _djlx = dt.Rows[i]["djlx"].ToString().Trim();

            // The bill type is placed in the filter unquoted as a numeric comparison; djlx "11"
            // gives the expression "Billtype = 11".
            DataRow[] drBillName = dtBillName.Select("Billtype = " + _djlx);
            // When no BillName row matches, djxx stays empty for that row.
            if (drBillName.Length > 0)
            {
                dt.Rows[i]["djxx"] = drBillName[0]["BillName"].ToString();
            }

        }
        // The opening balance before StartDate is fetched separately, so the running balance in
        // GetResultTable starts from it rather than from zero.
        GP_GetBeforeDateAROrAPBalance23 BLL = new GP_GetBeforeDateAROrAPBalance23();
        GP_GetBeforeDateAROrAPBalance23.ProParameter pa = new GP_GetBeforeDateAROrAPBalance23.ProParameter();

        pa.Btypeid = btypeid;
        pa.Operator = Etypeid;
        pa.CustomOrSupplier = ntype;
        pa.ShowZero = 0;
        pa.Startdate = StartDate;//账期开开始时间
        pa.Etypeid = "";

        BLL.PParams = pa;

        Hashtable h = BLL.Exec();

        // If "PreTotal" is absent, the Hashtable returns null and Convert.ToDecimal turns it into
        // 0.
        decimal pretotal = Convert.ToDecimal(h["PreTotal"]);
        dt = GetResultTable(dt, pretotal);

        return dt;
    }

    /// <summary>
    /// Adds ystotal, add and reduce. These columns are added unconditionally, so a table that
    /// already has them makes Add throw. Whether the receivable (aradd/arreduce) or payable
    /// (apadd/apreduce) columns are used depends on whether the table contains "aradd". The direct
    /// casts require those cells to hold decimals; a DBNull cell throws.
    /// </summary>
    public static DataTable GetResultTable(DataTable dt, decimal pretotal)
    {
        decimal Totala = 0;
        dt.Columns.Add("ystotal", typeof(decimal));//应收款项总额
        dt.Columns.Add("add", typeof(decimal));//增加额
        dt.Columns.Add("reduce", typeof(decimal));//减少额

        foreach (DataRow dr in dt.Rows)
        {
            if (dt.Columns.Contains("aradd"))
            {
                Totala += (decimal)(dr["aradd"]) - (decimal)(dr["arreduce"]);
                dr["add"] = dr["aradd"];
                dr["reduce"] = dr["arreduce"];
            }
            else
            {
                Totala += (decimal)(dr["apadd"]) - (decimal)(dr["apreduce"]);
                dr["add"] = dr["apadd"];
                dr["reduce"] = dr["apreduce"];
            }

            // ystotal is the opening total plus the cumulative net of all rows so far. With
            // pretotal 100 and rows (add 50, reduce 20) then (0, 30), the balances are 130 and
            // 100.
            dr["ystotal"] = pretotal + Totala;
        }
        return dt;
    }

    /// <summary>
    /// Saves a sale bill. One transaction covers the header procedure MB_InsertBillIndex and one
    /// MB_InsertSaleBill call per body line. It returns the new bill number ID, or -1 after any
    /// failure, and in that case none of the rows are kept.
    /// </summary>
    public static int SaveBill(Bill bill, BillBody[] body)
    {
        AccountTtype accounttype = AccountTtype.V3;
        string connectionString = DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
        int result = -1;
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            // Every command built below is attached to this transaction, so the header and body
            // inserts commit or roll back together.
            SqlTransaction tran = conn.BeginTransaction();
            //获取单据号 
            SqlCommand comm = conn.CreateCommand();
            comm.CommandType = System.Data.CommandType.StoredProcedure;
            comm.CommandText = "MB_InsertBillIndex";
            // The last parameter, index 13, is the output @MBillNumberID that the header procedure
            // fills. The body commands are given its value after the header runs.
            SqlParameter[] parameters = new SqlParameter[]{
                  new SqlParameter("@Type",SqlDbType.Int),
                  new SqlParameter("@MBillDate",SqlDbType.VarChar,10),
                  new SqlParameter("@MBillCode",SqlDbType.VarChar,200),
                  new SqlParameter("@MBillName",SqlDbType.VarChar,50),
                  new SqlParameter("@MExplain",SqlDbType.VarChar,50),
                  new SqlParameter("@MBtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MEtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MKtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MCheckE",SqlDbType.VarChar,50),
                  new SqlParameter("@MTotalMoney",SqlDbType.Decimal),
                  new SqlParameter("@MTotalQty",SqlDbType.Decimal),
                  new SqlParameter("@MVipCode",SqlDbType.VarChar,50),
                  new SqlParameter("@MVIPDisCount",SqlDbType.Decimal),
                  new SqlParameter("@MBillNumberID",SqlDbType.Int,4,ParameterDirection.Output,true,10,0,"",DataRowVersion.Default,null),
                 };
            parameters[0].Value = (int)accounttype;
            parameters[1].Value = bill.BillDate;
            parameters[2].Value = bill.BillCode;
            parameters[3].Value = bill.BillName;
            parameters[4].Value = bill.Explain;
            parameters[5].Value = bill.BtypeId;
            parameters[6].Value = bill.EtypeId;
            parameters[7].Value = bill.KtypeId;
            parameters[8].Value = bill.CheckE;
            parameters[9].Value = DataFormat.V3Total(bill.TotalMoney);
            parameters[10].Value = DataFormat.V3Total(bill.TotalQty);
            parameters[11].Value = bill.VipCode;
            parameters[12].Value = bill.VipDisCount;
            bill.BillNumberId = NumberUtils.toIntEZero(parameters[13].Value);
            comm.Transaction = tran;
            foreach (SqlParameter para in parameters)
            {
                comm.Parameters.Add(para);
            }

            //单据体
            SqlCommand[] comms = new SqlCommand[body.Length];
            // All body commands are built before anything runs, so nothing reaches the database
            // until the try block.
            for (int i = 0; i < body.Length; i++)
            {
                comms[i] = conn.CreateCommand();
                comms[i].CommandType = System.Data.CommandType.StoredProcedure;
                comms[i].CommandText = "MB_InsertSaleBill";
                SqlParameter[] parametersBody = new SqlParameter[]
                {  
                  new SqlParameter("@Type",SqlDbType.Int),
                  new SqlParameter("@MBillNumberId",SqlDbType.Decimal),
                  new SqlParameter("@MPtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MQty",SqlDbType.Decimal),
                  new SqlParameter("@MSalePrice",SqlDbType.Decimal),
                  new SqlParameter("@MDiscount",SqlDbType.Decimal),
                  new SqlParameter("@MDiscountPrice",SqlDbType.Decimal),
                  new SqlParameter("@MTotal",SqlDbType.Decimal),
                  new SqlParameter("@MSaleTotal",SqlDbType.Decimal),
                  new SqlParameter("@Mdiscounttotal",SqlDbType.Decimal),
                  new SqlParameter("@MisUnitTow",body[i].IsUnitTow),
                  new SqlParameter("@MDate",DateTime.Now.ToString("yyyy-MM-dd"))
                 };
                parametersBody[0].Value = accounttype;
                // This is only a placeholder; it is overwritten with the header's output ID before
                // each body command runs.
                parametersBody[1].Value = bill.BillNumberId;//冗余
                parametersBody[2].Value = body[i].ChvPTypeID;
                //第二单位计算
                if (body[i].IsUnitTow == 1) {
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }
                parametersBody[3].Value = DataFormat.V3Qty(body[i].Qty);
                parametersBody[4].Value =DataFormat.V3Price(body[i].Price);
                parametersBody[5].Value =DataFormat.V3Discount( body[i].Discount);
                // Discounted price = Discount × Price; with price 5 and discount 0.9 this gives
                // 4.5.
                parametersBody[6].Value =DataFormat.V3Price( body[i].Discount * body[i].Price);
                // MTotal and Mdiscounttotal both get Qty × Discount × Price, while MSaleTotal gets
                // the undiscounted Qty × Price. For 24 × 5 at 0.9, these are 108 and 120.
                parametersBody[7].Value = DataFormat.V3Total(body[i].Qty * body[i].Discount * body[i].Price);
                parametersBody[8].Value = DataFormat.V3Total(body[i].Qty * body[i].Price);
                parametersBody[9].Value = DataFormat.V3Total(body[i].Qty * body[i].Discount * body[i].Price);
               

                foreach (SqlParameter para in parametersBody)
                {
                    comms[i].Parameters.Add(para);
                }
                comms[i].Transaction = tran;
            }

            try
            {
                //sql执行
                comm.ExecuteNonQuery();
                //从新设置
                comm.CommandType = System.Data.CommandType.Text;
                // The header's output ID is read after it executes. If the procedure leaves it
                // empty, parsing throws and the catch rolls back the whole bill.
                result = int.Parse(comm.Parameters[13].Value.ToString());

                foreach (SqlCommand com in comms)
                {
                    // Parameters[1] is @MBillNumberId, so each body row is linked to the header
                    // just inserted.
                    com.Parameters[1].Value = result;
                    com.ExecuteNonQuery();
                }
                // Commit happens only after every body line has succeeded.
                tran.Commit();
                return result;
            }
            catch
            {
                // Any exception from the header or a body line is swallowed, the transaction is
                // undone, and -1 is returned.
                tran.Rollback();
                return -1;
            }
        }
    }

    /// <summary>
    /// 判断单据编号是否存在
    /// </summary>
    /// <param name="tableName">表名称</param>
    /// <param name="billCode">单据编号</param>
    /// <returns></returns>
    public static bool TBCodeAlreadyExist(string tableName, string billCode)
    {
        string connectionString = DbHelperSQL.ProductDbHelper().GetConnStr();
        // The table name is placed into the SQL text as given, so it must name a table with a
        // BillCode column. The code itself is bound as @BillCode, with null sent as an empty
        // string.
        string sql = string.Format(@"select count(*) from {0} where BillCode=@BillCode",tableName);
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            DataTable dt = new DataTable();
            SqlDataAdapter fdap = new SqlDataAdapter(sql, conn);
            fdap.SelectCommand.Parameters.Add(new SqlParameter("@BillCode", billCode ?? string.Empty));
            fdap.Fill(dt);
            // count(*) always returns exactly one row, so Rows[0] exists; any count above 0 means
            // the code is taken.
            if (Convert.ToInt16(dt.Rows[0][0]) > 0)
            {
                return true;
            }
            return false;
        }
    }

    public static bool SaveOrder(Bill bill, BillBody[] body)
    {
        AccountTtype accounttype = AccountTtype.V3;
        // Under V3_60 the save is delegated entirely to InsertSaleBill, and none of the
        // transaction logic below runs.
        if (App.softVertion == SoftVersion.V3_60)
        {
            return InsertSaleBill(bill, body);
        }
        string connectionString = DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SqlTransaction tran = conn.BeginTransaction();
            //获取单据号 
            SqlCommand comm = conn.CreateCommand();
            comm.CommandType = System.Data.CommandType.StoredProcedure;
            comm.CommandText = "MB_InsertOrderIndex";
            // Here the output @MBillNumberID is index 12, not 13 as in SaveBill, and the try block
            // reads it by that index.
            SqlParameter[] parameters = new SqlParameter[]{
                  new SqlParameter("@Type",SqlDbType.Int),
                  new SqlParameter("@MBtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MEtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MKtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MBillDate",SqlDbType.VarChar,50),
                  new SqlParameter("@MBillCode",SqlDbType.VarChar,50),
                  new SqlParameter("@MBillName",SqlDbType.VarChar,50),
                  new SqlParameter("@MTotalMoney",SqlDbType.Decimal),
                  new SqlParameter("@MTotalQty",SqlDbType.Decimal),
                  new SqlParameter("@MComment",SqlDbType.VarChar,200),
                  new SqlParameter("MChecke",SqlDbType.VarChar,200),
                  new SqlParameter("@MReachDate",SqlDbType.VarChar,200),
                  new SqlParameter("@MBillNumberID",SqlDbType.Int,4,ParameterDirection.Output,true,10,0,"",DataRowVersion.Default,null),
                 };
            parameters[0].Value = (int)accounttype;
            parameters[1].Value = bill.BtypeId;
            parameters[2].Value = bill.EtypeId;
            parameters[3].Value = bill.KtypeId;
            parameters[4].Value = bill.BillDate;
            parameters[5].Value = bill.BillCode;
            parameters[6].Value = bill.BillName;
            parameters[7].Value = DataFormat.V3Total(bill.TotalMoney);
            parameters[8].Value = DataFormat.V3Qty( bill.TotalQty);
           
            parameters[9].Value = bill.Explain;
            parameters[10].Value = bill.CheckE;
            parameters[11].Value = bill.ReachDate;

            comm.Transaction = tran;
            foreach (SqlParameter para in parameters)
            {
                comm.Parameters.Add(para);
            }

            //单据体
            SqlCommand[] comms = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                comms[i] = conn.CreateCommand();
                comms[i].CommandText = "MB_UpdateOrderBill";
                comms[i].CommandType = System.Data.CommandType.StoredProcedure;
                comms[i].Transaction = tran;

                // Ten slots are filled by index. For a stored procedure, parameters are matched by
                // name, so array position matters only for Parameters[1], which is overwritten
                // with the header ID before each call.
                SqlParameter[] parametersBody = new SqlParameter[10];
                parametersBody[0] = new SqlParameter("@Type", SqlDbType.Int);
                parametersBody[1] = new SqlParameter("@intBillNumberID", SqlDbType.Decimal);
                parametersBody[2] = new SqlParameter("@chvPTypeID", SqlDbType.VarChar, 50);
                parametersBody[3] = new SqlParameter("@numQty", SqlDbType.Decimal);
                parametersBody[4] = new SqlParameter("@numPrice", SqlDbType.Decimal);
                parametersBody[0].Value = (int)accounttype;
                // This is a placeholder taken from the body line; it is replaced with the new
                // order's ID before execution.
                parametersBody[1].Value = body[i].BillNumberID; //单据词号,冗余
                parametersBody[2].Value = body[i].ChvPTypeID;
                //第二单位计算
                if (body[i].IsUnitTow == 1)
                {
                    // Second-unit quantities are converted to base units in the caller's array, as
                    // in SaveBill.
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }
                parametersBody[3].Value =DataFormat.V3Qty( body[i].Qty);
                parametersBody[4].Value = DataFormat.V3Price( body[i].Price);
                if (App.softVertion == SoftVersion.V3_60)
                {
                    parametersBody[5] = new SqlParameter("@numSaleTotal", SqlDbType.Decimal);//单据体销售金额合计
                }
                else
                {
                    parametersBody[5] = new SqlParameter("@numTotal", SqlDbType.Decimal);//单据体销售金额合计
                }
                // The discounted unit price is formatted first and then multiplied by quantity.
                // The @discounttotal value below multiplies the unformatted factors, so the two
                // totals can differ by formatting of the unit price.
                decimal Xs =DataFormat.V3Price(body[i].Discount * body[i].Price);
                parametersBody[5].Value = DataFormat.V3Total(body[i].Qty *Xs);

                parametersBody[7] = new SqlParameter("@numDiscount", SqlDbType.Decimal);

                parametersBody[7].Value = DataFormat.V3Discount(body[i].Discount);
                parametersBody[6] = new SqlParameter("@numDiscountPrice", SqlDbType.Decimal);
                parametersBody[6].Value = DataFormat.V3Price(body[i].Discount * body[i].Price);

                parametersBody[8] = new SqlParameter("@discounttotal", SqlDbType.Decimal);//单据体销售金额合计
                parametersBody[8].Value = DataFormat.V3Total(body[i].Discount * body[i].Price * body[i].Qty);
                
                // The flag is passed through so the procedure knows the quantity was converted
                // from the second unit.
                parametersBody[9] = new SqlParameter("@intIsUnitTow",body[i].IsUnitTow);//是否反算单位
               
                foreach (SqlParameter para in parametersBody)
                {
                    comms[i].Parameters.Add(para);
                }

            }

            try
            {
                //sql执行
                comm.ExecuteNonQuery();
                // The order ID comes from output index 12; a missing value throws and leads to
                // rollback.
                int oid = int.Parse(comm.Parameters[12].Value.ToString());
                foreach (SqlCommand com in comms)
                {
                    com.Parameters[1].Value = oid;
                    com.ExecuteNonQuery();
                }
                tran.Commit();
                return true;
            }
            catch
            {
                // Any failure in the header or a body update undoes the whole order and returns
                // false.
                tran.Rollback();
                return false;
            }
        }
    }

    /// <summary>
    /// V3_60 path: inserts the order header through Gp_InsertOrderIndex and then the body lines
    /// through Gp_UpdateOrderBill, using the ID returned by the header. This method opens no
    /// transaction of its own. Any exception from either step is caught and reported as false.
    /// </summary>
    private static bool InsertSaleBill(Bill bill, BillBody[] body)
    {
        Gp_InsertOrderIndex orderIndex = new Gp_InsertOrderIndex();
        Gp_UpdateOrderBill orderBill = new Gp_UpdateOrderBill();
        bool IsSuccess = false;
        int intBillNumberID = 0;
        try
        {
            intBillNumberID = orderIndex.InsertSallBill(bill);//销售单
            orderBill.UpdateOrderBill(body,intBillNumberID);//销售单体
            IsSuccess= true;
        }
        catch 
        {
            IsSuccess = false;
            return IsSuccess;
        }
        return IsSuccess;
    }

    /// <summary>
    /// Saves a purchase bill the same way SaveBill saves a sale. It uses the header procedure
    /// MB_InsertBillIndex, one MB_InsertBuyBill per line, and one transaction. It returns the new
    /// ID or -1.
    /// </summary>
    public static int BuyOrder(Bill bill, BillBody[] body)
    {
        AccountTtype accounttype = AccountTtype.V3;
        string connectionString = DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
        int result = -1;
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SqlTransaction tran = conn.BeginTransaction();
            //获取单据号 
            SqlCommand comm = conn.CreateCommand();
            comm.CommandType = System.Data.CommandType.StoredProcedure;
            comm.CommandText = "MB_InsertBillIndex";
            SqlParameter[] parameters = new SqlParameter[]{
                  new SqlParameter("@Type",SqlDbType.Int),
                  new SqlParameter("@MBillDate",SqlDbType.VarChar,10),
                  new SqlParameter("@MBillCode",SqlDbType.VarChar,200),
                  new SqlParameter("@MBillName",SqlDbType.VarChar,50),
                  new SqlParameter("@MExplain",SqlDbType.VarChar,50),
                  new SqlParameter("@MBtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MEtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MKtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MCheckE",SqlDbType.VarChar,50),
                  new SqlParameter("@MTotalMoney",SqlDbType.Decimal),
                  new SqlParameter("@MTotalQty",SqlDbType.Decimal),
                  new SqlParameter("@MVipCode",SqlDbType.VarChar,50),
                  new SqlParameter("@MVIPDisCount",SqlDbType.Decimal),
                  new SqlParameter("@MBillNumberID",SqlDbType.Int,4,ParameterDirection.Output,true,10,0,"",DataRowVersion.Default,null),
                 };
            parameters[0].Value = (int)accounttype;
            parameters[1].Value = bill.BillDate;
            parameters[2].Value =bill.BillCode;
            parameters[3].Value = bill.BillName;
            parameters[4].Value = bill.Explain;
            parameters[5].Value = bill.BtypeId;
            parameters[6].Value = bill.EtypeId;
            parameters[7].Value = bill.KtypeId;
            parameters[8].Value = bill.CheckE;
            // Unlike SaveBill, the total quantity goes through V3Qty and the VIP discount through
            // V3Discount.
            parameters[9].Value =DataFormat.V3Total( bill.TotalMoney);
            parameters[10].Value =DataFormat.V3Qty( bill.TotalQty);
            parameters[11].Value = bill.VipCode;
            parameters[12].Value = DataFormat.V3Discount(bill.VipDisCount);
            bill.BillNumberId = NumberUtils.toIntEZero(parameters[13].Value);
            comm.Transaction = tran;
            foreach (SqlParameter para in parameters)
            {
                comm.Parameters.Add(para);
            }

            //单据体
            SqlCommand[] comms = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                comms[i] = conn.CreateCommand();
                comms[i].CommandText = "MB_InsertBuyBill";
                comms[i].CommandType= System.Data.CommandType.StoredProcedure;
                comms[i].Transaction = tran;

                SqlParameter[] parametersBody = new SqlParameter[]
                {  
                  new SqlParameter("@Type",SqlDbType.Int),
                  new SqlParameter("@MBillNumberId",SqlDbType.Decimal),
                  new SqlParameter("@MPtypeId",SqlDbType.VarChar,50),
                  new SqlParameter("@MQty",SqlDbType.Decimal),
                  new SqlParameter("@MSalePrice",SqlDbType.Decimal),
                  new SqlParameter("@MDiscount",SqlDbType.Decimal),
                  new SqlParameter("@MDiscountPrice",SqlDbType.Decimal),
                  new SqlParameter("@MTotal",SqlDbType.Decimal),
                  new SqlParameter("@MSaleTotal",SqlDbType.Decimal),
                  new SqlParameter("@Mdiscounttotal",SqlDbType.Decimal),
                  new SqlParameter("@MisUnitTow",body[i].IsUnitTow),
                  new SqlParameter("@MDate",DateTime.Now.ToShortDateString())
                 };
                parametersBody[0].Value = accounttype;
                parametersBody[1].Value = body[i].BillNumberID;
                parametersBody[2].Value = body[i].ChvPTypeID;
                //第二单位计算
                if (body[i].IsUnitTow == 1)
                {
                    // For second-unit lines, the quantity is multiplied and the price divided by
                    // the same rate, so Qty × Price is unchanged. For example, 2 at 60 with rate
                    // 12 becomes 24 at 5, and both give 120. A rate of 0 would make the division
                    // throw.
                    body[i].Qty = body[i].Qty * body[i].UnitRate1;
                }
                parametersBody[3].Value = DataFormat.V3Qty(body[i].Qty);
                if (body[i].IsUnitTow == 1)
                {
                    body[i].Price = body[i].Price / body[i].UnitRate1;
                }
                parametersBody[4].Value = DataFormat.V3Price(body[i].Price);
                


                parametersBody[5].Value = DataFormat.V3Discount(body[i].Discount);
                parametersBody[6].Value = DataFormat.V3Price(body[i].Discount * body[i].Price);
                parametersBody[7].Value = DataFormat.V3Total(body[i].Qty * body[i].Discount * body[i].Price);
                parametersBody[8].Value = DataFormat.V3Total(body[i].Qty * body[i].Price);
                parametersBody[9].Value = DataFormat.V3Total(body[i].Qty * body[i].Discount * body[i].Price);



                foreach (SqlParameter para in parametersBody)
                {
                    comms[i].Parameters.Add(para);
                }
               

            }

            try
            {
                //sql执行
                comm.ExecuteNonQuery();
                // The header's output ID is read from index 13 and stamped into every purchase
                // line before it runs.
                result = int.Parse(comm.Parameters[13].Value.ToString());
                foreach (SqlCommand com in comms)
                {
                    com.Parameters[1].Value = result;
                    com.ExecuteNonQuery();
                }
                tran.Commit();
                return result;
            }
            catch
            {
                // A failure anywhere rolls back the header and all lines, and -1 is returned.
                tran.Rollback();
                return -1;
            }
        }
    }

    /// <summary>
    /// 盘点单保存
    /// </summary>
    /// <param name="bill"></param>
    /// <param name="body"></param>
    /// <returns></returns>
    public static bool StockCheckSave(Bill bill, BillBody[] body)
    {
        // Saves a stock-count bill with plain INSERT statements inside one transaction. The next
        // StockCheckID is computed as the current maximum plus one, then used for the index row
        // and every StockCheck line.
        string connectionString = DbHelperSQL.ProductDbHelper().GetConnStr();
        using (SqlConnection conn = new SqlConnection(connectionString))
        {
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            SqlTransaction tran = conn.BeginTransaction();
            int stockCheckID = 0;
            StringBuilder strSqlIndex = new StringBuilder();
            // Only the exact string "true" in CheckE adds the ifWX column with value 1; any other
            // value omits it.
            if (bill.CheckE == "true")
            {
                strSqlIndex.Append(" INSERT INTO StockCheckIndex(StockCheckID,BillDate,BillCode,ETypeID,KTypeID,Comment,ifWX)");
                strSqlIndex.Append(" VALUES(@StockCheckID,@BillDate,@BillCode,@ETypeID,@KTypeID,@Comment,1)");
            }
            else
            {
                strSqlIndex.Append(" INSERT INTO StockCheckIndex(StockCheckID,BillDate,BillCode,ETypeID,KTypeID,Comment)");
                strSqlIndex.Append(" VALUES(@StockCheckID,@BillDate,@BillCode,@ETypeID,@KTypeID,@Comment)");
            }
            // @StockCheckID is bound here while stockCheckID is still 0; the real value is
            // assigned just before the insert runs.
            SqlParameter[] sqlIndexParameters = new SqlParameter[]
                                    {
                                        new SqlParameter("@StockCheckID",stockCheckID),
                                        new SqlParameter("@BillDate", bill.BillDate),
                                        new SqlParameter("@BillCode",bill.BillCode),
                                        new SqlParameter("@ETypeID",bill.EtypeId),
                                        new SqlParameter("@KTypeID",bill.KtypeId),
                                        new SqlParameter("@Comment",bill.Comment) 
                                     };
            // One command is reused for two statements: first the MAX(StockCheckID) query, then
            // the index insert.
            SqlCommand cimdIdGetter = conn.CreateCommand();
            SqlCommand[] comms = new SqlCommand[body.Length];
            for (int i = 0; i < body.Length; i++)
            {
                comms[i] = conn.CreateCommand();
                comms[i].CommandType = System.Data.CommandType.Text;
                StringBuilder strSqlBody = new StringBuilder();
                strSqlBody.Append(" INSERT INTO StockCheck(StockCheckID,PTypeID,Qty,GoodsNumber,ProduceDate,ValidDate,GoodsCostPrice)");
                strSqlBody.Append(" VALUES(@StockCheckID,@PTypeID,@Qty,@GoodsNumber,@ProduceDate,@ValidDate,@GoodsCostPrice)");
                SqlParameter[] sqlBodyParameters = new SqlParameter[]
                {
                    new SqlParameter("@StockCheckID", SqlDbType.BigInt),
                    new SqlParameter("@PTypeID",body[i].ChvPTypeID),
                    new SqlParameter("@Qty",body[i].Qty),
                    new SqlParameter("@GoodsNumber",body[i].GoodsNumber),
                    new SqlParameter("@ProduceDate",body[i].ProduceDate),
                    new SqlParameter("@ValidDate",body[i].ValidDate),
                    new SqlParameter("@GoodsCostPrice",body[i].GoodsCostPrice)
                };
                comms[i].CommandText = strSqlBody.ToString();
                comms[i].Transaction = tran;
                foreach (SqlParameter para in sqlBodyParameters)
                {
                    comms[i].Parameters.Add(para);
                }
            }
            try
            {
                cimdIdGetter.Transaction = tran;
                cimdIdGetter.CommandType = CommandType.Text;
                // ISNULL makes an empty table report 0, so the first stock check gets ID 1.
                cimdIdGetter.CommandText = "SELECT ISNULL(MAX(StockCheckID),0) AS MaxID FROM StockCheckIndex";
                stockCheckID = int.Parse(cimdIdGetter.ExecuteScalar().ToString()) + 1;
                cimdIdGetter.CommandText = strSqlIndex.ToString();
                // The index parameters are attached only after the MAX query has run, so that
                // query executes with no parameters.
                foreach (SqlParameter para in sqlIndexParameters)
                {
                    cimdIdGetter.Parameters.Add(para);
                }
                // Parameters[0] is @StockCheckID, which receives the computed ID.
                cimdIdGetter.Parameters[0].Value = stockCheckID;
                cimdIdGetter.ExecuteNonQuery();
                foreach (SqlCommand com in comms)
                {
                    // Each line's first parameter is its @StockCheckID, so every line points at
                    // the index row just inserted.
                    com.Parameters[0].Value = stockCheckID;
                    com.ExecuteNonQuery();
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
    /// 查询单个商品
    /// </summary>
    /// <returns></returns>
    public static DataTable Web_SearchOneP(string chvKTypeName, string chvOperatorID, string strValue, string type)
    {

        // These values are positional, with no parameter names. Procedure.GetParameterAddWithValue
        // pairs them with Web_SearchOnePv50's parameters, so their order must match what that
        // helper expects. The bill date is today in yyyy-MM-dd form.
        string[] strs = new string[] 
        {"ptype", "", "", "", "306", chvKTypeName, 
        "", "1", "14", "", chvOperatorID, DateTime.Now.ToString("yyyy-MM-dd"),
         "", "", "","0"
         };

        SqlParameter[] parameters = Procedure.GetParameterAddWithValue("Web_SearchOnePv50", strs);
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Web_SearchOnePv50", parameters);

        dt.Columns.Add(new DataColumn("No"));
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // Numbering happens before filtering, so the rows returned keep their original numbers
            // and can show gaps, such as 2 and 5.
            dt.Rows[i]["No"] = (i + 1).ToString();
        }
        // The search text is escaped before being placed inside the RowFilter string.
        string likeValue = EscapeFilterLikeValue(strValue);
        // Only an exact "PN" searches name, pinyin code and user code; any other type searches
        // EntryCode alone.
        if (type == "PN")
        {
            dt.DefaultView.RowFilter = " FullName like '%" + likeValue + "%'  or  PyCode  like '%" + likeValue + "%' or UserCode like '%" + likeValue + "%'"; ;
        }
        else
        {
            dt.DefaultView.RowFilter = "   EntryCode  like '%" + likeValue + "%'"; ;
        }
        // ToTable copies just the rows that pass the filter into a new table, in view order.
        return dt.DefaultView.ToTable();

    }
    /// <summary>
    /// 新的查询方法
    /// </summary>
    /// <param name="chvKTypeName"></param>
    /// <param name="chvOperatorID"></param>
    /// <param name="strValue"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static DataTable Web_SearchOnePv419(string chvKTypeName, string chvOperatorID, string strValue, string type)
    {

        // Named parameters are sent to Web_SearchOneP_41. @chvBillDate is the current time in the
        // current culture's default format.
        SqlParameter[] parameters = new SqlParameter[] 
        {
            new SqlParameter("@chvDBName","ptype"),
            new SqlParameter("@chvParid",""),
            new SqlParameter("@intBillType",306),
            new SqlParameter("@chvKTypeName",chvKTypeName),
            new SqlParameter("@chvBTypeName",""),
            new SqlParameter("@intPageNo",1),
            new SqlParameter("@chvOperatorID",chvOperatorID),
            new SqlParameter("@chvBillDate",DateTime.Now.ToString()),
            new SqlParameter("@chvETypeName",""),
            new SqlParameter("@chvVipCardCode",""),
            new SqlParameter("@chrBTypeLx",""),
            new SqlParameter("@intPageSize",14),
            new SqlParameter("@chvPOS",""),
            new SqlParameter("@chvMode",""),
            new SqlParameter("@chrStyle","2"),
            new SqlParameter("@chrRowsReturn",""),
            new SqlParameter("@chvDtypeName","")
        };
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Web_SearchOneP_41", parameters);

        dt.Columns.Add(new DataColumn("No"));

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1).ToString();
        }
        string likeValue = EscapeFilterLikeValue(strValue);
        // Upper-casing the type lets "pn" behave like "PN".
        if (type.ToUpper() == "PN")
        {
            dt.DefaultView.RowFilter = " FullName like '%" + likeValue + "%'  or    PyCode like '%" + likeValue + "%' or UserCode like '%" + likeValue + "%'"; ;
        }
        else
        {
            dt.DefaultView.RowFilter = " EntryCode like '%" + likeValue + "%'"; ;
        }

        return dt.DefaultView.ToTable();
    }


    public static DataTable GetAccountAll_Bank(string parid)
    {
        string etypeid = "00001";
        SqlParameter[] paras = new SqlParameter[]{
         new SqlParameter("@MagEType", SqlDbType.VarChar),
         new SqlParameter("@parid",SqlDbType.VarChar),
         new SqlParameter("@cFlag",SqlDbType.Char),
         new SqlParameter("@szPeriod",SqlDbType.Char)};
        paras[0].Value = etypeid;
        paras[1].Value = parid;
        paras[2].Value = '1';
        paras[3].Value = "";
        // The parent ID selects which level of the cash and bank account tree is listed.
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrAccountAll_CashBank", paras);

        dt.Columns.Add(new DataColumn("No"));

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1) + ". | ";

            // Rows whose sonnum is above 0 get a trailing "..." in their label, for example "3. |
            // ...". A sonnum that int.Parse cannot read throws.
            if (int.Parse(dt.Rows[i]["sonnum"].ToString()) > 0)
            {
                dt.Rows[i]["No"] = (i + 1) + ". | ...";
            }
        }

        return dt;
    }

    public static DataTable GetGainReport()
    {
        SqlParameter[] paras = new SqlParameter[]
        {
            new SqlParameter("@szFlag","gain")
        };

        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrDealinCircs", paras);

        decimal allincome = 0;
        decimal allexpense = 0;
        decimal allbqincome = 0;
        decimal allbqexpense = 0;
        int deleteIndex = -1;
        // Income and expense sums come only from rows whose fullname is exactly the
        // income-category or expense-category heading; all other rows are left as returned.
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            if (dt.Rows[i]["fullname"].ToString() == "【收入类】")
            {
                allincome = allincome + decimal.Parse(dt.Rows[i]["total"].ToString());
                allbqincome = allbqincome + decimal.Parse(dt.Rows[i]["bqtotal"].ToString());
            }

            if (dt.Rows[i]["fullname"].ToString() == "【支出类】")
            {

                allexpense = allexpense + decimal.Parse(dt.Rows[i]["total"].ToString());
                allbqexpense = allbqexpense + decimal.Parse(dt.Rows[i]["bqtotal"].ToString());
            }
            // The row with this name is dropped from the report. Only the last matching index is
            // kept, so at most one such row is removed.
            if (dt.Rows[i]["fullname"].ToString() == "借转采购结算与成本差")
            {
                deleteIndex = i;
            }
        }
        if (deleteIndex >= 0)
        {
            dt.Rows.RemoveAt(deleteIndex);
        }

        // An appended profit row holds income minus expense for both columns, stored as strings.
        // With income 500 and expense 320, it shows "180".
        DataRow dr = dt.NewRow();

        dr["fullname"] = "【利  润】";
        dr["total"] = Convert.ToString(allincome - allexpense);
        dr["bqtotal"] = Convert.ToString(allbqincome - allbqexpense);
        dt.Rows.Add(dr);

        return MobileTable.GetDataTableNo(dt);



    }

    public static DataTable GetGainDetails(string strBeginDate, string strEndDate, string typeid)
    {
        string Etypeid = "00001";
        StringBuilder sb = new StringBuilder();
        sb.Append(" select lt.total AS ltTotal,i.*,e.fullname as etype ");
        sb.Append(" from listtable lt LEFT Join billindex i ");
        sb.Append("  on(lt.BillNumberID=i.BillNumberID) ");
        sb.Append(" LEFT join employee e on (i.etypeid=e.typeid) ");
        sb.Append(" where ");
        // Entries are matched by account-type prefix (typeid + "%"), limited to audited rows whose
        // bill date lies between the two date strings inclusive.
        sb.Append(" lt.atypeid like @typeid  ");
        sb.Append("  AND lt.audited =1   and i.billdate>=@BeginDate");
        sb.Append(" and i.billdate<=@EndDate ");
        sb.Append("  and lt.EtypeId like '" + Etypeid + "%' order by i.ID ");

        DataTable dt = new DataTable();
        dt = QueryTableWithParameters(sb.ToString(),
            new SqlParameter("@typeid", typeid + "%"),
            new SqlParameter("@BeginDate", strBeginDate ?? string.Empty),
            new SqlParameter("@EndDate", strEndDate ?? string.Empty));
        // The opening amount is the sum of Total00 across every atype row whose typeid starts with
        // the same prefix.
        string strSTotal = "Select sum(Total00) AS STotal from atype where typeid like @typeid";
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(strSTotal, new SqlParameter[] { new SqlParameter("@typeid", typeid + "%") });
        decimal pretotal = 0;
        if (obj != null)
        {
            pretotal = decimal.Parse(obj.ToString());
        }

        // STotal is each row's own amount plus the opening amount, not cumulative. The cumulative
        // balance is ystotal, added by GetResultGainTable.
        dt.Columns.Add("STotal");

        for (int i = 0; i < dt.Rows.Count; i++)
        {

            dt.Rows[i]["STotal"] = decimal.Parse(dt.Rows[i]["ltTotal"].ToString()) + pretotal;


        }
        return MobileTable.GetDataTableNo(GetResultGainTable(dt, pretotal));
    }

    /// <summary>
    /// Adds ystotal only if it is missing, so it can run on a table that already has the column.
    /// pretotal is a value parameter and is updated only locally.
    /// </summary>
    public static DataTable GetResultGainTable(DataTable dt, decimal pretotal)
    {
        decimal total = 0;
        if (dt.Columns.IndexOf("ystotal") == -1)
        {
            dt.Columns.Add("ystotal", typeof(decimal));
        }

        for (int i = 0; i < dt.Rows.Count; i++)
        {

            // The cast requires ltTotal to hold a decimal; a DBNull cell throws.
            total = (decimal)(dt.Rows[i]["ltTotal"]);
            pretotal = pretotal + total;
            // Running balance example: pretotal 1000 with ltTotal 200 then -50 gives 1200 and then
            // 1150.
            dt.Rows[i]["ystotal"] = pretotal;


        }
        return dt;
    }

    /// <summary>
    /// Builds the next bill code for today, shaped like "M-XK-T-" + yyyyMMdd + "-" + a four-digit
    /// sequence. It finds the highest existing code with today's prefix and adds one.
    /// </summary>
    public static string GetOrderID()
    {
        string datetime = DateTime.Now.ToString("yyyyMMdd");
        string billcodeprefix = "M-XK-T-" + datetime + "-";
        string strSql = string.Format(@" select top 1 BillCode from BillIndex where BillCode like '{0}%' order by BillCode desc ",
            billcodeprefix);
        object code = DbHelperSQL.ProductDbHelper().GetSingle(strSql);
        if (code == null)
        {
            // With no code yet for today, numbering starts at 0001.
            return billcodeprefix + "0001";
        }

        int billcodelast = 0;
        // The suffix after the prefix is parsed; if it is not numeric, TryParse leaves 0 and the
        // next code ends in 0001.
        int.TryParse(code.ToString().Replace(billcodeprefix, ""), out billcodelast);
        // A last code ending in "-0007" yields a suffix of 7 + 1, padded to "0008".
        billcodeprefix = billcodeprefix + Convert.ToString(billcodelast + 1).PadLeft(4, '0');

        return billcodeprefix;
    }

    /// <summary>
    /// Returns the ratio of the last sale price to the given price. A track of 9 against a price of
    /// 10 gives 0.9 before V3Discount. When no track exists, GetPriceTrackBySale returns 1, so the
    /// result becomes 1 / price. A price of 0 throws DivideByZeroException.
    /// </summary>
    private decimal GetDiscount(string ptypeid, string btypeid, decimal price)
    {
        decimal priceTrack = GetPriceTrackBySale(btypeid, ptypeid);
        return DataFormat.V3Discount(priceTrack / price);
    }

    public static decimal GetPrice(string btypeid, string ptypeid)
    {

        string strsql = @" select price from btype where typeid=@typeid";
        // btype.price holds a code that GetPriceType turns into a ptype column name. The customer
        // row must exist and carry one of the codes 0–4, or the lookups below throw.
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(strsql, new SqlParameter[] { new SqlParameter("@typeid", btypeid ?? string.Empty) });
        string type = GetPriceType(obj.ToString());

        strsql = @" select * from ptype where typeid=@typeid";
        DataTable dt = QueryTableWithParameters(strsql, new SqlParameter("@typeid", ptypeid ?? string.Empty));
        // If the product row is missing, the result is 0.
        if (dt.Rows.Count >= 1)
        {
           return DataFormat.V3Price( decimal.Parse(dt.Rows[0][type].ToString()));
        }
        return 0;
    }
    public static decimal GetBuyPrice(string btypeid, string ptypeid)
    {
        // Purchase prices always come from the preprice5 column.
        string type = "preprice5";
        string strsql = @" select * from ptype where typeid=@typeid";
        DataTable dt = QueryTableWithParameters(strsql, new SqlParameter("@typeid", ptypeid ?? string.Empty));
        if (dt.Rows.Count >= 1)
        {
            return DataFormat.V3Price(decimal.Parse(dt.Rows[0][type].ToString()));
        }
        return 0;
    }


    /// <summary>
    /// Maps a customer price code to a ptype column: "0" and "1" both map to preprice1, and "2" to
    /// "4" map to the matching preprice column. Any other code returns null from the Hashtable, and
    /// ToString throws.
    /// </summary>
    private static string GetPriceType(string type)
    {
        Hashtable h = new Hashtable();
        h.Add("0", "preprice1");
        h.Add("1", "preprice1");
        h.Add("2", "preprice2");
        h.Add("3", "preprice3");
        h.Add("4", "preprice4");

        return h[type].ToString();
    }

    /// <summary>
    /// Escapes text for a DataView RowFilter LIKE pattern. Brackets and the % and * wildcards are
    /// wrapped in [ ] so they match literally, and a single quote is doubled so it cannot end the
    /// string literal. "50%" becomes "50[%]" and "O'Neil" becomes "O''Neil". Null or empty input
    /// becomes an empty string, giving the pattern '%%'.
    /// </summary>
    private static string EscapeFilterLikeValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                case '[':
                case ']':
                case '%':
                case '*':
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

    /// <summary>
    /// Runs a parameterized SELECT on its own connection and returns the filled table.
    /// SqlDataAdapter.Fill opens and closes the connection itself. An SqlParameter can belong to
    /// only one collection, so callers must pass new parameter objects on each call.
    /// </summary>
    private static DataTable QueryTableWithParameters(string sql, params SqlParameter[] parameters)
    {
        DataTable dt = new DataTable();
        using (SqlConnection conn = new SqlConnection(DbHelperSQL.ProductDbHelper().GetConnStr()))
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            adapter.SelectCommand.Parameters.AddRange(parameters);
            adapter.Fill(dt);
        }
        return dt;
    }


}
