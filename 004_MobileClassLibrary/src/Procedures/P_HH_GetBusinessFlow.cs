/*
 * Gets the next business number for a bill type by running a stored procedure and reading InputN
 * from the first result row.
 */
using System.Data.SqlClient;
using System.Data; 
namespace Procedures
{
    /// <summary>
    ///调用存储过程 P_HH_GetBusinessFlow 获取业务单号
    /// </summary>
    public class P_HH_GetBusinessFlow
    {
        private string BillType;
        //存储过程名
        private static string ProcedureName = "P_HH_GetBusinessFlow";
        /// <param name="billtype">VS</param>
        public P_HH_GetBusinessFlow(string billtype)
        {
            this.BillType = billtype;
        }
        private SqlParameter[] GetParam()
        {
            // Procedure.GetParameterAddWithValue binds these values by position, with the bill
            // type first.
            string[] strPar = new string[]{ 
            BillType,
            "0", 
            "",
			"",
			"",
			"",
			"",
			"",
			 "VS"
            }; 
            SqlParameter[] parameters = Procedure.GetParameterAddWithValue(ProcedureName, strPar);
            return parameters;
        }
        /// <summary>
        /// 按业务类型获取对应的单号
        /// </summary>
        /// <returns></returns>
        public string Exec()
        {
            SqlParameter[] parameters = GetParam();
            System.Data.DataTable TableM = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, parameters);
            // An empty result throws, since row 0 is read without a check.
            return TableM.Rows[0]["InputN"].ToString();
        }
    }
}
