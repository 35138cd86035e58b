<%@ Page Language="C#" Inherits="MobileWeb_Account_FArapCxList" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="BtypeControl" Src="~/WebControls/BtypeControl.ascx" %>
<mobile:Form id="FormBody" runat="server">
    <mobile:Label id="lblTitle" runat="server">应收查询</mobile:Label>
    <mobile:Label id="Label1" runat="server">编号</mobile:Label>
    <mobile:TextBox id="txtUserCode" runat="server" />
    <mobile:Command id="CommandE" runat="server" OnClick="CommandE_Click">按编号查单位</mobile:Command>
    <mobile:Label id="Label2" runat="server">名称</mobile:Label>
    <mobile:TextBox id="txtbtypeName" runat="server" />
    <mobile:Command id="CommandU" runat="server" OnClick="CommandU_Click">按名称查单位</mobile:Command>
    <mobile:Command id="CmdSearch" runat="server" OnClick="CmdSearch_Click">查询</mobile:Command>
    <mobile:Command id="Command4" runat="server" OnClick="Command2_Click">退出</mobile:Command>
    <mobile:ObjectList id="FArapCx" runat="server" TableFields="No;UserCode;FullName;araptotal" OnItemSelect="FArapCx_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="单位名称" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="araptotal" DataField="araptotal" Title="应收余额" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormDetail" runat="server">
    <mobile:Command id="Command1" runat="server" OnClick="ActiveFormhead">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormBtype" runat="server">
    <uc1:BtypeControl id="BtypeControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormInputDate" runat="server">
    <mobile:Label id="Label5" runat="server">开始日期</mobile:Label>
    <mobile:Label id="txtStartDate" runat="server" />
    <mobile:Command id="CmdStart" runat="server" OnClick="CmdStart_Click">选择开始日期</mobile:Command>
    <mobile:Label id="Label6" runat="server">截止日期</mobile:Label>
    <mobile:Label id="txtEndDate" runat="server" />
    <mobile:Command id="CmdEnd" runat="server" OnClick="CmdEnd_Click">选择截止日期</mobile:Command>
    <mobile:Command id="CmdOK" runat="server" OnClick="CmdOK_Click">确定</mobile:Command>
    <mobile:Command id="CmdCancel" runat="server" OnClick="ActiveFormhead">返回</mobile:Command>
    <mobile:ObjectList id="DetailList" runat="server" TableFields="No;BillDate;BillCode;djxx;ArAdd;ArReduce;ystotal">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="BillDate" DataField="BillDate" Title="日期" />
        <Field Name="BillCode" DataField="BillCode" Title="单据编号" />
        <Field Name="djxx" DataField="djxx" Title="单据类型" />
        <Field Name="ArAdd" DataField="ArAdd" Title="应收增加" />
        <Field Name="ArReduce" DataField="ArReduce" Title="应收减少" />
        <Field Name="ystotal" DataField="ystotal" Title="应收余额" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormSDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormEDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
