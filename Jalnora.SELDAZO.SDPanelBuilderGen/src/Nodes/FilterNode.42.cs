/*
 * Implements a designer node for one filter whose parent is cast to a filters node, and that
 * parent may sit under a grid. The node supplies default values for its condition attributes and
 * its condition, building condition text from the based-on object, the filter type and the
 * parent's visualization mode. On generation it yields a filter variable, plus a temporary twin in
 * on-demand mode. It builds layout XML by copying a container table from a template layout and
 * replacing the cell bound to &FilterVariable with generated variable markup. Native mode uses the
 * root element's SearchText variable and refuses layout generation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common;
using System.Xml;



namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here, FieldContainer, FilterVariable and TempFilterVariable, are the same
	/// strings the methods below pass to GetControlNameFromId and GetVariableNameFromId; each name
	/// template embeds {InternalName}.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.GxDiv, ControlVisibilityType_Enum.Compile, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.User, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.User, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
	{
		#region Properties
		/// <summary>
		/// The caption is the internal name, matching CaptionProperties = "InternalName" on the
		/// node definition.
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
			get { return GetPropertyValue<String>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Marked NotNull; validation, variable generation and the container lookups read
		/// BasedOn.BasedOn or its typed object without a null check.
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
		/// IsVisibleProperty shows this list only when FilterType is StringSearch, and
		/// GetConditionAttributesDefaultValue supplies its default.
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
		/// The resolver lists InternalName, BasedOn, FilterType and ConditionAttributes, which are
		/// the inputs GetDefaultValue reads when it builds the Condition default.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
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
		#endregion



		#region Properties Methods
		/// <summary>
		/// ConditionAttributes is the only property that can be hidden; every other name is
		/// reported visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
				return this.FilterType == FilterTypeEnum.StringSearch;

			return true;
		}

		/// <summary>
		/// Returns true only when a value was produced. A Standard condition always yields a
		/// ConditionType object, possibly with null text. StringSearch yields null when no
		/// attributes are referenced, and any other FilterType leaves value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "ConditionAttributes")
			{
				value = this.GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				switch (this.FilterType)
				{
					case FilterTypeEnum.Standard:
						value = this.GetStandardConditionDefaultValue(properties);
						break;

					case FilterTypeEnum.StringSearch:
						value = this.GetStringSearchConditionDefaultValue();
						break;
				}
			}

			return value != null;
		}

		/// <summary>
		/// Builds the list in order: the based-on attribute first, then string-typed grid
		/// attributes, then string-typed grid variables loaded from an attribute. Duplicates are
		/// skipped by entity key. For example, if the filter is based on CustomerName and the grid
		/// shows CustomerName, CustomerCity and a numeric CustomerId, the result is [CustomerName,
		/// CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attList = new AttributeReferenceList();

			// A domain-based filter starts with an empty list, so only grid members can fill it.
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				attList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			// Grid members are added only when the filters node hangs directly under a grid whose
			// type is WithBaseTable or Default.
			if (this.Parent is FiltersNode && ((FiltersNode)this.Parent).Parent is BaseGridNode)
			{
				BaseGridNode grid = (BaseGridNode)((FiltersNode)this.Parent).Parent;

				if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.Default)
				{
					foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						{
							if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
								attList.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}

					// Only variables whose BasedOn is an attribute and which load from that
					// attribute are considered.
					foreach (IGridVariableNode gridVar in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute att = gridVar.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						{
							if (attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
								attList.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return attList;
		}

		/// <summary>
		/// Joins one LIKE test per attribute with " or " and guards the whole condition on the
		/// search variable. For example, with CustomerName (string), CustomerId (numeric) and
		/// variable Search, it yields CustomerName like "%" + &amp;Search + "%" or
		/// CustomerId.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			// No attributes means no default, so GetDefaultValue returns false rather than
			// producing an empty condition.
			if (ConditionAttributes.ReferencedAttributes.Count <= 0)
				return null;

			KBModel model = this.FormDesignerPart.Model as KBModel;
			string sourceName = "";

			// Non-native filters search on their own FilterVariable; native filters all share the
			// root element's SearchText variable. GetVariableNameForLoadEvent makes the same
			// choice.
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				sourceName = (string)this.GetVariableNameFromId("FilterVariable");
			else
				sourceName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");

			List<string> conditions = new List<string>();

			foreach (KBObjectReference attRef in ConditionAttributes.ReferencedAttributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)attRef.GetKBObject(model);

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					conditions.Add(att.Name + " like \"%\" + &" + sourceName + " + \"%\"");
				else
					conditions.Add(att.Name + ".ToString() like \"%\" + &" + sourceName + " + \"%\"");
			}

			string conditionStr = string.Join(" or ", conditions) + " when not &" + sourceName + ".IsEmpty()";

			return conditionStr;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag, not from this node. A
		/// condition is built only for an attribute-based filter with a non-empty internal name;
		/// otherwise the ConditionType carries null text.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			ConditionType condition = null;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Genexus.Common.Objects.Attribute att = (Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey);
				string conditionStr = null;

				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					conditionStr = this.GetConditionForNativeFilter(att);
				else
					conditionStr = this.GetConditionForInScreenFilter(basedOnRef, att);

				condition = new ConditionType(this.FormDesignerPart.KBObject, conditionStr);
			}
			else
				condition = new ConditionType(this.FormDesignerPart.KBObject, null);

			return condition;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the panel designer settings; other
		/// types fall back to a ToString() LIKE match. Placeholders are then filled, so a numeric
		/// Price with search variable Search becomes Price.ToString() like "%"+&amp;Search+"%" when
		/// not &amp;Search.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
				condition = settings.StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			// The replacements also apply to any <varName> or <attName> placeholders inside the
			// settings template.
			condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// Date and datetime filters pair up with an adjacent sibling on the same attribute to form
		/// a range. Other non-string types get an equality test, and strings use the settings
		/// template. All results are guarded on this filter's own variable being non-empty.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string conditionStr;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
				conditionStr = settings.StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// These XPath steps take only the immediately adjacent siblings; a non-filter
				// neighbour yields null and breaks the pairing.
				FilterNode previousFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// A neighbour counts only if it is based on the same attribute and its Condition
				// is still the default. For two consecutive OrderDate filters, the first sees a
				// matching next sibling and gets >=, and the second sees a matching previous
				// sibling and gets <=.
				if (previousFilter != null && previousFilter.BasedOn != null && previousFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey && previousFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
					conditionStr = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey && nextFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
					conditionStr = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				else
					conditionStr = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
				conditionStr = "<attName> = &<varName> when not &<varName>.IsEmpty()";

			conditionStr = conditionStr.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			conditionStr = conditionStr.Replace("<attName>", att.Name);

			return conditionStr;

		}
		#endregion


		#region Validations Methods
		/// <summary>
		/// A StringSearch filter must be based on a character, varchar or longvarchar type.
		/// Otherwise a Warning-level message is added and validation returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;

				if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Warning, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}
		#endregion


		/// <summary>
		/// Native mode has no on-screen layout and throws. On-demand and fixed-position modes pick
		/// their own template container table, and any other mode also throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);

				case VisualizationModeEnum.OnDemand:
					return this.GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));

				case VisualizationModeEnum.FixedPosition:
					return this.GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));

				default:
					throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
			}
		}


		#region Layout Generation Methods
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// Importing into a fresh XmlDocument makes a deep copy, so the template table under
			// layoutRoot stays untouched and can be copied again for the next filter.
			XmlNode filterCopy = new XmlDocument().ImportNode(fieldContainerTable, true);

			this.UpdateFieldContent(filterCopy);
			// Renames the copied table from its template controlName to this filter's
			// FieldContainer control name.
			SDLayoutHelper.SetProperty(filterCopy, "controlName", this.GetControlNameFromId("FieldContainer"));
			return filterCopy.OuterXml;
		}

		/// <summary>
		/// The ControlInfoNode child is optional; without it the property dictionary stays empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode cInfo = this.GetChildByType<ControlInfoNode>();

			if (cInfo != null)
			{
				cInfo.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// The template marks the variable's cell with attribute "&FilterVariable"; a template
			// without that marker makes layout generation throw.
			XmlNode filterVarContent = (XmlNode)tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			XmlAttribute classAtt = null;
			XmlAttribute labelPositionAtt = null;

			ClassType cfType = null;

			if (filterVarContent == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			Helpers.LabelPositionEnum labelPositionEnum = Helpers.LabelPositionEnum.None;
			// labelPosition is parsed case-insensitively and defaults to None when absent; a value
			// that names no enum member makes Enum.Parse throw.
			labelPositionAtt = (XmlAttribute)filterVarContent.Attributes["labelPosition"];
			if (labelPositionAtt != null)
				labelPositionEnum = (Helpers.LabelPositionEnum)Enum.Parse(typeof(Helpers.LabelPositionEnum), labelPositionAtt.Value, true);

			classAtt = (XmlAttribute)filterVarContent.Attributes["class"];
			if (classAtt != null)
			{
				cfType = new ClassType((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, classAtt.Value);
			}

			Dictionary<string, object> props = new Dictionary<string, object>();
			this.AddControlInfoToProperties(props);

			object variableName = null;
			// On-demand filters bind the editor to the temporary variable; the other modes that
			// reach here bind FilterVariable.
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.OnDemand:
					variableName = this.GetVariableNameFromId("TempFilterVariable");
					break;
				default:
					variableName = this.GetVariableNameFromId("FilterVariable");
					break;
			}

			String layout = SDLayoutHelper.Variable(variableName, labelPositionEnum, (object)this.Description, false, cfType, true, Helpers.InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
			// Replaces the whole content of the marker's parent, so the placeholder element and
			// any siblings it had are overwritten by the generated markup.
			filterVarContent.ParentNode.InnerXml = layout;
		}
		#endregion

		#region Generator Methods
		/// <summary>
		/// Lazily yields FilterVariable, typed from a domain when BasedOn is a domain and from an
		/// attribute otherwise. In on-demand mode it then yields a second, identically typed
		/// TempFilterVariable. The ids match the VariableDef attributes on the class.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FormVariable tempVariable;
			FilterNode basedOnVariable = this;

			Variable filterVar = new Variable(varPart);

			if (basedOnVariable.BasedOn.BasedOn == BasedOnType.Domain)
				filterVar.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, basedOnVariable.BasedOn.ObjKey) as Domain;
			else
				filterVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, basedOnVariable.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;

			tempVariable = new FormVariable(filterVar, "FilterVariable");
			yield return tempVariable;

			if ((basedOnVariable.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempFilterVar = new Variable(varPart);

				if (basedOnVariable.BasedOn.BasedOn == BasedOnType.Domain)
					tempFilterVar.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, basedOnVariable.BasedOn.ObjKey) as Domain;
				else
					tempFilterVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, basedOnVariable.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;

				tempVariable = new FormVariable(tempFilterVar, "TempFilterVariable");
				yield return tempVariable;
			}
		}

		/// <summary>
		/// Date and datetime filters use the date container. If the template lacks it, the generic
		/// TopFiltersFieldContainer is used, and null comes back when neither exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType basedOnAtt;
			string containerId;

			basedOnAtt = BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			if (basedOnAtt == eDBType.DATE)
				containerId = "TopFiltersDateFieldContainer";
			else if (basedOnAtt == eDBType.DATETIME)
				containerId = "TopFiltersDateFieldContainer";
			else
				containerId = "TopFiltersFieldContainer";

			XmlNode fieldContainer = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerId));

			return fieldContainer ?? (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");

		}

		/// <summary>
		/// Same selection as the fixed-position lookup, but against the on-demand container names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType basedOnAtt;
			string containerId;

			basedOnAtt = BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			if (basedOnAtt == eDBType.DATE)
				containerId = "OnDemandFiltersDateFieldContainer";
			else if (basedOnAtt == eDBType.DATETIME)
				containerId = "OnDemandFiltersDateFieldContainer";
			else
				containerId = "OnDemandFiltersFieldContainer";

			XmlNode fieldContainer = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", containerId));

			return fieldContainer ?? (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");

		}

		/// <summary>
		/// Mirrors the variable choice in GetStringSearchConditionDefaultValue, so the load event
		/// reads the same variable that the default condition tests.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");
			else
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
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
