/*
 * A find-and-replace dialog, built as a Windows Forms form, that searches and edits the WPF
 * RichTextBox held by the MainWindow stored in _editorForm. Each button handler first calls
 * UpdateSearchProperties to copy the dialog's controls into the private fields, then passes those
 * fields to FindNext or ReplaceAll. Both methods run a Regex over the document's plain text and
 * map the character offsets of each match back to TextPointers, either by bisection in
 * GetPositionAtOffset or by walking text runs in FindNext, before selecting or replacing the text.
 * EditorForm must be set before any button is clicked, and closing the form only hides it, so one
 * instance can be shown again.
 */
namespace NorlaLia
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Windows.Documents;
    using System.Windows;
    using System.Windows.Controls;


	/// <summary>
	/// Summary description for FindForm.
    /// </summary>
	public class FindForm : System.Windows.Forms.Form
    {
        #region Find
        /// <summary>
        /// Replaces every match in one pass. The matches are found once, on a snapshot of the text
        /// taken before any edit.
        /// </summary>
        private void ReplaceAll(RichTextBox target, string search, string replace,
                           RegexOptions ro)
        {
            // The term is escaped, as FindNext does, so it is matched literally.
            Regex re = new Regex(Regex.Escape(search), ro);
            // Kept at ContentStart, so each iteration measures its offsets from the document start
            // in the edited text.
            TextPointer myTextPointer = target.Document.ContentStart;
            TextRange textRange = new TextRange(target.Document.ContentStart,
                                        target.Document.ContentEnd);
            string rtbContent = textRange.Text;

            int offsetChanged = 0;
            MatchCollection theMatches = re.Matches(rtbContent, 0);

            foreach (Match theMatch in theMatches)
            {
                // Each replacement is wrapped in its own BeginChange/EndChange block.
                target.BeginChange();
                // offsetChanged holds the total length change from earlier replacements and is
                // added before it is updated for this match. For example, replacing "ab" with
                // "xyz" at snapshot indexes 0 and 5 edits at 0 and then at 6.
                int findStartPos = theMatch.Index + offsetChanged;
                int replaceLength = theMatch.Length;
                offsetChanged += replace.Length - theMatch.Length;
                
                // The pointers are computed again on every pass because the previous replacement
                // has changed the document.
                TextPointer start = GetPositionAtOffset(myTextPointer, findStartPos,
                                                LogicalDirection.Forward);
                TextPointer end = GetPositionAtOffset(myTextPointer,
                         findStartPos + replaceLength, LogicalDirection.Forward);
                target.Selection.Select(start, end);
                target.Selection.Text = replace;

                target.EndChange();
            }
        }

        /// <summary>
        /// Finds the position whose TextRange text length from startingPoint equals offset, by
        /// bisection. Probes are made in symbol offsets, and each probe is measured in text
        /// characters. With plain text of length 100 and offset 30 going Forward, the probes are
        /// 50, 25, 37, 31, 28, 29 and then 30, where it stops. The loop ends only when a probe or
        /// the current bound measures exactly offset. The bounds always come from
        /// _editorForm.richTextBox1, not from the box that startingPoint belongs to.
        /// </summary>
        private TextPointer GetPositionAtOffset(TextPointer startingPoint, int offset,
                                            LogicalDirection direction)
        {
            TextPointer result = null, pointer = null;

            // Forward searches are bounded by ContentEnd and use a positive offset. Backward
            // searches are bounded by ContentStart and use a negative one.
            if (direction == LogicalDirection.Forward)
            {
                pointer = _editorForm.richTextBox1.Document.ContentEnd;
                if (offset < 0)
                {
                    offset = Math.Abs(offset); ;
                }
            }
            if (direction == LogicalDirection.Backward)
            {
                pointer = _editorForm.richTextBox1.Document.ContentStart;
                if (offset > 0)
                {
                    offset = -offset;
                }
            }

            bool found = false;
            TextPointer offsetPointer = null;

            int offsetLennthStart = Math.Abs(GetOffsetInTextLength(startingPoint,
                                                                        pointer));
            // The first probe goes halfway toward the bound. The text length is used as the symbol
            // count, which matches only where no element tags lie between the two positions.
            int offsetNext = direction == LogicalDirection.Backward ?
                     -(offsetLennthStart / 2) : offsetLennthStart / 2;
            result = startingPoint.GetPositionAtOffset(offsetNext, direction);
            int offsetLengthResult = Math.Abs(GetOffsetInTextLength(startingPoint,
                                                                           result));
            while (!found)
            {
                // An exact hit at the probe, or at the current outer bound, ends the search.
                if (Math.Abs(offsetLengthResult) == Math.Abs(offset))
                {
                    found = true;
                    offsetPointer = result;
                }
                else if (Math.Abs(offsetLennthStart) == Math.Abs(offset))
                {
                    found = true;
                    offsetPointer = pointer;
                }
                else if (Math.Abs(offset) < Math.Abs(offsetLengthResult))
                {
                    pointer = result;
                    offsetLennthStart = offsetLengthResult;
                    offsetNext = direction == LogicalDirection.Backward ?
                     -(offsetLennthStart / 2) : offsetLennthStart / 2;
                    result = startingPoint.GetPositionAtOffset(offsetNext, direction);
                    offsetLengthResult = Math.Abs(GetOffsetInTextLength(startingPoint,
                                                                               result));
                }
                else // Math.Abs(offset) > Math.Abs(offsetLengthResult)
                {
                    int offsetToframe = startingPoint.GetOffsetToPosition(result);
                    int offsetToPointer = startingPoint.GetOffsetToPosition(pointer);
                    int offsetMove = (Math.Abs(offsetToframe) + Math.Abs
                                                    (offsetToPointer)) / 2;
                    if (direction == LogicalDirection.Backward)
                    {
                        offsetMove = -offsetMove;
                    }

                    TextPointer pNew = startingPoint.GetPositionAtOffset
                                                    (offsetMove, direction);
                    int offsetNew = GetOffsetInTextLength(startingPoint, pNew);

                    if (Math.Abs(offset) < Math.Abs(offsetNew))
                    {
                        pointer = pNew;
                        offsetLennthStart = offsetNew;
                    }
                    else
                    {
                        result = pNew;
                        offsetLengthResult = offsetNew;
                    }
                }
            }
            return offsetPointer;
        }

        /// <summary>
        /// Length of the text between two pointers as TextRange.Text renders it. A null pointer on
        /// either side gives 0.
        /// </summary>
        private int GetOffsetInTextLength(TextPointer pointer1, TextPointer pointer2)
        {
            if (pointer1 == null || pointer2 == null)
            {
                return 0;
            }
            TextRange textRange = new TextRange(pointer1, pointer2);
            return textRange.Text.Length;
        }

        /// <summary>
        /// Same measure without the null check. Because ReplaceAll and FindNext2 search the same
        /// TextRange.Text rendering, lengths measured here line up with the regex match indexes.
        /// </summary>
        private static int GetPos(TextPointer start, TextPointer p)
        {
            TextRange textRange = new TextRange(start, p);
            return textRange.Text.Length;
        }

        /// <summary>
        /// Treats search as a regular expression without escaping it. The search starts after the
        /// current selection going Forward, or at the selection start going Backward.
        /// </summary>
        private int FindNext2(RichTextBox target, string search, LogicalDirection ld,
                RegexOptions ro, bool isReplace, string replace)
        {

            try
            {
                bool searchBackWard = false;
                if (ld == LogicalDirection.Backward)
                {
                    // With RightToLeft the regex scans leftward from the start index, so it looks
                    // for matches ending before the selection start.
                    ro = ro | RegexOptions.RightToLeft;
                    searchBackWard = true;
                }
                int index = 0, length = 0;

                TextPointer start = target.Document.ContentStart;
                TextPointer end = target.Document.ContentEnd;
                int startIndex = GetPos(start, target.Selection.Start);
                int selectedLength = target.Selection.Text.Length;
                int docLength = GetPos(start, end);
                TextRange textRange = new TextRange(target.Document.ContentStart,
                                          target.Document.ContentEnd);
                string rtbText = textRange.Text;
                Regex theRegex = new Regex(search, ro);
                Match theMatch = theRegex.Match(rtbText, searchBackWard ?
                                               startIndex : startIndex + selectedLength);
                // A failed Match has Index 0 and Length 0, so when nothing is found the selection
                // collapses to the document start and the method returns -1.
                index = theMatch.Index;
                length = theMatch.Length;
                
                TextPointer startPointer = target.Document.ContentStart;
                TextPointer startf = GetPositionAtOffset(startPointer, index,
                                              LogicalDirection.Forward);
                TextPointer end2 = GetPositionAtOffset(startPointer, index + length,
                                             LogicalDirection.Forward);
                target.Selection.Select(startf, end2);

                Rect charRec = target.Selection.Start.GetCharacterRect
                                              (LogicalDirection.Forward);
                // charRec.Top is relative to the viewport. Adding VerticalOffset gives the
                // absolute position, and subtracting half the height centres the selection.
                double vOff = charRec.Top + target.VerticalOffset;
                target.ScrollToVerticalOffset(vOff - target.ActualHeight / 2);

                // The replacement is written only after a non-empty match has been selected.
                if (isReplace && length > 0)
                {
                    target.Selection.Text = replace;
                }
                target.Focus();
                if (length == 0)
                {
                    // Not found;
                    return -1;
                }

                return theMatch.Index;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Finds the search term literally and selects it, replacing it when isReplace is set. The
        /// text is built by concatenating text runs, with no paragraph separators, so offsets are
        /// mapped by walking runs again instead of through GetPositionAtOffset.
        /// </summary>
        private int FindNext(RichTextBox target, string search, LogicalDirection ld,
                        RegexOptions ro, bool isReplace, string replace)
        {
            try
            {
                search = search.Trim();
                search = Regex.Escape(search);
                // Regex.Escape writes a space as backslash-space, and that escaped space is
                // swapped for _editorForm.eregiSpaceConv.
                search = search.Replace("\\ ", _editorForm.eregiSpaceConv);
                TextPointer start = target.Document.ContentStart;
                string contentStart = "";
                // Concatenating GetTextInRun at every context position gathers only run text.
                // Positions that are not text add an empty string.
                while (start != null)
                {
                    string tmp = start.GetTextInRun(LogicalDirection.Forward);
                    contentStart += tmp;
                    start = start.GetNextContextPosition(LogicalDirection.Forward);
                }
                TextPointer end = target.Selection.End;
                string contentEnd = "";

                // Only the length of contentEnd is used. It equals the number of run characters
                // before the selection end.
                while (end != null)
                {
                    string tmp = end.GetTextInRun(LogicalDirection.Backward);
                    contentEnd += tmp;
                    end = end.GetNextContextPosition(LogicalDirection.Backward);
                }

                Regex theRegex;
                if (ld == LogicalDirection.Backward)
                {
                    ro = ro | RegexOptions.RightToLeft;
                }
                TextRange textRange = new TextRange(target.Document.ContentStart,
                                                target.Document.ContentEnd);
                theRegex = new Regex(search, ro);
                // contentEnd already ends at the selection end, so a forward search starts there.
                int startIndex = contentEnd.Length;
                if (ld == LogicalDirection.Backward)
                {
                    // Backward searches start one character before the selection end. At the
                    // document start this gives -1, Match throws, and the outer catch returns -1.
                    startIndex--;
                }

                Match theMatch = theRegex.Match(contentStart, startIndex);

                try
                {
                    if (theMatch.Success)
                    {
                        int remainChars = 0;
                        int remainCharsOld = 0;
                        start = target.Document.ContentStart;
                        // Adds up run lengths until the run that contains the match index is
                        // reached. remainCharsOld keeps the characters before that run. With runs
                        // "Hello " and "world" and index 8, the loop stops at the second run with
                        // remainCharsOld 6, and the pointer moves 2 characters into "world".
                        while (remainChars <= theMatch.Index)
                        {
                            remainCharsOld = remainChars;
                            start = start.GetNextContextPosition(LogicalDirection.Forward);
                            string p = start.GetTextInRun(LogicalDirection.Forward);
                            remainChars = start.GetTextRunLength(LogicalDirection.Forward)
                                                                + remainChars;
                        }
                        start = start.GetPositionAtOffset(theMatch.Index - remainCharsOld);

                        TextPointer end2 = start;
                        int movingIndex = theMatch.Length;
                        // Moves the end forward across runs until the characters left fit inside
                        // the current run.
                        while (true)
                        {
                            if (end2.GetTextInRun(LogicalDirection.Forward).Length >=
                                                                     movingIndex)
                            {
                                end2 = end2.GetPositionAtOffset(movingIndex);
                                break;
                            }
                            movingIndex -= end2.GetTextInRun(LogicalDirection.Forward).Length;
                            end2 = end2.GetNextContextPosition(LogicalDirection.Forward);
                        }
                        target.Selection.Select(start, end2);

                        // The replacement goes to the match found after the current selection,
                        // since the search starts at the selection end.
                        if (isReplace)
                        {
                            target.Selection.Text = replace;
                        }

                        target.Focus();
                        Rect charRec = target.Selection.Start.GetCharacterRect
                                                     (LogicalDirection.Forward);
                        double vOff = charRec.Top + target.VerticalOffset;
                        target.ScrollToVerticalOffset(vOff - target.ActualHeight / 2);
                        return theMatch.Index;
                    }
                    else
                    {
                        return -1;
                    }
                }
                catch (Exception err)
                {
                    System.Windows.MessageBox.Show(err.Message);
                    return -1;
                }
            }
            catch
            {
                return -1;
            }
        }
        #endregion

	    private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelFindWith;
        private System.Windows.Forms.TextBox textBoxFindWhat;
        private System.Windows.Forms.Button buttonFindNext;
        private System.Windows.Forms.Button buttonCancelDialog;
        private System.Windows.Forms.CheckBox checkBoxMatchCase;
        private System.Windows.Forms.GroupBox groupBoxDirection;
        private System.Windows.Forms.RadioButton radioButtonDown;
        private System.Windows.Forms.RadioButton radioButtonUp;
        private System.Windows.Forms.TextBox textBoxReplaceWith;
        private System.Windows.Forms.Label labelReplaceWith;
        private System.Windows.Forms.Button buttonReplace;
        private System.Windows.Forms.Button buttonReplaceAll;
        /// <summary>
        /// The window whose richTextBox1 is searched. Every button handler and GetPositionAtOffset
        /// dereference it, so it must be set through EditorForm first.
        /// </summary>
        private MainWindow _editorForm;
        
        /// <summary>
        /// The text to search.
        /// </summary>
        private string _searchTerm;

        /// <summary>
        /// The text to replace.
        /// </summary>
        private string _replaceTerm;

        /// <summary>
        /// The direction in which to search.
        /// </summary>
        private LogicalDirection _searchDirection;

        /// <summary>
        /// The case sensitivity to use for searching.
        /// </summary>
        private RegexOptions _searchCaseSensitivity;

        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelFindWith = new System.Windows.Forms.Label();
            this.textBoxFindWhat = new System.Windows.Forms.TextBox();
            this.buttonFindNext = new System.Windows.Forms.Button();
            this.buttonCancelDialog = new System.Windows.Forms.Button();
            this.checkBoxMatchCase = new System.Windows.Forms.CheckBox();
            this.groupBoxDirection = new System.Windows.Forms.GroupBox();
            this.radioButtonDown = new System.Windows.Forms.RadioButton();
            this.radioButtonUp = new System.Windows.Forms.RadioButton();
            this.textBoxReplaceWith = new System.Windows.Forms.TextBox();
            this.labelReplaceWith = new System.Windows.Forms.Label();
            this.buttonReplace = new System.Windows.Forms.Button();
            this.buttonReplaceAll = new System.Windows.Forms.Button();
            this.groupBoxDirection.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFindWith
            // 
            this.labelFindWith.AutoSize = true;
            this.labelFindWith.Location = new System.Drawing.Point(7, 13);
            this.labelFindWith.Name = "labelFindWith";
            this.labelFindWith.Size = new System.Drawing.Size(29, 13);
            this.labelFindWith.TabIndex = 0;
            this.labelFindWith.Text = "Что:";
            // 
            // textBoxFindWhat
            // 
            this.textBoxFindWhat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFindWhat.Location = new System.Drawing.Point(68, 15);
            this.textBoxFindWhat.Name = "textBoxFindWhat";
            this.textBoxFindWhat.Size = new System.Drawing.Size(183, 20);
            this.textBoxFindWhat.TabIndex = 1;
            // 
            // buttonFindNext
            // 
            this.buttonFindNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFindNext.Location = new System.Drawing.Point(267, 12);
            this.buttonFindNext.Name = "buttonFindNext";
            this.buttonFindNext.Size = new System.Drawing.Size(86, 23);
            this.buttonFindNext.TabIndex = 4;
            this.buttonFindNext.Text = "Найти далее";
            this.buttonFindNext.UseVisualStyleBackColor = true;
            this.buttonFindNext.Click += new System.EventHandler(this.buttonFindNext_Click);
            // 
            // buttonCancelDialog
            // 
            this.buttonCancelDialog.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonCancelDialog.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancelDialog.Location = new System.Drawing.Point(267, 95);
            this.buttonCancelDialog.Name = "buttonCancelDialog";
            this.buttonCancelDialog.Size = new System.Drawing.Size(86, 23);
            this.buttonCancelDialog.TabIndex = 9;
            this.buttonCancelDialog.Text = "Отмена";
            this.buttonCancelDialog.UseVisualStyleBackColor = true;
            this.buttonCancelDialog.Click += new System.EventHandler(this.buttonCancelDialog_Click);
            // 
            // checkBoxMatchCase
            // 
            this.checkBoxMatchCase.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.checkBoxMatchCase.AutoSize = true;
            this.checkBoxMatchCase.Location = new System.Drawing.Point(10, 92);
            this.checkBoxMatchCase.Name = "checkBoxMatchCase";
            this.checkBoxMatchCase.Size = new System.Drawing.Size(120, 17);
            this.checkBoxMatchCase.TabIndex = 7;
            this.checkBoxMatchCase.Text = "С учетом регистра";
            this.checkBoxMatchCase.UseVisualStyleBackColor = true;
            // 
            // groupBoxDirection
            // 
            this.groupBoxDirection.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.groupBoxDirection.Controls.Add(this.radioButtonDown);
            this.groupBoxDirection.Controls.Add(this.radioButtonUp);
            this.groupBoxDirection.Location = new System.Drawing.Point(130, 92);
            this.groupBoxDirection.Name = "groupBoxDirection";
            this.groupBoxDirection.Size = new System.Drawing.Size(131, 53);
            this.groupBoxDirection.TabIndex = 8;
            this.groupBoxDirection.TabStop = false;
            this.groupBoxDirection.Text = "Направление";
            // 
            // radioButtonDown
            // 
            this.radioButtonDown.AutoSize = true;
            this.radioButtonDown.Checked = true;
            this.radioButtonDown.Location = new System.Drawing.Point(71, 19);
            this.radioButtonDown.Name = "radioButtonDown";
            this.radioButtonDown.Size = new System.Drawing.Size(50, 17);
            this.radioButtonDown.TabIndex = 1;
            this.radioButtonDown.TabStop = true;
            this.radioButtonDown.Text = "Вниз";
            this.radioButtonDown.UseVisualStyleBackColor = true;
            // 
            // radioButtonUp
            // 
            this.radioButtonUp.Location = new System.Drawing.Point(7, 19);
            this.radioButtonUp.Name = "radioButtonUp";
            this.radioButtonUp.Size = new System.Drawing.Size(58, 17);
            this.radioButtonUp.TabIndex = 0;
            this.radioButtonUp.Text = "Вверх";
            this.radioButtonUp.UseVisualStyleBackColor = true;
            // 
            // textBoxReplaceWith
            // 
            this.textBoxReplaceWith.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxReplaceWith.Location = new System.Drawing.Point(68, 42);
            this.textBoxReplaceWith.Name = "textBoxReplaceWith";
            this.textBoxReplaceWith.Size = new System.Drawing.Size(183, 20);
            this.textBoxReplaceWith.TabIndex = 3;
            // 
            // labelReplaceWith
            // 
            this.labelReplaceWith.AutoSize = true;
            this.labelReplaceWith.Location = new System.Drawing.Point(7, 39);
            this.labelReplaceWith.Name = "labelReplaceWith";
            this.labelReplaceWith.Size = new System.Drawing.Size(32, 13);
            this.labelReplaceWith.TabIndex = 2;
            this.labelReplaceWith.Text = "Чем:";
            // 
            // buttonReplace
            // 
            this.buttonReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReplace.Location = new System.Drawing.Point(267, 39);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new System.Drawing.Size(86, 23);
            this.buttonReplace.TabIndex = 5;
            this.buttonReplace.Text = "Заменить";
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new System.EventHandler(this.buttonReplace_Click);
            // 
            // buttonReplaceAll
            // 
            this.buttonReplaceAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReplaceAll.Location = new System.Drawing.Point(267, 67);
            this.buttonReplaceAll.Name = "buttonReplaceAll";
            this.buttonReplaceAll.Size = new System.Drawing.Size(86, 23);
            this.buttonReplaceAll.TabIndex = 6;
            this.buttonReplaceAll.Text = "Заменить все";
            this.buttonReplaceAll.UseVisualStyleBackColor = true;
            this.buttonReplaceAll.Click += new System.EventHandler(this.buttonReplaceAll_Click);
            // 
            // FindForm
            // 
            this.AcceptButton = this.buttonFindNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancelDialog;
            this.ClientSize = new System.Drawing.Size(359, 147);
            this.Controls.Add(this.buttonReplaceAll);
            this.Controls.Add(this.buttonReplace);
            this.Controls.Add(this.textBoxReplaceWith);
            this.Controls.Add(this.labelReplaceWith);
            this.Controls.Add(this.groupBoxDirection);
            this.Controls.Add(this.checkBoxMatchCase);
            this.Controls.Add(this.buttonCancelDialog);
            this.Controls.Add(this.buttonFindNext);
            this.Controls.Add(this.textBoxFindWhat);
            this.Controls.Add(this.labelFindWith);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindForm";
            this.Text = "Find";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FindForm_FormClosing);
            this.groupBoxDirection.ResumeLayout(false);
            this.groupBoxDirection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// Builds the controls only. The target window is assigned afterwards through EditorForm.
        /// </summary>
        public FindForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// These getters return the values captured by the last UpdateSearchProperties call and are
        /// null or default before the first button click.
        /// </summary>
        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }
        }

        public RegexOptions SearchCaseSensitivity
        {
            get
            {
                return _searchCaseSensitivity;
            }
        }

        public string ReplaceTerm
        {
            get
            {
                return _replaceTerm;
            }
        }

        public LogicalDirection SearchDirection
        {
            get
            {
                return _searchDirection;
            }
        }

        public MainWindow EditorForm
        {
            get
            {
                return _editorForm;
            }
            set
            {
                _editorForm = value;
            }
        }

        /// <summary>
        /// Adjusts the title, height and visible controls for plain searching.
        /// </summary>
        public void ShowFindMode()
        {
            this.Text = "Найти";
            this.Height = 129;
            textBoxReplaceWith.Visible = false;
            buttonReplace.Visible = false;
            buttonReplaceAll.Visible = false;
            labelReplaceWith.Visible = false;
            groupBoxDirection.Visible = true;
        }

        /// <summary>
        /// Shows the replace field and the Replace button. Replace All stays hidden here, as it
        /// does in find mode.
        /// </summary>
        public void ShowReplaceMode()
        {
            this.Text = "Замена";
            this.Height = 159;
            textBoxReplaceWith.Visible = true;
            buttonReplace.Visible = true;
            buttonReplaceAll.Visible = false;
            labelReplaceWith.Visible = true;
            groupBoxDirection.Visible = true;
        }

        private void buttonFindNext_Click(object sender, System.EventArgs e)
        {
            UpdateSearchProperties();
            // A return of -1 covers both "not found" and a swallowed exception, and either one
            // shows the message.
            int i = FindNext(_editorForm.richTextBox1, _searchTerm, _searchDirection, _searchCaseSensitivity, false, "");
            if (i == -1)
            {
                System.Windows.MessageBox.Show("Не удается найти \"" + _searchTerm + "\"");
            }
        }

        private void buttonReplace_Click(object sender, System.EventArgs e)
        {
            UpdateSearchProperties();
            // Unlike Find Next, no message is shown when nothing is found.
            FindNext(_editorForm.richTextBox1, _searchTerm, _searchDirection, _searchCaseSensitivity, true, _replaceTerm);
        }

        private void buttonReplaceAll_Click(object sender, System.EventArgs e)
        {
            UpdateSearchProperties();
            ReplaceAll(_editorForm.richTextBox1, _searchTerm, _replaceTerm, _searchCaseSensitivity);
        }

        private void UpdateSearchProperties()
        {
            _searchTerm = textBoxFindWhat.Text;
            _replaceTerm = textBoxReplaceWith.Text;
            // The Down radio button maps to Forward and anything else to Backward.
            _searchDirection = radioButtonDown.Checked ? LogicalDirection.Forward : LogicalDirection.Backward;
            // A checked box means a case-sensitive search (no options). An unchecked box adds
            // IgnoreCase.
            _searchCaseSensitivity =  checkBoxMatchCase.Checked ? RegexOptions.None : RegexOptions.IgnoreCase;
        }

        private void FindForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The close is cancelled on every close request, so the same dialog and its last
            // inputs stay available to be shown again.
            Hide();
            e.Cancel = true; // this prevents the form from being disposed
        }

        /// <summary>
        /// Cancel is also the form's CancelButton, so Esc runs this handler and hides the form
        /// without disposing it.
        /// </summary>
        private void buttonCancelDialog_Click(object sender, System.EventArgs e)
        {
            Hide();
        }
	}
}
