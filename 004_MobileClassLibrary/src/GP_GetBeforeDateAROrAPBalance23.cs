/*
 * Runs the GP_GetBeforeDateAROrAPBalance23 stored procedure with caller-supplied filter values and
 * returns its single decimal output. The caller fills a ProParameter and assigns it to PParams.
 * Exec then has GetParam build seven SQL parameters from those properties, runs the procedure
 * through DbHelperSQL, and copies the output into a Hashtable under the key "PreTotal".
 */
using System;
using System.Data;
using DBUtility;
using System.Data.SqlClient;
using System.Collections;

public class GP_GetBeforeDateAROrAPBalance23
{
    public class ProParameter
    {
        string _operator;                              //操作员
        int _customorsupplier;
        string _startdate;
        string _btypeid;
        string _etypeid;
        int _showzero;

        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }
        public int CustomOrSupplier
        {
            get { return _customorsupplier; }
            set { _customorsupplier = value; }
        }
        public string Startdate
        {
            get { return _startdate; }
            set { _startdate = value; }
        }
        public string Btypeid
        {
            get { return _btypeid; }
            set { _btypeid = value; }
        }
        public string Etypeid
        {
            get { return _etypeid; }
            set { _etypeid = value; }
        }
        public int ShowZero
        {
            get { return _showzero; }
            set { _showzero = value; }
        }


    }
    static string ProcedureName = "GP_GetBeforeDateAROrAPBalance23";
    /// <summary>
    /// Must be assigned before Exec, because GetParam reads every input value from it.
    /// </summary>
    ProParameter pparams;


    public GP_GetBeforeDateAROrAPBalance23()
    {

    }
    public ProParameter PParams
    {
        set { pparams = value; }
        get { return pparams; }
    }

    private SqlParameter[] GetParam()
    {
        // The output parameter must stay at index 6, since Exec reads the result by that position.
        // It is a nullable decimal with precision 18 and scale 4.
        SqlParameter[] Params = new SqlParameter[]{
				   new SqlParameter("@OperatorID", PParams.Operator),     //操作员
                new SqlParameter("@nType", PParams.CustomOrSupplier),
                new SqlParameter("@StartDate", PParams.Startdate),
                new SqlParameter("@BtypeID", PParams.Btypeid),          //客户
                new SqlParameter("@ETypeId", PParams.Etypeid),          //部门
                new SqlParameter("@showZero", PParams.ShowZero),        //显示为0
                new SqlParameter("@PreTotal", SqlDbType.Decimal, 18, ParameterDirection.Output, true, 18, 4, "", DataRowVersion.Default, null)
			    };
        return Params;
    }

    public Hashtable Exec()
    {
        SqlParameter[] Params = GetParam();
        // Whatever this call returns is discarded; only the output parameter is read afterwards.
        DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, Params);//执行存储过程
        Hashtable NeedReturnValue = new Hashtable();                             //非查询返回数据
        NeedReturnValue.Add("PreTotal", Params[6] == null ? "0" : Params[6].Value);

        return NeedReturnValue;
    }
}
