// Stand-in for the ColorPicker library, which no package registry serves: it hands on to
// Windows Forms' ColorDialog and gives the chosen colour as a WPF Color.
namespace ColorPicker
{
    public class ColorDialog
    {
        public System.Windows.Media.Color SelectedColor { get; private set; }

        public bool? ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.ColorDialog())
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                var c = dialog.Color;
                SelectedColor = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                return true;
            }
        }
    }
}
