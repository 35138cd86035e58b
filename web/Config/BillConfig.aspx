<%@ Page Language="C#" Inherits="MobileWeb_Config_BillConfig" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="StypeControl" Src="~/WebControls/StypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="EtypeControl" Src="~/WebControls/EtypeControl.ascx" %>
<mobile:Form id="FormBillConfig" runat="server">
    <mobile:TextBox id="TBStock" runat="server" OnTextChanged="TBStock_TextChanged" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">选择仓库</mobile:Command>
    <mobile:TextBox id="TBE" runat="server" OnTextChanged="TBE_TextChanged" />
    <mobile:Command id="CommandEtype" runat="server" OnClick="CommandEtype_Click">选择经手人</mobile:Command>
    <mobile:SelectionList id="PriceTypeList" runat="server" SelectType="DropDown" />
    <mobile:TextBox id="txtDefXsQty" runat="server" Numeric="true" />
    <mobile:TextBox id="txtDefRkQty" runat="server" Numeric="true" />
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">确定</mobile:Command>
    <mobile:Command id="CmdSysConfig" runat="server" OnClick="CmdSysConfig_Click">系统配置</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormSystemConfig" runat="server">
    <mobile:SelectionList id="sltunit" runat="server" SelectType="CheckBox">
        <Item Text="使用双单位" Value="1" />
    </mobile:SelectionList>
    <mobile:SelectionList id="sltptrack" runat="server" SelectType="CheckBox">
        <Item Text="价格跟踪" Value="1" />
    </mobile:SelectionList>
    <mobile:SelectionList id="sltdiscount" runat="server" SelectType="CheckBox">
        <Item Text="销售折扣" Value="1" />
    </mobile:SelectionList>
    <mobile:Command id="_CommandConfirm" runat="server" OnClick="_CommandConfirm_Click">确定</mobile:Command>
    <mobile:Command id="CmdLdConfig" runat="server" OnClick="CmdLdConfig_Click">返回</mobile:Command>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" Visible="false" TableFields="No;UserCode;FullName" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
    </mobile:ObjectList>
    <uc1:StypeControl id="StypeControl" runat="server" Visible="false" />
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:ObjectList id="EList" runat="server" Visible="false" TableFields="No;UserCode;FullName" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
    </mobile:ObjectList>
    <uc1:EtypeControl id="EtypeControl1" runat="server" Visible="false" />
</mobile:Form>
