<%@ Control Language="C#" Inherits="WebControls_WebUserControl" %>
<mobile:Command id="CmdNextLayer" runat="server" OnClick="CmdNextLayer_Click">下一层</mobile:Command>
<mobile:Command id="CmdPreviousLayer" runat="server" OnClick="CmdPreviousLayer_Click">上一层</mobile:Command>
<mobile:ObjectList id="EList" runat="server" TableFields="No;UserCode;FullName" OnItemSelect="BaseSelEd">
    <Field Name="No" DataField="No" Title="序号" />
    <Field Name="UserCode" DataField="UserCode" Title="编号" />
    <Field Name="FullName" DataField="FullName" Title="名称" />
    <Field Name="TypeId" DataField="TypeId" Visible="false" />
    <Field Name="sonnum" DataField="sonnum" Visible="false" />
</mobile:ObjectList>
<mobile:Label id="lblPage" runat="server" />
<mobile:Label id="lblCPage" runat="server" />
<mobile:Command id="CmdPreviousPage" runat="server" OnClick="CmdPreviousPage_Click">上一页</mobile:Command>
<mobile:Command id="CmdNextPage" runat="server" OnClick="CmdNextPage_Click">下一页</mobile:Command>
