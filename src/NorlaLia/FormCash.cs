namespace NorlaLia
{
    public class FormCash : System.Windows.Forms.Form
    {
    }
}
