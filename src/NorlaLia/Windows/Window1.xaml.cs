/*
 * Fills the About box with a fixed program name and "Версия " followed by the running assembly's
 * version number.
 */
using System.Reflection;
using System.Windows;

namespace NorlaLia.Windows
{
    /// <summary>
    /// About: the program's name and version.
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            textName.Text = "Плагиата.НЕТ";
            textVersion.Text = "Версия " + name.Version;
        }
    }
}
