/*
 * Maps a count of colors already in use to a hex color string from a fixed palette of 47 entries,
 * wrapping round when the count passes the palette's end.
 */
using System.Linq;

namespace Velrevio.Common.Utils
{
    public static class UniqueColorProvider
    {
        public static string GetUniqueColor(int existingColorCount)
        {
            // A count of 50 gives index 3, "#FFFF99"; some palette entries repeat, so different
            // counts may return the same color.
            existingColorCount = existingColorCount % ColorValues.Length;
            if (existingColorCount >= ColorValues.Length) return ColorValues.Last();
            else return ColorValues[existingColorCount];
        }

        private static string[] ColorValues =
            {
                "#00CCFF", "#CCFFFF", "#CCFFCC", "#FFFF99", "#99CCFF", "#FF99CC", "#CC99FF", "#FFCC99", "#3366FF", "#33CCCC",
                "#99CC00", "#FFCC00", "#FF9900", "#FF6600", "#666699", "#969696", "#003366", "#339966", "#003300", "#333300",
                "#993300", "#993366", "#333399", "#333333", "#0000FF", "#008080", "#800000", "#800080", "#00FFFF", "#FFFF00",
                "#FF00FF", "#000080", "#CCCCFF", "#0066CC", "#FF8080", "#660066", "#CCFFFF", "#FFFFCC", "#993366", "#9999FF",
                "#808080", "#C0C0C0", "#008080", "#800080", "#808000", "#000080", "#008000"
        };
    }
}
