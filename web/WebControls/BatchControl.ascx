<%@ Control Language="C#" Inherits="WebControls_HHBatchControl" %>
<mobile:Label id="lblpfullname" runat="server" />
<mobile:Label id="lblkfullname" runat="server" />
<mobile:Label id="lbbatchremind" runat="server" />
<mobile:ObjectList id="BatchList" runat="server" TableFields="No;JobNumber;OutFactoryDate;qty;price" OnItemSelect="BatchSelect">
    <Field Name="No" DataField="No" Title="序号" />
    <Field Name="JobNumber" DataField="JobNumber" Title="批号" />
    <Field Name="OutFactoryDate" DataField="OutFactoryDate" Title="生产日期" />
    <Field Name="qty" DataField="qty" Title="数量" />
    <Field Name="price" DataField="price" Title="单价" />
    <Field Name="total" DataField="total" Title="金额" />
    <Field Name="GoodsOrder" DataField="GoodsOrder" Visible="false" />
</mobile:ObjectList>
<mobile:Command id="CmdBack" runat="server" OnClick="OnBack_Click">返回</mobile:Command>
