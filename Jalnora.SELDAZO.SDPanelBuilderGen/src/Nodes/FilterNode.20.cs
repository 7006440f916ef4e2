/*
 * Defines one filter of a grid's filter group in the panel designer. It fills in default values
 * for the condition attributes and the condition expression, and it checks that string-search
 * filters are based on a character type. It also declares the session variables that back the
 * filter and builds layout XML from a template's field-container table. Almost every step reads
 * the parent FiltersNode's VisualizationMode, so the parent must be a FiltersNode. Native mode
 * filters on the root element's shared SearchText variable; OnDemand and FixedPosition filter on
 * this node's own FilterVariable, and OnDemand also edits through TempFilterVariable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;

using LanviRa.Resources;

using Artech.Common.Diagnostics;
using Artech.Common.Location;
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

using TypeHelpers = Jalnora.SELDAZO.Common.Helpers.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these attributes ("FilterVariable", "TempFilterVariable",
	/// "FieldContainer") are the keys that GetVariableNameFromId and GetControlNameFromId look up
	/// further down.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof (Icons), InternalNameVisible =  true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Session, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.TableFormControl, ControlVisibilityType_Enum.MobileFieldContainer, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Session, "{InternalName}", true)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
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

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set	{ SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and visibility from IsVisibleProperty; the
		/// resolver string names the property the default is tied to.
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
		/// The resolver string lists the properties this default is computed from: InternalName,
		/// BasedOn, FilterType and ConditionAttributes.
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
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property stays visible except ConditionAttributes, which is shown only for
			// StringSearch filters.
			return propertyName != "ConditionAttributes" || FilterType == FilterTypeEnum.StringSearch;
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a non-null default was built. A Standard filter always yields
			// a ConditionType object, even one with null text, so it reports true. A StringSearch
			// filter with no attributes yields null and reports false.
			if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				switch (FilterType)
				{
					case FilterTypeEnum.Standard:
						value = GetStandardConditionDefaultValue(properties);
						break;
					case FilterTypeEnum.StringSearch:
						value = GetStringSearchConditionDefaultValue();
						break;
					default:
						value = null;
						break;
				}
			}
			else
			{
				value = null;
			}
			return value != null;
		}

		private object GetConditionAttributesDefaultValue()
		{
			// Starts with the filter's own attribute when BasedOn is an attribute. Under a
			// FiltersNode whose parent is a grid with or without a base table, it then adds
			// string-typed grid attributes and string-typed grid variables loaded from an
			// attribute. Example: BasedOn Name, with grid attributes Name, City (string) and Id
			// (numeric), gives Name and City.
			AttributeReferenceList att = new AttributeReferenceList();
			if (BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Genexus.Common.Objects.Attribute basedOnAtt = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				att.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
			}
			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode baseGrid = this.Parent.Parent as BaseGridNode;
				if (baseGrid.GridType == GridType_Enum.WithBaseTable || baseGrid.GridType == GridType_Enum.WithoutBaseTable)
				{
					foreach (IGridAttributeNode gridAtt in baseGrid.GridAttributes)
					{
						Genexus.Common.Objects.Attribute attribute = gridAtt.Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
						if (!TypeHelpers.IsStringDataType(attribute.Type))
						{
							continue;
						}
						// All(...) is true when no reference in the list has this key yet, so the
						// negation skips attributes that are already present and keeps the list
						// free of duplicates.
						if (!att.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							continue;
						}
						att.ReferencedAttributes.Add(gridAtt.Attribute);
					}
					// Only variables based on an attribute and flagged LoadFromAttribute count,
					// and they are matched by the attribute key from BasedOn.
					foreach (IGridVariableNode gridVar in baseGrid.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Genexus.Common.Objects.Attribute attribute = gridVar.BasedOn.GetTypedObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
						if (TypeHelpers.IsStringDataType(attribute.Type))
						{
							if (att.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
							{
								att.ReferencedAttributes.Add(new KBObjectReference(attribute));
							}
						}
					}
				}
			}

			return att;
		}

		private string GetStringSearchConditionDefaultValue()
		{
            // Builds one like-clause per attribute and joins them with " or ", guarded by an
            // emptiness check. Example with Name (string), Code (numeric) and variable S: Name
            // like "%" + &S + "%" or Code.ToString() like "%" + &S + "%" when not &S.IsEmpty(). An
            // empty list returns null.
            if (ConditionAttributes.ReferencedAttributes.Count > 0)
            {
				KBModel model = FormDesignerPart.Model;
				string search;
				// Native filters share the root element's SearchText variable; any other mode
				// searches on this filter's own variable.
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					search = (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				}
				else
				{
					search = (string)this.GetVariableNameFromId("FilterVariable");
				}
                List<string> conditions = new List<string>();
                foreach (KBObjectReference attRef in ConditionAttributes.ReferencedAttributes)
                {
					Genexus.Common.Objects.Attribute att = (Genexus.Common.Objects.Attribute)attRef.GetKBObject(model);
                    if (TypeHelpers.IsStringDataType(att.Type))
                    {
                        conditions.Add(att.Name + " like \"%\" + &" + search + " + \"%\"");
                    }
                    else
                    {
                        conditions.Add(att.Name + ".ToString() like \"%\" + &" + search + " + \"%\"");
                    }
                }
                return string.Join(" or ", conditions) + " when not &" + search + ".IsEmpty()";
            }
            return null;
		}

		private object GetStandardConditionDefaultValue(IPropertyBag properties)
		{
			ConditionType condition;
			// BasedOn and InternalName are read from the property bag passed in, not from this
			// node's properties. Without an attribute-based BasedOn and a non-empty name, the
			// condition keeps null text.
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && !string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Genexus.Common.Objects.Attribute att = (Genexus.Common.Objects.Attribute) Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
				string val;
				if ((Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					val = GetConditionForNativeFilter(att);
				}
				else
				{
					val = GetConditionForInScreenFilter(basedOn, att);
				}
				condition = new ConditionType(FormDesignerPart.KBObject, val);
			}
			else
			{
				condition = new ConditionType(FormDesignerPart.KBObject, (string)null);
			}

			return condition;
		}

		private string GetConditionForNativeFilter(Genexus.Common.Objects.Attribute att)
		{
			string condition;
			if (TypeHelpers.IsStringDataType(att.Type))
			{
				// For string types, the StringSearch template from the designer settings is used,
				// and its <varName> and <attName> placeholders are filled in below. For other
				// types, the attribute is converted with ToString so that like can be applied.
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			// In Native mode the placeholders take the root SearchText variable, not this filter's
			// variable.
			condition = condition.Replace("<varName>", (string)FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Genexus.Common.Objects.Attribute att)
		{
			string condition;
			if (TypeHelpers.IsStringDataType(att.Type))
			{
				condition = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// Two adjacent filters on the same date attribute form a range, but a neighbour
				// counts only while its Condition is still the default. Example with two OrderDate
				// filters: the first sees a matching following sibling and gets >=, and the second
				// sees a matching preceding sibling and gets <=. The preceding sibling is checked
				// first, so the middle filter of three gets <=.
				FilterNode preceding = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode following = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				if (preceding != null && preceding.BasedOn != null && preceding.BasedOn.BasedOn == BasedOnType.Attribute &&
					preceding.BasedOn.ObjKey == basedOnRef.ObjKey && preceding.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (following != null && following.BasedOn != null && following.BasedOn.BasedOn == BasedOnType.Attribute &&
					following.BasedOn.ObjKey == basedOnRef.ObjKey && following.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					// A lone date filter, or one whose neighbours have edited conditions, falls
					// back to equality.
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			// In-screen conditions always compare against this node's FilterVariable, including in
			// OnDemand mode.
			condition = condition.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		internal string GetVariableNameForLoadEvent()
		{
			string varToLoad;
			// Chooses the variable by the same rule as the conditions, so the loaded value lands
			// in the variable the condition reads.
			if ((Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
			{
				varToLoad = (string)this.GetVariableNameFromId("FilterVariable");
			}
			else
			{
				varToLoad = (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
			}
			return varToLoad;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only StringSearch filters are checked; every other filter type passes.
			if (FilterType != FilterTypeEnum.StringSearch)
			{
				return true;
			}

			eDBType attType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			// Accepts only CHARACTER, VARCHAR and LONGVARCHAR; any other type adds an error
			// positioned on this node and returns false.
			if (attType == eDBType.CHARACTER || attType == eDBType.VARCHAR || attType == eDBType.LONGVARCHAR)
			{
				return true;
			}

			output.Add(new OutputError(string.Format((string)LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, InternalName), MessageLevel.Error, new IPosition[]
			{
				new FormDesignerPosition(this)
			}));

			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string retVal;
			// Native filters have no layout and throw. OnDemand and FixedPosition take different
			// template tables, and any other mode throws.
			switch ((this.Parent as FiltersNode).VisualizationMode)
			{
				case VisualizationModeEnum.Native:
					throw new SDPanelDesignerException((string)LanviRa.Resources.Messages.SDLayoutCannotBeGeneratedForNativeRender);
				case VisualizationModeEnum.OnDemand:
					retVal = GetLayoutForOnScreenFilter(this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
					break;
				case VisualizationModeEnum.FixedPosition:
					retVal = GetLayoutForOnScreenFilter(this.GetTopFieldContainerTableLayoutControlName(layoutRoot));
					break;
				default:
					throw new SDPanelDesignerException((string)LanviRa.Resources.Messages.SDFiltersRenderUnknown);
			}
			return retVal;
		}

		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			// Importing a deep copy into a new document leaves the template tree under layoutRoot
			// unchanged while the copy is rewritten and renamed to this node's FieldContainer
			// control.
			XmlNode auxNode = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(auxNode);
			SDLayoutHelper.SetProperty(auxNode, "controlName", this.GetControlNameFromId("FieldContainer"));
			return auxNode.OuterXml;
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; when present, it adds its control properties
			// to the dictionary given to the variable layout.
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// The template must contain a data element bound to "&FilterVariable"; without one,
			// this throws.
			XmlNode fieldContent = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
			if (fieldContent == null)
			{
				throw new SDPanelDesignerException((string)LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}
			XmlAttribute labelPosition = fieldContent.Attributes["labelPosition"];
			LabelPositionEnum labelPos;
			if (labelPosition != null)
			{
				// The labelPosition value is parsed case-insensitively, and a value that names no
				// enum member makes Enum.Parse throw.
				labelPos = (LabelPositionEnum) Enum.Parse(typeof(LabelPositionEnum), labelPosition.Value, true);
			}
			else
			{
				labelPos = LabelPositionEnum.PlatformDefault;
			}
			ClassType classType = null;
			XmlAttribute className = fieldContent.Attributes["class"];
			if (className != null)
			{
				classType = new ClassType(FormDesignerPart.Model, className.Value);
			}
			Dictionary<string,object> properties = new Dictionary<string, object>();
			AddControlInfoToProperties(properties);
			string variableName;
			// OnDemand filters show the temporary variable in the field, while FixedPosition
			// filters show the filter variable directly.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				variableName = (string)this.GetVariableNameFromId("TempFilterVariable");
			}
			else
			{
				variableName = (string)this.GetVariableNameFromId("FilterVariable");
			}
			string forVariablesLayout = SDLayoutHelper.Variable(variableName, labelPos, Description, false, classType, true, InvisibleModeEnum.CollapseSpace, true, Description, null, properties);
			// Replaces the whole inner XML of the data element's parent, so any other children of
			// that parent are dropped too.
			fieldContent.ParentNode.InnerXml = forVariablesLayout;
		}

		/// <summary>
		/// This is an iterator, so the variables are built and the parent's mode is read only when
		/// the caller enumerates the result. Each variable takes its type from a domain, or, for
		/// any other BasedOn kind, from an attribute looked up by ObjKey.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			switch (this.BasedOn.BasedOn)
			{
				case BasedOnType.Domain:
					var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
					break;
				default:
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
					break;
			}
			yield return new FormVariable(var, "FilterVariable");
			// OnDemand mode adds a second variable of the same type, identified as
			// TempFilterVariable.
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				var = new Variable(varPart);
				switch (this.BasedOn.BasedOn)
				{
					case BasedOnType.Domain:
						var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
						break;
					default:
						var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
						break;
				}
				yield return new FormVariable(var, "TempFilterVariable");
			}
		}

		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string table;
			// Date and datetime filters look for a dedicated date container first. If the template
			// lacks it, they use the general TopFiltersFieldContainer, and if that is missing as
			// well, the result is null.
			switch (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					table = "TopFiltersDateFieldContainer";
					break;
				default:
					table = "TopFiltersFieldContainer";
					break;
			}
			XmlNode retVal = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", table));
			if (retVal != null)
			{
				return retVal;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string table;
			// Follows the same selection and fallback as the top container, but among the OnDemand
			// container tables.
			switch (this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type)
			{
				case eDBType.DATE:
				case eDBType.DATETIME:
					table = "OnDemandFiltersDateFieldContainer";
					break;
				default:
					table = "OnDemandFiltersFieldContainer";
					break;
			}
			XmlNode retVal = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", table));
			if (retVal != null)
			{
				return retVal;
			}
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}

	}

}
