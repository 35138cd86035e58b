<%@ Page Language="C#" Inherits="MobileWeb_Bank_CashBank" AutoEventWireup="true" %>
<mobile:Form id="FormList" runat="server">
    <mobile:ObjectList id="MoneyList" runat="server" TableFields="No;UserCode;FullName;Total" OnItemSelect="MoneyList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="账户名称" />
        <Field Name="Total" DataField="Total" Title="余额" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="sonnum" DataField="sonnum" Visible="false" />
    </mobile:ObjectList>
    <mobile:Command id="CmdPreviousLayer" runat="server" OnClick="CmdPreviousLayer_Click">上一层</mobile:Command>
    <mobile:Command id="CmdNextLayer" runat="server" OnClick="CmdNextLayer_Click">下一层</mobile:Command>
    <mobile:Command id="CmdExit" runat="server" OnClick="CmdExit_Click">退出</mobile:Command>
</mobile:Form>
