/*
 * Serializable model that extends BaseReg with five string values for a registration record: code,
 * registration date, remaining days, user count and end date. All are held as text, so any date or
 * number parsing is left to the code that fills or reads them.
 */
using System;
namespace Model
{
	/// <summary>
	/// 公共的充值模型
	/// </summary>
	[Serializable]
	public class BaseRecharge : BaseReg
	{
	
        private string _registdate;
        private string _remainday;
        /// <summary>
        /// Kept as a string, unlike the int App.UserCount, so that value must be converted before
        /// it is assigned here.
        /// </summary>
        private string _usercount;
        private string _enddate;
        private string _registnum;


        /// <summary>
        /// 注册码
        /// </summary>
        public string RegistNum
        {
            set { _registnum = value; }
            get { return _registnum; }
        }
		/// <summary>
		/// 注册日期
		/// </summary>
		public string RegistDate
		{
			set{ _registdate=value;}
			get{return _registdate;}
		}
		/// <summary>
		/// 剩余天数
		/// </summary>
		public string RemainDay
		{
			set{ _remainday=value;}
			get{return _remainday;}
		}
		/// <summary>
		/// 账套使用用户数
		/// </summary>
		public string UserCount
		{
			set{ _usercount=value;}
			get{return _usercount;}
		}
		/// <summary>
		/// 用户期限
		/// </summary>
		public string EndDate
		{
			set{ _enddate=value;}
			get{return _enddate;}
		}
	}
}
