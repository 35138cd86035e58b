/*
 * Returns stock-status tables. GetStockStatusHH runs one procedure with warehouse, code and name
 * filters and reports failures through error. GetStockStatusHH8 combines a GoodsStocks query with
 * a list procedure: it overwrites product figures from the query, filters rows in memory and
 * numbers the result. EscapeLikeValue keeps the filter text literal.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Text;

namespace MobileClassLibrary
{
	/// <summary>
	/// StockStatus 的摘要说明
	/// </summary>
	public class StockStatus
	{
		/// <summary>
		/// StockStatus
		/// </summary>
		public static DataTable GetStockStatusHH(string constr, string ktypeId, string userCode, string fullName, ref string error)
		{
			DBHelper db = new DBHelper(constr);
			SqlParameter[] parameters = new SqlParameter[3]{
                new SqlParameter("@szktypeid",SqlDbType.VarChar,100),
                new SqlParameter("@UserCode",SqlDbType.VarChar,100),
                new SqlParameter("@FullName",SqlDbType.VarChar,100)
            };
			parameters[0].Value = ktypeId;
			parameters[1].Value = userCode;
			parameters[2].Value = fullName;
			DataTable dt = db.RunProceduerDt("MB_p_hh_PkuCunLine", parameters, ref error);
			return dt;
		}
		public static DataTable GetStockStatusHH8(string ktypeId, string userCode, string fullName)
		{
			// The login user's type id is sent as @Operator, so App.LoginUser must be set before
			// this runs.
			string optype = App.LoginUser.TypeId;
			SqlParameter[] @params = new SqlParameter[6]{
                new SqlParameter("@szPtypeid", (object)"00000"),//产品Ptypeid
                new SqlParameter("@szktypeid", ktypeId),   
                new SqlParameter("@szPeriod",SqlDbType.Char),   
                new SqlParameter("@lPriceMode",1),   
                new SqlParameter("@Ucode",SqlDbType.Int),   
                new SqlParameter("@Operator",optype)     
            };
			@params[2].Value = "";
			@params[4].Value = 0;

			// Doubling single quotes keeps the warehouse id inside its SQL string literal; for
			// example, a'b becomes a''b.
			string safeKtypeId = (ktypeId ?? "").Replace("'", "''");
			string sql = null;
			if (@params[1].ToString() == "")
				sql = string.Format("select * from GoodsStocks where ktypeid like '%{0}%'", safeKtypeId);
			else
				sql = string.Format("select ptypeid,sum(qty) qty,case when sum(qty) = 0 then 0 else cast(sum(total)/sum(qty) as numeric(18,8)) end price,sum(total) total from GoodsStocks where ktypeid = '{0}' group by ptypeid", safeKtypeId);
			// In the grouped form, each product gets qty = sum(qty), total = sum(total) and price
			// = total / qty, or 0 when qty sums to 0. For example, rows of qty 2 with total 10 and
			// qty 3 with total 20 give qty 5, total 30 and price 6.
			DataTable ddd = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sql);

			DataTable DtData = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("MB_p_hh_PkuCunList", @params);
			DataView dv = DtData.DefaultView;
			string filterName = EscapeLikeValue(fullName);
			string filterCode = EscapeLikeValue(userCode);
			// The filter is set on DefaultView before the loop, so the loop still walks every row;
			// only ToTable at the end keeps the matching ones.
			dv.RowFilter = " (usercode like '%" + filterName + "%' or  fullname like '%" + filterName + "%' or  namepy like '%" + filterName + "%') and barcode like '%" + filterCode + "%'";
			DtData.Columns.Add("price1");
			for (int i = 0; i < DtData.Rows.Count; i++)
			{
				string ptypeId = DtData.Rows[i]["ptypeid"].ToString();
				DataRow[] row = ddd.Select(" ptypeid = '" + ptypeId.Replace("'", "''") + "'");
				// Products missing from the query keep the procedure's qty and total and leave
				// price1 empty.
				if (row.Length == 0) continue;
				DtData.Rows[i]["qty"] = row[0]["qty"].ToString();
				DtData.Rows[i]["price1"] = row[0]["price"].ToString();
				DtData.Rows[i]["total"] = row[0]["total"].ToString();
			}
			return MobileTable.GetDataTableNo(DtData.DefaultView.ToTable());
		}

		/// <summary>
		/// Makes text literal inside a DataView LIKE pattern: [, ], % and * are wrapped in brackets
		/// and a quote is doubled. For example, "50%" becomes "50[%]", and null becomes "".
		/// </summary>
		private static string EscapeLikeValue(string value)
		{
			if (value == null) return "";
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '[':
					case ']':
					case '%':
					case '*':
						sb.Append('[').Append(c).Append(']');
						break;
					case '\'':
						sb.Append("''");
						break;
					default:
						sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}
	}
}
