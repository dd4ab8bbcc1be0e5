<%@ Page Language="C#" %>
<html>
<head><title>OntologyUploadWP</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyUploadWP.OntologyUploadWP, ZALNEVIO.Labs.ProjectRepository.OntologyFeature" />
  </form>
</body>
</html>
