<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<SharePoint:RenderingTemplate ID="IFrameCustomField" runat="server">
  <Template>
    <asp:Label ID="lblLink" runat="server" /><br />
    <asp:TextBox ID="tbLink" runat="server" Width="300px" /><br />
    <asp:Label ID="lblShowedText" runat="server" /><br />
    <asp:TextBox ID="tbShowedText" runat="server" Width="300px" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="IFrameCustomFieldForDisplay" runat="server">
  <Template>
    <iframe id="iframe" runat="server"></iframe><br />
    <asp:Label ID="lblForDisplay" runat="server" />
  </Template>
</SharePoint:RenderingTemplate>
