/*
 * Downloads a web page by address and keeps its text, which the caller reads through GetContent
 * after the dialog closes. Each Load press reads config.xml for the user agent, the two timeouts
 * and the default encoding. It then fetches the bytes with CGWebClient and passes them through
 * HtmlRemoval.SmartFixEncoding. The last address tried is remembered, so OK loads again only when
 * the typed address differs from it. OK closes the form through its DialogResult. Enter triggers
 * Load, the AcceptButton, rather than OK.
 */
namespace NorlaLia
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Loads the document's text from a web page: the page is downloaded with the user agent and
    /// timeouts of config.xml and its encoding fixed with default_encoding. GetContent gives the
    /// page, or "" when the load failed.
    /// </summary>
    public class FormILoad : System.Windows.Forms.Form
    {
        /// <summary>
        /// Reset at the start of every load, so a failed load leaves "" rather than the previous
        /// page.
        /// </summary>
        private string content = "";
        /// <summary>
        /// Null until the first load, so OK always loads once if Load was never pressed.
        /// </summary>
        private string loadedUrl;

        public FormILoad()
        {
            InitializeComponent();
        }

        public string GetContent()
        {
            return content;
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            content = "";
            // Recorded before the download, so an address that failed still counts as loaded, and
            // OK will not try it again.
            loadedUrl = textBoxUrl.Text.Trim();
            XmlDocument config = new XmlDocument();
            try
            {
                config.Load(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/config/config.xml");
                CGWebClient client = new CGWebClient();
                // GetElementById finds elements only through ID attributes declared in the
                // document's DOCTYPE. A missing element gives null, and the resulting exception is
                // caught below.
                client.UserAgent = config.GetElementById("user_agent").InnerText;
                // Convert.ToInt32 throws on text that is not a whole number, which also lands in
                // the catch.
                client.Timeout = Convert.ToInt32(config.GetElementById("Timeout").InnerText);
                client.ReadWriteTimeout = Convert.ToInt32(config.GetElementById("ReadWriteTimeout").InnerText);
                // The encoding fix expects the page's bytes read as cp1251.
                string page = Encoding.GetEncoding(1251).GetString(client.DownloadData(textBoxUrl.Text.Trim()));
                content = HtmlRemoval.SmartFixEncoding(page, config.GetElementById("default_encoding").InnerText);
                labelStatus.Text = "Загружено символов: " + content.Length;
            }
            catch (Exception ex)
            {
                // Any failure in reading config, downloading or converting ends here, with content
                // left empty.
                labelStatus.Text = "Ошибка: " + ex.Message;
            }
        }

        // OK loads the typed address when it has not been loaded yet
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (textBoxUrl.Text.Trim() != loadedUrl)
                buttonLoad_Click(sender, e);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelUrl = new System.Windows.Forms.Label();
            this.textBoxUrl = new System.Windows.Forms.TextBox();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelUrl
            // 
            this.labelUrl.AutoSize = true;
            this.labelUrl.Location = new System.Drawing.Point(7, 13);
            this.labelUrl.Name = "labelUrl";
            this.labelUrl.Size = new System.Drawing.Size(40, 13);
            this.labelUrl.TabIndex = 0;
            this.labelUrl.Text = "Адрес:";
            // 
            // textBoxUrl
            // 
            this.textBoxUrl.Location = new System.Drawing.Point(60, 10);
            this.textBoxUrl.Name = "textBoxUrl";
            this.textBoxUrl.Size = new System.Drawing.Size(300, 20);
            this.textBoxUrl.TabIndex = 1;
            this.textBoxUrl.Text = "http://";
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(368, 8);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(86, 23);
            this.buttonLoad.TabIndex = 2;
            this.buttonLoad.Text = "Загрузить";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(7, 40);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(447, 23);
            this.labelStatus.TabIndex = 3;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(276, 70);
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
            this.buttonCancel.Location = new System.Drawing.Point(368, 70);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormILoad
            // 
            this.AcceptButton = this.buttonLoad;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(462, 101);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.textBoxUrl);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormILoad";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Текст со страницы";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label labelUrl;
        private System.Windows.Forms.TextBox textBoxUrl;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
