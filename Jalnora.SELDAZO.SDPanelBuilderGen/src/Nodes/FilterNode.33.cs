/*
 * Defines one filter inside a grid's filters group in a panel designer, as a node that carries its
 * own properties, default values, variables and layout. Default values for Condition and
 * ConditionAttributes are worked out from the BasedOn object, the FilterType, and the parent
 * FiltersNode's visualization mode. They also draw on the attributes and variables of the grid
 * above that parent. GetVariables declares the filter's variables, and GetLayout copies a template
 * table from a layout tree and swaps its &FilterVariable placeholder for this filter's variable
 * markup. Most members expect Parent to be a FiltersNode.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using SDLayoutHelper = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
	/// ones GetControlNameFromId and GetVariableNameFromId resolve further down; each name pattern
	/// carries an {InternalName} placeholder.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.TableLayoutControl, ControlVisibilityType_Enum.RootDefined, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Local, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		public override string InternalCaption => InternalName;

		#region Properties

		[NodePropertyDefinition()]
		public string Description
		{
			get => GetPropertyValue<string>("Description");
			set => SetPropertyValue("Description", value);
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get => GetPropertyValue<BasedOnReference>("BasedOn");
			set => SetPropertyValue("BasedOn", value);
		}

		[NodePropertyDefinition()]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get => GetPropertyValue<FilterTypeEnum>("FilterType");
			set => SetPropertyValue("FilterType", value);
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get => GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
			set => SetPropertyValue("ConditionAttributes", value);
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get => GetPropertyValue<ConditionType>("Condition");
			set => SetPropertyValue("Condition", value);
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get => GetPropertyValue<bool>("NoSkip");
			set => SetPropertyValue("NoSkip", value);
		}

		#endregion

		#region Custom code

		/// <summary>
		/// ConditionAttributes is shown only for StringSearch filters; every other property is
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
				return FilterType == FilterTypeEnum.StringSearch;

			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. For Condition, the FilterType
		/// picks the builder, and any other FilterType yields no default. Unknown property names
		/// also yield null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Condition":

					FilterTypeEnum filterType = FilterType;

					switch (filterType)
					{
						case FilterTypeEnum.Standard:
							value = GetStandardConditionDefaultValue(properties);
							break;
						case FilterTypeEnum.StringSearch:
							value = GetStringSearchConditionDefaultValue();
							break;
						default: value = null; break;
					}
					break;
				case "ConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					break;
				default:
					value = null; break;
			}

			return value != null;
		}

		/// <summary>
		/// Builds the default list in a fixed order: the BasedOn attribute first (only when BasedOn
		/// is an attribute), then string-typed grid attributes, then string attributes behind grid
		/// variables loaded from attributes. The grid entries are added only when the grandparent
		/// is a grid with or without a base table. Example: BasedOn CustomerName, grid attributes
		/// CustomerName, CustomerCity (string) and CustomerId (numeric) give [CustomerName,
		/// CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList condAtts = new AttributeReferenceList();

			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute basedOnAtt = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				condAtts.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
			}

			FiltersNode filtersNode = Parent as FiltersNode;

			if (filtersNode != null)
			{
				BaseGridNode grid = filtersNode.Parent as BaseGridNode;
				if (grid != null && (grid.GridType == GridType_Enum.WithBaseTable || grid.GridType == GridType_Enum.WithoutBaseTable))
				{
					// Walking the enumerator by hand with Dispose in finally behaves like a
					// foreach loop.
					IEnumerator<IGridAttributeNode> gridAttEnumerator = grid.GridAttributes.GetEnumerator();
					try
					{
						while (gridAttEnumerator.MoveNext())
						{
							IGridAttributeNode gridAtt = gridAttEnumerator.Current;
							Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
							if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type)) continue;
							// The All check passes only when no entry already has this entity key,
							// so an attribute that is both BasedOn and a grid attribute appears
							// once.
							if (!condAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey)) continue;
							condAtts.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}
					finally
					{
						if (gridAttEnumerator != null)
						{
							gridAttEnumerator.Dispose();
						}
					}

					// Grid variables loaded from string attributes that are not already included
					IEnumerator<IGridVariableNode> gridVarEnumerator = grid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute).GetEnumerator();
					try
					{
						while (gridVarEnumerator.MoveNext())
						{
							IGridVariableNode var = gridVarEnumerator.Current;
							Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
							if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type)) continue;
							// Compares against the variable's BasedOn key, so a variable loaded
							// from an attribute already listed from the grid attributes is not
							// added again.
							if (!condAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey)) continue;

							condAtts.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
					finally
					{
						if (gridVarEnumerator != null)
						{
							gridVarEnumerator.Dispose();
						}
					}
				}
			}

			return condAtts;
		}

		/// <summary>
		/// Joins one like expression per condition attribute with "or" and guards the whole
		/// expression with a when clause on the search variable. Native mode searches through the
		/// root's SearchText variable; other modes use this node's own FilterVariable. Example with
		/// Name (string), Code (numeric) and SearchText: Name like "%" + &amp;SearchText + "%" or
		/// Code.ToString() like "%" + &amp;SearchText + "%" when not &amp;SearchText.IsEmpty(). An
		/// empty attribute list returns null, so GetDefaultValue reports no default.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel kbModel = (KBModel)FormDesignerPart.Model;
				FiltersNode filtersNode = this.Parent as FiltersNode;

				string searchTextVar = (filtersNode.VisualizationMode != VisualizationModeEnum.Native)
					? GetVariableNameFromId("FilterVariable")
					: FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");

				List<string> expList = new List<string>();
				foreach (Attribute att in ConditionAttributes.ReferencedAttributes.Select(e => e.GetKBObject(kbModel)))
				{
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						expList.Add($"{att.Name} like \"%\" + &{searchTextVar} + \"%\""); 
					else
						expList.Add($"{att.Name}.ToString() like \"%\" + &{searchTextVar} + \"%\"");
				}

				return $"{string.Join(" or ", expList)} when not &{searchTextVar}.IsEmpty()";
			}

			return null;
		}

		/// <summary>
		/// BasedOn and InternalName are read from the property bag passed in, not from this node's
		/// stored properties. Without an attribute-based BasedOn or a name, a ConditionType with a
		/// null expression is returned. That value is still non-null, so GetDefaultValue returns
		/// true.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object condition;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				condition = new ConditionType(FormDesignerPart.KBObject, null);
			}
			else
			{
				string conditionExp;
				Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);

				FiltersNode filtersNode = this.Parent as FiltersNode;

				if (filtersNode.VisualizationMode == VisualizationModeEnum.Native)
				{
					conditionExp = GetConditionForNativeFilter(att);
				}
				else
				{
					conditionExp = GetConditionForInScreenFilter(basedOnRef, att);
				}

				condition = new ConditionType(FormDesignerPart.KBObject, conditionExp);
			}

			return condition;
		}

		/// <summary>
		/// Native filters all search through the root's SearchText variable. String attributes use
		/// the StringSearch template from the designer settings, and other types are converted with
		/// ToString and matched with like. Example for Price: Price.ToString() like
		/// "%"+&amp;SearchText+"%" when not &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

			condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// On-screen filters compare against their own FilterVariable. Two adjacent date or
		/// datetime filters on the same attribute, both keeping their default Condition, form a
		/// range. The preceding sibling is checked first, so it makes this filter the upper bound
		/// (&lt;=). A qualifying following sibling makes it the lower bound (&gt;=). Example: two
		/// OrderDate filters in a row give the first OrderDate &gt;= &amp;its variable and the
		/// second OrderDate &lt;= &amp;its variable; a third one after them also gets &lt;=.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				FilterNode previous = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode next = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				if (previous != null && previous.BasedOn != null && previous.BasedOn.BasedOn == BasedOnType.Attribute && previous.BasedOn.ObjKey == basedOnRef.ObjKey && previous.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (next != null && next.BasedOn != null && next.BasedOn.BasedOn == BasedOnType.Attribute && next.BasedOn.ObjKey == basedOnRef.ObjKey && next.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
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

			// <varName> is replaced before <attName>, and every occurrence in the template is
			// replaced.
			condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Resolves the variable holding this filter's value with the same rule as the string
		/// search condition: the root's SearchText in native mode, otherwise this node's
		/// FilterVariable.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			FiltersNode filter = this.Parent as FiltersNode;
			return (filter.VisualizationMode != VisualizationModeEnum.Native ? GetVariableNameFromId("FilterVariable") : FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
		}

		#endregion

		#region Validation

		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR; otherwise one error is added, positioned on this node, and validation
		/// fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}
		#endregion

		/// <summary>
		/// Native rendering has no per-filter layout, so it throws. OnDemand and FixedPosition each
		/// pick a template table from layoutRoot and fill a copy of it. Any other mode throws as
		/// unknown.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filterNode = this.Parent as FiltersNode;
			switch (filterNode.VisualizationMode)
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
			// ImportNode with deep set to true copies the template into a new document, so edits
			// to the copy leave layoutRoot untouched and the same template can serve every filter.
			XmlNode parent = new XmlDocument().ImportNode(fieldContainerTable, true);
			SDLayoutHelper.SetProperty(parent, "controlName", GetControlNameFromId("FieldContainer"));
			UpdateFieldContent(parent);
			return parent.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; without one, props stays empty.
			ControlInfoNode ciNode = GetChildByType<ControlInfoNode>();
			ciNode?.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Fills the copied table by locating the data element bound to &amp;FilterVariable, which
		/// must exist or an exception is thrown. It keeps that element's labelPosition (parsed
		/// case-insensitively, None when absent) and its class. It then regenerates the markup for
		/// this filter's variable with those values.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (variableNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			XmlAttribute attribute = variableNode.Attributes["labelPosition"];
			Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum labelPosition = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum.None;
			if (attribute != null)
				labelPosition = (Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum)Enum.Parse(typeof(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.LabelPositionEnum), (string)attribute.Value, true);
			
			attribute = variableNode.Attributes["class"];
			ClassType classType = null;
			if (attribute != null)
				classType = new ClassType((KBModel)FormDesignerPart.Model, (string)attribute.Value);

			Dictionary<string, object> controlProps = new Dictionary<string, object>();

			AddControlInfoToProperties(controlProps);

			string variableName;
			// On-demand layouts bind the control to TempFilterVariable, which GetVariables
			// declares only in that mode; fixed-position layouts bind to FilterVariable.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				variableName = GetVariableNameFromId("TempFilterVariable");
			else
				variableName = GetVariableNameFromId("FilterVariable");

			string data = SDLayoutHelper.Variable(variableName, labelPosition, Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, controlProps);
			// Replacing the parent's InnerXml also discards anything else inside that parent
			// besides the placeholder element.
			variableNode.ParentNode.InnerXml = data;
		}

		/// <summary>
		/// Lazy iterator, so nothing runs until the result is enumerated. FilterVariable is typed
		/// from a domain when BasedOn is a domain; otherwise it is typed as an attribute. OnDemand
		/// mode adds a second variable, TempFilterVariable, typed the same way.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FiltersNode filter = this.Parent as FiltersNode;

			Variable var = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			yield return new FormVariable(var, "FilterVariable");

			if (filter.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				else
					var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		#region Layout Implementation

		/// <summary>
		/// Date and datetime filters prefer the date-specific table. When the layout lacks it, the
		/// generic TopFiltersFieldContainer is used instead, and null comes back if neither table
		/// exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

			string controlName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";

			XmlNode root = layoutRoot.SelectSingleNode($".//table[@controlName=\"{controlName}\"]");
			if (root != null)
				return root;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same lookup as the top container, using the on-demand table names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;

			string controlName = (type == eDBType.DATE || type == eDBType.DATETIME) ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";

			XmlNode root = layoutRoot.SelectSingleNode($".//table[@controlName=\"{controlName}\"]");
			if (root != null)
				return root;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		#endregion

		#region Helpages
		public override int GetHelpPageId() => 20008;
		#endregion
	}
}
