<%@ Page Language="C#" Inherits="MobileWeb_Account_FArapCxListByhh" AutoEventWireup="true" %>
<mobile:Form id="FormBody" runat="server">
    <mobile:Label id="lblTitle" runat="server">应收查询</mobile:Label>
    <mobile:TextBox id="txtUserCode" runat="server" />
    <mobile:TextBox id="txtbtypeName" runat="server" />
    <mobile:Command id="CmdSelBase" runat="server" OnClick="SelBase_Click">查往来单位</mobile:Command>
    <mobile:Command id="CmdSearch" runat="server" OnClick="CmdSearch_Click">查询</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">退出</mobile:Command>
    <mobile:ObjectList id="FArapCx" runat="server" TableFields="No;UserCode;FullName;ArTotal;ApTotal" OnItemSelect="FArapCx_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="单位名称" />
        <Field Name="ArTotal" DataField="ArTotal" Title="应收余额" />
        <Field Name="ApTotal" DataField="ApTotal" Title="应付余额" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormBtype" runat="server">
    <mobile:ObjectList id="BtypeList" runat="server" TableFields="No;UserCode;FullName" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormInputDate" runat="server">
    <mobile:TextBox id="txtStartDate" runat="server" />
    <mobile:Command id="CmdStart" runat="server" OnClick="CmdStart_Click">选择开始日期</mobile:Command>
    <mobile:TextBox id="txtEndDate" runat="server" />
    <mobile:Command id="CmdEnd" runat="server" OnClick="CmdEnd_Click">选择截止日期</mobile:Command>
    <mobile:Command id="CmdOK" runat="server" OnClick="CmdOK_Click">确定</mobile:Command>
    <mobile:Command id="CmdBack" runat="server" OnClick="ActiveFormhead">返回</mobile:Command>
    <mobile:ObjectList id="DetailList" runat="server" TableFields="No;date;number;Increase;Reduce;ystotal">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="date" DataField="date" Title="日期" />
        <Field Name="number" DataField="number" Title="单据编号" />
        <Field Name="Increase" DataField="Increase" Title="增加" />
        <Field Name="Reduce" DataField="Reduce" Title="减少" />
        <Field Name="ystotal" DataField="ystotal" Title="应收余额" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormSDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormEDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
