/*
 * Represents one filter on a panel's list and holds its properties. It computes default values for
 * its condition and condition-attributes properties, declares the variables the filter needs and
 * produces its layout XML. Most outputs depend on the parent FiltersNode's visualization mode. In
 * Native mode, conditions refer to the root node's shared "SearchText" variable, and no layout can
 * be generated. Otherwise conditions refer to this node's own "FilterVariable". OnDemand mode adds
 * a "TempFilterVariable", and that variable is the one placed in the layout. Layout output copies
 * a field-container table template from the layout root, replaces its &FilterVariable data element
 * with this filter's variable, and renames the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
    /// ones passed below to GetControlNameFromId and GetVariableNameFromId. Their name patterns
    /// embed {InternalName}, so two filters with different internal names get different variable
    /// and container patterns.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.WrappingSDPanel, ControlVisibilityType_Enum.FilterIced, "FilterContainer_{InternalName}", false)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Normal, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Normal, "Temp_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable",
        typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FilterNode : BaseDesignerNode,
        INoSkip,
        INodeGetDefaultValue,
        INodeIsVisibleProperty,
        IVariablesGenerator,
        ISDLayoutGenerator
    {
        /// <summary>
        /// The caption shown for the node is its internal name, consistent with CaptionProperties =
        /// "InternalName" on the class.
        /// </summary>
        public override string InternalCaption
        {
            get { return InternalName; }
        }

        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Marked NotNull, and most methods below dereference it without a check. It is read either
        /// as an attribute reference or as a domain reference.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// Whether this property is shown is decided by IsVisibleProperty: only StringSearch
        /// filters show it. Its default comes from GetConditionAttributesDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [NodePropertyDefinition(NotNull = false)]
        public Jalnora.SELDAZO.Common.Types.AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.AttributeReferenceList>("ConditionAttributes"); }
            set { SetPropertyValue("ConditionAttributes", value); }
        }

        /// <summary>
        /// The resolver lists exactly the values the default is computed from. FilterType picks the
        /// branch, BasedOn and InternalName drive the Standard default, and ConditionAttributes
        /// drives the StringSearch default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
        }

        [Category("Form")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Only ConditionAttributes has conditional visibility; any other property name returns
        /// true. For a Standard filter, ConditionAttributes is therefore hidden.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return (propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch);
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. For Condition, that fails with a
        /// filter type other than Standard or StringSearch, or a StringSearch filter with no
        /// condition attributes. Any property name other than Condition and ConditionAttributes
        /// always yields false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Condition")
            {
                // FilterType is read from this node itself, while the Standard branch reads
                // BasedOn and InternalName from the supplied property bag.
                FilterTypeEnum filterType = FilterType;
                switch (filterType)
                {
                    case FilterTypeEnum.Standard:
                        value = GetStandardConditionDefaultValue(properties);
                        break;

                    case FilterTypeEnum.StringSearch:
                        value = GetStringSearchConditionDefaultValue();
                        break;
                    default:
                        break;
                }
            }
            else if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }

            return value != null;
        }

        /// <summary>
        /// Builds the default attribute list in order. First comes the BasedOn attribute, if
        /// BasedOn is an attribute. Then, when the filter sits under a grid, it adds the grid's
        /// string-typed attributes and string-typed attribute-loaded variables. Entries are
        /// deduplicated by entity key. Example: a filter based on CustomerName in a grid showing
        /// CustomerName and CustomerCity (both strings) and CustomerId (numeric) yields
        /// [CustomerName, CustomerCity].
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            Jalnora.SELDAZO.Common.Types.AttributeReferenceList attRefList = new Jalnora.SELDAZO.Common.Types.AttributeReferenceList();

            Jalnora.Genexus.Common.Objects.Attribute att = null;
            BaseGridNode gridNode = null;
            // A domain-based filter adds nothing here, so its list contains only what the grid
            // contributes.
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                att = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                attRefList.ReferencedAttributes.Add(new Jalnora.Architecture.Common.Objects.KBObjectReference(att));
            }

            // The grid is found only with exact nesting: this node's parent is a FiltersNode and
            // that node's parent is a BaseGridNode.
            if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
            {
                gridNode = Parent.Parent as BaseGridNode;
            }
            
            if (gridNode != null)
            {
                // default(GridType_Enum) is the enum's zero value, treated the same as
                // WithBaseTable. Other grid types contribute no attributes.
                if (gridNode.GridType == GridType_Enum.WithBaseTable || gridNode.GridType == default(GridType_Enum))
                {
                    foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAttribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        // The All check compares entity keys, so an attribute already added (such
                        // as the BasedOn attribute) is not added a second time.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type) &&
                            attRefList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            attRefList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only variables based on an attribute and loaded from it count. Their BasedOn
                    // ObjKey is compared with the entity keys already in the list.
                    foreach (IGridVariableNode gridVar in gridNode.GridVariables.Where((IGridVariableNode v) => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAtt = gridVar.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAtt.Type) &&
                            attRefList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
                        {
                            attRefList.ReferencedAttributes.Add(new Jalnora.Architecture.Common.Objects.KBObjectReference(gridAtt));
                        }
                    }
                }
            }

            return attRefList;
        }
        
        /// <summary>
        /// Produces one "like" clause per condition attribute, joins them with " or ", and guards
        /// the whole expression with a single emptiness test. Example: attributes Name (string) and
        /// Code (numeric) with variable Search give: Name like "%" + &amp;Search + "%" or
        /// Code.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            // An empty list yields null, which makes GetDefaultValue report no default for
            // Condition.
            if (ConditionAttributes.ReferencedAttributes.Count <= 0)
            {
                return null;
            }

            KBModel model = (KBModel)this.FormDesignerPart.Model;
            string searchText;
            // In Native mode every filter searches the root node's single SearchText variable;
            // otherwise each filter uses its own FilterVariable.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
            {
                searchText = (string)((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
            }
            else
            {
                searchText = (string)GetVariableNameFromId("FilterVariable");
            }
            List<string> conditions = new List<string>();

            foreach (KBObjectReference refAtt in ConditionAttributes.ReferencedAttributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);

                // Non-string attributes are converted with ToString() so the same substring match
                // applies to them.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                {
                    conditions.Add(att.Name + " like \"%\" + &" + searchText + " + \"%\"");
                }
                else
                {
                    conditions.Add(att.Name + ".ToString() like \"%\" + &" + searchText + " + \"%\"");
                }

            }
            return string.Join(" or ", conditions) + " when not &" + searchText + ".IsEmpty()";
        }

        /// <summary>
        /// Returns a ConditionType with null condition text when BasedOn is missing, not an
        /// attribute (for example a domain), or the bag's InternalName is empty. The returned
        /// object is still non-null, so GetDefaultValue reports a default.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            ConditionType value;

            string condition = null;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(FormDesignerPart.KBObject, condition);
                return value;
            }

            KBModel model = (KBModel)FormDesignerPart.Model;

            Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(model, basedOn.ObjKey);

            // The mode decides which variable the condition tests: the shared SearchText variable
            // in Native mode, this filter's own variable otherwise.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
            {
                condition = GetConditionForNativeFilter(att);
            }
            else
            {
                // Condition based on &FilterVariable
                condition = GetConditionForInScreenFilter(basedOn, att);
            }

            value = new ConditionType(FormDesignerPart.KBObject, condition);
            return value;
        }
        
        /// <summary>
        /// String attributes use the StringSearch template from the designer settings; any other
        /// type gets a substring match on its ToString() text. Example: attribute Price with
        /// variable Search gives: Price.ToString() like "%"+&amp;Search+"%" when not
        /// &amp;Search.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition = null;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            // Placeholder replacement runs after the template is chosen, so <varName> and
            // <attName> inside the settings template are substituted as well.
            condition = condition.Replace("<varName>", (string)((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
                
        }
        
        /// <summary>
        /// String attributes use the settings template, and other non-date types get an equality
        /// test. Date and datetime attributes may become one end of a range when an adjacent
        /// sibling filter targets the same attribute.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition = null;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The XPath picks only the immediately adjacent element on each side; if that
                // element is not a FilterNode, the cast gives null and no pairing happens.
                FilterNode prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // The previous sibling is checked first. A match needs the same BasedOn attribute
                // and a sibling Condition still at its default; a sibling with an explicitly set
                // Condition never pairs. Example: two consecutive default filters on OrderDate
                // give the first ">=" (via its next sibling) and the second "<=" (via its previous
                // sibling). With three in a row, the middle one also gets "<=".
                if (prevFilter != null &&
                    prevFilter.BasedOn != null &&
                    prevFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
                    prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextFilter != null &&
                    nextFilter.BasedOn != null &&
                    nextFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
                    nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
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

            // Only this filter's own FilterVariable is substituted here, even in OnDemand mode
            // where the layout shows TempFilterVariable.
            condition = condition.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);

            return condition;
         }
        
        /// <summary>
        /// Chooses the same variable the conditions test: this filter's FilterVariable unless the
        /// parent is in Native mode, where it is the root's SearchText.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
            {
                return (string)GetVariableNameFromId("FilterVariable");
            }
            else
            {
                return (string)((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
            }
        }

        /// <summary>
        /// A StringSearch filter must be based on a CHARACTER, LONGVARCHAR or VARCHAR type.
        /// Otherwise it adds an error positioned at this node and fails validation. Standard
        /// filters always pass this check.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType attrType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
                if (attrType != eDBType.CHARACTER && attrType != eDBType.LONGVARCHAR && attrType != eDBType.VARCHAR)
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }
	    return true;
        }
        
        /// <summary>
        /// Native mode has no per-filter layout and throws. OnDemand and FixedPosition differ only
        /// in which container template is copied, and any other mode throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((FiltersNode)Parent).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
                default:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }
        }

        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            // ImportNode with deep = true creates a copy in a new document, so the edits below
            // leave the template under layoutRoot unchanged.
            XmlNode fieldNode = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(fieldNode);
            // The copied container is renamed to this filter's own "FieldContainer" control name,
            // so several filters built from one template get separate names.
            SDLayoutHelper.SetProperty(fieldNode, "controlName", GetControlNameFromId("FieldContainer"));
                        
            return fieldNode.OuterXml;
        }

        /// <summary>
        /// Without a ControlInfoNode child, the dictionary is left as passed in.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// The template must contain a data element bound to the placeholder "&amp;FilterVariable";
        /// if it does not, an exception is thrown. Its labelPosition (parsed case-insensitively,
        /// None when absent) and class are carried over to the generated variable.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode filterVarNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (filterVarNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            
            LabelPositionEnum labelPosition = LabelPositionEnum.None;
            XmlAttribute labelPositionAttr = filterVarNode.Attributes["labelPosition"];
            if (labelPositionAttr != null)
            {
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttr.Value, true);
            }

            XmlAttribute classAttr = filterVarNode.Attributes["class"];
            ClassType cssclass = classAttr == null ? null : new ClassType((KBModel)FormDesignerPart.Model, classAttr.Value);

            Dictionary<string, object> props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);

            // OnDemand layouts show the temporary variable; FixedPosition layouts show the filter
            // variable itself.
            string data = SDLayoutHelper.Variable(this.GetVariableNameFromId(((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.OnDemand ? "TempFilterVariable" : "FilterVariable"),
                labelPosition,
                Description,
                false,
                cssclass,
                true,
                InvisibleModeEnum.CollapseSpace,
                true,
                Description,
                null,
                props);

            // Setting InnerXml on the parent replaces every child of that parent, not only the
            // placeholder element.
            filterVarNode.ParentNode.InnerXml = data;
        }

        /// <summary>
        /// Always yields FilterVariable, then yields TempFilterVariable only in OnDemand mode. Both
        /// are typed from BasedOn: a domain when BasedOn is a domain, otherwise an attribute
        /// lookup. Because this is an iterator, nothing runs and the parent mode is not read until
        /// the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            var filterNode = this;

            Jalnora.Genexus.Common.Variable filterVar = new Jalnora.Genexus.Common.Variable(varPart);
            if (filterNode.BasedOn.BasedOn == BasedOnType.Domain)
                filterVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(filterNode.FormDesignerPart.Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            else
                filterVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(filterNode.FormDesignerPart.Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

            yield return new FormVariable(filterVar, "FilterVariable");

            if (((FiltersNode)filterNode.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Jalnora.Genexus.Common.Variable tempFilterVar = new Jalnora.Genexus.Common.Variable(varPart);
                if (filterNode.BasedOn.BasedOn == BasedOnType.Domain)
                    tempFilterVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(filterNode.FormDesignerPart.Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                else
                    tempFilterVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(filterNode.FormDesignerPart.Model, filterNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(tempFilterVar, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Date and datetime types look for TopFiltersDateFieldContainer first. When that table is
        /// absent, and for any other type, TopFiltersFieldContainer is used.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType attrType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            string containerName = (attrType == eDBType.DATE || attrType == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", containerName));

            return fieldContainerTable ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Same selection as the top-filters lookup, using the OnDemand container names: the date
        /// container first for date and datetime types, then the generic OnDemand container.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType attrType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            string containerName = (attrType == eDBType.DATE || attrType == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", containerName));

            return fieldContainerTable ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }
        
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
