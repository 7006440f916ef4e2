/*
 * Represents one filter in a panel designer. It stores the filter's properties and supplies
 * default values for the search attributes and the condition expression. It also validates
 * string-search filters, declares the filter variables and produces layout XML for the filter
 * field. Most behaviour depends on the parent FiltersNode's VisualizationMode: Native mode binds
 * conditions to the root element's SearchText variable, and the other modes bind them to this
 * node's FilterVariable. Methods cast Parent to FiltersNode and dereference the result, so a
 * parent of any other type makes them throw.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These declare two variables and one control whose names are templates built from
	/// InternalName. GetVariables, the condition builders and the layout code look them up through
	/// the ids "FilterVariable", "TempFilterVariable" and "FieldContainer".
	/// </summary>
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Internal, "Temp_{InternalName}", true)]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.EndUserOnly, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.Internal, "{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, Helpers.INoSkip, ISDLayoutGenerator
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
		/// Shown only for StringSearch filters (see IsVisibleProperty); its default comes from
		/// GetConditionAttributesDefaultValue.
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
		/// The default depends on FilterType: StringSearch builds an or-joined like expression, and
		/// Standard builds a comparison against the filter variable.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get { return GetPropertyValue<ConditionType>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}


		/// <summary>
		/// Only ConditionAttributes is ever hidden. Any other property name returns true, and
		/// ConditionAttributes is visible only while FilterType is StringSearch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			return propertyName != "ConditionAttributes" || this.FilterType == FilterTypeEnum.StringSearch;
		}

		/// <summary>
		/// Returns true only when a default was produced. ConditionAttributes always gets a list,
		/// even an empty one. Condition gets nothing for filter types other than StringSearch and
		/// Standard, or for a string search with no attributes. Standard always yields a
		/// ConditionType object, though its text may be null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			
			if (propertyName == "ConditionAttributes")
			{
				value = GetConditionAttributesDefaultValue();
			}
			else if (propertyName == "Condition")
			{
				FilterTypeEnum filterType = this.FilterType;

				if (filterType == FilterTypeEnum.StringSearch)
					value = GetStringSearchConditionDefaultValue();
				else if (filterType == FilterTypeEnum.Standard)
				{
					value = GetStandardConditionDefaultValue(properties);
				}
			}

			return value != null;
		}

		/// <summary>
		/// Builds the list in order: the BasedOn attribute first when the filter is
		/// attribute-based, then string attributes from the enclosing grid. Grid attributes are
		/// added only for WithBaseTable or default grid types, and grid variables only when they
		/// load from an attribute. Example: a filter on CustomerName inside a grid showing
		/// CustomerName and CustomerCity yields CustomerName, CustomerCity.
		/// </summary>
		private object GetConditionAttributesDefaultValue()
		{
			AttributeReferenceList attributeReferenceList = new AttributeReferenceList();

			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Genexus.Common.Objects.Attribute baseAtt = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(baseAtt));
			}

			if (this.Parent is FiltersNode && this.Parent.Parent is BaseGridNode)
			{
				BaseGridNode gridNode = this.Parent.Parent as BaseGridNode;

				if (gridNode.GridType == GridType_Enum.WithBaseTable || gridNode.GridType == default(GridType_Enum))
				{
					foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
					{
						Genexus.Common.Objects.Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
						if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						{
							// Comparing entity keys keeps an attribute already in the list, such
							// as the BasedOn attribute, from being added twice.
							if (attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
								attributeReferenceList.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}
				}

				foreach (IGridVariableNode v in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
				{
					Genexus.Common.Objects.Attribute att = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						if (attributeReferenceList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
							attributeReferenceList.ReferencedAttributes.Add(new KBObjectReference(att));
					}
				}
			}

			return attributeReferenceList;
		}

		/// <summary>
		/// Example: with attributes CustomerName (string) and CustomerId (numeric) and variable
		/// SearchText, the result is CustomerName like "%" + &amp;SearchText + "%" or
		/// CustomerId.ToString() like "%" + &amp;SearchText + "%" when not
		/// &amp;SearchText.IsEmpty(). Returns null when the list is empty.
		/// </summary>
		private string GetStringSearchConditionDefaultValue()
		{
			if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel kbModel = (KBModel)this.FormDesignerPart.Model;
				string varName;
				// Uses the same choice as GetVariableNameForLoadEvent: Native filters search
				// through the root's shared SearchText variable, and other modes use this node's
				// own variable.
				if ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native)
					varName = (string)GetVariableNameFromId("FilterVariable");
				else
					varName = (string)((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");

				List<string> searchStringList = new List<string>();

				foreach (KBObjectReference reference in this.ConditionAttributes.ReferencedAttributes)
				{
					Genexus.Common.Objects.Attribute att;

					att = (Genexus.Common.Objects.Attribute)reference.GetKBObject(kbModel);
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
						searchStringList.Add(att.Name + " like \"%\" + &" + varName.ToString() + " + \"%\"");
					else
						searchStringList.Add(att.Name + ".ToString() like \"%\" + &" + varName.ToString() + " + \"%\"");
				}

				return string.Join(" or ", searchStringList) + " when not &" + varName.ToString() + ".IsEmpty()";
			}

			return null;
		}


		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag, not from this node. When
		/// the filter is not attribute-based or has no InternalName, it returns a ConditionType
		/// with a null condition.
		/// </summary>
		private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOnRef;
			Jalnora.Genexus.Common.Objects.Attribute att;

			basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if ((basedOnRef == null) || (basedOnRef.BasedOn != BasedOnType.Attribute) || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, null);
			}
			else
			{
				att = (Genexus.Common.Objects.Attribute)this.FormDesignerPart.Model.Get(basedOnRef.ObjKey);

				string condition = null;
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
					condition = GetConditionForNativeFilter(att);
				else
					condition = GetConditionForInScreenFilter(basedOnRef, att);
				value = new ConditionType(this.FormDesignerPart.KBObject, condition);
			}
			
			return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings, and other
		/// types fall back to a ToString() like match. The &lt;varName&gt; and &lt;attName&gt;
		/// placeholders in either text are then replaced by the root SearchText variable and the
		/// attribute name.
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
				condition = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			else
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";

			condition = condition.Replace("<varName>", ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);

			return condition;
		}

		/// <summary>
		/// Dates pair adjacent filters into a range. If the immediately preceding sibling filters
		/// the same attribute with an untouched default Condition, this filter becomes the upper
		/// bound. Failing that, if the following sibling does, it becomes the lower bound. Example:
		/// two consecutive OrderDate filters give OrderDate &gt;= &amp;First on the first and
		/// OrderDate &lt;= &amp;Second on the second. Every other case, including non-date types,
		/// uses equality.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = "";
			FilterNode prevFilterNode;
			FilterNode nextFilterNode;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if ((att.Type == Jalnora.Genexus.Common.eDBType.DATE) || (att.Type == Jalnora.Genexus.Common.eDBType.DATETIME))
			{
				prevFilterNode = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				nextFilterNode = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				if ((prevFilterNode != null) && (prevFilterNode.BasedOn != null) && (prevFilterNode.BasedOn.BasedOn == BasedOnType.Attribute) &&
					prevFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey && (prevFilterNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue))
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				else if ((nextFilterNode != null) && (nextFilterNode.BasedOn != null) && (nextFilterNode.BasedOn.BasedOn == BasedOnType.Attribute) &&
					nextFilterNode.BasedOn.ObjKey == basedOnRef.ObjKey && (nextFilterNode.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue))
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				else
					condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			// Placeholders are filled only after the template is chosen, so settings templates
			// with <varName> or <attName> get the same substitution.
			condition = condition.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);
			
			return condition;
		}

		/// <summary>
		/// Gives the variable that receives the search text for this filter, using the same mode
		/// rule as the condition builders.
		/// </summary>
		internal string GetVariableNameForLoadEvent()
		{
			VisualizationModeEnum renderMode = (this.Parent as FiltersNode).VisualizationMode;

			if (renderMode != VisualizationModeEnum.Native)
				return (string)GetVariableNameFromId("FilterVariable");
			else
				return ((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("SearchText");
		}


		/// <summary>
		/// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
		/// VARCHAR_UTF16; otherwise an error positioned at this node is added and validation fails.
		/// All other filter types pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = ((Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
				if ((type != eDBType.CHARACTER) && (type != eDBType.VARCHAR) && (type != eDBType.VARCHAR_UTF16))
				{
					output.Add(new OutputError(string.Format(Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Native filters have no layout of their own, so asking for one throws. OnDemand and
		/// FixedPosition each pick their own container template, and any other mode throws.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			VisualizationModeEnum renderMode = (this.Parent as FiltersNode).VisualizationMode;

			if (renderMode == VisualizationModeEnum.Native)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);	
			}
			else if (renderMode == VisualizationModeEnum.OnDemand)
			{
				XmlNode fieldContainerTable = this.GetOnDemandFieldContainerTableLayoutControlName(layoutRoot);
				return GetLayoutForOnScreenFilter(fieldContainerTable);
			}
			else if (renderMode == VisualizationModeEnum.FixedPosition)
			{
				XmlNode fieldContainerTable = this.GetTopFieldContainerTableLayoutControlName(layoutRoot);
				return GetLayoutForOnScreenFilter(fieldContainerTable);
			}
			else
				throw new SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
		}

		/// <summary>
		/// ImportNode into a new XmlDocument makes a deep copy, so UpdateFieldContent and the
		/// controlName change never alter the caller's layoutRoot template.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode layout = null;
			layout = new XmlDocument().ImportNode(fieldContainerTable, true);
			UpdateFieldContent(layout);
			SDLayoutHelper.SetProperty(layout, "controlName", this.GetControlNameFromId("FieldContainer"));
			return layout.OuterXml;
		}


		/// <summary>
		/// Control-specific properties come from an optional ControlInfoNode child; without one the
		/// dictionary stays empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfo = base.GetChildByType<ControlInfoNode>();

			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}


		/// <summary>
		/// The template marks the field slot with a data element whose attribute is
		/// "&amp;FilterVariable". Its labelPosition (parsed case-insensitively, defaulting to
		/// PlatformDefault) and class are carried over into the generated variable XML. A template
		/// without that marker throws.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode fieldNode;
			LabelPositionEnum labelPosition;
			XmlAttribute labelPositionAtt;
			ClassType guiClass;
			XmlAttribute guiClassAtt;
			Dictionary<string, object> props;
			string mergedXml;

			fieldNode = (XmlNode)tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			if (fieldNode != null)
			{
				labelPosition = LabelPositionEnum.PlatformDefault;
				labelPositionAtt = (XmlAttribute)fieldNode.Attributes["labelPosition"];

				if (labelPositionAtt != null)
					labelPosition = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), labelPositionAtt.Value, true);

				guiClassAtt = (XmlAttribute)fieldNode.Attributes["class"];

				if (guiClassAtt != null)
					guiClass = new ClassType(this.FormDesignerPart.Model, guiClassAtt.Value);
				else
					guiClass = null;

				props = new Dictionary<string, object>();
				AddControlInfoToProperties(props);

				// OnDemand filters bind the visible field to TempFilterVariable, while other modes
				// bind the field directly to FilterVariable.
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
					mergedXml = SDLayoutHelper.Variable(GetVariableNameFromId("TempFilterVariable"), labelPosition, this.Description, false, guiClass, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
				else
					mergedXml = SDLayoutHelper.Variable(GetVariableNameFromId("FilterVariable"), labelPosition, this.Description, false, guiClass, true, InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);

				// Assigning InnerXml on the parent replaces all of the parent's children, not only
				// the marker element.
				fieldNode.ParentNode.InnerXml = mergedXml;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
		}

		/// <summary>
		/// Iterator, so nothing runs until enumerated. FilterVariable is always yielded;
		/// TempFilterVariable is yielded only in OnDemand mode. Each is typed from BasedOn, as a
		/// domain when BasedOn is a domain and otherwise as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
			
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				variable.AttributeBasedOn = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			yield return new FormVariable(variable, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Jalnora.Genexus.Common.Variable tempVariable = new Jalnora.Genexus.Common.Variable(varPart);

				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					tempVariable.DomainBasedOn = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					tempVariable.AttributeBasedOn = this.FormDesignerPart.Model.Get(this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(tempVariable, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATE and DATETIME filters prefer a date-specific container and fall back to the generic
		/// top container when the layout lacks one. The result is null if neither table exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType = ((Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;

			string tableName;
			if(attType == eDBType.DATE|| attType == eDBType.DATETIME)
				tableName  = "TopFiltersDateFieldContainer";
			else
				tableName  = "TopFiltersFieldContainer";

			var fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));

			if (fieldContainerTable != null)
				return fieldContainerTable;
			else
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
			
		}

		/// <summary>
		/// Same rule as the top-filter lookup, applied to the on-demand container tables.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			eDBType attType = ((Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;

			string tableName;
			if (attType == eDBType.DATE || attType == eDBType.DATETIME)
				tableName = "OnDemandFiltersDateFieldContainer";
			else
				tableName = "OnDemandFiltersFieldContainer";

			var fieldContainerTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", tableName));

			if (fieldContainerTable != null)
				return fieldContainerTable;
			else
				return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}

}
