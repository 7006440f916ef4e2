/*
 * Describes one filter in a panel designer and turns it into three outputs: default values for its
 * own properties, the form variables it needs, and an XML layout fragment. Property values live in
 * the base node's property bag; when defaults are asked for, GetDefaultValue picks a builder from
 * FilterType and from the parent FiltersNode's VisualizationMode. The condition builders and
 * GetVariables decide between the node's own FilterVariable and the root element's SearchText
 * variable in the same way. GetLayout picks a container table from the layout by data type, copies
 * it and rewrites it. Most methods expect the parent to be a FiltersNode.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using LanviRa.Resources;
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
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml;
	using Attribute = Artech.Genexus.Common.Objects.Attribute;

	/// <summary>
	/// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
	/// ones later passed to GetControlNameFromId and GetVariableNameFromId.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.RuleBased, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.RuleBased, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.RuleBased, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode :
		  BaseDesignerNode,
		  INodeGetDefaultValue,
		  INodeIsVisibleProperty,
		  IVariablesGenerator,
		  ISDLayoutGenerator,
		  INoSkip
	{
		/// <summary>
		/// The designer caption is the internal name, which matches CaptionProperties =
		/// "InternalName" in the node definition.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		[NodePropertyDefinition()]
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

		[NodePropertyDefinition()]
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
		/// The visibility resolver names FilterType, and IsVisibleProperty shows this list only
		/// when FilterType is StringSearch.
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
		/// The resolver lists the properties that the default condition reads: the name, the
		/// based-on object, the filter type and the condition attributes.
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

		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Only ConditionAttributes has a visibility rule; every other property name, unknown ones
		/// included, is reported as visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ConditionAttributes":
					return (FilterType == FilterTypeEnum.StringSearch);
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was built. A Standard filter always gets a
		/// ConditionType, though its text may be null. A StringSearch filter gets null, and so
		/// false, when ConditionAttributes is empty.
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
						case FilterTypeEnum.StringSearch:
							value = GetStringSearchConditionDefaultValue();
							break;
						case FilterTypeEnum.Standard:
							value = GetStandardConditionDefaultValue(properties);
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
		/// Builds the default search list in this order: the filter's own attribute, then the
		/// string-typed grid attributes, then the string-typed grid variables loaded from
		/// attributes. Duplicates are skipped.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList value = new AttributeReferenceList();
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				value.ReferencedAttributes.Add(new KBObjectReference(att));
			}
			// Grid columns are only added when this filter sits in a FiltersNode whose parent is a
			// grid node.
			if (Parent is FiltersNode)
			{
				var parentGridNode = (Parent as FiltersNode).Parent as BaseGridNode;
				if (parentGridNode != null)
				{
					// Other grid types add no columns, so the list holds at most the filter's own
					// attribute.
					if (parentGridNode.GridType == GridType_Enum.WithBaseTable || parentGridNode.GridType == GridType_Enum.WithoutBaseTable)
					{
						foreach (IGridAttributeNode gridAtt in parentGridNode.GridAttributes)
						{
							// Only string attributes are collected, because the StringSearch
							// condition matches text with "like".
							if (!(gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type.IsStringDataType())
							{
								continue;
							}
							// Duplicates are detected by entity key. For example, a grid attribute
							// equal to the filter's BasedOn attribute is not added a second time.
							if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							{
								value.ReferencedAttributes.Add(gridAtt.Attribute);
							}
						}
						// The same variable loop compares the variable's ObjKey with existing
						// entity keys, so it also avoids duplicates of attributes added earlier.
						foreach (IGridVariableNode gridVar in parentGridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
						{
							Attribute att2 = gridVar.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
							if (!att2.Type.IsStringDataType())
							{
								continue;
							}
							if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							{
								value.ReferencedAttributes.Add(new KBObjectReference(att2));
							}
						}
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Builds one "like" clause per attribute and joins them with " or ". A string attribute is
		/// matched directly; any other type is matched through ToString(). For example, CustName
		/// (string) and CustId (numeric) with variable Search give: CustName like "%" + &amp;Search
		/// + "%" or CustId.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel m;
			string variableName;
			List<string> attList;
			// With no attributes the method returns null, so GetDefaultValue reports that there is
			// no default.
			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				m = (KBModel)FormDesignerPart.Model;
				// Native mode filters through the root element's shared SearchText variable; the
				// other modes use this node's own FilterVariable.
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					variableName = (string)((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
				else
					variableName = (string)GetVariableNameFromId("FilterVariable");
				attList = new List<string>();
				foreach (Jalnora.Architecture.Common.Objects.KBObjectReference attRef in ConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)attRef.GetKBObject(m);
					if ((att.Type).IsStringDataType())
						attList.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
					else
						attList.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");

				}
				return string.Join(" or ", attList) + " when not &" + variableName + ".IsEmpty()";
			}
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the given property bag rather than through this
		/// node's getters. An empty name, or a BasedOn that is not an attribute, yields a
		/// ConditionType whose text is null.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			BasedOnReference bor;
			Attribute att;
			string operatorFltr;

			bor = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (bor != null && bor.BasedOn == BasedOnType.Attribute && !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				att = (Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, bor.ObjKey);
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					operatorFltr = GetConditionForNativeFilter(att);
				}
				else
				{
					operatorFltr = GetConditionForInScreenFilter(bor, att);
				}
				value = new ConditionType(FormDesignerPart.KBObject, operatorFltr);
			}
			else
			{
				value = new ConditionType(FormDesignerPart.KBObject, (string)null);
			}
			return value;
		}

		/// <summary>
		/// For strings, the StringSearch template from the designer settings is used with an
		/// emptiness guard added. Other types fall back to a ToString() "like" match. Both use the
		/// root's SearchText variable.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition;
			if (att.Type.IsStringDataType())
			{
				condition = (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			// The placeholders are replaced after the template is chosen, so a settings template
			// may use <varName> and <attName> too.
			condition = condition.Replace("<varName>", ((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Dates form ranges with neighbouring filters. If the filter just before is on the same
		/// attribute and still has its default condition, this one becomes the upper bound (&lt;=).
		/// If instead the filter just after matches, this one becomes the lower bound (&gt;=). For
		/// example, two adjacent filters on OrderDate give &gt;= for the first and &lt;= for the
		/// second.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition;

			if (att.Type.IsStringDataType())
			{
				condition = (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediate siblings are checked. A sibling that is not a FilterNode
				// becomes null through "as" and counts as no match.
				FilterNode predecessor = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextSB = SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// The predecessor is tested first, so the middle filter of three on the same date
				// gets <=.
				if (predecessor != null && predecessor.BasedOn != null
					&& predecessor.BasedOn.BasedOn == BasedOnType.Attribute
					&& predecessor.BasedOn.ObjKey == basedOnRef.ObjKey
					&& predecessor.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextSB != null && nextSB.BasedOn != null
					&& nextSB.BasedOn.BasedOn == BasedOnType.Attribute
					&& nextSB.BasedOn.ObjKey == basedOnRef.ObjKey
					&& nextSB.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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
				// Non-string, non-date attributes use a plain equality test that is skipped while
				// the variable is empty.
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			// The variable name used here is this node's FilterVariable, unlike the native
			// builder, which uses SearchText.
			condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Returns the variable that holds the filter value, using the same mode rule as the
		/// condition builders.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)GetVariableNameFromId("FilterVariable");
			return (string)((BaseDesignerNode)FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
		}

		/// <summary>
		/// A StringSearch filter must be based on a CHARACTER, VARCHAR or LONGVARCHAR type. Any
		/// other type adds a warning with this node's position and fails validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				switch (BasedOn.GetTypedObject(FormDesignerPart.Model).Type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
						break;
					default:
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Native filters have no layout of their own and cause an exception. OnDemand and
		/// FixedPosition differ only in which template table is cloned.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			switch ((Parent as FiltersNode).VisualizationMode)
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

		/// <summary>
		/// Called only for non native filters (On-Screen Filters).
		/// Returns a field container whose content is based on the Variable element created for this node.
		/// </summary>
		/// <param name="fieldContainerTable">The FieldContainer table in the layout that will be used in a clone.</param>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// Importing into a new document makes a deep copy, so rewriting it leaves the template
			// table in the layout unchanged.
			XmlNode fContainer = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(fContainer);
			// The copy is renamed to this node's FieldContainer control name, so each filter gets
			// its own container.
			fContainer.SetProperty("controlName", GetControlNameFromId("FieldContainer"));
			return fContainer.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, Object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>() as ControlInfoNode;
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Called only for non native filters (On-Screen Filters).
		/// Replaces the content of the current field container, whose content is based on the Variable element created for this node.
		/// </summary>
		/// <param name="tableNode">The FieldContainer table in the layout.</param>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode content = null;
			LabelPositionEnum lp;
			Dictionary<string, object> props;
			// The template marks where the variable goes with a data element whose attribute is
			// the literal "&FilterVariable".
			content = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			string dsContent;
			if (content != null)
			{
				XmlAttribute labelPositionAttribute = content.Attributes["labelPosition"] as XmlAttribute;
				if (labelPositionAttribute != null)
				{
					// The label position is parsed without regard to case. A missing attribute
					// means no label.
					lp = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
				}
				else
				{
					lp = LabelPositionEnum.None;
				}
				XmlAttribute css = content.Attributes["class"];

				ClassType tt;
				// A class attribute on the placeholder is carried over as a ClassType for the
				// generated variable control.
				if (css != null)
					tt = new ClassType((KBModel)FormDesignerPart.Model, css.Value);
				else
					tt = null;
				props = new Dictionary<string, object>();
				// Any ControlInfoNode child adds its control properties to the generated element.
				AddControlInfoToProperties(props);
				// OnDemand mode binds the control to TempFilterVariable; FixedPosition binds it to
				// FilterVariable. Description is passed as the caption.
				dsContent = SDLayoutHelper.Variable(((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand) ? GetVariableNameFromId("TempFilterVariable") : GetVariableNameFromId("FilterVariable"), lp, Description, false, tt, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);

				// The whole inner XML of the placeholder's parent is replaced, so any siblings of
				// the placeholder are replaced as well.
				content.ParentNode.InnerXml = dsContent;
			}
			else
			{
				// A template table with no "&FilterVariable" placeholder cannot be filled, so
				// layout generation stops here.
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}
		}

		/// <summary>
		/// Runs as an iterator, so the variables are built only when the result is enumerated. A
		/// Domain-based filter yields a domain-typed variable; any other BasedOn kind is looked up
		/// as an attribute.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);

			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}

			yield return new FormVariable(var, "FilterVariable");
			// OnDemand filters get a second variable of the same type, TempFilterVariable, which
			// the layout binds to instead of the main one.
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);

				if (BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				}
				else
				{
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				}

				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer a date-specific table. If the layout lacks it, the
		/// generic TopFiltersFieldContainer is used, and the result is null when that is missing
		/// too.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			XmlNode res;
			string containerType;

			switch (BasedOn.GetTypedObject(FormDesignerPart.Model).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					containerType = "TopFiltersDateFieldContainer";
					break;
				default:
					containerType = "TopFiltersFieldContainer";
					break;
			}

			res = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerType));
			if (res == null)
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			}
			return res;
		}

		/// <summary>
		/// Follows the same rule as the top container, using the OnDemand table names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			XmlNode res;
			string containerType;

			switch (BasedOn.GetTypedObject(FormDesignerPart.Model).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					containerType = "OnDemandFiltersDateFieldContainer";
					break;
				default:
					containerType = "OnDemandFiltersFieldContainer";
					break;
			}

			res = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerType));
			if (res == null)
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			}
			return res;
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
