/*
 * Represents one filter in a panel designer and turns it into generated artifacts. It stores its
 * settings in the node's property bag: description, the attribute or enum it is based on, filter
 * type, condition attributes, condition and no-skip. GetDefaultValue fills in ConditionAttributes
 * and Condition on demand, building condition text from the attribute type, the parent
 * FiltersNode's visualization mode and neighbouring filters. GetVariables yields the filter's
 * variables, and GetLayout copies a field-container table from a layout template and rebinds it to
 * those variables. Most paths cast Parent to FiltersNode and dereference it, so the node assumes
 * it sits under one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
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
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("FilterVariable", "TempFilterVariable", "FieldContainer") are the
    /// ones passed later to GetVariableNameFromId and GetControlNameFromId; their name templates
    /// are built from InternalName.
    /// </summary>
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Visible, "{InternalName}", isAttrNot: true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Visible, "Temp_{InternalName}", isAttrNot: true)]
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    [ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.Visible, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator,
        ISDLayoutGenerator, INoSkip
    {
        /// <value>
        /// The caption is the value of the InternalName property.
        /// </value>
        public override string InternalCaption
        {
            // The caption shown for the node is just its InternalName, which the error message in
            // InternalValidateData also uses.
            get { return InternalName; }
        }

        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Marked NotNull, and most methods here dereference BasedOn without checking it, so a
        /// filter with no BasedOn fails in variable, layout and validation code.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Type of Filter Node = Standard/StringSearch
        /// </summary>
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// Its default comes from GetConditionAttributesDefaultValue, and IsVisibleProperty shows
        /// it only for StringSearch filters.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        public AttributeReferenceList ConditionAttributes
        {
            get
            {
                return GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// Its default text depends on FilterType: a per-attribute condition for Standard filters,
        /// or an OR of "like" conditions over ConditionAttributes for StringSearch filters.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Form")]
        [System.ComponentModel.DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Every property except ConditionAttributes is visible; ConditionAttributes is visible
        /// only when FilterType is StringSearch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return
                !(propertyName == "ConditionAttributes") || FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Only ConditionAttributes and Condition have computed defaults; any other property name,
        /// or an unrecognised FilterType, sets value to null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ConditionAttributes":
                    value = GetConditionAttributesDefaultValue();
                    break;
                case "Condition":
                    switch (FilterType)
                    {
                        case FilterTypeEnum.Standard:
                            value = GetStandardConditionDefaultValue(properties);
                            break;
                        case FilterTypeEnum.StringSearch:
                            value = GetStringSearchConditionDefaultValue();
                            break;
                        default:
                            value = null;
                            break;
                    }

                    break;
                default:
                    value = null;
                    break;
            }

            // Returning false tells the caller no default was produced, as when a StringSearch
            // filter has no condition attributes yet.
            return value != null;
        }

        #region Default Values

        /// <summary>
        /// Builds the default list in order: the BasedOn attribute first (only when BasedOn is an
        /// attribute), then, for a filter inside a grid, every string-typed grid attribute and
        /// every string-typed grid variable loaded from an attribute. Entries whose key is already
        /// in the list are skipped.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList value = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                // The BasedOn attribute is added first, since it is the most usual.
                Jalnora.Genexus.Common.Objects.Attribute att =
                    KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                value.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            // If it is a Filter to be used within a grid, try to guess the rest of condition attributes.
            if (this.Parent is FiltersNode)
            {
                // The filter's parent is FiltersNode and its grandparent is the grid. Only grids
                // of type WithBaseTable or WithoutBaseTable contribute attributes; any other grid,
                // or no grid at all, leaves only the BasedOn attribute.
                BaseGridNode baseGridNode = ((FiltersNode)this.Parent).Parent as BaseGridNode;
                if ((baseGridNode != null) &&
                    ((baseGridNode.GridType == GridType_Enum.WithBaseTable) ||
                     (baseGridNode.GridType == GridType_Enum.WithoutBaseTable)))
                {
                    foreach (IGridAttributeNode gridAtt in baseGridNode.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAttr =
                            gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        // The key check prevents duplicates. If the filter is based on attribute
                        // Name and the grid also shows Name, Name is added once, from the BasedOn
                        // step.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttr.Type) &&
                            value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            value.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only grid variables that are based on an attribute and load their value from
                    // it are considered, because only those resolve to an attribute.
                    foreach (IGridVariableNode gridVariableNode in baseGridNode.GridVariables.Where(
                                 v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAttr =
                            gridVariableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttr.Type) &&
                            value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVariableNode.BasedOn.ObjKey))
                        {
                            value.ReferencedAttributes.Add(new KBObjectReference(gridAttr));
                        }
                    }
                }
            }
            return value;
        }

        private string GetStringSearchConditionDefaultValue()
        {
            // With no condition attributes there is nothing to search, so null makes
            // GetDefaultValue report no default.
            if (this.ConditionAttributes.ReferencedAttributes.Count <= 0)
            {
                return null;
            }

            KBModel model = (KBModel)FormDesignerPart.Model;
            // Native filters search with the root element's shared SearchText variable. The other
            // modes use this filter's own FilterVariable.
            string searchText = ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                ? this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")
                : GetVariableNameFromId("FilterVariable");
            List<string> conditions = new List<string>();

            // {0} like "%" + &SearchText1 + "%"
            foreach (Jalnora.Genexus.Common.Objects.Attribute att in this.ConditionAttributes.ReferencedAttributes
                .Select(r => (Jalnora.Genexus.Common.Objects.Attribute)r.GetKBObject(model)))
            {
                // Non-string attributes are converted with ToString() so the "like" pattern can
                // still be applied to them.
                if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                {
                    conditions.Add(att.Name + ".ToString() like \"%\" + &" + searchText + " + \"%\"");
                }
                else
                {
                    conditions.Add(att.Name + " like \"%\" + &" + searchText + " + \"%\"");
                }
            }

            // Conditions are joined with " or " and guarded once at the end. For a string
            // attribute Name, a numeric attribute Code and variable V, the result is: Name like
            // "%" + &V + "%" or Code.ToString() like "%" + &V + "%" when not &V.IsEmpty()
            return string.Join(" or ", conditions) +
                   " when not &" + searchText + ".IsEmpty()";
        }

        private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object value;
            // BasedOn and InternalName are read from the supplied property bag rather than this
            // node's getters, so the default reflects the values being edited.
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            // Without an attribute-based BasedOn or an InternalName, no condition can be written,
            // so an empty ConditionType (null text) is returned instead of null.
            if ((basedOnRef == null) || (basedOnRef.BasedOn != BasedOnType.Attribute) ||
                string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(this.FormDesignerPart.KBObject, null);
            }
            else
            {
                Jalnora.Genexus.Common.Objects.Attribute att =
                    (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);
                string condition;

                // Native filters use the shared search-text pattern. OnDemand and FixedPosition
                // filters use their own variable and a comparison chosen by attribute type.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    // Native Filter
                    condition = GetConditionForNativeFilter(att);
                }
                else
                {
                    // OnScreen Filter
                    condition = GetConditionForInScreenFilter(basedOnRef, att);
                }

                value = new ConditionType(this.FormDesignerPart.KBObject, condition);
            }

            return value;
        }

        /// <summary>
        /// Non-string attributes get a fixed ToString() "like" pattern. String attributes use the
        /// StringSearch template from the designer settings. In both cases "&lt;varName&gt;"
        /// becomes the root SearchText variable and, last, "&lt;attName&gt;" becomes the attribute
        /// name. The settings template is therefore expected to use the same placeholders.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string argsAsString;

            if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                argsAsString = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
                argsAsString = argsAsString.Replace("<varName>",
                    this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            }
            else
            {
                argsAsString = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
                               " when not &<varName>.IsEmpty()";
                argsAsString = argsAsString.Replace("<varName>",
                    this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            }

            return argsAsString.Replace("<attName>", att.Name);
        }

        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string argsAsString;

            // String attributes use the StringSearch template from settings; date and datetime
            // attributes may form a range; every other type gets an equality test. Each branch
            // appends the "when not ... IsEmpty()" guard, so an empty variable disables the
            // condition.
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                // For string attribute
                argsAsString = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
                               " when not &<varName>.IsEmpty()";
            }
            else if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATETIME))
            {
                // Two consecutive filters based on the same date attribute define a range.
                FilterNode prevFilterNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextFilterNode = SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // The immediately adjacent sibling filters are checked. A neighbour counts only if
                // it is a FilterNode based on the same attribute and its Condition is still the
                // default. For two consecutive OrderDate filters, the first finds a matching next
                // sibling and gets ">=", and the second finds a matching previous sibling and gets
                // "<=". The previous sibling is checked first, so in a run of three the middle one
                // gets "<=".
                if ((prevFilterNode != null) && (prevFilterNode.BasedOn != null) &&
                    (prevFilterNode.BasedOn.BasedOn == BasedOnType.Attribute) &&
                    (prevFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey) &&
                    ((Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor)prevFilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    // Last filter of the range
                    argsAsString = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if ((nextFilterNode != null) && (nextFilterNode.BasedOn != null) &&
                         (nextFilterNode.BasedOn.BasedOn == BasedOnType.Attribute) &&
                         (nextFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey) &&
                         ((Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor)nextFilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    // First filter of the range
                    argsAsString = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    // A lone date filter, or one whose neighbours have edited conditions, compares
                    // for equality.
                    argsAsString = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                // For others BasedOn
                argsAsString = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // The placeholders are substituted last so that all branches, including the settings
            // template, share them. Attribute OrderDate with variable V gives: OrderDate >= &V
            // when not &V.IsEmpty()
            argsAsString = argsAsString.Replace("<attName>", att.Name);
            argsAsString = argsAsString.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
            return argsAsString;
        }

        /// <summary>
        /// Gets the name of the filter variable, or the SearchText variable of the root element for native filters.
        /// </summary>
        /// <returns></returns>
        internal string GetVariableNameForLoadEvent()
        {
            // Picks the same variable the default condition uses: the filter's own variable unless
            // the parent is Native, where the root SearchText variable is used. Unlike other call
            // sites, this uses a hard cast, so a non-FiltersNode parent throws
            // InvalidCastException rather than NullReferenceException.
            if (((FiltersNode) this.Parent).VisualizationMode != VisualizationModeEnum.Native)
            {
                return GetVariableNameFromId("FilterVariable");
            }
            else
            {
                return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            }
        }

        #endregion

        #region Validations

        /// <summary>
        /// Only StringSearch filters are checked. Other filter types always pass.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // A StringSearch filter must be based on a string type
            if (FilterType != FilterTypeEnum.StringSearch)
            {
                return true;
            }

            // Only CHARACTER, VARCHAR and LONGVARCHAR pass. Any other type adds an error
            // positioned at this node, with its caption, and returns false.
            switch (((ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type)
            {
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    return true;
                default:
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(
                            Messages.FilterValidationStringSearchMustBeString, this.InternalCaption),
                            Jalnora.Common.Diagnostics.MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
            }
        }
        #endregion

        #region SDPanelLayout

        /// <summary>
        /// Generates SDLayout for Filters nodes.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="layoutRoot"></param>
        /// <returns></returns>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // Native filters have no layout of their own and throw. OnDemand and FixedPosition
            // each pick their template table and share the same filling code. Any other mode falls
            // through to the "unknown" exception.
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    {
                        throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                    }
                case VisualizationModeEnum.OnDemand:
                    {
                        System.Xml.XmlNode fieldContainerTableNode =
                            GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
                        return GetLayoutForOnScreenFilter(fieldContainerTableNode);
                    }
                case VisualizationModeEnum.FixedPosition:
                    {
                        System.Xml.XmlNode fieldContainerTableNode =
                            GetTopFieldContainerTableLayoutControlName(layoutRoot);
                        return GetLayoutForOnScreenFilter(fieldContainerTableNode);
                    }
            }
            throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
        }

        /// <summary>
        /// Copies the fieldContainerTable taken from layoutRoot, fills it with this filter's content
        /// and returns it with the control name of this filter.
        /// </summary>
        /// <returns></returns>
        private string GetLayoutForOnScreenFilter(System.Xml.XmlNode fieldContainerTable)
        {
            System.Xml.XmlNode layoutNode;

            // ImportNode with deep=true copies the template table into a new document, so the
            // edits below never touch the shared layout template that other filters copy from.
            layoutNode = (System.Xml.XmlNode)new System.Xml.XmlDocument().ImportNode(fieldContainerTable, true);

            // If no template table was found, fieldContainerTable is null here and ImportNode
            // fails before any content is filled.
            UpdateFieldContent(layoutNode);

            // Renaming the copy to this filter's FieldContainer control name keeps each filter's
            // table distinct once several are inserted into the layout.
            SDLayoutHelper.SetProperty(layoutNode, "controlName", GetControlNameFromId("FieldContainer"));

            return layoutNode.OuterXml;
        }

        /// <summary>
        /// Adds the control properties to the Table layout
        /// </summary>
        /// <param name="props">The props with Label Text and the static labels id</param>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // A ControlInfoNode child is optional. Without one, props stays empty and the variable
            // is generated with no extra control properties.
            var controlInfo = this.GetChildByType<ControlInfoNode>() as ControlInfoNode;
            if (controlInfo != null)
                controlInfo.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Generates SDPanel Layout XML for Fully Visible Filter node.
        /// </summary>
        /// <param name="tableNode"></param>
        private void UpdateFieldContent(System.Xml.XmlNode tableNode)
        {
            System.Xml.XmlNode queryNodeFilter;
            LabelPositionEnum labelPositionEnum;
            System.Xml.XmlAttribute labelPosition;
            ClassType domain;
            System.Xml.XmlAttribute cssClassAttr;
            Dictionary<string, object> props;
            string variableLayout;

            // The template must contain a data element bound to the literal "&FilterVariable"
            // placeholder. Without it the layout cannot be bound, so generation throws.
            queryNodeFilter = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (queryNodeFilter == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            labelPositionEnum = LabelPositionEnum.None;
            labelPosition = (System.Xml.XmlAttribute) queryNodeFilter.Attributes["labelPosition"];
            if (labelPosition != null)
            {
                // The label position is parsed case-insensitively and stays None when the
                // attribute is absent. A value that matches no enum member makes Enum.Parse throw.
                labelPositionEnum =
                    (LabelPositionEnum)
                    Enum.Parse(typeof(LabelPositionEnum), labelPosition.Value, true);
            }

            domain = null;
            cssClassAttr =
                (System.Xml.XmlAttribute) queryNodeFilter.Attributes["class"];
            // A class attribute on the placeholder carries its CSS class over to the generated
            // variable. Without one, domain stays null.
            if (cssClassAttr != null) domain = new ClassType((KBModel)this.FormDesignerPart.Model, cssClassAttr.Value);


            props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);

            // OnDemand filters bind the temporary variable in the layout, since GetVariables
            // creates TempFilterVariable only in that mode. FixedPosition filters bind the filter
            // variable directly.
            variableLayout = SDLayoutHelper.Variable(((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
                    ? GetVariableNameFromId("TempFilterVariable")
                    : GetVariableNameFromId("FilterVariable"),
                labelPositionEnum,
                Description,
                false,
                domain,
                true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);

            // The placeholder's parent gets entirely new content, so anything else inside that
            // parent in the template is discarded.
            queryNodeFilter.ParentNode.InnerXml = variableLayout;
        }

        /// <summary>
        /// Get Variables of this Filter node.
        /// </summary>
        /// <param name="varPart"></param>
        /// <returns></returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Create the variables according to the node definition settings
            Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
            // Enum-based filters take their type from a Domain. Every other BasedOn kind is looked
            // up as an Attribute, and the "as" casts leave the property null when the object is of
            // the other kind.
            if (BasedOn.BasedOn == BasedOnType.Enum)
            {
                variable.DomainBasedOn =
                    KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn =
                    KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            // FilterVariable is yielded in every mode. Because this is an iterator, the code after
            // each yield runs only as the caller keeps enumerating.
            yield return new FormVariable(variable, "FilterVariable");

            // The temporary variable is only needed when the filters are shown on demand
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.OnDemand)
                yield break;

            variable = new Jalnora.Genexus.Common.Variable(varPart);
            if (BasedOn.BasedOn == BasedOnType.Enum)
            {
                variable.DomainBasedOn =
                    KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn =
                    KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(variable, "TempFilterVariable");
        }

        /// <summary>
        /// Get the Top FieldContainer from LayoutTemplate which is used to create a new Node in GetLayout()
        /// </summary>
        /// <param name="layoutRoot">SDLayout xml document's root node.</param>
        /// <returns>First matching top fieldcontainer node.</returns>
        public System.Xml.XmlNode GetTopFieldContainerTableLayoutControlName(System.Xml.XmlNode layoutRoot)
        {
            // Date and datetime filters prefer the date-specific top template. All other types use
            // the general one.
            eDBType attType = ((ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            System.Xml.XmlNode nextNode;
            string name;


            if (attType.Equals(eDBType.DATE) || attType.Equals(eDBType.DATETIME))
            {
                name = "TopFiltersDateFieldContainer";
                nextNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + String.Format("{0}", name) + "\"]");
            }
            else
            {
                name = "TopFiltersFieldContainer";
                nextNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + String.Format("{0}", name) + "\"]");
            }
            // If a date-specific template is missing, the general top template is used. If that is
            // missing too, null is returned and GetLayoutForOnScreenFilter fails on it.
            if (nextNode == null)
            {
                nextNode =
                    layoutRoot.SelectSingleNode(".//table[@controlName=\"" + String.Format("TopFiltersFieldContainer") +
                                                "\"]");
            }
            return nextNode;

        }

        /// <summary>
        /// Get the OnDemand FieldContainer from LayoutTemplate which is used to create a new Node in GetLayout()
        /// </summary>
        /// <param name="layoutRoot">SDLayout xml document's root node.</param>
        /// <returns>First matching OnDemand node.</returns>
        public System.Xml.XmlNode GetOnDemandFieldContainerTableLayoutControlName(System.Xml.XmlNode layoutRoot)
        {
            // Works like GetTopFieldContainerTableLayoutControlName but looks up the OnDemand
            // template names, with the same date-first choice and general fallback.
            Jalnora.Genexus.Common.eDBType attType =
                ((ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            System.Xml.XmlNode nextNode;
            string name;

            if (attType.Equals(Jalnora.Genexus.Common.eDBType.DATE) || attType.Equals(Jalnora.Genexus.Common.eDBType.DATETIME))
            {
                name = "OnDemandFiltersDateFieldContainer";
                nextNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + String.Format("{0}", name) + "\"]");
            }
            else
            {
                name = "OnDemandFiltersFieldContainer";
                nextNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + String.Format("{0}", name) + "\"]");
            }
            // A missing date template falls back to the general OnDemand table. A missing general
            // table still yields null.
            if (nextNode == null)
            {
                nextNode =
                    layoutRoot.SelectSingleNode(".//table[@controlName=\"" +
                                                String.Format("OnDemandFiltersFieldContainer") + "\"]");
            }
            return nextNode;
        }
        #endregion

        #region Override Methods

        public override int GetHelpPageId()
        {
            return 20008;
        }

        #endregion
    }
}
