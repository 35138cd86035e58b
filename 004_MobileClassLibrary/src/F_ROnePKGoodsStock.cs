/*
 * Runs the F_ROnePKGoodsStock stored procedure for one product's stock rows. A caller fills a
 * param object with product and warehouse ids and passes it to the constructor, then calls
 * GetBatch, which builds the argument list and returns the procedure's result table.
 */
using System.Data.SqlClient;
using System.Data;

/// <summary>
/// 库存序时簿
///</summary>
public class F_ROnePKGoodsStock
{
    static string ProcedureName = "F_ROnePKGoodsStock";//存储过程的名称
    public class param
    {
        private string ptypeid;
        private string ktypeid;
        /// <summary>
        /// 仓库TYPE，以逗号分开
        ///</summary>
        public string Ktypeid
        {
            get
            {
                return ktypeid;
            }
            set
            {
                ktypeid = value;
            }
        }
        /// <summary>
        /// 产品ID
        ///</summary>
        public string Ptypeid
        {
            get
            {
                return ptypeid;
            }
            set
            {
                ptypeid = value;
            }
        }
        
    }
    /// <summary>
    /// Kept as a reference, so changes made to the param object after construction still show up in
    /// later GetBatch calls.
    /// </summary>
    private param _param;
    public F_ROnePKGoodsStock(param paramss)
    {
        _param = paramss;
    }
    private SqlParameter[] GetParam()
    {
        // Values are positional and go in this order: report kind, type name, product id, an empty
        // slot, warehouse ids, an empty slot. Reordering them shifts every argument.
        string[] param ={"R",//0报表名
                        "GoodsStocks",//1类型
                         _param.Ptypeid,
						"",
                         _param.Ktypeid,
						""
						};
        SqlParameter[] parameters = Procedure.GetParameterAddWithValue(ProcedureName, param);
        return parameters;
    }
    /// <summary>
    /// 取批次
    ///</summary>
    public DataTable GetBatch()
    {
        // Parameters are rebuilt on every call, so each run reads the current Ptypeid and Ktypeid.
        SqlParameter[] param = GetParam();
        DataTable dataTable = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, param);
        return dataTable;
    }
}
