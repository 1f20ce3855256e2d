/*
 * Builds an editor for config/config.xml at run time: each confelem element becomes a label and a
 * text box on a tab page named by its TAB attribute. The searchEngineStrings flag, fixed at
 * construction, selects the elements. The public constructor takes those whose TAB is not "se". A
 * subclass passing true takes only the "se" ones, which get a second box for the DIAG attribute.
 * Each box is paired with its XML node in valueBoxes or diagBoxes. OK copies the boxes' text back
 * into those nodes and saves the same document.
 */
namespace NorlaLia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Edits config/config.xml: a tab page for each TAB and a row for each SSN. This form shows
    /// every entry whose TAB is not "se"; FormKeywords shows the TAB="se" entries, the strings
    /// that recognise search-engine pages, with their DIAG queries. OK saves the file.
    /// </summary>
    public class FormConfig : System.Windows.Forms.Form
    {
        /// <summary>
        /// True for the "se" layout, which has three controls per row and a DIAG box.
        /// </summary>
        private readonly bool searchEngineStrings;
        private readonly string configPath;
        private readonly XmlDocument configXml = new XmlDocument();
        /// <summary>
        /// Each pair holds a confelem node of configXml and the box that edits its text, so writing
        /// to the node changes the document that is saved.
        /// </summary>
        private readonly List<KeyValuePair<XmlNode, TextBox>> valueBoxes = new List<KeyValuePair<XmlNode, TextBox>>();
        private readonly List<KeyValuePair<XmlNode, TextBox>> diagBoxes = new List<KeyValuePair<XmlNode, TextBox>>();

        public FormConfig() : this(false)
        {
        }

        /// <summary>
        /// InitializeComponent must run before LoadConfig, which adds pages to tabControl and may
        /// write to labelStatus and buttonOk.
        /// </summary>
        protected FormConfig(bool searchEngineStrings)
        {
            this.searchEngineStrings = searchEngineStrings;
            InitializeComponent();
            configPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/config/config.xml";
            LoadConfig();
        }

        private void LoadConfig()
        {
            try
            {
                configXml.Load(configPath);
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Не удалось загрузить настройки: " + ex.Message;
                buttonOk.Enabled = false;
                return;
            }

            foreach (XmlNode elem in configXml.GetElementsByTagName("confelem"))
            {
                // Every confelem is expected to carry TAB and SSN attributes, and "se" ones also
                // DIAG, since their values are read without a check.
                string tab = elem.Attributes.GetNamedItem("TAB").InnerText;
                // Keeps an element only when its being "se" matches the flag, so each element
                // appears in just one of the two forms.
                if ((tab == "se") != searchEngineStrings)
                    continue;

                // The string indexer finds a page by its Name. Null means this is the first
                // element with that TAB, so a page named after it is made, and later elements with
                // the same TAB join it.
                TabPage page = tabControl.TabPages[tab];
                if (page == null)
                {
                    page = new TabPage(tab) { Name = tab, AutoScroll = true };
                    tabControl.TabPages.Add(page);
                }
                string ssn = elem.Attributes.GetNamedItem("SSN").InnerText;
                // The row index comes from the controls already on the page: two per row, or three
                // with DIAG. For example, with two per row and 4 controls present, the new row is
                // index 2, so y = 8 + 2 * 26 = 60.
                int y = 8 + page.Controls.Count / (searchEngineStrings ? 3 : 2) * 26;
                page.Controls.Add(new Label { Text = ssn, Location = new System.Drawing.Point(8, y + 3), Size = new System.Drawing.Size(200, 20) });

                // The label is offset 3 pixels down from this box so its text lines up with the
                // box's text.
                TextBox value = new TextBox { Name = ssn, Text = elem.InnerText, Location = new System.Drawing.Point(210, y) };
                value.Width = searchEngineStrings ? 220 : 400;
                page.Controls.Add(value);
                valueBoxes.Add(new KeyValuePair<XmlNode, TextBox>(elem, value));

                if (searchEngineStrings)
                {
                    TextBox diag = new TextBox { Name = ssn + "_DIAG", Text = elem.Attributes.GetNamedItem("DIAG").InnerText, Location = new System.Drawing.Point(440, y), Width = 200 };
                    page.Controls.Add(diag);
                    diagBoxes.Add(new KeyValuePair<XmlNode, TextBox>(elem, diag));
                }
            }
        }

        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            foreach (KeyValuePair<XmlNode, TextBox> row in valueBoxes)
            {
                // Setting InnerText replaces the element's whole content with one text node
                // holding the box's text.
                row.Key.InnerText = row.Value.Text;
            }
            foreach (KeyValuePair<XmlNode, TextBox> row in diagBoxes)
            {
                row.Key.Attributes.GetNamedItem("DIAG").InnerText = row.Value.Text;
            }
            // The document keeps its DOCTYPE, so SSN stays an ID after the save.
            configXml.Save(configPath);
            DialogResult = DialogResult.OK;
            // Close is needed besides DialogResult for the same reason as in buttonCancel_Click.
            Close();
        }

        // FormKeywords is shown without blocking, where DialogResult alone does not close the form.
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(664, 400);
            this.tabControl.TabIndex = 0;
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelStatus.Location = new System.Drawing.Point(8, 419);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(480, 23);
            this.labelStatus.TabIndex = 1;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(494, 416);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(86, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(586, 416);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormConfig
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(680, 447);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Name = "FormConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Настройки";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
