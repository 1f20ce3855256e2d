/*
 * Holds a window that collects a list of URLs and starts a staged, multi-worker check over them.
 * The constructor reads key/value settings from config/config.xml beside the assembly. The buttons
 * either edit the URL list in textBox1 (append from a dialog, filter and deduplicate) or start a
 * check. Starting a check splits the text into linesArray, launches threadsXLength
 * BackgroundWorkers and starts a 100 ms timer. stageTimer then starts a new round of workers
 * (bgThreadMain2, then bgThreadMain3) whenever the matching finished counter reaches
 * threadsXLength. Progress goes through bgThreadProgress to the bars and log, results go into rows
 * bound to dataGrid, and selecting a row opens its URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Serialization;



namespace NorlaLia
{
    /// <summary>
    /// Логика взаимодействия для windowurls.xaml
    /// </summary>
    public partial class Window3 : System.Windows.Window
    {



        private System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
        XmlNodeList myNodeList;
        /// <summary>
        /// Settings keyed by each confelem's SSN attribute; SortedList.Add throws on a repeated
        /// key, so a duplicated SSN in the config makes the constructor fail.
        /// </summary>
        private SortedList<string, string> configList = new SortedList<string, string>();

        /// <summary>
        /// Number of workers started per stage, and also the count that each threadsNFinished
        /// counter must reach before stageTimer starts the next stage.
        /// </summary>
        private int threadsXLength = 2;
        /// <summary>
        /// Stage completion counters polled by stageTimer; button1_Click zeroes them before a run.
        /// </summary>
        private int threads1Finished;
        private int threads2Finished;
        private int threads3Finished;
        private int threads4Finished;
        BackgroundWorker[] workers;
        BackgroundWorker worker;

        private bool isReCheck = false;

        private int stageProgress;
        private DateTime saveDT;
        private bool isExternalCheck = false;
        private bool isEditCheck = false;
        private int localBehavior;
        private int hightlightBehavior;
        private int modeBehavior;
        private int modeBehaviorOrig;
        private int internetBehavior;
        private int interfaceBehavior;
        private int addListsBehavior;
        private int updateResultBehavior;
        private int addIntersiteHightlightListBehavior;

        private string minusSite = "";
        private string mainText = "";
        private string mainTextClean = "";
        private string comboBoxDomain = "";

        private string errorString = "";
        private bool isSmartChecked = true;
        private int radioButtonMode = 1;

        private int findCounter;
        private int maxVariants;
        private int requestCounter;
        private int counter_2_plus = 1;
        private int wordsInRequest;
        private int wordsInRequestStep2 = 3;

        private int counterMultiplier;
        private int counterLimit;
        private int sleep;
        private int sleep_min;

       

        private double ignorePerc = 2;

        private int timeout = 5000;
        private int readWriteTimeout = 5000;


        private int counterLimit2;
        private int realLimit;
        private int seSwitchGoogle;
        private int seSwitchYandex;



        private List<String> intersiteHighlightList = new List<string>();
        private List<int> intersiteHighlightListColor = new List<int>();

        ObservableCollection<Person> rows = new ObservableCollection<Person>();

        PlagFind plagFind = new PlagFind();



        /// <summary>
        /// These events are created signaled, so a WaitOne on them passes at once until something
        /// calls Reset.
        /// </summary>
        ManualResetEvent waitHandlePause = new ManualResetEvent(true);

        /// <summary>
        /// Dispatcher.Invoke runs the add on the UI thread and blocks the calling worker until it
        /// is done, because rows is the grid's ItemsSource and its change notifications must come
        /// from the UI thread.
        /// </summary>
        private void AddRow(Microsoft.Windows.Controls.DataGrid target, Person newRows)
        {
            target.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        rows.Add(newRows);
                    }
                ));
        }


        string[] linesArray;

        ManualResetEvent waitHandleReadLimit = new ManualResetEvent(true);
        ManualResetEvent waitHandleCapcha = new ManualResetEvent(true);
        ManualResetEvent allDone = new ManualResetEvent(true);



        public Window3()
        {
            InitializeComponent();
            dataGrid.AutoGenerateColumns = true;

            String AssemblyPath = Assembly.GetAssembly(typeof(Window3)).Location;
            string AssemblyDir = Path.GetDirectoryName(AssemblyPath) + "/";
            XmlDocument doc = new XmlDocument();
            // The path is built from the assembly's folder, not the working directory;
            // XmlDocument.Load throws if the file is absent or malformed.
            doc.Load(AssemblyDir + "config/config.xml");
            myNodeList = doc.GetElementsByTagName("confelem");
            for (int i = 0; i < myNodeList.Count; i++)
            {
                configList.Add(myNodeList.Item(i).Attributes.GetNamedItem("SSN").InnerText, myNodeList.Item(i).InnerText);
            }


            if (configList.Keys.Contains("ignore_perc"))
            {
                ignorePerc = Convert.ToDouble(configList["ignore_perc"]);
            }
        }

        /// <summary>
        /// Runs on each 100 ms tick; each block fires only when all threadsXLength workers of the
        /// previous stage have counted themselves finished.
        /// </summary>
        private void stageTimer(Object sender, EventArgs e)
        {
            if (threads1Finished == threadsXLength)
            {
                for (var i = 0; i < threadsXLength; i++)
                {

                    workers[i] = new BackgroundWorker();
                    workers[i].WorkerReportsProgress = true;
                    workers[i].WorkerSupportsCancellation = true;
                    workers[i].DoWork += bgThreadMain2;
                    workers[i].ProgressChanged += bgThreadProgress;
                    workers[i].RunWorkerAsync(i);

                }

                // Zeroing right after launching keeps the next tick from starting the same stage a
                // second time.
                threads1Finished = 0;
            }

            if (threads2Finished == threadsXLength)
            {
                for (var i = 0; i < threadsXLength; i++)
                {

                    workers[i] = new BackgroundWorker();
                    workers[i].WorkerReportsProgress = true;
                    workers[i].WorkerSupportsCancellation = true;
                    workers[i].DoWork += bgThreadMain3;
                    workers[i].ProgressChanged += bgThreadProgress;
                    workers[i].RunWorkerAsync(i);

                }

                threads2Finished = 0;
            }
        }


        /// <summary>
        /// New text is put before the existing text, so the newest log line appears on top; the
        /// whole document is rewritten as plain text, and Invoke makes this callable from any
        /// thread.
        /// </summary>
        public void addText(System.Windows.Controls.RichTextBox target, String text)
        {
            target.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        TextRange tr = new TextRange(target.Document.ContentStart, target.Document.ContentEnd);
                        tr.Text = text + tr.Text;
                    }
                ));
        }

        



     

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// BackgroundWorker raises ProgressChanged on the thread that called RunWorkerAsync when it
        /// has a synchronization context, so the controls here are updated directly.
        /// </summary>
        private void bgThreadProgress(object s, ProgressChangedEventArgs args)
        {
            int percent = args.ProgressPercentage;
            progressBar2.Value = args.ProgressPercentage;

            if ((string)args.UserState != "")
            {
                addText(richTextLog, (string)args.UserState);
            }



            // With ProgressPercentage 3, progressBar1.Maximum 10 and stageProgress 1, the label
            // reads "3 из 10 (этап 1)".
            labelProgress.Content = (args.ProgressPercentage.ToString() + " из " + progressBar1.Maximum + " (этап " + stageProgress.ToString() + ")");
        }


        private void bgThreadCompleted(object sender, AsyncCompletedEventArgs e)
        {

            System.Windows.MessageBox.Show("Fin");
        }


        private void bgThreadMain2(object sender, DoWorkEventArgs e)
        {
            saveDT = DateTime.Now;


            // The "T" format with ru-RU gives a 24-hour long time such as 14:05:09; the trailing
            // "\r" ends the line because addText prepends.
            worker.ReportProgress(0, ("[" + DateTime.Now.ToString("T", new CultureInfo("ru-RU")) + "] " + "Проверка начата" + "\r"));
        }

        private void bgThreadMain3(object sender, DoWorkEventArgs e)
        {
            saveDT = DateTime.Now;
            worker.ReportProgress(0, ("[" + DateTime.Now.ToString("T", new CultureInfo("ru-RU")) + "] " + "Проверка начата" + "\r"));
        }






        private void button1_Click(object sender, RoutedEventArgs e)
        {

            isReCheck = false;
            modeBehavior = 2;

            threads1Finished = 0;
            threads2Finished = 0;
            threads3Finished = 0;
            threads4Finished = 0;


            // The timer's Tick drives the stage changes in stageTimer.
            myTimer.Tick += new EventHandler(stageTimer);
            myTimer.Interval = 100;
            myTimer.Start();

            workers = new BackgroundWorker[threadsXLength];
            string[] splitString = new string[] { "\r\n" };
            // Only CRLF separates entries, and blank lines are dropped.
            linesArray = textBox1.Text.Split(splitString, StringSplitOptions.RemoveEmptyEntries);

            for (var i = 0; i < threadsXLength; i++)
            {

                workers[i] = new BackgroundWorker();
                workers[i].WorkerReportsProgress = true;
                workers[i].WorkerSupportsCancellation = true;
                workers[i].ProgressChanged += bgThreadProgress;
                workers[i].RunWorkerCompleted += bgThreadCompleted;
                workers[i].RunWorkerAsync(i);

            }

            dataGrid.ItemsSource = rows;

            rows.Add(new Person { URL = null, P = "", Words = "", MainSource = null, MainP = ""});
            dataGrid.Columns[0].Header = "URL страницы";
            dataGrid.Columns[1].Header = "Доля заимствований";
            dataGrid.Columns[2].Header = "Слов в тексте*";
            dataGrid.Columns[3].Header = "Главный источник";
            dataGrid.Columns[4].Header = "Доля главного источника";
            dataGrid.SelectionChanged += DataGrid_MouseLeftButtonUp;

        }

        private void DataGrid_MouseLeftButtonUp(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dataGrid.SelectedItem != null)
            {
                // For the blank first row URL is null, so ToString throws, and the catch shows the
                // "cannot open browser" message.
                try { System.Diagnostics.Process.Start(((Person)dataGrid.SelectedValue).URL.ToString()); }
                catch { System.Windows.MessageBox.Show("Не удается открыть браузер"); }
                // Clearing the selection raises SelectionChanged again; the null check ignores
                // that call, and the same row can then be clicked again.
                dataGrid.SelectedItem = null;
            }
        }




        private void button6_Click(object sender, RoutedEventArgs e)
        {
            NorriVo.FormGetAllUrls formGetAllUrls = new NorriVo.FormGetAllUrls();
            if (formGetAllUrls.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBox1.AppendText(formGetAllUrls.GetUrlsFromForm());
            }
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            string[] splitString = new string[] { "\r\n" };
            string[] lines = textBox1.Text.Split(splitString, StringSplitOptions.RemoveEmptyEntries);
            textBox1.Text = "";

            for (int i = 0; i < lines.Length; i++)
            {
                if (Regex.Match(lines[i], configList["auto_erase_urls"]).Success == false & textBox1.Text.Contains(lines[i]) == false)
                {
                    textBox1.Text += lines[i] + "\r\n";
                }
            }
        }
    }



}
