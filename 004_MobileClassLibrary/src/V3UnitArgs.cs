/// <summary>
/// Groups five string values (Ptypeid, Price, Billtype, Btypeid, Ktypeid) and the integer Unitcode
/// as plain get/set properties with no checks; Price is kept as a string, strings default to null
/// and Unitcode to 0.
/// </summary>
public class V3UnitArgs
{
    private string _Ptypeid;
    private string _Price;
    private string _Billtype;
    private string _Btypeid;
    private string _Ktypeid;
    private int _Unitcode;
    public V3UnitArgs()
    { 
    }
    public string Ptypeid
    {
        set { _Ptypeid = value; }
        get { return _Ptypeid; }
    }
    public string Price
    {
        set { _Price = value; }
        get { return _Price; }
    }
    public string Billtype
    {
        set { _Billtype = value; }
        get { return _Billtype; }
    }
    public string Btypeid
    {
        set { _Btypeid = value; }
        get { return _Btypeid; }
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
