namespace NorriVo
{
    public class FormGetAllUrls : System.Windows.Forms.Form
    {
        public string GetUrlsFromForm()
        {
            return "";
        }
    }
}
