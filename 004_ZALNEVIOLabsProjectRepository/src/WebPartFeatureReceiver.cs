/*
 * On deactivation, removes from the root web's Web Part Gallery the files that this feature's
 * element manifests declare. It collects each File element's Url and deletes the gallery items
 * whose file name equals one of them.
 */
using Microsoft.SharePoint;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Administration;
using System.Xml;
using System.Globalization;

namespace ZALNEVIO.Labs.ProjectRepository.OntologyFeature
{
	public class WebPartFeatureReceiver : BaseFeatureReceiver<SPSite>
	{
		public override void FeatureDeactivating(SPSite site, Microsoft.SharePoint.SPFeatureReceiverProperties properties)
		{
			base.FeatureDeactivating(site, properties);
			SPElementDefinitionCollection el = properties.Definition.GetElementDefinitions(CultureInfo.CurrentCulture);

			List<string> webparts = (
				from SPElementDefinition e in el
				from XmlElement n in e.XmlDefinition.ChildNodes
				where n.Name.Equals("File")
				select n.Attributes["Url"].Value).ToList();

			SPWeb rootWeb = site.RootWeb;
			SPList wpsLibrary = rootWeb.Lists["Web Part Gallery"];
			// The matching items are copied into a list first, so deleting them does not disturb
			// the enumeration of the gallery items.
			var deletions = wpsLibrary.Items.Cast<SPListItem>().Where(li => webparts.Contains(li.File.Name)).ToList();

			for (int i = deletions.Count - 1; i >= 0; i--)
			{
				SPListItem next = deletions[i];
				next.Delete();
			}
		}
	}
}
