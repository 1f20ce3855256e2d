namespace NorlaLia
{
    public class FormBase : System.Windows.Forms.Form
    {
    }
}
