/*
 * Audit-related operations, each with its own value from 0 to 6.
 */
namespace MobileClassLibrary
{
    public enum OperateType
    {
        MYAUDIT = 0,
       /// <summary>
        /// 取消审核
        /// </summary>
        CANCELAUDIT = 1,
        DOAUDIT=2,
        // 按名称（ToString）传递，各自取值
        InitialAudit = 3,
        AuditPass = 4,
        Refund = 5,
        审核 = 6
    }
}
