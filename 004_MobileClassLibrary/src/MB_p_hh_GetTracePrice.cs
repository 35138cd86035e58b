/*
 * Calls the MB_p_hh_GetTracePrice stored procedure to look up a traced price and discount for a
 * product, bill type, Btypeid and unit index. The caller fills a param object and passes it to the
 * constructor. Exec then builds the SQL parameters, runs the procedure and returns a Hashtable
 * whose "price" and "discount" entries come from the two output parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using DBUtility;
public class MB_p_hh_GetTracePrice
{

    param _param = new param();
    const string ProcedureName = "MB_p_hh_GetTracePrice";

    public MB_p_hh_GetTracePrice(param paramss)
    {
        _param = paramss;
    }

    public class param
    {
        public param() { }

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

        private string ptypeid;
        public string Ptypeid
        {
            get { return ptypeid; }
            set { ptypeid = value; }
        }

        int billtype;
        string btypeid;
        int unitindex;
    }

    private SqlParameter[] GetParam()
    {
        // Order matters: Exec reads the outputs at indexes 5 and 6, so the two output parameters
        // must stay last. @istraceprice comes from App.LoginUser, not from param.
        SqlParameter[] parameters ={
                                 new SqlParameter("@szPtypeId",_param.Ptypeid),
                                    new SqlParameter("@nVchtype",_param.Billtype),
                                     new SqlParameter("@szBtypeId",_param.Btypeid),
                                       new SqlParameter("@nUCode",_param.Unitindex),
                                  new SqlParameter("@istraceprice",App.LoginUser.HasPriceTrack ? 1 : 0),
                              new SqlParameter("@dTracePrice", SqlDbType.Decimal,18,ParameterDirection.Output,true,18,4,"",DataRowVersion.Default,null),
                                    new SqlParameter("@dTraceDiscount", SqlDbType.Decimal,18,ParameterDirection.Output,true,18,4,"",DataRowVersion.Default,null)
                                 };
        return parameters;
    }

    public Hashtable Exec()
    {
        SqlParameter[] parameters = GetParam();
        DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, parameters);
        Hashtable ht = new Hashtable();
        // Read after the call, when the output parameters hold what the procedure set.
        ht.Add("price", parameters[5]==null?"0":parameters[5].Value);
        ht.Add("discount", parameters[6] == null ? "0" : parameters[6].Value);
        return ht;
    }
}
