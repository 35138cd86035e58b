<%@ Page Language="C#" Inherits="MobileWeb_Bank_CashBankByhh2008" AutoEventWireup="true" %>
<mobile:Form id="FormList" runat="server">
    <mobile:ObjectList id="MoneyList" runat="server" TableFields="No;usercode;fullname;ttl00;ttl;lj" OnItemSelect="BankList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="usercode" DataField="usercode" Title="编号" />
        <Field Name="fullname" DataField="fullname" Title="账户名称" />
        <Field Name="ttl00" DataField="ttl00" Title="期初金额" />
        <Field Name="ttl" DataField="ttl" Title="本期发生" />
        <Field Name="lj" DataField="lj" Title="余额" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormDetail" runat="server">
    <mobile:Command id="Command1" runat="server" OnClick="Command1_Click">返回</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">退出</mobile:Command>
</mobile:Form>
