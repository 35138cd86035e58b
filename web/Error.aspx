<%@ Page Language="C#" Inherits="Error" AutoEventWireup="true" %>
<mobile:Form id="FormError" runat="server" />
