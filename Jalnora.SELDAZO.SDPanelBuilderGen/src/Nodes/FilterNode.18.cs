/*
 * Models one filter field of a panel designer. It stores the filter's settings, supplies default
 * values for the condition attributes and the condition text, validates string-search filters,
 * yields the variables the filter needs, and writes the layout XML for its on-screen field.
 * Defaults are computed on request through GetDefaultValue, which dispatches on property name and
 * FilterType. The condition builders read the parent FiltersNode's VisualizationMode to choose
 * between the root "SearchText" variable and this node's own "FilterVariable". Layout output
 * copies a template table from the layout root, swaps its "&FilterVariable" data element for
 * generated variable XML, and renames the copy after this node's FieldContainer control.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here (TempFilterVariable, FilterVariable, FieldContainer) are the ones
	/// looked up later through GetVariableNameFromId and GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = true, 
		InternalNameDescription = "Name", 
		CaptionProperties = "InternalName"
	)]
	[VariableDef("TempFilterVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.SDVariable, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.RAD, ControlVisibilityType_Enum.Enable, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.SDVariable, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		#region Public Methods and Properties
		public override string InternalCaption { get { return InternalName; } }

		[NodePropertyDefinition()]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		[NodePropertyDefinition()]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}
		/// <summary>
		/// The listed names match the properties that the Condition default reads: InternalName,
		/// BasedOn, FilterType and ConditionAttributes.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition()]
		public Boolean NoSkip
		{
			get { return GetPropertyValue<Boolean>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// ConditionAttributes is the only property ever hidden, and it is hidden whenever
		/// FilterType is not StringSearch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
				return FilterType == FilterTypeEnum.StringSearch;
			return true;
		}

		/// <summary>
		/// Returns false, with value null, when no default applies. For Standard filters the value
		/// is always a ConditionType object, even when its text is null. For StringSearch filters
		/// with no condition attributes the value is null, so the result is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			FilterTypeEnum filterType;
			if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				filterType = this.FilterType;
				if (filterType == FilterTypeEnum.Standard)
					value = GetStandardConditionDefaultValue(properties);
				else if (filterType == FilterTypeEnum.StringSearch)
					value = GetStringSearchConditionDefaultValue();
				else
					value = null;
			}
			else
				value = null;

			return value != null;
		}
		#endregion

		#region Custom functions for the DefaultValues

		/// <summary>
		/// Builds the candidate list in a fixed order. The BasedOn attribute comes first, then the
		/// grid's string-typed attributes in grid order, then string-typed attributes behind grid
		/// variables. Grid entries are only considered when this node sits under a FiltersNode
		/// inside a BaseGridNode with a WithBaseTable or Automatic grid type.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributes;
			Attribute bAtt;
			BaseGridNode parentToGet;
			IEnumerator<IGridAttributeNode> ge;
			IEnumerator<IGridVariableNode> ve;
			Attribute varAtt;

			attributes = new AttributeReferenceList();
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				bAtt = Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				attributes.ReferencedAttributes.Add(new KBObjectReference(bAtt));
			}
			if ((this.Parent is FiltersNode) && (this.Parent.Parent is BaseGridNode))
			{
				parentToGet = this.Parent.Parent as BaseGridNode;
				if ((parentToGet.GridType == GridType_Enum.WithBaseTable) || (parentToGet.GridType == GridType_Enum.Automatic))
				{
					using (ge = parentToGet.GridAttributes.GetEnumerator())
					{
						while (ge.MoveNext())
						{
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType((ge.Current.Attribute.GetKBObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model) as Attribute).Type))
							{
								// Deduplicates by entity key, so the BasedOn attribute or an
								// attribute seen earlier is not added twice.
								if (attributes.ReferencedAttributes.All(refAtt => (refAtt.EntityKey != ge.Current.Attribute.EntityKey)))
								{
									attributes.ReferencedAttributes.Add(ge.Current.Attribute);
								}
							}
						}
					}
					// Only variables that are based on an attribute and flagged LoadFromAttribute
					// count as searchable columns.
					using (ve = parentToGet.GridVariables.Where(delegate (IGridVariableNode v){ return v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute; }).GetEnumerator())
					{
						while (ve.MoveNext())
						{
							varAtt = ve.Current.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model) as Attribute;
							if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAtt.Type))
							{
								// For variables the duplicate check compares the variable's
								// BasedOn object key rather than a grid attribute key.
								if (attributes.ReferencedAttributes.All(refAtt => (refAtt.EntityKey != ve.Current.BasedOn.ObjKey)))
								{
									attributes.ReferencedAttributes.Add(new KBObjectReference(varAtt));
								}
							}
						}
					}
				}
			}

			return attributes;
		}

		/// <summary>
		/// Produces one "like" clause per condition attribute, joined with " or ", plus a single
		/// empty-value guard at the end. Example with a string attribute Name, a numeric Code and
		/// search variable SearchText: Name like "%" + &amp;SearchText + "%" or Code.ToString()
		/// like "%" + &amp;SearchText + "%" when not &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel kbModel;
			string attSearchText;
			List<string> sbConditions;
			IEnumerator<KBObjectReference> ar;
			Attribute refAtt;

			if (this.ConditionAttributes.ReferencedAttributes != null && this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				kbModel = (KBModel)this.FormDesignerPart.Model;
				// The variable depends on the parent's visualization mode: it is this filter's own
				// variable on screen and the root SearchText otherwise.
				attSearchText = (string)GetVariableNameForLoadEvent();
				sbConditions = new List<string>();
				using (ar = this.ConditionAttributes.ReferencedAttributes.GetEnumerator())
				{
					while (ar.MoveNext())
					{
						refAtt = ar.Current.GetKBObject(kbModel) as Attribute;
						// Non-string attributes are wrapped in ToString() so that the like
						// comparison works on text.
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(refAtt.Type))
						{
							sbConditions.Add(refAtt.Name + ".ToString() like \"%\" + &" + attSearchText + " + \"%\"");
						}
						else
						{
							sbConditions.Add(refAtt.Name + " like \"%\" + &" + attSearchText + " + \"%\"");
						}
					}
				}
				return string.Join(" or ", sbConditions) + " when not &" + attSearchText + ".IsEmpty()";
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// BasedOn and InternalName are read from the supplied property bag rather than from this
		/// node. When the filter is not attribute-based or has no name, the result is a
		/// ConditionType with a null condition.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object retval;
			Jalnora.SELDAZO.Common.Types.BasedOnReference basedOn;
			Attribute att;
			string condition;

			basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn");
			if ((basedOn == null) || (basedOn.BasedOn != BasedOnType.Attribute) || String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				retval = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
			}
			else
			{
				att = Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, basedOn.ObjKey) as Attribute;
				// The parent is expected to be a FiltersNode; its VisualizationMode decides which
				// condition template is used.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOn, att);
				}
				retval = new ConditionType(this.FormDesignerPart.KBObject, condition);
			}

			return retval;
		}

		/// <summary>
		/// Both branches guard on, and substitute, the root element's SearchText variable. String
		/// attributes use the StringSearch template from SDPanelDesignerSettings. Other types use a
		/// fixed ToString() like template.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition;

			if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			// The placeholder replacement must happen after a template has been chosen, because
			// the settings template may also contain <attName> and <varName>.
			condition = condition.Replace("<attName>", att.Name);
			condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			return condition;
		}

		/// <summary>
		/// String attributes use the settings template. Other non-date types get an equality test.
		/// DATE and DATETIME filters pair with an adjacent sibling filter on the same attribute to
		/// form a range, and the substituted variable is always this node's own FilterVariable.
		/// </summary>
		private string GetConditionForInScreenFilter(Jalnora.SELDAZO.Common.Types.BasedOnReference basedOnRef, Attribute att)
		{
			string condition;
			FilterNode previous;
			FilterNode following;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if ((att.Type == Jalnora.Genexus.Common.eDBType.DATE) || (att.Type == Jalnora.Genexus.Common.eDBType.DATETIME))
			{
				// The XPath [1] looks only at the immediately adjacent sibling, and the "as" cast
				// yields null when that sibling is not a FilterNode.
				previous = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				following = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// The neighbour counts only while its Condition is still a default value. Example:
				// two adjacent filters on OrderDate produce ">=" on the first, which has a
				// matching follower, and "<=" on the second, which has a matching predecessor.
				if ((previous != null) && (previous.BasedOn != null) && (previous.BasedOn.BasedOn == BasedOnType.Attribute) && (previous.BasedOn.ObjKey == basedOnRef.ObjKey)
						&& previous.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if ((following != null) && (following.BasedOn != null) && (following.BasedOn.BasedOn == BasedOnType.Attribute) && (following.BasedOn.ObjKey == basedOnRef.ObjKey)
						&& following.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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
			condition = condition.Replace("<attName>", att.Name);
			condition = condition.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));

			return condition;
		}
		#endregion

		#region LoadEvent
		/// <summary>
		/// Returns the root's SearchText variable for native mode and also when the parent is not a
		/// FiltersNode at all.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent is FiltersNode) && ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native))
			{
				return (string)this.GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}
		#endregion

		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn object must be of type CHARACTER,
		/// LONGVARCHAR or VARCHAR. Otherwise an error positioned at this node is added to the
		/// output and validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			eDBType attType;


			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				attType = this.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model).Type;
				if ((attType != eDBType.CHARACTER) &&
				    (attType != eDBType.LONGVARCHAR) &&
				    (attType != eDBType.VARCHAR))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			return true;
		}

		#region ISDLayoutGenerator
		/// <summary>
		/// Native mode has no generated layout and throws. OnDemand and FixedPosition each pick
		/// their own template table, and any other mode throws.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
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
			XmlNode tableNode;

			// ImportNode into a fresh document makes a deep copy, so the edits below leave the
			// template inside layoutRoot unchanged for other filters.
			tableNode = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(tableNode);
			// The copied table is renamed so that each filter gets its own FieldContainer control
			// name.
			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));
			return tableNode.OuterXml;
		}
		#endregion

		/// <summary>
		/// Leaves the dictionary unchanged when this node has no ControlInfoNode child.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode cin = base.GetChildByType<ControlInfoNode>();
			if (cin != null)
			{
				cin.SetControlInfoProperties(props);
			}
		}

		#region private functions
		/// <summary>
		/// Finds the template's placeholder data element and keeps its labelPosition and class. It
		/// then rebuilds the element as this filter's variable, using the temporary variable in
		/// OnDemand mode so that the edited value stays separate.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode variableNode;
			LabelPositionEnum labelPosition;
			XmlAttribute position;
			ClassType customCSSClass;
			XmlAttribute custonCSSAtt;
			Dictionary<string, object> controlInfoProperties;
			string retval;

			variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (variableNode == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}
			labelPosition = LabelPositionEnum.PlatformDefault;
			position = variableNode.Attributes["labelPosition"];
			if (position != null)
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), position.Value, true);
			customCSSClass = null;
			custonCSSAtt = variableNode.Attributes["class"];
			if (custonCSSAtt != null)
				customCSSClass = new ClassType((KBModel)this.FormDesignerPart.Model, custonCSSAtt.Value);

			controlInfoProperties = new Dictionary<string, object>();
			AddControlInfoToProperties(controlInfoProperties);
			retval = SDLayoutHelper.Variable(
									(this.Parent is FiltersNode && (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ? this.GetVariableNameFromId("TempFilterVariable") : this.GetVariableNameFromId("FilterVariable")),
									labelPosition,
									this.Description,
									false,
									customCSSClass, true, InvisibleModeEnum.CollapseSpace, true,
									this.Description,
									null, controlInfoProperties
								  );
			// This replaces the parent's entire inner XML, so any siblings of the data element
			// under that parent are dropped as well.
			variableNode.ParentNode.InnerXml = retval;
		}
		#endregion

		#region IVariableGenerator
		/// <summary>
		/// Runs as a lazy iterator, so the variables are built only as the caller enumerates them.
		/// FilterVariable is always yielded. TempFilterVariable is yielded only in OnDemand mode,
		/// with the same domain or attribute typing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable internalVar;
			Variable BCInternalVar;

			//Filter***Filter variable
			internalVar = new Variable(varPart);
	        // Domain-based filters type the variable by domain; every other BasedOn kind is looked
	        // up as an attribute.
	        if (this.BasedOn.BasedOn == BasedOnType.Domain)
				internalVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
	        else
		        internalVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			yield return new FormVariable(internalVar, "FilterVariable");

			if ((this.Parent is FiltersNode) && ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand))
			{
				//Browse*** Variable
				BCInternalVar = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					BCInternalVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				else
					BCInternalVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				yield return new FormVariable(BCInternalVar, "TempFilterVariable");
			}
		}
        #endregion

        #region ISDLayoutGenerator Members

		/// <summary>
		/// Date and datetime filters prefer a date-specific top container and fall back to the
		/// generic one. The result is null when neither table exists in the layout.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType;
			String searchGridTableName;
			XmlNode siblingNode;

			attType = this.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model).Type;
			if ((attType == eDBType.DATE) || (attType == eDBType.DATETIME))
			{
				searchGridTableName = "TopFiltersDateFieldContainer";
			}
			else
			{
				searchGridTableName = "TopFiltersFieldContainer";
			}
			siblingNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", searchGridTableName));
			if (siblingNode != null)
			{
				return siblingNode;
			}
			else
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			}
		}

		/// <summary>
		/// Same selection as the top variant, but over the OnDemand container tables.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
			eDBType attType;
			String searchGridTableName;
			XmlNode siblingNode;

			attType = this.BasedOn.GetTypedObject((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model).Type;
			if ((attType == eDBType.DATE) || (attType == eDBType.DATETIME))
			{
				searchGridTableName = "OnDemandFiltersDateFieldContainer";
			}
			else
			{
				searchGridTableName = "OnDemandFiltersFieldContainer";
			}
			siblingNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", searchGridTableName));
			if (siblingNode != null)
			{
				return siblingNode;
			}
			else
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			}
        }
        #endregion

        #region HelpIntegration
        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20008;
        }
        #endregion
    }
}
