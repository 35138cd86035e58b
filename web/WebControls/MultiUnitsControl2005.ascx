<%@ Control Language="C#" Inherits="WebControls_MultiUnitsControl2005" %>
<mobile:Label id="lbbilltype" runat="server" Visible="false" />
<mobile:Label id="lbbilltypeid" runat="server" Visible="false" />
<mobile:Label id="lbPtypeid" runat="server" Visible="false" />
<mobile:Label id="lbktypeid" runat="server" Visible="false" />
<mobile:SelectionList id="SelectionListPrice" runat="server" SelectType="DropDown" />
<mobile:Command id="CmdSetPrice" runat="server" OnClick="CmdSetPrice_Click">确定</mobile:Command>
<mobile:Command id="Commandbody" runat="server" OnClick="ConvertFormbody">返回</mobile:Command>
