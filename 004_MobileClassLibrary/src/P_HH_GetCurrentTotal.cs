/*
 * Reads an opening amount from the P_HH_GetCurrentTotal procedure. Set AType and Enddate first,
 * then call GetCurrentTotal, which builds nine parameters, runs the procedure and returns the
 * @dTotal output.
 */
using System;
using System.Data.SqlClient;
using System.Data;


public class P_HH_GetCurrentTotal
{
    #region 变量定义
    const string produceName = "P_HH_GetCurrentTotal";//存储过程的名称
    private string _AType;
    private string _Enddate;
    #endregion
    #region 属性
    public string AType
    {
        get { return _AType; }
        set { _AType = value; }
    }
    public string Enddate
    {
        get { return _Enddate; }
        set { _Enddate = value; }
    }
    #endregion
    #region 构造函数
    public P_HH_GetCurrentTotal()
    {
    }
    #endregion
    #region 获取期初金额
    ///<summary>
    ///获取期初金额
    ///</summary>
    public object GetCurrentTotal()
    {
        SqlParameter[] sqlparam = GetParam();
        DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(produceName,sqlparam);
        // Index 8 is @dTotal, which the procedure writes back because it is InputOutput. It still
        // holds the starting 0 if the procedure leaves it alone. The @dQty output at index 7 is
        // not read.
        return sqlparam[8].Value;
    }

    private SqlParameter[] GetParam()
    {
        SqlParameter[] param = new SqlParameter[9]{
                new SqlParameter("@szSelect",SqlDbType.VarChar,20),
                new SqlParameter("@szAtypeid",SqlDbType.VarChar,25),
                new SqlParameter("@szPtypeid",SqlDbType.VarChar,25),
                new SqlParameter("@szBtypeid",SqlDbType.VarChar,25),
                new SqlParameter("@szEtypeid",SqlDbType.VarChar,25),
                new SqlParameter("@szKtypeid",SqlDbType.VarChar,25),
                new SqlParameter("@szEndDate",SqlDbType.VarChar,10),
                new SqlParameter("@dQty",SqlDbType.Decimal,18,ParameterDirection.InputOutput,true,18,4,"",DataRowVersion.Default,0),
                new SqlParameter("@dTotal",SqlDbType.Decimal,18,ParameterDirection.InputOutput,true,18,4,"",DataRowVersion.Default,0),
            };
        // The selector is fixed to "ATYPE" and the other four id slots are sent empty, so only
        // AType and Enddate vary between calls.
        param[0].Value = "ATYPE";
        param[1].Value = AType;
        param[2].Value = "";
        param[3].Value = "";
        param[4].Value = "";
        param[5].Value = "";
        param[6].Value = Enddate;
        return param;
    }
    #endregion
}
