<%@ Page Language="C#" Inherits="MobileVersion" AutoEventWireup="true" %>
<mobile:Form id="FormVersion" runat="server">
    <mobile:Label id="lblCaption" runat="server" />
    <mobile:Label id="lblVersion" runat="server" />
    <mobile:Label id="lblVersionDate" runat="server" />
    <mobile:Command id="CommandExit" runat="server" OnClick="CommandExit_Click">返回</mobile:Command>
</mobile:Form>
