/*
 * Empty DataTable with the column layout for product lines on bills. It holds identity, price,
 * quantity, discount, unit and batch columns, plus validity and factory dates, a stock id for
 * transfers, a gift type and process columns. It also holds tax-inclusive price and tax fields, a
 * provider, an order and an operator cost. All columns are untyped, so they default to strings.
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
	public class PtypeDt : DataTable
	{
		public PtypeDt()
		{
			this.Columns.Add(new DataColumn("PTypeId"));
			this.Columns.Add(new DataColumn("UserCode"));
			this.Columns.Add(new DataColumn("FullName"));
			this.Columns.Add(new DataColumn("recPrice"));
			this.Columns.Add(new DataColumn("Qty"));
			this.Columns.Add(new DataColumn("Discount"));
			this.Columns.Add(new DataColumn("Total"));
			this.Columns.Add(new DataColumn("EntryCode"));
			this.Columns.Add(new DataColumn("unit"));
			this.Columns.Add(new DataColumn("unit1"));
			this.Columns.Add(new DataColumn("unit2"));
			this.Columns.Add(new DataColumn("unit3"));
			this.Columns.Add(new DataColumn("UnitRate1"));
			this.Columns.Add(new DataColumn("UnitRate2"));
			this.Columns.Add(new DataColumn("No"));
			this.Columns.Add(new DataColumn("jsTotal"));
			this.Columns.Add(new DataColumn("jobNumber"));

			this.Columns.Add(new DataColumn("batchs"));
			
			this.Columns.Add(new DataColumn("ValidityPeriod"));
			this.Columns.Add(new DataColumn("OutFactoryDate"));
			/////////加调拨
			this.Columns.Add(new DataColumn("StockUniqueID"));
			/////////加调拨
			this.Columns.Add(new DataColumn("GTypeID"));//礼品类型Id
			/////////加工序
			this.Columns.Add(new DataColumn("Standard"));//标准
			this.Columns.Add(new DataColumn("shhw"));//工序
			this.Columns.Add(new DataColumn("shhwID"));//工序Id

			// Price and the tax columns are independent of recPrice. No column has an expression,
			// so filling one never updates another.
			this.Columns.Add(new DataColumn("Price"));
			this.Columns.Add(new DataColumn("taxPrice"));
			this.Columns.Add(new DataColumn("taxTotal"));
			this.Columns.Add(new DataColumn("Tax"));
			this.Columns.Add(new DataColumn("ProviderID"));
			this.Columns.Add(new DataColumn("GoodsOrder"));
			this.Columns.Add(new DataColumn("OperCostPrice"));
		}
	}
}
