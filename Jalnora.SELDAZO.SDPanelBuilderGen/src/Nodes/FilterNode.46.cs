/*
 * A filter node in the panel designer tree that supplies defaults for its filter condition,
 * generates its filter variables, validates string-search filters and builds its layout XML. Most
 * behaviour depends on the parent FiltersNode's VisualizationMode. Native mode binds conditions to
 * the root element's SearchText variable and cannot produce layout. OnDemand and FixedPosition
 * bind to the node's own FilterVariable and copy a container table from the layout template. In
 * OnDemand mode a second TempFilterVariable is also generated and bound in the layout.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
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
	/// Declares the ids FilterVariable, TempFilterVariable and FieldContainer, which
	/// GetVariableNameFromId and GetControlNameFromId resolve below; their name patterns are built
	/// from InternalName.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Normal, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Normal, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Normal, "FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		public override string InternalCaption => InternalName;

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
				SetPropertyValue("FilterType", value);
			}
		}

		/// <summary>
		/// The visibility resolver keys on FilterType because IsVisibleProperty shows this list
		/// only for StringSearch filters.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition(NotNull = false)]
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
		/// The default resolver lists the four properties that GetStandardConditionDefaultValue and
		/// GetStringSearchConditionDefaultValue read to build the default condition.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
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

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
			{
				// Every property other than ConditionAttributes stays visible whatever the filter
				// type.
				return FilterType == FilterTypeEnum.StringSearch;
			}
			return true;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a non-null default was built. A Condition on a filter type
			// other than Standard or StringSearch yields false, as does a StringSearch filter with
			// no condition attributes.
			value = null;
			if (propertyName == "Condition")
			{
				FilterTypeEnum filterType = FilterType;
				if (filterType == FilterTypeEnum.Standard)
				{
					value = GetStandardConditionDefaultValue(properties);
				}
				else if (filterType == FilterTypeEnum.StringSearch)
				{
					value = GetStringSearchConditionDefaultValue();
				}
			}
			else if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			return value != null;
		}

		/// <summary>
		/// Starts with the BasedOn attribute when BasedOn is an attribute. When the filter sits in
		/// a FiltersNode under a grid with or without a base table, it then adds every string-typed
		/// grid attribute, followed by the string-typed attributes of grid variables loaded from an
		/// attribute. For example, with BasedOn CustomerName and grid attributes CustomerName,
		/// CustomerCity and CustomerId, the list is CustomerName, CustomerCity.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeReferenceList = new AttributeReferenceList();
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute attribute = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(attribute));
			}
			if (!(Parent is FiltersNode))
			{
				return attributeReferenceList;
			}
			BaseGridNode baseGridNode = Parent.Parent as BaseGridNode;
			if (baseGridNode == null)
			{
				return attributeReferenceList;
			}
			// Other grid types keep only the BasedOn attribute.
			if (baseGridNode.GridType != GridType_Enum.WithBaseTable && baseGridNode.GridType != GridType_Enum.WithoutBaseTable)
			{
				return attributeReferenceList;
			}
			foreach (IGridAttributeNode current in baseGridNode.GridAttributes)
			{
				Attribute item = current.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				// Entries are compared by entity key, so an attribute already in the list, such as
				// the BasedOn one, is not added twice.
				if (item.Type.IsStringDataType() && attributeReferenceList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != current.Attribute.EntityKey))
				{
					attributeReferenceList.ReferencedAttributes.Add(current.Attribute);
				}
			}
			// Only variables that take both their type and their value from an attribute
			// contribute search attributes.
			IEnumerable<IGridVariableNode> enumerable = baseGridNode.GridVariables.Where((IGridVariableNode v) => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
			foreach (IGridVariableNode current2 in enumerable)
			{
				Attribute item2 = current2.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
				if (item2.Type.IsStringDataType() && attributeReferenceList.ReferencedAttributes.All((KBObjectReference refAtt) => refAtt.EntityKey != current2.BasedOn.ObjKey))
				{
					attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(item2));
				}
			}
			return attributeReferenceList;
		}

		/// <summary>
		/// Builds one like-clause per condition attribute, joined with "or" and guarded so the
		/// filter applies only when the search variable is non-empty. Non-string attributes are
		/// compared through ToString(). With CustomerName and CustomerId and variable Search, the
		/// result is: CustomerName like "%" + &amp;Search + "%" or CustomerId.ToString() like "%" +
		/// &amp;Search + "%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (ConditionAttributes.ReferencedAttributes.Count <= 0)
			{
				return null;
			}
			KBModel model = FormDesignerPart.Model;
			string text;
			// Native filters share the root's SearchText variable; on-screen filters search on
			// their own FilterVariable.
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				text = (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
			else
			{
				text = (string)GetVariableNameFromId("FilterVariable");
			}
			List<string> list = new List<string>();
			foreach (KBObjectReference reference in ConditionAttributes.ReferencedAttributes)
			{
				Attribute att = (Attribute)reference.GetKBObject(model);
				if (att.Type.IsStringDataType())
				{
					list.Add(att.Name + " like \"%\" + &" + text + " + \"%\"");
				}
				else
				{
					list.Add(att.Name + ".ToString() like \"%\" + &" + text + " + \"%\"");
				}
			}
			return string.Join(" or ", list) + " when not &" + text + ".IsEmpty()";
		}

		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			// BasedOn and InternalName are read from the supplied property bag, not from this
			// node's own accessors.
			BasedOnReference propertyValue = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (propertyValue == null || propertyValue.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The result is a condition with no text, not null, so GetDefaultValue still
				// reports a default.
				return new ConditionType(FormDesignerPart.KBObject, null);
			}
			Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, propertyValue.ObjKey);
			string condition;
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				condition = GetConditionForNativeFilter(att);
			}
			else
			{
				condition = GetConditionForInScreenFilter(propertyValue, att);
			}
			return new ConditionType(FormDesignerPart.KBObject, condition);
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings, and other
		/// types use a ToString like-match. In both, the placeholders are replaced by the root's
		/// SearchText variable name and the attribute name.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string text3;
			if (att.Type.IsStringDataType())
			{
				text3 = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				text3 = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			text3 = text3.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			return text3.Replace("<attName>", att.Name);
		}

		/// <summary>
		/// String attributes use the settings' StringSearch template, and non-date types use
		/// equality. Date and datetime filters pair up with an adjacent sibling filter on the same
		/// attribute whose Condition is still at its default value, giving a range. For two
		/// adjacent filters on OrderDate, the first finds its follower and gets "&gt;=", and the
		/// second finds its predecessor and gets "&lt;=".
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string text2;
			if (att.Type.IsStringDataType())
			{
				text2 = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				FilterNode filterNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilterNode = SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// The preceding sibling is tested first, so in a run of three same-attribute
				// filters the middle one gets "<=".
				if (filterNode != null && filterNode.BasedOn != null && filterNode.BasedOn.BasedOn == BasedOnType.Attribute && filterNode.BasedOn.ObjKey == basedOnRef.ObjKey && ((PropertyManager.PropertySpecDescriptor)filterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					text2 = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilterNode != null && nextFilterNode.BasedOn != null && nextFilterNode.BasedOn.BasedOn == BasedOnType.Attribute && nextFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey && ((PropertyManager.PropertySpecDescriptor)nextFilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					text2 = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					text2 = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				text2 = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			text2 = text2.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));
			return text2.Replace("<attName>", att.Name);
		}

		internal string GetVariableNameForLoadEvent()
		{
			// Returns the same variable the default condition is built on: SearchText in Native
			// mode, FilterVariable otherwise.
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (string)GetVariableNameFromId("FilterVariable");
			}
			return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only StringSearch filters are checked, and the check uses the BasedOn type, not the
			// condition attributes.
			if (FilterType != FilterTypeEnum.StringSearch)
			{
				return true;
			}
			eDBType type = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			if (type == eDBType.CHARACTER || type == eDBType.VARCHAR || type == eDBType.LONGVARCHAR)
			{
				return true;
			}
			// Reports an error positioned at this node and fails validation.
			output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native rendering has no layout of its own and throws. The two on-screen modes differ
			// only in the template container table they copy.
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

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// ImportNode makes a deep copy owned by a new document, so the edits below leave the
			// template under layoutRoot unchanged.
			XmlNode xmlNode = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(xmlNode);
			SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("FieldContainer"));
			return xmlNode.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Without a ControlInfoNode child, the dictionary stays empty.
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			if (childByType != null)
			{
				childByType.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Locates the placeholder data element bound to "&amp;FilterVariable" and throws if the
		/// template lacks it. It keeps the placeholder's labelPosition (parsed case-insensitively,
		/// None when absent) and its class, then regenerates the field for the node's real
		/// variable. OnDemand mode binds the temporary variable.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			LabelPositionEnum labelPosition = LabelPositionEnum.None;
			XmlAttribute xmlAttribute = xmlNode.Attributes["labelPosition"];
			if (xmlAttribute != null)
			{
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), xmlAttribute.Value, true);
			}
			ClassType cssClass = null;
			XmlAttribute value = xmlNode.Attributes["class"];
			if (value != null)
			{
				cssClass = new ClassType(FormDesignerPart.Model, value.Value);
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			AddControlInfoToProperties(dictionary);
			string variableName;
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				variableName = (string)GetVariableNameFromId("TempFilterVariable");
			}
			else
			{
				variableName = (string)GetVariableNameFromId("FilterVariable");
			}
			string text = SDLayoutHelper.Variable(variableName, labelPosition, Description, false, cssClass, true, InvisibleModeEnum.CollapseSpace, true, Description, null, dictionary);
			// Replaces every child of the placeholder's parent, not only the placeholder element.
			xmlNode.ParentNode.InnerXml = text;
		}

		/// <summary>
		/// The iterator runs when enumerated, so the parent's VisualizationMode is read at that
		/// time. Each variable takes its type from a Domain when BasedOn is a domain, and from an
		/// attribute in any other case.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable filterVariable = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				filterVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				filterVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(filterVariable, "FilterVariable");
			// Only OnDemand filters get the temporary variable, matching the variable bound in
			// UpdateFieldContent.
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVariable = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
				{
					tempVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				}
				else
				{
					tempVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(tempVariable, "TempFilterVariable");
			}
		}

		/// <summary>
		/// Date and datetime filters prefer a date-specific container and fall back to the generic
		/// one. The result is null when the template has neither.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			string text = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";
			XmlNode xmlNode = layoutRoot.SelectSingleNode($".//table[@controlName=\"{text}\"]");
			if (xmlNode != null)
			{
				return xmlNode;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// The lookup order matches GetTopFieldContainerTableLayoutControlName, with the on-demand
		/// container names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			string text = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
			XmlNode xmlNode = layoutRoot.SelectSingleNode($".//table[@controlName=\"{text}\"]");
			if (xmlNode != null)
			{
				return xmlNode;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
