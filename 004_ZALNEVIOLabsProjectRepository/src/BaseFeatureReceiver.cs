using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Xml.Serialization;
using System.Security.Permissions;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.WebControls;
using System.Xml.XPath;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet;
using System.Web.Routing;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Rdf;
using ZALNEVIO.Labs.ProjectRepository.Owl2DotNet.Parsers;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
    /// <summary>
    /// Defines an abstract type for Feature Activation/Deactivation event receivers.
    /// </summary>
    /// <typeparam name="T">The SharePoint hierarchical object in which the feature lives (e.g. site, web, list).</typeparam>
    public abstract class BaseFeatureReceiver<T> : SPFeatureReceiver
    {

        /// <summary>
        /// Performs the installation steps to set up the feature and calls the base implementation of FeatureActivated.
        /// </summary>
        /// <param name="properties">The SPFeatureReceiverProperties for a feature scoped to the site.</param>
        public sealed override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The cast throws InvalidCastException unless the feature's parent is a T, so T must
            // match the feature's scope, e.g. SPSite for a site-scoped feature. Because this
            // override is sealed, derived receivers override the typed overload instead.
            this.FeatureActivated((T)properties.Feature.Parent, properties);
        }

        /// <summary>
        /// Custom behavior when the feature is activated
        /// </summary>
        /// <param name="scope">The SharePoint scope for the activated feature.</param>
        /// <param name="properties">The SPFeatureReceiverProperties for a feature scoped to the site.</param>
        public virtual void FeatureActivated(T scope, SPFeatureReceiverProperties properties) { /* no op */ }

        /// <summary>
        /// Performs the deactivation steps to decommission the feature and calls base implementation of FeatureDeactivating.
        /// </summary>
        /// <param name="properties">The SPFeatureReceiverProperties for a feature scoped to the site.</param>
        public sealed override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            // The same scope rule holds on deactivation: Parent is cast to T before the typed
            // handler runs.
            this.FeatureDeactivating((T)properties.Feature.Parent, properties);
        }

        /// <summary>
        /// Custom behaviors when the feature is deactivated
        /// </summary>
        /// <param name="scope">The SharePoint scope for the deactivated feature.</param>
        /// <param name="properties">The SPFeatureReceiverProperties for a feature scoped to the site.</param>
        public virtual void FeatureDeactivating(T scope, SPFeatureReceiverProperties properties) { /* no op */ }

        #region Absolutely nothing implementations of inherited methods
        /// <summary>
        /// Empty overrides mean installing and uninstalling do nothing for every derived receiver
        /// unless it overrides these itself.
        /// </summary>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }
        #endregion
    }
}
