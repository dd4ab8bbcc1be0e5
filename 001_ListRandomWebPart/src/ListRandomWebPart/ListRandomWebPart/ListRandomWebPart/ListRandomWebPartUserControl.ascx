<%@ Assembly Name="ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart.ListRandomWebPart.ListRandomWebPartUserControl" %>
<asp:Label ID="lblError" runat="server" ForeColor="Red" />
<asp:Label ID="lblRandomList" runat="server" />
