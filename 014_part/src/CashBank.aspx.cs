/*
 * Browses a tree of bank accounts one level at a time, starting from the children of "00001". The
 * list currently shown is kept in ViewState["dt"]. Each step down pushes the table being left onto
 * a history stack in ViewState, under keys "previousLayer1", "previousLayer2" and so on, with
 * "previousLayerCount" as the depth. Going back pops that stack.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Data.SqlClient;

public partial class MobileWeb_Bank_CashBank : MobilePage
{
    /// <summary>
    /// These fields only live for one request, because the page object is rebuilt on every
    /// postback; all navigation state that lasts between requests is kept in ViewState.
    /// </summary>
    private int count;
    private string sonCount;
    private string parid;
    private DataTable previousLayer;
    protected void Page_Load(object sender, EventArgs e)
    {
        // On the first request the list starts at the root "00001" with an empty history at depth
        // 0.
        if (!IsPostBack)
        {
            SetNewValueToList("00001");
            ViewState["previousLayerCount"] = 0;
            count = (int)ViewState["previousLayerCount"];
            ViewState["previousLayer" + count] = null;

        }
    }
    protected void CmdPreviousLayer_Click(object sender, EventArgs e)
    {
        count = (int)ViewState["previousLayerCount"];
        // Example: at depth 2, going back binds the table stored under "previousLayer2", clears
        // that key and sets depth 1; going back again falls to the else branch.
        if (count > 1 && (ViewState["previousLayer" + count] != null))
        {
            previousLayer = (DataTable)ViewState["previousLayer" + count];
            MoneyList.DataSource = previousLayer;
            MoneyList.DataBind();
            ViewState["dt"] = previousLayer;
            count = (int)ViewState["previousLayerCount"];
            ViewState["previousLayer" + count] = null;
            count--;
            ViewState["previousLayerCount"] = count;
        }
        else
        {
            // At depth 1 or 0, or when the stored table is missing, the root list is fetched again
            // from the data layer and the history is reset.
            SetNewValueToList("00001");
            ViewState["previousLayerCount"] = 0;
            count = (int)ViewState["previousLayerCount"];
            ViewState["previousLayer" + count] = null;
        }
    }
    protected void CmdNextLayer_Click(object sender, EventArgs e)
    {
        // Goes down through the first row of the current list; an empty list does nothing.
        if (MoneyList.Items.Count > 0)
        {
            // The current table is read before SetValueToList runs, because SetNewValueToList
            // overwrites ViewState["dt"] with the child table.
            previousLayer = (DataTable)ViewState["dt"];
            sonCount = previousLayer.Rows[0]["sonnum"].ToString();
            parid = previousLayer.Rows[0]["TypeId"].ToString();
            SetValueToList(sonCount, parid);
            if (ViewState["hasSonFlag"] == null)
            {
                return;
            }
            // A table is pushed only when child rows were really loaded, so the history depth
            // matches the number of levels descended.
            if ((bool)ViewState["hasSonFlag"])
            {
                count = (int)ViewState["previousLayerCount"];
                count++;
                ViewState["previousLayerCount"] = count;
                ViewState["previousLayer" + count] = previousLayer;
            }
        }

    }


    protected void MoneyList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        //获得DataSource中父项的信息
        previousLayer = (DataTable)ViewState["dt"];

        // The selected row's child count and id decide whether to go down, just as the first row
        // does in CmdNextLayer_Click.
        sonCount = e.ListItem["sonnum"].ToString();
        parid = e.ListItem["TypeId"].ToString();

        SetValueToList(sonCount, parid);
        if (ViewState["hasSonFlag"] == null)
        {
            return;
        }
        if ((bool)ViewState["hasSonFlag"])
        {
            count = (int)ViewState["previousLayerCount"];
            count++;
            ViewState["previousLayerCount"] = count;
            ViewState["previousLayer" + count] = previousLayer;
        }
    }
    private void SetValueToList(string sonCount, string parid)
    {
        // int.Parse throws on a non-numeric or out-of-range sonnum value.
        if (int.Parse(sonCount) > 0)
        {
            SetNewValueToList(parid);
            ViewState["hasSonFlag"] = true;
        }
        else
        {
            {
                // For a leaf item the current table is bound again, so the list does not change
                // and no history entry is added.
                MoneyList.DataSource = (DataTable)ViewState["dt"];
                MoneyList.DataBind();
                ViewState["hasSonFlag"] = false;
            }
        }
    }
    private void SetNewValueToList(string parid)
    {
        // The fetched table becomes the current layer, which the next-layer button and the history
        // push both read.
        DataTable dt = BllByV3.GetAccountAll_Bank(parid);
        MoneyList.DataSource = dt;
        MoneyList.DataBind();
        ViewState["dt"] = dt; //保存到视图，下次查询父项时用到
    }
    protected void CmdExit_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }
}
