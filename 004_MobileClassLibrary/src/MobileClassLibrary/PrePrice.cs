/*
 * Default preset price choice; Price1 is an alias with the same value, 1.
 */
namespace MobileClassLibrary
{
    /// <summary>
    /// 预设默认价格
    /// </summary>
    public enum PrePrice
    {
        DefaultPrePrice=1,
        Price1 = DefaultPrePrice
    }
}
