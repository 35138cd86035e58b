<%@ Page Language="C#" Inherits="MobileWeb_Sale_SaleOrderByhh8" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="MultiUnitsControl" Src="~/WebControls/MultiUnitsControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="HelpWriteUnitControl" Src="~/WebControls/HelpWriteUnitControl.ascx" %>
<%@ Register TagPrefix="uc1" TagName="BatchControl" Src="~/WebControls/BatchControl.ascx" %>
<mobile:Form id="FormHead" runat="server">
    <mobile:Label id="Label16" runat="server">销售订单</mobile:Label>
    <mobile:Command id="Commandhead" runat="server" Format="Link" BreakAfter="false" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Label id="Label2" runat="server" BreakAfter="false">|</mobile:Label>
    <mobile:Command id="Commandbody" runat="server" Format="Link" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:Label id="Label6" runat="server" BreakAfter="false">日期</mobile:Label>
    <mobile:Label id="TBDate" runat="server" BreakAfter="false" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:Label id="lbl44" runat="server" BreakAfter="false">编号</mobile:Label>
    <mobile:Label id="TBCode" runat="server" />
    <mobile:Label id="Label4" runat="server">经手人</mobile:Label>
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandE" runat="server" OnClick="CommandE_Click">查经手人</mobile:Command>
    <mobile:Label id="Label3" runat="server">往来单位</mobile:Label>
    <mobile:TextBox id="TBBtype" runat="server" />
    <mobile:Command id="CommandBtype" runat="server" OnClick="CommandBtype_Click">查往来单位</mobile:Command>
    <mobile:Label id="Labeldate" runat="server" BreakAfter="false">交货日期</mobile:Label>
    <mobile:Label id="TBArriveDate" runat="server" BreakAfter="false" />
    <mobile:Command id="CommandArrive" runat="server" OnClick="CommandArrive_Click">选择交货日期</mobile:Command>
    <mobile:Label id="Label7" runat="server">出货仓库</mobile:Label>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="CommandK_Click">查仓库</mobile:Command>
    <mobile:Label id="Labelvip" runat="server">VIP卡号</mobile:Label>
    <mobile:TextBox id="TBVip" runat="server" />
    <mobile:Label id="Label9" runat="server">摘要</mobile:Label>
    <mobile:TextBox id="TBComment" runat="server" />
    <mobile:Panel id="Panel1" runat="server">
        <mobile:Command id="Command4" runat="server" OnClick="CommandReturnHead_Click">返回主界面</mobile:Command>
        <mobile:Label id="LabelDiscount" runat="server" />
    </mobile:Panel>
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
    <mobile:Command id="Command5" runat="server" OnClick="ActiveFormhead">返回表头</mobile:Command>
</mobile:Form>
<mobile:Form id="FormPtype" runat="server">
    <mobile:ObjectList id="PtypeList" runat="server" TableFields="No;pUserCode;pFullName" AutoGenerateFields="true" OnItemSelect="PtypeList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="pUserCode" DataField="pUserCode" Title="编号" />
        <Field Name="pFullName" DataField="pFullName" Title="名称" />
    </mobile:ObjectList>
    <mobile:Command id="Command6" runat="server" OnClick="ConvertFormbody">返回表体</mobile:Command>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="StockList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
    <mobile:Command id="Command7" runat="server" OnClick="ActiveFormhead">返回表头</mobile:Command>
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:ObjectList id="EList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="EList_ItemSelect">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
    <mobile:Command id="Command8" runat="server" OnClick="ActiveFormhead">返回表头</mobile:Command>
</mobile:Form>
<mobile:Form id="FormDate" runat="server">
    <mobile:Calendar id="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" />
</mobile:Form>
<mobile:Form id="FormBody" runat="server">
    <mobile:Command id="Command1" runat="server" Format="Link" BreakAfter="false" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Label id="Label1" runat="server" BreakAfter="false">|</mobile:Label>
    <mobile:Command id="Command3" runat="server" Format="Link" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:Label id="band" runat="server">条码</mobile:Label>
    <mobile:TextBox id="TBBar" runat="server" />
    <mobile:Command id="CommandEntryCode" runat="server" OnClick="CommandEntryCode_Click">条码查询</mobile:Command>
    <mobile:Label id="Label10" runat="server">商品</mobile:Label>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="CommandP_Click">查商品</mobile:Command>
    <mobile:Panel id="PanelUnitL" runat="server">
        <mobile:Label id="Label8" runat="server" BreakAfter="false">单位</mobile:Label>
        <mobile:Label id="lblOneUnit" runat="server" />
        <mobile:Label id="Label11" runat="server">数量</mobile:Label>
        <mobile:TextBox id="TBQty" runat="server" Numeric="true" />
    </mobile:Panel>
    <mobile:Panel id="PanelUnitD" runat="server">
        <mobile:Label id="Label19" runat="server" BreakAfter="false">单位</mobile:Label>
        <mobile:Label id="lblTwoUnits" runat="server" BreakAfter="false" />
        <mobile:Command id="cmdPriceForm" runat="server" OnClick="cmdPrice_Click">切换单位</mobile:Command>
        <mobile:Label id="Label18" runat="server">数量</mobile:Label>
        <mobile:TextBox id="txtNum" runat="server" Numeric="true" />
        <mobile:Command id="CmdNum" runat="server" OnClick="CmdNum_Click">辅助录入</mobile:Command>
    </mobile:Panel>
    <mobile:Label id="Label12" runat="server">单价</mobile:Label>
    <mobile:TextBox id="TBPrice" runat="server" Numeric="true" />
    <mobile:Label id="Label13" runat="server">折扣</mobile:Label>
    <mobile:TextBox id="TBDiscount" runat="server" Numeric="true" />
    <mobile:Label id="Label14" runat="server">金额</mobile:Label>
    <mobile:TextBox id="TBTotal" runat="server" Numeric="true" OnTextChanged="TBTotal_TextChanged" />
    <mobile:Panel id="Panel2" runat="server">
        <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
        <mobile:Command id="CommandClear" runat="server" OnClick="CommandClear_Click">清空</mobile:Command>
        <mobile:Command id="CommandDel" runat="server" OnClick="CommandDel_Click">删除</mobile:Command>
        <mobile:Label id="LError" runat="server" />
        <mobile:Label id="LabelIndex" runat="server" />
    </mobile:Panel>
    <mobile:Panel id="Panel4" runat="server">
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
    </mobile:Panel>
    <mobile:Panel id="Panel3" runat="server">
        <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">保存</mobile:Command>
        <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">返回主界面</mobile:Command>
    </mobile:Panel>
</mobile:Form>
<mobile:Form id="MultiUnits" runat="server">
    <uc1:MultiUnitsControl id="MultiUnitsControl1" runat="server" />
</mobile:Form>
<mobile:Form id="MultiNums" runat="server">
    <uc1:HelpWriteUnitControl id="HelpWriteUnitControl1" runat="server" />
</mobile:Form>
<mobile:Form id="BatchForm" runat="server">
    <uc1:BatchControl id="HHBatchControl" runat="server" />
</mobile:Form>
