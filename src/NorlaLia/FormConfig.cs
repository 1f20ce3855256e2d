namespace NorlaLia
{
    public class FormConfig : System.Windows.Forms.Form
    {
    }
}
