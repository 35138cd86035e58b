<%@ Page Language="C#" Inherits="SaleAsp.Apply.CheckV3Page" AutoEventWireup="true" %>
<mobile:Form id="Form1" runat="server">
    <mobile:Label id="aduit" runat="server">单据审核</mobile:Label>
    <mobile:Label id="Label1" runat="server">审核状态</mobile:Label>
    <mobile:SelectionList id="AuditState" runat="server" SelectType="DropDown" />
    <mobile:Label id="Label2" runat="server">单据类型</mobile:Label>
    <mobile:SelectionList id="AuditSelect" runat="server" SelectType="DropDown" />
    <mobile:Label id="Labeldate" runat="server">日期</mobile:Label>
    <mobile:Label id="TBBegindate" runat="server" />
    <mobile:Command id="CommandBegindate" runat="server" OnClick="CommandBegindate_Click">选择开始日期</mobile:Command>
    <mobile:Label id="Lbl1" runat="server">至</mobile:Label>
    <mobile:Label id="TBEnddate" runat="server" />
    <mobile:Command id="CommandEnddate" runat="server" OnClick="CommandEnddate_Click">选择截止日期</mobile:Command>
    <mobile:Command id="Command_Qurrey" runat="server" OnClick="Command_Qurrey_Click">查询</mobile:Command>
    <mobile:Panel id="Panel1" runat="server">
        <mobile:ObjectList id="draftList" runat="server" TableFields="No;date;BillName;btypeid;etypeid;AuditName" OnItemSelect="draftList_ItemSelect" OnDataBinding="draftList_DataBinding">
            <Field Name="No" DataField="No" Title="序号" />
            <Field Name="date" DataField="date" Title="日期" />
            <Field Name="BillName" DataField="BillName" Title="单据类型" />
            <Field Name="btypeid" DataField="btypeid" Title="往来单位" />
            <Field Name="etypeid" DataField="etypeid" Title="经办人" />
            <Field Name="AuditName" DataField="AuditName" Title="审核状态" />
            <Field Name="AuditTypeName" DataField="AuditTypeName" Title="审批方式" />
            <Field Name="billtype" DataField="billtype" Visible="false" />
            <Field Name="BillNumberId" DataField="BillNumberId" Visible="false" />
        </mobile:ObjectList>
    </mobile:Panel>
    <mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="Label3" runat="server">共</mobile:Label>
    <mobile:Label id="lblPage" runat="server" />
    <mobile:Label id="Label4" runat="server">页</mobile:Label>
    <mobile:Label id="Label6" runat="server">第</mobile:Label>
    <mobile:Label id="lblCPage" runat="server" />
    <mobile:Label id="Label7" runat="server">页</mobile:Label>
    <mobile:Command id="command3" runat="server" OnClick="DoQuit">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormArrDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
    <mobile:Label id="Hidden" runat="server" Visible="false" />
</mobile:Form>
<mobile:Form id="AuditList" runat="server">
    <mobile:ObjectList id="DealList" runat="server" OnItemSelect="DealList_ItemSelect" OnItemCommand="DealList_ItemCommand" />
    <mobile:Command id="Command22" runat="server" OnClick="CmdPreviousPage_Click2">上一页</mobile:Command>
    <mobile:Command id="Command42" runat="server" OnClick="CmdNextPage_Click2">下一页</mobile:Command>
    <mobile:Label id="Label82" runat="server">共</mobile:Label>
    <mobile:Label id="labpage" runat="server" />
    <mobile:Label id="Label102" runat="server">页</mobile:Label>
    <mobile:Label id="Label112" runat="server">第</mobile:Label>
    <mobile:Label id="labcpage" runat="server" />
    <mobile:Label id="Label132" runat="server">页</mobile:Label>
    <mobile:Label id="Label5" runat="server">审核意见</mobile:Label>
    <mobile:TextBox id="TbCheckAbout" runat="server" />
    <mobile:SelectionList id="checkSelect" runat="server" SelectType="DropDown">
        <Item Text="审核通过" Value="1" Selected="true" />
        <Item Text="审核不通过" Value="0" />
        <Item Text="反审核" Value="-1" />
    </mobile:SelectionList>
    <mobile:Command id="command1" runat="server" OnClick="OnSave">确定</mobile:Command>
    <mobile:Command id="command5" runat="server" OnClick="OnCancle">返回</mobile:Command>
</mobile:Form>
