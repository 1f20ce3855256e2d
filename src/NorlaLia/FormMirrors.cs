namespace NorlaLia
{
    public class FormMirrors : System.Windows.Forms.Form
    {
    }
}
