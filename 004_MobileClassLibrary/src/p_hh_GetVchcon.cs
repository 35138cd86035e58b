/*
 * Runs the p_hh_GetVchcon procedure with a single @nVchtype parameter taken from GetVchcon's
 * argument and returns its result table.
 */
using DBUtility;
using System.Data.SqlClient;
using System.Data;

public class p_hh_GetVchcon
{
    private const string produceName = "p_hh_GetVchcon";
    public p_hh_GetVchcon()
    {    
    
    }

    public DataTable GetVchcon(string Vchtype)
    {
        SqlParameter[] para = new SqlParameter[1];
        para[0] = new SqlParameter("@nVchtype",Vchtype);
        return DbHelperSQL.ProductDbHelper().RunProdtable(produceName,para);
    }
        
}
