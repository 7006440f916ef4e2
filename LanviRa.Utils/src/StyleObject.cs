using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Genexus.Common.Objects.Themes.CustomTypes;
using LanviRa.Utils.DesignSystemCfg;
using Image = Artech.Genexus.Common.Objects.Image;
using Theme = Artech.Genexus.Common.Objects.Theme;

namespace LanviRa.Utils
{
	/// <summary>
	/// The style of the knowledge base as the tools see it: a Theme (its classes are theme styles,
	/// its colors the palette colors) or a DesignSystem (its classes and tokens are stored as
	/// properties of the object). It reads and writes class properties, tokens and colors and
	/// gives the CSS used by the preview.
	/// </summary>
	public class StyleObject
	{
		/// <summary>
		/// The object types that can hold a style.
		/// </summary>
		public static readonly Guid[] Types = { ObjClass.Theme, ObjClass.DesignSystem };

		public StyleObject(KBObject kbObject) : this(kbObject, null) { }

		/// <summary>
		/// With a CSS text (a style read from a package) that text is used instead of one built
		/// from the object.
		/// </summary>
		public StyleObject(KBObject kbObject, string css)
		{
			KBObject = kbObject;
			m_css = css;
		}

		public KBObject KBObject { get; }

		public string QualifiedNameString => KBObject?.QualifiedNameString;

		/// <summary>
		/// Called after the object is saved, so those caching what was read from it start again.
		/// </summary>
		public Action BaseObjectChangedMethod { get; set; }

		private readonly string m_css;

		public StyleCss CSS => new StyleCss(m_css ?? BuildCss());

		public class StyleCss
		{
			public StyleCss(string content)
			{
				Content = content;
			}

			public string Content { get; }
		}

		/// <summary>
		/// The CSS of the style objects of the open model: built for the whole model when it is opened
		/// with LanviRa active, and kept in step as style objects are saved or deleted.
		/// </summary>
		public static class CssCache
		{
			static readonly Dictionary<Artech.Udm.Framework.EntityKey, StyleCss> m_css = new Dictionary<Artech.Udm.Framework.EntityKey, StyleCss>();
			static bool m_cancelled;

			public static void Update(KBModel model)
			{
				m_cancelled = false;
				foreach (KBObject obj in model.Objects.GetAll())
				{
					if (m_cancelled)
						return;
					Update(obj);
				}
			}

			public static void Update(KBObject obj)
			{
				if (obj is Theme || obj is DesignSystem)
					m_css[obj.Key] = new StyleObject(obj).CSS;
			}

			public static void Clear(KBObject obj) => m_css.Remove(obj.Key);

			/// <summary>
			/// Stops a model-wide Update before its next object.
			/// </summary>
			public static void CancelUpdate() => m_cancelled = true;
		}

		/// <summary>
		/// Finds the Theme, or else the DesignSystem, of that qualified name.
		/// </summary>
		public static KBObject GetKBObject(KBModel model, string name)
		{
			if (model == null || string.IsNullOrEmpty(name))
				return null;
			return (KBObject)Theme.Get(model, name) ?? DesignSystem.Get(model, name);
		}

		public static ThemeWebReference GetDefaultAriesStyleReference(KBModel model) => GetFirstStyleReference(model, Constants.DefaultThemes.AriesThemes);

		public static ThemeWebReference GetDefaultOrionStyleReference(KBModel model) => GetFirstStyleReference(model, Constants.DefaultThemes.OrionThemes);

		/// <summary>
		/// A reference to the first of the names present in the model, or null.
		/// </summary>
		private static ThemeWebReference GetFirstStyleReference(KBModel model, IEnumerable<string> names)
		{
			foreach (string name in names)
			{
				KBObject obj = GetKBObject(model, name);
				if (obj != null)
					return new ThemeWebReference(obj);
			}
			return null;
		}

		/// <summary>
		/// The base style new classes hang from: the theme's first root class style.
		/// </summary>
		public static ThemeStyle DefaultParentStyle(Theme theme)
		{
			return theme.ThemeStyles.Styles.FirstOrDefault(s => s is GxClassThemeStyle) ?? theme.ThemeStyles.Styles.FirstOrDefault();
		}

		Theme Theme => KBObject as Theme;

		/// <summary>
		/// Name of the property under which a design system stores a class property.
		/// </summary>
		static string ClassPropertyKey(CssSelectorTypes selectorType, string selectorId, string propertyName)
		{
			return (selectorType == CssSelectorTypes.Element ? "" : ".") + selectorId + "|" + propertyName;
		}

		/// <summary>
		/// Loads the current value of a configurable property: a token when the property is bound
		/// to a variable, otherwise the property of the class (or element) style.
		/// </summary>
		public void InitializeCfgProperty(CfgProperty cfgProperty, CssSelectorTypes selectorType, string selectorId, string variableId, string defaultValueVariableId)
		{
			string value = cfgProperty.IsCssVariable(variableId)
				? GetToken(cfgProperty.CssVariableName(variableId))
				: GetClassProperty(selectorType, selectorId, cfgProperty.ClassPropertyName);

			// Nothing stored: the property starts from the token its default refers to, if any.
			if (value == null && cfgProperty.IsCssVariable(defaultValueVariableId))
				value = cfgProperty.TokenReference(defaultValueVariableId);

			if (value != null)
				cfgProperty.OldValue = value;
		}

		/// <summary>
		/// Writes the values of the given elements to the style; with onlyChanged, only the
		/// properties whose value changed.
		/// </summary>
		public void UpdateClasses(IEnumerable<Settings.DesignSystemConfigurationWizard.SizableElement> sizes, bool onlyChanged)
		{
			if (sizes == null)
				return;
			foreach (var element in sizes)
			{
				CfgProperty cfg = element.CfgProperty;
				if (cfg == null)
					continue;
				foreach (CfgProperty property in cfg.PropertiesToSet)
				{
					if (onlyChanged && !property.Changed())
						continue;
					string value = CfgProperty.GetValue(property.Value, property.Important);
					if (property.IsCssVariable(element.VariableId))
						SetToken(property.CssVariableName(element.VariableId), value);
					else
						SetClassProperty(element.SelectorType, element.Name, property.ClassPropertyName, value);
				}
			}
		}

		/// <summary>
		/// Sets each color to its selected value: the palette color of a theme, or the color
		/// token of a design system. With onlyChanged, colors whose selection equals the stored
		/// value are left alone. True when any color was written.
		/// </summary>
		public bool UpdateColors(Dictionary<string, HtmlColorMap> colors, bool onlyChanged)
		{
			bool changed = false;
			if (colors == null)
				return false;
			foreach (var pair in colors)
			{
				HtmlColorMap map = pair.Value;
				if (onlyChanged && map.StoredColor == map.SelectedColor)
					continue;
				if (Theme != null)
				{
					ColorPalette palette = Theme.ColorPalette;
					PaletteColor color = palette?.ThemeColors.PaletteColors.FirstOrDefault(c => c.Name == pair.Key);
					if (color == null)
						continue;
					color.Color = new ColorType2(new ColorType2(map.SelectedColor), map.SelectedColor.A);
					palette.Dirty = true;
				}
				else
				{
					SetToken(CfgProperty.CssVariableName(CfgProperty.TokenSets.Colors, pair.Key), System.Drawing.ColorTranslator.ToHtml(map.SelectedColor));
				}
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// Recolors the images drawn with a color that changed, from its stored to its selected
		/// value, for this style.
		/// </summary>
		public void UpdateImagesColor(IEnumerable<ImageDescription> images, Dictionary<string, HtmlColorMap> colors)
		{
			if (images == null || colors == null)
				return;
			KBModel model = KBObject.Model;
			foreach (ImageDescription description in images)
			{
				if (description.ColorName == null || !colors.TryGetValue(description.ColorName, out HtmlColorMap map))
					continue;
				if (map.StoredColor == map.SelectedColor)
					continue;
				Image image = Image.Get(model, description.Name);
				if (image == null)
					continue;
				ImageUtils.ChangeImageColor(image, map.StoredColor, map.SelectedColor, new KBObjectReference(KBObject.Key), model);
			}
		}

		/// <summary>
		/// Saves the object (and its palette); false, with an error written, when saving fails.
		/// </summary>
		public bool Save()
		{
			try
			{
				ColorPalette palette = Theme?.ColorPalette;
				if (palette != null && palette.Dirty)
					palette.Save();
				KBObject.Save();
				BaseObjectChangedMethod?.Invoke();
				return true;
			}
			catch (Exception ex)
			{
				SELDAZOOutput.Error($"Could not save {QualifiedNameString}: {ex.Message}");
				return false;
			}
		}

		/// <summary>
		/// The class a read-only control uses: the class prefixed with "Readonly".
		/// </summary>
		public string ReadonlyClassName(string itemClass)
		{
			return "Readonly" + itemClass;
		}

		/// <summary>
		/// Extra markup of read-only controls.
		/// </summary>
		public string ReadonlyCssAttribute()
		{
			return " readonly=\"readonly\"";
		}

		string GetClassProperty(CssSelectorTypes selectorType, string selectorId, string propertyName)
		{
			if (Theme != null)
			{
				ThemeStyle style = Theme.ThemeStyles.GetStyle(selectorId);
				if (style == null || style.IsPropertyDefault(propertyName))
					return null;
				return style.GetPropertyValueString(propertyName);
			}
			return KBObject.GetPropertyValue(ClassPropertyKey(selectorType, selectorId, propertyName)) as string;
		}

		void SetClassProperty(CssSelectorTypes selectorType, string selectorId, string propertyName, string value)
		{
			if (Theme != null)
			{
				ThemeStyle style = Theme.ThemeStyles.GetStyle(selectorId);
				if (style == null)
				{
					SELDAZOOutput.Warning($"Class '{selectorId}' not found in {QualifiedNameString}.");
					return;
				}
				style.SetPropertyValue(propertyName, value);
			}
			else
			{
				KBObject.SetPropertyValue(ClassPropertyKey(selectorType, selectorId, propertyName), value);
			}
		}

		/// <summary>
		/// The value of the named color: the palette color of a theme (as HTML), or the color
		/// token of a design system; null when the style has no such color.
		/// </summary>
		public string ColorValue(string colorName)
		{
			if (Theme != null)
			{
				PaletteColor color = Theme.ColorPalette?.ThemeColors.PaletteColors.FirstOrDefault(c => c.Name == colorName);
				return color == null ? null : System.Drawing.ColorTranslator.ToHtml(color.Color.Color);
			}
			return GetToken(CfgProperty.CssVariableName(CfgProperty.TokenSets.Colors, colorName));
		}

		string GetToken(string tokenName)
		{
			return KBObject.GetPropertyValue(tokenName) as string;
		}

		void SetToken(string tokenName, string value)
		{
			KBObject.SetPropertyValue(tokenName, value);
		}

		/// <summary>
		/// CSS of the style: its tokens as variables of :root, then one rule per class.
		/// </summary>
		string BuildCss()
		{
			StringBuilder css = new StringBuilder();
			if (Theme != null)
			{
				foreach (ThemeStyle style in Theme.ThemeStyles.GetAllStyles())
				{
					string selector = (style is ElementThemeStyle ? "" : style is IdThemeStyle ? "#" : ".") + style.Name;
					css.Append(selector).Append(" {");
					foreach (var property in style.Properties.Where(p => !p.IsDefault))
						css.Append(' ').Append(property.Name).Append(": ").Append(property.Value).Append(';');
					css.AppendLine(" }");
				}
				return css.ToString();
			}
			var names = KBObject.SetPropertyNames.ToList();
			var tokens = names.Where(n => !n.Contains("|")).ToList();
			if (tokens.Count > 0)
			{
				css.Append(":root {");
				foreach (string token in tokens)
					css.Append(" --").Append(token).Append(": ").Append(KBObject.GetPropertyValue(token)).Append(';');
				css.AppendLine(" }");
			}
			foreach (var group in names.Where(n => n.Contains("|")).GroupBy(n => n.Substring(0, n.IndexOf('|'))))
			{
				css.Append(group.Key).Append(" {");
				foreach (string name in group)
					css.Append(' ').Append(name.Substring(name.IndexOf('|') + 1)).Append(": ").Append(KBObject.GetPropertyValue(name)).Append(';');
				css.AppendLine(" }");
			}
			return css.ToString();
		}

		public string Name => KBObject?.Name;

		/// <summary>Writes the property's value for the selector into the style sheet edited (not into the style).</summary>
		public void SetCssElementValue(Preview.CSS css, CssSelectorTypes selectorType, string selectorId, string variableId, CfgProperty property, string value)
		{
			css.SetElementValue(selectorType, selectorId, variableId, property, value);
		}

		/// <summary>Writes a color's new value into the style sheet edited: the color token of a design system; in a theme's sheet, each use of its stored value.</summary>
		public void SetColorValueInCss(Preview.CSS css, string colorName, string htmlColor)
		{
			if (Theme == null)
				css.SetDeclaration(":root", "--" + CfgProperty.CssVariableName(CfgProperty.TokenSets.Colors, colorName), htmlColor);
			else if (ColorValue(colorName) is string stored)
				css.Content = System.Text.RegularExpressions.Regex.Replace(css.Content, System.Text.RegularExpressions.Regex.Escape(stored), htmlColor, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		/// <summary>The fonts the style defines: the tokens of its fonts set.</summary>
		public IEnumerable<string> StyleFonts =>
			KBObject.SetPropertyNames.Where(n => n.StartsWith(CfgProperty.TokenSets.Fonts + "_")).Select(n => n.Substring(CfgProperty.TokenSets.Fonts.Length + 1)).ToList();
	}
}
