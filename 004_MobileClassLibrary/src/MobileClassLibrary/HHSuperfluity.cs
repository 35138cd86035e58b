/*
 * Extra fields: mnemonic code is 0 and retail total is 1.
 */
namespace MobileClassLibrary
{
    public enum HHSuperfluity
    {
        /// <summary>助记符</summary>
        assistant = 0,
        /// <summary>零售总价</summary>
        RetailTotal = 1
    }


}
