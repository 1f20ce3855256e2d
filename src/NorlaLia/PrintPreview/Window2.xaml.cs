using System.Windows;
using System.Windows.Documents;

namespace NorlaLia.PrintPreview
{
    /// <summary>
    /// Print preview: setting Document shows it in the viewer.
    /// </summary>
    public partial class Window2 : Window
    {
        public Window2()
        {
            InitializeComponent();
        }

        public IDocumentPaginatorSource Document
        {
            get { return viewer.Document; }
            set { viewer.Document = value; }
        }
    }
}
