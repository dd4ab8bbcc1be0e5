<%@ Page Language="C#" %>
<html>
<head><title>CSVImportWP</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.CSVImportWP.CSVImportWP, ZALNEVIO.Labs.ProjectRepository.OntologyFeature" />
  </form>
</body>
</html>
