namespace NorlaLia
{
    public class FormILoad : System.Windows.Forms.Form
    {
        public string GetContent()
        {
            return "";
        }
    }
}
