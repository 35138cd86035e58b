<%@ Page Language="C#" Inherits="MobileWeb_Config_OperatorConfig" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="EtypeControl" Src="~/WebControls/EtypeControl.ascx" %>
<mobile:Form id="FormOperator" runat="server" OnActivate="FormOperator_Activate">
    <mobile:ObjectList id="OperatorList" runat="server" TableFields="No;UserCode;FullName;MBTypePath;MKTypePath" OnItemSelect="OperatorList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="MBTypePath" DataField="MBTypePath" Title="客户范围" />
        <Field Name="MKTypePath" DataField="MKTypePath" Title="仓库范围" />
        <Field Name="ETypeId" DataField="ETypeId" Visible="false" />
        <Field Name="Arrange" DataField="Arrange" Visible="false" />
        <Field Name="Lim" DataField="Lim" Visible="false" />
    </mobile:ObjectList>
    <mobile:Label id="LabelMessge" runat="server" Visible="false">没有操作员</mobile:Label>
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandModifyPwd" runat="server" OnClick="CommandModifyPwd_Click">修改密码</mobile:Command>
    <mobile:Command id="CommandBack" runat="server" OnClick="CommandBack_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDetails" runat="server" OnActivate="FormDetails_Activate">
    <mobile:Label id="LabelName" runat="server" />
    <mobile:SelectionList id="SaleConfigList" runat="server" SelectType="CheckBox" />
    <mobile:SelectionList id="CheckALLFileds" runat="server" SelectType="CheckBox" OnSelectedIndexChanged="CheckALLFileds_SelectedIndexChanged">
        <Item Text="全部字段" Value="1" />
    </mobile:SelectionList>
    <mobile:Command id="CommandYes" runat="server" OnClick="CommandYes_Click">确定</mobile:Command>
    <mobile:Command id="CommandColumnsConfig" runat="server" OnClick="CommandColumnsConfig_Click">字段配置</mobile:Command>
    <mobile:Command id="CommandRange" runat="server" OnClick="CommandRang_Click">权限范围</mobile:Command>
    <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
    <mobile:Command id="CommandCancel1" runat="server" OnClick="CommandCancel1_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormColumnsConfig" runat="server" OnActivate="ColumnsConfig_Ini">
    <mobile:Panel id="PanelWebList" runat="server" />
    <mobile:Label id="LabelMenu" runat="server" />
    <mobile:SelectionList id="SelectionColumnsList" runat="server" SelectType="CheckBox" />
    <mobile:Command id="CommandColConfig" runat="server" OnClick="CommandColConfig_Click">保存</mobile:Command>
    <mobile:Command id="Commandfh" runat="server" OnClick="Commandfh_Click">重置</mobile:Command>
    <mobile:Command id="CommandCancel2" runat="server" OnClick="CommandCancel2_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormAdd" runat="server">
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandQuery" runat="server" OnClick="CommandQuery_Click">查询</mobile:Command>
    <mobile:ObjectList id="EtypeList" runat="server" TableFields="No;UserCode;FullName" OnItemSelect="EtypeList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
    </mobile:ObjectList>
    <uc1:EtypeControl id="EtypeControl1" runat="server" />
    <mobile:Command id="CommandCancel" runat="server" OnClick="CommandCancel_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormPwd" runat="server">
    <mobile:TextBox id="TBPwdOld" runat="server" Password="true" />
    <mobile:TextBox id="TBpwdnew" runat="server" Password="true" />
    <mobile:TextBox id="TBpwdnew1" runat="server" Password="true" />
    <mobile:Command id="CommandInsertPwd" runat="server" OnClick="CommandInsertPwd_Click">确定</mobile:Command>
    <mobile:Command id="CommandComeBack" runat="server" OnClick="CommandComeBack_Click">返回</mobile:Command>
</mobile:Form>
