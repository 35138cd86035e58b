/*
 * Runs the MB_InsertDate procedure with six SearchDate values, each passed through Encrypt.Encode,
 * and returns the first row of its Mb_StartEnddate result with every cell passed through
 * Encrypt.Decode. GetParam builds the parameter set, GetLimit runs it and DecodeResult decodes the
 * row; the constructor's SearchDate replaces the field's default instance.
 */
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DBUtility ;


/// <summary>
///连锁本部 更新日期 类
/// </summary>
public class MB_InsertDate
{
    static string ProcedureName="MB_InsertDate";
	public MB_InsertDate(SearchDate sd)
	{
        this.searchdate = sd;
	}
    private SearchDate searchdate = new SearchDate();

    public System.Data.SqlClient.SqlParameter[] GetParam()
    {
        string[] array = new string[] 
        { 
            Encrypt.Encode(searchdate.BeginDate),
            Encrypt.Encode(searchdate.EndDate),
            Encrypt.Encode(searchdate.LimitDay),
            Encrypt.Encode(searchdate.BillCount),
            Encrypt.Encode(searchdate.UserCount),
            Encrypt.Encode(searchdate.Rounding)
        };
        var proc = Procedure.GetParameterAddWithValue(ProcedureName, array);

        return proc;
    }

    /// <summary>
    /// 得到接口获取的开始日,结束日和限制天数
    /// </summary>
    /// <returns></returns>
    public DataRow GetLimit()
    {
        var proc = GetParam();
        //取出加密后的数据
        DataSet ds = DbHelperSQL.ProductDbHelper().RunProcedure(ProcedureName, proc, "Mb_StartEnddate");
        DataTable dt = ds.Tables["Mb_StartEnddate"];
        DataRow dr = DecodeResult(dt);
        return dr;
    }
    /// <summary>
    /// 将接口取出的数据解密
    /// </summary>
    /// <param name="dt"></param>
    private DataRow DecodeResult(DataTable dt)
    {
        //创建表格
        DataTable myDt = new DataTable();
        // Columns are added by name only, so they are string-typed and the decoded values stay
        // text.
        foreach (DataColumn dc in dt.Columns)
        {
            myDt.Columns.Add(dc.ColumnName);
        }
        DataRow dr = myDt.NewRow();
        for (int col = 0; col < dt.Columns.Count; col++)
        {
            // Only the first row is read; an empty result table makes Rows[0] throw.
            dr[col] = Encrypt.Decode(dt.Rows[0][col].ToString());
        }
        return dr;
    }
}
