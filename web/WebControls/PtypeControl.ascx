<%@ Control Language="C#" Inherits="WebUserControl2" %>
<mobile:ObjectList id="PtypeList" runat="server" TableFields="No;UserCode;FullName;Unit1;" AutoGenerateFields="true" OnItemSelect="PtypeList_ItemSelect">
    <Field Name="No" DataField="No" Title="序号" />
    <Field Name="UserCode" DataField="UserCode" Title="编号" />
    <Field Name="FullName" DataField="FullName" Title="名称" />
    <Field Name="Unit1" DataField="Unit1" Title="单位" />
    <Field Name="Unit2" DataField="Unit2" Title="辅助单位" />
    <Field Name="EntryCode" DataField="EntryCode" Title="条码" />
    <Field Name="TypeId" DataField="TypeId" Visible="false" />
    <Field Name="sonnum" DataField="sonnum" Visible="false" />
</mobile:ObjectList>
<mobile:Command id="CmdNextLayer" runat="server" OnClick="CmdNextLayer_Click">下一层</mobile:Command>
<mobile:Command id="CmdPreviousLayer" runat="server" OnClick="CmdPreviousLayer_Click">上一层</mobile:Command>
<mobile:Label id="lblPage" runat="server" />
<mobile:Label id="lblCPage" runat="server" />
<mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
<mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
