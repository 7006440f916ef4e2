/*
 * Defines the designer node for one filter in a panel's filter list. Its properties live in the
 * node's property bag, and it computes defaults for the search attributes and for the filter
 * condition text. It validates string-search filters, declares the variables the filter needs, and
 * produces a layout fragment by cloning a container table from a layout template. The parent
 * FiltersNode's VisualizationMode is read throughout and drives several choices: which variable a
 * condition searches with, which variables are declared, and which template table is used.
 * Condition defaults read BasedOn, FilterType and ConditionAttributes, so those should be set
 * before the condition is resolved.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control and variable ids declared here ("FieldContainer", "FilterVariable",
	/// "TempFilterVariable") are what GetControlNameFromId and GetVariableNameFromId resolve
	/// further down; their name patterns embed the node's InternalName.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.NonVisible, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.NonVisible, "Temp_{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		/// <summary>
		/// The internal name also serves as the caption inserted into validation messages.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		#region Properties
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Marked NotNull, and validation, layout and variable generation all dereference BasedOn
		/// without checking it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		
		[NodePropertyDefinition, DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Shown only for StringSearch filters, as decided in IsVisibleProperty; its default is
		/// built by GetConditionAttributesDefaultValue.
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
		/// The default text comes from GetDefaultValue, which picks a builder by FilterType.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition, DefaultValue(false), Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		#endregion
		#region NodeEvents
		/// <summary>
		/// ConditionAttributes is the only property whose visibility depends on state; every other
		/// property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == "ConditionAttributes")
				return this.FilterType == FilterTypeEnum.StringSearch;
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. A Standard condition always yields a
		/// ConditionType, even one with null text. A StringSearch condition is null when there are
		/// no condition attributes, so no default is reported. Properties other than
		/// ConditionAttributes and Condition have no default here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ConditionAttributes":
					value = this.GetConditionAttributesDefaultValue();
					break;
				case "Condition":
					switch (this.FilterType)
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
				default:
					value = null;
					break;
			}

			return (value != null);
		}

		/// <summary>
		/// Starts with the BasedOn attribute when the filter is attribute-based, without checking
		/// its type. If the filter sits in a FiltersNode under a grid with a base table, it then
		/// adds string attributes from the grid. Example: BasedOn CustomerName with grid attributes
		/// CustomerName, CustomerCity and numeric CustomerId gives [CustomerName, CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			KBModel model = (KBModel)this.FormDesignerPart.Model;
			AttributeReferenceList conditionAttributes = new AttributeReferenceList();

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute basedOnAtt = KBObject.Get(model, this.BasedOn.ObjKey) as Attribute;
				conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode parent = this.Parent.Parent as BaseGridNode;
				if (parent.GridType == GridType_Enum.WithBaseTableOnlyAttributes || parent.GridType == GridType_Enum.WithBaseTableWithVariables || parent.GridType == GridType_Enum.WithBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in parent.GridAttributes)
					{
						Attribute att = gridAtt.Attribute.GetKBObject(model) as Attribute;
						// Duplicates are skipped by comparing EntityKey, so the BasedOn attribute
						// is not added twice.
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
							conditionAttributes.ReferencedAttributes.Add(gridAtt.Attribute);
					}

					// Only grid variables that are attribute-based and loaded from their attribute
					// contribute; the attribute behind each variable is added, not the variable.
					foreach (IGridVariableNode gridVar in parent.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Attribute gridAtt = gridVar.BasedOn.GetTypedObject(model) as Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAtt.Type) && conditionAttributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							conditionAttributes.ReferencedAttributes.Add(new KBObjectReference(gridAtt));
					}
				}
			}

			return conditionAttributes;
		}

		/// <summary>
		/// Builds one case-insensitive-agnostic "like" clause per attribute, joined with "or",
		/// guarded by an emptiness check. Example: Name (string) and Code (numeric) with variable
		/// SearchText give: Name like "%" + &amp;SearchText + "%" or Code.ToString() like "%" +
		/// &amp;SearchText + "%" when not &amp;SearchText.IsEmpty().
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = (KBModel)this.FormDesignerPart.Model;
				string connectedVariableValue;
				// In Native mode the search uses the panel-wide SearchText variable from the root
				// element; in other modes it uses this filter's own variable.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					connectedVariableValue = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				else
					connectedVariableValue = (string)this.GetVariableNameFromId("FilterVariable");

				List<string> lstConds = new List<string>();
				foreach (KBObjectReference refAtt in this.ConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)refAtt.GetKBObject(model);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						lstConds.Add(att.Name + " like \"%\" + &" + connectedVariableValue + " + \"%\"");
					}
					else
					{
						// Non-string attributes are converted with ToString so the like pattern
						// can still match them.
						lstConds.Add(att.Name + ".ToString() like \"%\" + &" + connectedVariableValue + " + \"%\"");
					}
				}

				return string.Join(" or ", lstConds) + " when not &" + connectedVariableValue + ".IsEmpty()";
			}

			// A null result makes GetDefaultValue report that no default exists.
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag, not from this node's
		/// getters. The condition text is built only when BasedOn is an attribute and the name is
		/// non-empty; otherwise a ConditionType with null text is returned.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Attribute att = (Attribute)KBObject.Get((KBModel)this.FormDesignerPart.Model, basedOn.ObjKey);

				string connectedVariableValue = null;
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					connectedVariableValue = this.GetConditionForNativeFilter(att);
				else
					connectedVariableValue = this.GetConditionForInScreenFilter(basedOn, att);

				value = new ConditionType(this.FormDesignerPart.KBObject, connectedVariableValue);
			}
			else
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, null);
			}
			return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings; other
		/// attributes use a ToString-based like. Both templates then have &lt;varName&gt; replaced
		/// with the root SearchText variable and &lt;attName&gt; replaced with the attribute name.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string connectedVariableValue = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				connectedVariableValue = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				connectedVariableValue = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			// The replacement runs after template selection, so placeholders inside the settings
			// template are filled as well.
			connectedVariableValue = connectedVariableValue.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			connectedVariableValue = connectedVariableValue.Replace("<attName>", att.Name);

			return connectedVariableValue;
		}

		/// <summary>
		/// Strings use the settings template and non-date types use equality. Dates and datetimes
		/// pair up with an adjacent filter to form a range. Example: two consecutive filters on
		/// OrderDate, both with default conditions, give &gt;= for the first (its next sibling
		/// matches) and &lt;= for the second (its previous sibling matches).
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string connectedVariableValue = null;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				connectedVariableValue = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediate neighbours are checked; a neighbour that is not a FilterNode
				// becomes null and ends the pairing.
				FilterNode prevFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// The neighbour must use the same attribute key and still hold its default
				// Condition. An edited neighbour is not treated as part of a range, and this
				// filter falls back to equality.
				if (prevFilter != null && prevFilter.BasedOn != null && prevFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& prevFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)prevFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					connectedVariableValue = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilter != null && nextFilter.BasedOn != null && nextFilter.BasedOn.BasedOn == BasedOnType.Attribute
					&& nextFilter.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)nextFilter.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					connectedVariableValue = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					connectedVariableValue = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				connectedVariableValue = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			// The placeholders are filled with this filter's own FilterVariable name, since
			// in-screen filters each bind their own variable.
			connectedVariableValue = connectedVariableValue.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			connectedVariableValue = connectedVariableValue.Replace("<attName>", att.Name);

			return connectedVariableValue;
		}
		#endregion

		/// <summary>
		/// Follows the same variable choice as the condition defaults: the root SearchText in
		/// Native mode and FilterVariable otherwise.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				return (string)this.GetVariableNameFromId("FilterVariable");
			else
				return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}
		
		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR, or an error pointing at this node is added and false is returned. Every
		/// other filter type passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType attType = this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;
				if (attType != eDBType.CHARACTER && attType != eDBType.VARCHAR && attType != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native filters have no SD layout and throw. OnDemand and FixedPosition choose different
		/// template containers but share the fragment builder. Any other mode throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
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
		/// <summary>
		/// The template table is deep-imported into a fresh XmlDocument, so edits never touch
		/// layoutRoot. The clone is then filled and renamed to this filter's FieldContainer control
		/// name.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlDocument xmldoc = new XmlDocument();
			XmlNode myTable = xmldoc.ImportNode(fieldContainerTable, true);
			
			UpdateFieldContent(myTable);

			SDLayoutHelper.SetProperty(myTable, "controlName", this.GetControlNameFromId("FieldContainer"));

			return myTable.OuterXml;
		}

		/// <summary>
		/// The ControlInfo child is optional; when present, it adds its control properties to the
		/// dictionary.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlinfo = this.GetChildByType<ControlInfoNode>();
			if (controlinfo != null) controlinfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Locates the placeholder data element bound to &amp;FilterVariable and throws if the
		/// template lacks it. The optional labelPosition is parsed case-insensitively and defaults
		/// to None; the optional class is resolved against the model.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode filterNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (filterNode == null) throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			LabelPositionEnum labelPos = LabelPositionEnum.None;
			XmlAttribute labelPosAttr = filterNode.Attributes["labelPosition"];
			if (labelPosAttr != null) labelPos = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPosAttr.Value, true);

			XmlAttribute classAttribute = filterNode.Attributes["class"];
			ClassType c = classAttribute != null ? new ClassType((KBModel)this.FormDesignerPart.Model, classAttribute.Value) : null;

			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			string variableName;
			// OnDemand layouts bind the field to TempFilterVariable; other modes bind it to
			// FilterVariable.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				variableName = (string)this.GetVariableNameFromId("TempFilterVariable");
			else
				variableName = (string)this.GetVariableNameFromId("FilterVariable");

			string filterContent = SDLayoutHelper.Variable(variableName, labelPos, this.Description, false, c, true, InvisibleModeEnum.CollapseSpace, true, Description, null, props);
			// Replaces the entire inner XML of the placeholder's parent, so any other content in
			// that parent is discarded.
			filterNode.ParentNode.InnerXml = filterContent;
		}
		#endregion

		#region IVariablesGenerator Members
		/// <summary>
		/// Yields FilterVariable in every mode and TempFilterVariable only in OnDemand mode. Both
		/// are typed from BasedOn, and each gets its own Variable instance.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			KBModel model = (KBModel)this.FormDesignerPart.Model;

			Variable var = new Variable(varPart);
			// Any BasedOn kind other than Domain is looked up as an attribute; the "as" casts
			// leave the base null if the object is of another type.
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Attribute;

			yield return new FormVariable(var, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Domain;
				else
					var.AttributeBasedOn = KBObject.Get(model, this.BasedOn.ObjKey) as Attribute;

				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		#endregion

		#region SD Layout Generation
		/// <summary>
		/// DATE and DATETIME select the date-specific container. If that table is absent, it falls
		/// back to the generic TopFiltersFieldContainer, and the result is null if neither exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string controlName = "TopFiltersFieldContainer";
			eDBType basedOnType = this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;
			if (basedOnType == eDBType.DATE)
				controlName = "TopFiltersDateFieldContainer";
			else if (basedOnType == eDBType.DATETIME)
				controlName = "TopFiltersDateFieldContainer";

			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
			if (tableNode != null)
				return tableNode;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");			
		}

		/// <summary>
		/// Mirrors the top-container lookup, using the OnDemand table names and the same date
		/// fallback.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string controlName = "OnDemandFiltersFieldContainer";
			eDBType basedOnType = this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model).Type;
			if (basedOnType == eDBType.DATE)
				controlName = "OnDemandFiltersDateFieldContainer";
			else if (basedOnType == eDBType.DATETIME)
				controlName = "OnDemandFiltersDateFieldContainer";

			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName));
			if (tableNode != null)
				return tableNode;

			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
