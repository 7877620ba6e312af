// Stand-in for Android.Graphics.Color and Android.Graphics.Drawables: ARGB colours and drawables that can be tinted.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color Gray => new Color(0x88, 0x88, 0x88, 0xFF);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static implicit operator int(Color color) => color.ToArgb();

        // Accepts #RRGGBB and #AARRGGBB.
        public static Color ParseColor(string colorString)
        {
            // Named colours like "red", accepted by Android, throw here, and bad hex digits give
            // FormatException.
            if (colorString == null || colorString.Length < 7 || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color", nameof(colorString));
            var argb = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
                argb |= 0xFF000000;
            return new Color((int)(argb >> 16) & 0xFF, (int)(argb >> 8) & 0xFF, (int)argb & 0xFF, (int)(argb >> 24) & 0xFF);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual void SetTint(int tintColor)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;

        /// <summary>
        /// Tinting rewrites this here; Android keeps Color and applies the tint when drawing.
        /// </summary>
        public Color Color { get; set; }

        // A solid drawable tinted becomes the tint colour.
        public override void SetTint(int tintColor) =>
            Color = new Color((tintColor >> 16) & 0xFF, (tintColor >> 8) & 0xFF, tintColor & 0xFF, (tintColor >> 24) & 0xFF);
    }
}
