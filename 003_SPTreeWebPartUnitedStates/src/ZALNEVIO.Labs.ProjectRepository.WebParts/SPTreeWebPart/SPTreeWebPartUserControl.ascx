<%@ Assembly Name="ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Control Language="C#" AutoEventWireup="true" Inherits="ZALNEVIO.Labs.ProjectRepository.WebParts.SPTreeWebPart.SPTreeWebPart.SPTreeWebPartUserControl" %>
<table>
  <tr>
    <td valign="top">
      <asp:TreeView ID="siteStructure" runat="server" ExpandDepth="-1" OnInit="siteStructure_Init" OnDataBinding="siteStructure_DataBinding" OnSelectedNodeChanged="SelectedNodeShowPanel" />
      <asp:HiddenField ID="hfSiteTitle" runat="server" />
      <asp:HiddenField ID="hfSiteUrl" runat="server" />
    </td>
    <td valign="top">
      <asp:Panel ID="pnlShowSubSite" runat="server">
        <h3><asp:Label ID="lblShowSubSiteHeader" runat="server" /></h3>
        <asp:Button ID="btShowSubSitePanel" runat="server" OnClick="btShowSubSitePanel_Click" />
        <asp:Label ID="lblShowSubSiteMessage" runat="server" />
        <asp:Label ID="lblError" runat="server" ForeColor="Red" />
      </asp:Panel>
      <asp:Panel ID="pnlSubSite" runat="server" Visible="false">
        <h3><asp:Label ID="lblSubSiteHeader" runat="server" /></h3>
        <asp:Label ID="lblSubSiteError" runat="server" ForeColor="Red" />
        <table>
          <tr><td><asp:Label ID="lblSubSiteName" runat="server" /></td>
              <td><asp:TextBox ID="tbSubSiteName" runat="server" /> <asp:Label ID="lblSubSiteNameError" runat="server" ForeColor="Red" /></td></tr>
          <tr><td><asp:Label ID="lblSubSiteUrl" runat="server" /></td>
              <td><asp:TextBox ID="tbSubSiteUrl" runat="server" /> <asp:Label ID="lblSubSiteUrlError" runat="server" ForeColor="Red" /></td></tr>
          <tr><td><asp:Label ID="lblSubSiteAuth" runat="server" /></td>
              <td><asp:RadioButton ID="rbSubSiteAuthYes" runat="server" GroupName="SubSiteAuth" Checked="true" />
                  <asp:RadioButton ID="rbSubSiteAuthNo" runat="server" GroupName="SubSiteAuth" /></td></tr>
          <tr><td><asp:Label ID="lblSubSiteQuickStartBar" runat="server" /></td>
              <td><asp:RadioButton ID="rbSubSiteQuickStartBarYes" runat="server" GroupName="SubSiteQuickStartBar" />
                  <asp:RadioButton ID="rbSubSiteQuickStartBarNo" runat="server" GroupName="SubSiteQuickStartBar" Checked="true" /></td></tr>
          <tr><td><asp:Label ID="lblSubSiteLinkBar" runat="server" /></td>
              <td><asp:RadioButton ID="rbSubSiteLinkBarYes" runat="server" GroupName="SubSiteLinkBar" Checked="true" />
                  <asp:RadioButton ID="rbSubSiteLinkBarNo" runat="server" GroupName="SubSiteLinkBar" /></td></tr>
          <tr><td><asp:Label ID="lblSubSiteLanguage" runat="server" /></td>
              <td><asp:DropDownList ID="ddlLanguage" runat="server" OnInit="ddlLanguage_Init" OnDataBinding="ddlLanguage_DataBinding" /></td></tr>
        </table>
        <asp:Button ID="btCreateSubSiteOK" runat="server" OnClick="btCreateSubSiteOK_Click" />
        <asp:Button ID="btCreateSubSiteCancel" runat="server" />
      </asp:Panel>
      <asp:Panel ID="pnlUserGroups" runat="server">
        <h3><asp:Label ID="lblUserGroupsHeader" runat="server" /></h3>
        <asp:Label ID="lblPnlUserGroupsMessage" runat="server" />
        <asp:Label ID="lblPnlUserGroupsError" runat="server" ForeColor="Red" />
        <p><asp:Label ID="lblInheritPermission" runat="server" /></p>
        <asp:Label ID="lblGroups" runat="server" />
        <h4><asp:Label ID="lblAuthorisation" runat="server" /></h4>
        <asp:Label ID="lblPeopleEditor" runat="server" />
        <SharePoint:PeopleEditor ID="peopleEditor" runat="server" />
        <asp:Label ID="lblPeopleEditorError" runat="server" ForeColor="Red" />
        <asp:DropDownList ID="ddlGroups" runat="server" />
        <asp:Button ID="btUserAuthorizationOk" runat="server" OnClick="btUserAuthorizationOk_Click" />
        <asp:Button ID="btUserAuthorizationCancel" runat="server" />
      </asp:Panel>
    </td>
  </tr>
</table>
