/*
 * Empty DataTable with the column layout for stock-count lines: product identity, several quantity
 * columns, cost and price figures and three date columns. Every column is untyped, so values are
 * strings by default. No column has an expression, so nothing is derived here and callers must
 * fill each one.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MobileClassLibrary
{
	public class StockCheckDT : DataTable
	{
		public StockCheckDT()
		{
			// Columns are added in this order, so any read by column index depends on it; new
			// columns belong at the end.
			this.Columns.Add(new DataColumn("PTypeId"));
			this.Columns.Add(new DataColumn("No"));
			this.Columns.Add(new DataColumn("EntryCode"));
			this.Columns.Add(new DataColumn("UserCode"));
			this.Columns.Add(new DataColumn("FullName"));
			this.Columns.Add(new DataColumn("Unit1"));
			this.Columns.Add(new DataColumn("QTY"));
			this.Columns.Add(new DataColumn("PDQty"));
			this.Columns.Add(new DataColumn("YKQty"));
			this.Columns.Add(new DataColumn("Total"));
			this.Columns.Add(new DataColumn("JobNumber"));
			this.Columns.Add(new DataColumn("batchs"));
			this.Columns.Add(new DataColumn("GoodsCostPrice"));
			this.Columns.Add(new DataColumn("GoodsNumber"));
            this.Columns.Add(new DataColumn("COSTMODE"));
			this.Columns.Add(new DataColumn("PrePrice4"));
            this.Columns.Add(new DataColumn("StockQty"));
            this.Columns.Add(new DataColumn("Batchs"));
            this.Columns.Add(new DataColumn("Price"));
            this.Columns.Add(new DataColumn("PreTotal"));
            
           
            this.Columns.Add(new DataColumn("OutFactoryDate"));
            this.Columns.Add(new DataColumn("ProduceDate"));
            this.Columns.Add(new DataColumn("ValidDate"));
        }
    }
}
