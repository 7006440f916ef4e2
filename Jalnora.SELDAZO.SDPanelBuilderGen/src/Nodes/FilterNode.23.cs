/*
 * Models one filter of a panel as a designer node. It holds the filter's properties, builds
 * default conditions as text in the panel's condition language, validates the filter, declares the
 * variables it needs and produces its layout XML. Nearly every branch casts the parent to
 * FiltersNode and switches on its VisualizationMode. Native mode binds conditions to the root
 * node's "SearchText" variable and cannot produce layout. OnDemand and FixedPosition bind to this
 * node's own "FilterVariable" and copy a field-container table from the layout template.
 * GetVariables declares the variables whose ids GetLayout and the condition builders later resolve
 * to names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.Services;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control id "FieldContainer" and the variable ids "TempFilterVariable" and
	/// "FilterVariable" declared here are the ids later passed to GetControlNameFromId and
	/// GetVariableNameFromId; their generated names are formed from the node's InternalName.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.CtrlTypeFieldContainer, ControlVisibilityType_Enum.CtrlVisibilityTypeFormula, "FilterContainer_{InternalName}", false)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.VarVisibilityTypeFormula, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.VarVisibilityTypeFormula, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		/// <summary>
		/// The internal name is also the caption shown in validation messages.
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
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get
			{
				return GetPropertyValue<FilterTypeEnum>("FilterType");
			}
			set
			{
				SetPropertyValue("FilterType", value);
			}
		}

		/// <summary>
		/// Shown only for StringSearch filters (see IsVisibleProperty); its default comes from
		/// GetConditionAttributesDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public AttributeReferenceList ConditionAttributes
		{
			get
			{
				return this.GetPropertyValue<AttributeReferenceList>("ConditionAttributes");
			}
			set
			{
				this.SetPropertyValue("ConditionAttributes", value);
			}
		}

		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		public ConditionType Condition
		{
			get
			{
				return GetPropertyValue<ConditionType>("Condition");
			}
			set
			{
				SetPropertyValue("Condition", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				base.SetPropertyValue("NoSkip", value);
			}
		}

		#region NodeGetValue

		/// <summary>
		/// Hides only ConditionAttributes, and only while FilterType is not StringSearch; every
		/// other property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return !(propertyName == "ConditionAttributes") || this.FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Reports a default only when one was built. Standard filters always yield a
		/// ConditionType, possibly with empty text. StringSearch yields null, and so false, when no
		/// condition attributes are set. Any other filter type or property gets no default.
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
		/// Starts the list with the filter's own attribute when it is based on one, whatever its
		/// type. Then, only when the node sits under a FiltersNode inside a grid with a base table,
		/// it appends string attributes shown in the grid and string attributes loaded through grid
		/// variables. For example, a filter on numeric attribute A in a grid showing string
		/// attribute B and A yields [A, B].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			BaseGridNode gridNode;
			AttributeReferenceList attList = new AttributeReferenceList();

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				attList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
			{
				gridNode = Parent.Parent as BaseGridNode;
			}
			else
			{
				return attList;
			}

			if (gridNode.GridType == GridType_Enum.WithBaseTable)
			{
				foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
				{
					Attribute att = gridAtt.Attribute.GetKBObject((KBModel)this.FormDesignerPart.Model) as Attribute;
					// Comparing entity keys keeps an attribute that is already in the list, such
					// as the filter's own base, from being added twice.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
					{
						attList.ReferencedAttributes.Add(gridAtt.Attribute);
					}
				}
				
				// Only grid variables that are based on an attribute and load their value from it
				// count as showing that attribute.
				IEnumerable<IGridVariableNode> basedThroughGridVariables = gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
				foreach (IGridVariableNode v in basedThroughGridVariables)
				{
					var att = v.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model) as Attribute;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) && attList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
					{
						attList.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}

			return attList;
		}

		/// <summary>
		/// Builds one "like" clause per attribute, joined with "or", and guards the whole
		/// expression with an emptiness test on the search variable. With string attribute Name,
		/// numeric attribute Id and variable Search, it yields `Name like "%" + &amp;Search + "%"
		/// or Id.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty()`.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			KBModel model;
			string varName;

			// With no attributes there is nothing to search, so null is returned and
			// GetDefaultValue reports no default.
			if (ConditionAttributes.ReferencedAttributes.Count <= 0)
			{
				return null;
			}

			model = (KBModel)this.FormDesignerPart.Model;

			// Native filters share the root node's search variable; on-screen filters use their
			// own filter variable.
			if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				varName = (string)GetVariableNameFromId("FilterVariable");
			}
			else
			{
				varName = (string)((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
			}
			
			List<string> conditions = new List<string>();

			foreach (KBObjectReference reference in ConditionAttributes.ReferencedAttributes)
			{
				Attribute att = (Attribute)reference.GetKBObject(model);
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				{
					conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
				}
				else
				{
					conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
				}
			}
			return string.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";
		}

		/// <summary>
		/// BasedOn and InternalName are read from the property bag passed in, not from this node's
		/// stored properties. If the filter is not attribute-based or has no internal name, it
		/// returns a ConditionType with null text instead of null, so a default is still reported.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			string condition;
			BasedOnReference basedOn;
			Attribute att;

			basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, (string)null);
				
				return value;
			}

			att = (Attribute)KBObject.Get((KBModel)this.FormDesignerPart.Model, basedOn.ObjKey);

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				condition = GetConditionForNativeFilter(att);
			}
			else
			{
				condition = GetConditionForInScreenFilter(basedOn, att);
			}
			
			value = new ConditionType(this.FormDesignerPart.KBObject, condition);
			
			return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings. Other types
		/// are converted with ToString() and matched with "like". The &lt;varName&gt; and
		/// &lt;attName&gt; placeholders are then replaced by the root's SearchText variable name
		/// and the attribute name.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string conditionText;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				conditionText = ((string) FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch) +
						   " when not &<varName>.IsEmpty()";
			}
			else
			{
				conditionText = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			conditionText = conditionText.Replace("<varName>", (string) ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("SearchText"));
			conditionText = conditionText.Replace("<attName>", att.Name);

			return conditionText;
		}

		/// <summary>
		/// String attributes use the settings' StringSearch template. Date and datetime filters
		/// pair with an adjacent sibling to form a range. Every other type gets an equality test.
		/// The placeholders are filled with this node's FilterVariable name and the attribute name.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string conditionText = null;
			FilterNode prevFilterNode;
			FilterNode nextFilterNode;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				conditionText = ((string) FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch) + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Only the immediately adjacent element nodes are examined. If they are not
				// FilterNodes, the cast yields null and the date filter falls back to equality.
				prevFilterNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				nextFilterNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// A previous sibling on the same attribute whose Condition is still the default
				// makes this filter the upper bound. For two adjacent filters on a date attribute
				// D, the first sees a matching next sibling and gets "D >= &var", while the second
				// sees a matching previous sibling and gets "D <= &var". A sibling whose condition
				// was edited by hand does not pair.
				if (prevFilterNode != null
					&& prevFilterNode.BasedOn != null
					&& prevFilterNode.BasedOn.BasedOn == BasedOnType.Attribute
					&& prevFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)prevFilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					conditionText = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextFilterNode != null
						&& nextFilterNode.BasedOn != null
						&& nextFilterNode.BasedOn.BasedOn == BasedOnType.Attribute
						&& nextFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey
						&& ((PropertyManager.PropertySpecDescriptor)nextFilterNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					conditionText = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					conditionText = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				conditionText = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			conditionText = conditionText.Replace("<varName>", (string) GetVariableNameFromId("FilterVariable"));
			conditionText = conditionText.Replace("<attName>", att.Name);
			return conditionText;
		}

		/// <summary>
		/// Returns the same variable name that the default conditions use for the current
		/// visualization mode.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			if (((FiltersNode) this.Parent).VisualizationMode != VisualizationModeEnum.Native)
			{
				return (string) GetVariableNameFromId("FilterVariable");
			}
			else
			{
				return (string) ((BaseDesignerNode) this.FormDesignerPart.RootElement).GetVariableNameFromId("SearchText");
			}
		}

		#endregion

		/// <summary>
		/// A StringSearch filter must be based on a CHARACTER, VARCHAR or LONGVARCHAR type.
		/// Otherwise it adds one error that points at this node and fails validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model)).Type;
				if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}

			return true;
		}

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Native mode has no on-screen layout and throws. The two on-screen modes select their
		/// template table, with a date-specific variant where the template has one.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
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

		/// <summary>
		/// ImportNode makes a deep copy in a fresh XmlDocument, so filling in the variable and
		/// renaming the control leave the template unchanged.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode fieldContainerControlXml = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(fieldContainerControlXml);
			SDLayoutHelper.SetProperty(fieldContainerControlXml, "controlName", this.GetControlNameFromId("FieldContainer"));
			return fieldContainerControlXml.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template marks where the filter field goes with a data element bound to
		/// "&amp;FilterVariable". If it is missing, an exception is thrown. The element's
		/// labelPosition and class attributes carry over to the generated variable control.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (variableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			LabelPositionEnum labelPosition;
			XmlAttribute labelPositionAttribute = variableNode.Attributes["labelPosition"];

			if (labelPositionAttribute != null)
			{
				// Parsing ignores case, but a value that names no LabelPositionEnum member makes
				// Enum.Parse throw.
				labelPosition = (LabelPositionEnum) Enum.Parse(typeof (LabelPositionEnum), labelPositionAttribute.Value, true);
			}
			else
			{
				labelPosition = LabelPositionEnum.None;
			}

			XmlAttribute classAttribute = variableNode.Attributes["class"];
			ClassType cType = null;

			if (classAttribute != null)
			{
				cType = new ClassType((KBModel)this.FormDesignerPart.Model, classAttribute.Value);
			}

			string viewControlName;

			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// OnDemand filters edit the temporary variable, so the on-screen field binds to
			// TempFilterVariable; FixedPosition binds directly to FilterVariable.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				viewControlName = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.Variable(GetVariableNameFromId("TempFilterVariable"), labelPosition, Description, false, cType, true,
					InvisibleModeEnum.CollapseSpace,
					true, Description, null, props);
			}
			else
			{
				viewControlName = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.Variable(GetVariableNameFromId("FilterVariable"), labelPosition, Description, false, cType, true,
					InvisibleModeEnum.CollapseSpace,
					true, Description, null, props);
			}

			// Replacing the parent's whole inner XML discards the placeholder and anything else
			// inside that parent.
			variableNode.ParentNode.InnerXml = viewControlName;
		}

		#endregion
		#region IVariablesGenerator Members

		/// <summary>
		/// An iterator, so nothing is built until it is enumerated. FilterVariable is always
		/// produced, typed from the domain when BasedOn is a domain and from the attribute
		/// otherwise. TempFilterVariable, with the same typing, is produced only in OnDemand mode.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable filterVarXml = new Variable(varPart);

			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				filterVarXml.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				filterVarXml.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(filterVarXml, "FilterVariable");
			
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempFilterVarXml = new Variable(varPart);

				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					tempFilterVarXml.DomainBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					tempFilterVarXml.AttributeBasedOn = KBObject.Get((KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(tempFilterVarXml, "TempFilterVariable");
			}
		}

		/// <summary>
		/// Date and datetime filters prefer "TopFiltersDateFieldContainer" and fall back to
		/// "TopFiltersFieldContainer" when the template lacks it. If neither table exists, it
		/// returns null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string controlName;

			eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model)).Type;

			controlName = type == eDBType.DATE || type == eDBType.DATETIME ? "TopFiltersDateFieldContainer" : "TopFiltersFieldContainer";

			var ec = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName)); 
			return  ec ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}
		
		/// <summary>
		/// Same lookup as the top variant, using the on-demand container names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string controlName;

			eDBType type = ((ITypedObject)this.BasedOn.GetTypedObject((KBModel)this.FormDesignerPart.Model)).Type;

			controlName = type == eDBType.DATETIME || type == eDBType.DATE ? "OnDemandFiltersDateFieldContainer" : "OnDemandFiltersFieldContainer";
			
			var ec = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", controlName)); 
			return  ec ?? layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
