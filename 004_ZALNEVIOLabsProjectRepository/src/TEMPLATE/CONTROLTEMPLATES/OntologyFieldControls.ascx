<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Assembly="Microsoft.SharePoint" Namespace="Microsoft.SharePoint.WebControls" %>
<SharePoint:RenderingTemplate ID="OntologyDataFieldControl" runat="server">
  <Template><asp:TextBox ID="TextField" runat="server" Width="300px" /></Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="OntologyDataFieldControlForDisplay" runat="server">
  <Template><asp:Label ID="ValueForDisplay" runat="server" /></Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="OntologyLookupFieldControl" runat="server">
  <Template>
    <asp:ListBox ID="ItemList" runat="server" Rows="6" /><br />
    <asp:TextBox ID="TextField" runat="server" ReadOnly="true" />
  </Template>
</SharePoint:RenderingTemplate>
<SharePoint:RenderingTemplate ID="OntologyLookupFieldControlForDisplay" runat="server">
  <Template><asp:Label ID="ValueForDisplay" runat="server" /></Template>
</SharePoint:RenderingTemplate>
