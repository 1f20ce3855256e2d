/*
 * Runs a one-time startup self-test on a low-priority background thread. It loads the local
 * config.xml, fetches a remote config and version document, and compares the search-engine entries
 * (TAB "se") to detect changed settings and a newer version. It then downloads each entry's DIAG
 * query and checks that the page contains the entry's expected text. Results are appended to
 * textBoxDataDiag, which callers drain through getLogs, and testFinished marks the end. When
 * CapchaDownload meets a blocking page it resets waitHandleCapcha and raises capchaRaised with
 * capchaUrl, and the worker stays blocked until continueTest is called.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Diagnostics;
using Utils.MessageBoxExLib;
using System.Reflection;


namespace NorlaLia{
    public class AutoTest
    {

        #region Variables   

        public bool isInitialized;

        //Добавление потоков
        Thread t1;
        Thread t2;
        Thread t3;
        Thread t4;

        //Переменные для обработки лога (диагностика) 
        public List<string> textBoxDataDiag;

        //Переменные, связанные с капчей
        public bool capchaRaised;
        /// <summary>
        /// Set to the URL of the request that triggered a pause, just before capchaRaised becomes
        /// true.
        /// </summary>
        public string capchaUrl = "";
        /// <summary>
        /// Sent as the Cookie header on every CapchaDownload attempt. It is read at each attempt,
        /// so a value changed while the worker waits takes effect on the next retry.
        /// </summary>
        public string textBoxCoo = "";

        //Переменные для конфига
        public SortedList<string, string> configList = new SortedList<string, string>();
        
        //Для очереди
        public bool closeRequested;

        //Для окончательной готовности
        public bool testFinished;

        #endregion

        /// <summary>
        /// Field initializers for msgBox, btnYes and btnNo run before this body, so the buttons
        /// already exist when they are configured and added here.
        /// </summary>
        public AutoTest()
        {

            isInitialized = true;

            textBoxDataDiag = new List<string>();

            btnYes.Text = "Да";
            // Value is the string msgBox.Show returns and GetSavedResponse is compared against in
            // bgThread, so it must match the literals used there.
            btnYes.Value = "Да";
            btnYes.HelpText = "Обновить";

            btnNo.Text = "Нет";
            btnNo.Value = "Нет";
            btnNo.HelpText = "Не обновлять";

            msgBox.AddButton(btnYes);
            msgBox.AddButton(btnNo);

            msgBox.Icon = MessageBoxExIcon.Question;

            msgBox.SaveResponseText = "Больше не спрашивать";
            // Enables the save-response checkbox. bgThread reads the saved answer to turn off the
            // matching show flag in config.xml.
            msgBox.AllowSaveResponse = true;

        }


        //Основные потоки ПО

        public void threadsStart()
        {

           // Only t1 is started. As a background thread it does not keep the process alive on
           // exit, and it runs at the lowest priority.
           t1 = new Thread(bgThread);
           t1.IsBackground = true;
           t1.Priority = ThreadPriority.Lowest;
           t1.Start();
        }

        //Функции возврата

        public List<string> getLogs() {

            // Copies every entry and then clears the list, so each call returns only the lines
            // added since the previous call.
            List<string> CurrentLog = textBoxDataDiag.GetRange(0,textBoxDataDiag.Count);

            textBoxDataDiag.Clear();

            return CurrentLog; 
        }

        public void continueTest()
        {
            // Clears the flag and signals the event, which releases the WaitOne in CapchaDownload
            // so the blocked request is retried.
            capchaRaised = false;
            waitHandleCapcha.Set();
        }
        /// <summary>
        /// Starts signaled so the first download attempts do not block.
        /// </summary>
        private ManualResetEvent waitHandleCapcha = new ManualResetEvent(true);



        //Основной поток ПО
        void bgThread()
        {

            try {

                bool isErrorFound = false;
                bool isUpdatedAvailable = false;
                bool isSettingsChanged = false;

                XmlDocument appConfig = new XmlDocument();
                string strCodeBase = Assembly.GetAssembly(typeof(MainWindow)).Location;
                // The config path is resolved next to the assembly that contains MainWindow, not
                // the working directory.
                string applicationDirectory = Path.GetDirectoryName(strCodeBase) + "/";

                appConfig.Load(applicationDirectory + "config/config.xml");
                XmlNodeList elemList = appConfig.GetElementsByTagName("confelem");          // Загрузка конфигурации программы

                // Конфигурация с сайта - файл конфигурации + версия  
                XmlDocument commonAppConfig = new XmlDocument();                
                // A failed load is ignored and leaves an empty document. commonElemList then has
                // zero items and the comparison loop below is skipped.
                try { commonAppConfig.Load("https://updates.example/xml_data/config.xml"); } catch { }
                XmlNodeList commonElemList = commonAppConfig.GetElementsByTagName("confelem");
                XmlDocument commonVersion = new XmlDocument();
                try { commonVersion.Load("https://updates.example/xml_data/version.xml"); } catch { }
                // GetElementById only finds elements whose attribute is declared as an ID type in
                // the document. If the version load failed, this is null and the update check is
                // skipped.
                XmlNode commonVersionElement = commonVersion.GetElementById("version_id");          // Загрузка обновленного с сайта конфига и версии программы из сети

                // Проверка доступности новых версий программы и настроек (настройки - если сайт ответил)
                for (int i = 0; i < elemList.Count && commonElemList.Count > 0; i++)
                {
                    // The single & evaluates both sides, so every confelem needs a TAB attribute.
                    // Each "se" entry with an SSN must also have a matching element in the remote
                    // config.
                    if ((elemList.Item(i).Attributes.GetNamedItem("TAB").InnerText == "se") & (elemList.Item(i).Attributes.GetNamedItem("SSN") != null))
                    {
                        if (elemList.Item(i).InnerText != commonAppConfig.GetElementById(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText).InnerText)
                        {
                            isSettingsChanged = true;
                        }
                        if (elemList.Item(i).Attributes.GetNamedItem("DIAG").InnerText != commonAppConfig.GetElementById(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText).Attributes.GetNamedItem("DIAG").InnerText)
                        {
                            isSettingsChanged = true;
                        }
                    }
                }

                if ((commonVersionElement != null) && (Convert.ToInt32(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "")) < Convert.ToInt32(commonVersionElement.InnerText)))
                {
                    isUpdatedAvailable = true;
                }

                //Диагностика

                textBoxDataDiag.Add("Началась проверка настроек поисковых систем...\r");
                                  
                for (int i = 0; i < elemList.Count; i++)
                {
                    // Entries with an empty DIAG attribute are not tested.
                    if ((elemList.Item(i).Attributes.GetNamedItem("TAB").InnerText == "se") & (elemList.Item(i).Attributes.GetNamedItem("DIAG").InnerText != ""))
                    {

                        string htmlDiag = "";
                        CGWebClient clientDiag = new CGWebClient();
                        XmlNode agent_se_config = appConfig.GetElementById("user_agent");
                        clientDiag.UserAgent = agent_se_config.InnerText;
                        // A 4-second pause before each test, so N tested entries take at least 4N
                        // seconds.
                        System.Threading.Thread.Sleep(4000);
                                
                        string diag_query = elemList.Item(i).Attributes.GetNamedItem("DIAG").InnerText;

                        // The URL prefix selects which indicator keys from configList are passed
                        // in. Any other URL is fetched directly without captcha handling.
                        if (diag_query.StartsWith("http://yandex"))
                        {
                            // sleepTime 0 means no delay between attempts beyond the waits on the
                            // event. A thrown exception leaves htmlDiag empty.
                            try {  htmlDiag = CapchaDownload(diag_query, 0, 0, configList["yandex_connect_indicator"], configList["yandex_spam_indicator"], configList["yandex_spam_indicator_2"]);}
                            catch {}
                         }
                        else if (diag_query.StartsWith("http://www.google"))
                        {
                            try { htmlDiag = CapchaDownload(diag_query, 0, 0, configList["google_connect_indicator"], configList["google_spam_indicator"], "");}
                            catch {}
                        }
                        else { try { htmlDiag = clientDiag.DownloadString(diag_query); } catch {} }

                        // An "ERROR nnn" string returned by CapchaDownload fails here like any
                        // page missing the expected text. An entry with empty text always passes,
                        // because Contains("") is true.
                        if (htmlDiag.Contains(elemList.Item(i).InnerText))
                        {
                            textBoxDataDiag.Add(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText + "...ok\r");
                        }
                        else { textBoxDataDiag.Add(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText + "...неудача\r"); isErrorFound = true; }

                    }
                 }

                textBoxDataDiag.Add("\rПроверка настроек поисковых систем завершена\r");

                // Update or settings changes take precedence. When either is present, the
                // failed-test warning in the last branch is not shown even if isErrorFound is
                // true.
                if ((!isErrorFound) & !(isUpdatedAvailable) & !(isSettingsChanged)) { textBoxDataDiag.Add("[" + DateTime.Now.ToString("T", new System.Globalization.CultureInfo("ru-RU")) + "] Программа готова к работе\r"); }
                else if ( (isUpdatedAvailable) || (isSettingsChanged) ) {

                    if ( (isUpdatedAvailable) && (configList["show_bin_update"] == "on")){

                        msgBox.Caption = "Новая версия";
                        msgBox.Text = "Появилась новая версия программы: версия " + commonVersionElement.InnerText + ". Загрузить ее?";

                        string button = msgBox.Show();

                        // A saved "Нет" answer writes show_bin_update = off into config.xml, so
                        // future runs can skip this prompt.
                        if (MessageBoxExManager.GetSavedResponse(msgBox) == "Нет")
                        {
                            appConfig.GetElementById("show_bin_update").InnerText = "off";
                            appConfig.Save(applicationDirectory + "config/config.xml");
                        }

                        if (button == "Да"){
                            System.Diagnostics.Process.Start("https://updates.example/fckeditor_content/file/PlagiataNETSetup.exe");
                            // Accepting the update asks the caller to close. It also clears
                            // isSettingsChanged so the settings prompt below is skipped.
                            closeRequested = true; isSettingsChanged = false;
                        }
                    }

                    if ( (isSettingsChanged) && (configList["show_se_update"] == "on")){

                        msgBox.Caption = "Новые настройки";
                        msgBox.Text = "Обновились настройки поисковых машин.\r\nПравильные настройки необходимы для нормальной работы программы. Обновить?";
                        
                        string button = msgBox.Show();

                        if (MessageBoxExManager.GetSavedResponse(msgBox) == "Нет")
                        {
                            appConfig.GetElementById("show_se_update").InnerText = "off";
                            appConfig.Save(applicationDirectory + "config/config.xml");
                        }

                        if (button == "Да")
                        {
                            // Copies the remote text and DIAG values into the local elements for
                            // every differing "se" entry, then saves the file once.
                            for (int i = 0; i < elemList.Count; i++)
                            {
                                if ((elemList.Item(i).Attributes.GetNamedItem("TAB").InnerText == "se") & (elemList.Item(i).Attributes.GetNamedItem("SSN") != null))
                                {
                                    if (elemList.Item(i).InnerText != commonAppConfig.GetElementById(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText).InnerText)
                                    {
                                        elemList.Item(i).InnerText = commonAppConfig.GetElementById(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText).InnerText;
                                    }
                                    if (elemList.Item(i).Attributes.GetNamedItem("DIAG").InnerText != commonAppConfig.GetElementById(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText).Attributes.GetNamedItem("DIAG").InnerText)
                                    {

                                        elemList.Item(i).Attributes.GetNamedItem("DIAG").InnerText = commonAppConfig.GetElementById(elemList.Item(i).Attributes.GetNamedItem("SSN").InnerText).Attributes.GetNamedItem("DIAG").InnerText;
                                    }
                                }
                            }
                            appConfig.Save(applicationDirectory + "config/config.xml");
                        }
                    }

                }
                else if (isErrorFound) { System.Windows.MessageBox.Show("Некоторые тесты на совместимость с поисковыми машинами не пройдены.  Проверьте подключение к Интернет, подключитесь заново, обновите программу или измените настройки", "Некоторые тесты не пройдены", MessageBoxButton.OK, MessageBoxImage.Warning); }

                // testFinished is also set in the catch block, so a caller polling it sees
                // completion even after an exception.
                testFinished = true;

            }
            
            catch (Exception Ex)
            {
                testFinished = true;
                // Any exception aborts the remaining steps and is reported in the log with the "S1
                // :" prefix.
                textBoxDataDiag.Add("S1 :" + Ex.Message);
            }
        }

        //Инициализация MessageBox
        MessageBoxEx msgBox = MessageBoxExManager.CreateMessageBox("new");
        private MessageBoxExButton btnYes = new MessageBoxExButton();
        private MessageBoxExButton btnNo = new MessageBoxExButton();

	//Функция по заполненю капчей

        private string CapchaDownload(string downloadString, int sleepTime, int sleepTimeMin, string connectIndicator, string spamIndicator, string spamIndicator2)
        {
            // Retries a GET until one of three things happens: it gets a page containing
            // connectIndicator, it gets an unclassified error, or 10 attempts are used. Blocking
            // or spam responses pause the loop until continueTest is called.
            bool reTry = true;
            string htmlres = "";

            int reTryCount = 0;
            while (reTry)
            {
               
                reTryCount++;
                // The counter is checked right after the increment, so at most 10 requests are
                // sent.
                if (reTryCount > 10) break;
                
                // Blocks here while a captcha pause is pending.
                waitHandleCapcha.WaitOne();
                Thread.Sleep(sleepTime);

                HttpWebRequest request;
                request = (HttpWebRequest)WebRequest.Create(downloadString);
                request.UserAgent = configList["user_agent"];

                request.Headers.Remove(HttpRequestHeader.Cookie);
                request.Headers.Add(HttpRequestHeader.Cookie, textBoxCoo);
                try
                {

                    WebResponse response = request.GetResponse();
                    Stream dataStreamIp = response.GetResponseStream();
                    StreamReader readerIp = new StreamReader(dataStreamIp);
                    htmlres = readerIp.ReadToEnd();

                    readerIp.Close();
                    dataStreamIp.Close();
                    response.Close();

                }
                catch (Exception ex)
                {
                    // Error responses are closed, then classified by searching the exception
                    // message for a status code. Anything unrecognized becomes ERROR 000.
                    if (ex is WebException && ((WebException)ex).Response != null) ((WebException)ex).Response.Close();
                if (ex.Message.Contains("503")) htmlres = "ERROR 503";
                    else if (ex.Message.Contains("403")) htmlres = "ERROR 403";
                    else if (ex.Message.Contains("999")) htmlres = "ERROR 999";
                    else htmlres = "ERROR 000";

                }

                // The empty-string check is needed because Contains("") is true for any page.
                // Without it, a missing indicator would mark every response as spam.
                if ((htmlres.Contains(spamIndicator)) && (spamIndicator != "")) htmlres = "ERROR 007";
                if ((htmlres.Contains(spamIndicator2)) && (spamIndicator2 != "")) htmlres = "ERROR 007";

                // 503, 403, 999 and spam pages always pause. On attempts 6 to 9, a page lacking
                // connectIndicator also pauses, while on attempts 1 to 5 it is simply retried. If
                // connectIndicator is empty, the first response that is not a blocking or ERROR
                // 000 result ends the loop.
                if ( (htmlres == "ERROR 503") || (htmlres == "ERROR 403") || (htmlres == "ERROR 999") || (htmlres == "ERROR 007") || ((reTryCount > 5) && (reTryCount < 10) && !htmlres.Contains(connectIndicator)) )
                {
                    waitHandleCapcha.Reset();
                    capchaUrl = downloadString;
                    capchaRaised = true;
                }
                else if (htmlres == "ERROR 000") reTry = false;
                
                //Не повторять попыток, если сработал connectIndicator
                else if (htmlres.Contains(connectIndicator)) reTry = false;
            }

            bool connected = htmlres.Contains(connectIndicator);
            // Returns the last page body or an "ERROR nnn" string. After 10 attempts, this is
            // whatever the tenth attempt produced.
            return htmlres;
        }
       


    }


}
