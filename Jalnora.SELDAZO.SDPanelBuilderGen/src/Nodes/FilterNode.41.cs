/*
 * Defines a designer node for one filter that sits under a FiltersNode. It supplies default values
 * for its Condition and ConditionAttributes properties, builds condition text from templates with
 * placeholders, checks string-search typing, declares its variables and renders its layout XML.
 * Most behaviour depends on the parent FiltersNode's VisualizationMode. Native mode points
 * conditions at the root element's shared SearchText variable and has no layout. OnDemand and
 * FixedPosition use this node's own variables and copy a field-container table from the layout
 * root. The ids FilterVariable, TempFilterVariable and FieldContainer declared in the attributes
 * are the keys later passed to GetVariableNameFromId and GetControlNameFromId, so they must stay
 * in step with those calls.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The three ids declared here are looked up by string elsewhere in this class, so renaming one
    /// here needs the matching string literal changed too.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.Layout, ControlVisibilityType_Enum.FilterContainer, "FilterContainer_{InternalName}", false)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Generated, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Generated, "Temp_{InternalName}", true)]
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName))]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// The caption shown for the node is simply its InternalName.
        /// </summary>
        public override string InternalCaption => InternalName;

        [NodePropertyDefinition]
        public string Description { get => GetPropertyValue<string>(nameof(Description)); set => SetPropertyValue(nameof(Description), value); }

        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn { get => GetPropertyValue<BasedOnReference>(nameof(BasedOn)); set => SetPropertyValue(nameof(BasedOn), value); }

        /// <summary>
        /// FilterType chooses which builder GetDefaultValue uses for Condition, and whether
        /// ConditionAttributes is shown at all.
        /// </summary>
        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition()]
        public FilterTypeEnum FilterType { get => GetPropertyValue<FilterTypeEnum>(nameof(FilterType)); set => SetPropertyValue(nameof(FilterType), value); }

        /// <summary>
        /// Hidden by IsVisibleProperty unless FilterType is StringSearch; when unset, its default
        /// list comes from GetConditionAttributesDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
        [BaseDesignerNodeVisibleResolver(nameof(FilterType))]
        [NodePropertyDefinition(NotNull = false)]
        public AttributeReferenceList ConditionAttributes
        {
            get => GetPropertyValue<AttributeReferenceList>(nameof(ConditionAttributes));
            set => SetPropertyValue(nameof(ConditionAttributes), value);
        }

        /// <summary>
        /// The resolver lists the properties that the Condition default builders read: InternalName
        /// and BasedOn for Standard, FilterType for the choice of builder, and ConditionAttributes
        /// for StringSearch.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(InternalName) + ":" +
                            nameof(BasedOn) + ":" +
                            nameof(FilterType) + ":" +
                            nameof(ConditionAttributes))]
        [BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
        [NodePropertyDefinition(NotNull = false)]
        public ConditionType Condition
        {
            get => GetPropertyValue<ConditionType>(nameof(Condition));
            set => SetPropertyValue(nameof(Condition), value);
        }
        
        #region INoSkip

        /// <summary>
        /// Backs the INoSkip interface and defaults to false.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip { get => GetPropertyValue<bool>(nameof(NoSkip)); set => SetPropertyValue(nameof(NoSkip), value); }

        #endregion

        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Every property except ConditionAttributes is always visible; ConditionAttributes is
            // visible only for StringSearch filters.
            return propertyName != nameof(ConditionAttributes) || FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Reports whether a default exists by returning true only when the computed value is
        /// non-null. For example, a StringSearch filter with an empty ConditionAttributes list gets
        /// null from its builder, so this returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == nameof(Condition))
            {
                switch (FilterType)
                {
                    case FilterTypeEnum.Standard:
                        value = GetStandardConditionDefaultValue(properties);
                        break;
                    case FilterTypeEnum.StringSearch:
                        value = GetStringSearchConditionDefaultValue();
                        break;
                    // Filter types other than Standard and StringSearch get no default condition.
                    default:
                        value = null;
                        break;
                }
            }
            else if (propertyName == nameof(ConditionAttributes))
            {
                value = GetConditionAttributesDefaultValue();
            }
            else
            {
                value = null;
            }

            return value != null;
        }

        /// <summary>
        /// Builds the default attribute list for a string search. It starts with the BasedOn
        /// attribute, if any. When the filter sits in a FiltersNode directly under a grid, it then
        /// appends the grid's string-typed attributes and its attribute-based variables that load
        /// from an attribute. Entries already in the list are skipped by comparing entity keys, so
        /// each attribute appears once.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList result = new AttributeReferenceList();
            var keyModel = FormDesignerPart.Model;
            
            // A filter based on a domain adds nothing here, and the list may then hold only
            // grid-derived attributes.
            if (this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                var att = KBObject.Get(keyModel, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                result.ReferencedAttributes.Add(new KBObjectReference(att));
            }
            if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
            {
                var parentGrid = (BaseGridNode)Parent.Parent;
                
                // default(GridType_Enum) is the enum's zero value, so a grid whose type was never
                // set is treated like a grid with a base table.
                if (parentGrid.GridType == GridType_Enum.WithBaseTable || parentGrid.GridType == default(GridType_Enum))
                {
                    foreach (var gridAtt in parentGrid.GridAttributes)
                    {
                        // All() is true on an empty list, so the first string attribute is always
                        // added when the list is still empty.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType((gridAtt.Attribute.GetKBObject(keyModel) as Jalnora.Genexus.Common.Objects.Attribute).Type)
                            && result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            result.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    var parentVariablesAtts = parentGrid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
                    foreach (var v in parentVariablesAtts)
                    {
                        var varAtt = v.BasedOn.GetTypedObject(keyModel) as Jalnora.Genexus.Common.Objects.Attribute;
                        // Here duplicates are detected by comparing against the variable's
                        // BasedOn.ObjKey rather than a reference's EntityKey.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAtt.Type)
                            && result.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                        {
                            result.ReferencedAttributes.Add(new KBObjectReference(varAtt));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Joins one like-clause per condition attribute with "or" and guards the whole expression
        /// on the search variable being non-empty. With attributes Name (string) and Code (numeric)
        /// and variable Search, the result is: Name like "%" + &amp;Search + "%" or Code.ToString()
        /// like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty(). Returns null when the list
        /// is empty.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                var keyModel = (KBModel)FormDesignerPart.Model;
                string searchText = null;
                // Native mode searches through the root element's shared SearchText variable; the
                // other modes use this filter's own FilterVariable.
                if (((FiltersNode)Parent).VisualizationMode != VisualizationModeEnum.Native)
                {
                    searchText = (string) GetVariableNameFromId("FilterVariable");
                }
                else
                {
                    searchText = (string) FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                }
                var sttsAtts = new List<string>();

                foreach (var attRef in ConditionAttributes.ReferencedAttributes)
                {
                    var att = (Jalnora.Genexus.Common.Objects.Attribute)attRef.GetKBObject(keyModel);
                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        // Non-string attributes are converted with ToString() so the like pattern
                        // can still be applied.
                        sttsAtts.Add(att.Name + ".ToString() like \"%\" + &" + searchText + " + \"%\"");
                    }
                    else
                    {
                        sttsAtts.Add(att.Name + " like \"%\" + &" + searchText + " + \"%\"");
                    }
                }
                return string.Join(" or ", sttsAtts) + " when not &" + searchText + ".IsEmpty()";
            }
            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the supplied property bag rather than from this
        /// node's own properties, and always returns a ConditionType, whose text is null when no
        /// condition can be built.
        /// </summary>
        private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object result;
            var basedOnRef = properties.GetPropertyValue<BasedOnReference>(nameof(this.BasedOn));
            if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute)
            {
                // Without an InternalName there is no variable to refer to, so the condition text
                // is left null.
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>(nameof(InternalName))))
                {
                    result = new ConditionType(FormDesignerPart.KBObject, null);
                }
                else
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute) KBObject.Get((KBModel) this.FormDesignerPart.Model, basedOnRef.ObjKey);

                    string cond;
                    // The condition template differs by render mode, because Native filters share
                    // the root SearchText variable while on-screen filters use their own variable.
                    if (((FiltersNode) Parent).VisualizationMode == VisualizationModeEnum.Native)
                        cond = GetConditionForNativeFilter(att);
                    else
                    {
                        cond = GetConditionForInScreenFilter(basedOnRef, att);
                    }
                    result = new ConditionType(FormDesignerPart.KBObject, cond);
                }
            }
            else
            {
                result = new ConditionType(FormDesignerPart.KBObject, null);
            }
            return result;
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings. Other types
        /// compare their ToString() text with a like pattern. The &lt;varName&gt; and
        /// &lt;attName&gt; placeholders are then replaced, including any that appear in the
        /// settings template.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string result;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                result = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                result = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            result = result.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            result = result.Replace("<attName>", att.Name);

            return result;
        }

        /// <summary>
        /// Builds an on-screen condition. For date and datetime attributes it detects a range
        /// formed by two adjacent sibling filters on the same attribute whose Condition is still at
        /// its default. With filters From and To on OrderDate, From sees a matching following
        /// sibling and gets OrderDate &gt;= &amp;From. To sees a matching preceding sibling and
        /// gets OrderDate &lt;= &amp;To. A lone date filter gets equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string result;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                result = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                FilterNode startDate = null, endDate = null;
                startDate = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                endDate = SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // The preceding sibling is checked first, so a middle filter in a run of three
                // matching filters gets the <= form.
                if (startDate != null && startDate.BasedOn != null &&
                    startDate.BasedOn.BasedOn == BasedOnType.Attribute &&
                    startDate.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    startDate.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    result = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (endDate != null && endDate.BasedOn != null &&
                         endDate.BasedOn.BasedOn == BasedOnType.Attribute &&
                         endDate.BasedOn.ObjKey == basedOnRef.ObjKey &&
                         endDate.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    result = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            // Placeholders are replaced only after a template is chosen, so every branch,
            // including the settings-based string template, binds to this node's FilterVariable.
            result = result.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            result = result.Replace("<attName>", att.Name);
            return result;
        }

        /// <summary>
        /// Gives the variable name that a load event should read: the shared SearchText in Native
        /// mode, otherwise this filter's own FilterVariable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
                return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            return (string) GetVariableNameFromId("FilterVariable");
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Only StringSearch filters are validated. Their BasedOn object must be CHARACTER,
            // VARCHAR or LONGVARCHAR, otherwise an error tied to this node is added and validation
            // fails.
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                var attType = ((ITypedObject)BasedOn.GetTypedObject((KBModel) base.FormDesignerPart.Model)).Type;
                if (attType != eDBType.CHARACTER && attType != eDBType.VARCHAR && attType != eDBType.LONGVARCHAR)
                {
                    output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Native rendering has no layout and throws. OnDemand and FixedPosition each pick
            // their own template table. Any other mode throws as unknown.
            switch (((FiltersNode)Parent).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            // Importing into a new XmlDocument deep-copies the template, so edits below never
            // alter the shared layout root.
            XmlNode variableRef = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(variableRef);
            // The copied table is renamed to this node's FieldContainer control name, so each
            // filter gets a distinct container.
            SDLayoutHelper.SetProperty(variableRef, "controlName", GetControlNameFromId("FieldContainer"));
            return variableRef.OuterXml;
        }

        /// <summary>
        /// Copies the settings of a ControlInfoNode child into props when one exists; otherwise
        /// props is left untouched.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode ctrlInfo = GetChildByType<ControlInfoNode>();
            if (ctrlInfo != null)
            {
                ctrlInfo.SetControlInfoProperties(props);
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The template marks the field to replace with a data element whose attribute is the
            // literal &FilterVariable; without it no layout can be produced and an exception is
            // thrown.
            var refVarNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            LabelPositionEnum pos;
            if (refVarNode != null)
            {
                pos = LabelPositionEnum.None;
                var labelPositionAtt = refVarNode.Attributes["labelPosition"];
                if (labelPositionAtt != null)
                {
                    // The labelPosition value is parsed case-insensitively. When it is absent the
                    // label position stays None, and a value that does not name an enum member
                    // makes Enum.Parse throw.
                    pos = (LabelPositionEnum) Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);
                }
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
            var props = new Dictionary<string, object>();
            ClassType refStyle = null;
            var styleAtt = refVarNode.Attributes["class"];
            if (styleAtt != null)
            {
                refStyle = new ClassType(FormDesignerPart.Model, styleAtt.Value);
            }
            AddControlInfoToProperties(props);
            // OnDemand filters bind the layout to the temporary variable; fixed-position filters
            // bind directly to FilterVariable.
            var variableName = ((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand
                ? GetVariableNameFromId("TempFilterVariable")
                : GetVariableNameFromId("FilterVariable");
            var variableValue =
                SDLayoutHelper.Variable(variableName, pos, Description,
                    false, refStyle, true, InvisibleModeEnum.CollapseSpace, true,
                    Description, null, props);
            // The generated variable markup replaces the entire content of the data element's
            // parent, not just the data element itself.
            refVarNode.ParentNode.InnerXml = variableValue;
        }

        /// <summary>
        /// A lazy iterator, so the KB lookups run only when the result is enumerated. It always
        /// yields FilterVariable, plus TempFilterVariable in OnDemand mode. Both are typed from the
        /// same BasedOn object, and any BasedOn other than Domain is looked up as an Attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = KBObject.Get((KBModel)FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get((KBModel)FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }

            yield return new FormVariable(variable, "FilterVariable");

            if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Variable tempVariable = new Variable(varPart);
                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    tempVariable.DomainBasedOn = KBObject.Get((KBModel)FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    tempVariable.AttributeBasedOn = KBObject.Get((KBModel)FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(tempVariable, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Gets the TopFieldContainerTable layout control.
        /// </summary>
        /// <param name="layoutRoot">LayoutRoot.</param>
        /// <returns>TopFieldContainerTable layout control.</returns>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            var type = ((ITypedObject)BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model)).Type;
            // Date and datetime filters prefer a dedicated date container; if the layout lacks it,
            // the generic container is used, and the result is null when neither table exists.
            string controlName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            var result = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (result == null)
            {
                return layoutRoot.SelectSingleNode($@".//table[@controlName=""TopFiltersFieldContainer""]");
            }
            return result;
        }

        /// <summary>
        /// Gets the OnDemandFieldContainerTable layout control.
        /// </summary>
        /// <param name="layoutRoot">LayoutRoot.</param>
        /// <returns>OnDemandFieldContainerTable layout control.</returns>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            var type = ((ITypedObject)BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model)).Type;
            // The same date-specific lookup and generic fallback as for the top container, applied
            // to the on-demand container names.
            string controlName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            var result = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (result == null)
            {
                return layoutRoot.SelectSingleNode($@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
            }
            return result;
        }

        public override int GetHelpPageId()
        {
            return 20008;
        }

    }
}
