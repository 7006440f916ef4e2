/*
 * Represents one filter inside a filters collection of a panel designer, and supplies its default
 * values, validation, variables and layout. Its properties are kept in the node's property bag,
 * and the default-value callbacks derive ConditionAttributes and Condition from BasedOn,
 * FilterType and the surrounding grid or sibling filters. The parent FiltersNode's
 * VisualizationMode drives most choices: Native binds conditions to the root element's SearchText
 * variable and refuses to generate a layout. OnDemand also declares a TempFilterVariable and binds
 * its layout to it. FixedPosition binds both condition and layout to the filter's own
 * FilterVariable. Most methods cast Parent to FiltersNode, so the node is expected to sit under
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers.Factories;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Filter node, represents a single filter in the Filters.
	/// </summary>
    [NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.ReadWriteAll, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.ReadWriteAll, "Temp_{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.OnlyVariable, "FilterContainer_{InternalName}", false)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        /// <summary>
        /// Gets internal node caption to be displayed in designer node links.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // The caption is the bare internal name, which the class attributes also use to
                // build names such as "Temp_{InternalName}" and "FilterContainer_{InternalName}".
                return InternalName;
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the description of the filter.
        /// </summary>
        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// Gets or sets the filter field to be used as based on.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get
            {
                // Marked NotNull, and validation, layout lookup and variable generation all
                // dereference it directly.
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                this.SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Gets or sets the FilterType.
        /// </summary>
        [DefaultValue(FilterTypeEnum.Standard)]
        [NodePropertyDefinition]
        public FilterTypeEnum FilterType
        {
            get
            {
                return GetPropertyValue<FilterTypeEnum>("FilterType");
            }
            set
            {
                this.SetPropertyValue("FilterType", value);
            }
        }

        /// <summary>
        /// Gets or sets the ConditionAttributes.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public AttributeReferenceList ConditionAttributes
        {
            get
            {
                return GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
            }
            set
            {
                this.SetPropertyValue("ConditionAttributes", value);
            }
        }

        /// <summary>
        /// Gets or sets the Condition.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        public ConditionType Condition
        {
            get
            {
                return GetPropertyValue<ConditionType>("Condition");
            }
            set
            {
                this.SetPropertyValue("Condition", value);
            }
        }

        /// <summary>
        /// Specify if the filter condition is so performant that is ok
        /// to start filtering without pushing the "Filter" action button.
        /// </summary>
        [DefaultValue(false)]
        [Category("Form"), NodePropertyDefinition]
        public bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                this.SetPropertyValue("NoSkip", value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines wether a property is visible or not, based on the current state of the node.
        /// </summary>
        /// <param name="propertyName">Property which visibility is being tested</param>
        /// <param name="propertyBag">Properties of the node</param>
        /// <returns></returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only ConditionAttributes depends on state: it is shown just for StringSearch
            // filters, and it is judged from this node's FilterType rather than from the passed
            // property bag.
            if (propertyName == "ConditionAttributes")
                return (this.FilterType == FilterTypeEnum.StringSearch);
            
            return true;
        }

        /// <summary>
        /// Gets the default value property.
        /// </summary>
        /// <param name="propertyName"> Property name.</param>
        /// <param name="properties">The PropertyBag.</param>
        /// <param name="value">The default value.</param>
        /// <returns>True if got a default value; otherwise, false.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starting from null means any other property, or a filter type without a case below,
            // ends up reporting no default.
            value = null;
            if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }
            else if (propertyName == "Condition")
            {
                // Standard filters build the condition from BasedOn and InternalName in the
                // supplied bag, while StringSearch filters build it from this node's current
                // ConditionAttributes.
                switch (this.FilterType)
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

            return value != null;
        }

        /// <summary>
        /// Gets the ConditionAttributes default value.
        /// </summary>
        /// <returns></returns>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList value = new AttributeReferenceList();
            // The based-on attribute is added first whatever its data type; the grid-derived
            // entries below must be string-typed.
            if (this.BasedOn.BasedOn == BasedOnType.GXAttribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute attBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                value.ReferencedAttributes.Add(new KBObjectReference(attBasedOn));
            }
            // Grid attributes are gathered only when the parent is both a FiltersNode and a
            // BaseGridNode; otherwise the list holds at most the based-on attribute.
            if ((this.Parent is FiltersNode) && (this.Parent is BaseGridNode))
            {
                BaseGridNode gridParent = this.Parent as BaseGridNode;
                // Only base-table grid kinds, or the enum's default value, contribute their
                // attributes and variables.
                if ((gridParent.GridType == GridType_Enum.WithBaseTableOnlyAttributes) || (gridParent.GridType == GridType_Enum.WithBaseTableWithVariables) || (gridParent.GridType == default(GridType_Enum)))
                {
                    foreach (IGridAttributeNode gridAtt in gridParent.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        // Comparing entity keys keeps each attribute once, so an attribute already
                        // added as the based-on one is not repeated.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) &&
                            value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            value.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Only grid variables that are based on an attribute and loaded from it are
                    // considered, and the attribute behind each one is what gets added.
                    IEnumerator<IGridVariableNode> varenum =
                        (from v in gridParent.GridVariables
                         where v.BasedOn.BasedOn == BasedOnType.GXAttribute && v.LoadFromAttribute == true
                         select v).GetEnumerator();
                    while (varenum.MoveNext())
                    {
                        var var = varenum.Current;
                        Jalnora.Genexus.Common.Objects.Attribute attBasedOn =
                            var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attBasedOn.Type))
                        {
                            // Duplicates are detected by the variable's based-on key, matching the
                            // entity keys already in the list.
                            if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                            {
                                value.ReferencedAttributes.Add(new KBObjectReference(attBasedOn));
                            }
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the Condition default value for StringSearch filters.
        /// </summary>
        /// <returns></returns>
        private string GetStringSearchConditionDefaultValue()
        {
            // An empty list yields null, which makes GetDefaultValue report that no default
            // exists.
            if (this.ConditionAttributes.ReferencedAttributes.Count <= 0)
                return null;

            Jalnora.Architecture.Common.Objects.KBModel model = (Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model;
            // Native mode searches with the root element's SearchText variable, and the other
            // modes use this filter's own FilterVariable.
            var varName = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native ? (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") : (string)this.GetVariableNameFromId("FilterVariable");
            string result;
            List<string> orConditions = new List<string>();

            foreach (KBObjectReference refAtt in this.ConditionAttributes.ReferencedAttributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(model);

                // For example, a string attribute CustomerName and a numeric CustomerId with
                // variable Search give: CustomerName like "%" + &Search + "%" or
                // CustomerId.ToString() like "%" + &Search + "%" when not &Search.IsEmpty().
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    orConditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                else
                    orConditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
            }

            // The single when clause guards the whole or-joined expression, so the condition does
            // not apply while the variable is empty.
            result = string.Join(" or ", orConditions) + " when not &" + varName + ".IsEmpty()";
            return result;
        }

        /// <summary>
        /// Determines the format of attribute to look for
        /// </summary>
        /// <param name="att"></param>
        /// <returns>Condition for a standard filter/param</returns>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string result;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                // String attributes take the StringSearch template from the designer settings; any
                // <attName> and <varName> placeholders in it are substituted below.
                result = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                // Non-string attributes are converted with ToString and matched as a substring.
                result = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }

            result = result.Replace("<attName>", att.Name);
            // Native filters always bind to the root element's SearchText variable, never to their
            // own FilterVariable.
            result = result.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            return result;
        }

        /// <summary>
        /// Determines the format of attribute to look for
        /// </summary>
        /// <param name="basedOnRef"></param>
        /// <param name="att"></param>
        /// <returns></returns>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string result;
            FilterNode prevFilter, nextFilter;

            // Strings use the settings template, date and datetime values pick a comparison from
            // neighbouring filters, and every other type uses equality.
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                result = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == Jalnora.Genexus.Common.eDBType.DATE || att.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
            {
                // Only the immediately adjacent sibling elements are inspected, and each counts
                // only if it is a FilterNode.
                prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                // A neighbour matches when it is based on the same attribute and its Condition is
                // still the default. Two adjacent OrderDate filters therefore form a range: the
                // first sees a matching next filter and gets ">=", and the second sees a matching
                // previous filter and gets "<=".
                if ((prevFilter != null) && (prevFilter.BasedOn != null) && (prevFilter.BasedOn.BasedOn == BasedOnType.GXAttribute) && prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)((PropertiesObject)prevFilter.Attributes).GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    result = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if ((nextFilter != null) && (nextFilter.BasedOn != null) && (nextFilter.BasedOn.BasedOn == BasedOnType.GXAttribute) && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    ((PropertyManager.PropertySpecDescriptor)((PropertiesObject)nextFilter.Attributes).GetPropertyDescriptor("Condition")).IsDefaultValue)
                {
                    result = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    // A date filter without a matching neighbour falls back to an exact match.
                    result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            result = result.Replace("<attName>", att.Name);
            // In-screen conditions use FilterVariable even in OnDemand mode, where the layout
            // shows TempFilterVariable.
            result = result.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));

            return result;
        }

        /// <summary>
        /// Returns the name of the variable that will be used in the load event.
        /// </summary>
        /// <returns></returns>
        internal string GetVariableNameForLoadEvent()
        {
            // Makes the same choice as the string search condition: SearchText of the root element
            // in Native mode, the filter's FilterVariable otherwise.
            var varName = (this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ? (string)this.GetVariableNameFromId("FilterVariable") : (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            return varName;
        }

        /// <summary>
        /// Gets the DefaultFilterCondition.
        /// </summary>
        /// <param name="properties">The PropertyBag.</param>
        /// <returns>The condition.</returns>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            object condition;
            BasedOnReference basedOnParent = null;
            Jalnora.Genexus.Common.Objects.Attribute att = null;
            // BasedOn is read from the supplied bag rather than from this node's property.
            basedOnParent = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            string result;
            // These branches return a ConditionType with null text. It is still a non-null object,
            // so GetDefaultValue reports a default here.
            if (basedOnParent == null || basedOnParent.BasedOn != BasedOnType.GXAttribute)
            {
                condition = new ConditionType((KBObject)this.FormDesignerPart.KBObject, (string)null);
            }
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                condition = new ConditionType((KBObject)this.FormDesignerPart.KBObject, (string)null);
            }
            else
            {
                // The cast requires the based-on key to resolve to an Attribute.
                att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, basedOnParent.ObjKey);

                // Native and in-screen filters use different templates and variables, as chosen in
                // the two helpers above.
                if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                {
                    result = GetConditionForNativeFilter(att);
                }
                else
                {
                    result = GetConditionForInScreenFilter(basedOnParent, att);
                }

                condition = new ConditionType((KBObject)this.FormDesignerPart.KBObject, result);
            }
            return condition;
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Executes the node data validation.
        /// </summary>
        /// <param name="output">The node messages output.</param>
        /// <returns>True if no errors found.</returns>
        protected override bool InternalValidateData(OutputMessages output)
        {
            Jalnora.Genexus.Common.eDBType baseAttType;
            // Only StringSearch filters are checked. Their based-on type must be CHARACTER,
            // VARCHAR or LONGVARCHAR; otherwise one error, positioned at this node, is added and
            // false is returned.
            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                baseAttType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
                if ((baseAttType != Jalnora.Genexus.Common.eDBType.CHARACTER) &&
                    (baseAttType != Jalnora.Genexus.Common.eDBType.VARCHAR) &&
                    (baseAttType != Jalnora.Genexus.Common.eDBType.LONGVARCHAR))
                {
                    output.Add(new OutputError(
                        string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName),
                        MessageLevel.Error,
                        new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region ISDLayoutGenerator Members

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            // The layout size argument is not used; the template table depends only on the
            // visualization mode and the based-on type.
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    // Native filters have no layout of their own, so asking for one is an error.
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
            // Importing into a new document yields a deep copy, so the edits below leave the
            // template under layoutRoot untouched.
            XmlNode fieldContent = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(fieldContent);
            // The copied container is renamed to this filter's FieldContainer control name, so
            // each filter gets its own container.
            SDLayoutHelper.SetProperty(fieldContent, "controlName", this.GetControlNameFromId("FieldContainer"));
            return fieldContent.OuterXml;
        }

        /// <summary>
        /// Looks for a <ControlInfo> node and sets its values on the 'props' dictionary
        /// </summary>
        /// <param name="props"></param>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfo child is optional; without it the properties dictionary stays empty.
            ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataArea;
            LabelPositionEnum labelPosition = LabelPositionEnum.None;
            XmlAttribute labelPositionAtt, classAtt;
            ClassType classStyle = null;
            string variableLayout;
            Dictionary<string, object> props;

            // The template must contain a data element bound to &FilterVariable; it serves as the
            // placeholder that is replaced with this filter's variable.
            dataArea = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (dataArea == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            labelPositionAtt = dataArea.Attributes["labelPosition"] as XmlAttribute;
            if (labelPositionAtt != null)
            {
                // Parsing ignores case, but a value that names no LabelPositionEnum member makes
                // Enum.Parse throw.
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);
            }

            classAtt = dataArea.Attributes["class"] as XmlAttribute;
            if (classAtt != null)
            {
                // The template's class, if any, is carried over as the style of the generated
                // variable.
                classStyle = new ClassType((KBModel)FormDesignerPart.Model, (string)classAtt.Value);
            }
            
            props = new Dictionary<string, object>();
            //Add Control Info
            this.AddControlInfoToProperties(props);

            // OnDemand layouts show TempFilterVariable, while FixedPosition layouts show
            // FilterVariable directly.
            string varName = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? (string)this.GetVariableNameFromId("TempFilterVariable") : (string)this.GetVariableNameFromId("FilterVariable");
            // The description serves both as the label and as the second text argument, and the
            // field collapses its space when invisible.
            variableLayout = SDLayoutHelper.Variable(varName, labelPosition, this.Description, false, classStyle, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
            var innerXmlValue = (string)variableLayout;
            // The whole content of the placeholder's parent is replaced, so any siblings of the
            // data element in that parent are dropped as well.
            dataArea.ParentNode.InnerXml = innerXmlValue;
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Runs as an iterator, so nothing is resolved until the caller enumerates the results.
            FilterNode node = this;
            Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
            FormVariable fv;
            // The variable is typed after the based-on object: a Domain sets DomainBasedOn, and
            // anything else is assigned to AttributeBasedOn through an as-cast.
            KBObject rawObj = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey);
            if (rawObj is Domain)
            {
                var.DomainBasedOn = rawObj as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn = rawObj as Jalnora.Genexus.Common.Objects.Attribute;
            }
            // FilterVariable is yielded for every visualization mode.
            fv = new FormVariable(var, "FilterVariable");
            yield return fv;

            // The OnDemand layout binds to a second variable, so only that mode also yields a
            // TempFilterVariable with the same base type.
            if ((node.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                var = new Jalnora.Genexus.Common.Variable(varPart);
                rawObj = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey);
                if (rawObj is Domain)
                {
                    var.DomainBasedOn = rawObj as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    var.AttributeBasedOn = rawObj as Jalnora.Genexus.Common.Objects.Attribute;
                }
                fv = new FormVariable(var, "TempFilterVariable");
                yield return fv;
            }
        }

        #endregion

        /// <summary>
        /// Gets the field container table of the top filters layout.
        /// </summary>
        /// <returns></returns>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Date and datetime filters look for a date-specific container first and fall back to
            // the generic top-filters container. The result can be null when neither table exists.
            Jalnora.Genexus.Common.eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            string tableName = (type == Jalnora.Genexus.Common.eDBType.DATE || type == Jalnora.Genexus.Common.eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", tableName));
            if (tableNode == null)
            {
                tableNode = layoutRoot.SelectSingleNode(@".//table[@controlName=""TopFiltersFieldContainer""]");
            }
            return tableNode;
        }

        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Mirrors the top-filters lookup, using the on-demand table names with the same date
            // fallback.
            Jalnora.Genexus.Common.eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            string tableName = (type == Jalnora.Genexus.Common.eDBType.DATE || type == Jalnora.Genexus.Common.eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", tableName));
            if (tableNode == null)
            {
                tableNode = layoutRoot.SelectSingleNode(@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
            }
            return tableNode;
        }

        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
