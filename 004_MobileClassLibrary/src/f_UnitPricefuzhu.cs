/*
 * Calls the database function f_UnitPricefuzhu three times in one query for one product and
 * quantity, and returns the three results as strings. Ptypeid and Intqty must be set before
 * calling GetPricefuzhu, which runs GetPrice and reads the single row it returns.
 */
using System;
using System.Collections.Generic;
using System.Data;

/// <summary>
///f_UnitPricefuzhu 的摘要说明
/// </summary>
public class f_UnitPricefuzhu
{
    int _Fcode;
    int _Dcode;
    decimal _Intqty;
    string _Ptypeid;

    #region 属性
    public int Fcode { set { _Fcode = value; } get { return _Fcode; } }
    public int Dcode { set { _Dcode = value; } get { return _Dcode; } }
    public decimal Intqty { set { _Intqty = value; } get { return _Intqty; } }
    public string Ptypeid { set { _Ptypeid = value; } get { return _Ptypeid; } }
    #endregion
	public f_UnitPricefuzhu()
	{
	}

    private DataRow GetPrice()
    {
        // Doubling single quotes keeps the id inside its SQL string literal; a null id becomes an
        // empty string.
        string safePtypeid = (Ptypeid ?? "").Replace("'", "''");
        string strSql = string.Format("select BaseQTY = dbo.f_UnitPricefuzhu('{0}',1,{1},4),SecQTY1 = dbo.f_UnitPricefuzhu('{0}',1,{1},5),SecQTY2 = dbo.f_UnitPricefuzhu('{0}',1,{1},6)", safePtypeid, Intqty);
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(strSql);
    }

    public List<string> GetPricefuzhu()
    {
        DataRow dr = GetPrice();
        List<string> list = new List<string>();
        // The list order is fixed as BaseQTY, SecQTY1, SecQTY2, and a DBNull value converts to an
        // empty string.
        list.Add(Convert.ToString(dr["BaseQTY"] ?? ""));
        list.Add(Convert.ToString(dr["SecQTY1"] ?? ""));
        list.Add(Convert.ToString(dr["SecQTY2"] ?? ""));
        return list;

    }

}
