/*
 * Extends WebClient so that every request shares one cookie container and redirects are followed
 * by this class rather than by HttpWebRequest. GetWebRequest turns automatic redirects off. When a
 * response carries a Location header, GetWebResponse stores its cookies, builds the next request
 * through GetWebRequest and calls itself on that request until the redirect budget runs out.
 */
using System;
using System.Net;

namespace ZALNEVIO.Labs.ProjektRepository.ImageProxyField.ImageProxyService
{
    /// <summary>
    /// From http://msdn.microsoft.com/en-us/library/system.net.webclient.aspx
    /// </summary>
    internal class CookieAwareWebClient : WebClient
    {
        public CookieContainer CookieContainer { get; set; }

        public int MaximumAutomaticRedirections { get; set; }

        public CookieAwareWebClient()
        {
            this.CookieContainer = new CookieContainer();
            // Redirect budget for each fetch, counted down in GetWebResponse.
            this.MaximumAutomaticRedirections = 10;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // only http and https addresses are fetched, also where a redirect leads
            if (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps)
                throw new WebException("Only http and https addresses are fetched.", WebExceptionStatus.RequestCanceled);
            WebRequest wr = base.GetWebRequest(address);
            if (wr is HttpWebRequest)
            {
                HttpWebRequest webRequest = wr as HttpWebRequest;
                webRequest.CookieContainer = this.CookieContainer;
                // Redirects come back as ordinary responses with a Location header; from here on,
                // the request's MaximumAutomaticRedirections only serves as the remaining budget.
                webRequest.AllowAutoRedirect = false;
                webRequest.MaximumAutomaticRedirections = this.MaximumAutomaticRedirections;
            }
            return wr;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse wr = base.GetWebResponse(request);
            if (wr is HttpWebResponse && request is HttpWebRequest)
            {
                HttpWebRequest webRequest = request as HttpWebRequest;
                HttpWebResponse webResponse = wr as HttpWebResponse;

                // The budget counts down from 10 to 1, so nine hops at most are followed; at 1 the
                // redirect response itself is returned.
                if (webResponse.Headers["Location"] != null && webRequest.MaximumAutomaticRedirections > 1)
                {
                    this.CookieContainer.Add(webResponse.Cookies);
                    // Resolving against the responding address lets a relative Location work.
                    WebRequest redirectRequest = this.GetWebRequest(new Uri(webResponse.ResponseUri, webResponse.Headers["Location"]));
                    // credentials go on only to the same scheme, host and port
                    redirectRequest.Credentials = Uri.Compare(redirectRequest.RequestUri, webRequest.RequestUri, UriComponents.SchemeAndServer,
                        UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0 ? webRequest.Credentials : null;
                    if (redirectRequest is HttpWebRequest)
                    {
                        // Must come after GetWebRequest, which resets the budget to the full
                        // count; HttpWebRequest rejects values below 1, and the check above keeps
                        // those out.
                        int remainingRedirects = webRequest.MaximumAutomaticRedirections - 1;
                        (redirectRequest as HttpWebRequest).MaximumAutomaticRedirections = remainingRedirects;
                    }
                    // Closed before the next request so that its connection is released.
                    webResponse.Close();
                    wr = this.GetWebResponse(redirectRequest);
                }
            }
            return wr;
        }
    }
}
