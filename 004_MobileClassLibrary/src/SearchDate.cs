/*
 * Holds search and limit settings as text: a begin date, an end date, LimitDay, BillCount,
 * UserCount, CheckState, DogNum and Rounding. Each property is a plain get/set with no conversion.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class SearchDate
{
    
    private string begindate;
    private string enddate;
    private string limitday;
    private string billcount;
    private string usercount;
    private string checkstate;
    private string dognum;
    private string rounding;

    public string Rounding
    {
        get { return rounding; }
        set { rounding = value; }
    }
    public string DogNum
    {
        get { return dognum; }
        set { dognum = value; }
    }
	/// <summary>
	/// Both dates are strings, so nothing here checks that either one parses or that the begin date
	/// comes before the end date.
	/// </summary>
	public string BeginDate
	{
		get { return begindate ; }
		set { begindate = value; }
	}
    public string EndDate
    {
        get { return enddate; }
        set { enddate = value; }
    }

    /// <summary>
    /// These counts are strings as well, so callers must convert them before comparing or doing
    /// arithmetic.
    /// </summary>
    public string LimitDay
    {
        get { return limitday; }
        set { limitday = value; }
    }
    public string BillCount
    {
        get { return billcount; }
        set { billcount = value; }
    }
    public string UserCount
    {
        get { return usercount; }
        set { usercount = value; }
    }
    public string CheckState
    {
        get { return checkstate; }
        set { checkstate = value; }
    }
}
