/*
 * Builds a structured diff between two versions of a theme, covering its classes, responsive
 * rules, palette colors and fonts, all collected in one ThemeChanges report. Each comparison first
 * walks the current items and matches each to an old one by a key: name, rule id, or style full
 * name with entity guid as a fallback. An item with no old match is diffed against a freshly
 * created blank counterpart, so its set properties surface. Matched items are recorded only when
 * CompareProperties finds differences. A final pass over the old items records deletions. Class
 * comparison also diffs each style's per-rule responsive overrides.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Udm.Framework;
using LanviRa.Utils.ColorHandling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.ThemeChanges
{
	/// <summary>
	/// Stateless; every member is static.
	/// </summary>
	public class Find
	{
		/// <summary>
		/// In this method we will find the changes on the theme
		/// </summary>
		/// <param name="theme">Theme</param>
		/// <param name="oldTheme">Old theme</param>
		/// <param name="themeChanges">Detected changes</param>
		/// <returns>Process result. True if everything goes well. False if something goes wrong</returns>

		public static bool Execute(Theme theme, Theme oldTheme, out ThemeChanges themeChanges)
		{
			// Builds the change report for theme against oldTheme. Both arguments must be
			// non-null. The result is always true; failures from class comparison surface only
			// through SELDAZOOutput.
			themeChanges = new ThemeChanges()
			{
				KnowledgeBaseDirectory = theme.KB.Location,
				ThemeName = theme.Name,
				ThemeVersion = theme.VersionId,
				OldThemeName = oldTheme.Name,
				OldThemeVersion = oldTheme.VersionId,
				ClassChanges = new List<ClassChange>(),
				RuleChanges = new List<RuleChange>(),
				FontChanges = new List<FontChange>()
			};

			// Rule names and ids come from the current theme only, so rules that exist only in the
			// old theme are not used when diffing class overrides.
			var rulesNames = theme.ThemeStyles.ResponsiveRules.Select(x => (x.RuleName, x.RuleId)).ToList();
			// A failure inside the class comparison does not stop the rule, color and font
			// comparisons that follow.
			CompareThemeClasses(theme, oldTheme, rulesNames, themeChanges);
			CompareRules(theme.ThemeStyles.ResponsiveRules, oldTheme.ThemeStyles.ResponsiveRules, oldTheme, themeChanges);
			CompareThemeColors(theme.ColorPalette, oldTheme.ColorPalette, themeChanges);
			CompareThemeFonts(theme.ThemeFonts.Fonts, oldTheme.ThemeFonts.Fonts, oldTheme, themeChanges);
			return true;
		}

		public static void CompareThemeFonts(ThemeFontCollection fonts, ThemeFontCollection oldFonts, Theme oldTheme, ThemeChanges themeChange)
		{
			foreach (var font in fonts)
			{
				var changes = new FontChange()
				{
					Name = font.Name,
					PropertyChanges = new List<PropertyChange>()
				};
				// Fonts are matched by name, so a renamed font appears as one deletion plus one
				// addition.
				var oldFont = oldFonts.Find(x => x.Name == font.Name);
				if (oldFont == null)
				{
					// A new font is compared with a blank font owned by the old theme. It is
					// recorded only if some property differs from that blank.
					oldFont = new ThemeFont(oldTheme.ThemeFonts);
					changes.WasAdded = true;
				}
				if (CompareProperties(font, oldFont, changes.PropertyChanges)) {
					themeChange.FontChanges.Add(changes);
				}
			}
			foreach (var oldFont in oldFonts)
			{
				// Deletion entries carry only the name and the WasDeleted flag.
				if (fonts.Find(x => x.Name == oldFont.Name) == null)
				{
					themeChange.FontChanges.Add(new FontChange()
					{
						Name = oldFont.Name,
						WasDeleted = true
					});
					continue;
				}
			}
			return;
		}

		public static void CompareRules(ThemeResponsiveRuleCollection rules, ThemeResponsiveRuleCollection oldRules, Theme oldTheme, ThemeChanges themeChange)
		{
			foreach (var rule in rules)
			{
				var changes = new RuleChange()
				{
					Name = rule.RuleName,
					Guid = rule.RuleId,
					PropertyChanges = new List<PropertyChange>()
				};
				// Rules are matched by RuleId, so a renamed rule shows up as modified rather than
				// as added and deleted.
				var oldRule = oldRules.Find(x => x.RuleId == rule.RuleId);
				if (oldRule == null)
				{
					// Same blank-counterpart approach as for fonts.
					oldRule = new ThemeResponsiveRule(oldTheme.ThemeStyles);
					changes.WasAdded = true;
				}
				if (CompareProperties(rule, oldRule, changes.PropertyChanges)) {
					themeChange.RuleChanges.Add(changes);
				}
			}
			foreach (var oldRule in oldRules)
			{
				if (rules.Find(x => x.RuleId == oldRule.RuleId) == null)
				{
					themeChange.RuleChanges.Add(new RuleChange()
					{
						Name = oldRule.RuleName,
						Guid = oldRule.RuleId,
						WasDeleted = true
					});
					continue;
				}
			}
			return;
		}

		public static void CompareThemeColors(ColorPalette colorPalette, ColorPalette oldColorPalette, ThemeChanges themeChange)
		{
			// Always assigned, even when no color differs; in that case ColorChanges stays empty.
			themeChange.ColorPaletteChanges = new ColorPaletteChanges()
			{
				ColorPaletteName = colorPalette.Name,
				ColorPaletteVersion = colorPalette.VersionId,
				OldColorPaletteName = oldColorPalette.Name,
				OldColorPaletteVersion = oldColorPalette.VersionId,
				ColorChanges = new List<ColorChange>()
			};
			ThemePaletteColorCollection colors = colorPalette.ThemeColors.PaletteColors;
			ThemePaletteColorCollection oldColors = oldColorPalette.ThemeColors.PaletteColors;
			foreach (Artech.Genexus.Common.Objects.Themes.PaletteColor color in colors)
			{
				// Colors are matched by name.
				Artech.Genexus.Common.Objects.Themes.PaletteColor oldColor = oldColors.Find(x => x.Name == color.Name);
				if (oldColor != null)
				{
					// Only the inner Color values are compared; Alpha is recorded in the entry but
					// not compared on its own.
					if (color.Color.Color != oldColor.Color.Color)
					{
						themeChange.ColorPaletteChanges.ColorChanges.Add(new ColorChange()
						{
							Name = color.Name,
							Color = ColorHandling.Helpers.ToHtml(color.Color),
							Alpha = color.Color.Alpha,
							OldColor = ColorHandling.Helpers.ToHtml(oldColor.Color),
							OldAlpha = oldColor.Color.Alpha
						});
						continue;
					}
					continue;
				}
				// No old color has this name, so it is recorded as added, with no old values.
				themeChange.ColorPaletteChanges.ColorChanges.Add(new ColorChange()
				{
					Name = color.Name,
					Color = ColorHandling.Helpers.ToHtml(color.Color),
					Alpha = color.Color.Alpha,
					WasAdded = true
				});
			}
			foreach (Artech.Genexus.Common.Objects.Themes.PaletteColor oldColor in oldColors)
			{
				if (colors.Find(x => x.Name == oldColor.Name) == null)
				{
					themeChange.ColorPaletteChanges.ColorChanges.Add(new ColorChange()
					{
						Name = oldColor.Name,
						Color = ColorHandling.Helpers.ToHtml(oldColor.Color),
						OldAlpha = oldColor.Color.Alpha,
						WasDeleted = true
					});
				}
			}
		}

		public static void CompareThemeClasses(Theme inTheme, Theme inOldTheme, List<(string Name, string Id)> ruleNames, ThemeChanges themeChange)
		{
			// Each theme is re-fetched by key from the model that
			// KBObjectUtils.GetModelForObjectVersion returns for it, and all style work below uses
			// these reloaded objects.
			Theme theme = KBObject.Get(KBObjectUtils.GetModelForObjectVersion(inTheme), inTheme.Key) as Theme;
			Theme oldTheme = KBObject.Get(KBObjectUtils.GetModelForObjectVersion(inOldTheme), inOldTheme.Key) as Theme;
			Dictionary<string, ThemeStyle> stylesTheme = new Dictionary<string, ThemeStyle>();
			foreach (ThemeStyle style in theme.ThemeStyles.GetAllStyles())
			{
				// Keyed by full name; Dictionary.Add throws if two styles share a full name.
				stylesTheme.Add(style.GetFullName(), style);
			}
			Dictionary<string, ThemeStyle> stylesOldTheme = new Dictionary<string, ThemeStyle>();
			foreach (ThemeStyle style in oldTheme.ThemeStyles.GetAllStyles())
			{
				stylesOldTheme.Add(style.GetFullName(), style);
			}
			foreach (ThemeStyle style in stylesTheme.Values)
			{
				ThemeStyle oldStyle;
				ClassChange classChange = new ClassChange()
				{
					Name = style.Name,
					GuidStr = style.EntityGuid.ToString(),
					Class = Class.GetType(style),
					QualifiedName = style.GetFullName()
				};
				// The entity-guid fallback in StyleInList lets a renamed class match its old
				// counterpart and be treated as modified.
				if (!StyleInList(style, stylesOldTheme, out oldStyle))
				{
					classChange.WasAdded = true;
					oldStyle = KBObjectUtils.CreateThemeStyle(style, oldTheme);
				}

				bool wasRuled = false;
				// Checked only for rules where the current style has an override for that rule id.
				foreach (var ruleName in ruleNames)
				{
					RuledProperty ruledProperty = new RuledProperty()
					{
						GuidStr = ruleName.Id,
						Name = ruleName.Name,
						PropertyChanges = new List<PropertyChange>()
					};
					ThemeStyle ruleStyle = KBObjectUtils.GetStyleForRule(style.ResponsiveStyles, ruleName.Id);
					ThemeStyle oldRuleStyle;
					if (ruleStyle != null)
					{
						//Rule was modified according to theme
						oldRuleStyle = KBObjectUtils.GetStyleForRule(oldStyle.ResponsiveStyles, ruleName.Id);
						if (oldRuleStyle == null)
						{
							//Rule was modified according to theme but wasn't in the custom class is necessary to preserve the rule metadata paired with his style
							ruledProperty.WasAdded = true;
							oldRuleStyle = KBObjectUtils.CreateThemeStyle(style, oldTheme);
							oldRuleStyle.Name = ruleStyle.Name;
							oldRuleStyle.SetPropertyValue("ThemeStyleCanRename", ruleStyle.GetPropertyValue<bool>("ThemeStyleCanRename"));
							oldRuleStyle.SetPropertyValue("ResponsiveRuleId", ruleName.Id);
						}
						// ThemeStyleCanRename is excluded here, so flag differences alone never
						// mark a rule override as changed.
						if (CompareProperties(ruleStyle, oldRuleStyle, IgnoreClassProperties, ruledProperty.PropertyChanges))
						{
							classChange.RuledProperties.Add(ruledProperty);
							wasRuled = true;
						}
					}
				}


				// CompareProperties always runs first, so PropertyChanges is filled even when the
				// class is recorded only because a rule override changed.
				if (CompareProperties(style, oldStyle, IgnoreClassProperties, classChange.PropertyChanges) || wasRuled)
				{
					Class.FillParent(style, classChange);
					themeChange.ClassChanges.Add(classChange);
				}
				// Stops at the first failure reported through SELDAZOOutput; deletions are then
				// not computed.
				if (SELDAZOOutput.Fail) break;
			}
			if (SELDAZOOutput.Fail)
			{
				SELDAZOOutput.Error("Process cancelled. See previous errors.");
				return;
			}

			// Old styles that match nothing by full name or by entity guid are reported as deleted
			// classes.
			foreach (ThemeStyle oldStyle in stylesOldTheme.Values)
			{
				ThemeStyle style;
				if (!StyleInList(oldStyle, stylesTheme, out style))
				{
					ClassChange classChange = new ClassChange()
					{
						Name = oldStyle.Name,
						Class = Class.GetType(oldStyle),
						QualifiedName = oldStyle.GetFullName(),
						WasDeleted = true
					};
					themeChange.ClassChanges.Add(classChange);
					continue;
				}
			}
		}


		/// <summary>
		/// We don't know for sure if the style are equal by the keys name, so we are going to try to use
		/// the name of the key or the entity guid of the ThemeStyle
		/// </summary>
		/// <param name="style">Theme style</param>
		/// <param name="list">List of theme styles</param>
		/// <param name="outStyle">The style that has a similar key according to the found style</param>
		/// <returns>True if the style matches</returns>
		public static bool StyleInList(ThemeStyle style, Dictionary<string, ThemeStyle> list, out ThemeStyle outStyle)
		{
			//The first try uses the name of the key
			if (list.ContainsKey(style.GetFullName()))
			{
				// An exact full-name match wins over a guid match.
				outStyle = list[style.GetFullName()];
				return true;
			}
			//The second try uses the entity guid to find the scope style
			if (style.EntityGuid != null)
			{
				// Linear scan over the values, returning the first style with an equal entity
				// guid.
				outStyle = list.Values.FirstOrDefault(x => x.EntityGuid == style.EntityGuid);
				if (outStyle != null)
				{
					return true;
				}
			}

			outStyle = null;
			return false;
		}

		/// <summary>
		/// Applied to class and rule-override diffs only; the font and rule comparisons use the
		/// overload with an empty set.
		/// </summary>
		private static HashSet<string> IgnoreClassProperties = new HashSet<string>() {
			"ThemeStyleCanRename"
		};

		/// <summary>
		/// Compares every property, with nothing ignored.
		/// </summary>
		private static bool CompareProperties(PropertiesObject style, PropertiesObject oldStyle, List<PropertyChange> propertyChanges) {
			return CompareProperties(style, oldStyle, new HashSet<string>(), propertyChanges);
		}
		private static bool CompareProperties(PropertiesObject style, PropertiesObject oldStyle, HashSet<string> ignoreProperties, List<PropertyChange> propertyChanges)
		{

			// Each property is stored as its display name, a default flag and its string value; a
			// null string value counts as default.
			Dictionary<string, (string displayName, bool valueIsDefault, string value)> finalStyleProperties = new Dictionary<string, (string, bool, string)>();

			foreach (Property prop in style.Properties)
			{
				var displayName = style.GetPropertyDefinition(prop.Name).DisplayName;
				var stringValue = style.GetPropertyValueString(prop.Name);
				var isDefault = style.IsPropertyDefault(prop.Name) || stringValue == null;
				finalStyleProperties.Add(prop.Name, (displayName, isDefault, stringValue));
			}

			Dictionary<string, (string displayName, bool valueIsDefault, string value)> oldFinalStyleProperties = new Dictionary<string, (string, bool, string)>();
			//Comparing old style properties with current style
			foreach (Property prop in oldStyle.Properties)
			{
				var displayName = oldStyle.GetPropertyDefinition(prop.Name).DisplayName;
				var stringValue = oldStyle.GetPropertyValueString(prop.Name);
				var isDefault = oldStyle.IsPropertyDefault(prop.Name) || stringValue == null;
				oldFinalStyleProperties.Add(prop.Name, (displayName, isDefault, stringValue));
			}
			foreach (var prop in finalStyleProperties)
			{
				if (ignoreProperties.Contains(prop.Key))
				{
					continue;
				}
				// A property present only in the current object is reported as added, with no old
				// value.
				if (!oldFinalStyleProperties.ContainsKey(prop.Key))
				{
					propertyChanges.Add(new PropertyChange()
					{
						Name = prop.Key,
						DisplayName = prop.Value.displayName,
						Value = prop.Value.value,
						ValueIsDefault = prop.Value.valueIsDefault,
						WasAdded = true
					});
					continue;
				}
				// if current value is default and the old value wasn't (or viceversa) or the string values are diffferent and one props is not default
				if (prop.Value.valueIsDefault != oldFinalStyleProperties[prop.Key].valueIsDefault ||
				(prop.Value.value != oldFinalStyleProperties[prop.Key].value && (!prop.Value.valueIsDefault || !oldFinalStyleProperties[prop.Key].valueIsDefault)))
				{
					propertyChanges.Add(new PropertyChange()
					{
						Name = prop.Key,
						DisplayName = prop.Value.displayName,
						Value = prop.Value.value,
						ValueIsDefault = prop.Value.valueIsDefault,
						OldValue = oldFinalStyleProperties[prop.Key].value,
						OldValueIsDefault = oldFinalStyleProperties[prop.Key].valueIsDefault,
					});
					continue;
				}
			}
			foreach (var oldProp in oldFinalStyleProperties)
			{
				// A property present only in the old object is reported as deleted, keeping its
				// old value.
				if (!finalStyleProperties.ContainsKey(oldProp.Key))
				{
					propertyChanges.Add(new PropertyChange()
					{
						Name = oldProp.Key,
						DisplayName = oldProp.Value.displayName,
						WasDeleted = true,
						OldValue = oldProp.Value.value
					});
				}
			}

			// True when the list is non-empty after the diff, which counts any entries it already
			// held on entry.
			return propertyChanges.Count > 0;
		}
	}
}
