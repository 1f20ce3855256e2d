/*
 * Provides the dialog shared by the two list-import forms. A subclass constructor calls ShowLists
 * to fill the count label and the read-only list. Browse puts a chosen path into the file box, and
 * Import passes that path to the subclass's Import, shows the returned line and refreshes through
 * ShowLists. Any exception from either call becomes the status line. AppendLines is the helper
 * subclasses use to add lines to a list file under appDir.
 */
namespace NorlaLia
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// What FormSynImp and FormSpellImp share: a count line, a list, and the import of a chosen
    /// text file into one of the user lists.
    /// </summary>
    public abstract class FormListImport : System.Windows.Forms.Form
    {
        /// <summary>
        /// Folder of the running assembly with a trailing "/", so subclasses can append relative
        /// paths such as "config/user_spell.txt" directly.
        /// </summary>
        protected readonly string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/";

        protected FormListImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the count line and the list.
        /// </summary>
        protected abstract void ShowLists();

        /// <summary>
        /// Adds what the file holds to the user list and returns the line for the status label.
        /// </summary>
        protected abstract string Import(string fileName);

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog() { Filter = "Текстовые документы (*.txt)|*.txt|Все файлы (*.*)|*.*" };
            if (dialog.ShowDialog() == DialogResult.OK)
                textBoxFile.Text = dialog.FileName;
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            try
            {
                labelStatus.Text = Import(textBoxFile.Text);
                // Runs only after Import returns, so a failed import leaves the previous counts
                // and list on screen.
                ShowLists();
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Ошибка: " + ex.Message;
            }
        }

        // A list file that does not end with a line break gets one before new lines are added.
        protected static void AppendLines(string path, string[] lines)
        {
            string old = File.ReadAllText(path);
            // For old text "a\nb" the separator is a line break. For "a\r\n", "a\n" or an empty
            // file it is empty, so no blank line is inserted between old and new lines.
            string separator = old == "" || old.EndsWith("\n") ? "" : Environment.NewLine;
            File.AppendAllText(path, separator + string.Join(Environment.NewLine, lines) + Environment.NewLine);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelCounts = new System.Windows.Forms.Label();
            this.textBoxList = new System.Windows.Forms.TextBox();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelCounts
            // 
            this.labelCounts.Location = new System.Drawing.Point(7, 8);
            this.labelCounts.Name = "labelCounts";
            this.labelCounts.Size = new System.Drawing.Size(447, 20);
            this.labelCounts.TabIndex = 0;
            // 
            // textBoxList
            // 
            this.textBoxList.Location = new System.Drawing.Point(10, 32);
            this.textBoxList.Multiline = true;
            this.textBoxList.Name = "textBoxList";
            this.textBoxList.ReadOnly = true;
            this.textBoxList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxList.Size = new System.Drawing.Size(444, 220);
            this.textBoxList.TabIndex = 1;
            this.textBoxList.WordWrap = false;
            // 
            // textBoxFile
            // 
            this.textBoxFile.Location = new System.Drawing.Point(10, 262);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new System.Drawing.Size(260, 20);
            this.textBoxFile.TabIndex = 2;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(276, 260);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(86, 23);
            this.buttonBrowse.TabIndex = 3;
            this.buttonBrowse.Text = "Обзор...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.Location = new System.Drawing.Point(368, 260);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(86, 23);
            this.buttonImport.TabIndex = 4;
            this.buttonImport.Text = "Импорт";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(7, 293);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(355, 23);
            this.labelStatus.TabIndex = 5;
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(368, 290);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(86, 23);
            this.buttonClose.TabIndex = 6;
            this.buttonClose.Text = "Закрыть";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // FormListImport
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(462, 321);
            this.Controls.Add(this.labelCounts);
            this.Controls.Add(this.textBoxList);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormListImport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        protected System.Windows.Forms.Label labelCounts;
        protected System.Windows.Forms.TextBox textBoxList;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonClose;
    }
}
