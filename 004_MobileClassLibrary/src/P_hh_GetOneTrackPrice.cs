/*
 * Calls the p_hh_GetOneTrackPrice stored procedure on the product database for one goods item,
 * bill type, partner and unit index, and returns its two output values in a Hashtable. A caller
 * fills a nested param object, passes it to the constructor and calls Exec. GetParam builds a
 * fresh SqlParameter array from that object on each call, with positions 4 and 5 declared as
 * Output decimals of precision 18 and scale 4.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using ProductCommon;

public  class p_hh_GetOneTrackPrice
{
    private static string ProcedureName = "p_hh_GetOneTrackPrice";
    /// <summary>
    /// The constructor replaces this initial object with its argument, so a null argument leaves
    /// _param null and GetParam throws NullReferenceException.
    /// </summary>
    private param _param = new param();

    public p_hh_GetOneTrackPrice(param paramss)
    {
        
        _param = paramss;
    }
    private SqlParameter[] GetParam()
    {


        SqlParameter[] parameters ={  new SqlParameter("@szPtypeId",_param.Ptypeid),
                                      new SqlParameter("@nVchtype",_param.Billtype) ,
                                      new SqlParameter("@szBtypeId",_param.Btypeid),
                                      new SqlParameter("@nUCode",_param.Unitindex) ,
                                      new SqlParameter("@dTracePrice",SqlDbType.Decimal,18,ParameterDirection.Output,true,18,4,"",DataRowVersion.Default,null) ,
                                      new SqlParameter("@dTraceDiscount",SqlDbType.Decimal,18,ParameterDirection.Output,true,18,4,"",DataRowVersion.Default,null)
                                     };
        return parameters;
    }
    public Hashtable Exec()
    {
        SqlParameter[] parameters = GetParam();
        DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, parameters);
        Hashtable ht = new Hashtable();
        // The results come from the parameters at positions 4 and 5, stored under the keys "price"
        // and "discount"; the table returned by RunProdtable is not read.
        ht.Add("price", parameters[4] == null ? "0" : parameters[4].Value);
        ht.Add("discount", parameters[5] == null ? "0" : parameters[5].Value);
        return ht;
    }


    /// <summary>
    /// Holds the four procedure inputs. The ints start at 0 and the strings at null until set, and
    /// GetParam sends them exactly as given.
    /// </summary>
    public class param
    {
        private string ptypeid;//商品编码
        private int billtype;
        private string btypeid;//供应商编码
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string Btypeid
        {
            get { return btypeid; }
            set { btypeid = value; }
        }

        private int unitindex;//辅助单位

        public int Unitindex
        {
            get { return unitindex; }
            set { unitindex = value; }
        }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int Billtype
        {
            get { return billtype; }
            set { billtype = value; }
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string Ptypeid
        {
            get { return ptypeid; }
            set { ptypeid = value; }
        }
    }

}
