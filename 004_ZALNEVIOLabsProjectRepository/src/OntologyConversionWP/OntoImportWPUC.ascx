<%@ Assembly Name="ZALNEVIO.Labs.ProjectRepository.OntologyFeature" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologyConversionWP.OntoImportWPUC" %>
Quellliste: <asp:DropDownList ID="DropDownList1" runat="server" />
Ziel-Ontologieliste: <asp:DropDownList ID="DropDownList2" runat="server" />
<asp:Button ID="Button1" runat="server" Text="Felder anzeigen" OnClick="Button1_Click" />
<asp:Panel ID="Panel1" runat="server" EnableViewState="false">
  <asp:Button ID="Button2" runat="server" Text="Kopieren" OnClick="Button2_Click" />
</asp:Panel>
