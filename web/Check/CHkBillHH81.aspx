<%@ Page Language="C#" Inherits="Check_CHkBillHH81" AutoEventWireup="true" %>
<mobile:Form id="FormCheck" runat="server">
    <mobile:SelectionList id="AuditState" runat="server" SelectType="DropDown" />
    <mobile:SelectionList id="AuditSelect" runat="server" SelectType="DropDown" DataTextField="vName" DataValueField="VCHTYPE" />
    <mobile:Label id="TBBegindate" runat="server" />
    <mobile:Command id="CommandBegindate" runat="server" OnClick="CommandBegindate_Click">选择开始日期</mobile:Command>
    <mobile:Label id="TBEnddate" runat="server" />
    <mobile:Command id="CommandEnddate" runat="server" OnClick="CommandEnddate_Click">选择截止日期</mobile:Command>
    <mobile:Command id="Command_Qurrey" runat="server" OnClick="Command_Qurrey_Click">查询</mobile:Command>
    <mobile:ObjectList id="draftList" runat="server" TableFields="No;date;number;cdjtype;dtype;BType;InputName1;etype;Total;states" OnItemSelect="draftList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="date" DataField="date" Title="日期" />
        <Field Name="number" DataField="number" Title="单据编号" />
        <Field Name="cdjtype" DataField="cdjtype" Title="单据类型" />
        <Field Name="dtype" DataField="dtype" Title="部门" />
        <Field Name="BType" DataField="BType" Title="往来单位" />
        <Field Name="InputName1" DataField="InputName1" Title="一级审核人" />
        <Field Name="etype" DataField="etype" Title="经手人" />
        <Field Name="Total" DataField="Total" Title="金额" />
        <Field Name="states" DataField="states" Title="审核状态" />
        <Field Name="vchCode" DataField="vchCode" Visible="false" />
        <Field Name="vchtype" DataField="vchtype" Visible="false" />
    </mobile:ObjectList>
    <mobile:Command id="CmdPreviousPage" runat="server" CommandName="draftList" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
    <mobile:Command id="CmdNextPage" runat="server" CommandName="draftList" OnClick="CmdNextPage_Click">下一页</mobile:Command>
    <mobile:Label id="lblCPage" runat="server" />
    <mobile:Label id="lblPage" runat="server" />
    <mobile:Command id="CmdConfig" runat="server" OnClick="OnConfig">列设置</mobile:Command>
    <mobile:Command id="CmdQuit" runat="server" OnClick="DoQuit">退出</mobile:Command>
</mobile:Form>
<mobile:Form id="FormArrDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
    <mobile:Label id="Hidden" runat="server" Visible="false" />
</mobile:Form>
<mobile:Form id="AuditList" runat="server">
    <mobile:ObjectList id="GoodsList" runat="server" AutoGenerateFields="true" OnItemSelect="selectitem_click">
        <Field Name="Price" DataField="Price" Title="单价" />
        <Field Name="total" DataField="total" Title="金额" />
    </mobile:ObjectList>
    <mobile:Command id="Command2" runat="server" CommandName="GoodsList" OnClick="Command2_Click">上一页</mobile:Command>
    <mobile:Command id="Command3" runat="server" CommandName="GoodsList" OnClick="Command3_Click">下一页</mobile:Command>
    <mobile:Label id="Label14" runat="server" />
    <mobile:Label id="Label11" runat="server" />
    <mobile:ObjectList id="BlankList" runat="server" TableFields="No;ausercode;afullname;total;comment" OnItemSelect="selectitem_click">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="ausercode" DataField="ausercode" Title="科目编号" />
        <Field Name="afullname" DataField="afullname" Title="科目名称" />
        <Field Name="total" DataField="total" Title="金额" />
        <Field Name="comment" DataField="comment" Title="备注" />
    </mobile:ObjectList>
    <mobile:Command id="Command4" runat="server" CommandName="BlankList" OnClick="Command4_Click">上一页</mobile:Command>
    <mobile:Command id="Command6" runat="server" CommandName="BlankList" OnClick="Command6_Click">下一页</mobile:Command>
    <mobile:Label id="Label20" runat="server" />
    <mobile:Label id="Label17" runat="server" />
    <mobile:Label id="AuditLevel1Label" runat="server">一级审核人</mobile:Label>
    <mobile:Label id="AuditPerson1" runat="server" />
    <mobile:Label id="AuditLevel2Label" runat="server">二级审核人</mobile:Label>
    <mobile:Label id="AuditPerson2" runat="server" />
    <mobile:Label id="AuditLevel3Label" runat="server">三级审核人</mobile:Label>
    <mobile:Label id="AuditPerson3" runat="server" />
    <mobile:Label id="AuditLevel4Label" runat="server">四级审核人</mobile:Label>
    <mobile:Label id="AuditPerson4" runat="server" />
    <mobile:Label id="AuditLevel5Label" runat="server">五级审核人</mobile:Label>
    <mobile:Label id="AuditPerson5" runat="server" />
    <mobile:Label id="HiddenBilltype" runat="server" Visible="false" />
    <mobile:SelectionList id="Audit" runat="server" SelectType="Radio">
        <Item Text="审核通过" Value="AuditPass" />
        <Item Text="退回" Value="OppsiteAudit" />
    </mobile:SelectionList>
    <mobile:Command id="AuditSave" runat="server" OnClick="OnSave">保存</mobile:Command>
    <mobile:Command id="CmdCancel" runat="server" OnClick="OnCancle">返回</mobile:Command>
    <mobile:Command id="CmdDetailConfig" runat="server" OnClick="OnConfigdetail">列设置</mobile:Command>
</mobile:Form>
<mobile:Form id="BillConfig" runat="server">
    <mobile:SelectionList id="ShowConfig" runat="server" SelectType="CheckBox">
        <Item Text="日期" Value="date" />
        <Item Text="单据编号" Value="number" />
        <Item Text="单据类型" Value="cdjtype" />
        <Item Text="部门" Value="dtype" />
        <Item Text="往来单位" Value="BType" />
        <Item Text="一级审核人" Value="InputName1" />
        <Item Text="经手人" Value="etype" />
        <Item Text="金额" Value="Total" />
        <Item Text="审核状态" Value="states" />
    </mobile:SelectionList>
    <mobile:Command id="ShowColumn" runat="server" OnClick="ShowLine">确定</mobile:Command>
    <mobile:Command id="HideColumn" runat="server" OnClick="HideLine">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="DetailcfgForm" runat="server">
    <mobile:SelectionList id="DetailConfig" runat="server" SelectType="CheckBox" />
    <mobile:Command id="ShowDetailColumn" runat="server" OnClick="ShowDetail">确定</mobile:Command>
    <mobile:Command id="ConfigExit" runat="server" OnClick="ConfigExit_Click">返回</mobile:Command>
</mobile:Form>
