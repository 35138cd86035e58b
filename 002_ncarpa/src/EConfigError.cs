using System;

namespace ncarpa
{
    /// <summary>
    /// 提示给用户的错误：Main 只输出其消息，并以 0 退出
    /// </summary>
    public class EConfigError : Exception
    {
        public EConfigError(string message)
            : base(message)
        {
        }
    }
}
