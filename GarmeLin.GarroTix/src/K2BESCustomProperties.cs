/*
 * Supplies the custom property definitions that the pattern editor shows for each kind of
 * specification element. The editor calls GetElementProperties with an element's specification
 * type, and a switch on that type's name appends a fixed set of property definitions to the
 * element's collection. Most definitions are shared singletons taken from `Instance.Definition` or
 * `PropertyDefinition` members. The private helpers build new `PropDefinition` objects on each
 * call, each with an editor or converter and value resolvers attached. The remaining interface
 * members return null or do nothing, so all custom properties come from the per-element path.
 */
using System;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using SELDAZO.Packages.Editors.UI;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.ExtendProperties;
using GarmeLin.SELDAZO.Common.PropertiesDefinition;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills;
using GarmeLin.GarroTix.Editor;
using GarmeLin.GarroTix.PropertiesDefinition;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using CalculatedDescriptionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.CalculatedDescriptionProperty;
using VariableIsCollectionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.VariableIsCollectionProperty;
using ElementRelativePositionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty;
using ConditionalPillsProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPillsProperty;
using PillProviderProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty;
using PillProviderParametersProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderParametersProperty;
using ShowPillsOnlyProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills.ShowPillsOnlyProperty;
using AllowRuntimeColumnReorderProperty = GarmeLin.SELDAZO.Common.AllowRuntimeColumnReorderProperty;
using AggregateByProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.AggregateByProperty;
using ColumnsContentDistributionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty;
using DateRangeSetProviderProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.DateRangeSetProviderProperty;
using IncludeInFilterSummaryProperty = GarmeLin.SELDAZO.Common.PropertiesDefinition.IncludeInFilterSummaryProperty;
using AutoResizeProperty = GarmeLin.GarroTix.PropertiesDefinition.AutoResizeProperty;
using UseInCSVImportExportProperty = GarmeLin.GarroTix.PropertiesDefinition.UseInCSVImportExportProperty;
using WidthProperty = GarmeLin.GarroTix.PropertiesDefinition.WidthProperty;
using HeightProperty = GarmeLin.GarroTix.PropertiesDefinition.HeightProperty;
using StandardActivityTypeProperty = Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityTypeProperty;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Keeps no state of its own, so one instance can serve any number of elements; each call only
    /// writes into the collection it is given.
    /// </summary>
    internal class K2BESCustomProperties : IPatternCustomProperties
    {
        #region IPatternCustomProperties Members
        /// <summary>
        /// Appends definitions to `properties.Properties` according to `type.Name`, in the order of
        /// the Add calls; `patternObject` is not read. A type name that matches no case adds
        /// nothing and raises no error, so adding a new element kind means adding a case here.
        /// </summary>
        public void GetElementProperties(PatternBaseData patternObject, SpecificationType type, PatternElementCustomProperties properties)
        {
            // The match is an exact, case-sensitive string comparison against the specification
            // type names, so a renamed element type silently falls through to no properties.
            switch (type.Name)
            {
                // The top-level list element gets uniqueness, master page, activity log, record
                // count and intent resolver exposure properties.
                case "WorkWith":
                    properties.Properties.Add(UniqueProperty.PropertyDefinition);
                    // AddMasterPageProperty checks `type.Name` again, so here it attaches the
                    // resolver for this element kind rather than the EntityManager one.
                    AddMasterPageProperty(type, properties);
                    ActivityLogProperties.AddActivityLogDefaultProperties(properties.Properties);
                    properties.Properties.Add(PatternObjectActivityLogClassProperty.PropertyDefinition);
                    RecordCountPropertiesHelper.AddRecordCountProperties(properties);
                    properties.Properties.Add(ExposeWorkWithAsIntentResolverProperty.Instance.Definition);
                    properties.Properties.Add(WorkWithIntentResolverDescriptionProperty.Instance.Definition);
                    break;

                // Shares the master page and activity log properties with "WorkWith", but adds
                // four separate intent resolver descriptions (display, insert, update, delete)
                // instead of record counts and uniqueness.
                case "EntityManager":
                    AddMasterPageProperty(type, properties);
                    ActivityLogProperties.AddActivityLogDefaultProperties(properties.Properties);
                    properties.Properties.Add(PatternObjectActivityLogClassProperty.PropertyDefinition);
                    properties.Properties.Add(ExposeEntityManagerAsIntentResolverProperty.Instance.Definition);
                    properties.Properties.Add(EntityManagerDisplayIntentResolverDescriptionProperty.Instance.Definition);
                    properties.Properties.Add(EntityManagerInsertIntentResolverDescriptionProperty.Instance.Definition);
                    properties.Properties.Add(EntityManagerUpdateIntentResolverDescriptionProperty.Instance.Definition);
                    properties.Properties.Add(EntityManagerDeleteIntentResolverDescriptionProperty.Instance.Definition);
                    break;

                // Besides the pill and relative position properties shared with attributes, a
                // filter attribute gets condition attributes, semantic date ranges and the filter
                // display options built in AddFilterAttributeCustomProperties.
                case "FilterAttribute":                   
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
					properties.Properties.Add(VariableIsCollectionProperty.Instance.Definition);
                    // Places the condition-attribute, date-range and filter-summary definitions
                    // between the collection flag and the relative position property, which fixes
                    // where they appear in the collection.
                    AddFilterAttributeCustomProperties(properties);
                    ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
                    properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
                    properties.Properties.Add(PillProviderProperty.Instance.Definition);
                    properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
                    properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);
                    properties.Properties.Add(IncludeAsIntentResolverParameterProperty.Instance.Definition);
                    break;

                // Grid-level properties: column reorder, frozen titles, horizontal scroll,
                // row-level conditional classes and a row detail component with its parameters.
                case "Attributes":
                    properties.Properties.Add(AllowRuntimeColumnReorderProperty.Instance.Definition);
                    properties.Properties.Add(FreezeColumnTitleProperty.Instance.Definition);
                    properties.Properties.Add(HorizontalScrollProperty.Instance.Definition);
                    AddConditionalRowClassesProperty(properties);
                    // Named by full namespace so the row detail component properties come from
                    // that namespace regardless of the using directives above.
                    properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent.RowDetailWebComponentProperty.Instance.Definition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.GridRowDetailComponent.RowDetailWebComponentParametersProperty.Instance.Definition);
                    break;

                // A grid column bound to an attribute; compared with "Variable" it also gets the
                // relative position property and the flag for inclusion in the intent resolver
                // description.
                case "Attribute":
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
                    // Cell classes are added here at column level, while "Attributes" adds row
                    // classes for the whole grid.
                    AddConditionalCellClassesProperty(properties);
                    properties.Properties.Add(IsMultiLineReportColumnProperty.PropertyDefinition);
                    properties.Properties.Add(IncludeAggregationProperty.Instance.Definition);
                    properties.Properties.Add(AggregateByProperty.Instance.Definition);
                    properties.Properties.Add(UseInCSVImportExportProperty.Instance.Definition);
                    properties.Properties.Add(AutoResizeProperty.Instance.Definition);
                    properties.Properties.Add(WidthProperty.Instance.Definition);
                    properties.Properties.Add(HeightProperty.Instance.Definition);
                    ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
                    properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
                    properties.Properties.Add(PillProviderProperty.Instance.Definition);
                    properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
                    properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);
                    properties.Properties.Add(IncludeInIntentResolverDescriptionProperty.Instance.Definition);
                    break;

                // Same column properties as "Attribute" except the relative position and intent
                // resolver description entries, which a variable column does not receive.
                case "Variable":
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
                    AddConditionalCellClassesProperty(properties);
                    properties.Properties.Add(IsMultiLineReportColumnProperty.PropertyDefinition);
                    properties.Properties.Add(IncludeAggregationProperty.Instance.Definition);
                    properties.Properties.Add(AggregateByProperty.Instance.Definition);
                    properties.Properties.Add(UseInCSVImportExportProperty.Instance.Definition);
                    properties.Properties.Add(AutoResizeProperty.Instance.Definition);
                    properties.Properties.Add(WidthProperty.Instance.Definition);
                    properties.Properties.Add(HeightProperty.Instance.Definition);
                    properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
                    properties.Properties.Add(PillProviderProperty.Instance.Definition);
                    properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
                    properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);
                    break;

                // Only the generic filter condition attributes list is added for this element
                // kind.
                case "Filter":
                    AddGenericFilterProperties(properties);
                    break;

				// Both labels fall through to the same single property, so the two element kinds
				// share the column content distribution setting.
				case "Columns":
				case "ColumnsFilters":
					properties.Properties.Add(ColumnsContentDistributionProperty.Instance.Definition);
					break;

				// Groups CSV export, CSV import (with generated object names and error policy) and
				// report settings on the modes element.
				case "Modes":
                    properties.Properties.Add(ExportToCsvProperty.Instance.Definition);
                    properties.Properties.Add(ExportToCsvConditionProperty.Instance.Definition);
                    properties.Properties.Add(ExportToCsvLayoutObjectProperty.Instance.Definition);
                    properties.Properties.Add(ImportFromCsvProperty.Instance.Definition);
                    properties.Properties.Add(ImportFromCsvGeneratedObjectNameProperty.Instance.Definition);
                    properties.Properties.Add(ImportFromCsvPreviewGeneratedObjectNameProperty.Instance.Definition);
                    properties.Properties.Add(ImportFromCsvPreviewPanelGeneratedObjectNameProperty.Instance.Definition);
                    properties.Properties.Add(ImportErrorManagementPolicyProperty.Instance.Definition);
                    properties.Properties.Add(ImportFromCsvLayoutObjectProperty.Instance.Definition);
                    // The reporting properties are named by full namespace, so they come from that
                    // namespace's ReportingProperties types regardless of the using directives.
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ReportingProperties.ReportEnabledProperty.Instance.Definition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ReportingProperties.ReportConditionProperty.Instance.Definition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ReportingProperties.ReportLayoutProperty.Instance.Definition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ReportingProperties.PaperSizeProperty.Instance.Definition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ReportingProperties.PaperOrientationProperty.Instance.Definition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ReportingProperties.FilterColumnsByRowProperty.Instance.Definition);
                    break;

                // An action gets its position, activity log, overflow menu and security
                // properties. The security names are taken from PropertiesDefinition.Action and the
                // pattern's entity security name (the ones ActionElement reads), not from the
                // unqualified types that "UserDefined" uses.
                case "Action":
                    AddActionPositionProperties(properties);
                    ActivityLogProperties.AddActivityLogDefaultProperties(properties.Properties);
                    properties.Properties.Add(PatternObjectActivityLogClassProperty.PropertyDefinition);
                    AddMoveToOverflowMenuPropertyDefinition(properties);
                    properties.Properties.Add(SecurityProperty.Instance.Definition);
                    properties.Properties.Add(EntitySecurityNamePatternProperty.Instance.Definition);
                    properties.Properties.Add(PropertiesDefinition.Action.TransactionNameProperty.Instance.Definition);
                    properties.Properties.Add(PropertiesDefinition.Action.StandardActivityTypeProperty.Instance.Definition);
                    properties.Properties.Add(PropertiesDefinition.Action.ActivityNameProperty.Instance.Definition);
                    break;

                case "ActionGroup":
                    AddActionPositionProperties(properties);
                    ActivityLogProperties.AddActivityLogDefaultProperties(properties.Properties);
                    properties.Properties.Add(PatternObjectActivityLogClassProperty.PropertyDefinition);
                    break;

                // Query properties, then the ComponentPositionProperty named by full namespace,
                // whereas the other cases use whichever ComponentPositionProperty the using
                // directives resolve.
                case "QueryObject":
                    properties.Properties.Add(QueryObjectProperty.Instance.Definition);
                    properties.Properties.Add(QueryAdditionalConditionsProperty.PropertyDefinition);
                    properties.Properties.Add(QueryCodeProperty.PropertyDefinition);
                    properties.Properties.Add(QueryTitleProperty.PropertyDefinition);
                    properties.Properties.Add(QueryIconProperty.PropertyDefinition);
                    properties.Properties.Add(QueryCollapsibleProperty.PropertyDefinition);
                    properties.Properties.Add(QueryStartCollapsedProperty.PropertyDefinition);
                    properties.Properties.Add(Jalnora.SELDAZO.Common.ComponentPositionProperty.PropertyDefinition);
                    break;

                // Mirrors "WorkWith" without the master page and intent resolver entries, and adds
                // a component position instead.
                case "SubWorkWith":
                    properties.Properties.Add(UniqueProperty.PropertyDefinition);
                    properties.Properties.Add(ComponentPositionProperty.PropertyDefinition);
                    ActivityLogProperties.AddActivityLogDefaultProperties(properties.Properties);
                    properties.Properties.Add(PatternObjectActivityLogClassProperty.PropertyDefinition);
                    RecordCountPropertiesHelper.AddRecordCountProperties(properties);
                    break;

                // These four labels share component position plus the default activity log
                // properties.
                case "Components":
                case "General":
                case "ParalelTransaction":
                case "HistoryComponent":
                    properties.Properties.Add(ComponentPositionProperty.PropertyDefinition);
                    ActivityLogProperties.AddActivityLogDefaultProperties(properties.Properties);
                    properties.Properties.Add(PatternObjectActivityLogClassProperty.PropertyDefinition);
                    break;

                // `StandardActivityTypeProperty` here resolves through the using alias at the top
                // of the file; the other names resolve through the imported namespaces, unlike the
                // `PropertiesDefinition.Action` ones used by "Action".
                case "UserDefined":
                    properties.Properties.Add(SecurityProperty.Instance.Definition);
                    properties.Properties.Add(EntitySecurityNameProperty.Instance.Definition);
                    properties.Properties.Add(TransactionNameProperty.Instance.Definition);
                    properties.Properties.Add(StandardActivityTypeProperty.Instance.Definition);
                    properties.Properties.Add(ActivityNameProperty.Instance.Definition);
                    properties.Properties.Add(ComponentPositionProperty.PropertyDefinition);
                    break;

                // All control info definitions come from the helper; nothing is added directly
                // here.
                case "ControlInfo":
                    ControlInfoPropertiesHelper.AddPropertyDefinitions(properties);
                    break;

				// The variable-in-form counterpart of "FilterAttribute", with the same
				// description, collection, position and pill properties but none of the
				// filter-specific ones.
				case "VariableInFormSection":
					properties.Properties.Add(CalculatedDescriptionProperty.Instance.Definition);
					properties.Properties.Add(VariableIsCollectionProperty.Instance.Definition);
					ElementRelativePositionProperty.AddElementRelativePositionCustomProperty(properties);
					properties.Properties.Add(ConditionalPillsProperty.Instance.Definition);
					properties.Properties.Add(PillProviderProperty.Instance.Definition);
					properties.Properties.Add(PillProviderParametersProperty.Instance.Definition);
					properties.Properties.Add(ShowPillsOnlyProperty.Instance.Definition);
					break;

                // The entity, transaction and activity names here are the ones
                // BusinessAnalysisViewElement reads. SecurityProperty and
                // StandardActivityTypeProperty are the same ones that "UserDefined" uses.
                case "BusinessAnalysisView":
                    properties.Properties.Add(SecurityProperty.Instance.Definition);
                    properties.Properties.Add(EntitySecurityNamePatternProperty.Instance.Definition);
                    properties.Properties.Add(TransactionNameProperty.Instance.Definition);
                    properties.Properties.Add(StandardActivityTypeProperty.Instance.Definition);
                    properties.Properties.Add(ActivityNameProperty.Instance.Definition);
                    break;

                // Only the collection flag; description and pills are left to the elements that
                // show the variable.
                case "VariableDefinition":
					properties.Properties.Add(VariableIsCollectionProperty.Instance.Definition);
					break;

				// The calendar element and its views get their definitions from separate helper
				// methods.
				case "Calendar":
					CalendarPropertiesHelper.AddCalendarProperties(properties);
					break;

				case "CalendarView":
					CalendarPropertiesHelper.AddCalendarViewProperties(properties);
					break;
			}
        }

		#region Action properties

        /// <summary>
        /// Builds a string property whose allowed values come from
        /// MoveToOverflowMenuValuesResolver; StandardValuesConverter lets the property grid offer
        /// them as a fixed choice list. A new definition is built on every call, so elements do not
        /// share one mutable instance.
        /// </summary>
        private static void AddMoveToOverflowMenuPropertyDefinition(PatternElementCustomProperties properties)
        {
            PropDefinition propDefinition = new PropDefinition("MoveToOverflowMenu",
                typeof(string), "Never", "Move To Overflow Menu")
            {
                DisplayName = "Move To Overflow Menu",
                ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName,
            };
            // One resolver object is created and reused for each Add below.
            var resolver = new MoveToOverflowMenuValuesResolver();
            propDefinition.Resolvers.Add(resolver);
            propDefinition.Resolvers.Add(resolver);
            propDefinition.Resolvers.Add(resolver);
            properties.Properties.Add(propDefinition);
        }

        /// <summary>
        /// Stored under the internal name "layout" but shown to the user as "Position".
        /// ActionLayoutValuesResolver supplies the choices, and the standard values converter
        /// presents them as a list.
        /// </summary>
        private void AddActionPositionProperties(PatternElementCustomProperties properties)
        {
            PropDefinition actionButtonPosition = new PropDefinition("layout",
                typeof(string), "", "Layout")
            {
                DisplayName = "Position",
                ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName
            };
            // A single resolver instance is shared by the Add calls that follow.
            var actionLayoutValuesResolver = new ActionLayoutValuesResolver();
            actionButtonPosition.Resolvers.Add(actionLayoutValuesResolver);
            actionButtonPosition.Resolvers.Add(actionLayoutValuesResolver);
            properties.Properties.Add(actionButtonPosition);
        }
        #endregion // End of Action properties

		#region Generic filter properties

        /// <summary>
        /// Adds an attribute reference list for the generic filter condition, edited with an
        /// attribute list editor and filled by GenericFilterConditionAttributesResolver.
        /// </summary>
        private void AddGenericFilterProperties(PatternElementCustomProperties properties)
        {
            // Limits picks to objects of the Attribute class. It declares no knowledge-base
            // references, accepts an empty selection, and rejects references to objects that no
            // longer exist.
            KBObjectReferenceSettingsAttribute generalFilterAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Attribute })
            {
                DeclareReferences = Artech.Udm.Framework.References.ReferenceType.None,
                AllowNone = true,
                AllowMissingObject = false
            };

            // The editor is given by type name as a string, so it is resolved when the grid opens
            // the editor rather than at compile time; a misspelled name only shows up then.
            var genericConditionProperty = new PropDefinition("genericFilterConditionAttributes",
                    typeof(AttributeReferenceList),
                    "",
                    "Generic Filter Condition Attributes")
            {
                DisplayName = "Generic Filter Condition Attributes",
                Attributes = new System.Attribute[] { generalFilterAttribute },
                EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.AttributeReferenceListEditor"
            };

            // The resolver is created once and reused for each Add below.
            var genericConditionAttResolver = new GenericFilterConditionAttributesResolver();
            genericConditionProperty.Resolvers.Add(genericConditionAttResolver);
            genericConditionProperty.Resolvers.Add(genericConditionAttResolver);
            properties.Properties.Add(genericConditionProperty);
        }
        #endregion // End of generic filter properties

        #region Helper methods

        /// <summary>
        /// Creates a fresh per-cell conditional theme classes property, edited with
        /// ConditionalThemeClassesEditor. "Attribute" and "Variable" call this, one definition per
        /// call.
        /// </summary>
        private static void AddConditionalCellClassesProperty(PatternElementCustomProperties properties)
        {
            PropDefinition conditionalCellClasses = new PropDefinition("conditionalCellClasses",
                typeof(ConditionalThemeClasses),
                "Form",
                "Conditional Cell Classes")
            {
                DisplayName = "Conditional Cell Classes",
                EditorTypeName = "K2B.Packages.Editors.UI.ConditionalThemeClassesEditor"
            };
            properties.Properties.Add(conditionalCellClasses);
        }

        /// <summary>
        /// The row-level counterpart of AddConditionalCellClassesProperty, used only by the
        /// "Attributes" grid element; it differs in name and in its empty third constructor
        /// argument.
        /// </summary>
        private static void AddConditionalRowClassesProperty(PatternElementCustomProperties properties)
        {
            PropDefinition conditionalRowClasses = new PropDefinition("conditionalRowClasses",
                typeof(ConditionalThemeClasses),
                "",
                "Conditional Row Classes")
            {
                DisplayName = "Conditional Row Classes",
                EditorTypeName = "K2B.Packages.Editors.UI.ConditionalThemeClassesEditor"
            };
            properties.Properties.Add(conditionalRowClasses);
        }

        /// <summary>
        /// Builds the filter-specific definitions in a fixed order: the condition attributes list,
        /// the semantic date range set, and then six shared singleton definitions for range
        /// provider, display, associated column, range selector control, filter summary and
        /// contextual default.
        /// </summary>
        private static void AddFilterAttributeCustomProperties(PatternElementCustomProperties properties)
        {
            // Same reference rules as the generic filter list: attributes only, no declared
            // references, empty allowed, missing objects rejected.
            KBObjectReferenceSettingsAttribute conditionAttributesFilter = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Attribute })
            {
                DeclareReferences = Artech.Udm.Framework.References.ReferenceType.None,
                AllowNone = true,
                AllowMissingObject = false
            };

            PropDefinition conditionProperty = new PropDefinition("conditionAttributes",
                    typeof(AttributeReferenceList),
                    "",
                    "Condition Attributes")
            {
                DisplayName = "Condition Attributes",
                Attributes = new System.Attribute[] { conditionAttributesFilter },
                EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.AttributeReferenceListEditor"
            };

            // ConditionAttributesResolver fills this list; one instance serves every Add call
            // below.
            var conditionAttResolver = new ConditionAttributesResolver();
            conditionProperty.Resolvers.Add(conditionAttResolver);
            conditionProperty.Resolvers.Add(conditionAttResolver);
            properties.Properties.Add(conditionProperty);

            // Semantic Date Range properties
            var semanticRangeSet = new PropDefinition("semanticDateRangeSet",
                typeof(FilterSemanticDateSet), "Date Range Filter",
                "Semantic Date Range Set")
            {
                DisplayName = "Semantic Date Range Set",
                EditorTypeName = "K2B.Packages.Editors.UI.FilterSemanticDateSetEditor",
                Category = "Date Range Filter"
            };
            // Unlike the other resolvers in this file, this one is added once, directly as a new
            // instance.
            semanticRangeSet.Resolvers.Add(new SemanticDateRangeSetResolver());
            properties.Properties.Add(semanticRangeSet);

            // These definitions are shared singletons, so any element kind that adds them gets the
            // same definition objects.
            properties.Properties.Add(DateRangeSetProviderProperty.Instance.Definition);
            properties.Properties.Add(FilterAttributeDisplayInProperty.PropertyDefinition);
            properties.Properties.Add(FilterAttributeAssociatedColumnProperty.PropertyDefinition);
            properties.Properties.Add(FilterAttributeRangeSelectorControlProperty.PropertyDefinition);
            properties.Properties.Add(IncludeInFilterSummaryProperty.Instance.Definition);
            properties.Properties.Add(SetAsContextualDefaultForProperty.Instance.Definition);
        }

        /// <summary>
        /// Builds the master page reference property and picks its resolver from `type.Name`:
        /// WorkWithMasterPageResolver for "WorkWith", EntityManagerMasterPageResolver for
        /// "EntityManager". Any other name still gets the property but with no resolver attached.
        /// </summary>
        private static void AddMasterPageProperty(SpecificationType type, PatternElementCustomProperties properties)
        {
            // Typed as a web panel reference and stored as "MasterPageObject", while the grid
            // label reads "MasterPage".
            PropDefinition masterPageObject = new PropDefinition("MasterPageObject", typeof(WebPanelReference), "", "MasterPageObject")
            {
                DisplayName = "MasterPage",
            };
            if (type.Name == "WorkWith")
            {
                masterPageObject.Resolvers.Add(new WorkWithMasterPageResolver());
            }
            else if (type.Name == "EntityManager")
            {
                masterPageObject.Resolvers.Add(new EntityManagerMasterPageResolver());
            }
            properties.Properties.Add(masterPageObject);
        }
        #endregion // End of helper methods

        #region Not implemented (by now)
        /// <summary>
        /// Returns null, so the pattern receives no loader for instance-level property definitions
        /// from this class.
        /// </summary>
        public Artech.Common.Properties.IDefinitionLoader GetInstanceProperties()
        {
            return null;
        }

        /// <summary>
        /// Adds no resolvers to the given collection; resolvers are attached only while the
        /// definitions are built in GetElementProperties.
        /// </summary>
        public void AddCustomResolvers(Artech.Common.Properties.PropDefinitionCollection props)
        {
        }

        /// <summary>
        /// Returns null for every model, type and attribute name, so property definitions reach the
        /// editor only through GetElementProperties.
        /// </summary>
        public Artech.Common.Properties.PropDefinitionCollection GetPropertyDefinition(Artech.Architecture.Common.Objects.KBModel model, Artech.Packages.Patterns.Specification.SpecificationType type, string attFrom)
        {
            return null;
        }

        /// <summary>
        /// Leaves `props` unchanged for every pattern object and type.
        /// </summary>
        public void AddCustomResolvers(PatternBaseData patternObject, SpecificationType type, PropDefinitionCollection props)
        {
        }
        #endregion // End Not implemented (by now)
        #endregion // End of IPatternCustomProperties Members
    }
}
