<%@ Page Language="C#" Inherits="Main" AutoEventWireup="true" %>
<mobile:Form id="FormConfig" runat="server">
    <mobile:Label id="MainCaption" runat="server" />
    <mobile:Panel id="PanelMenu" runat="server" />
    <mobile:Command id="CommandCancel" runat="server" OnClick="CommandCancel_Click">注销</mobile:Command>
</mobile:Form>
