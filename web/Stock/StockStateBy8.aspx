<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockStateBy8" AutoEventWireup="true" %>
<mobile:Form id="FormStockStatus" runat="server">
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="SelBase_Click">查仓库</mobile:Command>
    <mobile:Label id="LabelKtypeId" runat="server" Visible="false" />
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandQurey" runat="server" OnClick="CommandQurey_Click">查询</mobile:Command>
    <mobile:ObjectList id="StockStatusLine" runat="server" TableFields="No;stockname;usercode;fullname;qty;price1;total;price;preprice4" AutoGenerateFields="true" OnItemSelect="StockStatusList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="stockname" DataField="stockname" Title="仓库" />
        <Field Name="usercode" DataField="usercode" Title="编号" />
        <Field Name="fullname" DataField="fullname" Title="名称" />
        <Field Name="qty" DataField="qty" Title="数量" />
        <Field Name="price1" DataField="price1" Title="成本均价" />
        <Field Name="total" DataField="total" Title="金额" />
        <Field Name="price" DataField="price" Title="单价" />
        <Field Name="preprice4" DataField="preprice4" Title="零售价" />
    </mobile:ObjectList>
    <mobile:Command id="Stock_CmdPreviousPage" runat="server" OnClick="Stock_CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="Stock_CmdNextPage" runat="server" OnClick="Stock_CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="Stock_LabelCurrentPageIndex" runat="server" />
    <mobile:Label id="Stock_LabelPageCount" runat="server" />
    <mobile:Command id="Command1" runat="server" OnClick="Command1_Click">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
    <mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="LabelCurrentPageIndex" runat="server" />
    <mobile:Label id="LabelPageCount" runat="server" />
    <mobile:Command id="CommandBack" runat="server" OnClick="Back_Form">返回</mobile:Command>
</mobile:Form>
