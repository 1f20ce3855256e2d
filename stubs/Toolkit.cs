// Stand-in for the old WPF Toolkit (Microsoft.Windows.Controls), which no package registry serves:
// its DataGrid types hand on to .NET 4's System.Windows.Controls.DataGrid types.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public enum DataGridSelectionUnit
    {
        Cell = System.Windows.Controls.DataGridSelectionUnit.Cell,
        FullRow = System.Windows.Controls.DataGridSelectionUnit.FullRow,
        CellOrRowHeader = System.Windows.Controls.DataGridSelectionUnit.CellOrRowHeader,
    }

    public struct DataGridLength
    {
        private readonly double pixels;

        public DataGridLength(double pixels)
        {
            this.pixels = pixels;
        }

        public static implicit operator System.Windows.Controls.DataGridLength(DataGridLength length)
        {
            return new System.Windows.Controls.DataGridLength(length.pixels);
        }
    }

    public class DataGridRow : System.Windows.Controls.DataGridRow { }

    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public new DataGridSelectionUnit SelectionUnit
        {
            get { return (DataGridSelectionUnit)base.SelectionUnit; }
            set { base.SelectionUnit = (System.Windows.Controls.DataGridSelectionUnit)value; }
        }

        // Rows are made of this library's row type, so code that looks for it in the visual tree
        // finds it.
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridRow();
        }
    }
}
