<%@ Assembly Name="ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjektRepository.Ontology.IndividualImporterWP.IndividualImporterWPUserControl" %>
<table>
  <tr>
    <td>Ontologie-Datei:</td>
    <td><asp:DropDownList ID="DropDownListFiles" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownListFiles_SelectedIndexChanged" OnTextChanged="DropDownListFiles_TextChanged" /></td>
  </tr>
  <tr>
    <td>Klasse:</td>
    <td><asp:ListBox ID="ListBoxClasses" runat="server" Rows="6" OnSelectedIndexChanged="ListBoxClasses_SelectedIndexChanged" /></td>
  </tr>
  <tr>
    <td>Individuals (eines je Zeile):</td>
    <td><asp:TextBox ID="TextBoxIndividuals" runat="server" TextMode="MultiLine" Rows="8" Columns="40" OnTextChanged="TextBoxindividuals_TextChanged" /></td>
  </tr>
  <tr>
    <td></td>
    <td>
      <asp:CheckBox ID="CheckBoxLabels" runat="server" Text="Labels (de, en) nach einem Trennzeichen" AutoPostBack="true" OnCheckedChanged="CheckBoxLabels_CheckedChanged" />
      <asp:RadioButtonList ID="RadioButtonListTrennzeichen" runat="server" Enabled="false" AutoPostBack="true" OnSelectedIndexChanged="RadioButtonListTrennzeichen_SelectedIndexChanged">
        <asp:ListItem Text="Tabulator" Value="tab" Selected="True" />
        <asp:ListItem Text="Anderes Trennzeichen:" Value="other" />
      </asp:RadioButtonList>
      <asp:TextBox ID="TextBoxTrennzeichen" runat="server" Enabled="false" Columns="3" OnTextChanged="TextBoxTrennzeichen_TextChanged" OnDisposed="TextBoxTrennzeichen_Disposed" />
    </td>
  </tr>
  <tr>
    <td></td>
    <td><asp:Button ID="addButton" runat="server" Text="Hinzufügen" OnClick="addButton_Click" /></td>
  </tr>
</table>
<asp:Label ID="errorLabel" runat="server" />
