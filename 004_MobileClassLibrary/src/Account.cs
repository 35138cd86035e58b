/*
 * Creates one of four account subclasses from an AccountTtype value and lets callers read that
 * account's dog number, registration data, account database list and recharge data through the
 * same abstract members. The two static helpers work on the master database: one installs
 * procedures into an account database and the other registers a master account. HHAccount and
 * V3Account read name/value rows from their own product tables and use the shared CommonWay
 * recharge lookup. QFAccount and CMAccount implement only the dog number and the account list, and
 * throw for the other members. For every subclass, MBFlag picks the source of the account list:
 * the master table MB_SolmevelZt, or a product-side BLL call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBUtility;
using Model;
using BLL;
using MobileClassLibrary;

/// <summary>
/// 账套
/// </summary>
public abstract class Account
{
    /// <summary>
    /// 增加产品授权终止日期
    /// </summary>
    /// <param name="date"></param>
    public abstract void addProductEndDate(string date);
    /// <summary>
    /// 创建账套
    /// </summary>
    /// <param name="accountType"></param>
    /// <returns></returns>
    public static Account CreateAccount(AccountTtype accountType)
    {
        // Stays null for any enum value not listed in the cases below, so callers get null rather
        // than an exception and must check for it.
        Account account = null;
        switch (accountType)
        {
            case AccountTtype.V3:
                account = new V3Account();
                break;
            case AccountTtype.HHuang:
                account = new HHAccount();
                break;
            // The enum names do not match the class names: RENMETRA creates CMAccount and LANLERO
            // creates QFAccount, so check this table when adding a type.
            case AccountTtype.RENMETRA:
                account = new CMAccount();
                break;
            case AccountTtype.LANLERO:
                account = new QFAccount();
                break;
            default:
                break;
        }
        return account;
    }
    /// <summary>
    /// 获取狗狗号码
    /// </summary>
    /// <returns></returns>
    public abstract string getProductDogNo();
    /// <summary>
    /// 获取产品基本注册信息
    /// </summary>
    /// <returns></returns>
    public abstract BaseReg GetRegBaseInfo();
    /// <summary>
    /// 获取产品账套列表
    /// </summary>
    /// <param name="MBFlag"></param>
    /// <returns></returns>
    public abstract DataTable GetAccountDBList(bool MBFlag);
    /// <summary>
    /// 获取充值基本信息
    /// </summary>
    /// <returns></returns>
    public abstract BaseRecharge GetSupInfo();
    /// <summary>
    /// 添加账套部分存储过程（账套需要额外添加「账套IDate , ZTInfo3」）
    /// </summary>
    /// <param name="AccountDBName"></param>
    /// <returns></returns>
    public static bool AddAccountProcedure(string AccountDBName)
    {
        // Returns whatever Procedure.AddProductProcedure reports for the given database name and
        // adds no logic of its own.
        return Procedure.AddProductProcedure(AccountDBName);
    }
    /// <summary>
    /// 增加主账套
    /// </summary>
    /// <param name="AccountName"></param>
    /// <param name="AccountDBName"></param>
    /// <param name="AccountVersion"></param>
    /// <returns></returns>
    public static bool AddMasterAccount(string AccountName, string AccountDBName, string AccountVersion)
    {
        string StoreName = "MB_solmevel_addzt";
        // Index 2 is the return value: 0 means the account was added.
        SqlParameter[] parameters =
        {
            new SqlParameter("@FullName", SqlDbType.VarChar,100),
            new SqlParameter("@DbName", SqlDbType.VarChar, 100),
            new SqlParameter("@result", SqlDbType.Int,4),
            new SqlParameter("@Type", SqlDbType.VarChar, 50)
        };
        parameters[0].Value = AccountName;
        parameters[1].Value = AccountDBName; parameters[2].Value = System.DBNull.Value;
        // Setting the direction to ReturnValue makes ADO.NET fill parameters[2].Value with the
        // procedure's RETURN code after the call; the DBNull assigned before it is only the
        // starting value.
        parameters[2].Direction = ParameterDirection.ReturnValue;
        parameters[3].Value = AccountVersion;
        try
        {
            // Runs against the master database, while the subclasses read from the product
            // database.
            DBUtility.DbHelperSQL.MasterDbHelper().RunProcedure(StoreName, parameters);
            // Any non-zero return code gives false. For example, a procedure that returns 1 yields
            // false even though no exception was raised.
            return Convert.ToInt32(parameters[2].Value) == 0;
        }
        catch (Exception)
        {
            // Connection and procedure errors are caught and reported as false, so callers cannot
            // tell a failed run from a non-zero result.
            return false;
        }
    }
}

/// <summary>
/// 沣华账套
/// </summary>
public class HHAccount : Account
{
    #region 账套或产品信息

    public override void addProductEndDate(string date)
    {
        // Every call on an HHAccount throws here; only V3Account accepts the call.
        throw new Exception("The method or operation is not implemented.");
    }
    /// <summary>
    /// 获取狗狗号
    /// </summary>
    /// <returns></returns>
    public override string getProductDogNo()
    {
        DataRow row = null;
        // Reads the sysdata row keyed DOG_DOGNO from the product database; when no row matches,
        // the method returns an empty string.
        row = DbHelperSQL.ProductDbHelper().QueryDataRow("select * from sysdata where subname='DOG_DOGNO'");
        if (row == null)
        {
            return "";
        }
        else
        {
            return row["SubValue"].ToString();
        }
    }
    /// <summary>
    /// 获取沣华注册基本参数
    /// </summary>
    /// <returns></returns>
    public override BaseReg GetRegBaseInfo()
    {
        //产品注册信息
        BaseReg baseInfo = new BaseReg();

        DataTable dt = null;
        //沣华列表
        string sql = "select * from sysdata";
        // Loads every SubName/SubValue pair from sysdata so the fields below can be picked out by
        // key.
        dt = DbHelperSQL.ProductDbHelper().QueryTable(sql);
        //哈希存让之
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        foreach (DataRow dr in dt.Rows)
        {
            // Hashtable.Add throws ArgumentException when two rows share a SubName, so every
            // SubName in sysdata must be unique.
            ht.Add(dr["SubName"].ToString(), dr["SubValue"].ToString());
        }
        //产品注册参数
        baseInfo.AreaName = ht["DOG_AREA"].ToString();
        baseInfo.CompanyName = ht["companyfullname"].ToString();
        baseInfo.DogNum = ht["DOG_DOGNO"].ToString();
        baseInfo.Address = ht["address"].ToString();
        baseInfo.TelNumber = ht["tel"].ToString();
        //机器码

        baseInfo.PcNum = new HardIdHelper().GetHardId();

        return baseInfo;
    }

    /// <summary>
    /// 获取沣华账套列表
    /// </summary>
    /// <param name="MBFlag"></param>
    /// <returns></returns>
    public override DataTable GetAccountDBList(bool MBFlag)
    {
        DataTable dt = new DataTable();
        // With true, reads the master rows whose zttype starts with 'hh'; with false,
        // BLL_ProductHH supplies the list from the product side.
        if (MBFlag)
        {
            string sql = "select * from MB_SolmevelZt where zttype like 'hh%'";
            dt = DbHelperSQL.MasterDbHelper().QueryTable(sql);
        }
        else
        {
            dt = BLL.BLL_ProductHH.GetHHDBList();
        }

        return dt;
    }

    /// <summary>
    /// 获取沣华充值信息
    /// </summary>
    /// <returns></returns>
    public override BaseRecharge GetSupInfo()
    {
        // HHAccount and V3Account both get their recharge data from the same CommonWay call.
        return CommonWay.GetRechargeInfo();
    }
    #endregion
}
/// <summary>
/// V3账套
/// </summary>
public class V3Account : Account
{


    #region 获取账套或产品信息
    public override BaseReg GetRegBaseInfo()
    {
        BaseReg baseInfo = new BaseReg();

        DataTable dt = null;
        string sql = "select * from sysdata1";
        // Same key/value pattern as HHAccount, but reads sysdata1 with other key names; a
        // duplicate SubName throws on Add, and a missing key among the six throws on ToString.
        dt = DbHelperSQL.ProductDbHelper().QueryTable(sql);
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        foreach (DataRow dr in dt.Rows)
        {
            ht.Add(dr["SubName"].ToString(), dr["SubValue"].ToString());
        }
        baseInfo.AreaName = ht["AreaName"].ToString();
        baseInfo.CompanyName = ht["Company"].ToString();
        baseInfo.DogNum = ht["DogNo"].ToString();
        baseInfo.ZCDate = ht["ZCDate"].ToString();
        baseInfo.SeriaNo = ht["SeriaNo"].ToString();
        baseInfo.UseDate = ht["UseDate"].ToString();
        baseInfo.PcNum = new HardIdHelper().GetHardId();
        return baseInfo;
    }

    /// <summary>
    /// Empty body, so the call returns with no effect, while the HH, QF and CM versions throw.
    /// </summary>
    public override void addProductEndDate(string date)
    {
    }
    public override string getProductDogNo()
    {
        DataRow row = null;
        // Looks up DogNo in sysdata1 and returns an empty string when no row matches.
        row = DbHelperSQL.ProductDbHelper().QueryDataRow("SELECT * FROM sysdata1 where subname='DogNo'");
        if (row == null)
        {
            return "";
        }
        else
        {
            return row["SubValue"].ToString();
        }

    }

    /// <summary>
    /// 获取V3账套列表
    /// </summary>
    /// <param name="MBFlag"></param>
    /// <returns></returns>
    public override DataTable GetAccountDBList(bool MBFlag)
    {
        DataTable dt = new DataTable();
        // Same split as HHAccount, using the 'v3' zttype prefix on the master side and
        // BLL_ProductV3 on the product side.
        if (MBFlag)
        {
            string sql = "select * from MB_SolmevelZt where zttype like 'v3%'";
            dt = DbHelperSQL.MasterDbHelper().QueryTable(sql);
        }
        else
        {
            dt = BLL.BLL_ProductV3.GetV3DBList();
        }
        return dt;
    }

    /// <summary>
    /// 获取充值信息
    /// </summary>
    /// <returns></returns>
    public override BaseRecharge GetSupInfo()
    {
        return CommonWay.GetRechargeInfo();
    }

    #endregion
}


/// <summary>
/// QF账套
/// </summary>
public class QFAccount : Account
{


    public override void addProductEndDate(string date)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public override string getProductDogNo()
    {
        string error = "";
        // The error text that GetDogNum fills is discarded, so the caller sees only the returned
        // number.
        return MobileClassLibrary.Reg.GetDogNum(AccountTtype.QFBJ, App.GetConStr(), ref error);
    }
    public override BaseReg GetRegBaseInfo()
    {
        // QFAccount and CMAccount both throw for registration data and recharge data; only the dog
        // number and the account list work for them.
        throw new Exception("The method or operation is not implemented.");
    }

    public override DataTable GetAccountDBList(bool MBFlag)
    {
        DataTable dt = new DataTable();
        if (MBFlag)
        {
            // 此类账套只提供账套列表和加密狗号，其他成员均抛出异常
            string sql = "select * from MB_SolmevelZt where zttype like 'qf%'";
            dt = DbHelperSQL.MasterDbHelper().QueryTable(sql);
        }
        else
        {
            dt = BLL_ProductQF.GetDBList();
        }
        return dt;
    }

    public override BaseRecharge GetSupInfo()
    {
        throw new Exception("The method or operation is not implemented.");
    }
}
/// <summary>
/// CM账套
/// </summary>
public class CMAccount : Account
{


    public override void addProductEndDate(string date)
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public override string getProductDogNo()
    {
        string error = "";
        // Same as QFAccount, except that GetDogNum is asked for the CMSQ type.
        return MobileClassLibrary.Reg.GetDogNum(AccountTtype.CMSQ, App.GetConStr(), ref error);
    }

    public override BaseReg GetRegBaseInfo()
    {
        throw new Exception("The method or operation is not implemented.");
    }

    public override DataTable GetAccountDBList(bool MBFlag)
    {
        DataTable dt = new DataTable();
        if (MBFlag)
        {
            // Filtered by the 'cm' prefix; this type is created by CreateAccount for RENMETRA.
            string sql = "select * from MB_SolmevelZt where zttype like 'cm%'";
            dt = DbHelperSQL.MasterDbHelper().QueryTable(sql);
        }
        else
        {
            dt = BLL_ProductCM.GetDBList();
        }
        return dt;
    }

    public override BaseRecharge GetSupInfo()
    {
        throw new Exception("The method or operation is not implemented.");
    }
}
