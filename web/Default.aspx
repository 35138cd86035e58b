<%@ Page Language="C#" Inherits="Default" AutoEventWireup="true" %>
<mobile:Form id="FormLogin" runat="server">
    <mobile:Label id="lblCaption" runat="server" />
    <mobile:SelectionList id="ZTList" runat="server" SelectType="DropDown" DataTextField="fullname" DataValueField="dbname" />
    <mobile:TextBox id="TBUser" runat="server" />
    <mobile:TextBox id="TBPwd1" runat="server" Password="true" />
    <mobile:SelectionList id="isUserName" runat="server" SelectType="CheckBox">
        <Item Text="记住用户名" Value="1" />
    </mobile:SelectionList>
    <mobile:Command id="CommandLogin" runat="server" OnClick="CommandLogin_Click">登录</mobile:Command>
    <mobile:Command id="CommandRecharge" runat="server" OnClick="CommandRecharge_Click">充值</mobile:Command>
    <mobile:Command id="CommandOut" runat="server" OnClick="CommandOut_Click">退出</mobile:Command>
</mobile:Form>
