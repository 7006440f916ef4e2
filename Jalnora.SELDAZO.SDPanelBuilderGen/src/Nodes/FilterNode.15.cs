/*
 * A filter node in the panel designer tree keeps its settings in a property bag and fills in
 * defaults for its Condition and ConditionAttributes properties. It also declares the filter
 * variables and renders its part of the SD layout XML. The defaults, the variables and the layout
 * all depend on the parent FiltersNode's VisualizationMode, which is read through an `as` cast, so
 * each of those paths expects Parent to be a FiltersNode. In Native mode, conditions use the root
 * element's SearchText variable. In other modes they use this node's own FilterVariable. OnDemand
 * mode adds a TempFilterVariable, and that variable is the one rendered in the layout.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare the ids FilterVariable, TempFilterVariable
	/// and FieldContainer, with name patterns that include {InternalName}. GetVariableNameFromId
	/// and GetControlNameFromId resolve these same ids further down.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Hidden, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Collapsed, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		public override string InternalCaption{get{return InternalName;}}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public string Description
		{ 
			get { return GetPropertyValue<string>("Description");} 
			set {SetPropertyValue("Description", value);}
		}

		/// <summary>
		/// BasedOn drives the default conditions, validation, the types of the generated variables
		/// and the choice of layout container.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull=true)]
		public BasedOnReference BasedOn
		{ 
			get { return GetPropertyValue<BasedOnReference>("BasedOn");} 
			set {SetPropertyValue("BasedOn", value);}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{ 
			get { return GetPropertyValue<FilterTypeEnum>("FilterType");} 
			set {SetPropertyValue("FilterType", value);}
		}

		/// <summary>
		/// IsVisibleProperty shows this list only when FilterType is StringSearch. When no value is
		/// set, GetDefaultValue supplies one from GetConditionAttributesDefaultValue.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull=false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes
		{ 
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes");} 
			set {SetPropertyValue("ConditionAttributes", value);}
		}

		/// <summary>
		/// The resolver lists the four properties that the Condition default reads, so a change to
		/// any of them affects the computed default.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull=false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType Condition
		{ 
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");} 
			set {SetPropertyValue("Condition", value);}
		}

		[DefaultValue(false)]
		[Category("Form")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public bool NoSkip
		{ 
			get { return GetPropertyValue<bool>("NoSkip");} 
			set {SetPropertyValue("NoSkip", value);}
		}

		/// <summary>
		/// Every property except ConditionAttributes is always visible. ConditionAttributes is
		/// visible only for StringSearch filters.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch);
		}

		/// <summary>
		/// Always assigns value and reports true only when it is non-null. A Standard filter always
		/// yields a ConditionType object, even one with null text. StringSearch yields null when
		/// there are no condition attributes. Any other filter type or property name yields false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Condition":
					FilterTypeEnum filterType = this.FilterType;
					switch (filterType)
					{
						case FilterTypeEnum.Standard:
							value = GetStandardConditionDefaultValue(properties);
							break;
						case FilterTypeEnum.StringSearch:
							string stringSearchCondition = GetStringSearchConditionDefaultValue();
							value = stringSearchCondition != null ? new Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType(this.FormDesignerPart.KBObject, stringSearchCondition) : null;
							break;
						default:
							value = null;
							break;
					}
					break;
				case "ConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Starts with the based-on attribute, if any. When the node sits in a FiltersNode under a
		/// grid of type WithBaseTable or Default, it then adds the grid's string attributes and its
		/// string variables loaded from attributes, skipping keys already present. Example: based
		/// on numeric A, grid showing string B and A gives the list [A, B].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList ret = new AttributeReferenceList();
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				ret.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (this.Parent is Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent.Parent as BaseGridNode;
				if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.Default)
				{
					foreach(IGridAttributeNode gridAtt in grid.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && !ret.ReferencedAttributes.Any(refAtt => refAtt.EntityKey == gridAtt.Attribute.EntityKey))
							ret.ReferencedAttributes.Add(gridAtt.Attribute);
					}
					
					// Only grid variables that are based on an attribute and have
					// LoadFromAttribute set can contribute, and only when their attribute type is
					// a string.
					foreach(IGridVariableNode v in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute var = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(var.Type) && !ret.ReferencedAttributes.Any(refAtt => refAtt.EntityKey == v.BasedOn.ObjKey))
							ret.ReferencedAttributes.Add(new KBObjectReference(var));
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Builds one "like" clause per attribute, joined with " or ", and guards the whole
		/// condition on the variable being non-empty. Example with string A, numeric B and variable
		/// V: A like "%" + &amp;V + "%" or B.ToString() like "%" + &amp;V + "%" when not
		/// &amp;V.IsEmpty(). Returns null when the list is empty.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if(ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = (KBModel)FormDesignerPart.Model;
				// Uses the same variable choice as GetVariableNameForLoadEvent: the own
				// FilterVariable unless the parent is Native, in which case it uses the root's
				// SearchText.
				string varName = (this.Parent as Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FiltersNode).VisualizationMode != VisualizationModeEnum.Native
						? (string)GetVariableNameFromId("FilterVariable")
						: (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				List<string> ret = new List<string>();
				foreach(KBObjectReference att in ConditionAttributes.ReferencedAttributes)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)att.GetKBObject(model);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attribute.Type))
						ret.Add(attribute.Name + " like \"%\" + &" + varName + " + \"%\"");
					else
						ret.Add(attribute.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
				}
				return string.Join(" or ", ret) + " when not &" + varName + ".IsEmpty()";
			}
			return null;
		}

		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object ret;
			BasedOnReference basedOn;
			Jalnora.Genexus.Common.Objects.Attribute basedOnAtt;
			string condition;

			basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			// These checks read the passed property bag, not this node's own properties. A missing
			// or non-attribute BasedOn, or an empty InternalName, produces a condition with null
			// text.
			if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				ret = new Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType(this.FormDesignerPart.KBObject, (string)null);
			}
			else
			{
				basedOnAtt = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
				// Native filters search through the shared SearchText variable, while in-screen
				// filters bind to their own variable.
				if ((this.Parent as Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					condition = GetConditionForNativeFilter(basedOnAtt);
				else
					condition = GetConditionForInScreenFilter(basedOn, basedOnAtt);
				ret = new Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType(this.FormDesignerPart.KBObject, condition);
			}

			return ret;
		}

		/// <summary>
		/// String attributes take the StringSearch template from the designer settings, while other
		/// types are compared through ToString(). Both get a non-empty guard. &lt;varName&gt; is
		/// replaced before &lt;attName&gt;, so any &lt;attName&gt; inside the settings template is
		/// also filled.
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				condition = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			condition = condition.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Strings use the settings template, and most other types use equality. Dates and
		/// datetimes form ranges with an adjacent sibling filter on the same attribute whose
		/// Condition is still the default.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string ret = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				ret = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Example: adjacent filters F1 and F2 on the same date attribute. F1 matches its
				// next sibling and gets >=, and F2 matches its previous sibling and gets <=. The
				// previous sibling is checked first, so with three such filters in a row the
				// middle one gets <=.
				FilterNode prevFilterForCondition = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilterForCondition = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				if (prevFilterForCondition != null && prevFilterForCondition.BasedOn != null && prevFilterForCondition.BasedOn.BasedOn == BasedOnType.Attribute
					&& prevFilterForCondition.BasedOn.ObjKey == basedOnRef.ObjKey && prevFilterForCondition.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					ret = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilterForCondition != null && nextFilterForCondition.BasedOn != null && nextFilterForCondition.BasedOn.BasedOn == BasedOnType.Attribute
					&& nextFilterForCondition.BasedOn.ObjKey == basedOnRef.ObjKey && nextFilterForCondition.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					ret = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					ret = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				ret = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			// In-screen conditions always refer to this node's own FilterVariable, never the
			// root's SearchText.
			ret = ret.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
			ret = ret.Replace("<attName>", att.Name);

			return ret;
		}

		/// <summary>
		/// Gives the name of the variable that holds the filter value, choosing it the same way as
		/// the string search condition does.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (string)GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}

		/// <summary>
		/// Only StringSearch filters are checked. Their based-on type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR, otherwise an error located at this node is added and validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			switch (FilterType)
			{
				case FilterTypeEnum.StringSearch:
					Jalnora.Genexus.Common.eDBType type = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
					if (type != Jalnora.Genexus.Common.eDBType.CHARACTER && type != Jalnora.Genexus.Common.eDBType.VARCHAR && type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Native rendering cannot produce an SD layout and throws. OnDemand and FixedPosition each
		/// pick their own container table, and any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize layoutSize, XmlNode layoutRoot)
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
			// Importing a deep copy into a new XmlDocument means the edits below leave the
			// original layoutRoot template untouched.
			XmlNode contentNode = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(contentNode);
			SDLayoutHelper.SetProperty(contentNode, "controlName", this.GetControlNameFromId("FieldContainer"));
			return contentNode.OuterXml;
		}

		/// <summary>
		/// When a ControlInfoNode child exists, it adds its properties to props. Otherwise props is
		/// left unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if(controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// The template marks where the filter goes with a data element bound to
			// "&FilterVariable". If that element is missing, the method throws instead of
			// rendering.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			LabelPositionEnum labelPosition;
			if(dataNode != null)
			{
				labelPosition = LabelPositionEnum.PlatformDefault;
				XmlAttribute nAttr = dataNode.Attributes["labelPosition"];
				if (nAttr != null)
				{
					// The label position is parsed case-insensitively and stays PlatformDefault
					// when the attribute is absent.
					labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), nAttr.Value, true);
				}
			}
			else
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}

			XmlAttribute classAttr = (XmlAttribute)dataNode.Attributes["class"];
			ClassType styleClass = null;
			if (classAttr != null)
			{
				styleClass = new ClassType(this.FormDesignerPart.Model, classAttr.Value);
			}

			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			// OnDemand mode renders the temporary variable, while other modes render
			// FilterVariable directly.
			string varName = (this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand
					? this.GetVariableNameFromId("TempFilterVariable")
					: this.GetVariableNameFromId("FilterVariable");
			string varRenderedString = Helpers.SDLayoutHelper.Variable(varName, labelPosition, this.Description, false, styleClass, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
			// Replaces the whole inner XML of the data element's parent, so any siblings of the
			// placeholder inside that parent are replaced as well.
			dataNode.ParentNode.InnerXml = varRenderedString;
		}

		/// <summary>
		/// Always yields FilterVariable, and yields TempFilterVariable as well in OnDemand mode.
		/// Each variable is typed from BasedOn: a domain when BasedOn is Domain, otherwise an
		/// attribute, left null if the object is not an Attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(var, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				// A fresh Variable is created so that configuring the second one does not alter
				// the one already yielded.
				var = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		/// <summary>
		/// Dates and datetimes get their own container. If neither the typed container nor the
		/// default one exists, SelectSingleNode returns null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			// Try to find the top filter container for the right field type, if not found, go to default
			string controlName;

			switch (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					controlName = "TopFiltersDateFieldContainer";
					break;
				default:
					controlName = "TopFiltersFieldContainer";
					break;
			}
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));

			if (tableNode != null)
			{
				return tableNode;
			}
			else
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			}
		}

		/// <summary>
		/// Mirrors GetTopFieldContainerTableLayoutControlName, but uses the OnDemand container
		/// names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			// Try to find the on demand filter container for the right field type, if not found, go to default
			string controlName;

			switch (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					controlName = "OnDemandFiltersDateFieldContainer";
					break;
				default:
					controlName = "OnDemandFiltersFieldContainer";
					break;
			}
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));

			if (tableNode != null)
			{
				return tableNode;
			}
			else
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			}
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
