<%@ Page Language="C#" %>
<html>
<head><title>TaxonomyCreatorWP</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.TaxonomyCreatorWP.TaxonomyCreatorWP, ZALNEVIO.Labs.ProjectRepository.OntologyFeature" />
  </form>
</body>
</html>
