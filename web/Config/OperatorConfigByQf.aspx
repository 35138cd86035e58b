<%@ Page Language="C#" Inherits="MobileWeb_Config_OperatorConfigByQf" AutoEventWireup="true" %>
<mobile:Form id="FormOperator" runat="server">
    <mobile:Command id="CommandQuery" runat="server" OnClick="CommandQuery_Click">查询</mobile:Command>
    <mobile:Command id="CommandAdd" runat="server" OnClick="CommandAdd_Click">添加</mobile:Command>
    <mobile:Command id="CommandModifyPwd" runat="server" OnClick="CommandModifyPwd_Click">修改密码</mobile:Command>
    <mobile:Command id="CommandBack" runat="server" OnClick="CommandBack_Click">返回</mobile:Command>
</mobile:Form>
