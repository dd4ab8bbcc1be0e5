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
            this.MaximumAutomaticRedirections = 10;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            if (wr is HttpWebRequest)
            {
                HttpWebRequest webRequest = wr as HttpWebRequest;
                webRequest.CookieContainer = this.CookieContainer;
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

                if (webResponse.Headers["Location"] != null && webRequest.MaximumAutomaticRedirections > 0)
                {
                    this.CookieContainer.Add(webResponse.Cookies);
                    WebRequest redirectRequest = this.GetWebRequest(new Uri(webResponse.Headers["Location"]));
                    if (redirectRequest is HttpWebRequest)
                    {
                        int remainingRedirects = webRequest.MaximumAutomaticRedirections - 1;
                        (redirectRequest as HttpWebRequest).MaximumAutomaticRedirections = remainingRedirects;
                    }
                    wr = this.GetWebResponse(redirectRequest);
                }
            }
            return wr;
        }
    }
}
