/*
 * Recolors images in two ways. A bitmap is edited pixel by pixel: each pixel's hue, saturation and
 * luminosity are scaled by the ratio between the target and source colors, and its alpha is kept.
 * An SVG document instead has the hex colors in its style rules' fill and stroke rewritten to one
 * HTML color.
 */
using System.Xml;
using System.Drawing;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.ImageHandling
{

	public static class ImageColorChanger
	{
		public static Bitmap ChangePngImageColor(Bitmap bm, Color from, Color to)
		{
			HSLColor hslFrom = from;
			HSLColor hslTo = to;

			// The ratios are factors, not offsets. With a source hue of 100 and a target hue of
			// 150, hueProportion is 1.5, so a pixel of hue 40 becomes 60.
			double hueProportion = hslTo.Hue / hslFrom.Hue;
			double satProportion = hslTo.Saturation / hslFrom.Saturation;
			double lumProportion = hslTo.Luminosity / hslFrom.Luminosity;

			//Colour the image!
			for (int x = 0; x < bm.Width; x++)
			{
				for (int y = 0; y < bm.Height; y++)
				{
					Color original = bm.GetPixel(x, y);
					HSLColor hsl = bm.GetPixel(x, y);
					//Shift the hue
					hsl.Hue = hsl.Hue * hueProportion;
					hsl.Saturation = hsl.Saturation * satProportion;
					hsl.Luminosity = hsl.Luminosity * lumProportion;

					Color newRGB = hsl;
					Color newColor = Color.FromArgb(original.A, newRGB);

					bm.SetPixel(x, y, newColor);    //update the image         
				}
			}
			// The Bitmap passed in is the one modified and returned, because SetPixel writes into
			// bm.
			return bm;
		}

		public static void ChangeSVGImageColor(Color toColor, XmlDocument doc)
		{
			XmlNode styleNode = doc.SelectSingleNode("//*[name()='svg']//*[local-name()='style']");
			// Only the first style element inside the svg root is changed. A color is replaced
			// only where fill (or stroke, in the next pattern) comes right after the opening brace
			// of a rule whose selector starts with ".st". For example, ".st0{fill:#FF0000}" has
			// its hex replaced, while ".st0{opacity:1;fill:#FF0000}" is left alone.
			string text = Regex.Replace(styleNode.InnerText, @"(\.st[^{]*{)fill\s*:\s*(#[0-9A-Fa-f]*)", "$1fill:"+ColorTranslator.ToHtml(toColor));
			text = Regex.Replace(text, @"(\.st[^{]*{)stroke\s*:\s*(#[0-9A-Fa-f]*)", "$1stroke:" + ColorTranslator.ToHtml(toColor));
			styleNode.InnerText = text;
		}
	}
}
