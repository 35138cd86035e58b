<%@ Control Language="C#" Inherits="WebControls_BuySequenceControl" %>
<mobile:Label id="lblCPage" runat="server" />
<mobile:Label id="lblPage" runat="server" />
<mobile:ObjectList id="BuySequenceList" runat="server" TableFields="No;GoodsNumber;Qty;Price" OnItemSelect="BuySequenceList_ItemCommand">
    <Field Name="No" DataField="No" Title="序号" />
    <Field Name="GoodsNumber" DataField="GoodsNumber" Title="批号" />
    <Field Name="Qty" DataField="Qty" Title="数量" />
    <Field Name="Price" DataField="Price" Title="单价" />
    <Field Name="producedate" DataField="producedate" Title="生产日期" />
    <Field Name="validdate" DataField="validdate" Title="有效期" />
</mobile:ObjectList>
<mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
<mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
