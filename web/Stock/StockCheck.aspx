<%@ Page Language="C#" Inherits="MobileWeb_Stock_StockCheck" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="EtypeControl" Src="~/WebControls/EtypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="StypeControl" Src="~/WebControls/StypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="PtypeControl" Src="~/WebControls/PtypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="BuySequenceControl" Src="~/WebControls/BuySequenceControl.ascx" %>
<mobile:Form id="FormHead" runat="server" OnActivate="FormIni">
    <mobile:Label id="Label16" runat="server">盘点单</mobile:Label>
    <mobile:Command id="Commandhead" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBDate" runat="server" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandEtype" runat="server" OnClick="CommandEtype_Click">选择经手人</mobile:Command>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">选择仓库</mobile:Command>
    <mobile:SelectionList id="ifwx" runat="server" SelectType="DropDown" OnSelectedIndexChanged="ifwx_SelectedIndexChanged">
        <Item Text="盘点维修库存" Value="1" />
        <Item Text="盘点正常库存" Value="0" Selected="true" />
    </mobile:SelectionList>
    <mobile:TextBox id="TBComment" runat="server" />
</mobile:Form>
<mobile:Form id="FormBody" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead1" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody1" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBBar" runat="server" />
    <mobile:Command id="CommandEntryCode" runat="server" OnClick="CommandEntryCode_Click">条码查询</mobile:Command>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="CommandP_Click">选择商品</mobile:Command>
    <mobile:Label id="lblUnitV3" runat="server" />
    <mobile:TextBox id="TBQty" runat="server" Numeric="true" />
    <mobile:TextBox id="PDQty" runat="server" Numeric="true" />
    <mobile:Label id="YKQty" runat="server" />
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandClear" runat="server" OnClick="CommandClear_Click">清空</mobile:Command>
    <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
    <mobile:ObjectList id="PtypeLists" runat="server" TableFields="No;UserCode;FullName;Unit1;QTY;PDQty;YKQty" AutoGenerateFields="true" OnItemSelect="DisplayPtype">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="Unit1" DataField="Unit1" Title="单位" />
        <Field Name="QTY" DataField="QTY" Title="账面数量" />
        <Field Name="PDQty" DataField="PDQty" Title="盘点数量" />
        <Field Name="YKQty" DataField="YKQty" Title="盈亏数量" />
    </mobile:ObjectList>
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">保存</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回主界面</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <uc1:EtypeControl id="EtypeControl1" runat="server" />
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <uc1:StypeControl id="StypeControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormPtype" runat="server">
    <uc1:PtypeControl id="PtypeControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormBtype" runat="server" />
<mobile:Form id="BuySequence" runat="server">
    <uc1:BuySequenceControl id="BuySequenceControl1" runat="server" />
    <mobile:Command id="Command1" runat="server" OnClick="Command1_Click">返回表体</mobile:Command>
</mobile:Form>
<mobile:Form id="FormTemple" runat="server" OnActivate="FormTemple_Activate" />
