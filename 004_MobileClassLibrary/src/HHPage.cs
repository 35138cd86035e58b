/*
 * Base page for bill entry built on GoodsBill. Before the base load runs, it picks the columns of
 * the PtypeLists object list from the billtype query-string value. After the base load, it hooks
 * the FormList form so that a quit button is added each time that form loads. It also offers a
 * static check of whether a bill number already exists in a given table. A further helper copies a
 * product's fields from a data table, a list selection or a data row into a PType object stored in
 * Session under "ptype".
 */
using PageCommon;
using System;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using MobileClassLibrary;
using System.Data.SqlClient;
using System.Data;

public class HHPage : GoodsBill
{
	public HHPage()
	{
	}

    protected override void OnLoad(EventArgs e)
    {
        // The field list is set before base.OnLoad runs, so it is already in place during the base
        // class's load.
        ObjectList PtypeList = (ObjectList)FindControl("PtypeLists");
        if (PtypeList != null)
        {
            // The query-string indexer returns null when billtype is absent, so ToString throws on
            // a page that has PtypeLists but no billtype. Only xk and xd, compared in lowercase,
            // get the extra jobNumber column.
            string billType = Request.QueryString["billtype"].ToString().ToLower();
            if (billType == "xk" || billType == "xd")
            {
                PtypeList.TableFields = "No;FullName;unit;recPrice;Qty;Discount;Total;jobNumber";
            }
            else
            {
                PtypeList.TableFields = "No;FullName;unit;recPrice;Qty;Discount;Total";
            }            
        }
        base.OnLoad(e);
        Form FormPtype = (Form)FindControl("FormList");
        // Attached after base.OnLoad on every page load; each time FormList fires Load,
        // FormPtype_Load adds another quit button.
        if (FormPtype != null)
            FormPtype.Load += new EventHandler(FormPtype_Load);
    }

    void FormPtype_Load(object sender, EventArgs e)
    {
        Form FormPtypeList = sender as Form;
        Button btnQuit = new Button();
        btnQuit.Text = "退出";
        // Clicking the new button runs btnCancel_Click.
        btnQuit.Click += new EventHandler(btnCancel_Click);
        FormPtypeList.Controls.Add(btnQuit);
    }

    void btnCancel_Click(object sender, EventArgs e)
    {
        Form FormBody = (Form)FindControl("FormBody");
        Form FormPtypeList = (Form)FindControl("FormList");
        // Whenever FormList exists on the page, the click leaves for Main.aspx, so FormBody is
        // activated only on pages without that form.
        if (FormPtypeList != null)
        {
            Common.Redirect("../Main.aspx");
            return;
        }

        if (FormBody != null)
        {
            ActiveForm = FormBody;
        }
    }

    /// <summary>
    /// 表中是否已经存在单据号
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="number"></param>
    /// <returns></returns>
    public static bool TBCodeAlreadyExist(string tableName, string number)
    {
        string connStr = DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
        // number has each single quote doubled, so O'Neil becomes O''Neil inside the literal.
        // tableName is placed into the SQL text as given.
        string safeNumber = number == null ? null : number.Replace("'", "''");
        string sql = string.Format("select count(*) from {0} where number='{1}'", tableName, safeNumber);
        using (SqlConnection conn = new SqlConnection(connStr))
        {
            if (conn.State == ConnectionState.Closed)
                conn.Open();
            DataTable dt = new DataTable();
            SqlDataAdapter sda = new SqlDataAdapter(sql, conn);
            sda.Fill(dt);
            // count(*) returns exactly one row. Convert.ToInt16 overflows if more than 32767 rows
            // match.
            if (Convert.ToInt16(dt.Rows[0][0]) > 0)
                return true;
            else
                return false;
        }
    }
   
    /// <summary>
    /// 将session中的信息初始化到PType对象中
    /// </summary>
    public void SetPtypeBySession(object obj)
    {           
        // obj is tested against three types in turn. If it is none of them, an empty PType is
        // still stored in Session.
        PType ptype = new PType();
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            // Only the first row is read, so an empty table throws here.
            ptype.FullName = dt.Rows[0]["pFullName"].ToString();
            ptype.TypeId = dt.Rows[0]["ptypeid"].ToString();
            ptype.Unit1 = dt.Rows[0]["unit1"].ToString();
            ptype.Unit2 = dt.Rows[0]["unit2"].ToString();
            ptype.Unit3 = dt.Rows[0]["unit3"].ToString();
            // UnitRate1 and UnitRate2 stay 0 when Common.HasValue rejects their text. Otherwise
            // decimal.Parse is used, which throws on text that is not a number; the same rule
            // repeats in the two branches below.
            decimal unitrate1 = new decimal(0);
            if (Common.HasValue(dt.Rows[0]["UnitRate1"].ToString()))
            {
                unitrate1 = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
            }
            ptype.UnitRate1 = unitrate1;
            decimal unitrate2 = new decimal(0);
            if (Common.HasValue(dt.Rows[0]["UnitRate2"].ToString()))
            {
                unitrate2 = decimal.Parse(dt.Rows[0]["UnitRate2"].ToString());
            }
            ptype.UnitRate2 = unitrate2;
            ptype.UserCode = dt.Rows[0]["pUserCode"].ToString();
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs selectArgs = (ObjectListSelectEventArgs)obj;
            ptype.FullName = selectArgs.ListItem["pFullName"].ToString();
            ptype.TypeId = selectArgs.ListItem["ptypeid"].ToString();
            ptype.Unit1 = selectArgs.ListItem["unit1"].ToString();
            ptype.Unit2 = selectArgs.ListItem["unit2"].ToString();
            ptype.Unit3 = selectArgs.ListItem["unit3"].ToString();
            decimal unitrate1 = new decimal(0);
            if (Common.HasValue(selectArgs.ListItem["UnitRate1"].ToString()))
            {
                unitrate1 = decimal.Parse(selectArgs.ListItem["UnitRate1"].ToString());
            }
            ptype.UnitRate1 = unitrate1;
            decimal unitrate2 = new decimal(0);
            if (Common.HasValue(selectArgs.ListItem["UnitRate2"].ToString()))
            {
                unitrate2 = decimal.Parse(selectArgs.ListItem["UnitRate2"].ToString());
            }
            ptype.UnitRate2 = unitrate2;
            ptype.UserCode = selectArgs.ListItem["pUserCode"].ToString();
        }
        if (obj is DataRow)
        {
            DataRow dr = (DataRow)obj;
            ptype.FullName = dr["pFullName"].ToString();
            ptype.TypeId = dr["ptypeid"].ToString();
            ptype.Unit1 = dr["unit1"].ToString();
            ptype.Unit2 = dr["unit2"].ToString();
            ptype.Unit3 = dr["unit3"].ToString();
            decimal unitrate1 = new decimal(0);
            if (Common.HasValue(dr["UnitRate1"].ToString()))
            {
                unitrate1 = decimal.Parse(dr["UnitRate1"].ToString());
            }
            ptype.UnitRate1 = unitrate1;
            decimal unitrate2 = new decimal(0);
            if (Common.HasValue(dr["UnitRate2"].ToString()))
            {
                unitrate2 = decimal.Parse(dr["UnitRate2"].ToString());
            }
            ptype.UnitRate2 = unitrate2;
            ptype.UserCode = dr["pUserCode"].ToString();
        }
        Session["ptype"] = ptype;
    }
}
