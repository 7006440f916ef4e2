/*
 * Defines one filter of a list in the panel designer. It computes default filter conditions and
 * condition attributes, declares the variables that hold the filter value, validates string-search
 * filters and emits the filter's SD layout XML. The parent, read as a FiltersNode, supplies a
 * VisualizationMode that steers most paths. That mode decides whether conditions use this filter's
 * own variable or the root element's SearchText variable, which layout container is copied, and
 * whether a second temporary variable is produced. Condition text is built from templates with
 * <varName> and <attName> placeholders, which are filled in afterwards.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("FieldContainer", "FilterVariable", "TempFilterVariable") are the
	/// keys later passed to GetControlNameFromId and GetVariableNameFromId. The layout and variable
	/// code below depend on these exact strings.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.NeverVisibleInRenderProperty, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Public, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, Helpers.INoSkip
	{
		/// <summary>
		/// The caption shown for the node is simply its InternalName.
		/// </summary>
		public override string InternalCaption
		{
			get { return InternalName; }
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
			set { SetPropertyValue("FilterType", value);  }
		}

		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[BaseDesignerNodeVisibleResolver("FilterType")]
		[NodePropertyDefinition(NotNull = false)]
		public AttributeReferenceList ConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The listed names match the properties GetDefaultValue reads when it builds the default
		/// condition: InternalName, BasedOn, FilterType and ConditionAttributes.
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
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Every property is visible except ConditionAttributes, which appears only for
		/// StringSearch filters.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Reports true only when a non-null default was produced. A Standard filter always yields
		/// a ConditionType object, even one wrapping a null condition. A StringSearch filter with
		/// no condition attributes yields null, and so does any other filter type. Unknown property
		/// names get no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Condition":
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
						break;
					}
				case "ConditionAttributes":
					{
						value = GetConditionAttributesDefaultValue();
						break;
					}
				default:
				{
					value = null;
					break;
				}
			}

			return value != null;
		}

		/// <summary>
		/// Starts from the BasedOn attribute, then adds string-typed attributes and
		/// attribute-loaded variables of the enclosing base-table grid. An attribute whose entity
		/// key is already present is skipped. Example: BasedOn CustomerName, with grid attributes
		/// CustomerName, CustomerCity and a numeric CustomerId, gives CustomerName, CustomerCity.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeReferenceList = new AttributeReferenceList();

			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(att));
			}

			// The grid is searched only when the filter sits directly under a FiltersNode whose
			// own parent is a BaseGridNode. Otherwise only the BasedOn attribute, if any, is
			// returned.
			if (Parent is FiltersNode && Parent.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = Parent.Parent as BaseGridNode;

				if (gridNode.GridType == GridType_Enum.WithBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
					{
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType((gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type) &&
							attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							attributeReferenceList.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}

					// Only variables based on an attribute and marked LoadFromAttribute are
					// considered. Their BasedOn key is compared against the keys already
					// collected.
					var gridVarNodes = gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute);
					foreach (IGridVariableNode var in gridVarNodes)
					{
						Jalnora.Genexus.Common.Objects.Attribute att = var.BasedOn.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) &&
							attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != var.BasedOn.ObjKey))
						{
							attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(att));
						}
					}
				}
			}

			return attributeReferenceList;
		}

		/// <summary>
		/// Builds one like-clause per condition attribute, joins the clauses with "or" and guards
		/// the whole expression with an emptiness test. Example with attributes Name (string) and
		/// Code (numeric) and a variable named Search: Name like "%" + &amp;Search + "%" or
		/// Code.ToString() like "%" + &amp;Search + "%" when not &amp;Search.IsEmpty(). With no
		/// attributes it returns null, so no default is offered.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (ConditionAttributes.ReferencedAttributes.Count <= 0)
			{
				return null;
			}

			KBModel model = FormDesignerPart.Model as Jalnora.Architecture.Common.Objects.KBModel;
			string varName;
			// The on-screen modes search with this filter's own variable. Native mode searches
			// with the single SearchText variable held by the root element.
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				varName = GetVariableNameFromId("FilterVariable");
			}
			else
			{
				varName = FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}

			List<string> conditionAttrList = new List<string>();
			foreach (var refAtt in ConditionAttributes.ReferencedAttributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = refAtt.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				{
					conditionAttrList.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
				}
				else
				{
					conditionAttrList.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
				}
			}
			return string.Join(" or ", conditionAttrList) + " when not &" + varName + ".IsEmpty()";
		}

		/// <summary>
		/// BasedOn and InternalName are read from the supplied property bag rather than from this
		/// node's properties. A condition is built only when BasedOn is an attribute and the name
		/// is non-empty. In every other case the result wraps a null condition.
		/// </summary>
		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			string condition = null;
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute &&
				!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Jalnora.Genexus.Common.Objects.Attribute att = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else
				{
					condition = GetConditionForInScreenFilter(basedOnRef, att);
				}
			}
			return new ConditionType(FormDesignerPart.KBObject, condition);
		}

		/// <summary>
		/// Native filters share the root SearchText variable. String attributes use the
		/// StringSearch template from the designer settings. Other types are matched on their
		/// ToString() text. Example for attribute Price, with SearchText resolving to Search:
		/// Price.ToString() like "%"+&amp;Search+"%" when not &amp;Search.IsEmpty().
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}

			condition = condition.Replace("<varName>", FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition;

			// String attributes take the same configured StringSearch template as native filters,
			// but they are bound to this filter's own variable.
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Two adjacent filters on the same date attribute become a range. The filter after
				// its twin gets <=, the filter before it gets >=, and a lone filter gets =.
				// Example: FromDate then ToDate, both on OrderDate. FromDate sees a matching next
				// sibling and gets >=. ToDate sees a matching previous sibling and gets <=.
				FilterNode previousNode = SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode nextNode = SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// A sibling counts only while its own Condition is still the default, so a
				// hand-edited sibling breaks the pairing. The previous sibling is tested first. In
				// a run of three such filters, the middle one therefore gets <=.
				if (previousNode != null && previousNode.BasedOn != null &&
					previousNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					previousNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)previousNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (nextNode != null && nextNode.BasedOn != null &&
					nextNode.BasedOn.BasedOn == BasedOnType.Attribute &&
					nextNode.BasedOn.ObjKey == basedOnRef.ObjKey &&
					((PropertyManager.PropertySpecDescriptor)nextNode.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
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

			// Each placeholder is replaced at every occurrence, so the variable name appears both
			// in the comparison and in the IsEmpty guard.
			condition = condition.Replace("<varName>", GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Uses the same mode-based choice as GetStringSearchConditionDefaultValue. Callers
		/// building load-event code therefore reference the same variable the condition uses.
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

		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn object must be CHARACTER,
		/// LONGVARCHAR or VARCHAR, otherwise an error positioned at this node is added and
		/// validation fails. Every other filter type passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			eDBType atype;
			switch (FilterType)
			{
				case FilterTypeEnum.StringSearch:
					atype = (BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
					if (atype != eDBType.CHARACTER && atype != eDBType.LONGVARCHAR && atype != eDBType.VARCHAR)
					{
						output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Layout is produced only for OnDemand and FixedPosition. Each of these picks its own
		/// template container from the layout. Native mode and any unrecognised mode throw instead.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			switch ((Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.OnDemand:
					{
						return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
					}
				case VisualizationModeEnum.FixedPosition:
					{
						return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
					}
				case VisualizationModeEnum.Native:
					{
						throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
					}
				default:
					{
						throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
					}
			}
		}

		/// <summary>
		/// ImportNode into a fresh XmlDocument makes a deep copy. The template table inside
		/// layoutRoot stays untouched, so every filter can copy the same container. The copy gets
		/// this filter's control name and is returned as XML text.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode clonedStepTable;
			clonedStepTable = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(clonedStepTable);
			SDLayoutHelper.SetProperty(clonedStepTable, "controlName", GetControlNameFromId("FieldContainer"));

			return clonedStepTable.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Expects the copied table to hold a data element whose attribute is
		/// "&amp;FilterVariable"; a missing element throws. Its labelPosition is parsed
		/// case-insensitively as a LabelPositionEnum name. Its class, if present, becomes the
		/// control class.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (variableNode != null)
			{
				LabelPositionEnum labelPosition = LabelPositionEnum.None;
				XmlAttribute labelPositionAux = variableNode.Attributes["labelPosition"];
				if (labelPositionAux != null)
				{
					labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAux.Value, true);
				}

				ClassType svClass = null;
				XmlAttribute classAtt = variableNode.Attributes["class"];
				if (classAtt != null)
				{
					svClass = new ClassType(FormDesignerPart.Model, classAtt.Value);
				}

				Dictionary<string, object> props = new Dictionary<string, object>();
				AddControlInfoToProperties(props);

				string variable;
				// OnDemand binds the control to TempFilterVariable, the extra variable that
				// GetVariables yields only in that mode. Other modes bind it to FilterVariable
				// directly.
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					variable = SDLayoutHelper.Variable(GetVariableNameFromId("TempFilterVariable"), labelPosition, Description, false, svClass, true,
						InvisibleModeEnum.CollapseSpace, true, Description, null, props);
				}
				else
				{
					variable = SDLayoutHelper.Variable(GetVariableNameFromId("FilterVariable"), labelPosition, Description, false, svClass, true,
						InvisibleModeEnum.CollapseSpace, true, Description, null, props);
				}

				// Replacing the parent's inner XML swaps out the placeholder element together with
				// any siblings it had inside that parent.
				variableNode.ParentNode.InnerXml = variable;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
		}

		/// <summary>
		/// This is an iterator, so the variables are created only as the result is enumerated.
		/// FilterVariable is always yielded. Any BasedOn type other than Domain is looked up as an
		/// attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable tempVar;

			tempVar = new Jalnora.Genexus.Common.Variable(varPart);
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				tempVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				tempVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			yield return new FormVariable(tempVar, "FilterVariable");

			// OnDemand mode adds TempFilterVariable with the same base as FilterVariable, giving
			// two variables instead of one.
			if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				tempVar = new Jalnora.Genexus.Common.Variable(varPart);

				if (BasedOn.BasedOn == BasedOnType.Domain)
				{
					tempVar.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				}
				else
				{
					tempVar.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				yield return new FormVariable(tempVar, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer a date-specific container. If the layout lacks it, the
		/// general TopFiltersFieldContainer is used instead, and null is returned when neither
		/// exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string topFiltersFieldContainer;
			if (BasedOn.GetTypedObject(FormDesignerPart.Model).Type == eDBType.DATE ||
				BasedOn.GetTypedObject(FormDesignerPart.Model).Type == eDBType.DATETIME)
			{
				topFiltersFieldContainer = "TopFiltersDateFieldContainer";
			}
			else
			{
				topFiltersFieldContainer = "TopFiltersFieldContainer";
			}
			XmlNode single = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", topFiltersFieldContainer));
			if (single != null)
			{
				return single;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Mirrors GetTopFieldContainerTableLayoutControlName for on-demand layouts. It falls back
		/// from OnDemandFiltersDateFieldContainer to OnDemandFiltersFieldContainer.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string onDemandfieldContainer;
			if (BasedOn.GetTypedObject(FormDesignerPart.Model).Type == eDBType.DATE ||
				BasedOn.GetTypedObject(FormDesignerPart.Model).Type == eDBType.DATETIME)
			{
				onDemandfieldContainer = "OnDemandFiltersDateFieldContainer";
			}
			else
			{
				onDemandfieldContainer = "OnDemandFiltersFieldContainer";
			}

			XmlNode single = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", onDemandfieldContainer));
			if (single != null)
			{
				return single;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		/// <summary>
		/// A fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
