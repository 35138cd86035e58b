<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockCheckByQf" AutoEventWireup="true" %>
<mobile:Form id="FormHead" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBDate" runat="server" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:Command id="CommandArrive" runat="server" OnClick="CommandArrive_Click">选择到货日期</mobile:Command>
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandE" runat="server" OnClick="SelBase_Click">查经手人</mobile:Command>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="SelBase_Click">查仓库</mobile:Command>
    <mobile:SelectionList id="drDownHW" runat="server" SelectType="DropDown">
        <Item Text="按货位盘点" Value="1" />
        <Item Text="不按货位盘点" Value="0" Selected="true" />
    </mobile:SelectionList>
</mobile:Form>
<mobile:Form id="FormBody" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead1" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody1" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBBar" runat="server" />
    <mobile:Command id="CommandEntryCode" runat="server" OnClick="CommandEntryCode_Click">条码查询</mobile:Command>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="SelBase_Click">查商品</mobile:Command>
    <mobile:SelectionList id="drpUnit" runat="server" SelectType="DropDown" />
    <mobile:TextBox id="txtStandard" runat="server" />
    <mobile:TextBox id="TBQty" runat="server" Numeric="true" />
    <mobile:TextBox id="txtBH" runat="server" />
    <mobile:Command id="CmdBH" runat="server" OnClick="CmdBH_Click">选择批次</mobile:Command>
    <mobile:TextBox id="txtOutFactoryDate" runat="server" />
    <mobile:Command id="CmdOutFactoryDate" runat="server" OnClick="CmdOutFactoryDate_Click">选择生产日期</mobile:Command>
    <mobile:TextBox id="txtValidityPeriod" runat="server" />
    <mobile:Command id="CmdValidityPeriod" runat="server" OnClick="CmdValidityPeriod_Click">选择有效期</mobile:Command>
    <mobile:TextBox id="txtPrice" runat="server" Numeric="true" />
    <mobile:TextBox id="txtSHHW" runat="server" />
    <mobile:Command id="CmdSHHW" runat="server" OnClick="CmdSHHW_Click">选择货位</mobile:Command>
    <mobile:TextBox id="txtSHHWID" runat="server" Visible="false" />
    <mobile:TextBox id="txtStockUniqueID" runat="server" Visible="false" />
    <mobile:TextBox id="txtGTypeID" runat="server" Visible="false" />
    <mobile:TextBox id="txtNum" runat="server" Numeric="true" Visible="false" />
    <mobile:SelectionList id="SelectionListPrice" runat="server" SelectType="DropDown" Visible="false" />
    <mobile:Label id="lblUnit" runat="server" Visible="false" />
    <mobile:TextBox id="txtUnit3" runat="server" Numeric="true" Visible="false" />
    <mobile:TextBox id="txtUnit2" runat="server" Numeric="true" Visible="false" />
    <mobile:TextBox id="txtUnit1" runat="server" Numeric="true" Visible="false" />
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandClear" runat="server" OnClick="CommandClear_Click">清空</mobile:Command>
    <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
    <mobile:ObjectList id="PtypeLists2" runat="server" TableFields="No;UserCode;FullName;unit;Qty;jobNumber" AutoGenerateFields="true" OnItemSelect="DisplayPtype">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="unit" DataField="unit" Title="单位" />
        <Field Name="Qty" DataField="Qty" Title="数量" />
        <Field Name="jobNumber" DataField="jobNumber" Title="批号" />
    </mobile:ObjectList>
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">保存</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回主界面</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormArrDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
    <mobile:Command id="CmdArrBack" runat="server" OnClick="ActiveFormhead">返回表头</mobile:Command>
</mobile:Form>
<mobile:Form id="FormPtype" runat="server">
    <mobile:ObjectList id="PtypeList" runat="server" TableFields="No;UserCode;FullName;EntryCode" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="EntryCode" DataField="EntryCode" Title="条码" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:ObjectList id="EList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormBtype" runat="server" />
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormBH" runat="server">
    <mobile:Label id="Label20" runat="server" />
    <mobile:ObjectList id="BatchOrderList" runat="server" TableFields="No;jobnumber;OutFactory;ValidityPeriod;qty" AutoGenerateFields="true" OnItemSelect="BatchOrderList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="jobnumber" DataField="jobnumber" Title="批号" />
        <Field Name="OutFactory" DataField="OutFactory" Title="生产日期" />
        <Field Name="ValidityPeriod" DataField="ValidityPeriod" Title="有效期" />
        <Field Name="qty" DataField="qty" Title="数量" />
        <Field Name="CostPrice" DataField="CostPrice" Title="成本价" />
    </mobile:ObjectList>
    <mobile:Command id="CmdBHBack" runat="server" OnClick="ConvertFormbody">返回表体</mobile:Command>
</mobile:Form>
<mobile:Form id="Form1" runat="server">
    <mobile:Calendar id="CalOutFactoryDate" runat="server" OnSelectionChanged="CalOutFactoryDate_SelectionChanged" />
</mobile:Form>
<mobile:Form id="Form2" runat="server">
    <mobile:Calendar id="CalValidityPeriod" runat="server" OnSelectionChanged="CalValidityPeriod_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormSHHW" runat="server">
    <mobile:ObjectList id="SHHWList" runat="server" TableFields="No;FullName" AutoGenerateFields="true" OnItemSelect="SHHWList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="FullName" DataField="FullName" Title="货位" />
    </mobile:ObjectList>
    <mobile:Command id="CmdSHHWBack" runat="server" OnClick="ConvertFormbody">返回表体</mobile:Command>
</mobile:Form>
<mobile:Form id="FormTemple" runat="server" OnActivate="FormTemple_Activate" />
