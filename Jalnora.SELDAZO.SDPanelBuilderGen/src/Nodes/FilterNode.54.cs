/*
 * Represents one filter in a panel designer and holds its based-on attribute or domain, filter
 * type, condition attributes and condition. The designer asks GetDefaultValue for property
 * defaults; it hands off by FilterType to builders that turn attribute names and a variable name
 * into condition text. Those builders, the layout code and the variable generator read the parent
 * FiltersNode's VisualizationMode. In Native mode, conditions use the root element's SearchText
 * variable; in other modes, they use this node's own FilterVariable. The code assumes the parent
 * is a FiltersNode and that BasedOn is set.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Domain = Jalnora.Genexus.Common.Objects.Domain;
using Variable = Jalnora.Genexus.Common.Variable;
using CommonHelpers = Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attribute templates embed InternalName, so each filter gets its own container table plus
	/// a filter variable and a temporary filter variable with distinct names.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.ByExpression, "FilterContainer_{InternalName}", false)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.AlwaysVisible, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		/// <summary>
		/// Mirrors InternalName, which the node definition also lists as its caption property.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Marked NotNull because defaults, validation, layout lookup and variable generation all
		/// dereference BasedOn without checking it.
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
		/// Default recomputed when InternalName changes; visibility re-evaluated on FilterType
		/// changes through IsVisibleProperty.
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
		/// The default is re-resolved when any of the four listed properties changes, because
		/// GetDefaultValue builds the condition from all of them.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Hides ConditionAttributes unless the filter is a StringSearch; every other property
		/// stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
				return FilterType == FilterTypeEnum.StringSearch;
			else
				return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. A Standard filter always yields
		/// a ConditionType, even with empty text. A StringSearch filter yields nothing when
		/// ConditionAttributes is empty. Any other FilterType or property name yields false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Condition")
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
			else if (propertyName == "ConditionAttributes")
				value = GetConditionAttributesDefaultValue();

			return value != null;
		}

		/// <summary>
		/// Starts with the based-on attribute, if any, then adds string-typed attributes from the
		/// enclosing grid, skipping any whose entity key is already listed.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList collAtts = new AttributeReferenceList();
			KBModel model = (KBModel) FormDesignerPart.Model;

			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				collAtts.ReferencedAttributes.Add(
					new KBObjectReference(KBObject.Get(model, BasedOn.ObjKey) as Attribute));
			}

			// Grid columns are offered only when the filter sits under FiltersNode inside a grid
			// whose type is base-table based or left at the enum default.
			if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
			{
				BaseGridNode bGrid = Parent.Parent as BaseGridNode;

				if (bGrid.GridType == GridType_Enum.WithBaseTableOnlyAttributes
				    || bGrid.GridType == GridType_Enum.WithBaseTableWithVariables
				    || bGrid.GridType == default(GridType_Enum))
				{
					foreach (IGridAttributeNode gridAtt in bGrid.GridAttributes)
					{
						Attribute att = gridAtt.Attribute.GetKBObject(model) as Attribute;

						// The All check deduplicates by EntityKey. For example, if the filter is
						// based on CustomerName and the grid also shows CustomerName, the
						// attribute appears only once.
						if (CommonHelpers.IsStringDataType(att.Type)
						    && collAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							collAtts.ReferencedAttributes.Add(gridAtt.Attribute);
					}

					// Only grid variables based on an attribute and loaded from it are considered;
					// their attribute is wrapped in a new reference before being added.
					foreach (IGridVariableNode gridVar in bGrid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Attribute att = gridVar.BasedOn.GetTypedObject(model) as Attribute;

						if (CommonHelpers.IsStringDataType(att.Type)
						    && collAtts.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							collAtts.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}

			return collAtts;
		}

		/// <summary>
		/// Builds one like clause per condition attribute, joins the clauses with "or", and guards
		/// the whole expression so it applies only when the search variable is non-empty.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model;
			string varName;

			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				model = (KBModel) FormDesignerPart.Model;
				// Native filters share the panel root's SearchText variable instead of this node's
				// own variable.
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					varName = (string) ((BaseDesignerNode) ((ObjectDesigner.FormDesignerPart) FormDesignerPart).RootElement).GetVariableNameFromId("SearchText");
				else
					varName = (string) GetVariableNameFromId("FilterVariable");
				var attributesAsStrings = new List<string>();

				foreach (Attribute att in ConditionAttributes.ReferencedAttributes.Select(e => (Attribute) e.GetKBObject(model)))
				{
					// Non-string attributes are converted with ToString so like can match them.
					// With CustomerName (string), CustomerId (numeric) and variable SearchText,
					// the result reads: CustomerName like "%" + &SearchText + "%" or
					// CustomerId.ToString() like "%" + &SearchText + "%" when not
					// &SearchText.IsEmpty().
					if (!CommonHelpers.IsStringDataType(att.Type))
						attributesAsStrings.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
					else
						attributesAsStrings.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
				}

				return string.Join(" or ", attributesAsStrings) + " when not &" + varName + ".IsEmpty()";
			}
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from the node,
		/// so values being edited are used. Without an attribute or a name, the ConditionType
		/// carries null text.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object defaultValue;
			BasedOnReference basedOn;
			Attribute att;
			string strCondition;

			basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				att = (Attribute) KBObject.Get((KBModel) FormDesignerPart.Model, basedOn.ObjKey);
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					strCondition = GetConditionForNativeFilter(att);
				else
					strCondition = GetConditionForInScreenFilter(basedOn, att);

				defaultValue = new ConditionType((KBObject) ((FormDesignerPart) FormDesignerPart).KBObject, strCondition);
			}
			else
			{
				defaultValue = new ConditionType((KBObject)((FormDesignerPart)FormDesignerPart).KBObject, null);
			}

			return defaultValue;
		}
		/// <summary>
		/// Uses a fixed like template for non-string attributes and the designer's StringSearch
		/// setting for string ones. Any &lt;varName&gt; or &lt;attName&gt; placeholders in the
		/// chosen text are then substituted.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string condition;

			if (!CommonHelpers.IsStringDataType(att.Type))
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			else
				condition = ((SDPanelDesignerSettings) ((ObjectDesigner.FormDesignerPart) FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
			// The variable placeholder is replaced first, using the root's SearchText name, and
			// the attribute name is replaced last.
			condition = condition.Replace("<varName>", (string) ((BaseDesignerNode) ((ObjectDesigner.FormDesignerPart) FormDesignerPart).RootElement).GetVariableNameFromId("SearchText"));
			return condition.Replace("<attName>", att.Name);
		}

		/// <summary>
		/// String attributes use the StringSearch setting. Date and datetime filters can form a
		/// range with an adjacent sibling on the same attribute. Every other type gets equality.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string condition;

			if (CommonHelpers.IsStringDataType(att.Type))
				condition = ((SDPanelDesignerSettings)((ObjectDesigner.FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()).StringSearch + " when not &<varName>.IsEmpty()";
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediate siblings are inspected. A neighbour counts only if it is a
				// FilterNode based on the same attribute and its Condition is still the default.
				FilterNode prevFilter = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// Example: two adjacent filters on OrderDate. The first has no matching
				// predecessor but a matching successor, so it gets >=. The second sees the first
				// as predecessor and gets <=. Editing either condition breaks the pairing, and
				// both fall back to equality.
				if (prevFilter != null && prevFilter.BasedOn != null && prevFilter.BasedOn.BasedOn == BasedOnType.Attribute
				    && prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey
				    && ((PropertyManager.PropertySpecDescriptor) prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute
				    && nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
				    && ((PropertyManager.PropertySpecDescriptor) nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				else
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";

			// In-screen filters compare against this node's own FilterVariable.
			condition = condition.Replace("<varName>", (string) GetVariableNameFromId("FilterVariable"));
			return condition.Replace("<attName>", att.Name);

		}

		/// <summary>
		/// Uses the same variable choice as the condition builders, so load-event code refers to
		/// the variable the condition tests.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string) GetVariableNameFromId("FilterVariable");
			else
				return (string) ((BaseDesignerNode) ((ObjectDesigner.FormDesignerPart) FormDesignerPart).RootElement).GetVariableNameFromId("SearchText");
		}

		/// <summary>
		/// Only StringSearch filters are checked. Their based-on type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR; otherwise an error positioned at this node is added and false is returned.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			eDBType type;

			if (FilterType != FilterTypeEnum.StringSearch)
				return true;

			type = ((ITypedObject) BasedOn.GetTypedObject((KBModel) FormDesignerPart.Model)).Type;
			if (type == eDBType.CHARACTER || type == eDBType.VARCHAR || type == eDBType.LONGVARCHAR)
				return true;

			output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error,
				new FormDesignerPosition(this)));
			return false;
		}

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native filters have no generated layout and throw. OnDemand and FixedPosition differ
		/// only in which container table template they copy.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((Parent as FiltersNode).VisualizationMode)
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
		/// Produces the XML for the filter's container: a copy of the template table with its
		/// variable slot filled and its control name set to this node's FieldContainer name.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode node;

			// A deep import into a new document, so edits never touch the shared layout template.
			node = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(node);

			SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("FieldContainer"));

			return node.OuterXml;
		}

		/// <summary>
		/// Copies control-specific properties from a child ControlInfoNode when one exists;
		/// otherwise the dictionary is left empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Locates the placeholder data element bound to &amp;FilterVariable and reads its
		/// labelPosition and class attributes. It then rebuilds the placeholder's parent with
		/// markup for the real variable. A template lacking the placeholder throws.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode content;

			XmlAttributeCollection attributes;
			LabelPositionEnum labelPosition;
			ClassType classType;
			Dictionary<string, object> props;
			string varName;

			content = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			if (content == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			attributes = content.Attributes;
			labelPosition = LabelPositionEnum.None;

			XmlAttribute att = attributes["labelPosition"];
			if (att != null)
				labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), att.Value, true);

			classType = null;
			att = attributes["class"];
			if (att != null)
				classType = new ClassType((KBModel)FormDesignerPart.Model, att.Value);

			props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// OnDemand filters bind the layout to the temporary variable, which the on-demand flow
			// keeps separate from the variable used in the condition.
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				varName = (string) GetVariableNameFromId("TempFilterVariable");
			else
				varName = (string) GetVariableNameFromId("FilterVariable");

			string rowContent = SDLayoutHelper.Variable(varName, labelPosition, this.Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
			// Replaces the whole inner XML of the parent, so any siblings of the placeholder are
			// discarded too.
			content.ParentNode.InnerXml = rowContent;
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Lazily yields FilterVariable, plus TempFilterVariable in OnDemand mode. Both are typed
		/// from the same domain or attribute; anything not based on a domain is treated as an
		/// attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			FormVariable fv;
			Variable var;
			KBModel model = (KBModel) FormDesignerPart.Model;

			var = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Attribute;
			fv = new FormVariable(var, "FilterVariable");
			yield return fv;

			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Domain;
				else
					var.AttributeBasedOn = KBObject.Get(model, BasedOn.ObjKey) as Attribute;
				fv = new FormVariable(var, "TempFilterVariable");
				yield return fv;
			}
		}

		#endregion

		/// <summary>
		/// Date and datetime filters prefer the date-specific top container and fall back to the
		/// generic one. The result is null when neither table exists in the layout.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			XmlNode fieldContainerTable;

			string controlName;

			eDBType type;

			type = ((ITypedObject) BasedOn.GetTypedObject((KBModel) FormDesignerPart.Model)).Type;
			if (type == eDBType.DATE || type == eDBType.DATETIME)
				controlName = "TopFiltersDateFieldContainer";
			else
				controlName = "TopFiltersFieldContainer";

			fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));

			if (fieldContainerTable == null)
				fieldContainerTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");

			return fieldContainerTable;
		}

		/// <summary>
		/// Same lookup as for the top filters, but against the on-demand container table names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			XmlNode fieldContainerTable;

			string controlName;

			eDBType type;

			type = ((ITypedObject) BasedOn.GetTypedObject((KBModel) FormDesignerPart.Model)).Type;
			if (type == eDBType.DATE || type == eDBType.DATETIME)
				controlName = "OnDemandFiltersDateFieldContainer";
			else
				controlName = "OnDemandFiltersFieldContainer";

			fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));

			if (fieldContainerTable == null)
				fieldContainerTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");

			return fieldContainerTable;
		}
		/// <summary>
		/// A fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
