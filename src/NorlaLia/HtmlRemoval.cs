/*
 * Turns downloaded page text into plain, comparable text in stages. The encoding helpers take a
 * string that was decoded as Windows-1251, encode it back to 1251 bytes, and decode those bytes as
 * UTF-8 or KOI8-R. They choose the reading by a charset hint, by which reading contains a known
 * sample phrase, or by a caller-supplied default. StripTagsRegex then reduces HTML to text with
 * blank lines between blocks; RemoveNoWords or RemoveDigits keep only letters (and digits);
 * allToLower folds case; and LatinToCyr evens out words that mix lookalike Latin and Cyrillic
 * letters. The sample-phrase overload of FixEncoding chains StripTagsRegex, RemoveNoWords and
 * allToLower itself.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.IO;

namespace NorlaLia
{
    /// <summary>
    /// Helpers that turn downloaded page text into plain, comparable text. Error results come back
    /// as strings starting with "ERROR NorriVo", not as exceptions, so callers must check the
    /// returned text.
    /// </summary>
    public static class HtmlRemoval
    {
        /// <summary>
        /// Reads the charset from the content-type meta tag only. The page is lowercased and
        /// stripped of quotes and spaces, the text after the first
        /// "&lt;metahttp-equiv=content-type" is kept, and that text is cut at the next "&gt;".
        /// Example: &lt;meta http-equiv="Content-Type" content="text/html; charset=UTF-8"&gt;
        /// becomes "content=text/html;charset=utf-8", which picks the UTF-8 branch. Without such a
        /// tag, the text before the page's first "&gt;" is searched instead.
        /// </summary>
        public static string FixEncoding(string source)
        {
            Encoding cp1251 = Encoding.GetEncoding(1251);
            Encoding unicode = Encoding.UTF8;
            Encoding koi8 = Encoding.GetEncoding("KOI8-R");

            string tmp = source.ToLower().Replace("'", "").Replace(" ", "").Replace("\"", "");
            
            string[] charsetDelimeter = { "<metahttp-equiv=content-type" };
            
            string[] cpbuf = tmp.Split(charsetDelimeter, StringSplitOptions.None);
            if (cpbuf.Length >= 2)
            {
                tmp = (cpbuf[1]);
            }

            // The same array is reused as the delimiter for the second split. Split always yields
            // at least one piece, so tmp always ends up as the text before the first ">".
            charsetDelimeter[0] = ">";
            cpbuf = tmp.Split(charsetDelimeter, StringSplitOptions.None);
            if (cpbuf.Length >= 1)
            {
                tmp = (cpbuf[0]);
            }
            

            if (tmp.Contains("utf-8") | tmp.Contains("UTF-8"))
            {
                // The string is turned back into 1251 bytes and those bytes are decoded as UTF-8,
                // which restores the text when a UTF-8 page was read as 1251.
                byte[] concBytes = cp1251.GetBytes(source);
                source = unicode.GetString(concBytes);
            }
            else
            {
                if (tmp.Contains("koi8") | tmp.Contains("KOI8"))
                {
                    byte[] concBytes = cp1251.GetBytes(source);
                    // Same round trip, but the bytes are read as KOI8-R.
                    source = koi8.GetString(concBytes);
                }
                else
                {
                    // A hint naming 1251 leaves the text unchanged, since it already is in that
                    // reading. No recognised hint at all gives the 003 error string instead of the
                    // page.
                    if (!tmp.Contains("1251"))
                    {
                        return "ERROR NorriVo 003: Не указана кодировка страницы";
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Passes the text through unchanged unless it begins with the "%PDF-" signature, in which
        /// case the 011 error string replaces it. Only the start of the text is checked.
        /// </summary>
        public static string CheckForNonHTML(string source)
        {
            if (source.StartsWith("%PDF-"))           
            {
                return "ERROR NorriVo 011: Страница представляет собой PDF файл";
            }            

            return source;
        }

        /// <summary>
        /// Unlike the one-argument overload, this searches the whole page, case-sensitively, for
        /// "utf-8"/"UTF-8", "koi8"/"KOI8" and "1251", so a match in body text counts too. Without
        /// any hint it builds three readings (UTF-8, KOI8-R and the unchanged 1251 text),
        /// normalizes each to lowercase words, and keeps the first in that order that contains
        /// text_example. text_example must be normalized the same way or no reading can match; an
        /// empty text_example matches at once, so the UTF-8 reading wins.
        /// </summary>
        public static string FixEncoding(string source, string text_example)
        {
            Encoding cp1251 = Encoding.GetEncoding(1251); 
            Encoding unicode = Encoding.UTF8;
            Encoding koi8 = Encoding.GetEncoding("KOI8-R");            

            if (source.Contains("utf-8") | source.Contains("UTF-8"))
            {
                byte[] concBytes = cp1251.GetBytes(source);
                source = unicode.GetString(concBytes);
            }
            else
            {
                if (source.Contains("koi8") | source.Contains("KOI8"))
                {
                    byte[] concBytes = cp1251.GetBytes(source);
                    source = koi8.GetString(concBytes);
                }
                else
                {
                    if (!source.Contains("1251"))
                    {                        
                        // Each candidate is compared after tag removal, word filtering and
                        // lowercasing, but the unnormalized decoded text is what gets returned.
                        byte[] concBytes = cp1251.GetBytes(source);


                        string unicodeString = unicode.GetString(concBytes);
                        string unicodeString2 = StripTagsRegex(unicodeString);
                        unicodeString2 = RemoveNoWords(unicodeString2);
                        unicodeString2 = allToLower(unicodeString2);



                        // The bytes are the same as concBytes; only the decoder differs.
                        byte[] concBytes2 = cp1251.GetBytes(source);
                        string unicodeString3 = koi8.GetString(concBytes2);
                        string unicodeString4 = StripTagsRegex(unicodeString3);
                        unicodeString4 = RemoveNoWords(unicodeString4);
                        unicodeString4 = allToLower(unicodeString4);

                        string cp1251String = StripTagsRegex(source);
                        cp1251String = RemoveNoWords(cp1251String);
                        cp1251String = allToLower(cp1251String);

                        if (unicodeString2.Contains(text_example))
                        {
                            source = unicodeString;
                        }
                        else
                        {
                            if (unicodeString4.Contains(text_example))
                            {
                                source = unicodeString3;
                            }
                            else
                            {
                                // When only the 1251 reading contains the sample, source keeps its
                                // original text. When no reading does, the 003 error string is
                                // returned.
                                if (!(cp1251String.Contains(text_example)))
                                {
                                    return "ERROR NorriVo 003: Не указана кодировка страницы";
                                }
                            }
                        }
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Uses the same hint search as the sample-phrase overload, but with no hint it falls back
        /// to defEncoding: "utf8" re-decodes as UTF-8, "koi8" as KOI8-R, and any other value leaves
        /// the 1251 text as is. Only on this fallback path is a notice line naming defEncoding,
        /// plus a CRLF, prepended, so callers get that line in front of the page text. Example:
        /// defEncoding "koi8" and a page with no charset words give the KOI8-R reading with the
        /// notice as its first line.
        /// </summary>
        public static string SmartFixEncoding(string source, string defEncoding)
        {
            Encoding cp1251 = Encoding.GetEncoding(1251);
            Encoding unicode = Encoding.UTF8;
            Encoding koi8 = Encoding.GetEncoding("KOI8-R");
            
            if (source.Contains("utf-8") | source.Contains("UTF-8"))
            {
                byte[] concBytes = cp1251.GetBytes(source);
                source = unicode.GetString(concBytes);
            }
            else
            {
                if (source.Contains("koi8") | source.Contains("KOI8"))
                {
                    byte[] concBytes = cp1251.GetBytes(source);
                    source = koi8.GetString(concBytes);
                }
                else
                {
                    if (!source.Contains("1251"))
                    {
                        if (defEncoding == "utf8")
                        {
                            byte[] concBytes = cp1251.GetBytes(source);
                            source = unicode.GetString(concBytes);
                        }
                        else
                        {
                            if (defEncoding == "koi8")
                            {
                                byte[] concBytes = cp1251.GetBytes(source);
                                source = koi8.GetString(concBytes);
                            }
                        }
                        source = "Отсутсвует определение кодироки, использована кодировка по умолчанию (" + defEncoding + ")\r\n" + source;
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Maps a returned string to a short status. A 002 code keeps the rest of the message with
        /// the code marker cut out. The 003 test looks for the lowercase form "error norrivo 003",
        /// so it matches text that has gone through allToLower; when both codes appear, the 003
        /// text wins because it is assigned later. Anything else, including an empty string, gives
        /// the success text.
        /// </summary>
        public static string ErrorExplain(string text)
        {
            string exp = "";
            if (text.Contains("ERROR NorriVo 002"))
            {
                exp = text.Replace("ERROR NorriVo 002","");
            }
            if (text.Contains("error norrivo 003"))
            {
                exp = "Ошибка: не указана кодировка";
            }
            if (exp == "")
            {
                exp = "Успешно";
            }
            return exp;
        }

        /// <summary>
        /// Guesses a file's encoding from its first four bytes. Each listed byte-order mark maps to
        /// its own encoding, and no mark maps to the system ANSI code page.
        /// </summary>
        public static Encoding GetEncoding(string filePath)
        {
            // Only the first four bytes are read; a shorter file leaves the unread bytes at zero,
            // so a one-byte file falls through to the default. The stream is closed before
            // returning, so the caller gets only the encoding, and a missing file throws from the
            // FileStream constructor.
            Encoding dEncoding = null;
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (fs.CanSeek)
            {
                byte[] bom = new byte[4];
                fs.Read(bom, 0, 4);                
                if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) dEncoding = Encoding.UTF8;
                else if (bom[0] == 0xff && bom[1] == 0xfe) dEncoding = Encoding.Unicode;
                else if (bom[0] == 0xfe && bom[1] == 0xff) dEncoding = Encoding.BigEndianUnicode;
                else if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) dEncoding = new UTF32Encoding(true, true);
                else
                {
                    dEncoding = Encoding.Default;
                }
                fs.Seek(0, SeekOrigin.Begin); //Position the file cursor back to the start of the file
            }
            else
            {
                dEncoding = Encoding.Unicode; //If we can't check the encoding, default to Unicode
            }
            fs.Close();
            return dEncoding;
        }

        /// <summary>
        /// Converts HTML to text, using the marker text mybrakemark544 to note block breaks until
        /// the end, where each surviving marker becomes a blank line. Line breaks are turned into
        /// spaces first, so source layout never creates breaks and the later ".*" patterns can span
        /// what were separate lines. Only lowercase tag spellings are turned into breaks; other
        /// tags are simply removed.
        /// </summary>
        public static string StripTagsRegex(string source) 
        {
            source = source.Replace("\r", " ").Replace("\n", " ");
            // Opening tags that carry attributes are replaced by the marker plus "<font ", so the
            // rest of the tag still forms a tag for the removal pass below. Example: <p
            // class="x">Text becomes mybrakemark544<font class="x">Text and then
            // mybrakemark544Text.
            source = source.Replace("<br ", "mybrakemark544<font ");
            source = source.Replace("</br>", "mybrakemark544");
            source = source.Replace("<br>", "mybrakemark544");

            source = source.Replace("</p>", "mybrakemark544");
            source = source.Replace("<p ", "mybrakemark544<font ");

            source = source.Replace("<div>", "mybrakemark544");
            source = source.Replace("<div ", "mybrakemark544<font ");            

            // "<h1" has no trailing space, so it also catches a bare "<h1>", which becomes the
            // marker followed by "<font >".
            source = source.Replace("<h1", "mybrakemark544<font ");
            source = source.Replace("</h1>", "mybrakemark544");

            source = source.Replace("<h2", "mybrakemark544<font ");
            source = source.Replace("</h2>", "mybrakemark544"); 

            source = source.Replace("<h3", "mybrakemark544<font ");
            source = source.Replace("</h3>", "mybrakemark544"); 

            source = source.Replace("<h4", "mybrakemark544<font ");
            source = source.Replace("</h4>", "mybrakemark544");

            source = source.Replace("<h5", "mybrakemark544<font ");
            source = source.Replace("</h5>", "mybrakemark544");

            source = source.Replace("<h6", "mybrakemark544<font ");
            source = source.Replace("</h6>", "mybrakemark544");

            source = source.Replace("<h7", "mybrakemark544<font ");
            source = source.Replace("</h7>", "mybrakemark544");

            source = source.Replace("<h8", "mybrakemark544<font ");
            source = source.Replace("</h8>", "mybrakemark544");

            source = source.Replace("<li", "mybrakemark544<font ");

            // The greedy pattern removes everything from the first "<html" to the last "<body",
            // including the head. It leaves "<" so that the rest of the body tag closes into a
            // tag, which is removed below.
            source = Regex.Replace(source, @"<html(.*)<body", "<", RegexOptions.IgnoreCase);           
            // These lazy patterns cut each object, script or style element up to its closing tag
            // name. The "<" left behind joins the closing ">" into "<>", which the tag pass
            // removes. Example: <script>f()</script> becomes "<>" and then nothing.
            source = Regex.Replace(source, @"<object(.*?)</object", "<", RegexOptions.IgnoreCase);
            source = Regex.Replace(source, @"<script(.*?)</script", "<", RegexOptions.IgnoreCase);
            source = Regex.Replace(source, @"<style(.*?)</style", "<", RegexOptions.IgnoreCase);

            // Tags are removed before entities are decoded, so an encoded "&lt;b&gt;" ends up as
            // visible text and not as a tag.
            source = Regex.Replace(source, @"<[^>]*>", string.Empty);
            source = HttpUtility.HtmlDecode(source);

            // Decoding runs once, so doubly encoded entities survive it. Any leftover short
            // entity, such as "&nbsp;" from "&amp;nbsp;", is turned into a space here.
            source = Regex.Replace(source, @"&[#A-Za-z0-9]{1,4};", " ");
           
            // Collapses every whitespace run, including non-breaking spaces produced by decoding,
            // to a single space; the marker clean-up below relies on this.
            source = Regex.Replace(source, @"\s+", " ");


            //erase excess empty lines
            source = source.Replace("mybrakemark544mybrakemark544", "mybrakemark544");
            // Each Replace works left to right without overlap, so one pass roughly halves a run
            // of adjacent markers. With two passes of each form, runs of up to four markers shrink
            // to one.
            source = source.Replace("mybrakemark544 mybrakemark544", "mybrakemark544");
            source = source.Replace("mybrakemark544mybrakemark544", "mybrakemark544");
            source = source.Replace("mybrakemark544 mybrakemark544", "mybrakemark544");

            // Each remaining marker becomes two CRLFs, so blocks come out separated by one empty
            // line.
            source = source.Replace("mybrakemark544", "\r\n\r\n");

            return source;
        }

        /// <summary>
        /// Replaces each character outside Latin letters, basic Cyrillic letters and digits with a
        /// space, then collapses space runs, keeping case. Example: "Hello, мир!" becomes "Hello
        /// мир " and then "Hello мир ", with the trailing space left in place.
        /// </summary>
        public static string RemoveNoWords(string source)
        {
                       
            source = Regex.Replace(source, @"[^a-z^A-Z^А-Я^а-я^0-9]{1}", " ");           
            source = Regex.Replace(source, @"\s+", " ");

            return source;
        }

        /// <summary>
        /// Same filter, but digits are dropped too. Example: "Test 123 тест" becomes "Test тест".
        /// </summary>
        public static string RemoveDigits(string source)
        {

            source = Regex.Replace(source, @"[^a-z^A-Z^А-Я^а-я]{1}", " ");
            source = Regex.Replace(source, @"\s+", " ");

            return source;
        }

        /// <summary>
        /// Only CRLF pairs are replaced, each by one space, so the blank line StripTagsRegex writes
        /// becomes two spaces. A lone "\n" or "\r" stays.
        /// </summary>
        public static string RemoveNewLines(string source)
        {            
            source = source.Replace("\r\n", " ");
            return source;
        }

        /// <summary>
        /// Evens out mixed-script letter pairs in two phases. Phase one turns Latin lookalikes next
        /// to a Cyrillic letter into Cyrillic, checking pairs in both orders; phase two handles
        /// pairs still mixed after that by turning Cyrillic lookalikes into Latin. Each Replace
        /// changes every occurrence of the pair in the whole text, not only the matched spot.
        /// Example: in "пpивет" with a Latin p, the pair "pи" is replaced by "ри", giving an
        /// all-Cyrillic word.
        /// </summary>
        public static string LatinToCyr(string source)
        {
            // The counter caps each phase at 999 passes. A pair whose Latin letter has no entry in
            // the table, such as "z" before a Cyrillic letter, never changes, so the loop
            // condition alone would stay true.
            int i = 1000;
            while ((Regex.Match(source, @"[a-zA-Z]{1}[А-Яа-я]{1}").Success) | (Regex.Match(source, @"[А-Яа-я]{1}[a-zA-Z]{1}").Success))
            {
                i--;
                if (i == 0) { break; }
                MatchCollection matches = Regex.Matches(source, @"[a-zA-Z]{1}[А-Яа-я]{1}");

                foreach (Match match in matches)
                {
                    if (match.Value[0] == 'a')
                    {
                        source = source.Replace(match.Value, "а" + match.Value[1]);
                    }
                    if (match.Value[0] == 'A')
                    {
                        source = source.Replace(match.Value, "А" + match.Value[1]);
                    }
                    if (match.Value[0] == 'B')
                    {
                        source = source.Replace(match.Value, "В" + match.Value[1]);
                    }
                    if (match.Value[0] == 'c')
                    {
                        source = source.Replace(match.Value, "с" + match.Value[1]);
                    }
                    if (match.Value[0] == 'C')
                    {
                        source = source.Replace(match.Value, "С" + match.Value[1]);
                    }
                    if (match.Value[0] == 'e')
                    {
                        source = source.Replace(match.Value, "е" + match.Value[1]);
                    }
                    if (match.Value[0] == 'E')
                    {
                        source = source.Replace(match.Value, "Е" + match.Value[1]);
                    }
                    if (match.Value[0] == 'H')
                    {
                        source = source.Replace(match.Value, "Н" + match.Value[1]);
                    }
                    if (match.Value[0] == 'K')
                    {
                        source = source.Replace(match.Value, "К" + match.Value[1]);
                    }
                    if (match.Value[0] == 'M')
                    {
                        source = source.Replace(match.Value, "М" + match.Value[1]);
                    }
                    if (match.Value[0] == 'o')
                    {
                        source = source.Replace(match.Value, "о" + match.Value[1]);
                    }
                    if (match.Value[0] == 'O')
                    {
                        source = source.Replace(match.Value, "О" + match.Value[1]);
                    }
                    if (match.Value[0] == 'p')
                    {
                        source = source.Replace(match.Value, "р" + match.Value[1]);
                    }
                    if (match.Value[0] == 'P')
                    {
                        source = source.Replace(match.Value, "Р" + match.Value[1]);
                    }
                    if (match.Value[0] == 'T')
                    {
                        source = source.Replace(match.Value, "Т" + match.Value[1]);
                    }
                    if (match.Value[0] == 'x')
                    {
                        source = source.Replace(match.Value, "х" + match.Value[1]);
                    }
                    if (match.Value[0] == 'X')
                    {
                        source = source.Replace(match.Value, "Х" + match.Value[1]);
                    }
                    
                }
                                                               
                // Here the Cyrillic letter comes first, and the Latin letter at index 1 is the one
                // switched.
                matches = Regex.Matches(source, @"[А-Яа-я]{1}[a-zA-Z]{1}",RegexOptions.IgnoreCase);
                foreach (Match match in matches)
                {
                    if (match.Value[1] == 'a')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "а");
                    }
                    if (match.Value[1] == 'A')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "А");
                    }
                    if (match.Value[1] == 'B')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "В");
                    }
                    if (match.Value[1] == 'c')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "с");
                    }
                    if (match.Value[1] == 'C')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "С");
                    }
                    if (match.Value[1] == 'e')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "е");
                    }
                    if (match.Value[1] == 'E')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "Е");
                    }
                    if (match.Value[1] == 'H')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "Н");
                    }
                    if (match.Value[1] == 'K')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "К");
                    }
                    if (match.Value[1] == 'M')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "М");
                    }
                    if (match.Value[1] == 'o')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "о");
                    }
                    if (match.Value[1] == 'O')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "О");
                    }
                    if (match.Value[1] == 'p')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "р");
                    }
                    if (match.Value[1] == 'P')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "Р");
                    }
                    if (match.Value[1] == 'T')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "Т");
                    }
                    if (match.Value[1] == 'x')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "х");
                    }
                    if (match.Value[1] == 'X')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "Х");
                    }

                }
            }

            // Phase two runs on whatever phase one left. Example: in "zоо" with a Latin z and
            // Cyrillic о, phase one cannot change "zо" and runs out its passes. Here "zо" becomes
            // "zo", the next pass turns the new pair "oо" into "oo", and the result is "zoo".
            i = 1000;
            while ((Regex.Match(source, @"[a-zA-Z]{1}[А-Яа-я]{1}").Success) | (Regex.Match(source, @"[А-Яа-я]{1}[a-zA-Z]{1}").Success))
            {
                i--;
                if (i == 0) { break; }
                // Here index 0 holds the Cyrillic letter and is switched to Latin; the loop below
                // switches a Cyrillic letter at index 1.
                MatchCollection matches = Regex.Matches(source, @"[А-Яа-я]{1}[a-zA-Z]{1}");
                foreach (Match match in matches)
                {
                    if (match.Value[0] == 'а')
                    {
                        source = source.Replace(match.Value, "a" + match.Value[1]);
                    }
                    if (match.Value[0] == 'А')
                    {
                        source = source.Replace(match.Value, "A" + match.Value[1]);
                    }
                    if (match.Value[0] == 'В')
                    {
                        source = source.Replace(match.Value, "B" + match.Value[1]);
                    }
                    if (match.Value[0] == 'с')
                    {
                        source = source.Replace(match.Value, "c" + match.Value[1]);
                    }
                    if (match.Value[0] == 'С')
                    {
                        source = source.Replace(match.Value, "C" + match.Value[1]);
                    }
                    if (match.Value[0] == 'е')
                    {
                        source = source.Replace(match.Value, "e" + match.Value[1]);
                    }
                    if (match.Value[0] == 'Е')
                    {
                        source = source.Replace(match.Value, "E" + match.Value[1]);
                    }
                    if (match.Value[0] == 'Н')
                    {
                        source = source.Replace(match.Value, "H" + match.Value[1]);
                    }
                    if (match.Value[0] == 'К')
                    {
                        source = source.Replace(match.Value, "K" + match.Value[1]);
                    }
                    if (match.Value[0] == 'М')
                    {
                        source = source.Replace(match.Value, "M" + match.Value[1]);
                    }
                    if (match.Value[0] == 'о')
                    {
                        source = source.Replace(match.Value, "o" + match.Value[1]);
                    }
                    if (match.Value[0] == 'О')
                    {
                        source = source.Replace(match.Value, "O" + match.Value[1]);
                    }
                    if (match.Value[0] == 'р')
                    {
                        source = source.Replace(match.Value, "p" + match.Value[1]);
                    }
                    if (match.Value[0] == 'Р')
                    {
                        source = source.Replace(match.Value, "P" + match.Value[1]);
                    }
                    if (match.Value[0] == 'Т')
                    {
                        source = source.Replace(match.Value, "T" + match.Value[1]);
                    }
                    if (match.Value[0] == 'х')
                    {
                        source = source.Replace(match.Value, "x" + match.Value[1]);
                    }
                    if (match.Value[0] == 'Х')
                    {
                        source = source.Replace(match.Value, "X" + match.Value[1]);
                    }
                }
                matches = Regex.Matches(source, @"[a-zA-Z]{1}[А-Яа-я]{1}", RegexOptions.IgnoreCase);
                foreach (Match match in matches)
                {
                    if (match.Value[1] == 'а')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "a");
                    }
                    if (match.Value[1] == 'А')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "A");
                    }
                    if (match.Value[1] == 'В')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "B");
                    }
                    if (match.Value[1] == 'с')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "c");
                    }
                    if (match.Value[1] == 'С')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "C");
                    }
                    if (match.Value[1] == 'е')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "e");
                    }
                    if (match.Value[1] == 'Е')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "E");
                    }
                    if (match.Value[1] == 'Н')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "H");
                    }
                    if (match.Value[1] == 'К')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "K");
                    }
                    if (match.Value[1] == 'М')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "M");
                    }
                    if (match.Value[1] == 'о')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "o");
                    }
                    if (match.Value[1] == 'О')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "O");
                    }
                    if (match.Value[1] == 'р')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "p");
                    }
                    if (match.Value[1] == 'Р')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "P");
                    }
                    if (match.Value[1] == 'Т')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "T");
                    }
                    if (match.Value[1] == 'х')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "x");
                    }
                    if (match.Value[1] == 'Х')
                    {
                        source = source.Replace(match.Value, match.Value[0] + "X");
                    }
                }
            }

            return source;
        }

        /// <summary>
        /// Lowercases with the current culture's rules, covering both Latin and Cyrillic letters.
        /// </summary>
        public static string allToLower(string source)
        {
            source = source.ToLower();         

            return source;
        }

    }
}
