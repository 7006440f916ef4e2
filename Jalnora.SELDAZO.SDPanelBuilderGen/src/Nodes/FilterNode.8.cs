/*
 * Represents one filter in a panel designer, together with its property-backed settings. It
 * computes default values for the condition attributes and the condition from the filter's BasedOn
 * reference, its filter type and the visualization mode of the parent FiltersNode. It validates
 * string-search filters and yields the filter's variables. It builds layout XML by cloning a
 * template table found in a layout document and swapping its "&FilterVariable" data element for a
 * generated variable control. Most paths read the mode from Parent as a FiltersNode, and BasedOn
 * must resolve in the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using PropertiesObject = Artech.Common.Properties.PropertiesObject;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using CommonHelpers = Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids FilterVariable and TempFilterVariable declared here are the ones resolved by
	/// GetVariableNameFromId below and used as tags by GetVariables.
	/// </summary>
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Private, "Temp_{InternalName}", true)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[NodeDefinition("Filter", false, @"LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible,
		"FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator,
		INoSkip, ISDLayoutGenerator
	{
		public override string InternalCaption => InternalName;

		#region Node Property Definitions

		[NodePropertyDefinition]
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

		[DefaultValue(FilterTypeEnum.Standard)]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Its visibility comes from IsVisibleProperty, and its default comes from
		/// GetConditionAttributesDefaultValue through GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		[NodePropertyDefinition(NotNull = false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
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

		/// <summary>
		/// Only ConditionAttributes is ever hidden, and only while FilterType is not StringSearch;
		/// every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == nameof(ConditionAttributes))
			{
				return FilterType == FilterTypeEnum.StringSearch;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. A Standard Condition always
		/// yields a ConditionType wrapper, so it reports a default even when the wrapped text is
		/// null; a StringSearch Condition with no attributes yields null and reports none.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == nameof(ConditionAttributes))
			{
				value = GetConditionAttributesDefaultValue();
			}
			else if (propertyName == nameof(Condition))
			{
				var filterType = FilterType;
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
			else
			{
				value = null;
			}

			return (value != null);
		}

		/// <summary>
		/// Starts with the BasedOn attribute, if any, then adds string-typed grid attributes and
		/// attribute-loaded grid variables, skipping duplicates by key. For example, a filter on
		/// CustomerName in a base-table grid showing CustomerName, CustomerCity and a numeric
		/// CustomerId gives [CustomerName, CustomerCity].
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList value = new AttributeReferenceList();

			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute att = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				value.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			// Outside a FiltersNode, the list holds only the BasedOn attribute, or is empty when
			// the filter is based on a domain.
			if (!(Parent is FiltersNode))
			{
				return value;
			}

			var node = Parent.Parent as BaseGridNode;
			if ((node != null) && (node.GridType == GridType_Enum.WithBaseTable))
			{
				foreach (var gridAtt in node.GridAttributes)
				{
					Attribute att = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
					if (CommonHelpers.IsStringDataType(att.Type))
					{
						// The EntityKey comparison keeps the BasedOn attribute from being added a
						// second time.
						if (value.ReferencedAttributes.All(
							refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							value.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}
				}

				// Only variables that are attribute-based and load from that attribute take part;
				// their attribute key is the one checked for duplicates.
				var variables = node.GridVariables.Where(v =>
					(v.BasedOn.BasedOn == BasedOnType.Attribute) && v.LoadFromAttribute);
				foreach (IGridVariableNode var in variables)
				{
					Attribute att =
						var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Attribute;
					if (CommonHelpers.IsStringDataType(att.Type))
					{
						if (value.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							value.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return value;
		}

		private string GetStringSearchConditionDefaultValue()
		{
			// Returns null when no attributes are set, so GetDefaultValue reports no Condition
			// default.
			if (ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = FormDesignerPart.Model;
				string varName;
				// In the native mode, every filter searches the root's shared SearchText variable;
				// the other modes use this filter's own variable.
				if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				{
					varName = GetVariableNameFromId("FilterVariable");
				}
				else
				{
					varName = FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				}

				List<string> cond = new List<string>();
				foreach (var id in ConditionAttributes.ReferencedAttributes)
				{
					Attribute att = (Attribute)id.GetKBObject(model);
					// Non-string attributes are converted with ToString() so that the like match
					// applies to them too.
					if (!CommonHelpers.IsStringDataType(att.Type))
					{
						cond.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
					}
					else
					{
						cond.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
					}
				}

				// For example, with Name (string), Code (numeric) and a variable Srch, this gives:
				// Name like "%" + &Srch + "%" or Code.ToString() like "%" + &Srch + "%" when not
				// &Srch.IsEmpty().
				return String.Join(" or ", cond) + " when not &" + varName + ".IsEmpty()";
			}
			return null;
		}

		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			object value;
			string cond = null;
			BasedOnReference basedOnRef;
			Attribute att;

			// BasedOn and InternalName are read from the supplied property bag, not from the
			// node's getters. A condition is built only for an attribute-based filter that has a
			// name.
			basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if ((basedOnRef != null) && (basedOnRef.BasedOn == BasedOnType.Attribute) &&
			    !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey);

				if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
				{
					cond = GetConditionForInScreenFilter(basedOnRef, att);
				}
				else
				{
					cond = GetConditionForNativeFilter(att);
				}
			}

			// The wrapper is created even when cond is null.
			value = new ConditionType(FormDesignerPart.KBObject, cond);

			return value;
		}

		/// <summary>
		/// A string attribute uses the StringSearch template from the designer settings; any other
		/// type falls back to a ToString() like match. Both are guarded against an empty search
		/// variable.
		/// </summary>
		private string GetConditionForNativeFilter(Attribute att)
		{
			string cond;
			if (CommonHelpers.IsStringDataType(att.Type))
			{
				cond = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
				       " when not &<varName>.IsEmpty()";
			}
			else
			{
				cond = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			// The settings template may itself contain the <varName> and <attName> placeholders,
			// so both replacements run on either branch.
			cond = cond.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			cond = cond.Replace("<attName>", att.Name);

			return cond;
		}

		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Attribute att)
		{
			string cond;
			if (CommonHelpers.IsStringDataType(att.Type))
			{
				cond = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch +
				       " when not &<varName>.IsEmpty()";
			}
			else if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATETIME))
			{
				// Adjacent filters on the same date attribute form a range. For two consecutive
				// InvoiceDate filters with default conditions, the first sees a matching next
				// sibling and gets >=, while the second sees a matching previous sibling and gets
				// <=. The previous sibling is checked first, so the middle one of three gets <=.
				FilterNode prev = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode next = SelectSingleElement("following-sibling::*[1]") as FilterNode;
				if ((prev != null) && (prev.BasedOn != null) && (prev.BasedOn.BasedOn == BasedOnType.Attribute) &&
				    (prev.BasedOn.ObjKey == basedOnRef.ObjKey) &&
				    prev.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					cond = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if ((next != null) && (next.BasedOn != null) && (next.BasedOn.BasedOn == BasedOnType.Attribute) &&
				         (next.BasedOn.ObjKey == basedOnRef.ObjKey) &&
				         next.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					cond = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				cond = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			cond = cond.Replace("<varName>", GetVariableNameFromId("FilterVariable"))
				.Replace("<attName>", att.Name);

			return cond;
		}

		/// <summary>
		/// Makes the same variable choice as the condition builders, so load logic refers to the
		/// variable the condition tests.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			var parMode = (Parent as FiltersNode).VisualizationMode;
			if (parMode != VisualizationModeEnum.Native)
			{
				return GetVariableNameFromId("FilterVariable");
			}
			return FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
		}

		#endregion

		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// LONGVARCHAR, otherwise an error naming the filter is added and validation fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				if ((type != eDBType.CHARACTER) && (type != eDBType.VARCHAR) && (type != eDBType.LONGVARCHAR))
				{
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString,
						InternalName), MessageLevel.Error,
						new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Generates the Layout for <see cref="FilterNode"/>
		/// </summary>
		/// <param name="s">Size of Layout to generate</param>
		/// <param name="layoutRoot">document root element to use to import parts of the layout from.</param>
		/// <returns>Xml to be added to template Information</returns>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Native mode has no generated layout. OnDemand and FixedPosition differ only in which
			// template table is cloned.
			VisualizationModeEnum visMode = (Parent as FiltersNode).VisualizationMode;
			switch (visMode)
			{
				case VisualizationModeEnum.Native:
					throw (new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender));
				case VisualizationModeEnum.OnDemand:
					return (GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot)));
				case VisualizationModeEnum.FixedPosition:
					return (GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot)));
				default:
					throw (new SDPanelDesignerException(Messages.SDFiltersRenderUnknown));
			}
		}

		/// <summary>
		/// ImportNode with deep = true copies the template into a new document, so the edits below
		/// leave layoutRoot untouched.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode cond;

			cond = new XmlDocument().ImportNode(fieldContainerTable, true);

			UpdateFieldContent(cond);

			SDLayoutHelper.SetProperty(cond, "controlName", GetControlNameFromId("FieldContainer"));
			return (cond.OuterXml);
		}

		/// <summary>
		/// Properties from an optional ControlInfoNode child are passed on to the generated
		/// variable control.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template must contain a data element bound to "&amp;FilterVariable", or an exception
		/// is thrown. Its labelPosition is parsed case-insensitively (PlatformDefault when absent),
		/// and its class, if any, is carried over.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode attNode;
			if (!((attNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]")) is XmlNode controlAttrNode))
			{
				throw (new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout));
			}

			LabelPositionEnum labelPositionEnum;
			XmlAttribute attr;
			if ((attr = attNode.Attributes["labelPosition"]) != null)
			{
				labelPositionEnum =
					(LabelPositionEnum) Enum.Parse(typeof(LabelPositionEnum), attr.Value, true);
			}
			else
			{
				labelPositionEnum = LabelPositionEnum.PlatformDefault;
			}

			XmlAttribute class_;
			ClassType ctClass;
			if ((class_ = attNode.Attributes["class"]) != null)
			{
				ctClass = new ClassType(FormDesignerPart.Model, class_.Value);
			}
			else
			{
				ctClass = null;
			}

			// The OnDemand mode binds the control to the temporary variable; fixed-position
			// filters bind directly to the filter variable.
			var varName = (((Parent as FiltersNode).VisualizationMode) == VisualizationModeEnum.OnDemand)
				? GetVariableNameFromId("TempFilterVariable")
				: GetVariableNameFromId("FilterVariable");
			Dictionary<string, object> properties = new Dictionary<string, object>();
			AddControlInfoToProperties(properties);

			var controlAttrValue =
				SDLayoutHelper.Variable(varName, labelPositionEnum,Description, false, ctClass, true,
					InvisibleModeEnum.CollapseSpace, true, Description, null, properties);

			// The whole content of the data element's parent is replaced, so any siblings of that
			// element inside the same parent are dropped.
			attNode.ParentNode.InnerXml = controlAttrValue;
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Always yields FilterVariable, and adds TempFilterVariable in the OnDemand mode; both are
		/// typed from the same domain or attribute. Because this is an iterator, Parent is read
		/// only once enumeration reaches the second variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}

			yield return new FormVariable(var, "FilterVariable");

			var parMode = (Parent as FiltersNode).VisualizationMode;

			if (parMode == VisualizationModeEnum.OnDemand)
			{
				Variable var2 = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
				{
					var2.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				}
				else
				{
					var2.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				}

				yield return new FormVariable(var2, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer a date-specific template table and fall back to the
		/// generic TopFiltersFieldContainer when the layout lacks one.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			string controlName = ((type == eDBType.DATE) || (type == eDBType.DATETIME))
				? "TopFiltersDateFieldContainer"
				: "TopFiltersFieldContainer";

			XmlNode xnode = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", controlName));
			if (xnode != null)
			{
				return xnode;
			}

			return layoutRoot.SelectSingleNode(@".//table[@controlName=""TopFiltersFieldContainer""]");
		}

		/// <summary>
		/// Follows the same date-first lookup with fallback, using the on-demand table names.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType type = BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
			string controlName = ((type == eDBType.DATE) || (type == eDBType.DATETIME))
				? "OnDemandFiltersDateFieldContainer"
				: "OnDemandFiltersFieldContainer";

			XmlNode xnode = layoutRoot.SelectSingleNode(String.Format(@".//table[@controlName=""{0}""]", controlName));
			if (xnode != null)
			{
				return xnode;
			}

			return layoutRoot.SelectSingleNode(@".//table[@controlName=""OnDemandFiltersFieldContainer""]");
		}

		#endregion

		public override int GetHelpPageId() => 20008;
	}
}
