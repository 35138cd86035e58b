<%@ Page Language="C#" Inherits="MobileWeb_Account_GainReportByhh" AutoEventWireup="true" %>
<mobile:Form id="FormList" runat="server">
    <mobile:ObjectList id="GainList" runat="server" TableFields="No;usercode;fullname" OnItemSelect="GainList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="usercode" DataField="usercode" Title="编号" />
        <Field Name="fullname" DataField="fullname" Title="账户名称" />
        <Field Name="typeid" DataField="typeid" Visible="false" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormDetatils" runat="server">
    <mobile:ObjectList id="GainDetailsList" runat="server" TableFields="No;date;number;vchtypename;Increase;Reduce;ystotal" OnItemSelect="ItemSelect_Click">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="date" DataField="date" Title="日期" />
        <Field Name="number" DataField="number" Title="单据编号" />
        <Field Name="vchtypename" DataField="vchtypename" Title="单据类型" />
        <Field Name="Increase" DataField="Increase" Title="增加" />
        <Field Name="Reduce" DataField="Reduce" Title="减少" />
        <Field Name="ystotal" DataField="ystotal" Title="余额" />
    </mobile:ObjectList>
    <mobile:Command id="Command1" runat="server" OnClick="Command2_Click">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Label id="Label6" runat="server">开始日期</mobile:Label>
    <mobile:Label id="txtBeginDate" runat="server" />
    <mobile:Command id="CmdBDate" runat="server" OnClick="CmdBDate_Click">选择开始日期</mobile:Command>
    <mobile:Label id="Label3" runat="server">截止日期</mobile:Label>
    <mobile:Label id="txtEndDate" runat="server" />
    <mobile:Command id="CmdEDate" runat="server" OnClick="CmdEDate_Click">选择截止日期</mobile:Command>
    <mobile:Command id="CommandOk" runat="server" OnClick="CommandOk_Click">确定</mobile:Command>
    <mobile:Command id="CommandFH" runat="server" OnClick="CommandFH_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormB" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
