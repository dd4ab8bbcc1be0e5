<%@ Page Language="C#" %>
<html>
<head><title>IndividualImporterWP</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP.IndividualImporterWP, ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP" />
  </form>
</body>
</html>
