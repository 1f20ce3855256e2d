/*
 * Holds the main window's shared state (settings lists, mode parameters, timers, wait handles, and
 * the counters and background workers that a check runs on) and builds the window's helpers. The
 * constructor finds the executable's folder and creates the find form, the recent-files manager
 * stored as mru.txt in that folder, and the auto-test and plagiarism helpers. DisableInterface and
 * EnableInterface switch the ribbon between its running and idle layouts around a check.
 * EnableInterface also clears any pause. DisableStart and EnableStart change only the two start
 * buttons, and they do it through SetEnabled rather than setting the properties directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Windows.Controls.Ribbon;
using NorriVo;

namespace NorlaLia
{
    /// <summary>
    /// MainWindow's state, its constructor and the switching of the interface during a check.
    /// </summary>
    public partial class MainWindow : RibbonWindow, IMRUClient
    {
        // Настройки и списки
        private SortedList<string, string> configList = new SortedList<string, string>();
        private List<string> fontFamilyList = new List<string>();
        private List<string> fontSizeList = new List<string>();
        private TextDecorationCollection myCollection = new TextDecorationCollection();
        private List<Brush> intersiteHighlightListColor2 = new List<Brush>();
        private SortedList<string, List<string>> seCashList = new SortedList<string, List<string>>();
        private SortedList<string, List<string>> newSeCashList = new SortedList<string, List<string>>();
        private List<string> localBaseList = new List<string>();
        private List<string> remoteBaseList = new List<string>();
        private List<string> remoteBaseListDesc = new List<string>();
        private List<string> remoteBaseListText = new List<string>();
        private List<List<string>> MirrorsList = new List<List<string>>();
        private SortedList<string, string> mainTextList = new SortedList<string, string>();
        private List<string> intersiteHighlightList = new List<string>();
        private List<int> intersiteHighlightListColor = new List<int>();
        private List<string> checkWordsSitesList = new List<string>();
        private SortedList<string, string> siteResult = new SortedList<string, string>();
        private List<string> siteResultIgnoreList = new List<string>();
        /// <summary>
        /// Because the collection is observable, adding or removing a Person updates a grid bound
        /// to it with no manual refresh.
        /// </summary>
        private ObservableCollection<Person> rows = new ObservableCollection<Person>();
        private List<List<string>> synBase = new List<List<string>>();
        private List<string> spellBase = new List<string>();
        // Параметры режима проверки, в порядке значений группы config_modes.xml
        // (тот же порядок, что у configListModes в RibbonWindow_Activated)
        private static readonly string[] modeKeys = { "se_sleep_before_request", "se_found_limit", "se_requests_limit", "se_perc", "se_words_in_request",
                                                      "se_sleep_before_request_for_text", "se_found_limit_for_text", "se_requests_limit_for_text",
                                                      "se_perc_for_text", "se_words_in_request_for_text", "lo_words_in_request", "lo_words_in_request_for_text" };

        // Таймеры и синхронизация
        private System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer myTimerAllwaysOn = new System.Windows.Forms.Timer();
        private ColorConverter myColorConverter = new ColorConverter();
        /// <summary>
        /// All three events start signalled, so a WaitOne on any of them returns at once until some
        /// code calls Reset.
        /// </summary>
        private ManualResetEvent allDone = new ManualResetEvent(true);
        private ManualResetEvent waitHandlePause = new ManualResetEvent(true);
        private ManualResetEvent waitHandleCapcha = new ManualResetEvent(true);

        // Состояние документа
        private string appDir = "";
        /// <summary>
        /// Matches any run of one or more whitespace characters. For example, "a \t\n b" has a
        /// single match between a and b.
        /// </summary>
        internal string eregiSpaceConv = @"\s+";
        private string[] initialStateModes = new string[2];
        private bool firstTimeActivated = true;
        /// <summary>
        /// Starts as the fixed Russian text "New document" rather than as a file path.
        /// </summary>
        private string openedFile = "Новый документ";
        private string documentRtf = "";
        private string defEncoding = "utf8";
        private string autoTestEnabled = "off";
        private string mainText = "";
        private string mainTextClean = "";
        private string testText = "";
        private string comboBoxDomain = "";
        private string linkDependecy = "";
        private string lastComboBoxVal = "";
        private string cookieNew = "";
        private string multiHightlight = "off";
        private Brush highlightColor = Brushes.Yellow;
        private Brush highlightColorMultiple = Brushes.Red;
        private Brush highlightColorOther = Brushes.LightGreen;
        private double ignorePerc = 2;
        private int timeout = 5000;
        private int readWriteTimeout = 5000;
        private int threadsXLength = 2;
        private int threadsXLengthHighlight = 2;
        private Thread t2;
        private RichTextBox[] richTextBoxTempDocArray;
        private string[] linesArray;
        private int linesArrayCounter;
        private MemoryStream streamForRTFCopy;
        private int currentMode;
        private bool isUrlTest;
        private bool isReCheck;
        private bool isExternalCheck;
        private bool isExternalCheckUrl;
        private bool isPause;
        private bool anotherCapcha;
        private bool abortPending;
        private bool autoTestSkiped;
        private DateTime saveDT;

        // Потоки проверки
        private int threads0Finished;
        private int threads1Finished;
        private int threads2Finished;
        private int threads3Finished;
        private int threads4Finished;
        private int threadsSpellFinished;
        private int highlightCounter;
        private BackgroundWorker worker;
        private BackgroundWorker workerStep3Remote;
        private BackgroundWorker workerStep4Url;
        private BackgroundWorker[] workersStage1;
        private BackgroundWorker[] workersStage2;
        private BackgroundWorker[] workersStage3;
        private BackgroundWorker[] workersHighlight;
        private BackgroundWorker[] workersSpellHighlight;

        private FindForm finder;
        private MRUManager mruManager;
        private AutoTest autoTest;
        private PlagFind plagFind;

        public MainWindow()
        {
            InitializeComponent();
            // GetDirectoryName returns the folder without a trailing separator, so "/" is added
            // here; file names can then be appended directly, as in appDir + "mru.txt".
            appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/";
            finder = new FindForm();
            finder.EditorForm = this;
            // This must come after appDir is set, because the list's file path is built from it.
            mruManager = new MRUManager(LastDocs, this, appDir + "mru.txt");
            autoTest = new AutoTest();
            plagFind = new PlagFind();
        }

        /// <summary>
        /// Swaps the search and restart buttons for pause and stop, makes the editor read-only and
        /// locks the mode controls, so neither the text nor the mode can be changed while a check
        /// runs.
        /// </summary>
        private void DisableInterface()
        {
            ribbonButtonSearch.Visibility = Visibility.Collapsed;
            ribbonButtonRestart.Visibility = Visibility.Collapsed;
            ribbonButtonPause.Visibility = Visibility.Visible;
            ribbonButtonStop.Visibility = Visibility.Visible;
            richTextBox1.IsReadOnly = true;
            ribbonButtonUrlMode.IsEnabled = false;
            ribbonButtonTextMode.IsEnabled = false;
            comboBoxModeMainParent.IsEnabled = false;
        }

        private void EnableInterface()
        {
            ribbonButtonSearch.Visibility = Visibility.Visible;
            // В режиме списка URL кнопка повтора скрыта переключателем режима
            if (!isUrlTest)
                ribbonButtonRestart.Visibility = Visibility.Visible;
            // Enabled in every mode, even while hidden, which undoes an earlier DisableStart for
            // the time the button is shown again.
            ribbonButtonRestart.IsEnabled = true;
            ribbonButtonPause.Visibility = Visibility.Collapsed;
            ribbonButtonStop.Visibility = Visibility.Collapsed;
            richTextBox1.IsReadOnly = false;
            ribbonButtonUrlMode.IsEnabled = true;
            ribbonButtonTextMode.IsEnabled = true;
            comboBoxModeMainParent.IsEnabled = true;
            // Setting the pause event lets any thread waiting on it continue, and clearing isPause
            // means the next check starts unpaused even if the last one ended while paused.
            waitHandlePause.Set();
            isPause = false;
        }

        // Вызываются из потока t2 (проверка настроек)
        private void DisableStart()
        {
            // Both start buttons are switched together, so neither a new check nor a rerun can
            // begin until EnableStart runs.
            SetEnabled(ribbonButtonSearch, false);
            SetEnabled(ribbonButtonRestart, false);
        }

        private void EnableStart()
        {
            SetEnabled(ribbonButtonSearch, true);
            SetEnabled(ribbonButtonRestart, true);
        }
    }
}
