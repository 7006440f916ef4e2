/*
 * Describes one filter inside a filters list. It works out default values for its condition
 * properties, declares the variables that hold the filter value, and builds layout XML for the
 * filter field. Condition text is assembled from the BasedOn attribute, the FilterType and the
 * parent FiltersNode's VisualizationMode. Native mode binds conditions to the panel-wide
 * SearchText variable, while the other modes bind them to this node's own FilterVariable. Most
 * members cast Parent to FiltersNode and dereference it, so the node expects to sit directly under
 * a FiltersNode. Layout generation copies a container table from a layout template and swaps its
 * &FilterVariable placeholder for this filter's variable.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The name templates expand from InternalName: a filter named Country yields the container
    /// FilterContainer_Country and the variables Temp_Country and Country. Code below refers to
    /// these by their roles FieldContainer, TempFilterVariable and FilterVariable.
    /// </summary>
    [NodeDefinition(nameof(Messages.Filter), false, typeof(Icons), nameof(Icons.Variable), InternalNameVisible = true, InternalNameDescription = nameof(Messages.Name), CaptionProperties = nameof(InternalName))]
    [ControlDef(ControlType = ControlType_Enum.Container, InheritFrom = ControlVisibilityType_Enum.ParentFormOnly , Role = "FieldContainer", Name = "FilterContainer_{InternalName}")]
    [VariableDef( Role= "TempFilterVariable",  Visibility = VariableVisibilityType_Enum.Parent,  Name = "Temp_{InternalName}",  Inittialize = true)]
    [VariableDef( Role= "FilterVariable",  Visibility = VariableVisibilityType_Enum.Parent,  Name = "{InternalName}",  Inittialize = true)]
    public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
    {
        #region Properties

        public override string InternalCaption => this.InternalName;

        [NodePropertyDefinition]
        public String Description
        {
            get => GetPropertyValue<string>(); set => SetPropertyValue(value);
        }

        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get => GetPropertyValue<BasedOnReference>(); set => SetPropertyValue(value);
        }

        /// <summary>
        /// Standard and StringSearch each have their own default-condition builder in
        /// GetDefaultValue. Any other value gives no default condition.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get => GetPropertyValue<FilterTypeEnum>();
            set => SetPropertyValue(value);
        }

        /// <summary>
        /// Its visibility is decided by IsVisibleProperty, which shows it only when FilterType is
        /// StringSearch.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
        [BaseDesignerNodeVisibleResolver(nameof(FilterType))]
        public AttributeReferenceList ConditionAttributes
        {
            get => GetPropertyValue<AttributeReferenceList>(); set => SetPropertyValue(value);
        }

        /// <summary>
        /// Its default comes from GetDefaultValue, which reads InternalName, BasedOn, FilterType
        /// and ConditionAttributes. These are the same names listed in the resolver string.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ConditionType Condition
        {
            get => GetPropertyValue<ConditionType>(); set => SetPropertyValue(value);
        }

        [NodePropertyDefinition]
        [DefaultValue(false), Category("Form")]
        public bool NoSkip
        {
            get => GetPropertyValue<bool>();
            set => SetPropertyValue(value);
        }

        #endregion

        #region IPropertyVisibilityControl

        /// <summary>
        /// Every property is visible except ConditionAttributes, which is shown only for
        /// StringSearch filters.
        /// </summary>
        public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
            return propertyName != nameof(ConditionAttributes) || FilterType == FilterTypeEnum.StringSearch;
        }

        #endregion

        #region INodeGetDefaultValue

        /// <summary>
        /// Returns true only when a non-null default was produced. ConditionAttributes always gets
        /// a list, possibly empty. A Standard condition always gets a ConditionType object. A
        /// StringSearch condition is null when no condition attributes exist.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == nameof(ConditionAttributes))
            {
                value = GetConditionAttributesDefaultValue();
            }
            else if (propertyName == nameof(Condition))
            {
                // FilterType is read from this node, while the Standard builder reads BasedOn and
                // InternalName from the supplied property bag.
                FilterTypeEnum filterType = FilterType;
                if (filterType == FilterTypeEnum.Standard)
                {
                    value = GetStandardConditionDefaultValue(properties);
                }
                else if (filterType == FilterTypeEnum.StringSearch)
                {
                    value = GetStringSearchConditionDefaultValue();
                }
                else
                {
                    value = null;
                }
            }
            else
            {
                value = null;
            }
            return value != null;
        }

        /// <summary>
        /// Starts with the BasedOn attribute when the filter is attribute-based. When the filter
        /// sits in a FiltersNode under a BaseGridNode of a base-table type, it also adds every
        /// string-typed grid attribute and every string-typed grid variable loaded from an
        /// attribute. Entries already in the list are skipped by key.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList refAttList = new AttributeReferenceList();
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                refAttList.ReferencedAttributes.Add(new KBObjectReference(att));
            }
            if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent.Parent as BaseGridNode;
                // An unset grid type, the enum's default value, is handled the same as the two
                // base-table grid types.
                if (grid.GridType == GridType_Enum.WithBaseTableOnlyAttributes || grid.GridType == GridType_Enum.WithBaseTableWithVariables || grid.GridType == default(GridType_Enum))
                {
                    foreach (var gridAtt in grid.GridAttributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                            continue;
                        // Comparing entity keys stops the BasedOn attribute, added first, from
                        // appearing twice when the grid also shows it.
                        if (refAttList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            refAttList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }
                    // Only grid variables that are based on an attribute and loaded from it take
                    // part. Their attribute is checked for a string type like the grid attributes.
                    foreach (IGridVariableNode v in grid.GridVariables.Where(gridVar => gridVar.BasedOn.BasedOn == BasedOnType.Attribute && gridVar.LoadFromAttribute))
                    {
                        Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                            continue;
                        // Duplicates are detected by the variable's BasedOn key, so a variable and
                        // a grid column over the same attribute add it once.
                        if (refAttList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
                        {
                            refAttList.ReferencedAttributes.Add(new KBObjectReference(att));
                        }
                    }
                }
            }
            return refAttList;
        }

        /// <summary>
        /// Builds one like-clause per condition attribute, joined with or, and guards the whole
        /// clause on a non-empty variable. For example, attributes Name (string) and Id (numeric)
        /// with variable Flt give: Name like "%" + &amp;Flt + "%" or Id.ToString() like "%" +
        /// &amp;Flt + "%" when not &amp;Flt.IsEmpty(). With no attributes it returns null.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                KBModel kbModel = FormDesignerPart.Model as KBModel;
                // Native mode searches through the root element's SearchText variable; every other
                // mode uses this filter's own FilterVariable.
                string varName = (this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ? GetVariableNameFromId("FilterVariable") : FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
                List<string> conditions = new List<string>();

                foreach (var refAtt in this.ConditionAttributes.ReferencedAttributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute att = refAtt.GetKBObject(kbModel) as Jalnora.Genexus.Common.Objects.Attribute;

                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    {
                        conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                    }
                    else
                    {
                        conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
                    }
                }
                return string.Join(" or ", conditions) + " when not &"+ varName + ".IsEmpty()";
            }
            return null;
        }

        /// <summary>
        /// When BasedOn is missing or not an attribute, or InternalName is empty, it still returns
        /// a ConditionType with null text rather than null. GetDefaultValue therefore reports a
        /// default for Standard filters in every case.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                return new ConditionType(FormDesignerPart.KBObject, (string)null);
            }

            Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
            string condition;
            // The parent's visualization mode picks between the shared-search-text form and the
            // per-filter-variable form of the condition.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
            {
                condition = GetConditionForNativeFilter(att);
            }
            else
            {
                condition = GetConditionForInScreenFilter(basedOn, att);
            }
            return new ConditionType(FormDesignerPart.KBObject, condition);
        }

        /// <summary>
        /// String attributes use the StringSearch template from the designer settings plus an
        /// emptiness guard. Other types compare their ToString() text with like. The text is built
        /// with &lt;varName&gt; and &lt;attName&gt; placeholders that are filled in afterwards.
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            // Placeholders in either template, including any in the settings template, are
            // replaced. <varName> becomes the root SearchText variable name and <attName> becomes
            // the attribute name.
            condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;

        }

        /// <summary>
        /// Dates and datetimes can pair into a range. Take two adjacent filters on the same
        /// attribute OrderDate, both with default conditions. The first has no matching preceding
        /// sibling but a matching next one, so it gets OrderDate &gt;= &amp;var. The second matches
        /// its preceding sibling and gets OrderDate &lt;= &amp;var. Since the preceding check runs
        /// first, the middle filter of three such filters also gets &lt;=.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string condition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                FilterNode siblingFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // A neighbour only counts when it is attribute-based on the same object key and
                // its Condition still holds the default value. Editing a neighbour's condition by
                // hand turns this filter back to an equality test.
                if (siblingFilter != null && siblingFilter.BasedOn != null
                    && siblingFilter.BasedOn.BasedOn == BasedOnType.Attribute && siblingFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && siblingFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (nextFilter != null && nextFilter.BasedOn != null
                    && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
                    && nextFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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
            // In-screen conditions always reference this node's FilterVariable, never the shared
            // SearchText variable.
            condition = condition.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);
            return condition;
        }

        /// <summary>
        /// Chooses the variable with the same mode rule the default conditions use, so load-time
        /// code reads the variable the conditions test.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            return (this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native ? (string)this.GetVariableNameFromId("FilterVariable") : (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        #endregion

        #region Validation

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be VARCHAR, CHARACTER or
        /// LONGVARCHAR, otherwise an error located at this node is reported and validation fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                if (type != eDBType.VARCHAR && type != eDBType.CHARACTER && type != eDBType.LONGVARCHAR)
                {
                    output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region ISDLayoutGenerator

        /// <summary>
        /// Native filters have no SD layout and throw. OnDemand and FixedPosition differ only in
        /// which template container is copied, and any unrecognised mode also throws.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch ((this.Parent as FiltersNode).VisualizationMode)
            {
                case VisualizationModeEnum.Native:
                    {
                        throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
                    }
                case VisualizationModeEnum.OnDemand:
                    {
                        return this.GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
                    }
                case VisualizationModeEnum.FixedPosition:
                    {
                        return this.GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
                    }
                default:
                    {
                        throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
                    }
            }

        }

        /// <summary>
        /// Importing a deep copy into a fresh XmlDocument leaves the template under layoutRoot
        /// untouched. The copy is then rewritten and renamed to this node's FieldContainer control
        /// before its outer XML is returned.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode fieldContainerNode = (XmlNode)doc.ImportNode(fieldContainerTable, true);
            this.UpdateFieldContent(fieldContainerNode);
            SDLayoutHelper.SetProperty(fieldContainerNode, "controlName", this.GetControlNameFromId("FieldContainer"));
            return fieldContainerNode.OuterXml;
        }

        /// <summary>
        /// Control info properties are added only when the node has a ControlInfoNode child;
        /// otherwise the dictionary stays empty.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Looks for the template's data element bound to &amp;FilterVariable and throws if the
        /// container has none. It copies that element's label position and CSS class onto a new
        /// variable element, then replaces all the content of the element's parent with it.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            //In this node, there is a variable with filter content.
            XmlNode variableDataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (variableDataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
            LabelPositionEnum labelPosition = LabelPositionEnum.None;
            XmlAttribute attLabelPosition = variableDataNode.Attributes["labelPosition"];
            if (attLabelPosition != null)
            {
                // The parse ignores case. A value that names no LabelPositionEnum member makes
                // Enum.Parse throw.
                labelPosition = (LabelPositionEnum)System.Enum.Parse(typeof(LabelPositionEnum), attLabelPosition.Value, true);
            }
            XmlAttribute classAttribute = variableDataNode.Attributes["class"];
            // When the template element has no class attribute, a null class is passed on.
            ClassType cssClass = classAttribute == null ? null : new ClassType(this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel, classAttribute.Value);
            Dictionary<string, object> properties= new Dictionary<string, object>();
            this.AddControlInfoToProperties(properties);
            // OnDemand filters bind the visible control to the temporary variable. Fixed-position
            // filters bind directly to FilterVariable.
            object attBasedOn = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? (object)this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable");
            string sdVar = SDLayoutHelper.Variable(attBasedOn, labelPosition, this.Description, false, cssClass, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, properties);

            //replace the node
            variableDataNode.ParentNode.InnerXml = sdVar;
        }
        #endregion

        #region IVariablesGenerator

        /// <summary>
        /// A lazy iterator that always yields FilterVariable first. It also yields
        /// TempFilterVariable only in OnDemand mode, built from the same BasedOn object as a
        /// separate Variable instance.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                // Any BasedOn kind other than Domain is looked up as an attribute. The as-cast
                // leaves AttributeBasedOn null when the object is not an Attribute.
                variable.AttributeBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            yield return new FormVariable(variable, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                variable = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    variable.AttributeBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(variable, "TempFilterVariable");
            }
        }

        #endregion

        #region Container Name Handling
        /// <summary>
        /// Returns the variable container to be modified later in content. Used for legacy.
        /// </summary>
        /// <param name="layoutRoot">The root node in the layout.</param>
        /// <returns>The node with the container</returns>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Date and datetime filters prefer a dedicated date container. A template without one
            // falls back to the general TopFiltersFieldContainer.
            eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            string containerName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            XmlNode containerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));
            if (containerNode == null)
            {
                return layoutRoot.SelectSingleNode($@".//table[@controlName=""TopFiltersFieldContainer""]");
            }
            return containerNode;
        }

        /// <summary>
        /// Returns the variable container to be modified later in content. Used for legacy.
        /// </summary>
        /// <param name="layoutRoot">The root node in the layout.</param>
        /// <returns>The node with the container</returns>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            // Same container selection as the fixed-position version, using the OnDemand container
            // names and the same fallback to the general container.
            eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            string containerName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            XmlNode containerNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerName));
            if (containerNode == null)
            {
                return layoutRoot.SelectSingleNode($@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
            }
            return containerNode;
        }

        #endregion
        #region Help

        /// <summary>
        /// The help page id is a fixed constant for every filter node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }

        #endregion
    }
}
