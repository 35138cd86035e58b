<%@ Control Language="C#" Inherits="WebControls_ChengeUnitControlV3" %>
<mobile:SelectionList id="SelectUnit" runat="server" SelectType="DropDown" />
