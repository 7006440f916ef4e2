using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;
using LanviRa.Utils.Helpers;
using Genexus.Design.Grammars;

namespace LanviRa.Utils
{
	/// <summary>
	/// Color vs Html mapping.
	/// </summary>
	public class HtmlColorMap : IComparable
	{
		[XmlAttribute("name")]
		public string Name;

		[XmlArray("values")]
		[XmlArrayItem("value")]
		public List<ColorState> ColorStates = new List<ColorState>();

		[XmlIgnore]
		private bool m_isReadValue;

		public static HtmlColorMap Empty;

		public class ColorState
		{
			public static class Attributes
			{
				public const string ColorVariant = "color-variant";
				public const string BaseColor = "base-color";
				public const string DefaultColor = "originalHtml";
				public const string StoredColor = "currentHtml";
			}

			/// <summary>
			/// Color Variante value.
			/// </summary>
			[XmlAttribute("color-variant")]
			public string ColorVariant;

			/// <summary>
			/// Base color value.
			/// </summary>
			[XmlAttribute("base-color")]
			public string BaseColor;

			/// <summary>
			/// Predefined (default) Html color value.
			/// </summary>
			[XmlAttribute("originalHtml")]
			public string DefaultHtmlColor;

			/// <summary>
			/// Stored customized html color value.
			/// </summary>
			[XmlAttribute("currentHtml")]
			public string StoredHtmlColor;

			/// <summary>
			/// Current color selection html value.
			/// </summary>
			[XmlIgnore]
			public string SelectedHtmlColor;

			[XmlIgnore]
			public string DefaultColorName;

			[XmlIgnore]
			public Color DefaultColor => ColorFromRGBA(DefaultHtmlColor);

			public ColorState() { }

            public ColorState(SchemeColor.ColorVersion colorVariant, string defaultColorName) : this()
			{
				ColorVariant = colorVariant.ColorVariant;
				BaseColor = colorVariant.BaseColor;
				DefaultHtmlColor = colorVariant.HtmlColor;
				SelectedHtmlColor = colorVariant.HtmlColor;
				StoredHtmlColor = colorVariant.HtmlColor;
				DefaultColorName = defaultColorName;
			}

			/// <summary>
			/// Stored customized color value.
			/// </summary>
			[XmlIgnore]
			public Color StoredColor => ColorFromRGBA(StoredHtmlColor);

			/// <summary>
			/// Current color selection value.
			/// </summary>
			public Color SelectedColor => ColorFromRGBA(SelectedHtmlColor);

			[XmlIgnore]
			public bool IsDefaultColor => DefaultHtmlColor == SelectedHtmlColor;

			[XmlIgnore]
			public bool ColorChanged => StoredHtmlColor != SelectedHtmlColor;

            public ColorState Clone()
			{
				// A shallow copy is enough because every field is an immutable string.
				return (ColorState)this.MemberwiseClone();
			}

			public void SetSelectedValue(string value)
			{
				SelectedHtmlColor = value;
			}

			public void SetDefaultValue(string value)
			{
				DefaultHtmlColor = value;
			}
			public void SetStoredValue(string value)
			{
				StoredHtmlColor = value;
			}

			public override string ToString()
			{
				return "variant-" + ColorVariant + ":baseColor-" + BaseColor + ":selected-" + SelectedHtmlColor;
			}

			/// <summary>
			/// Only non-empty variant and base color values become options, so a state with neither
			/// yields an empty list.
			/// </summary>
			internal List<DesignTokensListenerImpl.Option> GetColorStateOptions()
			{
				List<DesignTokensListenerImpl.Option> options = new List<DesignTokensListenerImpl.Option>();
				if(!String.IsNullOrEmpty(ColorVariant))
				{
					options.Add(new DesignTokensListenerImpl.Option() { Name = DesignSystemOptions.Definitions.ColorVariant.OptionName, Value = ColorVariant });
				}
				if(!String.IsNullOrEmpty(BaseColor))
				{
					options.Add(new DesignTokensListenerImpl.Option() { Name = DesignSystemOptions.Definitions.BaseColor.OptionName, Value = BaseColor });
				}
				return options;
			}
		}

		public ColorState GetDefaultColorState()
        {
			// Falls back to the first state so that maps with no Light state still have a default.
			return GetColorState(DesignSystemOptions.Definitions.ColorVariantDefinition.Light, DesignSystemOptions.Definitions.BaseColor.DefaultValue) ?? ColorStates.FirstOrDefault();
		}

		string DefaultHtmlColor
        {
			get { return GetDefaultColorState().DefaultHtmlColor; }
		}

		string StoredHtmlColor
		{
			get { return GetDefaultColorState().StoredHtmlColor; }
		}
		string SelectedHtmlColor
		{
			get { return GetDefaultColorState().SelectedHtmlColor; }
		}

		public ColorState GetColorState(string colorVariant, string baseColor)
        {
			// An empty base color matches any state of the variant. If the exact pair is missing,
			// the first state of the variant is used, then the first state overall. Null is
			// returned only when the list is empty.
			var colorState = ColorStates.FirstOrDefault(x => x.ColorVariant.EqualsIgnoreCase(colorVariant) && (x.BaseColor.EqualsIgnoreCase(baseColor) || String.IsNullOrEmpty(baseColor)));
			if (colorState == null)
            {
				colorState = ColorStates.FirstOrDefault(x => x.ColorVariant.EqualsIgnoreCase(colorVariant));
			}
			if(colorState == null)
            {
				colorState = ColorStates.FirstOrDefault();
            }
			return colorState;
        }
    
		public Color DefaultColor => ColorFromRGBA(DefaultHtmlColor);
		public Color StoredColor => ColorFromRGBA(StoredHtmlColor);
		public Color SelectedColor => ColorFromRGBA(SelectedHtmlColor);

		public void UpdateData(SchemeColor schemeColor, bool forceSelected)
		{
			foreach (var colorVariant in schemeColor.ColorVersions)
			{
				// Only an exact variant and base color match is updated; a missing state is added.
				var cs = ColorStates.FirstOrDefault(x => x.ColorVariant.EqualsIgnoreCase(colorVariant.ColorVariant) && (x.BaseColor.EqualsIgnoreCase(colorVariant.BaseColor) || (String.IsNullOrEmpty(x.BaseColor) && String.IsNullOrEmpty(colorVariant.BaseColor))));
				if (cs == null)
				{
					cs = new ColorState(colorVariant, null);
					ColorStates.Add(cs);
				}
				cs.DefaultHtmlColor = colorVariant.HtmlColor;
				// Selected and stored values are kept unless missing, so user customizations
				// survive a definition refresh unless forceSelected is set.
				if (forceSelected || cs.SelectedHtmlColor == null)
				{
					cs.SelectedHtmlColor = colorVariant.HtmlColor;
				}
				if (cs.StoredHtmlColor == null)
				{
					cs.StoredHtmlColor = colorVariant.HtmlColor;
				}
				cs.DefaultColorName = schemeColor.GetColorDefault(colorVariant.ColorVariant, colorVariant.BaseColor)?.ColorName;
			}
			// Remover los variats q ya no existen en la definicion.
			foreach (var cs in new List<ColorState>(ColorStates.Where(x => schemeColor.ColorVersions.Find(y => x.ColorVariant.EqualsIgnoreCase(y.ColorVariant)) == null)))
			{
				ColorStates.Remove(cs);
			}
		}

		public void UpdateStoredValue(SchemeColor schemeColor)
        {
			foreach(var cs in ColorStates)
            {
				cs.SetStoredValue(schemeColor.HtmlColorString(cs.ColorVariant, cs.BaseColor));
			}
		}

		public void SetSelectedValue(SchemeColor schemeColor)
		{
			foreach (var cs in ColorStates)
			{
				cs.SetSelectedValue(schemeColor.HtmlColorString(cs.ColorVariant, cs.BaseColor));
			}
		}

		public void SetSelectedValue(string variant, string baseColor, string htmlValue)
		{
			GetColorState(variant, baseColor).SetSelectedValue(htmlValue);
		}

		public void SetDefaultValue(string variant, string baseColor, string htmlValue)
		{
			GetColorState(variant, baseColor).SetDefaultValue(htmlValue);
		}

		public HtmlColorMap()
		{
			m_isReadValue = false;
		}

		public HtmlColorMap(string name) : this()
		{
			Name = name;
		}

        public HtmlColorMap(SchemeColor schemeColor)
			: this(schemeColor.Name)
		{
			// All three values start at the definition's color, so a new map reports no change and
			// needs no saving.
			ColorStates = new List<ColorState>(schemeColor.ColorVersions.Select( x => new ColorState( x, schemeColor.GetColorDefault(x.ColorVariant, x.BaseColor)?.ColorName)));
		}

		public HtmlColorMap(string name, string defaultHtmlColor, string storedHtmlColor, string selectedHtmlColor)
			: this(name)
		{
			ColorStates = new List<ColorState>();
			ColorState colorState = new ColorState()
			{
				ColorVariant = DesignSystemOptions.Definitions.ColorVariantDefinition.Light,
				DefaultHtmlColor = defaultHtmlColor,
				SelectedHtmlColor = selectedHtmlColor,
				StoredHtmlColor = storedHtmlColor
			};
			ColorStates.Add(colorState);
		}

		/// <summary>
		/// Returns a cloned version of this object with a modified state to be save it:
		/// - The selected value becomes the stored value.
		/// </summary>
		/// <returns>an instance of HtmlColorMap.</returns>

		public HtmlColorMap CloneToSave()
		{
			// Changes go to a copy; the current map's pending selection is left untouched.
			HtmlColorMap save = Clone();
			foreach (var cs in save.ColorStates)
				cs.StoredHtmlColor = cs.SelectedHtmlColor;
			return save;
		}

		/// <summary>
		/// Returns a cloned version of this object with a modified state:
		/// - The stored value becomes the selected value.
		/// </summary>
		/// <returns>an instance of HtmlColorMap.</returns>

		public HtmlColorMap FixReadValues()
		{
			HtmlColorMap save = Clone();
			foreach(var cs in save.ColorStates)
				cs.SelectedHtmlColor = cs.StoredHtmlColor;
			// Marks the copy as read from storage, which makes NeedsToBeSaved check it even with
			// no pending change.
			save.m_isReadValue = true;
			return save;
		}

		/// <summary>
		/// Returns a new HtmlColorMap instance with the same values.
		/// </summary>
		/// <returns>an instance of HtmlColorMap.</returns>

		public HtmlColorMap Clone()
		{
			HtmlColorMap o = new HtmlColorMap(Name);
			// The states list is a new list holding shallow copies. The fields are strings, so
			// editing a copy never touches the source states.
			o.ColorStates.AddRange(ColorStates.Select(x => x.Clone() ));
			o.m_isReadValue = m_isReadValue;
			return o;
		}

		/// <summary>
		/// Says if the stored and current color have diferences.
		/// </summary>
		public bool ColorChanged => StoredHtmlColor != SelectedHtmlColor;

		/// <summary>
		/// True when the states resolve to more than one distinct Color, meaning the color differs
		/// between variants or base colors.
		/// </summary>
		public bool VariesByOptions => ColorStates.Select(cs => cs.SelectedColor).Distinct().Count() > 1;

		/// <summary>
		/// Says if the current value needs to be saved.
		/// </summary>
		public bool NeedsToBeSaved
		{
			get
			{
				// A map that came from FixReadValues is checked even when nothing changed, so a
				// saved custom color is still written back. Either way, it is saved only if some
				// state differs from its default.
				if (ColorStates.Any(x => x.ColorChanged) || m_isReadValue)
                {
					return ColorStates.Any(x => !x.IsDefaultColor);
				}
				return false;
			}
		}

		/// <summary>
		/// Returns the color name.
		/// </summary>
		/// <returns>the color name string</returns>

		public override string ToString()
		{
			return Name;
		}

		public int CompareTo(object obj)
		{
			HtmlColorMap color = obj as HtmlColorMap;
			if (color != null)
			{
				return String.Compare(Name, color.Name);
			}
			// Any object that is not an HtmlColorMap, null included, sorts after this one.
			return -1;
		}

		/// <summary>
		/// Converts a RGBA string to a Color instance.
		///
		/// Currently it also accepts the color name as a input.
		/// </summary>
		/// <param name="rgba">the rgbs or color name string</param>
		/// <returns>a new color instance</returns>
		public static Color ColorFromRGBA(string rgba)
		{
			if (String.IsNullOrWhiteSpace(rgba))
			{
				return Color.Transparent;
			}

			// A leading '#' is optional; the named-color fallback below receives the original
			// string, '#' included.
			string rgb = (rgba[0] == '#') ? rgba.Substring(1) : rgba;
			// Three-digit shorthand doubles each digit, so "f0a" becomes "ff00aa" before parsing.
			if (rgb.Length == 3)
				rgb = new string(new char[] { rgb[0], rgb[0], rgb[1], rgb[1], rgb[2], rgb[2] });

			if (Int32.TryParse(rgb, NumberStyles.HexNumber, null, out int hexNum))
			{
				int alpha;
				if (rgb.Length > 6)
				{
					// With eight digits the last two are alpha: "ff00aa80" gives alpha 0x80 = 128
					// and RGB "ff00aa". A seven-digit string yields a single-digit alpha.
					alpha = Int32.Parse(rgb.Substring(6), NumberStyles.HexNumber);
					rgb = rgb.Substring(0, 6);
				}
				else
				{
					alpha = 255;
				}
				// FromArgb(int) takes the six-digit value as RGB with alpha 0, so the alpha is
				// applied here separately.
				return Color.FromArgb(alpha, Color.FromArgb(Int32.Parse(rgb, NumberStyles.HexNumber)));
			}
			else
			{
				// Text that is not hex is tried as a known color name, such as "Red"; an unknown
				// name gives a Color whose components are all zero.
				return Color.FromName(rgba);
			}
		}
	}
}
