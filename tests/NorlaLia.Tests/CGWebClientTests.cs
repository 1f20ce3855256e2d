/*
 * Checks that one CGWebClient keeps the cookie an answer sets and sends it on its next request,
 * along with the UserAgent it was given.
 */
using Xunit;

namespace NorlaLia.Tests
{
    public class CGWebClientTests
    {
        [Fact]
        public void ACookieSetByOneAnswerGoesOutWithTheNext()
        {
            string cookieSeen = null;
            string agentSeen = null;
            using (var server = new LocalServer(context =>
            {
                cookieSeen = context.Request.Headers["Cookie"];
                agentSeen = context.Request.UserAgent;
                context.Response.AppendHeader("Set-Cookie", "sid=42; Path=/");
                LocalServer.Write(context, "page");
            }))
            {
                var client = new CGWebClient();
                client.UserAgent = "NorlaLia test";
                Assert.Equal("page", client.DownloadString(server.Url));
                // The first request has no cookie to send, so the handler records null; the Path=/
                // cookie from that answer must then go out with the request for /next.
                Assert.Null(cookieSeen);
                client.DownloadString(server.Url + "next");
            }
            Assert.Equal("sid=42", cookieSeen);
            Assert.Equal("NorlaLia test", agentSeen);
        }
    }
}
