using System;
using System.Windows.Media;


namespace Velrevio.Common
{
  /// <summary>
  /// Hex strings are read as RRGGBB or AARRGGBB. Every '#' is removed first, wherever it appears.
  /// </summary>
  public static class ColorExtensions
  {
    /// <summary>
    /// Converts a string to a Color, string can be in the form of #ff0000 or #ff0000ff
    /// </summary>
    /// <param name="colorHex">string representing color in HEX format</param>
    /// <returns>Corresponding RGB color</returns>
    public static System.Windows.Media.Color ColorFromHEX(this string colorHex)
    {
      // A null string throws NullReferenceException here.
      colorHex = colorHex.Replace("#", "");

      // Six digits get full alpha (255). Eight digits put alpha first: "#80FF0000" gives A=128,
      // R=255, G=0, B=0. A non-hex digit makes Convert.ToByte throw FormatException, and any other
      // length throws InvalidOperationException.
      if (colorHex.Length == 6)
        return System.Windows.Media.Color.FromArgb(255, Convert.ToByte(colorHex.Substring(0, 2), 16),
          Convert.ToByte(colorHex.Substring(2, 2), 16), Convert.ToByte(colorHex.Substring(4, 2), 16));
      else if (colorHex.Length == 8)
        return System.Windows.Media.Color.FromArgb(Convert.ToByte(colorHex.Substring(0, 2), 16),
          Convert.ToByte(colorHex.Substring(2, 2), 16), Convert.ToByte(colorHex.Substring(4, 2), 16),
          Convert.ToByte(colorHex.Substring(6, 2), 16));
      else
        throw new InvalidOperationException("Invalid color HEX format");
    }

    /// <summary>
    /// Converts a string to a Color, string can be in the form of #ff0000 or #ff0000ff
    /// </summary>
    /// <param name="colorHex">string representing color in HEX format</param>
    /// <returns>Corresponding RGB color</returns>
    public static System.Drawing.Color ToSystemColor(this string colorHex)
    {
      // Same parsing as ColorFromHEX, but returns a System.Drawing colour.
      colorHex = colorHex.Replace("#", "");

      if (colorHex.Length == 6)
        return System.Drawing.Color.FromArgb(255, Convert.ToByte(colorHex.Substring(0, 2), 16),
          Convert.ToByte(colorHex.Substring(2, 2), 16), Convert.ToByte(colorHex.Substring(4, 2), 16));
      else if (colorHex.Length == 8)
        return System.Drawing.Color.FromArgb(Convert.ToByte(colorHex.Substring(0, 2), 16),
          Convert.ToByte(colorHex.Substring(2, 2), 16), Convert.ToByte(colorHex.Substring(4, 2), 16),
          Convert.ToByte(colorHex.Substring(6, 2), 16));
      else
        throw new InvalidOperationException("Invalid color HEX format");
    }

    /// <summary>
    /// Converts a string to a color brush, string can be in the form of #ff0000 or #ff0000ff
    /// </summary>
    /// <param name="colorHex">string representing color in HEX format</param>
    /// <returns>Corresponding RGB solid color brush</returns>
    public static System.Windows.Media.SolidColorBrush BrushFromHEX(this string colorHex)
    {
      // Same parsing as ColorFromHEX, wrapped in a new brush on each call.
      colorHex = colorHex.Replace("#", "");

      if (colorHex.Length == 6)
        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, Convert.ToByte(colorHex.Substring(0, 2), 16),
          Convert.ToByte(colorHex.Substring(2, 2), 16), Convert.ToByte(colorHex.Substring(4, 2), 16)));
      else if (colorHex.Length == 8)
        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(Convert.ToByte(colorHex.Substring(0, 2), 16),
          Convert.ToByte(colorHex.Substring(2, 2), 16), Convert.ToByte(colorHex.Substring(4, 2), 16),
          Convert.ToByte(colorHex.Substring(6, 2), 16)));
      else
        throw new InvalidOperationException("Invalid color HEX format");
    }
  }
}
