<%@ Page Language="C#" %>
<html>
<head><title>Project Repository example site</title></head>
<body>
  <h1>Project Repository example site</h1>
  <p>Each page hosts one web part in a zone; its properties come from the query string.</p>
  <ul>
    <li><a href="ListRandomWebPart.aspx?ListName=Rivers&amp;NumberOfShownItems=3&amp;NumberOfCacheMinutes=0&amp;iFrameColumnName=Website&amp;PictureColumnName=Picture">ListRandomWebPart</a></li>
    <li><a href="SPTreeWebPart.aspx">SPTreeWebPart</a></li>
    <li><a href="IndividualImporterWP.aspx">IndividualImporterWP</a></li>
    <li><a href="OntologyUploadWP.aspx">OntologyUploadWP</a></li>
    <li><a href="TaxonomyCreatorWP.aspx">TaxonomyCreatorWP</a></li>
    <li><a href="OntologySearchWP.aspx?TargetList=Rivers%20library&amp;PersonalViewName=My%20search&amp;KeepHistory=2">OntologySearchWP</a></li>
    <li><a href="OntoImportWP.aspx">OntoImportWP</a></li>
    <li><a href="CSVImportWP.aspx">CSVImportWP</a></li>
  </ul>
  <h2>Top link bar</h2>
  <ul id="topNavigationBar"><% foreach (Microsoft.SharePoint.Navigation.SPNavigationNode node in ExampleHost.ExampleModule.Site.RootWeb.Navigation.TopNavigationBar) { %>
    <li><a href="<%= node.Url %>"><%= HttpUtility.HtmlEncode(node.Title) %></a></li><% } %>
  </ul>
  <h2>Quick launch</h2>
  <ul id="quickLaunch"><% foreach (Microsoft.SharePoint.Navigation.SPNavigationNode node in ExampleHost.ExampleModule.Site.RootWeb.Navigation.QuickLaunch) { %>
    <li><a href="<%= node.Url %>"><%= HttpUtility.HtmlEncode(node.Title) %></a></li><% } %>
  </ul>
  <h2>Lists</h2>
  <ul>
    <li><a href="Lists/Rivers/AllItems.aspx">Rivers</a> (<a href="Lists/Rivers/Longrivers.aspx">Long rivers</a>;
      <% Microsoft.SharePoint.SPList rivers = ExampleHost.ExampleModule.Site.RootWeb.Lists["Rivers"]; %>
      <a href="_layouts/ZALNEVIO.Labs.ProjektRepository/SideBySide/ShowItemSideBySide.aspx?listId=<%= rivers.ID %>&amp;itemId=1&amp;listUrl=<%= rivers.DefaultView.ServerRelativeUrl %>">item 1 side by side</a>)</li>
    <li><a href="OntologyXMLFiles/Forms/AllDocuments.aspx">OntologyXMLFiles</a></li>
  </ul>
  <p><a href="Features.aspx">Site features</a>; <a href="TermStore.aspx">Term store</a>; services: <a href="_vti_bin/OntologyXmlExport.svc/ExportByName?listname=Rivers%20library">OntologyXmlExport.svc/ExportByName?listname=...</a></p>
  <h2>All lists</h2>
  <ul><% foreach (Microsoft.SharePoint.SPList list in ExampleHost.ExampleModule.Site.RootWeb.Lists) { %>
    <li><a href="<%= list.DefaultViewUrl %>"><%= HttpUtility.HtmlEncode(list.Title) %></a></li><% } %>
  </ul>
</body>
</html>
