namespace Model
{
    /// <summary>
    /// BtypeControl 列表中选中的往来单位（客户或供应商），Price 为其预设价格的字段名
    /// </summary>
    public class BaseBtype
    {
        private string _typeid;

        public string TypeID
        {
            get { return _typeid; }
            set { _typeid = value; }
        }

        private string _usercode;

        public string UserCode
        {
            get { return _usercode; }
            set { _usercode = value; }
        }

        private string _fullname;

        public string FullName
        {
            get { return _fullname; }
            set { _fullname = value; }
        }

        private string _price;

        /// <summary>
        /// Price is kept as text because it names a field. The amount must be read from that field
        /// of the row in use.
        /// </summary>
        public string Price
        {
            get { return _price; }
            set { _price = value; }
        }
    }
}
