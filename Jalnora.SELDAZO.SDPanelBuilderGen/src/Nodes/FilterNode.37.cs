/*
 * Represents one filter in a panel designer and turns its settings into filter conditions,
 * variables and layout XML. GetDefaultValue fills ConditionAttributes and Condition on demand,
 * choosing a condition template by FilterType, by the parent's visualization mode and by the
 * based-on attribute's data type. Native mode searches through the root element's SearchText
 * variable, while the other modes use this node's own FilterVariable. GetVariables produces
 * FilterVariable, plus TempFilterVariable in OnDemand mode, and GetLayout copies a template table
 * and points its data element at whichever of the two the mode uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Domain = Artech.Genexus.Common.Objects.Domain;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The FieldContainer, FilterVariable and TempFilterVariable ids declared here are the ones
    /// GetControlNameFromId and GetVariableNameFromId are called with below; their name patterns
    /// are built on InternalName.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Auto, "FilterContainer_{InternalName}", false)]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Private, "Temp_{InternalName}", true)]
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        public override string InternalCaption => InternalName;

        [NodePropertyDefinition]
        public string Description
        {
            get => GetPropertyValue<string>("Description");
            set => SetPropertyValue("Description", value);
        }

        /// <summary>
        /// Several members below read BasedOn.BasedOn and BasedOn.ObjKey without a null check, so
        /// they depend on this property being set.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get => GetPropertyValue<BasedOnReference>("BasedOn");
            set => SetPropertyValue("BasedOn", value);
        }

        /// <summary>
        /// FilterType decides which Condition default GetDefaultValue computes and whether
        /// ConditionAttributes is shown at all.
        /// </summary>
        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition]
        public FilterTypeEnum FilterType
        {
            get => GetPropertyValue<FilterTypeEnum>("FilterType");
            set => SetPropertyValue("FilterType", value);
        }

        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [NodePropertyDefinition(NotNull = false)]
        public AttributeReferenceList ConditionAttributes
        {
            get => GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            set => SetPropertyValue("ConditionAttributes", value);
        }

        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        public ConditionType Condition
        {
            get => GetPropertyValue<ConditionType>("Condition");
            set => SetPropertyValue("Condition", value);
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get => GetPropertyValue<bool>("NoSkip");
            set => SetPropertyValue("NoSkip", value);
        }

        /// <summary>
        /// Only ConditionAttributes is ever hidden, and only when FilterType is not StringSearch;
        /// every other property name returns true.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ConditionAttributes" && FilterType != FilterTypeEnum.StringSearch)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Unknown property names and
        /// filter types other than Standard and StringSearch give false with a null value, as does
        /// a StringSearch condition with no attributes.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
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
            return value != null;
        }

        /// <summary>
        /// Starts with the BasedOn attribute when the filter is attribute-based, without checking
        /// its type. It then adds string-typed attributes and attribute-based grid variables loaded
        /// from attributes, and only when the filter sits in a FiltersNode under a BaseGridNode
        /// whose grid has a base table. Example: BasedOn CustomerName with grid attributes
        /// CustomerName, CustomerId (numeric) and City (character) gives [CustomerName, City].
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;

                attList.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            // Outside a FiltersNode-under-grid hierarchy, the list holds at most the BasedOn
            // attribute.
            if (!(this.Parent is FiltersNode) || !(this.Parent.Parent is BaseGridNode baseGridNode))
            {
                return attList;
            }

            if (baseGridNode.GridType == GridType_Enum.WithBaseTable)
            {
                foreach (IGridAttributeNode gridAtt in baseGridNode.GridAttributes)
                {
                    Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        continue;
                    }

                    // All(...) is true when no entry already has this entity key, and also on an
                    // empty list, so this skips only duplicates.
                    if (!attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    {
                        continue;
                    }

                    attList.ReferencedAttributes.Add(gridAtt.Attribute);
                }

                // Only grid variables that are based on an attribute and load their value from it
                // are considered; their ObjKey is compared against the entity keys already
                // collected.
                foreach (IGridVariableNode v in baseGridNode.GridVariables.Where(gridVar => gridVar.BasedOn.BasedOn == BasedOnType.Attribute && gridVar.LoadFromAttribute))
                {
                    Attribute att = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;

                    if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        continue;
                    }

                    if (!attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                    {
                        continue;
                    }

                    attList.ReferencedAttributes.Add(new KBObjectReference(att));
                }
            }

            return attList;
        }

        /// <summary>
        /// Builds one like clause per condition attribute and joins them with " or ". Non-string
        /// attributes are compared through ToString(). Example: attributes Name (character) and
        /// Code (numeric) with variable Search give Name like "%" + &amp;Search + "%" or
        /// Code.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {           
            KBModel model = (KBModel)FormDesignerPart.Model;
            // SearchText is used only in Native mode. A parent that is not a FiltersNode gives
            // null here, which is not Native, so the node's FilterVariable is used.
            string varName = (this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.Native ? (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") : (string)GetVariableNameFromId("FilterVariable");

            List<string> conditions = new List<string>();

            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                foreach (var att in ConditionAttributes.ReferencedAttributes.Select(refAtt => (Attribute)refAtt.GetKBObject(model)))
                {
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        conditions.Add($"{att.Name} like \"%\" + &{varName} + \"%\"");
                    }
                    else
                    {
                        conditions.Add($"{att.Name}.ToString() like \"%\" + &{varName} + \"%\"");
                    }
                }

                // The trailing guard turns the whole or-group off while the search variable is
                // empty.
                return $"{string.Join(" or ", conditions)} when not &{varName}.IsEmpty()";
            }

            // A null result makes GetDefaultValue report that there is no default.
            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the property bag passed in, not from this node's
        /// properties. A missing or non-attribute BasedOn, or an empty name, yields a ConditionType
        /// with null text rather than null, so the Standard branch of GetDefaultValue always
        /// returns true.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object condition;
            string conditionAttr = null;

            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                condition = new ConditionType(FormDesignerPart.KBObject, conditionAttr);
            }
            else
            {
                Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);

                if (this.Parent is FiltersNode filtersNode && filtersNode.VisualizationMode == VisualizationModeEnum.Native)
                {
                    conditionAttr = GetConditionForNativeFilter(att);
                }
                else
                {
                    conditionAttr = GetConditionForInScreenFilter(basedOnRef, att);
                }

                condition = new ConditionType(FormDesignerPart.KBObject, conditionAttr);
            }

            return condition;
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings, and other
        /// types a ToString() like match. Both get an IsEmpty guard, and the placeholders are
        /// filled with the SearchText variable and the attribute name. Example: OrderDate with
        /// variable Search gives OrderDate.ToString() like "%"+&amp;Search+"%" when not
        /// &amp;Search.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Attribute att)
        {
            string conditionAttr;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionAttr = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                conditionAttr = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            // <attName> is replaced after the settings template is appended, so that template may
            // use the placeholder too.
            conditionAttr = conditionAttr.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")).Replace("<attName>", att.Name);
            
            return conditionAttr;
        }

        /// <summary>
        /// For DATE and DATETIME attributes, a filter paired with an adjacent sibling filter on the
        /// same attribute forms a range. Example: consecutive filters FromDate and ToDate, both
        /// based on OrderDate, give FromDate &gt;= (its next sibling matches) and ToDate &lt;= (its
        /// previous sibling matches). An unpaired date filter, and every other non-string type,
        /// uses equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
            string conditionAttr;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionAttr = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The XPath axes pick the nearest sibling on each side; a sibling that is not a
                // FilterNode becomes null through the as cast.
                FilterNode prevSiblingNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextSiblingNode = SelectSingleElement("following-sibling::*[1]") as FilterNode;

                if (prevSiblingNode?.BasedOn != null &&
                    prevSiblingNode.BasedOn.BasedOn == BasedOnType.Attribute &&
                    prevSiblingNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    prevSiblingNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    // The preceding sibling is checked first, so in a run of three matching
                    // filters the middle one becomes the upper bound.
                    conditionAttr = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextSiblingNode?.BasedOn != null &&
                    nextSiblingNode.BasedOn.BasedOn == BasedOnType.Attribute &&
                    nextSiblingNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    nextSiblingNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    conditionAttr = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    conditionAttr = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                conditionAttr = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // Each filter substitutes its own FilterVariable, so the two ends of a date range
            // compare against different variables.
            conditionAttr = conditionAttr.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable")).Replace("<attName>", att.Name);

            return conditionAttr;
        }

        /// <summary>
        /// Returns FilterVariable only for a FiltersNode parent in a non-Native mode. Native mode,
        /// and a parent that is not a FiltersNode, both give the root element's SearchText
        /// variable.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if (Parent is FiltersNode filtersNode &&
                filtersNode.VisualizationMode != VisualizationModeEnum.Native)
            {
                return (string)GetVariableNameFromId("FilterVariable");
            }

            return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked: their BasedOn type must be CHARACTER, LONGVARCHAR
        /// or VARCHAR, otherwise an error positioned at this node is reported and validation fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType eDBType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

                if (eDBType != eDBType.CHARACTER && eDBType != eDBType.LONGVARCHAR && eDBType != eDBType.VARCHAR)
                {
                    output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Native mode has no layout and throws. OnDemand and FixedPosition each use their own
        /// template table. A missing FiltersNode parent, or any other mode, throws the
        /// unknown-render error.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode)?.VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    //no need to generate sdlayout
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);

                case VisualizationModeEnum.OnDemand:
                    return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));

                case VisualizationModeEnum.FixedPosition:
                    return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));

                default:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }
        }

        /// <summary>
        /// ImportNode with deep copy places the template table in a fresh document, so
        /// UpdateFieldContent edits only the copy and the layout under layoutRoot stays unchanged.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode newNode;

            XmlDocument xDoc = new XmlDocument();

            newNode = xDoc.ImportNode(fieldContainerTable, true);

            UpdateFieldContent(newNode);

            //FilterContainer_{InternalName})
            SDLayoutHelper.SetProperty(newNode, "controlName", GetControlNameFromId("FieldContainer")); 

            return newNode.OuterXml;
        }

        /// <summary>
        /// Any ControlInfoNode child adds its settings to the properties passed to
        /// SDLayoutHelper.Variable; without such a child the dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var controlInfo = GetChildByType<ControlInfoNode>();

            controlInfo?.SetControlInfoProperties(props);
        }

        /// <summary>
        /// The template marks the filter's slot with a data element whose attribute is the literal
        /// &amp;FilterVariable; its labelPosition and class are carried over to the generated
        /// variable element.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataVar = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

            if (dataVar != null)
            {
                XmlAttribute labelPositionXmlAttr = dataVar.Attributes["labelPosition"];

                LabelPositionEnum lblPosition;
                if (labelPositionXmlAttr != null)
                {
                    // The label position is parsed case-insensitively, and a missing attribute
                    // means no label.
                    lblPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), (string)labelPositionXmlAttr.Value, true);
                }
                else
                {
                    lblPosition = LabelPositionEnum.None;
                }

                XmlAttribute labelClass = dataVar.Attributes["class"];
                ClassType cls;

                if (labelClass != null)
                {
                    cls = new ClassType(FormDesignerPart.Model, (string)labelClass.Value);
                }
                else
                {
                    cls = null;
                }

                Dictionary<string, object> props = new Dictionary<string, object>();
                AddControlInfoToProperties(props);

                // OnDemand filters bind the layout to TempFilterVariable, and every other mode to
                // FilterVariable. Description serves as both the label and the second text
                // argument.
                string sdLayout = SDLayoutHelper.Variable(GetVariableNameFromId((this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.OnDemand? "TempFilterVariable" : "FilterVariable"), lblPosition, Description, false, cls, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);

                // The whole content of the data element's parent is replaced, so anything else
                // inside that parent is dropped as well.
                dataVar.ParentNode.InnerXml = sdLayout;
            }
            else
            {
                // A template without the &FilterVariable placeholder cannot be filled, so layout
                // generation stops here.
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }
        }

        /// <summary>
        /// Lazily yields FilterVariable, plus a second, separate TempFilterVariable of the same
        /// type in OnDemand mode. KB lookups run only as the sequence is enumerated. A BasedOn kind
        /// other than Domain is treated as an attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);

            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            }

            yield return new FormVariable(var, "FilterVariable");

            if ((Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                var = new Variable(varPart);

                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
                }
                else
                {
                    var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                }

                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        /// <summary>
        /// DATE and DATETIME filters prefer the date-specific top container and fall back to the
        /// general one when the template lacks it.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            string tableName;
            eDBType eDBType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            if (eDBType == eDBType.DATE || eDBType == eDBType.DATETIME)
            {
                tableName = "TopFiltersDateFieldContainer";
            }
            else
            {
                tableName = "TopFiltersFieldContainer";
            }

            XmlNode table = layoutRoot.SelectSingleNode($".//table[@controlName=\"{tableName}\"]");

            if (table is null)
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
            }

            return table;
        }

        /// <summary>
        /// Uses the same date-first lookup with fallback as
        /// GetTopFieldContainerTableLayoutControlName, applied to the on-demand container tables.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            string tableName;
            eDBType eDBType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            if (eDBType == eDBType.DATE || eDBType == eDBType.DATETIME)
            {
                tableName = "OnDemandFiltersDateFieldContainer";
            }
            else
            {
                tableName = "OnDemandFiltersFieldContainer";
            }

            XmlNode table = layoutRoot.SelectSingleNode($".//table[@controlName=\"{tableName}\"]");

            if (table is null)
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
            }

            return table;
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
