<%@ Page Language="C#" Inherits="MobileWeb_Account_GainReport" AutoEventWireup="true" %>
<mobile:Form id="FormList" runat="server">
    <mobile:ObjectList id="GainList" runat="server" TableFields="No;fullname;total;bqtotal" OnItemSelect="GainList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="fullname" DataField="fullname" Title="项目" />
        <Field Name="total" DataField="total" Title="累计金额" />
        <Field Name="bqtotal" DataField="bqtotal" Title="本期金额" />
        <Field Name="typeid" DataField="typeid" Visible="false" />
        <Field Name="parid" DataField="parid" Visible="false" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:TextBox id="txtBeginDate" runat="server" />
    <mobile:Command id="CmdBDate" runat="server" OnClick="CmdBDate_Click">选择开始日期</mobile:Command>
    <mobile:TextBox id="txtEndDate" runat="server" />
    <mobile:Command id="CmdEDate" runat="server" OnClick="CmdEDate_Click">选择截止日期</mobile:Command>
    <mobile:Command id="CommandOk" runat="server" OnClick="CommandOk_Click">确定</mobile:Command>
    <mobile:Command id="CommandFH" runat="server" OnClick="CommandFH_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormB" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormDetatils" runat="server">
    <mobile:ObjectList id="GainDetailsList" runat="server" TableFields="No;BillDate;BillCode;etype;ltTotal;ystotal;Comment" OnItemSelect="ItemSelect_Click">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="BillDate" DataField="BillDate" Title="日期" />
        <Field Name="BillCode" DataField="BillCode" Title="单据编号" />
        <Field Name="etype" DataField="etype" Title="经手人" />
        <Field Name="ltTotal" DataField="ltTotal" Title="金额" />
        <Field Name="ystotal" DataField="ystotal" Title="余额" />
        <Field Name="Comment" DataField="Comment" Title="备注" />
    </mobile:ObjectList>
    <mobile:Label id="LabelCurrentPageIndex" runat="server" />
    <mobile:Label id="LabelPageCount" runat="server" />
    <mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">退出</mobile:Command>
</mobile:Form>
