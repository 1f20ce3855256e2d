/*
 * Tests PlagFind's parsing of search results, its match scoring and its page fetch. Result links
 * are the texts between start and end markers taken from a config list, and QuikTest gives the
 * share found as a percentage. CapchaDownloadLight is run against a LocalServer to check its
 * indicator, error and cookie handling.
 */
using System.Collections.Generic;
using Xunit;

namespace NorlaLia.Tests
{
    public class PlagFindTests
    {
        private static SortedList<string, string> Markers()
        {
            // Each search engine has two marker pairs, and the keys of the second pair end in
            // "_2".
            var config = new SortedList<string, string>();
            config["GoogleElementStart"] = "<a href=\"/url?q=";
            config["GoogleElementEnd"] = "&amp;";
            config["GoogleElementStart_2"] = "<cite>";
            config["GoogleElementEnd_2"] = "</cite>";
            config["YandexElementStart"] = "<a class=\"r\" href=\"";
            config["YandexElementEnd"] = "\"";
            config["YandexElementStart_2"] = "<a class=\"r2\" href=\"";
            config["YandexElementEnd_2"] = "\"";
            return config;
        }

        [Fact]
        public void ResultSites_AreTheTextsBetweenTheMarkers()
        {
            var plagFind = new PlagFind();
            string google = "<a href=\"/url?q=http://a.ru/1&amp;sa=U\">A</a><cite>http://b.ru/2</cite><a href=\"/url?q=broken";
            string yandex = "<a class=\"r\" href=\"http://c.ru/\">C</a><a class=\"r2\" href=\"http://d.ru/\">D</a>";

            // A start marker with no end marker after it gives an empty entry. A page with no
            // markers at all gives one empty string, not an empty array.
            Assert.Equal(new[] { "http://a.ru/1", "http://b.ru/2", "" }, plagFind.getGoogleResultSites(google, Markers()));
            Assert.Equal(new[] { "http://c.ru/", "http://d.ru/" }, plagFind.getYandexResultSites(yandex, Markers()));
            Assert.Equal(new[] { "" }, plagFind.getYandexResultSites("<html>captcha</html>", Markers()));
        }

        [Fact]
        public void QuikTest_CountsOnlyWordsThatFollowAMatch()
        {
            var plagFind = new PlagFind();
            // There are ten words, so each counted word is worth 10 percent. With a limit of 5,
            // the first counted word already gives 10, which is above 5, so counting stops there.
            string[] words = "один два три четыре пять шесть семь восемь девять десять".Split(' ');

            // Words 1-3 are on the page: 2 and 3 follow a match, so 2 of 10.
            Assert.Equal(20, plagFind.QuikTest(words, "один два три", 100));
            // Isolated words do not count.
            Assert.Equal(0, plagFind.QuikTest(words, "один три пять", 100));
            // The count stops once it is above the limit.
            Assert.Equal(10, plagFind.QuikTest(words, string.Join(" ", words), 5));
        }

        [Fact]
        public void QuikTest_Phrases_CountARowWhenAnyAlternativeIsFound()
        {
            var plagFind = new PlagFind();
            var phrases = new string[4, 3];
            phrases[0, 0] = "первая фраза";
            phrases[1, 0] = "нет такой"; phrases[1, 2] = "вторая фраза";
            phrases[2, 0] = "третьей нет";

            // Row 0 is found, and row 1 is found through its third alternative, past a null. Row 2
            // is not found, and row 3 is all null but still counts among the 4 rows, so 2 of 4
            // gives 50. With a limit of 10, the first found row's 25 is already above it.
            Assert.Equal(50, plagFind.QuikTest(4, phrases, "текст: первая фраза и вторая фраза", 100));
            Assert.Equal(25, plagFind.QuikTest(4, phrases, "текст: первая фраза и вторая фраза", 10));
        }

        [Fact]
        public void CapchaDownloadLight_ChecksTheConnectIndicator()
        {
            using (var server = new LocalServer(context =>
            {
                if (context.Request.Url.AbsolutePath == "/missing") context.Response.StatusCode = 404;
                else LocalServer.Write(context, "<html>results found</html>");
            }))
            {
                // A page holding the connect indicator comes back as the first element, with an
                // empty second element. Without the indicator the result is "ERROR 001", unless
                // the last argument is true, in which case the body is returned anyway. A 404
                // gives a string starting "ERROR 000".
                string[] found = PlagFind.CapchaDownloadLight(server.Url, 0, "results", "captcha", "", "sid=7", "agent", 3, null, false);
                string[] notFound = PlagFind.CapchaDownloadLight(server.Url, 0, "other", "captcha", "", "", "agent", 3, null, false);
                string[] body = PlagFind.CapchaDownloadLight(server.Url, 0, "other", "captcha", "", "", "agent", 3, null, true);
                string[] failed = PlagFind.CapchaDownloadLight(server.Url + "missing", 0, "results", "captcha", "", "", "agent", 3, null, false);

                Assert.Equal(new[] { "<html>results found</html>", "" }, found);
                Assert.Equal("ERROR 001", notFound[0]);
                Assert.Equal("<html>results found</html>", body[0]);
                Assert.StartsWith("ERROR 000", failed[0]);
            }
        }

        [Fact]
        public void CapchaDownloadLight_SendsTheCallersCookie()
        {
            string cookieSeen = null;
            using (var server = new LocalServer(context =>
            {
                cookieSeen = context.Request.Headers["Cookie"];
                LocalServer.Write(context, "ok");
            }))
            {
                // The cookie string passed in must arrive unchanged as the request's Cookie
                // header.
                PlagFind.CapchaDownloadLight(server.Url, 0, "ok", "", "", "sid=7", "agent", 1, null, false);
            }
            Assert.Equal("sid=7", cookieSeen);
        }
    }
}
