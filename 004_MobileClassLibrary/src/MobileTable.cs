/*
 * Keeps bill and report grids as DataTables whose "no" column numbers the data rows and whose last
 * row, marked "合计", holds sums of Qty, Total and, when present, jsTotal. Row editors insert or
 * overwrite a row, then the old total is dropped, rows are renumbered and a new total is appended.
 * The variants differ in how they find the old total (by position or by its "合计" text), how they
 * parse cells (Convert throws on bad text, TryParse counts it as 0) and whether DataFormat formats
 * the sums. Column lookups by name ignore case, so "No" and "no" are the same column.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MobileClassLibrary;


/// <summary>
/// MobileTable 的摘要说明
/// </summary>
public class MobileTable
{
	public MobileTable()
	{
    }

    #region 1.0 【SaveTable添加合计行均适用】 AddTotalInfo添加合计信息 2012.12.11添加(未使用) 更新
    public static void AddTotalInfo(DataTable dt, DataRow dr, bool updateData, int rowIndex)
    {
        // With no row given, a total row with 0 in every other column is appended, so a fresh grid
        // starts with only its total.
        if(dr==null)
        {
            DataRow dr1=dt.NewRow();
            foreach(DataColumn dc in dt.Columns)
            {
                if(dc.ColumnName.ToLower()=="no")
                {
                    dr1["no"]="合计";
                }
                else
                {
                    dr1[dc.ColumnName]=0;
                }
            }
            dt.Rows.Add(dr1);
            return ;
        }
        // Overwrites row rowIndex column by column, so dr needs every column of dt; the total
        // stays last, which is why CalculateTotal is told to drop the last row.
        if (updateData)
        {
            foreach(DataColumn dc in dt.Columns)
            {
                dt.Rows[rowIndex][dc.ColumnName]=dr[dc.ColumnName];
            }

            CalculateTotal(dt, true);
        }
        else
        {
            // The new row lands after the existing total: rows A, B, 合计 plus C give A, B, 合计, C,
            // and CalculateTotal(dt, false) removes index 2. dr must be a detached row from
            // dt.NewRow, as Rows.Add throws for a row of another table.
            dt.Rows.Add(dr);
            CalculateTotal(dt, false);
        }
    }
    #endregion

    #region 1.01 销售, 采购单据, 添加主体内容信息【在保存前 tableCP ==new DataTable()】 20130410 更新
    /// <summary>
    /// 销售, 采购单据, 添加主体内容信息，添加保存 【在保存前就 tableCP ==new DataTable()】 20130410 更新
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="dr"></param>
    /// <param name="updateData"></param>
    /// <param name="rowIndex"></param>
    public static void AddDr(DataTable dt, DataRow dr,bool updateData, int rowIndex)
    {
        if (dr == null)
        {
            DataRow dr1 = dt.NewRow();
            dt.Rows.Add(dr1);
        }
        else if (updateData)//updateData为配置帮助接口
        {
            foreach (DataColumn dc in dt.Columns)
            {
                dt.Rows[rowIndex][dc.ColumnName] = dr[dc.ColumnName];
            }
        }
        else//商品选择帮助界面，添加
        {
            dt.Rows.Add(dr);
        }

        // 总用当前行记录在添加后再添加合计行,先去合计
        foreach (DataRow dritem in dt.Rows)//获取后台保存合计
        {
            // Only the first marked row is removed; the break also ends the foreach before the
            // changed collection is enumerated again, which would throw.
            if (dritem["no"].ToString() == "合计")
            {
                dt.Rows.Remove(dritem);
                break;
            }
        }

        // Renumbers from 1 as plain strings, e.g. "1", "2", "3"; no total row is appended here, so
        // the table leaves without one.
        for (int i = 0; i < dt.Rows.Count; i++)     //唯一注：这是 原有序号替换后面的
        {
            dt.Rows[i]["no"] = Convert.ToString((i + 1));
        }
    }
    #endregion

    #region 1.1.1 【库存状况】AddTotalInfo添加合计信息 更新【库存状况】AddTotalInfo添加合计信息 陆续统一
    public static void AddTotalInfo(DataTable dt, DataRow dr)
    {
        int RemoveIndex = -1;
        decimal decSumPDQty = 0;	//计算盘点数量 更新
        decimal decSumYKQty = 0;	//计算盘点溢亏数量 	更新 一个查询更新 不会出现多个情况
        decimal decSumStockQty = 0;	//计算账面数量

        //放在计算前面
        if (dr != null)//插入行
        {
            // dr's no must be a plain integer string: "3" overwrites row index 2, while "合计" or
            // "3. | " makes int.Parse throw.
            int rowIndex = int.Parse(dr["no"].ToString()) - 1;	//注意顺序号要从1开始 表格绑定要连续的顺序号
            foreach (DataColumn dc in dt.Columns)
            {
                dt.Rows[rowIndex][dc.ColumnName] = dr[dc.ColumnName];
            }
        }

        // Rows marked 合计 are left out of the sums, so the old total is not counted in the new one.
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // This compares the text of the value, so a total row is found whatever string
            // instance holds it.
            if (dt.Rows[i]["no"].ToString() == "合计")
            {
                // If several rows are marked, only the last one found is removed.
                RemoveIndex = i;
            }
            else
            {
                // A DBNull cell is not null but its text is empty, so blank cells are skipped;
                // non-numeric text makes decimal.Parse throw.
                if (dt.Rows[i]["PDQty"] != null && dt.Rows[i]["PDQty"].ToString() != "")
                {
                    //计算盘点数量
                    decSumPDQty = decSumPDQty + decimal.Parse(dt.Rows[i]["PDQty"].ToString());
                }
                if (dt.Rows[i]["Qty"] != null && dt.Rows[i]["Qty"].ToString() != "")
                {
                    //计算账面数量
                    decSumStockQty = decSumStockQty + decimal.Parse(dt.Rows[i]["Qty"].ToString());
                }
                if (dt.Rows[i]["YKQty"] != null && dt.Rows[i]["YKQty"].ToString() != "")
                {
                    //计算盘点溢亏数量
                    decSumYKQty = decSumYKQty + decimal.Parse(dt.Rows[i]["YKQty"].ToString());
                }
            }
        }

        if (RemoveIndex != -1)
        {
            dt.Rows.RemoveAt(RemoveIndex);
        }
        DataRow drNew = dt.NewRow();
        drNew["no"] = "合计";

        drNew["PDQty"] = decSumPDQty.ToString();
        drNew["Qty"] = decSumStockQty.ToString();
        drNew["YKQty"] = decSumYKQty.ToString();
        
        dt.Rows.Add(drNew);
    }
    #endregion 

  
    #region 1.2 DelRowInfo 删除选中行  【总共11次】,更新
    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="dt"></param>
    /// <param name="rowIndex"></param>
    public static void DelRowInfo(DataTable dt, int rowIndex)
    {
        // Only data rows may be deleted: with rows A, B, 合计 the count is 3 and only indices 0 and
        // 1 pass.
        if (rowIndex < 0 || rowIndex > dt.Rows.Count - 2)    //该行索引不为新增商品, 删除倒数两行也不允许
            return;

        // The No column must exist or Remove throws; GeSumHH8 adds it back through AddNo and
        // renumbers.
        dt.Columns.Remove("No");
        dt.Rows.RemoveAt(rowIndex);
        // The selected row and the total row are removed from the collection, so later loops here
        // see only the remaining rows.
        dt.Rows.RemoveAt(dt.Rows.Count - 1);
        GeSumHH8(dt);
    }
    #endregion


    #region 1.3 计算合计 2012.12.17已改,先删除合计行,添加当前项,后删除合计行 【计算合计】自动计算
    /// <summary>
    /// 先删除合计行,添加当前项,后删除合计行 【计算合计,自动计算,下一行,2012.12.17在备份中已经将其他调用此方法改成 添加合计项】
    /// </summary>
    /// <param name="dt"></param>
    public static void CalculateTotal(DataTable dt, bool updateData)
    {
        // false means a row was just added after the total, so the total is second to last; true
        // means a row was overwritten and the total is still last.
        if (!updateData)
            dt.Rows.RemoveAt(dt.Rows.Count - 2);//保证合计行总在最后一行,一但存在先移除
        else
            dt.Rows.RemoveAt(dt.Rows.Count - 1);

        decimal decqty = 0, dectotal = 0, decjsTotal = 0;

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // Convert.ToDecimal throws on DBNull or empty text, so each remaining row needs
            // numeric Qty and Total.
            decqty += Convert.ToDecimal(dt.Rows[i]["Qty"]);
            dectotal += Convert.ToDecimal(dt.Rows[i]["Total"]);
            // jsTotal is optional: skipped when the column is missing or the cell is blank.
            if (dt.Columns["jsTotal"] != null && dt.Rows[i]["jsTotal"].ToString().Trim().Length != 0)
            {
                decjsTotal += Convert.ToDecimal(dt.Rows[i]["jsTotal"]);
            }
        }
        DataRow drAdd = dt.NewRow();						//DataSet只有静态配置才可以赋值行正常

        drAdd["Qty"] = decqty;
        drAdd["Total"] = dectotal;
        if (dt.Columns["jsTotal"] != null)		//否则报错 多余结算列
        {
            drAdd["jsTotal"] = decjsTotal;
        }
        drAdd["no"] = "合计";
        dt.Rows.Add(drAdd);
    }
    #endregion


    #region 1.4 根据规则，计算商品合计信息，已更新 【打印,预览】 【总计21次】,更新
    /// <summary>
    /// 根据规则，计算商品合计信息【打印,预览】 【总计21次】,更新
    /// </summary>
    /// <param name="dt"></param>
    public static void GeSumHH8(DataTable dt)
    {
        // AddNo overwrites No in every row, so dt should hold no total row yet; one left in would
        // be numbered and summed like data.
        AddNo(dt);

        decimal SumQty = 0;
        decimal sumTotal = 0;
        decimal sumJsTotal = 0;

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // 有结算金额列（jsTotal）时一并合计，同 CalculateTotal，保存时表头金额取自合计行的 jsTotal
            if (dt.Columns["jsTotal"] != null && dt.Rows[i]["jsTotal"].ToString().Trim().Length != 0)
                sumJsTotal += Convert.ToDecimal(dt.Rows[i]["jsTotal"]);

            if (dt.Columns["qty"] != null)
            {
                // The cell is rewritten with DataFormat.CutZero's result, and that value is what
                // gets summed.
                dt.Rows[i]["qty"] = DataFormat.CutZero(dt.Rows[i]["qty"]);
                SumQty = SumQty + Convert.ToDecimal(dt.Rows[i]["qty"]);
            }

            if (dt.Columns["total"] != null)
            {
                dt.Rows[i]["total"] = DataFormat.CutZero(dt.Rows[i]["total"]);
                sumTotal = sumTotal + Convert.ToDecimal(dt.Rows[i]["total"]);
            }
        }

        DataRow newRow = dt.NewRow();
        newRow["No"] = "合计";

        if (dt.Columns["qty"] != null)
        {
            // Sums go through DataFormat.HHQty and HHTotal and are stored as text; jsTotal below
            // stays a raw decimal.
            newRow["qty"] = DataFormat.HHQty(SumQty).ToString();
        }

        if (dt.Columns["total"] != null)
        {
            newRow["total"] = DataFormat.HHTotal(sumTotal).ToString();
        }

        if (dt.Columns["jsTotal"] != null)
            newRow["jsTotal"] = sumJsTotal;

        dt.Rows.Add(newRow);
    }
    #endregion

    //2012.09.16创建 目的是将原项目转到新的服务器上
    #region 1.4 根据规则，计算商品合计信息，已更新 【打印,预览】GeSumHH8.0.0,,针对动态配置信息优化,取消数据格式化
    /// <summary>
    /// 根据规则，计算商品合计信息【打印,预览】GeSumHH8.0.1,,针对动态配置信息优化,取消数据格式化
    /// </summary>
    /// <param name="dt"></param>
    public static void GeSumHH2005(DataTable dt)
    {
        // Unlike GeSumHH8, qty and total are read without column checks, so both must exist.
        AddNo(dt);
        decimal SumQty = 0;
        decimal sumTotal = 0;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // Blank cells, DBNull included, count as "0"; other non-numeric text makes
            // Convert.ToDecimal throw.
            string strQty = SetValidString(dt.Rows[i]["qty"].ToString());
            SumQty = SumQty + Convert.ToDecimal(strQty);
            string strTotal = SetValidString(dt.Rows[i]["total"].ToString());
            sumTotal = sumTotal + Convert.ToDecimal(strTotal);
        }

        DataRow newRow = dt.NewRow();
        newRow["No"] = "合计";
        newRow["qty"] = DataFormat.CutZero(SumQty);
        newRow["total"] = DataFormat.GetTotal(sumTotal);

        dt.Rows.Add(newRow);
    }
    #endregion
    #region 1.7 SetValidString
    /// <summary>
    /// SetValidString
    /// </summary>
    /// <param name="value"></param>
    public static string SetValidString(string value)
    {
        // "" and null become "0", but "5" and " " come back unchanged, so whitespace still fails a
        // later decimal conversion.
        if (string.IsNullOrEmpty(value))
        {
            return "0";
        }
        else
        {
            return value;
        }
    }
    #endregion 

    #region 1.7.1 增加或重新设置序列号 【增加或重新设置序列号】 (总计5次)AddNo[公共] 20090730 经理解报表设计原理已更新
    /// <summary>
    /// 增加或重新设置序列号 【增加或重新设置序列号】 (总计5次)AddNo[公共] 20090730 经理解报表设计原理已更新
    /// </summary>
    /// <param name="dt"></param>
    public static void AddNo(DataTable dt)
    {
        if (dt != null)
        {
            if (dt.Columns["No"] == null)
                dt.Columns.Add(new DataColumn("No"));

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Every row is numbered from 1 with no check for a total row; a missing No column
                // was first added as a string column.
                dt.Rows[i]["No"] = (i + 1).ToString();
            }
        }
    }
    #endregion 

    #region ==2. 【报表处理 添加表格 序号. 目的加"."+"|",表格会出现的文字消失 原理是经理解报表SQL处理 是让零售商表格出现时排除. 20090730已更新DataTable.ConverAndFormatData()  
    /// <summary>
    /// 目的加"."+"|",表格会出现的文字消失  
    /// 原理是经理解报表SQL处理 是让零售商表格出现时排除. 20090730已更新 
    /// DataTable.ConverAndFormatData() 中处理 
    /// </summary>
    /// <param name="dt"></param>
    public static DataTable AddLayerColumnNo(DataTable dt)
    {
        if (dt.Columns["No"] == null)
            dt.Columns.Add(new DataColumn("No"));

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1) + ". | ";

            // A row whose sonnum text is not "0" gets a ".." suffix, e.g. row 3 with sonnum 2
            // becomes "3. | .."; DBNull has empty text, so it gets the suffix too.
            if (dt.Columns["sonnum"] != null && dt.Rows[i]["sonnum"].ToString() != "0")
            {
                dt.Rows[i]["No"] = (i + 1) + ". | ..";
            }
        }
        return dt;
    }
    #endregion

    #region 1.0 报表处理 添加序号 .AddColumnNo 除开 保证合计不添加序号 20090730已更新 整理所有添加看是否重复 还看经理解报表项目原理
    /// <summary>
    /// 5. 报表处理 添加序号 .AddColumnNo 除开 保证合计不添加序号 20090730已更新 整理所有添加看是否重复 还看经理解报表项目原理
    /// </summary>
    /// <param name="dt"></param>
    public static DataTable AddColumnNo(DataTable dt)
    {
        if (dt.Columns["No"] == null)
            dt.Columns.Add(new DataColumn("No"));

        // The counter is separate from the row index, so total rows are skipped without a gap: A,
        // 合计, B become "1. | ", 合计, "2. | ".
        int i = 1;
        for (int Col = 0; Col < dt.Rows.Count; Col++)
        {
            if (dt.Rows[Col]["No"].ToString().Trim() != "合计")
            {
                dt.Rows[Col]["No"] = (i++) + ". | ";  //OK且确定正常【主要是对动态配置方向的变更】
            }
        }
        return dt;
    }
    #endregion



    #region 1.7 选择商品 表格删除行【prn_local1, prn_local2, prn_local3 】任何单据均会操作 
    /// <summary>
    /// 选择商品 表格删除行DataTableDelRow【prn_local1, prn_local2, prn_local3 】任何单据均会操作 now 写上逻辑判断即BaseCom原有方法
    /// </summary>
    /// <param name="SavePTable"></param>
    public static void DataTableDelRow(DataTable SavePTable)
    {
        // With exactly two rows the table is emptied; the loop then finds nothing and the footer
        // step appends a total of zeros.
        if (SavePTable.Rows.Count == 2)
        {
            SavePTable.Clear();
        }

        for (int i = SavePTable.Rows.Count - 1; i >= 0; i--)
        {
            // This compares the text of the value, so a total row read from the data matches.
            // The last row that does not match is removed.
            if (SavePTable.Rows[i]["no"].ToString() != "合计")
            {
                SavePTable.Rows.RemoveAt(i);
                break;
            }
        }
 
        //序号从新排 方法类似DeleteRow【放这个位置保证合计的随着变化而变化】
        AddColumnNo(SavePTable);

        // Drops the old total and appends a new one summed from the rows that remain.
        DataTableAddFooterTotal(SavePTable);  //添加合计行
    }
    #endregion

    #region 1.0 报表处理 添加序号 同AddColumnNo 除开 保证合计不添加序号 床长多花利润的方法 20090730已更新 整理所有添加看是否重复 还看经理解报表项目原理
    public static DataTable GetDataTableNo(DataTable dt)
    {
        if (dt.Columns["No"] == null)
            dt.Columns.Add(new DataColumn("No"));

        // Existing rows get DBNull in a newly added ystotal column.
        if (dt.Columns["ystotal"] == null)
        {
            dt.Columns.Add("ystotal", System.Type.GetType("System.Decimal"));
        }

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            dt.Rows[i]["No"] = (i + 1) + ". | ";  //OK且确定正常【主要是对动态配置方向的变更】

            if (dt.Columns["sonnum"] != null && dt.Rows[i]["sonnum"].ToString() != "0")
            {
                dt.Rows[i]["No"] = (i + 1) + ". | ..";
            }
        }

        return dt;
    }
    #endregion

    #region 20090730 表格添加行 同DataRowUpdate 只是强调添加的dr中，数据列对应数据
    /// <summary>
    /// 注意：添加的dr中，数据列与表格中数据列一样
    /// </summary>
    /// <param name="SavePTable"></param>
    /// <param name="dr"></param>
    public static void DataTableAddRow(DataTable SavePTable, DataRow dr)
    {
        // dr's trimmed no is the key that picks which rows to overwrite; a blank key first appends
        // dr.
        string AddProductID =dr["no"].ToString().Trim();

        if (string.IsNullOrEmpty(AddProductID))
        {
            SavePTable.Rows.Add(dr);
        }

        for (int i = 0; i < SavePTable.Rows.Count; i++)
        {
            string curProductID = SavePTable.Rows[i]["no"].ToString().Trim();
            // Both sides are trimmed, so a stored "3. | " matches a key of "3. |". Every matching
            // row is overwritten; with a blank key that includes the row just appended and any
            // other blank-numbered row.
            if (curProductID == AddProductID)
            {
                foreach (DataColumn col in SavePTable.Columns)
                {
                    SavePTable.Rows[i][col.ColumnName] = dr[col.ColumnName];
                }
            }
        }
        DataTableAddFooterTotal(SavePTable);
    }
    #endregion


    #region 1.2 把合计数据加入表最后一行 包括浏览器打印表格 但有数据转excel中出来不一致 是excel不支持跨格子,按理应是汇总出来 更新
    /// <summary>
    /// 把合计数据加入表最后一行 包括浏览器打印表格 但有数据转excel中出来不一致 是excel不支持跨格子,按理应是汇总出来 更新
    /// </summary>
    /// <param name="SavePTable"></param>
    private static void DataTableAddFooterTotal(DataTable SavePTable)
    {
        AddColumnNo(SavePTable);

        for (int i = 0; i < SavePTable.Rows.Count; i++)
        {
            if (SavePTable.Rows[i]["no"].ToString().Trim() == "合计")
            {
                SavePTable.Rows.RemoveAt(i);
                break;
            }
        }

        decimal decSumQty = 0, decSumTotal = 0,decjsTotal = 0;
        for (int c = 0; c < SavePTable.Rows.Count; c++)
        {
           decimal  decqty = 0,dectotal = 0;

           // TryParse leaves 0 for blank or non-numeric text, so such cells add nothing; Qty and
           // Total columns must exist.
           decimal.TryParse(SavePTable.Rows[c]["Qty"].ToString(), out decqty);
           decSumQty += decqty;

           decimal.TryParse(SavePTable.Rows[c]["Total"].ToString(), out dectotal);
           decSumTotal += dectotal;

            // jsTotal uses Convert.ToDecimal, so unlike Qty and Total a non-numeric jsTotal
            // throws.
            if (SavePTable.Columns["jsTotal"] != null && SavePTable.Rows[c]["jsTotal"].ToString().Trim().Length != 0)
            {
                decjsTotal += Convert.ToDecimal(SavePTable.Rows[c]["jsTotal"]);
            }
        }

        DataRow drAdd = SavePTable.NewRow();						//DataSet只有静态配置才可以赋值行正常
        drAdd["Qty"] = decSumQty;
        drAdd["Total"] = decSumTotal;
        if (SavePTable.Columns["jsTotal"] != null)
        {
            drAdd["jsTotal"] = decjsTotal;
        }
        drAdd["no"] = "合计";
        SavePTable.Rows.Add(drAdd);
    }
    #endregion


    #region 1.2.1 把合计数据加入表最后一行 适用动态列配置 支持后台变动的列 实现ColumnControl 任何只能对四列统计改为对任意列统计, 但有数据转excel中出来不一致 是excel不支持跨格子,应是汇总; 浏览器打印表格
    public static void DataTableAddFooterTotal(DataTable SavePTable, string[] columnsArray)
    {
        // Sums only the columns named in columnsArray; names absent from the table are ignored.
        AddColumnNo(SavePTable);    //序号

        for (int i = 0; i < SavePTable.Rows.Count; i++)
        {
            if (SavePTable.Rows[i]["no"].ToString().Trim() == "合计")
            {
                SavePTable.Rows.RemoveAt(i);
                break;
            }
        }

        // Holds one running sum per name: the first row stores a decimal, later rows store the sum
        // as text and parse it back each time.
        Hashtable ht = new Hashtable();
        for (int i = 0; i < SavePTable.Rows.Count; i++)
        {
            foreach (string col in columnsArray)
            {
                if (SavePTable.Columns[col] != null)//存在该列
                {
                    // A name listed twice is added twice per row: ["Qty", "Qty"] over Qty values 2
                    // and 3 gives 10, not 5.
                    if (ht.ContainsKey(col))
                    {
                        decimal value=0;
                        decimal.TryParse(SavePTable.Rows[i][col].ToString(), out value);
                        
                        decimal temp=0;
                        decimal.TryParse(ht[col].ToString(), out temp);
                        temp+=value;

                        ht[col] = temp.ToString();
                    }
                    else
                    {
                        decimal value = 0;
                        decimal.TryParse(SavePTable.Rows[i][col].ToString(), out value);
                        ht.Add(col, value);
                    }
                }
            }
        }

        DataRow drAdd = SavePTable.NewRow();    //DataSet只有静态配置才可以赋值行正常
        drAdd["no"] = "合计";
        foreach (System.Collections.DictionaryEntry de in ht)
        {
            string key = de.Key.ToString();
            string value = de.Value.ToString();
            if (SavePTable.Columns[key] != null)
            {
                // The sum is written as text and the DataRow converts it to the column's type.
                drAdd[key] = value;
            }
        }
        // With no data rows the table gets a total row that holds only its 合计 marker.
        SavePTable.Rows.Add(drAdd);
    }
    #endregion
}
