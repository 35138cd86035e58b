/// <summary>
///SearchHH81And05 的摘要说明
/// </summary>
public class SearchHH81And05
{
	/// <summary>
	/// Each private field backs one property below, and the properties store and return values with
	/// no checks.
	/// </summary>
	private string operatetype;
    public string BillType
    {
        get { return billtype; }
        set { billtype = value; }
    }
	private int vchcode;
    private string operatorid;
    private string lpower;
    private string billtype;
    public string OperateType
    {
        get 
        {
            return operatetype;
        }
        set 
        {
            operatetype = value;
        }
    }
    /// <summary>
    /// 查询的Vchcode
    /// </summary>
    public int VchCode
    {
        get
        {
            return vchcode;
        }
        set
        {
            vchcode = value;
        }
    }
    /// <summary>
    /// 查询操作员
    /// </summary>
    public string Operatorid
    {
        get
        {
            return operatorid;
        }
        set
        {
            operatorid = value;
        }
    }
    /// <summary>
    /// 多少条数据
    /// </summary>
    public string Lpower
    {
        get
        {
            return lpower;
        }
        set
        {
            lpower = value;
        }
    }
	/// <summary>
	/// Assigns nothing, so VchCode reads 0 and every string property reads null until set.
	/// </summary>
	public SearchHH81And05()
	{
	}
}
