/*
 * Carries the inputs of a query condition as plain get/set properties: an account-set type, a bill
 * type, new and old condition strings, three BaseObject references, a bill date, a membership card
 * number, a mode and a barcode. No property validates or derives anything except vipCode, which
 * reads through vipCardCode, so the properties can be set in any order.
 */
using System;

namespace MobileClassLibrary
{
    public class PtypeCondition
    {

        private AccountTtype _ztType;
        private string _billtype;
        private string _con;
        private string _oldData;
        /// <summary>
        /// These three references stay null until assigned, so readers must check them before using
        /// them.
        /// </summary>
        private BaseObject _btype;
        private BaseObject _ktype;
        private BaseObject _etype;
        /// <summary>
        /// If it is never set, this holds DateTime.MinValue, because DateTime is a value type.
        /// </summary>
        private DateTime _billDate;
        private string _vipCardCode;
        private int _mode;
        private string _barCode;

        /// <summary>
        /// Leaves every field at its default: null strings and references, 0 for mode and
        /// DateTime.MinValue for billDate.
        /// </summary>
        public PtypeCondition()
        { }

        /// <summary>
        /// 帐套类型
        /// </summary>
        public AccountTtype ztType
        {
            get { return _ztType; }
            set { _ztType = value; }
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string billtype
        {
            get { return _billtype; }
            set { _billtype = value; }
        }

        /// <summary>
        ///新的条件
        /// </summary>
        public string con
        {
            get { return _con; }
            set { _con = value; }
        }

        /// <summary>
        /// 旧的条件
        /// </summary>
        public string oldData
        {
            get { return _oldData; }
            set { _oldData = value; }
        }

        /// <summary>
        /// 往来单位
        /// </summary>
        public BaseObject btype
        {
            get { return _btype; }
            set { _btype = value; }
        }

        /// <summary>
        /// 仓库
        /// </summary>
        public BaseObject ktype
        {
            get { return _ktype; }
            set { _ktype = value; }
        }

        /// <summary>
        /// 员工
        /// </summary>
        public BaseObject etype
        {
            get { return _etype; }
            set { _etype = value; }
        }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime billDate
        {
            get { return _billDate; }
            set { _billDate = value; }
        }

        /// <summary>
        /// This is a read-only alias that goes through vipCardCode, so it always matches that
        /// property's current value and cannot be set by itself.
        /// </summary>
        public string vipCode
        {
            get { return vipCardCode; }
        }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string vipCardCode
        {
            get { return _vipCardCode; }
            set { _vipCardCode = value; }
        }

        /// <summary>
        /// 1为进货模式 2为销售模式
        /// </summary>
        public int mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// 商品条码
        /// </summary>
        public string barCode
        {
            get { return _barCode; }
            set { _barCode = value; }
        }


    }


}
