/*
 * Runs the stored procedure Gp_qrStockAll_Line23 with arguments built from a SearchKtype and
 * returns the resulting DataTable. Exec first calls SetParameters, which fills the parameter
 * array, then passes that array to the product database helper. The array is overwritten on every
 * call, so Exec must set it before running the procedure.
 */
namespace Gp_qrStockAll
{
    public class Gp_qrStockAll_Line23
    {
        /// <summary>
        /// 存储过程参数
        /// </summary>
        [System.ThreadStatic]
        static private System.Data.SqlClient.SqlParameter[] parameters;

        #region 设置存储过程参数
        // 设置存储过程参数
        static private void SetParameters(Model.SearchKtype ktype)
        {// 必选参数
            // Values are positional, so their order must match the procedure's arguments. A null
            // Parid becomes "00000" and most other nulls become empty strings, but SzPEntryCode is
            // passed as it is.
            string[] strpara = new string[]{
                ktype.OperatorID,"",ktype.Parid==null? "00000" : ktype.Parid, ktype.SzKtypeId==null? "":ktype.SzKtypeId , "", ktype.Usercode ==null?"": ktype.Usercode , 
                ktype.Fullname==null? "" : ktype.Fullname, "","usercode","1","0",ktype.SzPEntryCode,"","","","0" // 可选参数
            };

            // 输入参数   

            parameters = Procedure.GetParameterAddWithValue("Gp_qrStockAll_Line23", strpara);
        }
        #endregion

        #region 执行存储过程
        // 执行存储过程
        static public System.Data.DataTable Exec(Model.SearchKtype ktype)
        {
            System.Data.DataTable dt = null;
            SetParameters(ktype);
            dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrStockAll_Line23", parameters);
            return dt;
        }
        #endregion
    }
}
