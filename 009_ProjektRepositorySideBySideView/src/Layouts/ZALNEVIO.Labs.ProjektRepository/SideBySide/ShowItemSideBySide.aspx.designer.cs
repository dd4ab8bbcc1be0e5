using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace ZALNEVIO.Labs.ProjektRepository.SideBySideView.LAYOUTS.ZALNEVIO.Labs.ProjektRepository.SideBySide
{
    public partial class ShowItemSideBySide
    {

        #region DropDownList 
        
        /// <summary>
        /// LeftItem control.
        /// </summary>
        /// <remarks>
        /// Any changes made to this declaration, will be changed without your
        /// knowledge.  The best way to make changes to it is to
        /// customize it.
        ///
        ///  <br/>
        /// Type: System.Web.UI.WebControls.DropDownList
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList LeftItem;
        
        /// <summary>
        /// RightItem control.
        /// </summary>
        /// <remarks>
        /// Any changes made to this declaration, will be changed without your
        /// knowledge.  The best way to make changes to it is to
        /// customize it.
        ///
        ///  <br/>
        /// Type: System.Web.UI.WebControls.DropDownList
        /// </remarks>
        protected global::System.Web.UI.WebControls.DropDownList RightItem;
        #endregion

        #region Literal 
        
        /// <summary>
        /// LeftContent control.
        /// </summary>
        /// <remarks>
        /// Any changes made to this declaration, will be changed without your
        /// knowledge.  The best way to make changes to it is to
        /// customize it.
        ///
        ///  <br/>
        /// Type: System.Web.UI.WebControls.Label
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label LeftContent;
        
        /// <summary>
        /// LeftPanel control.
        /// </summary>
        /// <remarks>
        /// Any changes made to this declaration, will be changed without your
        /// knowledge.  The best way to make changes to it is to
        /// customize it.
        ///
        ///  <br/>
        /// Type: System.Web.UI.WebControls.Panel
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel LeftPanel;
        
        /// <summary>
        /// RightContent control.
        /// </summary>
        /// <remarks>
        /// Any changes made to this declaration, will be changed without your
        /// knowledge.  The best way to make changes to it is to
        /// customize it.
        ///
        ///  <br/>
        /// Type: System.Web.UI.WebControls.Label
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label RightContent;
        
        /// <summary>
        /// RightPanel control.
        /// </summary>
        /// <remarks>
        /// Any changes made to this declaration, will be changed without your
        /// knowledge.  The best way to make changes to it is to
        /// customize it.
        ///
        ///  <br/>
        /// Type: System.Web.UI.WebControls.Panel
        /// </remarks>
        protected global::System.Web.UI.WebControls.Panel RightPanel;        
        #endregion        
    }
}
