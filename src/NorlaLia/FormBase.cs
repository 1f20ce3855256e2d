/*
 * Lets the user edit a list of file and folder paths kept as lbelem elements in
 * config/localbase.xml next to the executable. The constructor reads each lbelem element's text
 * into the list box. If the load throws, it shows the error and disables OK, so the unread file is
 * not replaced. The add buttons append file names or a folder path, and Remove drops the selected
 * rows. OK rebuilds the document under a new localbase root, saves it over the same path and sets
 * DialogResult.OK.
 */
namespace NorlaLia
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// The local base, config/localbase.xml: its lbelem entries are files or folders whose files
    /// the text is compared with. OK saves the file and the caller reloads it with LoadLocalBase.
    /// </summary>
    public class FormBase : System.Windows.Forms.Form
    {
        /// <summary>
        /// Full path of the list file, set once in the constructor and reused by the save in
        /// buttonOk_Click.
        /// </summary>
        private readonly string basePath;

        public FormBase()
        {
            InitializeComponent();
            // Built from the folder of the executing assembly rather than the working directory,
            // so the same file is found however the program is started.
            basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/config/localbase.xml";
            XmlDocument xd = new XmlDocument();
            try
            {
                xd.Load(basePath);
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Не удалось загрузить базу: " + ex.Message;
                buttonOk.Enabled = false;
                return;
            }
            // GetElementsByTagName matches lbelem at any depth, in document order; each element's
            // text becomes one row.
            foreach (XmlNode elem in xd.GetElementsByTagName("lbelem"))
            {
                listBoxBase.Items.Add(elem.InnerText);
            }
        }

        private void buttonAddFiles_Click(object sender, EventArgs e)
        {
            // Multiselect lets one dialog add several files; the first filter entry shows only
            // .txt files. Paths already in the list are not checked, so duplicates can be added.
            OpenFileDialog dialog = new OpenFileDialog() { Multiselect = true, Filter = "Текстовые документы (*.txt)|*.txt|Все файлы (*.*)|*.*" };
            if (dialog.ShowDialog() == DialogResult.OK)
                listBoxBase.Items.AddRange(dialog.FileNames);
        }

        private void buttonAddFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
                listBoxBase.Items.Add(dialog.SelectedPath);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // Each removal shrinks SelectedItems, so the loop keeps taking index 0 until nothing
            // is selected; a foreach over the live collection would break as it changes.
            while (listBoxBase.SelectedItems.Count > 0)
            {
                listBoxBase.Items.Remove(listBoxBase.SelectedItems[0]);
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The document is built anew rather than edited, so nothing in the old file other than
            // the list rows survives the save.
            XmlDocument xd = new XmlDocument();
            xd.AppendChild(xd.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = xd.CreateElement("localbase");
            xd.AppendChild(root);
            foreach (string entry in listBoxBase.Items)
            {
                root.AppendChild(xd.CreateElement("lbelem")).InnerText = entry;
            }
            // An exception from Save leaves DialogResult unset.
            xd.Save(basePath);
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.listBoxBase = new System.Windows.Forms.ListBox();
            this.buttonAddFiles = new System.Windows.Forms.Button();
            this.buttonAddFolder = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxBase
            // 
            this.listBoxBase.Location = new System.Drawing.Point(8, 8);
            this.listBoxBase.Name = "listBoxBase";
            this.listBoxBase.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxBase.Size = new System.Drawing.Size(548, 238);
            this.listBoxBase.TabIndex = 0;
            // 
            // buttonAddFiles
            // 
            this.buttonAddFiles.Location = new System.Drawing.Point(8, 256);
            this.buttonAddFiles.Name = "buttonAddFiles";
            this.buttonAddFiles.Size = new System.Drawing.Size(120, 23);
            this.buttonAddFiles.TabIndex = 1;
            this.buttonAddFiles.Text = "Добавить файлы";
            this.buttonAddFiles.UseVisualStyleBackColor = true;
            this.buttonAddFiles.Click += new System.EventHandler(this.buttonAddFiles_Click);
            // 
            // buttonAddFolder
            // 
            this.buttonAddFolder.Location = new System.Drawing.Point(134, 256);
            this.buttonAddFolder.Name = "buttonAddFolder";
            this.buttonAddFolder.Size = new System.Drawing.Size(120, 23);
            this.buttonAddFolder.TabIndex = 2;
            this.buttonAddFolder.Text = "Добавить папку";
            this.buttonAddFolder.UseVisualStyleBackColor = true;
            this.buttonAddFolder.Click += new System.EventHandler(this.buttonAddFolder_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(260, 256);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(120, 23);
            this.buttonRemove.TabIndex = 3;
            this.buttonRemove.Text = "Удалить";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(8, 290);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(360, 23);
            this.labelStatus.TabIndex = 4;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(378, 290);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(86, 23);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(470, 290);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormBase
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(564, 321);
            this.Controls.Add(this.listBoxBase);
            this.Controls.Add(this.buttonAddFiles);
            this.Controls.Add(this.buttonAddFolder);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Локальная база";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.ListBox listBoxBase;
        private System.Windows.Forms.Button buttonAddFiles;
        private System.Windows.Forms.Button buttonAddFolder;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
