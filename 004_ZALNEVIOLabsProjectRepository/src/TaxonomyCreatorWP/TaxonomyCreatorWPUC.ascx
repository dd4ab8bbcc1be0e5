<%@ Assembly Name="ZALNEVIO.Labs.ProjectRepository.OntologyFeature" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.TaxonomyCreatorWP.TaxonomyCreatorWPUC" %>
<asp:Label ID="Label1" runat="server" Text="Ontologie-Dateien:" />
<asp:RadioButtonList ID="OntologyRadioButtonList" runat="server" />
<asp:Panel ID="PanelManagedMetadata" runat="server">
  <asp:Button ID="Button1" runat="server" Text="Taxonomie laden" OnClick="Button1_Click" />
</asp:Panel>
<asp:Panel ID="PanelLibrary" runat="server">
  <asp:Button ID="Button3" runat="server" Text="Eigenschaften anzeigen" OnClick="Button3_Click" />
</asp:Panel>
<asp:Panel ID="PanelLibrarySettings" runat="server">
  <asp:Label ID="Label3" runat="server" Text="Ontologie: " /><asp:Label ID="OntologyName" runat="server" /><br />
  <asp:Label ID="Label2" runat="server" Text="Name der Bibliothek: " /><asp:TextBox ID="TextBox1" runat="server" /><br />
  Data Properties:<asp:CheckBoxList ID="DataPropertyCheckBoxList" runat="server" />
  Object Properties:<asp:CheckBoxList ID="ObjectPropertyCheckBoxList" runat="server" />
  <asp:CheckBox ID="CbxAddTypeRelation" runat="server" Text="Typ-Beziehung (rdf:type) hinzufügen" /><br />
  <asp:Button ID="Button2" runat="server" Text="Bibliothek erstellen" OnClick="Button2_Click" />
  <asp:HiddenField ID="OntologyId" runat="server" />
</asp:Panel>
