/*
 * Adapts the GarroTix pattern to the pattern editor in three ways. It decides whether a registered
 * custom editor replaces the base one, lists the context commands offered for each element type,
 * and customizes each tree node's caption and icon. RegisterPatternEditor must run before editors
 * are created, because override mode and the instance-generator wizard command both read the
 * static factory it stores. CustomShowElement returns true after cases that take over the icon or
 * caption; all other cases return the base result, even those that changed the caption. For
 * generated-object nodes it appends a manual-modification warning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Translations;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.GarroTix.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using Artech.Architecture.UI.Framework.Services;
using System.Drawing.Design;
using System.ComponentModel;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using IconHelper = GarmeLin.SELDAZO.Common.IconHelper;

namespace GarmeLin.GarroTix.Editor
{
	public class K2BESEditorHelper : PatternEditorHelper
	{
		/// <summary>
		/// Factory for the replacement editor. It stays null until RegisterPatternEditor is called,
		/// and whether it is set is the only thing that decides override mode.
		/// </summary>
		private static Func<IPatternEditor> customEditor;

		public static bool OverrideEditor => customEditor != null;

		public static Func<PatternInstanceElement, Form> WizardFormProvider { get; private set; }

		/// <summary>
		/// Stores both factories statically, so a later call replaces earlier registrations for
		/// every helper instance. Passing a null editor turns override mode back off.
		/// </summary>
		public static void RegisterPatternEditor(Func<IPatternEditor> editor, Func<PatternInstanceElement, Form> wizardForm)
		{
			customEditor = editor;
			WizardFormProvider = wizardForm;
		}

		public override bool ReplaceBaseEditor => OverrideEditor;

		/// <summary>
		/// Yields nothing unless a custom editor is registered, which leaves the base editor in
		/// use. The factory is invoked again each time the sequence is enumerated.
		/// </summary>
		public override IEnumerable<IPatternEditor> CreateEditors()
		{
			if (OverrideEditor)
			{
				yield return customEditor();
			}
		}

		/// <summary>
		/// Builds the command list lazily: restore-defaults first, then commands for the element
		/// type, then help and preview for every element. Types not listed get only those three
		/// commands.
		/// </summary>
		public override IEnumerable<IPatternEditorCommand> GetCommands(PatternInstanceElement onElement)
		{
			yield return new CommandRestoreKBObjectDefaults(onElement);
			switch (onElement.Type)
			{
			case "Filter":
				yield return new CommandAddFilterVariable(onElement);
				break;
			case "Orders":
				yield return new CommandAddOrder(onElement);
				break;
			case "Attribute":
				yield return new CommandAddOrderForAttribute(onElement);
				yield return new CommandAddFilterForAttribute(onElement);
				yield return new CommandAddColumnFilterForAttribute(onElement);
				break;
			case "LayoutContent":
				yield return new CommandOpenDynamicLayout(onElement);
				yield return new CommandChangeGridLayout(onElement);
				break;
			case "Attributes":
				yield return new CommandChangeGridLayout(onElement);
				yield return new CommandAddSecondaryGridView(onElement);
				yield return new CommandChangeReportLayout(onElement);
				break;
			case "QueryObject":
				yield return new CommandOpenQueryObject(onElement);
				break;
			case "UserDefined":
				yield return new CommandOpenUserDefinedObject(onElement);
				break;
			case "WorkWith":
				// The instance-generator wizard is offered only in override mode; the secondary
				// grid view command is added either way.
				if (OverrideEditor)
				{
					yield return new CommandRunInstanceGeneratorWizard(onElement);
				}
				yield return new CommandAddSecondaryGridView(onElement);
				break;
			case "SubWorkWith":
				yield return new CommandAddSecondaryGridView(onElement);
				yield return new CommandOpenRelatedTransaction(onElement);
				break;
			case "Transaction":
				yield return new CommandCreateSummaryPanel(onElement);
				break;
			case "EntitySummary":
				yield return new CommandCreateSummaryPanel(onElement);
				yield return new CommandOpenSummaryPanel(onElement);
				break;
			case "PopOver":
				yield return new CommandOpenPopOverPanel(onElement);
				break;
			case "EntityManager":
				// EntityManager nodes get no type-specific command unless a custom editor is
				// registered.
				if (!OverrideEditor)
				{
					break;
				}
				yield return new CommandRunInstanceGeneratorWizard(onElement);
				break;
			case "Action":
				yield return new CommandOpenGXObject(onElement);
				break;
			case "General":
				yield return new CommandOpenWebComponent(onElement);
				break;
			}
			yield return new CommandGetNodeHelp(onElement);
			yield return new CommandShowPreview(onElement);
		}

		public override bool CustomShowElement(PatternInstanceElement element, ref string caption, ref Icon icon)
		{
			// The base result is computed first and is returned by every case that ends with
			// break.
			bool result = base.CustomShowElement(element, ref caption, ref icon);
			string iconFromProperties = null;
			string type = element.Type;
			switch (type)
			{
                case "Attribute":
					// Icons are looked up from properties relative to the folder of the pattern
					// definition file. When none is found, the base caption and icon stand.
					iconFromProperties = IconHelper.GetIconFromProperties(Path.GetDirectoryName(K2BESPattern.Definition.DefinitionFile), element, true, true, "visible", "");
					if (iconFromProperties == null)
					{
						break;
					}
					icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon(iconFromProperties);
					return true;
				case "FilterAttribute":
					// Filter attributes under AdvancedFilters are looked up with both flags false
					// and no "visible" property name; the others use the same lookup as plain
					// variables.
					if (element.Parent.Type == "AdvancedFilters")
					{
						iconFromProperties = IconHelper.GetIconFromProperties(Path.GetDirectoryName(K2BESPattern.Definition.DefinitionFile), element, false, false, "", "");
					}
					else
					{
						iconFromProperties = IconHelper.GetIconFromProperties(Path.GetDirectoryName(K2BESPattern.Definition.DefinitionFile), element, false, true, "visible", "");
					}
					if (iconFromProperties == null)
					{
						break;
					}
					icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon(iconFromProperties);
					return true;
				case "Variable":
					iconFromProperties = IconHelper.GetIconFromProperties(Path.GetDirectoryName(K2BESPattern.Definition.DefinitionFile), element, false, true, "visible", "");
					if (iconFromProperties == null)
					{
						break;
					}
					icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon(iconFromProperties);
					return true;
				case "VariableInFormSection":
					iconFromProperties = IconHelper.GetIconFromProperties(Path.GetDirectoryName(K2BESPattern.Definition.DefinitionFile), element, false, true, "visible", "");
					if (iconFromProperties == null)
					{
						break;
					}
					icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon(iconFromProperties);
					return true;
				case "Components":
					if (element.Attributes["componentDistribution"].ToString() == "Tabs" || element.Attributes["componentDistribution"].ToString() == "VerticalTabs")
					{
						icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon("Tabs");
					}
					else
					{
						icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon("ComponentsTable");
					}
					// The title appears only when it is non-empty. For example, code "Main" with
					// title "Info" gives Component Group (Code: "Main", Title: "Info").
					if (!string.IsNullOrEmpty(element.Attributes["title"].ToString()))
					{
						caption = $"Component Group (Code: \"{element.Attributes["code"]}\", Title: \"{element.Attributes["title"]}\")";
					}
					else
					{
						caption = $"Component Group (Code: \"{element.Attributes["code"]}\")";
					}
					return true;
				case "LayoutVariable":
				{
					// An empty layout slot name marks the item as invisible and selects the
					// Invisible icon and caption. For example, name Total with slot Right shows
					// "Total (Right)", and with no slot "Total (Invisible)".
					string propertyValue = element.Attributes.GetPropertyValue<string>("layoutSlotName");
					string text;
					if (element.Attributes.GetPropertyValue<string>("source") == "Attribute")
					{
						icon = ((!string.IsNullOrEmpty(propertyValue)) ? LanviRa.Utils.UI.Icons.IconResolver.GetIcon("Attribute") : LanviRa.Utils.UI.Icons.IconResolver.GetIcon("InvisibleAtt"));
						KBObjectReference attributeReference = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
						// Attribute-sourced items show the referenced attribute's name, or the
						// word Attribute when no reference is set.
						text = ((attributeReference != null) ? attributeReference.GetName(element.Instance.Model) : "Attribute");
					}
					else
					{
						icon = ((!string.IsNullOrEmpty(propertyValue)) ? LanviRa.Utils.UI.Icons.IconResolver.GetIcon("Variable") : LanviRa.Utils.UI.Icons.IconResolver.GetIcon("InvisibleVar"));
						text = element.Attributes.GetPropertyValue<string>("name");
					}
					caption = ((!string.IsNullOrEmpty(propertyValue)) ? (text + " (" + propertyValue + ")") : (text + " (Invisible)"));
					return true;
				}
				case "WorkWith":
				case "SubWorkWith":
				case "General":
				case "EntityManager":
				case "ParalelTransaction":
				case "HistoryComponent":
				{
					// Only General nodes replace the caption with a translated description, and
					// only when a translation exists.
					if (element.Type == "General")
					{
						string translationFor = TranslationCache.GetTranslationFor(element.Instance.KB, element.Attributes.GetPropertyValue<string>("description"));
						if (!string.IsNullOrEmpty(translationFor))
						{
							caption = translationFor;
						}
					}
					// Collects the objects generated for this element that have parts differing
					// from their defaults. The query is deferred and runs again on each Count
					// call.
					IEnumerable<KBObject> enumerable = from o in K2BESPattern.GetGeneratedObjectsForElement(element)
						where KBObjectPartDefaultsHelper.HasNonDefaultPart(o)
						select o;
					// One modified object appends "X was manually modified."; several are
					// comma-joined with "were", as in "A, B were manually modified.". Both cases
					// swap in a warning icon.
					if (enumerable.Count() == 1)
					{
						caption += $" - {enumerable.Select((KBObject o) => o.Name).First()} was manually modified.";
						GetNonDefaultWarningIconForElement(element.Type, ref icon);
						return true;
					}
					if (enumerable.Count() > 1)
					{
						caption += $" - {string.Join(", ", enumerable.Select((KBObject o) => o.Name))} were manually modified.";
						GetNonDefaultWarningIconForElement(element.Type, ref icon);
						return true;
					}
					// With no modified objects, the base caption and icon stay, apart from any
					// General translation.
					break;
				}
				// This case and the ones after it set the caption but still return the base
				// result.
				case "QueryObject":
					caption = Jalnora.SELDAZO.Common.Helpers.Helpers.GetQueryNodeDescription(QueryObjectProperty.Instance.GetValue(element.Attributes), element.Instance.Model);
					break;
				case "ControlInfo":
					caption = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty.Instance.GetValue(element.Attributes));
					break;
				case "CalendarView":
					caption = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.CalendarViewControlNameProperty.Instance.GetValue(element.Attributes);
					break;
				case "Calendar":
					caption = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.CalendarIdProperty.Instance.GetValue(element.Attributes) + " - " + GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.DescriptionProperty.Instance.GetValue(element.Attributes);
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps node types to warning icons; ParalelTransaction and HistoryComponent share the
		/// web-component icon. Any other type leaves the icon unchanged.
		/// </summary>
		private void GetNonDefaultWarningIconForElement(string type, ref Icon icon)
		{
			switch (type)
			{
			case "WorkWith":
				icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon("WebPanelWarning");
				break;
			case "SubWorkWith":
			case "General":
			case "ParalelTransaction":
			case "HistoryComponent":
				icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon("WebComponentWarning");
				break;
			case "EntityManager":
				icon = LanviRa.Utils.UI.Icons.IconResolver.GetIcon("EntityManagerWarning");
				break;
			}
		}

		/// <summary>
		/// New elements only get a control name assigned when they have none; the source object is
		/// not used.
		/// </summary>
		public override void InitializeElement(PatternInstanceElement element, KBObject sourceObject)
		{
			PatternInstanceInitializationHelper.AssignControlNameIfEmpty(element);
		}
	}
}
