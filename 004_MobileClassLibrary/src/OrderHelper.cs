/*
 * Builds the current user's default stock and default employee objects from the User kept in the
 * session under "CurUser", and fills an ObjectList's field list from web menu settings. The
 * private getters return empty strings when no user is in session, and GetStock and GetEType turn
 * an empty id into null. So DefaultKtype and DefaultEtype are null when nobody is logged in or no
 * default id is set, and each read builds a new object.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Model;
using MobileClassLibrary;

  
public class OrderHelper
{
	public OrderHelper()
	{
	}


    private static string EtypeID
    {
        get
        {
            if (HttpContext.Current.Session[ "CurUser"]==null)
            {
                return string.Empty;
            }
            return ((User)(HttpContext.Current.Session["CurUser"])).DefaultEtypeID;
        }
    }
    private static string Etype
    {
        get
        {
            if (HttpContext.Current.Session["CurUser"] == null)
            {
                return string.Empty;
            }
            return ((User)(HttpContext.Current.Session["CurUser"])).DefaultEtype;
        }
    }

    private static string StockID
    {
        get
        {
        if (HttpContext.Current.Session["CurUser"] == null)
        {
            return string.Empty;
        }
            return ((User)(HttpContext.Current.Session["CurUser"])).DefaultStockID;
        }
    }

    private static string Stock
    {
        get
        {
            if (HttpContext.Current.Session["CurUser"] == null)
            {
                return string.Empty;
            }
            return ((User)(HttpContext.Current.Session["CurUser"])).DefaultStock;
        }
    }
    public static KType DefaultKtype
    {
        get{return GetStock();}
    }

    public static EType DefaultEtype
    {
        get { return GetEType(); }
    }


    private static KType GetStock()
    {
        KType k = new KType();
        // Only the id decides; the name is copied even when it is empty.
        if (string.IsNullOrEmpty(StockID))
        {
            return null;
        }
        k.TypeId = StockID;
        k.FullName = Stock;
        return k;
    }

    private static EType GetEType()
    {
        EType e = new EType();
        if (string.IsNullOrEmpty(EtypeID))
        {
            return null;
        }

        e.TypeId = EtypeID;
        e.FullName = Etype;
        return e;
    }

 
 
    /// <summary>
    /// Acts only when the control is an ObjectList; any other control is left unchanged.
    /// </summary>
    public static void SetShowObjectListFields(Control Controls)
    {

      
        if (Controls is ObjectList)
        {
            ObjectList _objlist = (ObjectList)Controls;


            string typeid = App.LoginUser.TypeId.Trim();

            string webid = HttpContext.Current.Request.QueryString["webid"].Trim();
            // The field list depends on both the login user's type id and the page's webid query
            // value.
            DataTable WebMenuFieldsList = WebMenu.GetFieldsList(typeid,webid);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each row's FieldData is followed by ";", and "No;" is put first, e.g. rows A and B
            // give "No;A;B;".
            foreach (DataRow row in WebMenuFieldsList.Rows)
            {
                sb.Append(row["FieldData"].ToString() + ";");
            }
            _objlist.TableFields = "No;";
            _objlist.TableFields += sb.ToString();
        }
   }
}
