/// <summary>
/// 商品查询方式，对应 SelBaseInfo 的 mode：0 按录入码，1 按全名或拼音码
/// </summary>
public enum QueryMode
{
    VagueQuery = 0,
    MoreAccurateQuery = 1
}
