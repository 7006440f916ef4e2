/*
 * Defines a filter node in a panel designer. The node keeps its settings in a property bag and
 * derives default filter condition expressions from them. The parent filters node's visualization
 * mode decides which search variable and which layout template are used. Condition defaults are
 * text templates whose placeholders are filled with variable and attribute names. For
 * string-search filters, the default Condition is built from the ConditionAttributes list, so that
 * list's default matters first. Layout generation clones a template table from the layout root and
 * swaps its data element for generated variable markup, while GetVariables yields the variables
 * that markup refers to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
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
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("FilterVariable", "TempFilterVariable", "FieldContainer") are the ids
	/// later passed to GetVariableNameFromId and GetControlNameFromId. They resolve the names used
	/// in conditions, variables and layout.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("FilterVariable", VariableVisibilityType_Enum.Exposed, "{InternalName}", true)]
    [VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Exposed, "Temp_{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Edit, ControlVisibilityType_Enum.Visible, "FilterContainer_{InternalName}", false)]
	public class FilterNode: BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		/// <summary>
		/// The caption is the internal name, matching CaptionProperties in the node definition.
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
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// GetVariables treats any BasedOn kind other than Domain as an attribute. Condition
        /// defaults are only produced when it is an attribute.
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
        /// The default comes from GetConditionAttributesDefaultValue. IsVisibleProperty shows this
        /// property only for string-search filters.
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
        /// The default depends on FilterType, and the StringSearch default is built from
        /// ConditionAttributes.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = false)]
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

        /// <summary>
        /// Only ConditionAttributes can be hidden, and only when FilterType is not StringSearch.
        /// Every other property name reports visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. A Standard filter always gets a
        /// ConditionType, possibly with a null condition. StringSearch gets null when no condition
        /// attributes exist, and unknown filter types get null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Condition")
            {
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
            }
            else if (propertyName == "ConditionAttributes")
            {
                value = GetConditionAttributesDefaultValue();
            }
            else
            {
                value = null;
            }

            return value != null;
        }

        /// <summary>
        /// The list starts with the BasedOn attribute when there is one. When the parent chain is
        /// FiltersNode then BaseGridNode, and the grid is with or without a base table, it adds
        /// string-typed grid attributes and string attributes behind variables loaded from
        /// attributes. Keys already listed are skipped, so each attribute appears once. Example:
        /// filter on a string attribute A, grid with A, string B and numeric C gives [A, B].
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attList = new AttributeReferenceList();

            if (BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute defaultAtt = KBObject.Get((KBModel)FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                attList.ReferencedAttributes.Add(new KBObjectReference(defaultAtt));
            }

            if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
            {
                BaseGridNode grid = this.Parent.Parent as BaseGridNode;
                if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.WithoutBaseTable)
                {
                    foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
                    {
                        Attribute gridAttribute = gridAtt.Attribute.GetKBObject((KBModel)FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type) && attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                            attList.ReferencedAttributes.Add(gridAtt.Attribute);
                    }

                    foreach (IGridVariableNode variable in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        Attribute variableAtt = variable.BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(variableAtt.Type) && attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != variable.BasedOn.ObjKey))
                            attList.ReferencedAttributes.Add(new KBObjectReference(variableAtt));
                    }
                }
            }

            return attList;
        }

        /// <summary>
        /// Returns null on an empty list, so GetDefaultValue reports no default. Native mode
        /// searches the root's SearchText variable; other modes use this node's own variable.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (ConditionAttributes.ReferencedAttributes.Count <= 0)
                return null;

            var model = (KBModel)FormDesignerPart.Model;
            string varName;
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                varName = FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
            else
                varName = GetVariableNameFromId("FilterVariable");

            // Example with string A, numeric B and variable V: A like "%" + &V + "%" or
            // B.ToString() like "%" + &V + "%" when not &V.IsEmpty(). The single guard applies to
            // the whole "or" chain.
            List<string> conditions = new List<string>();
            foreach (KBObjectReference attRef in ConditionAttributes.ReferencedAttributes)
            {
                Attribute att = (Attribute)attRef.GetKBObject(model);
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                    conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
                else
                    conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
            }

            return string.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";
        }


        /// <summary>
        /// BasedOn and InternalName are read from the passed property bag, not from this node's
        /// getters. A missing BasedOn, a non-attribute BasedOn or an empty name yields a
        /// ConditionType with a null condition.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
        
            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                return new ConditionType(FormDesignerPart.KBObject, null); 
                   
            string condition = null;
            Attribute att = (Attribute)KBObject.Get((KBModel)FormDesignerPart.Model, basedOnRef.ObjKey);

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
                condition = GetConditionForNativeFilter(att);
            else
                condition = GetConditionForInScreenFilter(basedOnRef, att);

            return new ConditionType(FormDesignerPart.KBObject, condition);
        }

        /// <summary>
        /// For string attributes, the template comes from the designer settings' StringSearch text.
        /// Other types are compared through ToString() with like. Both templates use the root's
        /// SearchText variable. Example with numeric Price and variable V: Price.ToString() like
        /// "%"+&amp;V+"%" when not &amp;V.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Attribute att)
        {
            string newCondition;
            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                newCondition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            else
                newCondition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

            newCondition = newCondition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")).Replace("<attName>", att.Name);

            return newCondition;
        }
    

        /// <summary>
        /// String attributes use the settings template. Date and datetime attributes become a range
        /// bound only when the immediately adjacent sibling filter uses the same attribute and has
        /// a non-default Condition. Example: two OrderDate filters where the first has an explicit
        /// condition gives the second "OrderDate &lt;= &amp;V". If neither sibling qualifies, or
        /// for any other type, the condition is equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
        {
            string condition;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                // The XPath [1] picks only the nearest sibling on each side, so filters further
                // away never form a range.
                FilterNode previous = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
                FilterNode next = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

                if (previous != null && previous.BasedOn != null && previous.BasedOn.BasedOn == BasedOnType.Attribute && previous.BasedOn.ObjKey == basedOnRef.ObjKey && !previous.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    // si el anterior tiene el mismo atributo, tenemos que hacer que de un rango
                    condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
                }
                else if (next != null && next.BasedOn != null && next.BasedOn.BasedOn == BasedOnType.Attribute && next.BasedOn.ObjKey == basedOnRef.ObjKey && !next.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
                {
                    // mismo caso que antes, si el siguiente tiene el mismo atributo tenemos que hacer rango para este tambien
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
            // Placeholders are filled after the branch, so every template gets this node's
            // FilterVariable name and the attribute name.
            condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable")).Replace("<attName>", att.Name);
            return condition;
            
        }

        /// <summary>
        /// Uses the same variable choice as the condition defaults: the root's SearchText in Native
        /// mode, this node's FilterVariable otherwise.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
                return GetVariableNameFromId("FilterVariable");
            else
                return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only string-search filters are checked. BasedOn must be VARCHAR, LONGVARCHAR or
        /// CHARACTER; otherwise an error positioned on this node is added and false is returned.
        /// Any other filter type passes.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
            if (FilterType == FilterTypeEnum.StringSearch)
            {
                eDBType type = BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type;
                if ((type != eDBType.VARCHAR) && (type != eDBType.LONGVARCHAR) && (type != eDBType.CHARACTER))
                {
                    output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                    return false;
                }
            }

			return true;
		}

		#region Layout

		/// <summary>
		/// Native mode has no layout and throws. OnDemand and FixedPosition each pick their
		/// template table from the layout root, and any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            switch (((this as FilterNode).Parent as FiltersNode).VisualizationMode)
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

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// ImportNode into a fresh XmlDocument deep-copies the template, so the edits below
			// never change layoutRoot. The copy is renamed to this node's FieldContainer control.
			XmlNode field = new XmlDocument().ImportNode(fieldContainerTable, true);
			//update associated control name
			SDLayoutHelper.SetProperty(field, "controlName", GetControlNameFromId("FieldContainer"));

			UpdateFieldContent(field);
			
			return field.OuterXml;
		}

		/// <summary>
		/// Copies properties from the first ControlInfoNode child when present; otherwise props
		/// stays as it was.
		/// </summary>
		private void AddControlInfoToProperties(System.Collections.Generic.Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template must contain a data element bound to "&amp;FilterVariable", otherwise this
		/// throws.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode data = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (data == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			LabelPositionEnum labelPosition;
            XmlAttribute labelPositionAtt = data.Attributes["labelPosition"];
            if (labelPositionAtt != null)
            {
                // The label position is parsed case-insensitively, and Enum.Parse throws on a name
                // not in LabelPositionEnum.
                labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);
            }
            else
            {
                labelPosition = LabelPositionEnum.None;
            }

			ClassType classType;
            XmlAttribute classAtt = data.Attributes["class"];
            if (classAtt != null)
            {
                classType = new ClassType((KBModel)this.FormDesignerPart.Model, classAtt.Value);
            }
            else
            {
                classType = null;
            }

            // Control-info properties are gathered before building the variable markup, which
            // receives them through props.
            Dictionary<string, object> props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);

            // OnDemand mode renders the temporary variable; other modes render the filter variable
            // itself.
            string variableName = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? GetVariableNameFromId("TempFilterVariable") : GetVariableNameFromId("FilterVariable");

            var variableLayout = SDLayoutHelper.Variable(variableName, labelPosition, Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);
			
			// The whole content of the data element's parent is replaced, so the template's data
			// element and any siblings are dropped.
			data.ParentNode.InnerXml = variableLayout;

			
		}

		#endregion

		#region Variables

		/// <summary>
		/// This is a lazy iterator, so the parent's mode is read only when the result is
		/// enumerated. It yields FilterVariable first, typed by Domain or otherwise by attribute.
		/// OnDemand mode adds TempFilterVariable with the same base.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            Variable filterVariable = new Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                filterVariable.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            else
                filterVariable.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;

            yield return new FormVariable(filterVariable, "FilterVariable");

            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                Variable tempFilterVariable = new Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                    tempFilterVariable.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
                else
                    tempFilterVariable.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;

                yield return new FormVariable(tempFilterVariable, "TempFilterVariable");
            }
		}

		#endregion

		#region Get control Names

		/// <summary>
		/// Date and datetime filters look for the date container table first. If it is missing, or
		/// for other types, the general TopFiltersFieldContainer table is returned, which is null
		/// when that table is absent too.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
            eDBType type = BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type;
            XmlNode field;

            if (type == eDBType.DATE || type == eDBType.DATETIME)
            {
                field = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + "TopFiltersDateFieldContainer" + "\"]");
            }
            else
            {
                field = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + "TopFiltersFieldContainer" + "\"]");
            }

            if (field != null)
            {
                return field;
            }

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

        /// <summary>
        /// Same lookup as the top container, using the OnDemandFilters date and general tables and
        /// the same fallback.
        /// </summary>
        public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType type = BasedOn.GetTypedObject((KBModel)FormDesignerPart.Model).Type;
            XmlNode field;

            if (type == eDBType.DATE || type == eDBType.DATETIME)
            {
                field = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + "OnDemandFiltersDateFieldContainer" + "\"]");
            }
            else
            {
                field = layoutRoot.SelectSingleNode(".//table[@controlName=\"" + "OnDemandFiltersFieldContainer" + "\"]");
            }

            if (field != null)
            {
                return field;
            }

            return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
        }
        #endregion
        #region Help

        public override int GetHelpPageId()
        {
			return 20008;
		}

		#endregion
    }
}
