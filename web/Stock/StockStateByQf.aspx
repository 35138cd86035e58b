<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockStateByQf" AutoEventWireup="true" %>
<mobile:Form id="FormStockStatus" runat="server">
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="SelBase_Click">查仓库</mobile:Command>
    <mobile:Label id="LabelKtypeId" runat="server" Visible="false" />
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:TextBox id="txtPtypeID" runat="server" Visible="false" />
    <mobile:Command id="CommandQurey" runat="server" OnClick="CommandQurey_Click">查询</mobile:Command>
    <mobile:ObjectList id="StockStatusLineByQf" runat="server" TableFields="No;usercode;fullname;qty;Comment" AutoGenerateFields="true" OnItemSelect="StockStatusList_ItemSelect" />
    <mobile:TextBox id="txtBeginDate" runat="server" />
    <mobile:Command id="CmdBDate" runat="server" OnClick="CmdBDate_Click">选择开始日期</mobile:Command>
    <mobile:TextBox id="txtEndDate" runat="server" />
    <mobile:Command id="CmdEDate" runat="server" OnClick="CmdEDate_Click">选择结束日期</mobile:Command>
    <mobile:Command id="Command4" runat="server" OnClick="Command4_Click">明细查询</mobile:Command>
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
<mobile:Form id="FormPC" runat="server">
    <mobile:ObjectList id="PtypeListsPC" runat="server" TableFields="No;fullname;barcode" AutoGenerateFields="true" OnItemSelect="PtypeList_ItemSelect" />
    <mobile:Command id="CommandBackPC" runat="server" OnClick="Back_Form">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormB" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
