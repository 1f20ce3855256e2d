/*
 * Clicking the collect button downloads the typed address synchronously and scans the raw HTML
 * with a regular expression. It then replaces the box's text with the unique links in the order
 * found, and any failure sets only the status label. OK and Cancel close the form with matching
 * DialogResult values.
 */
namespace NorriVo
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// Collects the links of a page: each absolute http or https link on it, once, one to a line,
    /// in a box the user may edit. GetUrlsFromForm gives that text ending with a line break.
    /// </summary>
    public class FormGetAllUrls : System.Windows.Forms.Form
    {
        /// <summary>
        /// Allows spaces around "=" and an optional quote, then captures an absolute link up to a
        /// quote, whitespace or "&gt;". Relative links never match.
        /// </summary>
        private static readonly Regex linkRegex = new Regex("href\\s*=\\s*[\"']?(https?://[^\"'\\s>]+)", RegexOptions.IgnoreCase);

        public FormGetAllUrls()
        {
            InitializeComponent();
        }

        public string GetUrlsFromForm()
        {
            string text = textBoxUrls.Text;
            // Empty text is returned unchanged; otherwise "a\r\nb" becomes "a\r\nb\r\n".
            return text == "" || text.EndsWith("\r\n") ? text : text + "\r\n";
        }

        private void buttonGet_Click(object sender, EventArgs e)
        {
            try
            {
                string page = new WebClient().DownloadString(textBoxUrl.Text.Trim());
                List<string> links = new List<string>();
                foreach (Match match in linkRegex.Matches(page))
                {
                    // Decoding comes before the duplicate check, so an "&amp;" becomes "&" and the
                    // encoded and plain forms count once.
                    string link = WebUtility.HtmlDecode(match.Groups[1].Value);
                    if (!links.Contains(link)) links.Add(link);
                }
                textBoxUrls.Text = string.Join("\r\n", links);
                labelStatus.Text = "Найдено ссылок: " + links.Count;
            }
            catch (Exception ex)
            {
                // The list box keeps its previous contents.
                labelStatus.Text = "Ошибка: " + ex.Message;
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelUrl = new System.Windows.Forms.Label();
            this.textBoxUrl = new System.Windows.Forms.TextBox();
            this.buttonGet = new System.Windows.Forms.Button();
            this.textBoxUrls = new System.Windows.Forms.TextBox();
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
            // buttonGet
            // 
            this.buttonGet.Location = new System.Drawing.Point(368, 8);
            this.buttonGet.Name = "buttonGet";
            this.buttonGet.Size = new System.Drawing.Size(86, 23);
            this.buttonGet.TabIndex = 2;
            this.buttonGet.Text = "Собрать";
            this.buttonGet.UseVisualStyleBackColor = true;
            this.buttonGet.Click += new System.EventHandler(this.buttonGet_Click);
            // 
            // textBoxUrls
            // 
            this.textBoxUrls.Location = new System.Drawing.Point(10, 40);
            this.textBoxUrls.Multiline = true;
            this.textBoxUrls.Name = "textBoxUrls";
            this.textBoxUrls.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxUrls.Size = new System.Drawing.Size(444, 240);
            this.textBoxUrls.TabIndex = 3;
            this.textBoxUrls.WordWrap = false;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(7, 291);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(260, 23);
            this.labelStatus.TabIndex = 4;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(276, 288);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(86, 23);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(368, 288);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormGetAllUrls
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(462, 319);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.textBoxUrl);
            this.Controls.Add(this.buttonGet);
            this.Controls.Add(this.textBoxUrls);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGetAllUrls";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Добавить ссылки со страницы";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label labelUrl;
        private System.Windows.Forms.TextBox textBoxUrl;
        private System.Windows.Forms.Button buttonGet;
        private System.Windows.Forms.TextBox textBoxUrls;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
    }
}
