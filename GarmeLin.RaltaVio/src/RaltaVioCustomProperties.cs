/*
 * Supplies the extra property definitions that the pattern framework requests for each kind of
 * pattern element. GetElementProperties switches on the specification type name and appends
 * definitions to the given collection. Most are shared Instance.Definition or PropertyDefinition
 * objects from property classes, and the private helpers build new PropDefinition objects with
 * resolvers, editors and reference settings. A type name with no case gets nothing added. The two
 * resolver hooks have empty bodies, and the three lookup methods at the end return null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.ExtendProperties;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills;
using GarmeLin.RaltaVio.Editor;
using GarmeLin.RaltaVio.PropertiesDefinition;
using System;
using CalculatedDescriptionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;
using ConditionalPillsProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPillsProperty;
using PillProviderProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty;
using PillProviderParametersProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderParametersProperty;
using ShowPillsOnlyProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ShowPillsOnlyProperty;
using AllowRuntimeColumnReorderProperty = GarmeLin.SELDAZO.Common.AllowRuntimeColumnReorderProperty;
using AggregateByProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.AggregateByProperty;
using AutoResizeProperty = GarmeLin.RaltaVio.PropertiesDefinition.AutoResizeProperty;
using WidthProperty = GarmeLin.RaltaVio.PropertiesDefinition.WidthProperty;
using HeightProperty = GarmeLin.RaltaVio.PropertiesDefinition.HeightProperty;
using VariableIsCollectionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.VariableIsCollectionProperty;
using ColumnsContentDistributionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty;
using DateRangeSetProviderProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.DateRangeSetProviderProperty;
using StandardActivityTypeProperty = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityTypeProperty;

namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Implements IPatternCustomProperties. It adds definitions only through GetElementProperties.
	/// </summary>
	internal class RaltaVioCustomProperties : IPatternCustomProperties
	{
		public void AddCustomResolvers(PropDefinitionCollection props)
		{
		}

		public void AddCustomResolvers(PatternBaseData patternObject, SpecificationType type, PropDefinitionCollection props)
		{
		}

		/// <summary>
		/// The match on type.Name is an exact, case-sensitive string comparison, and the Add calls
		/// run in the order written, which sets the order of the definitions in the collection. For
		/// example, "Action" receives five shared definitions and then the two built in
		/// AddActionPositionProperties, seven in all.
		/// </summary>
		public void GetElementProperties(PatternBaseData patternObject, SpecificationType type, PatternElementCustomProperties properties)
		{
			switch (type.Name)
			{
				// Prompt gets the unique flag, a master page reference and the record count
				// properties from their helper.
				case "Prompt":
					properties.Properties.Add(UniqueProperty.PropertyDefinition);
					AddMasterPageProperty(properties);
					RecordCountPropertiesHelper.AddRecordCountProperties(properties);

					break;
				// A filter attribute gets condition attributes, date range options, display
				// placement, relative position and the four pill properties.
				case "FilterAttribute":
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
					AddFilterAttributeCustomProperties(properties);
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
					properties.Properties.Add(PillProviderProperty.Instance.Definition);
					properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
					properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);
					break;
				// Grid-level options: column reordering, frozen titles, horizontal scroll,
				// conditional row classes and a row detail web component with its parameters.
				case "Attributes": //Grid
					properties.Properties.Add(AllowRuntimeColumnReorderProperty.Instance.Definition);
					properties.Properties.Add(FreezeColumnTitleProperty.Instance.Definition);
					properties.Properties.Add(HorizontalScrollProperty.Instance.Definition);
					AddConditionalRowClassesProperty(properties);
					properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent.RowDetailWebComponentProperty.Instance.Definition);
					properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent.RowDetailWebComponentParametersProperty.Instance.Definition);

					break;
				// Attributes and variables share one set: conditional cell classes, aggregation,
				// size and auto-resize, relative position, and pills.
				case "Attribute":
				case "Variable":
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
					AddConditionalCellClassesProperty(properties);
					properties.Properties.Add(IncludeAggregationProperty.Instance.Definition);
					properties.Properties.Add(AggregateByProperty.Instance.Definition);
					properties.Properties.Add(AutoResizeProperty.Instance.Definition);
					properties.Properties.Add(WidthProperty.Instance.Definition);
					properties.Properties.Add(HeightProperty.Instance.Definition);
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
					properties.Properties.Add(PillProviderProperty.Instance.Definition);
					properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
					properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);

					break;
				case "Filter":
					AddGenericFilterProperties(properties);
					break;
				// Actions get security, entity, transaction and activity properties, followed by
				// the same position pair that ActionGroup gets.
				case "Action":
					properties.Properties.Add(SecurityProperty.Instance.Definition);
					properties.Properties.Add(EntitySecurityNameProperty.Instance.Definition);
					properties.Properties.Add(TransactionNameProperty.Instance.Definition);
					properties.Properties.Add(StandardActivityTypeProperty.Instance.Definition);
					properties.Properties.Add(ActivityNameProperty.Instance.Definition);

					AddActionPositionProperties(properties);
					break;
				case "ActionGroup":
					AddActionPositionProperties(properties);
					break;
				case "ControlInfo":
					ControlInfoPropertiesHelper.AddPropertyDefinitions(properties);
					break;
				// The same pill and position set as Attribute and Variable, but without the
				// aggregation, size and cell class properties.
				case "VariableInFormSection":
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
					properties.Properties.Add(PillProviderProperty.Instance.Definition);
					properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
					properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);

					break;
				case "VariableDefinition":
					properties.Properties.Add(VariableIsCollectionProperty.Instance.Definition);
					break;
				// Both column containers get only the content distribution property.
				case "Columns":
				case "ColumnsFilters":
					properties.Properties.Add(ColumnsContentDistributionProperty.Instance.Definition);
					break;
			}
		}

		/// <summary>
		/// Builds two new PropDefinition objects on every call, so each element gets its own
		/// definitions rather than shared ones. "layout" is shown as "Position". Both definitions
		/// use StandardValuesConverter, named by its assembly-qualified type name.
		/// </summary>
		private void AddActionPositionProperties(PatternElementCustomProperties properties)
		{
			PropDefinition layoutProp = new PropDefinition("layout", typeof(string), string.Empty, "Layout");
			layoutProp.DisplayName = "Position";
			layoutProp.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			ActionLayoutResolver layoutResolver = new ActionLayoutResolver();
			layoutProp.Resolvers.Add(layoutResolver);
			layoutProp.Resolvers.Add(layoutResolver);
			properties.Properties.Add(layoutProp);

			PropDefinition menuProp = new PropDefinition("MoveToOverflowMenu", typeof(string), "Never", "Move To Overflow Menu");
			menuProp.DisplayName = "Move To Overflow Menu";
			menuProp.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			MoveToOverflowMenuValuesResolver moveResolver = new MoveToOverflowMenuValuesResolver();
			menuProp.Resolvers.Add(moveResolver);
			menuProp.Resolvers.Add(moveResolver);
			menuProp.Resolvers.Add(moveResolver);
			properties.Properties.Add(menuProp);
		}

		/// <summary>
		/// Defines "genericFilterConditionAttributes" as an AttributeReferenceList, edited through
		/// the editor named by EditorTypeName.
		/// </summary>
		private void AddGenericFilterProperties(PatternElementCustomProperties properties)
		{
			// GenericFilterConditionAttributes property
			PropDefinition genFilterConditionAttProp = new PropDefinition(
				"genericFilterConditionAttributes", typeof(Jalnora.SELDAZO.Common.Types.AttributeReferenceList), "", "Generic Filter Condition Attributes");
			genFilterConditionAttProp.DisplayName = "Generic Filter Condition Attributes";
			GenericFilterConditionAttributesResolver gfcaResolver = new GenericFilterConditionAttributesResolver();
			genFilterConditionAttProp.Resolvers.Add(gfcaResolver);
			genFilterConditionAttProp.Resolvers.Add(gfcaResolver);
			// Limits references to Attribute objects, declares no references, allows an empty
			// choice and rejects a reference to an object that does not exist.
			KBObjectReferenceSettingsAttribute refSettings = new KBObjectReferenceSettingsAttribute(new[] { ObjClass.Attribute });
			refSettings.DeclareReferences = Artech.Udm.Framework.References.ReferenceType.None;
			refSettings.AllowNone = true;
			refSettings.AllowMissingObject = false;
			genFilterConditionAttProp.Attributes = new System.Attribute[] { refSettings };
			genFilterConditionAttProp.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.AttributeReferenceListEditor";
			properties.Properties.Add(genFilterConditionAttProp);

		}

		/// <summary>
		/// Same value type and editor as the row variant below; they differ only in the property
		/// name, the display name and the constructor's third argument.
		/// </summary>
		private static void AddConditionalCellClassesProperty(PatternElementCustomProperties properties)
		{
			PropDefinition def = new PropDefinition("conditionalCellClasses", typeof(Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses), "Form", "Conditional Cell Classes");
			def.DisplayName = "Conditional Cell Classes";
			def.EditorTypeName = "K2B.Packages.Editors.UI.ConditionalThemeClassesEditor";

			properties.Properties.Add(def);
		}

		private static void AddConditionalRowClassesProperty(PatternElementCustomProperties properties)
		{
			PropDefinition def = new PropDefinition("conditionalRowClasses", typeof(Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses), "", "Conditional Row Classes");
			def.DisplayName = "Conditional Row Classes";
			def.EditorTypeName = "K2B.Packages.Editors.UI.ConditionalThemeClassesEditor";

			properties.Properties.Add(def);
		}

		/// <summary>
		/// Builds the condition attributes list with the same reference settings as the generic
		/// filter property, followed by the date range set and the display, column and range
		/// selector properties.
		/// </summary>
		private static void AddFilterAttributeCustomProperties(PatternElementCustomProperties properties)
		{
			// ConditionAttributes property
			PropDefinition conditionAttributesProp = new PropDefinition("conditionAttributes", typeof(Jalnora.SELDAZO.Common.Types.AttributeReferenceList), "", "Condition Attributes");
			conditionAttributesProp.DisplayName = "Condition Attributes";
			ConditionAttributesResolver caResolver = new ConditionAttributesResolver();
			conditionAttributesProp.Resolvers.Add(caResolver);
			conditionAttributesProp.Resolvers.Add(caResolver);
			KBObjectReferenceSettingsAttribute refSettings = new KBObjectReferenceSettingsAttribute(new[] { ObjClass.Attribute });
			refSettings.DeclareReferences = Artech.Udm.Framework.References.ReferenceType.None;
			refSettings.AllowNone = true;
			refSettings.AllowMissingObject = false;
			conditionAttributesProp.Attributes = new System.Attribute[] { refSettings };
			conditionAttributesProp.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.AttributeReferenceListEditor";
			properties.Properties.Add(conditionAttributesProp);

			// Semantic Date Range property
			PropDefinition semanticDateRangeProp = new PropDefinition("semanticDateRangeSet", typeof(Jalnora.SELDAZO.Common.Types.FilterSemanticDateSet), "Date Range Filter", "Semantic Date Range Set");
			semanticDateRangeProp.DisplayName = "Semantic Date Range Set";
			SemanticDateRangeSetResolver semanticDateResolver = new SemanticDateRangeSetResolver();
			semanticDateRangeProp.Resolvers.Add(semanticDateResolver);
			semanticDateRangeProp.EditorTypeName = "K2B.Packages.Editors.UI.FilterSemanticDateSetEditor";
			semanticDateRangeProp.Category = "Date Range Filter";
			properties.Properties.Add(semanticDateRangeProp);

			properties.Properties.Add(DateRangeSetProviderProperty.Instance.Definition);

			properties.Properties.Add(FilterAttributeDisplayInProperty.PropertyDefinition);
			properties.Properties.Add(FilterAttributeAssociatedColumnProperty.PropertyDefinition);
			properties.Properties.Add(FilterAttributeRangeSelectorControlProperty.PropertyDefinition);

			properties.Properties.Add(SetAsContextualDefaultForProperty.Instance.Definition);
		}

		/// <summary>
		/// Adds "MasterPageObject" as a WebPanelReference, shown as "MasterPage", with a
		/// MasterPageResolver attached.
		/// </summary>
		private static void AddMasterPageProperty(PatternElementCustomProperties properties)
		{
			PropDefinition componentObjectProp = new PropDefinition("MasterPageObject", typeof(Artech.Genexus.Common.CustomTypes.WebPanelReference), String.Empty, "MasterPageObject");
			componentObjectProp.DisplayName = "MasterPage";
			MasterPageResolver gridComponentResolver = new MasterPageResolver();
			componentObjectProp.Resolvers.Add(gridComponentResolver);
			properties.Properties.Add(componentObjectProp);
		}

		/// <summary>
		/// This method and both GetPropertyDefinition overloads return null for every input, so all
		/// extra definitions come through GetElementProperties.
		/// </summary>
		public IDefinitionLoader GetInstanceProperties()
		{
			return null;
		}

		public PropDefinitionCollection GetPropertyDefinition(SpecificationType type, String attFrom)
		{
			return null;
		}

		public PropDefinitionCollection GetPropertyDefinition(KBModel model, SpecificationType type, String attFrom)
		{
			return null;
		}
	}
}
