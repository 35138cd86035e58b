/*
 * Carries the arguments for checking or unchecking a bill as string properties, which
 * Gp_UnCheckBillV3 reads when it builds procedure parameters. Most properties simply store and
 * return their value. BillIndexType instead derives its value from BillType, so BillType has to be
 * set before it.
 */
using System;

/// <summary>
/// CheckV3 的摘要说明
/// </summary>
public class CheckV3
{

    private string operatorID;
    private string billType;
    private string billId;
    private string audExplain;
    private string audStat;
    private string startDate;
    private string endDate;
    private string billIndexType;
    private string ifAudit;
    /// <summary>
    /// 是否是新版本
    /// </summary>
    private bool Is41;

    public CheckV3()
    {
    }
    public bool Is411
    {
        get { return Is41; }
        set { Is41 = value; }
    }
    public string OperatorID
    {
        get
        {
            return operatorID;
        }
        set
        {
            operatorID = value;
        }
    }

    public string BillType
    {
        get
        {
            return billType;
        }
        set
        {
            billType = value;
        }
    }
    public string BillId
    {
        get
        {
            return billId;
        }
        set
        {
            billId = value;
        }
    }
    public string AudExplain
    {
        get
        {
            return audExplain;
        }
        set
        {
            audExplain = value;
        }
    }
    public string AudStat
    {
        get
        {
            return audStat;
        }
        set
        {
            audStat = value;
        }
    }
    public string StartDate
    {
        get
        {
            return startDate;
        }
        set
        {
            startDate = value;
        }
    }
    public string EndDate
    {
        get
        {
            return endDate;
        }
        set
        {
            endDate = value;
        }
    }
    public string BillIndexType
    {
        get
        {
            return billIndexType;
        }
        set
        {
            billIndexType = value;
            // The assigned value is replaced by one chosen from BillType: 300 or 301 give "0", 71,
            // 72, 87 or 88 give "1", and anything else gives "2". A null BillType converts to 0
            // and so gives "2". A non-numeric BillType makes Convert.ToInt32 throw
            // FormatException.
            switch (Convert.ToInt32(BillType))
            {
                case 300:
                case 301:
                    billIndexType = "0";
                    break;
                case 71:
                case 72:
                case 87:
                case 88:
                    billIndexType = "1";
                    break;
                default:
                    billIndexType = "2";
                    break;
            }
        }
    }
    public string IfAudit
    {
        get
        {
            return ifAudit;
        }
        set
        {
            ifAudit = value;
        }
    }
}
