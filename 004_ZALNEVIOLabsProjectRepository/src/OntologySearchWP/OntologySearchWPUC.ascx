<%@ Assembly Name="ZALNEVIO.Labs.ProjectRepository.OntologyFeature" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjectRepository.OntologyFeature.OntologySearchWP.OntologySearchWPUC" %>
<div>
  <select id="ontologySearchField"></select>
  <select id="ontologySearchComparison"></select>
  <select id="ontologySearchChoice"></select>
  <input type="text" id="ontologySearchValue" />
</div>
<asp:CheckBox ID="CreatePublicView" runat="server" Text="Als öffentliche Ansicht speichern:" />
<asp:TextBox ID="PublicViewName" runat="server" />
<asp:HiddenField ID="fieldData" runat="server" />
<asp:HiddenField ID="camlData" runat="server" />
<asp:Button ID="submitBtn" runat="server" Text="Suchen" OnClick="submitBtn_Click" OnClientClick="return ontologySearchWrite();" />
<script type="text/javascript">
  // fieldData holds { internalName: { label, type, choices, validComparisons } }; the chosen condition goes into camlData as CAML
  var ontologySearchData = JSON.parse(document.getElementById('<%= fieldData.ClientID %>').value);
  var ontologySearchField = document.getElementById('ontologySearchField'), ontologySearchComparison = document.getElementById('ontologySearchComparison');
  var ontologySearchChoice = document.getElementById('ontologySearchChoice'), ontologySearchValue = document.getElementById('ontologySearchValue');
  if (ontologySearchData.error) ontologySearchField.parentNode.insertAdjacentText('beforebegin', ontologySearchData.error);
  function ontologySearchOptions(select, options) {
    select.options.length = 0;
    for (var i = 0; i < options.length; i++) select.options.add(new Option(options[i].label, options[i].value));
  }
  function ontologySearchShowField() {
    var field = ontologySearchData[ontologySearchField.value] || {};
    var comparisons = field.validComparisons || ['Eq', 'Neq', 'Contains', 'BeginsWith', 'Gt', 'Lt'];
    ontologySearchOptions(ontologySearchComparison, comparisons.map(function (c) { return { label: c, value: c }; }));
    var choices = (field.choices || []).map(function (c) { return typeof c === 'string' ? { label: c, value: c } : c; });
    ontologySearchOptions(ontologySearchChoice, choices);
    ontologySearchChoice.style.display = choices.length ? '' : 'none';
    ontologySearchValue.style.display = choices.length ? 'none' : '';
  }
  function ontologySearchWrite() {
    var field = ontologySearchData[ontologySearchField.value];
    if (!field) return true;
    var value = (field.choices ? ontologySearchChoice.value : ontologySearchValue.value).replace(/&/g, '&amp;').replace(/</g, '&lt;');
    var comparison = ontologySearchComparison.value;
    document.getElementById('<%= camlData.ClientID %>').value = '<' + comparison + '><FieldRef Name="' + ontologySearchField.value + '" /><Value Type="' + field.type + '">' + value + '</Value></' + comparison + '>';
    return true;
  }
  ontologySearchOptions(ontologySearchField, Object.keys(ontologySearchData).filter(function (k) { return k !== 'error'; }).map(function (k) { return { label: ontologySearchData[k].label, value: k }; }));
  ontologySearchField.onchange = ontologySearchShowField;
  ontologySearchShowField();
</script>
