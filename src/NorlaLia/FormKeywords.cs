namespace NorlaLia
{
    public class FormKeywords : System.Windows.Forms.Form
    {
    }
}
