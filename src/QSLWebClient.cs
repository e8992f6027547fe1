/*
 * WebClient that sends a fixed browser user-agent header and applies a settable timeout, 10000
 * milliseconds by default, to each request it creates.
 */
using System.Net;

namespace eQSLMaster
{
    public class QSLWebClient : WebClient
    {
        public int Timeout { get; set; } = 10000;
        private const string USER_AGENT = "Mozilla/5.0 (Windows NT 10.0) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/104.0.0.0 Safari/537.36";

        public QSLWebClient() : base() {
            this.Headers.Add("user-agent", USER_AGENT);
        }
        /// <summary>
        /// Timeout is read at each request, so changing it affects later requests only.
        /// </summary>
        protected override WebRequest GetWebRequest(System.Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = Timeout;
            return w;
        }
    }
}
