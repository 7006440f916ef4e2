/*
 * Represents one filter of a panel as a designer node: it keeps its settings in the node's
 * property bag, supplies default values for its condition, validates itself, writes the layout XML
 * for its field container and declares the variables it needs. Most decisions depend on the parent
 * FiltersNode's VisualizationMode. In Native mode, conditions use the root's shared SearchText
 * variable. In the other modes they use this node's own FilterVariable, and OnDemand also adds a
 * TempFilterVariable that the layout binds instead. Layout output copies a template table from the
 * given layout root and rewrites the data element bound to &FilterVariable.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids FilterVariable, TempFilterVariable and FieldContainer declared by these attributes
    /// are the keys later passed to GetVariableNameFromId, GetControlNameFromId and FormVariable,
    /// so renaming one here means renaming it at each of those calls.
    /// </summary>
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.None, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.None, "Temp_{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.ToLoadEvent, "FilterContainer_{InternalName}", false)]
    [NodeDefinition("Filter", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, ISDLayoutGenerator, IVariablesGenerator, INoSkip
    {
        public override string InternalCaption { get { return InternalName; } }

        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Marked NotNull because GetVariables, InternalValidateData and both container lookups
        /// dereference BasedOn without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
            set { SetPropertyValue("FilterType", value); }
        }

        /// <summary>
        /// The default is built by GetConditionAttributesDefaultValue, and IsVisibleProperty shows
        /// this property only for StringSearch filters.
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
        /// The resolver lists the properties the default depends on; GetDefaultValue picks the
        /// builder by FilterType.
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
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property other than ConditionAttributes is always visible; ConditionAttributes
            // shows only when FilterType is StringSearch.
            return (propertyName != "ConditionAttributes") || (FilterType == FilterTypeEnum.StringSearch);
        }


        /// <summary>
        /// Returns the default value for the ConditionAttributes or Condition properties.
        /// The Condition default value is based on the BasedOn Attribute.
        /// </summary>
        /// <param name="propertyName">ConditionAttributes or Condition</param>
        /// <param name="properties">Node properties</param>
        /// <param name="value">The default value</param>
        /// <returns>True if default value is resolved, false otherwise.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starting from null makes the method return false for any other property name and for
            // any FilterType the switch does not cover.
            value = null;

            if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }
            else if (string.Equals(propertyName, "Condition"))
            {
                switch (FilterType)
                {
                    case FilterTypeEnum.Standard:
                        // The Standard builder always returns a ConditionType, even one with a
                        // null statement, so this branch always reports a resolved value.
                        value = GetStandardConditionDefaultValue(properties);
                        break;

                    case FilterTypeEnum.StringSearch:
                        // Returns null when there are no condition attributes, which makes the
                        // method report that no default exists.
                        value = GetStringSearchConditionDefaultValue();
                        break;
                }
            }

            return value != null;
        }

        /// <summary>
        /// Collects the attributes a string search should match: the BasedOn attribute first, then
        /// the string-typed attributes of the grandparent grid. Entries are kept unique by entity
        /// key.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList value = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                value.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            // Grid attributes are added only when the filter sits in a FiltersNode whose parent is
            // a grid of type WithBaseTable or Default; otherwise the list holds at most the
            // BasedOn attribute.
            if (Parent is FiltersNode)
            {
                BaseGridNode grid = Parent.Parent as BaseGridNode;
                if (grid != null)
                {
                    if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.Default)
                    {
                        foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute gridAttribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type))
                            {
                                // Skips attributes already present. Example: BasedOn is
                                // CustomerName and the grid shows CustomerName and a numeric
                                // CustomerId, so the list stays [CustomerName].
                                if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                                {
                                    value.ReferencedAttributes.Add(gridAtt.Attribute);
                                }
                            }
                        }

                        // Grid variables that load from a string attribute count as well; their
                        // ObjKey is compared with the entity keys already collected.
                        foreach (IGridVariableNode v in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                        {
                            Jalnora.Genexus.Common.Objects.Attribute gridVarAtt = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridVarAtt.Type) && value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                                value.ReferencedAttributes.Add(new KBObjectReference(gridVarAtt));
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Builds one "like" clause per condition attribute, joins them with " or " and guards the
        /// result with a non-empty test. Example: string Name and numeric Id with variable Search
        /// give: Name like "%" + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%"
        /// when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            KBModel model = (KBModel)FormDesignerPart.Model;
            List<string> conditions = new List<string>();
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                // Native mode matches against the root's SearchText variable; the other modes use
                // this filter's own variable.
                string filterVariableName = (Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native
                    ? FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")
                    : GetVariableNameFromId("FilterVariable");

                foreach (var att in ConditionAttributes.ReferencedAttributes.Select(refAtt => (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model)))
                {
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        conditions.Add($"{att.Name} like \"%\" + &{filterVariableName} + \"%\"");
                    }
                    else
                    {
                        // Non-string attributes are converted with ToString so that "like" can
                        // still be applied to them.
                        conditions.Add($"{att.Name}.ToString() like \"%\" + &{filterVariableName} + \"%\"");
                    }
                }

                return $"{string.Join(" or ", conditions)} when not &{filterVariableName}.IsEmpty()";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// BasedOn and InternalName are read from the bag passed in, not from this node's own
        /// properties. If either is unusable, or BasedOn is not an attribute, the result is a
        /// ConditionType with a null statement.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object value;

            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            Jalnora.Genexus.Common.Objects.Attribute att;
            string conditionStatement = null;

            if (basedOnRef == null
                || basedOnRef.BasedOn != BasedOnType.Attribute
                || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = new ConditionType(FormDesignerPart.KBObject, null);
            }
            else
            {
                att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);
                // Native and on-screen filters build their conditions against different variables
                // and templates.
                if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    conditionStatement = GetConditionForNativeFilter(att);
                }
                else
                {
                    conditionStatement = GetConditionForInScreenFilter(basedOnRef, att);
                }
                value = new ConditionType(FormDesignerPart.KBObject, conditionStatement);
            }
            return value;
        }

        /// <summary>
        /// Builds the condition for a filter matched against the root's SearchText variable.
        /// Non-string attributes use a fixed ToString "like" template. String attributes use the
        /// StringSearch template from the designer settings, which may contain the &lt;varName&gt;
        /// and &lt;attName&gt; placeholders filled in below.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string conditionStatement;
            if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionStatement = $"<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            else
            {
                conditionStatement = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }

            // <varName> is replaced first and <attName> second; both are applied to whichever
            // template was chosen.
            conditionStatement = conditionStatement.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            conditionStatement = conditionStatement.Replace("<attName>", att.Name);
            return conditionStatement;
        }

        /// <summary>
        /// Builds the condition against this filter's own variable. String attributes use the
        /// StringSearch setting. Dates and datetimes may form a range with a neighbouring filter.
        /// Every other type uses equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string conditionStatement;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionStatement = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The XPath steps select only the immediately adjacent element; the "as" cast
                // yields null when that neighbour is not a FilterNode.
                FilterNode previousSibling = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextSibling = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // A neighbour counts as the other end of a range only if it is based on the same
                // attribute and its Condition is still the default. Example: two consecutive
                // OrderDate filters give the first ">=" and the second "<=". The previous sibling
                // is checked first, so the middle filter of three gets "<=".
                if (previousSibling != null
                    && previousSibling.BasedOn != null
                    && previousSibling.BasedOn.BasedOn == BasedOnType.Attribute
                    && previousSibling.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)previousSibling.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    conditionStatement = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextSibling != null
                    && nextSibling.BasedOn != null
                    && nextSibling.BasedOn.BasedOn == BasedOnType.Attribute
                    && nextSibling.BasedOn.ObjKey == basedOnRef.ObjKey
                    && ((PropertyManager.PropertySpecDescriptor)nextSibling.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    conditionStatement = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    // A date filter with no matching neighbour falls back to plain equality.
                    conditionStatement = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                conditionStatement = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }
            // Unlike the native variant, the variable placeholder resolves to this node's
            // FilterVariable.
            conditionStatement = conditionStatement.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
            conditionStatement = conditionStatement.Replace("<attName>", att.Name);

            return conditionStatement;
        }

        /// <summary>
        /// Returns the name of the variable to use in the RANLoad event
        /// </summary>
        /// <returns></returns>
        internal string GetVariableNameForLoadEvent()
        {
            // Follows the same Native versus other-mode choice as the condition builders, so the
            // load event reads the variable the conditions refer to.
            return (Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native
                ? GetVariableNameFromId("FilterVariable")
                : FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// For StringSearch filters, BasedOn must resolve to CHARACTER, LONGVARCHAR or VARCHAR. Any
        /// other type adds a warning positioned at this node and fails validation; other filter
        /// types always pass.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType attributeType = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
                if ((attributeType != eDBType.CHARACTER) && (attributeType != eDBType.LONGVARCHAR) && (attributeType != eDBType.VARCHAR))
                {
                    output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the layout in XML format for where the filter is to be placed.
        /// </summary>
        /// <param name="s">The size</param>
        /// <param name="layoutRoot">The layout root xml element</param>
        /// <returns>The SD layout in XML format</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The cast requires the parent to be a FiltersNode; the mode decides which template
            // table is looked up in layoutRoot.
            switch (((FiltersNode)Parent).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    //Since v15, it should never be used, as filters is an SDT structure, and it cannot use the native filter
                    throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);

                case VisualizationModeEnum.OnDemand:
                    // OnDemand and FixedPosition differ only in which container table they pick;
                    // both share the same rewrite.
                    var controlName = GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
                    return GetLayoutForOnScreenFilter(controlName);

                case VisualizationModeEnum.FixedPosition:
                    controlName = GetTopFieldContainerTableLayoutControlName(layoutRoot);
                    return GetLayoutForOnScreenFilter(controlName);

                default:
                    throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
            }
        }

        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            // Importing with deep set to true copies the template into a new document, so the
            // edits below leave layoutRoot intact for other filters.
            XmlNode node = new XmlDocument().ImportNode(fieldContainerTable, true);

            UpdateFieldContent(node);
            // Each filter's copy gets its own control name from the FieldContainer control id
            // declared on the class.
            SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("FieldContainer"));
            return node.OuterXml;
        }

        /// <summary>
        /// The ControlInfoNode child is optional; without one, the properties dictionary stays
        /// empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var child = this.GetChildByType<ControlInfoNode>();
            if (child != null)
                child.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Finds the template's data element bound to the literal "&amp;FilterVariable" and
        /// replaces it with a control for this filter's real variable. The label position and class
        /// are carried over from the template. A template without that element throws.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataNode = tableNode.SelectSingleNode(@".//data[@attribute=""&FilterVariable""]");

            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            LabelPositionEnum lblPosition = LabelPositionEnum.PlatformDefault;
            XmlAttribute lblPositionAttribute = dataNode.Attributes["labelPosition"];
            if (lblPositionAttribute != null)
            {
                // Parsing ignores case, so the template may spell the label position in any case.
                lblPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), lblPositionAttribute.Value, true);
            }
            ClassType cls = null;
            XmlAttribute clsAttribute = dataNode.Attributes["class"];
            if (clsAttribute != null)
            {
                cls = new ClassType(FormDesignerPart.Model, clsAttribute.Value);
            }

            Dictionary<string, object> properties = new Dictionary<string, object>();

            AddControlInfoToProperties(properties);

            String newContent;
            // OnDemand binds the temporary variable, matching GetVariables, which declares
            // TempFilterVariable only in that mode.
            if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                newContent = SDLayoutHelper.Variable(GetVariableNameFromId("TempFilterVariable"), lblPosition, Description, false, cls, true, InvisibleModeEnum.CollapseSpace, true, Description, properties: properties);
            }
            else
            {
                newContent = SDLayoutHelper.Variable(GetVariableNameFromId("FilterVariable"), lblPosition, Description, false, cls, true, InvisibleModeEnum.CollapseSpace, true, Description, properties: properties);
            }
            // The whole inner XML of the data element's parent is replaced, so any siblings of the
            // data element inside that parent are dropped as well.
            dataNode.ParentNode.InnerXml = newContent;
        }

        /// <summary>
        /// An iterator, so nothing is resolved until the result is enumerated. The first variable
        /// is typed from the BasedOn domain when BasedOn is a Domain and from its attribute
        /// otherwise. OnDemand mode yields a second variable with the same type under the
        /// TempFilterVariable id.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            FilterNode filter = this;
            var _variable = new Variable(varPart);
            if (filter.BasedOn.BasedOn == BasedOnType.Domain)
            {
                _variable.DomainBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                _variable.AttributeBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(_variable, "FilterVariable");

            if ((filter.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                _variable = new Variable(varPart);
                if (filter.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    _variable.DomainBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    _variable.AttributeBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(_variable, "TempFilterVariable");
            }
        }

        /// <summary>
        /// Returns the template table node, not a name. DATE and DATETIME filters look for the date
        /// container first and fall back to TopFiltersFieldContainer when the layout lacks it; the
        /// result is null if neither table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            string controlName;
            if (type == eDBType.DATE || type == eDBType.DATETIME)
            {
                controlName = "TopFiltersDateFieldContainer";
            }
            else
            {
                controlName = "TopFiltersFieldContainer";
            }
            XmlNode node = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", controlName));
            if (node == null)
            {
                return layoutRoot.SelectSingleNode(@".//table[@controlName=""TopFiltersFieldContainer""]");
            }
            return node;
        }

        /// <summary>
        /// Same lookup as the top variant, using the OnDemand container names with the generic
        /// OnDemandFiltersFieldContainer as the fallback.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
            string controlName;
            if (type == eDBType.DATE || type == eDBType.DATETIME)
            {
                controlName = "OnDemandFiltersDateFieldContainer";
            }
            else
            {
                controlName = "OnDemandFiltersFieldContainer";
            }
            XmlNode node = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", controlName));
            if (node == null)
            {
                return layoutRoot.SelectSingleNode(@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
            }
            return node;
        }

        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
