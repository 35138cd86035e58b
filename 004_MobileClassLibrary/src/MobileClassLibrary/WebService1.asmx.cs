/*
 * Defines BaseObject, the shared base for the product, BType, EType and KType records. Its row
 * constructor copies name, type id and user code, then the basic unit if that column exists. Extra
 * units and rates are read only when the logged-in account edition is HHuang. Subclass
 * constructors run after this copy, so they can rely on these fields.
 */
using MobileClassLibrary;
using Model;
using SQLServerDAL;
using System.Management;
using System.Net.NetworkInformation;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Web;
namespace MobileClassLibrary
{
	/// <summary>
	/// BaseObject 的摘要说明
	/// </summary>
	public class BaseObject
	{
		/// <summary>
		/// Never filled from a row; only the Parid setter changes it.
		/// </summary>
		private string parid;//父类型ID
		private string typeId;//父类型ID + 本类型ID
		private string userCode;//编码
		private string fullName;//名称
		private string unit1;//基本单位
		private string unit2;//第二级单位
		private string unit3;//第三级单位
		private decimal unitRate1;//单位折比1
		private decimal unitRate2;//单位折比2

		public BaseObject()
		{
		}
		public BaseObject(DataRow dr)
		{
			CombineBaseInfo(dr);
		}
		#region 属性
		public string Parid
		{
			get
			{
				return parid;
			}
			set
			{
				parid = value;
			}
		}

		public string TypeId
		{
			get
			{
				return typeId;
			}
			set
			{
				typeId = value;
			}
		}

		public string UserCode
		{
			get
			{
				return userCode;
			}
			set
			{
				userCode = value;
			}
		}

		public string FullName
		{
			get
			{
				return fullName;
			}
			set
			{
				fullName = value;
			}
		}

		public string Unit1
		{
			get
			{
				return unit1;
			}
			set
			{
				unit1 = value;
			}
		}

		public string Unit2
		{
			get
			{
				return unit2;
			}
			set
			{
				unit2 = value;
			}
		}

		public string Unit3
		{
			get
			{
				return unit3;
			}
			set
			{
				unit3 = value;
			}
		}

		public decimal UnitRate1
		{
			get
			{
				return unitRate1;
			}
			set
			{
				unitRate1 = value;
			}
		}
		public decimal UnitRate2
		{
			get
			{
				return unitRate2;
			}
			set
			{
				unitRate2 = value;
			}
		}
		#endregion
		#region 方法
		private void CombineBaseInfo(DataRow dr)
		{
			// A null row leaves every field at its default, and subclass constructors such as
			// BType's still run their own readers afterwards.
			if (dr == null) return;
			// These three columns are required: a row lacking any of them makes the indexer throw.
			fullName = dr["FullName"].ToString();
			typeId = dr["TypeId"].ToString();
			userCode = dr["UserCode"].ToString();
			if (dr.Table.Columns["Unit1"] != null) unit1 = dr["Unit1"].ToString();//如果员工表里没有单位数据
			// Checked before the optional reads, so other editions keep Unit2 and Unit3 null and
			// both rates at 0.
			if (App.LoginAccountTtype != AccountTtype.HHuang) return;
			if (dr.Table.Columns["Unit2"] != null) unit2 = dr["Unit2"].ToString();
			if (dr.Table.Columns["Unit3"] != null) unit3 = dr["Unit3"].ToString();
			decimal _tempDecimal;//中间变量,用来判断能否转化成功
			// A rate that does not parse, such as an empty or DBNull cell, leaves the field
			// unchanged, which is 0 for a new object.
			if (dr.Table.Columns["UnitRate1"] != null && decimal.TryParse(dr["UnitRate1"].ToString(), out _tempDecimal))
				unitRate1 = _tempDecimal;
			if (dr.Table.Columns["UnitRate2"] != null && decimal.TryParse(dr["UnitRate2"].ToString(), out _tempDecimal))
				unitRate2 = _tempDecimal;
		}
		#endregion
	}
}
