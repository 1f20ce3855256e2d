/*
 * A WebClient that applies one cookie container, one user agent string and two timeouts to every
 * HTTP request it creates, so cookies set by one download are sent with the next. The settings
 * live in fields that GetWebRequest reads each time it builds a request, so a change made through
 * a property applies from the next request on.
 */
using System;
using System.Net;

namespace NorlaLia
{
    public class CGWebClient : WebClient
    {
        //constructor
        public CGWebClient()
        {
            // defaults
            this.timeout = -1;
            this.readWriteTimeout = -1;
            this.userAgent = "CodeGator Crawler v1.0";
            this.cookieContainer = new CookieContainer();
        }

        // overrides

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // The exact type test leaves requests of other schemes, and any subclass of
            // HttpWebRequest, unchanged.
            if (request.GetType() == typeof(HttpWebRequest))
            {
                ((HttpWebRequest)request).CookieContainer = this.cookieContainer;
                ((HttpWebRequest)request).UserAgent = this.userAgent;
                ((HttpWebRequest)request).Timeout = this.timeout;
                ((HttpWebRequest)request).ReadWriteTimeout = this.readWriteTimeout;
            }
            return request;
        }

        // public properties

        private CookieContainer cookieContainer;
        public CookieContainer CookieContainer { get { return this.cookieContainer; } set { this.cookieContainer = value; } }

        private string userAgent;
        public string UserAgent { get { return this.userAgent; } set { this.userAgent = value; } }

        private int timeout;
        public int Timeout { get { return this.timeout; } set { this.timeout = value; } }

        private int readWriteTimeout;
        public int ReadWriteTimeout { get { return this.readWriteTimeout; } set { this.readWriteTimeout = value; } }
    }
}
