<%@ Page Language="C#" Inherits="DraftAuditPage" AutoEventWireup="true" %>
<mobile:Form id="Form1" runat="server">
    <mobile:Label id="aduit" runat="server">草稿审核</mobile:Label>
    <mobile:Label id="Label1" runat="server">审核状态</mobile:Label>
    <mobile:SelectionList id="AuditState" runat="server" SelectType="DropDown" />
    <mobile:Label id="Label2" runat="server">单据类型</mobile:Label>
    <mobile:SelectionList id="AuditSelect" runat="server" SelectType="DropDown" DataTextField="name" DataValueField="name" />
    <mobile:Label id="Labeldate" runat="server">日期</mobile:Label>
    <mobile:Label id="TBBegindate" runat="server" />
    <mobile:Command id="CommandBegindate" runat="server" OnClick="CommandBegindate_Click">选择开始日期</mobile:Command>
    <mobile:Label id="DateSeparatorLabel" runat="server">至</mobile:Label>
    <mobile:Label id="TBEnddate" runat="server" />
    <mobile:Command id="CommandEnddate" runat="server" OnClick="CommandEnddate_Click">选择截止日期</mobile:Command>
    <mobile:Command id="Command_Qurrey" runat="server" OnClick="Command_Qurrey_Click">查询</mobile:Command>
    <mobile:Panel id="Panel1" runat="server">
        <mobile:ObjectList id="draftList" runat="server" TableFields="No;date;number;cdjtype;BType;InputName1;etype;dType;Total;SUMMARY;ShowState" OnItemSelect="draftList_ItemSelect">
            <Field Name="No" DataField="No" Title="序号" />
            <Field Name="date" DataField="date" Title="日期" />
            <Field Name="number" DataField="number" Title="单据编号" />
            <Field Name="cdjtype" DataField="cdjtype" Title="单据类型" />
            <Field Name="BType" DataField="BType" Title="往来单位" />
            <Field Name="InputName1" DataField="InputName1" Title="一级审核人" />
            <Field Name="etype" DataField="etype" Title="经手人" />
            <Field Name="dType" DataField="dType" Title="部门" />
            <Field Name="Total" DataField="Total" Title="金额" />
            <Field Name="SUMMARY" DataField="SUMMARY" Title="摘要" />
            <Field Name="ShowState" DataField="ShowState" Title="审核状态" />
            <Field Name="vchCode" DataField="vchCode" Visible="false" />
        </mobile:ObjectList>
    </mobile:Panel>
    <mobile:Command id="CmdPreviousPage" runat="server" CommandName="draft" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="CmdNextPage" runat="server" CommandName="draft" OnClick="CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="Label6" runat="server">共</mobile:Label>
    <mobile:Label id="lblPage" runat="server" />
    <mobile:Label id="Label7" runat="server">页</mobile:Label>
    <mobile:Label id="Label8" runat="server">第</mobile:Label>
    <mobile:Label id="lblCPage" runat="server" />
    <mobile:Label id="Label9" runat="server">页</mobile:Label>
    <mobile:Command id="command2" runat="server" OnClick="OnConfig">列设置</mobile:Command>
    <mobile:Command id="command3" runat="server" OnClick="DoQuit">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormArrDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
    <mobile:Label id="Hidden" runat="server" Visible="false" />
</mobile:Form>
<mobile:Form id="AuditList" runat="server">
    <mobile:Label id="Label3" runat="server">商品明细</mobile:Label>
    <mobile:ObjectList id="GoodsList" runat="server" AutoGenerateFields="true" OnItemSelect="GoodsList_ItemSelect" />
    <mobile:Command id="Command4" runat="server" CommandName="GoodsList" OnClick="Command2_Click">上一页</mobile:Command>
    <mobile:Command id="Command6" runat="server" CommandName="GoodsList" OnClick="Command3_Click">下一页</mobile:Command>
    <mobile:Label id="Label10" runat="server">共</mobile:Label>
    <mobile:Label id="Label11" runat="server" />
    <mobile:Label id="Label12" runat="server">页</mobile:Label>
    <mobile:Label id="Label13" runat="server">第</mobile:Label>
    <mobile:Label id="Label14" runat="server" />
    <mobile:Label id="Label15" runat="server">页</mobile:Label>
    <mobile:Label id="Label4" runat="server">收付款明细</mobile:Label>
    <mobile:ObjectList id="BlankList" runat="server" TableFields="No;ausercode;afullname;total;comment" OnItemSelect="moneyList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="ausercode" DataField="ausercode" Title="科目编号" />
        <Field Name="afullname" DataField="afullname" Title="科目名称" />
        <Field Name="total" DataField="total" Title="金额" />
        <Field Name="comment" DataField="comment" Title="备注" />
    </mobile:ObjectList>
    <mobile:Command id="Command7" runat="server" CommandName="BlankList" OnClick="Command4_Click">上一页</mobile:Command>
    <mobile:Command id="Command8" runat="server" CommandName="BlankList" OnClick="Command6_Click">下一页</mobile:Command>
    <mobile:Label id="Label16" runat="server">共</mobile:Label>
    <mobile:Label id="Label17" runat="server" />
    <mobile:Label id="Label18" runat="server">页</mobile:Label>
    <mobile:Label id="Label19" runat="server">第</mobile:Label>
    <mobile:Label id="Label20" runat="server" />
    <mobile:Label id="Label21" runat="server">页</mobile:Label>
    <mobile:Label id="AuditSeriesLabel1" runat="server">一级审核人</mobile:Label>
    <mobile:Label id="AuditPerson1" runat="server" />
    <mobile:Label id="AuditSeriesLabel2" runat="server">二级审核人</mobile:Label>
    <mobile:Label id="AuditPerson2" runat="server" />
    <mobile:Label id="AuditSeriesLabel3" runat="server">三级审核人</mobile:Label>
    <mobile:Label id="AuditPerson3" runat="server" />
    <mobile:Label id="AuditSeriesLabel4" runat="server">四级审核人</mobile:Label>
    <mobile:Label id="AuditPerson4" runat="server" />
    <mobile:Label id="AuditSeriesLabel5" runat="server">五级审核人</mobile:Label>
    <mobile:Label id="AuditPerson5" runat="server" />
    <mobile:SelectionList id="AuditPass" runat="server" SelectType="DropDown">
        <Item Text="审核通过" Value="AuditPass" Selected="true" />
        <Item Text="退回" Value="Refund" />
    </mobile:SelectionList>
    <mobile:Command id="command1" runat="server" OnClick="OnSave">保存</mobile:Command>
    <mobile:Command id="command5" runat="server" OnClick="OnCancle">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="BillConfig" runat="server">
    <mobile:SelectionList id="ShowConfig" runat="server" SelectType="CheckBox">
        <Item Text="日期" Value="date" />
        <Item Text="单据编号" Value="number" />
        <Item Text="单据类型" Value="cdjtype" />
        <Item Text="往来单位" Value="BType" />
        <Item Text="一级审核人" Value="InputName1" />
        <Item Text="经手人" Value="etype" />
        <Item Text="部门" Value="dType" />
        <Item Text="金额" Value="Total" />
        <Item Text="摘要" Value="SUMMARY" />
        <Item Text="审核状态" Value="ShowState" />
    </mobile:SelectionList>
    <mobile:Command id="ShowComumn" runat="server" OnClick="ShowLine">确定</mobile:Command>
    <mobile:Command id="Hide" runat="server" OnClick="HideLine">返回</mobile:Command>
</mobile:Form>
