/*
 * Represents one filter of an SD panel's filters section as a designer node. It declares the
 * filter's variables and container control, supplies computed defaults for the Condition and
 * ConditionAttributes properties through GetDefaultValue, and checks string-search filters during
 * validation. It also emits the filter's layout by copying a field-container table from the layout
 * template and rewriting its &FilterVariable data element. Most methods cast Parent to FiltersNode
 * and read its VisualizationMode, so the node is expected to sit directly under a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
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
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using System.Xml;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "FilterVariable", "TempFilterVariable" and "FieldContainer" declared here are the
	/// keys later passed to GetVariableNameFromId and GetControlNameFromId, while the name patterns
	/// derive the actual names from InternalName.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.ReadWrite, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.ReadWrite, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.ReadWrite, "FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		/// <summary>
		/// The caption is just the internal name, consistent with CaptionProperties in the node
		/// definition.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition()]
		public string Description
		{
			get { return GetPropertyValue<string>("Description");  }
			set	{ SetPropertyValue("Description", value); }
		}
		
		[NodePropertyDefinition(NotNull=true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// The default is resolved against InternalName, and visibility is re-checked when
		/// FilterType changes (see IsVisibleProperty).
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[NodePropertyDefinition(NotNull=false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}
		/// <summary>
		/// The default condition is recomputed from InternalName, BasedOn, FilterType and
		/// ConditionAttributes, which are the inputs GetDefaultValue reads.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set	{ SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Only ConditionAttributes is ever hidden, and it is shown just for StringSearch filters;
		/// every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "ConditionAttributes"))
			{
				return FilterType == FilterTypeEnum.StringSearch;
			}

			return true;
		}
		/// <summary>
		/// Returns true only when a non-null default was built; Condition picks its builder by
		/// FilterType, and an unknown type or property name yields false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (string.Equals(propertyName, "Condition"))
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
				else
				{
					value = null;
				}
			}
			else if (string.Equals(propertyName, "ConditionAttributes"))
			{
				value = GetConditionAttributesDefaultValue();
			}
			else
			{
				value = null;
			}

			return value != null;
		}
		/// <summary>
		/// Collects the attributes a string search will match. The BasedOn attribute comes first
		/// whatever its type. Then, under a grid with or without base table, it adds each string
		/// grid attribute and each string attribute behind a grid variable that loads from it,
		/// skipping entity keys already listed. Example: based on CustomerName, with a grid of
		/// CustomerName, CustomerCity and a numeric CustomerId, the result is CustomerName and
		/// CustomerCity.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList value = new AttributeReferenceList();

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				value.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = this.Parent.Parent as BaseGridNode;

				if (gridNode.GridType == GridType_Enum.WithBaseTable || gridNode.GridType == GridType_Enum.WithoutBaseTable)
				{
					foreach (IGridAttributeNode item in gridNode.GridAttributes)
					{
						Attribute gridAtt = item.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

						// Non-string grid attributes are left out of the search list.
						if (!gridAtt.Type.IsStringDataType())
							continue;

						// Is this attribute already added to the referenced attributes?
						if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != item.Attribute.EntityKey))
						{
							value.ReferencedAttributes.Add(item.Attribute);
						}
					}

					// Loop for all grid variables
					foreach (IGridVariableNode item in from v in gridNode.GridVariables where v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute == true select v)
					{
						Attribute att = (item.BasedOn.GetTypedObject(FormDesignerPart.Model)) as Attribute;

						if (!att.Type.IsStringDataType())
							continue;

						// Is this variable already added to the referenced attributes?
						if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != item.BasedOn.ObjKey))
						{
							value.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}
			
			return value;
		}
		#region Helper functions

		/// <summary>
		/// With no condition attributes it returns null, so GetDefaultValue reports no default.
		/// Example: attributes Name (string) and Id (numeric) with search variable SearchText give
		/// Name like "%" + &amp;SearchText + "%" or Id.ToString() like "%" + &amp;SearchText + "%"
		/// when not &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (ConditionAttributes.ReferencedAttributes.Count <= 0)
			{
				return null;
			}

			KBModel model = (KBModel)FormDesignerPart.Model;
			// Native mode matches against the root element's shared SearchText variable, while
			// other modes use this filter's own variable.
			string varSearchText = (Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native ? FormDesignerPart.RootElement.GetVariableNameFromId("SearchText") : GetVariableNameFromId("FilterVariable");

			List<string> conditions = new List<string>();

			foreach (KBObjectReference attRef in ConditionAttributes.ReferencedAttributes)
			{
				Attribute att = (Attribute)attRef.GetKBObject(model);
				if (att.Type.IsStringDataType())
				{
					// Non-string attributes are converted with ToString so the like match still
					// applies.
					conditions.Add(att.Name + " like \"%\" + &" + varSearchText + " + \"%\"");
				}
				else
				{
					conditions.Add(att.Name + ".ToString() like \"%\" + &" + varSearchText + " + \"%\"");
				}
			}
			return string.Join(" or ", conditions) + " when not &" + varSearchText + ".IsEmpty()";
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than the node's own
		/// properties. Without an attribute or a name it returns a ConditionType with null text;
		/// otherwise it builds the text for native or in-screen display.
		/// </summary>
		private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			Attribute att = null;
			string condition;

			if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = new ConditionType(FormDesignerPart.KBObject, (string)null);
			}
			else
			{
				att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);

				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOn, att);
				}

				value = new ConditionType(FormDesignerPart.KBObject, condition);
			}
			return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings; others are
		/// matched as text through ToString. Example: numeric Age with SearchText gives
		/// Age.ToString() like "%"+&amp;SearchText+"%" when not &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition=null;
			if (att.Type.IsStringDataType())
			{
				condition = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + 
					" when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			// The tokens are replaced only after the template is chosen, so both branches share
			// the substitution.
			condition = condition.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// For dates, two adjacent filters on the same attribute form a range. A matching previous
		/// sibling with a default Condition makes this one the upper bound (&lt;=), a matching next
		/// sibling makes it the lower bound (&gt;=), and otherwise equality is used. Example:
		/// OrderDateFrom then OrderDateTo on OrderDate give &gt;= and &lt;= respectively.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition = null;
			FilterNode prevNode, nextNode;
			if (att.Type.IsStringDataType())
			{
				condition = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
					" when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				prevNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				nextNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// The sibling must also still have its default condition; a customised sibling
				// does not count as the other end of a range.
				if (prevNode != null && prevNode.BasedOn != null && prevNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					prevNode.BasedOn.ObjKey == basedOnRef.ObjKey && prevNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition =  "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextNode != null && nextNode.BasedOn != null && nextNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					nextNode.BasedOn.ObjKey == basedOnRef.ObjKey && nextNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Gives the variable holding the filter value: this filter's own variable outside native
		/// mode, the shared SearchText variable in native mode.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				return GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
		}
		#endregion
		/// <summary>
		/// A StringSearch filter must be based on a character, longvarchar or varchar type; any
		/// other type adds an error positioned at this node and fails validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType basedOnType = BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				if (!(basedOnType == eDBType.CHARACTER || basedOnType == eDBType.LONGVARCHAR || basedOnType == eDBType.VARCHAR))
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native rendering has no generated layout and throws. OnDemand and FixedPosition each
		/// pick their own template table before building the same kind of layout.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode).VisualizationMode)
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
			XmlNode content = new XmlDocument().ImportNode(fieldContainerTable, true); //The cloned node must be used because the layout will be changed according to the selected variable for TempFilter and FilterVariable
			UpdateFieldContent(content);
			// Renames the copied table to this filter's FieldContainer control so each filter's
			// container has its own name.
			content.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));
			return content.OuterXml;
		}

		/// <summary>
		/// Copies settings from an optional ControlInfoNode child; without one the dictionary stays
		/// empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Locates the data element bound to &amp;FilterVariable and throws if the template lacks
		/// it. Its labelPosition (parsed case-insensitively, default None) and class are carried
		/// over into the generated variable markup.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode labelAndVariable = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			if (labelAndVariable == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			LabelPositionEnum labelPosition = LabelPositionEnum.None;
			XmlAttribute labelPositionAttribute = labelAndVariable.Attributes["labelPosition"];
			if (labelPositionAttribute != null)
			{
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
			}

			ClassType type = null;
			XmlAttribute classAttribute = labelAndVariable.Attributes["class"];
			if (classAttribute != null)
			{
				type = new ClassType(FormDesignerPart.Model, classAttribute.Value);
			}

			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// OnDemand binds the TempFilterVariable, while other modes bind the FilterVariable
			// directly.
			string html = SDLayoutHelper.Variable((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand ?
				this.GetVariableNameFromId("TempFilterVariable") :
				this.GetVariableNameFromId("FilterVariable"),
				labelPosition,
				Description,
				false,
				type,
				true,
				InvisibleModeEnum.CollapseSpace,
				true,
				Description,
				null,
				props);

			// Replaces the whole inner XML of the element's parent, so any siblings of the data
			// element inside that parent are dropped too.
			labelAndVariable.ParentNode.InnerXml = html;
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Always yields FilterVariable, and yields TempFilterVariable only in OnDemand mode. Both
		/// are typed the same way: on the domain when BasedOn is a domain, otherwise on the
		/// attribute, where the as-cast gives null for any other kind of object.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(variable, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVariable = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					tempVariable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					tempVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(tempVariable, "TempFilterVariable");
			}
		}
		#endregion

		/// <summary>
		/// Date and DateTime filters look for the date-specific top table first and fall back to
		/// TopFiltersFieldContainer; the result is null if the template has neither.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType basedOnType = this.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			string name = (basedOnType == eDBType.DATE || basedOnType == eDBType.DATETIME) ? 
				"TopFiltersDateFieldContainer" : 
				"TopFiltersFieldContainer";

			XmlNode result = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", name));
			
			// Colocar tabela DEFAULT como última opção

			if (result == null)
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Same lookup as the top variant, using the on-demand table names and falling back to
		/// OnDemandFiltersFieldContainer.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType basedOnType = this.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			string name = (basedOnType == eDBType.DATE || basedOnType == eDBType.DATETIME) ?
				"OnDemandFiltersDateFieldContainer" :
				"OnDemandFiltersFieldContainer";

			XmlNode result = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", name));
			
			// Colocar tabela DEFAULT como última opção

			if (result == null)
			{
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
			}
			else 
			{
				return result;
			}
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
