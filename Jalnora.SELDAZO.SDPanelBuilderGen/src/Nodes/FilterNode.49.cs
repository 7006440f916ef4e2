/*
 * Defines the designer node for one filter of a panel. It holds the filter's properties and
 * answers the designer's questions about which of them are visible and what their defaults are. It
 * declares the variables the filter needs and produces the filter's layout XML. Default conditions
 * are text templates whose `<attName>` and `<varName>` placeholders are filled in afterwards. The
 * parent FiltersNode's visualization mode decides which variable is used: the panel-wide
 * SearchText variable in Native mode, and this node's own FilterVariable otherwise. OnDemand mode
 * also adds a temporary variable, and the layout field is bound to it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The declared names are built from InternalName: a filter named Country gets the variables
	/// Country and Temp_Country and the container control FilterContainer_Country.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", 
		CaptionProperties = "InternalName")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Private, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Group, "FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		#region Properties
		public override string InternalCaption
		{
			get { return base.InternalName; }
		}

		[NodePropertyDefinition()]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { this.SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// The property is shown only for StringSearch filters, as decided by IsVisibleProperty,
		/// and its default comes from GetConditionAttributesDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { this.SetPropertyValue("ConditionAttributes", value); }
		}

		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { this.SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}
		#endregion

		#region Visibility Resolver
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ConditionAttributes depends on the filter type; every other property stays
			// visible.
			if (propertyName == "ConditionAttributes")
				return this.FilterType == FilterTypeEnum.StringSearch;

			return true;
		}
		#endregion

		#region Default Value Resolver
		/// <summary>
		/// Returns true only when a non-null default was produced. Unknown property names and
		/// filter types other than Standard or StringSearch return false with a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				switch (this.FilterType)
				{
					case FilterTypeEnum.Standard:
						// The Standard branch reads BasedOn and InternalName from the supplied
						// property bag rather than from this node, so it sees values that are
						// still being edited.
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
			else
				value = null;

			return value != null;
		}

		/// <summary>
		/// Collects the attributes a string search scans: the filter's own attribute first, then
		/// the string attributes and attribute-loaded string variables of the enclosing grid.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			var cond = new AttributeReferenceList();
			Attribute attr;
			GridType_Enum gridType;
			KBModel model = (KBModel)((KBObjectPart)this.FormDesignerPart).Model;

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attr = KBObject.Get(model, this.BasedOn.ObjKey) as Attribute;
				cond.ReferencedAttributes.Add(new KBObjectReference(attr));
			}

			// Grid columns are added only when the filter sits in a FiltersNode whose own parent
			// is a grid bound to a base table. Otherwise just the filter's own attribute (if any)
			// is returned.
			if (!(base.Parent is FiltersNode))
				return cond;

			BaseGridNode grid = base.Parent.Parent as BaseGridNode;
			if (grid == null)
				return cond;

			gridType = grid.GridType;
			if (gridType != GridType_Enum.WithBaseTableOnlyAttributes
				&& gridType != GridType_Enum.WithBaseTableWithVariables
				&& gridType != GridType_Enum.WithBaseTable)
				return cond;

			// Attributes already in the list are skipped by EntityKey, so the filter's own
			// attribute is not added twice when it is also a grid column.
			foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
			{
				attr = gridAtt.Attribute.GetKBObject(model) as Attribute;
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attr.Type)
					&& cond.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
				{
					cond.ReferencedAttributes.Add(gridAtt.Attribute);
				}
			}

			// Only variables based on an attribute and loaded from it are considered. They are
			// compared by the key of that attribute.
			foreach (IGridVariableNode gridVar in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
			{
				attr = gridVar.BasedOn.GetTypedObject(model) as Attribute;
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attr.Type)
					&& cond.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
				{
					cond.ReferencedAttributes.Add(new KBObjectReference(attr));
				}
			}
			return cond;
		}

		/// <summary>
		/// Joins one like clause per attribute with "or" and guards the result with an emptiness
		/// test. For a string Name and a numeric Id searched through SearchText, it yields: `Name
		/// like "%" + &amp;SearchText + "%" or Id.ToString() like "%" + &amp;SearchText + "%" when
		/// not &amp;SearchText.IsEmpty()`.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model;
			string searchVariableName;

			// With no attributes there is nothing to search, and the null result makes
			// GetDefaultValue report that no default exists.
			if (this.ConditionAttributes.ReferencedAttributes.Count <= 0)
				return null;

			model = (KBModel)((KBObjectPart)this.FormDesignerPart).Model;
			// Native mode searches through the panel-wide SearchText variable; the other modes use
			// this filter's own variable.
			if ((base.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				searchVariableName = (string)((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
			}
			else
			{
				searchVariableName = (string)this.GetVariableNameFromId("FilterVariable");
			}

			List<string> condition = new List<string>();

			foreach (Attribute att in from refAtt in this.ConditionAttributes.ReferencedAttributes
				select (Attribute)refAtt.GetKBObject(model))
			{
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				{
					condition.Add(att.Name + " like \"%\" + &" + searchVariableName + " + \"%\"");
				}
				else
				{
					// Non-string attributes are converted with ToString so that the like operator
					// can be applied to them.
					condition.Add(att.Name + ".ToString() like \"%\" + &" + searchVariableName + " + \"%\"");
				}
			}
			return (String.Join(" or ", condition) + " when not &" + searchVariableName + ".IsEmpty()");
		}

		/// <summary>
		/// Builds the default condition for a Standard filter. A filter not based on an attribute,
		/// or one without an InternalName, gets a condition with a null rule.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			Object condition;
			BasedOnReference basedOnFilter = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			string conditionRule;
			Attribute att;
			if (basedOnFilter == null || basedOnFilter.BasedOn != BasedOnType.Attribute
				|| string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				condition = new ConditionType((KBObject)((KBObjectPart)this.FormDesignerPart).KBObject, (string)null);
			}
			else
			{
				att = (Attribute)KBObject.Get((KBModel)((KBObjectPart)this.FormDesignerPart).Model, basedOnFilter.ObjKey);
				conditionRule = null;
				// Native filters get a search-style condition, while on-screen filters get a
				// comparison against their own variable.
				if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
					conditionRule = GetConditionForInScreenFilter(basedOnFilter, att);
				else
					conditionRule = GetConditionForNativeFilter(att);
				condition = new ConditionType((KBObject)((KBObjectPart)this.FormDesignerPart).KBObject, conditionRule);
			}

			return condition;
		}

		/// <summary>
		/// String attributes use the StringSearch text from the designer settings. Any
		/// `&lt;varName&gt;` or `&lt;attName&gt;` placeholders in that text are filled by the
		/// replacements below, the same way as in the fixed template.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			condition = condition.Replace(@"<varName>", (string)((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace(@"<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// String attributes take the settings search text. Other non-date types get an equality
		/// test. Dates get a range bound when they are paired with an adjacent filter.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type != Jalnora.Genexus.Common.eDBType.DATE && att.Type != Jalnora.Genexus.Common.eDBType.DATETIME)
			{
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
			{
				// Two consecutive filters on the same date attribute form a range. For FromDate
				// followed by ToDate, both on InvoiceDate, FromDate finds a matching next sibling
				// and gets ">=". ToDate finds a matching previous sibling and gets "<=".
				FilterNode prev = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode next = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// A sibling pairs only if its own Condition is still the default, so hand-edited
				// neighbours leave this filter with an equality test.
				if (prev != null && prev.BasedOn != null && prev.BasedOn.BasedOn == BasedOnType.Attribute
					&& prev.BasedOn.ObjKey == basedOnRef.ObjKey
					&& prev.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (next != null && next.BasedOn != null && next.BasedOn.BasedOn == BasedOnType.Attribute
					&& next.BasedOn.ObjKey == basedOnRef.ObjKey
					&& next.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}

			// Placeholders are replaced after the template is chosen, and every template ends with
			// the same emptiness guard on the variable.
			condition = condition.Replace(@"<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace(@"<attName>", att.Name);

			return condition;
		}
		#endregion

		#region Methods (Internal)
		/// <summary>
		/// Picks the same variable that the default conditions use, so code emitted for the load
		/// event refers to the variable those conditions test.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");
			else
				return (string)((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
		}
		#endregion

		#region Methods (Protected)
		/// <summary>
		/// A StringSearch filter must be based on a VARCHAR, LONGVARCHAR or CHARACTER type. For any
		/// other type, one error located at this node is reported and validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				Jalnora.Genexus.Common.eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject((KBModel)((KBObjectPart)this.FormDesignerPart).Model)).Type;
				if (type != Jalnora.Genexus.Common.eDBType.VARCHAR && type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR && type != Jalnora.Genexus.Common.eDBType.CHARACTER)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
								{ new FormDesignerPosition(this) }));
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Native filters have no layout of their own, so asking for one throws. OnDemand and
		/// FixedPosition each take their own template table, and any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(LanviRa.Resources
						.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
				default:
					throw new SDPanelDesignerException(LanviRa.Resources
						.Messages.SDFiltersRenderUnknown);
			}
		}

		/// <summary>
		/// The template is deep-copied into a fresh document, so filling it in leaves the table
		/// under layoutRoot untouched for the next filter.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode control;

			control = (XmlNode)new XmlDocument().ImportNode(fieldContainerTable, true);

			UpdateFieldContent(control);
			SDLayoutHelper.SetProperty(control, "controlName", this.GetControlNameFromId("FieldContainer"));

			return control.OuterXml;
		}

		/// <summary>
		/// The ControlInfoNode child is optional. Without it, the properties stay empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var node = this.GetChildByType<ControlInfoNode>();
			if (node != null) {
				node.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template marks the field with a data element whose attribute is
		/// "&amp;FilterVariable". A missing marker throws.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode descriptiveNode = (XmlNode)tableNode.SelectSingleNode(@".//data[@attribute=""&FilterVariable""]");
			if (descriptiveNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources
					.Messages.SDVariableNotFoundInLayout);
			LabelPositionEnum labelPosition = LabelPositionEnum.None;
			ClassType controlClass = null;

			// labelPosition is parsed case-insensitively and defaults to None when absent. Any
			// class attribute becomes the control class of the generated field.
			XmlAttribute labelPositionAttr = (XmlAttribute)descriptiveNode.Attributes["labelPosition"];
			if (labelPositionAttr != null)
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttr.Value, true);

			var dataCtrl = descriptiveNode.Attributes["class"];
			if (dataCtrl != null)
				controlClass = new ClassType((KBModel)((KBObjectPart)this.FormDesignerPart).Model, dataCtrl.Value);

			Dictionary<string, object> props = null;
			
			props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			object variableName;
			// In OnDemand mode the field edits the temporary variable rather than the one the
			// conditions test.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				variableName = this.GetVariableNameFromId("TempFilterVariable");
			else
				variableName = this.GetVariableNameFromId("FilterVariable");
			
			string val = SDLayoutHelper.Variable(variableName, labelPosition,
							this.Description, false, controlClass,
							true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
			
			// The generated variable markup replaces the entire content of the marker's parent,
			// not just the marker, so any siblings of the marker in that parent are dropped too.
			descriptiveNode.ParentNode.InnerXml = val;
		}
		#endregion

		#region IVariablesGenerator
		/// <summary>
		/// Lazy iterator. Each variable is typed from a Domain when BasedOn refers to one, and from
		/// an Attribute otherwise. OnDemand mode yields a second, identically typed
		/// TempFilterVariable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;
			FilterNode filterNode = this;
			KBModel model = (KBModel)((KBObjectPart)filterNode.FormDesignerPart).Model;

			var = new Variable(varPart);
			if (filterNode.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(model, filterNode.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(model, filterNode.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(var, "FilterVariable");

			if ((filterNode.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);
				if (filterNode.BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(model, filterNode.BasedOn.ObjKey) as Domain;
				}
				else
				{
					var.AttributeBasedOn = KBObject.Get(model, filterNode.BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(var, "TempFilterVariable");
			}
		}
		#endregion

		/// <summary>
		/// DATE and DATETIME filters prefer the dedicated date container and fall back to the
		/// general one. The result is null if the layout has neither.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			Jalnora.Genexus.Common.eDBType basedOnType = ((ITypedObject)this.BasedOn.GetTypedObject((KBModel)((KBObjectPart)this.FormDesignerPart).Model)).Type;
			XmlNode table = (XmlNode)layoutRoot.SelectSingleNode((string.Format(".//table[@controlName=\"{0}\"]",
				basedOnType == Jalnora.Genexus.Common.eDBType.DATE
				|| basedOnType == Jalnora.Genexus.Common.eDBType.DATETIME
				? "TopFiltersDateFieldContainer"
				: "TopFiltersFieldContainer")));
			if (table == null)
				return (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			return table;
		}

		/// <summary>
		/// Same lookup as the top-filter version, but over the OnDemand container tables.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			Jalnora.Genexus.Common.eDBType basedOnType = ((ITypedObject)this.BasedOn.GetTypedObject((KBModel)((KBObjectPart)this.FormDesignerPart).Model)).Type;
			XmlNode table = (XmlNode)layoutRoot.SelectSingleNode((string.Format(".//table[@controlName=\"{0}\"]",
				basedOnType == Jalnora.Genexus.Common.eDBType.DATE
				|| basedOnType == Jalnora.Genexus.Common.eDBType.DATETIME
				? "OnDemandFiltersDateFieldContainer"
				: "OnDemandFiltersFieldContainer")));
			if (table == null)
				return (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			return table;
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
