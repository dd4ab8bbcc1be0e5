<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<SharePoint:RenderingTemplate ID="ImageProxyFieldControl" runat="server">
  <Template>
    <asp:TextBox ID="TextField" runat="server" Width="300px" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="ImageProxyFieldControlForDisplay" runat="server">
  <Template>
    <asp:Image ID="ImageDisplay" runat="server" />
  </Template>
</SharePoint:RenderingTemplate>
