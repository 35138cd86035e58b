<%@ Page Language="C#" Inherits="MobileWeb_Bill_SaleBillByhh" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="BatchControl" Src="~/WebControls/BatchControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="MultiUnitsControl2005" Src="~/WebControls/MultiUnitsControl2005.ascx" %>
<mobile:Form id="FormHead" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:Label id="TBDate" runat="server" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:Label id="TBCode" runat="server" />
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandE" runat="server" OnClick="CommandE_Click">查经手人</mobile:Command>
    <mobile:TextBox id="TBBtype" runat="server" />
    <mobile:Command id="CommandBtype" runat="server" OnClick="CommandBtype_Click">查往来单位</mobile:Command>
    <mobile:Label id="Labeldate" runat="server">到货日期</mobile:Label>
    <mobile:Label id="TBArriveDate" runat="server" />
    <mobile:Command id="CommandArrive" runat="server" OnClick="CommandArrive_Click">选择到货日期</mobile:Command>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">查仓库</mobile:Command>
    <mobile:Label id="Labelvip" runat="server">VIP卡号</mobile:Label>
    <mobile:TextBox id="TBVip" runat="server" />
    <mobile:Command id="CommandVip" runat="server" OnClick="CheckVip_Click">VIP确认</mobile:Command>
    <mobile:TextBox id="TBComment" runat="server" />
    <mobile:Command id="Command4" runat="server" OnClick="CommandReturnHead_Click">返回主界面</mobile:Command>
    <mobile:Label id="LabelDiscount" runat="server" />
</mobile:Form>
<mobile:Form id="FormArrDate" runat="server">
    <mobile:Calendar id="Calendar2" runat="server" OnSelectionChanged="Calendar2_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormBtype" runat="server">
    <mobile:ObjectList id="BtypeList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BtypeList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormTemple" runat="server" OnActivate="FormTemple_Activate" />
<mobile:Form id="FormPtype" runat="server">
    <mobile:ObjectList id="PtypeList" runat="server" TableFields="No;UserCode;FullName;Qty" AutoGenerateFields="true" OnItemSelect="PtypeList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="EntryCode" DataField="EntryCode" Title="条码" />
        <Field Name="unit1" DataField="unit1" Title="单位" />
        <Field Name="preprice1" DataField="preprice1" Title="预设售价1" />
        <Field Name="Qty" DataField="Qty" Title="库存" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="StockList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:ObjectList id="EList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="EList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormBody" runat="server" OnActivate="FormIni">
    <mobile:Command id="Commandhead1" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody1" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBBar" runat="server" />
    <mobile:Command id="CommandEntryCode" runat="server" OnClick="CommandEntryCode_Click">条码查询</mobile:Command>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="CommandP_Click">查商品</mobile:Command>
    <mobile:Label id="lblUnit" runat="server" BreakAfter="false" />
    <mobile:Command id="cmdPriceForm" runat="server" OnClick="cmdPriceForm_Click">切换单位</mobile:Command>
    <mobile:TextBox id="TBQty" runat="server" />
    <mobile:TextBox id="TBPrice" runat="server" />
    <mobile:TextBox id="TBDiscount" runat="server" />
    <mobile:TextBox id="TBTotal" runat="server" OnTextChanged="TBTotal_TextChanged" />
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandClear" runat="server" OnClick="CommandClear_Click">清空</mobile:Command>
    <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
    <mobile:ObjectList id="PtypeLists" runat="server" TableFields="No;FullName;unit;recPrice;Qty;Discount;Total;jobNumber" AutoGenerateFields="true" OnItemSelect="DisplayPtype">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="unit" DataField="unit" Title="单位" />
        <Field Name="recPrice" DataField="recPrice" Title="单价" />
        <Field Name="Qty" DataField="Qty" Title="数量" />
        <Field Name="Discount" DataField="Discount" Title="折扣" />
        <Field Name="Total" DataField="Total" Title="金额" />
        <Field Name="jobNumber" DataField="jobNumber" Title="批号" />
    </mobile:ObjectList>
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">保存</mobile:Command>
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回主界面</mobile:Command>
</mobile:Form>
<mobile:Form id="BatchForm" runat="server">
    <uc1:BatchControl id="HHBatchControl" runat="server" />
</mobile:Form>
<mobile:Form id="FormMultiUnits" runat="server">
    <uc1:MultiUnitsControl2005 id="MultiUnitsCtr" runat="server" />
</mobile:Form>
