/*
 * Shows fields of one SharePoint list item on two sides of a page. Page_Load fills both drop-down
 * lists with the fields of the view named in the query string. It then adds a display-mode
 * CompositeField for each side's chosen field to that side's panel. The list id, item id and view
 * URL are read from the query string on every request.
 */
using System;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.WebControls;

namespace ZALNEVIO.Labs.ProjektRepository.SideBySideView.LAYOUTS.ZALNEVIO.Labs.ProjektRepository.SideBySide
{
    public partial class ShowItemSideBySide : LayoutsPageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                this.EnableViewState = true;
                CreateDropDownListItems();
                // This runs after the lists are filled, because each side's selection decides
                // which field its panel shows.
                UpdateContentForSelection(LeftItem,LeftPanel,LeftContent);
                UpdateContentForSelection(RightItem, RightPanel, RightContent);

                
            }
            catch
            {
            }
        }
        private void CreateDropDownListItems()
        {
            // After the first request the items come back from view state, so filling again would
            // add each field twice and reset both selections.
            if (LeftItem.Items.Count > 0)
            {
                return;
            }
            Guid listId = new Guid(HttpContext.Current.Request.QueryString["listId"]);
            int iItemId = int.Parse(HttpContext.Current.Request.QueryString["itemId"]);
            SPList oList = SPContext.Current.Web.Lists[listId];
            SPListItem oItem = oList.GetItemById(iItemId);
            SPView view = oList.ParentWeb.GetViewFromUrl(HttpContext.Current.Request.QueryString["listUrl"]);
            foreach (string fieldName in view.ViewFields)
            {
                SPField f = oList.Fields.GetFieldByInternalName(fieldName);
                // The value holds the field id in the braced "B" Guid format, which
                // UpdateContentForSelection turns back into a Guid.
                LeftItem.Items.Add(new ListItem(f.Title, f.Id.ToString("B")));
                RightItem.Items.Add(new ListItem(f.Title, f.Id.ToString("B")));
            }
            // Both sides start on the first view field, so the first load shows the same field
            // twice.
            LeftItem.SelectedIndex =0;
            RightItem.SelectedIndex = 0;
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SPRibbon ribbon = SPRibbon.GetCurrent(Page);
            ribbon.CommandUIVisible = true;
        }
        private void UpdateContentForSelection(DropDownList choices, Panel target, Label alternative)
        {
            Guid listId = new Guid(HttpContext.Current.Request.QueryString["listId"]);
            int iItemId = int.Parse(HttpContext.Current.Request.QueryString["itemId"]);
            SPList oList = SPContext.Current.Web.Lists[listId];
            SPListItem oItem = oList.GetItemById(iItemId);
            // The field is looked up by the Guid stored as the selected drop-down value.
            SPField mods = oList.Fields[new Guid(choices.SelectedItem.Value)];
            CompositeField cf = new CompositeField();
            cf.ListId = oList.ID;
            cf.FieldName = mods.InternalName;
            cf.ItemId = iItemId;
            cf.ControlMode = SPControlMode.Display;
            // Controls added in code are not kept across postbacks, so this CompositeField is
            // built again on every Page_Load.
            target.Controls.Add(cf);
        }


        protected void OnLeftSelect(object sender, EventArgs e)
        {
            
        }
        protected void OnRightSelect(object sender, EventArgs e)
        {

        }
    }
}
