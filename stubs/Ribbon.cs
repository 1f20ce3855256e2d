// Stand-in for the old "Ribbon for WPF" library (Microsoft.Windows.Controls.Ribbon), which no
// package registry serves: each type hands on to .NET 4.5's System.Windows.Controls.Ribbon type of
// the same name, which has every member the program uses.
namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonWindow : System.Windows.Controls.Ribbon.RibbonWindow { }

    public class RibbonButton : System.Windows.Controls.Ribbon.RibbonButton { }

    public class RibbonComboBox : System.Windows.Controls.Ribbon.RibbonComboBox { }

    public class RibbonGallery : System.Windows.Controls.Ribbon.RibbonGallery { }

    public class RibbonGalleryItem : System.Windows.Controls.Ribbon.RibbonGalleryItem { }
}
