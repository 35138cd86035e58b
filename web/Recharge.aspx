<%@ Page Language="C#" Inherits="Recharge" AutoEventWireup="true" %>
<mobile:Form id="FormRecharge" runat="server">
    <mobile:TextBox id="registerId" runat="server" />
    <mobile:Label id="userCount" runat="server" />
    <mobile:Label id="remnantDay" runat="server" />
    <mobile:Label id="endDate" runat="server" />
    <mobile:TextBox id="rechargePwd" runat="server" Password="true" />
    <mobile:Command id="CommandRecharge" runat="server" OnClick="CommandRecharge_Click">充值</mobile:Command>
    <mobile:Command id="CommandCancel" runat="server" OnClick="CommandCancel_Click">返回</mobile:Command>
</mobile:Form>
