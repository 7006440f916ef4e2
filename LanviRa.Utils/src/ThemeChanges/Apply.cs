/*
 * Applies a set of theme changes to a theme, covering palette colors, responsive rules, style
 * classes and fonts. Execute runs them in a fixed order. It does palette colors first, creating
 * and linking a palette if the theme has none. Then come rules, then a snapshot of rule names and
 * ids, then classes, which use that snapshot to resolve ruled properties, and finally fonts. Each
 * kind has a subclass of ScanChanges, whose Apply looks up the item for every change, adds,
 * removes or updates it through the subclass's overrides, and marks the owning part dirty on
 * change. Property edits all go through ApplyPropertyChanges, which warns when current values
 * differ from the expected old ones and stops at the first value it cannot set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Genexus.Common.Objects.Themes.CustomTypes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static LanviRa.Utils.ThemeChanges.ThemeChanges;

namespace LanviRa.Utils.ThemeChanges
{
	public class Apply
	{
		/// <summary>
		/// Uses default options: warn when current values differ from expected old values, no
		/// warning for already-equal values, no information messages.
		/// </summary>
		public static bool Execute(Theme theme, ThemeChanges themeChange, out bool changes)
		{
			return Execute(theme, themeChange, out changes, new ScanChangesOptions());
		}

		/// <summary>
		/// Returns false only when an exception was caught. The out flag still reports changes
		/// recorded by the steps that finished before the throw.
		/// </summary>
		public static bool Execute(Theme theme, ThemeChanges themeChange, out bool changes, ScanChangesOptions applyPropertyChangesOptions)
		{
			bool result = true;
			bool changed = false;

			try
			{
				if (themeChange.ColorPaletteChanges != null)
				{
					// A theme without a palette gets one named like the theme, reused if it
					// already exists and created otherwise. The theme is then saved so the link is
					// stored before the palette is reloaded below.
					if (theme.ColorPalette == null)
					{
						theme.ColorPalette = ColorPalette.Get(theme.Model, theme.Name);

						if (theme.ColorPalette == null)
						{
							theme.ColorPalette = new ColorPalette(theme.Model) { Name = theme.Name };
						}

						theme.Save();
					}

					// Color edits go to this loaded palette instance, which is saved on its own
					// and only when the scan reports a change.
					ColorPalette colorPalette = ColorPalette.Get(theme.Model, theme.ColorPalette.QualifiedNameString);

					if (new ApplyPaletteColorChanges(colorPalette, applyPropertyChangesOptions).Apply(themeChange.ColorPaletteChanges.ColorChanges, colorPalette.ThemeColors))
					{
						colorPalette.Save();
						changed = true;
					}
				}

				// Rules are applied before the snapshot below is taken, so class changes can match
				// ruled properties to rules added in this same run.
				changed |= new ApplyRulesChanges(theme, applyPropertyChangesOptions).Apply(themeChange.RuleChanges, theme.ThemeStyles);

				// A copy, not a live view: ApplyClassChanges only sees rules present at this
				// point.
				List<(string RuleName, string RuleId)> ruleNames = theme.ThemeStyles.ResponsiveRules.Select(x => (x.RuleName, x.RuleId)).ToList();

				changed |= new ApplyClassChanges(theme, ruleNames, applyPropertyChangesOptions).Apply(themeChange.ClassChanges, theme.ThemeStyles);
				changed |= new ApplyFontsChanges(theme, applyPropertyChangesOptions).Apply(themeChange.FontChanges, theme.ThemeFonts);
			}
			catch (Exception e)
			{
				// Any exception from the steps above is reported here. The remaining steps are
				// skipped and the result becomes false.
				SELDAZOOutput.InternalError(e);
				result = false;
			}

			changes = changed;

			return result;
		}

		/// <summary>
		/// Matches palette entries to color changes by name only.
		/// </summary>
		class ApplyPaletteColorChanges : ScanChanges<ColorChange, PaletteColor, ThemePaletteColorCollection>
		{
			readonly ColorPalette m_colorPalette;

			public ApplyPaletteColorChanges(ColorPalette colorPalette, ScanChangesOptions applyPropertyChangesOptions) : base(colorPalette.ThemeColors.PaletteColors, "Color")
			{
				m_colorPalette = colorPalette;
				ScanChangesOptions = applyPropertyChangesOptions;
			}

			public override PaletteColor GetItem(ColorChange change)
			{
				return Collection.Find(x => x.Name == change.Name);
			}

			public override bool NewItem(ColorChange change, out PaletteColor paletteColor)
			{
				// A new palette entry reuses an existing theme color object of the same name, or
				// creates and saves one first so the entry has an Id to point to.
				ThemeColor themeColor = ThemeColor.Get(m_colorPalette.Model, change.Name);

				if (themeColor == null)
				{
					themeColor = KBObject.Create<ThemeColor>(m_colorPalette.Model);
					themeColor.Name = change.Name;
					themeColor.Save();
				}

				// The HTML color string is parsed and then combined with the alpha from the
				// change. An unparsable string throws, and Execute's catch reports it. Update mode
				// marks the entry as new content.
				paletteColor = new PaletteColor(themeColor.Id, themeColor.Name, new ColorType2(new ColorType2(ColorTranslator.FromHtml(change.Color)), change.Alpha))
				{
					Mode = Artech.Common.Mode.Update
				};

				return true;
			}


			public override bool UpdateItem(PaletteColor item, ColorChange change, bool isNew)
			{
				ColorType2 newColor = new ColorType2(new ColorType2(ColorTranslator.FromHtml(change.Color)), change.Alpha);

				// The color is only replaced, and the mode only set, when its name, color or alpha
				// differ from what is stored.
				if (item.Color.Name != newColor.Name || item.Color.Color != newColor.Color || item.Color.Alpha != newColor.Alpha)
				{
					item.Mode = Artech.Common.Mode.Update;
					item.Color = newColor;
				}

				// Any mode other than None counts as changed, including a mode already set before
				// this call.
				return item.Mode != Artech.Common.Mode.None;
			}
		}

		/// <summary>
		/// Matches class changes against every style in the theme tree, not only the top-level
		/// ones, and keeps parent links in step with each change.
		/// </summary>
		class ApplyClassChanges : ScanChanges<ClassChange, ThemeStyle, ThemeStyleCollection>
		{
			readonly Theme m_theme;
			readonly List<(string RuleName, string RuleId)> m_ruleNames;

			public ApplyClassChanges(Theme theme, List<(string, string)> ruleNames, ScanChangesOptions applyPropertyChangesOptions) : base(theme.ThemeStyles.Styles, "Class")
			{
				m_theme = theme;
				m_ruleNames = ruleNames;
				ScanChangesOptions = applyPropertyChangesOptions;
			}

			List<ThemeStyle> m_allStyles = null;

			/// <summary>
			/// Built on first use by walking the Styles children with a stack, so nested styles at
			/// any depth are included. ResponsiveStyles are not walked. NewItem appends to this
			/// cached list, so later changes in the same run can find a newly added style as item
			/// or parent.
			/// </summary>
			List<ThemeStyle> AllStyles
			{
				get
				{
					if (m_allStyles == null)
					{
						m_allStyles = new List<ThemeStyle>();

						// Create list of all styles

						Stack<ThemeStyle> stack = new Stack<ThemeStyle>();

						foreach (var themeStyle in Collection)
							stack.Push(themeStyle);

						while (stack.Count > 0)
						{
							ThemeStyle themeStyle = stack.Pop();

							m_allStyles.Add(themeStyle);

							foreach (ThemeStyle childThemeStyle in themeStyle.Styles)
								stack.Push(childThemeStyle);
						}
					}

					return m_allStyles;
				}
			}

			public override ThemeStyle GetItem(ClassChange change)
			{
				return FindStyleForItem(AllStyles, change);
			}

			/// <summary>
			/// Returns false for a nested style because it is added to its parent's Styles here.
			/// The base Apply adds to the top-level collection only on true, but still records a
			/// change either way.
			/// </summary>
			public override bool NewItem(ClassChange change, out ThemeStyle style)
			{
				style = CreateStyle(m_theme, AllStyles, change);

				string contextInfo = GetChangeDescription(change);

				ApplyPropertyChanges(ScanChangesOptions, true, style, change.PropertyChanges, contextInfo, out bool changed);

				ApplyRuledProperties(style, contextInfo, change.RuledProperties);

				AllStyles.Add(style);

				if (style.Parent != null)
				{
					style.Parent.Styles.Add(style);
					return false;
				}

				return true;
			}

			public override bool UpdateItem(ThemeStyle style, ClassChange change, bool isNew)
			{
				bool changed = false;

				string contextInfo = GetChangeDescription(change);

				// A change without a parent resolves to null, so a nested style is re-parented
				// with null as its new parent.
				ThemeStyle newParentStyle = FindParentStyle(AllStyles, change);

				if (style.Parent != newParentStyle)
				{
					ThemeStyleReflected.SetParent(style, newParentStyle);
					changed = true;
				}

				ApplyPropertyChanges(ScanChangesOptions, isNew, style, change.PropertyChanges, contextInfo, out var propChanged);
				changed |= propChanged;

				// Ruled properties go on the left of || so they are always applied, whatever
				// changed already holds.
				changed = ApplyRuledProperties(style, contextInfo, change.RuledProperties) || changed;

				return changed;
			}

			public override bool RemoveItem(ThemeStyle item)
			{
				// Removes the style from the parent if it belongs to one or from
				// the theme if it doesn't have a parent.

				if (item.Parent != null)
					return item.Parent.Styles.Remove(item);

				return base.RemoveItem(item);
			}

			/// <summary>
			/// Each ruled property is matched to a responsive rule first by its guid, then by
			/// its name against the rule names; a responsive variant of the style is created for
			/// that rule when missing.
			/// </summary>
			bool ApplyRuledProperties(ThemeStyle style, string context, List<RuledProperty> ruledProperties)
			{
				bool changed = false;

				if (ruledProperties == null)
					return changed;

				foreach (RuledProperty ruledProp in ruledProperties)
				{
					(string RuleName, string RuleId)? ruleName = m_ruleNames.FirstOrDefault(x => x.RuleId == ruledProp.GuidStr);

					if (ruleName.Value.RuleId == null)
						ruleName = m_ruleNames.FirstOrDefault(x => x.RuleName == ruledProp.Name);

					bool testNew = false;

					ThemeStyle responsiveStyle = KBObjectUtils.GetStyleForRule(style.ResponsiveStyles, ruleName.Value.RuleId);

					if (responsiveStyle == null)
					{
						// The responsive variant takes the base style's name and carries the rule
						// id as a property. testNew makes ApplyPropertyChanges skip expected-value
						// warnings for it.
						responsiveStyle = KBObjectUtils.CreateThemeStyle(style, style, m_theme);
						responsiveStyle.Name = style.Name;
						responsiveStyle.SetPropertyValue("ResponsiveRuleId", ruleName.Value.RuleId);
						style.ResponsiveStyles.Add(responsiveStyle);
						changed = true;
						testNew = true;
					}

					// changedResp is only counted when every property applied. After a failure,
					// edits already made to the variant are not reported as changes.
					if (ApplyPropertyChanges(ScanChangesOptions, testNew, responsiveStyle, ruledProp.PropertyChanges, $"{context}, rule {ruleName.Value.RuleName}", out bool changedResp))
						changed = changedResp || changed;
				}

				return changed;
			}
		}

		/// <summary>
		/// Matches fonts by name. NewItem always returns true, so a new font is added even if one
		/// of its properties could not be set.
		/// </summary>
		class ApplyFontsChanges : ScanChanges<FontChange, ThemeFont, ThemeFontCollection>
		{
			readonly Theme theme;

			public ApplyFontsChanges(Theme theme, ScanChangesOptions applyPropertyChangesOptions) : base(theme.ThemeFonts.Fonts, "Font")
			{
				this.theme = theme;
				ScanChangesOptions = applyPropertyChangesOptions;
			}

			public override ThemeFont GetItem(FontChange change)
			{
				return theme.ThemeFonts.Fonts.Find(x => x.Name == change.Name);
			}

			public override bool NewItem(FontChange change, out ThemeFont themeFont)
			{
				themeFont = new ThemeFont(theme.ThemeFonts) { Name = change.Name };

				ApplyPropertyChanges(ScanChangesOptions, true, themeFont, change.PropertyChanges, GetChangeDescription(change), out var changed);

				return true;
			}

			public override bool UpdateItem(ThemeFont item, FontChange change, bool isNew)
			{
				ApplyPropertyChanges(ScanChangesOptions, isNew, item, change.PropertyChanges, GetChangeDescription(change), out var changed);

				return changed;
			}
		}

		class ApplyRulesChanges : ScanChanges<RuleChange, ThemeResponsiveRule, ThemeResponsiveRuleCollection>
		{
			readonly Theme theme;

			public ApplyRulesChanges(Theme theme, ScanChangesOptions applyPropertyChangesOptions) : base(theme.ThemeStyles.ResponsiveRules, "Rule")
			{
				this.theme = theme;
				ScanChangesOptions = applyPropertyChangesOptions;
			}

			/// <summary>
			/// Looks up the rule by id first and falls back to the name, so a renamed rule with the
			/// same id still matches.
			/// </summary>
			public override ThemeResponsiveRule GetItem(RuleChange change)
			{
				ThemeResponsiveRule rule = null;

				rule = theme.ThemeStyles.ResponsiveRules.Find(x => x.RuleId == change.Guid);

				if (rule == null)
				{
					rule = theme.ThemeStyles.ResponsiveRules.Find(x => x.RuleName == change.Name);
				}

				return rule;
			}

			public override bool NewItem(RuleChange change, out ThemeResponsiveRule rule)
			{
				rule = new ThemeResponsiveRule(theme.ThemeStyles) { RuleName = change.Name };

				// The rule is added to the collection only if all of its properties were set. The
				// base Apply records a change in both cases.
				return ApplyPropertyChanges(ScanChangesOptions, true, rule, change.PropertyChanges, GetChangeDescription(change), out var changed);
			}

			public override bool UpdateItem(ThemeResponsiveRule item, RuleChange change, bool isNew)
			{
				// True only when the properties applied without error and at least one of them
				// changed.
				return ApplyPropertyChanges(ScanChangesOptions, isNew, item, change.PropertyChanges, GetChangeDescription(change), out var changed) && changed;
			}
		}

		/// <summary>
		/// Resolves the parent with the same matching used for updates, then builds the style for
		/// the change's class kind.
		/// </summary>
		static ThemeStyle CreateStyle(Theme theme, List<ThemeStyle> styles, ClassChange change)
		{
			// Find parent style, if it exists

			ThemeStyle parent = FindParentStyle(styles, change);

			ThemeStyle style = CreateStyle(theme, change.Class, change.Name, parent);

			return style;
		}

		static ThemeStyle CreateStyle(Theme theme, Class.Type change, string name, ThemeStyle parent)
		{
			ThemeStyle style;

			// Custom, Element and Id kinds get plain style objects under the given parent, which
			// may be null. Every other kind becomes a GxClassThemeStyle backed by a ThemeClass
			// object.
			if (change == Class.Type.Custom)
				style = new ClassThemeStyle(theme.ThemeStyles, parent);
			else if (change == Class.Type.Element)
				style = new ElementThemeStyle(theme.ThemeStyles, parent);
			else if (change == Class.Type.Id)
				style = new IdThemeStyle(theme.ThemeStyles, parent);
			else
			{
				// Find/create base style

				parent = parent ?? StyleObject.DefaultParentStyle(theme);

				// Without a resolved parent the theme's default parent style is used. Its base
				// class name seeds the new style.
				style = new GxClassThemeStyle(theme.ThemeStyles, parent, parent.BaseClassName);

				// Create the ThemeClass. Returns a predefined class if that's the case.

				ThemeClass themeClass = ThemeClass.Get(theme.Model, name);

				if (themeClass == null)
				{
					// Creates the ThemeClass with the theme's ThemeType and the style's internal
					// type, parents it to the parent style's entity, and saves it before it is
					// attached below.
					themeClass = ThemeClass.Create(theme.Model, theme.GetPropertyValue<string>("ThemeType"), style.GetInternalType(), name);
					themeClass.Parent = parent.Entity;
					themeClass.Save();
				}

				ThemeStyleReflected.SetEntity(style, themeClass);
			}

			style.Name = name;

			return style;
		}

		static ThemeStyle FindStyleForItem(List<ThemeStyle> styles, ClassChange item)
		{
			ThemeStyle finded = null;

			// Standard classes are matched by entity guid, then by name among GxClassThemeStyle
			// instances. Every other kind is matched by the style's full name against the change's
			// qualified name.
			if (item.Class == Class.Type.Standard)
			{
				if (item.GuidStr != null)
				{
					finded = styles.FirstOrDefault(x => x.EntityGuid == Guid.Parse(item.GuidStr));
				}

				// Variables removed from original theme are added again as class
				// but the guid of the ThemeStyle cannot be saved initially. When
				// the translation works and the first Save is made, a new guid
				// is assigned.

				if (finded == null)
				{
					finded = styles.FirstOrDefault(x => x.Name == item.Name && x is GxClassThemeStyle);
				}

				// If the comparison is with predefined classes (mostly the
				// ones in the default theme) and it's deleted, then the class
				// to update is the default one (positive matches of finded),
				// and not the one with the Delete flag that must be ignored.

				if (finded != null && finded.IsPredefined && item.WasDeleted)
					finded = null;
			}
			else
			{
				// Non-standard styles have no guid fallback, so a rename in the change means no
				// match.
				finded = styles.FirstOrDefault(x => x.GetFullName() == item.QualifiedName);
			}

			return finded;
		}

		/// <summary>
		/// Returns null when the change has no parent or no style matches. Matching mirrors
		/// FindStyleForItem but runs on the parent's data, and it skips the predefined-and-deleted
		/// exclusion.
		/// </summary>
		static ThemeStyle FindParentStyle(IList<ThemeStyle> styles, ClassChange item)
		{
			ThemeStyle parentStyle = null;

			if (item.Parent != null)
			{
				if (item.Parent.Class == Class.Type.Standard)
				{
					if (!string.IsNullOrEmpty(item.Parent.GuidStr))
					{
						parentStyle = styles.FirstOrDefault(x => x.EntityGuid == Guid.Parse(item.Parent.GuidStr));
					}

					// Variables removed from original theme are added again as class
					// but the guid of the ThemeStyle cannot be saved initially. When
					// the translation works and the first Save is made, a new guid
					// is assigned.

					if (parentStyle == null)
					{
						parentStyle = styles.FirstOrDefault(x => x.Name == item.Parent.Name && x is GxClassThemeStyle);
					}
				}
				else
				{
					parentStyle = styles.FirstOrDefault(x => x.GetFullName() == item.Parent.FullName);
				}
			}

			return parentStyle;
		}

		/// <summary>
		/// Applies the property changes in order. It returns false at the first value that cannot
		/// be set, leaving earlier properties applied and counted in changed. It returns true
		/// otherwise, including when there are no changes.
		/// </summary>
		static bool ApplyPropertyChanges(ScanChangesOptions changeOptions, bool objIsNew, PropertiesObject obj, IEnumerable<PropertyChange> propertyChanges, string contextInfo, out bool changed)
		{
			// For example, "Updated Font Title" becomes the prefix "Updated Font Title: " for
			// every message. A null context gives no prefix.
			string context = contextInfo == null ? string.Empty : contextInfo + ": ";

			changed = false;

			foreach (PropertyChange propChange in propertyChanges)
			{
				// These checks only warn and never stop the change. The default-expected mismatch
				// is not reported for objects created in this run.
				if (changeOptions.WarnWhenChanged)
				{
					if (propChange.OldValueIsDefault)
					{
						if (!obj.IsPropertyDefault(propChange.Name) && !objIsNew)
							SELDAZOOutput.Warning($"{context}\"{propChange.DisplayName}\" property value is different from the expected one. Default value expected but actual value is '{obj.GetPropertyValueString(propChange.Name)}'.");
					}
					else if (obj.IsPropertyDefault(propChange.Name))
					{
						if (!propChange.OldValueIsDefault)
							SELDAZOOutput.Warning($"{context}\"{propChange.DisplayName}\" property value is different from the expected one. Expected '{propChange.OldValue}', actual is the default.");
					}
					else if (propChange.OldValue != obj.GetPropertyValueString(propChange.Name))
					{
						SELDAZOOutput.Warning($"{context}\"{propChange.DisplayName}\" property value is different from the expected one. Expected '{propChange.OldValue}', actual '{obj.GetPropertyValueString(propChange.Name)}'.");
					}
				}

				// A default or deleted property is reset instead of set. When it is already
				// default, nothing changes and at most a warning is written.
				if (propChange.ValueIsDefault || propChange.WasDeleted)
				{
					if (!obj.IsPropertyDefault(propChange.Name))
					{
						obj.ResetProperty(propChange.Name);
						changed = true;
					}
					else
					{
						if (changeOptions.WarnNewValueEqualsOldValue && !objIsNew)
							SELDAZOOutput.Warning($"{context}\"{propChange.DisplayName}\" property already has the default value.");
					}

					continue;
				}

				// Values are compared as strings, so a new value is applied only when its string
				// form differs from the current one.
				if (obj.GetPropertyValueString(propChange.Name) != propChange.Value)
				{
					bool propertySetted = false;

					// The value is parsed from the string and written, then read back. It counts
					// as set only if the read-back string equals the requested value exactly.
					obj.SetPropertyValue(propChange.Name, obj.GetPropertyValueFromString(propChange.Name, propChange.Value));

					if (obj.GetPropertyValueString(propChange.Name) == propChange.Value)
					{
						propertySetted = true;
					}

					if (!propertySetted)
					{
						// The value may be the name of an enum member (e.g. ColCellAlignment).
						// Must try resolving it by the name of the enum.

						PropDefinition propDefinition = obj.GetPropertyDefinition(propChange.Name);

						if (propDefinition.ValuesResolver != null)
						{
							// Fallback for values given as member names: the resolver maps the
							// name to a value, whose string form is parsed and written again.
							object valueFromName = propDefinition.ValuesResolver.GetValueFromName(propChange.Value);

							if (valueFromName != null)
							{
								obj.SetPropertyValue(propChange.Name, obj.GetPropertyValueFromString(propChange.Name, valueFromName.ToString()));

								// The read-back is still compared with the original requested
								// string, so the fallback succeeds only when the property reports
								// the value by that same name.
								if (obj.GetPropertyValueString(propChange.Name) == propChange.Value)
								{
									propertySetted = true;
								}
							}
						}
					}

					if (!propertySetted)
					{
						SELDAZOOutput.Error($"{context}Cannot set property \"{propChange.DisplayName}\" ({propChange.Name}) to \"{propChange.Value ?? "null"}\".");
						return false;
					}
					else
					{
						changed |= propertySetted;

						if (changeOptions.InformationMessages)
							SELDAZOOutput.Message($"{context}Property \"{propChange.DisplayName}\" set to \"{propChange.Value ?? "null"}\".");
					}
				}
				else
				{
					if (changeOptions.WarnNewValueEqualsOldValue && !objIsNew)
						SELDAZOOutput.Warning($"{context}\"{propChange.DisplayName}\" property already has the \"{propChange.Value}\" value.");
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Message switches used by ApplyPropertyChanges. By default it warns on unexpected current
	/// values and stays silent otherwise.
	/// </summary>
	public class ScanChangesOptions
	{
		public bool WarnWhenChanged = true;
		public bool WarnNewValueEqualsOldValue = false;
		public bool InformationMessages = false;
	}

	/// <summary>
	/// Drives one kind of change against one collection. Subclasses supply lookup, creation and
	/// update, and may override removal.
	/// </summary>
	public abstract class ScanChanges<ChangeType, ItemType, CollectionType> where ChangeType : ItemChange where CollectionType : IList<ItemType>
	{
		/// <summary>
		/// Top-level items only. Apply adds here when NewItem returns true, and the default
		/// RemoveItem removes from here.
		/// </summary>
		protected CollectionType Collection;
		public string ItemName { get; }

		public abstract ItemType GetItem(ChangeType change);
		public abstract bool NewItem(ChangeType change, out ItemType item);
		public abstract bool UpdateItem(ItemType item, ChangeType change, bool isNew);

		protected ScanChangesOptions ScanChangesOptions = new ScanChangesOptions();

		public ScanChanges(CollectionType collection, string itemName)
		{
			Collection = collection;
			ItemName = itemName;
		}

		public virtual bool RemoveItem(ItemType item)
		{
			return Collection.Remove(item);
		}

		/// <summary>
		/// Style changes are described by qualified name and others by plain name. For example, an
		/// added font change named Title gives "Added Font Title".
		/// </summary>
		public string GetChangeDescription(ChangeType change)
		{
			string desc;

			if (change is StyleItem)
				desc = (change as StyleItem)?.QualifiedName;
			else
				desc = change.Name;

			return $"{GetChangeMode(change)} {ItemName} {desc}";
		}

		public string GetChangeMode(ChangeType change)
		{
			// Added is checked before Deleted, matching Apply's order, so a change flagged both
			// ways is handled as an addition.
			if (change.WasAdded)
				return "Added";

			if (change.WasDeleted)
				return "Deleted";

			return "Updated";
		}

		/// <summary>
		/// Returns whether any change modified the collection. A null change list does nothing and
		/// returns false.
		/// </summary>
		public bool Apply(IEnumerable<ChangeType> changesCollection, KBObjectPart part)
		{
			bool changed = false;

			if (changesCollection == null)
				return changed;

			foreach (ChangeType change in changesCollection)
			{
				// The lookup comes first so that an added change whose item already exists is
				// applied as an update with isNew true, which suppresses expected-value warnings.
				ItemType item = GetItem(change);

				if (change.WasAdded)
				{
					if (item == null)
					{
						if (NewItem(change, out item))
							Collection.Add(item);

						// Counted as a change even when NewItem returns false, for example a
						// nested style already attached to its parent or a rule whose properties
						// failed.
						changed = true;
					}
					else
					{
						changed = UpdateItem(item, change, true) || changed;
					}

					continue;
				}

				// Deletions and updates need an existing item. A missing one is reported and
				// skipped without stopping the scan.
				if (item == null)
				{
					SELDAZOOutput.Warning($"Cannot find {GetChangeDescription(change)}.");
					continue;
				}

				if (change.WasDeleted)
				{
					if (!RemoveItem(item))
						SELDAZOOutput.Warning($"Unable to delete {GetChangeDescription(change)}.");
					else
					{
						changed = true;
					}

					continue;
				}

				// UpdateItem is on the left of || so it runs for every change, whatever changed
				// already holds.
				changed = UpdateItem(item, change, false) || changed;
			}

			// The flag is ORed in so an existing dirty state on the part is never cleared.
			if (part != null)
				part.Dirty |= changed;

			return changed;
		}
	}
}
