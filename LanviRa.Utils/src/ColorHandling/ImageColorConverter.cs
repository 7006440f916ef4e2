/*
 * Recolors the bitmap in place and returns the same instance. Pure white pixels are skipped,
 * pixels matching the source RGB take the target RGB, and every other pixel is scaled in HSL
 * space.
 */
using System.Drawing;

namespace LanviRa.Utils.ColorHandling
{
	public static class ImageColorConverter
	{
		public static Bitmap ConvertImage(Bitmap bm, Color from, Color to)
		{
			HSLColor fromHsl = (HSLColor)from;
			HSLColor toHsl = (HSLColor)to;
			// Each ratio maps a source component onto the target one: hues 100 and 200 give 2.0,
			// so a pixel with hue 60 becomes 120.
			double hueRatio = toHsl.Hue / fromHsl.Hue;
			double saturationRatio = toHsl.Saturation / fromHsl.Saturation;
			double luminosityRatio = toHsl.Luminosity / fromHsl.Luminosity;
			for (int x = 0; x < bm.Width; x++)
			{
				for (int y = 0; y < bm.Height; y++)
				{
					Color previousColor = bm.GetPixel(x, y);
					// Only RGB is compared, so white is skipped whatever its alpha.
					if (previousColor.R == Color.White.R && previousColor.G == Color.White.G && previousColor.B == Color.White.B)
					{
						continue;
					}

					if (previousColor.R == from.R && previousColor.G == from.G && previousColor.B == from.B)
					{
						Color newColor = Color.FromArgb(previousColor.A, to.R, to.G, to.B);
						bm.SetPixel(x, y, newColor);
						continue;
					}

					HSLColor decoded = (HSLColor)previousColor;
					decoded.Hue *= hueRatio;
					decoded.Saturation *= saturationRatio;
					decoded.Luminosity *= luminosityRatio;
					Color shiftedColor = (Color)decoded;
					// Keeps the pixel's own alpha, which the HSL round trip does not carry.
					shiftedColor = Color.FromArgb(previousColor.A, shiftedColor);
					bm.SetPixel(x, y, shiftedColor);
				}
			}

			return bm;
		}
	}
}
