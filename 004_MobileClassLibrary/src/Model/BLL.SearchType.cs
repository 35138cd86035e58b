/*
 * Declares the base class for search conditions and a subclass, SearchBtype, that adds more
 * fields. Every member is a plain string property with no checks, including page number and page
 * size, so numeric values are passed and stored as text. SearchMore and SearchPtype in the same
 * namespace also build on BaseSearch.
 */
using MobileClassLibrary;
using System.Data.SqlClient;

/// <summary>
/// BLL_SearchType 的摘要说明
/// </summary>
namespace Model
{
    /// <summary>
    /// 搜索基类
    /// </summary>
    public class BaseSearch
    {
        private string _parid;
        private string _intPageNo;
        private string _intPageSize;
        private string _chvOperatorID;
        private string _searchMode;
        private string _searchValue;
        private string _btype;

        public string Btype
        {
            get { return _btype; }
            set { _btype = value; }
        }
        public string Parid
        {
            get { return _parid; }
            set { _parid = value; }
        }
        /// <summary>
        /// Holds the page number as text. Web_SearchOneP60 trims it and falls back to "1" when it
        /// is null or empty.
        /// </summary>
        public string intPageNo
        {
            get { return _intPageNo; }
            set { _intPageNo = value; }
        }
        /// <summary>
        /// Holds the page size as text. Web_SearchOneP60 does not read it and passes a fixed "14"
        /// instead.
        /// </summary>
        public string intPageSize
        {
            get { return _intPageSize; }
            set { _intPageSize = value; }
        }
        /// <summary>
        /// Backed by the field _chvOperatorID, and passed to Web_SearchOneP as the operator
        /// argument.
        /// </summary>
        public string OperatorID
        {
            get { return _chvOperatorID; }
            set { _chvOperatorID = value; }
        }
        public string SearchMode
        {
            get { return _searchMode; }
            set { _searchMode = value; }
        }
        public string SearchValue
        {
            get { return _searchValue; }
            set { _searchValue = value; }
        }
    }

    /// <summary>
    /// V3定制
    /// 
    /// </summary>
    public class SearchBtype : BaseSearch
    {
        private string _fullname;
        private string _usercode;
        private string _typeid;
        private string _searchtype;
        private string _searchbtype;
        private string _billtype;
        private string _chvKTypeName;
        private string _zttype;
        private string _pagemode;

        public string PageMode
        {
            get { return _pagemode; }
            set { _pagemode = value; }
        }

        public string ZTtype
        {
            get { return _zttype; }
            set { _zttype = value; }
        }
        public string FullName
        {
            get { return _fullname; }
            set { _fullname = value; }
        }
        public string UserCode
        {
            get { return _usercode; }
            set { _usercode = value; }
        }
        public string TypeID
        {
            get { return _typeid; }
            set { _typeid = value; }
        }
        public string chvKTypeName
        {
            get { return _chvKTypeName; }
            set { _chvKTypeName = value; }
        }
        /// <summary>
        /// SearchBtype declares its own BillType and SearchType with separate backing fields,
        /// independent of SearchMore's properties of the same names.
        /// </summary>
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
    }
}
