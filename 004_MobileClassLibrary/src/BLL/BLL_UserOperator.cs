/*
 * Maintains the handheld login users in the product database: it adds and removes users, clears
 * their menu, field and type permission rows, and stores per-user and system-wide default
 * settings. Several operations share the MB_ModifyLim procedure and differ by their @Type value
 * (0, 1 or 3) and by which parameters they fill. The per-user configuration updates run in two
 * steps: stock and clerk defaults are written for the given user first, and the flag columns are
 * written only when that user row was found. UpdateSysConfig keeps Mb_SysConfig down to its newest
 * row by inserting first and then deleting older ids.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBUtility;

namespace BLL
{
    /// <summary>
    /// 用户登录
    /// </summary>
    public class BLL_UserOperator
    {

        /// <summary>
        /// 删除移动菜单栏目
        /// </summary>
        /// <param name="etypeid"></param>
        public static void DelWebMenu(string etypeid)
        {
            // Both deletes are collected into one list and handed to ExecuteSqlTran together, so a
            // user's menus and field settings are cleared by the same call.
            List<string> sqlArrary = new List<string>();
            // Single quotes are doubled because the id is concatenated into both statements; a
            // null id becomes an empty literal, ETypeId = ''.
            string safeId = etypeid == null ? null : etypeid.Replace("'", "''");
            sqlArrary.Add(" delete from MB_UserMenuRelation where  ETypeId ='" + safeId + "'");

            //2013-03-29 新修改【清空权限时，将相当于的字段配置也清空】
            sqlArrary.Add(" delete from MB_UserFieldRelation  where EtypeID ='" + safeId + "'");
            
            DbHelperSQL.ProductDbHelper().ExecuteSqlTran(sqlArrary);
        }

        /// <summary>
        /// 移动用户列表
        /// </summary>
        public static DataTable GetLoginUserList()
        {
            // Rows come from the MB_LoginUserList procedure, which is run without parameters.
            return DbHelperSQL.ProductDbHelper().RunProdtable("MB_LoginUserList");
        }

        /// <summary>
        /// 更新单据信息
        /// </summary>
        /// <param name="defStock">仓库</param>
        /// <param name="defEtype">职员</param>
        public static void UpdateBillConfig(string defStock, string defEtype,string etype)
        {
            SqlParameter[] parameters ={
                 new SqlParameter("@DefStock", SqlDbType.VarChar,50),
                 new SqlParameter("@DefEtype", SqlDbType.VarChar, 50),
                 new SqlParameter("@EtypeId", SqlDbType.VarChar, 50),
                 new SqlParameter("@Type", SqlDbType.Int)
			};

            parameters[0].Value = defStock;
            parameters[1].Value = defEtype;
            parameters[2].Value = etype;
            // @Type 0 is the value used with MB_ModifyLim for the stock and clerk defaults;
            // UpdateUserLim passes 1 and UpdateUserPwd passes 3. The RunProcedure result is
            // discarded here.
            parameters[3].Value = 0;
            DbHelperSQL.ProductDbHelper().RunProcedure("MB_ModifyLim", parameters);
        }

        #region 2013-07-05【更改为默认配置为通用的】
        //2013-06-25【增加默认配置项】
        public static bool UpdateSysConfig(Model.MBConfig Config)
        {
            SqlParameter[] parameters ={
                new SqlParameter("@DefStockID",SqlDbType.VarChar,50),
                new SqlParameter("@DefEtypeID",SqlDbType.VarChar,50),
                new SqlParameter("@isUnitTow",SqlDbType.Int),
                new SqlParameter("@isPriceTrack",SqlDbType.Int),
                new SqlParameter("@DefXsQty",SqlDbType.VarChar,50),
                new SqlParameter("@DefRkQty",SqlDbType.VarChar,50),
                new SqlParameter("@isSalediscount",SqlDbType.Int),
                new SqlParameter("@DefStock", SqlDbType.VarChar,50),
                new SqlParameter("@DefEtype", SqlDbType.VarChar, 50)
			};

            // 未选的仓库、职员以空串传入（参数值为 null 时不会传给服务器）
            parameters[0].Value = (object)Config.DefaultStockID ?? string.Empty;
            parameters[1].Value = (object)Config.DefaultEtypeID ?? string.Empty;
            // @isUnitTow feeds the isUnit column in the insert below, so the parameter name and
            // the column name differ.
            parameters[2].Value = Config.HasTwoUnits;
            parameters[3].Value = Config.HasPriceTrack;
            parameters[4].Value = Config.DefaultSaleAmount;
            parameters[5].Value = Config.DefaultPurchaseAmount;
            parameters[6].Value = Config.HasDiscount;
            parameters[7].Value = Config.DefaultStock;
            parameters[8].Value = Config.DefaultEtype;
            
            StringBuilder strSql = new StringBuilder();
            
            strSql.Append("  insert into Mb_SysConfig(DefStockID,DefEtypeID,isUnit,isPriceTrack,DefXsQty,DefRkQty,isSalediscount,DefStock,DefEtype) ");
            strSql.Append("  values(@DefStockID,@DefEtypeID,@isUnitTow,@isPriceTrack,@DefXsQty,@DefRkQty,@isSalediscount,@DefStock,@DefEtype) ");
            
            // Each save adds a fresh row instead of updating an existing one.
            int effNum = DbHelperSQL.ProductDbHelper().ExecuteSql(strSql.ToString(), parameters);
            if (effNum > 0) {
                //删除除了最新记录的旧的记录
                string delSql = "delete from Mb_SysConfig where id <> (select top 1 max(id) from Mb_SysConfig)";
                // The cleanup keeps only the row with the highest id: with ids 4 and 5 present
                // after a save, only 5 remains. It runs as its own statement after the insert and
                // does not affect the return value.
                DbHelperSQL.ProductDbHelper().ExecuteSql(delSql);
                return true;
            }

            // false is returned only when the insert reports no affected rows; nothing is deleted
            // in that case.
            return false;
        }        
        #endregion
        /// <summary>
        /// 更新登录配置信息
        /// </summary>
        /// <returns></returns>
        public static bool UpdateBillConfig(string con, string defStock, string defEtype, string etype, int isUnitTow, int isPriceTrack, int isSalediscount)
        {
            SqlParameter[] parameters ={
                 new SqlParameter("@DefStock", SqlDbType.VarChar,50),
                 new SqlParameter("@DefEtype", SqlDbType.VarChar, 50),
                 new SqlParameter("@EtypeId", SqlDbType.VarChar, 50),
                 new SqlParameter("@Type", SqlDbType.Int),
                 new SqlParameter("@isUnitTow", SqlDbType.Int),
                 new SqlParameter("@isPriceTrack", SqlDbType.Int),
                 new SqlParameter("@isSalediscount", SqlDbType.Int)
			};

            // @Type and the flag values are filled even though the first statement ignores them,
            // because the same array is passed again to the second statement.
            parameters[0].Value = defStock;
            parameters[1].Value = defEtype;
            parameters[2].Value = etype;
            parameters[3].Value = 0;
            parameters[4].Value = isUnitTow;
            parameters[5].Value = isPriceTrack;
            parameters[6].Value = isSalediscount;

            StringBuilder strSql = new StringBuilder();
            strSql.Append("  UPDATE [Mb_LoginUser] ");
            strSql.Append("  SET  [DefStock]=@DefStock, [DefEtype]=@DefEtype ");
            strSql.Append("  WHERE [ETypeId]= @EtypeId");
            // effNum counts users whose ETypeId matched; when no user matches, nothing else is
            // written and the method returns false.
            int effNum = DbHelperSQL.ProductDbHelper().ExecuteSql(strSql.ToString(), parameters);
            if (effNum > 0)
            {
                // The builder is cleared and reused for the flag update, which binds @isUnitTow to
                // the isunit column.
                strSql.Remove(0, strSql.Length);
                strSql.Append(" UPDATE [Mb_LoginUser] ");
                strSql.Append(" SET  [isunit] =@isUnitTow,[isPriceTrack]=@isPriceTrack,[isSalediscount]=@isSalediscount");
                DbHelperSQL.ProductDbHelper().ExecuteSql(strSql.ToString(), parameters);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新登录配置信息
        /// </summary>
        /// <returns></returns>
        public static bool UpdateBillConfig(string etypeid, Model.MBConfig config)
        {
            SqlParameter[] parameters ={
                 new SqlParameter("@DefStock", SqlDbType.VarChar,50),
                 new SqlParameter("@DefEtype", SqlDbType.VarChar, 50),
                 new SqlParameter("@EtypeId", SqlDbType.VarChar, 50),
                 new SqlParameter("@Type", SqlDbType.Int),
                 new SqlParameter("@isUnitTow", SqlDbType.Int),
                 new SqlParameter("@isPriceTrack", SqlDbType.Int),
                 new SqlParameter("@isSalediscount", SqlDbType.Int),
                 new SqlParameter("@DefXsQty", SqlDbType.VarChar,50),
                 new SqlParameter("@DefRkQty", SqlDbType.VarChar,50),
                 new SqlParameter("@DefXsPrice", SqlDbType.VarChar,50)
			};

            // 未选的仓库、职员、价格以空串传入（参数值为 null 时不会传给服务器）
            parameters[0].Value = (object)config.DefaultStockID ?? string.Empty;
            parameters[1].Value = (object)config.DefaultEtypeID ?? string.Empty;
            // The user id comes from the etypeid argument, not from config.
            parameters[2].Value = etypeid;
            parameters[3].Value = 0;
            parameters[4].Value = config.HasTwoUnits;
            parameters[5].Value = config.HasPriceTrack;
            parameters[6].Value = config.HasDiscount;
            parameters[7].Value = config.DefaultSaleAmount;
            parameters[8].Value = config.DefaultPurchaseAmount;
            // Only this overload writes DefXsPrice; the other UpdateBillConfig overloads leave
            // that column alone.
            parameters[9].Value = (object)config.DefaultSalePrice ?? string.Empty;

            StringBuilder strSql = new StringBuilder();
            strSql.Append("  UPDATE [Mb_LoginUser] ");
            strSql.Append("  SET  [DefStock]=@DefStock, [DefEtype]=@DefEtype ");
            strSql.Append("  WHERE [ETypeId]= @EtypeId");
            // The order is the same as in the overload above: stock and clerk defaults first, then
            // the flag and quantity columns only when the user row was found.
            int effNum = DbHelperSQL.ProductDbHelper().ExecuteSql(strSql.ToString(), parameters);
            if (effNum > 0)
            {
                strSql.Remove(0, strSql.Length);
                strSql.Append(" UPDATE [Mb_LoginUser] ");
                strSql.Append(" SET  ");
                strSql.Append(" [isunit] =@isUnitTow,");
                strSql.Append(" [isPriceTrack]=@isPriceTrack,");
                strSql.Append(" [isSalediscount]=@isSalediscount,");
                strSql.Append(" [DefXsQty]=@DefXsQty,");
                strSql.Append(" [DefRkQty]=@DefRkQty,");
                strSql.Append(" [DefXsPrice]=@DefXsPrice ");
                // The result of this second update is not checked; the method reports true as soon
                // as the first update matched.
                DbHelperSQL.ProductDbHelper().ExecuteSql(strSql.ToString(), parameters);

                return true;
            }

            return false;
        }

        /// <summary>
        /// 更新权限信息
        /// </summary>
        /// <param name="etypeId"></param>
        /// <param name="lim"></param>
        /// <returns></returns>
        public static bool UpdateUserLim(string etypeId, string lim)
        {
            SqlParameter[] parameters ={
                new SqlParameter("@Type",SqlDbType.Int),
                new SqlParameter("@EtypeId",SqlDbType.VarChar,50),
                new SqlParameter("@Lim  ",SqlDbType.VarChar,10)
			};

            parameters[0].Value = 1;
            parameters[1].Value = etypeId;
            // @Lim is declared with size 10, so SqlClient truncates a longer permission string to
            // its first 10 characters.
            parameters[2].Value = lim;

            return DbHelperSQL.ProductDbHelper().RunProcedure("MB_ModifyLim", parameters);
        }

        /// <summary>
        /// 更新用户登录密码
        /// </summary>
        /// <param name="etypeId"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public static bool UpdateUserPwd(string etypeId,string pwd)
        {
            SqlParameter[] parameters ={
                new SqlParameter("@Type",SqlDbType.Int),
                new SqlParameter("@EtypeId",SqlDbType.VarChar,50),
                new SqlParameter("@PassWord  ",SqlDbType.VarChar,10)
			};

            parameters[0].Value = 3;
            parameters[1].Value = etypeId;
            // The password parameter also has size 10, so any characters after the tenth are cut
            // off when sent.
            parameters[2].Value = pwd;

            return DbHelperSQL.ProductDbHelper().RunProcedure("MB_ModifyLim", parameters);
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="etyptId"></param>
        /// <returns></returns>
        public static bool InsertLoginUser(string etyptId)
        {
            SqlParameter[] parameters ={
                new SqlParameter("@EtypeId",SqlDbType.VarChar,50)
			};
            // Creating the user is left entirely to MB_AddLoginUser, and the bool comes straight
            // from RunProcedure.
            parameters[0].Value = etyptId;
            return DbHelperSQL.ProductDbHelper().RunProcedure("MB_AddLoginUser", parameters);
        }


        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="etypeId"></param>
        /// <returns></returns>
        public static bool delLoginUser(string con, string etypeId)
        {
            SqlParameter[] parameters ={
                new SqlParameter("@EtypeId",SqlDbType.VarChar,50)
			};
            parameters[0].Value = etypeId;
            // This call only invokes MB_DelLoginUser; the per-user permission rows are cleared by
            // delUserLimit and DelWebMenu, which it does not call.
            return DbHelperSQL.ProductDbHelper().RunProcedure("MB_DelLoginUser", parameters);
        }

        /// <summary>
        /// 删除基础权限
        /// </summary>
        /// <param name="etypeId"></param>
        public static void delUserLimit(string etypeId)
        {
            // A null id is replaced by an empty string so the parameter is still sent, and the
            // deletes then match rows whose etypeid is empty.
            object idValue = (object)etypeId ?? string.Empty;

            //Ktype_id
            string sql = "DELETE FROM dbo.MB_KType_L WHERE etypeid=@EtypeId";
            // VarChar without a size lets SqlClient take the parameter size from the value.
            DbHelperSQL.ProductDbHelper().ExecuteSql(sql, new SqlParameter[] { new SqlParameter("@EtypeId", SqlDbType.VarChar) { Value = idValue } });

            //BType_ID
            sql = "DELETE FROM dbo.MB_BType_L WHERE etypeid=@EtypeId";
            // The two deletes run as separate statements without a shared transaction, so if the
            // second fails, the first has already been applied.
            DbHelperSQL.ProductDbHelper().ExecuteSql(sql, new SqlParameter[] { new SqlParameter("@EtypeId", SqlDbType.VarChar) { Value = idValue } });
            
        }

    }
}
