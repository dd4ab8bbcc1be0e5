<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Example site: SharePoint's default templates of the text field controls. --%>
<SharePoint:RenderingTemplate ID="TextField" runat="server">
  <Template><asp:TextBox ID="TextField" runat="server" Width="300px" /></Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="NoteField" runat="server">
  <Template><asp:TextBox ID="TextField" runat="server" TextMode="MultiLine" Rows="5" Width="300px" /></Template>
</SharePoint:RenderingTemplate>
