/*
 * Downloads result pages and candidate pages, extracts result entries by configured start and end
 * markers, and scores how much of a checked text appears in a candidate page. CapchaDownloadLight
 * retries a request while responses look blocked, showing a captcha window on the target control's
 * thread and reusing the cookie it returns. getGoogleResultSites and getYandexResultSites cut
 * result-page HTML through the shared getResultSites, and the two QuikTest overloads give a
 * percentage that can stop early. The public progress fields and the log list are read by outside
 * code, with log lines handed out through getRichTextBoxLogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Net;
using System.Windows.Forms;
using System.Collections;
using System.Linq;

namespace NorlaLia
{
    public class PlagFind
    {
        
        private List<string> richTextBoxLogs;
        public int progressBarElementMax;
        public int progressBarElement;
        public bool isInitialized;
        public bool isChecked;
                                                                              
        public List<string> getRichTextBoxLogs()
        {
            // Copies the pending log lines and empties the buffer, so each line is returned by
            // only one call.
            List<string> rtbLocalLogs = richTextBoxLogs.GetRange(0, richTextBoxLogs.Count);
            richTextBoxLogs.Clear();
            return rtbLocalLogs;
        }

        /// <summary>
        /// The first argument is ignored; the value goes into the public field that outside code
        /// reads.
        /// </summary>
        void SetProgressBar(object noUsed, int value)
        {            
            progressBarElement = value;          
        }

        void SetProgressBarMax(object noUsed, int value)
        {
            progressBarElementMax = value;           
        }
                      

        /// <summary>
        /// Either of two configured start markers opens an entry, and either of two end markers
        /// closes it. configList must hold all four keys or the indexer throws.
        /// </summary>
        public List<string> getGoogleResultSites(string codeHtml, SortedList<string, string> configList)
        {
            string[] requestRemoveDelim = {configList["GoogleElementStart"],configList["GoogleElementStart_2"]};
            string[] requestRemoveDelim2 = {configList["GoogleElementEnd"],configList["GoogleElementEnd_2"]};

            return getResultSites(codeHtml, requestRemoveDelim, requestRemoveDelim2);
        }

        public List<string> getYandexResultSites(string codeHtml, SortedList<string, string> configList)
        {
            string[] requestRemoveDelim = { configList["YandexElementStart"], configList["YandexElementStart_2"] };
            string[] requestRemoveDelim2 = { configList["YandexElementEnd"], configList["YandexElementEnd_2"] };

            return getResultSites(codeHtml, requestRemoveDelim, requestRemoveDelim2);
        }
        
        /// <summary>
        /// Splits the page at every start marker and keeps, from each piece after the first, the
        /// text before its first end marker; a piece with no end marker adds "". The list is never
        /// empty: with no start marker it holds one "". Example: "a&lt;S&gt;x&lt;E&gt;b&lt;S&gt;y"
        /// gives pieces "a", "x&lt;E&gt;b" and "y", and the result ["x", ""].
        /// </summary>
        private List<string> getResultSites(string codeHtml , string[] delimeters, string[] delimeters2){

            string[] requestRemove = codeHtml.Split(delimeters, StringSplitOptions.None);

            List<string> stringResult = new List<string>();
                        
            if (requestRemove.Length > 1)
            {
                for (int i = 1; i < requestRemove.Length; i++)
                {
                    string[] requestRemove2 = requestRemove[i].Split(delimeters2, StringSplitOptions.None);

                    if (requestRemove2.Length > 1)
                    {
                       
                            stringResult.Add(requestRemove2[0]);
                    }
                    else
                    {
                        stringResult.Add("");
                    }
                }
            }
            else
            {
                stringResult.Add("");
            }
            
            return stringResult; 
    
        }


        /// <summary>
        /// Counts a word of wordsArray found in tmpString (split on spaces, exact case-sensitive
        /// match) only when the previous word also matched, so the first word of each run is not
        /// counted. Example: words a b c d, with a, b and c present, give 2 counted words and 2 / 4
        /// * 100 = 50. The loop stops once the percentage passes ignorePerc, returning that partial
        /// value; an empty wordsArray returns 0.
        /// </summary>
        public double QuikTest(string[] wordsArray, string tmpString, double ignorePerc)
        {
            int matchCount=0;
            double copyPerc=0;
            bool plus = false;

            string[] tmpStrings = tmpString.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            

            for (int i = 0; i < wordsArray.Length; i++)

            {
                if (tmpStrings.Contains(wordsArray[i]) & plus) { matchCount++; }
                else
                {
                    if (tmpStrings.Contains(wordsArray[i]) & !plus)
                    {
                        plus = true;
                    }
                    else
                    {
                        plus = false;
                    }
                }
                copyPerc = (double)matchCount / wordsArray.Length * 100;
                
                if (copyPerc > ignorePerc)
                {
                    break;
                }
            }
            return copyPerc;
        }

        /// <summary>
        /// Row i of myLocalRequests holds up to three alternative phrases in columns 0 to 2, and
        /// the row counts once if any non-null phrase is a substring of tmpString. The array needs
        /// at least maxVariants rows and three columns. Example: four rows with rows 0 and 2
        /// matching give 50, with the same early stop as the other overload.
        /// </summary>
        public double QuikTest(int maxVariants, string[,] myLocalRequests, string tmpString, double ignorePerc)
        {
            int matchCount = 0;
            double copyPerc = 0;

            int maxReq = 3;

            for (int i = 0; i < maxVariants; i++)
            {
                bool passOnce = false;
                for (int tt = 0; tt < maxReq; tt++)
                {
                    if (myLocalRequests[i, tt] != null)
                    {
                        if (tmpString.Contains(myLocalRequests[i, tt]))
                        {
                            passOnce = true;
                            break;
                        }
                    }
                }

                if (passOnce == true) { matchCount++; }

                copyPerc = (double)matchCount / maxVariants * 100;

                if (copyPerc > ignorePerc)
                {
                    break;
                }
            }
            return copyPerc;
        }

        /// <summary>
        /// Returns the page text or an error code in element 0, and the last captcha cookie in
        /// element 1 ("" if no captcha was shown). Each attempt first waits a random 0 to sleepTime
        /// − 1 ms. A 503, 403 or 999 response or a spam-indicator page raises the captcha and
        /// retries; any other failure stops with "ERROR 000" plus the message. A page lacking
        /// connectIndicator stops with "ERROR 001" unless disableConnectIndicator is set, and a
        /// page containing it stops as a success.
        /// </summary>
        public static string[] CapchaDownloadLight(string downloadString, int sleepTime, string connectIndicator, string spamIndicator, string spamIndicator2, string cookie, string userAgent, int limit, System.Windows.Forms.Control target, bool disableConnectIndicator)
       {
           
            bool downloadCycle = true;

            string downloadStringTemp = "";
            string cookieTmp = "";

            int connectAttempt = 0;
            while (downloadCycle)
            {
                Random randomGenerator = new Random();
                
                Thread.Sleep(randomGenerator.Next(0, sleepTime));

                if (cookieTmp != "")
                {
                    cookie = cookieTmp;
                }
                connectAttempt++;
                // With limit 3, attempts 1 to 3 send requests and the fourth pass breaks out,
                // returning the last result, which may be a blocked code.
                if (connectAttempt > limit)
                {                    
                    break;
                }

                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(downloadString);
                httpRequest.UserAgent = userAgent;                           
                // Removing the header first leaves a single Cookie header carrying the current
                // value.
                httpRequest.Headers.Remove(HttpRequestHeader.Cookie);
                httpRequest.Headers.Add(HttpRequestHeader.Cookie, cookie);
                
                try
                {		       
			        WebResponse httpResponse = httpRequest.GetResponse();

			        Stream dataStream = httpResponse.GetResponseStream();
			        StreamReader reader = new StreamReader(dataStream);
			        downloadStringTemp = reader.ReadToEnd();

			        reader.Close();
                    dataStream.Close();
			        httpResponse.Close();
           		}            
		
        		catch (Exception e)
				{
                    // A blocking status comes with a response that holds the connection until closed.
                    if (e is WebException && ((WebException)e).Response != null) ((WebException)e).Response.Close();
                    // The status is found by looking for its digits in the exception message.
                    if (e.Message.Contains("503"))
                    {
                        downloadStringTemp = "ERROR 503";
                    }
                    else
                    {   
                        if (e.Message.Contains("403"))
                        {
                            downloadStringTemp = "ERROR 403";
                        }
                        else
                        {
                            if (e.Message.Contains("999"))
                            {
                                downloadStringTemp = "ERROR 999";
                            }
                            else
                            {
                                downloadStringTemp = "ERROR 000"+e.Message;
                            }
                        }
                    }
				}
			
		        //router spam downloader check
		        if (downloadStringTemp.Contains(spamIndicator) & spamIndicator != "") {downloadStringTemp="ERROR 007";}
                // Contains("") is true for any text, so an empty indicator is skipped; otherwise
                // every page would count as blocked.
                if (downloadStringTemp.Contains(spamIndicator2) & spamIndicator2 != "") { downloadStringTemp = "ERROR 007"; }

		        
                // These four codes are the only ones that ask for a captcha; the loop then tries
                // again with the returned cookie.
                if (downloadStringTemp == "ERROR 503" | downloadStringTemp == "ERROR 403" | downloadStringTemp == "ERROR 999" | downloadStringTemp == "ERROR 007" )
		        {                    
                    cookieTmp = RaiseCapcha(cookie, downloadString, target);
		        }
                else
                {
                    if (downloadStringTemp.StartsWith("ERROR 000"))
                    {
                        downloadCycle = false;
                    }
                    else
                    {
                            // An empty connectIndicator is contained in every page, so it always
                            // counts as success.
                            if (!downloadStringTemp.Contains(connectIndicator))
			                {
                                downloadCycle = false;
                                if (!disableConnectIndicator)
                                {
                                    downloadStringTemp = "ERROR 001";
                                }
                            }
                            else
                            {
                                downloadCycle = false;

                                break;
                            }
                    }
                }
		    }
            string[] downloadResult;
            downloadResult = new string[] { downloadStringTemp, cookieTmp };

            return downloadResult;
        }

        private delegate string RaiseCapchaDelegate(string Cookie, string text, System.Windows.Forms.Control target);

        /// <summary>
        /// Invoke reruns this method on the control's own thread and blocks the download thread
        /// until the dialog closes. The window opens at the blocked URL; OK returns the cookie the
        /// form reports, and any other result returns the text "null".
        /// </summary>
        private static string RaiseCapcha(string Cookie, string text, System.Windows.Forms.Control target)
        {
            if (target.InvokeRequired)
            {
                object o = target.Invoke(new RaiseCapchaDelegate(RaiseCapcha), new object[] { Cookie, text, target });
                return (string)o;
            }
            else
            {

                FormCapcha frm_c = new FormCapcha();
                frm_c.NavigateWebBrowser(text);
                if (frm_c.ShowDialog() == DialogResult.OK)
                {

                    return frm_c.GetCookie();
                }
                else
                {
                    return "null";
                }
            }
        }
    }
}
