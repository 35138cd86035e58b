/// <summary>
/// Plain data holder with five string values (Ptypeid, Price, Billtype, Btypeid, Ktypeid) and an
/// int Unitcode, and no logic of its own; each value stays null or zero until set, and Price and
/// Billtype are text, not numbers.
/// </summary>
public class HH2005UnitArgs
{
    private string _Ptypeid;
    private string _Price;
    private string _Billtype;
    private string _Btypeid;
    private string _Ktypeid;
    private int _Unitcode;
	public HH2005UnitArgs()
	{
		
	}
    public string Ptypeid
    {
        get { return _Ptypeid; }
        set { _Ptypeid = value; }
    }
    public string Price
    {
        get { return _Price; }
        set { _Price = value; }
    }
    public string Billtype
    {
        get { return _Billtype; }
        set { _Billtype = value; }
    }
    public string Btypeid
    {
        get { return _Btypeid; }
        set { _Btypeid = value; }
    }
    public string Ktypeid
    {
        get { return _Ktypeid; }
        set { _Ktypeid = value; }
    }
    public int Unitcode
    {
        get { return _Unitcode; }
        set { _Unitcode = value; }
    }
}
