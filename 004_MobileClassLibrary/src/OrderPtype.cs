/*
 * Order-line product that adds a stock quantity, prices, a cost budget and a factory date to
 * PType, all as strings set by callers.
 */
using MobileClassLibrary;

/// <summary>
///OrderPtype 的摘要说明
/// </summary>
public class OrderPtype : PType
{
    private string stockQty;
    private string prePrice4;
    private string preTotal;
    /// <summary>
    /// Backs Price1 and is its own field, separate from the private field behind PType's Price, so
    /// Price and Price1 can hold different values.
    /// </summary>
    private string price;
    private string outFactoryDate;
    public string StockQty
    {
        get
        {
            return stockQty;
        }
        set
        {
            stockQty = value;
        }
    }
    /// <summary>
    /// 实际保本价
    /// </summary>
    public string PrePrice4
    {
        get
        {
            return prePrice4;
        }
        set
        {
            prePrice4 = value;
        }
    }
    /// <summary>
    /// 预算成本
    /// </summary>
    public string PreTotal
    {
        get
        {
            return preTotal;
        }
        set
        {
            preTotal = value;
        }
    }

    public string Price1
    {
        get
        {
            return price;
        }

        set
        {
            price = value;
        }
    }

    public string OutFactoryDate
    {
        get
        {
            return outFactoryDate;
        }

        set
        {
            outFactoryDate = value;
        }
    }

    public OrderPtype()
    {
    }
}
