<%@ Assembly Name="ZALNEVIO.Labs.ProjectRepository.OntologyFeature" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyUploadWP.OntologyUploadWPUC" %>
<asp:Label ID="Label1" runat="server" Text="Ontologie-Datei (OWL, RDF/XML): " />
<asp:FileUpload ID="FileUpload1" runat="server" />
<asp:Button ID="Button1" runat="server" Text="Hochladen" OnClick="Button1_Click" />
