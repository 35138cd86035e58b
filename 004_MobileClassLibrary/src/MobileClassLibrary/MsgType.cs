namespace MobileClassLibrary
{
    /// <summary>
    /// error is -1, so the remaining members count up from 0 in declared order.
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// 错误消息
        /// </summary>
        error = -1,
        /// <summary>
        /// 正式账套超期且截止日期大于当前日期异常消息
        /// </summary>
        formaldaypass,
        /// <summary>
        /// 正式账套超期且截止日期小于当前日期异常消息
        /// </summary>
        formaldayless,
        /// <summary>
        /// 正式账套消息
        /// </summary>
        formalable,
        /// <summary>
        /// 本够年限账套消息
        /// </summary>
        olduser,
        /// <summary>
        /// 试用账套超过次数且截止日期大于当前日期异常消息
        /// </summary>
        trialnumpass,
        /// <summary>
        /// 试用账套超过次数且截止日期小于当前日期异常消息
        /// </summary>
        trialdaypass,
        /// <summary>
        /// 试用账套消息
        /// </summary>
        trialable,
        /// <summary>
        /// 试用账套消息-次数黄色预警
        /// </summary>
        trialnumless,
        /// <summary>
        /// 试用账套消息-天数黄色预警
        /// </summary>
        trialdaysless,
        /// <summary>
        /// 未注册用户
        /// </summary>
        notRegisterUser
    }
}
