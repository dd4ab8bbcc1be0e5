/*
 * Renders a SharePoint web part by loading a user control from a fixed path and handing it a
 * reference to this part. The part itself only holds personalizable, browser-editable settings
 * (list, view, item count, cache minutes, column names), which the loaded control can read through
 * that reference.
 */
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using System.ComponentModel;
using ListRandomWebPart.Resources;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls;
using System.Web.Caching;
using ZALNEVIO.Labs.SharePoint.Extensions;
using ZALNEVIO.Labs.SharePoint.Extensions.Helper;


namespace ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart.ListRandomWebPart
{
    [ToolboxItemAttribute(false)]
    public class ListRandomWebPart : WebPart
    {
        /// <summary>
        /// App-relative path into the SharePoint control templates folder; it must match where the
        /// .ascx is deployed for LoadControl to find it.
        /// </summary>
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/ListRandomWebPart/ListRandomWebPart/ListRandomWebPartUserControl.ascx";

        [WebBrowsable(true)]
        [Personalizable]
        public string ListName { get; set; }

        [WebBrowsable(true)]
        [Personalizable]
        public string ViewName { get; set; }

        [WebBrowsable(true)]
        [Personalizable]
        public int NumberOfShownItems { get; set; }

        [Personalizable]
        [WebBrowsable(true)]
        public int NumberOfCacheMinutes { get; set; }

        [Personalizable]
        [WebBrowsable(true)]
        public string iFrameColumnName { get; set; }

        [Personalizable]
        [WebBrowsable(true)]
        public string PictureColumnName { get; set; }

        protected override void CreateChildControls()
        {
            // The as-cast yields null when the loaded control is of another type, so the
            // back-reference is set only after the check.
            ListRandomWebPartUserControl control = Page.LoadControl(_ascxPath) as ListRandomWebPartUserControl;
            if (control != null)
                control.WebPartControl = this;
            Controls.Add(control);
        }       
    }
}
