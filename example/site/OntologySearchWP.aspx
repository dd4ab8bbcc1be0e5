<%@ Page Language="C#" %>
<html>
<head><title>OntologySearchWP</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologySearchWP.OntologySearchWP, ZALNEVIO.Labs.ProjectRepository.OntologyFeature" />
  </form>
</body>
</html>
