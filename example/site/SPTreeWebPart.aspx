<%@ Page Language="C#" %>
<html>
<head><title>SPTreeWebPart</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart.SPTreeWebPart.SPTreeWebPart, ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart" />
  </form>
</body>
</html>
