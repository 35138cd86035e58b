<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockStateByCM" AutoEventWireup="true" %>
<mobile:Form id="FormStockStatus" runat="server">
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="SelBase_Click">查仓库</mobile:Command>
    <mobile:Label id="LabelKtypeId" runat="server" Visible="false" />
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandQurey" runat="server" OnClick="CommandQurey_Click">查询</mobile:Command>
    <mobile:ObjectList id="StockStatusLine" runat="server" TableFields="No;usercode;fullname;qty;price;total" AutoGenerateFields="true" OnItemSelect="StockStatusList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="usercode" DataField="usercode" Title="编号" />
        <Field Name="fullname" DataField="fullname" Title="名称" />
        <Field Name="qty" DataField="qty" Title="数量" />
        <Field Name="price" DataField="price" Title="单价" />
        <Field Name="total" DataField="total" Title="金额" />
    </mobile:ObjectList>
    <mobile:Command id="Command1" runat="server" OnClick="Command1_Click">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
    <mobile:Command id="CommandBack" runat="server" OnClick="Back_Form">返回</mobile:Command>
</mobile:Form>
