namespace MobileClassLibrary
{
    /// <summary>
    /// Values are bill type codes, for example 11 for a sales bill, not a sequence.
    /// </summary>
    public enum PriceTrackType
    {
        /// <summary>
        /// 销售单
        /// </summary>
        SaleBill = 11,
        /// <summary>
        /// 零售单
        /// </summary>
        RetailBill = 12,
        /// <summary>
        /// 采购单
        /// </summary>
        BuyBill=34
    }
}
