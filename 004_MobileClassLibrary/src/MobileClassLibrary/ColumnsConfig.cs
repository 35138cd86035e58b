/*
 * Reads and writes a column-layout string of '1' and '0' characters, where each ColumnsConfigType
 * owns a block of ten characters starting at (int)type * 10. GetBoolFromString cuts one block into
 * ten flags. ReturnColumnsConfig and GetColumnsConfigDt turn those flags into column names, or
 * into rows of label and checked state. Edited flags go back through WriteColumnsConfigToString,
 * which splices them into the full string with ReplacePartString. SaveArrangeConfig passes the
 * whole string to the MB_ModifyLim stored procedure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace MobileClassLibrary
{
    public class ColumnsConfig
    {
         #region 1.0 公共方法 //把限制，根据不同类型截取对应的lims bool数组
         /// <summary>
         /// 把限制，根据不同类型截取对应的lims bool数组
         /// </summary>
        /// <param name="lims"></param>
        /// <param name="type">0.销售,1.采购,2.库存 ColumnsConfigType</param>
         /// <returns>返回bool数组</returns>
        public static bool[] GetBoolFromString(string lims,  ColumnsConfigType type)
        {
            bool[] newLims = new bool[10];
            //type = 0.销售,1.采购,2.库存 ColumnsConfigType
            int index = (int)type;
            lims.Substring(index * 10, 10);
            for(int i=0;i<10;i++)
            {
                // Only the character '1' gives true; '0' or anything else gives false. For type
                // value 1 and lims "0000000000" + "1101000000", characters 10 to 19 are read,
                // giving true, true, false, true and six false. lims must hold at least (index +
                // 1) * 10 characters or the indexing throws.
                newLims[i] = lims[index * 10 + i] == '1' ? true : false ;
            }
            return newLims;
        }
        #endregion

         #region 2.0 返回格式化的列名List<string> 意义不大. 20110809
         /// <summary>
        /// 返回格式化的列名List<string> 意义不大.
        /// </summary>
        public static List<string> ReturnColumnsConfig(string lims, ColumnsConfigType type, AccountTtype zttype)
        {
            bool[] limArray = GetBoolFromString(lims, type);
            List<string> list = new List<string>();
            // The two lowest type values share the seven bill columns; flags 7 to 9 of the block
            // are never read.
            if ((int)type < 2)
            {
                // An unchecked column adds an empty string instead of being skipped, so each list
                // position keeps matching its flag position.
                list.Add(limArray[0] ? ";UserCode" : "");
                list.Add(limArray[1] ? ";FullName" : "");
                list.Add(limArray[2] ? ";recPrice" : "");
                list.Add(limArray[3] ? ";unit" : "");
                list.Add(limArray[4] ? ";Qty" : "");
                list.Add(limArray[5] ? ";Discount" : "");
                list.Add(limArray[6] ? ";Total" : "");
            }
            else if (type == ColumnsConfigType.StockStatus)
            {
                // Stock status uses six flags and lower-case field names; a type that is neither
                // below 2 nor StockStatus returns an empty list.
                list.Add(limArray[0] ? ";usercode" : "");
                list.Add(limArray[1] ? ";fullname" : "");
                list.Add(limArray[2] ? ";qty" : "");
                list.Add(limArray[3] ? ";price1" : "");
                list.Add(limArray[4] ? ";price" : "");
                list.Add(limArray[5] ? ";total" : "");
            }
            return list;
        }
        #endregion


         #region 5.0 返回格式化的列名DataTable 配置list
         /// <summary>
         /// DataTable表格列显示状态描述
         /// </summary>
         /// <param name="lims"></param>
         /// <returns></returns>
        public static System.Data.DataTable GetColumnsConfigDt(string lims, ColumnsConfigType type,AccountTtype ztype)
        {
             bool[] limArray = GetBoolFromString(lims, type);
            System.Data.DataTable dt = new System.Data.DataTable();
            // Both columns are added without a data type, so they are string columns and the flags
            // are stored as text.
            dt.Columns.Add("ColumnName");
            dt.Columns.Add("Checked");
            if ((int)type < 2)
            {
                dt.Rows.Add("1. 编码", limArray[0]);
                dt.Rows.Add("2. 名称", limArray[1]);
                dt.Rows.Add("3. 单价", limArray[2]);
                dt.Rows.Add("4. 单位", limArray[3]);
                dt.Rows.Add("5. 数量", limArray[4]);
                dt.Rows.Add("6. 折扣", limArray[5]);
                dt.Rows.Add("7. 金额", limArray[6]);
            }
            else
            {
                dt.Rows.Add("1. 编码", limArray[0]);
                dt.Rows.Add("2. 名称", limArray[1]);
                dt.Rows.Add("3. 库存", limArray[2]);

                // Only the label of the fourth row depends on the account type; its flag is
                // limArray[3] either way.
                string value = ztype== AccountTtype.HHuang ? "4. 零售价" : "4. 预设售价1";
                dt.Rows.Add(value, limArray[3]);
                dt.Rows.Add("5. 成本均价", limArray[4]);
                dt.Rows.Add("6. 库存金额", limArray[5]);
            }
            return dt;
        }
        #endregion


         #region 11.0 把编辑后的排版设置格式化成String
         /// <summary>
         /// 把编辑后的排版设置格式化成String
         /// </summary>
         /// <param name="templeLim"></param>
         /// <returns></returns>
         public static string WriteColumnsConfigToString(bool[] templeLim, string configLims, ColumnsConfigType type)
         {
             int index = (int)type * 10;
             string lims = "";
             for (int i = 0; i < templeLim.Length; i++)
             {
                 // One character per flag, so the written length is templeLim.Length; with more
                 // than ten flags the write runs into the next type's block.
                 lims += templeLim[i] ? "1" : "0";
             }
             // Replacing rather than inserting keeps the string length unchanged, so the other
             // blocks keep their offsets.
             return ReplacePartString(configLims, index, lims);
         }
         #endregion

         #region 12.0 设置配置字符串的指定部分
        /// <summary>
        /// 设置配置字符串的指定部分
        /// </summary>
        /// <param name="oldValue">原先的List</param>
        /// <param name="index">替换的位置 0--type 1.4--sale  2.4--type 3.4--purchase 4.0--impoly</param>
        /// <param name="replaceValue">设置的值</param>
        /// <returns></returns>
         public static string ReplacePartString(string oldValue, int index, string replaceValue)
         {
             // Removes exactly as many characters as will be inserted; index + replaceValue.Length
             // must not exceed oldValue.Length or Remove throws. Example: "ABCDEF", index 2, "xy"
             // gives "ABEF", then "ABxyEF".
             oldValue = oldValue.Remove(index, replaceValue.Length);
             return oldValue.Insert(index, replaceValue);
         }
        #endregion

         #region ============ 20090623 保存单据排版，新集合数据字段顺序Impoly+Sale+Purchase简便方法1.0 ============
        public static bool SaveArrangeConfig(string con, string lims, string etypeId)
        {
            DBHelper db = DBHelper.CreateDbhelper(con);

            SqlParameter[] paras = new SqlParameter[3];
            paras[0] = new SqlParameter("@Type", SqlDbType.Int);
            // @Type is fixed at 4 here, and @Arrange carries the full layout string rather than
            // one type's block.
            paras[0].Value = 4;
            paras[1] = new SqlParameter("@Arrange", SqlDbType.VarChar, 200);
            paras[1].Value = lims;
            paras[2] = new SqlParameter("@EtypeId", SqlDbType.VarChar, 50);
            paras[2].Value = etypeId;

            bool success = db.UpdateData("MB_ModifyLim", paras);

            return success;
        }
        #endregion
    }
}
