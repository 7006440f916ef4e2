/*
 * Acts as the designer node for a single filter on a panel. It stores the filter's settings as
 * node properties, works out default values for the filter's condition and searched attributes,
 * declares the variables the filter needs, and renders the filter's field into the layout XML.
 * Defaults are computed on request through GetDefaultValue, which branches on FilterType. The
 * condition text depends on the parent FiltersNode's VisualizationMode: Native binds the root
 * element's SearchText variable, and the other modes bind this node's own FilterVariable. Layout
 * output copies a template field-container table from the layout, rewrites its placeholder field
 * and renames the copy. Most methods cast Parent to FiltersNode and read VisualizationMode from
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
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
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These definitions supply the ids "FieldContainer", "FilterVariable" and "TempFilterVariable"
	/// that later methods resolve through GetControlNameFromId and GetVariableNameFromId; the name
	/// patterns are built from InternalName, so a filter named Date yields the pattern "Temp_Date"
	/// for its temporary variable.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.ExternalByConvention, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.External, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.External, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, 
		IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
	{
		/// <summary>
		/// The caption shown for the node is its internal name, which matches CaptionProperties in
		/// the node definition.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return this.InternalName;
			}
		}

		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Whether this property is shown is decided by IsVisibleProperty, and its default comes
		/// from GetConditionAttributesDefaultValue.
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
		/// The default is built by GetDefaultValue from BasedOn, InternalName, FilterType and
		/// ConditionAttributes, which are the properties listed in the resolver.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Only ConditionAttributes is ever hidden, and only when the filter is not a StringSearch
		/// filter.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
			{
				return (this.FilterType == FilterTypeEnum.StringSearch);
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a value was produced. ConditionAttributes always gets a list,
		/// possibly empty. Condition gets no value for other filter types, or for a StringSearch
		/// filter with no attributes. Any other property name returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			
			if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
				return (value != null);
			}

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
				}
			}

			return (value != null);
		}

		/// <summary>
		/// The list starts with the BasedOn attribute when there is one. When the filter sits in a
		/// FiltersNode under a grid that is WithBaseTable or WithoutBaseTable, every string-typed
		/// grid attribute is appended, followed by string-typed variables loaded from attributes.
		/// For example, with BasedOn CustomerName and a grid showing CustomerName, CustomerCity and
		/// a numeric CustomerId, the result is [CustomerName, CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList val = new AttributeReferenceList();
			KBModel model = base.FormDesignerPart.Model;
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute basedOnAttribute = KBObject.Get(model, BasedOn.ObjKey) as Attribute;
				val.ReferencedAttributes.Add(new KBObjectReference(basedOnAttribute));
			}
			if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = Parent.Parent as BaseGridNode;
				if (gridNode.GridType == GridType_Enum.WithBaseTable || gridNode.GridType == GridType_Enum.WithoutBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
					{
						Attribute attribute = gridAtt.Attribute.GetKBObject(model) as Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute.Type))
						{
							continue;
						}
						// Duplicates are detected by EntityKey, so an attribute already added,
						// such as the BasedOn one, is not listed twice.
						if (val.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							val.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}
					// Only variables that are based on an attribute and loaded from it are
					// considered, because only those map to a searchable column.
					foreach (IGridVariableNode gridVar in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Attribute attribute = gridVar.BasedOn.GetTypedObject(model) as Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute.Type))
						{
							continue;
						}
						if (val.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
						{
							val.ReferencedAttributes.Add(new KBObjectReference(attribute));
						}
					}
				}
			}
			return val;
		}

		/// <summary>
		/// Builds one "like" term per attribute, joins them with " or " and guards the whole
		/// expression with a non-empty check. With attributes Name (string) and Code (numeric) and
		/// variable SearchText, the result is: Name like "%" + &amp;SearchText + "%" or
		/// Code.ToString() like "%" + &amp;SearchText + "%" when not &amp;SearchText.IsEmpty().
		/// Returns null when the list is empty.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = base.FormDesignerPart.Model;
				// In Native mode the search box belongs to the root element, so its SearchText
				// variable is used; otherwise the filter's own variable is used.
				string text = (((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native) ? base.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") : GetVariableNameFromId("FilterVariable"));
				List<string> list = new List<string>();
				foreach (KBObjectReference referencedAttribute in ConditionAttributes.ReferencedAttributes)
				{
					Attribute attribute = (Attribute)referencedAttribute.GetKBObject(model);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute.Type))
					{
						list.Add(attribute.Name + " like \"%\" + &" + text + " + \"%\"");
						continue;
					}
					list.Add(attribute.Name + ".ToString() like \"%\" + &" + text + " + \"%\"");
				}
				return string.Join(" or ", list) + " when not &" + text + ".IsEmpty()";
			}
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from this
		/// node. When either is missing or BasedOn is not an attribute, it returns a ConditionType
		/// with no text instead of null, so GetDefaultValue still reports a value.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			BasedOnReference basedOnReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnReference == null || basedOnReference.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				return new ConditionType(base.FormDesignerPart.KBObject, (string)null);
			}
			Attribute att = (Attribute)KBObject.Get(base.FormDesignerPart.Model, basedOnReference.ObjKey);
			string value;
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				value = GetConditionForNativeFilter(att);
			}
			else
			{
				value = GetConditionForInScreenFilter(basedOnReference, att);
			}
			return new ConditionType(base.FormDesignerPart.KBObject, value);
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings. Any other
		/// type is converted with ToString and matched with like, so attribute Code and variable
		/// SearchText give: Code.ToString() like "%"+&amp;SearchText+"%" when not
		/// &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string text = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				text = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				text = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			text = text.Replace("<varName>", base.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			return text.Replace("<attName>", att.Name);
		}

		/// <summary>
		/// String attributes use the settings template. Other types use equality, except dates,
		/// where two adjacent filters on the same attribute form a range. For filters FromDate then
		/// ToDate, both based on OrderDate, FromDate finds ToDate as its following sibling and gets
		/// "&gt;=", while ToDate finds FromDate as its preceding sibling and gets "&lt;=".
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string text = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				text = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				FilterNode filterNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode filterNode2 = SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// A neighbour counts as the other end of the range only while its own Condition is
				// still the default, so a hand-edited neighbour leaves this filter on plain
				// equality.
				if (filterNode != null && filterNode.BasedOn != null && filterNode.BasedOn.BasedOn == BasedOnType.Attribute
					&& filterNode.BasedOn.ObjKey == basedOnRef.ObjKey
					&& filterNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					text = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (filterNode2 != null && filterNode2.BasedOn != null && filterNode2.BasedOn.BasedOn == BasedOnType.Attribute
					&& filterNode2.BasedOn.ObjKey == basedOnRef.ObjKey
					&& filterNode2.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					text = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					text = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				text = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			text = text.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			return text.Replace("<attName>", att.Name);
		}

		/// <summary>
		/// Applies the same variable choice as the condition builders, so load-event code refers to
		/// the variable that the condition reads.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return GetVariableNameFromId("FilterVariable");
			}
			return base.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		/// <summary>
		/// A StringSearch filter passes only when the type resolved from base.BasedOn is CHARACTER,
		/// LONGVARCHAR or VARCHAR; otherwise an error positioned at this node is added and
		/// validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType eType = base.BasedOn.GetTypedObject(base.FormDesignerPart.Model).Type;
				if (eType != eDBType.CHARACTER && eType != eDBType.LONGVARCHAR && eType != eDBType.VARCHAR)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new IPosition[1]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// FixedPosition fills the top filters container and OnDemand fills the on-demand one.
		/// Native mode cannot be laid out and throws, as does any unrecognized mode.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			VisualizationModeEnum visualizationMode = (Parent as FiltersNode).VisualizationMode;
			switch (visualizationMode)
			{
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// The template table is deep-copied into a new document so that the shared template in
			// layoutRoot is left untouched for other filters.
			XmlNode xmlNode = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(xmlNode);
			SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("FieldContainer"));
			return xmlNode.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			if (childByType != null)
			{
				childByType.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Finds the placeholder data element bound to "&amp;FilterVariable" and throws if it is
		/// absent. It keeps the placeholder's label position, parsed case-insensitively, and its
		/// class, then generates the variable markup with the control-info properties and
		/// Description as the label. On-demand filters bind the temporary variable instead of the
		/// main one.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}
			LabelPositionEnum labelPositionEnum = LabelPositionEnum.None;
			XmlAttribute xmlAttribute = xmlNode.Attributes["labelPosition"];
			if (xmlAttribute != null)
			{
				labelPositionEnum = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), xmlAttribute.Value, true);
			}
			ClassType classType = null;
			XmlAttribute xmlAttribute2 = xmlNode.Attributes["class"];
			if (xmlAttribute2 != null)
			{
				classType = new ClassType(base.FormDesignerPart.Model, xmlAttribute2.Value);
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			AddControlInfoToProperties(dictionary);
			string variableName = (((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand) ? GetVariableNameFromId("TempFilterVariable") : GetVariableNameFromId("FilterVariable"));
			string value = SDLayoutHelper.Variable(variableName, labelPositionEnum, Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, dictionary);
			// This replaces the whole content of the placeholder's parent, including any siblings
			// of the data element.
			xmlNode.ParentNode.InnerXml = value;
		}

		/// <summary>
		/// Runs lazily as an iterator. It always yields FilterVariable and, in OnDemand mode, also
		/// TempFilterVariable. Each variable is typed from BasedOn: a domain when BasedOn is a
		/// Domain, otherwise an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FilterNode sdPanelFilter = this;
			Variable variable = new Variable(varPart);
			if (sdPanelFilter.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(sdPanelFilter.FormDesignerPart.Model, sdPanelFilter.BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(sdPanelFilter.FormDesignerPart.Model, sdPanelFilter.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(variable, "FilterVariable");
			if ((sdPanelFilter.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				variable = new Variable(varPart);
				if (sdPanelFilter.BasedOn.BasedOn == BasedOnType.Domain)
				{
					variable.DomainBasedOn = KBObject.Get(sdPanelFilter.FormDesignerPart.Model, sdPanelFilter.BasedOn.ObjKey) as Domain;
				}
				else
				{
					variable.AttributeBasedOn = KBObject.Get(sdPanelFilter.FormDesignerPart.Model, sdPanelFilter.BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(variable, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer the date-specific container and fall back to the
		/// generic one; the method returns null when neither table exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject(base.FormDesignerPart.Model).Type;
			string text = ((type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer");
			XmlNode xmlNode = layoutRoot.SelectSingleNode($".//table[@controlName=\"{text}\"]");
			if (xmlNode != null)
			{
				return xmlNode;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Follows the same date-first lookup with fallback as the top container, applied to the
		/// on-demand container names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject(base.FormDesignerPart.Model).Type;
			string text = ((type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer");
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
