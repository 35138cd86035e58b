/*
 * Wraps calls to a stored procedure, by default Web_SearchOneEKDA, for paged searches. A
 * Model.SearchStype given to a constructor drives GetParam, which lays its values out by position
 * with fixed filler strings and lets Procedure.GetParameterAddWithValue build the parameters. The
 * Exec and ExecGetParam methods run that set through RunProdtable and may read a record count from
 * position 16. A separate pair, SetsqlParameter followed by GetEV60info, builds named parameters
 * from a Model.SearchEtype into the paras field and reads back the row count.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DBUtility;

namespace Procedures
{
    /// <summary>
    ///Web_SearchOneEKDA 的摘要说明
    /// </summary>
    public class Web_SearchOneEKDA
    {
        /// <summary>
        /// Leaves Stype null, so GetParam and the methods that call it need an instance from one of
        /// the other constructors.
        /// </summary>
        public Web_SearchOneEKDA()
        {
        }
        /// <summary>
        /// Stype and paras belong to each instance, so concurrent requests do not share them.
        /// </summary>
        private Model.SearchStype Stype;
        public Web_SearchOneEKDA(Model.SearchStype sstype)
        {
            Stype = sstype;
        }
        /// <summary>
        /// Being readonly, this default can still be replaced in a constructor, which is how the
        /// third constructor targets another procedure.
        /// </summary>
        readonly string ProcedureName = "Web_SearchOneEKDA";
        private SqlParameter[] paras;
        public Web_SearchOneEKDA(Model.SearchStype sstype, string procName)
        {
            Stype = sstype;
            ProcedureName = procName;
        }

        #region 得到参数
        public System.Data.SqlClient.SqlParameter[] GetParam()
        {
            string[] array = new string[0];
            // For ZTtype "41" only the first 13 positional values are sent; otherwise four more
            // follow, the last being "0".
            if (Stype.ZTtype != "41")
            {
                array = new string[]{
    
                        "stock",
                        Stype.Parid,
                        "",
                        Stype.FullName,
                        Stype.SearchMode,
                        Stype.BillType,
                        "",//有库存查询
                        "",//默认仓库
                        "",
                        Stype.intPageNo,
                        Stype.intPageSize,
                        Stype.PageMode,
                        Stype.OperatorID,
                        "", //isptypeposqueryimg
                        "",
                        "",
                        "0"
            
                    };
            }
            else
            {
                array = new string[]{
    
                        "stock",
                        Stype.Parid,
                        "",
                        Stype.FullName,
                        Stype.SearchMode,
                        Stype.BillType,
                        "",
                        "",
                        "",
                        Stype.intPageNo,
                        Stype.intPageSize,
                        Stype.PageMode,
                        Stype.OperatorID
                    };
            }
            var proc = Procedure.GetParameterAddWithValue(ProcedureName, array);

            return proc;
        }
        #endregion
        #region 执行方法
        /// <summary>
        /// 执行方法
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable Exec()
        {
            var proc = GetParam();
            DataTable info = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, proc);
            return info;
        }
        /// <summary>
        /// 执行方法，获取每日最高系统单号
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable ExecGetParam()
        {
            var proc = GetParam();
            // The returned table is discarded; only the value left in proc[16] after the run is
            // used.
            DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, proc);
            DataTable Rowscount = new DataTable();
            Rowscount.Columns.Add("count");
            // The procedure returns the row count in index 16. For ZTtype "41" the array has only
            // 13 entries and the row holds 0.
            Rowscount.Rows.Add(proc.Length > 16 ? proc[16].Value : 0);
            return Rowscount;
        }

        /// <summary>
        /// 执行方法,扩展接口取得记录数返回前台
        /// </summary>
        /// <param name="recordcount"></param>
        /// <returns></returns>
        public System.Data.DataTable Exec(ref int recordcount)
        {
            var proc = GetParam();
            DataTable info = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, proc);
            // With the 13-value layout recordcount keeps the caller's value; otherwise
            // int.TryParse sets it, to 0 when the text is not an integer.
            if (proc.Length > 16)
                int.TryParse(proc[16].Value.ToString(), out recordcount);
            return info;
        }
        /// <summary>
        /// 执行方法，获取记录总数传递到前台
        /// </summary>
        /// <param name="recordcount"></param>
        /// <returns></returns>
        public System.Data.DataTable ExecGetParam(int recordcount)
        {
            // No procedure runs here; the caller's count is wrapped in a one-row table with a
            // single "count" column.
            var proc = GetParam();
            DataTable Rowscount = new DataTable();
            Rowscount.Columns.Add("count");
            Rowscount.Rows.Add(recordcount);
            return Rowscount;
        }

        #endregion
        #region P_SearchOneSTYP_IN_V461
        /// <summary>
        /// 执行员工资料查询
        /// </summary>
        /// <returns></returns>
        public void SetsqlParameter(Model.SearchEtype SEtype, object RowCount)
        {
            // Page size is fixed at 14, and the page number defaults to 1 unless SEtype supplies a
            // non-empty one, which is trimmed.
            String intPageNo = "1";
            String intPageSize = "14";

            String chvPOS = SEtype.SearchValue;
            String chvOperatorID = SEtype.OperatorID;
            if (!string.IsNullOrEmpty(SEtype.intPageNo))
            {
                intPageNo = SEtype.intPageNo.Trim();
            }
            String chvMode = SEtype.SearchMode;
            // @intRowCount must stay last: it is InputOutput, sends RowCount in, and GetEV60info
            // reads the updated value from the last array slot.
            paras = new SqlParameter[]{

                new SqlParameter("@chvDBName","employee"),
                new SqlParameter("@chvParid",SEtype.Parid),
                new SqlParameter("@chvPOS",chvPOS),
                new SqlParameter("@chvMode",chvMode),
                new SqlParameter("@intPageNo",intPageNo),
                new SqlParameter("@intPageSize",intPageSize),
                new SqlParameter("@chvOperatorID",chvOperatorID),
                new SqlParameter("@intRowCount",RowCount){Direction=ParameterDirection.InputOutput}
            };
        }
        /// <summary>
        /// 执行员工资料查询
        /// </summary>
        /// <param name="SEtype">输入参数</param>
        /// <param name="RowCount">输出参数</param>
        public DataTable GetEV60info(Model.SearchEtype SEtype, ref object RowCount)
        {
            DataTable dt = null;
            // SetsqlParameter must run first because it fills paras, which both the procedure call
            // and the row-count read use; the procedure run is the one named by ProcedureName.
            SetsqlParameter(SEtype, RowCount);
            dt = DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, paras);

            RowCount = paras[paras.Length - 1].Value;
            return dt;
        }
        #endregion
    }
}
