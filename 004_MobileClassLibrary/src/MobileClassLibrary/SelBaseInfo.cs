/*
 * Looks up base records and products by filling SqlParameter arrays, running stored procedures
 * through DbHelperSQL.ProductDbHelper().RunProdtable, and then decorating the returned DataTable
 * for list display. Product searches branch on the account type: HHuang calls MB_hh_GetBSGoodsList
 * with type ids, while V3 calls MB_SearchMore with full names and a mode string chosen from an
 * integer mode. Decoration adds a "No" column of 1-based labels such as "1. | ". For HHuang data,
 * UnifyPtypeDt renames columns so both account types expose EntryCode and OrderQty. Many methods
 * accept con and error, but the queries here never read con, and only _GetPtype reads error.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBUtility;



namespace MobileClassLibrary
{
    public class SelBaseInfo
    {
        /// <summary>
        /// Runs Mb_SelBaseInfo with the base type's enum name and the search text; con, ztType and
        /// error are not used.
        /// </summary>
        public static DataTable GetBaseInfo(string con, AccountTtype ztType, BaseType baseType, string oldData, string eTypeId, ref string error)
        {
            SqlParameter[] p =
                 {
                     new SqlParameter("@typeName", SqlDbType.VarChar,50),//类型
                     new SqlParameter("@oldData", SqlDbType.VarChar,50),//代码或拼音码简码名称
                     new SqlParameter("@ETypeId", SqlDbType.VarChar,50)//业务员                     
                };
            p[0].Value = baseType.ToString();
            p[1].Value = oldData;
            // Only a null salesperson id falls back to "00001"; an empty string is passed through
            // unchanged.
            eTypeId = eTypeId ?? "00001";
            p[2].Value = eTypeId;
            DataTable dt =DbHelperSQL.ProductDbHelper().RunProdtable("Mb_SelBaseInfo", p);
            return dt;
        }
        /// <summary>
        /// Same parameters and defaulting as GetBaseInfo, but runs Mb_SelBaseInfo_FArapCxList
        /// instead.
        /// </summary>
        public static DataTable GetBaseInfo_FArapCxList(string con, AccountTtype ztType, BaseType baseType, string oldData, string eTypeId, ref string error)
        {
            SqlParameter[] p =
                 {
                     new SqlParameter("@typeName", SqlDbType.VarChar,50),//类型
                     new SqlParameter("@oldData", SqlDbType.VarChar,50),//代码或拼音码简码名称
                     new SqlParameter("@ETypeId", SqlDbType.VarChar,50)//业务员                     
                };
            p[0].Value = baseType.ToString();
            p[1].Value = oldData;
            eTypeId = eTypeId ?? "00001";
            p[2].Value = eTypeId;
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Mb_SelBaseInfo_FArapCxList", p);
            return dt;
        }
        
        public static DataRow GetBaseInfoRow( string con,BaseType baseType, string fullName, ref string error)
        {

            SqlParameter[] p =
                 {
                     new SqlParameter("@typeName", SqlDbType.VarChar,50),//类型
                     new SqlParameter("@oldData", SqlDbType.VarChar,50)//代码或拼音码简码名称                    
                };
            p[0].Value = baseType.ToString();
            p[1].Value = fullName;

            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Mb_SelBaseInfo", p);
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }
            else
            {
                return dt.Rows[0];
            }
        }

        /// <summary>
        /// Dispatches on ztType. HHuang fetches by ids and numbers the rows, while V3 fetches by
        /// names, then unifies and numbers them. Any other account type returns null.
        /// </summary>
        public static DataTable GetPtype(PtypeCondition ptypeConditon)
        {
            DataTable ptypeDt = null;
            switch (ptypeConditon.ztType)
            {
                case AccountTtype.HHuang:
                    {
                        ptypeDt = GetPtypeInfoHH(ptypeConditon);
                        // A null HHuang result is returned at once, since SetTableNo would fail on
                        // it.
                        if (ptypeDt == null)
                            return ptypeDt;
                        SetTableNo(ptypeDt);
                        break;
                    }
                case AccountTtype.V3:
                    {
                        GetV3PtypeInfo(ptypeConditon, ref ptypeDt);
                        // ReturnDt changes ptypeDt in place, so its return value is not needed.
                        // When the mode is neither 0 nor 1, ptypeDt is still null and ReturnDt
                        // returns immediately.
                        ReturnDt(ptypeConditon.ztType, ptypeDt);
                        break;
                    }
            }
            return ptypeDt;
        }

        /// <summary>
        /// 获取V3产品
        /// </summary>
        /// <param name="ptypeCondition"></param>
        /// <param name="ptypeDt"></param>
        private static void GetV3PtypeInfo(PtypeCondition ptypeCondition, ref DataTable ptypeDt)
        {
            // Mode 0 searches by entry code and mode 1 by full name or pinyin code. Any other mode
            // leaves ptypeDt as it was, which is null when called from GetPtype.
            switch (ptypeCondition.mode)
            {
                case 0:
                    ptypeDt = GetPtypeInfo(ptypeCondition, "entrycode");
                    break;
                case 1:
                    ptypeDt = GetPtypeInfo(ptypeCondition, "FullNameOrPyCode");
                    break;
            }
        }
        /// <summary>
        /// Adds a "No" column and fills it with 1-based labels, so the third row gets "3. | ".
        /// Adding a second column with the same name throws, so this must run only once per table.
        /// </summary>
        private static void SetTableNo(DataTable dt)
        {
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
            }
        }

        /// <summary>
        /// Parameter-list form of GetPtype with the same branching. HHuang receives the TypeId of
        /// each BaseObject, while V3 receives the FullName.
        /// </summary>
        public static  DataTable _GetPtype(AccountTtype ztType, string billtype, string con, string oldData, BaseObject btype, BaseObject ktype, BaseObject etype, DateTime billDate, string vipCardCode,
            int mode, string barCode,  ref string error)
        {
            DataTable dt = null;
            switch (ztType)
            {
                case AccountTtype.HHuang:
                    {
                        string bTypeId = btype.TypeId;
                        string kTypeId = ktype.TypeId;
                        dt = _GetPtypeInfoHH(mode, con, oldData, bTypeId, kTypeId, etype.TypeId, vipCardCode, ref error);
                        // error must be "" on entry. _GetPtypeInfoHH never sets it, so passing
                        // null or any non-empty value makes the HHuang branch return null even
                        // when rows were found.
                        if (error != "")
                        {
                            return null;
                        }
                        if (dt == null)
                            return dt;
                        // Numbering is done inline here with the same "n. | " format that
                        // SetTableNo produces.
                        dt.Columns.Add(new DataColumn("No"));
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            dt.Rows[i]["No"] = (i + 1).ToString() + ". | ";
                        }
                        break;
                    }
                case AccountTtype.V3:
                    {
                        switch (mode)
                        {
                            case 0:
                                // The V3 procedure's parameters are names (@MchvBTypeName and the
                                // like), so FullName values go into arguments that are called
                                // btypeId, ktypeId and eTypeId.
                                dt = _GetPtypeInfo((int)ztType, con, oldData, btype.FullName, ktype.FullName, billtype, billDate, etype.FullName, barCode, "entrycode",ref error);
                                break;
                          
                            case 1:
                                dt = _GetPtypeInfo((int)ztType, con, oldData, btype.FullName, ktype.FullName, billtype, billDate, etype.FullName, barCode, "FullNameOrPyCode",ref error);
                                break;
                           
                        }
                        // For V3, UnifyPtypeDt changes nothing, so this step only adds the No
                        // column; a mode other than 0 or 1 leaves dt null and the call returns at
                        // once.
                        _ReturnDt(ztType, dt,ref error);
                        break;
                    }
            }
            return dt;
        }

        /// <summary>
        /// 获取hh产品
        /// </summary>
        /// <param name="ptypeCondition"></param>
        /// <returns></returns>
        public static DataTable GetPtypeInfoHH(PtypeCondition ptypeCondition)
        {
            // The TypeId values are read from the condition, so a null btype, ktype or etype
            // throws here before any query is sent.
            string btypeId = ptypeCondition.btype.TypeId;
            string ktypeId = ptypeCondition.ktype.TypeId;
            string eTypeId = ptypeCondition.etype.TypeId;

            // Values are assigned by index below, so p[2] receives the warehouse id (@SZKTYPEID)
            // and p[3] the supplier id (@SZBTYPEID); reordering this array without updating the
            // indexes would swap them.
            SqlParameter[] p =
                 {
                     new SqlParameter("@NMODE", SqlDbType.Int),//模式 (0 条形码 1代码 2 名称 )
                     new SqlParameter("@CUSTOM1", SqlDbType.VarChar,500),//条形码
                     new SqlParameter("@SZKTYPEID", SqlDbType.VarChar,50),//库房
                     new SqlParameter("@SZBTYPEID",  SqlDbType.VarChar,50),//供应商
                     new SqlParameter("@OPERATORID",  SqlDbType.VarChar,50),//业务员
                     new SqlParameter("@VipCode",  SqlDbType.VarChar,50)
                };
            // The mode is passed unchanged as @NMODE. Its meanings per the parameter comment (0
            // barcode, 1 code, 2 name) differ from the V3 switch, where 0 is entry code and 1 is
            // name or pinyin.
            p[0].Value = ptypeCondition.mode;
            p[1].Value = ptypeCondition.oldData;
            p[2].Value = ktypeId;
            p[3].Value = btypeId;
            p[4].Value = eTypeId;
            p[5].Value = ptypeCondition.vipCode;
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_hh_GetBSGoodsList", p);
            return dt;
        }

        /// <summary>
        /// 获取hh产品
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="con"></param>
        /// <param name="oldData"></param>
        /// <param name="btypeId"></param>
        /// <param name="ktypeId"></param>
        /// <param name="eTypeId"></param>
        /// <param name="vipCode"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static DataTable _GetPtypeInfoHH(int mode, string con, string oldData,
            string btypeId,string ktypeId, string eTypeId,string vipCode, ref string error)
        {
            // Same procedure call as GetPtypeInfoHH, taking loose arguments instead of a
            // PtypeCondition; con and error are not used.
            SqlParameter[] p =
                 {
                     new SqlParameter("@NMODE", SqlDbType.Int),//模式 (0 条形码 1代码 2 名称 )
                     new SqlParameter("@CUSTOM1", SqlDbType.VarChar,500),//条形码
                     new SqlParameter("@SZKTYPEID", SqlDbType.VarChar,50),//库房
                     new SqlParameter("@SZBTYPEID",  SqlDbType.VarChar,50),//供应商
                     new SqlParameter("@OPERATORID",  SqlDbType.VarChar,50),//业务员
                     new SqlParameter("@VipCode",  SqlDbType.VarChar,50)
                };
            p[0].Value = mode;
            p[1].Value = oldData;
            p[2].Value = ktypeId;
            p[3].Value = btypeId;
            p[4].Value = eTypeId;
            p[5].Value = vipCode;
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_hh_GetBSGoodsList", p);
            return dt;
        }

        public static DataRow GetBaseInfoRow( string con,BaseType baseType, string fullName, int priceMode, ref string error)
        {

            SqlParameter[] p =
                 {
                     new SqlParameter("@typeName", SqlDbType.VarChar,50),//类型
                     new SqlParameter("@oldData", SqlDbType.VarChar,50),//代码或拼音码简码名称
                     new SqlParameter("@PriceMode", SqlDbType.VarChar,50)//读价格模式
                };
            p[0].Value = baseType.ToString();
            p[1].Value = fullName;
            p[2].Value =priceMode;

            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("Mb_SelBaseInfo",p);
            if (dt == null ||dt.Rows.Count == 0)
            {
                return null;
            }
            else
            {
                return dt.Rows[0];
            }

        }


        /// <summary>
        /// 获取v3产品
        /// </summary>
        /// <param name="ptypeCondition"></param>
        /// <param name="chvMode"></param>
        /// <returns></returns>
        public static DataTable GetPtypeInfo(PtypeCondition ptypeCondition, string chvMode)
        {
            // The V3 search filters by names, so FullName values are taken from each BaseObject
            // rather than TypeId.
            int ztType = (int)ptypeCondition.ztType;
            string btypeName = ptypeCondition.btype.FullName;
            string ktypeName = ptypeCondition.ktype.FullName;
            string eTypeName = ptypeCondition.etype.FullName;
            string billType = ptypeCondition.billtype;
            SqlParameter[] p =
                 {
                     new SqlParameter("@type", SqlDbType.Int,50),//账套类型
                    new SqlParameter("@MchvDBName", SqlDbType.VarChar,15),//            库存='stock',入库单='is',出库单='OS', 盘点单='CK' ,调拨单='OI',制单单='MP',供应商='btype',产品类别='ptype'"
                    new SqlParameter("@MchvPOS",  SqlDbType.VarChar,50),
                    new SqlParameter("@MchvBTypeName",  SqlDbType.VarChar,50),
                   new SqlParameter("@MchvKTypeName",  SqlDbType.VarChar,50),
                    new SqlParameter("@MintBillType",  SqlDbType.VarChar,50),
                   new SqlParameter("@MchvBillDate",  SqlDbType.VarChar,50),
                   new SqlParameter("@MchvETypeName",  SqlDbType.VarChar,50),
                  new SqlParameter("@MchvVipCardCode",  SqlDbType.VarChar,50),
                  new SqlParameter("@MchvMode",  SqlDbType.VarChar,50),//  (entrycode)
                    new SqlParameter("@MintPageSize", SqlDbType.Int, 4)    //每页的记录数 (默认是 15) 
                };
            p[0].Value = ztType;
            // "ptype" selects the product listing from the options listed in the @MchvDBName
            // comment.
            p[1].Value = "ptype";
            p[2].Value = ptypeCondition.oldData;
            p[3].Value = btypeName;
            p[4].Value = ktypeName;
            p[5].Value = billType;
            p[6].Value = ptypeCondition.billDate;
            p[7].Value = eTypeName;
            p[8].Value = ptypeCondition.vipCardCode;
            p[9].Value = chvMode;
            // The page size is set to 500000 so that one call normally returns every match instead
            // of a short page.
            p[10].Value = 500000;
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_SearchMore", p);
            return dt;    
        }

         public static DataTable _GetPtypeInfo(int ztType, string con, string oldData,string btypeId,
         string ktypeId,string billType,DateTime billDate,string eTypeId,string vipCardCode,string chvMode,ref string error)
        {
             SqlParameter[] p =
                 {
                     new SqlParameter("@type", SqlDbType.Int,50),//账套类型
                    new SqlParameter("@MchvDBName", SqlDbType.VarChar,15),//            库存='stock',入库单='is',出库单='OS', 盘点单='CK' ,调拨单='OI',制单单='MP',供应商='btype',产品类别='ptype'"
                    new SqlParameter("@MchvPOS",  SqlDbType.VarChar,50),
                    new SqlParameter("@MchvBTypeName",  SqlDbType.VarChar,50),
                   new SqlParameter("@MchvKTypeName",  SqlDbType.VarChar,50),
                    new SqlParameter("@MintBillType",  SqlDbType.VarChar,50),
                   new SqlParameter("@MchvBillDate",  SqlDbType.VarChar,50),
                   new SqlParameter("@MchvETypeName",  SqlDbType.VarChar,50),
                  new SqlParameter("@MchvVipCardCode",  SqlDbType.VarChar,50),
                  new SqlParameter("@MchvMode",  SqlDbType.VarChar,50),//  (entrycode)
                    new SqlParameter("@MintPageSize", SqlDbType.Int, 4)    //每页的记录数 (默认是 15) 
                };
            // The date is passed as a DateTime into a VarChar parameter, while GetPtypeInfo passes
            // the condition's billDate unchanged.
            p[0].Value = ztType;
            p[1].Value = "ptype";
            p[2].Value = oldData;  
            p[3].Value = btypeId; 
            p[4].Value = ktypeId;
            p[5].Value = billType;
            p[6].Value = billDate;  
            p[7].Value = eTypeId; 
            p[8].Value = vipCardCode;    
            p[9].Value = chvMode; 
            p[10].Value = 500000;                 
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_SearchMore",p);
            return dt;    
        }

         /// <summary>
         /// Fetches with GetBaseInfo and numbers the rows. Unlike the (AccountTtype, DataTable)
         /// overload, it does not call UnifyPtypeDt, so the column names stay as the procedure
         /// returns them.
         /// </summary>
         public static DataTable ReturnDt(string con, AccountTtype ztType, BaseType type, string oldData, string eTypeId, ref string error)
        {
            DataTable dt = GetBaseInfo(con, ztType, type, oldData, eTypeId, ref error);
            if (dt == null)
            {
                return dt;
            }
            dt.Columns.Add(new DataColumn("No"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["No"] = (i+1).ToString()+". | ";
            }
            return dt;
        }

         /// <summary>
         /// Same as the ReturnDt overload above, but fetches through GetBaseInfo_FArapCxList.
         /// </summary>
         public static DataTable ReturnDt_FArapCxList(string con, AccountTtype ztType, BaseType type, string oldData, string eTypeId, ref string error)
         {
             DataTable dt = GetBaseInfo_FArapCxList(con, ztType, type, oldData, eTypeId, ref error);
             if (dt == null)
             {
                 return dt;
             }
             dt.Columns.Add(new DataColumn("No"));
             for (int i = 0; i < dt.Rows.Count; i++)
             {
                 dt.Rows[i]["No"] = (i + 1).ToString()+". | ";
             }
             return dt;
         }

         /// <summary>
         /// 把数据中东西格式统一
         /// </summary>
         /// <param name="ztType"></param>
         /// <param name="dt"></param>
         /// <returns></returns>
         public static DataTable ReturnDt(AccountTtype ztType, DataTable dt)
         {
             // A null table is passed straight back, so callers must still check the result for
             // null.
             if (dt == null)
             {
                 return dt;
             }
             // The table is modified in place and the same instance is returned. Calling this
             // twice on one table fails: the HHuang rename cannot find "barcode" again, and a
             // second "No" column is a duplicate.
             UnifyPtypeDt(dt, ztType);
             dt.Columns.Add(new DataColumn("No"));
             for (int i = 0; i < dt.Rows.Count; i++)
             {
                 dt.Rows[i]["No"] = (i + 1).ToString()+". | ";
             }
             return dt;
         }

        /// <summary>
         /// 把数据中东西格式统一
        /// </summary>
        /// <param name="ztType"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
         public static DataTable _ReturnDt(AccountTtype ztType, DataTable dt,ref string error)
         {
             // Behaves identically to ReturnDt(AccountTtype, DataTable); error is neither read nor
             // set.
             if (dt == null)
             {
                 return dt;
             }
             UnifyPtypeDt(dt, ztType);
             dt.Columns.Add(new DataColumn("No"));
             for (int i = 0; i < dt.Rows.Count; i++)
             {
                 dt.Rows[i]["No"] = (i + 1).ToString()+". | ";
             }
             return dt;
         }


         /// <summary>
         /// Decorates multi-level lists differently from the other helpers. An empty table becomes
         /// null, labels start at 0 with no separator, and rows with SonNum above 0 get "..."
         /// appended; for example, row 2 with SonNum 3 shows "2...".
         /// </summary>
         public static DataTable GetMulBaseAfterDecorate(DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0)
                return null;
            dt.Columns.Add(new DataColumn("No"));
            // Sel is added as an untyped column, which defaults to string, so each row stores the
            // text form of false.
            dt.Columns.Add(new DataColumn("Sel"));         
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Convert.ToInt32 throws if the table has no SonNum column or the value is DBNull,
                // so the procedure must always return it filled.
                dt.Rows[i]["No"] = Convert.ToInt32(dt.Rows[i]["SonNum"]) > 0 ? i.ToString() + "..." : i.ToString();
                dt.Rows[i]["Sel"] = false;
            }
            return dt;
        }

        /// <summary>
        /// For HHuang only, renames barcode to EntryCode and Qty to OrderQty and adds an empty
        /// FactQty column, so HHuang tables match the V3 column names. Both source columns must
        /// exist, or the rename throws; other account types are left untouched.
        /// </summary>
        public static void UnifyPtypeDt(DataTable dt, AccountTtype ztType)
        {
            if (ztType == AccountTtype.HHuang)
            {
                dt.Columns["barcode"].ColumnName = "EntryCode";
                dt.Columns["Qty"].ColumnName = "OrderQty";
                dt.Columns.Add(new DataColumn("FactQty"));
            }
        }

        public static DataTable GetBaseInfoForUserList(string con, AccountTtype type, string baseType, string typeId,int flag, ref string error)
        {
            // Per the parameter comment, @Type is 1 for v3 and 2 for hh, and the enum's integer
            // value is passed directly. flag selects all rows, the previous row or the next row
            // relative to typeId.
            SqlParameter[] p =
                 {
                     new SqlParameter("@Type", SqlDbType.Int,50),//(1 v3 2 hh) 账套类型
                     new SqlParameter("@BaseType", SqlDbType.VarChar,10),//list的类型 ( PType,Btype,Employee,KType ) 
                     new SqlParameter("@TypeId", SqlDbType.VarChar,50),//ListView1当前行的TypeId
                     new SqlParameter("@PreOrNext", SqlDbType.Int)//0(默认值) 表示全部显示 1 表示上一行 2 表示下一行
                };
            p[0].Value = (int)type;
            p[1].Value = baseType;
            p[2].Value = typeId;
            p[3].Value = flag;
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_SelBaseForUser", p);
            // The result goes through GetMulBaseAfterDecorate, so an empty result reaches the
            // caller as null, not as an empty table.
            return GetMulBaseAfterDecorate(dt);              
        }

        internal static DataRow GetEtypeBaseInfo(string fullName, ref string error)
        {
            // A null name becomes an empty string, and each single quote is doubled so a name
            // containing one stays inside the SQL string literal.
            string safeName = (fullName ?? string.Empty).Replace("'", "''");
            string sqlCmd = string.Format("select typeId,UserCode,FullName from Employee where FullName='{0}'", safeName);
            // Matches FullName exactly; if several employees share the name, QueryDataRow decides
            // which row comes back.
            DataRow row = DbHelperSQL.ProductDbHelper().QueryDataRow(sqlCmd);
            if (row != null)
            {
                return row;
            }
            else
            {
                return null;
            }
        }

    }
}
