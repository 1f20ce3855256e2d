namespace NorlaLia
{
    /// <summary>
    /// The strings that recognise search-engine pages (the TAB="se" entries of config.xml) with
    /// their DIAG queries; FormConfig does the work.
    /// </summary>
    public class FormKeywords : FormConfig
    {
        public FormKeywords() : base(true)
        {
            this.Text = "Строки поисковых систем";
        }
    }
}
