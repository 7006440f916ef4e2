/*
 * Represents one filter inside a filters list and builds what the designer needs from it. It works
 * out default values for the Condition and ConditionAttributes properties, checks that
 * string-search filters are based on a string attribute, creates the filter variables, and copies
 * a template table into the SD layout for this filter. The parent FiltersNode's VisualizationMode
 * is the shared state that drives most choices. In Native mode, conditions and load events use the
 * root's SearchText variable and no layout can be produced. In the other modes, the filter's own
 * FilterVariable is used, and OnDemand adds a TempFilterVariable that the layout binds to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expr;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Properties;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.VersionConverter_20211017;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Navigation;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control and the two variables are declared with name templates that contain an
	/// InternalName placeholder, so each filter's container and variables get names tied to its
	/// internal name.
	/// </summary>
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "FilterContainer_{InternalName}", false)]
	[VariableDef("FilterVariable", VariableVisibilityType_Enum.General, "{InternalName}", true)]
	[VariableDef("TempFilterVariable", VariableVisibilityType_Enum.General, "Temp_{InternalName}", true)]
	[NodeDefinition("Filter", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class FilterNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IVariablesGenerator, ISDLayoutGenerator, INoSkip
	{
		/// <summary>
		/// The designer shows the node's internal name as its caption, in line with
		/// CaptionProperties in the node definition.
		/// </summary>
		public override string InternalCaption
		{
			get { return this.InternalName; }
		}

		#region Node Properties
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// BasedOn is declared NotNull, and the methods below read BasedOn.BasedOn and
		/// BasedOn.ObjKey without a null check.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[DefaultValue(FilterTypeEnum.Standard )]
		[NodePropertyDefinition]
		public FilterTypeEnum FilterType
		{
			get { return GetPropertyValue<FilterTypeEnum>("FilterType"); }
			set { SetPropertyValue("FilterType", value); }
		}

		/// <summary>
		/// GetDefaultValue supplies the default through GetConditionAttributesDefaultValue, and
		/// IsVisibleProperty shows this property only for string-search filters.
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
		/// The default text comes from GetDefaultValue, which reads FilterType, BasedOn,
		/// InternalName and ConditionAttributes, the properties listed in the resolver.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:BasedOn:FilterType:ConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = false)]
		public ConditionType Condition
		{
			get	{return this.GetPropertyValue<ConditionType>("Condition");}
			set	{SetPropertyValue("Condition", value);}
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// ConditionAttributes is the only property that can be hidden; all other property names
		/// return true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ConditionAttributes")
			{
				return this.FilterType == FilterTypeEnum.StringSearch;
			}

			return true;
		}

		#endregion

        #region INodeGetDefaultValue Members
        /// <summary>
        /// Returns true only when a non-null default was computed. A Standard filter always gets a
        /// ConditionType, although its text may be null. A StringSearch filter with no condition
        /// attributes yields null and so false. Any other filter type or property name also gives
        /// false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Condition")
            {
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
            }
            else if (propertyName == "ConditionAttributes")
            {
                value = this.GetConditionAttributesDefaultValue();
            }
            else
            {
                value = null;
            }

            return value != null;
        }

        /// <summary>
        /// The list starts with the BasedOn attribute when the filter is attribute-based. For a
        /// filter whose parent is a FiltersNode under a grid with a base table, it then adds the
        /// grid's string attributes and the string attributes behind grid variables. Entity keys
        /// are compared each time so that no attribute is listed twice.
        /// </summary>
        private object GetConditionAttributesDefaultValue()
        {
            AttributeReferenceList attRefList = new AttributeReferenceList();

			// Getting the referenced attribute
			if (this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute basedOnAttribute = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				attRefList.ReferencedAttributes.Add(new KBObjectReference(basedOnAttribute));
			}

			if (this.Parent is FiltersNode)
			{
				// Gridded filter
				BaseGridNode gridNode = ((FiltersNode)this.Parent).Parent as BaseGridNode;
				if (gridNode != null && gridNode.GridType == GridType_Enum.WithBaseTable)
				{
					// Add all string attributes in grid
					foreach (IGridAttributeNode gridAtt in gridNode.GridAttributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute gridAttribute = gridAtt.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridAttribute.Type))
							continue;

						// This prevents a duplicate entry when the BasedOn attribute is also a
						// grid column.
						if (attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey))
						{
							attRefList.ReferencedAttributes.Add(gridAtt.Attribute);
						}
					}

					// Only grid variables that are based on an attribute and loaded from it count,
					// since only those map to a searchable attribute.
					foreach (var v in gridNode.GridVariables.Where(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.LoadFromAttribute))
					{
						Jalnora.Genexus.Common.Objects.Attribute gridVarBasedOnAttribute = v.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

						if (!Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(gridVarBasedOnAttribute.Type))
							continue;

						if (attRefList.ReferencedAttributes.All(refAtt => refAtt.EntityKey != v.BasedOn.ObjKey))
						{
							attRefList.ReferencedAttributes.Add(new KBObjectReference(gridVarBasedOnAttribute));
						}
					}
				}
			}

            return attRefList;
        }

        /// <summary>
        /// Builds one "like" term per condition attribute, joined with "or". For example,
        /// CustomerName (a string) and CustomerId (a number) with the variable SearchText give:
        /// CustomerName like "%" + &amp;SearchText + "%" or CustomerId.ToString() like "%" +
        /// &amp;SearchText + "%" when not &amp;SearchText.IsEmpty(). Non-string attributes are
        /// converted with ToString first. An empty list returns null.
        /// </summary>
        private string GetStringSearchConditionDefaultValue()
        {
            if (this.ConditionAttributes.ReferencedAttributes.Count > 0)
            {				
                KBModel basedOnModel = (KBModel) FormDesignerPart.Model; 
                // In Native mode every filter searches with the root's single SearchText variable;
                // in other modes each filter uses its own FilterVariable.
                string variableName = ((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.Native ? (string) FormDesignerPart.RootElement.GetVariableNameFromId("SearchText")
                                                                                                                  : (string)this.GetVariableNameFromId("FilterVariable"); 

				List<string> conditions = new List<string>();
                foreach (var refAtt in this.ConditionAttributes.ReferencedAttributes)
                {
    				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)refAtt.GetKBObject(basedOnModel);
					if ( Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type) )
					{
						conditions.Add(att.Name + " like \"%\" + &"+ variableName+ " + \"%\"");
					}
					else
					{
						conditions.Add(att.Name + ".ToString() like \"%\" + &" + variableName +  " + \"%\"");
					}
                }

				// A single trailing when clause governs the whole OR expression, so the search
				// applies only when the variable has a value.
				return string.Join(" or ", conditions) + " when not &" + variableName + ".IsEmpty()";
            }
            else
            {
                return null;
            }            
        }

        /// <summary>
        /// BasedOn and InternalName are read from the given property bag, not from the node's own
        /// properties. When the filter is not attribute-based, or has no internal name, the result
        /// is a ConditionType with null text.
        /// </summary>
        private object GetStandardConditionDefaultValue(IPropertyBag properties)
        {
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                return new ConditionType(this.FormDesignerPart.KBObject, null);
            }

            Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);

            // Get condition depending on the filters visualization mode
            string conditionString;
            // The Native branch and the in-screen branch differ in which variable the condition
            // compares against.
            if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.Native)
            {
                conditionString = GetConditionForNativeFilter(att);
            }
            else
            {
                conditionString = GetConditionForInScreenFilter(basedOn, att);
            }

            return new ConditionType(this.FormDesignerPart.KBObject, conditionString);
        }

        /// <summary>
        /// A string attribute uses the StringSearch template from the designer settings, with the
        /// non-empty guard added. Any other type becomes a substring match on its ToString value.
        /// For CustomerId and SearchText this gives: CustomerId.ToString() like
        /// "%"+&amp;SearchText+"%" when not &amp;SearchText.IsEmpty().
        /// </summary>
        private string GetConditionForNativeFilter(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            string conditionStrig;

            if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
            {
                conditionStrig = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
            }
            else
            {
                conditionStrig = "<attName>.ToString() like \"%\"+&<varName>+\"%\" when not &<varName>.IsEmpty()";
            }
            
            // The placeholders are filled after the template is chosen, so the settings template
            // may also contain <varName> and <attName>.
            conditionStrig = conditionStrig.Replace("<varName>", (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText"));
            conditionStrig = conditionStrig.Replace("<attName>", att.Name);
            
            return conditionStrig;
        }

        /// <summary>
        /// For a date or datetime attribute, two neighbouring filters on the same attribute form a
        /// range. For example, FromDate followed by ToDate, both on OrderDate: FromDate sees a
        /// matching next sibling and gets OrderDate &gt;= &amp;FromDate, while ToDate sees a
        /// matching previous sibling and gets OrderDate &lt;= &amp;ToDate. With no matching
        /// neighbour, or for other non-string types, the test is equality.
        /// </summary>
        private string GetConditionForInScreenFilter(BasedOnReference basedOnRef, Jalnora.Genexus.Common.Objects.Attribute att)
        {
			string conditionString;

			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(att.Type))
			{
				conditionString = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().StringSearch + " when not &<varName>.IsEmpty()";
			}
			else if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				// The XPath picks only the immediately adjacent sibling. The "as" cast yields null
				// when that sibling is not a FilterNode, so no pairing happens.
				FilterNode prev = this.SelectSingleElement("preceding-sibling::*[1]") as FilterNode;
				FilterNode next = this.SelectSingleElement("following-sibling::*[1]") as FilterNode;

				// Preceding filter based on the same attribute: this one is the upper bound
				if (prev != null && prev.BasedOn != null && prev.BasedOn.BasedOn == BasedOnType.Attribute && prev.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)prev.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					// Previous-sibling matching is checked first. With three adjacent filters on
					// the same date, the middle one becomes an upper bound (<=) rather than a
					// lower bound.
					conditionString = "<attName> <= &<varName> when not &<varName>.IsEmpty()";
				}
				// Following filter based on the same attribute: this one is the lower bound
				else if (next != null && next.BasedOn != null && next.BasedOn.BasedOn == BasedOnType.Attribute && next.BasedOn.ObjKey == basedOnRef.ObjKey
					&& ((PropertyManager.PropertySpecDescriptor)next.Attributes.GetPropertyDescriptor("Condition")).IsDefaultValue)
				{
					conditionString = "<attName> >= &<varName> when not &<varName>.IsEmpty()";
				}
				else
				{
					conditionString = "<attName> = &<varName> when not &<varName>.IsEmpty()";
				}
			}
			else
			{
				conditionString = "<attName> = &<varName> when not &<varName>.IsEmpty()";
			}

			conditionString = conditionString.Replace("<varName>", (string)this.GetVariableNameFromId("FilterVariable"));
			conditionString = conditionString.Replace("<attName>", att.Name);

			return conditionString;
        }

        /// <summary>
        /// Uses the same variable choice as the condition builders, so the load event fills the
        /// variable that the condition actually tests.
        /// </summary>
        internal string GetVariableNameForLoadEvent()
        {
            if (((FiltersNode)this.Parent).VisualizationMode != VisualizationModeEnum.Native)
            {
                return (string)this.GetVariableNameFromId("FilterVariable");
            }

            return (string)this.FormDesignerPart.RootElement.GetVariableNameFromId("SearchText");
        }
        #endregion

        #region Designer Methods
        /// <summary>
        /// Only StringSearch filters are checked. Their BasedOn type must be CHARACTER, VARCHAR or
        /// LONGVARCHAR; otherwise an error tied to this node's position is added and the check
        /// returns false.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
            if (FilterType != FilterTypeEnum.StringSearch)
                return true;

			eDBType baseatttype = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;

			// String search filters are allowed only for string attributes
			if (baseatttype != eDBType.CHARACTER && baseatttype != eDBType.VARCHAR && baseatttype != eDBType.LONGVARCHAR)
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FilterValidationStringSearchMustBeString, this.InternalName), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
				
			return true;
		}
		#endregion
        
		#region SD Layout methods
		/// <summary>
		/// Native rendering has no SD layout for individual filters, so it throws. OnDemand and
		/// FixedPosition each pick their own template table before filling it. Any other mode
		/// throws as unknown.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            switch (((FiltersNode)this.Parent).VisualizationMode)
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
        /// ImportNode with deep set to true copies the template table into a new document, so the
        /// shared template in layoutRoot stays unchanged for the next filter. The copy is then
        /// renamed to this filter's FieldContainer control.
        /// </summary>
        private string GetLayoutForOnScreenFilter(XmlNode fieldContainerTable)
        {	
            XmlNode newNode;
			
			newNode = new XmlDocument().ImportNode(fieldContainerTable, true);

			// Get field content
			UpdateFieldContent(newNode);

			SDLayoutHelper.SetProperty(newNode, "controlName", this.GetControlNameFromId("FieldContainer"));

		    return newNode.OuterXml;
        }

        /// <summary>
        /// The properties of an optional ControlInfo child are merged into the property bag handed
        /// to the variable layout; with no such child, the bag is left as it is.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode ctrlInfoNode = GetChildByType<ControlInfoNode>();
            if (ctrlInfoNode != null)
            {
                ctrlInfoNode.SetControlInfoProperties(props);
            }            
        }

		/// <summary>
		/// Finds the placeholder data element bound to "&amp;FilterVariable" in the copied table
		/// and throws if it is missing. It keeps the placeholder's labelPosition (parsed
		/// case-insensitively) and class. It then replaces the entire contents of the placeholder's
		/// parent with the generated variable XML, so any siblings of the placeholder in that
		/// parent are replaced as well.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&FilterVariable\"]");

			if (variableNode == null) 
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            //labelPosition 
            LabelPositionEnum labelPosition = LabelPositionEnum.None;
            XmlAttribute labelPositionAttribute = variableNode.Attributes["labelPosition"];
            if (labelPositionAttribute != null)
            {
                labelPosition = (LabelPositionEnum) Enum.Parse(typeof(LabelPositionEnum), labelPositionAttribute.Value, true);
            }

            //class
            ClassType varClass = null;
            XmlAttribute varClassAttribute = variableNode.Attributes["class"];            
            if (varClassAttribute != null)
            {
				varClass = new ClassType(this.FormDesignerPart.Model, varClassAttribute.Value);
            }
            
            Dictionary<string, object> props = new Dictionary<string, object>();

			this.AddControlInfoToProperties(props);

			// In OnDemand mode the on-screen field edits the temporary variable; in FixedPosition
			// mode it edits the filter variable directly.
			string variableName = ((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand
				? (string)this.GetVariableNameFromId("TempFilterVariable")
				: (string)this.GetVariableNameFromId("FilterVariable");

			string xml = SDLayoutHelper.Variable(variableName,
												  labelPosition,
												  this.Description,
												  false,
												  varClass,
												  true,
                                                  InvisibleModeEnum.CollapseSpace,
                                                  true,
                                                  this.Description,
                                                  null,
                                                  props);

			variableNode.ParentNode.InnerXml = xml;
        }
		#endregion

        #region IVariablesGenenerator Members

        /// <summary>
        /// An iterator that yields FilterVariable every time, and TempFilterVariable only in
        /// OnDemand mode. Both are typed from the BasedOn domain when the filter is domain-based
        /// and from the attribute otherwise. Because of yield, this runs only when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
			Variable filterVar = new Variable(varPart);
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				filterVar.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			else
				filterVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				
            yield return new FormVariable(filterVar, "FilterVariable");

			if (((FiltersNode)this.Parent).VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				Variable tempFilterVar = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					tempFilterVar.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				else
					tempFilterVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(tempFilterVar, "TempFilterVariable");
			}
        }
        #endregion

		/// <summary>
		/// Date and datetime filters prefer TopFiltersDateFieldContainer and fall back to
		/// TopFiltersFieldContainer when the layout lacks the date table. If neither exists the
		/// result is null.
		/// </summary>
		public XmlNode GetTopFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType basedOnType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            string controlName = "TopFiltersFieldContainer";
            if (basedOnType == eDBType.DATE || basedOnType == eDBType.DATETIME)
            {
                controlName = "TopFiltersDateFieldContainer";
            }

			XmlNode fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (fieldContainerTable != null)
            {
                return fieldContainerTable;
            }
            else
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"TopFiltersFieldContainer\"]");
            }
        }

		/// <summary>
		/// Mirrors the top-filter lookup for on-demand filters, using the OnDemandFilters table
		/// names and the same date preference and fallback.
		/// </summary>
		public XmlNode GetOnDemandFieldContainerTableLayoutControlName(XmlNode layoutRoot)
        {
            eDBType basedOnType = this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
            string controlName = "OnDemandFiltersFieldContainer";
            if (basedOnType == eDBType.DATE || basedOnType == eDBType.DATETIME)
            {
                controlName = "OnDemandFiltersDateFieldContainer";
            }

            XmlNode fieldContainerTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", controlName));
            if (fieldContainerTable != null)
            {
                return fieldContainerTable;
            }
            else
            {
                return layoutRoot.SelectSingleNode(".//table[@controlName=\"OnDemandFiltersFieldContainer\"]");
            }
        }

		#region BaseDesignerNode Members

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20008;
		}

		#endregion
    }


}
