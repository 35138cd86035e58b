<%@ Page Language="C#" Inherits="Stock_StockStateV3" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="StypeControl" Src="~/WebControls/StypeControl.ascx" %>
<mobile:Form id="FormStockStatus" runat="server">
    <mobile:Label id="Label16" runat="server">库存状况</mobile:Label>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">选择仓库</mobile:Command>
    <mobile:Label id="LabelKtypeId" runat="server" Visible="false" />
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandQurey" runat="server" OnClick="CommandQurey_Click">查询</mobile:Command>
    <mobile:ObjectList id="StockStatusLine" runat="server" TableFields="No;usercode;fullname;qty;price;total" AutoGenerateFields="true" OnItemSelect="StockStatusLine_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="usercode" DataField="usercode" Title="编号" />
        <Field Name="fullname" DataField="fullname" Title="名称" />
        <Field Name="qty" DataField="qty" Title="数量" />
        <Field Name="price" DataField="price" Title="单价" />
        <Field Name="total" DataField="total" Title="金额" />
    </mobile:ObjectList>
    <mobile:Command id="V3CmdPreviousPage" runat="server" OnClick="V3CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="V3CmdNextPage" runat="server" OnClick="V3CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="LabelCurrentPageIndex" runat="server" />
    <mobile:Label id="LabelPageCount" runat="server" />
    <mobile:Command id="V3CmdPreviousLayer" runat="server" OnClick="V3CmdPreviousLayer_Click">上一层</mobile:Command>
    <mobile:Command id="V3CmdNextLayer" runat="server" OnClick="V3CmdNextLayer_Click">下一层</mobile:Command>
    <mobile:Command id="Command1" runat="server" OnClick="Command1_Click">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <uc1:StypeControl id="StypeControl" runat="server" />
    <mobile:Command id="CommandBack" runat="server" OnClick="Back_Form">返回</mobile:Command>
</mobile:Form>
