<%@ Page Language="C#" Inherits="MobileWeb_Config_LimArrange" AutoEventWireup="true" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>权限范围</title>
    <script type="text/javascript">
        function OpenMultiBaseSel() {
            var url = '../BaseInfo/MultiBaseSel.aspx?ETypeId=' + encodeURIComponent(document.getElementById('UserId').value)
                + '&FullName=' + encodeURIComponent(document.getElementById('FullName').value)
                + '&type=' + encodeURIComponent(document.getElementById('Type').value);
            window.open(url, '_blank');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="UserId" runat="server" />
        <asp:HiddenField ID="FullName" runat="server" />
        <asp:HiddenField ID="Type" runat="server" />
        <asp:Label ID="Label1" runat="server" />
        <asp:RadioButtonList ID="RBList" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="RBList_SelectedIndexChanged">
            <asp:ListItem Text="客户" Value="K" Selected="True" />
            <asp:ListItem Text="仓库" Value="S" />
        </asp:RadioButtonList>
        <asp:GridView ID="GVLimArrange" runat="server" AutoGenerateColumns="false" OnRowDeleting="GVLimArrange_RowDeleting">
            <Columns>
                <asp:BoundField DataField="No" HeaderText="序号" />
                <asp:BoundField DataField="UserCode" HeaderText="编号" />
                <asp:BoundField DataField="FullName" HeaderText="名称" />
                <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
            </Columns>
        </asp:GridView>
        <input type="button" value="选择" onclick="OpenMultiBaseSel();" />
        <asp:Button ID="ButtonAddList" runat="server" Text="拥有所有【客户】权限范围" OnClick="ButtonAddList_Click" />
        <asp:Button ID="Close" runat="server" Text="返回" OnClick="Close_Click" />
    </form>
</body>
</html>
