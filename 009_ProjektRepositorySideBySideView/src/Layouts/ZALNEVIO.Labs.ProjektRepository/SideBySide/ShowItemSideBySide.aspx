<%@ Assembly Name="ZALNEVIO.Labs.ProjektRepository.SideBySideView" %>
<%@ Page Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjektRepository.SideBySideView.LAYOUTS.ZALNEVIO.Labs.ProjektRepository.SideBySide.ShowItemSideBySide" %>
<html>
<head><title>Side by side</title></head>
<body>
  <form id="form1" runat="server">
    <table width="100%">
      <tr>
        <td valign="top" width="50%">
          <asp:DropDownList ID="LeftItem" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnLeftSelect" />
          <asp:Panel ID="LeftPanel" runat="server"><asp:Label ID="LeftContent" runat="server" /></asp:Panel>
        </td>
        <td valign="top" width="50%">
          <asp:DropDownList ID="RightItem" runat="server" AutoPostBack="true" OnSelectedIndexChanged="OnRightSelect" />
          <asp:Panel ID="RightPanel" runat="server"><asp:Label ID="RightContent" runat="server" /></asp:Panel>
        </td>
      </tr>
    </table>
  </form>
</body>
</html>
