/*
 * Defines a filter node for a panel designer. It holds the filter's properties, supplies defaults
 * and visibility for them, validates them, declares the variables the filter needs and rewrites a
 * layout template into the filter's field XML. The parent FiltersNode's VisualizationMode drives
 * most choices: Native mode points conditions at the root element's shared SearchText variable,
 * while the other modes use the node's own FilterVariable. OnDemand mode also declares a
 * TempFilterVariable and binds the layout to it, so GetVariables and UpdateFieldContent must stay
 * in agreement. Most methods cast Parent to FiltersNode, so the node is expected to sit under one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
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
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares one container control and two variables whose names are built from InternalName; an
	/// InternalName of Price gives FilterContainer_Price, Price and Temp_Price.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.All, "FilterContainer_{InternalName}")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.All, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.All, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, Helpers.INoSkip, ISDLayoutGenerator
	{
		public override string InternalCaption
		{
			get { return InternalName; }
		}
		#region Node Properties

		[NodePropertyDefinition]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return this.GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { this.SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Shown only for StringSearch filters (see IsVisibleProperty); its default comes from
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return this.GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { this.SetPropertyValue("ConditionAttributes", value); }
		}

		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public ConditionType Condition
		{
			get { return this.GetPropertyValue<ConditionType>("Condition"); }
			set { this.SetPropertyValue("Condition", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		#endregion Node Properties

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Only ConditionAttributes has a visibility rule; every other property is reported
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ConditionAttributes":
					return FilterType == FilterTypeEnum.StringSearch;
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true only when a non-null default was produced. A Standard filter returns a
		/// ConditionType, sometimes with null text, so it reports a default. A StringSearch filter
		/// with no condition attributes yields null and reports none, as does any property other
		/// than Condition and ConditionAttributes.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Condition":
					switch (FilterType)
					{
						case FilterTypeEnum.Standard:
							value = this.GetStandardConditionDefaultValue(properties);
							break;

						case FilterTypeEnum.StringSearch:
							value = this.GetStringSearchConditionDefaultValue();
							break;

						default:
							value = null;
							break;
					}
					break;
				case "ConditionAttributes":
					value = this.GetConditionAttributesDefaultValue();
					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Starts the list with the BasedOn attribute when there is one. Inside a grid's filters
		/// with a WithBaseTable or WithVariables grid, it appends the grid's string-typed
		/// attributes and the string-typed attribute-based variables that load from an attribute.
		/// For example, BasedOn CustomerName with grid attributes CustomerName, CustomerId
		/// (numeric) and CustomerCity gives CustomerName and CustomerCity.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList refList = new AttributeReferenceList();
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				refList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				KBModel model = this.FormDesignerPart.Model;
				BaseGridNode baseGridNode = this.Parent.Parent as BaseGridNode;
				if (baseGridNode.GridType == GridType_Enum.WithBaseTable || baseGridNode.GridType == GridType_Enum.WithVariables)
				{
					foreach (IGridAttributeNode gridAtt in baseGridNode.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute gridAttribute = gridAtt.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type))
							continue;

						// Skips the attribute when any entry already has the same entity key, so
						// the BasedOn attribute is not listed twice.
						if (!refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							continue;

						refList.ReferencedAttributes.Add(gridAtt.Attribute);
					}

					// Variables qualify only when they are based on an attribute and
					// LoadFromAttribute is set; they are matched against existing entries by
					// ObjKey.
					foreach (IGridVariableNode v in baseGridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute varAtt = v.BasedOn.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(varAtt.Type))
							continue;

						if (refList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						{
							refList.ReferencedAttributes.Add(new KBObjectReference(varAtt));
						}
					}
				}
			}

			return refList;
		}

		/// <summary>
		/// Builds one like-clause per attribute, joins them with or, and guards the result with an
		/// emptiness check. With Name (string), Id (numeric) and variable Search the result is Name
		/// like "%" + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%" when not
		/// &amp;Search.IsEmpty(). An empty list returns null.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				var model = (KBModel)this.FormDesignerPart.Model;
				string var;
				// In Native mode the panel-wide SearchText variable holds the search text; other
				// modes use this filter's own variable.
				if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
					var = (string)this.GetVariableNameFromId("FilterVariable");
				else
					var = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");

				List<string> conds = new List<string>();
				foreach (KBObjectReference attRef in this.ConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)attRef.GetKBObject(model);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						conds.Add(att.Name + " like \"%\" + &" + var + " + \"%\"");
					}
					else
					{
						conds.Add(att.Name + ".ToString() like \"%\" + &" + var + " + \"%\"");
					}
				}
				return string.Join(" or ", conds) + " when not &" + var + ".IsEmpty()";
			}

			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from the
		/// node's getters. When there is no attribute base or no name, it returns a ConditionType
		/// with null text instead of null.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object cond = null;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				cond = new ConditionType(this.FormDesignerPart.KBObject, null);
				return cond;
			}

			Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
			string condStr;
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				condStr = GetConditionForNativeFilter(att);
			else
				condStr = GetConditionForInScreenFilter(basedOn, att);

			cond = new ConditionType(this.FormDesignerPart.KBObject, condStr);
			return cond;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings, and other
		/// types compare their ToString() with like. For attribute Price and variable SearchText
		/// the result is Price.ToString() like "%"+&amp;SearchText+"%" when not
		/// &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condTemplate;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condTemplate = (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch) + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condTemplate = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			condTemplate = condTemplate.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condTemplate = condTemplate.Replace("<attName>", att.Name);

			return condTemplate;
		}

		/// <summary>
		/// String attributes get the settings template, and non-date types get equality. A date or
		/// datetime filter becomes a range bound when an adjacent sibling filters the same
		/// attribute and still has its default Condition. With From and To filters on OrderDate in
		/// that order, From sees To after it and gets &gt;=, while To sees From before it and gets
		/// &lt;=. The preceding sibling is checked first, so it wins when both neighbours match.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			FilterNode filterBefore = null;
			FilterNode filterAfter = null;

			string cond = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				cond = (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch) + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediately adjacent elements are checked, so a matching filter two
				// positions away does not form a range.
				filterBefore = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				filterAfter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				if (filterBefore != null && filterBefore.BasedOn != null && filterBefore.BasedOn.BasedOn == BasedOnType.Attribute && filterBefore.BasedOn.ObjKey == basedOnRef.ObjKey && ((PropertyManager.PropertySpecDescriptor)filterBefore.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					cond = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (filterAfter != null && filterAfter.BasedOn != null && filterAfter.BasedOn.BasedOn == BasedOnType.Attribute && filterAfter.BasedOn.ObjKey == basedOnRef.ObjKey && ((PropertyManager.PropertySpecDescriptor)filterAfter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					cond = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			// Placeholders are replaced after the template is chosen, so settings templates may
			// use <varName> and <attName> too.
			cond = cond.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			cond = cond.Replace("<attName>", att.Name);

			return cond;
		}

		/// <summary>
		/// Returns the same variable that the string-search condition refers to for the current
		/// visualization mode.
		/// </summary>
		internal String GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");
			else
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		#endregion

		#region Validation

		/// <summary>
		/// StringSearch filters require a CHARACTER, VARCHAR or LONGVARCHAR base; otherwise an
		/// error positioned at this node is added and validation fails. Other filter types pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			switch (this.FilterType)
			{
				case FilterTypeEnum.StringSearch:
					eDBType bType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
					if (!(
						bType == eDBType.CHARACTER ||
						bType == eDBType.VARCHAR ||
						bType == eDBType.LONGVARCHAR))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, (new FormDesignerPosition(this))));
						return false;
					}

					break;

				default:
					break;

			}

			return true;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native filters have no per-filter layout and throw. OnDemand and FixedPosition each pick
		/// their own template table, and an unknown mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch (((this.Parent) as FiltersNode).VisualizationMode)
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
		/// ImportNode copies the template deeply into a new document, so editing the copy leaves
		/// layoutRoot untouched. The copy is then renamed to this node's FieldContainer control
		/// name.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode newNode = new XmlDocument().ImportNode(fieldContainerTable, true);

			UpdateFieldContent(newNode);
			SDLayoutHelper.SetProperty(newNode, "controlName", GetControlNameFromId("FieldContainer"));

			return newNode.OuterXml;
		}

		/// <summary>
		/// Adds the ControlInfo child's settings to props when such a child exists; otherwise props
		/// is left unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfo = this.GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Locates the template's data element bound to the &amp;FilterVariable placeholder and
		/// throws if it is absent. The label position defaults to PlatformDefault and is parsed
		/// case-insensitively; Enum.Parse throws on an unknown name.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			var labelPositionStr = "";

			var labelPos = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.PlatformDefault;
			var atts = dataNode.Attributes;
			var positionAtt = atts["labelPosition"];

			if (positionAtt != null)
			{
				labelPositionStr = positionAtt.Value;
				labelPos = (Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum)Enum.Parse(typeof(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum), labelPositionStr, true);
			}

			ClassType type = null;
			var classAtt = atts["class"];
			if (classAtt != null)
			{
				type = new ClassType((KBModel)this.FormDesignerPart.Model, classAtt.Value);
			}

			Dictionary<string, object> props = new Dictionary<string, object>();

			this.AddControlInfoToProperties(props);

			string variableName;
			// OnDemand mode binds the temporary variable, matching the extra variable GetVariables
			// declares in that mode.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				variableName = (string)this.GetVariableNameFromId("TempFilterVariable");
			else
				variableName = (string)this.GetVariableNameFromId("FilterVariable");

			var newFields = SDLayoutHelper.Variable(variableName, labelPos, Description, false, type, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);

			// Replaces the whole inner XML of the data element's parent, so any siblings of that
			// element are replaced as well.
			dataNode.ParentNode.InnerXml = newFields;
		}

		#endregion Layout

		#region IVariablesGenerator Members

		/// <summary>
		/// Runs lazily as an iterator. A Domain base sets DomainBasedOn and any other base is
		/// looked up as an Attribute; the as cast leaves the property null when the object is not
		/// of that type.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var var = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			yield return new FormVariable(var, "FilterVariable");

			// The temporary variable repeats the main variable's typing so both can hold the same
			// value.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(var, "TempFilterVariable");
			}
		}
		#endregion
		/// <summary>
		/// Date and datetime filters prefer the date-specific top container and fall back to the
		/// generic one; the result is null when neither table exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			XmlNode fieldContainerTable;
			eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			if (type == Jalnora.Genexus.Common.eDBType.DATETIME || type == Jalnora.Genexus.Common.eDBType.DATE)
			{
				fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersDateFieldContainer"));
			}
			else
			{
				fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "TopFiltersFieldContainer"));
			}

			if (fieldContainerTable == null)
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");

			return fieldContainerTable;
		}
		
		/// <summary>
		/// Mirrors GetTopFieldContainerTableLayoutControlName for the on-demand containers, with
		/// the same fallback and the same null result.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			XmlNode fieldContainerTable;
			eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			if (type == Jalnora.Genexus.Common.eDBType.DATE || type == Jalnora.Genexus.Common.eDBType.DATETIME)
			{
				fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersDateFieldContainer"));
			}
			else
			{
				fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "OnDemandFiltersFieldContainer"));
			}

			if (fieldContainerTable == null)
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			
			return fieldContainerTable;
		}
		
		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
        {
            return 20008;
        }
	}
}
