/*
 * Drives the import dialogs through their buttons, against a LocalServer or temp files, and checks
 * what they return or write. The page dialogs must fetch the typed address, list its links, and
 * show an "Ошибка" status when nothing answers. The list imports append to
 * config/user_sinonims.txt and config/user_spell.txt, which DataFile restores after each test.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NorriVo;
using Xunit;

namespace NorlaLia.Tests
{
    public class ImportDialogsTests
    {
        [Fact]
        public void FormILoad_OkDownloadsTheTypedPageAndFixesItsEncoding()
        {
            string agentSeen = null;
            using (var server = new LocalServer(context =>
            {
                agentSeen = context.Request.UserAgent;
                LocalServer.Write(context, "<meta charset=\"utf-8\"><p>Текст страницы</p>");
            }))
            {
                // The server sends UTF-8 text with a meta charset, so getting the exact text back
                // shows the page was decoded by its charset. The request must also carry a user
                // agent starting with "Mozilla".
                var form = new FormILoad();
                DataFile.Drive(form, f =>
                {
                    DataFile.Find<TextBox>(f, "textBoxUrl").Text = server.Url;
                    DataFile.Click(f, "buttonOk");
                });
                Assert.Equal("<meta charset=\"utf-8\"><p>Текст страницы</p>", form.GetContent());
                Assert.StartsWith("Mozilla", agentSeen);
            }
        }

        [Fact]
        public void FormGetAllUrls_ListsEachAbsoluteLinkOnce()
        {
            using (var server = new LocalServer(context => LocalServer.Write(context,
                "<a href=\"http://a.ru/\">a</a><a href='/relative'>r</a><A HREF=\"https://b.ru/x?y=1&amp;z=2\">b</A><a href=\"http://a.ru/\">again</a>")))
            {
                var form = new FormGetAllUrls();
                DataFile.Drive(form, f =>
                {
                    DataFile.Find<TextBox>(f, "textBoxUrl").Text = server.Url;
                    DataFile.Click(f, "buttonGet");
                });
                // Only absolute http and https links are expected, each once, in the order first
                // seen and each ending in \r\n. The relative link and the repeat of a.ru are left
                // out, the upper-case A tag is still found, and &amp; is decoded.
                Assert.Equal("http://a.ru/\r\nhttps://b.ru/x?y=1&z=2\r\n", form.GetUrlsFromForm());
            }
        }

        [Fact]
        public void PageDialogs_ReportAnAddressThatDoesNotAnswer()
        {
            // Nothing listens on this port, so the connection is refused, and each dialog must
            // report the failure and hold no content or links.
            string url = LocalServer.UnusedUrl();
            var load = new FormILoad();
            var links = new FormGetAllUrls();
            foreach (Form form in new Form[] { load, links })
            {
                DataFile.Drive(form, f =>
                {
                    DataFile.Find<TextBox>(f, "textBoxUrl").Text = url;
                    DataFile.Click(f, f is FormILoad ? "buttonLoad" : "buttonGet");
                    Assert.StartsWith("Ошибка", DataFile.Find<Label>(f, "labelStatus").Text);
                });
            }
            Assert.Equal("", load.GetContent());
            Assert.Equal("", links.GetUrlsFromForm());
        }

        private static string Import(Form form, string fileText)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, fileText);
            string status = null;
            DataFile.Drive(form, f =>
            {
                DataFile.Find<TextBox>(f, "textBoxFile").Text = file;
                DataFile.Click(f, "buttonImport");
                // The status is read inside Drive because the form is disposed when Drive returns.
                status = DataFile.Find<Label>(f, "labelStatus").Text;
            });
            File.Delete(file);
            return status;
        }

        [Fact]
        public void FormSynImp_AddsTheFileLinesAsNewGroups()
        {
            using (var user = new DataFile("config/user_sinonims.txt"))
            {
                user.Write("старый,прежний::старый,былой");
                Import(new FormSynImp(), "умный|мудрый\n\n  быстрый, скорый \n");

                // user.Path lies inside config, so going up one folder gives the folder that holds
                // config, which is what LoadSyns is given.
                string appDir = Path.GetDirectoryName(user.Path) + "/../";
                // Each non-blank line is appended as "::" plus the trimmed line, after the
                // existing group. Loading then yields the new groups at indexes 1 and 2, split on
                // "|" and ", ".
                Assert.Equal(new[] { "старый,прежний::старый,былой", "::умный|мудрый", "::быстрый, скорый" }, File.ReadAllLines(user.Path));
                var groups = SynMethods.LoadSyns(appDir, true, false);
                Assert.Equal(new[] { "умный", "мудрый" }, groups[1]);
                Assert.Equal(new[] { "быстрый", "скорый" }, groups[2]);
            }
        }

        [Fact]
        public void FormSpellImp_AddsEachNewWordOnce()
        {
            using (var user = new DataFile("config/user_spell.txt"))
            {
                user.Write("другое\n");
                Import(new FormSpellImp(), "Слово слово, другое 42 новое");

                // Words are lower-cased and taken once, the number is left out, and "другое" is
                // skipped because it is already listed, so only two words follow it.
                Assert.Equal(new[] { "другое", "слово", "новое" }, File.ReadAllLines(user.Path));
            }
        }

        [Fact]
        public void ListImports_LeaveTheListsAsTheyWereForAnEmptyFile()
        {
            using (var synonyms = new DataFile("config/user_sinonims.txt"))
            using (var spelling = new DataFile("config/user_spell.txt"))
            {
                synonyms.Write("::а,б\n");
                spelling.Write("слово\n");

                // A file with no synonyms or no new words only sets a status message, and both
                // list files keep their exact text, trailing newline included.
                Assert.Equal("В файле нет синонимов", Import(new FormSynImp(), "\n \n"));
                Assert.Equal("В файле нет новых слов", Import(new FormSpellImp(), ""));
                Assert.Equal("::а,б\n", File.ReadAllText(synonyms.Path));
                Assert.Equal("слово\n", File.ReadAllText(spelling.Path));
            }
        }
    }
}
