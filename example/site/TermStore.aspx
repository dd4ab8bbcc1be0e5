<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint.Taxonomy" %>
<script runat="server">
  // Example site: SharePoint's term store management page, read-only: groups, term sets, terms with labels and custom properties.
  void Write(TermSetItem parent)
  {
    Response.Write("<ul>");
    foreach (Term term in parent.Terms)
    {
      Response.Write("<li class=\"term\">" + HttpUtility.HtmlEncode(term.Name) + " [");
      foreach (Microsoft.SharePoint.Taxonomy.Label label in term.Labels) Response.Write(" " + label.Language + ":" + HttpUtility.HtmlEncode(label.Value));
      Response.Write(" ]");
      foreach (var property in term.CustomProperties) Response.Write(" " + HttpUtility.HtmlEncode(property.Key + "=" + property.Value));
      Write(term);
      Response.Write("</li>");
    }
    Response.Write("</ul>");
  }
</script>
<html>
<head><title>Term store</title></head>
<body>
  <h1>Term store</h1>
  <% foreach (Microsoft.SharePoint.Taxonomy.Group group in new TaxonomySession(ExampleHost.ExampleModule.Site).TermStores[0].Groups) { %>
    <h2 class="group"><%= HttpUtility.HtmlEncode(group.Name) %></h2>
    <% foreach (TermSet set in group.TermSets) { %>
      <h3 class="termset"><%= HttpUtility.HtmlEncode(set.Name) %></h3>
      <% Write(set); %>
    <% } %>
  <% } %>
</body>
</html>
