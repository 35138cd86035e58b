/*
 * Holds six string-typed values: a begin and end date, a day limit, a bill count, a user count and
 * a check state. Each is exposed through a plain get/set property with no validation or
 * conversion, so callers must parse and check these values themselves.
 */
using System.Data.SqlClient;
using DBUtility;

public class BaseLimit
{
    /// <summary>
    /// All six backing fields are strings that stay null until set; nothing in this class turns
    /// them into dates or numbers.
    /// </summary>
    private string begindate;
    private string enddate;
    private string limitday;
    private string billcount;
    private string usercount;
    private string checkstate;

    public string BeginDate
    {
        set
        {
            this.begindate = value;
        }
        get
        {
            return begindate;
        }
    }
    public string EndDate
    {
        set
        {
            this.enddate = value;
        }
        get
        {
            return enddate;
        }
    }
    public string LimitDay
    {
        set
        {
            this.limitday = value;
        }
        get
        {
            return limitday;
        }
    }
    public string BillCount
    {
        set
        {
            this.billcount = value;
        }
        get
        {
            return billcount;
        }
    }
    public string UserCount
    {
        set
        {
            this.usercount = value;
        }
        get
        {
            return usercount;
        }
    }
    public string CheckState
    {
        set
        {
            this.checkstate = value;
        }
        get
        {
            return checkstate;
        }
    }
}
