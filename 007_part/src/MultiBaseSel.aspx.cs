/*
 * Lets a user browse a tree of stores (query type "S") or customers (any other type) in GVBase and
 * tick rows to set an employee's access range, then saves the ticks to the database. The first
 * load reads the type, ETypeId and FullName from the query string, binds the top level and loads
 * the employee's current grants into PopedomTable in ViewState. ButtonNext drills into a row and
 * ButtonPre goes back up. Both save the grid's checkboxes into PopedomTable before rebinding and
 * restore them afterwards, so ticks on every level visited are kept. Add_Click replaces the stored
 * grants with all ticked IDs.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MobileClassLibrary;

public partial class MobileWeb_BaseInfo_MultiBaseSel : System.Web.UI.Page
{
    /// <summary>
    /// Top-level parent IDs: "00001" for customers and "00000" for stores; ButtonPre stops when the
    /// current parid equals either one.
    /// </summary>
    private const string BTYPEPARID = "00001";
    private const string FIRSTPARID = "00000";
    private const string STOCKPARID = "00000";

    /// <summary>
    /// 获取当前登录人对象
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return this.Context.Profile as System.Web.Profile.DefaultProfile; }
    }
    /// <summary>
    /// 获取当前应用程序对象
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return this.Context.ApplicationInstance as ASP.global_asax; }
    }
    #region 下拉等菜单数据
    /// <summary>
    /// Holds only the current request's rows, because it is not kept across postbacks.
    /// </summary>
    DataTable dt = null;//通用数据表
    #endregion
    
    protected void Page_Load(object sender, EventArgs e)
    {

        // Buffers output and marks the response as already expired, so the browser asks for a
        // fresh copy every time.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddSeconds(-1);//设置过期时间为上一秒
        Response.Expires = 0;//缓存过期时间为0
        Response.CacheControl = "no-cache";//启用客户端缓存时，总是进行比较过期数据的校验，，从而决定是否使用缓存的数据
        Response.AddHeader("Pragme", "No-Cache");//控制客户端不能缓存本地内容
        if (!IsPostBack)
        {
            type.Value = Request.QueryString["type"];//类型
            // Only an exact "S" selects stores; every other value binds the customer root.
            if (type.Value.ToString() == "S")
                this.BindBaseData(type.Value, STOCKPARID, 0); //绑定基础数据商品
            else
                this.BindBaseData(type.Value, BTYPEPARID, 0);
            typeid.Value = STOCKPARID;//将类别ID为第一层的店铺
            // 1-based index of the selected row, which ButtonNext reads; each rebind resets it to
            // the first row.
            id.Value = "1";
            etypeid.Value = Request.QueryString["ETypeId"].ToString();
            FullName.Value = HttpUtility.HtmlDecode(Request.QueryString["FullName"].ToString());
            LabelTitle.Text = Request.QueryString["type"].ToString() == "S" ? "仓库选择" : "客户选择";
            // Keys "0" to "10" start as empty strings, and one instance is stored under both keys,
            // so Add_Click's concatenation gives "" until these entries are filled.
            Hashtable ht = new Hashtable();
            for (int i = 0; i<11; i++)
            {
                ht.Add(i.ToString(), "");                
            }
            this.ViewState["typeids"] = ht;
            this.ViewState["sellist"] = ht;
            // Depth in the tree, where 1 is the top level; ButtonNext raises it and ButtonPre
            // lowers it.
            this.ViewState["pageindex"] = 1; //1页码
            // Grants must be loaded before GetPopedom runs, or the first page would show no ticks.
            GetUserPopedom();
            this.GetPopedom(this.GVBase);
        }
    }   
    
    protected void BindBaseData(string baseType, string typeId,int flag)
    {
        string errText = "";        
        // errText is not checked, and a null result leaves the grid and parid as they were.
        dt = SelBaseInfo.GetBaseInfoForUserList(App.GetConStr(), App.LoginAccountTtype, baseType, typeId, flag, ref errText);
        if (dt == null)
            return;
        // If the level is empty, the requested ID is kept, so ButtonPre can still work out the
        // level; for example, drilling into an empty "00012" stores "00012".
        this.ViewState["parid"] = dt.Rows.Count > 0 ? dt.Rows[0]["parid"].ToString() : typeId;
        GVBase.DataSource = dt;
        GVBase.DataBind();      
        id.Value = "1";
    }

    protected void ButtonPre_Click(object sender, EventArgs e)
    {
        string parid = this.ViewState["parid"].ToString();
        
        if (BTYPEPARID == parid || FIRSTPARID == parid)//如果是客户顶级目录、或全部商品
            return;
        //到上层数据
        this.ViewState["pageindex"] = int.Parse(this.ViewState["pageindex"].ToString()) - 1;
        // Saves this level's ticks before the rebind discards the rows.
        SavePopedom(this.GVBase);
        int pageindex = int.Parse(this.ViewState["pageindex"].ToString());
       // Going from level 2 to 1 rebinds the root with flag 0; from level 3 to 2 it passes the
       // current parid with flag 1.
       if (1 == pageindex)
        {
            parid = BTYPEPARID;
            if (type.Value.ToString() == "S")
                parid = STOCKPARID;
            BindBaseData(type.Value, parid, 0);
        }
        else
            BindBaseData(type.Value, parid, 1);
        this.GetPopedom(this.GVBase);
    }

    protected void ButtonNext_Click(object sender, EventArgs e)
    {
        // The hidden id is 1-based, so "3" selects row index 2.
        int Row = Convert.ToInt32(id.Value) - 1;
        if (GVBase.Rows.Count == 1)
            Row = 0;
        // Drills down only when the row is in range and its first cell ends with "...", which
        // marks a row with children; otherwise nothing changes.
        if (GVBase.Rows.Count > Row && GVBase.Rows[Row].Cells[0].Text.EndsWith("..."))//不是最后一级，有...号
        {
            this.ViewState["pageindex"] = (int)this.ViewState["pageindex"] + 1;
            SavePopedom(this.GVBase);
            // Cell 2 holds the row's number, and QueryTypeId turns it into the parent ID for the
            // next level.
            string tempStr = GVBase.Rows[Row].Cells[2].Text;//当前选择的序号

            // Flag 3 for stores and 0 for customers, the same mapping used in GetUserPopedom and
            // Add_Click.
            int flagTemp = type.Value.ToString() == "S" ? 3 : 0;

            string parid = LimConfig.QueryTypeId(App.GetConStr(), tempStr, flagTemp);//当前选择的父ID
            typeid.Value = parid; //父ID为选择的父ID           
            BindBaseData(type.Value, parid, 0);
            this.GetPopedom(this.GVBase);
        }
    }

    protected void IniTable(string type, string typeId)
    {
    }

    /// <summary>
    /// 获取用户已有权限
    /// </summary>
    private void GetUserPopedom()
    {
        string errText = "";
        int flag = 0;
        // This check ignores case, unlike the exact "S" test in Page_Load.
        if ("s" == Request.QueryString["type"].ToString().ToLower())
            flag = 3;
        string etypeid = Request.QueryString["ETypeId"].ToString();
        DataTable dt = LimConfig.QueryUserRange(App.GetConStr(), AccountTtype.KA, etypeid, flag, ref errText);

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string typeid = dt.Rows[i]["typeid"].ToString();
            // Stores the string "true" here, whereas SavePopedom stores bools; GetPopedom and
            // GetPopedomToTypeIDS parse both kinds through ToString.
            if (this.PopedomTable.ContainsKey(typeid))
                this.PopedomTable[typeid] = "true";
            else
                this.PopedomTable.Add(typeid, "true");
        }
    }
    /// <summary>
    /// 存储记录权限到页面登录表存储
    /// </summary>
    private void SavePopedom(GridView grid)
    {
        for (int i = 0; i < grid.Rows.Count; i++)
        {
            // DataKeys[i] lines up with Rows[i], so each checkbox maps to its row's type ID.
            CheckBox cb = (CheckBox)this.GVBase.Rows[i].FindControl("CheckBox1");
            string typeid = grid.DataKeys[i].Value.ToString().Trim();
            if (this.PopedomTable.ContainsKey(typeid))
            {
                // A false entry is kept rather than removed, so an untick overrides a grant loaded
                // earlier.
                this.PopedomTable[typeid] = cb.Checked;
            }
            else
            {
                this.PopedomTable.Add(typeid, cb.Checked);
            }
        }
    }

    /// <summary>
    /// 读取页面存储权限记录权限
    /// </summary>
    private void GetPopedom(GridView grid)
    {
        for (int i = 0; i < grid.Rows.Count; i++)
        {
            CheckBox cb = (CheckBox)this.GVBase.Rows[i].FindControl("CheckBox1");
            string typeid = grid.DataKeys[i].Value.ToString().Trim();
            // Rows with no entry keep the checkbox state they were bound with.
            if (this.PopedomTable.ContainsKey(typeid))
            {
                bool isCheck = false;
                // bool true gives "True" and the stored string gives "true"; TryParse accepts both
                // and yields false on anything else.
                bool.TryParse(this.PopedomTable[typeid].ToString(), out isCheck);
                cb.Checked = isCheck;
            }
        }

    }

    /// <summary>
    /// 将已保存到缓存中的用户权限的typeid提取出来，组成以“,”隔开的字符串
    /// </summary>
    /// <returns>以“,”隔开的权限typeid</returns>
    private string GetPopedomToTypeIDS()
    {
        string typeids = string.Empty;
        foreach (DictionaryEntry de in this.PopedomTable)
        {
            bool checkedFlag = false;
            bool.TryParse(de.Value.ToString(),out checkedFlag);
            // Skips the "00000" root; for example, {"00012":true, "00013":false} gives "00012,",
            // with a trailing comma and Hashtable order.
            if (checkedFlag && "00000" != de.Key.ToString())
            {
                typeids += de.Key + ",";
            }
        }
        return typeids;
    }

    /// <summary>
    /// Created on first access and kept in ViewState, so it maps typeid to a tick state across
    /// postbacks.
    /// </summary>
    private Hashtable PopedomTable
    {
        get
        {
            if (this.ViewState["PopedomTable"] == null)
            {
                this.ViewState["PopedomTable"] = new Hashtable();
            }
            return (Hashtable)this.ViewState["PopedomTable"];
        }
        set { this.ViewState["PopedomTable"] = value; }
    }

    protected void GVBase_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onclick", "javascript:SelectedRow(this);");
            // A double-click triggers ButtonNext, drilling into the row.
            e.Row.Attributes.Add("ondblclick", "document.all.ButtonNext.click();");
        }
    }

    protected void GVBase_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// 保存页面记录权限更新到数据库
    /// </summary>
    protected void Add_Click(object sender, EventArgs e)
    {
        // The current level's ticks must be saved first, or GetPopedomToTypeIDS would miss them.
        SavePopedom(this.GVBase);
        string addTypeIds = ""; //总共需要添加的
        Hashtable ht = (Hashtable)this.ViewState["typeids"];
        foreach (object o in ht.Values)
        {
            addTypeIds += o.ToString();
        }
        //所属类型(客商)
        int flowFlagTemp = type.Value.ToString() == "S" ? 3 : 0;
        string typeids = GetPopedomToTypeIDS();
        // With nothing ticked, the success script is written and the method still goes on to the
        // delete and the insert below.
        if (string.IsNullOrEmpty(typeids))
        {
            Response.Write("<script>alert('添加用户权限成功');window.returnValue='ok';window.close();</script>");
        }
        // The existing grants are deleted before the insert, so the stored set becomes exactly the
        // ticked IDs.
        if (flowFlagTemp == 3)//仓库类型
        {
            LimConfig.DelMB_KType_L(etypeid.Value.ToString());
        }
        else
        {
            LimConfig.DelMB_BType_L(etypeid.Value.ToString());
        }
        if (LimConfig.InsertUserRange(App.GetConStr(), AccountTtype.KA, etypeid.Value.ToString(), flowFlagTemp, typeids))
        {
            string url = "LimArrange.aspx?FullName=" + Server.UrlEncode(FullName.Value.ToString()) +
            "&ETypeId=" + Server.UrlEncode(etypeid.Value.ToString()) +
            "&Type=" + Server.UrlEncode(type.Value.ToString());
            // Sets the dialog's returnValue to 'ok' and closes the window.
            Response.Write("<script>alert('添加用户权限成功');window.returnValue='ok';window.close();</script>");
        }
        else
        {
            Common.MessageBox("添加用户权限失败！");
        }
    }

    protected void Close_Click(object sender, EventArgs e)
    {
        Response.Write("<script>window.close();</script>");
    }
    /// <summary>
    /// 获取当前页选中节点的TypeId字符串，以“;”隔开typeid
    /// </summary>
    /// <returns></returns>
    protected string GetPageTypeIds()
    {
        // Joins cell 2 of each ticked row with ";"; for example, ticks on rows holding 12 and 15
        // give "12;15;".
        string typeids = "";
        for (int i = 0; i < this.GVBase.Rows.Count; i++)
        {
            CheckBox cb = (CheckBox)this.GVBase.Rows[i].FindControl("CheckBox1");
            if (cb.Checked)
            {
                typeids += this.GVBase.Rows[i].Cells[2].Text + ";";
            }
        }
        return typeids;
    }

    protected string GetSelList()
    {
        string sellist = "";
        for (int i = 0; i < this.GVBase.Rows.Count; i++)
        {
            CheckBox cb = (CheckBox)this.GVBase.Rows[i].FindControl("CheckBox1");
            // One character per row, so ticks on rows 1 and 3 of 3 give "101".
            sellist += cb.Checked?"1":"0";
        }
        return sellist;
    }
    protected void MemoTypeIds(int pageNum)
    {
        ((Hashtable)this.ViewState["typeids"])[pageNum.ToString()] = this.GetPageTypeIds();
        ((Hashtable)this.ViewState["sellist"])[pageNum.ToString()] = this.GetSelList();
    }

    /// <summary>
    /// 初始化已选择列表。
    /// </summary>
    protected void IniSel(int pageNum)
    {
        // Only page numbers 1 to 10 have entries here, set to empty strings in Page_Load.
        if (pageNum <= 0)
            return;
        string sellist = ((Hashtable)this.ViewState["sellist"])[pageNum.ToString()].ToString();
        if (string.IsNullOrEmpty(sellist))
            return;
        for (int i = 0; i < sellist.Length; i++)
        {
            // Stops when the stored string is longer than the current grid.
            if (GVBase.Rows.Count <= i)
                return;
            CheckBox chk = (CheckBox)this.GVBase.Rows[i].FindControl("CheckBox1");
            bool isSel = sellist[i] == '1' ? true : false;
            if (chk != null)
                chk.Checked = isSel;
        }
    }
}
