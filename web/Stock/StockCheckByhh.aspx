<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockCheckByhh" AutoEventWireup="true" %>
<mobile:Form id="FormHead" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">查仓库</mobile:Command>
    <mobile:TextBox id="TBDate" runat="server" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:Label id="lblTag" runat="server" />
</mobile:Form>
<mobile:Form id="FormBody" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead1" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody1" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBBar" runat="server" />
    <mobile:Command id="CommandEntryCode" runat="server" OnClick="CommandEntryCode_Click">条码查询</mobile:Command>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="CommandP_Click">查商品</mobile:Command>
    <mobile:Label id="lblUnitV3" runat="server" />
    <mobile:TextBox id="TBQty" runat="server" Numeric="true" />
    <mobile:TextBox id="PDQty" runat="server" Numeric="true" />
    <mobile:Label id="YKQty" runat="server" />
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandClear" runat="server" OnClick="CommandClear_Click">清空</mobile:Command>
    <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
    <mobile:ObjectList id="PtypeLists" runat="server" TableFields="No;UserCode;FullName;Unit1;QTY;PDQty;YKQty" AutoGenerateFields="true" OnItemSelect="DisplayPtype">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="Unit1" DataField="Unit1" Title="单位" />
        <Field Name="QTY" DataField="QTY" Title="账面数量" />
        <Field Name="PDQty" DataField="PDQty" Title="盘点数量" />
        <Field Name="YKQty" DataField="YKQty" Title="盈亏数量" />
        <Field Name="jobNumber" DataField="JobNumber" Title="批号" />
    </mobile:ObjectList>
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">保存</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回主界面</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormPtype" runat="server">
    <mobile:ObjectList id="PtypeList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="PtypeList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="StockList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormBlock" runat="server">
    <mobile:Label id="lblpfullname" runat="server" />
    <mobile:ObjectList id="BlockList" runat="server" TableFields="No;JobNumber;OutFactoryDate;QTY;price" AutoGenerateFields="true" OnItemSelect="BlockList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="JobNumber" DataField="JobNumber" Title="批号" />
        <Field Name="OutFactoryDate" DataField="OutFactoryDate" Title="生产日期" />
        <Field Name="QTY" DataField="QTY" Title="数量" />
        <Field Name="price" DataField="price" Title="单价" />
        <Field Name="TOTAL" DataField="TOTAL" Title="金额" />
    </mobile:ObjectList>
    <mobile:Command id="cmdBack_click" runat="server" OnClick="cmdBack_click_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormE" runat="server" />
<mobile:Form id="FormBtype" runat="server" />
<mobile:Form id="FormTemple" runat="server" OnActivate="FormTemple_Activate" />
