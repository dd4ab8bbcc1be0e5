<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<script runat="server">
  // Example site: SharePoint's site collection features page: activate or deactivate a feature.
  string message = "";
  void Page_Load(object sender, EventArgs e)
  {
    SPSite site = ExampleHost.ExampleModule.Site;
    try
    {
      if (Request.Form["activate"] != null) site.Features.Add(new Guid(Request.Form["activate"]));
      if (Request.Form["deactivate"] != null) site.Features.Remove(new Guid(Request.Form["deactivate"]));
    }
    catch (SPException ex) { message = ex.Message; }
  }
</script>
<html>
<head><title>Site features</title></head>
<body>
  <h1>Site features</h1>
  <p id="message"><%= HttpUtility.HtmlEncode(message) %></p>
  <form method="post" action="Features.aspx">
  <table>
  <% foreach (SPFeatureDefinition definition in SPFeatureCollection.Definitions) { bool active = ExampleHost.ExampleModule.Site.Features[definition.Id] != null; %>
    <tr><td><%= HttpUtility.HtmlEncode(definition.GetTitle(System.Globalization.CultureInfo.CurrentUICulture)) %></td>
      <td><button type="submit" name="<%= active ? "deactivate" : "activate" %>" value="<%= definition.Id %>"><%= active ? "Deactivate" : "Activate" %></button></td></tr>
  <% } %>
  </table>
  </form>
  <h2>Web Part Gallery</h2>
  <ul id="gallery"><% foreach (SPFile file in ExampleHost.ExampleModule.Site.RootWeb.Folders["_catalogs/wp"].Files) { %>
    <li><%= HttpUtility.HtmlEncode(file.Name) %></li><% } %>
  </ul>
</body>
</html>
