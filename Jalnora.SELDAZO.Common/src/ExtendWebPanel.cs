/*
 * Adds layout properties to WebPanel objects. The constructor picks the WebPanel
 * property-definition key, and ExtendProperties builds a PropertiesDefinition under that key. The
 * definition holds an IsLayout flag, layout settings and several WebPanel or Image object
 * references, and activity-log properties are appended last. The visibility resolvers in this file
 * hide the layout settings while IsLayout is false. The grid resolver also requires the
 * LanviRa_LayoutType value to be in LayoutObject.LayoutsWithGrid. PropertyNames collects category
 * paths and pattern element and property keys as string constants.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.References;
using SELDAZO.Packages.SELDAZOCommonProperties;
using System.Linq;
using static LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.Common
{
	internal class ExtendWebPanel : ExtendPropertiesBase
	{
		public ExtendWebPanel()
		{
			// This key ties the extension to WebPanel objects, and ExtendProperties reuses it for
			// the definition it builds.
			PropertyDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<WebPanel>();
		}

		public override PropertiesDefinition ExtendProperties()
		{
			// A new definition is built on each call, so repeated calls return separate objects.
			PropertiesDefinition Item = new PropertiesDefinition(PropertyDefinitionKey);

			// VisibleOnlyIfIsLayout and VisibleOnlyIfIsGridLayout read this IsLayout flag to
			// decide whether the properties below are shown.
			Item.Add(LanviRa.Utils.PropertiesDefinition.IsLayoutProperty.Instance.Definition);

			// Defaults to the enum's zero value. VisibleOnlyIfIsGridLayout reads the key
			// LanviRa_LayoutType by literal, so renaming it must be matched there.
			PropDefinition layoutType = new PropDefinition("LanviRa_LayoutType", typeof(LanviRa.Utils.Constants.LayoutType_Enum), "item\\SELDAZO Tools\\Layout", "Layout Type", default(LanviRa.Utils.Constants.LayoutType_Enum));
			layoutType.Resolvers.Add(new VisibleOnlyIfIsLayout());
			layoutType.DisplayName = "Layout Type";
			Item.Add(layoutType);

			// This flag and the next both default to true, and both are hidden while IsLayout is
			// false.
			PropDefinition hasEventsCode = new PropDefinition("LanviRa_LayoutTypeHasEventsCode", typeof(bool), "item\\SELDAZO Tools\\Layout", "Has Events Code", true);
			hasEventsCode.DisplayName = "Has Events Code";
			hasEventsCode.Resolvers.Add(new VisibleOnlyIfIsLayout());
			Item.Add(hasEventsCode);

			PropDefinition hasVariables = new PropDefinition("LanviRa_LayoutTypeHasVariables", typeof(bool), "item\\SELDAZO Tools\\Layout", "Has Variables", true);
			hasVariables.DisplayName = "Has Variables";
			hasVariables.Resolvers.Add(new VisibleOnlyIfIsLayout());
			Item.Add(hasVariables);

			PropDefinition tabbedViewObject = new PropDefinition("LanviRa_TabbedViewObject", typeof(KBObjectReference), "item\\SELDAZO Tools\\Layout", "Tabbed View Component");
			tabbedViewObject.DisplayName = "Tabbed View Component";
			// Limits the reference to WebPanel objects declared as a link, with SelfExclude,
			// AllowNone and AllowMissingObject controlling whether the panel itself, an empty
			// choice and a missing object are accepted.
			KBObjectReferenceSettingsAttribute tabbedViewAttribute = new KBObjectReferenceSettingsAttribute(new[] { Artech.Genexus.Common.ObjClass.WebPanel }) { DeclareReferences = ReferenceType.Link, SelfExclude = true, AllowNone = true, AllowMissingObject = false };
			tabbedViewObject.Attributes = new System.Attribute[] { tabbedViewAttribute };
			tabbedViewObject.Resolvers.Add(new VisibleOnlyIfLayoutAndEntityManager());
			Item.Add(tabbedViewObject);

			PropDefinition dynamicLayout = new PropDefinition("LayoutSelectionDynamicLayoutObject", typeof(KBObjectReference), "item\\SELDAZO Tools\\Layout", "Selection Summary Layout");
			dynamicLayout.DisplayName = "Selection Summary Layout";
			// Has the same settings as the tabbed view reference, but is a separate attribute
			// object.
			KBObjectReferenceSettingsAttribute dynamicLayoutAttribute = new KBObjectReferenceSettingsAttribute(new[] { Artech.Genexus.Common.ObjClass.WebPanel }) { DeclareReferences = ReferenceType.Link, SelfExclude = true, AllowNone = true, AllowMissingObject = false };
			dynamicLayout.Attributes = new System.Attribute[] { dynamicLayoutAttribute };
			dynamicLayout.Resolvers.Add(new VisibleOnlyIfIsPELRETECLayout());
			Item.Add(dynamicLayout);

			PropDefinition gridSettings = new PropDefinition("GridSettingsLayoutObject", typeof(KBObjectReference), "item\\SELDAZO Tools\\Layout", "Grid Settings Layout");
			gridSettings.DisplayName = "Grid Settings Layout";
			KBObjectReferenceSettingsAttribute gridSettingsAttribute = new KBObjectReferenceSettingsAttribute(new[] { Artech.Genexus.Common.ObjClass.WebPanel }) { DeclareReferences = ReferenceType.Link, SelfExclude = true, AllowNone = true, AllowMissingObject = false };
			gridSettings.Attributes = new System.Attribute[] { gridSettingsAttribute };
			gridSettings.Resolvers.Add(new VisibleOnlyIfIsGridLayout());
			// Grid settings is the only property here that takes a default-value resolver in
			// addition to a visibility resolver.
			gridSettings.Resolvers.Add(new GridSettingsDefaultValueResolver());
			Item.Add(gridSettings);

			// Reuses the gridSettingsAttribute object instead of a new one, so both references
			// share its WebPanel restriction and flags, and a change to that object affects both.
			PropDefinition gridSettingsCSVImport = new PropDefinition("CSVImportLayoutObject", typeof(KBObjectReference), "item\\SELDAZO Tools\\Layout", "Grid Settings Layout")
			{
				DisplayName = "CSV Import Preview Layout",
				Attributes = new System.Attribute[] { gridSettingsAttribute }
			};
			gridSettingsCSVImport.Resolvers.Add(new VisibleOnlyIfIsGridLayout());
			Item.Add(gridSettingsCSVImport);

			PropDefinition dynamicLayoutPositionImage = new PropDefinition("LayoutSelectionSummaryPositionImage", typeof(KBObjectReference), "item\\SELDAZO Tools\\Layout", "Selection Summary Position Image");
			// Unlike the other references in this definition, this one accepts Image objects
			// instead of WebPanels.
			KBObjectReferenceSettingsAttribute dynamicLayoutPositionImageAttribute = new KBObjectReferenceSettingsAttribute(new[] { Artech.Genexus.Common.ObjClass.Image }) { DeclareReferences = ReferenceType.Link, SelfExclude = true, AllowNone = true, AllowMissingObject = false };
			dynamicLayoutPositionImage.Attributes = new System.Attribute[] { dynamicLayoutPositionImageAttribute };
			dynamicLayoutPositionImage.DisplayName = "Selection Summary Position Image";
			dynamicLayoutPositionImage.Resolvers.Add(new VisibleOnlyIfIsPELRETECLayout());
			Item.Add(dynamicLayoutPositionImage);

			// The activity-log properties are appended to the same definition after all the layout
			// properties.
			ActivityLogProperties.AddActivityLogProperties(Item);

			return Item;
		}
	}

	/// <summary>
	/// Shows a property only while the IsLayout flag in the same property bag is true, and declares
	/// that flag as its only dependency.
	/// </summary>
	internal class VisibleOnlyIfIsLayout : IVisibleResolver
	{
		public virtual string[] GetDependencies()
		{
			return new[] { PropertiesConstants.IsLayout };
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>(PropertiesConstants.IsLayout);
		}
	}

	/// <summary>
	/// Narrows VisibleOnlyIfIsLayout to the layout types that contain a grid.
	/// </summary>
	internal class VisibleOnlyIfIsGridLayout : VisibleOnlyIfIsLayout
	{
		public override string[] GetDependencies()
		{
			// Adds the layout type key to the base dependency, which gives IsLayout and
			// LanviRa_LayoutType.
			return base.GetDependencies().Append("LanviRa_LayoutType").ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
		{
			// The && short-circuits, so when IsLayout is false the layout type is never read and
			// the property is hidden whatever its type. When IsLayout is true, visibility depends
			// on whether the type is in LayoutsWithGrid.
			return base.IsVisible(properties) && LayoutObject.LayoutsWithGrid.Contains(properties.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType"));
		}
	}

	/// <summary>
	/// Extends the LanviRa property names with category paths under the item\ prefix, plus plain
	/// keys for a GeneXus object and a query object.
	/// </summary>
	public class PropertyNames : LanviRa.Utils.Constants.PropertyNames
	{
		public const string AppearanceCategory = "item\\Appearance";
		public const string ComponentDefinitionCategory = "item\\Component Definition";
		public const string QueryDefinitionCategory = "item\\Query Definition";
		public const string MaskedInputLanviRa = "item\\Masked Input LanviRa";
		public const string NumericInputLanviRa = "item\\Numeric Input LanviRa";
		public const string ImageRegionSelectorLanviRa = "item\\Image Region Selector LanviRa";
		public const string ColorOptionPickerLanviRa = "item\\Color Option Picker LanviRa";
		public const string ToggleCategoryLanviRa = "item\\Toggle LanviRa";
		public const string ControlInfoDatasourceCategory = "item\\Datasource";
		public const string ControlInfoNumericInputCategory = "item\\Numeric input";
		public const string ControlInfoNumericSliderCategory = "item\\Numeric slider";
		public const string ControlInfoSuggestCategory = "item\\Suggest";
		public const string ControlInfoCheckboxCategory = "item\\Check Box";
		public const string ControlInfoRadioButtonCategory = "item\\Radio Button";
		public const string ExportToCsvCategory = "item\\Export to CSV";
		public const string AttributeBehaviourCategory = "item\\Behaviour";
		public const string ImportFromCsvCategory = "item\\Import from CSV";
		public const string ControlInfoSwitchCategory = "item\\Switch";
		public const string DateRangeFilterCategory = "item\\Date Range Filter";
		public const string GeneXusObject = "gxobject";
		public const string QueryObject = "QueryObject";
		/// <summary>
		/// BehaviourCategory holds the same path as AttributeBehaviourCategory, so both constants
		/// name one category.
		/// </summary>
		public const string BehaviourCategory = "item\\Behaviour";

		/// <summary>
		/// String keys for pattern elements, kept apart from the category paths.
		/// </summary>
		public static class PatternElementNames
		{
			public const string FilterAttribute = "filterAttribute";
			public const string Variable = "variable";
			public const string VariableInFormSection = "variableInFormSection";
			public const string Attribute = "attribute";
		}

		public static class PatternPropertyNames
		{
			public const string Transaction = "transaction";
			/// <summary>
			/// The Title constant maps to the key description, not title.
			/// </summary>
			public const string Title = "description";
			public const string GenericFilterCondition = "genericFilterCondition";
			public const string Condition = "condition";
			public const string BasedOn = "basedOn";
			public const string Attribute = "attribute";
			public const string ResponsiveLayoutObjectReference = "ResponsiveLayoutObjectReference";
			public const string ResponsiveLayoutObject = "ResponsiveLayoutObject";
			public const string MasterDetailResponsiveLayoutObject = "MasterDetailResponsiveLayoutObject";
			/// <summary>
			/// DisplayPageCount maps to the key pageCount.
			/// </summary>
			public const string DisplayPageCount = "pageCount";
		}
	}
}
