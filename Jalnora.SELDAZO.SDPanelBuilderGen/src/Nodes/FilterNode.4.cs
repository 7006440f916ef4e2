/*
 * Represents one filter field inside a panel's filters collection. It supplies default values for
 * its ConditionAttributes and Condition properties, validates string-search filters, declares the
 * variables the filter needs and produces the layout XML for its on-screen field. Most methods
 * read the parent FiltersNode's VisualizationMode, so the node is expected to sit directly under a
 * FiltersNode. Condition defaults are built as text templates whose placeholders are replaced by
 * the filter's own variable name, or, in Native mode, by the root element's SearchText variable.
 * Layout generation finds a container table in a template layout, works on a detached copy of it,
 * and returns that copy as an XML string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{   
    /// <summary>
    /// Declares the ids used throughout this class: FilterVariable and TempFilterVariable, with
    /// name patterns built from InternalName, and FieldContainer, whose generated name
    /// GetLayoutForOnScreenFilter writes into the copied container table.
    /// </summary>
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Public, @"{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Public, @"Temp_{InternalName}", true)]
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
    [ControlDef("FieldContainer", ControlType_Enum.TableLayoutControl, ControlVisibilityType_Enum.PublicSemicolon, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip, ISDLayoutGenerator
    {
        /// <summary>
        /// The node's caption is just its InternalName, so renaming the filter renames what the
        /// designer displays.
        /// </summary>
        public override string InternalCaption
        {
            get 
            {
                return InternalName;
            }
        }

        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// Marked NotNull because GetVariables, InternalValidateData and the container lookups read
        /// BasedOn without checking it.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Chooses which builder GetDefaultValue uses for Condition, and whether
        /// ConditionAttributes is shown at all.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get
            {
                return GetPropertyValue<FilterTypeEnum>("FilterType");
            }
            set
            {
                SetPropertyValue("FilterType", value);
            }
        }


        /// <summary>
        /// Shown only for StringSearch filters (see IsVisibleProperty), and its default comes from
        /// GetConditionAttributesDefaultValue.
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
            set
            {
                SetPropertyValue("ConditionAttributes", value);
            }
        }

        /// <summary>
        /// Its default text depends on FilterType, BasedOn and the parent's visualization mode; see
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get
            {
                return GetPropertyValue<ConditionType>("Condition");
            }
            set
            {
                SetPropertyValue("Condition", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }

        /// <summary>
        /// Only ConditionAttributes can be hidden, and only when FilterType is not StringSearch;
        /// every other property name reports visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "ConditionAttributes")
            {
                return FilterType == FilterTypeEnum.StringSearch;
            }
            
            return true;
        }

        /// <summary>
        /// Returns true only when a non-null default was built. Unknown property names and unknown
        /// filter types give false with value null. A StringSearch filter with no condition
        /// attributes also gives false, while Standard always yields a ConditionType object, even
        /// one holding a null condition.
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
        /// Starts with the BasedOn attribute when the filter is attribute-based. When the filter
        /// sits under a FiltersNode whose parent is a grid with or without a base table, it then
        /// appends the grid's string-typed attributes and attribute-based grid variables, skipping
        /// any already listed. Example: a filter on CustomerName in a grid showing CustomerName,
        /// CustomerCity and numeric CustomerId yields CustomerName, CustomerCity.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList att = new AttributeReferenceList();
            KBModel model = ((FormDesignerPart)FormDesignerPart).Model;

            // The filter's own attribute is added whatever its type; the string-type test applies
            // only to the entries taken from the grid.
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute basedOnAtt = KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                att.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
            }

            if (this.Parent is FiltersNode && ((FiltersNode)this.Parent).Parent is BaseGridNode)
            {
                BaseGridNode gridNode = ((FiltersNode)this.Parent).Parent as BaseGridNode;
                if (gridNode.GridType == GridType_Enum.WithBaseTable || gridNode.GridType == GridType_Enum.WithoutBaseTable)
                {
                    foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute gridAttr = gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                        // Duplicates are detected by comparing entity keys, so an attribute
                        // already added from BasedOn is not listed twice.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttr.Type) && att.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            att.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only variables that are based on an attribute and loaded from it are
                    // candidates; their attribute, not the variable, becomes the reference.
                    foreach (IGridVariableNode gridvar in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        Jalnora.Genexus.Common.Objects.Attribute varAttr = gridvar.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAttr.Type) && att.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridvar.BasedOn.ObjKey))
                        {
                            att.ReferencedAttributes.Add(new KBObjectReference(varAttr));
                        }
                    }
                }
            }

            return att;
        }

        /// <summary>
        /// Builds one "like" clause per condition attribute and joins them with "or", under a
        /// single trailing emptiness guard. Non-string attributes are compared through ToString().
        /// Example, with search variable Search: CustomerName like "%" + &amp;Search + "%" or
        /// CustomerId.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty(). An
        /// empty attribute list returns null, so GetDefaultValue reports no default.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            KBModel model;
            string searchTextVar;
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                model = ((FormDesignerPart)FormDesignerPart).Model;
                // Outside Native mode each filter searches on its own FilterVariable. Native mode
                // shares the root element's SearchText variable.
                if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                {
                    searchTextVar = (string)GetVariableNameFromId("FilterVariable");
                }
                else
                {
                    searchTextVar = (string)((BaseDesignerNode)((FormDesignerPart)FormDesignerPart).RootElement).GetVariableNameFromId("SearchText");
                }

                List<string> conditions = new List<string>();
                foreach (KBObjectReference att in ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute attObj = (Jalnora.Genexus.Common.Objects.Attribute)att.GetKBObject(model);
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attObj.Type))
                    { 
                        conditions.Add(attObj.Name + " like \"%\" + &" + searchTextVar + " + \"%\"");
                    }
                    else
                    {
                        conditions.Add(attObj.Name + ".ToString() like \"%\" + &" + searchTextVar + " + \"%\"");
                    }
                }

                // The guard is appended once, so it applies to the whole or-expression rather than
                // to each clause.
                return string.Join(" or ", conditions) + " when not &" + searchTextVar + ".IsEmpty()";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the supplied property bag. When the filter is not
        /// attribute-based, or has no name yet, it returns a ConditionType holding a null condition
        /// rather than null itself. Otherwise it picks the native or in-screen template builder.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object result;
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                result = new ConditionType(((FormDesignerPart)FormDesignerPart).KBObject, null);
            }
            else
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(((FormDesignerPart)FormDesignerPart).Model, basedOnRef.ObjKey);

                string condition;
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    condition = GetConditionForNativeFilter(att);
                }
                else
                {
                    condition = GetConditionForInScreenFilter(basedOnRef, att);
                }

                result = new ConditionType(((FormDesignerPart)FormDesignerPart).KBObject, condition);
            }
            return result;
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings, and others
        /// use a ToString() "like" match. Both get the emptiness guard, and any &lt;varName&gt; and
        /// &lt;attName&gt; placeholders are then replaced. Example, for numeric Price with search
        /// variable SearchText: Price.ToString() like "%"+&amp;SearchText+"%" when not
        /// &amp;SearchText.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string conditionTemplate;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionTemplate = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                conditionTemplate = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            conditionTemplate = conditionTemplate.Replace("<varName>", (string)((BaseDesignerNode)((FormDesignerPart)FormDesignerPart).RootElement).GetVariableNameFromId("SearchText"));
            conditionTemplate = conditionTemplate.Replace("<attName>", att.Name);
            return conditionTemplate;
        }

        /// <summary>
        /// Date and datetime filters detect range pairs from adjacent sibling filters. The pair
        /// partner must be based on the same attribute and still have its default Condition. A
        /// matching previous sibling makes this filter the upper bound (&lt;=), and a matching next
        /// sibling makes it the lower bound (&gt;=). Example: OrderDateFrom followed by
        /// OrderDateTo, both on OrderDate, give &gt;= and &lt;= respectively; other types use
        /// equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string conditionTemplate;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionTemplate = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                FilterNode prev = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode next = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // Checked before the next sibling, so a middle filter among three matching ones
                // becomes an upper bound.
                if (prev != null && prev.BasedOn != null && prev.BasedOn.BasedOn == BasedOnType.Attribute && prev.BasedOn.ObjKey == basedOnRef.ObjKey && prev.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    conditionTemplate = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (next != null && next.BasedOn != null && next.BasedOn.BasedOn == BasedOnType.Attribute && next.BasedOn.ObjKey == basedOnRef.ObjKey && next.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    conditionTemplate = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    conditionTemplate = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                conditionTemplate = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // In-screen filters always bind to their own FilterVariable, unlike native ones, which
            // use the root's SearchText.
            conditionTemplate = conditionTemplate.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            conditionTemplate = conditionTemplate.Replace("<attName>", att.Name);
            return conditionTemplate;
        }

        /// <summary>
        /// Applies the same variable choice as the condition builders, so code reading the filter
        /// value matches the variable the default condition refers to.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return (string)GetVariableNameFromId("FilterVariable");
            else
                return (string)((BaseDesignerNode)((FormDesignerPart)FormDesignerPart).RootElement).GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked: their BasedOn type must be CHARACTER, VARCHAR or
        /// LONGVARCHAR. Otherwise a warning positioned on this node is added and validation fails.
        /// Standard filters always pass here.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = ((ITypedObject)BasedOn.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model)).Type;
                if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Warning, new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Native rendering has no generated layout, so it throws. OnDemand and FixedPosition
        /// differ only in which container table they start from, and any other mode throws as well.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode fieldContainerTable;
            switch ((this.Parent as FiltersNode).VisualizationMode) 
            {
                case VisualizationModeEnum.Native:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
                case VisualizationModeEnum.OnDemand:
                    fieldContainerTable = GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
                    return GetLayoutForOnScreenFilter(fieldContainerTable);
                case VisualizationModeEnum.FixedPosition:
                    fieldContainerTable = GetTopFieldContainerTableLayoutControlName(layoutRoot);
                    return GetLayoutForOnScreenFilter(fieldContainerTable);
                default:
                    throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
            }            
        }

        /// <summary>
        /// The container is deep-imported into a fresh XmlDocument so the template layout passed in
        /// stays unchanged. Edits are made on the copy, which is then renamed to this filter's
        /// FieldContainer control and serialized.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlNode clonedFieldContainerTable = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(clonedFieldContainerTable);

            SDLayoutHelper.SetProperty(clonedFieldContainerTable, "controlName", GetControlNameFromId("FieldContainer"));

            return clonedFieldContainerTable.OuterXml;
        }

        /// <summary>
        /// Control settings are copied only when a ControlInfoNode child exists; otherwise the
        /// dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
                controlInfo.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Locates the placeholder data element bound to &amp;FilterVariable and replaces it with
        /// generated variable markup. The existing labelPosition and class attributes are kept, and
        /// the generated markup is bound to the mode-appropriate variable. A layout without the
        /// placeholder throws.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode varNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (varNode != null)
            {
                LabelPositionEnum enLabelPosition;
                XmlAttribute attLabelPosition = varNode.Attributes["labelPosition"];
                if (attLabelPosition != null)
                {
                    // Parsing ignores case. A value that is not a LabelPositionEnum name makes
                    // Enum.Parse throw.
                    enLabelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), attLabelPosition.Value, true);
                }
                else
                {
                    enLabelPosition = LabelPositionEnum.PlatformDefault;
                }

                object varName;
                // OnDemand filters edit a temporary variable in the layout, while the other modes
                // bind FilterVariable directly.
                if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.OnDemand)
                {
                    varName = GetVariableNameFromId("FilterVariable");
                }
                else
                {
                    varName = GetVariableNameFromId("TempFilterVariable");
                }

                ClassType cType = null;
                XmlAttribute attControlClass = varNode.Attributes["class"];
                if (attControlClass != null)
                {
                    cType = new ClassType(((FormDesignerPart)FormDesignerPart).Model, attControlClass.Value);
                }
                Dictionary<string, object> startingProps = new Dictionary<string, object>();
                AddControlInfoToProperties(startingProps);


                // The Description serves both as the label text and as the second text argument,
                // and the ControlInfo properties are passed as starting properties.
                string varHTML = SDLayoutHelper.Variable(varName, enLabelPosition, this.Description, false, cType, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, startingProps);

                // The parent's whole inner XML is replaced, so any siblings of the placeholder
                // inside that parent are discarded too.
                varNode.ParentNode.InnerXml = varHTML;

            }
            else
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }
        }

        /// <summary>
        /// Iterator method: variables are built only when enumerated. FilterVariable is always
        /// produced, and TempFilterVariable only in OnDemand mode. Domain-based filters set
        /// DomainBasedOn, and any other BasedOn kind is treated as an attribute.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            KBModel model = ((FormDesignerPart)FormDesignerPart).Model;

            //Create the variable
            Jalnora.Genexus.Common.Variable v = new Jalnora.Genexus.Common.Variable(varPart);

            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                v.DomainBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                v.AttributeBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }

            yield return new FormVariable(v, "FilterVariable");

            // The visualization mode is read only when enumeration continues past the first
            // variable.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Jalnora.Genexus.Common.Variable tempVar = new Jalnora.Genexus.Common.Variable(varPart);

                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    tempVar.DomainBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    tempVar.AttributeBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(tempVar, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Date and datetime filters prefer the TopFiltersDateFieldContainer table and fall back to
        /// TopFiltersFieldContainer. The result is null when neither table is present.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)BasedOn.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model)).Type;
            string containerName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode fieldContainerTabe = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", containerName));
            if(fieldContainerTabe != null)
            {
                return fieldContainerTabe;
            }
            else
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
            }
        }

        /// <summary>
        /// Same lookup as the top-filter variant, but for the on-demand containers: it prefers the
        /// date container for date and datetime types and falls back to the general one.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)BasedOn.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model)).Type;
            string containerName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode fieldContainerTabe = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", containerName));
            if (fieldContainerTabe != null)
            {
                return fieldContainerTabe;
            }
            else
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
            }
        }

        public override int GetHelpPageId()
        {
            return 20008;
        }
    } 
}
