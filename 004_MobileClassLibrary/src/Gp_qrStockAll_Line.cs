using Model;

using System.Data.SqlClient;
/// <summary>
///调用存储过程 Gp_qrStockAll_Line 查询库存
/// </summary>
public class Gp_qrStockAll_Line
{
  
    /// <summary>
    /// This static array is held per thread. Each Exec overwrites it before running the
    /// procedure.
    /// </summary>
    [System.ThreadStatic]
    private static SqlParameter[] parameters;
 

    #region set参数
    /// <summary>
    /// set参数
    /// </summary>
    /// <param name="ktype"></param>
    private static void SetParameters(SearchKtype ktype)
    {
        // Values are passed by position, so this order must match the procedure's parameters.
        // Parid defaults to "00000", and the nulls listed become empty strings.
        string[] strPar = new string[]{ 
            ktype.OperatorID,
            "",
            ktype.Parid??"00000",
            ktype.SzKtypeId??"",
            "",
            ktype.Usercode??"",
            ktype.Fullname??"",
            ""
            ,"usercode",
            "1",
            "0",
            ktype.SzPEntryCode,
            "",
            "",
            "",
            "0" };

        parameters = Procedure.GetParameterAddWithValue("Gp_qrStockAll_Line", strPar);
    }
    #endregion

    #region 执行
    /// <summary>
    /// 执行
    /// </summary>
    /// <param name="ktype"></param>
    public static System.Data.DataTable Exec(Model.SearchKtype ktype)
    {
        System.Data.DataTable dt = null;
        SetParameters( ktype);
        dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrStockAll_Line", parameters);
        return dt;
    }
    #endregion
}
