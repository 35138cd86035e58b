/*
 * Loads the installation's settings from the first row of Mb_SysConfig and writes them onto the
 * given User. When the query yields no table or no row, the three feature flags are cleared and
 * the default stock and employee fields are set to empty strings. Otherwise the stored stock and
 * employee IDs are copied, and each display name is looked up with one single-value query.
 * App.LoginAccountTtype and App.softVertion choose the table columns for those lookups, and the
 * three flags are derived from the text of their columns.
 */
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Model;
using DBUtility;
using MobileClassLibrary;
/// <summary>
///配置信息的公共类
/// </summary>
public class ConfigCommon
{
    public ConfigCommon()
    {
    }
    /// <summary>
    /// 设置个性化配置
    /// </summary>
    public static void SetConfig(Model.User user)
    {
        string sql = "select top 1 * from Mb_SysConfig ";
        DataTable dtSysConfig = DbHelperSQL.ProductDbHelper().QueryTable(sql);
        if (dtSysConfig == null || dtSysConfig.Rows.Count == 0)
        {
            user.HasDiscount = false;//使用折扣
            user.HasPriceTrack = false;//启用价格监控
            user.HasTwoUnits = false;//启用辅助计量单位
            user.DefaultStockID = "";
            user.DefaultStock = "";
            user.DefaultEtypeID = "";
            user.DefaultEtype = "";
        }
        else
        {
            // ToString turns a NULL (DBNull) cell into an empty string, so a NULL setting behaves
            // like an empty one below rather than throwing.
            var defaultStockID = dtSysConfig.Rows[0]["DefStockID"].ToString();
            var defaultEtypeID = dtSysConfig.Rows[0]["DefEtypeID"].ToString();
            var isPriceTrack = dtSysConfig.Rows[0]["isPriceTrack"].ToString();
            var isSalediscount = dtSysConfig.Rows[0]["isSalediscount"].ToString();
            var isUnit = dtSysConfig.Rows[0]["isUnit"].ToString();
            var defaultStock = "";
            var defaultEtype = "";
            // Single quotes are doubled so an ID containing a quote stays inside the quoted SQL
            // literal built from it; the unescaped IDs are the ones stored on the user.
            var safeStockID = defaultStockID.Replace("'", "''");
            var safeEtypeID = defaultEtypeID.Replace("'", "''");
            if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                if (!string.IsNullOrEmpty(defaultStockID))
                {
                    string sqlStock;
                    // The hh2005 version reads the typeid and fullname columns; any other version
                    // of this account type reads ktypeid/kfullname for stock and etypeid/efullname
                    // for employees.
                    if (App.softVertion == SoftVersion.hh2005)
                    {
                        sqlStock = "select fullname from stock where typeid ='" + safeStockID + "'";
                    }
                    else
                    {
                        sqlStock = "select kfullname from stock where ktypeid ='" + safeStockID + "'";
                    }
                    object objStock = DbHelperSQL.ProductDbHelper().GetSingle(sqlStock);
                    // When the lookup yields null the name stays empty, while the ID is still
                    // stored on the user below.
                    if (objStock != null)
                    {
                        defaultStock = objStock.ToString();
                    }
                }
                if (!string.IsNullOrEmpty(defaultEtypeID))
                {
                    string sqlEtype;
                    if (App.softVertion == SoftVersion.hh2005)
                    {
                        sqlEtype = "select fullname from employee where typeid ='" + safeEtypeID + "'";
                    }
                    else
                    {
                        sqlEtype = "select efullname from employee where etypeid ='" + safeEtypeID + "'";
                    }
                    object objEtype = DbHelperSQL.ProductDbHelper().GetSingle(sqlEtype);
                    if (objEtype != null)
                    {
                        defaultEtype = objEtype.ToString();
                    }
                }
            }

            // V3 accounts always use the unprefixed typeid and fullname columns. For any account
            // type other than HHuang or V3 no lookup runs, so both names stay empty.
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                if (!string.IsNullOrEmpty(defaultStockID))
                {
                    string sqlStock = "select fullname from stock where typeid ='" + safeStockID + "'";
                    object objStock = DbHelperSQL.ProductDbHelper().GetSingle(sqlStock);
                    if (objStock != null)
                    {
                        defaultStock = objStock.ToString();
                    }
                }
                if (!string.IsNullOrEmpty(defaultEtypeID))
                {
                    string sqlEtype = "select fullname from employee where typeid ='" + safeEtypeID + "'";
                    object objEtype = DbHelperSQL.ProductDbHelper().GetSingle(sqlEtype);
                    if (objEtype != null)
                    {
                        defaultEtype = objEtype.ToString();
                    }
                }
            }

            user.DefaultStockID = defaultStockID;
            user.DefaultStock = defaultStock;
            user.DefaultEtypeID = defaultEtypeID;
            user.DefaultEtype = defaultEtype;
            // Each flag is false for an empty value or exactly "0" and true for any other text;
            // for example "1" gives true, and so does "2".
            if (string.IsNullOrEmpty(isUnit) || "0" == isUnit)
            {
                user.HasTwoUnits = false;
            }
            else
            {
                user.HasTwoUnits = true;
            }
            if (string.IsNullOrEmpty(isPriceTrack) || "0" == isPriceTrack)
            {
                user.HasPriceTrack = false;
            }
            else
            {
                user.HasPriceTrack = true;
            }
            if (string.IsNullOrEmpty(isSalediscount) || "0" == isSalediscount)
            {
                user.HasDiscount = false;
            }
            else
            {
                user.HasDiscount = true;
            }
        }
    }
}
