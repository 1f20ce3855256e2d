/*
 * Handlers for the main ribbon window's file and URL actions. The URL cleaner rewrites the URL
 * list in textBox1 in two passes. The first pass strips the configured fragments; the second drops
 * lines that match the erase pattern or are already present. Save, new-document and close handlers
 * share openedFile and a per-mode hash baseline that marks the last saved or created state.
 * CapchaDownload fetches a page with the stored cookie and user agent, retrying up to ten times.
 * On error or spam pages it raises a captcha prompt and waits on waitHandleCapcha before each
 * attempt.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation; // Hyperlinks

using Microsoft.Windows.Controls.Ribbon;

using System.IO;

using NorriVo;

using System.Reflection;
using System.Web;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using System.Net;
using ColorPicker;
using System.Diagnostics;
using System.Text;
using System.Windows.Threading;




 
namespace NorlaLia
{
    public partial class MainWindow : RibbonWindow, IMRUClient
    {
        private void ribbonButtonCleanUrls_Click(object sender, RoutedEventArgs e)
        {
            string[] stringSeparators = new string[] { "\r\n" };


            // The config value is a '|'-separated list of fragments; empty entries produced by
            // doubled or trailing separators are skipped in the loop below.
            string[] autoFixUrls = configList["auto_fix_urls"].Split('|');


            string[] urlLines = textBox1.Text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            textBox1.Text = "";
            // Pass one: each fragment is removed by plain substring replacement, not by regex.
            // "\r\n" is appended once per non-empty fragment, so the blank lines this creates are
            // dropped when pass two splits with RemoveEmptyEntries.
            for (int ii = 0; ii < urlLines.Length; ii++)
            {
                for (int i = 0; i < autoFixUrls.Length; i++)
                {
                    if (autoFixUrls[i] != "")
                    {
                        urlLines[ii] = urlLines[ii].Replace(autoFixUrls[i], "") + "\r\n";

                        if (urlLines[ii].StartsWith("http%3A%2F%2F"))
                        {
                            urlLines[ii] = HttpUtility.UrlDecode(urlLines[ii]);
                        }
                    }
                }
                textBox1.Text += urlLines[ii] + "\r\n";
            }

            urlLines = textBox1.Text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
            textBox1.Text = "";
            for (int ii = 0; ii < urlLines.Length; ii++)
            {
                // The duplicate check is a substring test on the text built so far, so a line such
                // as "a.com/x" is also dropped when "a.com/xy" came earlier, not only on exact
                // repeats.
                if (!Regex.Match(urlLines[ii], configList["auto_erase_urls"]).Success && !textBox1.Text.Contains(urlLines[ii]))
                {
                    textBox1.Text += urlLines[ii] + "\r\n";
                }
            }

        }






        private void ribbonButtonLocalBase_Click(object sender, RoutedEventArgs e)
        {
            FormBase formBase = new FormBase();

            // The local base is reloaded only when the dialog closes with OK; Cancel leaves the
            // current data untouched.
            if (formBase.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                LoadLocalBase();
            }
        }

        private void RibbonApplicationMenuItem_Click_Save(object sender, RoutedEventArgs e)
        {
            SaveMethod();
        }



        private void SaveMethod()
        {
            // Save to disk
            try
            { 
                // FileMode.Create truncates an existing file. Files ending in .rtf get RTF markup,
                // and all others get plain text with line ends converted to CRLF.
                FileStream stream = new FileStream(this.openedFile, FileMode.Create);
                string strOut = "";

                
                    if (this.openedFile.EndsWith(".rtf"))
                    {
                        strOut = getRTF(richTextBox1);
                    }
                    else
                    {
                        strOut = getText(richTextBox1).Replace("\n", "\r\n");
                    }
                


                

                UTF8Encoding utf8Encoding = new UTF8Encoding(true);
                byte[] bytes = utf8Encoding.GetBytes(strOut);

                stream.Write(bytes, 0, bytes.Length);
                stream.Close();


                // The hash is always taken from RTF, whatever format was written, so it is
                // comparable with the baseline set when a document is created.
                this.initialStateModes[this.currentMode] = NorriVo.MyMD5.getMd5Hash(getRTF(richTextBox1));

            }
            catch (Exception e)
            {
                MessageBox.Show("Error: Could not write file to disk. Original error: " + e.Message);
                
            }
        }



        private void RibbonApplicationMenuItem_Click_Create(object sender, RoutedEventArgs e)
        {
            // A true result means the user allowed the current document to be discarded or saved.
            // On false nothing is reset.
            bool status = ConfirmCloseDocument("Сохранить сделанные изменения?", "open");

            if (true == status)
            { 
            
                this.openedFile = "Новый документ";

                this.richTextBox1.Document = new System.Windows.Documents.FlowDocument();
                this.richTextResult.Document = new System.Windows.Documents.FlowDocument();
                // The empty document's hash becomes the baseline, so a fresh document counts as
                // unchanged, and Save and restart are disabled to match.
                initialStateModes[currentMode] = NorriVo.MyMD5.getMd5Hash(getRTF(richTextBox1)); 

                this.Save.IsEnabled = false;
                this.ribbonButtonRestart.IsEnabled = false;
                


                this.Title = "Плагиата.НЕТ " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version + " - " + openedFile;
            }
        }

        private void imageHelp_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://vendor.example/plagiatanet_doc.html");
        }

        

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool status = ConfirmCloseDocument("Сохранить сделанные изменения?", "close");
            // Returning false from the confirmation keeps the window open by cancelling the close.
            e.Cancel = !status;
        }

        private void ImportURL_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = "Текстовые документы (*.txt)|*.txt|Все файлы (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;

            // Display font dialog and get result 
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Loading goes through FileOpen, the same path used for other opened files.
                FileOpen(dlg.FileName);
            }
        }

        private void ExportURL_Click(object sender, RoutedEventArgs e)
        {

        }

       

        private void RibbonApplicationMenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            bool status = ConfirmCloseDocument("Сохранить сделанные изменения?", "close");

            if (true == status)
            { 
                // Close raises RibbonWindow_Closing, which calls ConfirmCloseDocument a second
                // time.
                this.Close();
            }

            
        }

        private void buttonSkipCheck_Click(object sender, RoutedEventArgs e)
        {
            // The flag and the hidden button are the only effects here; code elsewhere reads
            // autoTestSkiped.
            autoTestSkiped = true;
            buttonSkipCheck.Visibility = Visibility.Collapsed;
        }

        #region Позаимствовано из Source.cs



        public string CapchaDownload(string downloadString, int sleepTime, int sleepTimeMin, string connectIndicator, string spamIndicator, string spamIndicator2)
        {
            bool logic = true;
            string result = "";
            int counter = 0;



            while (logic)
            {
                counter++;
                // The counter is checked before any request, so at most ten attempts are made.
                // After the tenth, the last result, which may be an error string, is returned.
                if (counter > 10)
                {
                    break;
                }

                // Each attempt blocks until the shared handle is signalled, so a pending captcha
                // prompt holds further requests back.
                waitHandleCapcha.WaitOne();

                System.Threading.Thread.Sleep(sleepTime);



               
                var request = (HttpWebRequest)WebRequest.Create(downloadString);
                request.UserAgent = configList["user_agent"];

                // Any existing cookie header is removed before cookieNew is added, so only the
                // current session cookie is sent.
                request.Headers.Remove(HttpRequestHeader.Cookie);
                request.Headers.Add(HttpRequestHeader.Cookie, cookieNew);

                try
                {
                    System.Net.WebResponse response = request.GetResponse();                    

                    System.IO.Stream stream = response.GetResponseStream();
                    System.IO.StreamReader reader = new System.IO.StreamReader(stream);

                    result = reader.ReadToEnd();

                    reader.Close();
                    stream.Close();
                    response.Close();
                }
                catch (Exception e)
                {
                    // Failures become fixed strings by searching the exception message for a
                    // status code. Any other failure, including one with no recognised code,
                    // becomes "ERROR 000", and that ends the loop at once.
                    if (e is WebException && ((WebException)e).Response != null) ((WebException)e).Response.Close();
                    if (e.Message.Contains("503")) { result = "ERROR 503"; }
                    else

                    if (e.Message.Contains("403")) { result = "ERROR 403"; }
                    else

                    if (e.Message.Contains("999")) { result = "ERROR 999"; }
                    else
                    { result = "ERROR 000"; }
                }


                // The empty-string guards matter because Contains("") is always true, and without
                // them an unset indicator would flag every page as spam.
                if (result.Contains(spamIndicator) && spamIndicator != "") { result = "ERROR 007"; }
                if (result.Contains(spamIndicator2) && spamIndicator2 != "") { result = "ERROR 007"; }

                // && binds tighter than ||. Attempts 6 to 9 prompt for a captcha when the page
                // lacks connectIndicator, and the loop keeps going.
                if (result == "ERROR 503" || result == "ERROR 403" || result == "ERROR 999" || result == "ERROR 007"
                    || counter > 5 && counter < 10 && !result.Contains(connectIndicator)
                    ) { raiseCapchaNew(this, downloadString); }
                else
                if (result == "ERROR 000") { logic = false; }
                else
                if (result.Contains(connectIndicator)) { logic = false; }

                // abortPending is checked after each attempt. An abort therefore takes effect
                // after the current request and any captcha prompt, and returns that attempt's
                // result.
                if (abortPending) { logic = false; }
            }

            return result;
        }

        private void ribbonButtonRemoveEditor_Click(object sender, RoutedEventArgs e)
        {
            // After removal the field is null, so any later use of richTextBox1 elsewhere needs a
            // null check.
            grid1.Children.Remove(richTextBox1);
            richTextBox1 = null;

            // The second collect reclaims objects whose finalizers ran during the first wait.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
#endregion
