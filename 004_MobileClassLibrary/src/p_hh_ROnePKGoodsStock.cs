/// <summary>
/// Fetches batch stock rows by running the stored procedure p_hh_ROnePKGoodsStock for the Ptypeid
/// and Ktypeid held in a param object. The constructor stores that object. GetBatch builds the
/// positional arguments from it and from the logged-in user's TypeId, then returns the resulting
/// DataTable.
/// </summary>
public class p_hh_ROnePKGoodsStock
{
    #region private
    private param _param;
    #endregion

    #region 构造函数
    public p_hh_ROnePKGoodsStock(param paramss)
    {
        _param = paramss;
    }
    #endregion
    #region 参数
    private System.Data.SqlClient.SqlParameter[] GetParam()
    {
        // Positions are fixed: the first two are the constants "R" and "GoodsStocks", and empty
        // strings fill the unused slots. The user's TypeId is read on each call, so a new login
        // affects later calls.
        string[] parachar = new string[] { "R", "GoodsStocks", _param.Ptypeid, "", _param.Ktypeid, "", App.LoginUser.TypeId};
        System.Data.SqlClient.SqlParameter[] paras = Procedure.GetParameterAddWithValue(ProcedureName, parachar);
        return paras;
    }
    #endregion
    #region 获取批次
    public System.Data.DataTable GetBatch()
    {
        System.Data.SqlClient.SqlParameter[] pa = GetParam();
        System.Data.DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, pa);
        return dt;
    }
    #endregion
    private static string ProcedureName = "p_hh_ROnePKGoodsStock";
    /// <summary>
    /// Plain holder for the two IDs. Both are null until set and go to the procedure as given.
    /// </summary>
    public class param
    {
        #region 参数属性
        private string ptypeid;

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
        private string ktypeid;

        #endregion
    }
}
