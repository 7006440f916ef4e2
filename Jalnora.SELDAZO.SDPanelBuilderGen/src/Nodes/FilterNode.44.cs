/*
 * Models one filter in a panel designer. It stores the filter's properties, computes default
 * conditions and condition attributes, validates string-search filters, declares the variables the
 * filter needs and produces its layout XML. Defaults, variables and layout all depend on the
 * parent FiltersNode's VisualizationMode. Native mode uses the root element's SearchText variable
 * and produces no layout. OnDemand and FixedPosition modes use the node's own FilterVariable and
 * copy a field-container table template from the layout. OnDemand also adds a TempFilterVariable,
 * which the layout binds instead of FilterVariable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the ids this node's names are looked up by: FieldContainer for the layout table
	/// control, and FilterVariable and TempFilterVariable for variables, each with a name pattern
	/// built on InternalName. GetVariableNameFromId and GetControlNameFromId below take these ids.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.VisibleSelfBranch, "FilterContainer_{InternalName}")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Layout, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Layout, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, SDPanelBuilderGen.Helpers.INoSkip
	{
		/// <summary>
		/// The caption is the InternalName, which also appears in the validation error message.
		/// </summary>
		public override string InternalCaption => InternalName;
		
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		 /// <summary>
		 /// The attribute or domain the filter variables are typed from; default conditions,
		 /// template choice and validation all read its type.
		 /// </summary>
		 [NodePropertyDefinition(NotNull=true)]
		 public BasedOnReference BasedOn
		 {
			 get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			 set { SetPropertyValue("BasedOn", value); }
		 }

         /// <summary>
         /// Chooses how the default Condition is built: Standard filters use BasedOn alone, while
         /// StringSearch filters use ConditionAttributes.
         /// </summary>
         [DefaultValue(FilterTypeEnum.Standard)]
         [NodePropertyDefinition()]
         public FilterTypeEnum FilterType
         {
             get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
             set { SetPropertyValue("FilterType", value); }
         }

         /// <summary>
         /// Shown only for StringSearch filters, per IsVisibleProperty; its default comes from
         /// GetConditionAttributesDefaultValue.
         /// </summary>
         [BaseDesignerNodeDefaultValueResolver("InternalName")]
         [BaseDesignerNodeVisibleResolver("FilterType")]
         [NodePropertyDefinition(NotNull = false)]
         public AttributeReferenceList ConditionAttributes
         {
             get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
             set { SetPropertyValue("ConditionAttributes", value); }
         }

         /// <summary>
         /// The resolver list matches what the default condition reads: InternalName and BasedOn
         /// for Standard filters, ConditionAttributes for StringSearch filters, and FilterType to
         /// choose between them.
         /// </summary>
         [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
         [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
        public ConditionType Condition
        {
            get { return GetPropertyValue<ConditionType>("Condition"); }
            set { SetPropertyValue("Condition", value); }
         }

        [System.ComponentModel.Category("Form")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is visible except ConditionAttributes, which shows only when
            // FilterType is StringSearch.
            return propertyName != "ConditionAttributes" || (this.FilterType == FilterTypeEnum.StringSearch);
        }

        /// <summary>
        /// Supplies defaults for ConditionAttributes and Condition only; for any other property, or
        /// for a filter type other than Standard or StringSearch, value stays null and false is
        /// returned.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            FilterTypeEnum filterType;
            value = null;

            if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }
            else if (propertyName == "Condition")
            {
                filterType = FilterType;
                switch (filterType)
                {
                    case FilterTypeEnum.Standard:
                        value = GetStandardConditionDefaultValue(properties);
                        break;

                    case FilterTypeEnum.StringSearch:
                        value = GetStringSearchConditionDefaultValue();
                        break;
                }
            }

            // A Standard filter always yields a ConditionType, possibly holding a null condition,
            // so it reports true; a StringSearch filter reports false when it has no condition
            // attributes.
            return value != null;
        }

        /// <summary>
        /// Starts with the BasedOn attribute when the filter is attribute-based. For a filter
        /// inside a FiltersNode whose grandparent is a base-table grid, it then adds each
        /// string-typed grid attribute and each string-typed grid variable loaded from an
        /// attribute. Entries are compared by entity key, so a filter based on a string grid
        /// attribute lists that attribute once.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList refAtts = new AttributeReferenceList();
            Attribute att;
            BaseGridNode baseGrid;

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                att = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                refAtts.ReferencedAttributes.Add(new KBObjectReference(att));
            }

            if (!(Parent is FiltersNode))
                return refAtts;

            baseGrid = Parent.Parent as BaseGridNode;
            if (baseGrid == null)
                return refAtts;

            // A GridType left at its default value counts as a base-table grid; any other grid
            // type keeps just the BasedOn attribute.
            if (baseGrid.GridType != GridType_Enum.WithBaseTable && baseGrid.GridType != default(GridType_Enum))
                return refAtts;

            foreach (IGridAttributeNode gridAtt in baseGrid.GridAttributes)
            {
                Attribute gridAttribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type) &&
                    refAtts.ReferencedAttributes.All((refAtt) => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                    refAtts.ReferencedAttributes.Add(gridAtt.Attribute);
            }
            // Only grid variables based on an attribute and loaded from it contribute; their
            // attribute must also be string-typed, as with the grid attributes above.
            foreach (IGridVariableNode v in baseGrid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
            {
                Attribute gridVariableAttribute = v.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridVariableAttribute.Type) &&
                    refAtts.ReferencedAttributes.All((refAtt) => refAtt.EntityKey != v.BasedOn.ObjKey))
                    refAtts.ReferencedAttributes.Add(new KBObjectReference(gridVariableAttribute));
            }
            return refAtts;
        }

        /// <summary>
        /// Builds one like-clause per condition attribute, joins them with or, and guards the whole
        /// condition with an emptiness test on the search variable. Example: string attribute Name
        /// and numeric attribute Id with variable Search give Name like "%" + &amp;Search + "%" or
        /// Id.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty(). Returns null
        /// when the list is empty.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            KBModel model;
            string simpleVariableName;
            List<string> incompleteConditionAttributes;

            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {
                model = this.FormDesignerPart.Model as KBModel;

                // Native filters search through the panel root's SearchText variable; other modes
                // use this filter's own FilterVariable.
                if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                    simpleVariableName = (string)base.GetVariableNameFromId("FilterVariable");
                else
                    simpleVariableName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");

                incompleteConditionAttributes = new List<string>();
                foreach (KBObjectReference att in this.ConditionAttributes.ReferencedAttributes)
                {
                    Attribute refAtt = (Attribute)att.GetKBObject(model);
                    // Non-string attributes are converted with ToString so that the like
                    // comparison still applies to them.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(refAtt.Type))
                        incompleteConditionAttributes.Add($"{refAtt.Name} like \"%\" + &{simpleVariableName} + \"%\"");
                    else
                        incompleteConditionAttributes.Add($"{refAtt.Name}.ToString() like \"%\" + &{simpleVariableName} + \"%\"");
                }
                return $"{string.Join(" or ", incompleteConditionAttributes)} when not &{simpleVariableName}.IsEmpty()";
            }
            return null;
        }

        /// <summary>
        /// Reads BasedOn and InternalName from the given property bag, not from the node's own
        /// properties. Without an attribute-based BasedOn or a name, it returns a ConditionType
        /// holding a null condition, which still counts as a default.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            Attribute att;
            string condition;

            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute ||
                string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                return new ConditionType(this.FormDesignerPart.KBObject, null);

            att = (Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                condition = GetConditionForNativeFilter(att);
            else
                condition = GetConditionForInScreenFilter(basedOnRef, att);

            return new ConditionType(this.FormDesignerPart.KBObject, condition);
        }

        /// <summary>
        /// Non-string attributes get a ToString like-match, and string attributes use the
        /// StringSearch template from the designer settings. Both carry the &lt;varName&gt; and
        /// &lt;attName&gt; placeholders, which are filled with the root SearchText variable name
        /// and the attribute name.
        /// </summary>
        private string GetConditionForNativeFilter(Attribute att)
        {
            string condition;

            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            else
                condition = settings.StringSearch + " when not &<varName>.IsEmpty()";

            condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            condition = condition.Replace("<attName>", att.Name);

            return condition;
        }

        /// <summary>
        /// String attributes use the settings' StringSearch template. For DATE and DATETIME, two
        /// adjacent filters on the same attribute form a range. Example: filters From and To, in
        /// that order, both on one date attribute with default conditions. From has a matching
        /// following sibling and gets &gt;=, while To has a matching preceding sibling and gets
        /// &lt;=. A lone date filter, or any other type, gets an equality test.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
			string condition;
            FilterNode preceding; 
            FilterNode following;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                condition = settings.StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                preceding = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                following = SelectSingleElement("following-sibling::*[1]") as FilterNode;
                // A neighbour counts only if it is a FilterNode on the same attribute whose
                // Condition is still the default. The preceding sibling is checked first, so in a
                // run of three such filters the middle one also gets <=.
                if (preceding != null && preceding.BasedOn != null &&
                    preceding.BasedOn.BasedOn == BasedOnType.Attribute &&
                    preceding.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    preceding.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (following != null && following.BasedOn != null &&
                    following.BasedOn.BasedOn == BasedOnType.Attribute &&
                    following.BasedOn.ObjKey == basedOnRef.ObjKey &&
                    following.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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

            // Placeholders are filled with this filter's FilterVariable name and the attribute
            // name.
            condition = condition.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
            condition = condition.Replace("<attName>", att.Name);

            return condition;
        }

        /// <summary>
        /// Returns the same variable the default conditions test: the root SearchText variable for
        /// Native filters and FilterVariable otherwise.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return (string)base.GetVariableNameFromId("FilterVariable");
            else
                return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be VARCHAR, LONGVARCHAR
        /// or CHARACTER; otherwise an error located at this node is added and validation fails.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            Jalnora.Genexus.Common.eDBType parameterType;

            if (this.FilterType == FilterTypeEnum.StringSearch)
            {
                parameterType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
                if (parameterType != eDBType.VARCHAR && parameterType != eDBType.LONGVARCHAR && parameterType != Jalnora.Genexus.Common.eDBType.CHARACTER)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalCaption),
                                                                         Jalnora.Common.Diagnostics.MessageLevel.Error,
                                                                         new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Native filters have no layout of their own, so they raise an error, as does an
        /// unrecognised mode. OnDemand and FixedPosition each pick their own field-container
        /// template from layoutRoot.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((FiltersNode)this.Parent).VisualizationMode)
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
            XmlNode fieldContainer;

            // The template is deep-copied into a new document, so the edits below leave layoutRoot
            // unchanged and the same template can serve every filter.
            fieldContainer = new XmlDocument().ImportNode(fieldContainerTable, true);
            UpdateFieldContent(fieldContainer);
            // Renames the copied table to this filter's FieldContainer control name, so each
            // filter's container gets its own control name.
            SDLayoutHelper.SetProperty(fieldContainer, "controlName", GetControlNameFromId("FieldContainer"));

            return fieldContainer.OuterXml;
        }

        /// <summary>
        /// Lets an optional ControlInfoNode child add its control properties; with no such child,
        /// props is left unchanged.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo; 

            controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
                controlInfo.SetControlInfoProperties(props);
        }

        /// <summary>
        /// The template marks the filter field with a data element bound to &amp;FilterVariable,
        /// and its labelPosition and class carry over to the generated field. A template without
        /// that element raises an error.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            XmlNode dataNode;
            LabelPositionEnum labelPosition;
            XmlAttribute labelPositionAtt;
            ClassType cssClass;
            XmlAttribute classAtt;
            Dictionary<string, object> props;
            string variable;

            dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (dataNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

            labelPositionAtt = dataNode.Attributes["labelPosition"];
            if (labelPositionAtt == null)
                labelPosition = LabelPositionEnum.None;
            else
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);

            classAtt = dataNode.Attributes["class"];
            if (classAtt == null)
                cssClass = null;
            else
                cssClass = new ClassType(this.FormDesignerPart.Model, classAtt.Value);

            props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);
            // OnDemand filters bind the temporary variable in the layout, while other modes bind
            // FilterVariable directly.
            if (this.Parent is FiltersNode && ((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
                variable = (string)GetVariableNameFromId("TempFilterVariable");
            else
                variable = (string)GetVariableNameFromId("FilterVariable");

            variable = SDLayoutHelper.Variable(variable, labelPosition, Description, false, cssClass, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);
            // The markup replaces the whole content of the data element's parent, so any siblings
            // of that element in the template are dropped as well.
            dataNode.ParentNode.InnerXml = variable;

            return;
        }

        /// <summary>
        /// Lazily yields the filter's variables: FilterVariable always, and TempFilterVariable too
        /// when the parent FiltersNode is in OnDemand mode. Each is typed from BasedOn, as a domain
        /// when BasedOn is a domain and as an attribute for every other kind.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var;

            var = new Variable(varPart);
            FilterNode node = this;

            if (node.BasedOn.BasedOn != BasedOnType.Domain)
            {
                var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Attribute;
            }
            else
            {
                var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Domain;
            }

            yield return new FormVariable(var, "FilterVariable");

            FiltersNode filtersNode = node.Parent as FiltersNode;
            if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                // A new Variable is built for the second entry, so the two FormVariables do not
                // share one instance.
                var = new Variable(varPart);

                if (node.BasedOn.BasedOn != BasedOnType.Domain)
                {
                    var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Attribute;
                }
                else
                {
                    var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Domain;
                }

                yield return new FormVariable(var, "TempFilterVariable");
            }
        }

        /// <summary>
        /// DATE and DATETIME filters prefer a date-specific template table. When the layout has
        /// none, or for other types, the generic TopFiltersFieldContainer table is used, and null
        /// results if that table is missing too.
        /// </summary>
        public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            string control;
            XmlNode fieldContainerTable;
            eDBType type;
   
            type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            control = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
            fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", control));

            if (fieldContainerTable != null)
                return fieldContainerTable;

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Works the same way as the fixed-position lookup, but uses the OnDemand template tables.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            string control;
            XmlNode fieldContainerTable;
            eDBType type;
         
            type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            control = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
            fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", control));

            if (fieldContainerTable != null)
                return fieldContainerTable;

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }

        /// <summary>
        /// Returns a fixed help page id that is the same for every filter node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
    }
}
