/*
 * Empty DataTable with a fixed column layout for product lines: identity, price, quantity,
 * discount and totals, unit names with their code and rates, batch and production-date fields, and
 * cost figures. Every column is created without a type, so it holds strings by default and callers
 * must parse numbers themselves.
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
	public class HPtypeTable : DataTable
	{
		public HPtypeTable()
		{
			// Columns are added in this order, so any read by column index depends on it; new
			// columns belong at the end.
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
			this.Columns.Add(new DataColumn("unitCode"));
			this.Columns.Add(new DataColumn("UnitRate1"));
			this.Columns.Add(new DataColumn("UnitRate2"));
			this.Columns.Add(new DataColumn("No"));
			this.Columns.Add(new DataColumn("jsTotal"));
			this.Columns.Add(new DataColumn("jobNumber"));
			this.Columns.Add(new DataColumn("batchs"));
			this.Columns.Add(new DataColumn("prodate"));

			this.Columns.Add(new DataColumn("costPrice"));
			this.Columns.Add(new DataColumn("costtotal"));
		}
	}
}
