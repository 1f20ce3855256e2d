/*
 * Hosts a WebBrowser that the caller points at a page with NavigateWebBrowser. The user answers
 * the page and closes the form with OK or Cancel, whose DialogResult is set in the designer code.
 * GetCookie then reads the loaded document's cookie string, or "" when no document exists.
 */
namespace NorlaLia
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a page that asks for a captcha; once the user has answered it, OK closes the form
    /// and GetCookie gives the page's cookie for the next requests.
    /// </summary>
    public class FormCapcha : System.Windows.Forms.Form
    {
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        public FormCapcha()
        {
            InitializeComponent();
        }

        public void NavigateWebBrowser(string url)
        {
            // Navigate returns at once while the page loads in the background.
            webBrowser.Navigate(url);
        }

        public string GetCookie()
        {
            return webBrowser.Document == null ? "" : webBrowser.Document.Cookie;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.webBrowser.Location = new System.Drawing.Point(8, 8);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.ScriptErrorsSuppressed = true;
            this.webBrowser.Size = new System.Drawing.Size(624, 400);
            this.webBrowser.TabIndex = 0;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(454, 416);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(86, 23);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(546, 416);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(86, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormCapcha
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(640, 447);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Name = "FormCapcha";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Введите код с картинки";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
