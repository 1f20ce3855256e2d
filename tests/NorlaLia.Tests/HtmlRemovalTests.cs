/*
 * Pins the text cleaning in HtmlRemoval: stripping tags, repairing the charset of pages misread as
 * cp1251, rejecting PDF, filtering words, unifying scripts, reading byte order marks and
 * explaining errors. ReadAsCp1251 encodes each page in one encoding and decodes it as cp1251, so
 * FixEncoding has to turn that garbled text back into Russian. Failures come back as strings that
 * begin with "ERROR NorriVo" and a three-digit code.
 */
using System.IO;
using System.Text;
using Xunit;

namespace NorlaLia.Tests
{
    public class HtmlRemovalTests
    {
        private static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);

        // A page as the program reads it: its bytes taken as cp1251.
        private static string ReadAsCp1251(Encoding pageEncoding, string page)
        {
            // For a page that really is cp1251, this gives the text back unchanged, which the
            // windows-1251 case relies on.
            return Cp1251.GetString(pageEncoding.GetBytes(page));
        }

        [Fact]
        public void StripTagsRegex_DropsHeadScriptsAndTagsAndBreaksBlocks()
        {
            string page = "<html><head><title>Заголовок</title></head><body>"
                        + "<h1>Глава</h1><p class=\"x\">Один\nдва</p><div>Три <b>жирный</b></div>"
                        + "<script type=\"text/javascript\">var x = 1;</script><style>p {}</style>"
                        + "&laquo;кавычки&raquo; &lt;b&gt; &zzzz; конец</body></html>";

            // The title, script and style bodies must vanish along with their tags, and an unknown
            // entity such as &zzzz; must not be left in the text. A closing h1 or p gives a blank
            // line, a newline inside a paragraph turns into a space, and nothing is added between
            // "жирный" and "«".
            string text = HtmlRemoval.StripTagsRegex(page);

            Assert.DoesNotContain("Заголовок", text);
            Assert.DoesNotContain("var x", text);
            Assert.DoesNotContain("p {}", text);
            Assert.DoesNotContain("&zzzz;", text);
            // Entities are decoded after the tags are gone, so an encoded tag stays as text.
            Assert.Contains("Глава\r\n\r\nОдин два\r\n\r\nТри жирный«кавычки» <b>", text);
        }

        [Fact]
        public void FixEncoding_FollowsTheMetaCharset()
        {
            string utf8Page = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">Привет";
            string koi8Page = "<META HTTP-EQUIV='content-type' CONTENT='text/html; charset=koi8-r'>Привет";
            string cp1251Page = "<meta http-equiv=Content-Type content=\"text/html; charset=windows-1251\">Привет";

            // The meta charset is found in any letter case and with a double-quoted, single-quoted
            // or unquoted attribute. A windows-1251 page comes back exactly as it was.
            Assert.EndsWith(">Привет", HtmlRemoval.FixEncoding(ReadAsCp1251(Encoding.UTF8, utf8Page)));
            Assert.EndsWith(">Привет", HtmlRemoval.FixEncoding(ReadAsCp1251(Encoding.GetEncoding("KOI8-R"), koi8Page)));
            Assert.Equal(cp1251Page, HtmlRemoval.FixEncoding(ReadAsCp1251(Cp1251, cp1251Page)));
            Assert.StartsWith("ERROR NorriVo 003", HtmlRemoval.FixEncoding("<html>no charset</html>"));
        }

        [Fact]
        public void FixEncoding_WithExample_TriesEachEncodingUntilTheExampleIsFound()
        {
            string koi8 = ReadAsCp1251(Encoding.GetEncoding("KOI8-R"), "<p>Это проверка текста</p>");
            string utf8 = ReadAsCp1251(Encoding.UTF8, "<p>Это проверка текста</p>");

            // With an example phrase, the page is decoded in one encoding after another until the
            // phrase appears. KOI8-R and UTF-8 bytes both come back as the original, and a phrase
            // found in no decoding gives error 003.
            Assert.Equal("<p>Это проверка текста</p>", HtmlRemoval.FixEncoding(koi8, "проверка текста"));
            Assert.Equal("<p>Это проверка текста</p>", HtmlRemoval.FixEncoding(utf8, "проверка текста"));
            Assert.StartsWith("ERROR NorriVo 003", HtmlRemoval.FixEncoding(utf8, "другой текст"));
        }

        [Fact]
        public void SmartFixEncoding_UsesTheDefaultWhenNoCharsetIsNamed()
        {
            string page = ReadAsCp1251(Encoding.GetEncoding("KOI8-R"), "<p>Привет</p>");

            // The page names no charset, so the default is used. "koi8" decodes the page and adds
            // a line ending "(koi8)", while the unknown name "other" leaves the garbled text as it
            // was behind an "(other)" line.
            string koi8 = HtmlRemoval.SmartFixEncoding(page, "koi8");
            string left = HtmlRemoval.SmartFixEncoding(page, "other");

            Assert.EndsWith("(koi8)\r\n<p>Привет</p>", koi8);
            Assert.EndsWith("(other)\r\n" + page, left);
            // A charset=utf-8 in the page itself, even in plain text, wins over the default, and
            // no prefix line is added.
            Assert.Equal("<p>charset=utf-8 Привет</p>", HtmlRemoval.SmartFixEncoding(ReadAsCp1251(Encoding.UTF8, "<p>charset=utf-8 Привет</p>"), "koi8"));
        }

        [Fact]
        public void CheckForNonHTML_RejectsPdf()
        {
            // Only a leading %PDF- counts: it gives error 011, while the same marker inside HTML
            // passes through unchanged.
            Assert.StartsWith("ERROR NorriVo 011", HtmlRemoval.CheckForNonHTML("%PDF-1.4 ..."));
            Assert.Equal("<html>%PDF-</html>", HtmlRemoval.CheckForNonHTML("<html>%PDF-</html>"));
        }

        [Fact]
        public void RemoveNoWords_KeepsLettersAndDigitsOnly()
        {
            // Punctuation and the dash are dropped and runs of spaces shrink to one. "ё" is not
            // kept, so "ёж" becomes "ж". RemoveDigits also drops the comma, and its result is
            // trimmed before the comparison.
            Assert.Equal("Привет мир 42 abc ж", HtmlRemoval.RemoveNoWords("Привет, мир! 42 — abc; ёж"));
            Assert.Equal("Привет мир abc", HtmlRemoval.RemoveDigits("Привет, мир 42 abc").Trim());
        }

        [Fact]
        public void LatinToCyr_MakesMixedWordsSingleScript()
        {
            // Latin "p" and "e" inside a Russian word, a Cyrillic "о" inside an English one.
            Assert.Equal("Привет", HtmlRemoval.LatinToCyr("Пpивeт"));
            Assert.Equal("hello word", HtmlRemoval.LatinToCyr("hello wоrd"));
            // "z" has no Cyrillic look-alike, so its Cyrillic neighbour turns Latin.
            Assert.Equal("za", HtmlRemoval.LatinToCyr("zа"));
        }

        [Fact]
        public void GetEncoding_ReadsTheByteOrderMark()
        {
            // The encoding is chosen from the leading bytes. EF BB BF gives UTF-8, FF FE gives
            // little-endian UTF-16 and FE FF gives big-endian UTF-16; a file with none of these
            // marks gets Encoding.Default.
            string utf8 = Path.GetTempFileName();
            string utf16 = Path.GetTempFileName();
            string bigEndian = Path.GetTempFileName();
            string without = Path.GetTempFileName();
            File.WriteAllBytes(utf8, new byte[] { 0xEF, 0xBB, 0xBF, 0x41 });
            File.WriteAllBytes(utf16, new byte[] { 0xFF, 0xFE, 0x41, 0x00 });
            File.WriteAllBytes(bigEndian, new byte[] { 0xFE, 0xFF, 0x00, 0x41 });
            File.WriteAllBytes(without, new byte[] { 0x41, 0x42 });

            Assert.Equal(Encoding.UTF8, HtmlRemoval.GetEncoding(utf8));
            Assert.Equal(Encoding.Unicode, HtmlRemoval.GetEncoding(utf16));
            Assert.Equal(Encoding.BigEndianUnicode, HtmlRemoval.GetEncoding(bigEndian));
            Assert.Equal(Encoding.Default, HtmlRemoval.GetEncoding(without));
            File.Delete(utf8);
            File.Delete(utf16);
            File.Delete(bigEndian);
            File.Delete(without);
        }

        [Fact]
        public void ErrorExplain_NamesTheError()
        {
            // For code 002 the result is the text after the code, here ": нет ответа". Code 003 is
            // matched in any letter case and gets a fixed Russian message, and a string with no
            // error code reads as success.
            Assert.Equal(": нет ответа", HtmlRemoval.ErrorExplain("ERROR NorriVo 002: нет ответа"));
            Assert.Equal("Ошибка: не указана кодировка", HtmlRemoval.ErrorExplain("error norrivo 003"));
            Assert.Equal("Успешно", HtmlRemoval.ErrorExplain("страница"));
        }
    }
}
