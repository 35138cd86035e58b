using System.Data;
using System.Data.SqlClient;
using DBUtility;//Please add references
using MobileClassLibrary;
/// <summary>
 /// Web_StockGoodsNumber:序列化公共对象
/// </summary>
public class Web_StockGoodsNumber
{
    /// <summary>
    /// Static state held per thread: Exec sets and reads the parameters on the same thread, so
    /// concurrent requests keep their own.
    /// </summary>
    [System.ThreadStatic]
    private static SqlParameter[] parameters;//参数
    public Web_StockGoodsNumber()
    {  
    }
    #region 储存过程执行方法
    /// <summary>
    /// 添加储存过程参数
    /// </summary>
    public static void SetSqlParameters(string operatorid,string ktypeid,string ptypeid)
    {
        // The order must match the procedure's parameter order, since values are bound by
        // position.
        string[] info ={operatorid,ktypeid,ptypeid};
        parameters = Procedure.GetParameterAddWithValue("Web_StockGoodsNumber", info);
    }
    /// <summary>
    /// 执行储存过程
    /// </summary>
    /// <returns></returns>
    public static System.Data.DataTable Exec(string operatorid,string ktypeid, string ptypeid)
    {
        System.Data.DataTable retTable=null;
        // Parameters must be set just before the call because Exec reads the per-thread static array.
        SetSqlParameters(operatorid, ktypeid, ptypeid);
        retTable = DbHelperSQL.ProductDbHelper().RunProdtable("Web_StockGoodsNumber", parameters);
        return retTable;
        }
    #endregion
}
