<%@ Page Language="C#" Inherits="MobileWeb_Sale_SaleOrderByhh2008" AutoEventWireup="true" %>
<mobile:Form id="FormHead" runat="server">
    <mobile:Command id="Commandhead" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBDate" runat="server" />
    <mobile:Command id="CommandDate" runat="server" OnClick="CommandDate_Click">选择日期</mobile:Command>
    <mobile:TextBox id="TBCode" runat="server" />
    <mobile:TextBox id="TBE" runat="server" />
    <mobile:Command id="CommandE" runat="server" OnClick="SelBase_Click">查经手人</mobile:Command>
    <mobile:TextBox id="TBBtype" runat="server" />
    <mobile:Command id="CommandBtype" runat="server" OnClick="SelBase_Click">查往来单位</mobile:Command>
    <mobile:Label id="LabelDiscount" runat="server" />
    <mobile:Label id="Labeldate" runat="server">到货日期</mobile:Label>
    <mobile:TextBox id="TBArriveDate" runat="server" />
    <mobile:Command id="CommandArrive" runat="server" OnClick="CommandArrive_Click">选择到货日期</mobile:Command>
    <mobile:TextBox id="TBStock" runat="server" />
    <mobile:Command id="CommandK" runat="server" OnClick="SelBase_Click">查仓库</mobile:Command>
    <mobile:Label id="Labelvip" runat="server">VIP卡号</mobile:Label>
    <mobile:TextBox id="TBVip" runat="server" />
    <mobile:TextBox id="TBComment" runat="server" />
</mobile:Form>
<mobile:Form id="FormBody" runat="server">
    <mobile:Command id="Commandhead1" runat="server" OnClick="ActiveFormhead">表头</mobile:Command>
    <mobile:Command id="Commandbody1" runat="server" OnClick="ConvertFormbody">表体</mobile:Command>
    <mobile:TextBox id="TBBar" runat="server" OnTextChanged="TBBar_TextChanged" />
    <mobile:Command id="CommandEntryCode" runat="server" OnClick="CommandEntryCode_Click">条码查询</mobile:Command>
    <mobile:TextBox id="TBPtype" runat="server" />
    <mobile:Command id="CommandP" runat="server" OnClick="SelBase_Click">查商品</mobile:Command>
    <mobile:SelectionList id="drpUnit" runat="server" SelectType="DropDown" />
    <mobile:TextBox id="TBQty" runat="server" Numeric="true" />
    <mobile:Label id="lblUnit" runat="server" BreakAfter="false" />
    <mobile:Command id="cmdPrice" runat="server" OnClick="cmdPrice_Click">切换单位</mobile:Command>
    <mobile:TextBox id="txtNum" runat="server" Numeric="true" />
    <mobile:Command id="CmdNum" runat="server" OnClick="CmdNum_Click">输入数量</mobile:Command>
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
<mobile:Form id="FormPtype" runat="server">
    <mobile:ObjectList id="PtypeList" runat="server" TableFields="No;UserCode;FullName;factqty" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="EntryCode" DataField="EntryCode" Title="条码" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
        <Field Name="unit1" DataField="unit1" Title="单位" />
        <Field Name="UnitRate1" DataField="UnitRate1" Visible="false" />
        <Field Name="price" DataField="price" Title="单价" />
        <Field Name="unit2" DataField="unit2" Visible="false" />
        <Field Name="UnitRate2" DataField="UnitRate2" Visible="false" />
        <Field Name="unit3" DataField="unit3" Visible="false" />
        <Field Name="factqty" DataField="factqty" Title="库存" />
        <Field Name="COSTMODE" DataField="COSTMODE" Visible="false" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormE" runat="server">
    <mobile:ObjectList id="EList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormBtype" runat="server">
    <mobile:ObjectList id="BtypeList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormStock" runat="server">
    <mobile:ObjectList id="StockList" runat="server" TableFields="No;UserCode;FullName" AutoGenerateFields="true" OnItemSelect="BaseSelEd">
        <Field Name="No" DataField="No" Title="序号" />
        <Field Name="TypeId" DataField="TypeId" Visible="false" />
        <Field Name="UserCode" DataField="UserCode" Title="编号" />
        <Field Name="FullName" DataField="FullName" Title="名称" />
    </mobile:ObjectList>
</mobile:Form>
<mobile:Form id="FormSetPrice" runat="server">
    <mobile:SelectionList id="SelectionListPrice" runat="server" SelectType="DropDown" />
    <mobile:Command id="CmdSetPrice" runat="server" OnClick="CmdSetPrice_Click">确定</mobile:Command>
</mobile:Form>
<mobile:Form id="FormSetNum" runat="server">
    <mobile:Label id="lblUnit1" runat="server" BreakAfter="false" />
    <mobile:TextBox id="txtUnit1" runat="server" Numeric="true" />
    <mobile:Label id="lblUnit2" runat="server" BreakAfter="false" />
    <mobile:TextBox id="txtUnit2" runat="server" Numeric="true" />
    <mobile:Label id="lblUnit3" runat="server" BreakAfter="false" />
    <mobile:TextBox id="txtUnit3" runat="server" Numeric="true" />
    <mobile:Command id="CmdSetNum" runat="server" OnClick="CmdSetNum_Click">确定</mobile:Command>
</mobile:Form>
