/*
 * Handles the main ribbon window's startup and link navigation. On each activation it reads XML
 * settings into configList. Only the first time, it also fills the galleries, loads caches and
 * bases, starts timers and may launch an auto test. goLink is the hub for clicked result links: it
 * either passes a link to the system browser or downloads the page into the editor, saving the
 * earlier RTF for the Back button and starting BackgroundWorker stages. Worker threads reach the
 * UI through the Dispatcher.Invoke helpers, which end in addHyperlinkDirect and addBlock.
 * copyRTFDirect and pasteRTFDirect share one stream and must be called in that order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using Microsoft.Windows.Controls.Ribbon;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml;
using NorriVo;

using System.Web;

namespace NorlaLia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IMRUClient
    {
        /// <summary>
        /// Runs on every activation, not only at startup. It re-reads config/config.xml each time
        /// so edited settings take effect. The one-time work (font lists, timers, domain and mode
        /// galleries, synonym and spelling bases, caches, auto test) is gated by
        /// firstTimeActivated, which is cleared only at the very end.
        /// </summary>
        private void RibbonWindow_Activated(object sender, EventArgs e)
        {
            // Загружаем конфигурационный файл
            XmlDocument xd = new XmlDocument();
            // A missing or malformed file is swallowed, so xd stays empty, no confelem nodes are
            // found and configList ends up empty. The checks below then keep their current values
            // or fall back to built-in colors.
            try { xd.Load(appDir + ("config/config.xml")); }
            catch { }

            // Чтение конфигурации
            XmlNodeList confElems = xd.GetElementsByTagName("confelem");

            // Cleared before refilling so that keys from an earlier activation do not linger.
            configList.Clear();

            for (int i = 0; i < confElems.Count; i++)
            {
                // Each confelem must carry an SSN attribute, which becomes the key, with the
                // element's inner text as the value. Without the attribute GetNamedItem returns
                // null and this line throws out of the handler.
                configList.Add(confElems.Item(i).Attributes.GetNamedItem("SSN").InnerText, confElems.Item(i).InnerText);
            }

            // Если первая загрузка
            if (firstTimeActivated)
            {
                // Перемещаем значения шрифтов в object и загружаем значения в отдельный array
                for (int i = 0; i < comboBoxFont3.Items.Count; i++)
                {
                    // Copies the font names and sizes currently listed in the ribbon combo boxes
                    // into plain string lists, once.
                    fontFamilyList.Add(comboBoxFont3.Items[i].ToString());
                }

                for (int i = 0; i < comboBoxFontSize3.Items.Count; i++)
                {
                    fontSizeList.Add(comboBoxFontSize3.Items[i].ToString());
                }

                // Запуск теста для всегда включенной подсветки
                myTimerAllwaysOn.Tick += new EventHandler(highlightTimer);
                // Both timers use an interval of 100. Their Tick handlers are attached only on the
                // first activation, so later activations do not attach highlightTimer or
                // stageTimer a second time.
                myTimerAllwaysOn.Interval = 100;
                myTimerAllwaysOn.Start();

                // Запуск теста на этапах
                myTimer.Tick += new EventHandler(stageTimer);
                myTimer.Interval = 100;
                myTimer.Start();
            }

            // Если первая загрузка - загрузка доп. конфигурационных файлов
            if (firstTimeActivated)
            {
                myCollection.Add(TextDecorator.DashedUnderline());

                // Загружаем файл с доменами
                try { xd.Load(appDir + ("config/my_sites.xml")); }
                catch { }

                // Чтение из файла с доменами
                confElems = xd.GetElementsByTagName("site");

                // Выгружаем текущие значения из списка доменов
                comboBoxDomains.Items.Clear();

                // Задаем пустое значение в начале
                RibbonGalleryItem noDomainItem = new RibbonGalleryItem();
                // The first gallery entry stands for no domain restriction; the site entries from
                // config/my_sites.xml follow it in file order.
                noDomainItem.Content = "без ограничения";
                comboBoxDomains.Items.Add(noDomainItem);

                // Устанавливаем default главного блока
                if (configList.Keys.Contains("default_domain"))
                    comboBoxDomainsMainParent.Text = configList["default_domain"];

                // Добавляем значения из конфигурационных файлов
                for (int i = 0; i < confElems.Count; i++)
                {
                    comboBoxDomains.Items.Add(confElems.Item(i).InnerText);
                }

                // Загружаем файл с режимами поиска
                XmlDocument xdq = new XmlDocument();
                try { xdq.Load(appDir + ("config/config_modes.xml")); }
                catch { }

                // Выгружаем текущие значения из списка режимов проверки
                confElems = xdq.GetElementsByTagName("confgroup");
                comboBoxMode.Items.Clear();
            
                // Собираем комбинацию текущих параметров проверки (без любого из них режим не совпадет)
                string configListModes = !modeKeys.All(configList.ContainsKey) ? "" : configList["se_sleep_before_request"] 
                                       + configList["se_found_limit"] 
                                       + configList["se_requests_limit"] 
                                       + configList["se_perc"] 
                                       + configList["se_words_in_request"] 
                                       + configList["se_sleep_before_request_for_text"]
                                       + configList["se_found_limit_for_text"]
                                       + configList["se_requests_limit_for_text"]
                                       + configList["se_perc_for_text"]
                                       + configList["se_words_in_request_for_text"]
                                       + configList["lo_words_in_request"]
                                       + configList["lo_words_in_request_for_text"];

                // Collects the joined child texts of one mode group; it is reset after each group.
                string compareValues = "";

            
                //  Добавляем на форму значения возможных сочетаний
                for (int i = 0; i < confElems.Count; i++)
                {
                    // Получение значений из описания группы
                    string[] confSplit = confElems.Item(i).Attributes.GetNamedItem("DESC").InnerText.Split('-');

                    // Получение всех дочерних нод - создание текущего сочетания
                    XmlNodeList confNodes = confElems.Item(i).ChildNodes;
                    for (int ii = 0; ii < confNodes.Count; ii++)
                    {
                        // Child texts are joined in document order, so a group matches only when
                        // its children list the same values in the same order as the keys above.
                        // For example, children "2" and "10" give "210", which equals config
                        // values "2" and "10" joined.
                        compareValues += confNodes.Item(ii).InnerText;
                    }

                    // Добавляем в выпадающее меню
                    comboBoxMode.Items.Add(confSplit[0]);

                    // Если текущие режимы поиска совпадают - выбираем его
                    if (configListModes == compareValues)
                        comboBoxModeMainParent.Text = confSplit[0];

                    // Обнуляем строку сочетаний
                    compareValues = "";
                }

                // When no group matched, the mode field falls back to the custom-mode label.
                if (comboBoxModeMainParent.Text == "")
                    comboBoxModeMainParent.Text = "Пользовательский";

                // Загружаем список синонимов + диактрических знаков
                synBase = SynMethods.LoadSyns(appDir);
                // Word-form synonyms are appended after the base synonyms, so LoadSyns entries
                // come first in synBase.
                synBase.AddRange(SynMethods.LoadSynsForms(appDir));

                // Загружаем список слов с диактрическими знаками +слов подходящих по спеллчекеру
                spellBase = SynMethods.LoadSpell(appDir);
                // User spelling entries are appended after the built-in ones.
                spellBase.AddRange(SynMethods.LoadUserSpell(appDir));
            }

            // Задаем необходимые параметры
            if (configList.Keys.Contains("ignore_perc"))
            {
                ignorePerc = Convert.ToDouble(configList["ignore_perc"]);
            }

            if (configList.Keys.Contains("threads"))
            {
                // The highlight worker count follows the general thread count; both values size
                // the worker arrays that goLink builds.
                threadsXLength = Convert.ToInt32(configList["threads"]);
                threadsXLengthHighlight = threadsXLength;
            }
            
            if (configList.Keys.Contains("debug_mode") && configList["debug_mode"] == "on")
            {
                // The developer tab is only ever made visible here; setting debug_mode to another
                // value later does not hide it again.
                DevTab.Visibility = Visibility.Visible;
            }

            // Кодировка страниц
            if (configList.Keys.Contains("default_encoding"))
            {
                defEncoding = configList["default_encoding"];
            }

            if (configList.Keys.Contains("auto_test"))
            {
                autoTestEnabled = configList["auto_test"];
            }

            // Таймаут для соединений
            if (configList.Keys.Contains("Timeout"))
            {
                timeout = Convert.ToInt32(configList["Timeout"]);
            }

            // Таймаут на чтение страницы
            if (configList.Keys.Contains("ReadWriteTimeout"))
            {
                readWriteTimeout = Convert.ToInt32(configList["ReadWriteTimeout"]);
            }

            // Многоцветная подсветка
            if (configList.Keys.Contains("multi_color_hightlight"))
            {
                multiHightlight = configList["multi_color_hightlight"];
            }

            if (configList.Keys.Contains("highlight_color"))
            {
                // ColorConverter accepts color names or hex forms such as "#FF0000"; a value it
                // cannot parse throws.
                highlightColor = new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color"]));
            }

            if (configList.Keys.Contains("highlight_color_multiple"))
            {
                highlightColorMultiple = new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_multiple"]));
            }

            if (configList.Keys.Contains("highlight_color_other"))
            {
                highlightColorOther = new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_other"]));
            }

            // Второе поколение - настраиваемые цвета
            intersiteHighlightListColor2.Clear();
            // The list is cleared and refilled on every activation, so it always holds exactly
            // five brushes for slots 1 to 5 in order. Each brush comes from the config or defaults
            // to Blue, Green, Orange, Salmon and Tan respectively.
            if (configList.Keys.Contains("highlight_color_1"))
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_1"])));
            }
            else
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush(Colors.Blue));
            }

            if (configList.Keys.Contains("highlight_color_2"))
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_2"])));
            }
            else
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush(Colors.Green));
            }

            if (configList.Keys.Contains("highlight_color_3"))
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_3"])));
            }
            else
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush(Colors.Orange));
            }

            if (configList.Keys.Contains("highlight_color_4"))
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_4"])));
            }
            else
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush(Colors.Salmon));
            }

            if (configList.Keys.Contains("highlight_color_5"))
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush((Color)myColorConverter.ConvertFrom(configList["highlight_color_5"])));
            }
            else
            {
                intersiteHighlightListColor2.Add(new SolidColorBrush(Colors.Tan));
            }

            // Обновляем заголовок
            this.Title = "Плагиата.НЕТ " + Assembly.GetExecutingAssembly().GetName().Version + " - " + openedFile;

            // Загружаем cash in first time only
            if (firstTimeActivated)
            {
                // Cache and base files are read only once; later activations do not reload them.
                LoadSeCash();
                LoadMirrors();
                LoadLocalBase();
                LoadRemoteBase();

                // The MD5 of the editor's RTF at startup is the baseline that ConfirmCloseDocument
                // compares against to detect unsaved changes.
                initialStateModes[0] = MyMD5.getMd5Hash(getRTF(richTextBox1));
            }

            // Если первая загрузка и включено автосканирование - запускаем новую тему
            if (firstTimeActivated & autoTestEnabled == "on")
            {
                // Reached only on the first activation with auto_test set to "on". bgThreadTest
                // runs on a lowest-priority background thread, which does not keep the process
                // alive after the window closes.
                t2 = new Thread(bgThreadTest);
                t2.IsBackground = true;
                t2.Priority = ThreadPriority.Lowest;
                t2.Start();

                buttonSkipCheck.Visibility = Visibility.Visible;
            }

            // Выставляем, что уже запускался
            firstTimeActivated = false;
        }


        /// <summary>
        /// Rebuilds seCashList from cash/se_result_cash.xml next to the running assembly. Each
        /// request element's SSN becomes a key mapped to the inner texts of all its child nodes, in
        /// order. If the file cannot be loaded, the list is simply left empty.
        /// </summary>
        public void LoadSeCash()
        {
            // Директория файла из кэша
            string filename = Assembly.GetAssembly(typeof(MainWindow)).Location;
            // Directory of the running assembly with a trailing '/' so relative file names can be
            // appended.
            string directory = Path.GetDirectoryName(filename) + "/";

            XmlDocument xd = new XmlDocument();
            XmlNodeList requests = null;

            // Try load if file exists
            try
            {
                xd.Load(directory + "cash/se_result_cash.xml");
            }
            catch
            {
            }

            requests = xd.GetElementsByTagName("request");

            // Fill request cash list
            seCashList.Clear();
            for (int i = 0; i < requests.Count; i++)
            {
                XmlNodeList sites = requests.Item(i).ChildNodes;
                List<string> sitesNames = new List<string>();

                for (int ii = 0; ii < sites.Count; ii++)
                {
                    // Every child node counts, whatever its tag; UpdateSeCash writes these
                    // children as site elements.
                    sitesNames.Add(requests.Item(i).ChildNodes[ii].InnerText);
                }

                seCashList.Add(requests.Item(i).Attributes.GetNamedItem("SSN").InnerText, sitesNames);
            }
        }

        /// <summary>
        /// Rebuilds localBaseList from config/localbase.xml. An entry naming an existing directory
        /// contributes only the files directly inside it, not those in subdirectories. Any other
        /// entry is added exactly as written, even if no such file exists. IsOpenableLink later
        /// accepts exactly these strings.
        /// </summary>
        public void LoadLocalBase()
        {
            // Директория файла из кэша
            string filename = Assembly.GetAssembly(typeof(MainWindow)).Location;
            string directory = Path.GetDirectoryName(filename) + "/";

            // Загружаем конфигурационный файл
            XmlDocument xd = new XmlDocument();
            try { xd.Load(directory + ("config/localbase.xml")); }
            catch { }

            // Чтение конфигурации
            XmlNodeList confElems = xd.GetElementsByTagName("lbelem");

            localBaseList.Clear();

            for (int i = 0; i < confElems.Count; i++)
            {
                // Проверяем - это файл или директория?
                if (Directory.Exists(confElems[i].InnerText))
                {
                    // String contained path to directory
                    string[] files = Directory.GetFiles(confElems[i].InnerText);

                    foreach (string s in files)
                    {
                        // Here s is that file
                        localBaseList.Add(s);
                    }
                }
                else
                {
                    localBaseList.Add(confElems[i].InnerText);
                }
            }
        }

        /// <summary>
        /// Fills three lists in step, one item per confelem: the entry text, its DESC and its TEXT
        /// attribute. The lists share indexes, and h_Click relies on this to map a description back
        /// to its TEXT.
        /// </summary>
        public void LoadRemoteBase()
        {
            // Директория файла из кэша
            string filename = Assembly.GetAssembly(typeof(MainWindow)).Location;
            string directory = Path.GetDirectoryName(filename) + "/";

            // Загружаем конфигурационный файл
            XmlDocument xd = new XmlDocument();
            try { xd.Load(directory + ("config/remotebase.xml")); }
            catch { }

            // Чтение конфигурации
            XmlNodeList confElems = xd.GetElementsByTagName("confelem");

            remoteBaseList.Clear();
            remoteBaseListDesc.Clear();
            remoteBaseListText.Clear();

            for (int i = 0; i < confElems.Count; i++)
            {
                remoteBaseList.Add(confElems[i].InnerText);
                // Every confelem must carry both DESC and TEXT. Only the Load call is guarded, so
                // a missing attribute throws here.
                remoteBaseListDesc.Add(confElems.Item(i).Attributes.GetNamedItem("DESC").InnerText); // descriptions
                remoteBaseListText.Add(confElems.Item(i).Attributes.GetNamedItem("TEXT").InnerText); // site text for hightlight
            }
        }

        /// <summary>
        /// Rebuilds MirrorsList from config/mirrors.xml, with one inner list per group element
        /// holding that group's child texts in order.
        /// </summary>
        public void LoadMirrors()
        {
            // Директория файла из кэша
            string filename = Assembly.GetAssembly(typeof(MainWindow)).Location;
            string directory = Path.GetDirectoryName(filename) + "/";

            // SE array
            XmlDocument xd = new XmlDocument();
            XmlNodeList groupElem = xd.GetElementsByTagName("group");

            try
            {
                xd.Load(directory + "config/mirrors.xml");
            }
            catch
            {

            }

            // Cleared before refilling so groups are not duplicated across calls.
            MirrorsList.Clear();

            for (int i = 0; i < groupElem.Count; i++)
            {
                List<string> mirList = new List<string>();
                for (int ii = 0; ii < groupElem.Item(i).ChildNodes.Count; ii++)
                {
                    mirList.Add(groupElem.Item(i).ChildNodes[ii].InnerText);
                }
                MirrorsList.Add(mirList);
            }
        }

        /// <summary>
        /// Merges newSeCashList into cash/se_result_cash.xml. Any stored request with the same SSN
        /// is removed, then each new entry is appended with a TIME attribute and one site element
        /// per stored value.
        /// </summary>
        public void UpdateSeCash()
        {
            // Обновление только есть что обновлять
            try
            {
                // With nothing new, the file is not read or written at all.
                if (newSeCashList.Count > 0)
                {
                    // Read current xml se_result_cash
                    XmlDocument xdq = new XmlDocument();

                    // Try load if file exists
                    try
                    {
                        xdq.Load(appDir + "cash/se_result_cash.xml");
                    }
                    catch
                    {

                    }

                    // Current handler (a missing cache file gets its root element)
                    XmlElement root = xdq.DocumentElement;
                    // A file that could not be loaded leaves the document without a root, so a
                    // "cash" root is created to hold the new requests.
                    if (root == null) root = (XmlElement)xdq.AppendChild(xdq.CreateElement("cash"));

                    // Find requests in cash to remove if exists
                    XmlNodeList requests = xdq.GetElementsByTagName("request");

                    // GetElementsByTagName returns a live list, so removing a node shifts later
                    // ones down. The i-- makes the next pass re-examine the same index. For
                    // example, with A, B, C where A matches, A is removed, i returns to 0 and B,
                    // now at index 0, is checked next.
                    for (int i = 0; i < requests.Count; i++)
                    {
                        for (int ii = 0; ii < newSeCashList.Count; ii++)
                        {
                            if (requests.Item(i).Attributes.GetNamedItem("SSN").InnerText == newSeCashList.Keys[ii])
                            {
                                root.RemoveChild(requests.Item(i));
                                i--;
                                break;
                            }
                        }
                    }

                    // Update request
                    for (int i = 0; i < newSeCashList.Count; i++)
                    {
                        // Новая запись
                        XmlNode xdqnode = xdq.CreateNode(XmlNodeType.Element, "request", null);

                        // За запись время
                        XmlAttribute xdqnodeAttrib = xdq.CreateAttribute("SSN");
                        xdqnodeAttrib.InnerText = newSeCashList.Keys[i];
                        xdqnode.Attributes.Append(xdqnodeAttrib);
                        xdqnodeAttrib = xdq.CreateAttribute("TIME");
                        DateTime d = System.DateTime.Now;
                        // TIME holds a Windows file time, a count of 100-nanosecond intervals in
                        // UTC.
                        xdqnodeAttrib.InnerText = d.ToFileTime().ToString();
                        xdqnode.Attributes.Append(xdqnodeAttrib);

                        // Запись для сайтов
                        for (int ii = 0; ii < newSeCashList.Values[i].Count; ii++)
                        {
                            XmlNode xdqnodesub = xdq.CreateNode(XmlNodeType.Element, "site", null);
                            xdqnodesub.InnerText = newSeCashList.Values[i][ii];
                            xdqnode.AppendChild(xdqnodesub);
                        }

                        root.AppendChild(xdqnode);
                    }

                    // A failure here or anywhere above lands in the outer catch and leaves the
                    // file as it was; newSeCashList is not cleared by this method.
                    xdq.Save(appDir + "cash/se_result_cash.xml");
                }
            }
            catch
            {
                // Do not update cash then
            }
        }

        /// <summary>
        /// Spins before signalling. i starts at 1000 and each pass subtracts 2 and then adds 1, a
        /// net −1, so the loop runs 1000 times. It then sets allDone so a thread waiting on it can
        /// continue.
        /// </summary>
        private void myReadCallback(IAsyncResult result)
        {
            for (int i = 1000; i > 0; i++)
            {
                i = i - 2;
            }
            allDone.Set();
        }

        /// <summary>
        /// Restores the text saved in documentRtf before the first followed link.
        /// </summary>
        private void ribbonButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // Back results
            if (isUrlTest)
            {
                grid2.Visibility = Visibility.Visible;
                // In URL test mode the result grid is shown again and its old output cleared.
                richTextResult.Document.Blocks.Clear();
            }

            // Back text
            ribbonButtonBack.IsEnabled = false;

            // GO TO PREVIOUS TEXT
            TextRange rangeBack = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            
            // Load saved RTF text
            MemoryStream streamBackRTF = new System.IO.MemoryStream(Encoding.Default.GetBytes(documentRtf));
            // documentRtf is turned into bytes with Encoding.Default and loaded as RTF, replacing
            // the whole editor content.
            rangeBack.Load(streamBackRTF, DataFormats.Rtf);
            
            // Leaves external URL check mode. Back is disabled above, so the next goLink saves the
            // editor's RTF again.
            isExternalCheckUrl = false;
        }

        /// <summary>
        /// Either opens the link in a browser or loads its page into the editor. In editor mode it
        /// can start either a full URL check or only the highlight workers.
        /// </summary>
        private void goLink(string link)
        {
            // In browser mode the link is handed to the shell only if IsOpenableLink accepts it;
            // otherwise, or on any failure, a message is shown.
            if (ribbonRadioButtonBrowser.IsChecked == true && ribbonRadioButtonBrowser.IsChecked != null)
            {
                try
                {
                    if (IsOpenableLink(link))
                        Process.Start(link);
                    else
                        MessageBox.Show("Не удается открыть браузер");
                }
                catch { MessageBox.Show("Не удается открыть браузер"); }
            }
            else
            {
                // A visible search button serves as the idle signal; otherwise navigation is
                // refused. The editor's RTF is saved to documentRtf only while Back is disabled,
                // that is before the first followed link, so Back returns to the original text
                // rather than an intermediate page.
                if (ribbonButtonSearch.Visibility == Visibility.Visible)
                {
                    // DISABLE SAVE CURRENT TEXT IF IT IS FIRST LINK!!!
                    if (!ribbonButtonBack.IsEnabled)
                    {
                        // rich text as RTF
                        documentRtf = getRTF(richTextBox1);
                    }

                    // Get text from link
                    try
                    {
                        CGWebClient cgWebClient = new CGWebClient();
                        // The downloaded page is decoded through SmartFixEncoding with
                        // defEncoding, then tags are stripped and line feeds removed; carriage
                        // returns are left in place.
                        mainTextClean = HtmlRemoval.SmartFixEncoding(cgWebClient.DownloadString(link), defEncoding);

                        // Чистка от тегов
                        mainTextClean = HtmlRemoval.StripTagsRegex(mainTextClean);

                        // Чистка от переносов строк
                        mainTextClean = mainTextClean.Replace("\n", "");

                        if (isUrlTest)
                        {
                            try
                            {
                                // In URL test mode the comparison text comes from mainTextList
                                // under linkDependecy. If that lookup fails, a message is shown
                                // and mainText keeps its previous value.
                                mainText = mainTextList[linkDependecy];
                            }
                            catch
                            {
                                MessageBox.Show("Текст с сайта не удалось загрузить: " + linkDependecy);
                            }
                        }
                        else
                        {
                            TextRange rangeText = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
                            // Otherwise the current editor text is captured before the editor is
                            // cleared.
                            mainText = rangeText.Text;
                        }

                        richTextBox1.Document.Blocks.Clear();

                        // A link ending in ".rtf" has its cleaned text loaded as RTF; any other
                        // link is appended as plain text.
                        if (link.EndsWith(".rtf"))
                        {
                            TextRange rangeText = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
                            System.IO.MemoryStream streamText = new System.IO.MemoryStream(Encoding.Default.GetBytes(mainTextClean));
                            rangeText.Load(streamText, DataFormats.Rtf);
                        }
                        else
                        {
                            richTextBox1.AppendText(mainTextClean);
                        }

                        // Save text to temp rtf field text and to highlight
                        copyRTFDirect(richTextBox1);
                        // Copies the new editor content into richTextBoxTempDocArray[0]. The copy
                        // must come first because paste reads and then disposes the stream that
                        // copy fills.
                        pasteRTFDirect(richTextBoxTempDocArray[0]);

                        testText = GetTextFixed(richTextBox1);

                        if (isUrlTest)
                        {
                            // Add highlight for external check
                            grid2.Visibility = Visibility.Hidden;
                            richTextResult.Document.Blocks.Clear();
                            // Starts a full URL check: it resets the flags and finish counters and
                            // builds fresh workers.
                            saveDT = System.DateTime.Now;
                            isReCheck = false;
                            isExternalCheck = false;
                            isReCheck = false;
                            isExternalCheckUrl = true;
                            DisableInterface();
                            comboBoxDomain = comboBoxDomainsMainParent.Text;
                            richTextResult.Document.Blocks.Clear();
                            threads0Finished = 0;
                            threads1Finished = 0;
                            threads2Finished = 0;
                            threads3Finished = 0;
                            threads4Finished = 0;
                            
                            // BG BLOCK
                            workersStage1 = new BackgroundWorker[threadsXLength];
                            // Each stage gets threadsXLength workers and the highlight stage gets
                            // threadsXLengthHighlight, using the counts read at activation.
                            workersStage2 = new BackgroundWorker[threadsXLength];
                            workersStage3 = new BackgroundWorker[threadsXLength];
                            workersHighlight = new BackgroundWorker[threadsXLengthHighlight];
                            highlightCounter = 0;

                            for (int ii = 0; ii < threadsXLength; ii++)
                            {
                                // STAGE 1
                                workersStage1[ii] = new BackgroundWorker();
                                workersStage1[ii].WorkerReportsProgress = true;
                                workersStage1[ii].WorkerSupportsCancellation = true;
                                workersStage1[ii].DoWork += new DoWorkEventHandler(bgThreadMain1);
                                // Stage workers are only wired here, not started.
                                workersStage1[ii].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress1);

                                // STAGE 2
                                workersStage2[ii] = new BackgroundWorker();
                                workersStage2[ii].WorkerReportsProgress = true;
                                workersStage2[ii].WorkerSupportsCancellation = true;
                                workersStage2[ii].DoWork += new DoWorkEventHandler(bgThreadMain2);
                                workersStage2[ii].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress2);

                                // STAGE 3
                                workersStage3[ii] = new BackgroundWorker();
                                workersStage3[ii].WorkerReportsProgress = true;
                                workersStage3[ii].WorkerSupportsCancellation = true;
                                workersStage3[ii].DoWork += new DoWorkEventHandler(bgThreadMain3);
                                workersStage3[ii].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress3);
                            }

                            // REMOTE BASE
                            for (int ii = 0; ii < threadsXLengthHighlight; ii++)
                            {
                                // STAGE HIGHLIGHT
                                workersHighlight[ii] = new BackgroundWorker();
                                workersHighlight[ii].WorkerReportsProgress = true;
                                workersHighlight[ii].WorkerSupportsCancellation = true;
                                workersHighlight[ii].DoWork += new DoWorkEventHandler(bgThreadMain4);
                                workersHighlight[ii].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress4);
                            }

                            // Include REMOTE
                            workerStep3Remote = new BackgroundWorker();
                            workerStep3Remote.WorkerReportsProgress = true;
                            workerStep3Remote.WorkerSupportsCancellation = true;
                            workerStep3Remote.DoWork += new DoWorkEventHandler(bgThreadMain3Remote);
                            workerStep3Remote.ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress0);

                            // 2 WOKER для синхронного запуска сканирования
                            worker = new BackgroundWorker();
                            worker.WorkerReportsProgress = true;
                            worker.WorkerSupportsCancellation = true;
                            worker.DoWork += new DoWorkEventHandler(bgThreadPrepair);
                            worker.ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress0);
                            // Only this preparation worker is started: bgThreadPrepair does the
                            // work, and its completion raises bgThreadStart1.
                            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgThreadStart1);

                            // запускаем воркера
                            worker.RunWorkerAsync();
                        }
                        else
                        {
                            // start highlight unique links
                            isReCheck = false;
                            isExternalCheck = true;
                            threads4Finished = 0;
                            highlightCounter = 0;

                            // Outside URL test mode, only the highlight workers are rebuilt and
                            // started, each receiving its index ii as the argument. This writes
                            // into the existing workersHighlight array, so it must already hold at
                            // least threadsXLengthHighlight slots.
                            for (int ii = 0; ii < threadsXLengthHighlight; ii++)
                            {
                                // STAGE HIGHLIGHT
                                workersHighlight[ii] = new BackgroundWorker();
                                workersHighlight[ii].WorkerReportsProgress = true;
                                workersHighlight[ii].WorkerSupportsCancellation = true;
                                workersHighlight[ii].DoWork += new DoWorkEventHandler(bgThreadMain4);
                                workersHighlight[ii].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress4);
                                workersHighlight[ii].RunWorkerAsync(ii);
                            }
                        }

                        // Request Warning
                        if (configList["smart_analizer"] == "on" & !link.StartsWith("http://plagxml") & configList["smart_analizer_warning"] == "on" & intersiteHighlightList.Count > 0)
                            MessageBox.Show("Внимание, при анализе страниц используется шаблон для исключения меню и служебного текста: " + configList["smart_analizer_pattern"]);
                    }
                    catch (Exception ex)
                    {
                        // On any failure the editor shows the link and the exception message
                        // instead of page text.
                        mainTextClean = "Ошибка подключения к сайту (" + link + "):\r\n" + ex.Message;

                        richTextBox1.Document.Blocks.Clear();
                        richTextBox1.AppendText(mainTextClean);
                    }

                    // AFTER FIRST LINK ENABLE BACK
                    ribbonButtonBack.IsEnabled = true;
                }
                else
                {
                    // Navigation is refused while a check is running.
                    MessageBox.Show("Для перехода по ссылке дождитесь окончания текущего задания");
                }
            }
        }

        private bool IsOpenableLink(string link)
        {
            if (string.IsNullOrEmpty(link))
                return false;

            Uri uri;
            if (Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return true;

            // Файлы локальной базы
            return localBaseList.Contains(link);
        }

        private void h_Click(object sender, RoutedEventArgs e)
        {
            // Uses the clicked Run's text as the link. This works because addHyperlinkDirect
            // builds the hyperlink's Run from the link string itself.
            string link = ((System.Windows.Documents.Run)e.Source).Text;

            // Convert remote base ID to text link
            if (link.StartsWith("База"))
            {
                // For "База " entries, the description is the text between that prefix and the
                // first comma, and the id is everything after the first '#'. For example, "База
                // Alpha, #42" becomes Alpha's TEXT plus "&id=42". The text must contain a comma.
                // If no description matches, the link is left unchanged.
                string dbaseCutted = link.Replace("База ", "");
                dbaseCutted = dbaseCutted.Substring(0, dbaseCutted.IndexOf(','));
                for (int i = 0; i < remoteBaseListDesc.Count; i++)
                {
                    if (remoteBaseListDesc[i] == dbaseCutted)
                    {
                        link = remoteBaseListText[i] + "&id=" + link.Substring(link.IndexOf('#') + 1);
                        break;
                    }
                }
            }

            goLink(link);
        }

        /// <summary>
        /// Returns whether closing may proceed, offering to save first when the editor's RTF
        /// differs from the startup baseline.
        /// </summary>
        private bool ConfirmCloseDocument(string question, string reason)
        {
            bool allowClose = true;
            // Raising these clicks restores the pre-link text and leaves URL test mode, so the
            // hash is taken over the user's own document.
            if (ribbonButtonBack.IsEnabled) { ribbonButtonBack.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent)); }
            if (isUrlTest) { ribbonButtonTextMode.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent)); }

            try // если html или анализ не открыт то вылетает ошибка и ответ берется только из rtf
            {
                // An unchanged hash returns true without asking. Yes saves and allows closing, No
                // allows closing without saving, and Cancel returns false.
                if (this.initialStateModes[0] != MyMD5.getMd5Hash(getRTF(richTextBox1)))
                {
                    MessageBoxResult result = MessageBox.Show("Текст в файле был изменен.  "+question, "Сохранить изменения?", MessageBoxButton.YesNoCancel);

                    if (result == MessageBoxResult.Yes)
                    {
                        // openedFile equal to "Новый документ" marks a document never saved, so
                        // Save As is used instead.
                        if (openedFile != "Новый документ") { SaveMethod(); }
                        else { 
                            SaveAsMethod(); }

                        allowClose = true;
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        allowClose = false;
                    }
                }

                return allowClose;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
            // After any exception is shown, closing is allowed.
            return true;
        }

        /// <summary>
        /// Shows the captcha form on the UI thread for url and stores the resulting cookie in
        /// cookieNew.
        /// </summary>
        private void raiseCapchaNew(Window target, string url)
        {
            // Dispatcher.Invoke blocks the calling thread until the delegate, including the modal
            // dialog, has finished.
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // While one captcha dialog is open, a further call returns at once without
                    // opening another.
                    if (!anotherCapcha)
                    {
                        // waitHandleCapcha is reset before the dialog and set after it, so threads
                        // waiting on it resume only once cookieNew has been assigned.
                        waitHandleCapcha.Reset();
                        anotherCapcha = true;

                        // Another put
                        FormCapcha formCapcha = new FormCapcha();
                        formCapcha.NavigateWebBrowser(url);

                        if (formCapcha.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            cookieNew = formCapcha.GetCookie();
                        }
                        else
                        {
                            // A cancelled dialog stores the literal string "null", not a null
                            // reference.
                            cookieNew = "null";
                        }

                        anotherCapcha = false;
                        waitHandleCapcha.Set();
                    }
                    return;
                }
            ));
        }

        /// <summary>
        /// These setters run synchronously on the control's dispatcher so background workers can
        /// update UI controls; the caller waits until the value is applied.
        /// </summary>
        private void SetProgressBar(ProgressBar target, int integer)
        {
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    target.Value = integer;
                    return;
                }
            ));
        }

        private void SetEnabled(Control target, bool isEnabled)
        {
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    target.IsEnabled = isEnabled;
                    return;
                }
            ));
        }

        private void SetProgressBarMax(ProgressBar target, int integer)
        {
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    target.Maximum = integer;
                    return;
                }
            ));
        }

        /// <summary>
        /// Prepends text by reassigning range.Text, which replaces the whole document with plain
        /// text, so existing formatting and hyperlinks are lost.
        /// </summary>
        public void addText(RichTextBox target, string text)
        {
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    TextRange range = new TextRange(target.Document.ContentStart, target.Document.ContentEnd);
                    range.Text = text + range.Text;
                    return;
                }
            ));
        }

        /// <summary>
        /// Adds a plain paragraph with no hyperlink by passing an empty link; null text is ignored.
        /// </summary>
        private void addSmallText(RichTextBox rt, string text)
        {
            this.Dispatcher.Invoke((ThreadStart)delegate()
            {
                if (text != null)
                    addHyperlinkDirect(rt, text, "");
            });
        }

        /// <summary>
        /// Both text and link must be non-null; &amp; evaluates both checks either way.
        /// </summary>
        private void addHyperlink(RichTextBox rt, string text, string link)
        {
            this.Dispatcher.Invoke((ThreadStart)delegate()
            {
                if (text != null & link != null)
                    addHyperlinkDirect(rt, text, link);
            });
        }

        /// <summary>
        /// Must run on the UI thread; worker threads reach it through addSmallText or addHyperlink.
        /// </summary>
        private void addHyperlinkDirect(RichTextBox rt, string text, string link)
        {
            // The hyperlink's Run holds the link itself, which is the text h_Click later reads
            // back.
            Paragraph p = new Paragraph();

            // Create a Run of text with link style to server as anhor text for Hyperlink.
            Run r = new Run(link);

            // Create the Hyperlink.
            Hyperlink myHyperlink = new Hyperlink(r);

            // Handle the Click event.

            myHyperlink.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(h_Click);

            // Set cursor to hand
            myHyperlink.Cursor = System.Windows.Input.Cursors.Hand;
            myHyperlink.Foreground = Brushes.Black;

            // Add the Hyperlink to a new paragraph.
            p.Inlines.Add(text);
            // With an empty link only the plain text is added, and the hyperlink built above is
            // left unused.
            if (link != "")
            {
                p.Inlines.Add(myHyperlink);
            }

            // Remove paragraph margins.
            p.Margin = new Thickness(0);

            // Add the paragraph to the RichTextBox.
            addBlock(rt, p);
        }

        /// <summary>
        /// Appends directly to the document, so it must be called on the UI thread.
        /// </summary>
        public void addBlock(RichTextBox target, Paragraph para)
        {
            target.Document.Blocks.Add(para);
        }

        public void addBlockBefore(RichTextBox target, Paragraph para)
        {
            // Inserts above the current first block, so each new big heading appears at the top,
            // ahead of earlier output.
            target.Document.Blocks.InsertBefore(target.Document.Blocks.FirstBlock, para);
        }

        public void addTextBig(RichTextBox target, string text)
        {
            this.Dispatcher.Invoke((ThreadStart)delegate()
            {
                if (text != null)
                    addTextBigDirect(target, text);
            });
        }

        /// <summary>
        /// Builds a 15-unit-size paragraph and puts it first in the document. Any exception while
        /// building or inserting it is swallowed.
        /// </summary>
        public void addTextBigDirect(RichTextBox target, string text)
        {
            try
            {
                Paragraph pB = new Paragraph();

                Run rB = new Run(text);
                rB.FontSize = 15;
                pB.Inlines.Add(rB);

                // Remove paragraph margins.
                pB.Margin = new Thickness(0);

                addBlockBefore(target, pB);
            }
            catch { }
        }

        /// <summary>
        /// Sets the label's content synchronously on its dispatcher.
        /// </summary>
        public void setText(System.Windows.Controls.Label target, string text)
        {
            // Tell the case to modify a target and return nothing
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    target.Content = text;
                    return;
                }
            ));
        }

        public void setDocWidth(RichTextBox target, int integer)
        {
            // PageWidth is in device-independent units and applies to the whole document.
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate()
                {
                    // Tell the case to modify a target and return nothing
                    target.Document.PageWidth = integer;
                    return;
                }
                ));
        }

        /// <summary>
        /// Replaces streamForRTFCopy with a new MemoryStream holding the target's whole content as
        /// RTF. The stream is left positioned at its end, and pasteRTFDirect must follow before
        /// another copy.
        /// </summary>
        public void copyRTFDirect(RichTextBox target)
        {
            streamForRTFCopy = new System.IO.MemoryStream();

            TextRange range = new TextRange(target.Document.ContentStart, target.Document.ContentEnd);

            range.Save(streamForRTFCopy, DataFormats.Rtf);
        }

        public void pasteRTFDirect(RichTextBox target)
        {
            TextRange range = new TextRange(target.Document.ContentStart, target.Document.ContentEnd);
            // Load reads from the stream's current position; copyRTFDirect left it at the end.
            streamForRTFCopy.Position = 0;
            // Load replaces the target's entire content. The stream is disposed afterwards, so
            // each paste needs a fresh copyRTFDirect.
            range.Load(streamForRTFCopy, DataFormats.Rtf);

            // Need to prevent some abstract errors
            streamForRTFCopy.Dispose();
        }
    }
}
