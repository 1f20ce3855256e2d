/*
 * Runs the editor side of the main window: it loads and saves the document held in richTextBox1,
 * applies ribbon formatting, highlights phrases, and polls the settings test. Files come in
 * through FileOpen, which the Open, Import and recent-file paths all call before they set
 * openedFile, the Save button, the title and the MD5 reference state in initialStateModes.
 * SaveAsMethod writes RTF or plain text and resets the same state. Highlighting flattens the
 * document into one string with GetTextFixed, finds matches with PhraseRegex, and maps match
 * offsets back to positions with BodyOfGraph. Each pasteRTF needs a copyRTF before it, because the
 * paste disposes the shared stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Text; 
using System.Text.RegularExpressions;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using Microsoft.Win32;
using System.Windows.Threading;
using Microsoft.Windows.Controls.Ribbon;

using System.Windows.Media.TextFormatting;


using Spire.Doc;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

using NorriVo;
using NorlaLia;
using System.Threading.Tasks;



namespace NorlaLia
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Microsoft.Windows.Controls.Ribbon.RibbonWindow, IMRUClient
    {
        #region Copy
        /// <summary>
        /// Saves the whole document of target as RTF into the shared streamForRTFCopy.
        /// Dispatcher.Invoke is synchronous, so the stream is already filled when the method
        /// returns, whichever thread called it.
        /// </summary>
        public void copyRTF(RichTextBox target)
        {

            target.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate ()
            {
                // Each call replaces streamForRTFCopy with a new stream; pasteRTF reads this stream
                // and disposes it, so every paste needs a fresh copy first.
                streamForRTFCopy = new MemoryStream();
                TextRange range = new TextRange(
                        target.Document.ContentStart,
                        target.Document.ContentEnd);
                range.Save(streamForRTFCopy, DataFormats.Rtf);
            }));

        }
        #endregion
        #region Paste
        /// <summary>
        /// Replaces the whole content of target with the RTF that copyRTF last stored. The work
        /// runs on target's thread, and the method returns only after it is done.
        /// </summary>
        public void pasteRTF(RichTextBox target)
        {
           

            target.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate ()
             {

                 TextRange range = new TextRange(
              target.Document.ContentStart,
              target.Document.ContentEnd);
                 // Load replaces the whole document content, not just the selection. copyRTF left
                 // the stream at its end, so it is read from the start.
                 streamForRTFCopy.Position = 0;
                 range.Load(streamForRTFCopy, DataFormats.Rtf);
                 streamForRTFCopy.Dispose();
             }));
        }
        #endregion
        /// <summary>
        /// Serialises the whole document to RTF and decodes the bytes into a string with the
        /// system's default ANSI code page. The result feeds both the RTF save and the MD5
        /// snapshots of the document state.
        /// </summary>
        public string getRTF(RichTextBox richTextBox)
        {

            TextRange range = new TextRange(
                         richTextBox.Document.ContentStart,
                         richTextBox.Document.ContentEnd);

            var fs = new MemoryStream();
            range.Save(fs, DataFormats.Rtf);
             return Encoding.Default.GetString(fs.ToArray());
        }

        /// <summary>
        /// Returns the plain text of the whole document as TextRange.Text gives it, paragraph
        /// breaks included, unlike GetTextFixed.
        /// </summary>
        public string getText(RichTextBox richTextBox)
        {

            TextRange range = new TextRange(
                         richTextBox.Document.ContentStart,
                         richTextBox.Document.ContentEnd);
            return range.Text;
        }

     
         /// <summary>
         /// The grid is used only for its dispatcher. The new Person is appended to this.rows on
         /// that thread at Normal priority, and the call waits until it is done.
         /// </summary>
         private void AddRow(Microsoft.Windows.Controls.DataGrid target, Person newRows)
        {
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate () {
                this.rows.Add(newRows);
            }));
        }
       
        /// <summary>
        /// Counts case-sensitive occurrences that do not overlap, because each find moves the
        /// search past the whole match. For example, "aaaa" with pattern "aa" gives 2, not 3.
        /// </summary>
        public static int CountStringOccurrences(string text, string pattern)
        {
            // Loop through all instances of 'pattern' in 'text'.
            int count = 0;
            int i = 0;
            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                i += pattern.Length;
                count++;
            }
            return count;
        }
        /// <summary>
        /// Despite the name, this only resets the background of the whole document to white. That
        /// removes highlight backgrounds but leaves the text and its foreground colours as they
        /// are.
        /// </summary>
        private void ClearText(RichTextBox target)
        {
            target.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate () {


                TextRange range = new TextRange(
                   target.Document.ContentStart,
                    target.Document.ContentEnd);
                range.ApplyPropertyValue(FlowDocument.BackgroundProperty, Brushes.White);
            }));

        }

        /// <summary>
        /// Joins the text of every run from the document start with no separators, so paragraphs
        /// "ab" and "cd" give "abcd". BodyOfGraph counts the same offsets, which lets regex match
        /// indexes be turned back into TextPointers.
        /// </summary>
        private string GetTextFixed(RichTextBox target)
        {
            TextPointer pointer = target.Document.ContentStart;
            string c = "";
            while (pointer != null)
            {
                // At positions that are not text, such as element edges, GetTextInRun returns an
                // empty string, so only run text is added.
                string text = pointer.GetTextInRun(LogicalDirection.Forward);
                c += text;
                pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
            }
            return c;
        }


        /// <summary>
        /// Colours each occurrence of the phrase text in the document, using the background when
        /// isUnderLine is true and the foreground otherwise. With multiMark false the search
        /// starts from the index of targetText within text rather than from zero.
        /// </summary>
        private void HighlightTextNew(RichTextBox target, string text, Brush hColor, bool isUnderLine, string targetText, bool multiMark = true)
        {
            // Background priority runs the work after pending input and rendering. Invoke still
            // blocks the caller until the work is done.
            target.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate () {

                // Remembers the user's selection so it can be restored after all matches have been
                // visited.
                TextRange tr = new TextRange(target.Selection.Start, target.Selection.End);
                // Only the background of the current selection is cleared to white here; earlier
                // highlights elsewhere are left in place.
                target.Selection.ApplyPropertyValue(FlowDocument.BackgroundProperty, Brushes.White);

                var startIndex = 0;
                if (!multiMark)
                {

                    // If targetText is not in text, IndexOf gives -1 and Math.Max turns it into 0,
                    // so the search then starts at the beginning of the document string.
                    startIndex = Math.Max(0, text.IndexOf(targetText));
                }
                var allText = GetTextFixed(target);
                // Formatting splits runs but leaves the joined run text as it was, so the offsets
                // of all matches stay valid while they are coloured one by one.
                foreach (Match match in PhraseRegex(text).Matches(allText, Math.Min(startIndex, allText.Length)))
                {
                    // BodyOfFinder turns the match's start and end offsets in allText into a
                    // TextRange in the document.
                    TextRange range = BodyOfFinder(target.Document.ContentStart, null, match.Index, match.Index + match.Length);
                    if (isUnderLine)
                    {
                        range.ApplyPropertyValue(FlowDocument.BackgroundProperty, hColor);
                    }
                    else
                    {
                        range.ApplyPropertyValue(FlowDocument.ForegroundProperty, hColor);
                    }
                    // Scrolls each coloured paragraph into view, so the last match is the one left
                    // visible after the loop.
                    range.Start.Paragraph.BringIntoView();
                }
                // Restores the original selection and makes its text black. This also replaces any
                // foreground colour that a match inside the selection was just given.
                target.Selection.Select(tr.Start, tr.End);
                target.Selection.ApplyPropertyValue(FlowDocument.ForegroundProperty, Brushes.Black);
            }));
        }

        /// <summary>
        /// Finds the words of a phrase, as HtmlRemoval.RemoveNoWords leaves them, in any case and
        /// whatever non-word characters stand between them in the document.
        /// </summary>
        private static Regex PhraseRegex(string phrase)
        {
            // Word characters are Latin letters, the Cyrillic ranges а-я and А-Я, and digits;
            // every other character counts as a separator.
            const string letter = "a-zA-Zа-яА-Я0-9";
            string[] words = phrase.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // For example, phrase "new  york" gives the words "new" and "york". The pattern then
            // matches "New-York" or "new, york" but not "newyork" or "renew york", because the
            // lookbehind and lookahead forbid a word character just outside the match.
            // Regex.Escape keeps any other characters in the words literal.
            return new Regex("(?<![" + letter + "])" + string.Join("[^" + letter + "]+", words.Select(Regex.Escape)) + "(?![" + letter + "])",
                             RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Возвращет часть параграфа в указанном диапазоне
        /// </summary>
        /// <param name="p1">Пункт текста, в котором позиция не имеет отношения к вставке</param>
        /// <param name="p2">Диапазон параграфа</param>
        /// <param name="searchpos">Начало диапазона поиска</param>
        /// <param name="endpos">Конец диапазона поиска</param>
        /// <returns>Диапазон текста</returns>
        public TextRange BodyOfFinder(TextPointer  p1, TextRange p2, int searchpos, int endpos)
        {
            // p1 serves only to reach the document start. Both offsets are counted from there in
            // GetTextFixed's string, so the range spans characters searchpos up to endpos.
            TextPointer a = BodyOfGraph(p1, searchpos);

            TextPointer b = BodyOfGraph(p1, endpos);

            TextRange e = new TextRange(
                a,
                b);

            return e;
        }
        /// <summary>
        /// Walks the text runs from the start of the document and returns the position j
        /// characters in, counting characters as GetTextFixed joins the runs.
        /// </summary>
        public TextPointer BodyOfGraph(TextPointer p, int j)
        {
            // Counting always restarts at the document start, so each call walks over all runs
            // before the wanted position. A highlight pass therefore walks the document twice for
            // every match.
            TextPointer navigator = p.DocumentStart;
            int ret = 0;

            // Stops at the document end, which is then the position returned.
            while (navigator.GetNextContextPosition(LogicalDirection.Forward) != null)
            {
                if (navigator.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    int length = navigator.GetTextRunLength(LogicalDirection.Forward);
                    // Because of the >= test, an offset at a run's end returns the end of that run
                    // rather than the start of the next. With runs "ab" and "cd", j = 2 lands
                    // after "b" and j = 3 lands after "c".
                    if (ret + length >= j)
                        return navigator.GetPositionAtOffset(j - ret);
                    ret += length;
                }
                navigator = navigator.GetNextContextPosition(LogicalDirection.Forward);
            }

            return navigator;
        }

        /// <summary>
        /// Underlines each occurrence of the word or phrase text in the document, as whole words
        /// in any case.
        /// </summary>
        private void HighlightText(RichTextBox target, string text, Brush hColor, bool isUnderLine, string targetText, bool multiMark = true)
        {
            // Follows the same steps as HighlightTextNew, except that every match receives an
            // underline decoration instead of a colour.
            target.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate () {

                TextRange tr = new TextRange(target.Selection.Start, target.Selection.End);
                target.Selection.ApplyPropertyValue(FlowDocument.BackgroundProperty, Brushes.White);

                var startIndex = 0;
                if (!multiMark)
                {

                    startIndex = Math.Max(0, text.IndexOf(targetText));
                }
                var allText = GetTextFixed(target);
                foreach (Match match in PhraseRegex(text).Matches(allText, Math.Min(startIndex, allText.Length)))
                {
                    TextRange range = BodyOfFinder(target.Document.ContentStart, null, match.Index, match.Index + match.Length);
                    // Applying the decoration replaces any decorations already on the range, such
                    // as strikethrough.
                    range.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
                    range.Start.Paragraph.BringIntoView();
                }
                target.Selection.Select(tr.Start, tr.End);
                target.Selection.ApplyPropertyValue(FlowDocument.ForegroundProperty, Brushes.Black);
            }));
        }
        private void RibbonApplicationMenuItem_Click_SaveAs(object sender, RoutedEventArgs e)
        {

            SaveAsMethod();
        }


        private void SaveAsMethod()
        {
            FileStream fileStream;
            // FilterIndex counts from 1, so 2 preselects the RTF filter.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog() { Filter = "Текстовый документ (*.txt)|*.txt|Файл RTF (*.rtf)|*.rtf|Текстовый файл с любым расширением (*.*)|*.*", FilterIndex = 2, RestoreDirectory = true };

            try
            {
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    
                    // OpenFile opens the chosen file for writing and creates it or cuts it to zero
                    // length.
                    if ((fileStream = (FileStream)saveFileDialog.OpenFile()) != null)
                    {
                      
                        string textData = "";
                        // The format follows the filter the user picked, not the file's extension.
                        // For example, "notes.rtf" saved under the *.txt filter is written as
                        // plain text.
                        if (saveFileDialog.FilterIndex == 2)
                        {
                            textData = getRTF(richTextBox1);
                        }
                        else
                        {
                            textData = getText(richTextBox1).Replace("\n", "\r\n");
                        }
                       
                      
                        // RTF and plain text alike are encoded as UTF-8 before they are written.
                        byte[] dataArray = new System.Text.UTF8Encoding(true).GetBytes(textData);
                        fileStream.Write(dataArray, 0, dataArray.Length);
                        fileStream.Close();
                    }
                    // The saved file becomes the current document: Save is enabled, and the MD5 of
                    // the present RTF becomes the reference state for the current mode in
                    // initialStateModes.
                    openedFile = saveFileDialog.FileName;
                    Save.IsEnabled = true;
                    initialStateModes[currentMode] = MyMD5.getMd5Hash(getRTF(richTextBox1));
                    this.Title = "Плагиата.НЕТ " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                                                 + " - " + openedFile;
                }

            }
            catch (Exception ex)
            {
                // Any failure inside the try, the dialog included, ends here. openedFile, the Save
                // button, the reference state and the title are then left unchanged.
                MessageBox.Show("Error: Could not write file to disk. Original error: " + ex.Message);
            }
        }

        private void RibbonApplicationMenuItem_Click_Import(object sender, RoutedEventArgs e)
        {

            // Nothing happens unless ConfirmCloseDocument returns true.
            bool result = ConfirmCloseDocument("Сохранить сделанные изменения?", "open");

            if (result)
            {


                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog() { Filter = "Документы Word (*.doc, *.docx)|*.doc; *docx", FilterIndex = 1, RestoreDirectory = true };


                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (FileOpen(openFileDialog.FileName))
                    {
                        // Only a successful import is added to the recent-files list.
                        mruManager.Add(openFileDialog.FileName);
                    }


                    // An imported Word document is treated as a new, unsaved one: the title shows
                    // the placeholder name and Save is disabled, so Save As is the way to store
                    // it. These steps also run when FileOpen returned false.
                    openedFile = openFileDialog.FileName;

                    Save.IsEnabled = false;
                    initialStateModes[currentMode] = MyMD5.getMd5Hash(getRTF(richTextBox1));
                    openedFile = "Новый документ";
                    this.Title = "Плагиата.НЕТ " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                                                 + " - " + openedFile;


                }
            }


        }

        private void RibbonApplicationMenuItem_Click_Open(object sender, RoutedEventArgs e)
        {


            bool result = ConfirmCloseDocument("Сохранить сделанные изменения?", "open");

            if (result)
            {
                // Word files are not in these filters, but "All files" lets one be chosen, and
                // FileOpen then imports it through Spire.Doc.
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog() { Filter = "Все поддерживаемые форматы (*.txt,*.rtf)|*.txt;*.rtf|Текстовые документы (*.txt)|*.txt|Файлы RTF(*.rtf)|*.rtf|Все файлы (*.*)|*.*", FilterIndex = 1, RestoreDirectory = true };


                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (FileOpen(openFileDialog.FileName))
                    {

                        // Names ending in "doc" or "docx", in any case, get the placeholder name
                        // with Save disabled; all other names become openedFile with Save enabled.
                        // For example, "a.RTF" enables Save and "b.Docx" does not.
                        if (!openFileDialog.FileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) & !openFileDialog.FileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase))
                        {
                            openedFile = openFileDialog.FileName;
                            Save.IsEnabled = true;
                        }
                        else
                        {
                            openedFile = "Новый документ";
                            Save.IsEnabled = false;
                        }
                        // The hash is taken after loading, so the freshly opened content becomes
                        // the reference state for the current mode.
                        initialStateModes[currentMode] = MyMD5.getMd5Hash(getRTF(richTextBox1));
                        this.Title = "Плагиата.НЕТ " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                                                   + " - " + openedFile;

                        mruManager.Add(openFileDialog.FileName);
                    }


                }
            }


        }


        /// <summary>
        /// Opens a file from the recent-files list with the same steps as the Open handler. The
        /// list entry is refreshed through mruManager.Add once the load succeeds.
        /// </summary>
        public void OpenMRUFile(string fileName)
        {

            bool result = ConfirmCloseDocument("Сохранить сделанные изменения?", "open");
            if (result)
            {
                if (FileOpen(fileName))
                {
                    mruManager.Add(fileName);
                    if (!fileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) & !fileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase))
                    {
                        openedFile = fileName;
                        Save.IsEnabled = true;
                    }
                    else
                    {
                        openedFile = "Новый документ";
                        Save.IsEnabled = false;
                    }


                    initialStateModes[currentMode] = MyMD5.getMd5Hash(getRTF(richTextBox1));
                    this.Title = "Плагиата.НЕТ " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                                             + " - " + openedFile;
                }
            }
        }
        /// <summary>
        /// Loads a file into richTextBox1 and returns false when the read or the Word import fails; a
        /// failed Word import shows a message and leaves the document cleared.
        /// </summary>
        private bool FileOpen(string openFileName)
        {
            bool trouble = false;
            // The extension test ignores case and matches any name ending in "doc".
            if (openFileName.EndsWith("doc", StringComparison.OrdinalIgnoreCase) | openFileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase))
            {
                // The document is cleared first, so a failed import leaves it empty.
                richTextBox1.Document.Blocks.Clear();
                try
                {
                    // Spire.Doc reads the Word file and converts it to RTF in memory, and that RTF
                    // is then loaded into the empty document.
                    Document document = new Document();
                    document.LoadFromFile(openFileName);

                    MemoryStream mem = new MemoryStream();
                    document.SaveToStream(mem, Spire.Doc.FileFormat.Rtf);

                    // A range from ContentStart to ContentStart inserts the loaded content at the
                    // start of the empty document.
                    TextRange range = new TextRange(
                          richTextBox1.Document.ContentStart,
                          richTextBox1.Document.ContentStart);
                    range.Load(mem, DataFormats.Rtf);
                    mem.Close();
                    // The loaded document is written back out as RTF so that its markup can be
                    // edited as a string.
                    var str = getRTF(richTextBox1);

                    // Every font declared with charset 0 is switched to charset 204, and the
                    // document is rebuilt from the edited RTF. The string goes back to bytes with
                    // the same default code page that getRTF used to decode them.
                    str = str.Replace("fcharset0", "fcharset204");
                    richTextBox1.Document.Blocks.Clear();

                    mem = new MemoryStream(System.Text.Encoding.Default.GetBytes(str));

                    range = new TextRange(
                          richTextBox1.Document.ContentStart,
                          richTextBox1.Document.ContentStart);
                    range.Load(mem, DataFormats.Rtf);
                    mem.Close();
                }
                catch
                {
                    System.Windows.MessageBox.Show("Импортировать файл не удалось!");
                    trouble = true;
                }
            }
            else
            {
                try
                {

                    // Characters are decoded with whatever encoding HtmlRemoval.GetEncoding
                    // returns for the file.
                    using (StreamReader streamReader = new StreamReader(openFileName, HtmlRemoval.GetEncoding(openFileName)))
                    {

                        FileInfo fileInfo = new FileInfo(openFileName);
                        var text = "";
                        // The buffer is sized by the file's byte length, which is at least the
                        // character count for any encoding. Only the characters each Read returns
                        // are added to text.
                        char[] data = new char[fileInfo.Length];
                        // Peek returns -1 at the end of the stream, which ends the loop.
                        while (streamReader.Peek() >= 0)
                        {
                            int read = streamReader.Read(data, 0, data.Length);
                            text += new string(data, 0, read);
                        }
                        data = null;
                        // In URL-test mode the text goes to textBox1, and the rich text box is
                        // left untouched.
                        if (isUrlTest)
                        {
                            textBox1.Text = text;
                        }
                        else
                        {


                            richTextBox1.Document.Blocks.Clear();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            TextRange range = new TextRange(
                                richTextBox1.Document.ContentStart,
                                richTextBox1.Document.ContentStart);


                            // Any text that contains "{\rtf1" is loaded as RTF, whatever the
                            // file's extension, after being turned back into bytes with the
                            // default code page. Other text is inserted as plain text with its NUL
                            // characters removed.
                            if (text.Contains(@"{\rtf1"))
                            {
                                var mem = new MemoryStream(System.Text.Encoding.Default.GetBytes(text));
                                range.Load(mem, DataFormats.Rtf);

                                mem.Close();
                            }
                            else
                                range.Text = text.Replace("\0", "");


                            // Puts the caret at the start of the new document and replaces
                            // richTextResult's content with an empty document.
                            TextPointer pointer = richTextBox1.Document.ContentStart;
                            richTextBox1.Selection.Select(pointer, pointer);
                            richTextResult.Document = new FlowDocument();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);
                    trouble = true;
                }
            }
            if (!trouble)
            {
                 // Turning undo off clears the undo stack, so undo cannot step back into the
                 // previous document. The limit of -1 then allows unlimited undo for edits made
                 // after the load.
                 richTextBox1.IsUndoEnabled = false;
                 richTextBox1.UndoLimit = 0;

                 richTextBox1.IsUndoEnabled = true;
                 richTextBox1.UndoLimit = -1;
                 GC.Collect();
                 GC.WaitForPendingFinalizers();
                 GC.Collect();
                GC.WaitForPendingFinalizers();
                return true;
            }
            else
            { return false; }

        }

        /// <summary>
        /// Pastes from the clipboard through the RichTextBox's own paste, not through copyRTF and
        /// pasteRTF.
        /// </summary>
        private void ribbonButtonPaste_Click(object sender, RoutedEventArgs e)
        {
            richTextBox1.Paste();
        }

        private void comboBoxFont2_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TextRange docRange = new TextRange(
                  richTextBox1.Selection.Start,
                  richTextBox1.Selection.End);


            // If the event did not come from a RibbonGallery, nothing is applied.
            RibbonGallery combo = e.OriginalSource as RibbonGallery;

            if (combo == null)
                return;

            // The gallery's selected item is passed as the new font family value for the
            // selection.
            docRange.ApplyPropertyValue(TextBlock.FontFamilyProperty, combo.SelectedItem);
        }

        private void ribbonButtonBold_Click(object sender, RoutedEventArgs e)
        {

            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);

            // When the selection mixes weights, GetPropertyValue returns
            // DependencyProperty.UnsetValue, which does not equal Bold. A mixed selection
            // therefore becomes all bold, and only a fully bold one goes back to Normal.
            if (tr.GetPropertyValue(FontWeightProperty).Equals(FontWeights.Bold))
            {

                tr.ApplyPropertyValue(FontWeightProperty, FontWeights.Normal);
            }
            else
                tr.ApplyPropertyValue(FontWeightProperty, FontWeights.Bold);

        }

        private void ribbonButtonItalic_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);

            // As with bold, a selection of mixed styles becomes italic.
            if (tr.GetPropertyValue(FontStyleProperty).Equals(FontStyles.Italic))
                tr.ApplyPropertyValue(FontStyleProperty, FontStyles.Normal);
            else
                tr.ApplyPropertyValue(FontStyleProperty, FontStyles.Italic);
        }

        private void ribbonButtonUnderline_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);

            // Underline and strikethrough share TextDecorationsProperty, so setting one replaces
            // the other, and null removes both.
            if (tr.GetPropertyValue(Inline.TextDecorationsProperty).Equals(TextDecorations.Underline))
                tr.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
            else
                tr.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
        }

        private void ribbonButtonStrikethrough_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);

            if (tr.GetPropertyValue(Inline.TextDecorationsProperty).Equals(TextDecorations.Strikethrough))
                tr.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
            else
                tr.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Strikethrough);
        }

        private void ribbonButtonAlignLeft_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
            // Alignment is a paragraph property, so it applies to every paragraph the selection
            // touches, even in part.
            tr.ApplyPropertyValue(FlowDocument.TextAlignmentProperty, TextAlignment.Left);
        }

        private void ribbonButtonAlignCenter_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
            tr.ApplyPropertyValue(FlowDocument.TextAlignmentProperty, TextAlignment.Center);
        }

        private void ribbonButtonAlignRight_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
            tr.ApplyPropertyValue(FlowDocument.TextAlignmentProperty, TextAlignment.Right);
        }

        private void ribbonButtonJustify_Click(object sender, RoutedEventArgs e)
        {
            TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
            tr.ApplyPropertyValue(FlowDocument.TextAlignmentProperty, TextAlignment.Justify);
        }

        private void comboBoxFontSize2_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TextRange docRange = new TextRange(
                  richTextBox1.Selection.Start,
                  richTextBox1.Selection.End);


            RibbonGallery combo = e.OriginalSource as RibbonGallery;


            // The gallery's selected item becomes the font size of the selection.
            docRange.ApplyPropertyValue(TextBlock.FontSizeProperty, combo.SelectedItem);
        }

        private void ribbonButtonHighlightColor_Click(object sender, RoutedEventArgs e)
        {
            // If the colour dialog is cancelled, nothing changes.
            ColorPicker.ColorDialog cp = new ColorPicker.ColorDialog();
            if (cp.ShowDialog() == true)
            {
                {
                    TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
                    // The chosen colour is wrapped in a new SolidColorBrush and set as the
                    // background of the selection.
                    tr.ApplyPropertyValue(FlowDocument.BackgroundProperty, new SolidColorBrush(cp.SelectedColor));
                }
            }
        }


        private void ribbonButtonTextColor_Click(object sender, RoutedEventArgs e)
        {
            ColorPicker.ColorDialog cp = new ColorPicker.ColorDialog();
            if (cp.ShowDialog() == true)
            {
                {
                    TextRange tr = new TextRange(richTextBox1.Selection.Start, richTextBox1.Selection.End);
                    tr.ApplyPropertyValue(FlowDocument.ForegroundProperty, new SolidColorBrush(cp.SelectedColor));
                }
            }
        }


        private void RibbonApplicationMenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            NorlaLia.Windows.Window1 window = new NorlaLia.Windows.Window1();
            window.ShowDialog();

        }



        private void RibbonApplicationMenuItem_Click_Settings(object sender, RoutedEventArgs e)
        {

            FormConfig formConfig = new FormConfig();
            formConfig.ShowDialog();
            
        }

        #region Архитектура и логика взаимодействия

        /// <summary>
        /// Polls autoTest once a second until the test finishes or autoTestSkiped is set. Because
        /// it blocks its thread with Thread.Sleep until then, running it on the UI thread would
        /// freeze the window.
        /// </summary>
        private void bgThreadTest()
        {
            DisableStart();
            // configList is handed over before threadsStart, so the test starts with the current
            // settings.
            autoTest.configList = configList;
            autoTest.threadsStart();

            while (true)
            {
                // The cookie value is copied on each pass, so a change to cookieNew reaches the
                // test within about a second.
                autoTest.textBoxCoo = cookieNew;
                // Every line that getLogs returns is appended to richTextLog in order.
                List<string> log = autoTest.getLogs();
                for (int i = 0; i < log.Count; i++)
                {
                    addText(richTextLog, log[i]);
                }

                if (autoTest.closeRequested)
                {
                    // Close does not end this loop; it goes on polling until a finish or skip flag
                    // is set. WPF only allows Close on the window's own thread.
                    Dispatcher.Invoke(new Action(Close));
                }
                if (autoTest.capchaRaised)
                {
                    // The captcha handler runs first with the captcha URL, and continueTest is
                    // called only after it returns.
                    raiseCapchaNew(this, autoTest.capchaUrl);
                    autoTest.continueTest();
                }
                if (autoTest.testFinished)
                {
                    // The start controls are re-enabled on either way out of the loop, finish or
                    // skip.
                    EnableStart();
                    break;
                }
                if (autoTestSkiped)
                {
                    addText(richTextLog, "Проверка настроек отменена\r");
                    EnableStart();
                    break;
                }
                // Waits one second between polls.
                Thread.Sleep(1000);
            }
        }
        #endregion
    }



}
