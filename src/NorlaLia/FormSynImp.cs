namespace NorlaLia
{
    public class FormSynImp : System.Windows.Forms.Form
    {
    }
}
