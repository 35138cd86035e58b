namespace MobileClassLibrary
{
    /// <summary>
    /// 账套类型
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// 试用户
        /// </summary>
        trial,
        /// <summary>
        /// 本够年限账套
        /// </summary> 
        old,
        /// <summary>
        /// 正式用户
        /// </summary>
        normal,
        Trial = trial
    }
}
