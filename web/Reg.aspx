<%@ Page Language="C#" Inherits="Reg" AutoEventWireup="true" %>
<mobile:Form id="FormReg" runat="server">
    <mobile:Label id="Label1" runat="server" />
    <mobile:TextBox id="TBCardNum" runat="server" />
    <mobile:TextBox id="TBPwd" runat="server" Password="true" />
    <mobile:Command id="CommandReg" runat="server" OnClick="CommandReg_Click">注册</mobile:Command>
    <mobile:Command id="CommandReReg" runat="server" OnClick="CommandReReg_Click">反注册</mobile:Command>
    <mobile:Command id="CommandCancel" runat="server" OnClick="CommandCancel_Click">返回</mobile:Command>
</mobile:Form>
