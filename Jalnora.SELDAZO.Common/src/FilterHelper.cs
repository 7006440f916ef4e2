using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;

using LanviRa.Utils;
using LanviRa.Utils.Helpers;

using LanviRa.Resources;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Variables = LanviRa.Utils.Variables;

namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// This class assists with the handling of LanviRa filters.
    /// </summary>
    public static class FilterHelper
    {
        /// <summary>
        /// Name of standard variable that contains the check control value.
        /// </summary>
        /// <remarks>This variable's name is added here because the code that generates the auxiliary concatenated variable with this information in the CheckControlValues Procedure
        /// is stored in the legacy Orm, LanviRa.Templates.</remarks>
        public const string CheckControlValueVariableName = "CheckControlValue";

        private static readonly eDBType[] NON_SUPPORTED_EDBTYPES = { eDBType.VARBINARY, eDBType.BLOB, eDBType.UNKNOWN, eDBType.UNDEFINED };

        /// <summary>
        /// Validates Attribute or Variable
        /// </summary>
        /// <param name="VariableName">Variable identification</param>
        /// <param name="type">Variable type</param>
        /// <param name="model">Variable model</param>
        /// <param name="position">The position in the object</param>
        /// <param name="output">Kb object for the error</param>
        /// <returns>Return true if the filter is valid</returns>
        public static bool ValidateFilterType(string VariableName, eDBType? type, KBModel model, IPosition position, OutputMessages output)
        {
            // A filter with no based-on type cannot be typed. A warning is reported and the filter
            // is rejected.
            if(!type.HasValue)
            {
                output.Add(new OutputError(
                               string.Format(Messages.BasedOnMustBeSetInVariable, VariableName),
                               MessageLevel.Warning,
                               position,
                               new UrlPosition(
                                               "https://docs.example/wiki?22369,Based+on+for+variable+X+not+supported+in+filters+error,",
                                               Messages.MoreInformation)));

                return false;
            }

            // Binary, blob and undetermined types cannot be used as filter values.
            if(NON_SUPPORTED_EDBTYPES.Contains(type.Value))
            {
                var typeName = DataTypeProvider.GetTypeByType(type.Value).GetDescription(model);
                output.Add(new OutputError(
                               string.Format(Messages.BasedOnNotSupportedInFilters,
                                             VariableName,
                                             typeName),
                               MessageLevel.Warning,
                               position,
                               new UrlPosition(
                                               "https://docs.example/wiki?22369,Based+on+for+variable+X+not+supported+in+filters+error,",
                                               Messages.MoreInformation)));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the description of the filter, evaluating the <see cref="PropertyDefinitions.FilterAttribute.Description"/>
        /// property by the Dynamic Description Resolver.
        /// </summary>
        /// <param name="filter">The filter attribute of which we want the description value.</param>
        /// <returns></returns>
        public static string GetDescriptionValue(this IFilterAttribute filter)
        {
            return DynamicDescriptionResolver.GetDescriptionValue(filter.Description, filter.Model);
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the multiple selection in filter
        /// using a given filter prefix.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable that will store the selected values from the multiple and range filters.</returns>
        public static string MultipleFilterSelectedItemsCollectionVariable(string name)
        {
            return name + "_Collection";
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the selected values SDT ToJSon evaluation.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable that will store the selected values SDT ToJSon evaluation.</returns>
        public static string MultipleFilterReportJSonCollectionVariable(string name)
        {
            return "MultipleFilter_" + name + "JSon";
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the selected value for the first variable
        /// of a range filter.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable that will store the selected value.</returns>
        public static string GetRangeFromVariableName(string name)
        {
            return ConditionsHelper.GetFromVariable(name);
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the selected value for the second variable
        /// of a range filter.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable that will store the selected value.</returns>
        public static string GetRangeToVariableName(string name)
        {
            return ConditionsHelper.GetToVariable(name);
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the value of an optional
        /// extra <see cref="AdvancedFilterAttribute"/>, given it's <paramref name="name"/> and index.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <param name="row">The index of the extra attribute</param>
        /// <returns>The name of the variable that will store the selected value.</returns>
        public static string GetVariableNameForOptionalFilterRow(string name, int row)
        {
            return string.Format("{0}_{1}", name, row);
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the value of the "Item Value" 
        /// When the ControlInfoDataProvider property of the <see cref="FilterAttribute"/> is defined.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable that will store the selected value.</returns>
        public static string GetDataProviderItemVariableName(string name)
        {
            return name + "_DataProviderItem";
        }

        /// <summary>
        /// Gets the name of the variable that will be used to store the collection of dataprovider items.
        /// NOTE THAT THIS IS ONLY NECESSARY WHEN USING EXTENDED CONTROLS.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable that will store the selected value.</returns>
        public static string GetDataProviderCollectionVariableName(string name)
        {
            return name + "_DataProviderCollection";
        }

        /// <summary>
        /// Return true when a Multiple filter combo should be generated with the ability to contain
        /// a search field for items within the filter's dropdown.
        /// </summary>
        /// <param name="filter">The <see cref="IFilterAttribute"/>.</param>
        /// <param name="grid">The <see cref="IGrid"/> that contains the filter within its <see cref="IForm"/>.</param>
        /// <returns>Return True only when <see cref="PropertyDefinitions.FilterAttribute.MultipleFiltersComboAllowSearchInList"/> is configured as true.</returns>
        public static bool ShouldGenerateMultipleComboSearchInList(IFilterAttribute filter, IGrid grid)
        {
            // Search in the list is offered only when the filter enables it and the grid's form
            // refreshes automatically. Either one alone is not enough.
            return filter.MultipleFiltersComboAllowSearchInList && grid.Form.AutomaticRefresh;
        }

        /// <summary>
        /// Name for variable that identifies a filter, in specific report calls, containing the displayable value for a particular choice that is displayed.
        /// See generated file '_EWR' under _Reports folder to find a scenario where this pattern is useful.
        /// </summary>
        /// <param name="name">The named that identifies the filter.</param>
        /// <returns>The name of the variable containing a particular description.</returns>
        public static string MultipleFilterReportValueToShowVariable(string name)
        {
            return "MultipleFilter_" + name + "_ValueToShow";
        }

        /// <summary>
        /// Returns true when the filter control type is based on a collection or domain of values (C.A.M. enumerated values)
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static bool IsEnumDataType(IFilterAttribute filter)
        {
            LanviRaControlType_Enum controlType = filter.GetControlType();
            switch (controlType)
            {
                case LanviRaControlType_Enum.RadioButton:
                case LanviRaControlType_Enum.ComboBox:
                case LanviRaControlType_Enum.ListBox:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the filter has enumeration defined in the ControlInfo node and its data type is ComboBox, Listbox or RadioButton.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static bool HasEnumDefinedInControlInfoNode(IFilterAttribute filter)
        {
            if(IsEnumDataType(filter))
            {
                // Enum-capable control types count only when their control info carries explicit
                // values. Missing control info yields false.
                CT_GXTXVAL_type options = filter.ControlInfo?.Values;
                return options != null;
            }
            return false;
        }

        /// <summary>
        /// Obtains the typed object based on the filter. The supported typed objects to filters(Variable or Attribute)
        /// </summary>
        /// <param name="filterAttribute">the variable or attribute filter</param>
        /// <param name="model">the model </param>
        /// <returns>the typed object supported</returns>
        public static ITypedObject GetTypedObject(IFilterAttribute filterAttribute, KBModel model)
        {
            if (filterAttribute.TypedObject != null)
                return filterAttribute.TypedObject;

            // A leading "&" marks a variable reference and is stripped so the remaining name can
            // be looked up as an attribute.
            string name = filterAttribute.Name.StartsWith("&") ? filterAttribute.Name.Substring(1) : filterAttribute.Name;

            Attribute attribute = Attribute.Get(model, name);
            // There is no typed object and no attribute with this name, so the filter cannot be
            // typed. An exception is thrown instead of returning null.
            if (attribute == null)
                throw new ArgumentException(string.Format("Missing {0} '{1}'.", "Attribute", name));
            return attribute;
        }

        /// <summary>
        /// Gets the advanced filter variables
        /// </summary>
        /// <param name="filterAtt">the <see cref="FilterAttribute"/></param>
        /// <param name="rowCount">the quantity of rows</param>
        /// <param name="model">the <see cref="KBModel"/></param>
        /// <returns>The variable definitions</returns>

        // This method has a variation for data providers defined in the base class ControlInfo, and its subclasses, for multiple filters. For advanced filters it was implemented here before.
        // To maintain a similar behavior in the procedures for multiple, range, and advanced filters, this methods should generate all that adictional variables.
        public static IEnumerable<VariableDefinition> GetAdvancedFilterVariables(IFilterAttribute filterAtt, int rowCount, KBModel model)
        {
            if(filterAtt.ControlInfo != null)
            {
                // Only dynamic combo and list boxes fed by a data provider need an item variable.
                // It is yielded before the numbered row variables.
                if(filterAtt.ControlInfo.ControlType == LanviRaControlType_Enum.DynamicComboBox ||
                   filterAtt.ControlInfo.ControlType == LanviRaControlType_Enum.DynamicListBox)
                {
                    if(filterAtt.ControlInfo.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
                    {
                        VariableDefinition varDef = new VariableDefinition(GetDataProviderItemVariableName(filterAtt.Name));
                        varDef.SdtType = GetDataProviderSdtItemTypeName(filterAtt.ControlInfo.ValuesDataProvider.GetKBObject(model) as DataProvider, model);
                        yield return varDef;
                    }
                }
            }
            
            // Rows are numbered from 1 to rowCount. For example, a filter named Price with
            // rowCount 2 yields Price_1 and Price_2. A rowCount of 0 or less yields no row
            // variables.
            for(int i = 1; i <= rowCount; i++)
            {
                yield return new VariableDefinition(GetVariableNameForOptionalFilterRow(filterAtt.Name, i), GetTypedObject(filterAtt, model));
            }
        }

        /// <summary>
        /// Gets the full qualified name of the type of the output SDT of the provided dataprovider-
        /// </summary>
        /// <param name="dp">The <see cref="DataProvider"/>.</param>
        /// <param name="model">The  <see cref="KBModel"/> to which both objects belong.</param>
        /// <returns>Returns possibly one of these outputs: "SDTNAME", "SDTNAME.ITEM", "SDTNAME, NAMESPACE"</returns>
        public static string GetDataProviderSdtItemTypeName(DataProvider dp, KBModel model)
        {
            SDT sdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            // The module suffix is added only outside the root module. For example, an SDT named
            // Customer whose collection item is Item, in module Sales, with OutputCollection
            // false, gives "Customer.Item, Sales".
            string moduleName = sdt.Module.IsRoot ? string.Empty : ", " + sdt.Module.QualifiedNameString;
            // A provider whose output is a collection already yields items of the SDT type.
            // Otherwise the item type is the SDT's collection item.
            if (dp.GetPropertyValue<bool>("OutputCollection"))
            {
                return sdt.Name + moduleName;
            }
            else
            {
                return sdt.Name + "." + sdt.SDTStructure.Root.CollectionItemName + moduleName;
            }
        }

        /// <summary>
        /// Returns the <see cref="DateTimeFilterGranularity_Enum"/> to be applied to the filter.
        /// </summary>
        /// <param name="filter">The <see cref="IFilterAttribute"/>.</param>
        /// <returns>A <see cref="DateTimeFilterGranularity_Enum"/> flag.</returns>
        public static DateTimeFilterGranularity_Enum DateTimeFilterGranularity(IFilterAttribute filter)
        {
            // A date range with one manual input field works at date granularity, because that
            // field carries no time. This overrides the configured granularity.
            if (filter.FilterType is FilterType.DateRange &&
                (filter.DateRangeType is DateRangeType_Enum.Manual || filter.DateRangeIncludeManualOption) &&
                filter.DateRangeManualInputType is DateRangeManualInputType_Enum.OneField)
            {
                return DateTimeFilterGranularity_Enum.Date;
            }
            return filter.DateTimeFilterGranularity;
        }

        /// <summary>
        /// Defines a set of variable definitions related to the given filter parameters.
        /// </summary>
        /// <param name="filters">A set of filters.</param>
        /// <param name="model">The model with type information.</param>
        /// <returns>This generator.</returns>
        public static IEnumerable<VariableDefinition> DefineFiltersForReports(IFiltersComponent filters, KBModel model)
        {
            if (filters != null)
            {
                if (filters.IncludeGenericFilter)
                {
                    // The generic search text is a 200-character VARCHAR.
                    yield return Variables.SetDefaultDescription(new VariableDefinition(filters.GenericFilterVariableName, eDBType.VARCHAR, 200));

                    // *** Si se agregaron los atributos de condición del filtro string search a la colección

                    foreach (var variable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(model, filters.GenericFilterVariableName, filters.GenericFilterConditionAttributes))
                        yield return variable;
                }

                foreach (IFilterAttribute filter in filters.GetAllFilters())
                {
                    var type = filter.TypedObject.Type;
                    // A DATETIME filter at Date granularity is declared as DATE, so its value,
                    // suggest-pending and range variables all hold dates.
                    if (type == eDBType.DATETIME && DateTimeFilterGranularity(filter) == DateTimeFilterGranularity_Enum.Date)
                        yield return new VariableDefinition(filter.Name, eDBType.DATE) {IsCollection = filter.IsCollection};
                    else
                        yield return new VariableDefinition(filter.Name, filter.TypedObject) { IsCollection = filter.IsCollection };

                    var controlInfo = filter.ControlInfo;
                    // Suggest controls need a pending-values collection when the filter is a
                    // collection or is fed by a data provider.
                    if (controlInfo?.ControlType == LanviRaControlType_Enum.SuggestLanviRa 
                            && (filter.IsCollection || filter.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider))
                    {
                        if (type == eDBType.DATETIME && DateTimeFilterGranularity(filter) == DateTimeFilterGranularity_Enum.Date)
                            yield return new VariableDefinition(filter.GetSuggestPendingValuesVariableName(), eDBType.DATE) { IsCollection = true };
                        else
                            yield return new VariableDefinition(filter.GetSuggestPendingValuesVariableName(), filter.TypedObject) { IsCollection = true };
                    }


                    if (filter.FilterType == FilterType.StringSearch)
                    {
                        // *** Si se agregaron los atributos de condición del filtro string search a la colección

                        foreach (var variable in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(model, filter.Name, filter.ConditionAttributes))
                            yield return variable;
                    }
                    // Multiple or collection filters get the selection collection, a single item
                    // variable for description lookups, and the JSON text used by report calls.
                    if (filter.FilterType == FilterType.Multiple || filter.IsCollection)
                    {
                        yield return new VariableDefinition(filter.GetMultipleFilterSelectedItemsCollectionVariableName(), GetTypedObject(filter, model))
                            {IsCollection = true};
                        yield return new VariableDefinition(filter.GetMultipleFilterGetItemDescriptionIdVariableName(),
                                                            GetTypedObject(filter, model)) {IsCollection = false};
                        yield return new VariableDefinition(MultipleFilterReportJSonCollectionVariable(filter.Name),
                                                            eDBType.VARCHAR);
                    }
                    else if (filter.FilterType == FilterType.DateRange)
                    {
                        if (type == eDBType.DATETIME && DateTimeFilterGranularity(filter) == DateTimeFilterGranularity_Enum.Date)
                        {
                            yield return new VariableDefinition(GetRangeFromVariableName(filter.Name), eDBType.DATE);
                            yield return new VariableDefinition(GetRangeToVariableName(filter.Name), eDBType.DATE);
                        }
                        else
                        {
                            yield return new VariableDefinition(GetRangeFromVariableName(filter.Name), GetTypedObject(filter, model));
                            yield return new VariableDefinition(GetRangeToVariableName(filter.Name), GetTypedObject(filter, model));
                        }
                    }
                    else if (filter.FilterType == FilterType.NumericRange)
                    {
                        yield return new VariableDefinition(GetRangeFromVariableName(filter.Name), GetTypedObject(filter, model));
                        yield return new VariableDefinition(GetRangeToVariableName(filter.Name), GetTypedObject(filter, model));
                    }

                    if (filter.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider &&
                        filter.IsDynamicControlInfo)
                    {
                        VariableDefinition varDef = new VariableDefinition(GetDataProviderItemVariableName(filter.Name));
                        varDef.SdtType = GetDataProviderSdtItemTypeName(filter.GetValuesDataProvider(), model);
                        yield return varDef;

                        // The extended-values collection is declared only for collection filters
                        // whose data provider outputs the extended control SDT.
                        if (filter.IsCollection && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(filter.GetValuesDataProvider()))
                        {
                            VariableDefinition auxVarDef = new VariableDefinition(GetDataProviderCollectionVariableName(filter.Name));
                            auxVarDef.SdtType = "K2BT_ExtendedControlValues";
                            yield return auxVarDef;
                        }
                    }
                }
                // Advanced filters are appended after all regular filters, each expanded with the
                // shared optional row count.
                foreach (IFilterAttribute filterAttribute in filters.AdvancedFilterAttributes)
                {
                    foreach (VariableDefinition variableDefinition in GetAdvancedFilterVariables(filterAttribute,
                                                                                                 filters.
                                                                                                     OptionalAdvancedFilterAttributesCount,
                                                                                                 model))
                    {
                        yield return variableDefinition;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the arguments for the selection of the several filters of a particular fiter collection.
        /// </summary>
        /// <param name="filterAttributes">The filters to define arguments.</param>
        /// <param name="result">List with the arguments</param>
        /// <param name="useJSonAuxVar">True to insert an auxiliary variable that holds the JSon text for the filter.
        /// False to write its values directly in the procedure call.</param>
        public static void AddFilterRelatedArguments(IEnumerable<IFilterAttribute> filterAttributes, IList<string> result, bool useJSonAuxVar)
        {
            foreach (IFilterAttribute filter in filterAttributes)
            {
                // Arguments come in filter order, and each range filter contributes two of them,
                // From then To. The caller's parameter list must match this exact shape.
                if (filter.FilterType == FilterType.Multiple || filter.IsCollection)
                {
                    // With the auxiliary variable, the report receives the precomputed JSON
                    // variable. Otherwise the collection is serialized inline with ToJSon.
                    if (useJSonAuxVar)
                    {
                        result.Add("&" + MultipleFilterReportJSonCollectionVariable(filter.Name));
                    }
                    else
                    {
                        result.Add("&" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".ToJSon()");
                    }
                }
                else if (filter.FilterType == FilterType.DateRange || filter.FilterType == FilterType.NumericRange)
                {
                    result.Add("&" + GetRangeFromVariableName(filter.Name));
                    result.Add("&" + GetRangeToVariableName(filter.Name));
                }
                else
                {
                    result.Add(filter.FieldName);
                }
            }
        }

        /// <summary>
        /// Appends the parm rule entries, each led by prefix (e.g. "In:"), for the filters of a
        /// filter context, in the order AddFilterRelatedArguments passes them: a multiple or
        /// collection filter as its JSON variable (or its selected items collection), a range
        /// filter as its From and To variables, any other filter as its field, and then the
        /// generic filter variable when the context has one.
        /// </summary>
        public static void AddFilterRelatedParameters(IFilterContext filterContext, string prefix, IList<string> result, bool addJsonForMultipleSelectionVariables)
        {
            IFiltersComponent filters = filterContext?.Filters;
            if (filters?.GetAllFilters() != null)
            {
                foreach (IFilterAttribute filterAtt in filters.GetAllFilters())
                {
                    if (filterAtt.FilterType == FilterType.Multiple || filterAtt.IsCollection)
                    {
                        if (addJsonForMultipleSelectionVariables)
                        {
                            result.Add(string.Format("{0}&{1}", prefix, MultipleFilterReportJSonCollectionVariable(filterAtt.Name)));
                        }
                        else
                        {
                            result.Add(string.Format("{0}&{1}", prefix, filterAtt.GetMultipleFilterSelectedItemsCollectionVariableName()));
                        }
                    }
                    else if (filterAtt.FilterType == FilterType.DateRange || filterAtt.FilterType == FilterType.NumericRange)
                    {
                        result.Add(string.Format("{0}&{1}", prefix, GetRangeFromVariableName(filterAtt.Name)));
                        result.Add(string.Format("{0}&{1}", prefix, GetRangeToVariableName(filterAtt.Name)));
                    }
                    else
                    {
                        result.Add(string.Format("{0}{1}", prefix, filterAtt.FieldName));
                    }
                }
            }

            if (filters?.IncludeGenericFilter == true)
            {
                result.Add(prefix + "&" + filters.GenericFilterVariableName);
            }
        }

        /// <summary>
        /// Gets the list of paramenters, to be included in a Report for Batch Processing with possibly a changed parameter name as
        /// Tuple element to accomodate multiple, range, and dynamic
        /// </summary>
        /// <param name="filtersComponent"></param>
        /// <returns></returns>
        public static IEnumerable<(string argumentName, string argumentValue)> FilterRelatedParameters(IFiltersComponent filtersComponent)
        {
            // A null component yields no parameters at all, including no generic filter argument.
            if (filtersComponent == null) yield break;
            foreach (IFilterAttribute filter in filtersComponent.GetAllFilters())
            {
                // Each pair is a report parameter name and the value passed to it. A multiple
                // filter's parameter takes the JSON variable name while its value serializes the
                // selection.
                if (filter.FilterType == FilterType.Multiple || filter.IsCollection)
                {
                    string variableName = "&" + MultipleFilterReportJSonCollectionVariable(filter.Name);
                    yield return (variableName, "&" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".ToJSon()");
                }
                else if (filter.FilterType == FilterType.DateRange || filter.FilterType == FilterType.NumericRange)
                {
                    var rangeVariableName = "&" + GetRangeFromVariableName(filter.Name);
                    yield return (rangeVariableName, rangeVariableName);
                    rangeVariableName = "&" + GetRangeToVariableName(filter.Name);
                    yield return (rangeVariableName, rangeVariableName);
                }
                else
                {
                    // The report declares the filter's variable (DefineFiltersForReports) and the caller passes its own.
                    string variableName = "&" + filter.Name;
                    yield return (variableName, variableName);
                }
            }

            // The generic filter argument always comes last, after every individual filter.
            if (filtersComponent.IncludeGenericFilter)
            {
                // Si se puede buscar en todos los atributos de condición con filtro de string search hay que agregar el atributo de filtro en la llamada	
                var arg = "&" + filtersComponent.GenericFilterVariableName;
                yield return (arg, arg);
            }
        }

        /// <summary>
        /// Returns true if the <paramref name="summaryGenerator"/> is the call to prepare filters data for
        /// <see cref="PropertyDefinitions.SubstitutionsProperty.TagFiltersSummary"/> generation.
        /// </summary>
        /// <param name="summaryGenerator">The <see cref="Procedure"/>. must be <see cref="PropertyDefinitions.FiltersComponent.SummaryGenerator"/>.</param>
        /// <param name="model">The <see cref="KBModel"/> to which both objects belong.</param>
        /// <returns>True when it's the call to prepare filters for summary.</returns>
        public static bool IsTagSummaryGenerator(KBObjectReference summaryGenerator, KBModel model)
        {
            return IsTagSummaryGenerator(summaryGenerator.GetKBObject(model) as Procedure);
        }

        /// <summary>
        /// Returns true if the <paramref name="p"/> is the call to prepare filters data for
        /// <see cref="PropertyDefinitions.SubstitutionsProperty.TagFiltersSummary"/> generation.
        /// </summary>
        /// <param name="p">The <see cref="Procedure"/> to check.</param>
        /// <returns>True when it's the call to prepare filters for summary.</returns>
        public static bool IsTagSummaryGenerator(Procedure p)
        {
            var model = p.Model;
            // The result is true when the last parameter of the first signature is a variable
            // whose custom type names SELDAZOValueDescriptionCollection. p.Model is read before
            // the null-conditional chain, so a null p throws despite the ?. operators.
            return new KBObjectReference(AttCustomType.GetEntityKey(model, (p?.GetSignatures()?.FirstOrDefault()?.Parameters?.LastOrDefault()?.Object as Variable)?.GetPropertyValue<AttCustomType>("ATTCUSTOMTYPE")))
                .GetName(p.Model) == "SELDAZOValueDescriptionCollection";
        }

        /// <summary>
        /// Gets is the filter has code to validate the control value based on its control info if dynamic.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <returns>True if with the given control info the filter must set a value based on the control setting.</returns>
        public static bool CanBeValidatedBasedOnControlInfo(this IFilterAttribute filter)
        {
            StringBuilder sb = new StringBuilder();
            AppendFilterValidationAndAutofixCode(filter, sb);
            // This renders the validation code into a scratch buffer and tests whether it holds
            // anything. AppendFilterValidationAndAutofixCode always appends a newline, so the Trim
            // is what makes a filter with no validation count as empty.
            return sb.ToString().Trim().Length != 0; // it has some code
        }

        /// <summary>
        /// Appends code to validate if the provided filter has a dyanmic control info and autofix
        /// based on this strategy.
        /// </summary>
        /// <param name="filter">The filter object from which outputs code to validate.</param>
        /// <param name="sb">The destiny <see cref="StringBuilder"/>.</param>
        public static void AppendFilterValidationAndAutofixCode(this IFilterAttribute filter, StringBuilder sb)
        {
            // Branch order matters. Collection or Multiple filters with dynamic control info go
            // first, single dynamic filters second, and numeric range and slider checks apply only
            // when neither dynamic case matched.
            if ((filter.IsCollection || filter.FilterType == FilterType.Multiple) &&
                filter.IsDynamicControlInfo)
            {
                AppendFilterValidationForCollectionDynamicControlInfo(filter, sb);
            }
            else if (filter.IsDynamicControlInfo)
            {
                AppendFilterValidationForDynamicControlInfo(filter, sb);
            }
            else if (filter.FilterType == FilterType.NumericRange)
            {
                AppendFilterValidationForNumericRange(filter, sb);
            }
            else if (filter.GetControlInfoProperties()?.ControlType == LanviRaControlType_Enum.NumericSliderLanviRa)
            {
                AppendFilterValidationForNumericSlider(filter, sb);
            }

            // This newline is appended even when no branch emitted anything.
            // CanBeValidatedBasedOnControlInfo relies on trimming it away.
            sb.AppendLine();
        }

        /// <summary>
        /// Appends code to validate if the provided filter has a dynamic control info.
        /// </summary>
        /// <param name="filter">The filter object from which outputs code to validate.</param>
        /// <param name="sb">The destiny <see cref="StringBuilder"/>.</param>
        private static void AppendFilterValidationForCollectionDynamicControlInfo(IFilterAttribute filter, StringBuilder sb)
        {
            Attribute itemValue = filter.GetItemValue();
            ControlDataSourceFrom_Enum itemDataSource = filter.GetDataSourceFrom();
            if (itemValue != null && itemDataSource == ControlDataSourceFrom_Enum.Attributes)
            {
                // The current selection is copied to an auxiliary collection and the selected
                // collection is reset. The loop then re-adds only the values that still exist in
                // the source, dropping stale entries.
                sb.AppendLine("&" + filter.GetAuxVariableForCollectionValidationVariableName() + " = &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".Clone()");
                sb.AppendLine("&" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + " = new()");
                sb.AppendLine("For Each");
                ConditionsHelper.AppendConditionsInForEach(sb, ConditionsHelper.GetConditionList(filter.GetControlInfoConditionString()));
                // The attribute-based source keeps selected values that satisfy the control info
                // conditions and appear in the copied selection.
                sb.AppendLine("Where " + itemValue.Name + " in &" + filter.GetAuxVariableForCollectionValidationVariableName());
                sb.AppendLine("&" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".Add(" + itemValue.Name + ")");
                sb.AppendLine("EndFor");
            }
            else if(itemDataSource == ControlDataSourceFrom_Enum.DataProvider)
            {
                sb.AppendLine("&" + filter.GetAuxVariableForCollectionValidationVariableName() + " = &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".Clone()");
                sb.AppendLine("&" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + " = new()");
                DataProvider dataProvider = filter.GetValuesDataProvider();
                string valueToUse = string.Format("{0}({1})", dataProvider.QualifiedName , filter.GetDataProviderParameters()?.Trim() ?? string.Empty);

                if (filter.GetControlType() == LanviRaControlType_Enum.SuggestLanviRa && LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(dataProvider))
                {
                    // A suggest control whose data provider takes suggest parameters is called
                    // with an empty search text, the pending collection, and "0" in place of the
                    // configured parameters, so that exactly the pending values are resolved.
                    valueToUse = string.Format("{0}({1})", dataProvider.QualifiedName, LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(dataProvider, "\"\"", filter.GetAuxVariableForCollectionValidationVariableName(), "0"));
                }

                sb.AppendLine("For &" + filter.GetControlInfoDataProviderItemVariableName() + " in " + valueToUse);
                string valueToCompare = "&" + filter.GetControlInfoDataProviderItemVariableName() + "." + filter.GetDataProviderItemValue();

                if (LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT((LanviRaControlType_Enum?)(filter.GetControlType())) && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(dataProvider))
                {
                    // For extended control output the item value is parsed into the
                    // CheckControlValue variable, so the comparison uses the filter's own type
                    // rather than the item's string value.
                    valueToCompare = "&" + filter.CheckControlValueVariableName;
                    sb.AppendLine(valueToCompare + ".FromString(&" + filter.GetControlInfoDataProviderItemVariableName() + ".value.Trim()) ");
                }

                // The "not in" test keeps the rebuilt selection free of duplicates when the data
                // provider returns the same value more than once.
                sb.AppendLine("If " + valueToCompare + " in &" + filter.GetAuxVariableForCollectionValidationVariableName() + " and not " + valueToCompare + " in &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName());
                sb.AppendLine("&" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".Add(" + valueToCompare + ")");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Appends code to validate if the provided filter has a dynamic control info.
        /// </summary>
        /// <param name="filter">The filter object from which outputs code to validate.</param>
        /// <param name="sb">The destiny <see cref="StringBuilder"/>.</param>
        private static void AppendFilterValidationForNumericSlider(IFilterAttribute filter, StringBuilder sb)
        {
            var controlInfo = filter.GetControlInfoProperties();
            // The generated code clamps the slider value to [min, max]. For example, with min 0
            // and max 100, a value of 150 becomes 100 and -5 becomes 0.
            sb.AppendLine("&" + filter.Name + " = iif(&" + filter.Name + " < " + controlInfo.NumericControlTypeMinValue + ", " + controlInfo.NumericControlTypeMinValue + ", iif(&" + filter.Name + " > " + controlInfo.NumericControlTypeMaxValue + ", " + controlInfo.NumericControlTypeMaxValue + ", &" + filter.Name + "))");
        }

        /// <summary>
        /// Appends code to validate if the provided filter has a dynamic control info.
        /// </summary>
        /// <param name="filter">The filter object from which outputs code to validate.</param>
        /// <param name="sb">The destiny <see cref="StringBuilder"/>.</param>
        private static void AppendFilterValidationForNumericRange(IFilterAttribute filter, StringBuilder sb)
        {
            if (filter.NumericRangeManualInputType == ManualInputType_Enum.Slider)
            {
                // Generated From value: below the minimum clamps to the minimum. Above the maximum
                // it is also set to the minimum, not the maximum.
                sb.AppendLine("&" + filter.GetRangeFromVariableName() + " = iif(&" + filter.GetRangeFromVariableName() + " < " + filter.NumericRangeSliderMinimum + ", " + filter.NumericRangeSliderMinimum + ", iif(&" + filter.GetRangeFromVariableName() + " > " + filter.NumericRangeSliderMaximum + ", " + filter.NumericRangeSliderMinimum + ", &" + filter.GetRangeFromVariableName() + "))");
                // Generated To value: above the maximum clamps to the maximum. Below the minimum
                // it is also set to the maximum. For example, with min 0 and max 100, a To of -3
                // becomes 100.
                sb.AppendLine("&" + filter.GetRangeToVariableName() + " = iif(&" + filter.GetRangeToVariableName() + " > " + filter.NumericRangeSliderMaximum + ", " + filter.NumericRangeSliderMaximum + ", iif(&" + filter.GetRangeToVariableName() + " < " + filter.NumericRangeSliderMinimum + ", " + filter.NumericRangeSliderMaximum + ", &" + filter.GetRangeToVariableName() + "))");
            }
        }

        /// <summary>
        /// Appends code to validate if the provided filter has a dynamic control info.
        /// </summary>
        /// <param name="filter">The filter object from which outputs code to validate.</param>
        /// <param name="sb">The destiny <see cref="StringBuilder"/>.</param>
        private static void AppendFilterValidationForDynamicControlInfo(IFilterAttribute filter, StringBuilder sb)
        {
            Attribute itemValue = filter.GetItemValue();
            Attribute itemDescription = filter.GetItemDescription();
            ControlDataSourceFrom_Enum itemDataSource = filter.GetDataSourceFrom();

            if (itemDataSource == ControlDataSourceFrom_Enum.Attributes)
            {
                sb.AppendLine("For Each");
                ConditionsHelper.AppendConditionsInForEach(sb, ConditionsHelper.GetConditionList(filter.GetControlInfoConditionString()));
                // If the entered value matches a row allowed by the conditions, the loop exits and
                // keeps it. When None handles a value that no longer exists.
                sb.AppendLine("Where " + itemValue.Name + " = &" + filter.Name);
                sb.AppendLine("exit");
                sb.AppendLine("When None");
                // With an empty item, an unmatched value is cleared. Without one, it falls back to
                // the first allowed row, ordered by description when SortDescriptions is set, and
                // is emptied only if no row exists at all.
                if (filter.HasEmptyItem())
                {
                    sb.AppendLine("&" + filter.Name + ".SetEmpty()");
                }
                else
                {
                    sb.AppendLine("For Each");
                    if (filter.GetControlInfoProperties()?.SortDescriptions ?? false)
                        sb.AppendLine("order " + (itemDescription?.Name ?? itemValue.Name));
                    ConditionsHelper.AppendConditionsInForEach(sb, ConditionsHelper.GetConditionList(filter.GetControlInfoConditionString()));
                    sb.AppendLine("&" + filter.Name + " = " + itemValue.Name);
                    sb.AppendLine("exit");
                    sb.AppendLine("When None");
                    sb.AppendLine("&" + filter.Name + ".SetEmpty()");
                    sb.AppendLine("EndFor");
                }
                sb.AppendLine("EndFor");
            }
            else if(itemDataSource == ControlDataSourceFrom_Enum.DataProvider)
            {
                DataProvider dataProvider = filter.GetValuesDataProvider();
                // The entered value is saved to the auxiliary variable and the filter is cleared.
                // It is restored only when the data provider returns a matching item, and the
                // auxiliary is emptied afterwards.
                sb.AppendLine("&" + filter.GetAuxVariableForValidationVariableName() + " = &" + filter.Name);
                sb.AppendLine("&" + filter.Name + ".SetEmpty()");
                string valueToUse = string.Format("{0}.Udp({1})", dataProvider.QualifiedName, filter.GetDataProviderParameters()?.Trim() ?? string.Empty);
                string valueToCompare = "&" + filter.GetControlInfoDataProviderItemVariableName() + "." + filter.GetDataProviderItemValue() + " = &" + filter.GetAuxVariableForValidationVariableName();

                if (filter.GetControlType() == LanviRaControlType_Enum.SuggestLanviRa && LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(dataProvider))
                {
                    sb.AppendLine("&" + filter.GetSuggestPendingValuesVariableName() + " = new()");
                    sb.AppendLine("&" + filter.GetSuggestPendingValuesVariableName() + ".Add(&" + filter.GetAuxVariableForValidationVariableName() + ")");
                    valueToUse = string.Format("{0}.Udp({1})", dataProvider.QualifiedName, LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(dataProvider, "\"\"", filter.GetSuggestPendingValuesVariableName(), "0"));
                }

                if (LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT((LanviRaControlType_Enum?)(filter.GetControlType())) && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(dataProvider))
                {
                    // Extended control SDT items are compared by trimmed text, because their value
                    // is held as a string.
                    valueToCompare = "&" + filter.GetControlInfoDataProviderItemVariableName() + ".value.ToString().Trim() = &" + filter.GetAuxVariableForValidationVariableName() + ".ToString().Trim()";
                }

                sb.AppendLine("For &" + filter.GetControlInfoDataProviderItemVariableName() + " in " + valueToUse);
                sb.AppendLine("If " + valueToCompare);
                sb.AppendLine("&" + filter.Name + " = &" + filter.GetAuxVariableForValidationVariableName());
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("&" + filter.GetAuxVariableForValidationVariableName() + ".SetEmpty()");
            }
        }

        /// <summary>
        /// Appends the code to fill the SDT Values for K2PApi offers, for a single filter instance.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <param name="sb">The <see cref="StringBuilder"/> where the code will be appended.</param>
        public static void AppendFilterValueSDTLoadCode(this IFilterAttribute filter, StringBuilder sb)
        {
            KBModel model = filter.Model;

            // Filters set to Never in the summary emit no code at all.
            if (filter.IncludeInFilterSummary == PropertyDefinitions.FilterAttribute.IncludeInFilterSummary.Never)
                return;

            // Collection filters take the multiple-values path regardless of FilterType. The
            // switch is reached only for non-collection filters, and types not listed in it emit
            // nothing.
            if(filter.IsCollection)
            {
                AppendMultipleFilterValueSDTLoadCode(filter, sb);
                return;
            }

            switch (filter.FilterType)
            {
                case FilterType.Standard:
                case FilterType.StringSearch:
                    AppendStandardFilterValueSDTLoadCode(filter, model, sb);
                    break;
                case FilterType.DateRange:
                    AppendDateRangeFilterValueSDTLoadCode(filter, sb);
                    break;
                case FilterType.Multiple:
                    AppendMultipleFilterValueSDTLoadCode(filter, sb);
                    break;
                case FilterType.NumericRange:
                    AppendNumericRangeFilterValueSDTLoadCode(filter, sb);
                    break;
            }
        }

        /// <summary>
        /// Returns true if the <paramref name="filter"/> has a based on with attribute domain for enumerated values
        /// </summary>
        /// <param name="filter">The <see cref="IFilterAttribute"/>.</param>
        /// <returns>True when the type of the filter is an enumerated domain.</returns>
        public static bool IsBasedOnEnumeratedDomain(IFilterAttribute filter)
        {
            return EDBTypeHelper.IsBasedOnEnumeratedDomain(filter.BasedOn);
        }

        /// <summary>
        /// Appends the code to fill the SDT Values for K2PApi offers, for a single filter instance.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <param name="model">The <see cref="KBModel"/>.</param>
        /// <param name="sb">The <see cref="StringBuilder"/> where the code will be appended.</param>
        private static void AppendStandardFilterValueSDTLoadCode(IFilterAttribute filter, KBModel model,
                                                                 StringBuilder sb)
        {
            string sdtVariable = filter.GetSELDAZOFilterValuesSDTVariableName();
            string sdtVariableItem = filter.GetSELDAZOFilterValuesSDTItem();
            // The summary entry is added only when the filter has a value, so an empty filter
            // never shows in the summary.
            sb.AppendLine("If not &" + filter.Name + ".IsEmpty()");
            sb.AppendLine("&" + sdtVariableItem + " = new()");
            sb.AppendLine("&" + sdtVariableItem + ".Name = !\"" + filter.Name + "\"");
            sb.AppendLine("&" + sdtVariableItem + ".Description = " + filter.CaptionExpression);
            sb.AppendLine($"&{sdtVariableItem}.CanBeDeleted = {IsDeletableByUser(filter)}");
            sb.AppendLine("&" + sdtVariableItem + ".Type = SELDAZOFilterType.Standard");
            var controlInfo = filter.ControlInfo;

            sb.AppendLine("&" + sdtVariableItem + ".Value = &" + filter.Name + ".ToString()");
            // Checkbox booleans appear only when non-empty, so the configured checked text is used
            // as the fixed description.
            if(filter.GetControlType() == LanviRaControlType_Enum.CheckBox && filter.TypedObject.Type == eDBType.BOOLEAN)
            {
                // Use user's setting
                SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
                sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = \"" + settings.GetPropertyValue<string>("CheckBoxCheckedDescription") + "\"");
            }

            else if (IsBasedOnEnumeratedDomain(filter))
            {
                // Use the enumerated description for this attribute column id.
                sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = &" + filter.Name + ".EnumerationDescription()");
            }
            else
            {
                Attribute valueAttribute = filter.GetItemValue();
                Attribute descriptionAttribute = filter.GetItemDescription();
                // A table lookup is used only when both value and description attributes exist and
                // the source is not a data provider. Data-provider sources fall through to the
                // chain below.
                if (descriptionAttribute != null && 
                    valueAttribute != null &&
                    !(filter.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider))
                {
                    // Try to load a description if we have Control Info properties.

                    sb.AppendLine("For Each");
                    ConditionsHelper.AppendConditionsInForEach(sb, ConditionsHelper.GetConditionList(filter.GetControlInfoConditionString()));
                    sb.AppendLine("Where " + valueAttribute.Name + " = &" + filter.Name);
                    sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = " + descriptionAttribute.Name + ".ToString()");
                    sb.AppendLine("exit");
                    sb.AppendLine("EndFor");
                }
                else
                {
                    // This is the first match in a chain of fallbacks. A suggest control with
                    // extended SDT output and suggest parameters resolves its description through
                    // a one-element pending collection.
                    if (controlInfo?.ControlType == LanviRaControlType_Enum.SuggestLanviRa
                        && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(controlInfo?.ValuesDataProvider.GetKBObject(model) as DataProvider)
                        && LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(controlInfo?.ValuesDataProvider.GetKBObject(model) as DataProvider))
                    {
                        var dp = filter.GetValuesDataProvider();
                        sb.AppendLine("&" + filter.GetSuggestPendingValuesVariableName() + " = new()");
                        sb.AppendLine("&" + filter.GetSuggestPendingValuesVariableName() + ".Add(&" + filter.Name + ")");
                        sb.AppendLine(string.Format("&{0}.ValueDescription = {1}({2}.Udp({3}), &{4}.ToString())",
                            sdtVariableItem,
                            "K2BT_GetValueFromExtendedControlValuesSDT",
                            dp.QualifiedName,
                            LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(dp, "\"\"",
                            filter.GetSuggestPendingValuesVariableName(),
                            "0"),
                            filter.Name));
                    }
                    else if (LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT(controlInfo?.ControlType)
                        && LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(controlInfo?.ValuesDataProvider.GetKBObject(model) as DataProvider))
                    {
                        DataProvider dataProvider = filter.GetValuesDataProvider();
                        var dataProviderParameters = filter.GetDataProviderParameters();
                        dataProviderParameters = dataProviderParameters?.Trim() ?? string.Empty;

                        sb.AppendLine(string.Format("&{0}.ValueDescription = {1}({2}.Udp({3}), &{4}.ToString())",
                                                                sdtVariableItem,
                                                                "K2BT_GetValueFromExtendedControlValuesSDT",
                                                                dataProvider.QualifiedName,
                                                                dataProviderParameters,
                                                                filter.Name));
                    }
                    else if (controlInfo?.ControlType == LanviRaControlType_Enum.ColorOptionPickerLanviRa)
                    {
                        var colorOptions = filter.GetColorOptionsDefinitionDataprovider();
                        var colorOptionsParams = filter.GetColorOptionsDefinitionDataproviderParameters();
                        sb.AppendLine(string.Format("&{0}.ValueDescription = {1}({2}.Udp({3}), &{4}.ToString())",
                                                                    sdtVariableItem,
                                                                    "LanviRa.ControlTypes.ColorOptionPicker.GetColorDescription",
                                                                    colorOptions.QualifiedName,
                                                                    colorOptionsParams,
                                                                    filter.Name));
                    }
                    else if (filter.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
                    {
                        string valueProperty = filter.GetDataProviderItemValue();
                        string descriptionProperty = filter.GetDataProviderItemDescription();
                        DataProvider dataProvider = filter.GetValuesDataProvider();
                        var dataProviderParameters = filter.GetDataProviderParameters();
                        dataProviderParameters = dataProviderParameters?.Trim() ?? string.Empty;

                        object item = filter.GetControlInfoDataProviderItemVariableName();
                        sb.AppendLine($"For &{item} in {dataProvider.QualifiedName}.Udp({dataProviderParameters})");
                        sb.AppendLine($"If &{item}.{valueProperty} = &{filter.Name}");
                        sb.AppendLine($"&{sdtVariableItem}.ValueDescription = &{item}.{descriptionProperty}.ToString()");
                        sb.AppendLine("Exit");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndFor");
                    }
                    else if (filter.FilterHasControlInfoValues())
                    {
                        sb.AppendLine("Do Case");
                        // Each configured control info pair is matched on the trimmed string
                        // value. The pair's Key becomes the description and its Value is compared.
                        // A value with no matching case leaves ValueDescription unset.
                        foreach (var v in controlInfo.Values.Data)
                        {
                            sb.AppendLine("Case &" + sdtVariableItem + ".Value.Trim() = \"" + v.Value + "\"");
                            sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = \"" + v.Key + "\"");
                        }
                        sb.AppendLine("EndCase");
                    }
                    else if (Helpers.Helpers.Item.HasTrueAndFalseValue(filter.BasedOn as ITypedObject, out var trueValue, out _))
                    {
                        sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = \"" + trueValue + "\"");
                    }
                    else if (controlInfo?.ControlType == LanviRaControlType_Enum.None)
                    {
                        sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = &" + filter.Name + ".Text");
                    }
                    else
                    {
                        // This is the last fallback: the formatted value itself becomes the
                        // description.
                        sb.AppendLine("&" + sdtVariableItem + ".ValueDescription = &" + filter.Name + ".ToFormattedString()");
                    }
                }
            }
            sb.AppendLine("&" + sdtVariable + ".Add(&" + sdtVariableItem + ")");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Appends the code to fill the SDT Values for K2PApi offers, for a single filter instance.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <param name="sb">The <see cref="StringBuilder"/> where the code will be appended.</param>
        private static void AppendDateRangeFilterValueSDTLoadCode(IFilterAttribute filter, StringBuilder sb)
        {
            string sdtVariable = filter.GetSELDAZOFilterValuesSDTVariableName();
            string sdtVariableItem = filter.GetSELDAZOFilterValuesSDTItem();

            if (filter.DateRangeType == DateRangeType_Enum.Semantic || filter.DateRangeType == DateRangeType_Enum.DynamicRangeSet)
            {
                // Semantic and dynamic-set ranges are tested on their selector variable, treating
                // the LanviRaDateRangeEmpty option as no value. Manual ranges are tested on
                // whether either bound is set.
                sb.AppendLine("If not (&" + filter.GetDateRangeVariableName() + ".IsEmpty()" + 
                    " or &" + filter.GetDateRangeVariableName() + " = !\"LanviRaDateRangeEmpty\")");
            }
            else
            {
                sb.AppendLine("If not &" + filter.GetRangeFromVariableName() + ".IsEmpty() or not &" + filter.GetRangeToVariableName() + ".IsEmpty()");
            }

            sb.AppendLine("&" + sdtVariableItem + " = new()");
            sb.AppendLine("&" + sdtVariableItem + ".Name = !\"" + filter.Name + "\"");
            sb.AppendLine("&" + sdtVariableItem + ".Description = " + filter.CaptionExpression);
            sb.AppendLine($"&{sdtVariableItem}.CanBeDeleted = {IsDeletableByUser(filter)}");
            var type = filter.BasedOn as ITypedObject;
            // DateTimeRange is used only for a DATETIME base with effective DateTime granularity.
            // Every other case reports a plain DateRange.
            if (type.Type == eDBType.DATETIME && filter.GetEffectiveDateTimeFilterGranularity() == DateTimeFilterGranularity_Enum.DateTime )
                sb.AppendLine("&" + sdtVariableItem + ".Type = SELDAZOFilterType.DateTimeRange");
            else
                sb.AppendLine("&" + sdtVariableItem + ".Type = SELDAZOFilterType.DateRange");

            if (filter.DateRangeType == DateRangeType_Enum.Semantic || filter.DateRangeType == DateRangeType_Enum.DynamicRangeSet)
            {
                // We should generate the filter's description from a semantic value.
                if (filter.DateRangeType == DateRangeType_Enum.Semantic  || filter.DateRangeIncludeManualOption )
                    sb.AppendLine("Do Case");

                if (filter.DateRangeIncludeManualOption)
                {
                    // First case is always manual input.
                    sb.AppendLine("Case &" + filter.GetDateRangeVariableName() + " = !\"LanviRaDateRangeManual\"");
                    sb.AppendLine("&" + sdtVariableItem + ".SemanticDateRangeValue = !\"LanviRaDateRangeManual\"");
                }

                if (filter.DateRangeType == DateRangeType_Enum.Semantic)
                {
                    // Add individual cases for each filter semantic value.
                    foreach(SemanticDateRange item in filter.GetSemanticDateRanges())
                    {
                        sb.AppendLine("Case &" + filter.GetDateRangeVariableName() + " = !\"" + item.InternalName + "\"");
                        sb.AppendLine("&" + sdtVariableItem + ".SemanticDateRangeValue = " + item.DescriptionExpression);
                    }
                }
                else if(filter.DateRangeType == DateRangeType_Enum.DynamicRangeSet)
                {
                    // Use the dynamic data provider
                    if (filter.DateRangeIncludeManualOption) 
                        sb.AppendLine("Otherwise");
                    sb.AppendLine("&" + filter.GetRangeSetDefinitionVariableName() + " = " + filter.DateRangeSetProvider.GetFullQualifiedName(filter.Model) + "()");
                    sb.AppendLine("For &" + filter.GetRangeSetItemVariableName() + " in &" + filter.GetRangeSetDefinitionVariableName() + ".Items");
                    sb.AppendLine("If &" + filter.GetRangeSetItemVariableName() + ".Code = &" + filter.GetDateRangeVariableName());
                    sb.AppendLine("&" + sdtVariableItem + ".SemanticDateRangeValue = &" + filter.GetRangeSetItemVariableName() + ".Description");
                    sb.AppendLine("Exit");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                }

                if (filter.DateRangeType == DateRangeType_Enum.Semantic || filter.DateRangeIncludeManualOption)
                    sb.AppendLine("EndCase");
            }
            else
            {
                sb.AppendLine("&" + sdtVariableItem + ".SemanticDateRangeValue = !\"LanviRaDateRangeManual\"");
            }

            // Bounds are copied in every branch, including semantic ones, so the summary always
            // carries the resolved From and To dates.
            sb.AppendLine("&" + sdtVariableItem + ".DateRangeFromValue = &" + filter.GetRangeFromVariableName());
            sb.AppendLine("&" + sdtVariableItem + ".DateRangeToValue = &" + filter.GetRangeToVariableName());
            sb.AppendLine("&" + sdtVariable + ".Add(&" + sdtVariableItem + ")");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Appends the code to fill the SDT Values for K2PApi offers, for a single filter instance.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <param name="sb">The <see cref="StringBuilder"/> where the code will be appended.</param>
        private static void AppendMultipleFilterValueSDTLoadCode(IFilterAttribute filter, StringBuilder sb)
        {
            var model = filter.Model;
            var controlInfo = filter.ControlInfo;

            string sdtVariable = filter.GetSELDAZOFilterValuesSDTVariableName();
            string sdtVariableItem = filter.GetSELDAZOFilterValuesSDTItem();
            string variableMultipleFilterValueDescription = filter.GetMultipleFilterItemVariableName();

            // An entry is added only when at least one item is selected.
            sb.AppendLine("If &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName() + ".Count > 0");
            sb.AppendLine("&" + sdtVariableItem + " = new()");
            sb.AppendLine("&" + sdtVariableItem + ".Name = !\"" + filter.Name + "\"");
            sb.AppendLine("&" + sdtVariableItem + ".Description = " + filter.CaptionExpression);
            sb.AppendLine($"&{sdtVariableItem}.CanBeDeleted = {IsDeletableByUser(filter)}");
            sb.AppendLine("&" + sdtVariableItem + ".Type = SELDAZOFilterType.Multiple");
            sb.AppendLine("For &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + " in &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName());
            sb.AppendLine("&" + variableMultipleFilterValueDescription + " = new()");
            sb.AppendLine("&" + variableMultipleFilterValueDescription + ".ItemValue = &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + ".ToString()");

            Attribute itemValue = filter.GetItemValue();
            Attribute itemDescription = filter.GetItemDescription();

            if(IsBasedOnEnumeratedDomain(filter))
            {
                // Use the enumerated description for this attribute column id.
                sb.AppendLine("&" + variableMultipleFilterValueDescription + ".ItemDescription = &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + ".EnumerationDescription()");
            }
            else if (itemDescription != null && 
                        itemValue != null && 
                        !(filter.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider))
            {
                // Try to load a description if we have Control Info properties.

                sb.AppendLine("For Each");
                ConditionsHelper.AppendConditionsInForEach(sb, ConditionsHelper.GetConditionList(filter.GetControlInfoConditionString()));
                sb.AppendLine("Where " + itemValue.Name + " = &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName());
                sb.AppendLine("&" + variableMultipleFilterValueDescription + ".ItemDescription = " + itemDescription.Name + ".ToString()");
                sb.AppendLine("exit");
                sb.AppendLine("EndFor");
            }
            else
            {
                // For data-provider sources, descriptions are left blank here and filled after the
                // loop by matching against the provider output.
                if (filter.GetDataSourceFrom() != ControlDataSourceFrom_Enum.DataProvider)
                {
                    sb.AppendLine("&" + variableMultipleFilterValueDescription + ".ItemDescription = &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + ".ToString()");
                }
            }

            sb.AppendLine("&" + sdtVariableItem + ".MultipleValues.Add(&" + variableMultipleFilterValueDescription + ")");
            sb.AppendLine("EndFor");

            if (filter.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
            {
                DataProvider dataProvider = filter.GetValuesDataProvider();
                var dataProviderParameters = filter.GetDataProviderParameters();
                dataProviderParameters = dataProviderParameters?.Trim() ?? string.Empty;
                string valueProperty = filter.GetDataProviderItemValue();
                string descriptionProperty = filter.GetDataProviderItemDescription();

                if (LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT(controlInfo?.ControlType) &&
                    LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(controlInfo?.ValuesDataProvider.GetKBObject(model) as DataProvider))
                {
                    // Use K2BT_GetCollectionDescriptionsFromExtendedControlValuesSDT.

                    if (controlInfo != null && controlInfo.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
                    {
                        if (LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(controlInfo?.ValuesDataProvider.GetKBObject(model) as DataProvider))
                        {
                            if (LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(controlInfo?.ValuesDataProvider.GetKBObject(model) as DataProvider))
                            {
                                // For a suggest control, the pending collection is cloned from the
                                // filter variable, and the provider parameters are replaced with
                                // the suggest form: an empty search text, the pending values, and
                                // "0".
                                sb.AppendLine("&" + filter.GetSuggestPendingValuesVariableName() + " = &" + filter.Name + ".Clone()");
                                dataProviderParameters = LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(dataProvider, "!\"\"",
                                                                            filter.GetSuggestPendingValuesVariableName(),
                                                                            "0");
                            }
                        }
                    }

                    sb.AppendLine(string.Format(@"{0}.Call({1}.Udp({2}), &{3}.MultipleValues)",
                                                                "K2BT_GetCollectionDescriptionsFromExtendedControlValuesSDT",
                                                                dataProvider.QualifiedName,
                                                                dataProviderParameters,
                                                                sdtVariableItem));
                }
                else
                {
                    // Use For loop to iterate both data provider output and multivalues collection to assign descriptions.

                    sb.AppendLine(@"For &" + filter.GetControlInfoDataProviderItemVariableName() + " in " +
                                                                        dataProvider.QualifiedName + ".Udp(" + dataProviderParameters + ")");
                    sb.AppendLine("For &" + variableMultipleFilterValueDescription + " in &" + sdtVariableItem + ".MultipleValues");
                    // Provider values and selected values are compared as trimmed strings, because
                    // ItemValue was stored with ToString.
                    sb.AppendLine("If &" + filter.GetControlInfoDataProviderItemVariableName() + "." + valueProperty + ".ToString().Trim() = &" + variableMultipleFilterValueDescription + ".ItemValue.ToString().Trim()");
                    sb.AppendLine("&" + variableMultipleFilterValueDescription + ".ItemDescription = &" + filter.GetControlInfoDataProviderItemVariableName() + "." + descriptionProperty + ".ToString().Trim()");
                    sb.AppendLine("Exit");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                    sb.AppendLine("EndFor");
                }
            }
            sb.AppendLine("&" + sdtVariable + ".Add(&" + sdtVariableItem + ")");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Appends the code to fill the SDT Values for K2PApi offers, for a single filter instance.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <param name="sb">The <see cref="StringBuilder"/> where the code will be appended.</param>
        private static void AppendNumericRangeFilterValueSDTLoadCode(IFilterAttribute filter, StringBuilder sb)
        {
            string sdtVariable = filter.GetSELDAZOFilterValuesSDTVariableName();
            string sdtVariableItem = filter.GetSELDAZOFilterValuesSDTItem();

            if (filter.NumericRangeType == NumericRangeType_Enum.DynamicRangeSet)
            {
                // A dynamic-set numeric range is tested on its selector variable, treating
                // LanviRaNumericRangeEmpty as no value. Other numeric ranges are tested on
                // whether either bound is set.
                sb.AppendLine("If not (&" + filter.GetNumericRangeVariableName() + ".IsEmpty()" +
                    " or &" + filter.GetNumericRangeVariableName() + " = !\"LanviRaNumericRangeEmpty\")");
            }
            else
            {
                sb.AppendLine("If not &" + filter.GetRangeFromVariableName() + ".IsEmpty() or not &" + filter.GetRangeToVariableName() + ".IsEmpty()");
            }

            sb.AppendLine("&" + sdtVariableItem + " = new()");
            sb.AppendLine("&" + sdtVariableItem + ".Name = !\"" + filter.Name + "\"");
            sb.AppendLine("&" + sdtVariableItem + ".Description = " + filter.CaptionExpression);
            sb.AppendLine($"&{sdtVariableItem}.CanBeDeleted = {IsDeletableByUser(filter)}");
            sb.AppendLine("&" + sdtVariableItem + ".Type = SELDAZOFilterType.NumericRange");
            
            if (filter.NumericRangeType == NumericRangeType_Enum.DynamicRangeSet)
            {
                // We should generate the filter's description from a given value, but we are using a data provider
                // to theoretically assign the values.

                if (filter.NumericRangeIncludeManualOption)
                {
                    // The manual option is checked with If/Else before the provider lookup, so a
                    // manual choice never searches the range set.
                    sb.AppendLine("If &" + filter.GetNumericRangeVariableName() + " = !\"LanviRaNumericRangeManual\"");
                    // First case is always manual input.

                    sb.AppendLine("&" + sdtVariableItem + ".SemanticNumericRangeValue = !\"LanviRaNumericRangeManual\"");
                    sb.AppendLine("Else");
                }

                object item = filter.GetRangeSetItemVariableName();

                sb.AppendLine($"For &{item} in {filter.NumericRangeSetProvider.QualifiedName}()");
                
                sb.AppendLine($"If &{item}.Code = &{filter.GetNumericRangeVariableName()}");
                sb.AppendLine($"&{sdtVariableItem}.SemanticNumericRangeValue = &{item}.Description");
                sb.AppendLine("Exit");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");

                if (filter.NumericRangeIncludeManualOption)
                    sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("&" + sdtVariableItem + ".SemanticNumericRangeValue = !\"LanviRaNumericRangeManual\"");
            }

            // Bounds are stored as formatted strings, unlike date ranges, which copy the typed
            // values.
            sb.AppendLine("&" + sdtVariableItem + ".NumericRangeFromValue = &" + filter.GetRangeFromVariableName()  + ".ToFormattedString()");
            sb.AppendLine("&" + sdtVariableItem + ".NumericRangeToValue = &" + filter.GetRangeToVariableName() + ".ToFormattedString()");
            sb.AppendLine("&" + sdtVariable + ".Add(&" + sdtVariableItem + ")");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Indicates if the filter can be removed by the user (i.e. in the greeting).
        /// </summary>
        /// <param name="filter">The filter attribute informations.</param>
        /// <returns>
        /// True if it can.
        /// </returns>
        public static bool IsDeletableByUser(IFilterAttribute filter) {

            // Read-only takes precedence over everything else: a read-only filter is never
            // removable, even when it is a collection.
            if (filter.Readonly)
                return false;

            if (filter.IsCollection) 
                return true;

            switch (filter.FilterType)
            {
                case FilterType.Standard:
                case FilterType.StringSearch:
                    IControlInfo controlInfo = filter.ControlInfo;
                    // A standard or string-search filter is removable when it has no control info,
                    // when its control type does not support an empty item, or when the empty item
                    // is enabled. Otherwise removing it would leave a value the control cannot
                    // show as empty.
                    return controlInfo == null ||
                           !PropertyDefinitions.ControlInfo.EmptyItemProperty.SupportingControlTypes.Contains(filter.GetControlType()) ||
                           controlInfo.EmptyItem;
                case FilterType.DateRange:
                    // A semantic date range can be removed only if it offers an empty item. Manual
                    // and dynamic-set date ranges are always removable.
                    return filter.DateRangeType != DateRangeType_Enum.Semantic || filter.DateRangeEmptyItem;
                case FilterType.NumericRange:
                    // Only a dynamic-range-set numeric filter depends on its empty-item setting.
                    // Every other numeric range is removable.
                    return filter.NumericRangeType != NumericRangeType_Enum.DynamicRangeSet || filter.NumericRangeIncludeEmptyItem;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Generates a string that evaluates the required Caption for the filter caption.
        /// </summary>
        /// <param name="controlType">Indicates which type of label does the filter has.</param>
        /// <param name="descriptionValue">The filter's calculated description value.</param>
        /// <param name="captionControlName">The Dynamic Caption variable control name used, if any</param>
        /// <param name="isAdvancedFilter">True if the filter is an advanced filter outside the default filter collection.</param>
        /// <param name="isVisible">Indicates wheter the filter is visible on the web form.</param>
        /// <returns></returns>
        public static string CaptionExpression(LanviRaControlType_Enum controlType, string descriptionValue, string captionControlName, bool isAdvancedFilter, 
                                               bool isVisible)
        {
            
            // The caption control's runtime Caption is used only when SetCaption agrees; otherwise
            // the computed description is emitted as a delimited literal, so a filter with no
            // caption control always gets fixed text in the generated code.
            if (SetCaption(controlType, descriptionValue, captionControlName, isAdvancedFilter, isVisible))
                return captionControlName + ".Caption";
            return descriptionValue.DelimitText();
        }

        /// <summary>
        /// Indicates if the filter will have a caption on the template.
        /// </summary>
        /// <param name="controlType">Indicates which type of label does the filter has.</param>
        /// <param name="descriptionValue">The filter's calculated description value.</param>
        /// <param name="captionControlName">The Dynamic Caption variable control name used, if any</param>
        /// <param name="isAdvancedFilter">True if the filter is an advanced filter outside the default filter collection.</param>
        /// <param name="isVisible">Indicates wheter the filter is visible on the web form.</param>
        /// <returns></returns>
        public static bool SetCaption(LanviRaControlType_Enum controlType, string descriptionValue, string captionControlName, bool isAdvancedFilter, 
                                      bool isVisible)
        {
            // A caption is set only when a caption control name is given, the control type is not
            // a user control, the filter is not advanced, and the description is non-empty. Only
            // then does visibility decide. A null or empty description always yields false.
            if(!((captionControlName == null || PropertyDefinitions.ControlInfo.ControlTypeProperty.IsUserControl(controlType)) || isAdvancedFilter) && !string.IsNullOrEmpty(descriptionValue))
            {
                return isVisible;
            }
            return false;
        }


        /// <summary>
        /// Indicates if the checkbox filter will have a caption on the template.
        /// </summary>
        /// <param name="controlType">Indicates which type of label does the filter has.</param>
        /// <param name="descriptionValue">The filter's calculated description value.</param>
        /// <param name="captionControlName">The Dynamic Caption variable control name used, if any</param>
        /// <param name="isAdvancedFilter">True if the filter is an advanced filter outside the default filter collection.</param>
        /// <param name="isVisible">Indicates wheter the filter is visible on the web form.</param>
        /// <returns></returns>
        public static bool SetCheckboxCaption(LanviRaControlType_Enum controlType, string descriptionValue, string captionControlName, bool isAdvancedFilter,
                                      bool isVisible, bool isGeneratingResponsive)
        {
            // All three conditions must hold: the control is a CheckBox, SetCaption returns true,
            // and responsive generation is active. Any one failing returns false.
            return controlType == LanviRaControlType_Enum.CheckBox && SetCaption(controlType, descriptionValue, captionControlName, isAdvancedFilter, isVisible) && isGeneratingResponsive;
        }

        /// <summary>
        /// Gets a variable definition associate to the filter based
        /// on the filter datatype.
        /// </summary>
        /// <param name="f">The filter object.</param>
        /// <param name="variableName">The variable name.</param>
        /// <returns>The variable definition.</returns>
        public static VariableDefinition GetVariableWithFilterDataType(this IFilterAttribute f, string variableName)
        {
            // The variable narrows to DATE only when granularity is Date and the based-on type is
            // DATETIME. Every other combination keeps the based-on typed object. A BasedOn that is
            // not an ITypedObject makes the cast null and the Type access throws.
            if (f.DateTimeFilterGranularity is not DateTimeFilterGranularity_Enum.Date ||
                (f.BasedOn as ITypedObject).Type is not eDBType.DATETIME)
            {
                return new VariableDefinition(variableName, f.BasedOn as ITypedObject);
            }
            
            return new VariableDefinition(variableName, eDBType.DATE);
        }

        /// <summary>
        /// Defines the variable definitions that are filter dependent
        /// for calling the calendar data provider.
        /// </summary>
        /// <param name="f">The filter object.</param>
        /// <returns>The collection of variable definitions.</returns>
        public static IEnumerable<VariableDefinition> GetCalendarDataproviderParametersDefinition(this IFilterAttribute f)
        {
            // A collection filter yields a single collection variable under the filter's own name
            // and stops, whatever its FilterType is.
            if (f.IsCollection)
            {
                yield return new VariableDefinition(f.Name, f.BasedOn as ITypedObject) { IsCollection = true };

                yield break;
            }

            switch (f.FilterType)
            {
                case FilterType.Multiple:
                    yield return new VariableDefinition(f.GetMultipleFilterSelectedItemsCollectionVariableName(), f.BasedOn as ITypedObject) { IsCollection = true };
                    yield break;

                case FilterType.DateRange:
                case FilterType.NumericRange:
                    // Range filters yield the From variable before the To variable, so the data
                    // provider call must list its parameters in that order.
                    yield return f.GetVariableWithFilterDataType(f.GetRangeFromVariableName());
                    yield return f.GetVariableWithFilterDataType(f.GetRangeToVariableName());
                    yield break;

                default:
                    yield return f.GetVariableWithFilterDataType(f.Name);
                    break;
            }
        }
    }
}
