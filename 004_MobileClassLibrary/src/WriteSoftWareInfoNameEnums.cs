/// <summary>
/// ZT.WriteSoftWareInfo 写入 Message.xml 的内容：软件版本，或注册信息
/// </summary>
public enum WriteSoftWareInfoNameEnums
{
    SoftVersion = 0,
    RegInfo = 1
}
