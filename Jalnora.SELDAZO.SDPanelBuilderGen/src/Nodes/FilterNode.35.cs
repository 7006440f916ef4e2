/*
 * Models one filter of a designer panel and produces its default condition text, its validation,
 * its form variables and its layout fragment. The parent FiltersNode's VisualizationMode drives
 * most choices. In Native mode the condition and load-event variable use the root element's
 * SearchText variable, and no layout can be built. In OnDemand and FixedPosition modes the
 * filter's own variable is used, and layout is cut from a matching container table in the supplied
 * layout template. OnDemand also adds a temporary variable, and the on-screen field is bound to
 * it. Default conditions depend on the BasedOn attribute's data type, and date filters look at
 * adjacent sibling filters to form ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Xml;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
    /// ones passed to GetControlNameFromId and GetVariableNameFromId below. Each is paired with a
    /// name template built from InternalName, so a filter named OrderDate pairs its ids with
    /// OrderDate and Temp_OrderDate.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.TableLayout, ControlVisibilityType_Enum.Variable, "FilterContainer_{InternalName}", false)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Output, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Output, "Temp_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FilterNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
                                INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
    {
        /// <summary>
        /// The node's displayed caption is simply its internal name.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return InternalName;
            }
        }

        #region Properties

        /// <summary>
        /// Used both as the label text and as a second descriptive argument when the variable
        /// control is generated in UpdateFieldContent.
        /// </summary>
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The attribute or domain the filter is typed from. Its key drives variable typing, type
        /// checks and the default condition.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Selects which default-condition builder GetDefaultValue runs, whether
        /// ConditionAttributes is shown, and whether validation demands a character type.
        /// </summary>
        [System.ComponentModel.DefaultValue(FilterTypeEnum.Standard)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// Default comes from GetConditionAttributesDefaultValue. IsVisibleProperty hides this
        /// property unless FilterType is StringSearch.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// Default text comes from GetDefaultValue, built from BasedOn, FilterType, InternalName
        /// and ConditionAttributes.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        /// <summary>
        /// Plain stored flag in the Form category, exposed through the INoSkip interface.
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Form")]
        [System.ComponentModel.DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Only one property is ever hidden: ConditionAttributes when the filter is not a
        /// StringSearch. For example, ("ConditionAttributes", Standard) gives false, while
        /// ("Description", anything) gives true. The property bag argument is not consulted.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return !(propertyName == "ConditionAttributes" && FilterType != FilterTypeEnum.StringSearch);
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a non-null default was produced. Property names other than
        /// ConditionAttributes and Condition return false immediately. A Condition request with a
        /// FilterType other than StringSearch or Standard leaves value null, so it also returns
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "ConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    break;

                case "Condition":
                    FilterTypeEnum type = FilterType; // Must be calculated before using it on the next switch...
                    switch (type)
                    {
                        case FilterTypeEnum.StringSearch:
                            value = GetStringSearchConditionDefaultValue();
                            break;
                        case FilterTypeEnum.Standard:
                            value = GetStandardConditionDefaultValue(properties);
                            break;
                    }
                    break;

                default:
                    return false;
            }

            // For example, a StringSearch filter with no condition attributes yields a null
            // condition, so the caller is told there is no default.
            return value != null;
        }


        /// <summary>
        /// Seeds the list with the BasedOn attribute when the filter is attribute-based. When the
        /// filter sits under a FiltersNode whose parent is a grid, it then appends every
        /// string-typed grid attribute and every string-typed attribute-loaded grid variable.
        /// Entries are skipped when their key is already present. Example: BasedOn Name, with grid
        /// attributes Name, Id (numeric) and City, gives [Name, City].
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList atts = new AttributeReferenceList();
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                atts.ReferencedAttributes.Add(new KBObjectReference(KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute));
            }

            if (Parent is FiltersNode)
            {
                BaseGridNode grid = Parent.Parent as BaseGridNode;
                if (grid != null)
                {
                    // An unset grid type (the enum's zero value) is handled the same as
                    // WithBaseTable. Any other grid type contributes nothing beyond the BasedOn
                    // attribute.
                    if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == default(GridType_Enum))
                    {
                        foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                            {
                                // The key comparison keeps the BasedOn attribute, or an attribute
                                // already added, from appearing twice.
                                if (atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                                {
                                    atts.ReferencedAttributes.Add(gridAtt.Attribute);
                                }
                            }
                        }

                        // Only variables that are based on an attribute and loaded from it are
                        // considered. Their attribute, not the variable, is what gets added.
                        foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                        {
                            Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                            {
                                if (atts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                                {
                                    atts.ReferencedAttributes.Add(new KBObjectReference(att));
                                }
                            }
                        }
                    }
                }
            }

            return atts;
        }

        /// <summary>
        /// Builds one like clause per condition attribute, joined with " or ". A single trailing
        /// guard is added so the search is skipped when the variable is empty. Returns null for an
        /// empty attribute list, which GetDefaultValue reports as no default.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                Jalnora.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel;
                // Native filters search through the panel-wide SearchText variable, while
                // on-screen filters use their own FilterVariable. GetVariableNameForLoadEvent
                // makes the same choice.
                string varName = (Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ? GetVariableNameFromId("FilterVariable") : this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                List<string> conditions = new List<string>();

                // Non-string attributes are wrapped in ToString() so like can apply to them.
                // Example: Name (string) and Code (numeric) with variable F give: Name like "%" +
                // &F + "%" or Code.ToString() like "%" + &F + "%" when not &F.IsEmpty().
                foreach (Jalnora.Genexus.Common.Objects.Attribute att in ConditionAttributes.ReferencedAttributes.Select(x => x.GetKBObject(model)))
                {
                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
                    }
                    else
                    {
                        conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                    };
                }

                return string.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";
            }

            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the supplied property bag rather than from the
        /// node's properties. If BasedOn is missing or not an attribute, or InternalName is empty,
        /// it returns a ConditionType with null text. That object is non-null, so GetDefaultValue
        /// still reports success.
        /// </summary>
        private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object value;
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            Jalnora.Genexus.Common.Objects.Attribute att;
            string conditionText;

            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
            }
            else
            {
                att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);

                // The parent's visualization mode picks the builder. Native filters match against
                // the shared search text, while on-screen filters compare against their own
                // variable.
                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    conditionText = GetConditionForNativeFilter(att);
                else
                    conditionText = GetConditionForInScreenFilter(basedOnRef, att);

                value = new ConditionType(this.FormDesignerPart.KBObject, conditionText);
            }

            return value;
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings. Other types
        /// use a ToString() like pattern, and both get an empty-variable guard. Any &lt;varName&gt;
        /// or &lt;attName&gt; tokens, including ones inside the settings template, are then
        /// replaced. Example: numeric Qty with SearchText variable Search gives Qty.ToString() like
        /// "%"+&amp;Search+"%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condFunction;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condFunction = this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condFunction = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            condFunction = condFunction.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            return condFunction.Replace("<attName>", att.Name);
        }

        /// <summary>
        /// String attributes use the settings StringSearch template, and date or timestamp
        /// attributes may become range bounds. Every other type gets an equality test. Placeholders
        /// are filled with this filter's own FilterVariable name and the attribute name.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string conditionText;
            FilterNode previous;
            FilterNode next;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionText = this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if ((att.Type == eDBType.DATE) || (att.Type == eDBType.TIMESTAMP))
            {
                // Range pairing only looks at the immediately adjacent sibling elements, and only
                // when they are FilterNodes on the same attribute. A preceding match is checked
                // first and makes this filter the upper bound (<=).
                conditionText = null;
                previous = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                next = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                if (previous != null)
                {
                    if (previous.BasedOn != null)
                    {
                        if (previous.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            if (previous.BasedOn.ObjKey == basedOnRef.ObjKey)
                            {
                                // A neighbour whose Condition was edited by hand no longer counts
                                // as a range partner.
                                if (previous.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                                {
                                    conditionText = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                                }
                            }
                        }
                    }
                }
                // With no preceding partner the default is equality, unless the following sibling
                // is a partner, which makes this filter the lower bound (>=). Example: adjacent
                // FromDate and ToDate filters on OrderDate give OrderDate >= &FromDate and
                // OrderDate <= &ToDate. In a run of three, the middle and last filters both get
                // <=.
                if (conditionText == null)
                {
                    conditionText = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                    if ((next != null) && (next.BasedOn != null))
                    {
                        if (next.BasedOn.BasedOn == BasedOnType.Attribute)
                        {
                            if (next.BasedOn.ObjKey == basedOnRef.ObjKey)
                            {
                                if (next.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                                {
                                    conditionText = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                conditionText = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // Both tokens appear several times in the templates, and Replace substitutes every
            // occurrence.
            conditionText = conditionText.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
            conditionText = conditionText.Replace("<attName>", att.Name);

            return conditionText;
        }

        #endregion

        /// <summary>
        /// Returns the variable that carries the filter's value, using the same mode rule as the
        /// condition builders. Native filters share the root SearchText variable, and other modes
        /// use this node's FilterVariable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
            {
                return GetVariableNameFromId("FilterVariable");
            }
            else
            {
                return this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            }
        }

        #region IValidateNode Members

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
        /// LONGVARCHAR, otherwise an error naming the filter and pointing at this node is added and
        /// false is returned. Every other filter type passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            switch (this.FilterType)
            {
                case FilterTypeEnum.StringSearch:
                    eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
                    if ((type != eDBType.CHARACTER) && (type != eDBType.VARCHAR) && (type != eDBType.LONGVARCHAR))
                    {
                        output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }

            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="layoutRoot">The layout root.</param>
        /// <returns></returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Native filters have no on-screen field, so layout generation is refused with an
            // exception, and so is any unrecognised mode. The two on-screen modes differ only in
            // which template container table they start from.
            switch ((Parent as FiltersNode).VisualizationMode)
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

        /// <summary>
        /// Gets the layout for on screen filter.
        /// </summary>
        /// <param name="fieldContainerTable">The field container table.</param>
        /// <returns></returns>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            // ImportNode makes a deep copy in a fresh document. Edits to it therefore leave the
            // shared layout template untouched and reusable for the next filter. The copy is then
            // renamed to this node's FieldContainer control name and returned as XML text.
            XmlNode dataNode;

            dataNode = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(dataNode);
            SDLayoutHelper.SetProperty(dataNode, "controlName", GetControlNameFromId("FieldContainer"));
            return dataNode.OuterXml;
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfoNode child is optional. Without one, the dictionary stays empty and
            // the generated control gets no extra properties.
            ControlInfoNode ctrlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (ctrlInfoNode != null)
            {
                ctrlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Updates the field content.
        /// </summary>
        /// <param name="tableNode">The table node.</param>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataNode;
            string controlContent;
            LabelPositionEnum maskPosition = LabelPositionEnum.None;
            XmlAttribute classAtt;
            ClassType classType;
            XmlAttribute labelPositionAtt;
            Dictionary<string, object> props;

            // The template marks the field slot with a data element bound to the literal
            // &FilterVariable. A template without that slot cannot be filled, so an exception is
            // thrown.
            dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            labelPositionAtt = dataNode.Attributes["labelPosition"];
            if (labelPositionAtt != null)
            {
                // The label position is parsed case-insensitively, and an unknown name makes
                // Enum.Parse throw. When the attribute is absent the position stays None.
                maskPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);
            }

            classAtt = dataNode.Attributes["class"];
            if (classAtt != null)
            {
                classType = new ClassType(this.FormDesignerPart.Model, classAtt.Value);
            }
            else
            {
                classType = null;
            }

            props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);
            // On-demand filters bind the visible field to the temporary variable, matching the
            // extra variable GetVariables yields in that mode. Other modes bind the FilterVariable
            // directly.
            controlContent = SDLayoutHelper.Variable(((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable")),
                                    maskPosition, this.Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
            // Replacing the parent's inner XML discards the placeholder data element and anything
            // else inside that parent, leaving only the generated control.
            dataNode.ParentNode.InnerXml = controlContent;
        }
        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Iterator method, so variables are created only as the caller enumerates them. The first
        /// result is the FilterVariable, typed from the BasedOn domain or, for any other BasedOn
        /// kind, from the attribute with the same key.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var;

            // Output variable.
            var = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            else
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

            yield return new FormVariable(var, "FilterVariable");

            // The temporary variable is added only in OnDemand mode and is typed exactly like the
            // main one. UpdateFieldContent binds the on-demand field to it.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {

                // Temp variable.
                var = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                    var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
                else
                    var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Gets the top field container table layout control name.
        /// </summary>
        /// <param name="layoutRoot">The layout root.</param>
        /// <returns></returns>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Date and timestamp filters prefer the TopFiltersDateFieldContainer table, and every
            // other type uses TopFiltersFieldContainer. If the preferred table is missing, it
            // falls back to the general container, and returns null when neither exists.
            eDBType attType;
            XmlNode fieldContainerTableNode;

            attType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            switch (attType)
            {
                case eDBType.TIMESTAMP:
                case eDBType.DATE:
                    fieldContainerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersDateFieldContainer"));
                    break;
                case eDBType.CHARACTER:
                default:
                    fieldContainerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "TopFiltersFieldContainer"));
                    break;
            }

            return fieldContainerTableNode ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Gets the on demand field container table layout control name.
        /// </summary>
        /// <param name="layoutRoot">The layout root.</param>
        /// <returns></returns>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Same selection as the top-container lookup, using the
            // OnDemandFiltersDateFieldContainer and OnDemandFiltersFieldContainer tables with the
            // same fallback to the general table.
            eDBType attType;
            XmlNode fieldContainerTableNode;

            attType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            switch (attType)
            {
                case eDBType.TIMESTAMP:
                case eDBType.DATE:
                    fieldContainerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersDateFieldContainer"));
                    break;
                case eDBType.CHARACTER:
                default:
                    fieldContainerTableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersFieldContainer"));
                    break;
            }

            return fieldContainerTableNode ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        #endregion

        public override int GetHelpPageId()
        {
            // The same constant is returned for every filter node, whatever its properties.
            return 20008;
        }
    }
}
