/*
 * Saves a bill header through the Gp_InsertOrderIndex stored procedure. GetParam first fills the
 * bill's BillType from its BillName via the billname table and converts its totals. It then lays
 * out the positional values for Procedure.GetParameterAddWithValue. InsertSallBill runs the
 * procedure and returns its return value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBUtility;//Please add references
using Model;
/// <summary>
 /// Gp_InsertOrderIndex:序列化公共对象
/// </summary>
public class Gp_InsertOrderIndex
{
    private const string produceName = "Gp_InsertOrderIndex";
    public Gp_InsertOrderIndex()
    {  
    }

    private SqlParameter[] GetParam(Model.Bill bill)
    {
        // GetParam changes the passed Bill itself, so after an insert the caller's object holds
        // the looked-up type and the converted totals.
        bill.BillType = GetBillType(bill.BillName);
        bill.TotalMoney = MobileClassLibrary.DataFormat.V3Total(bill.TotalMoney);
        bill.TotalQty = MobileClassLibrary.DataFormat.V3Qty(bill.TotalQty);

        // Values are positional: inserting or removing an entry shifts every later value onto a
        // different procedure parameter.
        string[] info ={
                            bill.BtypeId,
                            bill.EtypeId,
                            bill.KtypeId,
                            bill.BillDate,
                            bill.BillCode,
                            bill.BillType,
                            Convert.ToString(bill.TotalMoney),
                            Convert.ToString(bill.TotalQty),
							"1",//会计年 
							"0",//billno                    
							"0",//SourceVchcode                    
							"",
							bill.ReachDate,
							bill.Explain,
							bill.CheckE,
							//新增
							"0",//LinkMode  制单 0  审核1
							"0",//        补充 1
							"",//         负扎 2

							"",//RedVchCode 
							"",//SourceVchCode 
							"",//ExchangeRateDivide 
							"",//ExchangeRateDivide 
							"",//VchData
							"",//ExplainCW
							"" //Memo 
					    };

        SqlParameter[] parameters = Procedure.GetParameterAddWithValue(produceName, info);
        return parameters;
    }

    /// <summary>
    /// 2013-08-19
    /// </summary>
    /// <param name="bill"></param>
    /// <returns></returns>
    public int InsertSallBill(Model.Bill bill)
    {
        SqlParameter[] parameters = GetParam(bill);
        int result = DbHelperSQL.ProductDbHelper().ExecuteReturnValueProcedure(produceName, parameters);
        return result;
    }

    /// <summary>
    /// 根据单据名称获取单据类型
    /// </summary>
    /// <param name="billName"></param>
    /// <returns></returns>
    public string GetBillType(string billName)
    {
        // Single quotes in the name are doubled so it stays one SQL string literal, and a null
        // name becomes an empty one.
        string strSql = string.Format("select billtype from billname where billname='{0}' ", (billName ?? "").Replace("'", "''"));
        DataRow dr = DbHelperSQL.ProductDbHelper().QueryDataRow(strSql);
        return dr["billtype"].ToString();
    }
}
