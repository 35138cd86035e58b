/*
 * Runs a search procedure, Web_SearchOneB unless another name is given, with the values held in a
 * SearchBtype. GetParam builds the argument list, whose length depends on the account type code.
 * Exec returns the result rows, Exec(ref int) also reads a record count, and the ExecGetParam
 * methods wrap a count in a one-column table.
 */
using MobileClassLibrary;
using Model;
using System.Data;
using System.Data.SqlClient;

namespace Procedures
{
	/// <summary>
	/// 调用Web_SearchOneB返回相应结果
	/// </summary>
	public class Web_SearchOneB
	{
		private SearchBtype SBtype;
		string ProcedureName = "Web_SearchOneB";
		public Web_SearchOneB(SearchBtype sbtype)
		{
			SBtype = sbtype;
		}
		public Web_SearchOneB(SearchBtype sbtype, string procName)
		{
			SBtype = sbtype;
			ProcedureName = procName;
		}
		public SqlParameter[] GetParam()
		{
			object[] @params = new object[]{};
			// Accounts other than "41" send 17 values, ending with a 0 placeholder at index 16 for
			// the record count. Account "41" sends only the first 13, so there is no count slot.
			if (SBtype.ZTtype != "41")
			{
				@params = new object[] { "btype",SBtype.Parid,SBtype.Btype, SBtype.FullName, SBtype.SearchMode, "", "", "", "",
                                        SBtype.intPageNo, SBtype.intPageSize, SBtype.PageMode, SBtype.OperatorID, "", "", "",0  };
			}
			else
			{
				@params = new object[] { "btype",SBtype.Parid,SBtype.Btype, SBtype.FullName, SBtype.SearchMode, "", "", "", "",
                                        SBtype.intPageNo, SBtype.intPageSize, SBtype.PageMode, SBtype.OperatorID };
			}
			SqlParameter[] parameters = Procedure.GetParameterAddWithValue(ProcedureName, @params);



			return parameters;
		}
		///<summary>
		///获取执行结果
		///</summary>
		/// <returns></returns>
		public DataTable Exec()
		{
			SqlParameter[] param = GetParam();
			DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, param);
			return dt;
		}
		public DataTable ExecGetParam()
		{
			SqlParameter[] param = GetParam();
			DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, param);
			DataTable dtPruducts = new DataTable();
			dtPruducts.Columns.Add("count");
			// The procedure returns the row count in index 16.
			dtPruducts.Rows.Add(param.Length > 16 ? param[16].Value : 0);
			return dtPruducts;
		}
		///<summary>
		///获取执行结果
		///</summary>
		/// <returns></returns>
		public DataTable Exec(ref int recordcount)
		{
			SqlParameter[] param = GetParam();
            DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, param);

			// With 16 or fewer parameters, recordcount keeps the caller's value. An unparsable
			// value sets it to 0, because int.TryParse does that on failure.
			if (param.Length > 16)
				int.TryParse(param[16].Value.ToString(), out recordcount);
			return dt;
		}
		public DataTable ExecGetParam( int recordcount)
		{
			SqlParameter[] param = GetParam();
			DataTable dtPruducts = new DataTable();
			dtPruducts.Columns.Add("count");
			// The given count is stored as-is, and no procedure runs in this method.
			dtPruducts.Rows.Add(recordcount);
			return dtPruducts;
		}
	}
}
