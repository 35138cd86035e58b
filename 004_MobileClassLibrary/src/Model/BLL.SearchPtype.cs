/*
 * Search-condition models for product lookups, built as a chain of classes. BaseSearch holds
 * paging, operator and search value. SearchMore adds FullName, StockName, BillType, SearchType and
 * SearchBtype, and SearchPtype adds a date, an employee name and Vipid. Web_SearchOneP60 reads a
 * SearchPtype and places these properties into the Web_SearchOneP parameters.
 */
namespace Model
{
    /// <summary>
    /// 更多搜索条件
    /// </summary>
    public class SearchMore : BaseSearch
    {
        private string _searchtype;
        private string _searchbtype;
        private string _billtype;
        private string _stockName;
        private string _fullname;

        public string FullName
        {
            get { return _fullname; }
            set { _fullname = value; }
        }
        public string StockName
        {
            get { return _stockName; }
            set { _stockName = value; }
        }
        public string BillType
        {
            get { return _billtype; }
            set { _billtype = value; }
        }
        public string SearchType
        {
            get { return _searchtype; }
            set { _searchtype = value; }
        }
        public string SearchBtype
        {
            get { return _searchbtype; }
            set { _searchbtype = value; }
        }
    }

    /// <summary>
    /// 商品搜索条件
    /// </summary>
    public class SearchPtype : SearchMore
    {
        private string _searchDate;
        private string _searchename;
        private string _vipid;

        public SearchPtype()
        {
        }

        /// <summary>
        /// Inherited values are set through the base properties. Parid, SearchMode, the paging
        /// fields and FullName are left null and must be set separately; an empty intPageNo becomes
        /// page 1 in Web_SearchOneP60.
        /// </summary>
        public SearchPtype(string billtype, string ktypename, string searchtype, string searchbtype, string searchDate, string searchename, string vipid, string searchValue, string operatorID)
        {
            BillType = billtype;
            StockName = ktypename;
            SearchType = searchtype;
            SearchBtype = searchbtype;
            _searchDate = searchDate;
            _searchename = searchename;
            _vipid = vipid;
            SearchValue = searchValue;
            OperatorID = operatorID;
        }

        public string SearchDate
        {
            get { return _searchDate; }
            set { _searchDate = value; }
        }
        public string SearchEName
        {
            get { return _searchename; }
            set { _searchename = value; }
        }
        public string Vipid
        {
            get { return _vipid; }
            set { _vipid = value; }
        }
    }
}
