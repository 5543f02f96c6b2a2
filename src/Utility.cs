/*
 * Converts between colour names, Color values, brushes and RGB triples, and turns a font name into
 * a FontFamily, using WPF's converters. LineNum uses GetBrush for the text colour.
 */
using System;

using System.Windows.Media;
using System.IO;

namespace TextReader
{
    class Utility
    {
        public Brush GetBrush(string colorName)
        {
            var converter = new BrushConverter();
            // Accepts what BrushConverter parses, such as a colour name or a hex string like
            // #FF0000; a string it cannot parse throws.
            return (Brush)converter.ConvertFromString(colorName);
        }
        public Brush GetBrush(Color color)
        {
            return new SolidColorBrush(color);
        }
        public Brush GetBrush(double[] rgb)
        {
            // Each component is rounded and then cast to a byte, and alpha is fixed at 255, e.g.
            // {12.6, 0, 255} gives R 13, G 0, B 255.
            return new SolidColorBrush(new Color() { A = 255, R = (byte)(Math.Round(rgb[0])), G = (byte)(Math.Round(rgb[1])), B = (byte)(Math.Round(rgb[2])) });
        }
        public Color GetColor(string colorName)
        {
            return (Color)ColorConverter.ConvertFromString(colorName);
        }
        public Color GetColor(Brush brush)
        {
            // Only a SolidColorBrush passes the cast; any other brush throws InvalidCastException.
            return ((SolidColorBrush)brush).Color;
        }
        public Color GetColor(double[] rgb)
        {
            return new Color() { A = 255, R = (byte)(Math.Round(rgb[0])), G = (byte)(Math.Round(rgb[1])), B = (byte)(Math.Round(rgb[2])) };
        }
        public double[] GetRGB(Color color)
        {
            // Alpha is dropped.
            return new double[] { color.R, color.G, color.B };
        }
        public double[] GetRGB(Brush brush)
        {
            Color cl = GetColor(brush);
            return new double[] { cl.R, cl.G, cl.B };
        }
        public FontFamily GetFont(string fontname)
        {
            var converter = new FontFamilyConverter();
            return (FontFamily)converter.ConvertFromString(fontname);
        }
    }
}
