<%@ Page Language="C#" Inherits="MobileWeb_BaseInfo_MultiBaseSel" AutoEventWireup="true" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选择</title>
    <script type="text/javascript">
        function SelectedRow(row) {
            var rows = row.parentNode.rows;
            for (var i = 0; i < rows.length; i++)
                rows[i].style.backgroundColor = '';
            row.style.backgroundColor = '#c8d8f0';
            document.getElementById('id').value = row.rowIndex;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="type" runat="server" />
        <asp:HiddenField ID="typeid" runat="server" />
        <asp:HiddenField ID="id" runat="server" />
        <asp:HiddenField ID="etypeid" runat="server" />
        <asp:HiddenField ID="FullName" runat="server" />
        <asp:Label ID="LabelTitle" runat="server" />
        <asp:GridView ID="GVBase" runat="server" AutoGenerateColumns="false" DataKeyNames="typeid" OnRowDataBound="GVBase_RowDataBound" OnSelectedIndexChanged="GVBase_SelectedIndexChanged">
            <Columns>
                <asp:BoundField DataField="No" HeaderText="序号" />
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate>
                        <asp:CheckBox ID="CheckBox1" runat="server" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="UserCode" HeaderText="编号" />
                <asp:BoundField DataField="FullName" HeaderText="名称" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="ButtonPre" runat="server" Text="上一层" OnClick="ButtonPre_Click" />
        <asp:Button ID="ButtonNext" runat="server" Text="下一层" OnClick="ButtonNext_Click" />
        <asp:Button ID="Add" runat="server" Text="确定" OnClick="Add_Click" />
        <asp:Button ID="Close" runat="server" Text="关闭" OnClick="Close_Click" />
    </form>
</body>
</html>
