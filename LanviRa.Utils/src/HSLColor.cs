using System;
using System.Drawing;

namespace LanviRa.Utils
{
	/// <summary>
	/// A color as hue (degrees, 0 to 360), saturation and luminosity (0 to 1), converted to and
	/// from RGB colors. Setting a component keeps it in its range.
	/// </summary>
	public class HSLColor
	{
		private double m_hue;
		private double m_saturation;
		private double m_luminosity;

		public HSLColor(double hue, double saturation, double luminosity)
		{
			Hue = hue;
			Saturation = saturation;
			Luminosity = luminosity;
		}

		public double Hue
		{
			get => m_hue;
			set => m_hue = double.IsNaN(value) || double.IsInfinity(value) ? 0 : Math.Min(360, Math.Max(0, value));
		}

		public double Saturation
		{
			get => m_saturation;
			set => m_saturation = Clamp01(value);
		}

		public double Luminosity
		{
			get => m_luminosity;
			set => m_luminosity = Clamp01(value);
		}

		static double Clamp01(double value) => double.IsNaN(value) || double.IsInfinity(value) ? 0 : Math.Min(1, Math.Max(0, value));

		public static implicit operator HSLColor(Color color)
		{
			return new HSLColor(color.GetHue(), color.GetSaturation(), color.GetBrightness());
		}

		public static implicit operator Color(HSLColor hsl)
		{
			double r, g, b;
			if (hsl.Saturation == 0)
			{
				r = g = b = hsl.Luminosity;
			}
			else
			{
				double q = hsl.Luminosity < 0.5 ? hsl.Luminosity * (1 + hsl.Saturation) : hsl.Luminosity + hsl.Saturation - hsl.Luminosity * hsl.Saturation;
				double p = 2 * hsl.Luminosity - q;
				double h = (hsl.Hue % 360) / 360.0;
				r = HueToRgb(p, q, h + 1.0 / 3);
				g = HueToRgb(p, q, h);
				b = HueToRgb(p, q, h - 1.0 / 3);
			}
			return Color.FromArgb(ToByte(r), ToByte(g), ToByte(b));
		}

		static int ToByte(double value) => (int)Math.Round(Math.Min(1, Math.Max(0, value)) * 255);

		static double HueToRgb(double p, double q, double t)
		{
			if (t < 0) t += 1;
			if (t > 1) t -= 1;
			if (t < 1.0 / 6) return p + (q - p) * 6 * t;
			if (t < 1.0 / 2) return q;
			if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
			return p;
		}
	}
}
