/*
 * Shows the requests stored in cash/se_result_cash.xml and lets the user delete some or all of
 * them before saving. The constructor loads the document once into cashXml and makes one ListView
 * row per request element, keeping that XML node in the row's Tag. Deletion goes through Remove,
 * which takes the node out of the document and the row out of the view together, so the two stay
 * matched. OK writes the edited document back. Cancel writes nothing, so the deletions held in
 * memory are lost.
 */
namespace NorlaLia
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// The search-result cache, cash/se_result_cash.xml: one row a request (its key, the time it
    /// was saved, its number of sites). Selected entries, or all, can be deleted; OK saves the
    /// file and the caller reloads it with LoadSeCash.
    /// </summary>
    public class FormCash : System.Windows.Forms.Form
    {
        private readonly string cashPath;
        /// <summary>
        /// The loaded document, edited in place by Remove and written only by buttonOk_Click.
        /// </summary>
        private readonly XmlDocument cashXml = new XmlDocument();

        public FormCash()
        {
            InitializeComponent();
            cashPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/cash/se_result_cash.xml";
            try
            {
                cashXml.Load(cashPath);
            }
            catch (Exception ex)
            {
                labelStatus.Text = "Не удалось загрузить кэш: " + ex.Message;
                buttonOk.Enabled = false;
                return;
            }
            foreach (XmlNode request in cashXml.GetElementsByTagName("request"))
            {
                // TIME holds a Windows file time, as UpdateSeCash writes it.
                ListViewItem item = new ListViewItem(request.Attributes.GetNamedItem("SSN").InnerText);
                item.SubItems.Add(DateTime.FromFileTime(Convert.ToInt64(request.Attributes.GetNamedItem("TIME").InnerText)).ToString("g"));
                // The site count is the number of child nodes under the request; a request with no
                // children shows 0.
                item.SubItems.Add(request.ChildNodes.Count.ToString());
                // The Tag links the row to its XML node, so Remove can delete the node without
                // searching the document.
                item.Tag = request;
                listViewCash.Items.Add(item);
            }
            labelStatus.Text = "Запросов: " + listViewCash.Items.Count;
        }

        private void Remove(ListViewItem item)
        {
            XmlNode request = (XmlNode)item.Tag;
            // Removes the node from whatever parent it has, so it works even when the request is
            // nested below the root.
            request.ParentNode.RemoveChild(request);
            listViewCash.Items.Remove(item);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // ToList copies the selection first, because Remove changes SelectedItems while the
            // loop runs.
            foreach (ListViewItem item in listViewCash.SelectedItems.Cast<ListViewItem>().ToList())
            {
                Remove(item);
            }
        }

        private void buttonDeleteAll_Click(object sender, EventArgs e)
        {
            // The same copy is made of Items. With no rows the loop does nothing, and OK still
            // saves the file unchanged.
            foreach (ListViewItem item in listViewCash.Items.Cast<ListViewItem>().ToList())
            {
                Remove(item);
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            cashXml.Save(cashPath);
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.listViewCash = new System.Windows.Forms.ListView();
            this.columnKey = new System.Windows.Forms.ColumnHeader();
            this.columnTime = new System.Windows.Forms.ColumnHeader();
            this.columnSites = new System.Windows.Forms.ColumnHeader();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonDeleteAll = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewCash
            // 
            this.listViewCash.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnKey, this.columnTime, this.columnSites });
            this.listViewCash.FullRowSelect = true;
            this.listViewCash.Location = new System.Drawing.Point(8, 8);
            this.listViewCash.Name = "listViewCash";
            this.listViewCash.Size = new System.Drawing.Size(548, 280);
            this.listViewCash.TabIndex = 0;
            this.listViewCash.View = System.Windows.Forms.View.Details;
            // 
            // columnKey
            // 
            this.columnKey.Text = "Запрос (ключ)";
            this.columnKey.Width = 260;
            // 
            // columnTime
            // 
            this.columnTime.Text = "Сохранен";
            this.columnTime.Width = 160;
            // 
            // columnSites
            // 
            this.columnSites.Text = "Сайтов";
            this.columnSites.Width = 80;
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(8, 296);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(120, 23);
            this.buttonDelete.TabIndex = 1;
            this.buttonDelete.Text = "Удалить";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonDeleteAll
            // 
            this.buttonDeleteAll.Location = new System.Drawing.Point(134, 296);
            this.buttonDeleteAll.Name = "buttonDeleteAll";
            this.buttonDeleteAll.Size = new System.Drawing.Size(120, 23);
            this.buttonDeleteAll.TabIndex = 2;
            this.buttonDeleteAll.Text = "Удалить все";
            this.buttonDeleteAll.UseVisualStyleBackColor = true;
            this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(8, 328);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(360, 23);
            this.labelStatus.TabIndex = 3;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(378, 328);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(86, 23);
            this.buttonOk.TabIndex = 4;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(470, 328);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormCash
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(564, 359);
            this.Controls.Add(this.listViewCash);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonDeleteAll);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCash";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Кэш поисковых запросов";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.ListView listViewCash;
        private System.Windows.Forms.ColumnHeader columnKey;
        private System.Windows.Forms.ColumnHeader columnTime;
        private System.Windows.Forms.ColumnHeader columnSites;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonDeleteAll;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
