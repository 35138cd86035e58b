/*
 * Runs the stored procedure MB_pp_GetTracePrice to get a traced price and discount for one
 * product. A caller fills a nested param object and passes it to the constructor, then calls Exec.
 * Exec builds seven SQL parameters, runs the procedure through the product database helper and
 * copies the two output parameters into a Hashtable under the keys "price" and "discount".
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;

#region 商品核心
public class MB_pp_GetTracePrice
{
    private static string ProcedureName = "MB_pp_GetTracePrice";
    /// <summary>
    /// The constructor replaces this default instance with the caller's object.
    /// </summary>
    private param _param = new param();
    public MB_pp_GetTracePrice(param paramss)
    {
        this._param = paramss;
    }

    private SqlParameter[] GetParam()
    {
        // Exec reads the outputs by position 5 and 6, so adding a parameter before them changes
        // which values are returned; @istraceprice is 1 only when the logged-in user has
        // HasPriceTrack true, and it needs App.LoginUser to be set.
        SqlParameter[] parameters ={
                                    new SqlParameter("@szPtypeId",_param.Ptypeid),
                                    new SqlParameter("@nVchtype",_param.Billtype),
                                    new SqlParameter("@szBtypeId",_param.Btypeid),
                                    new SqlParameter("@nUCode",_param.Unitindex),
                                    new SqlParameter("@istraceprice",(App.LoginUser.HasPriceTrack==true? 1:0)),
                                    new SqlParameter("@dTracePrice", SqlDbType.Decimal,18,ParameterDirection.Output, true, 18, 4,"",DataRowVersion.Default, null),
                                    new SqlParameter("@dTraceDiscount", SqlDbType.Decimal,18,ParameterDirection.Output, true, 18, 4,"", DataRowVersion.Default, null)
                                  };

        return parameters;
    }

    /// <summary>
    /// 执行
    /// </summary>
    public Hashtable Exec()
    {
        SqlParameter[] p = GetParam();
        DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(MB_pp_GetTracePrice.ProcedureName,p);

        Hashtable ht = new Hashtable();        

        // Each value is whatever the procedure wrote to the decimal output (precision 18, scale
        // 4), stored as returned.
        ht.Add("price",p[5]==null?"0":p[5].Value);
        ht.Add("discount", p[6] == null ? "0" : p[6].Value);

        return ht;
    }

    #region Model
    /// <summary>
    /// Inputs for one lookup; Billtype and Unitindex default to 0 and the two ids to null if not
    /// set.
    /// </summary>
    public class param
    {
        private string ptypeid;
        private int billtype;
        private string btypeid;
        private int unitindex;

        public string Btypeid
        {
            get { return btypeid; }
            set { btypeid = value; }
        }

        public int Unitindex
        {
            get { return unitindex; }
            set { unitindex = value; }
        }

        public int Billtype
        {
            get { return billtype; }
            set { billtype = value; }
        }


        public string Ptypeid
        {
            get { return ptypeid; }
            set { ptypeid = value; }
        }


    }
    #endregion
}
#endregion
