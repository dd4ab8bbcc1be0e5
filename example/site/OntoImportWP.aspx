<%@ Page Language="C#" %>
<html>
<head><title>OntoImportWP</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyConversionWP.OntoImportWP, ZALNEVIO.Labs.ProjectRepository.OntologyFeature" />
  </form>
</body>
</html>
