/*
 * Holds product-category data as five string properties. Each property is a plain get and set over
 * its own private field. No value is checked or converted, so null and empty strings pass through
 * unchanged.
 */
namespace Model
{
    /// <summary>
    /// 产品类别 Model
    /// </summary>
    public class BaseStype
    {
        #region 数据模型成员
        /// <summary>
        /// All five fields stay null until their property is set.
        /// </summary>
        private string _parid;
        private string _typeid;
        private string _usercode;
        private string _fullname;
        private string _barcode;

        /// <summary>
        /// 父类节点ID
        /// </summary>
        public string Parid
        {
            get { return _parid; }
            set { _parid = value; }
        }

        /// <summary>
        /// 类别ID
        /// </summary>
        public string TypeID
        {
            get { return _typeid; }
            set { _typeid = value; }
        }

        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode
        {
            get { return _usercode; }
            set { _usercode = value; }
        }

        /// <summary>
        /// 品名
        /// </summary>
        public string FullName
        {
            get { return _fullname; }
            set { _fullname = value; }
        }

        /// <summary>
        /// 条码ID
        /// </summary>
        public string BarCode
        {
            get { return _barcode; }
            set { _barcode = value; }
        }

        #endregion
    }
}
