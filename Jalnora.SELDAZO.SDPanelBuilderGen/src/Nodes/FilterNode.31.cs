/*
 * Defines one filter on a panel designer. Its settings live in the node's property bag. It
 * supplies default Condition and ConditionAttributes values, validates string-search filters,
 * yields the variables it needs and builds its layout XML by copying a template table from the
 * layout root. Most branches read the parent FiltersNode's VisualizationMode. In Native mode the
 * condition and load event use the root's SearchText variable and no layout can be built. In the
 * other modes the node's own FilterVariable is used, and OnDemand adds TempFilterVariable. The
 * resolver attributes tie Condition's default to InternalName, BasedOn, FilterType and
 * ConditionAttributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using CommonHelpers = Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here, FieldContainer, FilterVariable and TempFilterVariable, are the keys
	/// passed to GetControlNameFromId and GetVariableNameFromId below. Their names are patterns
	/// built from InternalName.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.FixedVar, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Var, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Var, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
											InternalNameDescription = "Name", CaptionProperties = "InternalName" )]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		public override string InternalCaption
		{
			get {	return InternalName; }
		}

		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Marked NotNull. GetVariables, InternalValidateData and both template lookups dereference
		/// BasedOn with no null check.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Shown only for StringSearch filters; see IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")] 
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")] 
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[Category("Form")]
		[NodePropertyDefinitionAttribute]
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

		#region Property Node Interfaces

		#region INodeIsVisibleProperty

		/// <summary>
		/// Returns true for every property except ConditionAttributes, which is shown only when
		/// FilterType is StringSearch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return !String.Equals(propertyName, "ConditionAttributes") || this.FilterType == FilterTypeEnum.StringSearch;
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Returns true only when a non-null default was produced. A Standard filter always yields
		/// a ConditionType, possibly holding a null condition, so it reports true. StringSearch
		/// with no condition attributes yields null and reports false. Any other FilterType leaves
		/// Condition without a default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			value = null;

			if (String.Equals(propertyName, "Condition"))
			{
				switch (this.FilterType)
				{
					case FilterTypeEnum.Standard:
						value = GetStandardConditionDefaultValue(properties);
						break;
					case FilterTypeEnum.StringSearch:
						value = GetStringSearchConditionDefaultValue();
						break;
				}
			}
			else if (String.Equals(propertyName, "ConditionAttributes"))
			{
				value = GetConditionAttributesDefaultValue();
			}

			return value != null;
		}

		/// <summary>
		/// Collects the string attributes a string search should scan. The filter's own attribute
		/// comes first and is added whatever its type. Grid attributes and attribute-based grid
		/// variables with LoadFromAttribute follow, but only when the filter sits in a FiltersNode
		/// under a grid of type WithBaseTable or WithoutBaseTable. Example: a filter on
		/// CustomerName over a grid with CustomerName, CustomerId (numeric) and CustomerCity gives
		/// [CustomerName, CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeList = new AttributeReferenceList();

			// Start with the filter's own attribute when it is attribute based
			if (this.BasedOn.BasedOn == BasedOnType.AttributeBasedOn)
			{
				Attribute attribute = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				attributeList.ReferencedAttributes.Add(new KBObjectReference(attribute));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode grid = this.Parent.Parent as BaseGridNode;
				if (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.WithoutBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in grid.GridAttributes)
					{
						Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
						if (!CommonHelpers.IsStringDataType(att.Type))
						{
							continue;
						}

						// Skips attributes already in the list by EntityKey, so the filter's own
						// attribute is not added twice.
						if (attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							attributeList.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}

					foreach (IGridVariableNode var in grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.AttributeBasedOn && v.LoadFromAttribute))
					{
						Attribute att = var.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
						if (!CommonHelpers.IsStringDataType(att.Type))
						{
							continue;
						}

						// Deduplicates by comparing the variable's ObjKey with the EntityKeys
						// already collected.
						if (attributeList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							attributeList.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return attributeList;
		}

		/// <summary>
		/// Ors one "like" test per condition attribute. Non-string attributes are compared through
		/// ToString(). Example with Name (string), Id (numeric) and variable Search: Name like "%"
		/// + &amp;Search + "%" or Id.ToString() like "%" + &amp;Search + "%" when not
		/// &amp;Search.IsEmpty(). Returns null for an empty list.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = this.FormDesignerPart.Model;
				// A parent that is not a FiltersNode gives null, which is not Native, so the
				// filter's own variable is used.
				string var = (this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.Native
								? (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")
								: (string)this.GetVariableNameFromId("FilterVariable");
				List<string> segments = new List<string>();
				foreach (Attribute att in this.ConditionAttributes.ReferencedAttributes.Select(a => a.GetKBObject(model)))
				{
					if (CommonHelpers.IsStringDataType(att.Type))
					{
						segments.Add($"{att.Name} like \"%\" + &{var} + \"%\"");
					}
					else
					{
						segments.Add($"{att.Name}.ToString() like \"%\" + &{var} + \"%\"");
					}
				}

				return $"{string.Join(" or ", segments)} when not &{var}.IsEmpty()";
			}

			return null;
		}

		/// <summary>
		/// Reads BasedOn from the supplied property bag rather than from this node. The default can
		/// then follow values still being edited. A filter that is not attribute-based, or has no
		/// InternalName yet, gets a ConditionType with a null condition.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value = null;

			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn != null && basedOn.BasedOn == BasedOnType.AttributeBasedOn)
			{
				if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					// A direct cast, so a key that does not resolve to an Attribute throws here.
					Attribute att = (Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);

					string condition = null;

					if ((this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.Native)
					{
						condition = GetConditionForNativeFilter(att);
					}
					else
					{
						condition = GetConditionForInScreenFilter(basedOn, att);
					}

					value = new ConditionType(this.FormDesignerPart.KBObject, condition);
				}
				else
				{
					value = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
				}
			}
			else
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
			}

			return value;
		}

		/// <summary>
		/// Fills the &lt;varName&gt; and &lt;attName&gt; placeholders with the root's SearchText
		/// variable and the attribute name. String attributes use the StringSearch template from
		/// the designer settings. Others use a ToString() like test. Example: numeric Id and
		/// variable Search give Id.ToString() like "%"+&amp;Search+"%" when not
		/// &amp;Search.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition = null;
			if (!CommonHelpers.IsStringDataType(att.Type))
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch
							+ " when not &<varName>.IsEmpty()";
			}

			condition = condition.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));

			return condition.Replace("<attName>", att.Name);
		}

		/// <summary>
		/// String attributes use the settings' StringSearch template, and most other types use
		/// equality. Date and date-time filters look at their immediate siblings. When a
		/// neighbouring FilterNode is based on the same attribute and still has its default
		/// Condition, the pair forms a range. Example: consecutive filters From and To on OrderDate
		/// give From &gt;= and To &lt;=. The previous sibling is checked first, so a middle filter
		/// of three gets &lt;=.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition = null;
			if (CommonHelpers.IsStringDataType(att.Type))
			{
				condition = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
							" when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				FilterNode previousFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				if (previousFilter != null
					&& previousFilter.BasedOn != null && previousFilter.BasedOn.BasedOn == BasedOnType.AttributeBasedOn
					&& previousFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& previousFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilter != null
					&& nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.AttributeBasedOn
					&& nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& nextFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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

			// Placeholders are replaced after the template is chosen, with the filter's own
			// variable name.
			condition = condition.Replace("<varName>", (string)GetVariableNameFromId("FilterVariable"));

			return condition.Replace("<attName>", att.Name);
		}

		#endregion

		#endregion

		/// <summary>
		/// Uses the same variable choice as the string-search default, so load code and condition
		/// refer to one variable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			return (this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.Native
				? (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")
				: (string)this.GetVariableNameFromId("FilterVariable");
		}

		/// <summary>
		/// Only StringSearch filters are checked. BasedOn must resolve to CHARACTER, VARCHAR or
		/// LONGVARCHAR, or a High-level error is added at this node's position and false is
		/// returned. Standard filters always pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType att = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;

				switch (att)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
						return true;
					default:
						output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.High, new FormDesignerPosition(this)));
						return false;
				}
			}

			return true;
		}

		#region SDLayout related members

		/// <summary>
		/// Chooses the template table from the parent's mode. Native mode throws. A parent that is
		/// not a FiltersNode gives a null mode, which falls to the default branch and throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((this.Parent as FiltersNode)?.VisualizationMode)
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
		/// Imports a deep copy into a new XmlDocument so the template under the layout root is not
		/// modified. The copy gets the generated field and this node's FieldContainer control name.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode clone = new XmlDocument().ImportNode(fieldContainerTable, true);

			UpdateFieldContent(clone);

			SDLayoutHelper.SetProperty(clone, "controlName", this.GetControlNameFromId("FieldContainer"));

			return clone.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			controlInfoNode?.SetControlInfoProperties(props);
		}

		/// <summary>
		/// The template must hold a data element whose attribute is "&amp;FilterVariable", or this
		/// throws. Its labelPosition is parsed case-insensitively, and an unknown value makes
		/// Enum.Parse throw. Its class, when present, is carried into the generated variable
		/// markup.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode tdNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (tdNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			LabelPositionEnum dateLabelPosition = LabelPositionEnum.None;
			XmlAttribute labelPositionAttribute = tdNode.Attributes["labelPosition"];
			if (labelPositionAttribute != null)
			{
				dateLabelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
			}

			ClassType classType = null;
			XmlAttribute classAttr = tdNode.Attributes["class"];
			if (classAttr != null)
			{
				classType = new ClassType(this.FormDesignerPart.Model, classAttr.Value);
			}

			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			string varName;
			// OnDemand filters edit the temporary variable on screen. Other modes bind the filter
			// variable directly.
			if ((this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				varName = (string)this.GetVariableNameFromId("TempFilterVariable");
			}
			else
			{
				varName = (string)this.GetVariableNameFromId("FilterVariable");
			}

			string filterVariableCode = SDLayoutHelper.Variable(varName, dateLabelPosition, Description,
				false, classType,
				true,
				InvisibleModeEnum.CollapseSpace,
				true, Description, null, props);

			// Replaces the whole content of the data element's parent, so any other nodes in that
			// parent are dropped.
			tdNode.ParentNode.InnerXml = filterVariableCode;
		}

		/// <summary>
		/// A lazy iterator: nothing is built until enumerated. Domain-based filters get
		/// DomainBasedOn. Every other kind gets AttributeBasedOn through an "as" cast, which gives
		/// null when the key is not an Attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable filterVariable = new Variable(varPart);
			if (this.BasedOn.BasedOn != BasedOnType.DomainBasedOn)
			{
				filterVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			else
			{
				filterVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}

			yield return new FormVariable(filterVariable, "FilterVariable");

			// Only OnDemand mode yields the second variable, with the same basing as the first,
			// matching the name UpdateFieldContent picks.
			if ((this.Parent as FiltersNode)?.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVariable = new Variable(varPart);
				if (this.BasedOn.BasedOn != BasedOnType.DomainBasedOn)
				{
					tempVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				}
				else
				{
					tempVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}

				yield return new FormVariable(tempVariable, "TempFilterVariable");
			}
		}

		/// <summary>
		/// Date and date-time filters look for the date-specific top template first. When it is
		/// absent they fall back to TopFiltersFieldContainer. If neither exists the result is null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType dateType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			string controlName = (dateType == eDBType.DATE || dateType == eDBType.DATETIME)
				? "TopFiltersDateFieldContainer"
				: "TopFiltersFieldContainer";

			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
			if (node != null)
			{
				return node;
			}

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same lookup as the top variant, using the OnDemand template names and falling back to
		/// OnDemandFiltersFieldContainer.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType dateType = ((ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			string controlName = (dateType == eDBType.DATE || dateType == eDBType.DATETIME)
				? "OnDemandFiltersDateFieldContainer"
				: "OnDemandFiltersFieldContainer";

			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
			if (node != null)
			{
				return node;
			}

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		#endregion

		#region IHelpCapableNode Members

		public override int GetHelpPageId()
		{
			return 20008;
		}

		#endregion
	}
}
