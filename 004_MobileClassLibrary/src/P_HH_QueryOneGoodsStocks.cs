/*
 * Runs the P_HH_QueryOneGoodsStocks stored procedure for one set of values. A caller fills a
 * nested param object and passes it to the constructor; Exec then builds the SqlParameter array
 * through GetParam and returns the procedure's DataTable. GetParam lays the values out as strings
 * in a fixed order and hands them, with the procedure name, to Procedure.GetParameterAddWithValue.
 * The hh2005 version sends eight values, while any other version also sends Goodsorder and Qty,
 * ten in all.
 */
using System.Data;
using DBUtility;
using System.Data.SqlClient;

/// <summary>
///P_HH_QueryOneGoodsStocks 的摘要说明
/// </summary>
public class P_HH_QueryOneGoodsStocks
{
    /// <summary>
    /// Stored by reference in the constructor and read on every Exec call, so changes made to the
    /// param object afterwards show up in later calls.
    /// </summary>
    private param parames;

    static string ProcedureName = "P_HH_QueryOneGoodsStocks";
    public P_HH_QueryOneGoodsStocks(param param)
    {
        parames = param;
    }

    private SqlParameter[] GetParam()
    {
        string[] strs = null;
        // The version check runs on every call. Price and Qty are sent as text from
        // decimal.ToString(), which formats them with the current culture.
        if (App.softVertion == MobileClassLibrary.SoftVersion.hh2005)
            strs = new string[] {
               parames.Mode,
                parames.Ktypeid,
                parames.Ptypeid,
                parames.Price.ToString(),
                parames.Jobnumber,
                parames.Factorydate,
                parames.Date,
                parames.Operatorid
        };
        else
            strs = new string[] {
               parames.Mode,
                parames.Ktypeid,
                parames.Ptypeid,
                parames.Price.ToString(),
                parames.Jobnumber,
                parames.Factorydate,
                parames.Goodsorder,
                parames.Qty.ToString(),
                parames.Date,
                parames.Operatorid
        };
        // The position of each value in strs is significant, so the two layouts above must keep
        // their order.
        SqlParameter[] Params = Procedure.GetParameterAddWithValue(ProcedureName, strs);
        return Params;
    }

    /// <summary>
    /// Builds fresh parameters on every call, so one instance can be executed repeatedly.
    /// </summary>
    public DataTable Exec()
    {
        SqlParameter[] Params = GetParam();
        DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, Params);//执行存储过程
        return dt;
    }

    /// <summary>
    /// Plain value holder. Unset strings stay null and unset decimals stay 0, and those defaults
    /// are what GetParam sends.
    /// </summary>
    public class param
    {
        string mode;
        string ktypeid;
        string ptypeid;
        decimal price;
        string jobnumber;
        string factorydate;
        string goodsorder;
        decimal qty;
        string date;
        string operatorid;
        public string Operatorid
        {
            get { return operatorid; }
            set { operatorid = value; }
        }
        public string Date
        {
            get { return date; }
            set { date = value; }
        }
        public decimal Qty
        {
            get { return qty; }
            set { qty = value; }
        }
        public string Goodsorder
        {
            get { return goodsorder; }
            set { goodsorder = value; }
        }
        public string Factorydate
        {
            get { return factorydate; }
            set { factorydate = value; }
        }
        public string Jobnumber
        {
            get { return jobnumber; }
            set { jobnumber = value; }
        }
        public string Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public string Ktypeid
        {
            get { return ktypeid; }
            set { ktypeid = value; }
        }
        public string Ptypeid
        {
            get { return ptypeid; }
            set { ptypeid = value; }
        }
        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }
    }

}
