/*
 * Defines a panel-designer filter node that stores what the filter is based on, its filter type
 * and its condition, and derives defaults, variables and layout XML from them. BasedOn is looked
 * up in the model as an attribute or a domain. The parent FiltersNode's VisualizationMode then
 * decides which variable is used. Native mode uses the root element's "SearchText" variable, other
 * modes use this node's own "FilterVariable", and OnDemand mode adds a "TempFilterVariable" that
 * is bound in the layout. Condition defaults are built from text templates in which <varName> and
 * <attName> are replaced. Several paths cast Parent to FiltersNode, so they throw
 * InvalidCastException when the node sits under any other parent.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "FieldContainer", "FilterVariable" and "TempFilterVariable" are declared here, and
	/// GetControlNameFromId and GetVariableNameFromId look them up below; each name template embeds
	/// InternalName.
	/// </summary>
	[ControlDef("FieldContainer",
		ControlType_Enum.Container,
		ControlVisibilityType_Enum.AllLayouts,
		"FilterContainer_{InternalName}")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Native, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Native, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter",
		false,
		"LanviRa.Resources.Icons, Variable",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName"
	)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.INoSkip
	{
		#region Properties

		#region Design Time Properties

		public override string InternalCaption
		{
			// The designer caption is the InternalName itself, so renaming the filter renames its
			// caption.
			get { return this.InternalName; }
		}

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

		/// <summary>
		/// IsVisibleProperty hides this property unless FilterType is StringSearch, and its default
		/// is recomputed from InternalName.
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
		/// The resolver lists the inputs that GetDefaultValue reads for Condition: InternalName and
		/// BasedOn in the Standard case, and ConditionAttributes in the StringSearch case.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		#endregion

		#endregion

		#region IsVisibleProperty

		/// <summary>
		/// Only ConditionAttributes can be hidden; every other property name gives true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes" && FilterType != FilterTypeEnum.StringSearch)
				return false;

			return true;
		}

		#endregion

		#region GetDefaultValue
		/// <summary>
		/// Returns true only when a non-null default was produced. Unknown property names, and
		/// FilterType values other than Standard and StringSearch, leave value null and give false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Condition")
			{
				FilterTypeEnum filterType = this.FilterType;
				switch (filterType)
				{
					case FilterTypeEnum.Standard:
						// Standard filters get a ConditionType object, which is never null, so
						// this case always reports a default.
						value = this.GetStandardConditionDefaultValue(properties);
						break;
					case FilterTypeEnum.StringSearch:
						// StringSearch filters get plain condition text, which is null when no
						// condition attributes are set; GetDefaultValue then returns false.
						value = this.GetStringSearchConditionDefaultValue();
						break;
					default:
						break;
				}
			}


			if (propertyName == "ConditionAttributes")
			{
				value = this.GetConditionAttributesDefaultValue();
			}

			return value != null;
		}

		/// <summary>
		/// Starts with the BasedOn attribute, then adds string-typed grid attributes and
		/// string-typed attributes behind attribute-loaded grid variables. Example: a filter on
		/// CustomerName in a grid showing CustomerName, CustomerCity (character) and CustomerId
		/// (numeric) yields [CustomerName, CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributes = new AttributeReferenceList();

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				attributes.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			// Outside a FiltersNode that sits directly in a grid node, the list holds at most the
			// BasedOn attribute.
			if (!(this.Parent is FiltersNode) || !(this.Parent.Parent is BaseGridNode))
				return attributes;

			BaseGridNode gridParentNode = this.Parent.Parent as BaseGridNode;

			if (gridParentNode.GridType == GridType_Enum.WithBaseTable || gridParentNode.GridType == GridType_Enum.WithoutBaseTable)
			{
				foreach (IGridAttributeNode gridAtt in gridParentNode.GridAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute gridAttribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					// The EntityKey check keeps the BasedOn attribute, or an attribute already
					// collected, from being added twice.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type) &&
						attributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						attributes.ReferencedAttributes.Add(gridAtt.Attribute);
				}

				// Only variables based on an attribute and loaded from it take part.
				var gridVariables = gridParentNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
				foreach (IGridVariableNode v in gridVariables)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) &&
						attributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						attributes.ReferencedAttributes.Add(new KBObjectReference(att));
				}
			}

			return attributes;
		}

		/// <summary>
		/// Joins one like clause per condition attribute with "or" and guards the whole text with a
		/// not-empty test. Example: with CustomerName (string), CustomerId (numeric) and variable
		/// Search it gives CustomerName like "%" + &amp;Search + "%" or CustomerId.ToString() like
		/// "%" + &amp;Search + "%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			var model = this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel;
			string varName;
			// Native mode searches through the panel-wide SearchText variable; every other mode
			// uses this filter's own variable.
			if (((FiltersNode)this.Parent).VisualizationMode != VisualizationModeEnum.Native)
				varName = (string)this.GetVariableNameFromId("FilterVariable");
			else
				varName = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			List<string> conditions = new List<string>();
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				foreach (KBObjectReference kboref in this.ConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute referencedAttribute = (Jalnora.Genexus.Common.Objects.Attribute)kboref.GetKBObject(model);

					// Non-string attributes are converted with ToString() so that like can compare
					// them as text.
					if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(referencedAttribute.Type))
						conditions.Add(string.Concat(referencedAttribute.Name + ".ToString() like \"%\" + &", varName, " + \"%\""));
					else
						conditions.Add(string.Concat(referencedAttribute.Name + " like \"%\" + &", varName, " + \"%\""));
				}
				return string.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";
			}

			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag, not from this node's
		/// getters.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			string varName = null;
			ConditionType conditionValue;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			// With no attribute BasedOn, the result is a ConditionType on the owning KBObject with
			// null text.
			if (basedOnRef == null ||
				basedOnRef.BasedOn != BasedOnType.Attribute)
			{
				conditionValue = new ConditionType(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject as KBObject, varName);
				return conditionValue;
			}

			// An empty InternalName gives the same empty-text ConditionType.
			if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				conditionValue = new ConditionType(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject as KBObject, varName);
				return conditionValue;
			}

			Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.Native)
			{
				varName = this.GetConditionForNativeFilter(att);
			}
			else
			{
				//Condition for in screen filter
				varName = this.GetConditionForInScreenFilter(basedOnRef, att);
			}
			conditionValue = new ConditionType(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).KBObject as KBObject, varName);

			return conditionValue;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings; other types
		/// use a ToString() like match. Example: numeric CustomerId with SearchText named Search
		/// gives CustomerId.ToString() like "%"+&amp;Search+"%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute referencedAttribute)
		{
			string value = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(referencedAttribute.Type))
				value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				value = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

			// <varName> is replaced first, then <attName>, so a settings template may contain
			// either placeholder.
			value = value.Replace("<varName>", ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText"));
			value = value.Replace("<attName>", referencedAttribute.Name);

			return value;
		}

		/// <summary>
		/// String attributes take the settings template. Date and datetime attributes take a range
		/// bound when an adjacent filter on the same attribute still has its default Condition.
		/// Example: consecutive filters FromDate and ToDate on OrderDate give FromDate "&gt;=" (its
		/// following sibling matches) and ToDate "&lt;=" (its preceding sibling matches). Every
		/// other case uses "=".
		/// </summary>
		private string GetConditionForInScreenFilter(Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string value = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// "[1]" selects only the immediately adjacent sibling, and the "as" cast yields
				// null when that sibling is not a FilterNode.
				FilterNode precedingSibling = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode followingSibling = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// The preceding-sibling test runs first, so a filter with matching neighbours on
				// both sides becomes the "<=" bound.
				if (precedingSibling != null && precedingSibling.BasedOn != null &&
					precedingSibling.BasedOn.BasedOn == BasedOnType.Attribute &&
					precedingSibling.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)precedingSibling.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					value = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (followingSibling != null && followingSibling.BasedOn != null &&
					followingSibling.BasedOn.BasedOn == BasedOnType.Attribute &&
					followingSibling.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)followingSibling.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					value = "<attName> >= &<varName> when not &<varName>.IsEmpty()"; //Default value: Bigger or equal than
				}
				else
				{
					value = "<attName> = &<varName> when not &<varName>.IsEmpty()";	//Default value: Equal than
				}
			}
			else
			{
				value = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			// In-screen conditions always refer to this filter's own FilterVariable, never to
			// SearchText.
			value = value.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
			value = value.Replace("<attName>", att.Name);
			return value;
		}

		internal string GetVariableNameForLoadEvent()
		{
			// Uses the same mode rule as the condition defaults, so it names the variable those
			// conditions test.
			if (((FiltersNode)this.Parent).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");

			return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		#endregion

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only StringSearch filters are checked: their BasedOn type must be CHARACTER, VARCHAR
			// or LONGVARCHAR. Anything else adds a positioned error and fails; Standard filters
			// always pass.
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				var type = this.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				if (type != eDBType.CHARACTER &&
					type != eDBType.VARCHAR &&
					type != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		#region ISDLayoutGenerator

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native mode has no layout and throws. OnDemand and FixedPosition each pick their own
			// template table, and any other mode falls through to the second exception.
			switch (((FiltersNode)this.Parent).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);

				case VisualizationModeEnum.OnDemand:
					return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));

				case VisualizationModeEnum.FixedPosition:
					return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
			}

			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDFiltersRenderUnknown);
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// ImportNode with deep set to true copies the template into a new document, so the
			// edits below leave layoutRoot unchanged.
			XmlNode fieldContent = new XmlDocument().ImportNode(fieldContainerTable, true);

			UpdateFieldContent(fieldContent);

			// The copied table is renamed to this filter's FieldContainer control name, which
			// gives each filter a distinct container.
			SDLayoutHelper.SetProperty(fieldContent, "controlName", this.GetControlNameFromId("FieldContainer"));

			return fieldContent.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control settings from a ControlInfoNode child are merged into the variable
			// properties when such a child exists.
			ControlInfoNode control = GetChildByType<ControlInfoNode>();
			if (control != null)
				control.SetControlInfoProperties(props);
		}

		/// <summary>
		/// The template must contain a data element bound to "&amp;FilterVariable"; without it
		/// generation throws. Its labelPosition is parsed without regard to case and defaults to
		/// None. Enum.Parse throws ArgumentException on an unknown value.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			if (dataNode == null)
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}

			Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum labelPos;
			XmlAttribute labelPositionNode = dataNode.Attributes["labelPosition"];
			if (labelPositionNode != null)
			{
				labelPos = (Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum)Enum.Parse(typeof(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum), labelPositionNode.Value, true);
			}
			else
			{
				labelPos = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.None;
			}
			ClassType style = null;
			XmlAttribute classAttr = dataNode.Attributes["class"];
			if (classAttr != null)
				style = new ClassType(FormDesignerPart.Model, classAttr.Value);
			Dictionary<string, object> props = new Dictionary<string, object>();
			this.AddControlInfoToProperties(props);
			object variableToUse;
			// OnDemand layouts bind the temporary variable, while FixedPosition layouts bind
			// FilterVariable directly.
			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
				variableToUse = this.GetVariableNameFromId("TempFilterVariable");
			else
				variableToUse = this.GetVariableNameFromId("FilterVariable");
			string value = SDLayoutHelper.Variable(variableToUse, labelPos, this.Description, false, style, true, Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);

			// Replacing the parent's InnerXml also drops any siblings of the data element inside
			// that parent.
			dataNode.ParentNode.InnerXml = value;
		}

		#endregion

		/// <summary>
		/// Yields FilterVariable in every mode, plus TempFilterVariable in OnDemand mode, both
		/// typed from the same attribute or domain. Because this is an iterator, the Parent cast
		/// runs only when enumeration passes the first item.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable filterVariable = new Variable(varPart);
			// An Attribute BasedOn types the variable from the attribute. Every other BasedOn kind
			// is typed from a domain.
			if (this.BasedOn.BasedOn != BasedOnType.Attribute)
				filterVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				filterVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(filterVariable, "FilterVariable");
			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempFilterVariable = new Variable(varPart);
				if (this.BasedOn.BasedOn != BasedOnType.Attribute)
					tempFilterVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					tempFilterVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(tempFilterVariable, "TempFilterVariable");
			}
		}

		#region GetVariablesHelperMethods

		/// <summary>
		/// DATE and DATETIME filters prefer the date-specific container and fall back to the
		/// general one when it is missing; the result is null if neither table exists.
		/// </summary>
		public System.Xml.XmlNode GetTopFieldContainerTableLayoutControlName(System.Xml.XmlNode layoutRoot)
		{
			eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			string fieldContainerControlId = "TopFiltersFieldContainer";
			if (type == eDBType.DATE || type == eDBType.DATETIME)
				fieldContainerControlId = "TopFiltersDateFieldContainer";

			XmlNode fieldContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", fieldContainerControlId));

			if (fieldContainer != null)
				return fieldContainer;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same selection as the FixedPosition lookup, but among the OnDemand template tables.
		/// </summary>
		public System.Xml.XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			string fieldContainerControlId = "OnDemandFiltersFieldContainer";
			if (type == eDBType.DATE || type == eDBType.DATETIME)
				fieldContainerControlId = "OnDemandFiltersDateFieldContainer";

			XmlNode fieldContainer = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", fieldContainerControlId));
			if (fieldContainer != null)
				return fieldContainer;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		#endregion

		#region GetHelpPageId

		public override int GetHelpPageId()
		{
			// The help page id is a constant and does not depend on node state.
			return 20008;
		}

		#endregion
	}
}
