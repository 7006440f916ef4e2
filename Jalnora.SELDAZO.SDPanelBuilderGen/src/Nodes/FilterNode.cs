/*
 * Designer node for one grid filter. It defines the filter variable, plus a temporary copy when
 * filters are shown on demand, and computes default conditions and condition attributes. It also
 * validates string-search filters and renders the filter field into a layout. The parent
 * FiltersNode's VisualizationMode drives most choices. In Native mode, conditions use the root
 * element's SearchText variable and layout generation throws. OnDemand and FixedPosition copy a
 * field-container table from the layout root and rewrite its &FilterVariable data element. Most
 * members cast Parent to FiltersNode, so the node is expected to sit under one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Design;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
using ConditionType = Jalnora.SELDAZO.Common.Types.ConditionType;
using AttributeReferenceList = Jalnora.SELDAZO.ObjectDesigner.Types.AttributeReferenceList;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [VariableDef(VariablesId.FilterVariable, VariableVisibilityType_Enum.PrivateExtern, "{InternalName}", true)]
    [ControlDef(ControlsId.FieldContainer, ControlType_Enum.TableLayoutControl, ControlVisibilityType_Enum.Private, "FilterContainer_{InternalName}", false)]
    [VariableDef(VariablesId.TempFilterVariable, VariableVisibilityType_Enum.PrivateExtern, "Temp_{InternalName}", true)]
    [NodeDefinition("Filter", false, "Variable", CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name")]
    [ChildDefinition(typeof(ControlInfoNode), false, true)]
    public partial class FilterNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, INoSkip
    {
        public FilterNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }
        /// <summary>
        /// Returns InternalName directly, with no fallback to the base caption.
        /// </summary>
        public override string InternalCaption { get { return InternalName; } }

        #region Properties

        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>(PropertiesNames.Description); }
            set { SetPropertyValue(PropertiesNames.Description, value); }
        }

        /// <summary>
        /// Required; names either a domain or an attribute, and GetVariables, validation and layout
        /// table selection all resolve its typed object from the model.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>(PropertiesNames.BasedOn); }
            set { SetPropertyValue(PropertiesNames.BasedOn, value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(FilterTypeEnum.Standard)]
        public FilterTypeEnum FilterType
        {
            get { return GetPropertyValue<FilterTypeEnum>(PropertiesNames.FilterType); }
            set { SetPropertyValue(PropertiesNames.FilterType, value); }
        }

        /// <summary>
        /// Shown only when FilterType is StringSearch (see IsVisibleProperty); its default is built
        /// by GetConditionAttributesDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("FilterType")]
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn")]
        public AttributeReferenceList ConditionAttributes
        {
            get { return GetPropertyValue<AttributeReferenceList>(PropertiesNames.ConditionAttributes); }
            set { SetPropertyValue(PropertiesNames.ConditionAttributes, value); }
        }

        /// <summary>
        /// The resolver lists InternalName, BasedOn, FilterType and ConditionAttributes, which are
        /// the values GetDefaultValue and its helpers read to build the default condition.
        /// </summary>
        [NodePropertyDefinition(NotNull = false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver(
            PropertiesNames.InternalName + ":" +
            PropertiesNames.BasedOn + ":" +
            PropertiesNames.FilterType + ":" +
            PropertiesNames.ConditionAttributes)]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>(PropertiesNames.Condition); }
            set { SetPropertyValue(PropertiesNames.Condition, value); }
        }

        [Category("Form"), DefaultValue(false), NodePropertyDefinition()]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>(PropertiesNames.NoSkip); }
            set { SetPropertyValue(PropertiesNames.NoSkip, value); }
        }
        #endregion

        #region conditional properties
        /// <summary>
        /// Every property is visible except ConditionAttributes, which applies only to
        /// string-search filters.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == PropertiesNames.ConditionAttributes)
            {
                return FilterType == FilterTypeEnum.StringSearch;
            }

            return true;
        }
        #endregion

        #region default values
        /// <summary>
        /// Returns true only when a default was produced. For Condition, the FilterType in the
        /// supplied bag picks the builder, and any other filter type leaves value null. Standard
        /// filters always get a ConditionType, possibly with null text. StringSearch yields null
        /// when there are no condition attributes.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case PropertiesNames.Condition:
                    switch (properties.GetPropertyValue<FilterTypeEnum>(PropertiesNames.FilterType))
                    {
                        case FilterTypeEnum.Standard:
                            value = GetStandardConditionDefaultValue(properties);
                            break;
                        case FilterTypeEnum.StringSearch:
                            value = GetStringSearchConditionDefaultValue();
                            break;
                    }
                    break;
                case PropertiesNames.ConditionAttributes:
                    value = GetConditionAttributesDefaultValue();
                    break;


            }
            return (value != null);
        }

        /// <summary>
        /// Builds the list from the based-on attribute plus the string-typed attributes of the
        /// enclosing grid, skipping any whose entity key is already present.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attRefList = new AttributeReferenceList();

            //the default value for the condition attributes list is calculated from two sources:
            // -> from the based on attribute (if the filter is based on an attribute)
            // -> from the grid attributes not already included (to try and match ANY grid)
            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute filterAtt = Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                attRefList.ReferencedAttributes.Add(new Artech.Architecture.Common.Objects.KBObjectReference(filterAtt));
            }


            //find grid attributes
            if ((Parent is FiltersNode) && (Parent.Parent is BaseGridNode))
            {
                BaseGridNode grid = Parent.Parent as BaseGridNode;

                // Only WithBaseTable and WithoutBaseTable grids contribute; other grid types add
                // nothing.
                if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.WithoutBaseTable)
                {
                    //for regular grids take the attributes included in the grid and according to the filter type (for bc ones also variables based on the grid level attributes)
                    foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                    {
                        Artech.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;

                        //only attributes of type string (other attributes will already be included in the default values
                        if (att.Type.IsStringDataType() && attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                        {
                            attRefList.ReferencedAttributes.Add(gridAtt.Attribute);
                        }
                    }

                    // Grid variables count only when they are based on an attribute and loaded
                    // from it. Their attribute is added under the same string-type and
                    // duplicate-key rules as grid attributes.
                    foreach (IGridVariableNode var in grid.GridVariables.Where(v => (v.BasedOn.BasedOn == BasedOnType.Attribute) && (v.LoadFromAttribute)))
                    {
                        Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                        if (att.Type.IsStringDataType() && attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
                        {
                            attRefList.ReferencedAttributes.Add(new Artech.Architecture.Common.Objects.KBObjectReference(att));
                        }

                    }
                }
            }

            return attRefList;
        }

        /// <summary>
        /// Builds an or-joined like condition over every condition attribute, guarded so it applies
        /// only when the search variable is non-empty. Example: CustomerName (string) and
        /// CustomerId (numeric) with variable Search give CustomerName like "%" + &amp;Search + "%"
        /// or CustomerId.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                Artech.Architecture.Common.Objects.KBModel m = FormDesignerPart.Model;

                // In Native mode every filter searches through the root element's SearchText
                // variable; otherwise the filter's own variable is used.
                string filterVarName = ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native) ? FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") : GetVariableNameFromId(VariablesId.FilterVariable);
                List<string> filterParts = new List<string>();
                foreach (Artech.Architecture.Common.Objects.KBObjectReference aRef in ConditionAttributes.ReferencedAttributes)
                {
                    Attribute att = (Attribute)aRef.GetKBObject(m);

                    if (att.Type.IsStringDataType())
                    {
                        filterParts.Add(String.Format(@"{0} like ""%"" + &{1} + ""%""", att.Name, filterVarName));
                    }
                    else
                    {
                        filterParts.Add(String.Format(@"{0}.ToString() like ""%"" + &{1} + ""%""", att.Name, filterVarName));
                    }
                }

                return (String.Join(@" or ", filterParts) + String.Format(@" when not &{0}.IsEmpty()", filterVarName));
            }

            return null;
        }

        /// <summary>
        /// Produces condition text only when BasedOn is an attribute and InternalName is set;
        /// otherwise it returns a ConditionType with null text. The visualization mode of the
        /// parent chooses between the in-screen and native templates.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            ConditionType condition;

            // BasedOn and InternalName are read from the supplied bag, not from this node's own
            // properties.
            BasedOnReference basedOnValue = properties.GetPropertyValue<BasedOnReference>(PropertiesNames.BasedOn);

            if ((basedOnValue != null) && (basedOnValue.BasedOn == BasedOnType.Attribute) && (!string.IsNullOrEmpty(properties.GetPropertyValue<string>(PropertiesNames.InternalName))))
            {
                Artech.Genexus.Common.Objects.Attribute attribute = (Artech.Genexus.Common.Objects.Attribute)Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, basedOnValue.ObjKey);

                string conditions = null;
                if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                {
                    conditions = GetConditionForInScreenFilter(basedOnValue, attribute);
                }
                else
                {
                    conditions = GetConditionForNativeFilter(attribute);
                }

                condition = new ConditionType(base.FormDesignerPart.KBObject, conditions);
            }
            else
            {
                condition = new ConditionType(base.FormDesignerPart.KBObject, null);
            }

            return condition;
        }

        /// <summary>
        /// Native filters: string attributes use the StringSearch template from the designer
        /// settings, and other types compare their ToString() text with like. Both refer to the
        /// root SearchText variable, and the &lt;varName&gt; and &lt;attName&gt; placeholders are
        /// substituted afterwards.
        /// </summary>
        private string GetConditionForNativeFilter(Artech.Genexus.Common.Objects.Attribute att)
        {
            string conditions = null;

            //default conditions for the filter based on the type
            if (att.Type.IsStringDataType())
            {
                conditions = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + @" when not &<varName>.IsEmpty()";
            }
            else
            {
                conditions = @"<attName>.ToString() like ""%""+&<varName>+""%"" when not &<varName>.IsEmpty()";
            }

            conditions = conditions.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            conditions = conditions.Replace("<attName>", att.Name);

            return conditions;
        }

        /// <summary>
        /// In-screen filters: strings use the settings' StringSearch template, dates may pair with
        /// an adjacent filter on the same attribute to form a range, and every other type uses
        /// equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Artech.Genexus.Common.Objects.Attribute att)
        {
            string conditions = null;

            //default conditions for the filter based on the type
            if (att.Type.IsStringDataType())
            {
                conditions = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + @" when not &<varName>.IsEmpty()";
            }
            else if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATE_TIME))
            {
                // If the preceding sibling filters the same attribute and still has its default
                // Condition, this filter is the upper bound (<=). Otherwise, a matching following
                // sibling makes it the lower bound (>=). Example: filters From then To on
                // OrderDate give From as OrderDate >= its variable and To as OrderDate <= its
                // variable.
                FilterNode prevFilter = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode nextFilter = SelectSingleElement("following-sibling::*[1]") as FilterNode;

                if ((prevFilter != null) && (prevFilter.BasedOn != null) && (prevFilter.BasedOn.BasedOn == BasedOnType.Attribute) && (prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey) && (prevFilter.Attributes.IsPropertyDefault(PropertiesNames.Condition)))
                {
                    conditions = @"<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if ((nextFilter != null) && (nextFilter.BasedOn != null) && (nextFilter.BasedOn.BasedOn == BasedOnType.Attribute) && (nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey) && (nextFilter.Attributes.IsPropertyDefault(PropertiesNames.Condition)))
                {
                    conditions = @"<attName> >= &<varName> when not &<varName>.IsEmpty()";
                }
                else
                {
                    conditions = @"<attName> = &<varName> when not &<varName>.IsEmpty()";
                }
            }
            else
            {
                conditions = @"<attName> = &<varName> when not &<varName>.IsEmpty()";
            }

            // The filter's own variable is substituted; <varName> appears twice in each template
            // and Replace changes every occurrence.
            conditions = conditions.Replace("<varName>", GetVariableNameFromId(VariablesId.FilterVariable));
            conditions = conditions.Replace("<attName>", att.Name);

            return conditions;
        }

        /// <summary>
        /// Gives the variable the load event should read: the filter's own variable for on-screen
        /// modes, the root SearchText variable in Native mode.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
            {
                return GetVariableNameFromId(VariablesId.FilterVariable);
            }
            else
            {
                return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            }
        }

        #endregion

        #region VALIDATIONS
        /// <summary>
        /// String-search filters must be based on CHARACTER, VARCHAR or LONGVARCHAR. Any other type
        /// adds a MustCorrect error positioned at this node and fails validation. Filters of other
        /// types always pass.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            //string stringSearch validations
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType attType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
                switch (attType)
                {
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        break;
                    default:
                        output.Add(new OutputError(String.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), 
                                                    MessageLevel.MustCorrect, 
                                                    new FormDesignerPosition(this))                                    
                        );
                        return false;
                }
            }
            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Native filters have no layout of their own, so asking for one throws, and unknown modes
        /// throw too. OnDemand and FixedPosition pick a template table from the layout root, and
        /// date types get their own table when the layout has one.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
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
        /// Works on a deep copy imported into a new document, so the template table in the layout
        /// root is left unchanged. The copy gets this filter's field content and control name and
        /// is returned as XML text.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {
            //get the relevant table layout from the layout root
            XmlDocument tableDoc = new XmlDocument();
            XmlNode tableNode = tableDoc.ImportNode(fieldContainerTable, true);

            UpdateFieldContent(tableNode);

            SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId(ControlsId.FieldContainer));

            return tableNode.OuterXml;
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// The template must contain a data element bound to &amp;FilterVariable, or this throws.
        /// Its label position and class carry over into the generated variable markup, defaulting
        /// to PlatformDefault and no class when absent.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            //get the data element
            XmlNode fieldContentNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (fieldContentNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            //get attributes from the data element
            LabelPositionEnum labelPos = LabelPositionEnum.PlatformDefault;
            XmlAttribute labelPosAtt = fieldContentNode.Attributes["labelPosition"];
            if (labelPosAtt != null)
            {
                // Parsing ignores case; a value that is not a LabelPositionEnum name makes
                // Enum.Parse throw.
                labelPos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosAtt.Value, true);
            }
            ClassType aClass = null;
            XmlAttribute classAtt = fieldContentNode.Attributes["class"];
            if (classAtt != null)
            {
                aClass = new ClassType(FormDesignerPart.Model, classAtt.Value);
            }

            Dictionary<string, object> props = new Dictionary<string, object>();
            // Properties come from an optional ControlInfoNode child; without such a child the
            // dictionary stays empty.
            AddControlInfoToProperties(props);

            // OnDemand filters lay out the temporary variable, while FixedPosition filters bind
            // directly to the filter variable. The Description serves as both label and
            // tab-outside label.
            string newContent = SDLayoutHelper.Variable(
                (Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? GetVariableNameFromId(VariablesId.TempFilterVariable) : GetVariableNameFromId(VariablesId.FilterVariable),
                labelPos,
                Description, // label
                false,  //labelHtml
                aClass,
                true, //considerPixel
                InvisibleModeEnum.CollapseSpace, // invisibleMode
                true, //tabOutside
                Description, //tabOutsideLabel
                null, //tabOutsideToolTop
                props
                );

            // Replacing the parent's inner XML swaps out the whole content around the template
            // data element, not just the element itself.
            fieldContentNode.ParentNode.InnerXml = newContent;
           
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Always yields the filter variable; OnDemand mode adds a second, identically typed
        /// temporary variable. Each variable is based on a domain when BasedOn is a domain and on
        /// an attribute for any other BasedOn kind.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            if (BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            else
                var.AttributeBasedOn = Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            yield return new FormVariable(var, VariablesId.FilterVariable);

            if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                var = new Variable(varPart);
                if (BasedOn.BasedOn == BasedOnType.Domain)
                    var.DomainBasedOn = Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
                else
                    var.AttributeBasedOn = Artech.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;

                yield return new FormVariable(var, VariablesId.TempFilterVariable);
            }
        }

        #endregion

        /// <summary>
        /// DATE and DATE_TIME filters look for the date-specific top container and fall back to
        /// TopFiltersFieldContainer when the layout lacks it. Returns null if neither table exists.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType basedOnType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            string tableName;
            switch (basedOnType)
            {
                case eDBType.DATE:
                case eDBType.DATE_TIME:
                    tableName = "TopFiltersDateFieldContainer";
                    break;
                default:
                    tableName = "TopFiltersFieldContainer";
                    break;
            }

            XmlNode layoutNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));
            return layoutNode ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Same lookup as the top variant, but against the on-demand container tables.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType basedOnType = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

            string tableName;
            switch (basedOnType)
            {
                case eDBType.DATE:
                case eDBType.DATE_TIME:
                    tableName = "OnDemandFiltersDateFieldContainer";
                    break;
                default:
                    tableName = "OnDemandFiltersFieldContainer";
                    break;
            }

            XmlNode layoutNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));
            return layoutNode ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        public override int GetHelpPageId() { return 20008; }

        /// <summary>
        /// These ids are resolved to generated names through GetControlNameFromId and
        /// GetVariableNameFromId and match the ControlDef and VariableDef attributes on the class.
        /// </summary>
        internal static class ControlsId
        {
            public const string FieldContainer = "FieldContainer";
        }
        internal static class VariablesId
        {
            public const string FilterVariable = "FilterVariable";
            public const string TempFilterVariable = "TempFilterVariable";
        }
    }
}
