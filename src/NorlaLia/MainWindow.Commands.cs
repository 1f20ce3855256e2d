/*
 * Implements the ribbon commands of the main window: starting, pausing and stopping the plagiarism
 * search, saving, printing and previewing the text and its results, loading a page, and managing
 * domains, check modes, synonyms and spelling marks. A search builds fresh pools of
 * BackgroundWorker objects for each stage and then starts one preparing worker. In text mode its
 * completion goes to bgThreadStart1; in URL mode it handles the first line of the URL list and a
 * separate worker is wired to bgThreadContinueUrl. Shared fields such as mainText, testText,
 * abortPending, isPause and the worker arrays hold state between the handlers and those background
 * methods. The two mode buttons switch isUrlTest and the visible ribbon groups, which changes how
 * the search, save and print commands behave.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using Microsoft.Windows.Controls.Ribbon;
using NorriVo;
using NorlaLia.PrintPreview;
using NorlaLia.Windows;

namespace NorlaLia
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IMRUClient
    {

        //Поиск в всемирной паутине (потоки)
        private void ribbonButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            //Сброс глобальных таймеров
            saveDT = DateTime.Now;

            //Сброс текущего прогресса
            isReCheck = false;
            // Restart and Search share this handler; the sender's name decides it, and isReCheck
            // keeps the earlier per-site results in URL mode instead of clearing them.
            if (((Microsoft.Windows.Controls.Ribbon.RibbonButton)e.Source).Name == "ribbonButtonRestart") isReCheck = true;

            isExternalCheck = false;
            //Блокировка интерфейса
            DisableInterface();

            //Получение текста из окна и подготовка
            TextRange tr = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            // Any background colour from an earlier highlighting pass is reset to white before the
            // text is read again.
            tr.ApplyPropertyValue(FlowDocument.BackgroundProperty, Brushes.White);
            // mainText takes the plain text of the whole document, while testText comes from
            // GetTextFixed; both are read later by the worker methods.
            mainText = tr.Text;
            testText = GetTextFixed(richTextBox1);
            // The domain is copied to a field here so the background threads use it without
            // touching the combo box.
            comboBoxDomain = comboBoxDomainsMainParent.Text;

            //Сброс совпадений
            richTextResult.Document.Blocks.Clear();

            //КОНФИГУРИРОВАНИЕ МНОГОПОТОКОВОСТИ

            //Сброс завершившихся потоков
            threads0Finished = 0;
            // Each stage counts its finished workers from zero; presumably those counters are
            // compared with the pool size to decide when a stage has ended.
            threads1Finished = 0;
            threads2Finished = 0;
            threads3Finished = 0;
            threads4Finished = 0;

            //Ручное конфигурирование потоков/создание потоков
            int th;
            // Every search builds new pools, so workers from a previous run are dropped rather
            // than reused; each pool has threadsXLength workers sharing the same DoWork and
            // progress handlers.
            workersStage1 = new BackgroundWorker[threadsXLength];
            for (th = 0; th < threadsXLength; th++)
            {
                workersStage1[th] = new BackgroundWorker();
                workersStage1[th].WorkerReportsProgress = true;
                workersStage1[th].WorkerSupportsCancellation = true;
                workersStage1[th].DoWork += new DoWorkEventHandler(bgThreadMain1);
                workersStage1[th].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress1);
            }
            workersStage2 = new BackgroundWorker[threadsXLength];
            for (th = 0; th < threadsXLength; th++)
            {
                workersStage2[th] = new BackgroundWorker();
                workersStage2[th].WorkerReportsProgress = true;
                workersStage2[th].WorkerSupportsCancellation = true;
                workersStage2[th].DoWork += new DoWorkEventHandler(bgThreadMain2);
                workersStage2[th].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress2);
            }
            workersStage3 = new BackgroundWorker[threadsXLength];
            for (th = 0; th < threadsXLength; th++)
            {
                workersStage3[th] = new BackgroundWorker();
                workersStage3[th].WorkerReportsProgress = true;
                workersStage3[th].WorkerSupportsCancellation = true;
                workersStage3[th].DoWork += new DoWorkEventHandler(bgThreadMain3);
                workersStage3[th].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress3);
            }
            int thh;
            // The highlighting pool has its own size, threadsXLengthHighlight, separate from the
            // three search stages.
            workersHighlight = new BackgroundWorker[threadsXLengthHighlight];
            for (thh = 0; thh < threadsXLengthHighlight; thh++)
            {
                workersHighlight[thh] = new BackgroundWorker();
                workersHighlight[thh].WorkerReportsProgress = true;
                workersHighlight[thh].WorkerSupportsCancellation = true;
                workersHighlight[thh].DoWork += new DoWorkEventHandler(bgThreadMain4);
                workersHighlight[thh].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress4);
            }
            // Ten scratch RichTextBox controls per highlighting worker are prepared; undo is
            // turned off, the style is cleared and the font is tiny, so editing them keeps no
            // history. For example, with 4 highlight workers this creates 40 boxes.
            richTextBoxTempDocArray = new RichTextBox[threadsXLengthHighlight * 10];
            for (thh = 0; thh < threadsXLengthHighlight * 10; thh++)
            {
                richTextBoxTempDocArray[thh] = new RichTextBox();
                richTextBoxTempDocArray[thh].UndoLimit = 0;
                richTextBoxTempDocArray[thh].IsUndoEnabled = false;
                richTextBoxTempDocArray[thh].Style = new Style();
                richTextBoxTempDocArray[thh].FontSize = 1;
            }
            // The remote stage 3 worker gets its own DoWork method but reports progress through
            // the shared bgThreadProgress0.
            workerStep3Remote = new BackgroundWorker();
            workerStep3Remote.WorkerReportsProgress = true;
            workerStep3Remote.WorkerSupportsCancellation = true;
            workerStep3Remote.DoWork += new DoWorkEventHandler(bgThreadMain3Remote);
            workerStep3Remote.ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress0);

            // In text mode a single preparing worker runs bgThreadPrepair, and bgThreadStart1
            // begins the search stages when it completes.
            if (!isUrlTest)//Если поиск по документу, то поиск всех совпадений начинается отсуда
            {
                //Запуск потока по отгрузки параметров
                worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(bgThreadPrepair);
                worker.ProgressChanged += new ProgressChangedEventHandler(
                bgThreadProgress0);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                bgThreadStart1);
                worker.RunWorkerAsync();
            }
            else//Если поиск по урлам, то поиск всех совпадений идёт по очереди в bgThreadStart1
            {
                //Сброс синхронизации грида
                linesArrayCounter = 0;
                // The grid rows and the line counter are reset together so that row positions
                // match positions in linesArray.
                rows.Clear();

                //Сброс внутренних переменных
                if (!isReCheck)
                {
                    // A restart keeps siteResult and its ignore list, so only a new search starts
                    // from empty.
                    siteResult.Clear();
                    siteResultIgnoreList.Clear();
                }

                // The URL list is split on CRLF with empty entries dropped; for example,
                // "a\r\n\r\nb" gives two lines, "a" and "b".
                linesArray = textBox1.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);



                //Подготовка Grid
                dataGrid.ItemsSource = rows;
                // The grid opens with one row whose URL, source and text fields are all empty.
                rows.Add(new Person() { URL = null, P = "", Words = "", MainSource = null, MainP = "" });
                dataGrid.ColumnHeaderStyle = this.FindResource("ColumnHeaderStyle") as Style;

                //Подготовки для обработки урлов
                intersiteHighlightList.Clear(); intersiteHighlightListColor.Clear(); checkWordsSitesList.Clear(); mainTextList.Clear();

                dataGrid.Columns[0].Header = "URL страницы";
                dataGrid.Columns[1].Header = "Доля заимствований";
                dataGrid.Columns[2].Header = "Слов в тексте*";
                dataGrid.Columns[3].Header = "Главный источник";
                dataGrid.Columns[4].Header = "Доля главного источника";
                Style myRowStyle = new Style();
                // Clicking a hyperlink in the URL column or the main source column is routed to
                // DG_Hyperlink_Click through this cell style.
                myRowStyle.Setters.Add(new EventSetter(Hyperlink.ClickEvent, new RoutedEventHandler(DG_Hyperlink_Click)));
                dataGrid.Columns[0].CellStyle = myRowStyle;
                dataGrid.Columns[3].CellStyle = myRowStyle;
                //Сброс выделения строки
                dataGrid.SelectionUnit = Microsoft.Windows.Controls.DataGridSelectionUnit.Cell;
                // Columns 1, 2 and 4 get fixed widths. Columns 0 and 3 keep their default widths.
                dataGrid.Columns[1].Width = new Microsoft.Windows.Controls.DataGridLength(120.0);
                dataGrid.Columns[2].Width = new Microsoft.Windows.Controls.DataGridLength(90.0);
                dataGrid.Columns[4].Width = new Microsoft.Windows.Controls.DataGridLength(120.0);

                dataGrid.IsReadOnly = true;


                //Проверка параметров
                if (linesArray.Length <= 0) { EnableInterface(); return; }

                //По итогу считываем первую строку и начинаем искать совпадения в этих параметрах
                worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(bgThreadPrepairUrls);
                worker.ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress0);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgThreadStart1);
                // Only the first URL is passed to the preparing worker. Per the comment above, the
                // remaining lines are taken up one by one from bgThreadStart1.
                worker.RunWorkerAsync(linesArray[0]);

                //Поток собственно обработки
                workerStep4Url = new BackgroundWorker();
                workerStep4Url.WorkerReportsProgress = true;
                workerStep4Url.WorkerSupportsCancellation = true;
                workerStep4Url.DoWork += new DoWorkEventHandler(bgThreadMain4Url);
                workerStep4Url.ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress0);
                workerStep4Url.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                bgThreadContinueUrl);
            }
        }
        /// <summary>
        /// Handles a hyperlink clicked inside a grid cell. It records the URL of the row that holds
        /// the link and then opens the link's own address.
        /// </summary>
        private void DG_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = (Hyperlink)e.OriginalSource;
            DependencyObject dependencyObject = sender as DependencyObject;
            // Walks up the visual tree from the cell until it reaches the DataGridRow, because the
            // row's Item is the Person bound to that line.
            while (dependencyObject != null && !(dependencyObject is Microsoft.Windows.Controls.DataGridRow))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
            var row = (Microsoft.Windows.Controls.DataGridRow)dependencyObject;
            var person = (Person)row.Item;

            // The row's page URL is saved in linkDependecy before navigating, even when the click
            // came from the main source column, so goLink can relate the opened link to its row.
            linkDependecy = person.URL.OriginalString;




            goLink(link.NavigateUri.AbsoluteUri);
        }
        //пауза/продолжить
        private void ribbonButtonPause_Click(object sender, RoutedEventArgs e)
        {
            //Если не в состоянии паузе, то надо поставить паузу
            if (isPause == false)
            {
                // Reset puts the handle into the non-signalled state, so code that waits on it
                // blocks until the next click calls Set.
                waitHandlePause.Reset();
                isPause = true;
            }
            else //То же самое, только наоборот
            {
                waitHandlePause.Set();
                isPause = false;
            }
        }
        //стоп
        private void ribbonButtonStop_Click(object sender, RoutedEventArgs e)
        {
            EnableInterface();
            abortPending = true;
            worker.CancelAsync();
            // CancelAsync only raises CancellationPending on each worker; the DoWork methods must
            // check it and return. Null entries are skipped.
            for (int th = 0; th < threadsXLength; th++)
            {
                if (workersStage1[th] != null)
                    workersStage1[th].CancelAsync();
                if (workersStage2[th] != null)
                    workersStage2[th].CancelAsync();
                if (workersStage3[th] != null)
                    workersStage3[th].CancelAsync();
            }
            for (int thh = 0; thh < threadsXLengthHighlight; thh++)
            {
                if (workersHighlight[thh] != null)
                    workersHighlight[thh].CancelAsync();
            }
            // The log entry uses the Russian long time format "T", for example 14:05:09.
            addText(richTextLog, "[" + DateTime.Now.ToString("T", new System.Globalization.CultureInfo("ru-RU")) + "] Проверка отменена" + "\r");
        }
        //В ней происходит завершение работы всего поиска
        private void AbortThreads()
        {
            abortPending = true;


            addText(richTextLog, "[" + DateTime.Now.ToString("T", new System.Globalization.CultureInfo("ru-RU")) + "] Проверка прервана" + "\r");
        }

        //РЕЖИМ РАБОТЫ С ТЕКСТОМ
        private void SaveAsExtra_Click(object sender, RoutedEventArgs e)
        {
            //Запускаем диалог выгрузки .txt/.rtf

            System.IO.FileStream fs;
            System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
            if (isUrlTest)
            {
                save.Filter =
        "Текстовый документ (*.txt)|*.txt|" +
        "Текстовый файл с любым расширением (*.*)|*.*";
                // In URL mode there is no RTF choice, so index 1 (.txt) is the default.
                save.FilterIndex = 1;
                save.RestoreDirectory = true;
            }
            else
            {
                save.Filter =
        "Текстовый документ (*.txt)|*.txt|" +
        "Файл RTF (*.rtf)|*.rtf|" +
        "Текстовый файл с любым расширением (*.*)|*.*";
                // In text mode index 2 is the RTF filter, which is the default. The same index is
                // checked after the dialog closes to pick the output format.
                save.FilterIndex = 2;
                save.RestoreDirectory = true;
            }
            try
            {
                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if ((fs = (System.IO.FileStream)save.OpenFile()) != null)//Если файл не null
                    {
                        String creator = "";
                        if (isUrlTest)
                        {
                            creator = textBox1.Text;
                        }
                        else
                        {
                            if (save.FilterIndex == 2)
                            {
                                creator = getRTF(richTextResult);
                            }
                            else
                            {
                                // Plain text from the result box has its LF line breaks turned
                                // into CRLF. For example "a\nb" becomes "a\r\nb".
                                creator = getText(richTextResult).Replace("\n", "\r\n");
                            }
                        }

                        // The text is written as UTF-8 bytes. Any I/O error is caught below and
                        // shown in a message box.
                        byte[] data = new System.Text.UTF8Encoding(true).GetBytes(creator);
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: Could not write file to disk. Original error: " + ex.Message);
            }
        }
        /// <summary>
        /// Prints the result box. Its content is copied through a XAML stream into a new
        /// FlowDocument, so paging the copy leaves the document shown on screen untouched.
        /// </summary>
        private void RibbonApplicationMenuItemResultPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog prntDlg = new PrintDialog();
            if (prntDlg.ShowDialog() == true)
            {

                TextRange txtRange = new TextRange(richTextResult.Document.ContentStart, richTextResult.Document.ContentEnd);
                MemoryStream ms = new MemoryStream();
                // The stream is not rewound between Save and Load, so the Load below reads from
                // the stream's current position.
                txtRange.Save(ms, DataFormats.Xaml);

                FlowDocument fl1 = new FlowDocument();
                TextRange txt = new TextRange(fl1.ContentStart, fl1.ContentEnd);
                txt.Load(ms, DataFormats.Xaml);

                Thickness temp = richTextBox1.Padding;
                // The page padding follows the editor's padding with 70 more units at the top and
                // bottom. For example, a padding of 5 on every side gives 5, 75, 5, 75.
                fl1.PagePadding = new Thickness() { Left = temp.Left, Top = temp.Top + 70, Right = temp.Right, Bottom = temp.Bottom + 70 };
                // An infinite column width keeps the text in a single column across the page
                // instead of the FlowDocument's default multi-column layout.
                fl1.ColumnWidth = Double.PositiveInfinity;

                IDocumentPaginatorSource idpSource = fl1;
                DocumentPaginator paginator = idpSource.DocumentPaginator;
                // The page size is set to the printable area the user's printer reports, so the
                // paginator breaks pages to fit it.
                paginator.PageSize = new Size(prntDlg.PrintableAreaWidth, prntDlg.PrintableAreaHeight);
                prntDlg.PrintDocument(paginator, "printing as paginator");
            }
        }
        /// <summary>
        /// Previews the result box in Window2. It writes a copy of the document into an XPS package
        /// held in memory and shows the fixed document built from it.
        /// </summary>
        private void RibbonApplicationMenuItemResultPreview_Click(object sender, RoutedEventArgs e)
        {

            Window2 pp = new Window2();

            //-------------------------------------------------------------------------------


            MemoryStream ms1 = new MemoryStream();
            Package package = System.IO.Packaging.Package.Open(ms1, FileMode.Create, FileAccess.ReadWrite);
            Uri docUri = new Uri("memorystream://myXps.xps");
            // The package is registered in PackageStore under the memorystream URI, and the
            // XpsDocument's Uri is set to the same value, so its parts can be found by that
            // address while the preview is open.
            System.IO.Packaging.PackageStore.AddPackage(docUri, package);
            XpsDocument xpsDoc = new XpsDocument(package);
            xpsDoc.Uri = docUri;

            //-----------------------------------------------------

            TextRange txtRange4 = new TextRange(richTextResult.Document.ContentStart, richTextResult.Document.ContentEnd);
            MemoryStream ms4 = new MemoryStream();
            // The result is copied through XAML into a new FlowDocument with the same padding and
            // single-column layout as the print command.
            txtRange4.Save(ms4, DataFormats.Xaml);

            FlowDocument fl4 = new FlowDocument();
            TextRange txt4 = new TextRange(fl4.ContentStart, fl4.ContentEnd);
            txt4.Load(ms4, DataFormats.Xaml);

            Thickness temp = richTextBox1.Padding;
            fl4.PagePadding = new Thickness() { Left = temp.Left, Top = temp.Top + 70, Right = temp.Right, Bottom = temp.Bottom + 70 };

            fl4.ColumnWidth = Double.PositiveInfinity;
            //---------------------------------------------------


            // ... "write" some XPS
            XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
            IDocumentPaginatorSource idpSource = fl4;
            DocumentPaginator paginator = idpSource.DocumentPaginator;
            xpsWriter.Write(paginator);


            pp.Document = xpsDoc.GetFixedDocumentSequence();
            // ShowDialog blocks until the preview window closes, so the package is removed and the
            // document closed only after it is no longer shown.
            pp.ShowDialog();

            // remove package and close it to free up memory
            PackageStore.RemovePackage(docUri);
            xpsDoc.Close();
        }
        /// <summary>
        /// Prints the editor's own text rather than the result, using the same XAML copy, padding
        /// and page-size steps as the result print command.
        /// </summary>
        private void RibbonApplicationMenuItemPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog prntDlg = new PrintDialog();
            if (prntDlg.ShowDialog() == true)
            {
                TextRange txtRange5 = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
                MemoryStream ms5 = new MemoryStream();
                txtRange5.Save(ms5, DataFormats.Xaml);

                FlowDocument fl5 = new FlowDocument();
                TextRange txt5 = new TextRange(fl5.ContentStart, fl5.ContentEnd);
                txt5.Load(ms5, DataFormats.Xaml);

                Thickness temp5 = richTextBox1.Padding;
                fl5.PagePadding = new Thickness() { Left = temp5.Left, Top = temp5.Top + 70, Right = temp5.Right, Bottom = temp5.Bottom + 70 };
                fl5.ColumnWidth = Double.PositiveInfinity;

                IDocumentPaginatorSource idpSource5 = fl5;
                DocumentPaginator paginator5 = idpSource5.DocumentPaginator;
                paginator5.PageSize = new Size(prntDlg.PrintableAreaWidth, prntDlg.PrintableAreaHeight);
                prntDlg.PrintDocument(paginator5, "printing as paginator");
            }
        }
        /// <summary>
        /// Previews the editor text through an in-memory XPS package. It follows the same order as
        /// the result preview: register the package, write the pages, show the window, then remove
        /// and close.
        /// </summary>
        private void RibbonApplicationMenuItemPreview_Click(object sender, RoutedEventArgs e)
        {

            Window2 pp = new Window2();

            MemoryStream ms1 = new MemoryStream();
            Package package = System.IO.Packaging.Package.Open(ms1, FileMode.Create, FileAccess.ReadWrite);
            Uri docUri = new Uri("memorystream://myXps.xps");
            // This uses the same memorystream URI as the result preview, so the entry has to be
            // removed after each preview before another can be registered.
            System.IO.Packaging.PackageStore.AddPackage(docUri, package);
            XpsDocument xpsDoc = new XpsDocument(package);
            xpsDoc.Uri = docUri;

            //-----------------------------------------------------

            TextRange txtRange4 = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            MemoryStream ms4 = new MemoryStream();
            txtRange4.Save(ms4, DataFormats.Xaml);

            FlowDocument fl4 = new FlowDocument();
            TextRange txt4 = new TextRange(fl4.ContentStart, fl4.ContentEnd);
            txt4.Load(ms4, DataFormats.Xaml);

            Thickness temp4 = richTextBox1.Padding;
            fl4.PagePadding = new Thickness() { Left = temp4.Left, Top = temp4.Top + 70, Right = temp4.Right, Bottom = temp4.Bottom + 70 };
            fl4.ColumnWidth = Double.PositiveInfinity;
            //-------------------------------------------------------------------------------

            // ... "write" some XPS
            XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
            IDocumentPaginatorSource idpSource = fl4;
            DocumentPaginator paginator = idpSource.DocumentPaginator;
            xpsWriter.Write(paginator);

            pp.Document = xpsDoc.GetFixedDocumentSequence();
            pp.ShowDialog();

            // remove package and close it to free up memory
            PackageStore.RemovePackage(docUri);
            xpsDoc.Close();
        }
        //настройки
        private void ribbonButtonKeywords_Click(object sender, RoutedEventArgs e)
        {
            // The keyword form opens modeless, so the main window stays usable while it is shown.
            FormKeywords frs = new FormKeywords();
            frs.Show();
        }
        //выбор источника документа
        private void ribbonButtonLoadPage_Click(object sender, RoutedEventArgs e)
        {
            // Loads a page through FormILoad. On success the tag-stripped content replaces
            // everything in the editor; an empty result shows a failure message instead.
            FormILoad frs = new FormILoad();
            if (System.Windows.Forms.DialogResult.OK == frs.ShowDialog())
            {
                string stG = frs.GetContent();


                if (stG != "")
                    //Если дошли сюда, значит парсинг страницы прошел успешно
                {
                    stG = HtmlRemoval.StripTagsRegex(stG);

                    //Записываем полученный контент текста в текстбокс
                    // Tags are stripped and doubled line breaks collapsed before the text replaces
                    // the whole editor content.
                    TextRange tr5 = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd); tr5.Text = stG.Replace("\r\n\r\n", "\r\n");
                }

                else
                {
                    System.Windows.MessageBox.Show("Загрузка не удалась!");
                }
            }
        }
        //зеркала
        private void ribbonButtonMirrors_Click(object sender, RoutedEventArgs e)
        {

            // The mirror list is reloaded only when the dialog closes with OK.
            FormMirrors frs1 = new FormMirrors();
            if (frs1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                LoadMirrors();
        }
        //режимы проверки
        private void comboBoxMode_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null new value, such as when the selection is cleared, changes nothing.
            if (e.NewValue == null)
                return;

            XmlDocument xdq = new XmlDocument();
            xdq.Load(appDir + "config/config_modes.xml");
            XmlDocument xd = new XmlDocument();
            xd.Load(appDir + "config/config.xml");
            foreach (XmlNode group in xdq.GetElementsByTagName("confgroup"))
            {
                // Only the part before the first dash is compared; for example, a DESC of "A-B"
                // matches the selected value "A".
                if (group.Attributes.GetNamedItem("DESC").InnerText.Split('-')[0] != e.NewValue.ToString())
                    continue;
                // Child nodes map to modeKeys by position, and the loop stops at whichever list is
                // shorter, so extra keys or extra nodes are ignored.
                for (int i = 0; i < modeKeys.Length && i < group.ChildNodes.Count; i++)
                {
                    configList[modeKeys[i]] = group.ChildNodes.Item(i).InnerText;
                    // GetElementById only finds elements whose ID attribute is declared in the
                    // DOCTYPE of config.xml; the same key is used both for configList and as the
                    // element ID.
                    xd.GetElementById(modeKeys[i]).InnerText = configList[modeKeys[i]];
                }
            }
            // DOCTYPE сохраняется вместе с документом
            xd.Save(appDir + "config/config.xml");
        }
        //домены
        private void comboBoxDomainsMainParent_LostFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Leaving the domain box commits whatever was last typed into it.
            AddDomain(sender);
        }
        /// <summary>
        /// Adds the value last typed in the domain box to the domain gallery and to my_sites.xml,
        /// unless it is empty or already listed.
        /// </summary>
        private void AddDomain(Object sender)
        {

            //Собираем домен, засовываем в список
            RibbonGalleryItem domainer = new RibbonGalleryItem();
            string testerDomain = lastComboBoxVal.Trim();
            // The typed value is consumed here, so a second loss of focus without new typing adds
            // nothing.
            lastComboBoxVal = "";
            richTextLog.AppendText(testerDomain);
            domainer.Content = testerDomain;
            bool isContains = false;
            for (int i = 0; i < comboBoxDomains.Items.Count; i++)
            {
                // Gallery entries may be RibbonGalleryItem objects or plain values; the content of
                // items, or the item itself otherwise, is compared as a string, and the match is
                // exact and case-sensitive.
                if ((comboBoxDomains.Items[i] is RibbonGalleryItem ? ((RibbonGalleryItem)comboBoxDomains.Items[i]).Content : comboBoxDomains.Items[i]).ToString() == testerDomain)
                    isContains = true;
            }
            // The non-short-circuit & evaluates both tests; the domain is added only when it is
            // new and not empty.
            if (!isContains & testerDomain != "")
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(appDir + "config/my_sites.xml");
                XmlElement xRoot = doc.DocumentElement;
                // The new domain is appended as a site element under the root of my_sites.xml, and
                // the file is saved after the gallery and the box are updated.
                XmlNode childnode = doc.CreateNode(XmlNodeType.Element, "site", null);
                childnode.InnerText = testerDomain;
                xRoot.AppendChild(childnode);
                comboBoxDomains.Items.Add(domainer);
                comboBoxDomainsMainParent.Text = testerDomain;
                doc.Save(appDir + "config/my_sites.xml");
            }

        }

        private void comboBoxDomainsMainParent_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Each key release stores the trimmed text, which AddDomain reads when the box loses
            // focus.
            lastComboBoxVal = ((RibbonComboBox)sender).Text.Trim();
        }

        private void ribbonButtonCash_Click(object sender, RoutedEventArgs e)
        {
            FormCash frs = new FormCash();
            // The search cache is reloaded only when the cache form closes with OK.
            if (frs.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                LoadSeCash();
        }
        //дизайнеры
        private void ribbonButtonSpell_Click(object sender, RoutedEventArgs e)
        {
            //Получение текста из окна и подготовка
            TextRange tr = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            tr.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
            mainText = tr.Text;
            // The finished-worker counter is reset before any worker starts, so
            // bgThreadSpellFinished counts only this run.
            threadsSpellFinished = 0;
            workersSpellHighlight = new BackgroundWorker[threadsXLengthHighlight];
            //Блокировка интерфейса
            richTextBox1.IsReadOnly = true;
            testText = GetTextFixed(richTextBox1);
            for (int thh = 0; thh < threadsXLengthHighlight; thh++)
            {
                workersSpellHighlight[thh] = new BackgroundWorker();
                workersSpellHighlight[thh].WorkerReportsProgress = true;
                workersSpellHighlight[thh].WorkerSupportsCancellation = true;
                workersSpellHighlight[thh].DoWork += new DoWorkEventHandler(bgThreadSpell);
                workersSpellHighlight[thh].ProgressChanged += new ProgressChangedEventHandler(bgThreadProgress4);
                workersSpellHighlight[thh].RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgThreadSpellFinished);
                // Each worker gets its index thh, which presumably lets bgThreadSpell choose its
                // own part of the text.
                workersSpellHighlight[thh].RunWorkerAsync(thh);
            }
        }
        private void ribbonButtonSpellClear_Click(object sender, RoutedEventArgs e)
        {

            //Получение текста из окна и подготовка
            TextRange tr = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            // Removes every text decoration, such as the spelling underlines, from the whole
            // editor.
            tr.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
        }
        //синонимы
        private void MenuItem_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                string[] subItems = null;
                TextRange selectionRange = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
                string mySelection = selectionRange.Text.Trim().ToLower();

                for (int i = 0; i < synBase.Count; i++)
                {
                    if (synBase[i].Contains(mySelection))
                    {
                        // The search stops at the first group containing the selection, so a word
                        // that is in several groups shows only the first.
                        subItems = synBase[i].ToArray();
                        break;
                    }
                }


                synItems.Items.Clear();
                // When no group matches, subItems stays null and this loop throws; the catch then
                // shows a single "not found" entry.
                for (int i = 0; i < subItems.Length; i++)
                {
                    MenuItem mySubMenu = new MenuItem();
                    mySubMenu.Header = subItems[i];
                    mySubMenu.Click += new RoutedEventHandler(synEvent);
                    synItems.Items.Add(mySubMenu);
                }
            }
            catch
            {
                synItems.Items.Clear();
                MenuItem mySubMenu = new MenuItem();
                mySubMenu.Header = "Синонимы не найдены...";
                synItems.Items.Add(mySubMenu);
            }
        }
        /// <summary>
        /// Replaces the selected text with the clicked synonym. It keeps a leading capital and
        /// keeps a leading or trailing space that the selection had.
        /// </summary>
        private void synEvent(object sender, System.EventArgs e)
        {

            MenuItem item = (MenuItem)sender;
            string synonym = (string)item.Header;

            TextRange selectionRange = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
            string mySelection = selectionRange.Text;
            // A capital first letter is copied over: selecting "Дом" turns the synonym "здание"
            // into "Здание". A selection that starts with a space is not checked for a capital,
            // because its first character is the space.
            if (mySelection.Substring(0, 1).ToLower() != mySelection.Substring(0, 1))
            {
                synonym = synonym.Substring(0, 1).ToUpper() + synonym.Substring(1, synonym.Length - 1);
            }

            // A selection with spaces on both sides is replaced by the synonym between two spaces.
            // The checks that follow handle a space on only one side, and otherwise the bare
            // synonym is used.
            if (mySelection.StartsWith(" ") & mySelection.EndsWith(" "))
            {
                richTextBox1.Selection.Text = " " + synonym + " ";
                return;
            }
            if (mySelection.StartsWith(" "))
            {
                richTextBox1.Selection.Text = " " + synonym;
                return;
            }
            if (mySelection.EndsWith(" "))
            {
                richTextBox1.Selection.Text = synonym + " ";
                return;
            }
            richTextBox1.Selection.Text = synonym;

        }
        //Кнопочки поиска
        private void ribbonButtonFind_Click(object sender, RoutedEventArgs e)
        {
            // The find window is shown only when it is hidden; if it is already open, this click
            // leaves its mode unchanged.
            if (!finder.Visible)
            {
                finder.Show();
                finder.ShowFindMode();
            }
        }

        private void ribbonButtonReplace_Click(object sender, RoutedEventArgs e)
        {
            // Like the find button, but opens the window in replace mode.
            if (!finder.Visible)
            {
                finder.Show();
                finder.ShowReplaceMode();
            }
        }
        //Импорт синонимов
        private void ribbonButtonSynImport_Click(object sender, RoutedEventArgs e)
        {
            FormSynImp frs = new FormSynImp();
            frs.ShowDialog();
        }
        //Импорт дизайнеров
        private void ribbonButtonSpellImport_Click(object sender, RoutedEventArgs e)
        {
            FormSpellImp frs = new FormSpellImp();
            frs.ShowDialog();
        }
        //Кнопки для управления видом
        private void ribbonButtonUrlMode_Click(object sender, RoutedEventArgs e)
        {
            //Переключение текущей кнопки на старт
            isUrlTest = true;
            currentMode = 1;
            grid2.Visibility = Visibility.Visible;
            ribbonButtonTextMode.Visibility = Visibility.Visible;
            ribbonButtonUrlMode.Visibility = Visibility.Collapsed;

            GroupUrlsI.Visibility = Visibility.Collapsed;
            GroupTextI.Visibility = Visibility.Visible;

            //Import
            Import.Visibility = Visibility.Collapsed;
            LastDocs.Visibility = Visibility.Collapsed;
            Create.Visibility = Visibility.Collapsed;
            Save.Visibility = Visibility.Collapsed;
            SaveAs.Visibility = Visibility.Collapsed;
            Open.Visibility = Visibility.Collapsed;
            Print.Visibility = Visibility.Collapsed;

            //Result
            Result.Visibility = Visibility.Collapsed;
            // Restart and Clear are hidden along with the result group in URL mode.
            ribbonButtonRestart.Visibility = Visibility.Collapsed;
            ribbonButtonClear.Visibility = Visibility.Collapsed;

            GroupFindReplace.Visibility = Visibility.Collapsed;
            //Home
            EditTab.Visibility = Visibility.Collapsed;

            //Для урлов
            ImportURL.Visibility = Visibility.Visible;
            SaveAsURL.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches back to text mode. Every visibility set by the URL-mode button is reversed, and
        /// currentMode becomes 0.
        /// </summary>
        private void ribbonButtonTextMode_Click(object sender, RoutedEventArgs e)
        {
            //Переключение текущей кнопки на старт
            isUrlTest = false;
            currentMode = 0;
            grid2.Visibility = Visibility.Collapsed;
            ribbonButtonTextMode.Visibility = Visibility.Collapsed;
            ribbonButtonUrlMode.Visibility = Visibility.Visible;

            GroupUrlsI.Visibility = Visibility.Visible;
            GroupTextI.Visibility = Visibility.Collapsed;

            //Import
            Import.Visibility = Visibility.Visible;
            LastDocs.Visibility = Visibility.Visible;
            Create.Visibility = Visibility.Visible;
            Save.Visibility = Visibility.Visible;
            SaveAs.Visibility = Visibility.Visible;
            Open.Visibility = Visibility.Visible;
            Print.Visibility = Visibility.Visible;

            //Result
            Result.Visibility = Visibility.Visible;
            ribbonButtonRestart.Visibility = Visibility.Visible;
            ribbonButtonClear.Visibility = Visibility.Visible;

            GroupFindReplace.Visibility = Visibility.Visible;
            //Home
            EditTab.Visibility = Visibility.Visible;
            //Для урлов
            ImportURL.Visibility = Visibility.Collapsed;
            SaveAsURL.Visibility = Visibility.Collapsed;
        }
        //добавить ссылки
        private void ribbonButtonAddLinks_Click(object sender, RoutedEventArgs e)
        {
            FormGetAllUrls ura = new FormGetAllUrls();
            if (ura.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // URLs returned by the form are appended to the end of the list, so existing lines
                // stay in place.
                textBox1.AppendText(ura.GetUrlsFromForm());
            }
        }
    }
}
