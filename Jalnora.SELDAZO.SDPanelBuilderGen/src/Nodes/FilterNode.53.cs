/*
 * Defines a filter node that sits under a FiltersNode in a panel designer. It turns its settings
 * into three outputs: a default query condition string, the filter variables it declares, and a
 * layout fragment for the filter field. Condition defaults depend on FilterType, the BasedOn
 * reference and the parent's VisualizationMode. Native mode reads the panel's shared SearchText
 * variable, while the other modes read the node's own FilterVariable. Condition text is built from
 * templates holding <varName> and <attName> placeholders that are replaced at the end. Several
 * methods cast Parent straight to FiltersNode, so the node must stay under a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare the ids FilterVariable, TempFilterVariable
	/// and FieldContainer, which GetVariableNameFromId and GetControlNameFromId resolve later; each
	/// name template embeds {InternalName}.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", 
		CaptionProperties = "InternalName")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Inner, ControlVisibilityType_Enum.FullVisible, "FilterContainer_{InternalName}", false)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Hidden, "Temp_{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
	{
		#region Properties

		/// <summary>
		/// Validation error messages format this value, so they show the node's InternalName.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { base.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { base.SetPropertyValue("BasedOn", value); }
		}

		[DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return base.GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { base.SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this list only for StringSearch filters, and GetDefaultValue
		/// supplies its default.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return base.GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { base.SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and is rebuilt from the properties listed in the
		/// resolver.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public ConditionType Condition
		{
			get { return base.GetPropertyValue<ConditionType>("Condition"); }
			set { base.SetPropertyValue("Condition", value); }
		}

		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		#endregion Properties

		/// <summary>
		/// Every property except ConditionAttributes is visible; ConditionAttributes shows only
		/// when FilterType is StringSearch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return String.Compare(propertyName, "ConditionAttributes") != 0 || FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Unknown property names give
		/// false, and so do FilterType values other than Standard and StringSearch. A StringSearch
		/// filter with no condition attributes also gives false, because its builder returns null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (String.Compare(propertyName, "Condition") == 0)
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
			else if (String.Compare(propertyName, "ConditionAttributes") == 0)
			{
				value = GetConditionAttributesDefaultValue();
			}
			return value != null;
		}
		/// <summary>
		/// Collects the attributes a string search will match: first the BasedOn attribute, then,
		/// for grids of the three listed types, the grid's string-typed attributes and the
		/// string-typed attribute-based variables that load from an attribute. For example, a
		/// BasedOn of Name in a grid showing Name and City gives [Name, City].
		/// </summary>
		private Object GetConditionAttributesDefaultValue()
		{
			var md = new AttributeReferenceList();
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				var att = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				md.ReferencedAttributes.Add(new KBObjectReference(att));
			}
			if (this.Parent is FiltersNode && ((FiltersNode)this.Parent).Parent is BaseGridNode)
			{
				BaseGridNode gridNode = ((FiltersNode)this.Parent).Parent as BaseGridNode;
				if (gridNode.GridType == GridType_Enum.WithBaseTableOnlyAttributes ||
					gridNode.GridType == GridType_Enum.WithBaseTableWithVariables ||
					gridNode.GridType == GridType_Enum.WithoutBaseTable)
				{
					foreach (var gridAtt in gridNode.GridAttributes)
					{
						Attribute gridAttribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type))
						{
							// Entries are deduplicated by entity key, so an attribute already
							// added through BasedOn is not listed twice.
							if (md.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							{
								md.ReferencedAttributes.Add(gridAtt.Attribute);
							}
						}
					}
					// Only variables that are based on an attribute and have LoadFromAttribute set
					// are searched, because only these carry attribute values.
					foreach (var variableNode in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Attribute att = variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						{
							if (md.ReferencedAttributes.All(refAtt => refAtt.EntityKey != variableNode.BasedOn.ObjKey))
							{
								md.ReferencedAttributes.Add(new KBObjectReference(att));
							}
						}
					}
				}
			}
			return md;
		}
		/// <summary>
		/// Joins one like-clause per condition attribute with "or" and guards the whole condition
		/// on a non-empty variable. String attributes are compared directly; others are compared
		/// through ToString(). For example, Name (string) and Id (numeric) with variable Search
		/// give: Name like "%" + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%"
		/// when not &amp;Search.IsEmpty(). Returns null when no attributes are selected.
		/// </summary>
		private String GetStringSearchConditionDefaultValue()
		{
			String result;
			KBModel model = (KBModel)this.FormDesignerPart.Model;
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				String variableName = String.Empty;
				// Native mode searches through the panel-wide SearchText variable; the other modes
				// use this node's own FilterVariable.
				if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
					variableName = (String)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				else
					variableName = (String)GetVariableNameFromId("FilterVariable");
				List<String> resultList = new List<String>();
				foreach (KBObjectReference refAtt in this.ConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)refAtt.GetKBObject(model);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						resultList.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
					}
					else
					{
						resultList.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
					}
				}
				result = String.Join(" or ", resultList) + " when not &" + variableName + ".IsEmpty()";
				return result;
			}
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from the node,
		/// so the default reflects the values being edited. If the filter is not based on an
		/// attribute, or has no name, the result is a ConditionType with a null condition.
		/// </summary>
		private Object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			ConditionType value;
			String condition;
			Attribute att;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || String.IsNullOrEmpty(properties.GetPropertyValue<String>("InternalName")))
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, null);
			}
			else
			{
				att = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);
				if (((FiltersNode)Parent).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOnRef, att);
				}
				value = new ConditionType(this.FormDesignerPart.KBObject, condition);
			}

			return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings, and other
		/// types use a ToString() like-match. Placeholders are replaced afterwards on the whole
		/// string, so any &lt;varName&gt; or &lt;attName&gt; inside the settings template is
		/// substituted too.
		/// </summary>
		private String GetConditionForNativeFilter(Attribute att)
		{
			String result = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				result = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
					" when not &<varName>.IsEmpty()";
			}
			else
			{
				result = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			result = result.Replace("<varName>", (String)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			result = result.Replace("<attName>", att.Name);
			return result;
		}

		/// <summary>
		/// String attributes use the settings template. Dates pair with an adjacent filter on the
		/// same attribute whose Condition is still at its default, which lets two consecutive date
		/// filters form a range. For two OrderDate filters, the first sees a matching next sibling
		/// and gets "&gt;=", and the second sees a matching previous sibling and gets "&lt;=". With
		/// no match, and for all other types, the condition is equality.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string result = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				result = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
					" when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATE_TIME)
			{
				// The "as" cast yields null when the adjacent sibling is not a FilterNode, which
				// makes the pairing checks below fail.
				FilterNode prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				if (prevFilter != null && prevFilter.BasedOn != null && prevFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
					prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					result = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute &&
					nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((Jalnora.Common.Properties.PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					result = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				result = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			result = result.Replace("<varName>", (String)GetVariableNameFromId("FilterVariable"));
			result = result.Replace("<attName>", att.Name);
			return result;
		}

		/// <summary>
		/// Returns the same variable that the condition builders reference, so the load event and
		/// the condition stay in step for each visualization mode.
		/// </summary>
		internal String GetVariableNameForLoadEvent()
		{
			if (((FiltersNode)Parent).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (String)GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}

		#region IValidationClient Members

		/// <summary>
		/// Only StringSearch filters are checked. These pass only when the BasedOn type is
		/// CHARACTER, VARCHAR or LONGVARCHAR; any other type adds a positioned error and fails
		/// validation.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (this.FilterType != FilterTypeEnum.StringSearch)
			{
				return true;
			}
			eDBType attType;
			attType = BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			if (attType == eDBType.CHARACTER)
			{
				return true;
			}
			if (attType == eDBType.VARCHAR)
			{
				return true;
			}
			if (attType == eDBType.LONGVARCHAR)
			{
				return true;
			}
			output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalCaption),
				Jalnora.Common.Diagnostics.MessageLevel.Error,
				new K2B.ObjectDesigner.FormDesignerPosition(this)));
			return false;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native filters have no generated layout, so that mode throws. OnDemand and FixedPosition
		/// each pick a different template container, and an unknown mode throws.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			switch (((FiltersNode)Parent).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}

		/// <summary>
		/// ImportNode deep-copies the template table into a fresh XmlDocument, so rewriting it
		/// leaves the layout root untouched. The copy is renamed with the node's FieldContainer
		/// control name and returned as markup.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode layout = new System.Xml.XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(layout);
			SDLayoutHelper.SetProperty(layout, "controlName", GetControlNameFromId("FieldContainer"));
			return layout.OuterXml;
		}

		/// <summary>
		/// The ControlInfoNode child is optional; without it the properties are left unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var node = this.GetChildByType<ControlInfoNode>();
			if (node != null)
			{
				node.SetControlInfoProperties(props);
			}
		}


		/// <summary>
		/// Finds the template's data element bound to &amp;FilterVariable and keeps its
		/// labelPosition and class. It then replaces the whole content of that element's parent
		/// with variable control markup described by Description. The labelPosition is parsed
		/// case-insensitively, and an unrecognised value makes Enum.Parse throw. If the placeholder
		/// element is missing, an SDPanelDesignerException is raised.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (node != null)
			{
				Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum labelPosition = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.None;
				XmlAttribute attrm = node.Attributes["labelPosition"];
				if (attrm != null)
				{
					labelPosition = (Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum)Enum.Parse(typeof(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum), 
						(String)attrm.Value, true);
				}
				ClassType type = null;
				XmlAttribute classAttr = node.Attributes["class"];
				if (classAttr != null)
				{
					type = new ClassType((KBModel)this.FormDesignerPart.Model, (String)classAttr.Value);
				}
				Dictionary<String, Object> props = new Dictionary<string, object>();
				AddControlInfoToProperties(props);
				String variable;
				// OnDemand filters bind the field to TempFilterVariable, so edits land there
				// instead of in the variable the condition reads; other modes bind FilterVariable
				// directly.
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					variable = (String)GetVariableNameFromId("TempFilterVariable");
				}
				else
				{
					variable = (String)GetVariableNameFromId("FilterVariable");
				}
				node.ParentNode.InnerXml = SDLayoutHelper.Variable(variable, labelPosition, Description, false, type, true, 
					Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.CollapseSpace, true, Description, null, props);
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// A lazy iterator: the Parent cast runs only after the first variable is consumed. Domain
		/// references set DomainBasedOn, and every other BasedOn kind is treated as an attribute.
		/// OnDemand mode adds a second variable, TempFilterVariable, built the same way.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Variable variable;
			variable = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(variable, "FilterVariable");
			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				variable = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
				{
					variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				}
				else
				{
					variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(variable, "TempFilterVariable");
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Date and DateTime filters look for a date-specific container first. When the template
		/// lacks it, or for any other type, the generic TopFiltersFieldContainer is used, and the
		/// result is null if that is missing too.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			String topFilter;
			switch (attType)
			{
				case eDBType.DATE_TIME:
				case eDBType.DATE:
					topFilter = "TopFiltersDateFieldContainer";
					break;
				default:
					topFilter = "TopFiltersFieldContainer";
					break;
			}
			XmlNode fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", topFilter));
			if (fieldContainerTable != null)
			{
				return fieldContainerTable;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same lookup as the fixed-position version, but over the on-demand container names, with
		/// OnDemandFiltersFieldContainer as the fallback.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			String onDemandFilter;
			switch (attType)
			{
				case eDBType.DATE_TIME:
				case eDBType.DATE:
					onDemandFilter = "OnDemandFiltersDateFieldContainer";
					break;
				default:
					onDemandFilter = "OnDemandFiltersFieldContainer";
					break;
			}
			XmlNode fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", onDemandFilter));
			if (fieldContainerTable != null)
			{
				return fieldContainerTable;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}
		
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
