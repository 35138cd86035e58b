/*
 * Checks a login through MB_CheckLogin and maps the first returned row into a User with its unit,
 * price-tracking and discount flags, identity and defaults. When the procedure returns no rows,
 * the result is null.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Model;

namespace SQLServerDAL
{
	public class DAL_Login
	{
		public User GetLoginUser(string strUser, string strPwd)
		{
			SqlParameter[] parameter = new SqlParameter[2]{
                new SqlParameter("@loginerName",SqlDbType.VarChar,50),
                new SqlParameter("@PassWord",SqlDbType.VarChar,10),
            };
			// Both values are trimmed, so surrounding spaces in name or password are ignored.
			// Longer values are cut to the declared 50 and 10 characters.
			parameter[0].Value = strUser.Trim();
			parameter[1].Value = strPwd.Trim();
			DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("MB_CheckLogin", parameter);
			if (dt.Rows.Count == 0) return null;
			DataRow dr = dt.Rows[0];
			User user = new User();
			if (dr != null)
			{
				// A DBNull flag makes Convert.ToBoolean throw, so the procedure must return these
				// three columns filled.
				user.HasTwoUnits = Convert.ToBoolean(dr["isUnit"]);
				user.HasPriceTrack = Convert.ToBoolean(dr["isPriceTrack"]);
				user.HasDiscount = Convert.ToBoolean(dr["IsSaleDiscount"]);
				user.FullName = dr["FullName"].ToString();
				user.TypeId = dr["typeId"].ToString();
				user.UserCode = dr["UserCode"].ToString();
				user.DefaultStock = dr["DefStock"].ToString();
				user.DefaultEtype = dr["DefEtype"].ToString();
				user.DefaultSaleAmount = dr["DefXsQty"].ToString();
				user.DefaultPurchaseAmount = dr["DefRkQty"].ToString();
				user.DefaultSalePrice = dr["DefXsPrice"].ToString();
			}
			return user;
		}
	}
}
