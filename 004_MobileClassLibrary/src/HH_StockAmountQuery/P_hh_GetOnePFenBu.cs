using System.Data.SqlClient;
using System.Data;

namespace HH_StockAmountQuery
{
	/// <summary>
	///货品分布详情
	/// </summary>
	public class P_hh_GetOnePFenBu
	{
		/// <summary>
		/// Parameters live in a per-thread static field, so SetParameters and the run
		/// that follows are isolated between concurrent requests.
		/// </summary>
		private static string ProcedureName = "P_hh_GetOnePFenBu";
		[System.ThreadStatic]
		private static SqlParameter[] parameters;
		public P_hh_GetOnePFenBu(){}

		private static void SetParameters(string goodsId,string stockPId)
		{
			SqlParameter[] parameterArr = new SqlParameter[4];
			parameterArr[0]=new SqlParameter("@szptypeid", goodsId);//货品
			parameterArr[1]=new SqlParameter("@szparid", stockPId);//仓库
			
			
			// An empty period and the fixed operator id are always passed.
			parameterArr[2]=new SqlParameter("@szPeriod", "");//期初
			parameterArr[3]=new SqlParameter("@OperatorID", "00000");//传入操作员
			parameters = parameterArr;
		}

		/// <summary>
		/// 获取
		/// </summary>
		/// <param name="goodsId"></param>
		/// <param name="stockPId"></param>
		/// <returns></returns>
		public static DataTable Exec(string goodsId,string stockPId)
		{
			SetParameters(goodsId,stockPId);
			DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName,parameters);
			return dt;
		}
	}
}
