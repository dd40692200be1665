using System;
using System.Net;

namespace LANRITOR.Common
{
    /// <summary>
    /// a WebClient whose requests time out after the given milliseconds
    /// </summary>
    public class WebDownload : WebClient
    {
        private readonly int timeout;

        public WebDownload(int timeout)
        {
            this.timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = timeout;
            return request;
        }
    }
}
