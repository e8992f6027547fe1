using System;
using System.Net;

namespace eQSLMaster
{
    /// <summary>
    /// Provides an ability to persist cookies with a WebClient instance.
    /// </summary>
    class CookieAwareWebClient : WebClient
    {
        public CookieAwareWebClient()
        {
            mCookieContainer = new CookieContainer();
        }

        protected CookieContainer mCookieContainer { get; private set; }

        /// <summary>
        /// Returns the CookieContainer instance for this client.
        /// </summary>
        /// <returns>CookieContainer instance for this client.</returns>
        public CookieContainer GetCookieContainer()
        {
            // This returns the live container, so changes to it apply to later requests.
            return this.mCookieContainer;
        }

        protected override WebRequest GetWebRequest(Uri uriAddress)
        {
            // The cast assumes http or https addresses. Other schemes yield a different request
            // type and throw here.
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(uriAddress);
            // All requests share one container, so cookies from a login response are sent with
            // later downloads.
            request.CookieContainer = mCookieContainer;

            return request;
        }
    }
}
