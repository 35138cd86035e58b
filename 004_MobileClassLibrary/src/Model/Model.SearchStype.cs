/*
 * Holds the sales report search settings that SearchStype adds to SearchMore: a page mode, a bill
 * name and a ZTtype code. Each is a plain string property over a private field, with no checking.
 */
namespace Model
{
    /// <summary>
    /// [数据实体]销售报表
    /// </summary>
    public class SearchStype : SearchMore
    {
        public SearchStype() { }

        /// <summary>
        /// All three backing fields stay null until they are set.
        /// </summary>
        string _pagemode;
        public string PageMode
        {
            get
            {
                return _pagemode;
            }
            set
            {
                _pagemode = value;
            }
        }

        string _billname;
        public string BillName
        {
            get
            {
                return _billname;
            }
            set
            {
                _billname = value;
            }
        }

        string _zttype;
        /// <summary>
        /// 按客户查询（='3'） 按商品查询（商品<>'3'）3 按客户销售(业务员销售) 6按客户按业务员类型统计 7按商品按业务员类型统计
        /// </summary>
        public string ZTtype
        {
            get
            {
                return _zttype;
            }
            set
            {
                _zttype = value;
            }
        }
    }
}
