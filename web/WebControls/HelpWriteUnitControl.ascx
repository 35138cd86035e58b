<%@ Control Language="C#" Inherits="WebControls_HelpWriteUnitControl" %>
<mobile:Label id="lblUnit1" runat="server" BreakAfter="false" />
<mobile:TextBox id="txtUnit1" runat="server" Numeric="true" BreakAfter="false" />
<mobile:Label id="lblrelation1" runat="server" />
<mobile:Label id="lblUnit2" runat="server" BreakAfter="false" />
<mobile:TextBox id="txtUnit2" runat="server" Numeric="true" BreakAfter="false" />
<mobile:Label id="lblrelation2" runat="server" />
<mobile:Label id="lblUnit3" runat="server" BreakAfter="false" />
<mobile:TextBox id="txtUnit3" runat="server" Numeric="true" BreakAfter="false" />
<mobile:Label id="lblrelation3" runat="server" />
<mobile:Label id="lblcurrentuint" runat="server" Visible="false" />
<mobile:Command id="Cmdsubmit" runat="server" OnClick="Cmdsubmit_Click">确定</mobile:Command>
<mobile:Command id="cmdback" runat="server" OnClick="cmdback_Click">返回</mobile:Command>
