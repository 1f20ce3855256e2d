namespace NorlaLia
{
    public class FormSpellImp : System.Windows.Forms.Form
    {
    }
}
