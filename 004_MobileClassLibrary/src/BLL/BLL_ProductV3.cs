/*
 * Business-logic helpers for the mobile client that read the product database and, for the
 * database list, the master database, returning DataTables, DataSets, Hashtables, strings or
 * flags. Most lookups build SQL text with string.Format and pass user values through SqlEscape
 * first. Search methods fill a search object, call a stored-procedure wrapper and pack one or two
 * tables into a DataSet, with a fixed page size of 14. Bill auditing reads rows through
 * Gp_BillAuditingQueryDetailV3 and then swaps codes for display names. Batch name lookups go
 * through GetSqlTerm and GetHashTable, which turn a two-column query into a first-column-keyed
 * Hashtable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.SqlClient;
using Model;
namespace BLL
{
    /// <summary>
    /// Holds only static members and no instance state, so every call reads the database afresh.
    /// </summary>
    public class BLL_ProductV3
    {
        /// <summary>
        /// Compared with mb_loginuser.MangerBTypeID in GetUserIsAllBtypePopedom; the stock check
        /// uses its own literal instead of this constant.
        /// </summary>
        public const string AdminID = "00001";

        /// <summary>
        /// 查询用户的权限信息
        /// </summary>
        /// <param name="userid">用户编号</param>
        /// <returns>
        /// true 表示是系统管理员
        /// false 不是系统管理员
        /// </returns>
        public static bool GetUserIsAllStockPopedom(string userid)
        {
            // The value is trimmed before the comparison below, so padded values such as "00000  "
            // still match; a missing row or a null column gives false.
            string strsql = string.Format("select MangerKTypeID from mb_loginuser where Etypeid='{0}'", SqlEscape(userid));
            object oMagerKTypeId = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(strsql);
            if (oMagerKTypeId != null && "00000" == oMagerKTypeId.ToString().Trim())
            {
                return true;
            }
            return false;
        }

        public static bool GetUserIsAllBtypePopedom(string userid)
        {
            string strsql = string.Format("select MangerBTypeID from mb_loginuser where Etypeid='{0}'", SqlEscape(userid));
            object oMagerBTypeId = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(strsql);
            if (oMagerBTypeId != null && AdminID == oMagerBTypeId.ToString().Trim())
            {
                return true;
            }
            return false;
        }

        public static bool GetUserIsPopedom(string userid)
        {
            // Only the presence of a row counts: any etypeid found in loginuser gives true, and
            // nothing about its content is checked.
            string sqlstr = string.Format("select etypeid from loginuser where etypeid = '{0}'", SqlEscape(userid));
            object oEtypeId = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr);
            if (oEtypeId == null)
                return false;
            return true;
        }

        /// <summary>
        /// 查询购货订单是否进入系统顺序管理
        /// </summary>
        public static bool HasBuySequenceControl()
        {
            bool result = false;
            string sqlstr =
                @"select subvalue from sysdata where subname='costing'";
            // Only the first row is read, and its first column is converted with Convert.ToInt32;
            // the result is true only when that value equals 3.
            System.Data.SqlClient.SqlDataReader reader = DBUtility.DbHelperSQL.ProductDbHelper().ExecuteReader(sqlstr);
            reader.Read();
            result = (Convert.ToInt32(reader[0]) == 3);
            reader.Dispose();
            reader.Close();
            return result;
        }

        /// <summary>
        /// 重新初始化年结开始点返回给用户
        /// </summary>
        public static string getZtStartDate()
        {
            string sql = "select top 1 startDate from monthproc";
            object result = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sql);
            if (result != null)
            {
                // Parses whatever text the column yields and reformats it as year-month-day; null
                // is returned only when no row exists.
                return DateTime.Parse(result.ToString()).ToString("yyyy-MM-dd");
            }
            else return null;
        }

        /// <summary>
        /// 购货顺序查询
        /// </summary>
        /// <param name="operatorid">用户编码</param>
        /// <param name="ktypeid">仓库编码</param>
        /// <param name="ptypeid">商品编码</param>
        public static DataTable GetBuySequence(string operatorid, string ktypeid, string ptypeid)
        {
            DataTable dtresult = null;
            // Result rows come from the Web_StockGoodsNumber wrapper; MobileTable.AddNo is applied
            // only when a table comes back, and a null is passed through unchanged.
            dtresult = Web_StockGoodsNumber.Exec(operatorid, ktypeid, ptypeid);
            if (dtresult != null)
            {
                MobileTable.AddNo(dtresult);
            }
            return dtresult;

        }
        #region 根据单据字段获得需要向手机端展示的字段
        public static Hashtable GetShowFiled(string etypeid, int billtype)
        {
            // Returns efield mapped to cfield for the bill type, leaving out every efield that
            // loginusercol lists for this user and bill type; billtype is an int and is formatted
            // in directly.
            string sql = string.Format("select efield,cfield from [mb_billfieled] where billtype ={1} and efield not in" +
                "(select coldatafield from loginusercol where etypeid = '{0}' and billtype ={1})", SqlEscape(etypeid), billtype);
            return GetHashTable(sql);
        }
        #endregion

        #region 根据单据字段获得需要向手机端展示的字段 （无个性化权限设定）
        public static Hashtable GetShowFiled41(int billtype)
        {
            // Same mapping as GetShowFiled but without the per-user exclusion, so every field of
            // the bill type is returned.
            string sql = string.Format("select efield,cfield from [mb_billfieled] where billtype ={0}", billtype);
            return GetHashTable(sql);
        }
        #endregion

        #region 获得单据类型:v3(需要对手机屏蔽的单据类型有会员日消费积分,会员日消费兑换,会员调整单,会员升级单 ,商品价格调整单,会计初始化,年结,月结)
        public static DataTable GetV3BillType()
        {
            string sql = "select billtype,billname from billname where billtype not in (71,72,87,88,306,156,160,161,155,157)";
            // The excluded bill types are matched as literal numbers; any other billname row is
            // returned with its billtype and billname.
            return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sql);
        }
        #endregion

        #region 总单据审核
        public static DataTable GetV3CheckBill(CheckV3 check)
        {
            // Name conversion runs only when rows exist; an empty table is returned as is.
            DataTable dt = Gp_BillAuditingQueryDetailV3.Exec(check);
            if (dt.Rows.Count > 0)
            {
                // SetBEFullName runs before SetBillFullName because it adds the BillName column;
                // SetBillFullName then sees the column and does not add it again.
                if (!check.Is411)
                    SetBEFullName(ref dt);
                SetBillFullName(ref dt);
            }
            return dt;
        }

        /// <summary>
        /// 仓库编码和供应商编码营业员的编码的转换
        /// </summary>
        /// <param name="dt"></param>
        private static void SetBEFullName(ref DataTable dt)
        {
            // Rewrites btypeid and etypeid in place: after this runs those columns hold full
            // names, not codes.
            if (dt == null) return;
            int count = dt.Rows.Count;
            List<string> btypeids = new List<string>();
            List<string> etypeids = new List<string>();

            for (int i = 0; i < count; i++)
            {
                btypeids.Add(dt.Rows[i]["btypeid"].ToString());
                etypeids.Add(dt.Rows[i]["etypeid"].ToString());
            }

            //批量的到动作名
            string btypeSql = string.Format("select typeid,fullname from btype  where typeid in ( {0} )",
                                            GetSqlTerm(btypeids));
            string etypeSql = string.Format("select typeid,fullname from employee  where typeid in ( {0} )",
                                            GetSqlTerm(etypeids));
            // Each lookup is one batched query with an IN list; if no code matches, GetHashTable
            // returns null and the matching column keeps its codes.
            Hashtable HTBtypes = GetHashTable(btypeSql);
            Hashtable HTEtype = GetHashTable(etypeSql);
            //进行转换			
            dt.Columns.Add("BillName");
            foreach (DataRow row in dt.Rows)
            {
                if (HTBtypes != null) row["btypeid"] = HTBtypes[row["btypeid"].ToString()];
                if (HTEtype != null) row["etypeid"] = HTEtype[row["etypeid"].ToString()];
            }
        }
        /// <summary>
        /// 设置单据的中文
        /// </summary>
        /// <param name="dt"></param>
        private static void SetBillFullName(ref DataTable dt)
        {
            // Numbers rows from 1 in a new No column and adds the display columns BillName,
            // AuditName and AuditTypeName.
            if (dt == null) return;
            int count = dt.Rows.Count;
            if (count <= 0) return;

            List<string> billTypes = new List<string>();
            // No is added without a Contains check, so this method can run only once on a given
            // table.
            dt.Columns.Add("No");
            for (int i = 0; i < count; i++)
            {
                billTypes.Add(dt.Rows[i]["billtype"].ToString());
                dt.Rows[i]["No"] = (i + 1).ToString();
            }
            string billSql = string.Format("select billtype,billname from billname where billtype in ( {0} )",
                                            GetSqlTerm(billTypes));
            Hashtable HTBillName = GetHashTable(billSql);

            Hashtable HTIfAudit = new Hashtable();
            List<string> AuditingTypeNames = new List<string>();
            HTIfAudit.Add("-1", "审核不通过");
            HTIfAudit.Add("0", "待审核");
            HTIfAudit.Add("1", "审核通过");

            AuditingTypeNames.Add("顺序审批");
            AuditingTypeNames.Add("任意审批");
            AuditingTypeNames.Add("会签审批");
            if (!dt.Columns.Contains("AuditName")) dt.Columns.Add("AuditName");
            if (!dt.Columns.Contains("AuditTypeName")) dt.Columns.Add("AuditTypeName");
            if (!dt.Columns.Contains("BillName")) dt.Columns.Add("BillName");
            foreach (DataRow row in dt.Rows)
            {
                row["BillName"] = HTBillName[row["billtype"].ToString()];
                row["AuditName"] = HTIfAudit[row["ifaudit"].ToString().Trim()];
                // auditingtype must be 1, 2 or 3; it is shifted to a zero-based index, so 2 maps
                // to index 1, the second name in the list, and any other value makes the list
                // indexer throw.
                row["AuditTypeName"] = AuditingTypeNames[Convert.ToInt32(row["auditingtype"]) - 1];
            }

        }
        /// <summary>
        /// Turns a two-column table into a Hashtable keyed by the first column as a string, with
        /// the second column's raw value as the entry. For duplicate keys only the first row is
        /// kept. A null or empty table gives null, not an empty Hashtable, so callers must check
        /// for null.
        /// </summary>
        private static Hashtable ConvertToHashTable(DataTable dt)
        {
            if (dt == null) return null;
            if (dt.Rows.Count <= 0) return null;
            Hashtable ht = new Hashtable();
            int count = dt.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                if (ht[dt.Rows[i][0].ToString()] == null)
                    ht.Add(dt.Rows[i][0].ToString(), dt.Rows[i][1]);
            }
            // The table is disposed here; callers get only the Hashtable and should not reuse the
            // table they passed in.
            dt.Dispose();
            //返回当前的哈希表

            return ht;

        }
        #endregion

        #region 操作单个单据的审核操作

        /// <summary>
        /// 进行单据的审核操作
        /// </summary>
        /// <param name="check">审核对象</param>
        /// <returns>
        /// 1 审核成功
        /// -1 改变审核信息失败
        /// -2 下一个待审核人员不存在
        /// </returns>
        public static int CheckBillV3(CheckV3 check)
        {
            int result = 0;

            // Only the exact string "-1" takes the uncheck path; every other status, including "0"
            // and "1", goes to the audit-deal procedure. A null AudStat throws here.
            if (check.AudStat.Equals("-1"))
            {
                result = Gp_UnCheckBillV3.Exec(check);
            }
            else
            {
                result = GP_BillAuditingDealV3.Exec(check);
            }

            return result;
        }
        #endregion

        #region 获取数据库列表
        /// <summary>
        /// 获取数据列表
        /// </summary>
        public static DataTable GetV3DBList()
        {
            // The database list comes from the master connection, while each per-database probe
            // below runs on the product connection with a three-part name.
            DataTable dt = DBUtility.DbHelperSQL.MasterDbHelper().QueryTable("SELECT name as dbname FROM master.dbo.sysdatabases where name not in ('master','tempdb','model','msdb','pubs','Northwind')");
            dt.Columns.Add(new DataColumn("FullName"));
            dt.Columns.Add(new DataColumn("order"));
            dt.Columns.Add(new DataColumn("vertion"));
            DataRow dr = null;
            // Counts only databases that survive the checks, so order stays consecutive: with
            // three databases where the second is dropped, the others get 1 and 2.
            int num = 1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string dbname = dt.Rows[i]["dbname"].ToString().ToLower();

                //判断数据库是否支持v3
                string sqlstr = "";
                // Any exception while probing, such as no access to that database, is treated the
                // same as a missing V3ZTInfo table, and the row is dropped.
                try
                {
                    sqlstr = string.Format("SELECT * FROM [{0}]..sysobjects WHERE name = 'V3ZTInfo'", dbname);
                    dr = DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sqlstr);

                }
                catch (Exception)
                {
                    dr = null;
                }
                if (dr == null)
                {
                    // Deleted rows remain in the collection while the loop runs, so the index i
                    // stays aligned with the row being checked.
                    dt.Rows[i].Delete();
                    continue;
                }


                //判断数据库的版本号
                sqlstr = string.Format("SELECT * FROM [{0}]..sysdata where subno = 30", dbname);
                dr = DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sqlstr);
                // When no sysdata row with subno 30 exists, the row is kept but vertion, FullName
                // and order stay empty.
                if (dr != null)
                {
                    string vertion = RetVersionByV3(dr["SubValue"].ToString()).Trim();
                    if (string.IsNullOrEmpty(vertion))
                    {
                        dt.Rows[i].Delete();
                        continue;
                    }
                    else
                    {
                        dt.Rows[i]["vertion"] = vertion;
                    }


                    //查询账套的全名称
                    sqlstr = string.Format("SELECT * FROM [{0}]..V3ZTInfo", dbname);
                    dr = DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sqlstr);
                    if (dr == null)
                    {
                        // Without a row in V3ZTInfo the lowercased database name is shown as the
                        // full name.
                        dt.Rows[i]["FullName"] = dbname;
                    }
                    else
                    {
                        dt.Rows[i]["FullName"] = dr["ZTName"].ToString();
                    }

                    dt.Rows[i]["order"] = num++;
                }
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// 根据v3的版本返回返回V3的账套列表的版本的格式
        /// </summary>
        ////////////////////////////////////////////////////////
        #region 根据v3的版本返回返回V3的账套列表的版本的格式
        /// <summary>
        /// 4.1.x 对应 v3_41
        /// 6.0.x 对应 v3_60
        /// 其他的不支持
        /// </summary>
        /// <param name="softVertion"></param>
        /// <returns></returns>
        private static string RetVersionByV3(string softVertion)
        {
            // Only the first three characters count, so "6.01" and "6.0.5" both give "v3_60"; the
            // input must have at least three characters or Substring throws. An empty result makes
            // GetV3DBList drop the database.
            string result = string.Empty;
            string vertio = softVertion.Substring(0, 3).Trim();
            switch (vertio)
            {
                case "4.1":
                    result = "v3_41";
                    break;
                case "6.0":
                    result = "v3_60";
                    break;
                default:
                    break;
            }
            return result;
        }



        /// <summary>
        /// Returns the parent part of the stored parid by dropping its last five characters: a
        /// trimmed parid "ABCDE12345" gives "ABCDE", and a five-character parid gives an empty
        /// string, as does a missing row.
        /// </summary>
        public static string GetEtypeParid(string typeid)
        {
            StringBuilder sqlstr = new StringBuilder();
            sqlstr.AppendFormat(" select parid from employee where typeid = '{0}'", SqlEscape(typeid));
            object oParid = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr.ToString());

            if (oParid != null)
            {
                string parid = oParid.ToString().Trim();
                if (parid.Length == 5)
                    return string.Empty;
                else return parid.Substring(0, parid.Length - 5);
            }
            else return string.Empty;
        }


        /// <summary>
        /// Same parent rule as GetEtypeParid, applied to ptype: a five-character parid or a missing
        /// row gives an empty string, and longer values lose their last five characters.
        /// </summary>
        public static string GetPtypeParid(string typeid)
        {
            StringBuilder sqlstr = new StringBuilder();
            sqlstr.Append(" select parid from ptype ");
            sqlstr.Append(" where ");
            sqlstr.Append(" typeid ='" + SqlEscape(typeid) + "'");
            object oParid = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr.ToString());

            if (oParid == null)
                return string.Empty;
            else
            {
                string parid = oParid.ToString().Trim();
                if (parid.Length == 5)
                    return string.Empty;
                else return parid.Substring(0, parid.Length - 5);
            }

        }

        /// <summary>
        /// Same parent rule as GetEtypeParid, applied to btype.
        /// </summary>
        public static string GetBtypeParid(string typeid)
        {


            StringBuilder sqlstr = new StringBuilder();
            sqlstr.Append(" select parid from btype ");
            sqlstr.Append(" where ");
            sqlstr.Append(" typeid ='" + SqlEscape(typeid) + "'");
            object oParid = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr.ToString());

            if (oParid == null)
                return string.Empty;
            else
            {
                string parid = oParid.ToString().Trim();
                if (parid.Length == 5)
                    return string.Empty;
                else return parid.Substring(0, parid.Length - 5);
            }
        }
        #endregion

        #region 商品指定搜索
        #region 获得搜索商品的结果(ex:指定搜索)
        /// <summary>
        /// 固定搜索的结果
        /// </summary>
        /// <param name="SPtype"></param>
        /// <returns></returns>
        public static DataSet GetPtypeDataSet(SearchPtype SPtype)
        {
            // The DataSet holds two tables from the same procedure: the first built with AllPage
            // "1" and no page number or size, the second a page of 14 rows with the extra date,
            // name and vip arguments.
            DataSet ds = new DataSet();
            //4.1V
            #region 组织参数
            string intPageNo = "1";
            if (!string.IsNullOrEmpty(SPtype.intPageNo))
            {
                intPageNo = SPtype.intPageNo.Trim();
            }
            string intPageSize = "14";
            // Entries are positional; the inline labels name each slot, so a new argument has to
            // go in the right position.
            string[] param = {/*SearchType   */  SPtype.SearchType,
										 /*Parid      */    SPtype.Parid,
										 /*KeyNo      */    "",
										 /*OrderList  */    "",
										 /*Orderkey  */    "",
										 /*Billtype   */    SPtype.BillType,
										 /*PageMode   */    "2",
										 /*StockName  */    SPtype.StockName,
										 /*BtypeId    */    SPtype.SearchBtype,
										 /*PageNo     */    "",
										 /*PageSize   */    "",
										 /*AllPage    */    "1",
										 /*OperatorID */    SPtype.OperatorID
                                 };
            #endregion
            ds.Tables.Add(Procedure.QueryProc("Web_SearchOneP_41", param));
            #region 6.0V
            string[] param60 = {/*SearchType   */  SPtype.SearchType,
										     /*Parid      */    SPtype.Parid,
										     /*KeyNo      */    "",
										     /*OrderList  */    "",
										     /*Orderkey  */    "",
										     /*Billtype   */    SPtype.BillType,
										     /*PageMode   */    "2",
										     /*StockName  */    SPtype.StockName,
										     /*BtypeId    */    SPtype.SearchBtype,
										     /*PageNo     */    intPageNo,
										     /*PageSize   */    intPageSize,
										     /*AllPage    */    "",
										     /*OperatorID */    SPtype.OperatorID,
										     /*SearchDate */    SPtype.SearchDate,
										     /*ENName     */    SPtype.SearchEName,
										     /*whereStr   */    "",
										     /*vipid      */    SPtype.Vipid
                                 };
            Procedure.QueryProc("Web_SearchOneP_41", param60);

            ds.Tables.Add(Procedure.QueryProc("Web_SearchOneP_41", param60));
            #endregion
            return ds;
        #endregion
        }
        #region 获得搜索商品的结果(ex:指定搜索)v6.0
        #region 请求12条数据并且回去总共的记录数
        /// <summary>
        /// 搜索商品的结果(ex:指定搜索)
        /// </summary>
        /// <param name="SPtype"></param>
        /// <returns></returns>
        public static DataSet GetPtypeDataSet60(SearchPtype SPtype)
        {
            // Table 0 of the result is a one-row count table and table 1 holds the rows, so
            // callers read them in that order.
            DataSet ds = new DataSet();
            DataTable dt = null;
            int total = 0;
            // A non-empty SearchValue selects the multi-field search; otherwise the single-parent
            // search runs. Both report the full record count through total.
            if (!string.IsNullOrEmpty(SPtype.SearchValue))
            {
                dt = Procedures.Web_SearchMore60.Exec(ref total, SPtype);
            }
            else
            {
                //指定搜索能查询的界面:购货请求,购货订单,购货申请处理,购货入库,购货退货
                //销售请求,销售订货单,零售销售请求,销售发货,销售单发货,销售退货,请求调拨单,调拨请求单处理,调拨单,调拨单的处理,零售退货
                //盘点单,组装拆卸单,组装拆卸单处理
                dt = Procedures.Web_SearchOneP60.Exec(ref total, SPtype);
            }

            // Gives every result a sonnum column, so callers can read it whether or not the
            // procedure returned one.
            AddSonnum(ref dt);

            //从12 数据中获得 总共的record count
            DataTable dtCount = new DataTable();
            dtCount.Columns.Add("count");
            dtCount.Rows.Add(total);
            ds.Tables.Add(dtCount);
            ds.Tables.Add(dt);
            dt.Dispose();
            dtCount.Dispose();
            return ds;
        }

        /// <summary>
        /// 验证datatable是否有这个列,没有则添加
        /// </summary>
        /// <param name="dt"></param>
        private static void AddSonnum(ref DataTable dt)
        {
            // An existing sonnum column is left untouched; only a newly added column is filled
            // with 0 on every row.
            if (dt.Columns.IndexOf("sonnum") < 0)
            {
                dt.Columns.Add(new DataColumn("sonnum"));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dt.Rows[i]["sonnum"] = 0;
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region 仓库搜索
        ////////////////////////////////////////////////////////
        #region 根据搜索条件查询ktype的信息的结果
        /// <summary>
        /// 根据搜索条件查询ktype的信息
        /// </summary>
        /// <param name="SEtype"></param>
        /// <returns></returns>
        /// <remarks>
        /// 4.1 这个只返回 14条数据,并去掉tyid的重复的数据
        /// 6.0 这个返回 12条数据,并返回总的数量
        /// </remarks>
        public static DataSet GetStypeDataSet(SearchStype SStype)
        {
            // Writes paging, BillType and PageMode back into SStype before the search, so the
            // caller's object holds these values after the call.
            System.Data.DataSet ds = new System.Data.DataSet();
            DataTable dt = new DataTable(); ;
            if (string.IsNullOrEmpty(SStype.intPageNo))
            {
                SStype.intPageNo = "1";
            }
            SStype.intPageSize = "14";
            SStype.BillType = "";
            SStype.PageMode = "";
            // BillType is resolved from the bill name; it stays empty when no billname row
            // matches.
            string sqlstr = string.Format("select billtype from billname where billname = '{0}'", SqlEscape(SStype.BillName));
            object oZtType = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr);
            if (oZtType != null)
            {
                SStype.BillType = oZtType.ToString();
            }


            //4.1的搜索
            Procedures.Web_SearchOneEKDA proc = new Procedures.Web_SearchOneEKDA(SStype);
            // For any ZTtype other than "41" the result is a data table plus the table from
            // ExecGetParam; for "41" it is two data tables, the second from an unpaged run with
            // PageMode "1".
            if (SStype.ZTtype != "41")
            {
                ds.Tables.Add(proc.Exec());
                ds.Tables.Add(proc.ExecGetParam());

            }
            else
            {
                //4.1的获得
                ds.Tables.Add(proc.Exec());


                //6.0的获得
                SStype.intPageNo = "";
                SStype.intPageSize = "";
                SStype.PageMode = "1";
                proc = new Procedures.Web_SearchOneEKDA(SStype);
                ds.Tables.Add(proc.Exec());
            }
            return ds;
        }


        /// <summary>
        /// 根据搜索条件查询ktype的信息
        /// </summary>
        /// <param name="SEtype"></param>
        /// <returns></returns>
        /// <remarks>
        /// 4.1 这个只返回 14条数据,并去掉tyid的重复的数据
        /// 6.0 这个返回 12条数据,并返回总的数量
        /// </remarks>
        public static DataSet GetStypeDataSet(SearchStype SStype, string procName)
        {
            // Same flow as the single-argument overload, but the first procedure call uses
            // procName and the total from Exec(ref total) is handed to ExecGetParam.
            System.Data.DataSet ds = new System.Data.DataSet();
            if (string.IsNullOrEmpty(SStype.intPageNo))
            {
                SStype.intPageNo = "1";
            }
            SStype.intPageSize = "14";
            SStype.BillType = "";
            SStype.PageMode = "";
            string sqlstr = string.Format("select billtype from billname where billname = '{0}'", SqlEscape(SStype.BillName));
            object oZtType = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr);
            if (oZtType != null)
            {
                SStype.BillType = oZtType.ToString();
            }

            //4.1的搜索
            Procedures.Web_SearchOneEKDA proc = new Procedures.Web_SearchOneEKDA(SStype, procName);
            if (SStype.ZTtype != "41")
            {
                int total = 0;
                ds.Tables.Add(proc.Exec(ref total));
                ds.Tables.Add(proc.ExecGetParam(total));
            }
            else
            {
                //4.1的获得
                ds.Tables.Add(proc.Exec());


                //6.0的获得
                SStype.intPageNo = "";
                SStype.intPageSize = "";
                SStype.PageMode = "1";
                proc = new Procedures.Web_SearchOneEKDA(SStype);
                ds.Tables.Add(proc.Exec());
            }


            return ds;
        }
        #endregion
        #endregion

        #region 供应商指定搜索
        ////////////////////////////////////////////////////////
        #region 根据供应商搜索查询供应商信息的结果
        /// <summary>
        /// 根ctype搜索查询供应商ctype的信息
        /// </summary>
        /// <param name="SEtype"></param>
        /// <returns></returns>
        public static DataSet GetBtypeDataSet(SearchBtype SBtype)
        {
            // Defaults the page to 1, fixes the page size at 14 and clears PageMode in SBtype,
            // then builds the same two-table shapes as GetStypeDataSet, depending on ZTtype.
            DataSet ds = new DataSet();

            DataTable dt = new DataTable(); ;
            if (string.IsNullOrEmpty(SBtype.intPageNo))
            {
                SBtype.intPageNo = "1";
            }
            SBtype.intPageSize = "14";
            SBtype.PageMode = "";

            //4.1的搜索
            Procedures.Web_SearchOneB proc = new Procedures.Web_SearchOneB(SBtype);
            if (SBtype.ZTtype != "41")
            {
                ds.Tables.Add(proc.Exec());
                ds.Tables.Add(proc.ExecGetParam());
            }
            else
            {
                //4.1的获得
                ds.Tables.Add(proc.Exec());


                //6.0的获得
                SBtype.intPageNo = "";
                SBtype.intPageSize = "";
                SBtype.PageMode = "1";
                proc = new Procedures.Web_SearchOneB(SBtype);
                ds.Tables.Add(proc.Exec());
            }


            return ds;
        }


        /// <summary>
        /// 根ctype搜索查询供应商ctype的信息
        /// </summary>
        /// <param name="SEtype"></param>
        /// <returns></returns>
        public static DataSet GetBtypeDataSet(SearchBtype SBtype, string procName)
        {
            // Overload that passes procName to the first procedure and reuses the total from
            // Exec(ref total) for ExecGetParam when ZTtype is not "41".
            DataSet ds = new DataSet();

            DataTable dt = new DataTable(); ;
            if (string.IsNullOrEmpty(SBtype.intPageNo))
            {
                SBtype.intPageNo = "1";
            }
            SBtype.intPageSize = "14";
            SBtype.PageMode = "";

            //4.1的搜索
            Procedures.Web_SearchOneB proc = new Procedures.Web_SearchOneB(SBtype, procName);
            if (SBtype.ZTtype != "41")
            {
                int total = 0;
                ds.Tables.Add(proc.Exec(ref total));
                ds.Tables.Add(proc.ExecGetParam(total));
            }
            else
            {
                //4.1的获得
                ds.Tables.Add(proc.Exec());


                //6.0的获得
                SBtype.intPageNo = "";
                SBtype.intPageSize = "";
                SBtype.PageMode = "1";
                proc = new Procedures.Web_SearchOneB(SBtype);
                ds.Tables.Add(proc.Exec());
            }


            return ds;
        }
        #endregion
        #endregion

        #region v3,v6业务员搜索
        #region v6系统的搜索
        public static DataSet GetV6EtypeSet(SearchEtype SEtype)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            // The starting value is passed by reference to GetEV60info, and whatever comes back is
            // stored as the single count in table 0, ahead of the result rows.
            object total = 34;
            dt = new Procedures.Web_SearchOneEKDA().GetEV60info(SEtype, ref total);
            DataTable dtcount = new DataTable();
            dtcount.Columns.Add(new DataColumn("count"));
            DataRow newrow = dtcount.NewRow();
            newrow["count"] = total;
            dtcount.Rows.Add(newrow);

            ds.Tables.Add(dtcount);
            ds.Tables.Add(dt);

            return ds;
        }
        #endregion
        #region 员工搜索
        ////////////////////////////////////////////////////////
        #region 查询员工的结果
        /// <summary>
        /// 固定搜索的结果
        /// </summary>
        /// <param name="SPtype"></param>
        /// <returns></returns>
        public static DataSet GetEtypeSet(SearchEtype SEtype)
        {
            // Builds two tables from Web_SearchOneEKDA: the first unpaged with AllPage "1", the
            // second one page of 14 starting at intPageNo.
            System.Data.DataTable dt = new System.Data.DataTable();
            System.Data.DataSet ds = new System.Data.DataSet();
            string intPageNo = "1";
            string intPageSize = "14";
            string parid = SEtype.Parid;
            if (!string.IsNullOrEmpty(SEtype.intPageNo))
            {
                intPageNo = SEtype.intPageNo.Trim();
            }

            //4.1V
            #region 组织参数
            string operatorId = App.LoginUser.TypeId;
            string[] param = {/*SearchType   */  "employee",
										 /*Parid      */    parid,
										 /*KeyNo       */   "",
										 /*OrderList  */    "",
										 /*Orderkey  */     "",
										 /*Billtype   */    "",
										 /*PageMode   */    "",
										 /*StockName  */    "",
										 /*BtypeId    */    "",
										 /*PageNo     */    "",
										 /*PageSize   */    "",
										 /*AllPage    */    "1",
										 /*OperatorID */    operatorId
                                 };
            #endregion
            string proc = "Web_SearchOneEKDA";
            SqlParameter[] parameters = Procedure.GetParameterAddWithValue(proc, param);

            dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(proc, parameters);
            ds.Tables.Add(dt);
            #region 6.0的搜索
            string[] param60 = {/*SearchType   */  "employee",
										     /*Parid      */    parid,
										     /*KeyNo       */   "",
										     /*OrderList  */    "",
										     /*Orderkey  */     "",
										     /*Billtype   */    "",
										     /*PageMode   */    "",
										     /*StockName  */    "",
										     /*BtypeId    */    "",
										     /*PageNo     */    intPageNo,
										     /*PageSize   */    intPageSize,
										     /*AllPage    */   "",
										     /*OperatorID */    operatorId
                                 };
            parameters = Procedure.GetParameterAddWithValue(proc, param60);
            DataTable dt2 = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(proc, parameters);
            ds.Tables.Add(dt2);

            #endregion
            return ds;
        }
        #endregion
        #endregion
        #endregion

        #region 综合搜索
        #region 获得搜索商品的结果(ex:指定搜索)
        /// <summary>
        /// 固定搜索的结果
        /// </summary>
        /// <param name="SMore"></param>
        /// <returns></returns>
        public static DataSet GetSearchMoreDataSet(SearchPtype SMore)
        {
            // Same two-table pattern as GetPtypeDataSet but through Web_SearchMore_41: the first
            // table unpaged with AllPage "1", the second a page of 14 with the date, name and vip
            // arguments added.
            DataSet ds = new DataSet();
            //4.1V
            #region 组织参数
            string intPageNo = "1";
            if (!string.IsNullOrEmpty(SMore.intPageNo))
            {
                intPageNo = SMore.intPageNo.Trim();
            }
            string intPageSize = "14";
            // Parid is fixed to "1" in both argument sets; SearchValue and SearchMode carry the
            // user's search.
            string[] param = {/*SearchType   */  SMore.SearchType,
										 /*Parid        */  "1",
										 /*SearchList   */  SMore.SearchValue,
										 /*SearchMode   */  SMore.SearchMode,
										 /*StockName    */  SMore.StockName,
										 /*BtypeId      */  SMore.SearchBtype,
										 /*PageNo       */  "",
										 /*PageSize     */  "",
										 /*AllPage      */  "1",
										 /*Billtype     */  SMore.BillType,
										 /*OperatorID   */  SMore.OperatorID
                                 };
            #endregion
            ds.Tables.Add(Procedure.QueryProc("Web_SearchMore_41", param));
            #region 6.0V
            string[] param60 = {/*SearchType   */  SMore.SearchType,
									     /*Parid        */  "1",
									     /*SearchList   */  SMore.SearchValue,
									     /*SearchMode   */  SMore.SearchMode,
									     /*StockName    */  SMore.StockName,
									     /*BtypeId      */  SMore.SearchBtype,
									     /*PageNo       */  intPageNo,
									     /*PageSize     */  intPageSize,
									     /*AllPage      */  "",
									     /*Billtype     */  SMore.BillType,
									     /*OperatorID   */  SMore.OperatorID,
									     /*SearchDate   */  SMore.SearchDate,
									     /*ENName       */  SMore.SearchEName,
									     /*whereStr     */  "",
									     /*vipid        */  SMore.Vipid
								     };


            ds.Tables.Add(Procedure.QueryProc("Web_SearchMore_41", param60));
            #endregion
            return ds;
        }
        #endregion
        #endregion
        #region 查找业务员v3,v6的搜索



        #region 员工综合搜索
        ////////////////////////////////////////////////////////
        #region 查询员工的结果
        /// <summary>
        /// 固定搜索的结果
        /// </summary>
        /// <param name="SPtype"></param>
        /// <returns></returns>
        public static DataSet GetSelectEtypeMore(SearchEtype SEtype)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            System.Data.DataSet ds = new System.Data.DataSet();
            string intPageNo = "1";
            string intPageSize = "14";
            string operatorId = "";
            operatorId = App.LoginUser.TypeId;

            string value = SEtype.SearchValue;
            if (!string.IsNullOrEmpty(SEtype.intPageNo))
            {
                intPageNo = SEtype.intPageNo.Trim();
            }
            // The search text goes into the OrderList slot and this mode into the Orderkey slot of
            // both argument sets.
            string searchMode = "FullNameOrUserCode";//为了方便 搜索的时候直接写死

            //4.1V
            #region 组织参数
            string[] param = {/*SearchType   */  "employee",
										 /*Parid        */  "",
			                     /*KeyNo       */   "",
							     /*OrderList  */    value,
							     /*Orderkey  */     searchMode,
							     /*Billtype   */    "",
							 	/*PageMode   */    "",
							 	/*StockName  */    "",
							 	/*BtypeId    */    "",
							 	/*PageNo     */    "",
							 	/*PageSize   */    "",
							 	/*AllPage    */    "1",
							 	/*OperatorID */    operatorId
                                 };
            #endregion
            string proc = "Web_SearchOneEKDA";
            SqlParameter[] parameters = Procedure.GetParameterAddWithValue(proc, param);

            dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(proc, parameters);
            ds.Tables.Add(dt);
            #region 6.0的搜索
            string[] param60 = {/*SearchType   */  "employee",
									   /*Parid        */  "",
								     /*KeyNo       */   "",
								     /*OrderList  */    value,
								     /*Orderkey  */     searchMode,
								     /*Billtype   */    "",
								 	/*PageMode   */    "",
									/*StockName  */    "",
									/*BtypeId    */    "",
									/*PageNo     */    intPageNo,
									/*PageSize   */    intPageSize,
									/*AllPage    */    "",
									/*OperatorID */    operatorId
                                 };
            parameters = Procedure.GetParameterAddWithValue(proc, param60);
            DataTable dt2 = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(proc, parameters);
            ds.Tables.Add(dt2);

            #endregion
            return ds;
        }
        #region v6点击查看更多
        public static DataSet GetV6EtypeMore(SearchEtype SEtype)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            // Same pattern as GetV6EtypeSet with a different starting value; the count table
            // reports whatever total GetEV60info leaves in the variable.
            object total = 4;
            dt = new Procedures.Web_SearchOneEKDA().GetEV60info(SEtype, ref total);
            DataTable dtcount = new DataTable();
            dtcount.Columns.Add(new DataColumn("count"));
            DataRow newrow = dtcount.NewRow();
            newrow["count"] = total;
            dtcount.Rows.Add(newrow);

            ds.Tables.Add(dtcount);
            ds.Tables.Add(dt);
            return ds;
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #region 获得仓库的typid
        /// <summary>
        /// 获得仓库的typid
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static string GetStockTypeID(string stockName)
        {
            // Matches only stocks with sonnum=0 and soncount=0; when several share the full name,
            // top 1 takes one of them, and no match gives an empty string.
            string sqlStr = string.Format(" select top 1 typeId from stock where sonnum=0 and soncount=0 and fullname = '{0}'",
                SqlEscape(stockName));
            object oTypeId = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlStr);
            if (oTypeId == null) return string.Empty;
            else return oTypeId.ToString();
        }
        #endregion

        /// <summary>
        /// 获得会员的信息
        /// </summary>
        /// <param name="vipcode"></param>
        /// <returns></returns>
        public static DataRow GetVipInfo(string vipcode)
        {
            // Returns whatever row QueryDataRow gives for the escaped card code.
            string sqlStr = string.Format("select * from nVipCardSign where vipcardcode = '{0}' ", SqlEscape(vipcode));
            return DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sqlStr);
        }
        #region 根据某个商品类别获得父亲结点
        /// <summary>
        /// 根据某个商品类别获得父亲结点
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        public static string GetStockParid(string typeid)
        {
            // Goes up two levels: it finds the row whose typeId equals the given stock's parid and
            // returns that row's parid. For example, if stock X has parid P, the result is the
            // parid stored on row P.
            string sqlstr = string.Format(
                @"SELECT parid FROM dbo.Stock WHERE typeId=(SELECT TOP 1 parid FROM dbo.Stock WHERE typeId='{0}')",
                                            SqlEscape(typeid));
            object oParid = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlstr);
            if (oParid == null)
                return string.Empty;
            else
                return oParid.ToString();
        }
        #endregion

        public static string BeginDate
        {
            get
            {
                // Reads the start date of the monthproc row whose monthno is the literal shown,
                // formatted as year-month-day; no row gives an empty string.
                string sqlStr = "select top 1 startdate from monthproc where monthno = '本期'";
                object oBegin = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sqlStr);
                if (oBegin == null)
                    return string.Empty;
                else
                    return Convert.ToDateTime(oBegin).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// v3是否跟踪进价
        /// </summary>
        public static bool HasBuyPriceStack
        {
            get
            {
                // True only when the pricetrack value converts to 1; a missing row gives false.
                string sql = "select value from userconfig where configname='pricetrack'";
                object oValue = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sql);
                if (oValue == null)
                    return false;
                else
                    return Convert.ToInt32(oValue) == 1;
            }
        }

        #region Helper

        /// <summary>
        /// 批量查询的时候拼out值
        /// </summary>
        /// <param name="pusercodes"></param>
        /// <returns></returns>
        public static Hashtable GetPtypeidByPUserCode(string[] pusercodes)
        {
            // Maps each product usercode to its typeid in one IN query; an empty array or no
            // matches gives null, and for a duplicate usercode only the first row returned is
            // kept.
            if (pusercodes.Length == 0) return null;
            string sqlstr = string.Format("select usercode,typeid  from ptype where usercode in ( {0} ) order by usercode",
                                           GetSqlTerm(ConnvertToList(pusercodes)));
            return GetHashTable(sqlstr);
        }

        /// <summary>
        /// 将字符数组转换为List类型
        /// </summary>
        /// <param name="pusercodes"></param>
        /// <returns></returns>
        private static List<string> ConnvertToList(String[] pusercodes)
        {
            // An empty array gives null rather than an empty list; GetPtypeidByPUserCode checks
            // for empty input before it gets here.
            if (pusercodes.Length <= 0) return null;
            List<string> ls = new List<string>();
            foreach (string el in pusercodes)
            {
                ls.Add(el);
            }
            return ls;

        }






        /// <summary>
        /// 获得Sql语句中的in (....)中间的项目
        /// </summary>
        /// <param name="pusercodes"></param>
        /// <returns></returns>
        private static string GetSqlTerm(List<String> pusercodes)
        {
            // Each item is escaped and quoted, then joined with commas: ["a", "b'c"] gives
            // 'a','b''c'. An empty list gives null.
            StringBuilder resultStr = null;
            int count = pusercodes.Count;
            if (count == 0) return null;
            resultStr = new StringBuilder();
            string intField = ",";
            string quotationMark = "'";
            for (int i = 0; i < count; i++)
            {
                resultStr.Append(quotationMark + SqlEscape(pusercodes[i]) + quotationMark);
                if (i < count - 1)
                {
                    resultStr.Append(intField);
                }
            }
            return resultStr.ToString();
        }

        private static Hashtable GetHashTable(string sql)
        {
            // Runs a query whose first two columns are key and value; the result follows
            // ConvertToHashTable, including null for an empty result.
            DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sql.ToString());

            return ConvertToHashTable(dt);
        }

        /// <summary>
        /// 转义Sql字符串中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
            // becomes O''Neil. Null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion



    }
}
