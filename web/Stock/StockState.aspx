<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockState" AutoEventWireup="true" %>
<mobile:Form id="StockStatusForm" runat="server">
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="ChooseStock" runat="server" OnClick="ChooseStock_Click">选择仓库</mobile:Command>
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandQurey" runat="server" OnClick="CommandQurey_Click">查询</mobile:Command>
    <mobile:ObjectList id="StockStatusLine" runat="server" TableFields="No;stockfullname;usercode;fullname;qty;costprice;total" AutoGenerateFields="true" OnItemSelect="StockStatusLine_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="stockfullname" DataField="stockfullname" Title="仓库" />
        <Field Name="usercode" DataField="usercode" Title="编号" />
        <Field Name="fullname" DataField="fullname" Title="名称" />
        <Field Name="qty" DataField="qty" Title="数量" />
        <Field Name="costprice" DataField="costprice" Title="成本价" />
        <Field Name="total" DataField="total" Title="金额" />
    </mobile:ObjectList>
    <mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="LabelCurrentPageIndex" runat="server" />
    <mobile:Label id="LabelPageCount" runat="server" />
    <mobile:Command id="CmdPreviousLayer" runat="server" OnClick="CmdPreviousLayer_Click">上一层</mobile:Command>
    <mobile:Command id="CmdNextLayer" runat="server" OnClick="CmdNextLayer_Click">下一层</mobile:Command>
    <mobile:Command id="CommandExit" runat="server" OnClick="CommandExit_Click">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="HHStockForm" runat="server">
    <mobile:ObjectList id="HHStockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="GetDataBack">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
    <mobile:Command id="Stock_CmdPreviousPage" runat="server" OnClick="Stock_CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="Stock_CmdNextPage" runat="server" OnClick="Stock_CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="Stock_LabelCurrentPageIndex" runat="server" />
    <mobile:Label id="Stock_LabelPageCount" runat="server" />
    <mobile:Command id="commandSBack" runat="server" OnClick="commandSBack_Click">返回</mobile:Command>
</mobile:Form>
