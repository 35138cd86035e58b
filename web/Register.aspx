<%@ Page Language="C#" Inherits="Register" AutoEventWireup="true" %>
<mobile:Form id="FormRegister" runat="server">
    <mobile:Label id="softName" runat="server" />
    <mobile:Label id="dogNo" runat="server" />
    <mobile:Label id="pcNum" runat="server" />
    <mobile:Label id="endDate" runat="server" />
    <mobile:TextBox id="company" runat="server" />
    <mobile:TextBox id="area" runat="server" />
    <mobile:TextBox id="address" runat="server" />
    <mobile:TextBox id="tel" runat="server" />
    <mobile:TextBox id="contact" runat="server" />
    <mobile:TextBox id="email" runat="server" />
    <mobile:TextBox id="registerId" runat="server" />
    <mobile:TextBox id="registerPwd" runat="server" Password="true" />
    <mobile:TextBox id="RegisterPwd_2" runat="server" Password="true" />
    <mobile:Command id="CommandConfirm" runat="server" OnClick="CommandConfirm_Click">注册</mobile:Command>
    <mobile:Command id="CommandCancel" runat="server" OnClick="CommandCancel_Click">返回</mobile:Command>
</mobile:Form>
