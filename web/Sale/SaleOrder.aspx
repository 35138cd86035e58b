<%@ Page Language="C#" Inherits="MobileWeb_Sale_SaleOrder" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="EtypeControl" Src="~/WebControls/EtypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="BtypeControl" Src="~/WebControls/BtypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="StypeControl" Src="~/WebControls/StypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="PtypeControl" Src="~/WebControls/PtypeControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="MultiUnitsControlV3" Src="~/WebControls/MultiUnitsControlV3.ascx" %>
<mobile:Form id="FormHead" runat="server">
    <mobile:Label id="Label16" runat="server">销售订单</mobile:Label>
    <mobile:Command id="Commandhead" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBDate" runat="server" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandEtype" runat="server" OnClick="CommandEtype_Click">选择经手人</mobile:Command>
    <mobile:TextBox id="TBBtype" runat="server" />
    <mobile:Command id="CommandBtype" runat="server" OnClick="CommandBtype_Click">选择往来单位</mobile:Command>
    <mobile:Label id="Labeldate" runat="server">到货日期</mobile:Label>
    <mobile:TextBox id="TBArriveDate" runat="server" />
    <mobile:Command id="CommandArrive" runat="server" OnClick="CommandArrive_Click">选择到货日期</mobile:Command>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">选择仓库</mobile:Command>
    <mobile:Label id="Labelvip" runat="server">VIP卡号</mobile:Label>
    <mobile:TextBox id="TBVip" runat="server" />
    <mobile:TextBox id="TBComment" runat="server" />
</mobile:Form>
<mobile:Form id="FormBody" runat="server">
    <mobile:Command id="Commandhead1" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody1" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBBar" runat="server" />
    <mobile:Command id="CmdBar" runat="server" OnClick="CmdBar_Click">条码查询</mobile:Command>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="CommandP_Click">选择商品</mobile:Command>
    <mobile:Label id="lblUnit" runat="server" BreakAfter="false" />
    <mobile:Command id="cmdPriceForm" runat="server" OnClick="cmdPriceForm_Click">切换单位</mobile:Command>
    <mobile:TextBox id="TBQty" runat="server" Numeric="true" />
    <mobile:TextBox id="TBPrice" runat="server" Numeric="true" />
    <mobile:TextBox id="TBDiscount" runat="server" Numeric="true" />
    <mobile:TextBox id="TBTotal" runat="server" Numeric="true" OnTextChanged="TBTotal_TextChanged" />
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandClear" runat="server" OnClick="CommandClear_Click">清空</mobile:Command>
    <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
    <mobile:ObjectList id="PtypeLists" runat="server" TableFields="No;FullName;unit;recPrice;Qty;Discount;Total" AutoGenerateFields="true" OnItemSelect="DisplayPtype">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="unit" DataField="unit" Title="单位" />
        <Field Name="recPrice" DataField="recPrice" Title="单价" />
        <Field Name="Qty" DataField="Qty" Title="数量" />
        <Field Name="Discount" DataField="Discount" Title="折扣" />
        <Field Name="Total" DataField="Total" Title="金额" />
    </mobile:ObjectList>
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">保存</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回主界面</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormArrDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <uc1:EtypeControl id="EtypeControl1" runat="server" />
</mobile:Form>
<mobile:Form id="FormBtype" runat="server">
    <uc1:BtypeControl id="BtypeControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <uc1:StypeControl id="StypeControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormPtype" runat="server">
    <uc1:PtypeControl id="PtypeControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormMultiUnits" runat="server">
    <uc1:MultiUnitsControlV3 id="MultiUnitsCtr" runat="server" />
</mobile:Form>
