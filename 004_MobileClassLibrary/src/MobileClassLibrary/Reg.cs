/*
 * Reads registration data and enforces trial limits. GetDogNum picks the query for the account
 * type and returns the stored SubValue. CanSaveBill and AddBetaBillNum read and rewrite an
 * Encrypt-encoded bill counter kept in the rounding column of Mb_StartEnddate. CanAddOperator
 * compares the login user count with a limit.
 */
using System.Data;
using System.Data.SqlClient;

using Procedures;

using DBUtility;
using MobileClassLibrary;
using BLL;
using Model;

namespace MobileClassLibrary
{
    /// <summary>
    /// 注册表
    /// </summary>
    public class Reg
    {        
        /// <summary>
        /// 获取注册卡号
        /// </summary>
        /// <returns></returns>
        public static string GetDogNum(AccountTtype ztType, string con,ref string error)
        {
            string dognum = "";
            DataRow dr = null;
            // An account type not listed here returns an empty string without querying.
            switch (ztType)
            {
                case AccountTtype.HHuang:
                    dr = DBHelper.CreateDbhelper(con).RunSqlDr("select * from sysdata where subname='DOG_DOGNO'", ref error);
                    dognum = dr["SubValue"].ToString();
                    break;
                case AccountTtype.V3:
                    dr = DBHelper.CreateDbhelper(con).RunSqlDr("SELECT * FROM sysdata1 where subname='DogNo'", ref error);
                    dognum = dr["SubValue"].ToString();
                    break;
                case AccountTtype.QFBJ:
                    dr = DBHelper.CreateDbhelper(con).RunSqlDr("SELECT * FROM sysdata where subname='DogNumber'", ref error);
                    dognum = dr["SubValue"].ToString();
                    break;
                case AccountTtype.CMSQ:
                    dr = DBHelper.CreateDbhelper(con).RunSqlDr("select * from t_gbl_sysdatacw where subname='Reg_Dog'", ref error);
                    dognum = dr["SubValue"].ToString();
                    break;
            }
            return dognum;
        }

        //是否可保存单据
        public static bool CanSaveBill(int billLim, string con, AccountTtype ztType)
        {
            //临时使用一号软件的试用用户试做单据结构来控制
            object rounding = DbHelperSQL.ProductDbHelper().GetSingle("select top 1 rounding from Mb_StartEnddate");
            // A null result, meaning no row, allows saving, while an empty stored value refuses
            // it.
            if (rounding != null)
            {
                if (!Common.HasValue(rounding))
                {
                    return false;
                }

                // The decoded counter is compared with a fixed limit of 50: 49 still allows saving
                // and 50 does not. A value that does not decode to an integer makes int.Parse
                // throw.
                int billnum = int.Parse(Encrypt.Decode(rounding.ToString()));
                if (billnum >= 50)
                {
                    return false;
                }                
            }
            
            return true;
            //结束
        }
       
        //增加试用用户试做单据数量
        public static bool AddBetaBillNum()
        {
            //临时使用一号软件的试用用户试做单据结构来控制
            object rounding = DbHelperSQL.ProductDbHelper().GetSingle("select top 1 rounding from Mb_StartEnddate");
            if (rounding != null)
            {
                // Decodes, adds one and re-encodes, so a stored counter that decodes to 12 is
                // written back encoded as 13.
                int billnum = int.Parse(Encrypt.Decode(rounding.ToString())) + 1;
                string newbillnum = Encrypt.Encode(billnum.ToString());
                // The UPDATE has no WHERE clause, so every row of Mb_StartEnddate gets the new
                // value; true means at least one row changed.
                int retNum = DbHelperSQL.ProductDbHelper().ExecuteSql("update Mb_StartEnddate set rounding = '" + newbillnum + "'");
                if (retNum > 0)
                {
                    return true;
                }
            }
            //结束
            return false;
        }

        /// <summary>
        /// 是否可增加操作员
        /// </summary>
        /// <param name="numLim"></param>
        /// <returns></returns>
        public static bool CanAddOperator(int numLim)
        {
            //1.得到帐套用户数A
            int userCount = BLL_UserOperator.GetLoginUserList().Rows.Count;

            // The comparison is inclusive: with numLim 5 and 5 login users the result is still
            // true.
            return userCount <= numLim;
        }

        /// <summary>
        /// 增加试用用户试做单据数量
        /// </summary>
        public static void AddTrialBillNum()
        {
            // This is the same check as Common.AddTrialBillNum, and the result of AddBetaBillNum
            // is not returned.
            UserType ut = ServiceHelper.GetUserType();
            if (ut == UserType.Trial)
            {
                AddBetaBillNum();
            }
        }

    }
}
