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
    /// Shared static state: Exec sets and takes the parameters under parametersLock, so
    /// concurrent requests keep their own.
    /// </summary>
    private static SqlParameter[] parameters;//参数
    private static readonly object parametersLock = new object();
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
        // Parameters are set and taken from the shared static array together, under a lock.
        SqlParameter[] callParameters;
        lock (parametersLock)
        {
            SetSqlParameters(operatorid, ktypeid, ptypeid);
            callParameters = parameters;
        }
        retTable = DbHelperSQL.ProductDbHelper().RunProdtable("Web_StockGoodsNumber", callParameters);
        return retTable;
        }
    #endregion
}
