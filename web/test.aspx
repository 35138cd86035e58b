<%@ Page Language="C#" Inherits="Test" AutoEventWireup="true" %>
<%@ Register TagPrefix="uc1" TagName="PtypeControl" Src="~/WebControls/PtypeControl.ascx" %>
<mobile:Form id="Form1" runat="server">
    <mobile:TextBox id="txtPtypeName" runat="server" />
    <mobile:TextBox id="txtPtypeCode" runat="server" />
    <mobile:Command id="Command1" runat="server" OnClick="Command1_Click">选择</mobile:Command>
</mobile:Form>
<mobile:Form id="Form2" runat="server">
    <uc1:PtypeControl id="PtypeControl1" runat="server" />
    <mobile:Command id="Command2" runat="server" OnClick="Command2_Click">下一步</mobile:Command>
</mobile:Form>
<mobile:Form id="Form3" runat="server" />
