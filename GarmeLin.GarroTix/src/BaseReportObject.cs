/*
 * Builds the shared parts of generated report and export objects for a grid-based pattern
 * instance. It declares the variables those objects need, emits source text for filter
 * descriptions, user events and subroutines, fixed-data loading and runtime column visibility, and
 * lists the items to print. Subclasses decide which events, grid items and fixed-data attributes
 * take part through the abstract predicates, and may add variables and print hooks.
 * DefineVariables registers a &Filter_ description variable for filters whose value needs readable
 * text, and GetFilterDescriptionValue emits the code that assigns that same variable, so the
 * branch conditions in both must stay aligned. Most helpers append to a StringBuilder or variable
 * list passed in by the caller, and the only cached state is the lazily loaded general settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Variables = Artech.Genexus.Common.Helpers.Variables;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Abstract base for report generators over a grid element; concrete subclasses supply
    /// generation flags, the activity type and the inclusion predicates.
    /// </summary>
    public abstract class BaseReportObject : BaseAllObject, IBaseReportHelper
    {
        /// <summary>
        /// Carries the leading ampersand, so the same string serves both as the declared variable
        /// name and as the variable reference in emitted code; a filter named Status yields
        /// &amp;Filter_Status.
        /// </summary>
        protected const String FilterEnumeratedVariablePrefix = "&Filter_";
        /// <summary>
        /// Backing field for GeneralSettings; stays null until the first read.
        /// </summary>
        SELDAZOGeneralSettings m_generalSettings = null;
        /// <summary>
        /// Prefix for the boolean flag that tracks whether an attribute column is shown at run
        /// time; unlike the filter prefix it has no ampersand, which the emitted code adds.
        /// </summary>
        public const String GridColumnVisiblePrefix = "GridColumnVisible_";
        /// <summary>
        /// A separate prefix for variable columns keeps a variable and an attribute that share a
        /// name from producing the same flag name.
        /// </summary>
        public const String GridColumnVisibleVariablePrefix = "GridColumnVisibleVar_";
        #region Properties

        /// <summary>
        /// Assumes the instance element this object was built for implements IGridElement;
        /// otherwise the cast throws an InvalidCastException.
        /// </summary>
        protected IGridElement GridElement { get { return (IGridElement)this._IGarroTixInstanceElement; } }
        protected KBModel Model { get { return GridElement.Instance.Model; } }
        /// <summary>
        /// Loaded once per object from the model and then reused, so later changes to the stored
        /// settings are not seen by this instance.
        /// </summary>
        protected SELDAZOGeneralSettings GeneralSettings
        {
            get
            {
                if (this.m_generalSettings == null)
                {
                    this.m_generalSettings = SELDAZOGeneralSettings.Get(this.Model);
                }
                return this.m_generalSettings;
            }
        }
        /// <summary>
        /// Reads the report entry of the instance's standard actions on every access; nothing is
        /// cached.
        /// </summary>
        protected SettingsReportActionElement ReportSettings
        {
            get
            {
                return _IGarroTixInstanceElement.Instance.Settings.StandardActions.Report;
            }
        }
        public abstract Boolean ShouldBeGenerated { get; }
        public abstract String UserActivityType { get; }

        #endregion
        /// <summary>
        /// Hands the grid element's model, variables, events and rules to the base, so base-class
        /// generation works on the same collections this class later reads through GridElement.
        /// </summary>
        public BaseReportObject(IGridElement gridElement) : base(gridElement.Instance.Model, gridElement, gridElement.Variables, gridElement.Events, gridElement.Rules) { }
        #region Abstract methods
        /// <summary>
        /// Subclasses choose which user events and subroutines are copied into the generated
        /// object; both GetEventCode and AppendUserAllSubroutines consult it.
        /// </summary>
        protected abstract Boolean IncludeEvent(EventElement eventElement);
        /// <summary>
        /// Decides for each grid item whether it appears in ItemsToPrint.
        /// </summary>
        protected abstract Boolean CanPutITypedItem(IStandardGridItem gridItem);
        protected abstract Boolean CanPutITypedItem(IBaseItem typedItem);
        /// <summary>
        /// Gates AppendStartLoadFixedData: when no fixed-data attribute can be printed, no loop
        /// over the fixed-data record is emitted.
        /// </summary>
        protected abstract Boolean CanPutAnyITypedItem(AttributesInFormSectionElement attributesElement);
        #endregion

        /// <summary>
        /// IGridElement to be able to use the extension methods of the interface
        /// </summary>
        public IGridElement IGridElement { get { return this.GridElement; } }
        /// <summary>
        /// Helper for some common code used in the generation of tables and WebPanels/Transactions/WorkWiths/SubWorkWiths
        /// </summary>
        public GarmeLin.SELDAZO.Common.CommonElements.CommonGridGenerationHelper GridGenerationHelper { get { return this.IGridElement.GetGridGenerationHelper(); } }
        public String EntitySecurityName { get { return this.IGridElement.EntitySecurityName; } }
        /// <summary>
        /// For attributes elements we need to obtain the Transaction entity security that uses this attribute
        /// </summary>
        public String RelatedTransactionName { get { return this.IGridElement.RelatedTransactionName; } }
        #region Implementation IBaseHelper
        /// <summary>
        /// Fixed logging answers: no value, the perspective-action default items, an empty item
        /// collection and a null class.
        /// </summary>
        public override ActivityLogValue ActivityLogValue { get { return ActivityLogValue.None; } }
        public override ActivityLogDefaultItems ActivityLogDefaultItems { get { return ActivityLogDefaultItems.PerspectiveActionExecution; } }
        public override ActivityLogItemsCollection ActivityLogItemsCollection { get { return ActivityLogItemsCollection.Empty; } }

        public override String ActivityLogClass { get { return null; } }

        #endregion

        #region Implementation of the IBaseReportHelper interface

        /// <summary>
        /// Falls back to the grid's activity list when the subclass's activity type is null, empty
        /// or whitespace; otherwise the subclass value wins.
        /// </summary>
        public String UserActivityName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.UserActivityType))
                {
                    return this.GridElement.UserActivityList;
                }
                else
                {
                    return this.UserActivityType;
                }
            }
        }

        /// <summary>
        /// Qualifies GeneratedObjectName with the module of the instance's parent object through
        /// the shared module helper.
        /// </summary>
        public String GeneratedQualifiedName()
        {
            return Jalnora.SELDAZO.Common.Helpers.ModuleHelper.GetQualifiedName(this.IGridElement.Instance.ParentObject, this.GeneratedObjectName);
        }

        /// <summary>
        /// Returns the same literal text for every report; nothing is looked up in the model.
        /// </summary>
        public String ObjectActivity
        {
            get
            {
                return "K2BStandardActivityType.List";
            }
        }

        /// <summary>
        /// The default of null means no layout procedure; subclasses override it to supply one.
        /// </summary>
        public virtual Artech.Genexus.Common.Objects.Procedure LayoutProcedure
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Defaults to the grid element's description.
        /// </summary>
        public virtual String ReportTitle
        {
            get
            {
                return this.GridElement.Description;
            }
        }

        /// <summary>
        /// Method added to be able to define specific variables in the childs. Method called from DefineVariables override.
        /// </summary>
        protected virtual void DefineSpecificVariableSecondsChilds(IDictionary<String, String> varDefinitions) { }

        // Every report and export loops over its rows, with no extra row condition.
        public virtual bool GenerateForEach()
        {
            return true;
        }

        public virtual string GetLoadRowCondition()
        {
            return null;
        }

        /// <summary>
        /// Fills the name-to-definition dictionary in a fixed order: the base set, then grid
        /// attributes, filters, orders and fixed-data attributes, then one description variable per
        /// qualifying filter, then child-specific variables and finally aggregates. Each collection
        /// is checked for null first because a grid may lack filters, orders or fixed data.
        /// </summary>
        protected override void DefineVariables(IDictionary<String, String> varDefinitions)
        {
            base.DefineVariables(varDefinitions);

            if (this.GridElement.Attributes != null)
            {
                this.GridElement.Attributes.DefineVariablesInGridView(varDefinitions, false, false);
            }
            if (this.GridElement.Filter != null)
            {
                this.GridElement.Filter.DefineVariables(varDefinitions, false);
            }
            if (this.GridElement.Orders != null)
            {
                this.GridElement.Orders.DefineVariables(varDefinitions, false, false);
            }
            if (this.GridElement.RelatedFixedData != null)
            {
                this.GridElement.RelatedFixedData.Attributes.DefineVariables(varDefinitions);
            }

            // A filter gets a &Filter_<name> description variable only when one of the branches
            // below recognises how its value maps to text; filters that match no branch get no
            // such variable.
            if (this.IGridElement.Filter != null)
            {
                foreach (IElementRelativePositionItem attributeItem in this.IGridElement.Filter.GetIItems())
                {
                    // The cast requires every filter item to be a FilterAttributeElement; any
                    // other item type throws.
                    FilterAttributeElement faItem = (FilterAttributeElement)attributeItem;

                    // Domain and description stay null and empty unless the filter is based on an
                    // attribute or a domain; they feed the enumerated-domain check and the
                    // variable description below.
                    Domain itemDomain = null;
                    String itemDescription = "";
                    // This if-chain is separate from the one below, so a range or collection
                    // filter can still receive a &Filter_ variable there, but because its domain
                    // stays null it never takes the enumerated-domain branch.
                    if (faItem.GetFilterType() == FilterType.Range || faItem.IsCollection)
                    {
                        //If the Filter belongs to a Range or isCollection, then a new variable is defined in order to obtain the filter description in runtime
                        String baseVariableString = Variables.Basic(faItem.MultipleFilterReportValueToShowVariable, itemDescription, eDBType.VARCHAR, 1000);
                        Helper.AddVariable(varDefinitions, faItem.MultipleFilterReportValueToShowVariable, baseVariableString);
                    }
                    else if (faItem.BasedOn is Attribute)
                    {
                        // For an attribute filter both the domain and the description come from
                        // the attribute; a domain-based filter gets the domain only and keeps an
                        // empty description.
                        Attribute attribute = (Attribute)((FilterAttributeElement)attributeItem).BasedOn;
                        itemDomain = attribute.DomainBasedOn;
                        itemDescription = attribute.Description;
                    }
                    else if (faItem.BasedOn is Domain)
                    {
                        itemDomain = faItem.BasedOn as Domain;
                    }

                    // The branches below are tried in order and at most one applies, so the
                    // checkbox and enumerated-domain cases take precedence over the data-provider
                    // and control-info cases.
                    if (this.IsBooleanCheckBox(faItem))
                    {
                        // The variable is sized to the length of the configured checked-state text
                        // read from the model's general settings; a checked description of Yes
                        // gives a three-character variable.
                        String trueDescription = SELDAZOGeneralSettings.Get(faItem.Instance.Model).GetPropertyValue<String>("CheckBoxCheckedDescription");
                        String variableString = Variables.Basic(FilterEnumeratedVariablePrefix + faItem.Name, itemDescription, eDBType.VARCHAR, trueDescription.Length);
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, variableString);
                    }
                    else if (itemDomain != null && itemDomain.IsEnumerated)
                    {
                        // Sized to the longest enumerated description: descriptions Active and
                        // Inactive give a length of 8.
                        String variableString = Variables.Basic(FilterEnumeratedVariablePrefix + faItem.Name, itemDescription, eDBType.VARCHAR, GetDomainDescriptionMaxLength(itemDomain));
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, variableString);
                    }
                    else if (faItem.GetItemValue() != null && faItem.GetItemDescription() != null && (faItem.GetDataSourceFrom() != ControlDataSourceFrom_Enum.DataProvider))
                    {
                        String variableString = Variables.BasedOnAttribute(FilterEnumeratedVariablePrefix + faItem.Name, faItem.GetItemDescription());
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, variableString);
                    }
                    else if (faItem.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider &&
                             LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(faItem.GetValuesDataProvider()) &&
                             LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT(faItem.GetControlInfo()?.ControlType))
                    {
                        DataProvider dataProvider = faItem.GetValuesDataProvider();
                        // Resolves the data provider's OutputSDT reference in the provider's own
                        // model and reads the item named description from the SDT root.
                        SDTItem selectedDescriptionSdt = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").
                            GetKBObject(dataProvider.Model) as SDT).
                            SDTStructure.Root.GetItem("description") as SDTItem;
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, VariableDefinitionHelper.DefineVariableBasedOnSDTItem(FilterEnumeratedVariablePrefix + faItem.Name, selectedDescriptionSdt));

                        if (faItem.IsCollection)
                        {
                            //variable used in order to call the data provider properly, variable of type collection of the related extended control
                            Helper.AddVariable(varDefinitions, FilterHelper.GetDataProviderCollectionVariableName(faItem.Name), Variables.Sdt(FilterHelper.GetDataProviderCollectionVariableName(faItem.Name), "K2BT_ExtendedControlValues"));
                        }
                    }
                    else if (faItem.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
                    {
                        DataProvider dataProvider = faItem.GetValuesDataProvider();
                        SDTItem selectedDescriptionSdt = (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").
                            GetKBObject(dataProvider.Model) as SDT).
                            SDTStructure.Root.GetItem(faItem.GetDataProviderItemDescription()) as SDTItem;
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, VariableDefinitionHelper.DefineVariableBasedOnSDTItem(FilterEnumeratedVariablePrefix + faItem.Name, selectedDescriptionSdt));
                    }
                    else if (faItem.HasEnumDefinedInControlInfoNode())
                    {
                        String variableString = Variables.Basic(FilterEnumeratedVariablePrefix + faItem.Name, itemDescription, eDBType.VARCHAR, GetControlInfoValuesDescriptionMaxLength(faItem.GetControlInfo()));
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, variableString);
                    }
                    else if (IsComboBoxBooleanWithValues(faItem, out String trueDescription, out String falseDescription)) //If a item has no control information and is of type Boolean and has Yes and No domain values than define the variable based on the true description length
                    {
                        String variableString = Variables.Basic(FilterEnumeratedVariablePrefix + faItem.Name, itemDescription, eDBType.VARCHAR, trueDescription.Length);
                        Helper.AddVariable(varDefinitions, FilterEnumeratedVariablePrefix + faItem.Name, variableString);
                    }
                }
            }
            DefineSpecificVariableSecondsChilds(varDefinitions);//Childs can contain more related variables to be defined

            // Aggregate variables are defined last, after any child-specific variables.
            this.GridGenerationHelper.DefineAggregateVariables(varDefinitions, false);
        }

        /// <summary>
        /// Routes a domain to its own enumerated values and an attribute to the domain it is based
        /// on; any other object, including null, gives 0.
        /// </summary>
        public static int GetDomainBasedOnVariableMaxLength(KBObject basedOn)
        {
            if (basedOn is Domain)
            {
                return GetDomainDescriptionMaxLength(basedOn as Domain);
            }
            else if (basedOn is Attribute)
            {
                return GetDomainDescriptionMaxLength((basedOn as Attribute).DomainBasedOn);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Scans the enumerated values held in the domain's IDEnumDefinedValues property and keeps
        /// the longest non-null description. Values without a description are skipped, and a domain
        /// with no values gives 0. For descriptions Low, Medium and High the result is 6.
        /// </summary>
        public static int GetDomainDescriptionMaxLength(Domain d)
        {
            int maxLengthEnumDescVal = 0;
            EnumValue[] enumValues = ((EnumValues)d.GetPropertyValue("IDEnumDefinedValues")).Values.ToArray();
            foreach (EnumValue enumVal in enumValues)
            {
                if ((enumVal.Description != null) && (maxLengthEnumDescVal < enumVal.Description.Length))
                    maxLengthEnumDescVal = enumVal.Description.Length;
            }

            return maxLengthEnumDescVal;
        }

        protected Boolean IsBooleanCheckBox(FilterAttributeElement filterAttributeElement)
        {
            //Instead of checking the filter BasedOn, because if the filter is collection the BasedOn is a domain of numeric type, is better to use the BaseVariable type.
            return filterAttributeElement.GetFilterType() == FilterType.SimpleList &&
                   filterAttributeElement.TypedObject.Type == eDBType.BOOLEAN &&
                   filterAttributeElement.GetControlType() == LanviRaControlType_Enum.CheckBox;
        }

        /// <summary>
        /// Convenience overload for callers that need only the yes or no answer; the descriptions
        /// are discarded.
        /// </summary>
        protected Boolean IsComboBoxBooleanWithValues(FilterAttributeElement filterAttributeElement)
        {
            String trueDescription;
            String falseDescription;
            return IsComboBoxBooleanWithValues(filterAttributeElement, out trueDescription, out falseDescription);
        }

        /// <summary>
        /// Both out values are reset to empty first, so callers see empty strings when an earlier
        /// condition fails and the &amp;&amp; chain stops before HasTrueAndFalseValue fills them.
        /// Combos that carry their own control-info values are excluded here, which leaves them to
        /// the control-info branches.
        /// </summary>
        protected Boolean IsComboBoxBooleanWithValues(FilterAttributeElement filterAttributeElement, out String trueDescription, out String falseDescription)
        {
            trueDescription = String.Empty;
            falseDescription = String.Empty;
            return filterAttributeElement.GetFilterType() == FilterType.SimpleList &&
                   filterAttributeElement.TypedObject.Type == eDBType.BOOLEAN &&
                   filterAttributeElement.GetControlType() == LanviRaControlType_Enum.ComboBox &&
                  !filterAttributeElement.FilterHasControlInfoValues() &&
                   Jalnora.SELDAZO.Common.Helpers.Helpers.Item.HasTrueAndFalseValue(filterAttributeElement.TypedObject, out trueDescription, out falseDescription);
        }

        /// <summary>
        /// Data-item counterpart of the filter check, with no filter-type condition; it reads the
        /// type info of the printed item.
        /// </summary>
        protected Boolean IsBooleanCheckBox(Jalnora.SELDAZO.Common.Report.IDataItem dataItem)
        {
            return dataItem.GetTypeInfo().Type == eDBType.BOOLEAN &&
                   DataItemHelper.GetControlType(dataItem) == LanviRaControlType_Enum.CheckBox;
        }

        /// <summary>
        /// Follows the same reset-then-test pattern as the filter version but has no control-info
        /// exclusion; the descriptions are filled only when the type is boolean and the control is
        /// a combo box.
        /// </summary>
        protected Boolean IsBooleanComboBox(Jalnora.SELDAZO.Common.Report.IDataItem dataItem, out String trueDescription, out String falseDescription)
        {
            trueDescription = String.Empty;
            falseDescription = String.Empty;
            return dataItem.GetTypeInfo().Type == eDBType.BOOLEAN &&
                   DataItemHelper.GetControlType(dataItem) == LanviRaControlType_Enum.ComboBox &&
                   Jalnora.SELDAZO.Common.Helpers.Helpers.Item.HasTrueAndFalseValue(dataItem.GetTypeInfo(), out trueDescription, out falseDescription);
        }

        /// <summary>
        /// Returns the length of the longest key among the control-info values; the keys are the
        /// texts assigned to the description variable in GetFilterDescriptionValue. Keys Open and
        /// Closed give 6. Enumerable.Max throws on an empty sequence, so the control info needs at
        /// least one value.
        /// </summary>
        private int? GetControlInfoValuesDescriptionMaxLength(GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo commonControlInfo)
        {
            return commonControlInfo.Values.Data.Select(v => v.Key.Length).Max();
        }

        /// <summary>
        /// Writes the filter start code before the base class's start code, and finishes by calling
        /// StartEventEndCode on the same builder.
        /// </summary>
        public override String ItemsStartCode()
        {
            StringBuilder sb = new StringBuilder();
            if (this.GridElement.Filter != null)
            {
                this.GridElement.Filter.ItemsStartCode(sb);
            }
            sb.Append(base.ItemsStartCode());
            StartEventEndCode(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Appends the begin or end block of every user event whose trimmed, lower-cased name
        /// equals eventName, so callers pass names already in lower case, such as [maingrid.load].
        /// Subroutines and events rejected by IncludeEvent are skipped. When several events match,
        /// all are appended in collection order, and empty blocks add nothing.
        /// </summary>
        private void GetEventCode(StringBuilder sb, String eventName, Boolean isBeginCode)
        {
            if (this.GridElement.Events != null)
            {
                foreach (EventElement e in this.GridElement.Events.EventOrSubs)
                {
                    if ((e.GetEventType() == "Event") && IncludeEvent(e) && e.Name.ToLower().Trim() == eventName)
                    {
                        if (isBeginCode && (!String.IsNullOrEmpty(e.BeginCode)))
                            sb.AppendLine(e.BeginCode);
                        else if ((!isBeginCode) && (!String.IsNullOrEmpty(e.EndCode)))
                            sb.AppendLine(e.EndCode);

                    }
                }
            }
        }

        #endregion

        #region Report Objects
        /// <summary>
        /// The six wrappers select the begin or end part of the user's Start, Refresh and grid Load
        /// events.
        /// </summary>
        public void AppendUserStartBeginCode(StringBuilder sb) { GetEventCode(sb, "start", true); }

        public void AppendUserStartEndCode(StringBuilder sb) { GetEventCode(sb, "start", false); }

        public void AppendUserRefreshBeginCode(StringBuilder sb) { GetEventCode(sb, "refresh", true); }

        public void AppendUserRefreshEndCode(StringBuilder sb) { GetEventCode(sb, "refresh", false); }

        public void AppendUserGridLoadBeginCode(StringBuilder sb) { GetEventCode(sb, "[maingrid.load]", true); }

        public void AppendUserGridLoadEndCode(StringBuilder sb) { GetEventCode(sb, "[maingrid.load]", false); }

        /// <summary>
        /// Re-emits each included user subroutine as a Sub 'name' ... EndSub block, with its begin
        /// code followed by its end code; a subroutine whose two parts are both empty still yields
        /// an empty block.
        /// </summary>
        public void AppendUserAllSubroutines(StringBuilder sb)
        {
            if (this.GridElement.Events != null)
            {
                foreach (EventElement e in this.GridElement.Events.EventOrSubs)
                {
                    if ((e.GetEventType() == "Sub") && IncludeEvent(e))
                    {
                        sb.AppendLine("Sub '" + e.Name + "'");
                        if (!String.IsNullOrEmpty(e.BeginCode))
                            sb.AppendLine(e.BeginCode);
                        if (!String.IsNullOrEmpty(e.EndCode))
                            sb.AppendLine(e.EndCode);
                        sb.AppendLine("EndSub");
                    }
                }
            }
        }

        /// <summary>
        /// Passes the object on as ITypedObject; a KBObject that is not typed reaches the helper as
        /// null.
        /// </summary>
        public static Boolean IsEnumerated(KBObject basedOn)
        {
            return EDBTypeHelper.IsBasedOnEnumeratedDomain(basedOn as ITypedObject);
        }

        /// <summary>
        /// Emits the code that fills &amp;Filter_&lt;name&gt; with the readable text of the
        /// filter's current value. It takes the first matching case: a value and description
        /// attribute pair, a suggest control over an extended-control data provider, another
        /// extended-control data provider, any other data provider, or values listed in control
        /// info. A filter that matches none of these gets no code.
        /// </summary>
        protected void GetFilterDescriptionValue(IBaseItem item, StringBuilder result)
        {
            // The item must be a FilterAttributeElement; any other item type makes the cast throw.
            FilterAttributeElement filterAttributeElement = (FilterAttributeElement)item;

            Attribute value = filterAttributeElement.GetItemValue();
            Attribute description = filterAttributeElement.GetItemDescription();
            ControlDataSourceFrom_Enum dataSourceFrom = filterAttributeElement.GetDataSourceFrom();
            IControlInfo inCI = filterAttributeElement.ControlInfo;

            // Looks up the description attribute in the record whose value attribute equals the
            // filter's base item, limited by any control-info conditions. With description
            // attribute CountryName and a filter named Country, the loop body is &Filter_Country =
            // CountryName.
            if ((value != null) && (description != null) && (dataSourceFrom != ControlDataSourceFrom_Enum.DataProvider))
            {
                result.AppendLine();
                result.AppendLine("For Each");
                Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendConditionsInForEach(result, Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetConditionList(filterAttributeElement.GetControlInfoConditionString()));
                result.AppendLine("where " + value.Name + " = " + item.GetBaseItemName());
                // A defined by clause is written only when the instantiated attributes are
                // non-blank, and it is written trimmed.
                if ((filterAttributeElement.GetInstantiatedAttributes() != null) && (filterAttributeElement.GetInstantiatedAttributes().Trim() != ""))
                    result.AppendLine("defined by " + filterAttributeElement.GetInstantiatedAttributes().Trim());
                result.AppendLine(FilterEnumeratedVariablePrefix + filterAttributeElement.Name + " = " + description.Name);
                result.AppendLine("endfor");
                result.AppendLine();
            }
            else if (
                inCI?.ControlType == LanviRaControlType_Enum.SuggestLanviRa &&
                LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(inCI?.ValuesDataProvider.GetKBObject(this.Model) as DataProvider) &&
                LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(inCI?.ValuesDataProvider.GetKBObject(this.Model) as DataProvider)
            )
            {
                DataProvider dataProvider = filterAttributeElement.GetValuesDataProvider();

                // The suggest data provider is called with a fresh collection that holds only the
                // current filter value as its pending values, and the description is taken from
                // the result through K2BT_GetValueFromExtendedControlValuesSDT.
                result.AppendLine($@"&{filterAttributeElement.GetSuggestPendingValuesVariableName()} = new()");
                result.AppendLine($@"&{filterAttributeElement.GetSuggestPendingValuesVariableName()}.Add(&{filterAttributeElement.Name})");
                result.AppendLine($@"{FilterEnumeratedVariablePrefix}{filterAttributeElement.Name} = K2BT_GetValueFromExtendedControlValuesSDT({dataProvider.QualifiedName}.Udp({LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(dataProvider, "\"\"", filterAttributeElement.GetSuggestPendingValuesVariableName(), "0")}), &{filterAttributeElement.Name}.ToString())");
            }
            else if (LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT(inCI?.ControlType) &&
                     LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(filterAttributeElement.GetValuesDataProvider())
            )
            {
                //In this type of GRID Dynamic Combobox and ReadOnly Dynamic Combobox the filter will use the extended controls sdts

                DataProvider dataProvider = filterAttributeElement.GetValuesDataProvider();
                // Missing or blank data-provider parameters become an empty argument list.
                String dataProviderParameters = filterAttributeElement?.GetDataProviderParameters()?.Trim() ?? String.Empty;

                result.AppendLine();
                result.AppendLine($@"{FilterEnumeratedVariablePrefix}{filterAttributeElement.Name} = K2BT_GetValueFromExtendedControlValuesSDT({dataProvider.QualifiedName}.Udp({dataProviderParameters}), &{filterAttributeElement.Name}.ToString())");
            }
            else if (filterAttributeElement.GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
            {
                result.AppendLine();
                // Iterates the provider's items, copies the description of the first item whose
                // value equals the filter variable and leaves the loop with Exit; when nothing
                // matches, the description variable keeps its prior value.
                result.AppendLine(String.Format("For &{0} in {1}.Udp({2})", filterAttributeElement.GetDataProviderItemVariableName(), filterAttributeElement.GetValuesDataProvider().QualifiedName, filterAttributeElement.GetDataProviderParameters()));
                result.AppendLine("If &" + filterAttributeElement.GetDataProviderItemVariableName() + "." + filterAttributeElement.GetDataProviderItemValue() + " = " + filterAttributeElement.VariableName);
                result.AppendLine(FilterEnumeratedVariablePrefix + filterAttributeElement.Name + " = &" + filterAttributeElement.GetDataProviderItemVariableName() + "." + filterAttributeElement.GetDataProviderItemDescription());
                result.AppendLine("Exit");
                result.AppendLine("EndIf");
                result.AppendLine("EndFor");
            }
            else if (filterAttributeElement.FilterHasControlInfoValues())
            {
                result.AppendLine();
                result.AppendLine("Do Case");
                // Each control-info pair becomes one case. The pair's value is compared with the
                // filter variable and is quoted when the filter is string-typed, and the pair's
                // key becomes the description. The pair (Active, A) on a string filter named
                // Status emits a Case on "A" that sets &Filter_Status = "Active".
                foreach (KeyValuePair<String, String> pair in filterAttributeElement.GetControlInfo().Values.Data)
                {
                    String filterValue = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(filterAttributeElement.TypedObject) ? "\"" + pair.Value + "\"" : pair.Value;
                    result.AppendLine("Case " + filterAttributeElement.VariableName + " = " + filterValue);
                    result.AppendLine(FilterEnumeratedVariablePrefix + filterAttributeElement.Name + " = \"" + pair.Key + "\"");
                }
                result.AppendLine("EndCase");
            }
        }
        #endregion

        /// <summary>
        /// Emits one assignment per grid variable with a value, going through PutVariableCode so
        /// subclasses can change the form; variables whose Value is an empty string are skipped.
        /// </summary>
        public String PutVariablesCode()
        {
            StringBuilder sb = new StringBuilder();

            foreach (VariableElement variable in this.GridElement.Attributes.Variables)
            {
                if (variable.Value != String.Empty)
                {
                    sb.AppendLine(this.PutVariableCode(variable));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The default form is a plain assignment: a variable Total with value 0 gives &amp;Total =
        /// 0.
        /// </summary>
        protected virtual String PutVariableCode(VariableElement variable)
        {
            return String.Format("&{0} = {1}", variable.Name, variable.Value);
        }

        /// <summary>
        /// Print hooks around grid attributes and fixed data; the base versions add nothing.
        /// </summary>
        public virtual String StartPrintGridAttributes()
        {
            return String.Empty;
        }
        public virtual String EndPrintGridAttributes()
        {
            return String.Empty;
        }
        public virtual String StartPrintFixedData()
        {
            return String.Empty;
        }
        public virtual String EndPrintFixedData()
        {
            return String.Empty;
        }

        #region Fixed Data Report
        /// <summary>
        /// Lazily yields the grid items the subclass accepts, in grid order; the filtering runs
        /// again on each enumeration.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.Common.Report.IDataItem> ItemsToPrint()
        {
            foreach (IStandardGridItem gridItem in this.GridElement.IItems)
            {
                if (this.CanPutITypedItem(gridItem))
                {
                    yield return gridItem as IDataItem;
                }
            }
        }

        /// <summary>
        /// Opens a For Each over the fixed-data record only when fixed data exists, the subclass
        /// can print at least one of its items and it has attributes. The where condition comes
        /// from matching the fixed-data parameters against the grid object's parameters, which
        /// requires ParametersHelper to be a BaseReportObjectParameters.
        /// </summary>
        public void AppendStartLoadFixedData(StringBuilder sb)
        {
            if ((this.GridElement.RelatedFixedData != null) && (this.CanPutAnyITypedItem(this.GridElement.RelatedFixedData.Attributes)))
            {
                //If the related fixed data entity doesn't have attributes there is no need to do the for each
                if (this.GridElement.RelatedFixedData.Attributes.Attributes.Count > 0)
                {
                    sb.AppendLine("For Each");
                    sb.AppendLine(new FixedDataParametersInGridObject(this.GridElement.RelatedFixedData.FixedDataParameters(), ((BaseReportObjectParameters)ParametersHelper).GridObjectParameters).WhereCondition());
                }
            }
        }

        /// <summary>
        /// Closes the loop with Exit before EndFor, so at most one fixed-data record is read. It
        /// tests only the attribute count and reads RelatedFixedData without a null check, so it
        /// expects fixed data to exist.
        /// </summary>
        public void AppendEndLoadFixedData(StringBuilder sb)
        {
            if (this.GridElement.RelatedFixedData.Attributes.Attributes.Count > 0)
            {
                sb.AppendLine("Exit");
                sb.AppendLine("EndFor");
            }
        }

        /// <summary>
        /// Yields only the visible attribute items of the fixed data; a null anywhere in the chain
        /// yields nothing.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.Common.Report.IDataItem> FixedDataAttributesToPrint()
        {
            if ((this.GridElement?.RelatedFixedData?.Attributes?.IItems) != null)
            {
                foreach (IStandardGridItem gridItem in this.GridElement.RelatedFixedData.Attributes.Items)
                {
                    if ((gridItem is AttributeElement) && ((gridItem as AttributeElement).Visible))
                    {
                        yield return gridItem as IDataItem;
                    }
                }
            }
        }

        /// <summary>
        /// Works like FixedDataAttributesToPrint, but for visible variables in the fixed-data form
        /// section.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.Common.Report.IDataItem> FixedDataVariablesToPrint()
        {
            if ((this.GridElement?.RelatedFixedData?.Attributes?.IItems) != null)
            {
                foreach (IStandardGridItem gridItem in this.GridElement.RelatedFixedData.Attributes.Items)
                {
                    if ((gridItem is VariableInFormSectionElement) && ((gridItem as VariableInFormSectionElement).Visible))
                    {
                        yield return gridItem as IDataItem;
                    }
                }
            }
        }

        #endregion

        #region DataItem_IfPatterns
        public void AppendStartLoadDataItemCode(StringBuilder sb)
        {
        }

        public void AppendEndLoadDataItemCode(StringBuilder sb)
        {

        }
        #endregion

        /// <summary>
        /// Adds a variable used to load the configuration that should be applied in this grid
        /// </summary>
        /// <param name="variables"></param>
        public void AddGridConfigurationVariable(List<VariableDefinition> variables)
        {
            // Definitions are collected in a dictionary first, then converted and appended to the
            // caller's list.
            Dictionary<String, String> variableDefinitions = new Dictionary<String, String>();
            this.IGridElement.Attributes.DefineGridConfigurationVariables(variableDefinitions, false, false);
            variables.AddRange(variableDefinitions.ConvertDefinitionDictionaryToVariableDefinition());
        }

        /// <summary>
        /// Adds a variable used in runtime to store the "visible state" of an attribute/variable
        /// </summary>
        /// <param name="variableDefinitions"></param>
        public void AddRunTimeColumnSelectionVariables(List<VariableDefinition> variableDefinitions)
        {
            Dictionary<String, String> varDefinition = new Dictionary<String, String>();

            // Flags exist only when the grid allows runtime column selection, and only for columns
            // that are exported, visible and themselves selectable. An attribute CustomerName gets
            // GridColumnVisible_CustomerName and a variable Total gets GridColumnVisibleVar_Total,
            // both boolean.
            if (this.IGridElement.Attributes.AllowRuntimeColumnSelection)
            {
                foreach (AttributeElement att in this.IGridElement.Attributes.Attributes)
                {
                    if (att.UseInExport && att.AllowRuntimeColumnSelection && att.Visible)
                    {
                        varDefinition.AddVariable(this.GetIsVisibleAttributeVariableName(att), Variables.Basic(this.GetIsVisibleAttributeVariableName(att), null, eDBType.BOOLEAN));
                    }
                }
                foreach (VariableElement var in this.IGridElement.Attributes.Variables)
                {
                    if (var.UseInExport && var.Visible && var.AllowRuntimeColumnSelection)
                    {
                        varDefinition.AddVariable(this.GetIsVisibleVariableVariableName(var), Variables.Basic(this.GetIsVisibleVariableVariableName(var), String.Empty, eDBType.BOOLEAN));
                    }
                }
            }
            // Without runtime selection an empty dictionary is converted, so nothing is added.
            variableDefinitions.AddRange(varDefinition.ConvertDefinitionDictionaryToVariableDefinition());
        }

        /// <summary>
        /// Defines the events and subs variables
        /// </summary>
        /// <param name="variableDefinitions"></param>
        public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
        {
            // Definitions pass through a temporary dictionary, so a missing or empty variable set
            // adds nothing to the list.
            Dictionary<String, String> varDefinition = new Dictionary<String, String>();
            if (this.GridElement.Variables != null)
            {
                this.GridElement.Variables.DefineVariables(varDefinition);
            }
            variableDefinitions.AddRange(varDefinition.ConvertDefinitionDictionaryToVariableDefinition());
        }

        /// <summary>
        /// Fixed-data parameter variables are written straight into the list, while fixed-data
        /// attribute variables pass through a dictionary first; without fixed data nothing is
        /// added.
        /// </summary>
        public void DefineFixedDataVariables(List<VariableDefinition> variableDefinitions, KBModel model)
        {
            if (this.GridElement.RelatedFixedData != null)
            {
                Dictionary<String, String> varDefinition = new Dictionary<String, String>();
                this.GridElement.RelatedFixedData.FixedDataParameters().DefineVariables(variableDefinitions, model);
                this.GridElement.RelatedFixedData.Attributes.DefineVariables(varDefinition);
                variableDefinitions.AddRange(varDefinition.ConvertDefinitionDictionaryToVariableDefinition());
            }
        }

        #region Code Client Hide/Show Attributes
        /// <summary>
        /// Adds the client code that allows the user to hide/show the available columns
        /// </summary>
        /// <param name="sb"></param>
        public void AppendLoadAvailableColumnsCode(StringBuilder sb)
        {
            // Appends the column-loading code produced by the attributes section; without
            // attributes nothing is added.
            if (this.IGridElement.Attributes != null)
            {
                sb.AppendLine(this.IGridElement.Attributes.LoadAvailableColumns());
            }
        }

        /// <summary>
        /// Appends the client code needed in order to save the visible state of the columns
        /// </summary>
        /// <param name="sb"></param>
        public void AppendHideShowColumnsCode(StringBuilder sb)
        {
            // Emits code that loads the grid's saved configuration, marks every exported hideable
            // column as visible and saves the configuration. It then walks the saved columns and
            // clears the flag of each column whose ShowAttribute is False. The case list goes into
            // a separate builder because it must sit inside that final loop, after the opening
            // code has been written.
            if (this.IGridElement.Attributes != null && this.IGridElement.Attributes.AllowRuntimeColumnSelection)
            {
                IEnumerable<CommonAttribute> atts;
                IEnumerable<CommonVariable> vars;
                this.IGridElement.Attributes.GetHideableColumns(out atts, out vars);

                // Only work-with and sub-work-with grids supply a qualified name; for other grids
                // the interpolated name is empty.
                String gridQualifiedName = null;
                if (this.IGridElement is WorkWithElement workWithElement)
                {
                    gridQualifiedName = workWithElement.QualifiedName;
                }
                else if (this.IGridElement is SubWorkWithElement subWorkWithElement)
                {
                    gridQualifiedName = subWorkWithElement.QualifiedName;
                }
                sb.AppendLine($@"Do 'LoadAvailableColumns'");
                sb.AppendLine($@"K2BLoadGridConfiguration.Call(!""{gridQualifiedName}"",!""{this.GetGridId()}"",&GridConfiguration)");
                sb.AppendLine($@"&GridColumns = &GridConfiguration.GridColumns");
                StringBuilder cases = new StringBuilder();
                foreach (AttributeElement att in atts)
                {
                    if (att.UseInExport)
                    {
                        // These flag names are built by the same helpers that
                        // AddRunTimeColumnSelectionVariables uses to declare them.
                        sb.AppendLine($@"&{GetIsVisibleAttributeVariableName(att)} = true");
                        // Attribute columns are matched by attribute name, and variable columns by
                        // the variable name with a leading ampersand.
                        cases.AppendLine($@"Case &GridColumn.AttributeName = !""{att.AttributeName}""");
                        cases.AppendLine($@"&{GetIsVisibleAttributeVariableName(att)} = False");
                    }
                }
                foreach (VariableElement var in vars)
                {
                    if (var.UseInExport)
                    {
                        sb.AppendLine($@"&{GetIsVisibleVariableVariableName(var)} = true");
                        cases.AppendLine($@"Case &GridColumn.AttributeName = !""&{var.Name}""");
                        cases.AppendLine($@"&{GetIsVisibleVariableVariableName(var)} = False");
                    }
                }
                sb.AppendLine($@"K2BSaveGridConfiguration.Call(!""{gridQualifiedName}"",!""{this.GetGridId()}"", &GridConfiguration, false)");
                sb.AppendLine($@"&GridColumns = &GridConfiguration.GridColumns");
                sb.AppendLine($@"For &GridColumn in &GridColumns");
                sb.AppendLine($@"If &GridColumn.ShowAttribute = False");
                sb.AppendLine($@"Do Case");
                sb.AppendLine(cases.ToString());
                sb.AppendLine($@"EndCase");
                sb.AppendLine($@"EndIf");
                sb.AppendLine($@"EndFor");
            }
        }

        private String GetIsVisibleAttributeVariableName(AttributeElement att)
        {
            return String.Format("{0}{1}", GridColumnVisiblePrefix, att.AttributeName);
        }

        private String GetIsVisibleVariableVariableName(VariableElement var)
        {
            return String.Format("{0}{1}", GridColumnVisibleVariablePrefix, var.Name);
        }

        /// <summary>
        /// The grid's name serves as its id in the emitted load and save calls.
        /// </summary>
        private String GetGridId()
        {
            return this.IGridElement.Attributes.GridName;
        }
        #endregion
    }
}
