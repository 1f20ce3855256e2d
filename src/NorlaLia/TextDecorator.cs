/*
 * Builds a red dashed underline; the zero offset and the FontRecommended units place it and scale
 * its thickness from the font's own underline metrics.
 */
using System.Windows;
using System.Windows.Media;

namespace NorlaLia
{
    public static class TextDecorator
    {
        /// <summary>
        /// An underline drawn with a dashed pen.
        /// </summary>
        public static TextDecoration DashedUnderline()
        {
            Pen pen = new Pen(Brushes.Red, 1);
            pen.DashStyle = DashStyles.Dash;
            return new TextDecoration(TextDecorationLocation.Underline, pen, 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);
        }
    }
}
