/*
 * Describes a filter node in an SD panel designer. It exposes the filter's properties and computes
 * default filter conditions as expression strings. It also declares the variables the filter
 * needs, validates string-search filters and produces the filter's layout XML. Most behaviour
 * depends on the parent FiltersNode's VisualizationMode. Native mode binds conditions to the root
 * element's SearchText variable and cannot produce a layout. OnDemand and FixedPosition bind to
 * the node's own FilterVariable and clone a field-container template from the layout. OnDemand
 * also adds a TempFilterVariable, which the layout binds in place of FilterVariable.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These attributes declare the ids "TempFilterVariable", "FilterVariable" and "FieldContainer"
	/// that GetVariableNameFromId and GetControlNameFromId resolve below, each with a name template
	/// containing InternalName.
	/// </summary>
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TempFilterVariable", VariableVisibilityType_Enum.Public, "Temp_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FilterVariable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("FieldContainer", ControlType_Enum.FieldContainer, ControlVisibilityType_Enum.ClientCreate, "FilterContainer_{InternalName}", false)]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue,
							INodeIsVisibleProperty, IVariablesGenerator,
																INoSkip, ISDLayoutGenerator					
	{
		public override string InternalCaption
		{
		get { return InternalName; }
		}

		[NodePropertyDefinition()]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(FilterTypeEnum.Standard)]
		public FilterTypeEnum FilterType
		{
			get { return this.GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { this.SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// Its default comes from GetConditionAttributesDefaultValue through GetDefaultValue.
		/// IsVisibleProperty shows it only for StringSearch filters.
		/// </summary>
		[NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName"),
		BaseDesignerNodeVisibleResolver("FilterType")]
		public AttributeReferenceList ConditionAttributes
		{
			get { return this.GetPropertyValue<AttributeReferenceList>("ConditionAttributes"); }
			set { this.SetPropertyValue("ConditionAttributes", value); }
		}

		/// <summary>
		/// The default is produced by GetDefaultValue, whose computation reads the properties
		/// listed in the resolver: InternalName, BasedOn, FilterType and ConditionAttributes.
		/// </summary>
		[NodePropertyDefinition(NotNull = false), BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionType Condition
		{
			get { return this.GetPropertyValue<ConditionType>("Condition"); }
			set { this.SetPropertyValue("Condition", value); }
		}

        [Category("Form"), DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }


        /// <summary>
        /// Every property is visible except ConditionAttributes, which is visible only when
        /// FilterType is StringSearch.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return (propertyName != "ConditionAttributes" || this.FilterType == FilterTypeEnum.StringSearch);
        }

        /// <summary>
        /// Only Condition and ConditionAttributes get computed defaults. Condition is chosen by
        /// FilterType, and a FilterType other than these two leaves value null. The result is false
        /// whenever no value was produced, for example a StringSearch filter with no condition
        /// attributes.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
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
			{
				value = GetConditionAttributesDefaultValue();
			}
			return value != null;
		}

        /// <summary>
        /// Builds the attribute list for a string search. It starts with the BasedOn attribute when
        /// the filter is based on an attribute. When the grandparent grid uses a base table, or has
        /// the default grid type, it then adds string-typed grid attributes and string-typed
        /// attribute-loaded grid variables, skipping EntityKeys already present. Example: BasedOn
        /// CustomerName, grid with CustomerName, CustomerCity (string) and CustomerId (numeric)
        /// gives CustomerName, CustomerCity.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attributes = new AttributeReferenceList();
            if (this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute basedOnAtt = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
                attributes.ReferencedAttributes.Add(new KBObjectReference(basedOnAtt));
            }
            BaseGridNode gridParent = null;
            // The grid is looked up only through a FiltersNode parent. Any other parent leaves
            // gridParent null and the list holds at most the BasedOn attribute.
            if (this.Parent is FiltersNode)
            {
                gridParent = this.Parent.Parent as BaseGridNode;
            }
            if (gridParent != null)
            {
                // An unset grid type, default(GridType_Enum), is handled the same as
                // WithBaseTable.
                if (gridParent.GridType == GridType_Enum.WithBaseTable || gridParent.GridType == default(GridType_Enum))
                {
                    //Attributes
                    foreach (IGridAttributeNode gridAtt in gridParent.GridAttributes)
                    {
                        Attribute att = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        {
                            //match the filter with all the attributes that have in the GRID
                            if (attributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
                            {
                                attributes.ReferencedAttributes.Add(gridAtt.Attribute);
                            }
                        }
                    }
                    //Variables
                    foreach(IGridVariableNode gridVar in gridParent.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
                    {
                        Attribute att = gridVar.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
                        {
                            //match the filter with all the attributes that have in the GRID
                            if (attributes.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridVar.BasedOn.ObjKey))
                            {
                                attributes.ReferencedAttributes.Add(new KBObjectReference(att));
                            }
                        }
                    }
                }
            }
            return attributes;
        }

        /// <summary>
        /// Joins one like-clause per condition attribute with " or " and appends a single emptiness
        /// guard. Example with Name (string), Code (numeric) and variable Search: Name like "%" +
        /// &amp;Search + "%" or Code.ToString() like "%" + &amp;Search + "%" when not
        /// &amp;Search.IsEmpty(). An empty list returns null, so GetDefaultValue reports no
        /// default.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
		{
            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
			{
				KBModel model = (KBModel)this.FormDesignerPart.Model;
				// Native mode searches with the root element's SearchText variable, and other
				// modes use this node's own FilterVariable. GetVariableNameForLoadEvent makes the
				// same choice.
				string varName = ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native) ? this.GetVariableNameFromId("FilterVariable") : this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
				List<string> conditions = new List<string>();
				foreach (Attribute att in this.ConditionAttributes.ReferencedAttributes.Select(r => r.GetKBObject(model)))
				{
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
					{
						conditions.Add(att.Name + " like \"%\" + &" + varName + " + \"%\"");
					}
					else
					{
						conditions.Add(att.Name + ".ToString() like \"%\" + &" + varName + " + \"%\"");
					}
				}
				return String.Join(" or ", conditions) + " when not &" + varName + ".IsEmpty()";
			}
			return null;
		}

		/// <summary>
		/// Reads BasedOn and InternalName from the supplied property bag rather than from the node.
		/// A condition is built only for an attribute-based, named filter. Otherwise a
		/// ConditionType with null text is returned, so a Standard filter always yields a non-null
		/// default.
		/// </summary>
		private object GetStandardConditionDefaultValue(Jalnora.Common.Properties.IPropertyBag properties)
		{
			object value = null;
			string condition = null;
			BasedOnReference refAttribute = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (refAttribute != null && refAttribute.BasedOn == BasedOnType.Attribute && !String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, refAttribute.ObjKey);
				if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
				{
					condition = GetConditionForNativeFilter(att);
				}
				else 
				{
					condition = GetConditionForInScreenFilter(refAttribute, att);
				}
				value = new ConditionType(this.FormDesignerPart.KBObject, condition);
			}
			else
			{
				value = new ConditionType(this.FormDesignerPart.KBObject, null);
			}
			return value;
		}

		/// <summary>
		/// String attributes use the StringSearch template from the designer settings, and other
		/// types match on their ToString() text. The &lt;varName&gt; and &lt;attName&gt;
		/// placeholders are then substituted with the root SearchText variable and the attribute
		/// name.
		/// </summary>
		private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = null;
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else
			{
				condition = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
			}
			condition = condition.Replace("<varName>", this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

		/// <summary>
		/// The default is equality. String types use the settings template, while numeric and
		/// datetime types may form a range with an adjacent sibling filter on the same attribute
		/// whose Condition is still the default. Example: two consecutive filters on OrderDate. The
		/// first finds its match as the following sibling and gets &gt;=. The second finds its
		/// match as the preceding sibling and gets &lt;=.
		/// </summary>
		private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string condition = null;
			condition = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				condition = this.FormDesignerPart.GetSettingsProperties<Settings.SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.NUMERIC || att.Type == eDBType.DATETIME)
			{
				FilterNode startValueFilter = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode endValueFilter = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;
				// The preceding sibling is checked first. A node matching on both sides therefore
				// becomes the upper bound (<=).
				if (startValueFilter != null && startValueFilter.BasedOn != null && startValueFilter.BasedOn.BasedOn == BasedOnType.Attribute && startValueFilter.BasedOn.ObjKey == basedOnRef.ObjKey && startValueFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				else if (endValueFilter != null && endValueFilter.BasedOn != null && endValueFilter.BasedOn.BasedOn == BasedOnType.Attribute && endValueFilter.BasedOn.ObjKey == basedOnRef.ObjKey && endValueFilter.Attributes.GetPropertyDescriptor("Condition").IsDefaultValue)
				{
					condition = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
			}
			// Placeholders are replaced with this node's FilterVariable and the attribute name,
			// after the template was chosen.
			condition = condition.Replace("<varName>", this.GetVariableNameFromId("FilterVariable"));
			condition = condition.Replace("<attName>", att.Name);
			return condition;
		}

        /// <summary>
        /// Gives the variable the filter reads, using the same Native/non-Native choice as the
        /// condition defaults.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            return ((this.Parent as FiltersNode).VisualizationMode != VisualizationModeEnum.Native) ? this.GetVariableNameFromId("FilterVariable") : this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }

        /// <summary>
        /// Only StringSearch filters are checked. The BasedOn type must be CHARACTER, VARCHAR or
        /// LONGVARCHAR, otherwise an error positioned at this node is added and validation fails.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (this.FilterType == FilterTypeEnum.StringSearch)
			{
				eDBType type = ((ITypedObject)(BasedOn.GetTypedObject(this.FormDesignerPart.Model))).Type;
				if (type != eDBType.CHARACTER && type != eDBType.VARCHAR && type != eDBType.LONGVARCHAR)
				{
					output.Add(new OutputError(Messages.FilterValidationStringSearchMustBeString.Format(this.InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Native filters cannot be laid out and any unknown mode throws. OnDemand and
		/// FixedPosition each pick their own field-container template from layoutRoot.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.Native)
			{
				throw new Exception.SDPanelDesignerException(Messages.SDLayoutCannotBeGeneratedForNativeRender);
			}
			else if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				return GetLayoutForOnScreenFilter(GetOnDemandFieldContainerTableLayoutControlName(layoutRoot));
			}
			else if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				return GetLayoutForOnScreenFilter(GetTopFieldContainerTableLayoutControlName(layoutRoot));
			}
			throw new Exception.SDPanelDesignerException(Messages.SDFiltersRenderUnknown);
		}

		/// <summary>
		/// ImportNode with deep=true copies the template into a new document. Later edits therefore
		/// leave the shared template in layoutRoot unchanged for other filters. The copy is then
		/// filled and renamed to this node's FieldContainer control name.
		/// </summary>
		private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
		{
			XmlNode tableNode = null;
		
			tableNode = new XmlDocument().ImportNode(fieldContainerTable,true);
			UpdateFieldContent(tableNode);
			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));
					
			return tableNode.OuterXml;
		}

		/// <summary>
		/// Control-info settings are optional. Without a ControlInfoNode child, props stays empty.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The template must contain a data element bound to "&amp;FilterVariable", otherwise an
		/// exception is thrown.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");
            if (dataNode == null)
                throw new Exception.SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			LabelPositionEnum positionAtr = LabelPositionEnum.PlatformDefault;
			XmlAttribute positionAttribute = (XmlAttribute)dataNode.Attributes["labelPosition"];
			if (positionAttribute != null)
			{
				// labelPosition is parsed case-insensitively. A value that names no
				// LabelPositionEnum member makes Enum.Parse throw.
				positionAtr = (LabelPositionEnum)Enum.Parse(typeof(LabelPositionEnum), positionAttribute.Value, true);
			}

			XmlAttribute classAtr = dataNode.Attributes["class"];
			Jalnora.SELDAZO.ObjectDesigner.Types.ClassType themeClass = null;
			if (classAtr != null)
			{
				themeClass = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, (string)classAtr.Value);
			}

			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			string controlName = null;
            // OnDemand filters bind the layout to the temporary variable, and other modes bind it
            // directly to FilterVariable.
            if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)            
                controlName = SDLayoutHelper.Variable(this.GetVariableNameFromId("TempFilterVariable"), positionAtr, this.Description, false, themeClass, true, 
                    Helpers.InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
            else
                controlName = SDLayoutHelper.Variable(this.GetVariableNameFromId("FilterVariable"), positionAtr, this.Description, false, themeClass, true, 
                    Helpers.InvisibleModeEnum.CollapseSpace, true, this.Description, null, props);
			// The generated markup replaces every child of the data element's parent, including
			// any siblings of the placeholder.
			dataNode.ParentNode.InnerXml = controlName;
		}
				    
		/// <summary>
		/// This is a lazy iterator, so the model lookups run only as the caller enumerates. A
		/// Domain BasedOn types the variable by domain, and any other kind types it by attribute.
		/// OnDemand mode yields a second, identically typed TempFilterVariable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			yield return new FormVariable(var, "FilterVariable");

			if ((this.Parent as FiltersNode).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempVar = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					tempVar.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					tempVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				}
				yield return new FormVariable(tempVar, "TempFilterVariable");
			}
		}

		/// <summary>
		/// DATETIME and NUMERIC filters prefer the date-specific top container. If that table is
		/// missing they fall back to the standard one, and null is returned when neither exists.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string layoutControlName = "";
			Jalnora.Genexus.Common.eDBType type = ((ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			if (type == Jalnora.Genexus.Common.eDBType.DATETIME || type == Jalnora.Genexus.Common.eDBType.NUMERIC)
			{
				layoutControlName = "TopFiltersDateFieldContainer";
			}
			else
			{
				layoutControlName = "TopFiltersFieldContainer";
			}

			XmlNode fieldContainer = layoutRoot.SelectSingleNode(".//table[@controlName=\"{0}\"]".Format(layoutControlName));
			if (fieldContainer != null)
			{
				return fieldContainer;
			}
			//Default
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
		}

		/// <summary>
		/// Same selection as the top-filter version, using the OnDemand container names and the
		/// same fallback to the standard container.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
		{
			string layoutControlName = "";
			Jalnora.Genexus.Common.eDBType type = ((ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
			if (type == Jalnora.Genexus.Common.eDBType.DATETIME || type == Jalnora.Genexus.Common.eDBType.NUMERIC)
			{
				layoutControlName = "OnDemandFiltersDateFieldContainer";
			}
			else
			{
				layoutControlName = "OnDemandFiltersFieldContainer";
			}
			XmlNode fieldContainer = layoutRoot.SelectSingleNode(".//table[@controlName=\"{0}\"]".Format(layoutControlName));
			if (fieldContainer != null)
			{
				return fieldContainer;
			}
			//Default
			return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
		}

		public override int GetHelpPageId()
		{
			return 20008;
		}
	}
}
