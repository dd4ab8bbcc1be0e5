<%@ Page Language="C#" %>
<html>
<head><title>ListRandomWebPart</title></head>
<body>
  <form id="form1" runat="server">
    <ex:WebPartZone ID="zone" runat="server" PartType="ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart.ListRandomWebPart.ListRandomWebPart, ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart" />
  </form>
</body>
</html>
