/*
 * Models one search filter in a panel designer, based on an attribute or domain, and turns its
 * settings into condition text, variables and layout XML. GetDefaultValue builds the default
 * condition: a "like" search across several attributes for string-search filters, or a comparison
 * on the based-on attribute for standard ones. Most steps first read the parent FiltersNode's
 * VisualizationMode. In Native mode conditions use the root SearchText variable and no layout can
 * be made. In the other modes they use the filter's own variable, and GetLayout copies a container
 * table template and swaps its placeholder for that variable. GetVariables yields the variables
 * those names refer to, adding a temporary copy for OnDemand filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
	/// keys later passed to GetControlNameFromId and GetVariableNameFromId, and the variable ids
	/// are also the names given to each FormVariable in GetVariables.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Absent, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.ByDefault, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.ByDefault, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		#region Properties

		public override string InternalCaption { get { return this.InternalName; } }

		[NodePropertyDefinition]
		public string Description { get { return base.GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn { get { return GetPropertyValue<BasedOnReference>("BasedOn"); } set { SetPropertyValue("BasedOn", value); } }

		[System.ComponentModel.DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition()]
		public FilterTypeEnum FilterType { get { return GetPropertyValue<FilterTypeEnum>("FilterType"); } set { SetPropertyValue("FilterType", value); } }


		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes { get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); } set { SetPropertyValue("ConditionAttributes", value); } }

		/// <summary>
		/// The default computed for Condition in GetDefaultValue reads exactly these four
		/// properties: FilterType, ConditionAttributes for string search, and BasedOn and
		/// InternalName from the bag for standard filters.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition { get { return GetPropertyValue<ConditionType>("Condition"); } set { SetPropertyValue("Condition", value); } }

		[Category(category: "Form")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool NoSkip { get { return this.GetPropertyValue<bool>("NoSkip"); } set { this.SetPropertyValue("NoSkip", value); } }

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible except ConditionAttributes, which shows only while
			// FilterType is StringSearch.
			return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
		}

		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Returns true only when a non-null default was produced. A Condition default exists only
		/// for StringSearch and Standard filters; any other filter type yields null and so false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			FilterTypeEnum ft;
			switch (propertyName)
			{
				case "ConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
				case "Condition":
					ft = FilterType;
					if (ft == FilterTypeEnum.StringSearch)
						value = GetStringSearchConditionDefaultValue();
					else
					{
						if (ft == FilterTypeEnum.Standard)
							value = GetStandardConditionDefaultValue(properties);
						else
							value = null;
					}
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		private static bool IsStringDataType(eDBType type)
		{
			return Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(type);
		}

		/// <summary>
		/// Starts from the BasedOn attribute, if any, then adds string attributes of the enclosing
		/// grid, but only when the filter sits under a FiltersNode whose parent is a grid. Example:
		/// BasedOn CustomerName, grid showing CustomerName, CustomerCity (strings) and CustomerId
		/// (numeric) gives [CustomerName, CustomerCity], with the duplicate and the number skipped.
		/// </summary>
		private Object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attrList = new AttributeReferenceList();
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				attrList.ReferencedAttributes.Add(new KBObjectReference(att));
			}
			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent.Parent as BaseGridNode;
				// An unset grid type (the enum's default value) is treated the same as
				// WithBaseTable.
				if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == default(GridType_Enum))
				{
					foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute gridAttribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (IsStringDataType(gridAttribute.Type) &&
							attrList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							attrList.ReferencedAttributes.Add(gridAtt.Attribute);
					}
					// Only grid variables based on an attribute and loaded from it count, and
					// their attribute is deduplicated by key against the entries already gathered.
					foreach (IGridVariableNode gridVar in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute att1 = gridVar.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (IsStringDataType(att1.Type) &&
							attrList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							attrList.ReferencedAttributes.Add(new KBObjectReference(att1));
					}
				}
			}
			return attrList;
		}

		/// <summary>
		/// Returns null with no condition attributes, so GetDefaultValue reports no default.
		/// Example: attributes Name (string) and Id (numeric) with variable Search give: Name like
		/// "%" + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%" when not
		/// &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model;
			if (this.ConditionAttributes.ReferencedAttributes.Count <= 0)
				return null;

			model = (KBModel)this.FormDesignerPart.Model;
			string variableName;
			// The parent is expected to be a FiltersNode. Any other parent makes this cast null,
			// and reading VisualizationMode then throws. The same holds everywhere the parent's
			// mode is read below.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				variableName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			else
				variableName = (string)this.GetVariableNameFromId("FilterVariable");

			List<string> condition = new List<string>();
			foreach (KBObjectReference attRef in this.ConditionAttributes.ReferencedAttributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)attRef.GetKBObject(model);
				if (IsStringDataType(att.Type))
					condition.Add(att.Name + " like \"%\" + &" + variableName + " + \"%\"");
				else
					condition.Add(att.Name + ".ToString() like \"%\" + &" + variableName + " + \"%\"");
			}
			return string.Join(" or ", condition) + " when not &" + variableName + ".IsEmpty()";
		}

		/// <summary>
		/// When BasedOn is missing or not an attribute, or InternalName is empty, it still returns
		/// a ConditionType holding null text rather than null, so GetDefaultValue returns true with
		/// an empty condition.
		/// </summary>
		private Object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			BasedOnReference basedOn;
			Jalnora.Genexus.Common.Objects.Attribute att;
			String cond;
			basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				return new ConditionType(this.FormDesignerPart.KBObject, (string)null);

			att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				cond = GetConditionForNativeFilter(att);
			else
				cond = GetConditionForInScreenFilter(basedOn, att);
			return new ConditionType(this.FormDesignerPart.KBObject, cond);
		}

		/// <summary>
		/// String attributes reuse the StringSearch template from the designer settings. Others
		/// compare their ToString() text. Example: attribute Price and a SearchText variable named
		/// Search give Price.ToString() like "%"+&amp;Search+"%" when not &amp;Search.IsEmpty().
		/// </summary>
		private String GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			String scond;
			if (IsStringDataType(att.Type))
				scond = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				scond = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			return scond
				.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"))
				.Replace("<attName>", att.Name);
		}

		/// <summary>
		/// Adjacent date or datetime filters on the same attribute form a range. Example: sibling
		/// filters on OrderDate with variables FromDate then ToDate give "OrderDate &gt;=
		/// &amp;FromDate ..." for the first and "OrderDate &lt;= &amp;ToDate ..." for the second.
		/// The previous sibling is tested first, so in three such filters in a row, the middle one
		/// gets &lt;=.
		/// </summary>
		private String GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			String cond;
			FilterNode nextFilter = null, previousFilter = null;
			if (IsStringDataType(att.Type))
			{
				cond = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				previousFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				if (IsRangePartner(previousFilter, basedOnRef))
					cond = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				else if (IsRangePartner(nextFilter, basedOnRef))
					cond = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				else
					cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
			{
				cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			return (
				cond
			   .Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"))
			   .Replace("<attName>", att.Name)
			   );
		}

		/// <summary>
		/// A neighbour counts only if it is a FilterNode on the same attribute whose Condition
		/// still holds its default value, so editing a filter's condition by hand stops the
		/// pairing.
		/// </summary>
		private static bool IsRangePartner(FilterNode filter, BasedOnReference basedOnRef)
		{
			return filter != null
				&& filter.BasedOn != null
				&& filter.BasedOn.BasedOn == BasedOnType.Attribute
				&& filter.BasedOn.ObjKey == basedOnRef.ObjKey
				&& ((PropertyManager.PropertySpecDescriptor)filter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue;
		}

		/// <summary>
		/// Chooses the variable the same way the condition defaults do: the root SearchText
		/// variable in Native mode, otherwise this filter's FilterVariable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");
			return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		#endregion

		#region INodeValidate
		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR; otherwise an error pointing at this node is added and false is returned.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			eDBType varType;
			if (FilterType != FilterTypeEnum.StringSearch)
				return true;

			varType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			if (varType == eDBType.CHARACTER || varType == eDBType.VARCHAR || varType == eDBType.LONGVARCHAR)
				return true;

			output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
			return false;
		}
		#endregion

		#region ISDLayoutGenerator Members
		/// <summary>
		/// Native mode has no layout of its own and throws. OnDemand and FixedPosition each pick
		/// their own container template, and any other mode throws.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
				default:
					throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
		}

		/// <summary>
		/// The template is deep-copied into a new XmlDocument, so edits never touch layoutRoot. The
		/// copy's controlName is then set to this filter's FieldContainer control name, so each
		/// filter gets a distinct table.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode clone;
			clone = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(clone);
			SDLayoutHelper.SetProperty(clone, "controlName", this.GetControlNameFromId("FieldContainer"));
			return clone.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// The template must hold a data element whose attribute is the literal placeholder
		/// "&amp;FilterVariable"; without it an exception is thrown.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode filterVar;
			LabelPositionEnum labelPos;
			XmlAttribute labelPosPropertie;
			ClassType classType;
			XmlAttribute classProperty;
			Dictionary<string, object> props;
			String variable;
			filterVar = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (filterVar == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			labelPos = LabelPositionEnum.None;
			labelPosPropertie = filterVar.Attributes["labelPosition"];
			// labelPosition is parsed without regard to case. A value that matches no
			// LabelPositionEnum member makes Enum.Parse throw.
			if (labelPosPropertie != null)
				labelPos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosPropertie.Value, true);

			classType = null;
			classProperty = filterVar.Attributes["class"];
			if (classProperty != null)
				classType = new ClassType((KBModel)this.FormDesignerPart.Model, classProperty.Value);

			props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			string variableName;
			// OnDemand filters bind the layout to the temporary variable, while the condition uses
			// FilterVariable.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				variableName = (string)this.GetVariableNameFromId("TempFilterVariable");
			else
				variableName = (string)this.GetVariableNameFromId("FilterVariable");

			variable = SDLayoutHelper.Variable(variableName,
											labelPos,
											Description,
											false,
											classType,
											true,
											InvisibleModeEnum.CollapseSpace,
											true,
											Description,
											null,
											props);
			// The whole inner XML of the placeholder's parent is replaced, so anything else inside
			// that parent element is discarded along with the placeholder.
			filterVar.ParentNode.InnerXml = variable;
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Runs as an iterator, so nothing is looked up until enumeration. Any BasedOn other than
		/// Domain is loaded as an attribute. The second, temporary variable is yielded only in
		/// OnDemand mode, with the same base as the first.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FilterNode filter;
			Variable v;
			filter = this;
			// Variable
			v = new Variable(varPart);
			if (filter.BasedOn.BasedOn == BasedOnType.Domain)
				v.DomainBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Domain;
			else
				v.AttributeBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(v, "FilterVariable");
			//if this represents an OnDemand Filter it's needed to build a temp filter variable
			if ((filter.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				v = new Variable(varPart);
				if (filter.BasedOn.BasedOn == BasedOnType.Domain)
					v.DomainBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Domain;
				else
					v.AttributeBasedOn = KBObject.Get(filter.FormDesignerPart.Model, filter.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(v, "TempFilterVariable");
			}
		}
		#endregion

		#region Layout construction
		/// <summary>
		/// Date and datetime filters prefer the date-specific table and fall back to the generic
		/// one when the layout lacks it. Null is returned if neither table exists.
		/// </summary>
		public System.Xml.XmlNode GetTopFieldContainerTableLayoutControlName(System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode fieldContainerTable;
			eDBType attributeType;
			attributeType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]",
														(attributeType == eDBType.DATE || attributeType == eDBType.DATETIME)
														? "TopFiltersDateFieldContainer"
														: "TopFiltersFieldContainer"));
			if (fieldContainerTable != null)
				return fieldContainerTable;
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same lookup as the top variant, using the on-demand table names.
		/// </summary>
		public System.Xml.XmlNode GetOnDemandFieldContainerTableLayoutControlName(System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode fieldContainerTable;
			eDBType attributeType;
			attributeType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]",
														(attributeType == eDBType.DATE || attributeType == eDBType.DATETIME)
														? "OnDemandFiltersDateFieldContainer"
														: "OnDemandFiltersFieldContainer"));
			if (fieldContainerTable != null)
				return fieldContainerTable;
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}
		#endregion

		#region INodeHelpKey Members
		public override int GetHelpPageId()
		{
			return 20008;
		}
		#endregion
	}
}
