// Stand-in for SharePoint 2010 (Microsoft.SharePoint.Client.Services): the attribute that asks SharePoint's service
// host for a metadata exchange endpoint; the example site's WCF host has none, so it only marks the service.
using System;

namespace Microsoft.SharePoint.Client.Services
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BasicHttpBindingServiceMetadataExchangeEndpointAttribute : Attribute
    {
    }
}
