/*
 * Measures how much of a text, or of each page in a URL list, also appears in web search results,
 * local files and remote bases, then highlights matches and reports shares and uniqueness. The
 * text is cut into word phrases. Stage 1 searches a spread of them, stage 2 downloads and
 * pre-filters the found pages, stage 3 scores shares into results and the highlight lists while
 * one extra worker queries remote bases, and stage 4 highlights. Workers of a stage split work by
 * index stride and bump a finished counter. stageTimer starts the next stage once all have
 * counted, and highlightTimer writes the summary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Media;
using System.Xml;
using Microsoft.Windows.Controls.Ribbon;
using NorriVo;

namespace NorlaLia
{
    /// <summary>
    /// The check chain: preparation, web search (stage 1), download of the sources (stage 2),
    /// comparison with the pages, the local and the remote bases (stage 3) and highlighting
    /// (stage 4); then the URL list and the spelling check. Two Windows Forms timers on the UI
    /// thread move the chain from one stage to the next.
    /// </summary>
    public partial class MainWindow : RibbonWindow, IMRUClient
    {
        // Общие списки этапов меняются только под этой блокировкой
        private readonly object stageLock = new object();
        /// <summary>
        /// Normalised words of the text under check; stage 2 pre-filters each downloaded page
        /// against them, and the URL-list row reports their count.
        /// </summary>
        private string[] docWords = new string[0];
        /// <summary>
        /// Non-overlapping phrases of se_words_in_request words; stage 3 scores web sources against
        /// them, and BorrowedShare divides by their count.
        /// </summary>
        private List<string> docPhrases = new List<string>();
        /// <summary>
        /// The phrases actually sent to the search engines and the remote bases, picked from
        /// docPhrases.
        /// </summary>
        private List<string> requests = new List<string>();
        /// <summary>
        /// Pairs of source name and percentage share matched; only shares above ignorePerc are ever
        /// added.
        /// </summary>
        private List<KeyValuePair<string, double>> results = new List<KeyValuePair<string, double>>();
        /// <summary>
        /// Shared by all stage-1 workers and incremented with Interlocked, so successive searches
        /// rotate through the addresses.
        /// </summary>
        private int mirrorCounter;
        /// <summary>
        /// Reset when a stage starts; workers increment it atomically and report the new value as
        /// the progress position.
        /// </summary>
        private int progressCounter;

        #region Подготовка

        // Слова текста в том виде, в каком они сравниваются
        private static string[] GetWords(string text)
        {
            // The text, downloaded pages and local files all pass through this same chain, so they
            // split into words identically; changing it changes every comparison.
            return HtmlRemoval.allToLower(HtmlRemoval.RemoveNoWords(HtmlRemoval.LatinToCyr(text)))
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // Фразы по size слов подряд
        private static List<string> GetPhrases(string[] words, int size)
        {
            List<string> phrases = new List<string>();
            // Steps by size, so phrases do not overlap and a remainder shorter than size is
            // dropped: 7 words with size 3 give words 0-2 and 3-5, and word 6 is left out. size
            // must be at least 1, since the index never advances otherwise.
            for (int i = 0; i + size <= words.Length; i += size)
            {
                phrases.Add(string.Join(" ", words, i, size));
            }
            return phrases;
        }

        // Проверка документа берет ключи с окончанием _for_text, проверка списка URL - без него
        private int ConfigInt(string key)
        {
            // With key se_perc, a document check reads se_perc_for_text and a URL-list check reads
            // se_perc.
            return Convert.ToInt32(configList[isUrlTest ? key : key + "_for_text"]);
        }

        private static string Now()
        {
            // Log prefix with the current time in the Russian long-time pattern, such as
            // "[14:05:09] ".
            return "[" + DateTime.Now.ToString("T", new CultureInfo("ru-RU")) + "] ";
        }

        /// <summary>
        /// Cuts the text into request-sized phrases and sends se_perc percent of them, spread over
        /// the text, at most se_requests_limit.
        /// </summary>
        private void PrepareRequests(BackgroundWorker bw, string text)
        {
            docWords = GetWords(text);
            docPhrases = GetPhrases(docWords, ConfigInt("se_words_in_request"));

            // Example: 40 phrases, se_perc 25 and a limit of 8 give 40*25/100 = 10, capped to 8.
            // Integer division can give 0 for a short text, so one request is still sent when any
            // phrase exists.
            int count = docPhrases.Count * ConfigInt("se_perc") / 100;
            count = Math.Min(count, ConfigInt("se_requests_limit"));
            if (count == 0 && docPhrases.Count > 0) count = 1;

            // Clears the previous run's results, sources and highlight lists. siteResult and its
            // ignore list stay, so a URL-list run reuses pages fetched for earlier URLs.
            lock (stageLock)
            {
                requests.Clear();
                for (int i = 0; i < count; i++)
                {
                    // Index i*Count/count spreads the picks over the text: 40 phrases and 8
                    // requests give phrases 0, 5, 10, … 35.
                    requests.Add(docPhrases[i * docPhrases.Count / count]);
                }
                results.Clear();
                checkWordsSitesList.Clear();
                intersiteHighlightList.Clear();
                intersiteHighlightListColor.Clear();
            }

            SetProgressBarMax(progressBar1, requests.Count);
            bw.ReportProgress(0, Now() + "Проверка начата. Запросов: " + requests.Count + "\r");
        }

        private void bgThreadPrepair(object sender, DoWorkEventArgs e)
        {
            abortPending = false;
            // A re-check, or a check opened from a list link, keeps the fetched pages and
            // rejections, so stage 2 skips those sources.
            if (!isReCheck && !isExternalCheckUrl)
            {
                lock (stageLock)
                {
                    siteResult.Clear();
                    siteResultIgnoreList.Clear();
                }
            }
            PrepareRequests((BackgroundWorker)sender, mainText);
        }

        /// <summary>
        /// Downloads a page as the encoding fixes expect it: its bytes read as cp1251.
        /// </summary>
        private string DownloadPage(string url)
        {
            CGWebClient client = new CGWebClient();
            client.UserAgent = configList["user_agent"];
            client.Timeout = timeout;
            client.ReadWriteTimeout = readWriteTimeout;
            string page = HtmlRemoval.CheckForNonHTML(Encoding.GetEncoding(1251).GetString(client.DownloadData(url)));
            // An error text from CheckForNonHTML is recognised by its prefix and rethrown, so
            // callers handle it like a failed download.
            if (page.StartsWith("ERROR NorriVo"))
                throw new Exception(page);
            return HtmlRemoval.StripTagsRegex(HtmlRemoval.SmartFixEncoding(page, defEncoding));
        }

        private void bgThreadPrepairUrls(object sender, DoWorkEventArgs e)
        {
            abortPending = false;
            string url = (string)e.Argument;
            BackgroundWorker bw = (BackgroundWorker)sender;
            try
            {
                mainText = DownloadPage(url);
                // mainTextList is shared with other threads, hence the lock.
                lock (stageLock) mainTextList[url] = mainText;
                bw.ReportProgress(0, Now() + url + "\r");
                PrepareRequests(bw, mainText);
                // The result tells bgThreadStart1 whether to start searching or to skip to the
                // next URL.
                e.Result = true;
            }
            catch (Exception ex)
            {
                bw.ReportProgress(0, Now() + url + ": " + ex.Message + "\r");
                Uri uri;
                Uri.TryCreate(url, UriKind.Absolute, out uri);
                // A failed URL still gets a row, with the error text in place of its share.
                // TryCreate leaves uri null when the address is not absolute.
                AddRow(dataGrid, new Person() { URL = uri, P = ex.Message, Words = "", MainSource = null, MainP = "" });
                e.Result = false;
            }
        }

        private void bgThreadStart1(object sender, RunWorkerCompletedEventArgs e)
        {
            // Страница списка не загрузилась: переходим к следующей
            if (e.Error == null && false.Equals(e.Result))
            {
                bgThreadContinueUrl(sender, e);
                return;
            }
            if (abortPending) return;

            progressCounter = 0;
            // Each worker gets its index as its argument and handles requests i, i+threadsXLength,
            // and so on.
            for (int i = 0; i < threadsXLength; i++)
            {
                workersStage1[i].RunWorkerAsync(i);
            }
        }

        #endregion

        #region Этап 1: поиск

        private List<string> SearchSites(string request, int sleep)
        {
            // All groups are flattened into one rotation, so requests alternate across engines as
            // well as mirrors. With addresses A, B and C, counter values 1, 2, 3 and 4 pick A, B,
            // C and A.
            List<string> mirrors = MirrorsList.SelectMany(group => group).ToList();
            if (mirrors.Count == 0) return new List<string>();

            string address = mirrors[(Interlocked.Increment(ref mirrorCounter) - 1) % mirrors.Count] + HttpUtility.UrlEncode(request);
            // Only addresses with these two prefixes are parsed; any other address returns no
            // sites but still takes its turn in the rotation.
            if (address.StartsWith("http://yandex"))
            {
                string html = CapchaDownload(address, sleep, 0, configList["yandex_connect_indicator"], configList["yandex_spam_indicator"], configList["yandex_spam_indicator_2"]);
                return plagFind.getYandexResultSites(html, configList);
            }
            if (address.StartsWith("http://www.google"))
            {
                string html = CapchaDownload(address, sleep, 0, configList["google_connect_indicator"], configList["google_spam_indicator"], "");
                return plagFind.getGoogleResultSites(html, configList);
            }
            return new List<string>();
        }

        private void bgThreadMain1(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            int sleep = ConfigInt("se_sleep_before_request");
            int foundLimit = ConfigInt("se_found_limit");
            string domain = comboBoxDomain.Trim();
            // With a domain chosen, " site:<domain>" is appended to every request, so it is also
            // part of the cache key below.
            string site = domain == "" || domain == "без ограничения" ? "" : " site:" + domain;

            // Для страницы, открытой из списка URL, ничего не ищется
            for (int r = (int)e.Argument; r < requests.Count && !isExternalCheckUrl; r += threadsXLength)
            {
                // Blocks here while the check is paused.
                waitHandlePause.WaitOne();
                if (abortPending || bw.CancellationPending) break;

                string request = requests[r] + site;
                // The key is the MD5 of the full request, site filter included. Hits come from
                // seCashList, and new answers collect in newSeCashList until SaveNewSeCash runs at
                // the end of the check.
                string key = MyMD5.getMd5Hash(request);
                List<string> sites;
                bool cached;
                lock (stageLock) cached = seCashList.TryGetValue(key, out sites);
                if (!cached)
                {
                    sites = SearchSites(request, sleep).Where(s => s != "").ToList();
                    lock (stageLock)
                    {
                        // Rejected sources are dropped before foundLimit is applied, so they do
                        // not use up the per-request quota; what is stored in the cache is the
                        // filtered list.
                        sites = sites.Where(s => !siteResultIgnoreList.Contains(s)).Take(foundLimit).ToList();
                        newSeCashList[key] = sites;
                    }
                }
                lock (stageLock)
                {
                    foreach (string s in sites)
                    {
                        // A source found by several requests is added once, in the order first
                        // found.
                        if (!checkWordsSitesList.Contains(s)) checkWordsSitesList.Add(s);
                    }
                }
                bw.ReportProgress(Interlocked.Increment(ref progressCounter), "");
            }
            // Reached on every exit from the loop; stageTimer starts stage 2 once all
            // threadsXLength workers have counted.
            Interlocked.Increment(ref threads1Finished);
        }

        #endregion

        #region Этап 2: загрузка источников

        private void bgThreadMain2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            List<string> sources;
            // Stage 1 is over, so every worker copies the same list and the stride split covers
            // each source once.
            lock (stageLock) sources = checkWordsSitesList.ToList();

            for (int j = (int)e.Argument; j < sources.Count && !isExternalCheckUrl; j += threadsXLength)
            {
                waitHandlePause.WaitOne();
                if (abortPending || bw.CancellationPending) break;

                string source = sources[j];
                bool known;
                // Sources already kept or rejected, in this run or a kept earlier one, are not
                // downloaded again.
                lock (stageLock) known = siteResult.ContainsKey(source) || siteResultIgnoreList.Contains(source);
                if (!known)
                {
                    try
                    {
                        string page = DownloadPage(source);
                        if (configList["smart_analizer"] == "on")
                            page = Regex.Replace(page, configList["smart_analizer_pattern"], " ");
                        string words = string.Join(" ", GetWords(page));

                        // Pre-filter: only pages whose QuikTest score against the text's words
                        // exceeds ignorePerc keep their words for stage 3; the others are
                        // remembered as rejected.
                        bool kept = plagFind.QuikTest(docWords, words, ignorePerc) > ignorePerc;
                        lock (stageLock)
                        {
                            if (kept) siteResult[source] = words;
                            else siteResultIgnoreList.Add(source);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed download is also marked rejected, so it is not retried in this
                        // run. continue skips the second report, because this one already counted
                        // the source.
                        lock (stageLock) siteResultIgnoreList.Add(source);
                        bw.ReportProgress(Interlocked.Increment(ref progressCounter), source + ": " + HtmlRemoval.ErrorExplain("ERROR NorriVo 002" + ex.Message) + "\r");
                        continue;
                    }
                }
                bw.ReportProgress(Interlocked.Increment(ref progressCounter), "");
            }
            Interlocked.Increment(ref threads2Finished);
        }

        #endregion

        #region Этап 3: сравнение

        /// <summary>
        /// Share of the phrases found in text; a share above ignorePerc makes the source a result,
        /// and its phrases found in text go to the highlight list with the given colour, or the
        /// result's own colour number when colour is null.
        /// </summary>
        private void CompareSource(string source, List<string> phrases, string text, int? colour)
        {
            // QuikTest takes the phrases in column 0 of an n×3 array; columns 1 and 2 stay null.
            string[,] myLocalRequests = new string[phrases.Count, 3];
            for (int k = 0; k < phrases.Count; k++)
            {
                myLocalRequests[k, 0] = phrases[k];
            }
            double share = plagFind.QuikTest(phrases.Count, myLocalRequests, text, 100);
            // A share at or below ignorePerc adds neither a result nor any highlight.
            if (share <= ignorePerc) return;

            lock (stageLock)
            {
                // Taken inside the same lock as the Add, so each web source's colour number equals
                // its unique index in results. Local files pass -1, which stage 4 draws with
                // highlightColorOther.
                int colourNumber = colour ?? results.Count;
                results.Add(new KeyValuePair<string, double>(source, share));
                // Substring test on the joined words, so a phrase also counts when its edge words
                // sit inside longer words.
                foreach (string phrase in phrases.Where(text.Contains))
                {
                    intersiteHighlightList.Add(phrase);
                    intersiteHighlightListColor.Add(colourNumber);
                }
            }
        }

        private void bgThreadMain3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            int first = (int)e.Argument;

            if (isExternalCheckUrl)
            {
                // Страница, открытая по ссылке из списка, сравнивается с проверенной страницей
                if (first == 0)
                {
                    string text = string.Join(" ", GetWords(mainTextClean));
                    lock (stageLock)
                    {
                        foreach (string phrase in docPhrases.Where(text.Contains))
                        {
                            intersiteHighlightList.Add(phrase);
                            intersiteHighlightListColor.Add(0);
                        }
                    }
                }
                Interlocked.Increment(ref threads3Finished);
                return;
            }

            List<KeyValuePair<string, string>> pages;
            // Keeps the stage-1 order and only the sources stage 2 kept, paired with their stored
            // words.
            lock (stageLock) pages = checkWordsSitesList.Where(siteResult.ContainsKey).Select(s => new KeyValuePair<string, string>(s, siteResult[s])).ToList();

            for (int j = first; j < pages.Count; j += threadsXLength)
            {
                waitHandlePause.WaitOne();
                if (abortPending || bw.CancellationPending) break;
                CompareSource(pages[j].Key, docPhrases, pages[j].Value, null);
                bw.ReportProgress(Interlocked.Increment(ref progressCounter), "");
            }

            // Local files are compared with phrases of lo_words_in_request words instead of the
            // search phrases.
            List<string> localPhrases = GetPhrases(docWords, ConfigInt("lo_words_in_request"));
            for (int j = first; j < localBaseList.Count; j += threadsXLength)
            {
                waitHandlePause.WaitOne();
                if (abortPending || bw.CancellationPending) break;
                try
                {
                    // Each file is read with the encoding HtmlRemoval.GetEncoding picks for it. A
                    // read failure is logged and still advances the progress count.
                    string text = File.ReadAllText(localBaseList[j], HtmlRemoval.GetEncoding(localBaseList[j]));
                    CompareSource(localBaseList[j], localPhrases, string.Join(" ", GetWords(text)), -1);
                    bw.ReportProgress(Interlocked.Increment(ref progressCounter), "");
                }
                catch (Exception ex)
                {
                    bw.ReportProgress(Interlocked.Increment(ref progressCounter), localBaseList[j] + ": " + ex.Message + "\r");
                }
            }
            Interlocked.Increment(ref threads3Finished);
        }

        private void bgThreadMain3Remote(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            // A single worker running next to stage 3, one base at a time. With no requests the
            // loop is skipped, but threads0Finished is still set.
            for (int b = 0; b < remoteBaseList.Count && !isExternalCheckUrl && requests.Count > 0; b++)
            {
                // Документ базы -> запросы, которые его нашли
                SortedList<string, List<string>> found = new SortedList<string, List<string>>();
                foreach (string request in requests)
                {
                    waitHandlePause.WaitOne();
                    if (abortPending || bw.CancellationPending) break;
                    try
                    {
                        CGWebClient client = new CGWebClient();
                        client.Timeout = timeout;
                        client.ReadWriteTimeout = readWriteTimeout;
                        XmlDocument answer = new XmlDocument();
                        // The URL-encoded request is appended to the base's address. The XML
                        // answer is expected to hold doc elements that carry an ID attribute.
                        answer.LoadXml(client.DownloadString(remoteBaseList[b] + HttpUtility.UrlEncode(request)));
                        foreach (XmlNode doc in answer.GetElementsByTagName("doc"))
                        {
                            string id = doc.Attributes.GetNamedItem("ID").InnerText;
                            // Each document ID collects the requests that returned it, so its list
                            // length is its hit count.
                            if (!found.ContainsKey(id)) found[id] = new List<string>();
                            found[id].Add(request);
                        }
                    }
                    catch (Exception ex)
                    {
                        bw.ReportProgress(0, "База " + remoteBaseListDesc[b] + ": " + ex.Message + "\r");
                        // The first failure on a base stops its remaining requests; documents
                        // found up to then are still scored below.
                        break;
                    }
                }

                foreach (KeyValuePair<string, List<string>> doc in found)
                {
                    // Percentage of all requests that found the document: 3 of 8 give 37.5.
                    double share = (double)doc.Value.Count / requests.Count * 100;
                    if (share <= ignorePerc) continue;
                    lock (stageLock)
                    {
                        results.Add(new KeyValuePair<string, double>("База " + remoteBaseListDesc[b] + ", документ #" + doc.Key, share));
                        foreach (string request in doc.Value)
                        {
                            intersiteHighlightList.Add(request);
                            // -1 marks base hits, which stage 4 draws with the same "other" brush
                            // as local files.
                            intersiteHighlightListColor.Add(-1);
                        }
                    }
                }
            }
            // Plain assignment, since only this worker sets it. stageTimer waits for it together
            // with the stage-3 count.
            threads0Finished = 1;
        }

        #endregion

        #region Переходы между этапами

        /// <summary>
        /// Resets the progress count and gives each worker its index as its stride start.
        /// stageTimer calls it under stageLock, so the count reads a stable list.
        /// </summary>
        private void StartStage(BackgroundWorker[] stageWorkers, int count)
        {
            progressCounter = 0;
            progressBar1.Maximum = count;
            for (int i = 0; i < stageWorkers.Length; i++)
            {
                stageWorkers[i].RunWorkerAsync(i);
            }
        }

        private void stageTimer(object sender, EventArgs e)
        {
            // Each finished counter is reset before the next stage starts, so a later tick cannot
            // start that stage a second time.
            if (threads1Finished == threadsXLength)
            {
                threads1Finished = 0;
                lock (stageLock) StartStage(workersStage2, checkWordsSitesList.Count);
            }

            if (threads2Finished == threadsXLength)
            {
                threads2Finished = 0;
                // Reset before the remote worker starts, so stage 4 waits for this run's remote
                // pass and not a stale flag.
                threads0Finished = 0;
                lock (stageLock) StartStage(workersStage3, checkWordsSitesList.Count + localBaseList.Count);
                workerStep3Remote.RunWorkerAsync();
            }

            if (threads3Finished == threadsXLength && threads0Finished == 1)
            {
                threads3Finished = 0;
                threads0Finished = 0;
                // A URL-list run writes a summary row instead of highlighting. A document check,
                // or a page opened from a list link, goes on to highlighting.
                if (isUrlTest && !isExternalCheckUrl)
                {
                    workerStep4Url.RunWorkerAsync();
                }
                else
                {
                    threads4Finished = 0;
                    // highlightCounter is the shared next-index counter that stage-4 workers take
                    // phrases from.
                    highlightCounter = 0;
                    lock (stageLock) StartStage(workersHighlight, intersiteHighlightList.Count);
                }
            }
        }

        #endregion

        #region Этап 4: подсветка и итоги

        private void bgThreadMain4(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            while (true)
            {
                waitHandlePause.WaitOne();
                if (abortPending || bw.CancellationPending) break;

                // Workers take the next index atomically instead of by stride, so work balances
                // when highlighting takes longer for some phrases. The bounds check under the lock
                // ends the loop once the list is used up.
                int h = Interlocked.Increment(ref highlightCounter) - 1;
                string phrase;
                List<int> colours;
                lock (stageLock)
                {
                    if (h >= intersiteHighlightList.Count) break;
                    phrase = intersiteHighlightList[h];
                    // Фраза подсвечивается один раз, по первому вхождению в список
                    if (intersiteHighlightList.IndexOf(phrase) != h) continue;
                    // Every distinct colour the phrase was added with, across all sources that
                    // matched it.
                    colours = Enumerable.Range(0, intersiteHighlightList.Count)
                                        .Where(k => intersiteHighlightList[k] == phrase)
                                        .Select(k => intersiteHighlightListColor[k]).Distinct().ToList();
                }

                Brush brush;
                // Several colours give the "multiple" brush. A single negative colour from the
                // bases gives the "other" brush. A single web-source number with
                // multi-highlighting on picks one of five brushes by number mod 5, so number 7
                // uses brush 2. Anything else uses the plain highlight brush.
                if (colours.Count > 1) brush = highlightColorMultiple;
                else if (colours[0] < 0) brush = highlightColorOther;
                else if (multiHightlight == "on") brush = intersiteHighlightListColor2[colours[0] % 5];
                else brush = highlightColor;

                HighlightTextNew(richTextBox1, phrase, brush, true, phrase);
                bw.ReportProgress(Interlocked.Increment(ref progressCounter), "");
            }
            Interlocked.Increment(ref threads4Finished);
        }

        // Доля фраз текста, найденных хотя бы в одном источнике
        private double BorrowedShare()
        {
            // Avoids dividing by zero for a text too short to form one phrase.
            if (docPhrases.Count == 0) return 0;
            lock (stageLock)
            {
                // Counts the text's phrases that any source added to the highlight list: 12 of 40
                // gives 30, which is shown as 70% uniqueness.
                return (double)docPhrases.Count(intersiteHighlightList.Contains) / docPhrases.Count * 100;
            }
        }

        private void highlightTimer(object sender, EventArgs e)
        {
            // Checked on every tick. It waits for all threadsXLengthHighlight stage-4 workers,
            // then resets the counter so the summary is written once.
            if (threads4Finished != threadsXLengthHighlight) return;
            threads4Finished = 0;

            // После проверок по ссылке (goLink) только возвращаем интерфейс
            if (isExternalCheckUrl) EnableInterface();
            // External checks stop here, without results, timing or cache saving.
            if (isExternalCheck || isExternalCheckUrl) return;

            List<KeyValuePair<string, double>> sorted;
            // Results are listed by share, highest first.
            lock (stageLock) sorted = results.OrderByDescending(r => r.Value).ToList();
            foreach (KeyValuePair<string, double> result in sorted)
            {
                addHyperlink(richTextResult, result.Value.ToString("0.##") + "% - ", result.Key);
            }
            if (sorted.Count == 0) addSmallText(richTextResult, "Совпадений не найдено");
            addTextBig(richTextResult, "Уникальность текста: " + (100 - BorrowedShare()).ToString("0.##") + "%");

            addText(richTextLog, Now() + "Проверка завершена за " + (int)(DateTime.Now - saveDT).TotalSeconds + " с\r");
            SaveNewSeCash();
            EnableInterface();
        }

        private void SaveNewSeCash()
        {
            // UpdateSeCash and LoadSeCash run before newSeCashList is emptied, so they still see
            // this run's new search answers.
            UpdateSeCash();
            LoadSeCash();
            lock (stageLock) newSeCashList.Clear();
        }

        private void ShowProgress(ProgressChangedEventArgs e, int stage)
        {
            // Runs on the UI thread through ProgressChanged. ProgressPercentage carries the item
            // count, not a percentage.
            progressBar1.Value = e.ProgressPercentage;
            labelProgress.Content = e.ProgressPercentage + " из " + progressBar1.Maximum + " (этап " + stage + ")";
            // An empty UserState only moves the bar; a non-empty string is also appended to the
            // log.
            string line = e.UserState as string;
            if (!string.IsNullOrEmpty(line))
            {
                addText(richTextLog, line);
            }
        }

        private void bgThreadProgress0(object sender, ProgressChangedEventArgs e) { ShowProgress(e, 0); }
        private void bgThreadProgress1(object sender, ProgressChangedEventArgs e) { ShowProgress(e, 1); }
        private void bgThreadProgress2(object sender, ProgressChangedEventArgs e) { ShowProgress(e, 2); }
        private void bgThreadProgress3(object sender, ProgressChangedEventArgs e) { ShowProgress(e, 3); }
        private void bgThreadProgress4(object sender, ProgressChangedEventArgs e) { ShowProgress(e, 4); }

        #endregion

        #region Список URL

        private void bgThreadMain4Url(object sender, DoWorkEventArgs e)
        {
            Uri url, mainSource = null;
            // linesArrayCounter points at the URL just checked. An address that is not absolute
            // leaves url null.
            Uri.TryCreate(linesArray[linesArrayCounter], UriKind.Absolute, out url);
            KeyValuePair<string, double> main = new KeyValuePair<string, double>("", 0);
            lock (stageLock)
            {
                // The highest-scoring source becomes the main source. With no results, its key
                // stays empty and its share stays 0.
                if (results.Count > 0) main = results.OrderByDescending(r => r.Value).First();
            }
            if (main.Key != "") Uri.TryCreate(main.Key, UriKind.Absolute, out mainSource);

            AddRow(dataGrid, new Person()
            {
                URL = url,
                P = BorrowedShare().ToString("0.##") + "%",
                Words = docWords.Length.ToString(),
                MainSource = mainSource,
                MainP = main.Value.ToString("0.##") + "%"
            });
        }

        private void bgThreadContinueUrl(object sender, RunWorkerCompletedEventArgs e)
        {
            // Moves to the next URL and restarts worker with it. After the last URL, or on abort,
            // the run is logged, the cache saved and the interface restored.
            linesArrayCounter++;
            if (linesArrayCounter < linesArray.Length && !abortPending)
            {
                worker.RunWorkerAsync(linesArray[linesArrayCounter]);
                return;
            }
            addText(richTextLog, Now() + "Проверка списка завершена за " + (int)(DateTime.Now - saveDT).TotalSeconds + " с\r");
            SaveNewSeCash();
            EnableInterface();
        }

        #endregion

        #region Орфография

        private void bgThreadSpell(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = (BackgroundWorker)sender;
            // Copied into a HashSet so each word lookup is a hash probe instead of a list scan.
            HashSet<string> known = new HashSet<string>(spellBase);
            // Keeps one worker from highlighting the same word twice; each worker keeps its own
            // set.
            HashSet<string> marked = new HashSet<string>();
            string[] words = HtmlRemoval.allToLower(HtmlRemoval.RemoveDigits(testText)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            SetProgressBarMax(progressBar1, words.Length);

            // Worker i checks words i, i+n, and so on, with n = threadsXLengthHighlight.
            for (int w = (int)e.Argument; w < words.Length; w += threadsXLengthHighlight)
            {
                if (!known.Contains(words[w]) && marked.Add(words[w]))
                {
                    HighlightText(richTextBox1, words[w], null, true, words[w]);
                }
                // Reports w+1, the position just checked, so with several workers the bar follows
                // whichever worker reported last.
                bw.ReportProgress(w + 1, "");
            }
        }

        private void bgThreadSpellFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            threadsSpellFinished++;
            // The text box becomes editable again only after the last spelling worker completes.
            if (threadsSpellFinished == threadsXLengthHighlight)
            {
                richTextBox1.IsReadOnly = false;
            }
        }

        #endregion
    }
}
