/*
 * Defines the designer node for one filter of a grid's filters list. The node works out default
 * filter conditions, declares the variables the filter needs and builds the filter's layout XML.
 * Nearly every choice depends on the parent FiltersNode's VisualizationMode. In Native mode,
 * conditions refer to the panel-wide SearchText variable and no layout can be built. In OnDemand
 * and FixedPosition modes, conditions use the node's own FilterVariable and the layout is copied
 * from a template table. Default conditions are string templates whose <attName> and <varName>
 * placeholders are replaced at the end. Most methods cast Parent to FiltersNode, so the node must
 * sit directly under one.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.UI.Framework.Grids;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Helpers.Collections;
    using Jalnora.Common.Properties;
    using Jalnora.Core.UI.Nodes.TypeDescriptors;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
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
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.DeviceProperty.Models;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.DeviceProperty.Resolvers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// The ids FilterVariable, TempFilterVariable and FieldContainer declared here are the ids the
    /// methods below pass to GetVariableNameFromId and GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Exposed, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Exposed, "Temp_{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Submodule, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// The caption shown for the node is its internal name, matching CaptionProperties in the
        /// NodeDefinition attribute.
        /// </summary>
        public override String InternalCaption { get { return this.InternalName; } }

        [NodePropertyDefinition]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get { return this.GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { this.SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// Shown only for StringSearch filters (see IsVisibleProperty); its default comes from
        /// GetConditionAttributesDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        public AttributeReferenceList ConditionAttributes
        {
            get { return this.GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
            set { this.SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// The default depends on FilterType: Standard filters build a condition from BasedOn,
        /// while StringSearch filters OR together a like test for each entry in
        /// ConditionAttributes.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get { return this.GetPropertyValue<ConditionType>("Condition"); }
            set { this.SetPropertyValue("Condition", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Hides ConditionAttributes unless the filter type is StringSearch; every other property
        /// is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ConditionAttributes")
                return this.FilterType == FilterTypeEnum.StringSearch;
            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. A Standard filter always yields
        /// a ConditionType, even one with null text. A StringSearch filter with no condition
        /// attributes yields null, and so does any other filter type, so the method returns false
        /// for them. Other property names also return false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if ("Condition" == propertyName)
            {
                switch (this.FilterType)
                {
                    case FilterTypeEnum.Standard:
                        value = this.GetStandardConditionDefaultValue(properties);
                        break;
                    case FilterTypeEnum.StringSearch:
                        value = this.GetStringSearchConditionDefaultValue();
                        break;
                }
            }
            else if ("ConditionAttributes" == propertyName)
            {
                value = this.GetConditionAttributesDefaultValue();
            }
                        
            return value != null;
        }

        /// <summary>
        /// Builds the candidate list in order: first the BasedOn attribute, then string-typed grid
        /// attributes, then string-typed grid variables loaded from attributes. Entries whose key
        /// is already in the list are skipped.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attributes = new AttributeReferenceList();
            Jalnora.Genexus.Common.Objects.Attribute attribute;

            // The BasedOn attribute is added without a string-type check, unlike the grid entries
            // below.
            if (this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                attribute = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                attributes.ReferencedAttributes.Add(new KBObjectReference(attribute));
            }

            // Grid columns are only harvested when the filter sits in a FiltersNode whose parent
            // is a grid, and only for grids with or without a base table.
            if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent.Parent as BaseGridNode;
                if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.WithoutBaseTable)
                {
                    foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                    {
                        attribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (!Helpers.IsStringDataType(attribute.Type))
                            continue;

                        // All(...) is true when no existing entry has this key, so the negation
                        // skips duplicates. For example, if BasedOn is an attribute that is also a
                        // grid column, it appears only once.
                        if (!attributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                            continue;

                        attributes.ReferencedAttributes.Add(gridAtt.Attribute);
                    }
                
                    // Only grid variables based on an attribute and marked LoadFromAttribute
                    // count. Their key is compared via BasedOn.ObjKey rather than an attribute
                    // reference.
                    foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        attribute = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (!Helpers.IsStringDataType(attribute.Type))
                            continue;

                        if (!attributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                            continue;

                        attributes.ReferencedAttributes.Add(new KBObjectReference(attribute));
                    }
                }
            }
            return attributes;
        }

        /// <summary>
        /// Produces one like clause per condition attribute, joined with " or ", and guarded so the
        /// filter applies only when the search variable is not empty.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            KBModel m = (KBModel)this.FormDesignerPart.Model;
            string stringVariable = this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");

            // Native filters search through the panel's shared SearchText variable, while
            // on-screen filters use their own FilterVariable; GetVariableNameForLoadEvent makes
            // the same choice.
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                stringVariable = this.GetVariableNameFromId("FilterVariable");
            
            List<string> conditions = new List<string>();

            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                foreach (KBObjectReference r in this.ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)r.GetKBObject(m);
                    // Non-string attributes are compared through ToString(). With a string
                    // attribute Name, a numeric attribute Id and a variable named Q, the result
                    // is: Name like "%" + &Q + "%" or Id.ToString() like "%" + &Q + "%" when not
                    // &Q.IsEmpty().
                    if (!Helpers.IsStringDataType(attribute.Type))
                        conditions.Add(attribute.Name + ".ToString() like \"%\" + &" + stringVariable + " + \"%\"");
                    else
                        conditions.Add(attribute.Name + " like \"%\" + &" + stringVariable + " + \"%\"");
                }

                return String.Join(" or ", conditions) + " when not &" + stringVariable + ".IsEmpty()";
            }
            // An empty ConditionAttributes list yields null, which GetDefaultValue reports as no
            // default.
            return null;
        }

        /// <summary>
        /// BasedOn and InternalName are read from the passed property bag, not from this node's
        /// accessors. A condition is only built when BasedOn refers to an attribute and a name is
        /// set; otherwise a ConditionType with null text is returned.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object condition;
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute && !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);
                string value;
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                    value = this.GetConditionForNativeFilter(att);
                else
                    value = this.GetConditionForInScreenFilter(basedOnRef, att);

                condition = new ConditionType(this.FormDesignerPart.KBObject, value);
            }
            else
            {
                condition = new ConditionType(this.FormDesignerPart.KBObject, null);
            }
            return condition;
        }

        /// <summary>
        /// A string attribute uses the StringSearch template from the panel designer settings. Any
        /// other attribute uses a fixed ToString() like template. Both are guarded by the
        /// SearchText variable being non-empty, and the placeholders are replaced afterwards,
        /// including any inside the settings template.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition = null;
            if (!Helpers.IsStringDataType(att.Type))
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
            }
            condition = condition.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// A string attribute uses the settings StringSearch template, a date or datetime attribute
        /// may become one end of a range, and any other type gets an equality test. All of them are
        /// bound to this filter's FilterVariable.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition = null;
            if (Helpers.IsStringDataType(att.Type))
            {
                condition = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // A date range is recognised from adjacent sibling filters based on the same
                // attribute whose Condition is still the default. For two such filters A then B on
                // OrderDate, A has no matching predecessor but a matching successor, so it gets
                // >=, while B's predecessor matches, so it gets <=. A lone date filter gets =.
                FilterNode previousFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // The preceding sibling is tested first, so in a run of three matching filters the
                // middle one also becomes an upper bound (<=).
                if (previousFilter != null && previousFilter.BasedOn != null && previousFilter.BasedOn.BasedOn == BasedOnType.Attribute && previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)previousFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            condition = condition.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }
        
        /// <summary>
        /// Returns the same variable the default conditions refer to: the filter's own variable for
        /// on-screen modes, or the panel's SearchText variable in Native mode.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return this.GetVariableNameFromId("FilterVariable");
            return this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked here. Their BasedOn type must be a string type,
        /// otherwise one error is added and validation fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType basedOnType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
                if (!Helpers.IsStringDataType(basedOnType))
                {
                    output.Add(new OutputError(String.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Native mode throws because there is no layout to build. OnDemand and FixedPosition copy
        /// their respective template table, and any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }
        
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            // ImportNode with deep set to true copies the template table into a new document, so
            // the edits below leave layoutRoot unchanged.
            XmlNode t = new XmlDocument().ImportNode(fieldContainerTable, true);
            this.UpdateFieldContent(t);
            // The copy is renamed to this node's FieldContainer control, so each filter gets its
            // own container name.
            SDLayoutHelper.SetProperty(t, "controlName", this.GetControlNameFromId("FieldContainer"));
            return t.OuterXml;
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode ctrlInfo = this.GetChildByType<ControlInfoNode>();
            if (ctrlInfo != null)
                ctrlInfo.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Locates the template's data element bound to the &amp;FilterVariable placeholder and
        /// carries over its labelPosition and class attributes. It then replaces everything inside
        /// that element's parent with the generated variable markup, so any siblings of the data
        /// element in that parent are replaced too.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            // A template without the placeholder data element cannot be filled, so generation
            // stops with an exception.
            if (dataNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            LabelPositionEnum labelPosition = LabelPositionEnum.PlatformDefault;
            XmlAttribute labelPositionNode = dataNode.Attributes["labelPosition"];
            if (labelPositionNode != null)
            {
                // Parsing ignores case; a value that is not a LabelPositionEnum name makes
                // Enum.Parse throw.
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionNode.Value, true);
            }

            ClassType classType = null;
            XmlAttribute classAttribute = dataNode.Attributes["class"];
            if (classAttribute != null)
            {
                classType = new ClassType(this.FormDesignerPart.Model, classAttribute.Value);
            }

            Dictionary<string, object> customProperties = new Dictionary<string, object>();
            // Any ControlInfoNode child contributes its control properties; without one, the
            // dictionary stays empty.
            AddControlInfoToProperties(customProperties);

            object variableName;
            // In OnDemand mode the on-screen field is bound to the temporary variable, while
            // conditions keep referring to FilterVariable.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
                variableName = this.GetVariableNameFromId("TempFilterVariable");
            else
                variableName = this.GetVariableNameFromId("FilterVariable");
            // The node's Description is passed in two argument positions of the helper call.
            string result = SDLayoutHelper.Variable(variableName, labelPosition, this.Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, customProperties);

            dataNode.ParentNode.InnerXml = result;
        }

        /// <summary>
        /// A lazy iterator that always yields FilterVariable and, only in OnDemand mode, also
        /// yields TempFilterVariable. Both variables are typed from the same BasedOn reference.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable v = new Variable(varPart);
            // Any BasedOn kind other than Domain is treated as an attribute. If the object is not
            // of the cast type, the "as" cast leaves the based-on value null.
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            else
                v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            yield return new FormVariable(v, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.OnDemand)
                yield break;

            v = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            else
                v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            yield return new FormVariable(v, "TempFilterVariable");
        }

        /// <summary>
        /// Date and datetime filters prefer the TopFiltersDateFieldContainer table, and everything
        /// else uses TopFiltersFieldContainer. If the date table is absent, the generic table is
        /// used; if neither exists, the result is null.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            string controlName = (type == eDBType.DATE) || (type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode container = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (container != null)
                return container;
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Same lookup as the fixed-position variant, but using the OnDemand container names and
        /// falling back to OnDemandFiltersFieldContainer.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            string controlName = (type == eDBType.DATE) || (type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode container = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (container != null)
                return container;
            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
